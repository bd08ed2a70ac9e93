#if (MONO)
#endif

namespace FlexCel.Report
{
    internal class XmlAxisType
    {
        internal KnownTypeCache Names;
        internal SourceClass InterfaceType;
        internal TOneCellValue PcPriClassBase;
        internal TOneCellValue AuthRequest;

        internal XmlAxisType(KnownTypeCache IsValueType, SourceClass NoDefaultValue, TOneCellValue IsInvalid, TOneCellValue BackTitle)
        {
            Names = IsValueType;
            InterfaceType = NoDefaultValue;
            PcPriClassBase = IsInvalid;
            AuthRequest = BackTitle;
        }


        internal static double GetStackRange(Core.ExcelFile Sharing, TOneCellValue ConcreteType)
        {
            return NotJson2.EnableShutdown(Sharing, ConcreteType);
        }


    }
}
