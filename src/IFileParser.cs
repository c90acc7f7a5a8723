/*
 * Contract the input formats implement: read lines, split one line, and turn its cells into a
 * DataItem.
 */
using System;
using System.Collections.Generic;

namespace Converter
{
	interface IFileParser
	{
		int GetParserType();
		List<string> GetLines(string inputFile);
		List<string> SplitLine(string line);
		DataItem ProcessRow(List<string> substr, int id, string actionStr, string timeStr, string typeStr, out string msg);
	}
}
