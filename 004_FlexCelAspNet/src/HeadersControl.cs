using System.Web.UI;
using System.Web.UI.HtmlControls;
using FlexCel.Render;

namespace FlexCel.AspNet
{
	/// <summary>
	/// Control that renders the relevant headers of a partial HTML export.
	/// </summary>
	internal class HeadersControl : HtmlControl
	{
		/// <summary>
		/// Set once in the constructor; Render uses it with no null check.
		/// </summary>
		private TPartialExportState ExportState;
		internal HeadersControl(TPartialExportState aExportState)
		{
			this.ExportState = aExportState;
		}

		/// <summary>
		/// Overrides the whole Render, so the base tag and children are not written; only the saved
		/// headers are.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			ExportState.SaveRelevantHeaders(writer);
		}

	}
}
