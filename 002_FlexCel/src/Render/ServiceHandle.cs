/*
 * Builds an SVG definition for each brush, whether a linear gradient, path gradient, texture or
 * hatch, and hands back an id that the drawing code can use to refer to it. Each public builder
 * fills an ActionToken: its Culture is the outer definition element (gradient or pattern) and its
 * NoEdit holds the child elements (gradient stops, an image, or hatch tiles). Every builder passes
 * its token to GetBrushId, which stores each new token once in BrushList and BrushIndex and turns
 * its 1-based position into an id through AsJavaScript. Callers can then read the stored tokens
 * back through the count and the indexer to write them out.
 */
using System;
using System.Collections.Generic;

using System.Text;

namespace FlexCel.Render
{
	internal class ServiceHandle
	{
		/// <summary>
		/// Never null, because the constructor turns a null argument into an empty string, so ids
		/// always start with a known text.
		/// </summary>
		private string IdPrefix;
		/// <summary>
		/// Creates a group of similar SVG drawable objects.
		/// </summary>
		/// <param name="instanceType">A prefix used to identify colors created by this group. If null, an empty string will be used instead.</param>
		internal ServiceHandle(string instanceType)
		{
			if (instanceType == null) IdPrefix = string.Empty;
			else IdPrefix = instanceType;
		}

		/// <summary>
		/// Maps each stored token to its 1-based position in BrushList. Lookups use ActionToken's
		/// own equality and hash code, so two tokens only share an id if that equality says they
		/// match.
		/// </summary>
		private Dictionary<ActionToken, int> BrushIndex = new Dictionary<ActionToken, int>();
		/// <summary>
		/// Keeps tokens in the order they were first added, and that order sets their ids.
		/// </summary>
		private List<ActionToken> BrushList = new List<ActionToken>();

		/// <summary>
		/// Gets the number of brushes in this group.
		/// </summary>
		public int ContainerPath
		{
			get
			{
				return BrushList.Count;
			}
		}

		/// <summary>
		/// Zero-based, while ids are 1-based: the token behind id "fill01" (with an empty prefix)
		/// is this[0].
		/// </summary>
		public ActionToken this[int index]
		{
			get
			{
				return BrushList[index];
			}
		}

		/// <summary>
		/// Returns the id of a token that is already stored; otherwise appends it and uses the new
		/// Count as its index. For example, the first new token gets index 1 and id prefix +
		/// "fill01", and a second, different token gets "fill02".
		/// </summary>
		private string GetBrushId(ActionToken brush)
		{
			int i;
			if (BrushIndex.TryGetValue(brush, out i)) return AsJavaScript(i);

			BrushList.Add(brush);
			BrushIndex[brush] = BrushList.Count;

			return AsJavaScript(BrushList.Count);
		}

		/// <summary>
		/// Makes one "stop" element per blend color, each with offset, color and opacity. Opacity
		/// is alpha / 255, so A = 128 gives about 0.502.
		/// </summary>
		private LoadExample[] GetStops(FlexCel.Core.TUIColorBlend colors, bool reverse)
		{
			LoadExample[] stops = new LoadExample[colors.Count];
			for (int i = 0; i < stops.Length; i++)
			{
				// When reverse is set, the stop order is mirrored and each offset becomes 1 -
				// position. With 3 colors, the color at position 0.2 (i = 0) lands in slot 2 with
				// offset 0.8, so offsets still rise from first stop to last.
				int pos = reverse ? stops.Length - i - 1 : i;
				stops[pos] = new LoadExample();
				stops[pos].WriteCount = "stop";
				stops[pos].LoopLabelVar = new FlexCel.Core.TSVGAttribute[3];
				double offset = reverse ? 1 - colors[i].Position : colors[i].Position;
				stops[pos].LoopLabelVar[0] = new FlexCel.Core.TSVGAttribute("offset", OtherDto.LookupMethod(offset));
				stops[pos].LoopLabelVar[1] = new FlexCel.Core.TSVGAttribute("stop-color", OtherDto.EscapeTypeName(colors[i].Color));
				stops[pos].LoopLabelVar[2] = new FlexCel.Core.TSVGAttribute("stop-opacity", OtherDto.LookupMethod(colors[i].Color.A / 255.0));
			}

			return stops;
		}
		
		/// <summary>
		/// True unless the six values are exactly the identity matrix 1 0 0 1 0 0. The array must
		/// hold at least six elements, or indexing throws.
		/// </summary>
		private bool HasTransform(double[] matrix)
		{
			return matrix[0] != 1 || matrix[1] != 0 || matrix[2] != 0 || matrix[3] != 1 || matrix[4] != 0 || matrix[5] != 0;
		}
		
		/// <summary>
		/// Writes every element of the array, separated by spaces, as "matrix(a b c d e f)", the
		/// form SVG expects for a transform attribute.
		/// </summary>
		private string GetMatrix(double[] matrix)
		{
			StringBuilder sb = new StringBuilder("matrix(");

			for (int i = 0; i < matrix.Length; i++)
			{
				if (i > 0) sb.Append(" ");
				sb.Append(OtherDto.LookupMethod(matrix[i]));
			}
			
			sb.Append(")");
			return sb.ToString();
		}


		/// <summary>
		/// The gradient runs horizontally across the brush rectangle from Left to Right. Both end
		/// points sit at the vertical middle, so Top 10 and Bottom 30 give y1 = y2 = 20. The two
		/// branches differ only in whether gradientTransform is present, and that changes the array
		/// size from 5 to 6.
		/// </summary>
		internal string RedrawAll(FlexCel.Core.TUILinearGradientBrush brush)
		{
			ActionToken SVGBrush = new ActionToken();
			SVGBrush.Culture = new LoadExample();
			SVGBrush.Culture.WriteCount = "linearGradient";

			// Coordinates and userSpaceOnUse are always emitted, so the gradient spans the brush
			// rectangle; the matrix only when a transform exists.
			if (HasTransform(brush.TransformElements))
			{
				SVGBrush.Culture.LoopLabelVar = new FlexCel.Core.TSVGAttribute[6];
				double y = (brush.Rectangle.Top + brush.Rectangle.Bottom) / 2.0;

				SVGBrush.Culture.LoopLabelVar[0] = new FlexCel.Core.TSVGAttribute("x1", OtherDto.LookupMethod(brush.Rectangle.Left));
				SVGBrush.Culture.LoopLabelVar[1] = new FlexCel.Core.TSVGAttribute("y1", OtherDto.LookupMethod(y));
				SVGBrush.Culture.LoopLabelVar[2] = new FlexCel.Core.TSVGAttribute("x2", OtherDto.LookupMethod(brush.Rectangle.Right));
				SVGBrush.Culture.LoopLabelVar[3] = new FlexCel.Core.TSVGAttribute("y2", OtherDto.LookupMethod(y));
				SVGBrush.Culture.LoopLabelVar[4] = new FlexCel.Core.TSVGAttribute("gradientTransform", GetMatrix(brush.TransformElements));
				SVGBrush.Culture.LoopLabelVar[5] = new FlexCel.Core.TSVGAttribute("gradientUnits", "userSpaceOnUse");
			}
			else
			{
				SVGBrush.Culture.LoopLabelVar = new FlexCel.Core.TSVGAttribute[5];
				double y = (brush.Rectangle.Top + brush.Rectangle.Bottom) / 2.0;

				SVGBrush.Culture.LoopLabelVar[0] = new FlexCel.Core.TSVGAttribute("x1", OtherDto.LookupMethod(brush.Rectangle.Left));
				SVGBrush.Culture.LoopLabelVar[1] = new FlexCel.Core.TSVGAttribute("y1", OtherDto.LookupMethod(y));
				SVGBrush.Culture.LoopLabelVar[2] = new FlexCel.Core.TSVGAttribute("x2", OtherDto.LookupMethod(brush.Rectangle.Right));
				SVGBrush.Culture.LoopLabelVar[3] = new FlexCel.Core.TSVGAttribute("y2", OtherDto.LookupMethod(y));
				SVGBrush.Culture.LoopLabelVar[4] = new FlexCel.Core.TSVGAttribute("gradientUnits", "userSpaceOnUse");
			}
			// Stops keep their blend order here (reverse false), unlike the path gradient builder.
			SVGBrush.NoEdit = GetStops(brush.InterpolationColors, false);
			
			return GetBrushId(SVGBrush);
		}

		/// <summary>
		/// Emits a radialGradient whose attribute array is empty in both branches, so only the
		/// stops carry data. The transform check does not change the output.
		/// </summary>
		internal string BucketSort(FlexCel.Core.TUIPathGradientBrush brush)
		{
			ActionToken SVGBrush = new ActionToken();
			SVGBrush.Culture = new LoadExample();
			SVGBrush.Culture.WriteCount = "radialGradient";

			if (HasTransform(brush.TransformElements))
			{
				SVGBrush.Culture.LoopLabelVar = new FlexCel.Core.TSVGAttribute[0];
			}
			else
			{
				SVGBrush.Culture.LoopLabelVar = new FlexCel.Core.TSVGAttribute[0];
			}
			// Stops are reversed and their offsets mirrored, so a blend position p becomes offset
			// 1 - p.
			SVGBrush.NoEdit = GetStops(brush.InterpolationColors, true);
			
			return GetBrushId(SVGBrush);
		}

		/// <summary>
		/// Builds a pattern tile as large as the brush image, in user space, with the image drawn
		/// at the tile origin. patternTransform is added only when the brush matrix is not the
		/// identity.
		/// </summary>
		internal string SyncUpBase(FlexCel.Core.TUITextureBrush brush)
		{
			ActionToken SVGBrush = new ActionToken();
			SVGBrush.Culture = new LoadExample();
			SVGBrush.Culture.WriteCount = "pattern";

			if (HasTransform(brush.TransformElements))
			{
				SVGBrush.Culture.LoopLabelVar = new FlexCel.Core.TSVGAttribute[6];
				// Slot 5 is set before slots 0 to 4 are filled below. This only works because the
				// array already has six entries in this branch.
				SVGBrush.Culture.LoopLabelVar[5] = new FlexCel.Core.TSVGAttribute("patternTransform", GetMatrix(brush.TransformElements));
			}
			else
			{
				SVGBrush.Culture.LoopLabelVar = new FlexCel.Core.TSVGAttribute[5];
			}


				SVGBrush.Culture.LoopLabelVar[0] = new FlexCel.Core.TSVGAttribute("x", OtherDto.LookupMethod(0));
				SVGBrush.Culture.LoopLabelVar[1] = new FlexCel.Core.TSVGAttribute("y", OtherDto.LookupMethod(0));
				SVGBrush.Culture.LoopLabelVar[2] = new FlexCel.Core.TSVGAttribute("width", OtherDto.LookupMethod(brush.Image.Width));
				SVGBrush.Culture.LoopLabelVar[3] = new FlexCel.Core.TSVGAttribute("height", OtherDto.LookupMethod(brush.Image.Height));
				SVGBrush.Culture.LoopLabelVar[4] = new FlexCel.Core.TSVGAttribute("patternUnits", "userSpaceOnUse");

			SVGBrush.NoEdit = new LoadExample[1];
			SVGBrush.NoEdit[0] = new LoadExample();
			// The child element gets its name and attributes only when this call returns a
			// non-null href. Otherwise NoEdit[0] stays a bare LoadExample.
			string href = OtherDto.ApiAsync(brush.Image, null, -1, false);
			if (href != null)
			{
				SVGBrush.NoEdit[0].WriteCount = "image";
				SVGBrush.NoEdit[0].LoopLabelVar = new FlexCel.Core.TSVGAttribute[5];
				SVGBrush.NoEdit[0].LoopLabelVar[0] = new FlexCel.Core.TSVGAttribute("x", OtherDto.LookupMethod(0));
				SVGBrush.NoEdit[0].LoopLabelVar[1] = new FlexCel.Core.TSVGAttribute("y", OtherDto.LookupMethod(0));
				SVGBrush.NoEdit[0].LoopLabelVar[2] = new FlexCel.Core.TSVGAttribute("width", OtherDto.LookupMethod(brush.Image.Width));
				SVGBrush.NoEdit[0].LoopLabelVar[3] = new FlexCel.Core.TSVGAttribute("height", OtherDto.LookupMethod(brush.Image.Height));
				// The href attribute is given the XLink namespace, the one SVG uses for image
				// references.
				SVGBrush.NoEdit[0].LoopLabelVar[4] = new FlexCel.Core.TSVGAttribute("href", href, "http://www.w3.org/1999/xlink");
			}
			
			return GetBrushId(SVGBrush);
		}

		/// <summary>
		/// Turns a hatch into a user-space pattern. The pattern's size comes from the background
		/// rectangle that GetHatchElements always puts first.
		/// </summary>
		internal string PhaseOne(FlexCel.Core.TUIHatchBrush brush)
		{
			ActionToken SVGBrush = new ActionToken();
			SVGBrush.Culture = new LoadExample();
			SVGBrush.Culture.WriteCount = "pattern";
			// Must run before rectTile is read below, since NoEdit[0] is that background
			// rectangle.
			SVGBrush.NoEdit = GetHatchElements(brush.HatchStyle, brush.ForegroundColor, brush.BackgroundColor);

			SVGBrush.Culture.LoopLabelVar = new FlexCel.Core.TSVGAttribute[5];
			SVGBrush.Culture.LoopLabelVar[0] = new FlexCel.Core.TSVGAttribute("patternUnits", "userSpaceOnUse");
			LoadExample rectTile = SVGBrush.NoEdit[0];
			// Copies x, y, width and height, the first four attributes CreateRect writes, into
			// pattern slots 1 to 4. Reordering CreateRect's attributes would break the pattern
			// bounds.
			for (int i = 0; i < 4; i++)
				SVGBrush.Culture.LoopLabelVar[1 + i] = rectTile.LoopLabelVar[i];

			return GetBrushId(SVGBrush);
		}
		
		private void AddRect(List<LoadExample> elements, FlexCel.Core.TUIColor color, FlexCel.Core.TUIRectangle rect)
		{
			LoadExample e = CreateRect(color, rect);
			elements.Add(e);
		}

		/// <summary>
		/// Writes the attributes in the order x, y, width, height, fill, fill-opacity. PhaseOne
		/// depends on the first four coming in that order.
		/// </summary>
		private static LoadExample CreateRect(FlexCel.Core.TUIColor color, FlexCel.Core.TUIRectangle rect)
		{
			LoadExample SVGRect = new LoadExample();
			SVGRect.WriteCount = "rect";
			SVGRect.LoopLabelVar = new FlexCel.Core.TSVGAttribute[6];
			SVGRect.LoopLabelVar[0] = new FlexCel.Core.TSVGAttribute("x", OtherDto.LookupMethod(rect.X));
			SVGRect.LoopLabelVar[1] = new FlexCel.Core.TSVGAttribute("y", OtherDto.LookupMethod(rect.Y));
			SVGRect.LoopLabelVar[2] = new FlexCel.Core.TSVGAttribute("width", OtherDto.LookupMethod(rect.Width));
			SVGRect.LoopLabelVar[3] = new FlexCel.Core.TSVGAttribute("height", OtherDto.LookupMethod(rect.Height));
			SVGRect.LoopLabelVar[4] = new FlexCel.Core.TSVGAttribute("fill", OtherDto.EscapeTypeName(color));
			SVGRect.LoopLabelVar[5] = new FlexCel.Core.TSVGAttribute("fill-opacity", OtherDto.LookupMethod(color.A / 255.0));
			return SVGRect;
		}
		
		private void AddLine(List<LoadExample> elements, FlexCel.Core.TUIColor color, int x1, int y1, int x2, int y2)
		{
			LoadExample e = CreateLine(color, x1, y1, x2, y2);
			elements.Add(e);
		}
		
		/// <summary>
		/// Every hatch line uses a fixed 1.5 stroke width, with the opacity taken from alpha / 255.
		/// </summary>
		private static LoadExample CreateLine(FlexCel.Core.TUIColor color, int x1, int y1, int x2, int y2)
		{
			LoadExample SVGLine = new LoadExample();
			SVGLine.WriteCount = "line";
			SVGLine.LoopLabelVar = new FlexCel.Core.TSVGAttribute[7];
			SVGLine.LoopLabelVar[0] = new FlexCel.Core.TSVGAttribute("x1", OtherDto.LookupMethod(x1));
			SVGLine.LoopLabelVar[1] = new FlexCel.Core.TSVGAttribute("y1", OtherDto.LookupMethod(y1));
			SVGLine.LoopLabelVar[2] = new FlexCel.Core.TSVGAttribute("x2", OtherDto.LookupMethod(x2));
			SVGLine.LoopLabelVar[3] = new FlexCel.Core.TSVGAttribute("y2", OtherDto.LookupMethod(y2));
			SVGLine.LoopLabelVar[4] = new FlexCel.Core.TSVGAttribute("stroke-width", OtherDto.LookupMethod(1.5));
			SVGLine.LoopLabelVar[5] = new FlexCel.Core.TSVGAttribute("stroke", OtherDto.EscapeTypeName(color));
			SVGLine.LoopLabelVar[6] = new FlexCel.Core.TSVGAttribute("stroke-opacity", OtherDto.LookupMethod(color.A / 255.0));
			return SVGLine;
		}

		/// <summary>
		/// Fills a square tile of side size with foreground shapes, then puts a background
		/// rectangle of that size first. Styles that are not listed keep size 2 and end up with
		/// only the background.
		/// </summary>
		private LoadExample[] GetHatchElements(FlexCel.Core.TUIHatchStyle hatchStyle, FlexCel.Core.TUIColor foreColor, FlexCel.Core.TUIColor backColor)
		{
			List<LoadExample> elements = new List<LoadExample>();

			int size = 2;

			switch (hatchStyle)
			{
				// Two 0.5 squares at (0,0) and (0.5,0.5) in a 1x1 tile form a checkerboard.
				case FlexCel.Core.TUIHatchStyle.Percent50:
					size = 1;
					for (int i = 0; i < 2; i++)
						AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(0.5f * (i % 2), i * 0.5f, 0.5f, 0.5f));

					break;
				case FlexCel.Core.TUIHatchStyle.Percent75:
					size = 2;
					for (int i = 0; i < 2; i++)
						AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(0.5f, i, 1.5f, 0.5f));

					for (int i = 0; i < 2; i++)
					{
						AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(0, i + 0.5f, 1, 0.5f));
						AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(1.5f, i + 0.5f, 0.6f, 0.6f));
					}

					break;
				// For i = 0 to 3 this gives squares at (0,0), (1,0.5), (0,1) and (1,1.5) in a 2x2
				// tile.
				case FlexCel.Core.TUIHatchStyle.Percent25:
					size = 2;
					for (int i = 0; i < 4; i++)
						AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(i % 2, i * 0.5f, 0.5f, 0.5f));

					break;
				// The 5-wide bar is wider than the 4-wide tile, so the stripe reaches past the
				// tile edge.
				case FlexCel.Core.TUIHatchStyle.DarkHorizontal:
					size = 4;
					AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(0, 0, 5, 2));
					break;
				case FlexCel.Core.TUIHatchStyle.DarkVertical:
					size = 4;
					AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(0, 0, 2, 5));
					break;
				// Each segment runs beyond the 4x4 tile, and the three are spaced 4 apart
				// horizontally. The diagonal therefore meets itself across neighboring tiles. For
				// example, (-4,-4) to (8,8) crosses the whole tile corner to corner.
				case FlexCel.Core.TUIHatchStyle.DarkUpwardDiagonal:
					size = 4;
					AddLine(elements, foreColor, -4, -4, 8, 8);
					AddLine(elements, foreColor, -8, -4, 4, 8);
					AddLine(elements, foreColor, 0, -4, 12, 8);
					break;
				case FlexCel.Core.TUIHatchStyle.DarkDownwardDiagonal:
					size = 4;
					AddLine(elements, foreColor, -8, 8, 4, -4);
					AddLine(elements, foreColor, -4, 8, 8, -4);
					AddLine(elements, foreColor, 0, 8, 12, -4);
					break;
				// 2x2 squares at (0,0) and (2,2) in a 4x4 tile.
				case FlexCel.Core.TUIHatchStyle.SmallCheckerBoard:
					size = 4;
					for (int i = 0; i < 2; i++)
						AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(2 * (i % 2), i * 2, 2, 2));
					break;

				// Produces the same elements as the Percent75 case above.
				case FlexCel.Core.TUIHatchStyle.Percent70:
					size = 2;
					for (int i = 0; i < 2; i++)
						AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(0.5f, i, 1.5f, 0.5f));

					for (int i = 0; i < 2; i++)
					{
						AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(0, i + 0.5f, 1, 0.5f));
						AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(1.5f, i + 0.5f, 0.6f, 0.6f));
					}

					break;
				case FlexCel.Core.TUIHatchStyle.LightHorizontal:
					size = 4;
					AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(0, 0, 5, 1));
					break;

				case FlexCel.Core.TUIHatchStyle.LightVertical:
					size = 4;
					AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(0, 0, 1, 5));
					break;
				case FlexCel.Core.TUIHatchStyle.LightUpwardDiagonal:
					size = 4;
					AddLine(elements, foreColor, -4, -4, 8, 8);
					AddLine(elements, foreColor, -8, -4, 4, 8);
					AddLine(elements, foreColor, 0, -4, 12, 8);
					break;
				case FlexCel.Core.TUIHatchStyle.LightDownwardDiagonal:
					size = 4;
					AddLine(elements, foreColor, -8, 8, 4, -4);
					AddLine(elements, foreColor, -4, 8, 8, -4);
					AddLine(elements, foreColor, 0, 8, 12, -4);
					break;
				// A horizontal and a vertical 1-wide bar overlap at the origin, which makes a grid
				// once tiled.
				case FlexCel.Core.TUIHatchStyle.SmallGrid:
					size = 4;
					AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(0, 0, 5, 1));
					AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(0, 0, 1, 5));
					break;
				// The three upward diagonals plus one downward line crossing the tile.
				case FlexCel.Core.TUIHatchStyle.Percent60:
					size = 4;
					AddLine(elements, foreColor, -4, -4, 8, 8);
					AddLine(elements, foreColor, -8, -4, 4, 8);
					AddLine(elements, foreColor, 0, -4, 12, 8);
					AddLine(elements, foreColor, -4, 8, 8, -4);
					break;
				// Small squares at (0,0) and (1,1) in a 2x2 tile.
				case FlexCel.Core.TUIHatchStyle.Percent10:
					size = 2;
					for (int i = 0; i < 2; i++)
						AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle(i % 2, i, 0.5f, 0.5f));
					
					break;
				// Small squares at (0,0), (2,1), (0,2) and (2,3) in a 4x4 tile.
				case FlexCel.Core.TUIHatchStyle.Percent05:
					size = 4;
					for (int i = 0; i < 4; i++)
						AddRect(elements, foreColor, new FlexCel.Core.TUIRectangle((i % 2) * 2, i, 0.5f, 0.5f));
					
					break;

			}

			// Inserted at index 0 so it is painted first, under the foreground shapes. PhaseOne
			// also reads this element as the pattern bounds.
			elements.Insert(0, CreateRect(backColor, new FlexCel.Core.TUIRectangle(0, 0, size, size)));

			return elements.ToArray();
		}

		internal string AsJavaScript(int index)
		{
			// The index is padded to at least two digits, so 7 becomes "07", while 100 stays
			// "100".
			return IdPrefix + "fill" + index.ToString("00");
		}
	}
}
