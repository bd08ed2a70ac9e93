/*
 * Two WriterChain steps each delete a single line of cells and then update the MockRealm tracker.
 * RetryEx removes one row across a column span, and ValueTypes removes one column across a row
 * span. Ambiguous offsets rows and ForceOneLine offsets columns.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class RetryEx : WriterChain
	{
		internal int TransStart;

		internal RetryEx(int ResetPeriod, int IsProcessing, int ImageLoader)
			: base(TimeReporter.DataGrid, ResetPeriod, IsProcessing)
		{
			TransStart = ImageLoader;
		}

        internal override void TestTryCatch(ExcelFile AllVariables, InsertMessage CurrentEntries, MockRealm TiltFactor)
		{
			// With HasMethods 4, Ambiguous 2, EndLine 1, TransStart 3 and ForceOneLine 0, this
			// deletes row 6 across columns 1 to 3.
			AllVariables.DeleteRange(new TXlsCellRange(HasMethods + CurrentEntries.Ambiguous, EndLine + CurrentEntries.ForceOneLine, HasMethods + CurrentEntries.Ambiguous, TransStart + CurrentEntries.ForceOneLine), TFlxInsertMode.ShiftRangeDown);
			TiltFactor.SetupDocuments(-1, EndLine + CurrentEntries.ForceOneLine, TransStart + CurrentEntries.ForceOneLine, CurrentEntries.ForceOneLine);
			// FrameFunc drops by one to match the single deleted row.
			TiltFactor.FrameFunc = TiltFactor.FrameFunc - 1;
		}
	}

    /// <summary>
    /// Delete and update range.
    /// </summary>
    internal class ValueTypes : WriterChain
    {
        internal int TheBinder;

        internal ValueTypes(int ChildNodes, int RootVisual, int Heading)
            : base(TimeReporter.SavedHomePath, RootVisual, ChildNodes)
        {
            TheBinder = Heading;
        }
        internal override void TestTryCatch(ExcelFile NotOrdered, InsertMessage SampleSize, MockRealm RenderContext)
        {
            NotOrdered.DeleteRange(new TXlsCellRange(HasMethods + SampleSize.Ambiguous, EndLine + SampleSize.ForceOneLine, TheBinder + SampleSize.Ambiguous, EndLine + SampleSize.ForceOneLine), TFlxInsertMode.ShiftRangeRight);
            RenderContext.Inflate(-1, HasMethods + SampleSize.Ambiguous, TheBinder + SampleSize.Ambiguous, SampleSize.Ambiguous);
            // BodyRole drops by one to match the single deleted column.
            RenderContext.BodyRole = RenderContext.BodyRole - 1;
        }
    }
}
