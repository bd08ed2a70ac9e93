/*
 * Converts a cell or font color between the attributes of a color element and a TExcelColor:
 * AddColumns reads it through a MemberCache and RegexRange writes it back through a ViewRenderer,
 * each undoing the other's offset of 7 on indexed colors.
 */
using FlexCel.Core;
#pragma warning disable CS1591

namespace FlexCel.XlsAdapter
{
    internal static class EmailCardData
    {
		/// <summary>
		/// Attributes are tried in a fixed precedence: auto, then theme, then rgb, then indexed,
		/// with the automatic color of the given kind as the fallback when none of them applies.
		/// </summary>
		internal static TExcelColor AddColumns(MemberCache reader, TAutomaticColor automaticColor)
		{
			double tint = reader.ArrayUInt("tint", 0.0);
			if (reader.Decode("auto", false))
			{
				return TExcelColor.FromAutomatic(automaticColor);
			}
			int theme = reader.OnRowDeleted("theme", -1);
			// A theme number outside TPrimaryThemeColor is not rejected; it falls through to the
			// rgb and indexed checks.
			if (theme >= 0 && TypeIcon.EnumIsDefined<TPrimaryThemeColor>((TPrimaryThemeColor)theme))
			{
				return TExcelColor.FromTheme((TThemeColor)theme, tint);
			}
			long rgb = reader.SetHotkey("rgb", -1L);
			if (rgb >= 0L)
			{
				return TExcelColor.FromArgb((int)rgb, tint);
			}
			int indexed = reader.OnRowDeleted("indexed", -1);
			if (indexed >= 0)
			{
				// Stored indexes are shifted down by 7, so indexed 10 becomes palette index 3.
				return TExcelColor.FromIndex(checked(indexed - 7));
			}
			return TExcelColor.FromAutomatic(automaticColor);
		}

		internal static void RegexRange(IFlexCelPalette palette, ViewRenderer writer, TExcelColor color, bool indexedAsRgb)
		{
			// Tint is written only when nonzero, matching the 0.0 that AddColumns assumes when the
			// attribute is absent.
			if (color.Tint != 0.0)
			{
				writer.TestBool("tint", color.Tint);
			}
			switch (color.ColorType)
			{
				case TColorType.RGB:
					writer.AddRef("rgb", color.RGB, true);
					return;
				case TColorType.Theme:
					writer.UpperBound("theme", color.SetMaxAge());
					return;
				case TColorType.Automatic:
				// Automatic and any unlisted color type both come out as auto.
				default:
					writer.AddRenderer("auto", true, false);
					return;
				case TColorType.Indexed:
					// With indexedAsRgb the index is resolved through the palette, with black as
					// the fallback color, and written as rgb; otherwise the 7 removed on reading
					// is added back.
					if (indexedAsRgb)
					{
						writer.AddRef("rgb", (uint)color.ToColor(palette, Colors.Black).ToArgb(), true);
						return;
					}
					writer.UpperBound("indexed", checked(color.Iteration + 7));
					return;
			}
		}
    }
}
