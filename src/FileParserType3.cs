/*
 * Reads a spreadsheet workbook through ExcelDataReader and turns its rows into DataItem or
 * PyroItem records. GetLines flattens every row of every sheet into one tab-joined string, so the
 * same split and row loop used for text files can handle it. ProcessRow takes position from column
 * 8, channel from column 6, a "MM.SS,cc" time from column 3 plus extra milliseconds from column 4,
 * a description from column 11 and quantity from column 28.
 */
using Converter;
using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Converter
{
	internal class FileParserType3 : IFileParser
	{
		static Regex col2_regex = new Regex(@"(\d{2})\.(\d{2}\,\d{2})");
		static Regex col3_regex = new Regex(@"\d+");
		static Regex col5_regex = new Regex(@"\d+");
		static Regex col7_regex = new Regex(@"\d+");
		static Regex col27_regex = new Regex(@"\d+");
		public FileParserType3(bool withPyroDesc)
		{
			WithPyroDesc = withPyroDesc;
		}
		public int GetParserType()
		{
			return Globals.FILE_FORMAT_FIREMASTER;
		}
		public bool WithPyroDesc { get; set; }
		public List<string> GetLines(string inputFile)
		{
			List<string> lines = new List<string>();
			using (var stream = File.Open(inputFile, FileMode.Open, FileAccess.Read))
			{
				using (var reader = ExcelReaderFactory.CreateReader(stream))
				{
					do
					{
						while (reader.Read())
						{
							string line = "";
							// Each cell is followed by a tab, so a row always splits into
							// FieldCount + 1 parts with an empty last part; a null cell becomes an
							// empty string.
							for (int i = 0; i < reader.FieldCount; i++)
							{
								line += reader.GetValue(i)?.ToString() + "\t";
							}
							lines.Add(line);
						}
					} while (reader.NextResult());
				}
			}
			return lines;
		}

		public List<string> SplitLine(string line)
		{
			return line.Split(new char[] { '\t' }).ToList();
		}

		public DataItem ProcessRow(List<string> substr, int id, string actionStr, string timeStr, string typeStr, out string msg)
		{
			// Rows of 20 or fewer parts return null with an empty message, which the caller skips
			// silently; rows of 21 to 47 parts are reported as invalid and abort the run.
			if (substr.Count() <= 20)
			{
				msg = "";
				return null;
			}
			if (substr.Count() < 48) //but there should be 48
			{
				msg = "invalid row";
				return null;
			}
			MatchCollection matches = col7_regex.Matches(substr[7]);
			if (matches.Count == 0 || matches[0].Groups.Count != 1)
			{
				msg = "invalid col 8";
				return null;
			}
			int position = int.Parse(matches[0].Groups[0].Value);
			matches = col5_regex.Matches(substr[5]);
			if (matches.Count == 0 || matches[0].Groups.Count != 1)
			{
				msg = "invalid col 6";
				return null;
			}
			int ch = int.Parse(matches[0].Groups[0].Value);
			matches = col2_regex.Matches(substr[2]);
			if (matches.Count == 0 || matches[0].Groups.Count != 3)
			{
				msg = "Invalid col 3";
				return null;
			}
			int minutes = int.Parse(matches[0].Groups[1].Value);
			// Example: "01.23,45" gives minute 1 and 23.45 s, so (23.45 + 60) × 1000 = 83450 ms;
			// the column 4 digits are then added as milliseconds.
			int time = (int)Math.Round((Math.Round(double.Parse(matches[0].Groups[2].Value.Replace(",", "."), CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero) + minutes * 60) * 1000);
			matches = col3_regex.Matches(substr[3]);
			if (matches.Count == 0 || matches[0].Groups.Count != 1)
			{
				msg = "invalid col 4";
				return null;
			}
			time += int.Parse(matches[0].Groups[0].Value);
			string desc = substr[10];
			matches = col27_regex.Matches(substr[27]);
			if (matches.Count == 0 || matches[0].Groups.Count != 1)
			{
				msg = "invalid col 28";
				return null;
			}
			int quantity = int.Parse(matches[0].Groups[0].Value);

			DataItem item;
			if (WithPyroDesc)
			{
				// The description fills the name field, size is 0 and angle is empty.
				item = new PyroItem(string.IsNullOrWhiteSpace(actionStr) ? 1 : int.Parse(actionStr),
									ch, time, id, position,
									string.IsNullOrWhiteSpace(timeStr) ? 100 : int.Parse(timeStr),
									string.IsNullOrWhiteSpace(typeStr) ? 2 : int.Parse(typeStr),
									desc, 0, quantity, "");
			}
			else
			{
				item = new DataItem(string.IsNullOrWhiteSpace(actionStr) ? 1 : int.Parse(actionStr),
									ch, time, id, position,
									string.IsNullOrWhiteSpace(timeStr) ? 100 : int.Parse(timeStr),
									string.IsNullOrWhiteSpace(typeStr) ? 2 : int.Parse(typeStr));
			}
			msg = "";
			return item;
		}
	}
}
