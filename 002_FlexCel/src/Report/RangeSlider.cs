namespace FlexCel.Report
{
	/// <summary>
	/// Internal class used to store, statistics, row, column and sheet information.
	/// </summary>
	internal class RangeSlider 
	{
		internal int RefValue;
		internal int FnDo11;

		internal int FirstPrimitive;
		internal ConditionAdded NewBsonString;
		internal ConditionAdded LayoutDvorak;
		internal object RelationalMask;
		internal TValueType CheckRed;

		/// <summary>
		/// Row number in the table being generated. You can be in any row of the spreadsheet.
		/// </summary>
		internal int ObjectTypes;
		internal int IsAdded;

		internal CommandBinder MethodMapKey;

		internal Foreach Faults;
		internal OptionChanged CreateInstance;

		internal bool InNsSymbol;
		internal bool Return;
		internal TBandType VerbatimBit;

		internal SubSubSource LITERAL;
		internal FlexCel.Core.Model5 ResolveAll;

		internal FlexCel.Core.ExcelFile BlueLevels;
		internal CV_prop Labeled;
		internal NewImageDialog JobnameField;
		internal NewImageDialog CmapIndex;


		internal RangeSlider()
		{
			// Sets the per-cell fields to their "unset" state; the four fields below are not
			// touched by it and keep their values across a reuse.
			CopyItemsTo();
			Labeled = null;
			JobnameField = null;
			CmapIndex = null;
			BlueLevels = null;
		}

		internal RangeSlider(FlexCel.Core.Model5 CodeValue1) : this()
		{
			ResolveAll = CodeValue1;
		}

		internal void CopyItemsTo()
		{
			// A value of -1 marks these positions as not set.
			RefValue = -1;
			FnDo11 = -1;
			FirstPrimitive = -1;
			NewBsonString = null;
			LayoutDvorak = null;
			RelationalMask = null;
			CheckRed = TValueType.Comment;
			ObjectTypes = 0;
			IsAdded = 0;
			MethodMapKey = null;
			Return = false;
			VerbatimBit = TBandType.Orange;
		}
	}
}
