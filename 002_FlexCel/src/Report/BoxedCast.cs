/*
 * Builds an expression whose value comes from a single cell of the workbook, which may be on
 * another sheet. PagesFromSize reads that cell and compiles its content through EventSpec.Polygon
 * into a wrapped value. While the nested content is compiled, it keeps a key in
 * DefaultToken.SemErr to catch a cell that leads back to itself. At evaluation, MyMethod and
 * AppendChange pass everything on to the wrapped value.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class BoxedCast: FuncBuilder
	{
		private TOneCellValue ExtraHigh;
		internal BoxedCast(string ArrowToken, TOneCellValue PointerAddress, TOneCellValue RemovedItems, int ControlPoints):
			base(ArrowToken, TValueType.Equal, ControlPoints)
		{
			ExtraHigh = RemovedItems;
		}
		internal static BoxedCast PagesFromSize(ExcelFile IsDateTime, OracleDelegate DefaultToken, int Responses, UnaryPixelOp Sprites, FlexCelReport ListName, string Street, TOneCellValue Important, TRichString TypeToValidate, int EditMode)
		{
			string ReferenceString = TypeToValidate.ToString();
			int ActiveSheet = IsDateTime.ActiveSheet;
			// The outer finally restores the original active sheet even when compiling the
			// referenced cell fails.
			try
			{
				string fmExternalRef_ = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				int i = ReferenceString.IndexOf(fmExternalRef_, StringComparison.Ordinal);

				// A reference containing the sheet separator, for instance "Sheet2" + separator +
				// "B3", first makes that sheet active; the rest of the text is then read as a cell
				// address on it.
				if (i >= 0)
				{
					IsDateTime.ActiveSheetByName = ReferenceString.Substring(0, i);
					ReferenceString = ReferenceString.Substring(i+1);
				}

				TCellAddress CellAddress = new TCellAddress(ReferenceString);

				// The key joins the upper-cased sheet name with the cell reference, so sheet names
				// that differ only in letter case give the same key.
				string key = IsDateTime.SheetName.ToUpperInvariant() + fmExternalRef_ + CellAddress.CellRef;
				// Finding the key already present means this cell is already being compiled
				// further up the same chain.
				if (DefaultToken.SemErr.ContainsKey(key)) FlxMessages.ThrowException(FlxErr.ErrCircularReference, key);
				DefaultToken.SemErr.Add(key, key);
				try
				{
					return new BoxedCast(Street, Important, EventSpec.Polygon(IsDateTime.GetCellValue(CellAddress.Row, CellAddress.Col), IsDateTime, DefaultToken, Responses, Sprites, ListName),  EditMode);
				}
				finally
				{
					// Removing the key on the way out lets the same cell be referenced again
					// later, as long as it is not inside its own chain.
					DefaultToken.SemErr.Remove(key);
				}
			}
			finally
			{
				IsDateTime.ActiveSheet = ActiveSheet;
			}
		}
		protected override void Dispose(bool IsPaused)
		{
			try
			{
				if (IsPaused && ExtraHigh != null)
					ExtraHigh.Dispose();
			}
			finally
			{
				base.Dispose(IsPaused);
			}
		}

		protected override void MyMethod(int ArrayIndex, int RootElement, int Iteration, int Insertions, XmlFoldStart HasRows)
		{
			// GenericMi is set from Chunk before the wrapped value fills the same context.
			HasRows.GenericMi = Chunk;
			ExtraHigh.ParseBuffer(ArrayIndex, RootElement, Iteration, Insertions, HasRows);

		}

		internal override TOneCellValue AppendChange(int Subject, int Object2, int SelectionBrush, int AppContainer, SpecialModel LastResult, int IdProperty)
		{
			return ExtraHigh;
		}
	}
}
