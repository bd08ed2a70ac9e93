using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The title of an xlsx chart or of one of its axes (the c:title element): its text (tx), manual layout, whether it
	/// may overlap the plot, its shape properties (spPr), its text properties (txPr) and the extensions (extLst) kept as read.
	/// </summary>
	internal class TXlsxChartTitle
	{
		#region Parts
		/// <summary>Text of the title: a formula reference or a rich text. Null for the automatic title.</summary>
		internal MethodGetter Text;

		/// <summary>Manual layout of the title, or null for the automatic position.</summary>
		internal Redirectable Layout;

		/// <summary>True when the title may overlap the plot area; null when the file doesn't say.</summary>
		internal bool? Overlay;

		/// <summary>Frame of the title: fill and line.</summary>
		internal TObjectProperties ShapeProperties;

		/// <summary>Default text properties of the title: font, alignment and rotation.</summary>
		internal TShapeTextBody TextProperties;

		/// <summary>Extensions of the title, kept to be written back.</summary>
		internal TKeptXmlElementList ExtraData;
		#endregion

		#region Copy
		/// <summary>
		/// Returns a deep copy of the title; parts that are null stay null.
		/// </summary>
		internal TXlsxChartTitle GetNewInstance()
		{
			TXlsxChartTitle res = new TXlsxChartTitle();
			if (Text != null) res.Text = Text.GetNonce();
			if (Layout != null) res.Layout = Layout.ResolveSizeOf();
			res.Overlay = Overlay;
			if (ShapeProperties != null) res.ShapeProperties = (TObjectProperties)ShapeProperties.Clone();
			res.TextProperties = TextProperties.PeekMessage();
			res.ExtraData = TKeptXmlElementList.GetRootScope(ExtraData);
			return res;
		}
		#endregion

		/// <summary>
		/// Keeps an extension read from the extLst of the title.
		/// </summary>
		internal void GetValueAsLong(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref ExtraData, encoder);
		}

		#region Members used under other names
		// Each stands for the field named in its body: the chart reader, writer and the chart data walk use these names,
		// and some pass them by ref or out.
		internal ref MethodGetter a72c736e7a3d349ffabcf4ea78ecf73f0 => ref Text;
		internal ref MethodGetter BackgroundImage => ref Text;
		internal ref Redirectable s16ee1558521d4d009dee4328f12d89ac => ref Layout;
		internal ref bool? zb01875d5013b48de86d3eeb98643be09 => ref Overlay;
		internal ref TObjectProperties ocab6b4a91b5b4916814c60df3e9a3193 => ref ShapeProperties;
		internal ref TShapeTextBody x61ed9287f33c490bbdf913922fc0dbce => ref TextProperties;
		internal ref TKeptXmlElementList te07b9e4cdf4246feb07d3b088b801b13 => ref ExtraData;
		#endregion
	}
}
