#if (WPF)
using Color = System.Windows.Media.Color;
#else
using Color = System.Drawing.Color;

#endif
using System.IO;
using FlexCel.Core; 

namespace FlexCel.Render
{
    internal class ProxyMode
    {
        internal FooResolver DataSource;
        internal TextWriter SasKeySetting;


        internal ProxyMode (FooResolver RequiredText, TextWriter ToolWindow)
        {

            this.DataSource = RequiredText;
            this.SasKeySetting = ToolWindow;


        }
    }
}
