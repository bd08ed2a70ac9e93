/*
 * Keeps one pane selection in each of four slots, indexed by the pane position value, and routes
 * reads, updates and writes to the right slot. BeforeRender uses the window view to decide which
 * panes take part. UseIfValid and TestManyPoints both walk panePositions through it, so the byte
 * total matches what is written. Slots are created on first update and stay null otherwise, and
 * VerifyFormat moves the selection between slot 0 and slot 3.
 */
using System.Reflection;
using FlexCel.Core;

#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

namespace FlexCel.XlsAdapter
{
   internal class TPaneSelectionList
	{
      private readonly TPaneSelection[] returnOrigins;

		internal TPaneSelectionList()
		{
			returnOrigins = new TPaneSelection[4];
		}

      /// <summary>
      /// Deep copies each slot through TPaneSelection.DeleteNonce; empty slots stay null.
      /// </summary>
      internal static TPaneSelectionList OnInlineSingle(TPaneSelectionList source)
      {
      	if (source == null)
      	{
      		return null;
      	}
      	TPaneSelectionList result = new TPaneSelectionList();
      	for (int i = 0; i < result.returnOrigins.Length; i = checked(i + 1))
      	{
      		result.returnOrigins[i] = TPaneSelection.DeleteNonce(source.returnOrigins[i]);
      	}
      	return result;
      }

      /// <summary>
      /// Totals the bytes TestManyPoints would write for the same view, counting only panes that
      /// BeforeRender accepts.
      /// </summary>
      internal long UseIfValid(TSheetWindowView process)
		{
			long i = 0;
			for (int j = 0; j < returnOrigins.Length; j = checked(j + 1))
			{
            if (BeforeRender(panePositions[j], process))
            {
            	i = checked(i + returnOrigins[(int)panePositions[j]].GetRawPosition());
				}
			}
			return i;
		}

		internal bool BeforeRender(TPanePosition pane, TSheetWindowView process)
		{
			// An empty slot or a missing view means the pane is skipped.
			if (returnOrigins[(int)pane] == null || process == null) return false;
			// When this flag is set, only the single pane named by StatIndex is used, and no pane
			// at all without a StatIndex.
			if (process.NicknameRow.Godzilla)
			{
				if (process.StatIndex == null) return false;
				return pane == process.StatIndex.ReadCustomMods();
			}
			// Otherwise, with no StatIndex only UpperLeft counts; with one, StatIndex decides for
			// each pane.
			if (process.StatIndex == null) return pane == TPanePosition.UpperLeft;
			return process.StatIndex.MakeRegion(pane);
		}

		internal void HeaderNameFor(TSelectionRecord node)
		{
			// Pane values outside 0 to 3 are ignored; the slot is created on first use, so several
			// records for one pane merge into it.
			int i = (int)node.PanePosition;
			if (i < 0 || i > 3) return;

         if (returnOrigins[i] == null) returnOrigins[i] = new TPaneSelection();
			returnOrigins[i].PopIndent(node);
		}

      /// <summary>
      /// Unlike HeaderNameFor, this replaces the slot's whole selection instead of appending ranges
      /// to it.
      /// </summary>
      internal void TestArbiters(TPanePosition pane, TXlsCellRange[] ranges, int currentRow, int currentCol, int rowCount)
		{
			int i = (int)pane;
			if (i < 0 || i > 3) return;

			if (returnOrigins[i] == null) returnOrigins[i] = new TPaneSelection();
			returnOrigins[i].UnexpectedEnd(ranges, currentRow, currentCol, rowCount);
		}

		/// <summary>
		/// Returns null for an unknown pane or an empty slot, which the callers below turn into
		/// null or 0.
		/// </summary>
		private TPaneSelection ImportRuleSet(TPanePosition pane)
		{
			int i = (int)pane;
			if (i < 0 || i > 3) return null;

			if (returnOrigins[i] == null) return null;
			return returnOrigins[i];
		}

		internal TXlsCellRange[] RemoveKey(TPanePosition pane)
		{
			TPaneSelection r = ImportRuleSet(pane);
			if (r == null) return null;
			return r.MarkAsInvalid();
		}

		internal TCellAddress HandleMaximize(TPanePosition pane)
		{
			TPaneSelection r = ImportRuleSet(pane);
			if (r == null) return null;

			return r.GetBufferSize();
		}

		internal int GetEvents(TPanePosition pane)
		{
			TPaneSelection r = ImportRuleSet(pane);
			if (r == null) return 0;
			return r.SwapAnchors();
		}

      internal void TestManyPoints(IXlsStreamWriter writer, TSaveData options, TSheetWindowView process)
      {
         for (int i = 0; i < returnOrigins.Length; i = checked(i + 1))
         {
            if (BeforeRender(panePositions[i], process))
            {
            	// The pane value itself becomes the pane byte of each written record.
            	byte b = checked((byte)(int)panePositions[i]);
               returnOrigins[(int)panePositions[i]].GetGcStats(writer, options, b);
            }
         }
      }

      /// <summary>
      /// Only slot 3 is written in this format; selections in the other slots are not output.
      /// </summary>
      internal void TestAddRange(TPxlStream writer, TPxlSaveData utils)
		{
			TPaneSelection r = returnOrigins[3];
			if (r == null) return;
			r.BeginOpenWrite(writer, utils);
		}

		/// <summary>
		/// True moves slot 3 into slot 0 and false moves slot 0 into slot 3; both clear every other
		/// slot, so only one selection remains.
		/// </summary>
		internal void VerifyFormat(bool y)
		{
			if (y)
			{
				returnOrigins[0] = returnOrigins[3];
				for (int i = 1; i < 4; i = checked(i + 1))
				{
					returnOrigins[i] = null;
				}
				return;
			}
			
			returnOrigins[3] = returnOrigins[0];
			for (int i = 0; i < 3; i = checked(i + 1))
			{
				returnOrigins[i] = null;
			}
		}

		/// <summary>
		/// Slot order walked when sizing and writing, one entry per slot.
		/// </summary>
		internal static readonly TPanePosition[] panePositions = { TPanePosition.UpperLeft, TPanePosition.UpperRight, TPanePosition.LowerLeft, TPanePosition.LowerRight};
	}
   #pragma warning restore 1591 // Missing XML comment for publicly visible type or member
}
