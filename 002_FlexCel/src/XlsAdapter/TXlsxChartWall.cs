using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The floor, side wall or back wall of a 3-D xlsx chart (c:floor, c:sideWall, c:backWall): its thickness, its shape
	/// properties (fill and line), how a picture fill is laid on it, and the extensions kept as read.
	/// </summary>
	internal class TXlsxChartWall
	{
		#region Parts
		/// <summary>Thickness of the wall or floor.</summary>
		internal double Thickness;

		/// <summary>Fill and line of the wall or floor, or null when the file sets none.</summary>
		internal TObjectProperties ShapeProperties;

		/// <summary>How a picture fill is stretched or stacked (pictureOptions), or null.</summary>
		internal ReplayProxy PictureOptions;

		/// <summary>Extensions of the wall or floor, kept to be written back.</summary>
		internal TKeptXmlElementList ExtraData;
		#endregion

		#region Copy
		/// <summary>
		/// Returns a deep copy; parts that are null stay null.
		/// </summary>
		internal TXlsxChartWall GetTotalBytes()
		{
			TXlsxChartWall res = new TXlsxChartWall();
			res.Thickness = Thickness;
			if (ShapeProperties != null) res.ShapeProperties = (TObjectProperties)ShapeProperties.Clone();
			if (PictureOptions != null) res.PictureOptions = PictureOptions.DoExecuteAsGet();
			res.ExtraData = TKeptXmlElementList.GetRootScope(ExtraData);
			return res;
		}
		#endregion

		/// <summary>
		/// Keeps an extension read from the extLst of the wall or floor.
		/// </summary>
		internal void SiteResource(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref ExtraData, encoder);
		}

		#region Members used under other names
		// Each stands for the field named in its body: the chart reader and writer use the hash names, XlsxChart PcPr.
		internal ref double d12ffef3b854c43d1932ca4b1a94fec8c => ref Thickness;
		internal ref TObjectProperties r79643c47aa964642881bbe86b6151ad6 => ref ShapeProperties;
		internal ref TObjectProperties PcPr => ref ShapeProperties;
		internal ref ReplayProxy o1a1d0f8038ec4cb8b6c872606f408b2d => ref PictureOptions;
		internal ref TKeptXmlElementList v959222095d87497e838a4b595ec7c701 => ref ExtraData;
		#endregion
	}
}
