/*
 * Holds a chart data table's settings: four border, outline and key switches, shape and text
 * properties, and kept XML in ExtraData. TestTextIndex returns a copy of them, and the plot-area
 * copy uses it for its DataTable. Announce adds a kept XML element to ExtraData.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Drawing.Drawing2D;
using FlexCel.Report;
using FlexCel.Pdf;
using TShapeTextBody = FlexCel.Core.TShapeTextBody;

namespace FlexCel.XlsAdapter
{
	internal class TChartDataTable
	{
		/// <summary>
		/// The four flags are plain values and are assigned directly. ShapeProperties is cloned
		/// only when set, so null stays null, and ExtraData goes through GetRootScope.
		/// </summary>
		internal TChartDataTable TestTextIndex()
		{
			TChartDataTable n = new TChartDataTable();

			n.ShowHorzBorder = ShowHorzBorder;
			n.ShowVertBorder = ShowVertBorder;
			n.ShowOutline = ShowOutline;
			n.ShowKeys = ShowKeys;

			if (ShapeProperties != null) n.ShapeProperties = (TObjectProperties)ShapeProperties.Clone();

			n.TextProperties = TextProperties.PeekMessage();

			n.ExtraData = TKeptXmlElementList.GetRootScope(ExtraData);

			return n;
		}

		/// <summary>
		/// ExtraData is passed by reference, so ForProperty can replace the field and not only the
		/// list it points to.
		/// </summary>
		internal void Announce(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref ExtraData, encoder);
		}

		internal bool ShowHorzBorder;
		internal bool ShowVertBorder;
		internal bool ShowOutline;
		internal bool ShowKeys;
		internal TObjectProperties ShapeProperties;
		internal TShapeTextBody TextProperties;
		public TKeptXmlElementList ExtraData;

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref bool bc3c24d1cbfaa4c91a6f4b0fa39ec16cf => ref ShowHorzBorder;
		internal ref bool fa1f5cb34dccd48c88a6ac8ec45841ba1 => ref ShowVertBorder;
		internal ref bool aca55b76f652b4a0b94b98bcaf7789e02 => ref ShowOutline;
		internal ref bool p7acb49af57fe42b0bbdee705d411d913 => ref ShowKeys;
		internal ref TObjectProperties rb23968900b2e4d8c9b6d7539b5ff7b43 => ref ShapeProperties;
		internal ref TShapeTextBody y1ded59779ebc4fe9808d62e5db96cb76 => ref TextProperties;
		internal ref TKeptXmlElementList rc1d741de3d484f23a43bb1b49a2d9c73 => ref ExtraData;
		#endregion
	}
}
