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
    class NodeReplaced : ImportExpr
    {
        internal long DisposeCalled;

        public override void ClearTimes(HealthDTO OnFirstWrite)
        {
            base.ClearTimes(OnFirstWrite);

            NodeReplaced PathItem = ((NodeReplaced)OnFirstWrite);
            PathItem.DisposeCalled = DisposeCalled;
        }

        public NodeReplaced ArrayIndex()
        {
            NodeReplaced MappingLayouts = new NodeReplaced();
            ClearTimes(MappingLayouts);
            return MappingLayouts;
        }

        public override HealthDTO SetParameters()
        {
            return new NodeReplaced();
        }

        protected override FlexCel.Core.ChartSeriesOptions TestLocal()
        {
            return FlexCel.Core.ChartSeriesOptions.PeekMessages(-1, GetTypeName(CatchingUp, false), ClearData(CatchingUp), AsReadFile(DisposeCalled), null, null, true);
        }

        protected override void GetBlobIndex(FlexCel.Core.ChartSeriesOptions AppGuid)
        {
            base.GetBlobIndex(AppGuid);
            if (AppGuid != null && AppGuid.PieOptions != null) DisposeCalled = AppGuid.PieOptions.SliceDistance;
        }

        protected override bool ValidIfTrue()
        {
            return true;
        }

        protected override void ClearBundles(bool UseConfigLocal)
        {

        }
    }
}
