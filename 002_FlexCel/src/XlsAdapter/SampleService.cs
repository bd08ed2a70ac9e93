/*
 * ByNameLookup returns the inherited RenderZoomIn(0); ToLanguage builds TChartFrameOptions for
 * MinimumItems through PosMap.StatusMessage4, passing the inherited IsEverAssigned and true.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class SampleService : AccountStrings
    {
        internal SampleService(int RootElement, byte[] UselessOption2, OptionValue DebuggerCore)
            : base(RootElement, UselessOption2, DebuggerCore)
        {
        }

        internal int ByNameLookup
        {
            get
            {
                return RenderZoomIn(0);
            }
        }

        internal TChartFrameOptions ToLanguage(ExcelFile MinimumItems)
        {
            return PosMap.StatusMessage4(MinimumItems, IsEverAssigned, true);
        }
    }
}
