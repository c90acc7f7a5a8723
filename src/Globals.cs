using System;

namespace Converter
{
	class Globals
	{
		/// <summary>
		/// These values are stored in the INI file as the format number and must stay 1 to 4.
		/// </summary>
		public const int FILE_FORMAT_EXPLO = 1;
		public const int FILE_FORMAT_CSV = 2;
		public const int FILE_FORMAT_FIREMASTER = 3;
		public const int FILE_FORMAT_JALRINIX = 4;
		public static string Version = "3.7.1";
	}
}
