/*
 * Builds SVG definition elements for gradient, texture and hatch brushes and hands back a
 * reference string for each one. Each Handle method fills a ParseContext: RootType is the defining
 * element (linearGradient, radialGradient or pattern) with its attributes, and SubNodes are its
 * children (gradient stops, an image, or hatch rectangles and lines). AddBrush then stores the
 * context in FGradientList and records its 1-based id in FBrushes, so a context the dictionary
 * finds again gets the id it already has. RenderUrl turns that id into the returned string, and
 * callers read the stored definitions back through Count and the indexer.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Text;

namespace FlexCel.Render
{
	/// <summary>
	/// Handles gradient and pattern definitions.
	/// </summary>
	internal class Indirection
	{
		/// <summary>
		/// A null layer id becomes empty, so every id this instance makes starts with the same
		/// prefix, or with just "fill" when no layer id is given.
		/// </summary>
		internal Indirection(string layerId)
		{
			if (layerId == null) layerId = "";

			FLayerId = layerId;
		}

		/// <summary>
		/// Maps each stored context to its 1-based position in FGradientList. A key counts as
		/// already present only when the dictionary's equality comparison for ParseContext finds
		/// it.
		/// </summary>
		private Dictionary<ParseContext, int> FBrushes = new Dictionary<ParseContext, int>();

		/// <summary>
		/// Adds a brush to the definition list, and returns the id of the definition.
		/// </summary>
		private string AddBrush(ParseContext brush)
		{
			int id;
			// When the dictionary already holds this context, no new definition is added and the
			// earlier id is returned.
			if (FBrushes.TryGetValue(brush, out id))
				return RenderUrl(id);

			// The context is appended before its id is read, so the id equals the new list count.
			// The first brush gets 1, which RenderUrl writes as "fill01" when the layer id is
			// empty.
			FGradientList.Add(brush);
			FBrushes[brush] = FGradientList.Count;
			return RenderUrl(FGradientList.Count);
		}


		/// <summary>
		/// Makes one SVG "stop" element for each entry of the color blend, with offset, color and
		/// opacity attributes.
		/// </summary>
		private SeatDifference[] GetGradientSteps(TUIColorBlend colorBlend, bool reverse)
		{
			SeatDifference[] result = new SeatDifference[colorBlend.Count];
			for (int i = 0; i < result.Length; i++)
			{
				// With reverse set, entry i is written to the mirrored slot and its offset becomes
				// 1 - Position. For example, positions 0, 0.4 and 1 come out as offsets 0, 0.6 and
				// 1, so the offsets still rise along the array while the colors run in the
				// opposite order.
				int ii = reverse?result.Length - 1 - i: i;
				result[ii] = new SeatDifference();
				result[ii].FElementName = "stop";
				result[ii].XmlElements = new TSVGAttribute[3];
				result[ii].XmlElements[0] = new TSVGAttribute("offset", XmlUtil.NumberToString(reverse? 1 - colorBlend[i].Position : colorBlend[i].Position));
				result[ii].XmlElements[1] = new TSVGAttribute("stop-color", XmlUtil.ColorToString(colorBlend[i].Color));
				// Alpha is scaled from 0–255 down to 0–1. For example, alpha 128 gives about 0.502
				// and alpha 255 gives 1.
				result[ii].XmlElements[2] = new TSVGAttribute("stop-opacity", XmlUtil.NumberToString(colorBlend[i].Color.A / 255.0));
			}


			return result;
		} 

		private bool HasTransform(double[] transform)
		{
			// Only the exact identity matrix [1, 0, 0, 1, 0, 0] counts as having no transform, and
			// any other value makes this true. The array must hold at least six elements.
			return !(transform[0] == 1 && transform[1] == 0 && transform[2] == 0 && 
				transform[3] == 1 && transform[4] == 0 && transform[5] == 0);
		}

		/// <summary>
		///  Returns a transformation matrix as a string
		/// </summary>
		private string FormatTransform(double[] transformElements)
		{
			// Joins the elements with single spaces inside "matrix(...)", each one formatted by
			// XmlUtil.NumberToString. For example, [2, 0, 0, 2, 10, 5] gives "matrix(2 0 0 2 10
			// 5)".
			StringBuilder sb = new StringBuilder("matrix(");
			for (int i = 0; i < transformElements.Length; i++)
			{
				if (i > 0) sb.Append(" ");
				sb.Append(XmlUtil.NumberToString(transformElements[i]));
			}
			sb.Append(")");
			return sb.ToString();
		}

		/// <summary>
		/// Makes a linearGradient that runs horizontally across the brush rectangle. A transform
		/// attribute is added only when the matrix is not the identity.
		/// </summary>
		internal string HandleGradientBrush(TUILinearGradientBrush brush)
		{
			ParseContext si = new ParseContext();
			si.RootType = new SeatDifference();
			si.RootType.FElementName = "linearGradient";
			if (HasTransform(brush.TransformElements))
			{
				si.RootType.XmlElements = new TSVGAttribute[6];
				// Both ends of the gradient line sit at the rectangle's vertical middle. For
				// example, Top 10 and Bottom 30 give y1 = y2 = 20, while x1 and x2 are the Left
				// and Right edges.
				double height = (brush.Rectangle.Top + brush.Rectangle.Bottom) / 2;
				si.RootType.XmlElements[0] = new TSVGAttribute("x1", XmlUtil.NumberToString(brush.Rectangle.Left));
				si.RootType.XmlElements[1] = new TSVGAttribute("y1", XmlUtil.NumberToString(height));
				si.RootType.XmlElements[2] = new TSVGAttribute("x2", XmlUtil.NumberToString(brush.Rectangle.Right));
				si.RootType.XmlElements[3] = new TSVGAttribute("y2", XmlUtil.NumberToString(height));
				// userSpaceOnUse tells SVG to read x1, y1, x2 and y2 as user-space coordinates
				// rather than as fractions of the filled shape's bounding box.
				si.RootType.XmlElements[4] = new TSVGAttribute("gradientTransform", FormatTransform(brush.TransformElements));
				si.RootType.XmlElements[5] = new TSVGAttribute("gradientUnits", "userSpaceOnUse");
			}
			else
			{
				si.RootType.XmlElements = new TSVGAttribute[5];
				double height = (brush.Rectangle.Top + brush.Rectangle.Bottom) / 2;
				si.RootType.XmlElements[0] = new TSVGAttribute("x1", XmlUtil.NumberToString(brush.Rectangle.Left));
				si.RootType.XmlElements[1] = new TSVGAttribute("y1", XmlUtil.NumberToString(height));
				si.RootType.XmlElements[2] = new TSVGAttribute("x2", XmlUtil.NumberToString(brush.Rectangle.Right));
				si.RootType.XmlElements[3] = new TSVGAttribute("y2", XmlUtil.NumberToString(height));
				si.RootType.XmlElements[4] = new TSVGAttribute("gradientUnits", "userSpaceOnUse");
			}

			si.SubNodes = GetGradientSteps(brush.InterpolationColors, false);

			return AddBrush(si);			
		}

		/// <summary>
		/// Makes a radialGradient that has no attributes and carries only the reversed color stops.
		/// </summary>
		internal string HandlePathGradientBrush(TUIPathGradientBrush brush)
		{
			ParseContext si = new ParseContext();
			si.RootType = new SeatDifference();
			si.RootType.FElementName = "radialGradient";
			if (HasTransform(brush.TransformElements))
			{
				si.RootType.XmlElements = new TSVGAttribute[0];
			}
			else
			{
				si.RootType.XmlElements = new TSVGAttribute[0];
			}

			// The stops are reversed here, unlike in the linear case, so the color order is the
			// opposite of the blend's order.
			si.SubNodes = GetGradientSteps(brush.InterpolationColors, true);

			return AddBrush(si);			
		}


		/// <summary>
		/// Makes a pattern whose tile is exactly the size of the image, starting at 0,0, with the
		/// image drawn once inside it.
		/// </summary>
		internal string HandleTextureBrush(TUITextureBrush brush)
		{
			ParseContext si = new ParseContext();
			si.RootType = new SeatDifference();
			si.RootType.FElementName = "pattern";
			if (HasTransform(brush.TransformElements))
			{
				si.RootType.XmlElements = new TSVGAttribute[6];
				// The transform takes the sixth slot, so the array is one longer than in the plain
				// case. The five shared attributes below are filled the same way in both cases.
				si.RootType.XmlElements[5] = new TSVGAttribute("patternTransform", FormatTransform(brush.TransformElements));
			}
			else
			{
				si.RootType.XmlElements = new TSVGAttribute[5];
			}
			si.RootType.XmlElements[0] = new TSVGAttribute("x", XmlUtil.NumberToString(0.0));
			si.RootType.XmlElements[1] = new TSVGAttribute("y", XmlUtil.NumberToString(0.0));
			si.RootType.XmlElements[2] = new TSVGAttribute("width", XmlUtil.NumberToString(brush.Image.Width));
			si.RootType.XmlElements[3] = new TSVGAttribute("height", XmlUtil.NumberToString(brush.Image.Height));
			si.RootType.XmlElements[4] = new TSVGAttribute("patternUnits", "userSpaceOnUse");

			si.SubNodes = new SeatDifference[1];
			si.SubNodes[0] = new SeatDifference();
			
			// The image is embedded as a data URI, so the pattern needs no external file.
			string imageData = XmlUtil.ImageToDataUri(brush.Image, null, -1L, false);
			if (imageData != null)
			{
				si.SubNodes[0].FElementName = "image";
				si.SubNodes[0].XmlElements = new TSVGAttribute[5];
				si.SubNodes[0].XmlElements[0] = new TSVGAttribute("x", XmlUtil.NumberToString(0.0));
				si.SubNodes[0].XmlElements[1] = new TSVGAttribute("y", XmlUtil.NumberToString(0.0));
				si.SubNodes[0].XmlElements[2] = new TSVGAttribute("width", XmlUtil.NumberToString(brush.Image.Width));
				si.SubNodes[0].XmlElements[3] = new TSVGAttribute("height", XmlUtil.NumberToString(brush.Image.Height));
				// The href attribute is placed in the XLink namespace, where SVG 1.1 expects image
				// references.
				si.SubNodes[0].XmlElements[4] = new TSVGAttribute("href", imageData, "http://www.w3.org/1999/xlink");
			}

			return AddBrush(si);			
		}


		/// <summary>
		/// Makes a pattern from the hatch's background square and its foreground shapes.
		/// </summary>
		internal string HandleHatchBrush(TUIHatchBrush brush)
		{
			ParseContext si = new ParseContext();
			si.RootType = new SeatDifference();
			si.RootType.FElementName = "pattern";
			si.SubNodes = GetHatchChildrenElements(brush.HatchStyle, brush.ForegroundColor, brush.BackgroundColor);
			si.RootType.XmlElements = new TSVGAttribute[5];
			si.RootType.XmlElements[0] = new TSVGAttribute("patternUnits", "userSpaceOnUse");
			// SubNodes[0] is always the background rectangle, inserted first by
			// GetHatchChildrenElements. Its first four attributes (x, y, width and height) are
			// copied onto the pattern so the tile is exactly that square. Changing the order of
			// the rectangle's attributes would break this copy.
			SeatDifference inside = si.SubNodes[0];
			for (int i = 0; i < 4; i++)
				si.RootType.XmlElements[1 + i] = inside.XmlElements[i];

			return AddBrush(si);			
		}

		private void AddToHatchList(List<SeatDifference> hatchElements, TUIColor foreColor, TUIRectangle rect)
		{
			SeatDifference se = GetHatchRect(foreColor, rect);
			hatchElements.Add(se);
		}

		/// <summary>
		/// Makes a filled SVG rect in the given color, with the alpha turned into fill-opacity.
		/// </summary>
		private static SeatDifference GetHatchRect(TUIColor color, TUIRectangle rect)
		{
			SeatDifference se = new SeatDifference();
			se.FElementName = "rect";
			se.XmlElements = new TSVGAttribute[6];
			se.XmlElements[0] = new TSVGAttribute("x", XmlUtil.NumberToString(rect.X));
			se.XmlElements[1] = new TSVGAttribute("y", XmlUtil.NumberToString(rect.Y));
			se.XmlElements[2] = new TSVGAttribute("width", XmlUtil.NumberToString(rect.Width));
			se.XmlElements[3] = new TSVGAttribute("height", XmlUtil.NumberToString(rect.Height));
			se.XmlElements[4] = new TSVGAttribute("fill", XmlUtil.ColorToString(color));
			se.XmlElements[5] = new TSVGAttribute("fill-opacity", XmlUtil.NumberToString(color.A / 255.0));
			return se;
		}


		private void AddToHatchList(List<SeatDifference> hatchElements, TUIColor foreColor, 
			int x1, int y1, int x2, int y2)
		{
			SeatDifference se = GetHatchLine(foreColor, x1, y1, x2, y2);
			hatchElements.Add(se);
		}

		/// <summary>
		/// Makes a 1.5-wide stroked SVG line in the foreground color, with the alpha turned into
		/// stroke-opacity.
		/// </summary>
		private static SeatDifference GetHatchLine(TUIColor foreColor, int x1, int y1, int x2, int y2)
		{
			SeatDifference se = new SeatDifference();
			se.FElementName = "line";
			se.XmlElements = new TSVGAttribute[7];
			se.XmlElements[0] = new TSVGAttribute("x1", XmlUtil.NumberToString(x1));
			se.XmlElements[1] = new TSVGAttribute("y1", XmlUtil.NumberToString(y1));
			se.XmlElements[2] = new TSVGAttribute("x2", XmlUtil.NumberToString(x2));
			se.XmlElements[3] = new TSVGAttribute("y2", XmlUtil.NumberToString(y2));
			se.XmlElements[4] = new TSVGAttribute("stroke-width", XmlUtil.NumberToString(1.5));
			se.XmlElements[5] = new TSVGAttribute("stroke", XmlUtil.ColorToString(foreColor));
			se.XmlElements[6] = new TSVGAttribute("stroke-opacity", XmlUtil.NumberToString(foreColor.A / 255.0));
			return se;
		}


		/// <summary>
		/// Builds the children of a hatch tile. The first child is a size-by-size background
		/// square, and the foreground rectangles or lines follow it for the given style.
		/// </summary>
		private SeatDifference[] GetHatchChildrenElements(TUIHatchStyle hatchStyle, TUIColor xforeColor, TUIColor xbackColor)
		{
			List<SeatDifference> hatchChildrenElements = new List<SeatDifference>();
			// The side of the square tile. Each case sets it, and styles with no case of their own
			// keep 2.
			int size = 2;
			switch (hatchStyle)
			{
				// Two 0.5 squares at (0,0) and (0.5,0.5) inside a 1-unit tile form a fine
				// checkerboard.
				case TUIHatchStyle.Percent50:
					size = 1;
					for (int i = 0; i < 2; i++)
					{
						AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(0.5 * (i % 2), i * 0.5, 0.5, 0.5));
					}
					break;
				// Six rectangles cover most of the 2-unit tile, leaving small gaps of background
				// such as the 0.5 square at (0,0).
				case TUIHatchStyle.Percent75:
					size = 2;
					for (int i = 0; i < 2; i++)
					{
						AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(0.5, i, 1.5, 0.5));
					}
					for (int i = 0; i < 2; i++)
					{
						AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(0, i + 0.5, 1, 0.5));
						AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(1.5, i + 0.5, 0.6f, 0.6f));
					}
					break;
				// For i = 0 to 3 the squares land at (0,0), (1,0.5), (0,1) and (1,1.5) in the
				// 2-unit tile, so a quarter of the area gets the foreground color.
				case TUIHatchStyle.Percent25:
					size = 2;
					for (int i = 0; i < 4; i++)
					{
						AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(i % 2, i * 0.5, 0.5, 0.5));
					}
					break;
				case TUIHatchStyle.DarkHorizontal:
					size = 4;
					AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(0, 0, 5, 2));
					break;
				case TUIHatchStyle.DarkVertical:
					size = 4;
					AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(0, 0, 2, 5));
					break;
				// In a 4-unit tile the three parallel lines are y = x, y = x + 4 and y = x − 4.
				// Together they cross all four corners, so the stroke joins up across tile edges.
				// The light variant below uses the same lines.
				case TUIHatchStyle.DarkUpwardDiagonal:
					size = 4;
					AddToHatchList(hatchChildrenElements, xforeColor, -4, -4, 8, 8);
					AddToHatchList(hatchChildrenElements, xforeColor, -8, -4, 4, 8);
					AddToHatchList(hatchChildrenElements, xforeColor, 0, -4, 12, 8);
					break;
				// The lines are y = −x, y = −x + 4 and y = −x + 8, which covers the anti-diagonal
				// and both corners it meets at (0,0) and (4,4).
				case TUIHatchStyle.DarkDownwardDiagonal:
					size = 4;
					AddToHatchList(hatchChildrenElements, xforeColor, -8, 8, 4, -4);
					AddToHatchList(hatchChildrenElements, xforeColor, -4, 8, 8, -4);
					AddToHatchList(hatchChildrenElements, xforeColor, 0, 8, 12, -4);
					break;
				case TUIHatchStyle.SmallCheckerBoard:
					size = 4;
					for (int i = 0; i < 2; i++)
					{
						AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(2 * (i % 2), i * 2, 2, 2));
					}
					break;
				case TUIHatchStyle.Percent70:
					size = 2;
					for (int i = 0; i < 2; i++)
					{
						AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(0.5, i, 1.5, 0.5));
					}
					for (int i = 0; i < 2; i++)
					{
						AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(0, i + 0.5, 1, 0.5));
						AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(1.5, i + 0.5, 0.6f, 0.6f));
					}
					break;
				case TUIHatchStyle.LightHorizontal:
					size = 4;
					AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(0, 0, 5, 1));
					break;
				case TUIHatchStyle.LightVertical:
					size = 4;
					AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(0, 0, 1, 5));
					break;
				case TUIHatchStyle.LightUpwardDiagonal:
					size = 4;
					AddToHatchList(hatchChildrenElements, xforeColor, -4, -4, 8, 8);
					AddToHatchList(hatchChildrenElements, xforeColor, -8, -4, 4, 8);
					AddToHatchList(hatchChildrenElements, xforeColor, 0, -4, 12, 8);
					break;
				case TUIHatchStyle.LightDownwardDiagonal:
					size = 4;
					AddToHatchList(hatchChildrenElements, xforeColor, -8, 8, 4, -4);
					AddToHatchList(hatchChildrenElements, xforeColor, -4, 8, 8, -4);
					AddToHatchList(hatchChildrenElements, xforeColor, 0, 8, 12, -4);
					break;
				case TUIHatchStyle.SmallGrid:
					size = 4;
					AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(0, 0, 5, 1));
					AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(0, 0, 1, 5));
					break;
				// Uses the three upward lines plus the downward line y = −x + 4, which gives
				// crossed diagonals.
				case TUIHatchStyle.Percent60:
					size = 4;
					AddToHatchList(hatchChildrenElements, xforeColor, -4, -4, 8, 8);
					AddToHatchList(hatchChildrenElements, xforeColor, -8, -4, 4, 8);
					AddToHatchList(hatchChildrenElements, xforeColor, 0, -4, 12, 8);
					AddToHatchList(hatchChildrenElements, xforeColor, -4, 8, 8, -4);
					break;
				// Two 0.5 squares at (0,0) and (1,1) in a 2-unit tile.
				case TUIHatchStyle.Percent10:
					size = 2;
					for (int i = 0; i < 2; i++)
					{
						AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(i % 2, i, 0.5, 0.5));
					}
					break;
				// Four 0.5 squares at (0,0), (2,1), (0,2) and (2,3) in a 4-unit tile.
				case TUIHatchStyle.Percent05:
					size = 4;
					for (int i = 0; i < 4; i++)
					{
						AddToHatchList(hatchChildrenElements, xforeColor, new TUIRectangle(2 * (i % 2), i, 0.5, 0.5));
					}
					break;
				// These styles add no foreground shapes, so their tile holds only the 2-unit
				// background square.
				case TUIHatchStyle.Percent20:
				case TUIHatchStyle.Percent30:
				case TUIHatchStyle.Percent40:
				case TUIHatchStyle.Percent80:
				case TUIHatchStyle.Percent90:
				case TUIHatchStyle.WideDownwardDiagonal:
				case TUIHatchStyle.WideUpwardDiagonal:
				case TUIHatchStyle.NarrowVertical:
				case TUIHatchStyle.NarrowHorizontal:
					break;
			}

			// The background goes in at index 0 because SVG paints children in document order, so
			// the foreground shapes are drawn on top of it. HandleHatchBrush also reads this
			// element by position.
			hatchChildrenElements.Insert(0, GetHatchRect(xbackColor, new TUIRectangle(0, 0, size, size)));

			return hatchChildrenElements.ToArray();
		}


		/// <summary>
		/// Pads ids below 10 to two digits. For example, layer "L1" with id 3 gives "L1fill03", and
		/// id 123 gives "L1fill123".
		/// </summary>
		internal string RenderUrl(int fill)
		{
			return FLayerId + "fill" + fill.ToString("00");
		}

		private string FLayerId;
		/// <summary>
		/// Holds the definitions in the order they were added. The entry at list index i has id i +
		/// 1.
		/// </summary>
		private List<ParseContext> FGradientList = new List<ParseContext>();
		public int Count
		{
			get {return FGradientList.Count; }
		}

		/// <summary>
		/// The index is zero-based, so this[0] is the definition whose id RenderUrl writes as 1.
		/// </summary>
		public ParseContext this[int index]
		{
			get
			{
				return FGradientList[index];
			}
		}

	}
}
