using System;
using System.Linq.Expressions;
#if MONOTOUCH || MONODROID
using FlexCel.Render;
using ExcelColumn = System.Int16;
using ExcelColumnSigned = System.Int32;
using ExcelRow = System.Int32;
using XlsRelRow = System.Int32;
#else
using FlexCel.Render;
using ExcelColumn=System.Int32;
using ExcelColumnSigned=System.Int32;
using ExcelRow=System.Int32;
using XlsRelRow=System.Int32;
#endif

namespace FlexCel.Report
{
    internal class XmlFormatter
    {
        internal string[] ParseOnly;
        internal object LeadingSpace;
        internal bool AllowOverflow;

        public XmlFormatter(string[] NLogDir, object BreakAfter)
        {
            ParseOnly = NLogDir;
            LeadingSpace = BreakAfter;
            AllowOverflow = false;
        }

        public XmlFormatter(string[] SerializedData, object IndexSizes, bool CurrentProcess)
        {
            ParseOnly = SerializedData;
            LeadingSpace = IndexSizes;
            AllowOverflow = CurrentProcess;
        }

        internal XmlFormatter TestOneSymbol()
        {
            return new XmlFormatter(ParseOnly, LeadingSpace, true);
        }
    }
}
