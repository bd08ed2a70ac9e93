using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A color of a cell, font or border: automatic, RGB, an index of the palette or a theme color, with a tint
	/// from -1 (black) to 1 (white).
	/// </summary>
	public struct TExcelColor : IEquatable<TExcelColor>
	{
		#region Fields
		private readonly TColorType FColorType;
		private readonly int FRGB;
		private readonly int FIndex;
		private readonly TThemeColor FTheme;
		private readonly double FTint;
		private readonly TAutomaticColor FAutomaticType;

		private static readonly int[] Biff8BuiltInColors = { 0x000000, 0xFFFFFF, 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFF00, 0xFF00FF, 0x00FFFF };
		#endregion

		private TExcelColor(TColorType colorType, int rgb, int index, TThemeColor theme, double tint, TAutomaticColor automaticType)
		{
			FColorType = colorType;
			FRGB = rgb & 0xFFFFFF;
			FIndex = index;
			FTheme = theme;
			FTint = tint < -1 ? -1 : tint > 1 ? 1 : tint;
			FAutomaticType = automaticType;
		}

		#region Creation
		/// <summary>
		/// The automatic color for text and lines.
		/// </summary>
		public static TExcelColor Automatic
		{
			get { return FromAutomatic(TAutomaticColor.DefaultForeground); }
		}

		/// <summary>
		/// An automatic color of the given kind.
		/// </summary>
		public static TExcelColor FromAutomatic(TAutomaticColor automaticType)
		{
			return new TExcelColor(TColorType.Automatic, 0, 0, TThemeColor.None, 0, automaticType);
		}

		/// <summary>
		/// A color given as 0xRRGGBB.
		/// </summary>
		public static TExcelColor FromArgb(int rgb)
		{
			return FromArgb(rgb, 0);
		}

		/// <summary>
		/// A color given as 0xRRGGBB, with a tint.
		/// </summary>
		public static TExcelColor FromArgb(int rgb, double tint)
		{
			return new TExcelColor(TColorType.RGB, rgb, 0, TThemeColor.None, tint, TAutomaticColor.None);
		}

		/// <summary>
		/// A color given by its red, green and blue parts.
		/// </summary>
		public static TExcelColor FromArgb(byte red, byte green, byte blue)
		{
			return FromArgb(red, green, blue, 0);
		}

		/// <summary>
		/// A color given by its red, green and blue parts, with a tint.
		/// </summary>
		public static TExcelColor FromArgb(byte red, byte green, byte blue, double tint)
		{
			return FromArgb((red << 16) | (green << 8) | blue, tint);
		}

		/// <summary>
		/// A color of the palette (1-based).
		/// </summary>
		public static TExcelColor FromIndex(int index)
		{
			return FromIndex(index, 0);
		}

		/// <summary>
		/// A color of the palette (1-based), with a tint.
		/// </summary>
		public static TExcelColor FromIndex(int index, double tint)
		{
			return new TExcelColor(TColorType.Indexed, 0, index, TThemeColor.None, tint, TAutomaticColor.None);
		}

		/// <summary>
		/// A theme color.
		/// </summary>
		public static TExcelColor FromTheme(TThemeColor themeColor)
		{
			return FromTheme(themeColor, 0);
		}

		/// <summary>
		/// A theme color with a tint.
		/// </summary>
		public static TExcelColor FromTheme(TThemeColor themeColor, double tint)
		{
			return new TExcelColor(TColorType.Theme, 0, 0, themeColor, tint, TAutomaticColor.None);
		}

		/// <summary>
		/// A color from a color index of an xls file: 0 to 7 are fixed colors, 8 to 63 the palette, and the higher
		/// values automatic colors.
		/// </summary>
		public static TExcelColor FromBiff8ColorIndex(int biffIndex)
		{
			if (biffIndex >= 0 && biffIndex < 8) return FromArgb(Biff8BuiltInColors[biffIndex]);
			if (biffIndex >= 8 && biffIndex < 64) return FromIndex(biffIndex - 7);
			switch (biffIndex)
			{
				case 0x41: return FromAutomatic(TAutomaticColor.DefaultBackground);
				case 0x4D: return FromAutomatic(TAutomaticColor.DefaultChartForeground);
				case 0x4E: return FromAutomatic(TAutomaticColor.DefaultChartBackground);
				case 0x4F: return FromAutomatic(TAutomaticColor.ChartNeutralColor);
				case 0x51: return FromAutomatic(TAutomaticColor.TooltipText);
				case 0x7FFF: return FromAutomatic(TAutomaticColor.Font);
				default: return Automatic;
			}
		}

		/// <summary>
		/// Reads an extended color of an xls record: its type (2 bytes: 0 automatic, 1 indexed, 2 RGB, 3 theme),
		/// tint (a 16 bit fraction of 32767 when tintIsInt16, else an 8 byte double), palette index or theme, and
		/// RGB value. An automatic color becomes the palette color defaultIndex when it is 0 or more.
		/// </summary>
		public static TExcelColor FromBiff8(byte[] data, int typePos, int tintPos, int indexPos, int rgbPos, bool tintIsInt16, int defaultIndex)
		{
			int colorType = data[typePos] | (data[typePos + 1] << 8);
			double tint = tintIsInt16 ? BitConverter.ToInt16(data, tintPos) / 32767.0 : BitConverter.ToDouble(data, tintPos);
			switch (colorType)
			{
				case 1:
					{
						int icv = BitConverter.ToInt32(data, indexPos);
						TExcelColor c = FromBiff8ColorIndex(icv);
						if (c.ColorType == TColorType.Indexed) return FromIndex(c.Index, tint);
						return c;
					}
				case 2:
					return FromArgb((data[rgbPos] << 16) | (data[rgbPos + 1] << 8) | data[rgbPos + 2], tint);
				case 3:
					return FromTheme((TThemeColor)BitConverter.ToInt32(data, indexPos), tint);
				default:
					if (defaultIndex >= 0) return FromBiff8ColorIndex(defaultIndex);
					return Automatic;
			}
		}

		/// <summary>
		/// Reads an extended color whose tint is a 16 bit value.
		/// </summary>
		public static TExcelColor FromBiff8(byte[] data, int typePos, int tintPos, int indexPos, int rgbPos)
		{
			return FromBiff8(data, typePos, tintPos, indexPos, rgbPos, true, -1);
		}

		internal static TExcelColor NotEqual(int biffIndex) { return FromBiff8ColorIndex(biffIndex); }
		internal static TExcelColor IsCoreTable(int biffIndex) { return FromBiff8ColorIndex(biffIndex); }
		internal static TExcelColor RenderOneToOne(int biffIndex) { return FromBiff8ColorIndex(biffIndex); }
		internal static TExcelColor GetSemantics(int biffIndex) { return FromBiff8ColorIndex(biffIndex); }
		internal static TExcelColor CollectionName(int biffIndex) { return FromBiff8ColorIndex(biffIndex); }
		internal static TExcelColor ArrayString(int biffIndex) { return FromBiff8ColorIndex(biffIndex); }
		internal static TExcelColor GetNodeByIndex(int biffIndex) { return FromBiff8ColorIndex(biffIndex); }
		internal static TExcelColor MaybeDestroy(int biffIndex) { return FromBiff8ColorIndex(biffIndex); }
		internal static TExcelColor GetExactType(int biffIndex) { return FromBiff8ColorIndex(biffIndex); }
		internal static TExcelColor PauseTrigger(int rgb) { return FromArgb(rgb); }

		internal static TExcelColor FromArgb(byte[] data, int typePos, int tintPos, int indexPos, int rgbPos, bool tintIsInt16, int defaultIndex) { return FromBiff8(data, typePos, tintPos, indexPos, rgbPos, tintIsInt16, defaultIndex); }
		internal static TExcelColor EatWhitespace(byte[] data, int typePos, int tintPos, int indexPos, int rgbPos, bool tintIsInt16, int defaultIndex) { return FromBiff8(data, typePos, tintPos, indexPos, rgbPos, tintIsInt16, defaultIndex); }
		internal static TExcelColor VisitValue(byte[] data, int typePos, int tintPos, int indexPos, int rgbPos, bool tintIsInt16, int defaultIndex) { return FromBiff8(data, typePos, tintPos, indexPos, rgbPos, tintIsInt16, defaultIndex); }
		internal static TExcelColor VisitValue(byte[] data, int typePos, int tintPos, int indexPos, int rgbPos) { return FromBiff8(data, typePos, tintPos, indexPos, rgbPos); }
		internal static TExcelColor ReplyEmail(byte[] data, int typePos, int tintPos, int indexPos, int rgbPos, bool tintIsInt16, int defaultIndex) { return FromBiff8(data, typePos, tintPos, indexPos, rgbPos, tintIsInt16, defaultIndex); }
		internal static TExcelColor GetDecimal(byte[] data, int typePos, int tintPos, int indexPos, int rgbPos, bool tintIsInt16, int defaultIndex) { return FromBiff8(data, typePos, tintPos, indexPos, rgbPos, tintIsInt16, defaultIndex); }
		internal static TExcelColor ParseProperty(byte[] data, int typePos, int tintPos, int indexPos, int rgbPos, bool tintIsInt16, int defaultIndex) { return FromBiff8(data, typePos, tintPos, indexPos, rgbPos, tintIsInt16, defaultIndex); }

		/// <summary>
		/// The color of an extended color property of an xls cell format (XFEXT: type, 16 bit tint, then the
		/// index, theme or RGB value), as the cell format reads it.
		/// </summary>
		internal static TExcelColor WriteChars(byte[] data) { return FromBiff8(data, 0, 2, 4, 4); }

		/// <summary>
		/// An RGB color from a color of the user interface; an empty color becomes automatic.
		/// </summary>
		public static implicit operator TExcelColor(TUIColor color)
		{
			if (color.IsEmpty) return Automatic;
			return FromArgb(color.R, color.G, color.B);
		}
		#endregion

		#region Properties
		/// <summary>How the color is given.</summary>
		public TColorType ColorType { get { return FColorType; } }

		/// <summary>The color as 0xRRGGBB, when ColorType is RGB.</summary>
		public int RGB { get { return FRGB; } }

		/// <summary>Index of the palette (1-based), when ColorType is Indexed.</summary>
		public int Index { get { return FIndex; } }

		/// <summary>The theme color, when ColorType is Theme.</summary>
		public TThemeColor Theme { get { return FTheme; } }

		/// <summary>Tint, from -1 (darkest) to 1 (lightest).</summary>
		public double Tint { get { return FTint; } }

		/// <summary>True for automatic colors.</summary>
		public bool IsAutomatic { get { return FColorType == TColorType.Automatic; } }

		/// <summary>Kind of automatic color, when ColorType is Automatic.</summary>
		public TAutomaticColor AutomaticFillType { get { return FAutomaticType; } }

		/// <summary>Index of the palette (1-based), as the xlsx color writer reads it.</summary>
		internal int SmtpServer { get { return FIndex; } }

		/// <summary>Number of the theme color, as the xlsx color writer writes it.</summary>
		internal int TestCreateNull()
		{
			return (int)FTheme;
		}
		#endregion

		#region Conversion
		/// <summary>
		/// The real color; automatic colors are black.
		/// </summary>
		public TUIColor ToColor(IFlexCelPalette palette)
		{
			return ToColor(palette, DefaultAutomaticColor(FAutomaticType));
		}

		/// <summary>
		/// The real color; automatic colors become automaticColor.
		/// </summary>
		public TUIColor ToColor(IFlexCelPalette palette, TUIColor automaticColor)
		{
			TUIColor result;
			switch (FColorType)
			{
				case TColorType.RGB:
					result = TUIColor.FromArgb(0xFF, (FRGB >> 16) & 0xFF, (FRGB >> 8) & 0xFF, FRGB & 0xFF);
					break;
				case TColorType.Indexed:
					if (palette == null || FIndex < 1 || FIndex > palette.ColorPaletteCount) return automaticColor;
					result = palette.GetColorPalette(FIndex);
					break;
				case TColorType.Theme:
					if (palette == null || FTheme == TThemeColor.None) return automaticColor;
					result = palette.GetColorTheme(FTheme).ToColor(palette);
					break;
				default:
					return automaticColor;
			}
			return ApplyTint(result, FTint);
		}

		/// <summary>
		/// The color as 0xAARRGGBB.
		/// </summary>
		public int ToArgb(IFlexCelPalette palette)
		{
			return ToColor(palette).ToArgb();
		}

		/// <summary>
		/// The index of the color in an xls record: 8 to 63 for the palette colors (an RGB or theme
		/// color takes the nearest color of the palette), and, for an automatic color or an index
		/// the palette does not have, the index the file gives the automatic color of the kind
		/// automaticType (the place the color is written to).
		/// </summary>
		internal int AsSucceeded(IFlexCelPalette palette, TAutomaticColor automaticType)
		{
			switch (FColorType)
			{
				case TColorType.Indexed:
					if (FIndex >= 1 && FIndex <= 56) return FIndex + 7;
					break;
				case TColorType.RGB:
				case TColorType.Theme:
					return palette.NearestColorIndex(ToColor(palette)) + 7;
			}

			return AutomaticBiff8ColorIndex(automaticType);
		}

		/// <summary>
		/// The same index as <see cref="AsSucceeded"/> as one byte, under the name the Pocket Excel cell format
		/// writer calls (its colors are palette indexes or the automatic foreground, all below 256).
		/// </summary>
		internal byte BaseCtorCall(IFlexCelPalette palette, TAutomaticColor automaticType)
		{
			return checked((byte)AsSucceeded(palette, automaticType));
		}

		/// <summary>
		/// The index of the color in an xls record as <see cref="AsSucceeded"/> gives it, except for a color
		/// that an extended property of the file put in place of a palette color: while it is still that color
		/// and the palette has not changed (cache), the palette index the file gave is written again.
		/// </summary>
		internal int ReadIdent(IFlexCelPalette palette, TAutomaticColor automaticType, ref ReadWrite cache)
		{
			if (palette != null && cache.PathIsRoot(this, palette)) return FromIndex(cache.OriginalMethod).AsSucceeded(palette, automaticType);
			return AsSucceeded(palette, automaticType);
		}

		/// <summary>
		/// The xls index of the automatic color of a kind; the inverse of <see cref="FromBiff8ColorIndex"/>
		/// for automatic colors.
		/// </summary>
		private static int AutomaticBiff8ColorIndex(TAutomaticColor automaticType)
		{
			switch (automaticType)
			{
				case TAutomaticColor.DefaultBackground: return 0x41;
				case TAutomaticColor.Font: return 0x7FFF;
				case TAutomaticColor.SheetTab: return 0x7F;
				case TAutomaticColor.DefaultChartForeground: return 0x4D;
				case TAutomaticColor.DefaultChartBackground: return 0x4E;
				case TAutomaticColor.ChartNeutralColor: return 0x4F;
				case TAutomaticColor.TooltipText: return 0x51;
				default: return 0x40;
			}
		}

		private static TUIColor DefaultAutomaticColor(TAutomaticColor automaticType)
		{
			switch (automaticType)
			{
				case TAutomaticColor.DefaultBackground:
				case TAutomaticColor.DefaultChartBackground:
				case TAutomaticColor.SheetTab:
					return TUIColor.FromArgb(0xFF, 0xFF, 0xFF);
				default:
					return TUIColor.FromArgb(0, 0, 0);
			}
		}

		/// <summary>
		/// Applies a tint to a color: a negative tint darkens its luminance by that fraction, a positive one
		/// moves it that fraction towards white.
		/// </summary>
		internal static TUIColor ApplyTint(TUIColor color, double tint)
		{
			if (tint == 0 || color.IsEmpty) return color;
			double h, s, l;
			RgbToHsl(color.R / 255.0, color.G / 255.0, color.B / 255.0, out h, out s, out l);
			if (tint < 0) l = l * (1 + tint);
			else l = l * (1 - tint) + tint;
			double r, g, b;
			HslToRgb(h, s, l, out r, out g, out b);
			return TUIColor.FromArgb(color.A, ToByte(r), ToByte(g), ToByte(b));
		}

		internal static int ToByte(double v)
		{
			int result = (int)Math.Round(v * 255);
			return result < 0 ? 0 : result > 255 ? 255 : result;
		}

		internal static void RgbToHsl(double r, double g, double b, out double h, out double s, out double l)
		{
			double max = Math.Max(r, Math.Max(g, b));
			double min = Math.Min(r, Math.Min(g, b));
			l = (max + min) / 2;
			if (max == min)
			{
				h = 0;
				s = 0;
				return;
			}
			double d = max - min;
			s = l > 0.5 ? d / (2 - max - min) : d / (max + min);
			if (max == r) h = (g - b) / d + (g < b ? 6 : 0);
			else if (max == g) h = (b - r) / d + 2;
			else h = (r - g) / d + 4;
			h /= 6;
		}

		internal static void HslToRgb(double h, double s, double l, out double r, out double g, out double b)
		{
			if (s == 0)
			{
				r = l;
				g = l;
				b = l;
				return;
			}
			double q = l < 0.5 ? l * (1 + s) : l + s - l * s;
			double p = 2 * l - q;
			r = HueToRgb(p, q, h + 1.0 / 3);
			g = HueToRgb(p, q, h);
			b = HueToRgb(p, q, h - 1.0 / 3);
		}

		private static double HueToRgb(double p, double q, double t)
		{
			if (t < 0) t += 1;
			if (t > 1) t -= 1;
			if (t < 1.0 / 6) return p + (q - p) * 6 * t;
			if (t < 1.0 / 2) return q;
			if (t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
			return p;
		}
		#endregion

		#region Equality
		/// <summary>
		/// True when both colors are given the same way with the same values.
		/// </summary>
		public bool Equals(TExcelColor other)
		{
			return FColorType == other.FColorType && FRGB == other.FRGB && FIndex == other.FIndex && FTheme == other.FTheme
				&& FTint == other.FTint && FAutomaticType == other.FAutomaticType;
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return obj is TExcelColor && Equals((TExcelColor)obj);
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			return ((int)FColorType * 397) ^ FRGB ^ (FIndex << 24) ^ ((int)FTheme << 16) ^ FTint.GetHashCode() ^ (int)FAutomaticType;
		}

		/// <summary>True when both colors are equal.</summary>
		public static bool operator ==(TExcelColor a, TExcelColor b) { return a.Equals(b); }

		/// <summary>True when the colors differ.</summary>
		public static bool operator !=(TExcelColor a, TExcelColor b) { return !a.Equals(b); }
		#endregion
	}
}
