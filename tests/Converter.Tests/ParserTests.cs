/*
 * Runs four file parsers over temporary tab-separated text files, or a workbook under Data,
 * through a helper loop and checks the fields of each DataItem or PyroItem and the message for
 * each rejected row. The last test writes the parsed items with Write and compares the exact JSON
 * text.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Converter.Tests
{
	public class ParserTests
	{
		/// <summary>
		/// Joins a parser as Convert_Click does: GetLines, SplitLine on each line, then ProcessRow.
		/// </summary>
		static List<(DataItem item, string msg)> Run(IFileParser parser, string inputFile, string actionStr = "", string timeStr = "", string typeStr = "")
		{
			var results = new List<(DataItem, string)>();
			// The id goes up only when ProcessRow returns an item, so rejected rows use no id. In
			// the workbook test the narrow first row is null, and the next row gets id 0.
			int id = 0;
			foreach (string line in parser.GetLines(inputFile))
			{
				DataItem item = parser.ProcessRow(parser.SplitLine(line), id, actionStr, timeStr, typeStr, out string msg);
				results.Add((item, msg));
				if (item != null)
				{
					id++;
				}
			}
			return results;
		}

		static string TextFile(params string[] lines)
		{
			string path = Path.GetTempFileName();
			File.WriteAllLines(path, lines);
			return path;
		}

		[Fact]
		public void Format1ReadsPositionChannelAndTimeLessDelay()
		{
			// The delay is the time minus the comma-decimal last column: 01:05.50 is 65500 ms, and
			// 65500 - 500 = 65000. Likewise 65240 - 500 = 64740 and 65500 - 8030 = 57470. The
			// second row is rejected because its minutes have a single digit.
			var results = Run(new FileParserType1(), TextFile("12/345\t01:05.50\tx\tx\t0,5", "12/345\t1:05.50\tx\tx\t0,5", "12/345\t01:05.24\tx\tx\t0,5", "12/345\t01:05.50\tx\tx\t8,03"));

			DataItem item = results[0].item;
			Assert.Equal((12, 345, 65000), (item.position, item.ch, item.delay));
			// Empty action, time and type strings give 1, 100 and 2.
			Assert.Equal((1, 100, 2), (item.action, item.time, item.type));
			Assert.Null(results[1].item);
			Assert.Equal("Invalid col 2", results[1].msg);
			Assert.Equal((64740, 57470), (results[2].item.delay, results[3].item.delay));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void Format2ReadsPositionChannelTimeAndPyroDescription(bool withPyroDesc)
		{
			// The trailing "12A" and "CH7" fields give position 12 and channel 7. Here the time
			// 00:01:05.250 becomes 65250 ms with no delay subtracted.
			string row = "1\t00:01:05.250\tx\tx\tx\t3\tComet\t2,5\tx\tx\tx\tx\t12A\tCH7";
			var results = Run(new FileParserType2(withPyroDesc), TextFile(row + "\tdesc", row, row.Replace("05.250", "05.270")));

			DataItem item = results[0].item;
			Assert.Equal((12, 7, 65250), (item.position, item.ch, item.delay));
			Assert.Equal(65270, results[2].item.delay);
			if (!withPyroDesc)
			{
				Assert.IsType<DataItem>(item);
				return;
			}
			// An extra column after the row becomes the angle, and a row without it gets "".
			PyroItem pyro = Assert.IsType<PyroItem>(item);
			Assert.Equal(("Comet", 3, 2.5, "desc"), (pyro.name, pyro.quantity, pyro.size, pyro.angle));
			Assert.Equal("", ((PyroItem)results[1].item).angle);
		}

		[Fact]
		public void Format3SkipsNarrowRowsAndReadsWideOnes()
		{
			// Registers the legacy code page encodings, which .NET Core lacks by default, before
			// the workbook is read.
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
			var results = Run(new FileParserType3(true), Path.Combine("Data", "format3.xlsx"));

			Assert.Equal(3, results.Count);
			Assert.Equal((null, ""), results[0]);
			PyroItem pyro = Assert.IsType<PyroItem>(results[1].item);
			Assert.Equal((12, 7, 65300, 0), (pyro.position, pyro.ch, pyro.delay, pyro.id));
			Assert.Equal(("Comet", 3), (pyro.name, pyro.quantity));
			Assert.Equal((null, "Invalid col 3"), results[2]);
		}

		[Fact]
		public void Format4SplitsAngleAndUsesCaliberAndGivenDefaults()
		{
			// "Comet +15" gives the angle "+15", while the name comes from the "30mm" column. The
			// strings "3", "200" and "5" become action, time and type.
			var results = Run(new FileParserType4(true), TextFile("0:01:05.25\t12\t7\tComet +15\t30mm", "0:01:05.27\t12\t7\tComet"), "3", "200", "5");

			PyroItem pyro = Assert.IsType<PyroItem>(results[0].item);
			Assert.Equal((12, 7, 65250), (pyro.position, pyro.ch, pyro.delay));
			Assert.Equal(("+15", "30mm", 1), (pyro.angle, pyro.name, pyro.quantity));
			Assert.Equal((3, 200, 5), (pyro.action, pyro.time, pyro.type));
			pyro = (PyroItem)results[1].item;
			Assert.Equal(("", "", 65270), (pyro.angle, pyro.name, pyro.delay));
		}

		[Fact]
		public void WriteGivesOneObjectALineInOrderWithCommasBetween()
		{
			var results = Run(new FileParserType4(true), TextFile("0:00:01.00\t1\t2\tA -5\t30mm", "0:00:02.00\t3\t4\tB"));
			var writer = new StringWriter();
			for (int i = 0; i < results.Count; i++)
			{
				// true adds a comma after every object but the last.
				results[i].item.Write(writer, i < results.Count - 1);
			}

			// Keys come out in alphabetical order. Line endings are made plain "\n" so the check
			// holds on any platform.
			Assert.Equal(
				"{\"action\":1,\"angle\":\"-5\",\"between\":0,\"ch\":2,\"delay\":1000,\"freeze\":false,\"id\":0,\"name\":\"30mm\",\"position\":1,\"quantity\":1,\"size\":0.0,\"time\":100,\"type\":2},\n" +
				"{\"action\":1,\"angle\":\"\",\"between\":0,\"ch\":4,\"delay\":2000,\"freeze\":false,\"id\":1,\"name\":\"\",\"position\":3,\"quantity\":1,\"size\":0.0,\"time\":100,\"type\":2}\n",
				writer.ToString().Replace("\r\n", "\n"));
		}
	}
}
