/*
 * Tags marked content on one page. AddContentTag writes an element whose K is the content number
 * and whose Pg is the page, and stores the element number at that index. TryHandleUndo writes the
 * stored numbers as one array object, with null for gaps, and returns the number it was written
 * under. It returns -1 when nothing was tagged.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class SkillEvent: FoodTypeInfo, IPdfPageTagger, IPdfTagger
	{
		private readonly int PageObject;
		private readonly List<int> PointValue;

		public SkillEvent(Widget1 DateInput, DifferentItem2 OperationContext, VariableInfo DefTable, int ValueThree):
			base(DateInput, OperationContext, DefTable)
		{
			PageObject = ValueThree;
			PointValue = [];
		}

		public void AddContentTag(int BaselineTag, int NodeTag, int IsLocalFlag, string GetValueTyped, string Sender)
		{
			PrescriptQueue(BaselineTag, NodeTag, GetValueTyped, Sender, () => {OAuthChannel.ExistingEvent(ValueTable, TPdfToken.KName, IsLocalFlag);
				OAuthChannel.EditSeat(ValueTable, TPdfToken.PgName, IconCache.MapWithRemap2(PageObject));
			});

			// Pads gaps with -1: content numbers 0 and 2 tagged as elements 40 and 41 give [40,
			// -1, 41].
			while (PointValue.Count <= IsLocalFlag)
			{
				PointValue.Add(-1);
			}
			PointValue[IsLocalFlag] = BaselineTag;
		}

		internal int TryHandleUndo()
		{
			if (PointValue.Count <= 0) return -1;

			int LazyOptions = SettingsObject.RemapMany();
			IconCache.GoNext(SettingsObject, ValueTable, LazyOptions);

			LeafEnumerate.TestUsername(ValueTable, TPdfTokens.GetString(TPdfToken.OpenArray));
			foreach (int i in PointValue)
			{
				if (i < 0)
				{
					LeafEnumerate.VisitChoice(ValueTable, TPdfTokens.GetString(TPdfToken.NullText));
				}
				else
				{
					IconCache.AllColumns(ValueTable, i);
				}
			}
			LeafEnumerate.VisitChoice(ValueTable, TPdfTokens.GetString(TPdfToken.CloseArray));

			IconCache.TestFalse(ValueTable);
			return LazyOptions;
		}
	}
}
