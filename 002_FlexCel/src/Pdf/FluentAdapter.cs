/*
 * Gathers items of six kinds into sorted lists with no duplicates, plus keyed entries in a
 * separate map, then hands all of them to TransformData in one fixed sequence. The add methods can
 * be called in any order before GenTestForInts, which reads the gathered state.
 */
namespace FlexCel.Pdf
{
    internal class FluentAdapter
    {
        private readonly InstanceOfExpr PRIME4 = new();
        /// <summary>
        /// Each of these lists is kept sorted by Comparer&lt;T&gt;.Default, which the add methods
        /// depend on for BinarySearch, so adding to them any other way would break later lookups.
        /// </summary>
        private readonly System.Collections.Generic.List<EdgeDetectData> NonCasDemand = new();
        private readonly System.Collections.Generic.List<Section> SpecOpts = new();
        private readonly System.Collections.Generic.List<GsaIcamProfile> IsOutOfBrowser = new();
        private readonly System.Collections.Generic.List<IndexBased> CssUrlRegex = new();
        private readonly System.Collections.Generic.List<TypePattern> CreatorMap = new();
        private readonly System.Collections.Generic.List<AssociationRow> TimeRange = new();

        public void SetUser(string NotIncluded, BsonInfo Favorited) => PRIME4[NotIncluded] = Favorited;

        internal void AddCoeff(EdgeDetectData CustomState)
        {
            // A null comparer means Comparer<T>.Default, so the element type must be comparable.
            // On a miss, BinarySearch returns the complement of the insertion point. With [1, 3],
            // adding 2 returns ~1 = -2, and ~(-2) = 1 inserts it between them. An item that
            // compares equal to one already present is skipped. The other add methods work the
            // same way.
            var Success = NonCasDemand.BinarySearch(0, NonCasDemand.Count, CustomState, null);
            if (Success < 0) NonCasDemand.Insert(~Success, CustomState);
        }

        internal void ReallyFindType(Section TestProperty1)
        {
            var Success = SpecOpts.BinarySearch(0, SpecOpts.Count, TestProperty1, null);
            if (Success < 0) SpecOpts.Insert(~Success, TestProperty1);
        }

        internal void NestedLambda(GsaIcamProfile DBUserName)
        {
            var Success = IsOutOfBrowser.BinarySearch(0, IsOutOfBrowser.Count, DBUserName, null);
            if (Success < 0) IsOutOfBrowser.Insert(~Success, DBUserName);
        }

        internal void GetBitmap(IndexBased OnFirstWrite)
        {
            var Success = CssUrlRegex.BinarySearch(0, CssUrlRegex.Count, OnFirstWrite, null);
            if (Success < 0) CssUrlRegex.Insert(~Success, OnFirstWrite);
        }

        internal void StartPeek(AssociationRow Friction)
        {
            var Success = TimeRange.BinarySearch(0, TimeRange.Count, Friction, null);
            if (Success < 0) TimeRange.Insert(~Success, Friction);
        }

        internal void NullableType(TypePattern SpecialsBag)
        {
            var Success = CreatorMap.BinarySearch(0, CreatorMap.Count, SpecialsBag, null);
            if (Success < 0) CreatorMap.Insert(~Success, SpecialsBag);
        }

        internal void GenTestForInts(Int32JsonToken DetailColumn, ReadOnlySet FinallyBlock, ref int BinaryData)
        {
            // The calls run in a fixed order. TestSelectMany with the ResourcesName token string
            // comes first, then GetMethodProps, then the collection handlers, and SetMaxScan comes
            // last.
            CurrentChain.TestSelectMany(DetailColumn, TPdfTokens.GetString(TPdfToken.ResourcesName));
            TypePair.GetMethodProps(DetailColumn);
            TransformData.TestFunctions(DetailColumn, FinallyBlock, PRIME4);
            TransformData.ErrorMessage4(DetailColumn, FinallyBlock, NonCasDemand);
            // BinaryData is passed on by ref, so the caller sees any change GetTileBounds makes.
            TransformData.GetTileBounds(DetailColumn, FinallyBlock, SpecOpts, IsOutOfBrowser, CssUrlRegex,
                ref BinaryData);
            TransformData.ToUint(DetailColumn, FinallyBlock, TimeRange);
            TypePair.SetMaxScan(DetailColumn);
        }
    }
}
