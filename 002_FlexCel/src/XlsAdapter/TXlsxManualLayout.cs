using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The manual layout of a chart element (the c:manualLayout element): which area the position refers to, the mode
	/// of each coordinate (factor or edge) and the position itself (x, y, w, h) as fractions of the chart. A value that
	/// is null is not in the file. (ConvCast&lt;T&gt; beside it is another class, a list.)
	/// </summary>
	internal class TXlsxManualLayout
	{
		#region Parts
		/// <summary>Area that the position refers to (layoutTarget), or null when the file doesn't say.</summary>
		internal TXlsxLayoutTarget? invertIfAction;

		/// <summary>Mode of the x coordinate (xMode).</summary>
		internal TXlsxLayoutMode? XMode;

		/// <summary>Mode of the y coordinate (yMode).</summary>
		internal TXlsxLayoutMode? YMode;

		/// <summary>Mode of the width (wMode).</summary>
		internal TXlsxLayoutMode? WidthMode;

		/// <summary>Mode of the height (hMode).</summary>
		internal TXlsxLayoutMode? HeightMode;

		/// <summary>Left of the element (x).</summary>
		internal double? X1;

		/// <summary>Top of the element (y).</summary>
		internal double? Y1;

		/// <summary>Width, or right edge in edge mode (w).</summary>
		internal double? X2;

		/// <summary>Height, or bottom edge in edge mode (h).</summary>
		internal double? Y2;

		/// <summary>Extensions of the layout, kept to be written back.</summary>
		internal TKeptXmlElementList ExtraData;
		#endregion

		#region Copy
		/// <summary>
		/// Returns a copy: the values are copied, and the extensions get a list of their own.
		/// </summary>
		internal TXlsxManualLayout CreateClassMap()
		{
			TXlsxManualLayout res = (TXlsxManualLayout)MemberwiseClone();
			res.ExtraData = TKeptXmlElementList.GetRootScope(ExtraData);
			return res;
		}
		#endregion

		/// <summary>
		/// Keeps an extension read from the extLst of the layout.
		/// </summary>
		internal void IsValidTests(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref ExtraData, encoder);
		}

		#region Members used under other names
		// Each stands for the field named in its body: the chart reader and writer use the hash names, the plot area
		// position of XlsxChart the others.
		internal ref TXlsxLayoutTarget? c92a17def8fdc4e91a16bf95203f3c3de => ref invertIfAction;
		internal ref TXlsxLayoutTarget? layoutTarget => ref invertIfAction;
		internal ref TXlsxLayoutMode? na42011cad2294b90a3dfae85e9f353ac => ref XMode;
		internal ref TXlsxLayoutMode? x => ref XMode;
		internal ref TXlsxLayoutMode? g339458c4c379438aacdbb6eb03c0c81f => ref YMode;
		internal ref TXlsxLayoutMode? html => ref YMode;
		internal ref TXlsxLayoutMode? i5dc73a06789c48899eff18aa72c58d54 => ref WidthMode;
		internal ref TXlsxLayoutMode? dubious => ref WidthMode;
		internal ref TXlsxLayoutMode? l8c8295c7ac0c4d0786a787ebbd7a306c => ref HeightMode;
		internal ref TXlsxLayoutMode? panel => ref HeightMode;
		internal ref double? eeb44327c9dfb4e5aa2ccc45c78c2f428 => ref X1;
		internal ref double? Top2 => ref X1;
		internal ref double? hafafb960fb69434d90f0e70a24d84e79 => ref Y1;
		internal ref double? width => ref Y1;
		internal ref double? db2a0d20165174039ab8b4f129252b7c2 => ref X2;
		internal ref double? height => ref X2;
		internal ref double? g79118f30a76b46709732f12ef01f694b => ref Y2;
		internal ref double? left => ref Y2;
		internal ref TKeptXmlElementList ea148aa41febb4216aacad20b03c5c947 => ref ExtraData;
		#endregion
	}
}
