/*
 * Reads a theme document into a TTheme. ReadTheme checks that the root is a theme element and
 * hands each themeElements child to ReadThemeElements, which passes clrScheme and fontScheme to
 * their readers and keeps fmtScheme as raw XML. Any other child of the root is kept as an XML
 * string, in document order. The element readers share one walk: an empty element is passed with
 * CreateFrom; otherwise the end tag is taken with PopToken and children are read until UpdateTab
 * reports that tag, with unknown children passed through XmlAndJson.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TDrawingMLReader
	{
		#region Theme part
		/// <summary>
		/// Reads a theme document (its root theme element, where the reader is before its first element) into a theme:
		/// name, colour scheme, font scheme, the format scheme as its XML, and the elements after the theme elements
		/// as their XML.
		/// </summary>
		internal static void ReadTheme(TOpenXmlReader reader, TTheme theme)
		{
			// With nothing to read the method returns before touching the theme, so its name,
			// elements and extra XML stay as they were.
			if (!reader.CreateFrom()) return;
			// A root element other than theme is reported as an invalid Excel file.
			if (reader.ReadEntryPoint() != "theme") XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			string name = reader.GetAttribute("name");
			// A theme with no name attribute gets an empty string, not null.
			theme.Name = name ?? String.Empty;
			TThemeElements elements = new TThemeElements();
			List<string> extra = new List<string>();
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
			}
			else
			{
				string endTag = reader.PopToken();
				if (reader.CreateFrom())
				{
					while (!reader.UpdateTab(endTag))
					{
						// Each themeElements child is read into the same elements object, so a
						// second one overwrites the schemes the first one set.
						if (reader.ReadEntryPoint() == "themeElements") ReadThemeElements(reader, elements);
						else extra.Add(reader.XmlAndJson());
					}
				}
			}

			theme.Elements = elements;
			// No extra elements gives null rather than an empty array.
			theme.ExtraXml = extra.Count == 0 ? null : extra.ToArray();
		}

		private static void ReadThemeElements(TOpenXmlReader reader, TThemeElements elements)
		{
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string endTag = reader.PopToken();
			if (!reader.CreateFrom()) return;
			while (!reader.UpdateTab(endTag))
			{
				switch (reader.ReadEntryPoint())
				{
					case "clrScheme": ReadColorScheme(reader, elements.ColorScheme); break;
					case "fontScheme": ReadFontScheme(reader, elements.FontScheme); break;
					// The format scheme is not parsed here; only its XML is stored.
					case "fmtScheme": elements.FormatSchemeXml = reader.XmlAndJson(); break;
					default: reader.XmlAndJson(); break;
				}
			}
		}

		/// <summary>
		/// Theme color of a color scheme element (dk1, lt1, dk2, lt2, accent1..6, hlink, folHlink); None for others.
		/// </summary>
		internal static TThemeColor SchemeColorOf(string name)
		{
			// The dk slots map to Foreground colours and the lt slots to Background colours; None
			// tells ReadColorScheme to skip the element.
			switch (name)
			{
				case "dk1": return TThemeColor.Foreground1;
				case "lt1": return TThemeColor.Background1;
				case "dk2": return TThemeColor.Foreground2;
				case "lt2": return TThemeColor.Background2;
				case "accent1": return TThemeColor.Accent1;
				case "accent2": return TThemeColor.Accent2;
				case "accent3": return TThemeColor.Accent3;
				case "accent4": return TThemeColor.Accent4;
				case "accent5": return TThemeColor.Accent5;
				case "accent6": return TThemeColor.Accent6;
				case "hlink": return TThemeColor.HyperLink;
				case "folHlink": return TThemeColor.FollowedHyperLink;
				default: return TThemeColor.None;
			}
		}

		private static void ReadColorScheme(TOpenXmlReader reader, TThemeColorScheme scheme)
		{
			scheme.Name = reader.GetAttribute("name") ?? String.Empty;
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string endTag = reader.PopToken();
			if (!reader.CreateFrom()) return;
			while (!reader.UpdateTab(endTag))
			{
				TThemeColor themeColor = SchemeColorOf(reader.ReadEntryPoint());
				// Unknown children, such as extension lists, are skipped without changing the
				// scheme.
				if (themeColor == TThemeColor.None)
				{
					reader.XmlAndJson();
					continue;
				}
				TDrawingColor color;
				// A slot holding neither srgbClr nor sysClr leaves the scheme's colour for that
				// slot unchanged.
				if (ReadColor(reader, out color)) scheme[themeColor] = color;
			}
		}

		/// <summary>
		/// Reads an element that holds one color (srgbClr or sysClr); false when it holds none of those.
		/// </summary>
		private static bool ReadColor(TOpenXmlReader reader, out TDrawingColor color)
		{
			color = default(TDrawingColor);
			// If a slot holds several colour children, the last one read wins; found only records
			// that at least one was seen.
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
				switch (reader.ReadEntryPoint())
				{
					case "srgbClr":
						color = TDrawingColor.FromRgb(ParseHex(reader.GetAttribute("val")));
						found = true;
						reader.ClearSelection();
						break;
					case "sysClr":
						TSystemColor system = SystemColorOf(reader.GetAttribute("val"));
						// An unrecognised system colour name falls back to the lastClr hex value,
						// so a sysClr that has neither a known val nor a valid lastClr is reported
						// as invalid by ParseHex.
						if (system != TSystemColor.None) color = TDrawingColor.FromSystem(system);
						else color = TDrawingColor.FromRgb(ParseHex(reader.GetAttribute("lastClr")));
						found = true;
						reader.ClearSelection();
						break;
					default:
						reader.XmlAndJson();
						break;
				}
			}
			return found;
		}

		private static int ParseHex(string value)
		{
			int result = 0;
			if (value == null || !Int32.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			// Only the low 24 bits are kept. For example, "FF4472C4" parses to a negative Int32,
			// and masking yields 0x4472C4. More than eight hex digits fails TryParse and is
			// reported as invalid.
			return result & 0xFFFFFF;
		}

		private static TSystemColor SystemColorOf(string name)
		{
			// This is a linear scan of every TSystemColor value. None is excluded, so it is
			// returned only when no name matches.
			foreach (TSystemColor system in Enum.GetValues(typeof(TSystemColor)))
			{
				if (system != TSystemColor.None && TDrawingColor.SystemColorName(system) == name) return system;
			}
			return TSystemColor.None;
		}

		private static void ReadFontScheme(TOpenXmlReader reader, TThemeFontScheme scheme)
		{
			scheme.Name = reader.GetAttribute("name") ?? String.Empty;
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}

			string endTag = reader.PopToken();
			if (!reader.CreateFrom()) return;
			while (!reader.UpdateTab(endTag))
			{
				switch (reader.ReadEntryPoint())
				{
					case "majorFont": scheme.MajorFont = ReadThemeFont(reader); break;
					case "minorFont": scheme.MinorFont = ReadThemeFont(reader); break;
					default: reader.XmlAndJson(); break;
				}
			}
		}

		private static TThemeFont ReadThemeFont(TOpenXmlReader reader)
		{
			// The fonts start as defaults, so a missing latin, ea or cs child leaves that font at
			// its default value.
			TThemeFont result = new TThemeFont(default(TThemeTextFont), default(TThemeTextFont), default(TThemeTextFont));
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return result;
			}

			string endTag = reader.PopToken();
			if (!reader.CreateFrom()) return result;
			while (!reader.UpdateTab(endTag))
			{
				switch (reader.ReadEntryPoint())
				{
					case "latin": result.Latin = ReadTextFont(reader); break;
					case "ea": result.EastAsian = ReadTextFont(reader); break;
					case "cs": result.ComplexScript = ReadTextFont(reader); break;
					case "font":
						// Script fonts are appended in document order and duplicates are kept. A
						// missing script or typeface attribute is stored as an empty string.
						result.ScriptFonts.Add(new KeyValuePair<string, string>(reader.GetAttribute("script") ?? String.Empty, reader.GetAttribute("typeface") ?? String.Empty));
						reader.ClearSelection();
						break;
					default: reader.XmlAndJson(); break;
				}
			}
			return result;
		}

		/// <summary>
		/// A latin, ea or cs element: typeface, panose, pitchFamily (0 when missing) and charset (DEFAULT when missing).
		/// </summary>
		private static TThemeTextFont ReadTextFont(TOpenXmlReader reader)
		{
			TThemeTextFont result = new TThemeTextFont(reader.GetAttribute("typeface") ?? String.Empty, reader.GetAttribute("panose"),
				(TPitchFamily)reader.Remember("pitchFamily", 0), (TFontCharSet)reader.Remember("charset", (int)TFontCharSet.DEFAULT));
			reader.ClearSelection();
			return result;
		}
		#endregion
	}
}
