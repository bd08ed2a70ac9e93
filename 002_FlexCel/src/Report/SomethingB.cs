/*
 * Applies a column setting for a report cell to the sheet column TheString1 + 1 + IsZeroInteger,
 * based on Emit1StreamId. It can show or hide the column, mark it for autofit, or set its width in
 * 1/256 units, so a width of 10 becomes 2560. This happens only when the output has a sheet, and
 * the base step always runs afterwards.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	internal sealed class SomethingB: Outline
	{
		#region Private Methods
		internal SomethingB(string ParentGroup, TOneCellValue Endtime, TRichString[] BestCandidate):		
			base(ParentGroup, Endtime, TValueType.ColumnWidth, BestCandidate)
		{			
		}
		#endregion

		#region Overrides
		protected override  void ExpandCapacity(int ContextInfo, int TheString1, int FilteredItems, int IsZeroInteger, RootDest InLock)
		{
			if (InLock.ExactArity != null)
			{
				switch (Emit1StreamId)
				{
					case GrantTypes.QueueHash:
						InLock.ExactArity.SetColHidden(TheString1 + 1 + IsZeroInteger, false);
						break;

					case GrantTypes.FinallySym:
						InLock.ExactArity.SetColHidden(TheString1 + 1 + IsZeroInteger, true);
						break;

					case GrantTypes.FnDo11:
					{						
						IsSize(InLock.ExactArity);
						// The merged range of the cell is found on first use and cached in
						// OpenCurlyBrace. A range wider than one column turns on merged-cell
						// autofit.
						if (OpenCurlyBrace == null) OpenCurlyBrace = InLock.ExactArity.CellMergedBounds(ContextInfo + 1, TheString1 + 1);

						bool AutoFitMerged = OpenCurlyBrace.ColCount > 1;
						InLock.ExactArity.MarkColForAutofit(TheString1 + 1 + IsZeroInteger, true, Mottos, RowComparer, (int)Math.Round(ReadRoles * 256.0), (int)Math.Round(FHasEH * 256.0), AutoFitMerged);

						// Autofit switches an unset global Broker to Transient but leaves one that
						// was already chosen.
						if (InLock.Excluded != null && InLock.Excluded.Broker == PdbScope.NotSet) InLock.Excluded.Broker = PdbScope.Transient;
						break;
					}

					default:
						InLock.ExactArity.SetColWidth(TheString1 + 1 + IsZeroInteger, (int)Math.Round(Mottos * 256.0));
						break;
				}
			}			

			
			base.ExpandCapacity(ContextInfo, TheString1, FilteredItems, IsZeroInteger, InLock);
		}
		#endregion
	}
}
