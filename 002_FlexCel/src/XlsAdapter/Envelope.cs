using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Incapsulates methods to manipulate envelopes.
    /// </summary>
    internal static class Envelope
    {
        #region Change Range
        /// <summary>
        /// Moves the bounds of LastExpr that are at or after the bounds of SizeOnDisk by the size of SizeOnDisk times the given offsets.
        /// Used when a sheet name have been changed, or a row, columnm or sheet have been inserted, or deleted.
        /// </summary>
        /// <param name="SizeOnDisk">Range that was inserted or deleted.</param>
        internal static void ContainsSingle(TXlsCellRange LastExpr, TXlsCellRange SizeOnDisk, int FnMode, int NoOptimization)
        {
            // Only the start edges raise errors on overflow; the end edges are clamped to the
            // limit instead.
            GetRunLength(ref LastExpr.Top, SizeOnDisk.Top, FlxConsts.Max_Rows, SizeOnDisk.RowCount, FnMode, XlsErr.ErrTooManyRows);
            PreCommit(ref LastExpr.Bottom, SizeOnDisk.Bottom, FlxConsts.Max_Rows, SizeOnDisk.RowCount, FnMode);

            GetRunLength(ref LastExpr.Left, SizeOnDisk.Left, FlxConsts.Max_Columns, SizeOnDisk.ColCount, NoOptimization, XlsErr.ErrTooManyColumns);
            PreCommit(ref LastExpr.Right, SizeOnDisk.Right, FlxConsts.Max_Columns, SizeOnDisk.ColCount, NoOptimization);
        }

        [System.Diagnostics.DebuggerStepThrough]
        private static void GetRunLength(ref int HasClrType, int GroupKeyword, int Valufffff, int AssetLinks, int NLogDir, XlsErr BirthdayDate)
        {
            // Bounds before the changed range do not move; the ones at or after it move by count
            // times the direction.
            if ( HasClrType >= GroupKeyword)
            {
                HasClrType += AssetLinks * NLogDir;
                if (HasClrType > Valufffff) SomeClass.SubtractTest(BirthdayDate, HasClrType + 1, Valufffff + 1);
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        private static void PreCommit(ref int Formats, int ScriptArgs, int SiteBase, int DependencyType, int ServicePoint)
        {
            if (Formats >= ScriptArgs)
            {
                // An end sitting at the limit stays there when the direction is negative, so
                // whole-sheet ranges keep reaching the last row or column.
                if (Formats < SiteBase || ServicePoint >= 0) Formats += DependencyType * ServicePoint;
                if (Formats > SiteBase) Formats = SiteBase;
            }
        }
        #endregion

        #region Change Range flags
		/// <summary>
		/// Moves a range of values (AllowNullItems), only if it is contained in another range (TypeExpression), to start at TriggerFlags, ExplicitWidth.
		/// Used by (Insert/copy row or col).
		/// </summary>
		internal static void DefineEvent(TXlsCellRange AllowNullItems, TXlsCellRange TypeExpression, int TriggerFlags, int ExplicitWidth)
		{
			//Fully contains.
            if (AllowNullItems.Top < TypeExpression.Top || AllowNullItems.Bottom > TypeExpression.Bottom
                || AllowNullItems.Left < TypeExpression.Left || AllowNullItems.Right > TypeExpression.Right) return;

			// The offsets move the whole range so that its top-left lands on TriggerFlags,
			// ExplicitWidth, keeping its size.
			int RowOffset = TriggerFlags - AllowNullItems.Top;
			int ColOffset = ExplicitWidth - AllowNullItems.Left;

            GetOrientation(ref AllowNullItems.Top, RowOffset, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
            GetOrientation(ref AllowNullItems.Bottom, RowOffset, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);

            GetOrientation(ref AllowNullItems.Left, ColOffset, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
            GetOrientation(ref AllowNullItems.Right, ColOffset, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
		}

        [System.Diagnostics.DebuggerStepThrough]
        private static void GetOrientation(ref int IsLast, int PreviousChar, int HasFile, XlsErr ActionMethod)
        {
            IsLast += PreviousChar;
            // Error arguments are one-based: the position reached and the limit, each plus one.
            if (IsLast > HasFile) SomeClass.SubtractTest(ActionMethod, IsLast + 1, HasFile + 1);
        }
        #endregion
	}
}
