/*
 * Collects the SVG fill definitions (linear and radial gradients, image patterns and hatch
 * patterns) that a renderer needs, and hands back a short id string for each one. Each public
 * GetId overload turns a brush into a GeneralAdorner: an outer element in Details and its child
 * elements in Joins. It then passes the adorner to AddData. AddData looks the adorner up in a
 * dictionary and reuses the existing number when an equal one is already stored, or appends it to
 * a list and numbers it from 1. The indexer and Count expose the stored list, so the definitions
 * can later be written out in the order their ids were issued.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Render
{
	#region Inner Classes
	internal class CObjectId
	{
		/// <summary>
		/// Prefix placed before every id produced by GetId(int); it is fixed at construction.
		/// </summary>
		private string CachedString;

        /// <summary>
        /// Maps each stored adorner to its 1-based number, so that a second equal brush gets the id
        /// of the first instead of a new definition.
        /// </summary>
        readonly Dictionary<GeneralAdorner, int> innerDictionary = new Dictionary<GeneralAdorner, int>();
        /// <summary>
        /// Holds the adorners in the order they were added; an adorner numbered n sits at index
        /// n-1.
        /// </summary>
        readonly List<GeneralAdorner> innerList = new List<GeneralAdorner>();
        /// <summary>
        /// A null prefix is stored as an empty string, so GetId(int) never concatenates a null.
        /// </summary>
        internal CObjectId(string Substitution)
		{
            if (Substitution == null)
            {
                CachedString = string.Empty;
                return;
            }
            CachedString = Substitution;
		}

		public int Count {get{return innerList.Count;}}

		/// <summary>
		/// Deduplicates and numbers one definition. If the dictionary already holds an equal
		/// adorner, that adorner's id comes back and nothing is added. Otherwise the adorner is
		/// appended and its number is the new list count. For example, on an empty list the first
		/// adorner becomes 1 and gets the id prefix + "fill01".
		/// </summary>
		private string AddData(GeneralAdorner InnerSteps)
		{
			int Code;
			if (innerDictionary.TryGetValue(InnerSteps, out Code)) return GetId(Code);
		    innerList.Add(InnerSteps);
		    innerDictionary[InnerSteps] = innerList.Count;
		    return GetId(innerList.Count);
		}

        /// <summary>
        /// Builds one "stop" element per colour in the blend, with offset, colour and opacity.
        /// Opacity is alpha/255, so A=128 gives about 0.502. When Inverted is set, the array is
        /// filled back to front and each offset becomes 1 - position. Positions 0, 0.3, 1 land in
        /// ret[2], ret[1], ret[0] as offsets 1, 0.7, 0, so the offsets still rise along the array.
        /// </summary>
        private Association[] GetAssociations(TUIColorBlend ColorBlend, bool Inverted)
		{
            var ret = new Association[ColorBlend.Count];
            for (int i = 0; i < ret.Length; i++)
            {
                int j = Inverted ? ret.Length - i - 1 : i;
                ret[j] = new Association();
                ret[j].Errors = "stop";
                ret[j].Data = new TSVGAttribute[3];
                double pos = Inverted ? 1 - ColorBlend[i].Position : ColorBlend[i].Position;
                ret[j].Data[0] = new TSVGAttribute("offset", CoordinateConverter.ToString(pos));
                ret[j].Data[1] = new TSVGAttribute("stop-color", CoordinateConverter.ToString(ColorBlend[i].Color));
                ret[j].Data[2] = new TSVGAttribute("stop-opacity", CoordinateConverter.ToString(ColorBlend[i].Color.A / 255.0));
            }
            return ret;
		}

		/// <summary>
		/// Returns true when the six matrix elements differ from the identity matrix 1,0,0,1,0,0,
		/// so callers add a transform attribute only for a real transform. The array must hold at
		/// least six elements.
		/// </summary>
		private bool IsNormalTransform(double[] TransformElements)
		{
			return !(TransformElements[0] == 1 && TransformElements[1] == 0 &&
				TransformElements[2] == 0 && TransformElements[3] == 1 &&
				TransformElements[4] == 0 && TransformElements[5] == 0);
		}

		/// <summary>
		/// Produces "matrix(" followed by every element, each formatted by
		/// CoordinateConverter.ToString and separated by single spaces, then ")". For example,
		/// elements 2,0,0,2,10,5 give matrix(2 0 0 2 10 5).
		/// </summary>
		private string GetTransformString(double[] TransformElements)
		{
			StringBuilder sb = new StringBuilder("matrix(");

			for (int i = 0; i < TransformElements.Length; i++)
			{
				if (i > 0) sb.Append(" ");
				sb.Append(CoordinateConverter.ToString(TransformElements[i]));
			}
			sb.Append(")");
			return sb.ToString();
		}

		/// <summary>
		/// Describes the linear gradient as a horizontal line across the brush rectangle. The line
		/// runs from Left to Right at the vertical middle, so Top 10 and Bottom 30 give y1 = y2 =
		/// 20. The attribute array has six slots when a gradientTransform is needed and five
		/// otherwise, so gradientUnits always fills the last slot.
		/// </summary>
		internal string GetId(TUILinearGradientBrush LinearGradientBrush)
		{	
			GeneralAdorner ga = new GeneralAdorner();
            ga.Details = new Association();
            ga.Details.Errors = "linearGradient";
            if (IsNormalTransform(LinearGradientBrush.TransformElements))
			{
                ga.Details.Data = new TSVGAttribute[6];
				double y = (LinearGradientBrush.Rectangle.Top + LinearGradientBrush.Rectangle.Bottom)/2;
                ga.Details.Data[0] = new TSVGAttribute("x1", CoordinateConverter.ToString(LinearGradientBrush.Rectangle.Left));
                ga.Details.Data[1] = new TSVGAttribute("y1", CoordinateConverter.ToString(y));
                ga.Details.Data[2] = new TSVGAttribute("x2", CoordinateConverter.ToString(LinearGradientBrush.Rectangle.Right));
                ga.Details.Data[3] = new TSVGAttribute("y2", CoordinateConverter.ToString(y));
                ga.Details.Data[4] = new TSVGAttribute("gradientTransform", GetTransformString(LinearGradientBrush.TransformElements));
                ga.Details.Data[5] = new TSVGAttribute("gradientUnits", "userSpaceOnUse");
			}
			else
			{
				ga.Details.Data = new TSVGAttribute[5];
				double y = (LinearGradientBrush.Rectangle.Top + LinearGradientBrush.Rectangle.Bottom)/2;
				ga.Details.Data[0] = new TSVGAttribute("x1", CoordinateConverter.ToString(LinearGradientBrush.Rectangle.Left));
				ga.Details.Data[1] = new TSVGAttribute("y1", CoordinateConverter.ToString(y));
				ga.Details.Data[2] = new TSVGAttribute("x2", CoordinateConverter.ToString(LinearGradientBrush.Rectangle.Right));
				ga.Details.Data[3] = new TSVGAttribute("y2", CoordinateConverter.ToString(y));
				ga.Details.Data[4] = new TSVGAttribute("gradientUnits", "userSpaceOnUse");
			}

            // Stops keep their original order for linear gradients; only the radial case inverts
            // them.
            ga.Joins = GetAssociations(LinearGradientBrush.InterpolationColors, false);

			return AddData(ga);
		}

		/// <summary>
		/// Both branches give the radialGradient an empty attribute list. Its stops are built
		/// inverted, so a blend position p becomes offset 1 - p and the stop order is reversed.
		/// </summary>
		internal string GetId(TUIPathGradientBrush PathGradientBrush)
		{
			GeneralAdorner ga = new GeneralAdorner();
            ga.Details = new Association();
            ga.Details.Errors = "radialGradient";
            if (IsNormalTransform(PathGradientBrush.TransformElements))
			{
				ga.Details.Data = new TSVGAttribute[0]; //This can't be reproduced in any way, and would mean creating lots of tranformations.
			}
			else
			{
				ga.Details.Data = new TSVGAttribute[0];
			}

			ga.Joins = GetAssociations(PathGradientBrush.InterpolationColors, true);
			return AddData(ga);
		}

        /// <summary>
        /// Builds a pattern tile the size of the texture image, anchored at 0,0 in user space. Slot
        /// 5 exists only when the transform is not the identity, so patternTransform is written
        /// there before the shared slots 0 to 4 are filled.
        /// </summary>
        internal string GetId(TUITextureBrush TextureBrush)
		{
			GeneralAdorner ga = new GeneralAdorner();
            ga.Details = new Association();
            ga.Details.Errors = "pattern";
            if (IsNormalTransform(TextureBrush.TransformElements))
			{
                ga.Details.Data = new TSVGAttribute[6];				
				ga.Details.Data[5] = new TSVGAttribute("patternTransform", GetTransformString(TextureBrush.TransformElements));
			}
			else
			{
				ga.Details.Data = new TSVGAttribute[5];
			}

            ga.Details.Data[0] = new TSVGAttribute("x", CoordinateConverter.ToString(0.0));
            ga.Details.Data[1] = new TSVGAttribute("y", CoordinateConverter.ToString(0.0));
            ga.Details.Data[2] = new TSVGAttribute("width", CoordinateConverter.ToString(TextureBrush.Image.Width));
            ga.Details.Data[3] = new TSVGAttribute("height", CoordinateConverter.ToString(TextureBrush.Image.Height));
            ga.Details.Data[4] = new TSVGAttribute("patternUnits", "userSpaceOnUse");

			ga.Joins = new Association[1];
			ga.Joins[0] = new Association();
			// The returned link becomes the image's href in the xlink namespace. Only when a link
			// comes back is the single join filled in as an image element covering the whole tile.
			string link = AtomController.AsOperator(TextureBrush.Image, null, -1, false);

			if (link != null)
			{
				ga.Joins[0].Errors = "image";
				ga.Joins[0].Data = new TSVGAttribute[5];
				ga.Joins[0].Data[0] = new TSVGAttribute("x", CoordinateConverter.ToString(0.0));
				ga.Joins[0].Data[1] = new TSVGAttribute("y", CoordinateConverter.ToString(0.0));
				ga.Joins[0].Data[2] = new TSVGAttribute("width", CoordinateConverter.ToString(TextureBrush.Image.Width));
				ga.Joins[0].Data[3] = new TSVGAttribute("height", CoordinateConverter.ToString(TextureBrush.Image.Height));
				ga.Joins[0].Data[4] = new TSVGAttribute("href", link, "http://www.w3.org/1999/xlink");
			}

			return AddData(ga);
		}

		/// <summary>
		/// Builds a hatch pattern whose tile size comes from the background rectangle.
		/// GetAssociations always puts that rectangle at Joins[0], so its first four attributes (x,
		/// y, width, height) are copied into the pattern's slots 1 to 4. For Percent50 this gives a
		/// pattern at 0,0 with width and height 1.
		/// </summary>
		internal string GetId(TUIHatchBrush HatchBrush)
		{
			GeneralAdorner ga = new GeneralAdorner();
            ga.Details = new Association();
            ga.Details.Errors = "pattern";
            ga.Joins = GetAssociations(HatchBrush.HatchStyle, HatchBrush.ForegroundColor, HatchBrush.BackgroundColor);
            ga.Details.Data = new TSVGAttribute[5];
            ga.Details.Data[0] = new TSVGAttribute("patternUnits", "userSpaceOnUse");

			Association image = ga.Joins[0];
			for (int i = 0; i < 4; i++)
			{
				ga.Details.Data[1 + i] = image.Data[i];
			}

			return AddData(ga);
		}

        /// <summary>
        /// Appends a filled rectangle built by GetRectangleJoin to the shape list being assembled
        /// for a hatch.
        /// </summary>
        private void AddImage(List<Association> joins, TUIColor c, TUIRectangle r)
		{
			Association a = GetRectangleJoin(c,r);
			joins.Add(a);
		}

        /// <summary>
        /// Emits a "rect" element with position, size, fill colour and fill-opacity set to
        /// alpha/255.
        /// </summary>
        private static Association GetRectangleJoin(TUIColor Color, TUIRectangle Rectangle)
		{
			Association a = new Association();
			a.Errors = "rect";
            a.Data = new TSVGAttribute[6];
            a.Data[0] = new TSVGAttribute("x", CoordinateConverter.ToString(Rectangle.X));
            a.Data[1] = new TSVGAttribute("y", CoordinateConverter.ToString(Rectangle.Y));
            a.Data[2] = new TSVGAttribute("width", CoordinateConverter.ToString(Rectangle.Width));
            a.Data[3] = new TSVGAttribute("height", CoordinateConverter.ToString(Rectangle.Height));
            a.Data[4] = new TSVGAttribute("fill", CoordinateConverter.ToString(Color));
            a.Data[5] = new TSVGAttribute("fill-opacity", CoordinateConverter.ToString(Color.A / 255.0));
			return a;
		}

		/// <summary>
		/// Appends a stroked line built by GetLineJoin to the shape list being assembled for a
		/// hatch.
		/// </summary>
		private void AddLine(List<Association> joins, TUIColor c, int x1, int y1, int x2, int y2)
		{
			Association a = GetLineJoin(c,x1,y1,x2,y2);
			joins.Add(a);
		}

        /// <summary>
        /// Emits a "line" element with a fixed stroke width of 1.5 and stroke-opacity set to
        /// alpha/255.
        /// </summary>
        private static Association GetLineJoin(TUIColor Color, int X1, int Y1, int X2, int Y2)
		{
			Association a = new Association();
			a.Errors = "line";
            a.Data = new TSVGAttribute[7];
            a.Data[0] = new TSVGAttribute("x1", CoordinateConverter.ToString(X1));
            a.Data[1] = new TSVGAttribute("y1", CoordinateConverter.ToString(Y1));
            a.Data[2] = new TSVGAttribute("x2", CoordinateConverter.ToString(X2));
            a.Data[3] = new TSVGAttribute("y2", CoordinateConverter.ToString(Y2));
            a.Data[4] = new TSVGAttribute("stroke-width", CoordinateConverter.ToString(1.5));
            a.Data[5] = new TSVGAttribute("stroke", CoordinateConverter.ToString(Color));
            a.Data[6] = new TSVGAttribute("stroke-opacity", CoordinateConverter.ToString(Color.A / 255.0));
			return a;
		}

        /// <summary>
        /// Builds the child shapes of one hatch tile in foreground colour, plus one background
        /// square of Size by Size. Size defaults to 2, and each handled style overrides it. Styles
        /// with no case of their own, including those listed just before default, get only the
        /// background square.
        /// </summary>
        private Association[] GetAssociations(TUIHatchStyle HatchStyle, TUIColor ForeGroundColor, TUIColor BackGroundColor)
		{
			List<Association> l = new List<Association>();

			int Size = 2;
			// http://msdn2.microsoft.com/en-gb/library/system.drawing.drawing2d.hatchstyle(VS.80).aspx
			switch (HatchStyle)
			{
				// In a 1-by-1 tile, two half-unit squares at 0,0 and 0.5,0.5 form a checkerboard.
				case TUIHatchStyle.Percent50:
                    {
                        Size = 1;
                        for (int i = 0; i < 2; i++)
                        {
                            AddImage(l, ForeGroundColor, (new TUIRectangle(0.5f * (i % 2), i * 0.5f, 0.5, 0.5)));
                        }
                    }
                    break;
				// Two bars 1.5 wide at rows 0 and 1, plus offset pieces in the half rows, cover
				// most of the 2-by-2 tile. Percent70 below builds the same shapes.
				case TUIHatchStyle.Percent75:
                    {
                        Size = 2;
                        for (int i = 0; i < 2; i++)
                        {
                            AddImage(l, ForeGroundColor, (new TUIRectangle(0.5, i, 1.5, 0.5)));
                        }
                        for (int i = 0; i < 2; i++)
                        {
                            AddImage(l, ForeGroundColor, (new TUIRectangle(0, i + 0.5f, 1, 0.5)));
                            AddImage(l, ForeGroundColor, (new TUIRectangle(1.5, i + 0.5f, 0.6f, 0.6f)));
                        }
                    }
                    break;
				// Four half-unit squares at 0,0; 1,0.5; 0,1 and 1,1.5 alternate columns on every
				// half row of the 2-by-2 tile.
				case TUIHatchStyle.Percent25:
                    {
                        Size = 2;
                        for (int i = 0; i < 4; i++)
                        {
                            AddImage(l, ForeGroundColor, (new TUIRectangle(i % 2, i * 0.5f, 0.5, 0.5)));
                        }
                    }
                    break;
				// A bar 2 high and 5 wide runs past the 4-unit tile edge, so the stripes join
				// across tiles; the vertical case swaps width and height.
				case TUIHatchStyle.DarkHorizontal:
                    {
                        Size = 4;
                        AddImage(l, ForeGroundColor, (new TUIRectangle(0, 0, 5, 2)));
                    }
                    break;
				case TUIHatchStyle.DarkVertical:
                    {
                        Size = 4;
                        AddImage(l, ForeGroundColor, (new TUIRectangle(0, 0, 2, 5)));
                    }
                    break;
				// Three parallel lines of slope 1, spaced 4 apart horizontally and extending past
				// the 4-unit tile, keep the diagonal unbroken where tiles meet. The light variants
				// below draw the same lines.
				case TUIHatchStyle.DarkUpwardDiagonal:
                    {
                        Size = 4;
                        AddLine(l, ForeGroundColor, -4, -4, 8, 8);
                        AddLine(l, ForeGroundColor, -8, -4, 4, 8);
                        AddLine(l, ForeGroundColor, 0, -4, 12, 8);
                    }
                    break;
				// Mirror image of the upward diagonal: three lines of slope -1, 4 apart,
				// overshooting the tile on both sides.
				case TUIHatchStyle.DarkDownwardDiagonal:
                    {
                        Size = 4;
                        AddLine(l, ForeGroundColor, -8, 8, 4, -4);
                        AddLine(l, ForeGroundColor, -4, 8, 8, -4);
                        AddLine(l, ForeGroundColor, 0, 8, 12, -4);
                    }
                    break;
				// Two 2-by-2 squares at 0,0 and 2,2 checker the 4-unit tile.
				case TUIHatchStyle.SmallCheckerBoard:
                    {
                        Size = 4;
                        for (int i = 0; i < 2; i++)
                        {
                            AddImage(l, ForeGroundColor, (new TUIRectangle(2 * (i % 2), i * 2, 2, 2)));
                        }
                    }
                    break;
				case TUIHatchStyle.Percent70:
                    {
                        Size = 2;
                        for (int i = 0; i < 2; i++)
                        {
                            AddImage(l, ForeGroundColor, (new TUIRectangle(0.5, i, 1.5, 0.5)));
                        }
                        for (int i = 0; i < 2; i++)
                        {
                            AddImage(l, ForeGroundColor, (new TUIRectangle(0, i + 0.5f, 1, 0.5)));
                            AddImage(l, ForeGroundColor, (new TUIRectangle(1.5, i + 0.5f, 0.6f, 0.6f)));
                        }
                    }
                    break;
				// Same layout as the dark stripes, but each bar is 1 unit thick instead of 2.
				case TUIHatchStyle.LightHorizontal:
                    {
                        Size = 4;
                        AddImage(l, ForeGroundColor, (new TUIRectangle(0, 0, 5, 1)));
                    }
                    break;
				case TUIHatchStyle.LightVertical:
                    {
                        Size = 4;
                        AddImage(l, ForeGroundColor, (new TUIRectangle(0, 0, 1, 5)));
                    }
                    break;
				case TUIHatchStyle.LightUpwardDiagonal:
                    {
                        Size = 4;
                        AddLine(l, ForeGroundColor, -4, -4, 8, 8);
                        AddLine(l, ForeGroundColor, -8, -4, 4, 8);
                        AddLine(l, ForeGroundColor, 0, -4, 12, 8);
                    }
                    break;
				case TUIHatchStyle.LightDownwardDiagonal:
                    {
                        Size = 4;
                        AddLine(l, ForeGroundColor, -8, 8, 4, -4);
                        AddLine(l, ForeGroundColor, -4, 8, 8, -4);
                        AddLine(l, ForeGroundColor, 0, 8, 12, -4);
                    }
                    break;
				// One horizontal and one vertical bar of width 1 meet at the origin, so repeated
				// 4-unit tiles form a grid.
				case TUIHatchStyle.SmallGrid:
                    {
                        Size = 4;
                        AddImage(l, ForeGroundColor, (new TUIRectangle(0, 0, 5, 1)));
                        AddImage(l, ForeGroundColor, (new TUIRectangle(0, 0, 1, 5)));
                    }
                    break;
				// The three upward diagonals plus one downward line through the tile give a
				// crossed pattern.
				case TUIHatchStyle.Percent60:
                    {
                        Size = 4;
                        AddLine(l, ForeGroundColor, -4, -4, 8, 8);
                        AddLine(l, ForeGroundColor, -8, -4, 4, 8);
                        AddLine(l, ForeGroundColor, 0, -4, 12, 8);
                        AddLine(l, ForeGroundColor, -4, 8, 8, -4);
                    }
                    break;
				// Two half-unit dots at 0,0 and 1,1 in a 2-by-2 tile.
				case TUIHatchStyle.Percent10:
                    {
                        Size = 2;
                        for (int i = 0; i < 2; i++)
                        {
                            AddImage(l, ForeGroundColor, (new TUIRectangle(i % 2, i, 0.5, 0.5)));
                        }
                    }
                    break;
				// Four half-unit dots at 0,0; 2,1; 0,2 and 2,3 in a 4-by-4 tile stagger across
				// every row.
				case TUIHatchStyle.Percent05:
                    {
                        Size = 4;
                        for (int i = 0; i < 4; i++)
                        {
                            AddImage(l, ForeGroundColor, (new TUIRectangle((i % 2) * 2, i, 0.5, 0.5)));
                        }
                    }
                    break;
				case TUIHatchStyle.Percent20:
				case TUIHatchStyle.Percent30:
				case TUIHatchStyle.Percent40:
				case TUIHatchStyle.Percent80:
				case TUIHatchStyle.Percent90:
				case TUIHatchStyle.WideDownwardDiagonal:
				case TUIHatchStyle.WideUpwardDiagonal:
				case TUIHatchStyle.NarrowVertical:
				case TUIHatchStyle.NarrowHorizontal:
				default:
					break;
			}

			// The background square goes first so that SVG document order paints it under the
			// foreground shapes. GetId(TUIHatchBrush) also reads the tile size from index 0.
			l.Insert(0,GetRectangleJoin(BackGroundColor, new TUIRectangle(0,0,Size,Size)));
			return l.ToArray();
		}

		/// <summary>
		/// Pads the number to at least two digits, so 3 becomes prefix + "fill03" while 123 stays
		/// "fill123".
		/// </summary>
		internal string GetId(int Token)
		{
			return CachedString + "fill" + Token.ToString("00");
		}

		/// <summary>
		/// Zero-based, so the definition whose id ends in n is this[n-1].
		/// </summary>
		public GeneralAdorner this[int Index] {get{return innerList[Index];}}
	}
	#endregion
}
