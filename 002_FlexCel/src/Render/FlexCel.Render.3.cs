/*
 * Resolves the display format of worksheet cells, and can reuse work across the cells of one
 * range. AwaitStatement keeps formats keyed by format index for the whole workbook. After
 * FindByCode it also keeps a HomeInputModel for the range, which stores each cell's final format,
 * its conditional format and per-row and per-column visibility. HomeInputModel works in
 * coordinates relative to the range's top-left corner and keeps no state of its own beyond what
 * AwaitStatement writes into it. Migration owns a 1x1 canvas and a parser that are created
 * together and released together in Dispose.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
    /// <summary>
    /// Dense grid cache for one cell range, addressed by absolute row and column. The offsets
    /// firstRow and firstCol are subtracted on every access.
    /// </summary>
    internal class HomeInputModel
    {
        private readonly TFlxFormat[,] formats;
        /// <summary>
        /// Allocated only when the first conditional format is stored, so ranges without
        /// conditional formatting never pay for the second grid.
        /// </summary>
        private TDrawingConditionalFormat[,] conditionalFormats;

        private readonly int firstRow;
        private readonly int firstCol;
        private readonly int rowCount;
        private readonly int colCount;

        /// <summary>
        /// Per-row and per-column visibility, one byte each: 0 means not yet known, 1 means
        /// visible, 2 means hidden.
        /// </summary>
        private readonly byte[] rowStates;
        private readonly byte[] colStates;

        internal HomeInputModel(int HasFields, int TileHeight, int AsObjectId, int TravelMode)
        {
            firstRow = HasFields;
            firstCol = TileHeight;
            // Each dimension gets one more slot than the count passed in. For example, a count of
            // 4 gives 5 rows of storage starting at firstRow.
            rowCount = AsObjectId + 1;
            colCount = TravelMode + 1;

            formats = new TFlxFormat[this.rowCount, this.colCount];
            conditionalFormats = null;

            rowStates = new byte[this.rowCount];
            colStates = new byte[this.colCount];
        }

        internal bool MediaMixin2(int IsClass, int CuisinesIndian)
        {
            return IsClass >= firstRow && IsClass < firstRow + rowCount && CuisinesIndian >= firstCol && CuisinesIndian < firstCol + colCount;
        }

        internal bool AddTool(int Messaging, int ShortcutKey)
        {
            // A null slot means no format has been stored yet. Callers use this to decide whether
            // they can skip recomputing the format.
            return MediaMixin2(Messaging, ShortcutKey) && formats[Messaging - firstRow, ShortcutKey - firstCol] != null;
        }


        internal void GetItemById(int TrimTo, int IsImported, TFlxFormat WelcomeAboard)
        {
            // Writes outside the range are ignored silently, so callers can store results without
            // checking bounds first.
            if (!(MediaMixin2(TrimTo, IsImported))) return;
            formats[TrimTo - firstRow, IsImported - firstCol] = WelcomeAboard;
        }

        internal void MakeVariable(int Parameters, int Dockerfile, TDrawingConditionalFormat RememberMe)
        {
            if (!(MediaMixin2(Parameters, Dockerfile))) return;
            if (conditionalFormats == null) conditionalFormats = new TDrawingConditionalFormat[this.rowCount, this.colCount];
            conditionalFormats[Parameters - firstRow, Dockerfile - firstCol] = RememberMe;
        }

        /// <summary>
        /// This method does no bounds check. Callers must first check AddTool or MediaMixin2, or an
        /// out-of-range index throws.
        /// </summary>
        internal TFlxFormat HandleWShown(int Browser, int TextLines)
        {
            return formats[Browser - firstRow, TextLines - firstCol];
        }

        internal TDrawingConditionalFormat TDivIEx(int RouteData, int IdGenerator)
        {
            // Returns null when nothing was ever stored, even for cells inside the range.
            if (conditionalFormats == null) return null;
            return conditionalFormats[RouteData - firstRow, IdGenerator - firstCol];
        }

        internal byte AutoScrollTest(int VaryByType)
        {
            return rowStates[VaryByType - firstRow];
        }

        internal byte RegisterError(int EmployerIds)
        {
            return colStates[EmployerIds - firstCol];
        }

        internal void AddAssets(int LinkedId, byte MachineName)
        {
            rowStates[LinkedId - firstRow] = MachineName;
        }

        internal void GetAttributes(int DecimalValue, byte OsVersion)
        {
            colStates[DecimalValue - firstCol] = OsVersion;
        }
    }

    /// <summary>
    /// Looks up the format shown for a cell, taking hidden rows and columns and conditional
    /// formatting into account.
    /// </summary>
    internal class AwaitStatement
    {
        private HomeInputModel rangeCache;
        private readonly Dictionary<int, TFlxFormat> formatCache;

        public AwaitStatement()
        {
            formatCache = new Dictionary<int, TFlxFormat>();
        }

        /// <summary>
        /// Visibility is derived from size. A row height or column width of 0 means hidden. A known
        /// state is read from the range cache when the cell lies inside it, and a newly computed
        /// state is written back there, so each row and column is measured at most once per range.
        /// </summary>
        private bool IsCellVisible(ExcelFile EndColor, int OptionalInt, int Template)
        {
            byte rowState = 0;
            byte colState = 0;
            bool inCache = false;

            if (rangeCache != null && rangeCache.MediaMixin2(OptionalInt, Template))
            {
                rowState = rangeCache.AutoScrollTest(OptionalInt);
                colState = rangeCache.RegisterError(Template);
                inCache = true;
            }

            if (rowState == 0)
            {
                if (EndColor.GetRowHeight(OptionalInt, true) > 0) rowState = 1;
                else rowState = 2;
                if (inCache) rangeCache.AddAssets(OptionalInt, rowState);
            }

            if (colState == 0)
            {
                if (EndColor.GetColWidth(Template, true) > 0) colState = 1;
                else colState = 2;
                if (inCache) rangeCache.GetAttributes(Template, colState);
            }

            return colState == 1 && rowState == 1;
        }

        public TFlxFormat RunItemFunc(ExcelFile FireCount, int NextRowKey, int HttpPrefixes, bool InlineCssFiles)
        {
            TDrawingConditionalFormat conditionalFormat;
            return ReadNextNoSeek(FireCount, NextRowKey, HttpPrefixes, InlineCssFiles, true, out conditionalFormat);
        }

        public bool ShouldNotEqual(ExcelFile NotNullOne, int OPIdentifier, int IsDestructor)
        {
            bool rowHidden, colHidden;
            GetHiddenState(NotNullOne, OPIdentifier, IsDestructor, out rowHidden, out colHidden);
            return rowHidden;
        }

        public bool IsValidTests(ExcelFile FontStyle, int EmailHash, int ShowError)
        {
            bool rowHidden, colHidden;
            GetHiddenState(FontStyle, EmailHash, ShowError, out rowHidden, out colHidden);
            return colHidden;
        }

        private void GetHiddenState(ExcelFile Method, int DefaultClosed, int NamedProperty, out bool BytesSent, out bool Warning)
        {
            // Indexes below 1 are outside the sheet and count as both row-hidden and
            // column-hidden.
            if (DefaultClosed < 1 || NamedProperty < 1) { Warning = true; BytesSent = true; return; }

            byte rowState = 0;
            byte colState = 0;
            bool inCache = false;

            if (rangeCache != null && rangeCache.MediaMixin2(DefaultClosed, NamedProperty))
            {
                rowState = rangeCache.AutoScrollTest(DefaultClosed);
                colState = rangeCache.RegisterError(NamedProperty);
                inCache = true;
            }

            if (rowState == 0)
            {
                if (Method.GetRowHeight(DefaultClosed, true) > 0) rowState = 1;
                else rowState = 2;
                if (inCache) rangeCache.AddAssets(DefaultClosed, rowState);
            }

            if (colState == 0)
            {
                if (Method.GetColWidth(NamedProperty, true) > 0) colState = 1;
                else colState = 2;
                if (inCache) rangeCache.GetAttributes(NamedProperty, colState);
            }

            Warning = !(colState == 1);
            BytesSent = !(rowState == 1);
        }

        /// <summary>
        /// Hidden cells fall back to DefaultFormatId and are never stored in the range cache. When
        /// TextBackground is true the visibility check is skipped and the cell is treated as
        /// visible. The conditional format is returned through ProjectItems.
        /// </summary>
        public TFlxFormat ReadNextNoSeek(ExcelFile DateTime1, int NLogDir, int Cusine, bool TextBackground, bool LayoutName, out TDrawingConditionalFormat ProjectItems)
        {
            ProjectItems = null;
            int index = DateTime1.DefaultFormatId;
            bool isVisible = TextBackground || IsCellVisible(DateTime1, NLogDir, Cusine);

            if (isVisible)
            {
                // A visible cell whose final format is already cached returns immediately. Its
                // stored conditional format, possibly null, is returned with it.
                if (rangeCache != null && rangeCache.AddTool(NLogDir, Cusine))
                {
                    ProjectItems = rangeCache.TDivIEx(NLogDir, Cusine);
                    return rangeCache.HandleWShown(NLogDir, Cusine);
                }
                index = DateTime1.GetCellVisibleFormat(NLogDir, Cusine);
            }

            TFlxFormat result;

            // Formats are shared by index across cells, so each index is read from the workbook
            // once until MergeSiblings clears the cache.
            if (!formatCache.TryGetValue(index, out result))
            {
                result = DateTime1.GetFormat(index);
                formatCache[index] = result;
            }

            // Conditional formatting is applied when the caller asks for it, or whenever a range
            // cache exists. This keeps what the range cache stores consistent no matter which
            // caller fills it first.
            if (LayoutName || rangeCache != null)
            {
                if (isVisible)
                {
                    TFlxFormat modifiedFormat = DateTime1.ConditionallyModifyFormat(result, NLogDir, Cusine, true, out ProjectItems);
                    if (modifiedFormat != null || ProjectItems != null)
                    {
                        if (rangeCache != null)
                        {
                            if (modifiedFormat != null) rangeCache.GetItemById(NLogDir, Cusine, modifiedFormat);
                            if (ProjectItems != null) rangeCache.MakeVariable(NLogDir, Cusine, ProjectItems);
                        }
                        // When only a conditional format came back and no modified format,
                        // execution falls through. The unmodified result is then cached and
                        // returned.
                        if (modifiedFormat != null) return modifiedFormat;
                    }
                }
            }

            // Visible cells store their resolved format here, so the next call for the same cell
            // returns early at the AddTool check.
            if (rangeCache != null & isVisible) rangeCache.GetItemById(NLogDir, Cusine, result);

            return result;

        }



        /// <summary>
        /// Cached entries are keyed only by format index, so this must run before the same indexes
        /// could mean different formats.
        /// </summary>
        public void MergeSiblings()
        {
            formatCache.Clear();

        }

        /// <summary>
        /// Starts a fresh range cache. Everything cached for a previously set range is discarded.
        /// </summary>
        public void FindByCode(TXlsCellRange YOffset)
        {
            rangeCache = new HomeInputModel(YOffset.Top, YOffset.Left, YOffset.RowCount, YOffset.ColCount);
        }

        /// <summary>
        /// After this call, lookups go back to querying the workbook for every cell.
        /// </summary>
        public void CreateLayer()
        {
            rangeCache = null;
        }
    }

    /// <summary>
    /// Holds a 1x1 canvas at image DPI together with a UshortParser. Both live until Dispose is
    /// called.
    /// </summary>
    internal class Migration: IDisposable
    {
        public readonly UshortParser IsIdentity;
        private readonly TUIGraphicsCreator graphicsCreator;
        public readonly IFlxGraphics DayOfMonth0;

        internal Migration()
        {
            IsIdentity = new UshortParser();

            graphicsCreator = TUIGraphicsCreator.Create(FlxConsts.DpiForImages, TUISmoothingMode.FlexCelDefault, true, TUIInterpolationMode.FlexCelDefault, TUIColor.Empty, 1, 1);
            DayOfMonth0 = graphicsCreator.GetCanvas();
            // CreateSFormat is paired with the DestroySFormat call in Dispose. The canvas must
            // stay alive until that call runs.
            DayOfMonth0.CreateSFormat();
        }

        public void Dispose()
        {
            // Releases in the reverse order of creation. DestroySFormat runs on the canvas before
            // the creator that produced it is disposed.
            DayOfMonth0.DestroySFormat();
            graphicsCreator.Dispose();
            IsIdentity.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
