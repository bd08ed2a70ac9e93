/*
 * Replaces the control's normal HTML output with a call that hands the page's HtmlTextWriter to
 * the shared partial-export state, which saves the relevant headers from it.
 */
using FlexCel.Render;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace FlexCel.AspNet
{
    class PartialExportHeadersControl: HtmlControl
    {
        readonly TPartialExportState PartialExportState;

        internal PartialExportHeadersControl(TPartialExportState partialExportState) : base()
        {
            PartialExportState = partialExportState;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            PartialExportState.SaveRelevantHeaders(writer);
        }
    }
}
