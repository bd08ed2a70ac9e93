using System;

namespace FlexCel.Report
{
	internal class QueryArguments
	{
		internal FakeSettings CharsUsed;
		internal double TestRunTime;
		internal int InnerCache;
		internal bool ErrorSource;
		internal FlexCel.Core.TAutofitMerged JobRunTime; 

		internal QueryArguments()
		{
			// Default options: scale 1, flag on, merged cells autofitted on their last cell.
			CharsUsed = FakeSettings.OriginalPanel;
			TestRunTime = 1;
			ErrorSource = true;
			JobRunTime = FlexCel.Core.TAutofitMerged.OnLastCell;
		}
	}

	/// <summary>
	/// A case-insensitive dictionary of name - value pairs.
	/// </summary>
	internal sealed class PanTool : System.Collections.Generic.Dictionary<string, object>
	{
		/// <summary>
		/// Creates a new empty PanTool
		/// </summary>
		public PanTool()
			: base(StringComparer.OrdinalIgnoreCase)
		{			
		}
	}

	/// <summary>
	/// Case-insensitive dictionary of names to cell values.
	/// </summary>
	internal sealed class SeatType : System.Collections.Generic.Dictionary<string, TOneCellValue>
	{
		/// <summary>
		/// Creates a new empty SeatType
		/// </summary>
		public SeatType()
			: base(StringComparer.OrdinalIgnoreCase)
		{			
		}
	}		

	/// <summary>
	/// A case-insensitive dictionary of string pairs.
	/// </summary>
	internal sealed class Prefix: System.Collections.Generic.Dictionary<string, string>
	{
		/// <summary>
		/// Creates a new empty Prefix.
		/// </summary>
		public Prefix()
			: base(StringComparer.OrdinalIgnoreCase)
		{			
		}		
	}
}
