/*
 * Holds a rectangular range for a report element and maps it to shifted destination coordinates.
 * The range is either resolved once at construction or kept as a cell value that NullString
 * re-evaluates before every shift. PrintMethods reads the evaluated text first as a named range
 * and then as an A1-style reference. It sets the corners, sheet indexes and absolute flags that
 * NullString reads.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal abstract class RgbFunction: TimeOfDay, IDisposable
    {
        protected TOneCellValue ReplaceWith;
		/// <summary>
		/// Bottom row and right column of the range; the top row and left column live in the
		/// inherited OrderHelper and CachedFiles.
		/// </summary>
		protected int WidthPattern;
		protected int ShiftLeft;
		protected int StartXPos;
		protected int NewPageBlob;
		/// <summary>
		/// Absolute flags for the top row, left column, bottom row and right column, in that order;
		/// NullString leaves an absolute coordinate unshifted.
		/// </summary>
		protected bool SchedInst;
		protected bool UsedBytes;
		protected bool SspiHandle;
		protected bool IndentStack;

		internal RgbFunction(TOneCellValue HasDynamic, PopType PageRanges, int SqlFilter, int CatchClauses)
			: base(PageRanges, 0, 0, SqlFilter, CatchClauses)
		{
			if (HasDynamic != null) 
			{
				// Only a single Variant-typed token is resolved here; anything else is stored and
				// resolved again on each NullString call.
				if (HasDynamic.KeyValue == 1 && HasDynamic[0].InputDatabase == TConfigType.Variant) 
				{
					PrintMethods(HasDynamic);
				}
				else
				{
					ReplaceWith = HasDynamic;
				}
			}
		}

		protected void PrintMethods(TOneCellValue IsEndElement)
		{
			MongoFixture SocketConnt = new MongoFixture();
			SocketConnt.IListGeneric = IsEndElement.DarkGray;
			// The value is evaluated at offsets BlendComboBox-1 and RuleType-1. Its text is then
			// looked up as a name on the active sheet, and failing that with sheet index 0.
			IsEndElement.GetThread(BlendComboBox-1, RuleType-1, 0, 0, SocketConnt);
			TXlsNamedRange r = SocketConnt.IListGeneric.GetNamedRange(Instance1.MixedGeneric(SocketConnt.Buttons), -1, SocketConnt.IListGeneric.ActiveSheet);
			if (r == null) r = SocketConnt.IListGeneric.GetNamedRange(Instance1.MixedGeneric(SocketConnt.Buttons), -1, 0);
			if (r != null)
			{
				OrderHelper = r.Top;
				CachedFiles = r.Left;
				WidthPattern = r.Bottom;
				ShiftLeft = r.Right;
				// A range on the active sheet stores -1 for both sheet indexes. Named ranges never
				// set the absolute flags.
				if (r.SheetIndex != SocketConnt.IListGeneric.ActiveSheet)
				{
					StartXPos = r.SheetIndex;
					NewPageBlob = r.SheetIndex;
				}
				else
				{
					StartXPos = -1;
					NewPageBlob = -1;
				}
				SchedInst = false;
				UsedBytes = false;
				SspiHandle = false;
				IndentStack = false;
			}
			else
			{
				// The text is not a name, so it is split on the range separator and must give one
				// or two addresses. A single address such as B3 becomes a one-cell range whose end
				// equals its start, and an end without a sheet inherits the start's sheet.
				string[] ss = Instance1.MixedGeneric(SocketConnt.Buttons).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
				if (ss == null || (ss.Length != 2 && ss.Length != 1))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRef, Instance1.MixedGeneric(SocketConnt.Buttons));

				TCellAddress Thread = new TCellAddress(ss[0]);
				if (Thread.Sheet == null || Thread.Sheet.Length == 0) StartXPos = -1; else StartXPos = IsEndElement.DarkGray.GetSheetIndex(Thread.Sheet);
				OrderHelper = Thread.Row;
				CachedFiles = Thread.Col;
				SchedInst = Thread.RowAbsolute;
				UsedBytes = Thread.ColAbsolute;
				if (ss.Length > 1) 
				{
					Thread = new TCellAddress(ss[1]);
				}
				if (Thread.Sheet == null || Thread.Sheet.Length == 0) NewPageBlob = StartXPos; else NewPageBlob = IsEndElement.DarkGray.GetSheetIndex(Thread.Sheet);
				WidthPattern = Thread.Row;
				ShiftLeft = Thread.Col;
				SspiHandle = Thread.RowAbsolute;
				IndentStack = Thread.ColAbsolute;
			}
		}

		/// <summary>
		/// Outputs the top row, left column, bottom row and right column, each shifted unless
		/// marked absolute. A relative row gets TheFubuRequest and, once past Horizontal,
		/// TcpPortCmd as well; columns use Endregion, LocalId and RoundtripKind. Example: top row 5
		/// with TheFubuRequest 2, Horizontal 6 and TcpPortCmd 3 gives 7, which is past 6, so 10.
		/// </summary>
		protected void NullString(TTemplateShift OnKeyword, out int PairwiseUnique, out int MaxLevel, out int NumberReturned, out int PublicKeyToken)
		{
			if (ReplaceWith != null) PrintMethods(ReplaceWith);
			PairwiseUnique = RangeValidator;
			if (!SchedInst)
			{
				PairwiseUnique += OnKeyword.TheFubuRequest;
				if (PairwiseUnique > OnKeyword.Horizontal) PairwiseUnique += OnKeyword.TcpPortCmd;
			}
			NumberReturned = WidthPattern;
			if (!SspiHandle)
			{
				NumberReturned += OnKeyword.TheFubuRequest;
				if (NumberReturned > OnKeyword.Horizontal) NumberReturned += OnKeyword.TcpPortCmd;
			}
			MaxLevel = TcpPort;
			if (!UsedBytes)
			{
				MaxLevel += OnKeyword.Endregion;
				if (MaxLevel > OnKeyword.LocalId) MaxLevel += OnKeyword.RoundtripKind;
			}
			PublicKeyToken = ShiftLeft;
			if (!IndentStack)
			{
				PublicKeyToken += OnKeyword.Endregion;
				if (PublicKeyToken > OnKeyword.LocalId) PublicKeyToken += OnKeyword.RoundtripKind;
			}
		}

        #region IDisposable Members

		protected virtual void Dispose(bool PaddingLeft)
		{
			if (PaddingLeft)
			{
				if (ReplaceWith != null) ReplaceWith.Dispose();
				ReplaceWith = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	
        #endregion
    }
}
