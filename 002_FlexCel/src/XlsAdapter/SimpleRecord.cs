#if (WPF)
using FlexCel.Render;
#elif (AVALONIA || UWP)
using Avalonia.Media;
using FlexCel.Render;
#elif (WINUI)
using Microsoft.UI.Xaml.Media;
using FlexCel.Render;
#elif (MAUI)
using Microsoft.Maui.Graphics;
using FlexCel.Render;
#elif (CoreCross)
using FlexCel.Core;
using FlexCel.Render;
#elif (SilverlightChart)
using System.Windows;
#elif (CSWINFORMS)
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
#else
#endif

namespace FlexCel.XlsAdapter
{
    class SimpleRecord : ImportExpr
    {
        public SimpleRecord HighlightLine()
        {
            SimpleRecord MappingLayouts = new SimpleRecord();
            ClearTimes(MappingLayouts);
            return MappingLayouts;
        }

        public override HealthDTO SetParameters()
        {
            return new SimpleRecord();
        }

        protected override FlexCel.Core.ChartSeriesOptions TestLocal()
        {
            return FlexCel.Core.ChartSeriesOptions.PeekMessages(-1, GetTypeName(CatchingUp, false), ClearData(CatchingUp), null, null, null, true);
        }

        protected override bool ValidIfTrue()
        {
            return true;
        }

        protected override void ClearBundles(bool MINUTE)
        {

        }
    }
}
