/*
 * Exposes a whole named table as a cell value. The constructor looks the name up with
 * GetTableInfo, requires both the result and its Deletetrigger table, and wraps them in a
 * DebugModeFlag. MatchStloc runs the base evaluation, then stores TheLastRoute for the current
 * OutIdx and puts the row count into AdditionMask. Dispose releases the DebugModeFlag.
 */
using System;
using FlexCel.Core;
using System.Data;

namespace FlexCel.Report
{
    internal class BlackVal : WhitespaceNode
	{
        #region Tokens
        private DebugModeFlag DateOnly;
        #endregion

        internal BlackVal(string ImportFromFile, TOneCellValue AddressFamily, string Normalize, int JobFiles, FlexCelReport OutputFiles)
			: base(ImportFromFile, TValueType.FullDataSetCaptions, JobFiles)
        {
			AXmlParser DataForThisRow = OutputFiles.GetTableInfo(Normalize);
            // A missing table info and a missing Deletetrigger table raise the same
            // ErrDataSetNotFoundInExpression error.
            if (DataForThisRow == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, Normalize, string.Empty);
            VirtualDataTable DataSet = DataForThisRow.Deletetrigger;
            if (DataSet == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, Normalize, string.Empty);
            this.DateOnly = new DebugModeFlag(Normalize, DataSet, OutputFiles.Visited, OutputFiles.CurrentOS, null, string.Empty, OutputFiles);
        }

        protected override void MatchStloc(int CanSplit, int AsyncAwait, int DefaultLayout, int FooValueBar, ErrorDialog IsInReplace)
        {
			base.MatchStloc(CanSplit, AsyncAwait, DefaultLayout, FooValueBar, IsInReplace);
			// An empty table yields a null value, but AdditionMask is still set, to 0.
			if (this.DateOnly.ReceiveCalls > 0)
			{
				IsInReplace.GenericExecute = this.DateOnly.TheLastRoute(IsInReplace.OutIdx);
			}
			else
			{
				IsInReplace.GenericExecute = null;
			}
			IsInReplace.AdditionMask = this.DateOnly.ReceiveCalls;
        }

		protected override void Dispose(bool VisitorPlugins)
		{
			try
			{
                // The wrapped DebugModeFlag is released only on explicit disposal; base disposal
                // runs even if this throws.
                if (VisitorPlugins && DateOnly != null) DateOnly.Dispose();
			}
			finally
			{
				base.Dispose(VisitorPlugins);
			}
		}
	}
}
