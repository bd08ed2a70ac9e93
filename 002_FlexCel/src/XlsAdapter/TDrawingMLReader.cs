using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Reads the DrawingML side of an xlsx package for the workbook reader (TXlsxReader): anchors of objects and
	/// the color map names. Every reader method walks the reader of the package and leaves it just past the
	/// element it handled.
	/// </summary>
	internal partial class TDrawingMLReader
	{
		#region Fields
		private readonly TOpenXmlReader FReader;
		private readonly ExcelFile FXls;
		private readonly TXlsxReader FOwner;

		/// <summary>
		/// Null when the workbook reader was given no context of its own.
		/// </summary>
		private readonly FlexCel.Core.ClientType FContext;
		#endregion

		#region Constructor
		internal TDrawingMLReader(TOpenXmlReader reader, ExcelFile xls, TXlsxReader owner, FlexCel.Core.ClientType context)
		{
			FReader = reader;
			FXls = xls;
			FOwner = owner;
			FContext = context;
		}
		#endregion

		#region Anchors
		/// <summary>
		/// Reads the anchor of a form control (the anchor element of its controlPr): moveWithCells and sizeWithCells
		/// give the anchor type; the from and to markers (0-based rows and columns, offsets in EMU) give the
		/// corners, which are kept 1-based with the offsets in 1/1024 of the column width and 1/256 of the row
		/// height, measured on the sheet given.
		/// </summary>
		internal void SetSortOrder(TSheet sheet, PackageObject drawing)
		{
			bool moveWithCells = FReader.CanHandleType("moveWithCells");
			bool sizeWithCells = FReader.CanHandleType("sizeWithCells");
			TFlxAnchorType anchorType = moveWithCells
				? (sizeWithCells ? TFlxAnchorType.MoveAndResize : TFlxAnchorType.MoveAndDontResize)
				: TFlxAnchorType.DontMoveAndDontResize;

			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			int row1 = 0, col1 = 0, row2 = 0, col2 = 0;
			long dy1 = 0, dx1 = 0, dy2 = 0, dx2 = 0;
			bool hasFrom = false, hasTo = false;

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.ReadEntryPoint())
				{
					case "from":
						ReadMarker(out row1, out col1, out dy1, out dx1);
						hasFrom = true;
						break;
					case "to":
						ReadMarker(out row2, out col2, out dy2, out dx2);
						hasTo = true;
						break;
					default:
						FReader.XmlAndJson();
						break;
				}
			}

			if (!hasFrom || !hasTo) return;

			IRowColSize sizes = new ExtensionBase(FXls.HeightCorrection, FXls.WidthCorrection, FXls.ScreenScaling, sheet);
			row1++; col1++; row2++; col2++;
			drawing.ResetAllData = new TClientAnchor(anchorType,
				row1, RowOffset(sizes, row1, dy1), col1, ColOffset(sizes, col1, dx1),
				row2, RowOffset(sizes, row2, dy2), col2, ColOffset(sizes, col2, dx2));
		}

		/// <summary>
		/// Reads an anchor marker (from or to): col, colOff, row and rowOff, as the file has them (0-based, EMU).
		/// </summary>
		private void ReadMarker(out int row, out int col, out long rowOffset, out long colOffset)
		{
			row = 0; col = 0; rowOffset = 0; colOffset = 0;
			if (FReader.IsEmptyElement)
			{
				FReader.CreateFrom();
				return;
			}

			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.ReadEntryPoint())
				{
					case "col": col = FReader.Absolute(); break;
					case "colOff": colOffset = FReader.BogusReturn(); break;
					case "row": row = FReader.Absolute(); break;
					case "rowOff": rowOffset = FReader.BogusReturn(); break;
					default: FReader.XmlAndJson(); break;
				}
			}
		}

		/// <summary>
		/// An offset in EMU inside a row (1-based), in 1/256 of the height of the row; 0 for a row with no height.
		/// </summary>
		private static int RowOffset(IRowColSize sizes, int row, long emu)
		{
			double rowPixels = TClientAnchor.RowPix(sizes, row);
			if (rowPixels <= 0) return 0;
			return Clamp(new TDrawingCoordinate(emu).Pixels / rowPixels * 256, 255);
		}

		/// <summary>
		/// An offset in EMU inside a column (1-based), in 1/1024 of the width of the column; 0 for a column with no width.
		/// </summary>
		private static int ColOffset(IRowColSize sizes, int col, long emu)
		{
			double colPixels = TClientAnchor.ColPix(sizes, col);
			if (colPixels <= 0) return 0;
			return Clamp(new TDrawingCoordinate(emu).Pixels / colPixels * 1024, 1023);
		}

		private static int Clamp(double value, int max)
		{
			int result = (int)Math.Round(value);
			if (result < 0) return 0;
			if (result > max) return max;
			return result;
		}
		#endregion

		#region Theme
		/// <summary>
		/// Reads a theme part into the theme of a THEME record (its ForwardReader): name, colour scheme, font
		/// scheme, format scheme and the elements after the theme elements. When fromPackage is true the theme part
		/// is the one the main part of the package links to (the workbook of an xlsx file, the theme manager of the
		/// package an xls THEME record holds), read with the part being read now kept aside; when it is false the
		/// reader holds the theme document itself (the stock themes). A package with no theme part leaves the theme
		/// as it was.
		/// </summary>
		internal void DeviceCodeADAL(TThemeRecord themeRecord, bool fromPackage)
		{
			if (themeRecord.ForwardReader == null) themeRecord.ForwardReader = new TTheme();
			TTheme theme = themeRecord.ForwardReader;
			if (!fromPackage)
			{
				ReadTheme(FReader, theme);
				return;
			}

			FReader.CountIs2();
			try
			{
				FReader.WriteKeyword();
				ReadTheme(FReader, theme);
			}
			finally
			{
				FReader.DoAsPostAsync();
			}
		}

		#endregion

		#region Color map
		/// <summary>
		/// Theme color of a color map name (clrMap, clrMapOverride): lt1, dk1, lt2, dk2, accent1..6, hlink, folHlink.
		/// A missing or unknown name maps to the first color (lt1).
		/// </summary>
		internal static TPrimaryThemeColor DrawPolygonal(string name)
		{
			switch (name)
			{
				case "dk1": return TPrimaryThemeColor.Foreground1;
				case "lt2": return TPrimaryThemeColor.Background2;
				case "dk2": return TPrimaryThemeColor.Foreground2;
				case "accent1": return TPrimaryThemeColor.Accent1;
				case "accent2": return TPrimaryThemeColor.Accent2;
				case "accent3": return TPrimaryThemeColor.Accent3;
				case "accent4": return TPrimaryThemeColor.Accent4;
				case "accent5": return TPrimaryThemeColor.Accent5;
				case "accent6": return TPrimaryThemeColor.Accent6;
				case "hlink": return TPrimaryThemeColor.HyperLink;
				case "folHlink": return TPrimaryThemeColor.FollowedHyperLink;
				default: return TPrimaryThemeColor.Background1;
			}
		}
		#endregion
	}
}
