using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class NullProcessor
	{
		#region Theme part
		/// <summary>
		/// Writes the theme manager part (the main part of a theme package) and its package relationship.
		/// </summary>
		internal static void WriteThemeManager(DiskIo writer, RtlPlugin names)
		{
			writer.ExistsAsync(RtlPlugin.ByValStr.ToString(), RtlPlugin.PartialCopy);
			writer.Keypad2(null, names.NextFireTime);
			writer.AsDirectInsert("themeManager", "a", names.PingByte);
			writer.GetLocals();
		}

		/// <summary>
		/// Writes a theme as the theme part of a theme package (themePackage true, linked from the theme manager) or
		/// of an xlsx file (linked from the workbook). A theme with no format scheme of its own gets standardFormatScheme.
		/// </summary>
		internal static void WriteTheme(DiskIo writer, RtlPlugin names, TTheme theme, string standardFormatScheme, bool themePackage)
		{
			TThemeElements elements = theme.Elements ?? new TThemeElements();
			string formatScheme = elements.FormatSchemeXml ?? standardFormatScheme;
			if (formatScheme == null) XlsMessages.ThrowException(XlsErr.ErrInternal);

			writer.ExistsAsync((themePackage ? RtlPlugin.PointerRole : RtlPlugin.Frequency).ToString(), RtlPlugin.BeginNodeDict);
			writer.Keypad2((themePackage ? RtlPlugin.ByValStr : RtlPlugin.Group).ToString(), names.EnumScope);
			string oldNs = writer.Distribution;
			writer.Distribution = "a";
			try
			{
				writer.AsDirectInsert("theme", "a", names.PingByte);
				writer.XMLBody("name", theme.Name, false);
				writer.FindNextTool("themeElements", false);
				WriteColorScheme(writer, elements.ColorScheme ?? new TThemeColorScheme());
				WriteFontScheme(writer, elements.FontScheme ?? new TThemeFontScheme());
				writer.ParseString(formatScheme);
				writer.BothWays();
				if (theme.ExtraXml != null)
				{
					foreach (string xml in theme.ExtraXml) writer.ParseString(xml);
				}
				writer.GetLocals();
			}
			finally
			{
				writer.Distribution = oldNs;
			}
		}

		private static void WriteColorScheme(DiskIo writer, TThemeColorScheme scheme)
		{
			writer.FindNextTool("clrScheme", false);
			writer.XMLBody("name", scheme.Name, false);
			WriteSchemeColor(writer, "dk1", scheme[TThemeColor.Foreground1]);
			WriteSchemeColor(writer, "lt1", scheme[TThemeColor.Background1]);
			WriteSchemeColor(writer, "dk2", scheme[TThemeColor.Foreground2]);
			WriteSchemeColor(writer, "lt2", scheme[TThemeColor.Background2]);
			WriteSchemeColor(writer, "accent1", scheme[TThemeColor.Accent1]);
			WriteSchemeColor(writer, "accent2", scheme[TThemeColor.Accent2]);
			WriteSchemeColor(writer, "accent3", scheme[TThemeColor.Accent3]);
			WriteSchemeColor(writer, "accent4", scheme[TThemeColor.Accent4]);
			WriteSchemeColor(writer, "accent5", scheme[TThemeColor.Accent5]);
			WriteSchemeColor(writer, "accent6", scheme[TThemeColor.Accent6]);
			WriteSchemeColor(writer, "hlink", scheme[TThemeColor.HyperLink]);
			WriteSchemeColor(writer, "folHlink", scheme[TThemeColor.FollowedHyperLink]);
			writer.BothWays();
		}

		/// <summary>
		/// A color of the scheme: a system color as sysClr with the color it has here as lastClr, any other as srgbClr
		/// (a theme color, which a scheme can't refer to, as the color it stands for).
		/// </summary>
		private static void WriteSchemeColor(DiskIo writer, string name, TDrawingColor color)
		{
			writer.FindNextTool(name, false);
			if (color.ColorType == TDrawingColorType.System && TDrawingColor.SystemColorName(color.System) != null)
			{
				writer.FindNextTool("sysClr", false);
				writer.LoadBindings("val", TDrawingColor.SystemColorName(color.System));
				writer.Whitespace2("lastClr", Math.Max(0, TDrawingColor.SystemColorToRgb(color.System)), false);
			}
			else
			{
				writer.FindNextTool("srgbClr", false);
				int rgb = color.ColorType == TDrawingColorType.RGB ? color.RGB : (color.ToColor(null).ToArgb() & 0xFFFFFF);
				writer.Whitespace2("val", rgb, false);
			}
			writer.BothWays();
			writer.BothWays();
		}

		private static void WriteFontScheme(DiskIo writer, TThemeFontScheme scheme)
		{
			writer.FindNextTool("fontScheme", false);
			writer.XMLBody("name", scheme.Name, false);
			WriteThemeFont(writer, "majorFont", scheme.MajorFont);
			WriteThemeFont(writer, "minorFont", scheme.MinorFont);
			writer.BothWays();
		}

		private static void WriteThemeFont(DiskIo writer, string name, TThemeFont font)
		{
			writer.FindNextTool(name, false);
			if (font != null)
			{
				WriteTextFont(writer, "latin", font.Latin);
				WriteTextFont(writer, "ea", font.EastAsian);
				WriteTextFont(writer, "cs", font.ComplexScript);
				foreach (KeyValuePair<string, string> f in font.ScriptFonts)
				{
					writer.FindNextTool("font", false);
					writer.XMLBody("script", f.Key, false);
					writer.XMLBody("typeface", f.Value, false);
					writer.BothWays();
				}
			}
			else
			{
				WriteTextFont(writer, "latin", default(TThemeTextFont));
				WriteTextFont(writer, "ea", default(TThemeTextFont));
				WriteTextFont(writer, "cs", default(TThemeTextFont));
			}
			writer.BothWays();
		}

		/// <summary>
		/// A latin, ea or cs font: the typeface (empty for none), and the panose, pitch family (when not 0) and
		/// charset (when not DEFAULT) of a font that has a typeface.
		/// </summary>
		private static void WriteTextFont(DiskIo writer, string name, TThemeTextFont font)
		{
			writer.FindNextTool(name, false);
			writer.XMLBody("typeface", font.Typeface, false);
			if (!String.IsNullOrEmpty(font.Typeface))
			{
				writer.LoadBindings("panose", font.Panose);
				writer.FormatList("pitchFamily", (int)font.Pitch, 0);
				writer.FormatList("charset", (int)font.CharSet, (int)TFontCharSet.DEFAULT);
			}
			writer.BothWays();
		}
		#endregion
	}
}
