using System.Collections.Generic;

using System;
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
    internal class IsPixel
    {

        #region Private Members

        JsonResponse Dimensions;
        Dictionary<int, TFlxFormat> Idempotent;

        #endregion

        #region Constructors
        public IsPixel()
        {
            Idempotent = new Dictionary<int, TFlxFormat>();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// True only when both the row and the column have a positive size; the result is cached
        /// per row and column while a region is active.
        /// </summary>
        private bool TestIPv6(ExcelFile OptionalInt, int ZoomIn, int ItemsInflight)
        {
            Byte Height4096 = 0;
            Byte Width4096 = 0;
            bool HasMerged = false;
            if (Dimensions != null && Dimensions.UnApply(ZoomIn, ItemsInflight))
            {
                Height4096 = Dimensions.UpdateStates(ZoomIn);
                Width4096 = Dimensions.AbortCopy(ItemsInflight);
                HasMerged = true;
            }

            // A 0 means the value was never computed; the row height is read and stored as 1 or 2
            // so that 0 never gets cached.
            if (Height4096 == 0)
            {
                int H = OptionalInt.GetRowHeight(ZoomIn, true);
                if (H > 0) Height4096 = 1;
                else Height4096 = 2;
                // Only cells inside the active region are stored; outside it the height is
                // recomputed on every call.
                if (HasMerged) Dimensions.EndObject(ZoomIn, Height4096);
            }

            if (Width4096 == 0)
            {
                int W = OptionalInt.GetColWidth(ItemsInflight, true);
                if (W > 0) Width4096 = 1;
                else Width4096 = 2;
                if (HasMerged) Dimensions.GetRuntimeMain(ItemsInflight, Width4096);
            }

            return Width4096 == 1 && Height4096 == 1;
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a cached, or computes the real format of the cell, if available.
        /// </summary>
        public TFlxFormat AddEvents(ExcelFile ConferenceCode, int NormalMode, int IsPassive, bool FileNames)
        {
            TDrawingConditionalFormat IsUnicodeClass;
            return TestDecode(ConferenceCode, NormalMode, IsPassive, FileNames, true, out IsUnicodeClass);
        }

        /// <summary>
        /// Gets a cached, or computes the real format of the cell, if available.
        /// ThreadId should be true for rendering, but false for measurement, as it may have side effects and slow down the measuring process.
        /// </summary>
        public TFlxFormat TestDecode(ExcelFile ExpiredMessage, int ReadCallCount, int CorAppDomain, bool OverloadedData, bool ThreadId, out TDrawingConditionalFormat IsUnicodeClass)
        {
            IsUnicodeClass = null;
            int IfWinningProcessGone = ExpiredMessage.DefaultFormatId;
            bool I4096Plus = OverloadedData || TestIPv6(ExpiredMessage, ReadCallCount, CorAppDomain);
            if (I4096Plus)
            {
                // The cached entry already holds any conditional result, so it is returned
                // directly without recomputation.
                if (Dimensions != null && Dimensions.FSharpDocument(ReadCallCount, CorAppDomain))
                {
                    IsUnicodeClass = Dimensions.ToValue(ReadCallCount, CorAppDomain);
                    return Dimensions.ToGuid(ReadCallCount, CorAppDomain);
                }

                IfWinningProcessGone = ExpiredMessage.GetCellVisibleFormat(ReadCallCount, CorAppDomain);
            }

            TFlxFormat LastId;
            // Formats are cached by format id, independently of the region cache, and stay until
            // DoFindOne clears them.
            if (!Idempotent.TryGetValue(IfWinningProcessGone, out LastId))
            {
                LastId = ExpiredMessage.GetFormat(IfWinningProcessGone);
                Idempotent[IfWinningProcessGone] = LastId;
            }

            // Conditional formats are evaluated when rendering, or whenever a region is active, so
            // the region cache never stores a format without its conditions.
            if (ThreadId || Dimensions != null)
            {
                if (I4096Plus)
                {
                    TFlxFormat Copy = ExpiredMessage.ConditionallyModifyFormat(LastId, ReadCallCount, CorAppDomain, out IsUnicodeClass);
                    if (Copy != null || IsUnicodeClass != null)
                    {
                        if (Dimensions != null && I4096Plus)
                        {
                            if (Copy != null) Dimensions.AddLeaseAction(ReadCallCount, CorAppDomain, Copy);
                            if (IsUnicodeClass != null) Dimensions.SimpleParseAt(ReadCallCount, CorAppDomain, IsUnicodeClass);
                        }
                        // A conditional format overrides the base format, and the base format is
                        // not cached over it.
                        if (Copy != null) return Copy;
                    }
                }
            }

            // This records the unmodified format, so the next lookup for the cell hits the cache.
            if (Dimensions != null && I4096Plus)
                Dimensions.AddLeaseAction(ReadCallCount, CorAppDomain, LastId);

            return LastId;
        }

        /// <summary>
        /// Delete the format cache.
        /// </summary>
        public void DoFindOne()
        {
            Idempotent.Clear();
        }

        /// <summary>
        /// Enables formats that are already applied to the rows in this list to be cached.
        /// All adjacent rows outside the list will need to be calculated.
        /// </summary>
        public void TestIdentifier(TXlsCellRange DeltaSinceLast)
        {
            // Replaces any earlier region, so formats cached for earlier cells are lost.
            Dimensions = new JsonResponse(DeltaSinceLast.Top, DeltaSinceLast.Left, DeltaSinceLast.RowCount, DeltaSinceLast.ColCount);
        }

        /// <summary>
        /// Disables cache of formats that where already applied to the rows in this list.
        /// </summary>
        public void ActiveBuffer1()
        {
            Dimensions = null;
        }

        #endregion

    }
}
