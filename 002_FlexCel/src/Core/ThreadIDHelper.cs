/*
 * Holds a workbook with an optional string and three integers; the four-argument constructor
 * chains to the five-argument one, passing null for the string.
 */
#pragma warning disable 1591

namespace FlexCel.Core
{
	#region matchInfo
	internal class ThreadIDHelper
	{
		[Borrower] public ExcelFile Resouces;
		internal string InputStream;
		internal int WholeDocument;
		internal int ReplayFromByte;
		internal int ServiceLogPath;

		internal ThreadIDHelper(ExcelFile File, int HighAddress, int VersionLo, int VersionHi):this(File, null, HighAddress, VersionLo, VersionHi)
		{
		}
		

		internal ThreadIDHelper(ExcelFile File, string ImagePath, int Height, int VersionLow, int VersionHigh)
		{
			Resouces = File;
			InputStream = ImagePath;
			WholeDocument = Height;
			ReplayFromByte = VersionLow;
			ServiceLogPath = VersionHigh;
		}
	}
	#endregion
}
