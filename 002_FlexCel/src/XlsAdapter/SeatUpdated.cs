/*
 * Holds a chart legend's settings (position, entries, layout, overlay, shape and text properties)
 * plus kept XML in ExtraData, and produces an independent copy of them. DerefWraps2 builds that
 * copy field by field, and ShowEmailList adds a kept XML element to ExtraData.
 */
using FlexCel.Core;
using FlexCel.Render;
using TShapeTextBody = FlexCel.Core.TShapeTextBody;
using FlexCel.XlsAdapter;
using System.Drawing.Drawing2D;
using FlexCel.Report;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
	internal class SeatUpdated
	{
		/// <summary>
		/// Value fields are assigned directly. Each reference member is copied through its own copy
		/// method (OnPointPicked, ResolveSizeOf, Clone, GetRootScope) and only when it is not null,
		/// so a null member stays null in the copy.
		/// </summary>
		internal SeatUpdated DerefWraps2()
		{
			SeatUpdated s = new SeatUpdated();
			s.Position = Position;

			if (Entries != null)
			{
				// A new array of the same length is filled per entry, so the copy never shares the
				// array with the source; an empty array gives an empty array.
				s.Entries = new TXlsxLegendEntry[Entries.Length];
				for (int i = 0; i < Entries.Length; i++) s.Entries[i] = Entries[i].OnPointPicked();
			}

			if (Layout != null) s.Layout = Layout.ResolveSizeOf();

			s.Overlay = Overlay;

			if (ShapeProperties != null) s.ShapeProperties = (TObjectProperties)ShapeProperties.Clone();

			s.TextProperties = TextProperties.PeekMessage();

			s.ExtraData = TKeptXmlElementList.GetRootScope(ExtraData);

			return s;
		}

		/// <summary>
		/// ExtraData is passed by reference, so ForProperty may assign a new list to the field
		/// itself rather than only add to the existing one.
		/// </summary>
		internal void ShowEmailList(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref ExtraData, encoder);
		}

		/// <summary>
		/// A new instance starts with its position at Right until something assigns another.
		/// </summary>
		internal TChartLegendPos Position = TChartLegendPos.Right;
		internal TXlsxLegendEntry[] Entries;
		internal Redirectable Layout;
		internal bool? Overlay;
		internal TObjectProperties ShapeProperties;
		internal TShapeTextBody TextProperties;
		public TKeptXmlElementList ExtraData;

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref TChartLegendPos f3098f41d408446d88b28141f02a9f016 => ref Position;
		internal ref TXlsxLegendEntry[] qdeb7240c1516447990f5a2e40f82cb32 => ref Entries;
		internal ref Redirectable d53923075f8ff4a8fa65d476e8fe816f3 => ref Layout;
		internal ref bool? o3c6b0b2c915348cf8ffef734437eb7f9 => ref Overlay;
		internal ref TObjectProperties t9462a725687643e993147e5e94d64022 => ref ShapeProperties;
		internal ref TShapeTextBody ibce233ca9ffe42f281d4d2d1a1b5e326 => ref TextProperties;
		internal ref TKeptXmlElementList p774fe5bf2f1c46c2af91916d2b1e1711 => ref ExtraData;
		internal ref TChartLegendPos LegendPos => ref Position;
		internal ref Redirectable LayoutMan => ref Layout;
		internal ref TObjectProperties Frame => ref ShapeProperties;
		internal ref TShapeTextBody TextOptions => ref TextProperties;
		#endregion
	}
}
