/*
 * Main WPF window that binds to itself and keeps its settings in the "common" section of
 * Converter.ini beside the executable, and each settings setter writes that file at once.
 * Convert_Click picks a parser from the stored format number, feeds it the input lines between the
 * skipped head and tail, and stops at the first row it rejects or that breaks a range limit.
 * Accepted items are sorted by delay, renumbered, given the gap to the previous item and written
 * as a JSON array.
 */
using IniParser;
using IniParser.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace Converter
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		/// <summary>
		/// Starting with an empty handler lets OnPropertyChanged raise the event without a null
		/// check.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged = delegate (object sender, PropertyChangedEventArgs e) { };

		public int SkipFirstNRows
		{
			get
			{
				// The stored text must be an integer, or int.Parse throws.
				return int.Parse(mIniData["common"]["SkipFirstNRows"]);
			}
			set
			{
				// Equal values return early, so the INI file is rewritten only on a real change.
				if (value == SkipFirstNRows)
				{
					return;
				}
				mIniData["common"]["SkipFirstNRows"] = value.ToString();
				OnPropertyChanged("SkipFirstNRows");
				SaveIniFile();
			}
		}

		public int SkipLastNRows
		{
			get
			{
				return int.Parse(mIniData["common"]["SkipLastNRows"]);
			}
			set
			{
				if (value == SkipLastNRows)
				{
					return;
				}
				mIniData["common"]["SkipLastNRows"] = value.ToString();
				OnPropertyChanged("SkipLastNRows");
				SaveIniFile();
			}
		}

		private IniData mIniData;

		private bool IsStarted = false;
		private const int START_IND = 0;
		private string mInputFileName;

		public string InputFileName
		{
			get
			{
				return mInputFileName;
			}
			set
			{
				if (value == mInputFileName)
				{
					return;
				}
				mInputFileName = value;
				OnPropertyChanged("InputFileName");
				OnPropertyChanged("CanStart");
			}
		}
		private string mOutputFileName;

		public string OutputFileName
		{
			get
			{
				return mOutputFileName;
			}
			set
			{
				if (value == mOutputFileName)
				{
					return;
				}
				mOutputFileName = value;
				OnPropertyChanged("OutputFileName");
				OnPropertyChanged("CanStart");
			}
		}

		public string ActionStr
		{
			get
			{
				return mIniData["common"]["Action"];
			}
			set
			{
				if (value == ActionStr)
				{
					return;
				}
				// A non-blank value that is not an integer is stored as empty, which the parsers
				// treat as the default action 1; TimeStr and TypeStr do the same, with defaults
				// 100 and 2.
				if (!string.IsNullOrWhiteSpace(value))
				{
					int temp = 0;
					if (!Int32.TryParse(value, out temp))
           			{
						value = "";
					}
				}
				mIniData["common"]["Action"] = value;
				OnPropertyChanged("ActionStr");
				SaveIniFile();
			}
		}

		public string TimeStr
		{
			get
			{
				return mIniData["common"]["Time"];
			}
			set
			{
				if (value == TimeStr)
				{
					return;
				}
				if (!string.IsNullOrWhiteSpace(value))
				{
					int temp = 0;
					if (!Int32.TryParse(value, out temp))
           			{
						value = "";
					}
				}
				mIniData["common"]["Time"] = value;
				OnPropertyChanged("TimeStr");
				SaveIniFile();
			}
		}

		public string TypeStr
		{
			get
			{
				return mIniData["common"]["Type"];
			}
			set
			{
				if (value == TypeStr)
				{
					return;
				}
				if (!string.IsNullOrWhiteSpace(value))
				{
					int temp = 0;
					if (!Int32.TryParse(value, out temp))
					{
						value = "";
					}
				}
                mIniData["common"]["Type"] = value;
				OnPropertyChanged("TypeStr");
				SaveIniFile();
			}
		}

		public bool PyroDesc
		{
			get
			{
				bool temp = false;
				// A missing or unparsable entry reads as false; the setter stores "True" or
				// "False".
				if (bool.TryParse(mIniData["common"]["PyroDesc"], out temp))
				{
					return temp;
				}
				return false;
			}
			set
			{
				if(value==PyroDesc)
				{
					return;
				}
				mIniData["common"]["PyroDesc"] = value.ToString();
				OnPropertyChanged("PyroDesc");
				SaveIniFile();
			}
		}

		private FileIniDataParser IniParser = new FileIniDataParser();

		public bool FileFormatType1
		{
			get
			{
				int temp = 0;
				if (Int32.TryParse(mIniData["common"]["FileFormatType"], out temp) && temp == Globals.FILE_FORMAT_EXPLO)
				{
					return true;
				}
				return false;
			}
			set
			{
				// Behaves like a radio button: clearing is ignored, and selecting another format
				// overwrites the single stored number.
				if (!value)
				{
					return;
				}
				if (FileFormatType1 == value)
				{
					return;
				}

				mIniData["common"]["FileFormatType"] = Globals.FILE_FORMAT_EXPLO.ToString();
				OnPropertyChanged("FileFormatType1");
				SaveIniFile();
			}
		}
		public bool FileFormatType2
		{
			get
			{
				int temp = 0;
				if (Int32.TryParse(mIniData["common"]["FileFormatType"], out temp) && temp == Globals.FILE_FORMAT_CSV)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (!value)
				{
					return;
				}
				if (FileFormatType2 == value)
				{
					return;
				}

				mIniData["common"]["FileFormatType"] = Globals.FILE_FORMAT_CSV.ToString();
				OnPropertyChanged("FileFormatType2");
				SaveIniFile();
			}
		}

		public bool FileFormatType3
		{
			get
			{
				int temp = 0;
				if (Int32.TryParse(mIniData["common"]["FileFormatType"], out temp) && temp == Globals.FILE_FORMAT_FIREMASTER)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (!value)
				{
					return;
				}
				if (FileFormatType3 == value)
				{
					return;
				}

				mIniData["common"]["FileFormatType"] = Globals.FILE_FORMAT_FIREMASTER.ToString();
				OnPropertyChanged("FileFormatType3");
				SaveIniFile();
			}
		}
		public bool FileFormatType4
		{
			get
			{
				int temp = 0;
				if (Int32.TryParse(mIniData["common"]["FileFormatType"], out temp) && temp == Globals.FILE_FORMAT_JALRINIX)
				{
					return true;
				}
				return false;
			}
			set
			{
				if (!value)
				{
					return;
				}
				if (FileFormatType4 == value)
				{
					return;
				}

				mIniData["common"]["FileFormatType"] = Globals.FILE_FORMAT_JALRINIX.ToString();
				OnPropertyChanged("FileFormatType4");
				SaveIniFile();
			}
		}

		public bool CanStart
		{
			get
			{
				// The file name setters also raise CanStart, so bound controls re-evaluate it
				// whenever either path changes.
				return (!IsStarted) && (!string.IsNullOrEmpty(InputFileName)) && (!string.IsNullOrEmpty(OutputFileName));
			}
		}

		public bool CanSelInputOutput
		{
			get
			{
				return (!IsStarted);
			}
		}

		public MainWindow()
		{
			// The INI is loaded before InitializeComponent so bindings created there can read it;
			// the path is the base directory concatenated with the file name.
			mIniData = IniParser.ReadFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "Converter.ini"));
			InitializeComponent();
			this.DataContext = this;
			Title = "Converter " + Globals.Version;
		}

		private void SaveIniFile()
		{
			IniParser.WriteFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "Converter.ini"), mIniData);
		}

		private void InputFile_Click(object sender, RoutedEventArgs e)
		{
			Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
			dlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
			if (dlg.ShowDialog() == true)
			{
				InputFileName = dlg.FileName;
				// The output path defaults to the input path plus ".out", so "show.txt" becomes
				// "show.txt.out".
				OutputFileName = InputFileName;
				OutputFileName += ".out";
			}
		}

		private void OutputFile_Click(object sender, RoutedEventArgs e)
		{
			Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
			dlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
			if (dlg.ShowDialog() == true)
			{
				OutputFileName = dlg.FileName;
			}
		}

		private IFileParser GetFileParser()
		{
			// The first set flag wins; with no valid format number the method returns null and
			// Convert_Click stops after logging its start.
			if (FileFormatType1)
			{
				return new FileParserType1();
			}
			if (FileFormatType2)
			{
				return new FileParserType2(PyroDesc);
			}
			if (FileFormatType3)
			{
				return new FileParserType3(PyroDesc);
			}
			if (FileFormatType4)
			{
				return new FileParserType4(PyroDesc);
			}
			return null;
		}
		private void Convert_Click(object sender, RoutedEventArgs e)
		{
			LogWindow.Items.Add("***Start***");
			IFileParser parser = GetFileParser();
			if (parser == null)
			{
				return;
			}
			LogWindow.Items.Add("Loading rows from file type " + parser.GetParserType() + ": " + InputFileName);
			try
			{
				List<string> lines = parser.GetLines(InputFileName);
				LogWindow.Items.Add(lines.Count() + " rows loaded");
				LogWindow.Items.Add("Skip " + SkipFirstNRows + " first rows and " + SkipLastNRows + " end rows");
				int id = 0;
				List<DataItem> data = new List<DataItem>();
				// Rows are indexed from zero: with 10 lines, 1 skipped at the start and 2 at the
				// end, rows 1 through 7 are processed; if the skips cover the whole file, none
				// are.
				for (int i = SkipFirstNRows; i < lines.Count() - SkipLastNRows; i++)
				{
					List<string> substr = parser.SplitLine(lines[i]);

					string msg;
					DataItem item = parser.ProcessRow(substr, id, ActionStr, TimeStr, TypeStr, out msg);
					if (item == null)
					{
						// An empty message marks a row to ignore; any message aborts the run and
						// clears the collected items, so nothing is written.
						if (string.IsNullOrEmpty(msg))
						{
							continue;
						}
						LogWindow.Items.Add("Row " + (i + 1) + ": " + msg);
						data.Clear();
						break;
					}
					// Position must stay below 1000, channel below 10000 and delay below 86400000
					// ms, one day; a breach aborts like a parse error.
					if (item.position >= 1000)
					{
						LogWindow.Items.Add("Row " + (i + 1) + ": Position is equal or greater than 1000");
						data.Clear();
						break;
					}
					if (item.ch >= 10000)
					{
						LogWindow.Items.Add("Row " + (i + 1) + ": Chanel is equal or greater than 10000");
						data.Clear();
						break;
					}
					if (item.delay >= 24 * 60 * 60 * 1000)
					{
						LogWindow.Items.Add("Row " + (i + 1) + ": Delay time is equal or greater than 24h");
						data.Clear();
						break;
					}
					data.Add(item);
					// id counts only accepted rows, so it records file order.
					id++;
				}
				if (data.Count != 0)
				{
					// The ThenBy on id keeps rows with equal delays in their file order.
					data = data.OrderBy(item => item.delay).ThenBy(item => item.id).ToList();
					int previousDelay = 0;
					id = 0;
					using (TextWriter writer = File.CreateText(OutputFileName))
					{
						writer.WriteLine("[");
						for (int i = 0; i < data.Count; i++)
						{
							DataItem item = data[i];
							item.id = id;
							// between is the gap to the previous item, starting from 0: delays 0,
							// 500 and 1200 give 0, 500 and 700.
							item.between = item.delay - previousDelay;
							previousDelay = item.delay;
							// After the ascending sort only the first item can go negative, when
							// its delay is below 0; the loop then stops, the closing bracket is
							// still written and the log reports 0 items.
							if (item.between < 0)
							{
								LogWindow.Items.Add("Between is less than 0. Row " + (i + 1));
								break;
							}
							// A comma follows every object except the last one in the list.
							item.Write(writer, i < data.Count - 1);
							id++;
						}
						writer.WriteLine("]");
					}
					LogWindow.Items.Add("Wrote " + id + " items");
				}
				else
				{
					LogWindow.Items.Add("Nothing to write");
				}
			}
			catch (Exception ex)
			{
				// Exceptions from file access or from int.Parse on a bad setting or cell end the
				// run here, with their message logged.
				LogWindow.Items.Add("Error: " + ex.Message);
			}
			LogWindow.Items.Add("***End***");
		}
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// When no valid format is stored, format 1 is selected, which also writes it to the
			// INI file.
			if (!FileFormatType1 && !FileFormatType2 && !FileFormatType3 && !FileFormatType4)
			{
				FileFormatType1 = true;
			}
		}
	}
}
