using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TDrawingMLReader
	{
		#region Shape properties
		/// <summary>
		/// Reads the shape properties element (spPr) the reader is on into the properties of an object: its fill
		/// into ShapeFill and its outline (ln) into ShapeBorder; the other children are skipped. The mode tells what
		/// happens to a part that is set already: Shared keeps it (a second spPr, as the fallback of an alternate
		/// content, only adds what the first lacks), SessionAware and Exclusive replace it.
		/// </summary>
		internal void TryMoveFocus(TObjectProperties properties, ProcSym32 mode)
		{
			TShapeFill fill;
			TShapeLine line;
			ReadShapeProperties(FReader, out fill, out line);
			bool keep = mode == ProcSym32.Shared;
			if (fill != null && (!keep || properties.ShapeFill == null)) properties.ShapeFill = fill;
			if (line != null && (!keep || properties.ShapeBorder == null)) properties.ShapeBorder = line;
		}

		private static void ReadShapeProperties(TOpenXmlReader reader, out TShapeFill fill, out TShapeLine line)
		{
			fill = null;
			line = null;
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string endTag = reader.PopToken();
			if (!reader.CreateFrom()) return;
			while (!reader.UpdateTab(endTag))
			{
				bool hasFill;
				TFillStyle fillStyle;
				if (ReadFill(reader, out fillStyle, out hasFill))
				{
					fill = new TShapeFill(hasFill, fillStyle);
					continue;
				}

				if (reader.ReadEntryPoint() == "ln") line = ReadLine(reader);
				else reader.XmlAndJson();
			}
		}
		#endregion

		#region Fills
		/// <summary>
		/// Reads a fill element (noFill, solidFill, gradFill, pattFill) the reader is on; false, and the reader left
		/// where it is, when the element is none of those. A picture fill (blipFill, whose image is a part of its
		/// own) and the fill of the group (grpFill) are not read here: the caller skips them and the fill stays unset.
		/// </summary>
		private static bool ReadFill(TOpenXmlReader reader, out TFillStyle fill, out bool hasFill)
		{
			fill = null;
			hasFill = true;
			switch (reader.ReadEntryPoint())
			{
				case "noFill":
					hasFill = false;
					fill = new TNoFill();
					reader.ClearSelection();
					return true;

				case "solidFill":
					TDrawingColor color;
					if (ReadColorOf(reader, out color)) fill = new TSolidFill(color);
					else hasFill = false;
					return true;

				case "pattFill":
					fill = ReadPatternFill(reader);
					return true;

				case "gradFill":
					fill = ReadGradientFill(reader);
					return true;

			}
			return false;
		}

		private static TFillStyle ReadPatternFill(TOpenXmlReader reader)
		{
			TDrawingPattern pattern = TDrawingPattern.pct5;
			string prst = reader.GetAttribute("prst");
			if (prst != null) Enum.TryParse(prst, false, out pattern);
			TDrawingColor fg = TDrawingColor.FromRgb(0);
			TDrawingColor bg = TDrawingColor.FromRgb(0xFFFFFF);
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return new TPatternFill(fg, bg, pattern);
			}

			string endTag = reader.PopToken();
			if (reader.CreateFrom())
			{
				while (!reader.UpdateTab(endTag))
				{
					TDrawingColor c;
					switch (reader.ReadEntryPoint())
					{
						case "fgClr": if (ReadColorOf(reader, out c)) fg = c; break;
						case "bgClr": if (ReadColorOf(reader, out c)) bg = c; break;
						default: reader.XmlAndJson(); break;
					}
				}
			}
			return new TPatternFill(fg, bg, pattern);
		}

		private static TFillStyle ReadGradientFill(TOpenXmlReader reader)
		{
			TFlipMode flip = TFlipMode.None;
			string flipText = reader.GetAttribute("flip");
			if (flipText != null) Enum.TryParse(flipText, true, out flip);
			bool rotateWithShape = IsTrue(reader.GetAttribute("rotWithShape"), true);
			List<TDrawingGradientStop> stops = null;
			TDrawingGradientDef def = null;
			TDrawingRelativeRect? tileRect = null;
			if (reader.IsEmptyElement) reader.CreateFrom();
			else
			{
				string endTag = reader.PopToken();
				if (reader.CreateFrom())
				{
					while (!reader.UpdateTab(endTag))
					{
						switch (reader.ReadEntryPoint())
						{
							case "gsLst": stops = ReadGradientStops(reader); break;
							case "lin":
								def = new TDrawingLinearGradient(Fraction(reader.GetAttribute("ang"), 60000), IsTrue(reader.GetAttribute("scaled"), false));
								reader.ClearSelection();
								break;
							case "path": def = ReadPathGradient(reader); break;
							case "tileRect": tileRect = ReadRelativeRect(reader); break;
							default: reader.XmlAndJson(); break;
						}
					}
				}
			}
			return new TGradientFill(tileRect, rotateWithShape, flip, stops == null ? null : stops.ToArray(), def);
		}

		private static List<TDrawingGradientStop> ReadGradientStops(TOpenXmlReader reader)
		{
			List<TDrawingGradientStop> stops = new List<TDrawingGradientStop>();
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return stops;
			}

			string endTag = reader.PopToken();
			if (!reader.CreateFrom()) return stops;
			while (!reader.UpdateTab(endTag))
			{
				if (reader.ReadEntryPoint() != "gs")
				{
					reader.XmlAndJson();
					continue;
				}
				double pos = Fraction(reader.GetAttribute("pos"), 100000);
				TDrawingColor color;
				if (ReadColorOf(reader, out color)) stops.Add(new TDrawingGradientStop(pos, color));
			}
			return stops;
		}

		private static TDrawingGradientDef ReadPathGradient(TOpenXmlReader reader)
		{
			TPathShadeType path = TPathShadeType.Shape;
			string pathText = reader.GetAttribute("path");
			if (pathText != null) Enum.TryParse(pathText, true, out path);
			TDrawingRelativeRect? fillToRect = null;
			if (reader.IsEmptyElement) reader.CreateFrom();
			else
			{
				string endTag = reader.PopToken();
				if (reader.CreateFrom())
				{
					while (!reader.UpdateTab(endTag))
					{
						if (reader.ReadEntryPoint() == "fillToRect") fillToRect = ReadRelativeRect(reader);
						else reader.XmlAndJson();
					}
				}
			}
			return new TDrawingPathGradient(fillToRect, path);
		}

		/// <summary>
		/// Reads a relative rectangle (l, t, r, b in 1/100000) the reader is on.
		/// </summary>
		private static TDrawingRelativeRect ReadRelativeRect(TOpenXmlReader reader)
		{
			TDrawingRelativeRect result = new TDrawingRelativeRect(Fraction(reader.GetAttribute("l"), 100000), Fraction(reader.GetAttribute("t"), 100000),
				Fraction(reader.GetAttribute("r"), 100000), Fraction(reader.GetAttribute("b"), 100000));
			reader.ClearSelection();
			return result;
		}
		#endregion

		#region Lines
		private static readonly string[] DashNames = { "solid", "sysDash", "sysDot", "sysDashDot", "sysDashDotDot", "dot", "dash", "lgDash", "dashDot", "lgDashDot", "lgDashDotDot" };

		/// <summary>
		/// Reads an outline (ln) the reader is on: width in EMU, cap, compound type, alignment, fill (noFill means
		/// the shape has no line), dashing, join and arrow heads.
		/// </summary>
		private static TShapeLine ReadLine(TOpenXmlReader reader)
		{
			int? width = null;
			string w = reader.GetAttribute("w");
			int wValue;
			if (w != null && Int32.TryParse(w, NumberStyles.Integer, CultureInfo.InvariantCulture, out wValue)) width = wValue;
			TLineCap? cap = null;
			switch (reader.GetAttribute("cap"))
			{
				case "rnd": cap = TLineCap.Round; break;
				case "sq": cap = TLineCap.Square; break;
				case "flat": cap = TLineCap.Flat; break;
			}
			TCompoundLineType? compound = null;
			switch (reader.GetAttribute("cmpd"))
			{
				case "sng": compound = TCompoundLineType.Single; break;
				case "dbl": compound = TCompoundLineType.Double; break;
				case "thickThin": compound = TCompoundLineType.ThickThin; break;
				case "thinThick": compound = TCompoundLineType.ThinThick; break;
				case "tri": compound = TCompoundLineType.Triple; break;
			}
			TPenAlignment? alignment = null;
			switch (reader.GetAttribute("algn"))
			{
				case "ctr": alignment = TPenAlignment.Center; break;
				case "in": alignment = TPenAlignment.Inset; break;
			}

			bool hasLine = true;
			TFillStyle fill = null;
			TLineDashing? dashing = null;
			TLineJoin? join = null;
			double? miterLim = null;
			TLineArrow? head = null;
			TLineArrow? tail = null;
			if (reader.IsEmptyElement) reader.CreateFrom();
			else
			{
				string endTag = reader.PopToken();
				if (reader.CreateFrom())
				{
					while (!reader.UpdateTab(endTag))
					{
						bool lineFilled;
						TFillStyle lineFill;
						if (ReadFill(reader, out lineFill, out lineFilled))
						{
							hasLine = lineFilled;
							fill = lineFilled ? lineFill : new TNoFill();
							continue;
						}

						switch (reader.ReadEntryPoint())
						{
							case "prstDash":
								int dash = Array.IndexOf(DashNames, reader.GetAttribute("val"));
								if (dash >= 0) dashing = (TLineDashing)dash;
								reader.ClearSelection();
								break;
							case "round": join = TLineJoin.Round; reader.ClearSelection(); break;
							case "bevel": join = TLineJoin.Bevel; reader.ClearSelection(); break;
							case "miter":
								join = TLineJoin.Miter;
								if (reader.GetAttribute("lim") != null) miterLim = Fraction(reader.GetAttribute("lim"), 100000);
								reader.ClearSelection();
								break;
							case "headEnd": head = ReadArrow(reader); break;
							case "tailEnd": tail = ReadArrow(reader); break;
							default: reader.XmlAndJson(); break;
						}
					}
				}
			}

			return new TShapeLine(hasLine, new TLineStyle(fill, width, alignment, cap, compound, dashing, join, miterLim, head, tail));
		}

		private static TLineArrow ReadArrow(TOpenXmlReader reader)
		{
			TArrowStyle style = TArrowStyle.None;
			switch (reader.GetAttribute("type"))
			{
				case "triangle": style = TArrowStyle.Normal; break;
				case "stealth": style = TArrowStyle.Stealth; break;
				case "diamond": style = TArrowStyle.Diamond; break;
				case "oval": style = TArrowStyle.Oval; break;
				case "arrow": style = TArrowStyle.Open; break;
			}
			TArrowWidth width = (TArrowWidth)SizeOf(reader.GetAttribute("w"));
			TArrowLen len = (TArrowLen)SizeOf(reader.GetAttribute("len"));
			reader.ClearSelection();
			return new TLineArrow(style, len, width);
		}

		/// <summary>Small, medium or large (sm, med, lg) as 0, 1, 2; medium when not given.</summary>
		private static int SizeOf(string size)
		{
			switch (size)
			{
				case "sm": return 0;
				case "lg": return 2;
				default: return 1;
			}
		}
		#endregion

		#region Colors
		private static readonly string[] TransformNames =
		{
			"tint", "shade", "comp", "inv", "gray", "alpha", "alphaOff", "alphaMod", "hue", "hueOff", "hueMod",
			"sat", "satOff", "satMod", "lum", "lumOff", "lumMod", "red", "redOff", "redMod", "green", "greenOff", "greenMod",
			"blue", "blueOff", "blueMod", "gamma", "invGamma"
		};

		/// <summary>
		/// Reads the color inside the element the reader is on (solidFill, fgClr, bgClr, gs, ...): srgbClr, schemeClr
		/// or sysClr with their transforms. False when it holds none of those.
		/// </summary>
		private static bool ReadColorOf(TOpenXmlReader reader, out TDrawingColor color)
		{
			color = default(TDrawingColor);
			bool found = false;
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return false;
			}

			string endTag = reader.PopToken();
			if (!reader.CreateFrom()) return false;
			while (!reader.UpdateTab(endTag))
			{
				TDrawingColor c;
				if (ReadDrawingColor(reader, out c))
				{
					color = c;
					found = true;
				}
			}
			return found;
		}

		/// <summary>
		/// Reads a color element the reader is on (srgbClr, schemeClr, sysClr) with the transforms it holds (values in
		/// 1/100000, hue and hueOff in 1/60000 degree), and moves past it. An element of another kind is skipped and
		/// gives false.
		/// </summary>
		private static bool ReadDrawingColor(TOpenXmlReader reader, out TDrawingColor color)
		{
			color = default(TDrawingColor);
			string kind = reader.ReadEntryPoint();
			string val = reader.GetAttribute("val");
			int rgb = 0;
			TThemeColor theme = TThemeColor.None;
			TSystemColor system = TSystemColor.None;
			switch (kind)
			{
				case "srgbClr":
					rgb = ParseHex(val);
					break;
				case "schemeClr":
					theme = ThemeColorOf(val);
					if (theme == TThemeColor.None)
					{
						reader.XmlAndJson();
						return false;
					}
					break;
				case "sysClr":
					system = SystemColorOf(val);
					if (system == TSystemColor.None)
					{
						string last = reader.GetAttribute("lastClr");
						rgb = last == null ? 0 : ParseHex(last);
						kind = "srgbClr";
					}
					break;
				default:
					reader.XmlAndJson();
					return false;
			}

			TColorTransform[] transforms = ReadTransforms(reader);
			switch (kind)
			{
				case "schemeClr": color = TDrawingColor.FromTheme(theme, transforms); break;
				case "sysClr": color = TDrawingColor.FromSystem(system, transforms); break;
				default: color = TDrawingColor.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, transforms); break;
			}
			return true;
		}

		private static TColorTransform[] ReadTransforms(TOpenXmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return null;
			}

			List<TColorTransform> result = new List<TColorTransform>();
			string endTag = reader.PopToken();
			if (!reader.CreateFrom()) return null;
			while (!reader.UpdateTab(endTag))
			{
				int index = Array.IndexOf(TransformNames, reader.ReadEntryPoint());
				if (index < 0)
				{
					reader.XmlAndJson();
					continue;
				}
				TColorTransformType type = (TColorTransformType)index;
				double scale = type == TColorTransformType.Hue || type == TColorTransformType.HueOff ? 60000 : 100000;
				result.Add(new TColorTransform(type, Fraction(reader.GetAttribute("val"), scale)));
				reader.ClearSelection();
			}
			return result.Count == 0 ? null : result.ToArray();
		}

		/// <summary>
		/// Theme color of a schemeClr value: bg1, tx1, bg2, tx2 (and dk1, lt1, dk2, lt2), accent1..6, hlink, folHlink.
		/// </summary>
		private static TThemeColor ThemeColorOf(string name)
		{
			switch (name)
			{
				case "bg1": return TThemeColor.Background1;
				case "tx1": return TThemeColor.Foreground1;
				case "bg2": return TThemeColor.Background2;
				case "tx2": return TThemeColor.Foreground2;
			}
			return SchemeColorOf(name);
		}

		/// <summary>A number in the units given (such as 1/100000), as a fraction; 0 when missing or no number.</summary>
		private static double Fraction(string value, double units)
		{
			double d;
			if (value == null || !Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return 0;
			return d / units;
		}

		private static bool IsTrue(string value, bool defaultValue)
		{
			if (value == null) return defaultValue;
			return value == "1" || value == "true";
		}
		#endregion
	}
}
