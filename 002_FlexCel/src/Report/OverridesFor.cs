/*
 * Groups a string, a ResolveContext and a TOneCellValue; the string starts out null.
 */
namespace FlexCel.Report
{
    internal struct OverridesFor
    {
        public string RequestData;
        public ResolveContext StringHeap;
        public TOneCellValue IsDropped;
    }
}
