/*
 * Parses a comma-separated sort list into column names, each flagged as descending when it ends in
 * DESC.
 */
using System;

namespace FlexCel.Report
{
	#region TColumnExpression
	internal struct DateAuto
	{
		internal string Packer;

		internal bool ThreadCount;

		/// <summary>
		/// Null gives null; otherwise there is one entry per comma. Example: "Name DESC, Age" gives
		/// Packer "Name" with ThreadCount true, then "Age" with ThreadCount false.
		/// </summary>
		public static DateAuto[] ReceiveMessage(string SelectionStart)
		{
			if (SelectionStart == null) return null;

			string[] StaffRatio = SelectionStart.Split(',');
			DateAuto[] FileHandles = new DateAuto[StaffRatio.Length];

			for (int DuplicateArea = 0; DuplicateArea < FileHandles.Length; DuplicateArea++)
			{
				FileHandles[DuplicateArea] = new DateAuto();
				string UriMap = StaffRatio[DuplicateArea].Trim();

				int TitleContents = UriMap.LastIndexOf(' ');
				FileHandles[DuplicateArea].Packer = UriMap;

				// The suffix is only read when the last space is past the first character and at
				// least two characters follow it; ASC is stripped but leaves ThreadCount false.
				if (TitleContents > 0 && TitleContents < UriMap.Length - 2)
				{
					string FunctionalControl = UriMap.Substring(TitleContents + 1).Trim();

					if (String.Equals(FunctionalControl, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						FileHandles[DuplicateArea].ThreadCount = true;
						FileHandles[DuplicateArea].Packer = UriMap.Substring(0, TitleContents).Trim();
					}
					else if (String.Equals(FunctionalControl, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						FileHandles[DuplicateArea].Packer = UriMap.Substring(0, TitleContents).Trim();
					}
				}
			}
			return FileHandles;
		}
	}
	#endregion //TColumnExpression	
}
