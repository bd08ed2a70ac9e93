/*
 * Holds the workbook's sheets in an ordered list and applies workbook-wide operations to them in
 * index order. Range copy, move and fold methods first run the change on the sheet at
 * builder.GotoRemoval. They then set builder.LoginButton and builder.InlineSig to each other
 * sheet's index before that sheet adjusts to the change. Other loops pass a shared save object, a
 * second list or a name map to every sheet. Sheets are looked up by object, by Guid or by
 * position.
 */
using System.Collections.Generic;
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TSheetList
	{
		/// <summary>
		/// Index i in this list is the sheet's position in the workbook, and every loop below
		/// relies on that order.
		/// </summary>
		protected List<TSheet> ToolbarRight;

		internal TSheetList()
		{
			ToolbarRight = new List<TSheet>();
		}
		/// <summary>
		/// Appends the sheet and returns its 0-based position, for example 2 when the list already
		/// held two sheets.
		/// </summary>
		internal int MultiQualifier(TSheet runtimeHandle)
		{
			ToolbarRight.Add(runtimeHandle);
			return ToolbarRight.Count - 1;
		}

		internal void InsertImpl(int modeValue, TSheet runtimeHandle)
		{
			ToolbarRight.Insert(modeValue, runtimeHandle);
		}

		protected void GetAge(TSheet runtimeHandle, int iIndex)
		{
			ToolbarRight[iIndex] = runtimeHandle;
		}

		internal TSheet this[int iIndex]
		{
			get
			{
				return ToolbarRight[iIndex];
			}
			set
			{
				GetAge(value, iIndex);
			}
		}

		internal int Count
		{
			get
			{
				return ToolbarRight.Count;
			}
		}

		/// <summary>
		/// The number of sheets, under the names the workbook and XlsFile read it by: the same as Count.
		/// </summary>
		internal int _count => Count;

		/// <summary>
		/// The number of sheets: the same as Count.
		/// </summary>
		internal int u583d064429a74a0e99d53aa6d21d4912 => Count;

		/// <summary>
		/// The 1-based index of the last sheet of the list. While a file loads, sheets are added as they are
		/// read, so this is the sheet whose cells are being read.
		/// </summary>
		internal int Offset => Count;

		/// <summary>
		/// The 1-based index of the last sheet of the list, under the name the xlsx reader uses for the sheet
		/// whose parts it reads: the same as Offset.
		/// </summary>
		internal int Version => Count;

		/// <summary>
		/// Removes duration sheets starting at position maxKeyWidth, after first notifying every
		/// sheet. For example, with 5 sheets, maxKeyWidth 3 and duration 4, only positions 3 and 4
		/// exist, so two sheets are removed and the loop then returns.
		/// </summary>
		internal void MoveCaretDown2(int maxKeyWidth, int duration)
		{
			for (int i = 0; i < Count; i++)
			{
				ToolbarRight[i].FindContact.HandlePackage.TryWithKey();
				ToolbarRight[i].TokenMissing.GetCorlib();
				ToolbarRight[i].NonceLock.OnGripExpose();
			}

			for (int i = 0; i < duration; i++)
			{
				if (maxKeyWidth >= Count) return;
				TSheet runtimeHandle = this[maxKeyWidth];
				// Removing at the same index each time works because later sheets shift down into
				// that slot.
				ToolbarRight.RemoveAt(maxKeyWidth);
				// GetStore runs on each sheet only after it has left the list.
				runtimeHandle.GetStore();
			}
		}

		/// <summary>
		/// Searches from the end with ==, so when the same object appears twice, the higher
		/// position is returned. It returns -1 when the sheet is absent.
		/// </summary>
		internal int PagingEnabled(TSheet runtimeHandle)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				if (ToolbarRight[i] == runtimeHandle) return i;
			}
			return -1;
		}

		internal void TokenizeNumber(TXlsCellRange region, int iXOffset, int iYOffset, int rowRank, int colRank, TRangeCopyMode copyMode, TFlxInsertMode insertMode, TCopyContext builder)
		{
			// The source sheet works with the original region, while the other sheets are handed
			// region2, the region shifted by the offsets.
			TXlsCellRange region2 = region.Offset(iXOffset, iYOffset);
			ToolbarRight[builder.GotoRemoval].CreateDb(region, iXOffset, iYOffset, rowRank, colRank, copyMode, insertMode, builder);

			for (int i = 0; i < Count; i++)
			{
				if (i != builder.GotoRemoval)
				{
					builder.LoginButton = i;
					builder.InlineSig = i;
					ToolbarRight[i].HomogenizeImpl(region2, rowRank, colRank, builder);
				}
			}
		}
		internal void SetAsIncoming(TXlsCellRange cellRange, int xDirection, int yxDirectionection, TCopyContext builder)
		{
			ToolbarRight[builder.GotoRemoval].MakeByteBlob(cellRange, xDirection, yxDirectionection, builder);

			for (int i = 0; i < Count; i++)
			{
				if (i != builder.GotoRemoval)
				{
					builder.LoginButton = i;
					builder.InlineSig = i;
					// Other sheets get the negated offsets, while the source sheet received them
					// as given.
					ToolbarRight[i].HomogenizeImpl(cellRange, -xDirection, -yxDirectionection, builder);
				}
			}
		}

		internal void GetUserService(TXlsCellRange range, int rowFirst, int rowLast, TCopyContext builder, bool fold)
		{
			ToolbarRight[builder.GotoRemoval].Rebalance(range, rowFirst, rowLast, builder, fold);
			// When fold is false, only the source sheet is changed.
			if (fold)
			{
				for (int i = 0; i < Count; i++)
				{
					if (i != builder.GotoRemoval)
					{
						builder.LoginButton = i;
						builder.InlineSig = i;
						ToolbarRight[i].MarkFoldStart(range, rowFirst, rowLast, builder);
					}
				}
			}
		}

		internal void UnBind(IXlsStreamWriter origin, TSaveData builder)
		{
			for (int i = 0; i < Count; i++)
			{
				// Placemark is set before each Setting call, so the save data names the sheet
				// being written.
				builder.Placemark = ToolbarRight[i];
				ToolbarRight[i].Setting(origin, builder);
			}
		}
		internal void SaveToPxl(TPxlStream postFix, TPxlSaveData specialPrefix)
		{
			for (int i = 0; i < Count; i++)
			{
				ToolbarRight[i].SaveToPxl(postFix, specialPrefix);
			}
		}

		/// <summary>
		/// Pairs sheets by position, so right needs at least Count sheets.
		/// </summary>
		internal void PeekChar(TSheetList right)
		{
			for (int i = 0; i < Count; i++)
			{
				ToolbarRight[i].TestFindModulo(right[i]);
			}
		}
		/// <summary>
		/// Only sheets outside the half-open range [start, start + count) are visited, from last to
		/// first. With start 1 and count 2 on five sheets, positions 4, 3 and 0 are visited.
		/// </summary>
		internal void BindThenBy(int start, int count, TNameUsageMap viewer)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				if (i < start || i >= start + count)
				{
					ToolbarRight[i].OnLeaveScript(viewer);
				}
			}
		}
	
		/// <summary>
		/// Returns the first position whose IsControl equals the Guid, or -1 when none does.
		/// </summary>
		internal int CanSetOptions(Guid interfaceId)
		{
			for (int i = 0; i < Count; i++)
			{
				if (ToolbarRight[i].IsControl == interfaceId) return i;
			}

			return -1;
		}

		internal void EnumFieldProps()
		{
			for (int i = 0; i < Count; i++)
			{
				ToolbarRight[i].ResetContent.ComputeAlpha();
			}
		}
		public void WordBoundary4()
		{
			for (int i = 0; i < ToolbarRight.Count; i++)
			{
				ToolbarRight[i].ParseBlobEntry();
				// Each sheet's IntentProperty must be non-empty, because PendingBlock goes to its
				// last element.
				ToolbarRight[i].IntentProperty[ToolbarRight[i].IntentProperty.Length - 1].AddMoreTask(ToolbarRight[i].PendingBlock);
			}
		}
		public void NoOtherStreams(int addr)
		{
			for (int i = 0; i < ToolbarRight.Count; i++)
			{
				ToolbarRight[i].CreateCommand(addr);
			}
		}
	}
}
