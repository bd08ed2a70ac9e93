#if (FRAMEWORK30 || COMPACTFRAMEWORK || WPF || NETCOREAPP)
#endif

namespace FlexCel.Core
{
    internal class ImageActions: Client1
    {
        internal override bool Unindent(ExcelFile Xls, TEvalState Data, CodeTimer Timer, int Index1, int Index2)
        {
            return false;
        }
    }
}
