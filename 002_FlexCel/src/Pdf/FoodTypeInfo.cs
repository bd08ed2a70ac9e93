/*
 * Shared base for the taggers. PrescriptQueue writes one structure element object: a Type of
 * StructElem, a P entry, S as '/' plus the role name, and Alt when text is given. The callback's
 * entries come last, and everything is written between UpdatePosition and ShiftByte. AddStructTag
 * supplies a callback that writes the kids as a K entry through VariableInfo.ConvertIndexer.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class FoodTypeInfo
	{
		[Borrower()] protected readonly DifferentItem2 SettingsObject;
		[Borrower()] protected readonly Widget1 ValueTable;
		[Borrower()] protected readonly VariableInfo RuleEngine;
		protected FoodTypeInfo(Widget1 PdfArray, DifferentItem2 ProjectList, VariableInfo IsTableRef)
		{
			ValueTable = PdfArray;
			SettingsObject = ProjectList;
			RuleEngine = IsTableRef;
		}

		protected void PrescriptQueue(int BaseColumn, int KeyInt, string JsonKeyword, string DataFormatters, Action CurrentSecond)
		{
			// A parent number of zero or less means no parent element. The element is queued as a
			// root kid, and P uses the root's number, which is allocated on first use.
			if (KeyInt <= 0)
			{
				RuleEngine.GetCodeBlocks(BaseColumn);
			}

			IconCache.GoNext(SettingsObject, ValueTable, BaseColumn);
			OAuthChannel.UpdatePosition(ValueTable);
			OAuthChannel.LoadSettings(ValueTable, TPdfToken.TypeName, TPdfToken.StructElemName);
			int xObjectNumber = KeyInt <= 0? RuleEngine.UnclosedTest(SettingsObject):KeyInt;
			OAuthChannel.EditSeat(ValueTable, TPdfToken.PName, IconCache.MapWithRemap2(xObjectNumber));
			OAuthChannel.EditSeat(ValueTable, TPdfToken.SName, '/' + JsonKeyword);
			if (!string.IsNullOrEmpty(DataFormatters))
			{
				OAuthChannel.LogonUser(ValueTable, TPdfToken.AltName, DataFormatters);
			}
			CurrentSecond();
			OAuthChannel.ShiftByte(ValueTable);
			IconCache.TestFalse(ValueTable);
		}

		public int GetObjectIds(int MemberHidden)
		{
			return SettingsObject.Parenthesized(MemberHidden);
		}

		public void AddStructTag(int PreviousValue, int TableName, System.Collections.Generic.IEnumerable<int> UseLocalValue, string OAuthToken, string InstanceOf)
		{
			PrescriptQueue(PreviousValue, TableName, OAuthToken, InstanceOf, () => VariableInfo.ConvertIndexer(ValueTable, UseLocalValue));
		}
	}
}
