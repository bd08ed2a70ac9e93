/*
 * Collects the entries that are later written out as a resources dictionary. It keeps one keyed
 * collection and six sorted lists. TestMapBoolean then writes the ResourcesName token and opens a
 * dictionary. It hands each collection to a RuntimeOS method and closes the dictionary again.
 * Adding to a list never creates duplicates, and items are written in sorted order.
 */
using System;
using System.Collections.Generic;	
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    internal class Nested
    {
        /// <summary>
        /// Keyed by the string given to CreateClient.
        /// </summary>
        private readonly AmbrosiaOutput ToDate = new AmbrosiaOutput();
        /// <summary>
        /// Each list stays sorted by the default comparer, because items are only added by the
        /// binary-search inserts below.
        /// </summary>
        private readonly List<DefaultMaker> SeatsInfo = new List<DefaultMaker>();
        private readonly List<BsonReader> IsLeaf = new List<BsonReader>();
        private readonly List<AsExpression> Ab12Tag = new List<AsExpression>();
        private readonly List<UIUtilities> OriginalStream = new List<UIUtilities>();
        private readonly List<ChunkedCons> RowComparer = new List<ChunkedCons>();
        private readonly List<RotateZoomData> BeginColumn = new List<RotateZoomData>();

        public void CreateClient(string IsProbingOnly, ContentTypes ContentVisible)
        {
            ToDate[IsProbingOnly] = ContentVisible;
        }

        internal void ReadAsXml(DefaultMaker Expect)
        {
            // A null comparer means Comparer<T>.Default is used. A negative result is the
            // complement of the insert position. For example, inserting 4 into [2,5] returns ~1,
            // so 4 goes in at index 1. A match returns a non-negative index, and the item is not
            // added again.
            int indexAdd = SeatsInfo.BinarySearch(0, SeatsInfo.Count, Expect, null);
            if (indexAdd < 0) SeatsInfo.Insert(~indexAdd, Expect);
        }

        internal void ToName(BsonReader CatchToken)
        {
            int indexAdd = IsLeaf.BinarySearch(0, IsLeaf.Count, CatchToken, null);
            if (indexAdd < 0) IsLeaf.Insert(~indexAdd, CatchToken);
        }

        internal void SystemType(AsExpression IsReachable)
        {
            int indexAdd = Ab12Tag.BinarySearch(0, Ab12Tag.Count, IsReachable, null);
            if (indexAdd < 0) Ab12Tag.Insert(~indexAdd, IsReachable);
        }

        internal void TestSkipWhile(UIUtilities FooterView)
        {
            int indexAdd = OriginalStream.BinarySearch(0, OriginalStream.Count, FooterView, null);
            if (indexAdd < 0) OriginalStream.Insert(~indexAdd, FooterView);
        }

        internal void IsValidTests(RotateZoomData ScrolledWindow)
        {
            int indexAdd = BeginColumn.BinarySearch(0, BeginColumn.Count, ScrolledWindow, null);
            if (indexAdd < 0) BeginColumn.Insert(~indexAdd, ScrolledWindow);
        }

        internal void IsDefault(ChunkedCons AboutMe)
        {
            int indexAdd = RowComparer.BinarySearch(0, RowComparer.Count, AboutMe, null);
            if (indexAdd < 0) RowComparer.Insert(~indexAdd, AboutMe);
        }

        /// <summary>
        /// Writing is bracketed: the name and the start token come first, then each collection,
        /// then FindMembers closes the dictionary. TabsToSpaces is passed by reference only to
        /// AsAddSetting, which may change it for the caller.
        /// </summary>
        internal void TestMapBoolean(ComponentDTO RowKey, CatchClause IdentifierType, ref int TabsToSpaces)
        {
            SeatsReserved.DeleteFold2(RowKey, TGsubTable.IsVisible(TPdfToken.ResourcesName));
            AQueryClause.RegisterLocal(RowKey);
            RuntimeOS.CheckFrozen(RowKey, IdentifierType, ToDate);
            RuntimeOS.EmptyIsNull(RowKey, IdentifierType, SeatsInfo);
            RuntimeOS.AsAddSetting(RowKey, IdentifierType, IsLeaf, Ab12Tag, OriginalStream, ref TabsToSpaces);
            RuntimeOS.PrePost(RowKey, IdentifierType, BeginColumn);
            AQueryClause.FindMembers(RowKey);
        }
    }
}
