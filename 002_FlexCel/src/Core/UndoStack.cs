/*
 * Holds two zero-based offsets. On evaluation it asks the workbook for a what-if table at those
 * offsets plus one, then reads one cell of it under a new evaluation state. The new state records
 * the calling cell and two address slots, SharedCache and Coral, filled from the table's two out
 * addresses or zeroed. Interrupted and GuardFail carry the values read at the table edges.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class UndoStack: TParsedToken
	{
		#region Constructors
		internal UndoStack(int Models, int VisualLength):base(0)
		{
			RealNameOffset = Models;
			TrueBlock = VisualLength;
		}
		#endregion

		#region Tokens
		internal int RealNameOffset;
		internal int TrueBlock;
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.CharsAll;}}
		#endregion

		#region Comparer
		internal override bool GetCursorPos(TParsedToken ExampleUrl)
		{
			if (!base.GetCursorPos(ExampleUrl)) return false;
			UndoStack OldLocaleOnFree = ExampleUrl as UndoStack;
			if (OldLocaleOnFree == null) return false;

			if (OldLocaleOnFree.RealNameOffset != RealNameOffset || OldLocaleOnFree.TrueBlock != TrueBlock) return false;

			return true;
		}
		#endregion
		internal override object Evaluate(TParsedTokenList IsWin32, TFormulaCellContext TypeUnderTest, TRangeAggregator IsDisabled, TEvalState TriggerFlags, TEvaluationId GuidValue)
		{
			// Only the final Adjust runs under sb1; the two edge reads below still use the
			// caller's TriggerFlags.
			TEvalState sb1 = TriggerFlags.Redraw();
			sb1.Lighten = TypeUnderTest.Emails + 1;
			sb1.RegistryUrlKey = TypeUnderTest.SubFactories + 1;
			sb1.InterfaceType = TypeUnderTest.Sheet;
			if (TypeUnderTest.Workbook == null) return TFlxFormulaErrorValue.ErrNA;
			TCellAddress EmptyKeys, OnAuthenticate;
			TXlsCellRange LateFrom = TypeUnderTest.Workbook.GetWhatIfTable(TypeUnderTest.Sheet, RealNameOffset + 1, TrueBlock + 1, out EmptyKeys, out OnAuthenticate);
			if (LateFrom == null) return TFlxFormulaErrorValue.ErrNA;

			// All three fields are written in both branches, so nothing from Redraw is left in the
			// slot.
			if (EmptyKeys != null)
			{
				sb1.SharedCache.XmlModeStack = TypeUnderTest.Sheet;
				sb1.SharedCache.MyNullableInt = EmptyKeys.Row;
				sb1.SharedCache.WhiteList = EmptyKeys.Col;
			} 
			else
			{
				sb1.SharedCache.XmlModeStack = 0;
				sb1.SharedCache.MyNullableInt = 0;
				sb1.SharedCache.WhiteList = 0;
			}
			
			if (OnAuthenticate != null)
			{
				sb1.Coral.XmlModeStack = TypeUnderTest.Sheet;
				sb1.Coral.MyNullableInt = OnAuthenticate.Row;
				sb1.Coral.WhiteList = OnAuthenticate.Col;
			}
			else
			{
				sb1.Coral.XmlModeStack = 0;
				sb1.Coral.MyNullableInt = 0;
				sb1.Coral.WhiteList = 0;
			}

			if (LateFrom.Top <= 0) return TFlxFormulaErrorValue.ErrRef;

			// Both values are the range's Top and Left minus one; Top 3 and Left 2 give 2 and 1.
			int left = LateFrom.Top - 1;
			int right = LateFrom.Left - 1;

			int topLeftRow;
			int topLeftCol;

			// For a calling cell with Emails 4 and SubFactories 6, and Top 3 and Left 2: when both
			// RegisterCore calls are false, Interrupted is the cell at (2, 7), GuardFail the cell
			// at (5, 1), and the result is read at (2, 1). When both are true, it is read at (5,
			// 7).
			if (sb1.SharedCache.RegisterCore()) {topLeftCol = TypeUnderTest.SubFactories + 1; sb1.Interrupted = null;}
			else
			{
				topLeftCol = right;

				sb1.Interrupted = TypeUnderTest.Workbook.Adjust(TypeUnderTest.Sheet, left, TypeUnderTest.SubFactories + 1, -1, TriggerFlags, GuidValue);
			} 

			if (sb1.Coral.RegisterCore()) {topLeftRow = TypeUnderTest.Emails + 1; sb1.GuardFail = null;}
			else
			{
				topLeftRow = left;

				sb1.GuardFail = TypeUnderTest.Workbook.Adjust(TypeUnderTest.Sheet, TypeUnderTest.Emails + 1, right, -1, TriggerFlags, GuidValue);
			} 

			return TypeUnderTest.Workbook.Adjust(TypeUnderTest.Sheet, topLeftRow, topLeftCol, -1, sb1, GuidValue);
		}
	}
}
