using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TDrawingMLWriter
	{
		#region Theme part
		/// <summary>
		/// Writes the theme manager part (the main part of a theme package) and its package relationship.
		/// </summary>
		internal static void WriteThemeManager(TOpenXmlWriter writer, TXlsxNamespaces names)
		{
			writer.ExistsAsync(TXlsxNamespaces.ByValStr.ToString(), TXlsxNamespaces.PartialCopy);
			writer.Keypad2(null, names.NextFireTime);
			writer.AsDirectInsert("themeManager", "a", names.PingByte);
			writer.GetLocals();
		}

		/// <summary>
		/// Writes a theme as the theme part of a theme package (themePackage true, linked from the theme manager) or
		/// of an xlsx file (linked from the workbook). A theme with no format scheme of its own gets standardFormatScheme.
		/// </summary>
		internal static void WriteTheme(TOpenXmlWriter writer, TXlsxNamespaces names, TTheme theme, string standardFormatScheme, bool themePackage)
		{
			TThemeElements elements = theme.Elements ?? new TThemeElements();
			string formatScheme = elements.FormatSchemeXml ?? standardFormatScheme;
			if (formatScheme == null) XlsMessages.ThrowException(XlsErr.ErrInternal);

			writer.ExistsAsync((themePackage ? TXlsxNamespaces.PointerRole : TXlsxNamespaces.Frequency).ToString(), TXlsxNamespaces.BeginNodeDict);
			writer.Keypad2((themePackage ? TXlsxNamespaces.ByValStr : TXlsxNamespaces.Group).ToString(), names.EnumScope);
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

		private static void WriteColorScheme(TOpenXmlWriter writer, TThemeColorScheme scheme)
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
		private static void WriteSchemeColor(TOpenXmlWriter writer, string name, TDrawingColor color)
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

		private static void WriteFontScheme(TOpenXmlWriter writer, TThemeFontScheme scheme)
		{
			writer.FindNextTool("fontScheme", false);
			writer.XMLBody("name", scheme.Name, false);
			WriteThemeFont(writer, "majorFont", scheme.MajorFont);
			WriteThemeFont(writer, "minorFont", scheme.MinorFont);
			writer.BothWays();
		}

		private static void WriteThemeFont(TOpenXmlWriter writer, string name, TThemeFont font)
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
		private static void WriteTextFont(TOpenXmlWriter writer, string name, TThemeTextFont font)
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

		#region Colors and fills
		/// <summary>
		/// Name of a theme color in a schemeClr element: bg1, tx1, bg2, tx2, accent1..6, hlink, folHlink.
		/// </summary>
		internal static string SchemeColorName(TThemeColor color)
		{
			switch (color)
			{
				case TThemeColor.Background1: return "bg1";
				case TThemeColor.Foreground1: return "tx1";
				case TThemeColor.Background2: return "bg2";
				case TThemeColor.Foreground2: return "tx2";
				case TThemeColor.Accent1: return "accent1";
				case TThemeColor.Accent2: return "accent2";
				case TThemeColor.Accent3: return "accent3";
				case TThemeColor.Accent4: return "accent4";
				case TThemeColor.Accent5: return "accent5";
				case TThemeColor.Accent6: return "accent6";
				case TThemeColor.HyperLink: return "hlink";
				case TThemeColor.FollowedHyperLink: return "folHlink";
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColorEnum, color);
			return null;
		}

		private static readonly string[] TransformNames =
		{
			"tint", "shade", "comp", "inv", "gray", "alpha", "alphaOff", "alphaMod", "hue", "hueOff", "hueMod",
			"sat", "satOff", "satMod", "lum", "lumOff", "lumMod", "red", "redOff", "redMod", "green", "greenOff", "greenMod",
			"blue", "blueOff", "blueMod", "gamma", "invGamma"
		};

		/// <summary>
		/// Writes a DrawingML color (srgbClr, schemeClr or sysClr) with its transforms as child elements. Transform
		/// values are kept as fractions and written in 1/100000 (hue and hueOff, kept in degrees, in 1/60000 of a
		/// degree); comp, inv, gray, gamma and invGamma have no value.
		/// </summary>
		internal static void WriteColor(TOpenXmlWriter writer, TDrawingColor color)
		{
			switch (color.ColorType)
			{
				case TDrawingColorType.Theme:
					writer.FindNextTool("schemeClr", false);
					writer.LoadBindings("val", SchemeColorName(color.Theme));
					break;
				case TDrawingColorType.System:
					writer.FindNextTool("sysClr", false);
					writer.LoadBindings("val", TDrawingColor.SystemColorName(color.System));
					writer.Whitespace2("lastClr", Math.Max(0, TDrawingColor.SystemColorToRgb(color.System)), false);
					break;
				default:
					writer.FindNextTool("srgbClr", false);
					writer.Whitespace2("val", color.RGB, false);
					break;
			}

			TColorTransform[] transforms = color.GetTransforms();
			if (transforms != null)
			{
				foreach (TColorTransform t in transforms)
				{
					writer.FindNextTool(TransformNames[(int)t.ColorTransformType], false);
					switch (t.ColorTransformType)
					{
						case TColorTransformType.Complement:
						case TColorTransformType.Inverse:
						case TColorTransformType.Gray:
						case TColorTransformType.Gamma:
						case TColorTransformType.InvGamma:
							break;
						case TColorTransformType.Hue:
						case TColorTransformType.HueOff:
							writer.WhatIWantToDo("val", (int)Math.Round(t.Value * 60000));
							break;
						default:
							writer.WhatIWantToDo("val", (int)Math.Round(t.Value * 100000));
							break;
					}
					writer.BothWays();
				}
			}
			writer.BothWays();
		}

		/// <summary>
		/// Writes a relative rectangle (fillToRect, tileRect, fillRect, srcRect) as its l, t, r and b attributes in
		/// 1/100000, leaving out the ones that are 0.
		/// </summary>
		internal static void WriteRelativeRect(TOpenXmlWriter writer, string name, TDrawingRelativeRect rect)
		{
			writer.FindNextTool(name, false);
			writer.FormatList("l", (int)Math.Round(rect.Left * 100000), 0);
			writer.FormatList("t", (int)Math.Round(rect.Top * 100000), 0);
			writer.FormatList("r", (int)Math.Round(rect.Right * 100000), 0);
			writer.FormatList("b", (int)Math.Round(rect.Bottom * 100000), 0);
			writer.BothWays();
		}

		/// <summary>
		/// Writes the fill element of a fill style: noFill when the shape is not filled (or has no fill style), else
		/// solidFill, gradFill, pattFill or grpFill; a picture fill (blipFill) is written by writeBlip.
		/// </summary>
		internal static void WriteFill(TOpenXmlWriter writer, TFillStyle fill, bool hasFill, Action<TBlipFill> writeBlip)
		{
			if (!hasFill || fill == null || fill.FillStyleType == TFillStyleType.NoFill || fill.FillStyleType == TFillStyleType.None)
			{
				writer.FindNextTool("noFill", false);
				writer.BothWays();
				return;
			}

			switch (fill.FillStyleType)
			{
				case TFillStyleType.Solid:
					writer.FindNextTool("solidFill", false);
					WriteColor(writer, ((TSolidFill)fill).Color);
					writer.BothWays();
					break;

				case TFillStyleType.Pattern:
					TPatternFill pattern = (TPatternFill)fill;
					writer.FindNextTool("pattFill", false);
					writer.LoadBindings("prst", pattern.Pattern.ToString());
					writer.FindNextTool("fgClr", false);
					WriteColor(writer, pattern.FgColor);
					writer.BothWays();
					writer.FindNextTool("bgClr", false);
					WriteColor(writer, pattern.BgColor);
					writer.BothWays();
					writer.BothWays();
					break;

				case TFillStyleType.Gradient:
					WriteGradientFill(writer, (TGradientFill)fill);
					break;

				case TFillStyleType.Group:
					writer.FindNextTool("grpFill", false);
					writer.BothWays();
					break;

				case TFillStyleType.Blip:
					writeBlip((TBlipFill)fill);
					break;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
		}

		private static void WriteGradientFill(TOpenXmlWriter writer, TGradientFill fill)
		{
			writer.FindNextTool("gradFill", false);
			if (fill.Flip != TFlipMode.None) writer.LoadBindings("flip", fill.Flip.ToString().ToLowerInvariant());
			writer.ClassStart("rotWithShape", fill.RotateWithShape);
			if (fill.GradientStops != null)
			{
				writer.FindNextTool("gsLst", false);
				foreach (TDrawingGradientStop stop in fill.GradientStops)
				{
					writer.FindNextTool("gs", false);
					writer.WhatIWantToDo("pos", (int)Math.Round(stop.Position * 100000));
					WriteColor(writer, stop.Color);
					writer.BothWays();
				}
				writer.BothWays();
			}

			TDrawingLinearGradient linear = fill.GradientDef as TDrawingLinearGradient;
			TDrawingPathGradient path = fill.GradientDef as TDrawingPathGradient;
			if (linear != null)
			{
				writer.FindNextTool("lin", false);
				writer.WhatIWantToDo("ang", (int)Math.Round(linear.Angle * 60000));
				writer.ClassStart("scaled", linear.Scaled);
				writer.BothWays();
			}
			else if (path != null)
			{
				writer.FindNextTool("path", false);
				writer.LoadBindings("path", path.Path.ToString().ToLowerInvariant());
				if (path.FillToRect.HasValue) WriteRelativeRect(writer, "fillToRect", path.FillToRect.Value);
				writer.BothWays();
			}

			if (fill.TileRect.HasValue) WriteRelativeRect(writer, "tileRect", fill.TileRect.Value);
			writer.BothWays();
		}
		#endregion
	}
}
