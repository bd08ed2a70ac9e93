/*
 * Reads and writes cell border settings. MarkFoldEnd builds a TFlxBorders from the reader's
 * current element, taking the diagonal attributes and then each side child, and records which
 * parts were present in the optional apply and insertFlags objects. GetTcpStats writes the same
 * structure back through the writer. Each side is read by GetPositionFor, which takes a style
 * attribute and a color child, and is written by CommentHeader. ClearItems and AddEnumMember map
 * style strings and TFlxBorderStyle values in opposite directions, so a new style must be added to
 * both.
 */
using System;
using SystemI = System;
using SystemL = System.Linq;
using System.Linq.Expressions;
using FlexCel.Core;
using FlexCel.XlsAdapter;

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
#pragma warning disable IDE1006 // Naming Styles.

namespace FlexCel.XlsAdapter
{
	internal static class DisposeHandler
	{
		internal static TFlxBorders MarkFoldEnd(TOpenXmlReader reader, TFlxApplyBorders apply, TDxfInnerBorders insertFlags)
		{
			TFlxBorders borders = new();

			// If both diagonal attributes are set, the result is Both: diagonalUp sets DiagUp
			// first, and diagonalDown then upgrades it. diagonalDown on its own gives DiagDown.
			if (reader.CanHandleType("diagonalUp", false)) borders.DiagonalStyle = TFlxDiagonalBorder.DiagUp;
			if (reader.CanHandleType("diagonalDown", false))
			{
				if (borders.DiagonalStyle == TFlxDiagonalBorder.DiagUp) borders.DiagonalStyle = TFlxDiagonalBorder.Both;
				else borders.DiagonalStyle = TFlxDiagonalBorder.DiagDown;
			}
			if (apply != null)
			{
				// apply.DiagonalStyle follows whether either attribute exists, checked with
				// HasAttribute, rather than what the attributes hold.
				if (reader.HasAttribute("diagonalDown") || reader.HasAttribute("diagonalUp")) apply.DiagonalStyle = true;
			}

			// UpdateTab compares against startToken to end the loop below. An empty element, or a
			// false CreateFrom, returns the diagonal-only result without entering the loop.
			string startToken = reader.PopToken();
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return borders;
			}
			if (!reader.CreateFrom()) return borders;

			while (!reader.UpdateTab(startToken))
			{
				switch (reader.OpenIdSelector())
				{
					// start/end fill the same sides as left/right, so both namings are read.
					// GetTcpStats picks which pair to write from v2007.
					case "left":
					case "start":
						GetPositionFor(reader, ref borders.Left);
						if (apply != null) apply.Left = true;
						break;
					case "right":
					case "end":
						GetPositionFor(reader, ref borders.Right);
						if (apply != null) apply.Right = true;
						break;
					case "top":
						GetPositionFor(reader, ref borders.Top);
						if (apply != null) apply.Top = true;
						break;
					case "bottom":
						GetPositionFor(reader, ref borders.Bottom);
						if (apply != null) apply.Bottom = true;
						break;
					case "diagonal":
						GetPositionFor(reader, ref borders.Diagonal);
						if (apply != null) apply.Diagonal = true;
						break;
					case "vertical":
						// Inner vertical and horizontal borders are kept only when insertFlags is
						// given. Otherwise they are passed to XmlAndJson like any unlisted child.
						if (insertFlags != null)
						{
							GetPositionFor(reader, ref insertFlags.Vertical);
							insertFlags.VerticalApply = true;
						}
						else
							reader.XmlAndJson();
						break;
					case "horizontal":
						if (insertFlags != null)
						{
							GetPositionFor(reader, ref insertFlags.Horizontal);
							insertFlags.HorizontalApply = true;
						}
						else
							reader.XmlAndJson();
						break;
					default:
						reader.XmlAndJson();
						break;
				}
			}
			return borders;
		}

		private static void GetPositionFor(TOpenXmlReader reader, ref TFlxOneBorder border)
		{
			// A missing style attribute leaves border.Style as it was, and so does a missing color
			// child for border.Color.
			string style = reader.GetAttribute("style");
			if (style != null)
				border.Style = ClearItems(style);

			string startToken = reader.PopToken();
			if (reader.IsEmptyElement)
			{
				reader.CreateFrom();
				return;
			}
			if (!reader.CreateFrom()) return;

			while (!reader.UpdateTab(startToken))
			{
				string item = reader.OpenIdSelector();
				switch (item)
				{
					case "color":
						// The default foreground is the fallback used when the color element is
						// automatic or carries no usable value.
						border.Color = TXlsxColorElement.StoreJob(reader, TAutomaticColor.DefaultForeground);
						reader.AsJEnumerable();
						break;
					default:
						reader.XmlAndJson();
						break;
				}
			}
		}

		/// <summary>
		/// Any string not listed here, including "none", maps to TFlxBorderStyle.None.
		/// </summary>
		private static TFlxBorderStyle ClearItems(string style)
		{
			switch (style)
			{
				case "dashDot":
					return TFlxBorderStyle.Dash_dot;
				case "dashDotDot":
					return TFlxBorderStyle.Dash_dot_dot;
				case "dashed":
					return TFlxBorderStyle.Dashed;
				case "dotted":
					return TFlxBorderStyle.Dotted;
				case "double":
					return TFlxBorderStyle.Double;
				case "hair":
					return TFlxBorderStyle.Hair;
				case "medium":
					return TFlxBorderStyle.Medium;
				case "mediumDashDot":
					return TFlxBorderStyle.Medium_dash_dot;
				case "mediumDashDotDot":
					return TFlxBorderStyle.Medium_dash_dot_dot;
				case "mediumDashed":
					return TFlxBorderStyle.Medium_dashed;
				case "slantDashDot":
					return TFlxBorderStyle.Slanted_dash_dot;
				case "thick":
					return TFlxBorderStyle.Thick;
				case "thin":
					return TFlxBorderStyle.Thin;
				default:
					return TFlxBorderStyle.None;
			}
		}

		/// <summary>
		/// This is the inverse of ClearItems. None and any unlisted value write "none", which
		/// ClearItems reads back as None.
		/// </summary>
		private static string AddEnumMember(TFlxBorderStyle borderStyle)
		{
			switch (borderStyle)
			{
				case TFlxBorderStyle.Dash_dot:
					return "dashDot";
				case TFlxBorderStyle.Dash_dot_dot:
					return "dashDotDot";
				case TFlxBorderStyle.Dashed:
					return "dashed";
				case TFlxBorderStyle.Dotted:
					return "dotted";
				case TFlxBorderStyle.Double:
					return "double";
				case TFlxBorderStyle.Hair:
					return "hair";
				case TFlxBorderStyle.Medium:
					return "medium";
				case TFlxBorderStyle.Medium_dash_dot:
					return "mediumDashDot";
				case TFlxBorderStyle.Medium_dash_dot_dot:
					return "mediumDashDotDot";
				case TFlxBorderStyle.Medium_dashed:
					return "mediumDashed";
				case TFlxBorderStyle.Slanted_dash_dot:
					return "slantDashDot";
				case TFlxBorderStyle.Thick:
					return "thick";
				case TFlxBorderStyle.Thin:
					return "thin";
				default:
					return "none";
			}
		}


		/// <summary>
		/// applyBorders must be non-null here, unlike apply in MarkFoldEnd. The two diagonal flags
		/// are split back out of DiagonalStyle, so Both sets both diagonalDown and diagonalUp.
		/// </summary>
		internal static void GetTcpStats(IFlexCelPalette clientData, TOpenXmlWriter writer, TFlxBorders flxBorders, TFlxApplyBorders applyBorders, TDxfInnerBorders insertFlags, bool includeOutline, bool includeCenterContinuous, bool v2007)
		{
               writer.ReadFromFile("diagonalDown", (flxBorders.DiagonalStyle == TFlxDiagonalBorder.DiagDown
                              || flxBorders.DiagonalStyle == TFlxDiagonalBorder.Both), false, applyBorders.DiagonalStyle);
			writer.ReadFromFile("diagonalUp", (flxBorders.DiagonalStyle == TFlxDiagonalBorder.DiagUp
				|| flxBorders.DiagonalStyle == TFlxDiagonalBorder.Both), false, applyBorders.DiagonalStyle);

			string left = v2007 ? "start" : "left";
			string right = v2007 ? "end" : "right";
			CommentHeader(clientData, writer, left, flxBorders.Left, applyBorders.Left, includeOutline, includeCenterContinuous);
			CommentHeader(clientData, writer, right, flxBorders.Right, applyBorders.Right, includeOutline, includeCenterContinuous);
			CommentHeader(clientData, writer, "top", flxBorders.Top, applyBorders.Top, includeOutline, includeCenterContinuous);
			CommentHeader(clientData, writer, "bottom", flxBorders.Bottom, applyBorders.Bottom, includeOutline, includeCenterContinuous);
			CommentHeader(clientData, writer, "diagonal", flxBorders.Diagonal, applyBorders.Diagonal, includeOutline, includeCenterContinuous);
			// Inner borders are written only when insertFlags is given, matching what MarkFoldEnd
			// reads.
			if (insertFlags != null)
			{
				CommentHeader(clientData, writer, "vertical", insertFlags.Vertical, insertFlags.VerticalApply, includeOutline, includeCenterContinuous);
				CommentHeader(clientData, writer, "horizontal", insertFlags.Horizontal, insertFlags.HorizontalApply, includeOutline, includeCenterContinuous);
			}
		}

		private static void CommentHeader(IFlexCelPalette clientData, TOpenXmlWriter writer, string side, TFlxOneBorder border, bool apply, bool includeOutline, bool includeCenterContinuous)
		{
			// The second argument is true only when includeOutline is set and this side was not
			// marked as applied.
			writer.FindNextTool(side, includeOutline && !apply);
			// When the style is None, only FindNextTool and the final BothWays run, so neither a
			// style attribute nor a color child is written.
			if (border.Style != TFlxBorderStyle.None)
			{
				writer.LoadBindings("style", AddEnumMember(border.Style));
				writer.Test1747("color");
				TXlsxColorElement.PrependNode(clientData, writer, border.Color, includeCenterContinuous);
				writer.BothWays();
			}
			writer.BothWays();
		}
	}
} // namespace
