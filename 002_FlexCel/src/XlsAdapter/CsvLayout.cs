/*
 * Exposes one integer from CreateMatch(0) and obtains frame options by passing the given
 * ExcelFile, the ResourceId collection and true to UIConstants.Test2x0x0.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class CsvLayout : SourceFoo
    {
        internal CsvLayout(int ForeignKeys, byte[] ShellVersion, BindingInit IsAutoLayout)
            : base(ForeignKeys, ShellVersion, IsAutoLayout)
        {

        }

        internal int StrokeText
        {
            get { return CreateMatch(0); }
        }

        internal TChartFrameOptions GetRequestNull(ExcelFile LoadedScripts)
        {
            return UIConstants.Test2x0x0(LoadedScripts, ResourceId, true);
        }
    }
}
