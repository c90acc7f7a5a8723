/*
 * Parses tab-separated rows of at least 14 columns into DataItem records or, when WithPyroDesc is
 * set, PyroItem records. Position is the first digit run of column 13, channel the trailing digit
 * run of column 14, and the delay comes from an "HH:MM:SS.sss" time in column 2. Column 6 gives
 * quantity, column 7 the name and column 8 a size written with a dot or a comma, while an optional
 * column 15 fills the angle field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Converter
{
	class FileParserType2 : IFileParser
	{
		static Regex col1_regex = new Regex(@"(\d{2})\:(\d{2})\:(\d{2}\.\d{3})");
		static Regex col5_regex = new Regex(@"\d+");
		static Regex col7_regex = new Regex(@"\d+([.,]\d+)?");
		static Regex col12_regex = new Regex(@"(\d+)\D*");
		static Regex col13_regex = new Regex(@"\D*(\d+)$");
		public FileParserType2(bool withPyroDesc)
		{
			WithPyroDesc = withPyroDesc;
		}
		public int GetParserType()
		{
			return Globals.FILE_FORMAT_CSV;
		}
		public bool WithPyroDesc { get; set; }
		public List<string> GetLines(string inputFile)
		{
			return File.ReadAllLines(inputFile).ToList();
		}

		public List<string> SplitLine(string line)
		{
			return line.Split(new char[] { '\t' }).ToList();
		}

		public DataItem ProcessRow(List<string> substr, int id, string actionStr, string timeStr, string typeStr, out string msg)
		{
			if (substr.Count() < 14)
			{
				msg = "invalid row";
				return null;
			}
			// Only the first match counts, so "12abc" gives position 12.
			MatchCollection matches = col12_regex.Matches(substr[12]);
			if (matches.Count == 0 || matches[0].Groups.Count != 2)
			{
				msg = "invalid col 13";
				return null;
			}
			int position = int.Parse(matches[0].Groups[1].Value);
			// The pattern is anchored at the end, so "Q2-07" yields channel "07", parsed as 7.
			matches = col13_regex.Matches(substr[13]);
			if (matches.Count == 0 || matches[0].Groups.Count != 2)
			{
				msg = "invalid col 14";
				return null;
			}
			int ch = int.Parse(matches[0].Groups[1].Value);
			matches = col1_regex.Matches(substr[1]);
			if (matches.Count == 0 || matches[0].Groups.Count != 4)
			{
				msg = "Invalid col 2";
				return null;
			}
			int hours = int.Parse(matches[0].Groups[1].Value);
			int minutes = int.Parse(matches[0].Groups[2].Value);
			// Seconds are rounded to two decimals, midpoint away from zero, before conversion:
			// "00:01:05.125" gives 5.13 s plus 60 s, so 65130 ms.
			double seconds = Math.Round(double.Parse(matches[0].Groups[3].Value.Replace(",", "."), CultureInfo.InvariantCulture),2, MidpointRounding.AwayFromZero);
			
			minutes += hours * 60;
			int mills = (int)Math.Round((seconds + minutes * 60) * 1000);
			string name = substr[6];
            string desc = substr.Count > 14 ? substr[14] : "";
			matches = col5_regex.Matches(substr[5]);
			if (matches.Count == 0 || matches[0].Groups.Count != 1)
			{
				msg = "invalid col 6";
				return null;
			}
			int quantity = int.Parse(matches[0].Groups[0].Value);
			matches = col7_regex.Matches(substr[7]);
			// The pattern has one optional capturing group, so Groups.Count is 2 even for a plain
			// integer such as "3"; group 0 holds the whole number, and "2,5" is parsed as 2.5.
			if (matches.Count == 0 || matches[0].Groups.Count != 2)
			{
				msg = "invalid col 8";
				return null;
			}
			double size = double.Parse(matches[0].Groups[0].Value.Replace(",","."), CultureInfo.InvariantCulture);
			
			DataItem item;
			if (WithPyroDesc)
			{
				item = new PyroItem(string.IsNullOrWhiteSpace(actionStr) ? 1 : int.Parse(actionStr), 
									ch, mills, id, position,
                                    string.IsNullOrWhiteSpace(timeStr) ? 100 : int.Parse(timeStr), 
									string.IsNullOrWhiteSpace(typeStr) ? 2 : int.Parse(typeStr),
                                    name, size, quantity, desc);
			}
			else
			{
				item = new DataItem(string.IsNullOrWhiteSpace(actionStr) ? 1 : int.Parse(actionStr), 
									ch, mills, id, position,
                                    string.IsNullOrWhiteSpace(timeStr) ? 100 : int.Parse(timeStr),
									string.IsNullOrWhiteSpace(typeStr) ? 2 : int.Parse(typeStr));
			}
			msg = "";
			return item;
		}
	}
}
