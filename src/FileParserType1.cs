/*
 * Parses tab-separated text rows into DataItem records. Column 1 gives "position/channel", column
 * 2 a "MM:SS.ss" firing time and column 5 a delay in seconds with a decimal comma; the delay is
 * subtracted from the firing time, and a failed match returns null with a message naming the
 * column.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Converter
{
	class FileParserType1 : IFileParser
	{
		static Regex col0_regex = new Regex(@"(\d{1,3})/(\d{1,4})");
		static Regex col1_regex = new Regex(@"(\d{2})\:(\d{2}\.\d{2})");
		static Regex col4_regex = new Regex(@"(\d+,\d+)");
		public int GetParserType()
		{
			return Globals.FILE_FORMAT_EXPLO;
		}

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
			if (substr.Count() < 5)
			{
				msg = "invalid row";
				return null;
			}
			MatchCollection matches=col0_regex.Matches(substr[0]);
			if (matches.Count==0 || matches[0].Groups.Count!=3)
			{
				msg = "invalid col 1";
				return null;
			}
			int position = int.Parse(matches[0].Groups[1].Value);
			int ch = int.Parse(matches[0].Groups[2].Value);
			
			matches = col1_regex.Matches(substr[1]);
			if (matches.Count==0 || matches[0].Groups.Count!=3)
			{
				msg = "Invalid col 2";
				return null;
			}
			int minutes = int.Parse(matches[0].Groups[1].Value);
			float seconds = Single.Parse(matches[0].Groups[2].Value.Replace(",","."), CultureInfo.InvariantCulture);
			
			matches = col4_regex.Matches(substr[4]);
			if(matches.Count == 0 || matches[0].Groups.Count != 2)
			{
				msg = "Invalid col 5";
				return null;
			}

			// The pattern requires a comma, which is swapped for a dot before invariant parsing;
			// "1,25" becomes 1250 ms.
			int delay = (int)Math.Round(Single.Parse(matches[0].Groups[1].Value.Replace(",", "."), CultureInfo.InvariantCulture) * 1000);

			// Example: "01:02.50" with delay "1,25" gives 62.5 s, so 62500 ms minus 1250 = 61250
			// ms, which is passed as the item's delay.
			seconds += minutes * 60;
			int mills = (int)Math.Round(seconds * 1000);
			mills -= delay;

			// Blank settings fall back to action 1, time 100 and type 2; a non-blank value goes
			// through int.Parse.
			DataItem item = new DataItem(string.IsNullOrWhiteSpace(actionStr) ? 1 : int.Parse(actionStr),
										ch, mills, id, position,
                                        string.IsNullOrWhiteSpace(timeStr) ? 100 : int.Parse(timeStr),
										string.IsNullOrWhiteSpace(typeStr) ? 2 : int.Parse(typeStr));
			msg = "";
			return item;
		}
	}
}
