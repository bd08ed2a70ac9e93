/*
 * Describes one sheet's structure element. The constructor creates a TraceHelper only when
 * transpositionSpanEnd is positive; CombinePath collects SpecialsBag entries. CreateObject first
 * lets any TraceHelper emit its own tags, then passes AddStructTag this element's id, the start
 * page, a lazily yielded id list and a name chosen by sheet type.
 */
#region Using directives

using System.Collections.Generic;
using FlexCel.Core;

#endregion

namespace FlexCel.Pdf
{
	#region OrderSeat
	internal class OrderSeat
	{
		public List<SpecialsBag> Roles = new List<SpecialsBag>();
		internal OrderSeat(int pageRole, int transpositionSpanEnd, int transpositionIndex, int baseFormatIndex, int textFormatIndex, bool autoSaveTemp, TSheetType TheType)
		{
			RelyingParty = TheType;
			JobtypeField = pageRole;
			if (transpositionSpanEnd > 0)
			{
				TheFiles = new TraceHelper(transpositionSpanEnd, transpositionIndex, baseFormatIndex, textFormatIndex, autoSaveTemp);
			}
		}
		internal void CombinePath(SpecialsBag css)
		{
			Roles.Add(css);
		}

		
		internal void CreateObject(int startPage, IPdfTagger tagger)
		{
			if (TheFiles != null)
			{
				TheFiles.GetFilesIn(JobtypeField, tagger);
			}

			tagger.AddStructTag(JobtypeField, startPage, SetHint(), AddVariable(), null);
		}
		
		private string AddVariable()
		{
			string TagName;
			switch(RelyingParty)
			{
				case TSheetType.Chart:
					TagName = "Chartsheet";
					break;
				case TSheetType.Dialog:
					TagName = "Dialogsheet";
					break;
				case TSheetType.Macro:
					TagName = "Macrosheet";
					break;
				// Worksheets and any unlisted sheet type fall back to "Worksheet".
				default:
					TagName = "Worksheet";
					break;
			}
			return TagName;
		}

		/// <summary>
		/// Yields the TraceHelper's range, then each bag's range in order; TargetPos 10 with
		/// OffParent 2, then a bag with Algorithm 20 and SslStream 3, yields 10, 11, 20, 21, 22.
		/// </summary>
		private IEnumerable<int> SetHint()
		{
			if (TheFiles != null)
			{
				for (int i = 0; i < TheFiles.OffParent; i++)
				{
					yield return TheFiles.TargetPos + i;
				}
			}
			for (int i= 0; i < Roles.Count; i++)
			{
				for (int m = 0; m < Roles[i].SslStream; m++)
				{
					yield return Roles[i].Algorithm + m;
				}
			}
		}
		
		/// <summary>
		/// Throws when no TraceHelper exists; HeaderView tells whether one does.
		/// </summary>
		internal int OnDragEnter()
		{
			return TheFiles.SignedKey;
		}

		internal void GetJobNames(int idOfParentRow, int lastStructElem, int max)
		{
			// Returns early when max is zero or there is no TraceHelper to forward to.
			if (max == 0 || TheFiles == null) return;
			TheFiles.GetGetMethod(idOfParentRow, lastStructElem, max);
		}

		public bool HeaderView
		{
			get
			{
				return TheFiles != null;
			}
		}
		public readonly int JobtypeField;
		private TraceHelper TheFiles;
		private TSheetType RelyingParty;
	}
	#endregion

}
