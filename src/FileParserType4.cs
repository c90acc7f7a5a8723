/*
 * Parses tab-separated rows of at least four columns: an "H:MM:SS.cc" time in column 1, position
 * in column 2, channel in column 3 and a description in column 4, with an optional caliber in
 * column 5. With WithPyroDesc set it builds a PyroItem whose name is the caliber and whose angle
 * is a signed number split off the end of the description.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Converter
{
	internal class FileParserType4 : IFileParser
	{
		static Regex col0_regex = new Regex(@"(\d+):(\d{2}):(\d{2}\.\d{2})");
		static Regex col1_regex = new Regex(@"\d+");
		static Regex col2_regex = new Regex(@"\d+");
		public FileParserType4(bool withPyroDesc)
		{
			WithPyroDesc = withPyroDesc;
		}
		public int GetParserType()
		{
			return Globals.FILE_FORMAT_JALRINIX;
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
			if (substr.Count < 4)
			{
				msg = "invalid row";
				return null;
			}
			// Column 1 must contain "H:MM:SS.cc"; only the first match is used.
			MatchCollection matches = col0_regex.Matches(substr[0]);
			if (matches.Count == 0 || matches[0].Groups.Count != 4)
			{
				msg = "Invalid col 1";
				return null;
			}
			int hours = int.Parse(matches[0].Groups[1].Value);
			int minutes = int.Parse(matches[0].Groups[2].Value);
			double seconds = Math.Round(double.Parse(matches[0].Groups[3].Value.Replace(",", "."), CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero);

			// Hours fold into minutes first: "1:02:03.45" gives 62 minutes and 3.45 s, so (3.45 +
			// 3720) × 1000 = 3723450 ms.
			minutes += hours * 60;
			int mills = (int)Math.Round((seconds + minutes * 60) * 1000);
			
			matches = col1_regex.Matches(substr[1]);
			if (matches.Count == 0 || matches[0].Groups.Count != 1)
			{
				msg = "invalid col 2";
				return null;
			}
			int position = int.Parse(matches[0].Groups[0].Value);

			matches = col2_regex.Matches(substr[2]);
			if (matches.Count == 0 || matches[0].Groups.Count != 1)
			{
				msg = "invalid col 3";
				return null;
			}
			int ch = int.Parse(matches[0].Groups[0].Value);

			string desc = substr[3];
			string angle = "";
			// The angle must be a signed integer at the very end, preceded by a space or a
			// non-breaking space; "Comet 30mm +45" yields "+45" and leaves "Comet 30mm".
			Match angleMatch = Regex.Match(desc, @"[ \u00A0]([+-]\d+)$");
			if (angleMatch.Success)
			{
				angle = angleMatch.Groups[1].Value;
				desc = desc.Substring(0, desc.Length - angleMatch.Value.Length).TrimEnd();
			}
			string caliber = substr.Count > 4 ? substr[4] : "";

			DataItem item;
			if (WithPyroDesc)
			{
				// Each row counts as one piece, so quantity is fixed at 1 and size at 0.
				item = new PyroItem(string.IsNullOrWhiteSpace(actionStr) ? 1 : int.Parse(actionStr),
									ch, mills, id, position,
									string.IsNullOrWhiteSpace(timeStr) ? 100 : int.Parse(timeStr),
									string.IsNullOrWhiteSpace(typeStr) ? 2 : int.Parse(typeStr),
									caliber, 0, 1, angle);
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
