/*
 * Holds one export item's settings: the constructor copies each argument into a readonly field, so
 * the values are fixed once built.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Render
{
	class DataBuilder
	{
		internal readonly int iRow;
		internal readonly int iCol;
		internal readonly int Index;
		internal readonly int iType;
		internal readonly string FileName;
		internal readonly bool FalseOrTrue;
		internal readonly bool Overwrite;
		internal readonly int ExportFlags;
		internal readonly TUISize PrintSize;
		internal readonly TUIRectangle PrintArea;
		internal readonly TPointF ObjectSize;
		internal readonly string FilterText;
		internal readonly string HyperlinkTooltip;
		internal readonly string Image;
		internal readonly int RawData;
		internal readonly THtmlImageFormat ImageFormat;
		internal readonly string DesiredName;

		/// <summary>
		/// Arguments are positional and ObjectSize comes before PrintArea here, the reverse of the
		/// field order above, so callers must follow this list.
		/// </summary>
		internal DataBuilder(int iRow, int iCol, int Index, int iType, string FileName, bool EvalCustomJS, bool Overwrite, 
			int ExportFlags, TUISize PrintSize, TPointF ObjectSize, TUIRectangle PrintArea, string FilterText, string HyperlinkTooltip,
			string Image, int RawData, THtmlImageFormat ImageFormat, string DesiredName)
		{
			this.iRow = iRow;
			this.iCol = iCol;
			this.Index = Index;
			this.iType = iType;
			this.FileName = FileName;
			// The EvalCustomJS argument is kept in the field FalseOrTrue.
			this.FalseOrTrue = EvalCustomJS;
			this.Overwrite = Overwrite;
			this.ExportFlags = ExportFlags;
			this.PrintSize = PrintSize;
			this.ObjectSize = ObjectSize;
			this.PrintArea = PrintArea;
			this.FilterText = FilterText;
			this.HyperlinkTooltip = HyperlinkTooltip;
			this.Image = Image;
			this.RawData = RawData;
			this.ImageFormat = ImageFormat;
			this.DesiredName = DesiredName;
		}
	}
}
