/*
 * Evaluates the expression held in another cell of the template, given by its address. The factory
 * reads that cell's value from the workbook, switching to the named sheet when the address carries
 * a sheet part, and wraps it in a cell-value node. A shared depth counter guards against cells
 * that refer back to each other. Evaluation and result selection both delegate to that one node.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	///<summary>
	/// Evaluates the expression stored in another cell of the template, given by its address.
	///</summary>
	internal class EventsModule: ResolveOptions
	{
		private readonly TOneCellValue IndexDelegate;

		internal EventsModule(string AnIEnumerable, TOneCellValue TypExpression, TOneCellValue EscapedValue, int Brightness): base(AnIEnumerable, TValueType.Equal, Brightness)
		{
			IndexDelegate = EscapedValue;
		}

		internal static EventsModule TryAddRule(ExcelFile AnotherThing, CInt32Id Political, int ListItemText, Sprite DBUserName, FlexCelReport HasFields, string ILStart, TOneCellValue LockTime, TRichString HasPath, int RuntimeValue)
		{
			string StrLoc = HasPath.ToString();

			// The active sheet is saved before any switch and restored in the finally block, so
			// the caller's sheet is unchanged even if the address is invalid or a circular
			// reference is raised.
			int sheet = AnotherThing.ActiveSheet;
			try
			{
				string ExternalRef = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				int ExtRef = StrLoc.IndexOf(ExternalRef, StringComparison.Ordinal);

				if (ExtRef >= 0)
				{
					// Text before the external-reference token names the sheet. The substring
					// after it starts one character past the token's position and is parsed as the
					// cell address.
					AnotherThing.ActiveSheetByName = StrLoc.Substring(0, ExtRef);
					StrLoc = StrLoc.Substring(ExtRef + 1);
				}

				TCellAddress Addr = new TCellAddress(StrLoc);

				// The counter is shared through Political, so nested lookups add up. Once it
				// passes the report's recursion limit a circular reference error names the sheet
				// and cell.
				Political.IsScavenged++;

				if (Political.IsScavenged > HasFields.ExpressionRecursionLimit)
				{
					string Ref = AnotherThing.SheetName.ToUpperInvariant() + ExternalRef + Addr.CellRef;
					FlxMessages.ThrowException(FlxErr.ErrCircularReference, Ref);
				}

				EventsModule Result = new EventsModule(ILStart, LockTime, TextboxHelper.AtomHat1(AnotherThing.GetCellValue(Addr.Row, Addr.Col), AnotherThing, Political, ListItemText, DBUserName, HasFields), RuntimeValue);
				// The counter is lowered again after this cell is built, so sibling lookups are
				// not counted as nesting.
				Political.IsScavenged--;
				return Result;
			}
			finally
			{
				AnotherThing.ActiveSheet = sheet;
			}
		}

		protected override void Dispose(bool TestClient)
		{
			try
			{
				if (TestClient)
				{
					if (IndexDelegate != null) IndexDelegate.Dispose();
				}
			}
			finally
			{
				base.Dispose(TestClient);
			}
		}

		protected override void DumpOptions(int HasOverloads, int ZOrder, int IsComment, int SASToken, ExecutionState Quantity)
		{
			Quantity.ConstantsID = AzureAccess;
			IndexDelegate.SaveSettings(HasOverloads, ZOrder, IsComment, SASToken, Quantity);
		}

		override internal TOneCellValue SetFileSize(int SymbolStream, int BlobString, int Sources, int OnFound, OrderDtoString UrlData, int NotRequired)
		{
			// Always the referenced cell's node, whatever the row and state arguments are.
			return IndexDelegate;
		}
	}
}
