using FlexCel.Core;

#if (WPF)

using WpfFontFamily = System.Windows.Media.FontFamily;
using WpfPixelFormat = System.Windows.Media.PixelFormat;
#endif


namespace FlexCel.Pdf
{
    internal struct OutputNode
    {
        public TUnlicensedFontAction UrlSuffix;
        public string OrderID;

        internal string AutoPersist()
        {
            string Result = OrderID;
            if (string.IsNullOrEmpty(Result)) Result = "Arial";
            return Result;
        }

        internal static OutputNode CheckVersion()
        {
            return new OutputNode { UrlSuffix = TUnlicensedFontAction.Error, OrderID = null };
        }
    }
}
