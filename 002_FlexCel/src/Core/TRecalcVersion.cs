namespace FlexCel.Core
{
	/// <summary>
	/// Which Excel version a saved file says it was last calculated with. When the Excel opening
	/// the file is newer than this version, it recalculates the file on load, and asks to save it
	/// when closing.
	/// </summary>
	public enum TRecalcVersion
	{
		/// <summary>Save the version of the file that was opened, or the latest known for new files.</summary>
		SameAsInputFile,

		/// <summary>Save a version that makes every Excel recalculate the file on load.</summary>
		AlwaysRecalc,

		/// <summary>Save no version, so Excel never recalculates on load.</summary>
		Never,

		/// <summary>Write no version record at all.</summary>
		DontSet,

		/// <summary>Excel 2003.</summary>
		Excel2003,

		/// <summary>Excel 2007.</summary>
		Excel2007,

		/// <summary>Excel 2010.</summary>
		Excel2010,

		/// <summary>Excel 2013.</summary>
		Excel2013,

		/// <summary>Excel 2016.</summary>
		Excel2016,

		/// <summary>Excel 2019.</summary>
		Excel2019,

		/// <summary>Excel 2021.</summary>
		Excel2021,

		/// <summary>Excel 2023 (Microsoft 365).</summary>
		Excel2023,

		/// <summary>The latest Excel version this library knows of.</summary>
		LatestKnownExcelVersion
	}
}
