/*
 * Turns gradient, texture and hatch brushes into SVG fill definitions (linearGradient,
 * radialGradient or pattern) and returns a name for each. Each of the four brush methods builds a
 * VDirTool with a head element in EventId0 and its children in MdHasSecurity, then passes it to
 * RegisterFill. RegisterFill reuses the id of a fill already in FillIndex, or else appends the
 * fill to Fills. Ids count from 1 and become Prefix plus "fill" plus at least two digits, while
 * the indexer reads Fills from 0, so id n is this[n - 1].
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class GlowEffect
	{
		/// <summary>
		/// A null prefix is stored as empty, so names then begin directly with "fill".
		/// </summary>
		private readonly string Prefix;
		/// <summary>
		/// Maps a fill to its 1-based id; whether two fills count as the same depends on VDirTool's
		/// equality and hash code.
		/// </summary>
		private readonly Dictionary<VDirTool, int> FillIndex = new Dictionary<VDirTool, int>();
		private readonly List<VDirTool> Fills = new List<VDirTool>();

		internal GlowEffect(string BindName)
		{
			if (BindName == null) { Prefix = ""; return; }
			Prefix = BindName;
		}

		/// <summary>
		/// Number of distinct fills registered, which is also the highest id handed out so far.
		/// </summary>
		public int BoundType
		{
			get { return Fills.Count; }
		}

        private string RegisterFill(VDirTool fill)
		{
			int existing;
            // A match returns the old id, so a repeated fill is defined and named only once.
            if (FillIndex.TryGetValue(fill, out existing)) return CommitAll(existing);
			Fills.Add(fill);
			// The id is stored after Add, so the first fill gets 1 and the count doubles as the
			// id.
			FillIndex[fill] = Fills.Count;
			return CommitAll(Fills.Count);
		}

        /// <summary>
        /// Builds one "stop" element per blend entry with offset, color and opacity (alpha / 255,
        /// so A = 128 gives about 0.502); an empty blend gives an empty array. With reverse set,
        /// each position p becomes 1 - p and the entries are written from the end, so positions 0,
        /// 0.3, 1 become offsets 0, 0.7, 1 in that order, and ascending input stays ascending.
        /// </summary>
        private ResolveContext[] CreateStops(TUIColorBlend blend, bool reverse)
		{
			ResolveContext[] stops = new ResolveContext[blend.Count];
			for (int i = 0; i < stops.Length; i++)
			{
				int index = reverse ? stops.Length - i - 1 : i;
				stops[index] = new ResolveContext();
				stops[index].FaultedReason = "stop";
				stops[index].ExitCode = new TSVGFillAttribute[3];
				double offset = reverse ? 1d - blend[i].Position : blend[i].Position;
				stops[index].ExitCode[0] = new TSVGFillAttribute(BlowUpModule.PutRequest, offset);
				stops[index].ExitCode[1] = new TSVGFillAttribute(BlowUpModule.DownFilename, blend[i].Color);
				stops[index].ExitCode[2] = new TSVGFillAttribute(BlowUpModule.StackTraces, blend[i].Color.A / 255d);
			}
			return stops;
		}

		/// <summary>
		/// True unless the six values are exactly the identity 1 0 0 1 0 0; indices 0 to 5 are
		/// read, so a shorter array throws IndexOutOfRangeException.
		/// </summary>
		private bool HasTransform(double[] matrix)
		{
			return matrix[0] != 1 || matrix[1] != 0 || matrix[2] != 0 || matrix[3] != 1 || matrix[4] != 0 || matrix[5] != 0;
		}

		/// <summary>
		/// Writes every element, space separated, inside "matrix(" and ")", each value formatted
		/// through RejectOrder.LastOrDefault.
		/// </summary>
		private string MatrixToString(double[] matrix)
		{
			StringBuilder sb = new StringBuilder("matrix(");
			for (int i = 0; i < matrix.Length; i++)
			{
				if (i > 0) sb.Append(' ');
				sb.Append(RejectOrder.LastOrDefault(matrix[i]));
			}
			sb.Append(')');
			return sb.ToString();
		}


		/// <summary>
		/// The gradient runs horizontally from the left to the right edge at the rectangle's
		/// vertical center. It uses user-space units so that a transform matrix applies to those
		/// coordinates.
		/// </summary>
		internal string AssertMapCore(TUILinearGradientBrush IsSecure)
		{
			VDirTool fill;
			fill = new VDirTool();
			fill.EventId0 = new ResolveContext();
			fill.EventId0.FaultedReason = "linearGradient";

			// Both branches write the same four coordinates; with a transform the matrix takes
			// slot 4 and the units move to slot 5. For example, Top 10 and Bottom 30 put both line
			// ends at y 20.
			if (HasTransform(IsSecure.TransformElements))
			{
				fill.EventId0.ExitCode = new TSVGFillAttribute[6];
				double centerY = (IsSecure.Rectangle.Top + IsSecure.Rectangle.Bottom) / 2;
				fill.EventId0.ExitCode[0] = new TSVGFillAttribute(BlowUpModule.BufferStream, IsSecure.Rectangle.Left);
				fill.EventId0.ExitCode[1] = new TSVGFillAttribute(BlowUpModule.CsrfHookName, centerY);
				fill.EventId0.ExitCode[2] = new TSVGFillAttribute(BlowUpModule.ItemsRemoved, IsSecure.Rectangle.Right);
				fill.EventId0.ExitCode[3] = new TSVGFillAttribute(BlowUpModule.MinPageSize, centerY);
				fill.EventId0.ExitCode[4] = new TSVGFillAttribute(BlowUpModule.NewElements, MatrixToString(IsSecure.TransformElements));
				fill.EventId0.ExitCode[5] = new TSVGFillAttribute(BlowUpModule.File4, "userSpaceOnUse");
			}
			else
			{
				fill.EventId0.ExitCode = new TSVGFillAttribute[5];
				double centerY = (IsSecure.Rectangle.Top + IsSecure.Rectangle.Bottom) / 2;
				fill.EventId0.ExitCode[0] = new TSVGFillAttribute(BlowUpModule.BufferStream, IsSecure.Rectangle.Left);
				fill.EventId0.ExitCode[1] = new TSVGFillAttribute(BlowUpModule.CsrfHookName, centerY);
				fill.EventId0.ExitCode[2] = new TSVGFillAttribute(BlowUpModule.ItemsRemoved, IsSecure.Rectangle.Right);
				fill.EventId0.ExitCode[3] = new TSVGFillAttribute(BlowUpModule.MinPageSize, centerY);
				fill.EventId0.ExitCode[4] = new TSVGFillAttribute(BlowUpModule.File4, "userSpaceOnUse");
			}

            fill.MdHasSecurity = CreateStops(IsSecure.InterpolationColors, false);

			return RegisterFill(fill);
		}

        internal string AddHtml(TUIPathGradientBrush LineEnd)
		{
            VDirTool fill;
            fill = new VDirTool();
            fill.EventId0 = new ResolveContext();
            fill.EventId0.FaultedReason = "radialGradient";
			// The matrix goes in the last slot so the units, center and radius keep slots 0 to 3
			// in both branches.
			if (HasTransform(LineEnd.TransformElements))
			{
                fill.EventId0.ExitCode = new TSVGFillAttribute[5];
                fill.EventId0.ExitCode[4] = new TSVGFillAttribute(BlowUpModule.NewElements, MatrixToString(LineEnd.TransformElements));
			}
			else
			{
                fill.EventId0.ExitCode = new TSVGFillAttribute[4];
			}

            fill.EventId0.ExitCode[0] = new TSVGFillAttribute(BlowUpModule.File4, "userSpaceOnUse");
            // The center comes straight from CenterPoint, not from the middle of the rectangle, so
            // an off-center point moves the circle.
            fill.EventId0.ExitCode[1] = new TSVGFillAttribute(BlowUpModule.MessageType, LineEnd.CenterPoint.X);
            fill.EventId0.ExitCode[2] = new TSVGFillAttribute(BlowUpModule.CurrentOffset, LineEnd.CenterPoint.Y);
			double radius = GetRadius(LineEnd);
            fill.EventId0.ExitCode[3] = new TSVGFillAttribute(BlowUpModule.HandlerAMock, radius);

            // Reversed so that blend position 0 lands at offset 1, which SVG draws on the circle's
            // edge.
            fill.MdHasSecurity = CreateStops(LineEnd.InterpolationColors, true);

			return RegisterFill(fill);
		}

		/// <summary>
		/// Distance from CenterPoint to the farthest corner of the rectangle: per axis, half the
		/// size plus how far CenterPoint sits from the middle. For a rectangle at 0,0 sized 100 by
		/// 50 with CenterPoint (70, 25): dx = 50 + 20 = 70, dy = 25, radius = sqrt(5525) ≈ 74.3,
		/// the distance to corner (0, 0).
		/// </summary>
		private static double GetRadius(TUIPathGradientBrush brush)
		{
			TUIRectangle rect = brush.Rectangle;
			TPointF center = new TPointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
			double dx = rect.Width / 2 + Math.Abs(center.X - brush.CenterPoint.X);
			double dy = rect.Height / 2 + Math.Abs(center.Y - brush.CenterPoint.Y);

			return Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
		}

		internal string HasErrors(TUITextureBrush Milestone)
		{
            VDirTool fill;
            fill = new VDirTool();
            fill.EventId0 = new ResolveContext();
            fill.EventId0.FaultedReason = "pattern";
			// Unlike the radial builder, the transform goes in slot 5, after the five fixed
			// attributes.
			if (HasTransform(Milestone.TransformElements))
			{
                fill.EventId0.ExitCode = new TSVGFillAttribute[6];
                fill.EventId0.ExitCode[5] = new TSVGFillAttribute(BlowUpModule.CharSetUnicode, MatrixToString(Milestone.TransformElements));
			}
			else
			{
                fill.EventId0.ExitCode = new TSVGFillAttribute[5];
			}

            // The tile starts at 0,0 and is exactly the image's size, so copies of the image
            // repeat edge to edge.
            fill.EventId0.ExitCode[0] = new TSVGFillAttribute(BlowUpModule.InlineTok, 0d);
            fill.EventId0.ExitCode[1] = new TSVGFillAttribute(BlowUpModule.InnerFactory, 0d);
            fill.EventId0.ExitCode[2] = new TSVGFillAttribute(BlowUpModule.DocsList, Milestone.Image.Width);
            fill.EventId0.ExitCode[3] = new TSVGFillAttribute(BlowUpModule.SomeProp, Milestone.Image.Height);
            fill.EventId0.ExitCode[4] = new TSVGFillAttribute(BlowUpModule.TabControl1, "userSpaceOnUse");

            fill.MdHasSecurity = new ResolveContext[1];
            fill.MdHasSecurity[0] = new ResolveContext();
			// The image content as a string from RejectOrder.TypeListEquals; when it is null, the
			// single child stays a bare ResolveContext with no name or attributes set here.
			string imageData = RejectOrder.TypeListEquals(false, Milestone.Image, null, -1, false);
			if (imageData != null)
			{
                fill.MdHasSecurity[0].FaultedReason = "image";
                fill.MdHasSecurity[0].ExitCode = new TSVGFillAttribute[5];
                fill.MdHasSecurity[0].ExitCode[0] = new TSVGFillAttribute(BlowUpModule.InlineTok, 0d);
                fill.MdHasSecurity[0].ExitCode[1] = new TSVGFillAttribute(BlowUpModule.InnerFactory, 0d);
                fill.MdHasSecurity[0].ExitCode[2] = new TSVGFillAttribute(BlowUpModule.DocsList, Milestone.Image.Width);
                fill.MdHasSecurity[0].ExitCode[3] = new TSVGFillAttribute(BlowUpModule.SomeProp, Milestone.Image.Height);
                fill.MdHasSecurity[0].ExitCode[4] = new TSVGFillAttribute(BlowUpModule.TypeElement, imageData);
			}

			return RegisterFill(fill);
		}

		internal string VisitRuleSet(TUIHatchBrush BufferPool)
		{
            VDirTool fill;
            fill = new VDirTool();
            fill.EventId0 = new ResolveContext();
            fill.EventId0.FaultedReason = "pattern";

            // The children are built first because the pattern's own size is copied from them
            // below.
            fill.MdHasSecurity = CreateHatchElements(BufferPool.HatchStyle, BufferPool.ForegroundColor, BufferPool.BackgroundColor);
            fill.EventId0.ExitCode = new TSVGFillAttribute[5];
            fill.EventId0.ExitCode[0] = new TSVGFillAttribute(BlowUpModule.TabControl1, "userSpaceOnUse");
			// Slot 0 always holds the background rectangle inserted by CreateHatchElements. Its
			// first four attributes are x 0, y 0 and width and height equal to the scaled tile
			// size, and the same attribute objects become the pattern's slots 1 to 4.
			ResolveContext background = fill.MdHasSecurity[0];
			for (int i = 0; i < 4; i++)
			{
                fill.EventId0.ExitCode[1 + i] = background.ExitCode[i];
			}

			return RegisterFill(fill);
		}


        private void AddRect(List<ResolveContext> elements, TUIColor color, TUIRectangle rect)
		{
            ResolveContext element = CreateRect(color, rect);
            elements.Add(element);
		}

        /// <summary>
        /// A filled "rect" with the given position and size, color and opacity alpha / 255.
        /// </summary>
        private static ResolveContext CreateRect(TUIColor color, TUIRectangle rect)
		{
            ResolveContext element;
            element = new ResolveContext();
            element.FaultedReason = "rect";
            element.ExitCode = new TSVGFillAttribute[6];
            element.ExitCode[0] = new TSVGFillAttribute(BlowUpModule.InlineTok, rect.X);
            element.ExitCode[1] = new TSVGFillAttribute(BlowUpModule.InnerFactory, rect.Y);
            element.ExitCode[2] = new TSVGFillAttribute(BlowUpModule.DocsList, rect.Width);
            element.ExitCode[3] = new TSVGFillAttribute(BlowUpModule.SomeProp, rect.Height);
            element.ExitCode[4] = new TSVGFillAttribute(BlowUpModule.HttpClient, color);
            element.ExitCode[5] = new TSVGFillAttribute(BlowUpModule.IEnumerableOfT, color.A / 255d);
            return element;
		}


        private void AddLine(List<ResolveContext> elements, TUIColor color, double lineWidth, double x1, double y1, double x2, double y2)
		{
            ResolveContext element = CreateLine(color, lineWidth, x1, y1, x2, y2);
            elements.Add(element);
		}

        /// <summary>
        /// A stroked "line" from (x1, y1) to (x2, y2) with the given width, color and opacity alpha
        /// / 255.
        /// </summary>
        private static ResolveContext CreateLine(TUIColor color, double lineWidth, double x1, double y1, double x2, double y2)
		{
            ResolveContext element;
            element = new ResolveContext();
            element.FaultedReason = "line";
            element.ExitCode = new TSVGFillAttribute[7];
            element.ExitCode[0] = new TSVGFillAttribute(BlowUpModule.BufferStream, x1);
            element.ExitCode[1] = new TSVGFillAttribute(BlowUpModule.CsrfHookName, y1);
            element.ExitCode[2] = new TSVGFillAttribute(BlowUpModule.ItemsRemoved, x2);
            element.ExitCode[3] = new TSVGFillAttribute(BlowUpModule.MinPageSize, y2);
            element.ExitCode[4] = new TSVGFillAttribute(BlowUpModule.OrderIds, lineWidth);
            element.ExitCode[5] = new TSVGFillAttribute(BlowUpModule.DelegateEqual, color);
            element.ExitCode[6] = new TSVGFillAttribute(BlowUpModule.CommentRegEx, color.A / 255d);

            return element;
		}


        /// <summary>
        /// Returns the background rectangle followed by the foreground rectangles and lines from
        /// the hatch definition, all scaled into one tile.
        /// </summary>
        private ResolveContext[] CreateHatchElements(TUIHatchStyle style, TUIColor foreground, TUIColor background)
		{
            List<ResolveContext> elements = new List<ResolveContext>();

			TUIHatchDef hatch = TUIHatchFactory.GetHatch(style);

			// The factor applies to every coordinate and line width, so a MatrixSize of 8 gives a
			// 6.4 by 6.4 tile.
			double scale = 0.8;

			double size = hatch.MatrixSize * scale;
			for (int i = 0; i < hatch.Command.Length; i++)
			{
				TUIHatchCommand command = hatch.Command[i];
				switch (command.Action)
				{
					case TUIHatchAction.Rectangle: 
						// The y axis is flipped against the tile height: the top edge becomes
						// (MatrixSize - Y - Height) * scale, so MatrixSize 8, Y 2 and Height 1
						// give 4.0.
						AddRect(elements, foreground, new TUIRectangle(command.Rect.X * scale, (hatch.MatrixSize - command.Rect.Y - command.Rect.Height) * scale, command.Rect.Width * scale, command.Rect.Height * scale));
						break;

					case TUIHatchAction.Line: 
						// For lines, Rect holds two endpoints rather than a size: Left, Top is the
						// start and Width, Height the end, with both y values flipped as
						// MatrixSize - y before scaling. Actions other than Rectangle and Line add
						// nothing.
						AddLine(elements, foreground, command.LineWidth * scale, command.Rect.Left * scale, (hatch.MatrixSize - command.Rect.Top) * scale, command.Rect.Width * scale, (hatch.MatrixSize - command.Rect.Height) * scale);
						break;
				}
			}

            // Added last but at index 0, so the background is painted first under the foreground
            // shapes and VisitRuleSet finds it in slot 0.
            elements.Insert(0, CreateRect(background, new TUIRectangle(0, 0, size, size)));
            return elements.ToArray();
		}

        /// <summary>
        /// The "00" format pads to at least two digits: 3 gives "fill03" and 120 gives "fill120".
        /// </summary>
        internal string CommitAll(int NumericValue)
		{
            return Prefix + "fill" + NumericValue.ToString("00");
		}

        /// <summary>
        /// Zero-based, while ids start at 1.
        /// </summary>
        public VDirTool this[int Venues]
		{
            get { return Fills[Venues]; }
		}
	}

}
