/*
 * Collects the fill definitions of an SVG document. Each builder turns a linear gradient, path
 * gradient, texture or hatch brush into a ChildSource: its AcceptLanguage is the defining element
 * (CatchExprs holds the element name, ProjectContent its attributes) and its InputBindings are the
 * child elements. AddFill stores each definition once and returns an id made of Prefix, "fill" and
 * a 1-based number, so a repeated definition reuses the earlier id. Numbers become attribute text
 * through Declarator.IsMacOsX and colors through Declarator.WriteZero. A writer can walk the
 * stored definitions in insertion order with Value3 and the 0-based indexer, where this[0] is the
 * definition behind id number 01.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

#pragma warning disable 1591 // Missing XML Comment
namespace FlexCel.Render
{
	internal class CMODType
	{
		/// <summary>
		/// Text put in front of every fill id; the constructor keeps it non-null.
		/// </summary>
		private string Prefix;
		/// <summary>
		/// Maps a stored definition to its 1-based id number; repeats are found by the dictionary's
		/// default key comparison of ChildSource.
		/// </summary>
		private Dictionary<ChildSource, int> FillIndexes = new Dictionary<ChildSource, int>();
		/// <summary>
		/// Definitions in the order they were first added; position i holds id number i + 1.
		/// </summary>
		private List<ChildSource> Fills = new List<ChildSource>();
		
		internal CMODType(string aPrefix)
		{
			if (aPrefix == null) this.Prefix = "";
			else Prefix = aPrefix;
		}

		/// <summary>
		/// Number of distinct fills stored, which is also the highest id number handed out so far.
		/// </summary>
		public int Value3
		{
			get { return Fills.Count; }
		}

		private string AddFill(ChildSource Fill)
		{
			int Index;
			// An equal definition already stored gets its old id back and nothing is added.
			if (FillIndexes.TryGetValue(Fill, out Index))
				return FixSemicolon(Index);

			// The number is taken after the Add, so it is 1-based: the first fill gets 1 and the
			// id Prefix + "fill01".
			Fills.Add(Fill);
			FillIndexes[Fill] = Fills.Count;

			return FixSemicolon(Fills.Count);

		}

		/// <summary>
		/// Turns each blend entry into an SVG stop element with offset, stop-color and
		/// stop-opacity. With Invert the offsets are mirrored (1 - position) and written from the
		/// end of the array backward, so the output still runs in ascending offset order: positions
		/// 0, 0.3 and 1 become stops at 0, 0.7 and 1, with the colors reversed.
		/// </summary>
		private Promise[] GetStops(TUIColorBlend Blend, bool Invert)
		{
			Promise[] Output = new Promise[Blend.Count];
			for (int i = 0; i < Output.Length; i++)
			{
				int j = Invert ? Output.Length - i - 1 : i;
				Output[j] = new Promise();
				Output[j].CatchExprs = "stop";
				Output[j].ProjectContent = new TSVGAttribute[3];
				
				double offset = Invert ? 1 - Blend[i].Position : Blend[i].Position;
				Output[j].ProjectContent[0] = new TSVGAttribute("offset", Declarator.IsMacOsX(offset));
				Output[j].ProjectContent[1] = new TSVGAttribute("stop-color", Declarator.WriteZero(Blend[i].Color));
				// Opacity is the alpha channel scaled from 0..255 to 0..1, so alpha 128 gives
				// about 0.502.
				Output[j].ProjectContent[2] = new TSVGAttribute("stop-opacity", Declarator.IsMacOsX(Blend[i].Color.A / 255.0));

			}

			return Output;
		}

		/// <summary>
		/// True unless the six entries are exactly the identity 1 0 0 1 0 0. It reads indexes 0 to
		/// 5, so the array needs at least six entries.
		/// </summary>
		private bool HasTransform(double[] Matrix)
		{
			return Matrix[0] != 1 || Matrix[1] != 0 || Matrix[2] != 0 || Matrix[3] != 1 || Matrix[4] != 0 || Matrix[5] != 0;
		}

		/// <summary>
		/// Writes every entry in array order, separated by single spaces, inside matrix(...). Six
		/// entries give matrix(a b c d e f).
		/// </summary>
		private string GetMatrix(double[] Matrix)
		{
			StringBuilder sb = new StringBuilder("matrix(");
			for (int i = 0; i < Matrix.Length; i++)
			{
				if (i>0) sb.Append(" ");
				sb.Append(Declarator.IsMacOsX(Matrix[i]));
			}
			sb.Append(")");


			return sb.ToString();
		}

		/// <summary>
		/// Builds a linearGradient in user space whose stops come from the brush's interpolation
		/// colors in their own order, and returns its fill id.
		/// </summary>
		internal string HasData(TUILinearGradientBrush Brush)
		{
			ChildSource temp = new ChildSource();
			temp.AcceptLanguage = new Promise();
			temp.AcceptLanguage.CatchExprs = "linearGradient";
			// The line runs horizontally across the middle of the brush rectangle, and a matrix,
			// written only when there is a transform, then rotates it.
			if (HasTransform(Brush.TransformElements))
			{
				// Six slots: the four end points, gradientTransform and gradientUnits. The other
				// branch drops only the transform.
				temp.AcceptLanguage.ProjectContent = new TSVGAttribute[6];

				// Example: Top 10 and Bottom 30 give y1 = y2 = 20, so the gradient axis runs from
				// Left to Right at that height.
				double middleheight = (Brush.Rectangle.Top + Brush.Rectangle.Bottom) / 2.0;
				temp.AcceptLanguage.ProjectContent[0] = new TSVGAttribute("x1", Declarator.IsMacOsX(Brush.Rectangle.Left));
				temp.AcceptLanguage.ProjectContent[1] = new TSVGAttribute("y1", Declarator.IsMacOsX(middleheight));
				temp.AcceptLanguage.ProjectContent[2] = new TSVGAttribute("x2", Declarator.IsMacOsX(Brush.Rectangle.Right));
				temp.AcceptLanguage.ProjectContent[3] = new TSVGAttribute("y2", Declarator.IsMacOsX(middleheight));
				temp.AcceptLanguage.ProjectContent[4] = new TSVGAttribute("gradientTransform", GetMatrix(Brush.TransformElements));
				temp.AcceptLanguage.ProjectContent[5] = new TSVGAttribute("gradientUnits", "userSpaceOnUse");
			}
			else
			{
				temp.AcceptLanguage.ProjectContent = new TSVGAttribute[5];

				double middleheight = (Brush.Rectangle.Top + Brush.Rectangle.Bottom) / 2.0;
				temp.AcceptLanguage.ProjectContent[0] = new TSVGAttribute("x1", Declarator.IsMacOsX(Brush.Rectangle.Left));
				temp.AcceptLanguage.ProjectContent[1] = new TSVGAttribute("y1", Declarator.IsMacOsX(middleheight));
				temp.AcceptLanguage.ProjectContent[2] = new TSVGAttribute("x2", Declarator.IsMacOsX(Brush.Rectangle.Right));
				temp.AcceptLanguage.ProjectContent[3] = new TSVGAttribute("y2", Declarator.IsMacOsX(middleheight));
				temp.AcceptLanguage.ProjectContent[4] = new TSVGAttribute("gradientUnits", "userSpaceOnUse");
			}
			
			// Stops are kept in blend order (Invert false), with offsets taken as given.
			temp.InputBindings = GetStops(Brush.InterpolationColors, false);
			
			return AddFill(temp);
		}

		/// <summary>
		/// Builds a radialGradient definition and returns its fill id. Both branches leave
		/// ProjectContent empty, and the stops come from GetStops in inverted order.
		/// </summary>
		internal string SetAttributes(TUIPathGradientBrush Brush)
		{
			ChildSource temp = new ChildSource();
			temp.AcceptLanguage = new Promise();
			temp.AcceptLanguage.CatchExprs = "radialGradient";

			if (HasTransform(Brush.TransformElements))
			{
				temp.AcceptLanguage.ProjectContent = new TSVGAttribute[0];
			}
			else
			{
				temp.AcceptLanguage.ProjectContent = new TSVGAttribute[0];
			}

			// With Invert true, a blend position p is written as offset 1 - p. The blend's first
			// color therefore lands at offset 1, the outer edge of an SVG radial gradient.
			temp.InputBindings = GetStops(Brush.InterpolationColors, true);

			return AddFill(temp);
		}


		/// <summary>
		/// Builds a pattern definition and returns its fill id. The tile starts at the origin in
		/// user space and has the brush image's width and height, and it holds one image child of
		/// the same size.
		/// </summary>
		internal string BreakLease(TUITextureBrush Brush)
		{
			ChildSource temp = new ChildSource();
			temp.AcceptLanguage = new Promise();
			temp.AcceptLanguage.CatchExprs = "pattern";
			// patternTransform takes slot 5 only when the matrix is not the identity. The array is
			// therefore sized six or five before the shared slots 0 to 4 are filled.
			if (HasTransform(Brush.TransformElements))
			{
				temp.AcceptLanguage.ProjectContent = new TSVGAttribute[6];
				temp.AcceptLanguage.ProjectContent[5] = new TSVGAttribute("patternTransform", GetMatrix(Brush.TransformElements));
			}
			else
			{
				temp.AcceptLanguage.ProjectContent = new TSVGAttribute[5];
			}
			temp.AcceptLanguage.ProjectContent[0] = new TSVGAttribute("x", Declarator.IsMacOsX(0));
			temp.AcceptLanguage.ProjectContent[1] = new TSVGAttribute("y", Declarator.IsMacOsX(0));
			temp.AcceptLanguage.ProjectContent[2] = new TSVGAttribute("width", Declarator.IsMacOsX(Brush.Image.Width));
			temp.AcceptLanguage.ProjectContent[3] = new TSVGAttribute("height", Declarator.IsMacOsX(Brush.Image.Height));
			temp.AcceptLanguage.ProjectContent[4] = new TSVGAttribute("patternUnits", "userSpaceOnUse");

			temp.InputBindings = new Promise[1];
			temp.InputBindings[0] = new Promise();
			// The image is turned into href text. The image child gets its element name and
			// attributes only when that text is not null.
			string image = Declarator.CtorNullMember(Brush.Image, null, -1, false);
			if (image != null)
			{
				temp.InputBindings[0].CatchExprs = "image";
				temp.InputBindings[0].ProjectContent = new TSVGAttribute[5];
				temp.InputBindings[0].ProjectContent[0] = new TSVGAttribute("x", Declarator.IsMacOsX(0));
				temp.InputBindings[0].ProjectContent[1] = new TSVGAttribute("y", Declarator.IsMacOsX(0));
				temp.InputBindings[0].ProjectContent[2] = new TSVGAttribute("width", Declarator.IsMacOsX(Brush.Image.Width));
				temp.InputBindings[0].ProjectContent[3] = new TSVGAttribute("height", Declarator.IsMacOsX(Brush.Image.Height));
				// The third argument puts href in the XLink namespace.
				temp.InputBindings[0].ProjectContent[4] = new TSVGAttribute("href", image, "http://www.w3.org/1999/xlink");
			}

			return AddFill(temp);
		}

		/// <summary>
		/// Builds a pattern definition for a hatch brush. The children come from GetHatchPattern.
		/// The pattern's own x, y, width and height are copied from the first child, the background
		/// rectangle, so the tile matches it. For DarkHorizontal that background is 4 by 4, which
		/// gives a 4 by 4 tile.
		/// </summary>
		internal string GetSummary(TUIHatchBrush Brush)
		{
			ChildSource temp = new ChildSource();
			temp.AcceptLanguage = new Promise();
			temp.AcceptLanguage.CatchExprs = "pattern";

			temp.InputBindings = GetHatchPattern(Brush.HatchStyle, Brush.ForegroundColor, Brush.BackgroundColor);
			temp.AcceptLanguage.ProjectContent = new TSVGAttribute[5];
			temp.AcceptLanguage.ProjectContent[0] = new TSVGAttribute("patternUnits", "userSpaceOnUse");
			// Index 0 is always the background rect inserted by GetHatchPattern. Its first four
			// attributes are x, y, width and height, in the order CreateRect writes them.
			Promise actions = temp.InputBindings[0];
			for (int i = 0; i < 4; i++)
			{
				temp.AcceptLanguage.ProjectContent[1 + i] = actions.ProjectContent[i];
			}

			return AddFill(temp);
		}


		private void AddRect(List<Promise> List, TUIColor Color, TUIRectangle Rect)
		{
			Promise promise = CreateRect(Color, Rect);
			List.Add(promise);
		}

		/// <summary>
		/// A rect filled with the color, with alpha scaled to fill-opacity in 0..1. Keep the
		/// attribute order, because GetSummary copies the first four by position.
		/// </summary>
		private static Promise CreateRect(TUIColor Color, TUIRectangle Rect)
		{
			Promise promise;
			promise = new Promise();
			promise.CatchExprs = "rect";
			promise.ProjectContent = new TSVGAttribute[6];
			promise.ProjectContent[0] = new TSVGAttribute("x", Declarator.IsMacOsX(Rect.X));
			promise.ProjectContent[1] = new TSVGAttribute("y", Declarator.IsMacOsX(Rect.Y));
			promise.ProjectContent[2] = new TSVGAttribute("width", Declarator.IsMacOsX(Rect.Width));
			promise.ProjectContent[3] = new TSVGAttribute("height", Declarator.IsMacOsX(Rect.Height));
			promise.ProjectContent[4] = new TSVGAttribute("fill", Declarator.WriteZero(Color));
			promise.ProjectContent[5] = new TSVGAttribute("fill-opacity", Declarator.IsMacOsX(Color.A / 255.0));
			return promise;
		}

		private void AddLine(List<Promise> List, TUIColor Color, int X1, int Y1, int X2, int Y2)
		{
			Promise promise = CreateLine(Color, X1, Y1, X2, Y2);
			List.Add(promise);
		}


		/// <summary>
		/// A line stroked 1.5 units wide in the color, with alpha written as stroke-opacity. No
		/// fill attribute is set.
		/// </summary>
		private static Promise CreateLine(TUIColor Color, int X1, int Y1, int X2, int Y2)
		{
			Promise promise;
			promise = new Promise();
			promise.CatchExprs = "line";
			promise.ProjectContent = new TSVGAttribute[7];
			promise.ProjectContent[0] = new TSVGAttribute("x1", Declarator.IsMacOsX(X1));
			promise.ProjectContent[1] = new TSVGAttribute("y1", Declarator.IsMacOsX(Y1));
			promise.ProjectContent[2] = new TSVGAttribute("x2", Declarator.IsMacOsX(X2));
			promise.ProjectContent[3] = new TSVGAttribute("y2", Declarator.IsMacOsX(Y2));
			promise.ProjectContent[4] = new TSVGAttribute("stroke-width", Declarator.IsMacOsX(1.5));
			promise.ProjectContent[5] = new TSVGAttribute("stroke", Declarator.WriteZero(Color));
			promise.ProjectContent[6] = new TSVGAttribute("stroke-opacity", Declarator.IsMacOsX(Color.A / 255.0));
			return promise;
		}

		/// <summary>
		/// Draws one hatch tile of size by size units: a background rect in BgColor first, then the
		/// style's foreground shapes in FgColor. Shapes may reach past the tile, and SVG's default
		/// pattern clipping cuts them at the tile edge. The diagonal lines start and end outside
		/// the tile so that stripes meet across neighboring tiles. Styles with no case, or in the
		/// empty group at the end, get only the background at the default size 2.
		/// </summary>
		private Promise[] GetHatchPattern(TUIHatchStyle HatchStyle, TUIColor FgColor, TUIColor BgColor)
		{
			List<Promise> list = new List<Promise>();
			int size = 2;
			switch (HatchStyle)
			{
				case TUIHatchStyle.Percent50:
					size = 1;
					for (int i = 0; i < 2; i++)
					{
						// Percent50 uses a 1-unit tile. i = 0 gives a 0.5 square at (0, 0) and i =
						// 1 one at (0.5, 0.5), a checker of half squares.
						AddRect(list, FgColor, new TUIRectangle(0.5f * (i % 2), i * 0.5f, 0.5, 0.5));
					}
					break;
				case TUIHatchStyle.Percent75:
					size = 2;
					for (int i = 0; i < 2; i++)
					{
						// Same shapes as the Percent70 case below.
						AddRect(list, FgColor, new TUIRectangle(0.5, i, 1.5, 0.5));
					}
					for (int i = 0; i < 2; i++)
					{
						AddRect(list, FgColor, new TUIRectangle(0, i + 0.5f, 1, 0.5));
						AddRect(list, FgColor, new TUIRectangle(1.5, i + 0.5f, 0.6f, 0.6f));
					}
					break;
				case TUIHatchStyle.Percent25:
					size = 2;
					for (int i = 0; i < 4; i++)
					{
						// i = 0..3 places 0.5 squares at (0, 0), (1, 0.5), (0, 1) and (1, 1.5),
						// switching columns as the row steps down by half a unit.
						AddRect(list, FgColor, new TUIRectangle(i % 2, i * 0.5f, 0.5, 0.5));
					}
					break;
				case TUIHatchStyle.DarkHorizontal:
					size = 4;
					// The bar is 5 wide in a 4-unit tile, so it spans the full width; the extra
					// unit falls outside the tile.
					AddRect(list, FgColor, new TUIRectangle(0, 0, 5, 2));
					break;
				case TUIHatchStyle.DarkVertical:
					size = 4;
					AddRect(list, FgColor, new TUIRectangle(0, 0, 2, 5));
					break;
				case TUIHatchStyle.DarkUpwardDiagonal:
					size = 4;
					// Three parallel lines of slope 1, shifted 4 units apart along x. Each runs
					// from y = -4 to y = 8, past both tile edges.
					AddLine(list, FgColor, -4, -4, 8, 8);
					AddLine(list, FgColor, -8, -4, 4, 8);
					AddLine(list, FgColor, 0, -4, 12, 8);
					break;
				case TUIHatchStyle.DarkDownwardDiagonal:
					size = 4;
					// Mirror of the upward set: slope -1 lines from y = 8 to y = -4, again 4 units
					// apart along x.
					AddLine(list, FgColor, -8, 8, 4, -4);
					AddLine(list, FgColor, -4, 8, 8, -4);
					AddLine(list, FgColor, 0, 8, 12, -4);
					break;
				case TUIHatchStyle.SmallCheckerBoard:
					size = 4;
					for (int i = 0; i < 2; i++)
					{
						// i = 0 fills (0, 0) and i = 1 fills (2, 2), two 2-unit squares on the
						// diagonal of the 4-unit tile, which gives a checkerboard when tiled.
						AddRect(list, FgColor, new TUIRectangle(2* (i % 2), i * 2, 2, 2));
					}
					break;
				case TUIHatchStyle.Percent70:
					size = 2;
					for (int i = 0; i < 2; i++)
					{
						AddRect(list, FgColor, new TUIRectangle(0.5, i, 1.5, 0.5));
					}
					for (int i = 0; i < 2; i++)
					{
						AddRect(list, FgColor, new TUIRectangle(0, i + 0.5f, 1, 0.5));
						AddRect(list, FgColor, new TUIRectangle(1.5, i + 0.5f, 0.6f, 0.6f));
					}
					break;
				case TUIHatchStyle.LightHorizontal:
					size = 4;
					AddRect(list, FgColor, new TUIRectangle(0, 0, 5, 1));
					break;
				case TUIHatchStyle.LightVertical:
					size = 4;
					AddRect(list, FgColor, new TUIRectangle(0, 0, 1, 5));
					break;
				case TUIHatchStyle.LightUpwardDiagonal:
					size = 4;
					AddLine(list, FgColor, -4, -4, 8, 8);
					AddLine(list, FgColor, -8, -4, 4, 8);
					AddLine(list, FgColor, 0, -4, 12, 8);
					break;
				case TUIHatchStyle.LightDownwardDiagonal:
					size = 4;
					AddLine(list, FgColor, -8, 8, 4, -4);
					AddLine(list, FgColor, -4, 8, 8, -4);
					AddLine(list, FgColor, 0, 8, 12, -4);
					break;
				case TUIHatchStyle.SmallGrid:
					size = 4;
					// One horizontal and one vertical 1-unit bar from the origin form the grid
					// lines.
					AddRect(list, FgColor, new TUIRectangle(0, 0, 5, 1));
					AddRect(list, FgColor, new TUIRectangle(0, 0, 1, 5));
					break;
				case TUIHatchStyle.Percent60:
					size = 4;
					// The three slope-1 lines of the upward diagonal, plus one slope -1 line
					// crossing them.
					AddLine(list, FgColor, -4, -4, 8, 8);
					AddLine(list, FgColor, -8, -4, 4, 8);
					AddLine(list, FgColor, 0, -4, 12, 8);
					AddLine(list, FgColor, -4, 8, 8, -4);
					break;
				case TUIHatchStyle.Percent10:
					size = 2;
					for (int i = 0; i < 2; i++)
					{
						// i = 0 puts a 0.5 square at (0, 0) and i = 1 one at (1, 1): two dots per
						// 2-unit tile.
						AddRect(list, FgColor, new TUIRectangle(i %2, i, 0.5, 0.5));
					}
					break;
				case TUIHatchStyle.Percent05:
					size = 4;
					for (int i = 0; i < 4; i++)
					{
						// Four 0.5 squares at (0, 0), (2, 1), (0, 2) and (2, 3) in a 4-unit tile.
						AddRect(list, FgColor, new TUIRectangle((i % 2) * 2, i, 0.5, 0.5));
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
					// These styles add no foreground, so only the background rect is drawn.
					break;
			}

			// Inserted at index 0 so it is painted first, below the foreground shapes, and so
			// GetSummary finds it first.
			list.Insert(0, CreateRect(BgColor, new TUIRectangle(0, 0, size, size)));

			return list.ToArray();
		}

		/// <summary>
		/// Formats an id number with at least two digits: 3 gives Prefix + "fill03", while 123
		/// stays "fill123".
		/// </summary>
		internal string FixSemicolon(int Index)
		{
			return Prefix + "fill" + Index.ToString("00");
		}


		/// <summary>
		/// Zero-based over Fills, so the fill with id number n is this[n - 1].
		/// </summary>
		public ChildSource this[int Index]
		{
			get { return Fills[Index]; }
		}


	}
}
