/*
 * Evaluates a tag that tests whether a computed key is present in a RestRequest collection. Redraw
 * is the static creator. ResizeImage evaluates InsertionIndex into a scratch holder and turns that
 * value into a string with FooWriter.DefaultFor. It then writes true or false into the caller's
 * holder.
 */
namespace FlexCel.Report
{
    internal class IndexHelper : PlaceGeoJson
    {
        private TOneCellValue InsertionIndex;
        private RestRequest UserGuid;

        private IndexHelper(string UnderlyingType, TOneCellValue CodeColumn, TOneCellValue AutoCrop, RestRequest CompletionTime)
            : base(UnderlyingType, TValueType.DefinedFormat, -1)
        {
            this.InsertionIndex = AutoCrop;
            this.UserGuid = CompletionTime;
        }

        #region Static Creator
        internal static IndexHelper Redraw(string IntRange,TOneCellValue UpdateObject,TOneCellValue KeyValue, RestRequest PreviousChar)
        {
            return new IndexHelper(IntRange, UpdateObject, KeyValue, PreviousChar);
        }
        #endregion

        protected override void ResizeImage(int IsSpecialName, int TokenGenerator, int BTreeMatches, int IsNull, StubAdapter ChildProperty)
        {
            // A separate holder keeps the key's intermediate value out of the caller's holder,
            // which receives only the boolean result.
            StubAdapter HolderForAlignment = new StubAdapter();

            InsertionIndex.TestNullValue(IsSpecialName, TokenGenerator, BTreeMatches, IsNull, HolderForAlignment);
            bool Result = UserGuid.ContainsKey(FlexCel.Core.FooWriter.DefaultFor(HolderForAlignment.TransStart));

            ChildProperty.CommitCount = ClassMeta;
            ChildProperty.TransStart = Result;
        }
    }
}
