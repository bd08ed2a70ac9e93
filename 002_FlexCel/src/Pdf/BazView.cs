/*
 * Builds the tagged-PDF structure for one sheet. TBaseClass collects marked-content cells and a
 * grid of table cells while content is drawn. SetParamProps then reserves object ids for them,
 * registers content tags with the page tagger and hands the reserved range to a BazView. BazView
 * keeps those ranges, and TestUnique writes the sheet's structure element with header ids first
 * and every recorded range as its children. ProcessEnum calls must all come before SetParamProps,
 * because SetParamProps reads the grid counts.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class TBaseClass
    {
        #region Private Variables
        /// <summary>
        /// Marked-content entries in call order; each gets one id from the block reserved in
        /// SetParamProps, so index i maps to cellsId + i.
        /// </summary>
        private List<MySqlDialect> cells = new List<MySqlDialect>();
        /// <summary>
        /// Cell count per row, indexed from firstRow; rows skipped between calls are padded with 0.
        /// </summary>
        private List<int> cellsPerRow = new List<int>();

        private int firstRow = -1;
        private int firstCol = -1;

        private int cellCount;
        #endregion

        #region Events
        internal void ShouldExecute(int contentId, string tagName, LevelsDialog extra)
        {
            cells.Add(new MySqlDialect(contentId, tagName, extra));
        }
		
        /// <summary>
        /// Each call's col must be exactly one past the previous call's, counted from the first
        /// call, and row may never be below the first row. E.g. (row 5, col 3) then (row 7, col 4)
        /// gives firstRow 5, firstCol 3 and cellsPerRow [1, 0, 1].
        /// </summary>
        internal void ProcessEnum(int row, int data, int col)
        {
            if (cellCount == 0)
            {
                firstCol = col;
                firstRow = row;
            }
            else
            {
                if (firstCol + cellCount != col) FlxMessages.ThrowException(FlxErr.ErrInternal);
                if (row < firstRow) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            cellCount++;

            for (int i = cellsPerRow.Count; i <= row - firstRow; i++) cellsPerRow.Add(0);

            cellsPerRow[row - firstRow]++;
        }
        #endregion

        #region StyleBuilders
        internal void SetParamProps(BazView bazView, IPdfPageTagger pageInfo)
        {
            if (bazView.TargetElement)
            {
                // One id per grid cell, reserved as a contiguous block. thisRowChild walks this
                // block across all rows, so the consecutive-col rule in ProcessEnum makes firstCol
                // + thisRowChild the col that was recorded for that cell.
                int RowsId = pageInfo.GetObjectIds(cellCount);
                int thisRowChild = 0;
                for (int i = 0; i < cellsPerRow.Count; i++)
                {
                    // Passes the id of the row's first cell; rows padded with 0 are skipped inside
                    // FuncForWrapper.
                    bazView.FuncForWrapper(RowsId + thisRowChild, firstRow + i, cellsPerRow[i]);

                    for (int j = 0; j < cellsPerRow[i]; j++)
                    {
                        pageInfo.AddContentTag(RowsId + thisRowChild, bazView.TestAddressOf() + firstRow - 1 + i, firstCol + thisRowChild, "TD", null);
                        thisRowChild++;
                    }
                }
            }

            int cellsId = pageInfo.GetObjectIds(cells.Count);
            for (int i = 0; i < cells.Count; i++)
            {
                MySqlDialect c = cells[i];
                pageInfo.AddContentTag(cellsId + i, bazView.OldState, c.Grammar, c.DequeueCount, c.Property1);
            }

            // The range is enumerated later by GetChildIds, so the sheet element lists these tags
            // among its children.
            bazView.TypeDefField(new RandomClass(cellsId, cells.Count));
        }
		#endregion
    }

	internal class BazView
	{
		public readonly int OldState;
		private KeyUtil headers;
        private TSheetType sheetType;
        public List<RandomClass> ExitProcess = new List<RandomClass>();

        internal BazView(int objectId, int headerCount, int headerParam1, int headerParam2, int headerParam3, bool headerFlag, TSheetType type)
        {
            OldState = objectId;
            sheetType = type;

            if (headerCount > 0) headers = new KeyUtil(headerCount, headerParam1, headerParam2, headerParam3, headerFlag);
        }

        internal void TypeDefField(RandomClass range)
        {
            ExitProcess.Add(range);
        }

        internal void TestUnique(int kids, IPdfTagger tagger)
        {
            if (headers != null) headers.TextSpecBasics(OldState, tagger);
            // GetChildIds is lazy, so any range added by TypeDefField before the tagger enumerates
            // it is included.
            tagger.AddStructTag(OldState, kids, GetChildIds(), GetStructType(), null);
        }

        private string GetStructType()
        {
            switch (sheetType)
            {
                case TSheetType.Chart:
                    return "Chartsheet";
                case TSheetType.Dialog:
                    return "Dialogsheet";
                case TSheetType.Macro:
                    return "Macrosheet";
                default:
                    return "Worksheet";
            }
        }

        /// <summary>
        /// Yields header ids (Sharded plus 0 up to ImportName) first, then each range's ids from
        /// Restrictions for PointerHover entries, in the order the ranges were added.
        /// </summary>
        private IEnumerable<int> GetChildIds()
        {
            if (headers != null)
            {
                for (int i = 0; i < headers.ImportName; i++)
                {
                    yield return headers.Sharded + i;
                }
            }

            for (int i = 0; i < ExitProcess.Count; i++)
            {
                for (int j = 0; j < ExitProcess[i].PointerHover; j++)
                {
                    yield return ExitProcess[i].Restrictions + j;
                }
            }
        }

        /// <summary>
        /// Reads headers without a null check; SetParamProps only calls it when TargetElement is
        /// true.
        /// </summary>
        internal int TestAddressOf()
        {
            return headers.SpinButton;
        }

        internal void FuncForWrapper(int objectId, int row, int count)
        {
            if (count == 0) return;
            if (headers != null) headers.UnmapProperty(objectId, row, count);
        }

        public bool TargetElement
        {
            get { return headers != null; }
        }
    }
}
