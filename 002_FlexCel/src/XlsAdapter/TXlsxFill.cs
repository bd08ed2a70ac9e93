using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Reads and writes the fill element of an xlsx style part: a patternFill (pattern, foreground
	/// and background colors) or a gradientFill (linear or path, with its stops).
	/// <para>In a differential format (dxf) a solid fill keeps its visible color in bgColor; the colors are kept
	/// as the file has them (as the DXF records of xls files give them), and applying the format to a cell
	/// swaps them; every part of a dxf fill is optional, and the apply flags tell which ones it sets.</para>
	/// </summary>
	internal static class TXlsxFill
	{
		#region Pattern names
		private static readonly string[] PatternNames =
		{
			null, "none", "solid", "mediumGray", "darkGray", "lightGray", "darkHorizontal", "darkVertical",
			"darkDown", "darkUp", "darkGrid", "darkTrellis", "lightHorizontal", "lightVertical", "lightDown",
			"lightUp", "lightGrid", "lightTrellis", "gray125", "gray0625"
		};

		/// <summary>
		/// Pattern of a patternType value; unknown names are read as no fill.
		/// </summary>
		private static TFlxPatternStyle GetPattern(string name)
		{
			for (int i = 1; i < PatternNames.Length; i++)
			{
				if (string.Equals(PatternNames[i], name, StringComparison.Ordinal)) return (TFlxPatternStyle)i;
			}
			return TFlxPatternStyle.None;
		}

		private static string GetPatternName(TFlxPatternStyle pattern)
		{
			int i = (int)pattern;
			// Automatic and gradient have no patternType; they are written as a plain fill.
			if (i <= 0 || i >= PatternNames.Length) return "none";
			return PatternNames[i];
		}
		#endregion

		#region Read
		/// <summary>
		/// Reads the fill element the reader is on and moves past it. With isDxf, a missing
		/// patternType means a solid fill, and apply tells which parts the file sets; otherwise
		/// apply has every part set.
		/// </summary>
		internal static TFlxFillPattern ReadStringAt(TOpenXmlReader reader, bool isDxf, out TCondFmtApplyFill apply)
		{
			TFlxFillPattern result = new TFlxFillPattern();
			result.Pattern = isDxf ? TFlxPatternStyle.Solid : TFlxPatternStyle.None;
			result.FgColor = TExcelColor.Automatic;
			result.BgColor = TExcelColor.FromAutomatic(TAutomaticColor.DefaultBackground);
			apply = new TCondFmtApplyFill(!isDxf);

			string endTag = reader.PopToken();
			if (reader.IsEmptyElement) { reader.CreateFrom(); return result; }
			if (!reader.CreateFrom()) return result;

			while (!reader.UpdateTab(endTag))
			{
				switch (reader.OpenIdSelector())
				{
					case "patternFill":
						ReadPatternFill(reader, isDxf, ref result, ref apply);
						break;
					case "gradientFill":
						ReadGradientFill(reader, ref result);
						if (isDxf) apply = new TCondFmtApplyFill(true);
						break;
					default:
						reader.ClearSelection();
						break;
				}
			}

			return result;
		}

		private static void ReadPatternFill(TOpenXmlReader reader, bool isDxf, ref TFlxFillPattern result, ref TCondFmtApplyFill apply)
		{
			string patternType = reader.GetAttribute("patternType");
			if (patternType != null)
			{
				result.Pattern = GetPattern(patternType);
				apply.Pattern = true;
			}

			string endTag = reader.PopToken();
			if (reader.IsEmptyElement) { reader.CreateFrom(); return; }
			if (!reader.CreateFrom()) return;

			while (!reader.UpdateTab(endTag))
			{
				switch (reader.OpenIdSelector())
				{
					case "fgColor":
						result.FgColor = TXlsxColorElement.StoreJob(reader, TAutomaticColor.DefaultForeground); apply.FgColor = true;
						reader.AsJEnumerable();
						break;
					case "bgColor":
						result.BgColor = TXlsxColorElement.StoreJob(reader, TAutomaticColor.DefaultBackground); apply.BgColor = true;
						reader.AsJEnumerable();
						break;
					default:
						reader.ClearSelection();
						break;
				}
			}
		}

		private static void ReadGradientFill(TOpenXmlReader reader, ref TFlxFillPattern result)
		{
			bool isPath = string.Equals(reader.GetAttribute("type"), "path", StringComparison.Ordinal);
			double degree = reader.ApplyCondition("degree", 0);
			double left = reader.ApplyCondition("left", 0);
			double right = reader.ApplyCondition("right", 0);
			double top = reader.ApplyCondition("top", 0);
			double bottom = reader.ApplyCondition("bottom", 0);

			List<TGradientStop> stops = new List<TGradientStop>();

			string endTag = reader.PopToken();
			if (reader.IsEmptyElement) reader.CreateFrom();
			else if (reader.CreateFrom())
			{
				while (!reader.UpdateTab(endTag))
				{
					if (reader.OpenIdSelector() == "stop") stops.Add(ReadStop(reader));
					else reader.ClearSelection();
				}
			}

			result.Pattern = TFlxPatternStyle.Gradient;
			if (isPath) result.Gradient = new TExcelRectangularGradient(stops.ToArray(), top, left, bottom, right);
			else result.Gradient = new TExcelLinearGradient(stops.ToArray(), degree);
		}

		private static TGradientStop ReadStop(TOpenXmlReader reader)
		{
			double position = reader.ApplyCondition("position", 0);
			TExcelColor color = TExcelColor.Automatic;

			string endTag = reader.PopToken();
			if (reader.IsEmptyElement) { reader.CreateFrom(); return new TGradientStop(position, color); }
			if (!reader.CreateFrom()) return new TGradientStop(position, color);

			while (!reader.UpdateTab(endTag))
			{
				if (reader.OpenIdSelector() == "color")
				{
					color = TXlsxColorElement.StoreJob(reader, TAutomaticColor.DefaultForeground);
					reader.AsJEnumerable();
				}
				else reader.ClearSelection();
			}

			return new TGradientStop(position, color);
		}
		#endregion

		#region Write
		/// <summary>
		/// Writes the content of a fill element (the element itself is opened by the caller). With
		/// isDxf only the parts set in apply are written; colorsMayBeIndexed is handed to the color
		/// writer.
		/// </summary>
		internal static void MergeTo2(IFlexCelPalette palette, TOpenXmlWriter writer, TFlxFillPattern fill, bool isDxf, TCondFmtApplyFill apply, bool colorsMayBeIndexed)
		{
			if (fill.Pattern == TFlxPatternStyle.Gradient && fill.Gradient != null)
			{
				WriteGradientFill(palette, writer, fill.Gradient, colorsMayBeIndexed);
				return;
			}

			writer.FindNextTool("patternFill", false);
			if (!isDxf || apply.Pattern) writer.LoadBindings("patternType", GetPatternName(fill.Pattern));

			if (isDxf)
			{
				if (apply.FgColor) WriteColor(palette, writer, "fgColor", fill.FgColor, colorsMayBeIndexed);
				if (apply.BgColor) WriteColor(palette, writer, "bgColor", fill.BgColor, colorsMayBeIndexed);
			}
			else if (fill.Pattern != TFlxPatternStyle.None && fill.Pattern != TFlxPatternStyle.Automatic)
			{
				// Automatic colors are the default of both elements, so they are left out.
				if (!fill.FgColor.IsAutomatic) WriteColor(palette, writer, "fgColor", fill.FgColor, colorsMayBeIndexed);
				if (!fill.BgColor.IsAutomatic) WriteColor(palette, writer, "bgColor", fill.BgColor, colorsMayBeIndexed);
			}

			writer.BothWays();
		}

		private static void WriteColor(IFlexCelPalette palette, TOpenXmlWriter writer, string tag, TExcelColor color, bool colorsMayBeIndexed)
		{
			writer.FindNextTool(tag, false);
			TXlsxColorElement.PrependNode(palette, writer, color, colorsMayBeIndexed);
			writer.BothWays();
		}

		private static void WriteGradientFill(IFlexCelPalette palette, TOpenXmlWriter writer, TExcelGradient gradient, bool colorsMayBeIndexed)
		{
			writer.FindNextTool("gradientFill", false);
			TExcelRectangularGradient rect = gradient as TExcelRectangularGradient;
			if (rect != null)
			{
				writer.LoadBindings("type", "path");
				if (rect.Left != 0) writer.FindKey("left", rect.Left);
				if (rect.Right != 0) writer.FindKey("right", rect.Right);
				if (rect.Top != 0) writer.FindKey("top", rect.Top);
				if (rect.Bottom != 0) writer.FindKey("bottom", rect.Bottom);
			}
			else
			{
				TExcelLinearGradient linear = gradient as TExcelLinearGradient;
				if (linear != null && linear.RotationAngle != 0) writer.FindKey("degree", linear.RotationAngle);
			}

			if (gradient.Stops != null)
			{
				foreach (TGradientStop stop in gradient.Stops)
				{
					writer.FindNextTool("stop", false);
					writer.FindKey("position", stop.Position);
					WriteColor(palette, writer, "color", stop.Color, colorsMayBeIndexed);
					writer.BothWays();
				}
			}

			writer.BothWays();
		}
		#endregion
	}
}
