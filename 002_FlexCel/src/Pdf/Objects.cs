/*
 * Holds the structure data of one sheet for tagged PDF output. EqualityUnit knows the sheet's
 * element id, an optional GradientTool and the SimpleService items under it, and writes the sheet
 * element through an IPdfTagger with its kids listed in order.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class Credentials
	{
		public int this[int ContentMD5]
		{
			get
			{
				return 0;
			}

			set
			{								
			}
		}

		public int ResultNode;
	}

	internal class EqualityUnit
	{
		public readonly int CallFilters;
		public List<SimpleService> Options = new List<SimpleService>();
		GradientTool LastChange = null;
		FlexCel.Core.TSheetType FieldDef;
		internal EqualityUnit(int Reputation, int EscapeChar, int TypeCharacter, int NewNode, int CaretOpacity, bool IsUserDefined, FlexCel.Core.TSheetType CorEval)
		{
			CallFilters = Reputation;
			FieldDef = CorEval;
			// A GradientTool exists only when EscapeChar is positive; FrameData uses it unchecked,
			// so Shortened should be checked first.
			if (EscapeChar > 0) LastChange = new GradientTool(EscapeChar, TypeCharacter, NewNode, CaretOpacity, IsUserDefined);
		}

		internal void HandleJoins(SimpleService EqualsSign)
		{
			Options.Add(EqualsSign);
		}

		/// <summary>
		/// The GradientTool writes its own part first; then the sheet element is written with
		/// parent CommandText and no alternate text.
		/// </summary>
		internal void EndMethod(int CommandText, IPdfTagger BsonNull)
		{
			if (LastChange != null) LastChange.UnloadSymbols(CallFilters, BsonNull);
			BsonNull.AddStructTag(CallFilters, CommandText, SetMemberValue(), OnScrollChange(), null);
		}

		/// <summary>
		/// Other and any unlisted sheet type map to Worksheet.
		/// </summary>
		private string OnScrollChange()
		{
			switch (FieldDef)
			{
				case FlexCel.Core.TSheetType.Chart: return "Chartsheet";
				case FlexCel.Core.TSheetType.Dialog: return "Dialogsheet";
				case FlexCel.Core.TSheetType.Macro: return "Macrosheet";
				case FlexCel.Core.TSheetType.Other:
				default: return "Worksheet";
				
			}
		}

		/// <summary>
		/// Kids are produced lazily: the GradientTool's consecutive ids first, then each option's
		/// block. Example: FavoriteColor 10 with StateHasItems 2, then an option with ExpectedJson
		/// 20 and SubSource 3, gives 10, 11, 20, 21, 22.
		/// </summary>
		private IEnumerable<int> SetMemberValue()
		{
			if (LastChange != null)
				for (int Local_i = 0; Local_i < LastChange.StateHasItems; Local_i++)
				{
					yield return LastChange.FavoriteColor + Local_i;
				}

			for (int Local_i = 0; Local_i < Options.Count; Local_i++)
				for (int Local_k = 0; Local_k < Options[Local_i].SubSource; Local_k++)
				{
					yield return Options[Local_i].ExpectedJson + Local_k;
				}
		}

		internal int FrameData()
		{
			return LastChange.YyFinal;
		}

		internal void SetILMap(int EventLog, int HasWidget, int Authority)
		{
			// Ignored when Authority is 0 or there is no GradientTool.
			if (Authority == 0 || LastChange == null) return;
			LastChange.PutBlockImpl(EventLog, HasWidget, Authority);
		}

		public bool Shortened
		{
			get
			{
				return LastChange != null;
			}
		}
	}

}
