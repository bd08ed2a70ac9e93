/*
 * Declares ColorBgra, a struct bundling a string, a DialogTrace and a TOneCellValue.
 */
namespace FlexCel.Report
{
    internal struct ColorBgra
    {
        public string MappedStrings;
        public DialogTrace DbMutex;
        public TOneCellValue Invoking;

    }


}
