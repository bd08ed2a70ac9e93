#region Using directives

using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

#endregion

namespace FlexCel.AspNet
{
    internal class MessageSender: HtmlControl
    {
        /// <summary>
        /// Holds the export state, not a URL, despite its name.
        /// </summary>
        private FlexCel.Render.TPartialExportState WebRootUrl;

        /// <summary>
        /// Constructor
        /// </summary>
        internal MessageSender(FlexCel.Render.TPartialExportState WebRootUrl)        
        {
            this.WebRootUrl = WebRootUrl;
        }

        /// <summary>
        /// Overrides the base rendering, so no element tag or attributes are written; only the
        /// saved header content reaches the page output.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            WebRootUrl.SaveRelevantHeaders(writer);
        }
    }
}
