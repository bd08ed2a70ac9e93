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
    class CV_PMFR32_NVSA : ImportExpr
    {
        internal CommonUtil DestroyEvent;

        public override void ClearTimes(HealthDTO IsInstance)
        {
            base.ClearTimes(IsInstance);
            CV_PMFR32_NVSA ShareLinks = (CV_PMFR32_NVSA)IsInstance;
            if (DestroyEvent != null) ShareLinks.DestroyEvent = DestroyEvent.AddUsing();
        }

        public CV_PMFR32_NVSA UnDeleteQuery()
        {
            CV_PMFR32_NVSA MappingLayouts = new CV_PMFR32_NVSA();
            ClearTimes(MappingLayouts);
            return MappingLayouts;
        }

        public override HealthDTO SetParameters()
        {
            return new CV_PMFR32_NVSA();
        }

        protected override FlexCel.Core.ChartSeriesOptions TestLocal()
        {
            return FlexCel.Core.ChartSeriesOptions.PeekMessages(-1, GetTypeName(CatchingUp, false), ClearData(CatchingUp), null, AboutClicked(DestroyEvent), null, true);
        }

        protected override void GetBlobIndex(FlexCel.Core.ChartSeriesOptions IsWarning)
        {
            base.GetBlobIndex(IsWarning);
            CompleteAsync(IsWarning, ref DestroyEvent);
        }

        protected override bool ValidIfTrue()
        {
            return true;
        }

        protected override void ClearBundles(bool Sensors)
        {
        }
    }
}
