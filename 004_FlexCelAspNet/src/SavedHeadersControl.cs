#region Using directives

using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

#endregion

namespace FlexCel.AspNet
{
    internal class SavedHeadersControl: HtmlControl
    {
        /// <summary>
        /// Holds the export state whose saved headers Render writes.
        /// </summary>
        private FlexCel.Render.TPartialExportState ExportState;

        /// <summary>
        /// Constructor
        /// </summary>
        internal SavedHeadersControl(FlexCel.Render.TPartialExportState ExportState)        
        {
            this.ExportState = ExportState;
        }

        /// <summary>
        /// Overrides the base rendering, so no element tag or attributes are written; only the
        /// saved header content reaches the page output.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            ExportState.SaveRelevantHeaders(writer);
        }
    }
}
