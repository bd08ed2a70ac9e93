/*
 * Turns a shape's stored drawing properties into render pens and brushes, resolving both packed
 * legacy option colors and newer fill-style objects into concrete colors. An instance captures the
 * canvas, workbook, shape properties, shape info, coordinates and zoom, and its instance methods
 * only forward those fields to static builders. Brushes flow from CheckXMLState to AddOnce for
 * solid color, CleanUp for shaded gradients, DoRegistration for image fills, or ReadAllTags for
 * fill-style objects, while pens come from IsAjaxRequest. Colors resolve through FireChanged,
 * NavigatorDone and DummySchema, and DummySchema can recurse into other color options of the same
 * shape, with a depth limit of 20. Gradient stops are built by AddIssue or TestJobBuilder and may
 * then be expanded into dense stop lists by GetConfigFile and TestUpdateMany.
 */
using System;
using System.IO;
using FlexCel.Core;


#pragma warning disable 1591

namespace FlexCel.Render
{
	/// <summary>
	/// Do not use.
	/// </summary>
	internal class CSharp779
	{
		/// <summary>
		/// Canvas stored by the constructor; SendAssertion hands it to CheckXMLState, where image
		/// and fill-style brushes read its current matrix.
		/// </summary>
		[FlexCel.Core.Borrower]
		public FlexCel.Core.IFlxGraphics TheParent;
		/// <summary>
		/// Workbook stored by the constructor; the static builders read its palette and its
		/// PrintBlackAndWhite flag from it.
		/// </summary>
		[FlexCel.Core.Borrower]
		public FlexCel.Core.ExcelFile LazyLoading;
		/// <summary>
		/// Shape properties stored by the constructor; the options, fill, line and effects read by
		/// the pen and brush builders come from here.
		/// </summary>
		[FlexCel.Core.Borrower]
		public FlexCel.Core.TShapeProperties ModifyRoutes;
		/// <summary>
		/// Shape info stored by the constructor; its RaiseEvent value, compared with
		/// MyController.JsonTemplate, chooses between full option handling and the shadow-color
		/// path.
		/// </summary>
		[FlexCel.Core.Borrower]
		public Backreference RandomBytes;
		/// <summary>
		/// Coordinates stored by the constructor; brushes built through SendAssertion use them as
		/// the fill rectangle.
		/// </summary>
		public FlexCel.Core.TUIRectangle CbAssemblyInfo;
		/// <summary>
		/// Set only from originalCoords in the constructor and readonly after that, unlike
		/// CbAssemblyInfo, which callers may replace.
		/// </summary>
		public readonly FlexCel.Core.TUIRectangle Converter;
		public FlexCel.Core.TClippingStyle Mismatch;
		/// <summary>
		/// Zoom stored by the constructor; pen widths and texture scales built by the instance
		/// methods are multiplied by it.
		/// </summary>
		public double ChildNode;
		public bool BooleanUpper;
		public bool TcpPortDefault;
		public bool SaveProperty;

		/// <summary>
		/// Copies each argument into the matching public field with no checks, so null arguments
		/// are not rejected here.
		/// </summary>
		public CSharp779(FlexCel.Core.IFlxGraphics canvas, FlexCel.Core.ExcelFile workbook, FlexCel.Core.TShapeProperties shapeProps, Backreference shapeInfo,
			FlexCel.Core.TUIRectangle coords, FlexCel.Core.TUIRectangle originalCoords, double zoom, FlexCel.Core.TClippingStyle clipping,
			bool booleanUpper, bool tcpPortDefault, bool saveProperty)
		{
			TheParent = canvas;
			LazyLoading = workbook;
			ModifyRoutes = shapeProps;
			RandomBytes = shapeInfo;
			CbAssemblyInfo = coords;
			Converter = originalCoords;
			ChildNode = zoom;
			Mismatch = clipping;
			BooleanUpper = booleanUpper;
			TcpPortDefault = tcpPortDefault;
			SaveProperty = saveProperty;
		}

		/// <summary>
		/// Pen with a line drawn by default: when the line flag option is absent, it counts as
		/// true.
		/// </summary>
		internal FlexCel.Core.TUIPen SetError()
		{
			return this.ExpectInt32(true);
		}

		/// <summary>
		/// Forwards the stored workbook, shape properties, shape info and zoom to IsAjaxRequest;
		/// the canvas and coordinates play no part in building the pen.
		/// </summary>
		internal FlexCel.Core.TUIPen ExpectInt32(bool hasLineByDefault)
		{
			return CSharp779.IsAjaxRequest(this.LazyLoading, this.ModifyRoutes, 
				this.RandomBytes, hasLineByDefault, this.ChildNode);
		}

		/// <summary>
		/// Plain pen from a color and width, with none of the shape's dash, arrow, cap or join
		/// settings applied.
		/// </summary>
		internal FlexCel.Core.TUIPen SetHeader(FlexCel.Core.TUIColor color, double width)
		{
			return TUIPen.Create(color, width);
		}

		/// <summary>
		/// Builds the outline pen for a shape, or returns null when the shape draws no line; the
		/// caller receives a pen that is disposed here only if a later step throws.
		/// </summary>
		internal static FlexCel.Core.TUIPen IsAjaxRequest(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TShapeProperties shapeProps, Backreference shapeInfo, 
			bool hasLineByDefault, double zoom)
		{
			// The default 0xFF000000, if used, has type byte 0xFF, whose bit 0x1 sends
			// NavigatorDone down the RGB branch with all channels 0, so it resolves to black.
			uint lineColor = (uint)shapeProps.ShapeOptions.SetScrollData(FlexCel.Core.TShapeOption.lineColor, 0xFF000000);

			// Only when RaiseEvent differs from JsonTemplate does a false line flag, defaulting to
			// hasLineByDefault, stop the pen; with JsonTemplate the line is kept regardless of
			// that option.
			if (shapeInfo.RaiseEvent != MyController.JsonTemplate && !shapeProps.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.fNoLineDrawDash, hasLineByDefault, 3))
			{
				return null;
			}
			// The default width 9525 divided by 12700 below gives 0.75, so at zoom 2 the pen is
			// 1.5 wide.
			double width = shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineWidth, 9525);

			bool isBlipFill;
			// Opacity 1 is passed, so the resolved line color keeps its own alpha.
			TUIColor lineFore = FireChanged(workbook, shapeProps, lineColor, 1, false, out isBlipFill, 0);
			if (shapeInfo.RaiseEvent != MyController.JsonTemplate && isBlipFill)
			{
				return null;
			}

			// Outside JsonTemplate the line color is replaced by the shadow-derived color from
			// IsBackspaceEol, and a fully transparent outer shadow, reported as isBlipFill, means
			// no pen.
			if (shapeInfo.RaiseEvent != MyController.JsonTemplate)
			{
				lineFore = IsBackspaceEol(workbook, shapeProps, shapeInfo, out isBlipFill);
				if (isBlipFill) { return null; }
			}

			// Black-and-white printing forces a black pen whatever color was resolved.
			FlexCel.Core.TUIPen tuiPen = FlexCel.Core.TUIPen.Create(workbook.PrintBlackAndWhite? Colors.Black: lineFore, width / 12700 * zoom);
			// A null pen from Create is passed straight back so that none of the setters below run
			// on it.
			if (tuiPen == null) {return tuiPen;}

			// The catch disposes the pen and rethrows, so a failing step does not leave the
			// created pen undisposed.
			try
			{
				FlexCel.Core.Reporting lineDashing = shapeProps.ShapeOptions[FlexCel.Core.TShapeOption.lineDashing];
				// Dashing applies only when the option entry exists and its FieldCount flag is
				// set; its IsDeleted value is read as a TLineDashing and mapped by SendError,
				// otherwise DashStyle stays as Create set it.
				if((lineDashing != null) && lineDashing.FieldCount)
				{
					tuiPen.DashStyle = SendError((FlexCel.Core.TLineDashing)((int)lineDashing.IsDeleted)); 
				}		

				tuiPen.Zoom100 = zoom;

				// Legacy arrow options, flat caps and round joins are the defaults; a ShapeLine
				// below overrides the caps, joins and both arrows, so these assignments must come
				// first.
				tuiPen.HeadArrow = ShowQuery(shapeProps);
				tuiPen.TailArrow = GetBaseMethod(shapeProps);
				tuiPen.LineCap = FlexCel.Core.TLineCap.Flat;
				tuiPen.LineJoin = FlexCel.Core.TLineJoin.Round;

				FlexCel.Core.TShapeLine shapeLine = shapeProps.ShapeLine;
	
				if (shapeLine != null)
				{	
					FlexCel.Core.TLineCap lineCap = shapeLine.GetCap(workbook);
					tuiPen.LineCap = lineCap;

					FlexCel.Core.TLineJoin lineJoin = shapeLine.GetJoin(workbook);
					tuiPen.LineJoin = lineJoin;

					// A missing LineStyle yields -1, and a LineStyle without MiterLim also ends at
					// -1 through the else branch, so both cases write the same limit.
					double? lineStyleMiterLim = shapeLine.LineStyle == null? -1: shapeLine.LineStyle.MiterLim;
					if (lineStyleMiterLim.HasValue)
					{						
						tuiPen.MiterLimit = lineStyleMiterLim.Value;
					}
					else
					{
						tuiPen.MiterLimit = -1;
					}

					// A ShapeLine without a head arrow clears the legacy arrow set above to None
					// instead of keeping it.
					FlexCel.Core.TLineArrow? headArrow = shapeLine.GetHeadArrow(workbook);
					if (headArrow.HasValue)
					{
						tuiPen.HeadArrow = headArrow.Value;							

					}
					else
					{
						tuiPen.HeadArrow = FlexCel.Core.TLineArrow.None;
					}

					// Tail arrow follows the same rule as the head: no value from the ShapeLine
					// means None.
					FlexCel.Core.TLineArrow? tailArrow = shapeLine.GetTailArrow(workbook);
					if (tailArrow.HasValue)
					{
						tuiPen.TailArrow = tailArrow.Value;							

					}
					else
					{
						tuiPen.TailArrow = FlexCel.Core.TLineArrow.None;
					}
				}

				return tuiPen;
			}
			catch
			{
				tuiPen.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Start arrowhead from the legacy options: the style is read with default 0, a style equal
		/// to None gives no arrow, and length and width default to 1, which ParseImport and
		/// TestOneInt32 map to Medium.
		/// </summary>
		private static FlexCel.Core.TLineArrow ShowQuery(FlexCel.Core.TShapeProperties shapeProps)
		{
			FlexCel.Core.TArrowStyle style = (FlexCel.Core.TArrowStyle)((int)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineStartArrowhead, 0));
			if (style != FlexCel.Core.TArrowStyle.None)
			{
				long len = shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineStartArrowLength, 1);
				long width = shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineStartArrowWidth, 1);
				return new FlexCel.Core.TLineArrow(style, ParseImport(len), TestOneInt32(width));
			}
			return FlexCel.Core.TLineArrow.None;
		}

		/// <summary>
		/// Same as ShowQuery but for the end of the line, reading the lineEnd options.
		/// </summary>
		private static FlexCel.Core.TLineArrow GetBaseMethod(FlexCel.Core.TShapeProperties shapeProps)
		{
			FlexCel.Core.TArrowStyle style = (FlexCel.Core.TArrowStyle)((int)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineEndArrowhead, 0));
			if (style != FlexCel.Core.TArrowStyle.None)
			{
				long len = shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineEndArrowLength, 1);
				long width = shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineEndArrowWidth, 1);
				return new FlexCel.Core.TLineArrow(style, ParseImport(len), TestOneInt32(width));
			}
			return FlexCel.Core.TLineArrow.None;
		}

		/// <summary>
		/// Codes 0, 1 and 2 give Small, Medium and Large; any other value, such as 5 or -1, falls
		/// back to Medium.
		/// </summary>
		private static FlexCel.Core.TArrowLen ParseImport(long value)
		{
			switch (value)
			{
				case 0:
					return FlexCel.Core.TArrowLen.Small;
				case 1:
					return FlexCel.Core.TArrowLen.Medium;
				case 2:
					return FlexCel.Core.TArrowLen.Large;
				default:
					return FlexCel.Core.TArrowLen.Medium;
			}
		}

		/// <summary>
		/// Same code table as ParseImport, applied to arrow width.
		/// </summary>
		private static FlexCel.Core.TArrowWidth TestOneInt32(long value)
		{
			switch (value)
			{
				case 0:
					return FlexCel.Core.TArrowWidth.Small;
				case 1:
					return FlexCel.Core.TArrowWidth.Medium;
				case 2:
					return FlexCel.Core.TArrowWidth.Large;
				default:
					return FlexCel.Core.TArrowWidth.Medium;
			}
		}

		/// <summary>
		/// Maps legacy dashing values onto the renderer's dash styles; DashSys and DotGEL both give
		/// SmallDash, DashDotDotSys and LongDashDotDotGEL both give LongDashDotDot, and any
		/// unlisted value draws Solid.
		/// </summary>
		public static FlexCel.Core.TUIDashStyle SendError(FlexCel.Core.TLineDashing dashing)
		{
			switch (dashing)
			{
				case FlexCel.Core.TLineDashing.DashDotDotSys:
					return FlexCel.Core.TUIDashStyle.LongDashDotDot;

				case FlexCel.Core.TLineDashing.DashDotSys:
				case FlexCel.Core.TLineDashing.DashDotGEL:
					return FlexCel.Core.TUIDashStyle.DashDot;

				case FlexCel.Core.TLineDashing.DashGEL:
					return FlexCel.Core.TUIDashStyle.Dash;

				case FlexCel.Core.TLineDashing.DashSys:
					return FlexCel.Core.TUIDashStyle.SmallDash;

				case FlexCel.Core.TLineDashing.DotGEL:
					return FlexCel.Core.TUIDashStyle.SmallDash;

				case FlexCel.Core.TLineDashing.DotSys:
					return FlexCel.Core.TUIDashStyle.Dot;

				case FlexCel.Core.TLineDashing.LongDashDotDotGEL:
					return FlexCel.Core.TUIDashStyle.LongDashDotDot;

				case FlexCel.Core.TLineDashing.LongDashDotGEL:
					return FlexCel.Core.TUIDashStyle.LongDashDot;

				case FlexCel.Core.TLineDashing.LongDashGEL:
					return FlexCel.Core.TUIDashStyle.LongDash;

				default:
					return FlexCel.Core.TUIDashStyle.Solid;
			}
		}

		/// <summary>
		/// Resolves a packed color, then applies opacity: below 1 the alpha becomes
		/// Math.Round(opacity * 255) over the resolved RGB, so 0.5 gives 127.5, rounded to even as
		/// 128; at 1 or more the resolved color keeps its own alpha.
		/// </summary>
		private static FlexCel.Core.TUIColor FireChanged(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TShapeProperties shapeProps,
			uint colorValue, double opacity, bool isFill, out bool isBlipFill, int depth)
		{
			FlexCel.Core.TUIColor c = NavigatorDone(workbook, shapeProps, colorValue, isFill, out isBlipFill, depth);

			if (opacity < 1)
			{
				return FlexCel.Core.TUIColor.FromArgb((int)Math.Round(opacity * 0xFF), (int)c.R, (int)c.G, (int)c.B);
			}
			else
			{
				return c;
			}
		}

		/// <summary>
		/// Decodes a packed 32-bit color whose top byte holds type flags, tested in the order 0x1,
		/// 0x8, 0x10; isBlipFill is set to false on every path through this method.
		/// </summary>
		private static FlexCel.Core.TUIColor NavigatorDone(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TShapeProperties shapeProps,
			uint colorValue, bool isFill, out bool isBlipFill, int depth)
		{
			isBlipFill = false;
			int type = (int)((colorValue & 0xff000000) >> 24);
			
			// The low byte is red, the next green and the third blue, so 0x010000FF is pure red;
			// because bit 0x1 is tested first, a type byte of 0x09 is read as RGB rather than as a
			// color map.
			if ((type & 0x1) != 0) //rgbtype
			{
				return FlexCel.Core.TUIColor.FromArgb((int)(colorValue & 0xff), (int)((colorValue & 0xff00) >> 8), (int)((colorValue & 0xff0000) >> 16));
			}
			else if ((type & 0x8) != 0) //Colormap type
			{	
				// Only the low 16 bits select the color map entry; fixed codes give named or
				// system colors and everything else is treated as a palette index.
				int colorMap = (int)(colorValue & 0xffff);
				switch (colorMap)
				{
					case 0x0:
						return FlexCel.Core.Colors.Black;
					case 0x1:
						return FlexCel.Core.Colors.White;
					case 0x2:
						return FlexCel.Core.Colors.Red;
					case 0x3:
						return FlexCel.Core.Colors.Lime;
					case 0x4:
						return FlexCel.Core.Colors.Blue;
					case 0x5:
						return FlexCel.Core.Colors.Yellow;
					case 0x6:
						return FlexCel.Core.Colors.Magenta;
					case 0x7:
						return FlexCel.Core.Colors.Cyan;
					case 0x40:
						return FlexCel.Core.TUISystemColors.WindowText;
					case 0x41:
						return FlexCel.Core.TUISystemColors.Window;
					case 0x49:
						return FlexCel.Core.Colors.Silver;
					case 0x4d:
						return FlexCel.Core.TUISystemColors.WindowText;
					case 0x4e:
						return FlexCel.Core.TUISystemColors.Window;
					case 0x4f:
						return FlexCel.Core.Colors.Black;
					case 0x50:
						return FlexCel.Core.TUISystemColors.Info;
					case 0x51:
						return FlexCel.Core.TUISystemColors.InfoText;
					case 32767:
						return FlexCel.Core.TUISystemColors.WindowText;
					default:
						colorMap -= 0x7; //palette indexes are stored with an offset of 7.
						
						// After the offset, code 0x0A reads palette entry 3; an index of 0 or
						// less, or past ColorPaletteCount, gives white for fills and black
						// otherwise.
						if (colorMap > 0 && colorMap <= workbook.ColorPaletteCount)
						{
							return (FlexCel.Core.TUIColor)workbook.GetColorPalette(colorMap);
						}
						else
						{							
							return isFill? FlexCel.Core.Colors.White: FlexCel.Core.Colors.Black;
						}
				}
			} 
			else if ((type & 0x10) != 0)//system color
			{
				// System colors go to DummySchema, which may recurse back into FireChanged with a
				// deeper depth.
				return DummySchema(workbook, shapeProps, colorValue, depth);
			}
			else
			{
				// A type byte with none of the tested flags is still read as RGB, so 0x00808080
				// gives gray 128.
				return FlexCel.Core.TUIColor.FromArgb((int)(colorValue & 0xff), (int)((colorValue & 0xff00) >> 8), (int)((colorValue & 0xff0000) >> 16));
			}
		}

		/// <summary>
		/// System color indexes 0 to 19 map to UI system colors; 20 and every other value give
		/// TUIColor.Empty.
		/// </summary>
		private static FlexCel.Core.TUIColor DefineBuilders(long systemColorIndex)
		{
			switch (systemColorIndex)
			{
				case 0:
					return FlexCel.Core.TUISystemColors.Control;

				case 1:
					return FlexCel.Core.TUISystemColors.WindowText;

				case 2:
					return FlexCel.Core.TUISystemColors.Menu;

				case 3:
					return FlexCel.Core.TUISystemColors.Highlight;

				case 4:
					return FlexCel.Core.TUISystemColors.HighlightText;

				case 5:
					return FlexCel.Core.TUISystemColors.ActiveCaptionText;

				case 6:
					return FlexCel.Core.TUISystemColors.ActiveCaption;

				case 7:
					return FlexCel.Core.TUISystemColors.ControlLight;

				case 8:
					return FlexCel.Core.TUISystemColors.ControlDark;

				case 9:
					return FlexCel.Core.TUISystemColors.ControlText;

				case 10:
					return FlexCel.Core.TUISystemColors.GrayText;

				case 11:
					return FlexCel.Core.TUISystemColors.InactiveCaption;

				case 12:
					return FlexCel.Core.TUISystemColors.InactiveCaptionText;

				case 13:
					return FlexCel.Core.TUISystemColors.Info;

				case 14:
					return FlexCel.Core.TUISystemColors.InfoText;

				case 15:
					return FlexCel.Core.TUISystemColors.MenuText;

				case 16:
					return FlexCel.Core.TUISystemColors.ScrollBar;

				case 17:
					return FlexCel.Core.TUISystemColors.Window;

				case 18:
					return FlexCel.Core.TUISystemColors.WindowFrame;

				case 19:
					return FlexCel.Core.TUISystemColors.ControlLightLight;

				case 20:
					return FlexCel.Core.TUIColor.Empty;

				default:
					return FlexCel.Core.TUIColor.Empty;
			}
		}

		/// <summary>
		/// Adds delta to one channel and clamps to 0..255, so 200 + 100 gives 255 and 50 - 80 gives
		/// 0.
		/// </summary>
		private static int CreateLines(int value, int delta)
		{
			int ret = value + delta;
			if (ret < 0) ret = 0;
			if (ret > 0xFF) ret = 0xFF;
			return ret;
		}

		/// <summary>
		/// Adds the same delta to R, G and B with clamping while keeping alpha; DummySchema uses it
		/// for its add and subtract modifiers.
		/// </summary>
		private static FlexCel.Core.TUIColor VisitOtherType(FlexCel.Core.TUIColor color, int delta)
		{
			return FlexCel.Core.TUIColor.FromArgb(color.A,
				CreateLines(color.R, delta),
				CreateLines(color.G, delta),
				CreateLines(color.B, delta));
		}

		/// <summary>
		/// Like VisitOtherType but with a separate delta per channel; DummySchema's 0x500 case
		/// passes the negated channels of the resolved color.
		/// </summary>
		private static FlexCel.Core.TUIColor GetInnermost(FlexCel.Core.TUIColor color, int deltaR, int deltaG, int deltaB)
		{
			return FlexCel.Core.TUIColor.FromArgb(color.A,
				CreateLines(color.R, deltaR),
				CreateLines(color.G, deltaG),
				CreateLines(color.B, deltaB));
		}

		/// <summary>
		/// Scales a channel by factor, truncates toward zero and clamps to 0..255, so 200 * 0.6
		/// gives 120.
		/// </summary>
		private static int GetException(int value, double factor)
		{
			int ret = (int)(value * factor);
			if (ret < 0) {return 0;}
			if (ret > 0xFF) {return 0xFF;}
			return ret;
		}

		/// <summary>
		/// Darkens by scaling each channel toward 0 while keeping alpha; factor 0.8 turns 200 into
		/// 160.
		/// </summary>
		private static FlexCel.Core.TUIColor OnMouseHover(FlexCel.Core.TUIColor color, double factor)
		{
			return FlexCel.Core.TUIColor.FromArgb(color.A,
				GetException(color.R, factor),
				GetException(color.G, factor),
				GetException(color.B, factor));
		}

		/// <summary>
		/// Lightens by scaling each channel's distance from 255: with factor 0.6 a channel of 0
		/// becomes 255 - 153 = 102, and 255 stays 255.
		/// </summary>
		private static FlexCel.Core.TUIColor SetCausedBy(FlexCel.Core.TUIColor color, double factor)
		{
			return FlexCel.Core.TUIColor.FromArgb(color.A,
				0xFF - GetException(0xff - color.R, factor),
				0xFF - GetException(0xff - color.G, factor),
				0xFF - GetException(0xff - color.B, factor));
		}

		/// <summary>
		/// Resolves a system-color value in stages: the low byte picks a base color or reuses
		/// another color option of the shape, bits 8 to 11 choose a modifier driven by Level, and
		/// bits 0x4000 and 0x2000 are applied last.
		/// </summary>
		private static FlexCel.Core.TUIColor DummySchema(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TShapeProperties shapeProps, 
			long colorValue, int depth)
		{
			// The depth check ends cycles such as a fill color that refers to the line color while
			// the line color refers back to the fill; beyond 20 nested calls the result is Empty.
			if (depth > 20) return FlexCel.Core.TUIColor.Empty;
			if (colorValue <= 20) return DefineBuilders(colorValue);
			FlexCel.Core.TUIColor c = FlexCel.Core.TUIColor.Empty;
			// Low bytes 0 to 20 give a base system color; the 0x8000 bit replaces it with gray,
			// and a matching case in the switch below replaces either.
			if ((colorValue & 0xFF) <= 20) c = DefineBuilders(colorValue & 0xFF);

			if ((colorValue & 0x8000) != 0) c = FlexCel.Core.Colors.Gray;
			// Level is bits 16 to 23 and sets the modifier amount; for example 0x10800100 has
			// Level 0x80 = 128, modifier nibble 0x100 and base index 0.
			int Level = (int)((colorValue & 0xFF0000) >> 16);

			bool ignoreIsBlipFill;
			// Cases 0xF0 to 0xF7 re-resolve another color of the same shape, each with its
			// matching opacity option (0xF6 uses opacity 1) and depth + 1; unlisted low bytes keep
			// the base chosen above.
			switch (colorValue & 0xff)
			{
				case 0xf0: 
					c = FireChanged(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1), true, out ignoreIsBlipFill, depth + 1); 
					break;

				case 0xf1: 
					// 0xF1 takes the fill color when the line flag is false (its default is true),
					// otherwise the line color with default 0x808080.
					if (!shapeProps.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.fNoLineDrawDash, true, 3))
					{
						c = FireChanged(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1), true, out ignoreIsBlipFill, depth + 1); 
					}
					else 
					{
						c = FireChanged(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineColor, 0x808080), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.lineOpacity, 1), true, out ignoreIsBlipFill, depth + 1); 
					}
					break;

				case 0xf2: 
					c = FireChanged(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineColor, 0), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.lineOpacity, 1), true, out ignoreIsBlipFill, depth + 1); 
					break;

				case 0xf3: 
					c = FireChanged(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.shadowColor, 0), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.shadowOpacity, 1), true, out ignoreIsBlipFill, depth + 1);
					break;

				case 0xf5: //background color
					c = FireChanged(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.fillBackColor, 0), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillBackOpacity, 1), true, out ignoreIsBlipFill, depth + 1); 
					break;

				case 0xf6: //line background
					c = FireChanged(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.lineBackColor, 0), 1, true, out ignoreIsBlipFill, depth + 1); 
					break;

				case 0xf7: 
					c = FireChanged(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1), true, out ignoreIsBlipFill, depth + 1); 
					break;

				case 0xff: 
					// 0xFF builds the color directly from the upper three bytes: bits 8 to 15 as
					// red, 16 to 23 as green and 24 to 31 as blue.
					c = FlexCel.Core.TUIColor.FromArgb((int)((colorValue & 0xff00) >> 8), (int)((colorValue & 0xff0000) >> 16), (int)((colorValue & 0xff000000) >> 24));
					break;
			}

			// With Level 128 (factor about 0.502), darken turns a channel of 200 into 100, lighten
			// into 228, add into 255 and subtract into 72; any unlisted nibble leaves the color
			// unchanged.
			switch (colorValue & 0xf00)
			{
				case 0x100: // darken
					c = OnMouseHover(c, Level / 255.0);
					break;

				case 0x200: // lighten
					c = SetCausedBy(c, Level / 255.0);
					break; 

				case 0x300: // add
					c = VisitOtherType(c, Level);
					break; 

				case 0x400: // subtract
					c = VisitOtherType(c, -Level);
					break; 

				case 0x500:
					// This branch starts from a gray of value Level and takes the channel values of
					// c from it, each clamped to 0.
					c = GetInnermost(FlexCel.Core.TUIColor.FromArgb(Level, Level, Level), -c.R, -c.G, -c.B);
					break; 

				case 0x600: // threshold
					// Threshold with Level 128: a channel of 100 becomes 0 and one of 200 becomes
					// 255, with alpha kept.
					int red = c.R < Level ? 0 : 255;
					int green = c.G < Level ? 0 : 255;
					int blue = c.B < Level ? 0 : 255;
					c = FlexCel.Core.TUIColor.FromArgb(c.A, red, green, blue);
					break;
			}


			// XOR with 0x80 moves each channel by half the range, so 0x20 becomes 0xA0; FromArgb
			// receives only the three color channels here.
			if ((colorValue & 0x4000) != 0)
			{
				c = FlexCel.Core.TUIColor.FromArgb(c.R ^ 0x80, c.G ^ 0x80, c.B ^ 0x80);
			}

			// Runs after the 0x4000 step, so a value with both bits first shifts the channels and
			// then inverts them.
			if ((colorValue & 0x2000) != 0)//inverse
			{
				c = FlexCel.Core.TUIColor.FromArgb(0xff - c.R, 0xff - c.G, 0xff - c.B);
			}
			return c;
		}
		/// <summary>
		/// True when RaiseEvent is JsonTemplate or value is false, otherwise false.
		/// </summary>
		protected bool WriteCodedRID(bool value)
		{
			return (this.RandomBytes.RaiseEvent == MyController.JsonTemplate || !value);
		}				



		/// <summary>
		/// Mirrors a blend around center into 2n - 1 stops, reversed on each side: A at 0 and B at
		/// 1 with center 0.5 give B at 0, A at 0.5 and B at 1, and the middle slot is written twice
		/// with the same stop.
		/// </summary>
		private static FlexCel.Core.TUIColorBlend InsertClient(FlexCel.Core.TUIColorBlend blend, double center)
		{
			int nc = blend.Count;
			FlexCel.Core.TUIColorBlend ret = new FlexCel.Core.TUIColorBlend(nc * 2 - 1);
			
			for (int i = 0; i < nc; i++)
			{
				ret[i] = new TUIGradientStop((1.0 - blend[nc - i - 1].Position) * center, blend[nc - 1 - i].Color);
				ret[nc * 2 - 2 - i] = new TUIGradientStop(center + blend[nc - i - 1].Position  * (1.0 - center), blend[nc - 1 - i].Color);
			}
			return ret;
		}

		/// <summary>
		/// Shape type taken from the stored shape properties.
		/// </summary>
		public FlexCel.Core.TShapeType IsGetter { get { return this.ModifyRoutes.ShapeType; } }

		/// <summary>
		/// Builds a color blend from the legacy shade-color bytes: each stop takes 8 bytes starting
		/// at offset 6, so a 30-byte array holds (30 - 6) / 8 = 3 stops, and null or empty data
		/// gives 0 stops before the end colors are ensured.
		/// </summary>
		private static FlexCel.Core.TUIColorBlend AddIssue(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TShapeProperties shapeProps, byte[] shadeColors, double startOpacity, double endOpacity, byte[] stopAlpha, double focus, bool reverse, bool negativeFocus, FlexCel.Core.TUIColor color1, FlexCel.Core.TUIColor color2, bool reverseStops)
		{
			bool  isBlipFill;
			
			int nc = 0;
			if (shadeColors != null && shadeColors.Length > 0)
			{
				nc = (shadeColors.Length - 6) / 8;
			}
			
			FlexCel.Core.TUIColorBlend cb = new FlexCel.Core.TUIColorBlend(nc);
			
			int offset = 6;
			for (int i = 0; i < nc; i++)
			{
				//-----Opacity------
				double p;

				// Without exactly one alpha byte per stop, opacity runs linearly from startOpacity
				// to endOpacity, so 3 stops from 1 to 0.5 get 1, 0.75 and 0.5.
				if (stopAlpha == null || stopAlpha.Length != nc)
				{
					p = startOpacity + (endOpacity - startOpacity) * i / (nc - 1.0);
				}
				else
				{
					p = stopAlpha[i] / 255.0;
				}
				
				//----Color-----
				TUIColor c = FireChanged(workbook, shapeProps, BitConverter.ToUInt32(shadeColors, offset), p, true, out isBlipFill, 0);

				//----Position
				double pos = BitConverter.ToUInt16(shadeColors, offset + 5) / 256.0;
				// Each stop's color is the 4 bytes at the entry start and its position a 16-bit
				// value from the sixth byte divided by 256; reverseStops fills from the end with 1
				// - pos, so ascending input stays ascending.
				if (reverseStops)
				{
					cb[nc - 1 - i] = new FlexCel.Core.TUIGradientStop(1 - pos, c);
				}
				else
				{
					cb[i] = new FlexCel.Core.TUIGradientStop(pos, c);
				}

				offset += 8;
			}

			// The end colors swap with reverse before EnsureMinimumAndMaximum, and the whole blend
			// is then inverted for the same flag.
			TUIColor ac = reverse? color2:color1;
			TUIColor bc = reverse? color1:color2;

			cb.EnsureMinimumAndMaximum(ac, bc);

			if (reverse)
			{
				cb.InvertColorBlend();
			}

			// A focus strictly between 0 and 1 mirrors the blend through InsertClient;
			// negativeFocus, toggled once more by reverse, chooses focus or 1 - focus as the
			// center, so focus 0.3 with neither flag gives center 0.7.
			if (focus > 0 && focus < 1)
			{
				
				bool i12 = negativeFocus;
				if (reverse) { i12 = !i12;}
				double d = i12? focus: (1.0 - focus);
				cb = InsertClient(cb, d);
			}

			return cb;
		}

		/// <summary>
		/// Builds a shaded brush from the legacy options: path gradients for ShadeCenter and
		/// ShadeShape, a linear gradient for every other type, and null for an empty rectangle.
		/// </summary>
		internal static FlexCel.Core.TUIBrush CleanUp(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TShapeProperties shapeProps, FlexCel.Core.TUIRectangle coords, 
			FlexCel.Core.TFillType fillType)
		{
			FlexCel.Core.TUIRectangle r = coords;

			// With this option set, the fill rectangle comes from the four fillRect options
			// instead of coords; the gradient center computed below still uses coords.
			if (shapeProps.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.fNoFillHitTest, false, 1))
			{
				r =  FlexCel.Core.TUIRectangle.FromLTRB(shapeProps.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillRectLeft, 0),
														shapeProps.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillRectTop, 0),
														shapeProps.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillRectRight, 0),
														shapeProps.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillRectBottom, 0));
			}


			if (r.Width <= 0 || r.Height <= 0)
			{
				//an empty rectangle is not treated as an error.
				return null;
			}

			bool isBlipFill;

			double fillOpacity = shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1);
			FlexCel.Core.TUIColor stop1; //color of stop 1.
			// Black-and-white printing makes both stops white.
			if (workbook.PrintBlackAndWhite)  
				stop1 = FlexCel.Core.Colors.White;
			else
			{
				stop1 = FireChanged(workbook, shapeProps, shapeProps.ShapeOptions.SetScrollData(FlexCel.Core.TShapeOption.fillColor, 0xFFFFFFFF), fillOpacity, true, out isBlipFill, 0);
			}
								
			double fillBackOpacity = shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillBackOpacity, 1);
			FlexCel.Core.TUIColor stop2;  //color of stop 2.
			if (workbook.PrintBlackAndWhite)  
				stop2 = FlexCel.Core.Colors.White;
			else
			{
				stop2 = FireChanged(workbook, shapeProps, shapeProps.ShapeOptions.SetScrollData(FlexCel.Core.TShapeOption.fillBackColor, 0xFFFFFFFF), fillBackOpacity, true, out isBlipFill, 0);
			}

			// Path shades ignore fillAngle; other types read it and fold it into (-360, 360), so
			// 450 becomes 90 and -400 becomes -40.
			bool isShape = fillType == FlexCel.Core.TFillType.ShadeCenter || fillType == FlexCel.Core.TFillType.ShadeShape;
			double sDegAngle = isShape? 0: shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillAngle, 0);
			
			while (sDegAngle <= -360) {sDegAngle += 360;}
			while (sDegAngle >= 360) {sDegAngle -= 360;}

			// Focus is clamped to -100..100 and turned into a 0..1 fraction, each special case
			// toggling reverse: 50 gives 0.5, -30 gives 0.3 with reverse and negativeFocus
			// toggled, and 0 gives 1, which becomes 0 with reverse toggled.
			double Focus = shapeProps.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillFocus, 0);
			// reverse starts true for linear shades and false for path shades, and the focus and
			// angle steps below toggle it.
			bool reverse = !isShape;
			bool negativeFocus = false;

			if (Focus < -100) {Focus = -100;}
			if (Focus > 100) {Focus = 100;}
			if (Focus < 0)
			{
				Focus += 100;
				reverse = !reverse;
				negativeFocus = !negativeFocus;
			}
			Focus = 1 - Focus / 100;
			if (Focus >= 1) {Focus = 0; reverse = !reverse;} 

			if (sDegAngle < 0) {reverse = !reverse;}

			// Reversing swaps the two stop colors together with their opacities so AddIssue still
			// pairs each color with its own opacity.
			if (reverse)
			{
				KeySet(ref fillOpacity, ref stop1, ref fillBackOpacity, ref stop2);
			}
			

			byte[] shadeColors = shapeProps.ShapeOptions.AsByteArray(FlexCel.Core.TShapeOption.fillShadeColors);
			byte[] stopAlpha = shapeProps.ShapeOptions.GetGradientStopAlpha();
			// Passed to RegisterEffect as rotateWithShape, so the linear angle is not corrected by
			// the shape's rotation.
			const bool addBoundingBox = true;
			
			if (fillType == FlexCel.Core.TFillType.ShadeCenter)           //Path shade Center
			{

				double xAttach = shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillToLeft, 0);
				double yAttach = shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillToTop, 0);
				// The center point takes fillToLeft and fillToTop as fractions of coords: 0.5 and
				// 0.5 on a 200 by 100 rectangle at 10, 20 give the point 110, 70.
				FlexCel.Core.TPointF pShape = new FlexCel.Core.TPointF(coords.Left + xAttach * coords.Width, coords.Top + yAttach * coords.Height);
 				TUIPathGradientBrush ret = TUIPathGradientBrush.TestWhereBIsC(true, r, pShape);
				ret.CenterColor = stop1;
				ret.SurroundColor = stop2;

				// Custom stops or a nonzero focus need AddIssue; otherwise a dense two-color ramp
				// runs from the surround color to the center color.
				if ((shadeColors != null && shadeColors.Length != 0) || Focus != 0)
				{
					ret.InterpolationColors = GetConfigFile(AddIssue(workbook, shapeProps, shadeColors, 
						fillOpacity, fillBackOpacity, stopAlpha, Focus, reverse, negativeFocus, stop1, stop2, isShape));
				}
				else
				{
					ret.InterpolationColors = TestUpdateMany(stop2, stop1, 0, 1);
				}


				return ret;
			}
			else if (fillType == FlexCel.Core.TFillType.ShadeShape)       //Path Shape
			{
				#region TShapeShape
				double xAttach = shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillToLeft, 0);
				double yAttach = shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillToTop, 0);
				FlexCel.Core.TPointF pShape = new FlexCel.Core.TPointF(coords.Left + xAttach * coords.Width, coords.Top + yAttach * coords.Height);
				TUIPathGradientBrush ret = TUIPathGradientBrush.TestWhereBIsC(true, r, pShape);
 
				ret.CenterColor = stop1;
				ret.SurroundColor = stop2;

				// Unlike ShadeCenter, black-and-white printing here skips custom stops and uses
				// the plain two-color ramp.
				if (workbook.PrintBlackAndWhite)
				{
					ret.InterpolationColors = TestUpdateMany(stop2, stop1, 0, 1);
				}
				else
				{
					if ((shadeColors != null && shadeColors.Length != 0) || Focus != 0)
					{
						ret.InterpolationColors = GetConfigFile(AddIssue(workbook, shapeProps, shadeColors, 
							fillOpacity, fillBackOpacity, stopAlpha, Focus, reverse, negativeFocus, stop1, stop2, isShape));
					}
					else
					{
						ret.InterpolationColors = TestUpdateMany(stop2, stop1, 0, 1);
					}
				}
				return ret;
			
				#endregion 
			}

			// The fill angle is turned into the brush angle as -angle - 90, so fillAngle 0 gives
			// -90 and 90 gives -180.
			double mAngle = RegisterEffect(shapeProps, addBoundingBox, -sDegAngle - 90);
			TUILinearGradientBrush ret1 = TUILinearGradientBrush.Create(r, stop1, stop2, mAngle, fillType == FlexCel.Core.TFillType.ShadeScale);

			if ((shadeColors != null && shadeColors.Length != 0) || Focus != 0)
			{
				ret1.InterpolationColors = GetConfigFile(AddIssue(workbook, shapeProps, shadeColors, 
					fillOpacity, fillBackOpacity, stopAlpha, Focus, reverse, negativeFocus, stop1, stop2, isShape));
			}
			else
			{
				// The linear fallback ramps from stop1 to stop2, the opposite direction to the
				// path-gradient fallbacks.
				ret1.InterpolationColors = TestUpdateMany(stop1, stop2, 0, 1);
			}
			return ret1;
		}

		/// <summary>
		/// Subtracts the shape rotation from the angle unless the gradient rotates with the shape;
		/// the rotation is negated when exactly one flip is set, so angle 45, rotation 30 and FlipH
		/// alone give 75.
		/// </summary>
		private static double RegisterEffect(FlexCel.Core.TShapeProperties shapeProps, 
			bool rotateWithShape, double angle)
		{
			if (shapeProps != null && !rotateWithShape)
			{
				double rot = shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.Rotation, 0);
				if (shapeProps.FlipH ^ shapeProps.FlipV) {rot = -rot;}
				return angle - rot;
			}
			return angle;
		}

		/// <summary>
		/// Swaps the two colors and the two opacities in place.
		/// </summary>
		private static void KeySet(ref double opacity1, ref FlexCel.Core.TUIColor color1, ref double opacity2, ref FlexCel.Core.TUIColor color2)
		{
			FlexCel.Core.TUIColor copyStop = color1;
			color1 = color2;
			color2 = copyStop;

			var copyFill = opacity2;
			opacity2 = opacity1;
			opacity1 = copyFill;
		}

		/// <summary>
		/// Loads the picture of a legacy image fill and adjusts its attributes; width and height
		/// come back multiplied by zoom, or as the bitmap's size in points when either is zero.
		/// </summary>
		internal static FlexCel.Core.TUIImage FindEntity(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TShapeProperties shapeProps, FlexCel.Core.TFillType fillType, 
			out FlexCel.Core.TUIImageAttributes imageAttributes, out double width, out double height, double zoom)
		{

			// The stream is disposed on return, and a null stream means there is no picture, so
			// null is returned.
			using (Stream fileBlip = shapeProps.ValidateState(workbook, fillType, false, out imageAttributes, out width, out height))
			{
				if (fileBlip == null) {return null;}

				FlexCel.Core.TUIImage Bitmap = FlexCel.Core.TUIImage.FromStream(fileBlip);

				height = height  * zoom;
				width = width * zoom;

				if (width == 0 || height == 0)
				{
					width = Bitmap.WidthInPoints;
					height = Bitmap.HeightInPoints;
				}

				
				bool isBlipFill;
				double fillOpacity = shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1);
				// Pattern fills recolor the image with fillBackColor as foreground and fillColor
				// as background; other fill types are only faded when fillOpacity is below 1.
				if (fillType == FlexCel.Core.TFillType.Pattern)
				{
					FlexCel.Core.TUIColor pfore = FireChanged(workbook, shapeProps, shapeProps.ShapeOptions.SetScrollData(FlexCel.Core.TShapeOption.fillBackColor, 0xFFFFFFFF), 
						fillOpacity, true, out isBlipFill, 0);
					FlexCel.Core.TUIColor pback = FireChanged(workbook, shapeProps, shapeProps.ShapeOptions.SetScrollData(FlexCel.Core.TShapeOption.fillColor, 0xFFFFFFFF), 
						fillOpacity, true, out isBlipFill, 0);
					TUIImageAttributes.ColorImage(ref imageAttributes, pfore, pback);
				}
				else if (fillOpacity < 1)
				{
					TUIImageAttributes.MakeTransparent(ref imageAttributes, fillOpacity);
				}
				return Bitmap;
			}
		}

		/// <summary>
		/// Builds a texture brush from a legacy image fill, or null when there is no picture.
		/// </summary>
		internal static FlexCel.Core.TUIBrush DoRegistration(FlexCel.Core.IFlxGraphics canvas, FlexCel.Core.ExcelFile workbook, FlexCel.Core.TShapeProperties shapeProps, 
			FlexCel.Core.TFillType fillType, FlexCel.Core.TUIRectangle coords, double zoom)
		{
			TUIImage fileBlip = null;
			TUIImageAttributes blipAttrs = null;
			
			try
			{
				double bWidth;
				double bHeight;
				// fileBlip and blipAttrs are disposed in finally on every exit, and the texture
				// bitmap made from them is disposed when its using block ends.
				fileBlip = FindEntity(workbook, shapeProps, fillType, out blipAttrs, out bWidth, out bHeight, zoom);

				if (fileBlip == null) {return null;}

				using (TUIImage Bitmap = fileBlip.GetTextureBitmap(blipAttrs))
				{
					
					double[] translateMatrix = DeleteArea(fillType, ref coords, zoom, Bitmap);
					return FlexCel.Core.TUITextureBrush.Create(Bitmap, translateMatrix, canvas.GetMatrix());
				}
			}
			finally
			{
				if (fileBlip != null) fileBlip.Dispose();
				if (blipAttrs != null) blipAttrs.Dispose();
			}
		}

		/// <summary>
		/// Builds a six-value affine matrix: elements 0 and 3 scale x and y, 4 and 5 move to the
		/// rectangle's top-left corner, and 1 and 2 stay 0; coords is not changed.
		/// </summary>
		public static double[] DeleteArea(FlexCel.Core.TFillType fillType, ref FlexCel.Core.TUIRectangle coords, double zoom, FlexCel.Core.TUIImage image)
		{
			double[] translateMatrix = new double[6];
			translateMatrix[4] = coords.Left;
			translateMatrix[5] = coords.Top;

			// Picture stretches the image over the rectangle, so 200 by 100 over a 50 by 50 image
			// gives scales 4 and 2; other types scale by zoom, and a zero-sized picture or
			// rectangle keeps scale 1.
			if (fillType == FlexCel.Core.TFillType.Picture && image.Width > 0 && image.Height > 0 && coords.Height > 0 && coords.Width > 0)
			{
				translateMatrix[0] =  coords.Width / image.Width;
				translateMatrix[3] =  coords.Height / image.Height;				
			}
			else if (fillType != FlexCel.Core.TFillType.Picture)
			{
				translateMatrix[0] = zoom;
				translateMatrix[3] = zoom;
			}
			else
			{
				translateMatrix[0] = 1;
				translateMatrix[3] = 1;
			}
			return translateMatrix;
		}

		/// <summary>
		/// Solid brush from the fill options, then passed through ToProperty; null when shading is
		/// General.
		/// </summary>
		internal static FlexCel.Core.TUIBrush AddOnce(FlexCel.Core.ExcelFile workbook, 
			FlexCel.Core.TShapeProperties shapeProps, Backreference shapeInfo, FlexCel.Core.SubSubSource shading)
		{
			FlexCel.Core.TUIColor color;
			double fillOpacity = shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.fillOpacity, 1);
			bool isBlipFill = false;

			if (workbook.PrintBlackAndWhite) 
				color = FlexCel.Core.Colors.White;
			else
			{
				color = FireChanged(workbook, shapeProps, shapeProps.ShapeOptions.SetScrollData(FlexCel.Core.TShapeOption.fillColor, 0xFFFFFFFF), fillOpacity, true, out isBlipFill, 0);
			}
			
			if (shapeInfo.RaiseEvent != MyController.JsonTemplate && isBlipFill)
			{
				return null;
			}

			// Outside JsonTemplate the fill color is replaced by the shadow color from
			// IsBackspaceEol, and a fully transparent outer shadow gives no brush.
			if (shapeInfo.RaiseEvent != MyController.JsonTemplate)
			{
				color = IsBackspaceEol(workbook, shapeProps, shapeInfo, out isBlipFill);
				if (isBlipFill)
				{
					return null;
				}
			}

			if (!ToProperty(ref color, shading)) return null;
			return FlexCel.Core.TUISolidBrush.Create(color);
		}
		/// <summary>
		/// An outer shadow effect wins, with isBlipFill true when its alpha is 0; otherwise
		/// shadowColor is used while TheTracedNode is 1 or less and shadowHighlight above that,
		/// default 0x808080, which resolves to gray 128.
		/// </summary>
		private static FlexCel.Core.TUIColor IsBackspaceEol(FlexCel.Core.ExcelFile workbook, FlexCel.Core.TShapeProperties shapeProps, Backreference shapeInfo, 
			out bool isBlipFill)
		{
			if (shapeProps.ShapeEffects != null && shapeProps.ShapeEffects.HasOuterShadowEffect())
			{
				FlexCel.Core.TUIColor osc = shapeProps.ShapeEffects.Properties.EffectLst.OuterShadow.ShadowColor.ToColor(workbook);
				isBlipFill = osc.A == 0;
				return osc;
			}
			var shadowColor = shapeInfo.TheTracedNode <= 1 ? FlexCel.Core.TShapeOption.shadowColor : FlexCel.Core.TShapeOption.shadowHighlight;
			return FireChanged(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(shadowColor, 0x808080), shapeProps.ShapeOptions.As1616(FlexCel.Core.TShapeOption.shadowOpacity, 1), true, out isBlipFill, 0);		
		}

		/// <summary>
		/// Applies shading in place: General returns false so callers give no brush, Processing and
		/// Checkpoint lighten by 0.6 and 0.8 (a 0 channel becomes 102 and 51), RetryPolicy and
		/// KillCursors darken (200 becomes 120 and 160), and InitProvided or any other value leaves
		/// the color.
		/// </summary>
		private static bool ToProperty(ref FlexCel.Core.TUIColor color, FlexCel.Core.SubSubSource shading)
		{
			switch (shading)
			{
				case FlexCel.Core.SubSubSource.General:
					return false;

				case FlexCel.Core.SubSubSource.Processing:
					color = SetCausedBy(color, 0.6);
					break;
					
				case FlexCel.Core.SubSubSource.Checkpoint:
					color = SetCausedBy(color, 0.8);
					break;

				case FlexCel.Core.SubSubSource.RetryPolicy:
					color = OnMouseHover(color, 0.6);
					break;

				case FlexCel.Core.SubSubSource.KillCursors:
					color = OnMouseHover(color, 0.8);
					break;

				case FlexCel.Core.SubSubSource.InitProvided:
					break;
			}
			return true;
		}

		/// <summary>
		/// Brush with fill on by default and no extra shading.
		/// </summary>
		internal FlexCel.Core.TUIBrush UnmapField()
		{
			return this.InitSkills(false);
		}

		internal FlexCel.Core.TUIBrush InitSkills(bool noFillByDefault)
		{
			return this.SendAssertion(noFillByDefault, FlexCel.Core.SubSubSource.InitProvided);
		}

		/// <summary>
		/// Forwards the stored canvas, workbook, coordinates, shape properties, shape info and zoom
		/// to CheckXMLState.
		/// </summary>
		internal FlexCel.Core.TUIBrush SendAssertion(bool noFillByDefault, FlexCel.Core.SubSubSource shading)
		{
			return CheckXMLState(this.TheParent, this.LazyLoading, this.CbAssemblyInfo, this.ModifyRoutes, this.RandomBytes,
				this.ChildNode, noFillByDefault, shading);

		}
		protected static FlexCel.Core.TUIBrush CheckXMLState(FlexCel.Core.IFlxGraphics canvas, FlexCel.Core.ExcelFile workbook, FlexCel.Core.TUIRectangle coords, FlexCel.Core.TShapeProperties shapeProps,
			Backreference shapeInfo, double zoom, bool noFillByDefault, FlexCel.Core.SubSubSource shading)
		{
			// Shapes without legacy options get no brush, even when a ShapeFill is present.
			if (shapeProps.ShapeOptions == null) {return null;}
			
			// A ShapeFill object takes precedence over the legacy fill options: no fill gives
			// null, outside JsonTemplate the solid shadow path of AddOnce is used, and with
			// JsonTemplate the fill style is resolved and drawn by ReadAllTags.
			if (shapeProps.ShapeFill != null)
			{
				if (!shapeProps.ShapeFill.HasFill) {return null;}

				if (shapeInfo.RaiseEvent != MyController.JsonTemplate)
				{
					return AddOnce(workbook, shapeProps, shapeInfo, shading);
				}

				FlexCel.Core.TFillStyle fs =  shapeProps.ShapeFill.GetFill(workbook);
				return ReadAllTags(coords, canvas, workbook, fs, zoom, shading, shapeProps);
			}
			
			// For JsonTemplate, or Bracket with fill on by default, a false fill flag option
			// (default !noFillByDefault) means no brush.
			if (shapeInfo.RaiseEvent == MyController.JsonTemplate || (shapeInfo.RaiseEvent == MyController.Bracket && !noFillByDefault))
			{
				if (!shapeProps.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.fNoFillHitTest, !noFillByDefault, 4))
				{
					return null;
				}
			}

			// Only JsonTemplate reads fillType: picture, texture and pattern become image brushes,
			// the shade types go to CleanUp, and any other value falls through to a solid brush.
			if (shapeInfo.RaiseEvent == MyController.JsonTemplate)
			{
				int fillType = shapeProps.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.fillType, 0);
				switch ((FlexCel.Core.TFillType)fillType)
				{
					case FlexCel.Core.TFillType.Picture:
					case FlexCel.Core.TFillType.Texture:
					case FlexCel.Core.TFillType.Pattern:
						return DoRegistration(canvas, workbook, shapeProps,(FlexCel.Core.TFillType)fillType, coords, zoom);

					case FlexCel.Core.TFillType.Shade:
					case FlexCel.Core.TFillType.ShadeCenter:
					case FlexCel.Core.TFillType.ShadeShape:
					case FlexCel.Core.TFillType.ShadeScale:
					case FlexCel.Core.TFillType.ShadeTitle:
						return CleanUp(workbook, shapeProps, coords, (FlexCel.Core.TFillType)fillType);
				}
			}
			return AddOnce(workbook, shapeProps, shapeInfo, shading);
		}

		/// <summary>
		/// Same as ReadAllTags with InitProvided, which leaves solid colors unshaded.
		/// </summary>
		public static FlexCel.Core.TUIBrush AlertAll(FlexCel.Core.TUIRectangle coords, 
			FlexCel.Core.IFlxGraphics canvas, FlexCel.Core.ExcelFile workbook, FlexCel.Core.TFillStyle fill, 
			double zoom, FlexCel.Core.TShapeProperties shapeProps)
		{
			return ReadAllTags(coords, canvas, workbook, fill,
				zoom, FlexCel.Core.SubSubSource.InitProvided, shapeProps);
		}

		/// <summary>
		/// Builds a brush from a fill-style object; null fills, NoFill, Group and unlisted types
		/// give null.
		/// </summary>
		public static FlexCel.Core.TUIBrush ReadAllTags(FlexCel.Core.TUIRectangle coords, 
			FlexCel.Core.IFlxGraphics canvas, FlexCel.Core.ExcelFile workbook, FlexCel.Core.TFillStyle fill, double zoom, 
			FlexCel.Core.SubSubSource shading, FlexCel.Core.TShapeProperties shapeProps)
		{
		
			if (fill == null) {return null;}
			switch (fill.FillStyleType)
			{
				case FlexCel.Core.TFillStyleType.NoFill:
					return null;

				case FlexCel.Core.TFillStyleType.Solid:
					// Black-and-white printing turns a solid fill white before shading, and
					// General shading gives no brush.
					FlexCel.Core.TUIColor color = workbook.PrintBlackAndWhite? FlexCel.Core.Colors.White: ((FlexCel.Core.TSolidFill)fill).Color.ToColor(workbook);
					if (!ToProperty(ref color, shading)) return null;
					return FlexCel.Core.TUISolidBrush.Create(color);

				case FlexCel.Core.TFillStyleType.Gradient:
				{
					// Gradients become plain white in black-and-white printing, and a zero-width
					// or zero-height rectangle or an empty stop list gives null.
					if (workbook.PrintBlackAndWhite) { return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.White);}

					if (coords.Width == 0 || coords.Height == 0) { return null; }
					
					FlexCel.Core.TGradientFill gFill = (FlexCel.Core.TGradientFill)fill;
					FlexCel.Core.TUIRectangle r = coords;

					System.Nullable<FlexCel.Core.TDrawingRelativeRect> tileRect = gFill.TileRect;

					FlexCel.Core.TDrawingLinearGradient lGradient = gFill.GradientDef as FlexCel.Core.TDrawingLinearGradient;
					FlexCel.Core.TDrawingGradientStop[] stops = gFill.GradientStops;

					if (stops == null || stops.Length < 1) { return null; }

					// Linear gradients take the first and last stop colors as ends and reduce the
					// angle modulo 360 with MathMod after any shape-rotation correction.
					if (lGradient != null)
					{
						FlexCel.Core.TUIColor c1 = (stops[0]).Color.ToColor(workbook);
						FlexCel.Core.TUIColor c2 = (stops[stops.Length - 1]).Color.ToColor(workbook);
						double ang = FlexCel.Core.FlxUtils.MathMod(RegisterEffect(shapeProps, gFill.RotateWithShape, lGradient.Angle), 360);
						FlexCel.Core.TUILinearGradientBrush ret = TUILinearGradientBrush.Create(r, c1, c2, ang, lGradient.Scaled);
						// Custom stops may be expanded by GetConfigFile; otherwise a dense
						// two-color ramp is built.
						if (FlexCel.Core.TUIColorBlend.HasInterpolationColors(stops))
						{
							ret.InterpolationColors = GetConfigFile(TestJobBuilder(stops, workbook, false, c1, c2));
						}
						else
						{
							ret.InterpolationColors = TestUpdateMany(c1, c2, 0, 1);
						}
						return ret;
					}

					bool isCircle = true;
					FlexCel.Core.TDrawingPathGradient pGradient = gFill.GradientDef as FlexCel.Core.TDrawingPathGradient;
					if (pGradient != null)
					{
						isCircle = pGradient.Path != FlexCel.Core.TPathShadeType.Circle;
					}                            	                                                         

					// Path gradients default their focus to the rectangle's top-left corner.
					FlexCel.Core.TPointF focus = new FlexCel.Core.TPointF(coords.Left, coords.Top);
					if (pGradient != null)
					{
						tileRect = pGradient.FillToRect;
						// FillToRect Left and Top are fractions of coords, so 0.5 and 0.5 on a 200
						// by 100 rectangle at 100, 50 place the focus at 200, 100.
						if (tileRect.HasValue)
						{
							tileRect = pGradient.FillToRect;
							double xAttach = tileRect.Value.Left;
							tileRect = pGradient.FillToRect;
							double yAttach = tileRect.Value.Top;							
							focus = new FlexCel.Core.TPointF(coords.Left + xAttach * coords.Width, 
								coords.Top + yAttach * coords.Height);
						}
					}
					FlexCel.Core.TUIPathGradientBrush ret1 = TUIPathGradientBrush.TestWhereBIsC(isCircle, r, focus);
					FlexCel.Core.TUIColor c1a = stops[0].Color.ToColor(workbook);
					FlexCel.Core.TUIColor c2a = (stops[stops.Length - 1]).Color.ToColor(workbook);
					// Stops are inverted for the path brush, so the end colors are passed
					// last-first.
					ret1.InterpolationColors = GetConfigFile(TestJobBuilder(stops, workbook, true, c2a, c1a));
					return ret1;
				}
				
				case FlexCel.Core.TFillStyleType.Blip:
				{
					FlexCel.Core.TBlipFill bFill = (FlexCel.Core.TBlipFill)fill;

					// The picture bytes are decoded into an image, and missing data gives no
					// brush.
					using (FlexCel.Core.TUIImage hoPic = SetWindowLong(bFill.Blip.PictureData))
					{
						if (hoPic == null) {return null;}
						using (FlexCel.Core.TUIImageAttributes blipAttrs = UpdateTreeFrom(bFill.Blip.FillSelection))
						{
							using (FlexCel.Core.TUIImage tBitmap = hoPic.GetTextureBitmap(blipAttrs))
							{
								// Black-and-white printing uses a grayscale copy; finally disposes
								// it only when it is a separate object, since tBitmap is disposed
								// by its own using.
								FlexCel.Core.TUIImage Bitmap = workbook.PrintBlackAndWhite?tBitmap.ConvertToGrayscale(): tBitmap;
								try
								{
									// Tiled fills use Texture, scaled by zoom, and every other
									// mode uses Picture, stretched over the rectangle.
									FlexCel.Core.TFillType ft = bFill.FillMode is FlexCel.Core.TBlipFillTile? FlexCel.Core.TFillType.Texture: FlexCel.Core.TFillType.Picture;
									double[] translateMatrix = DeleteArea(ft, ref coords, zoom , Bitmap);
									return TUITextureBrush.Create(Bitmap, translateMatrix, canvas.GetMatrix());
								}
								finally
								{
									if (Bitmap != null && !object.ReferenceEquals(Bitmap, tBitmap)) 
										Bitmap.Dispose();
								}
							}
						}
					}
				}

				case FlexCel.Core.TFillStyleType.Pattern:
				{
					FlexCel.Core.TPatternFill pFill = (FlexCel.Core.TPatternFill)fill;
					// Black-and-white printing draws the pattern black on white.
					FlexCel.Core.TUIColor a = workbook.PrintBlackAndWhite? FlexCel.Core.Colors.Black: pFill.FgColor.ToColor(workbook);
					FlexCel.Core.TUIColor b = workbook.PrintBlackAndWhite? FlexCel.Core.Colors.White: pFill.BgColor.ToColor(workbook);
					return TUIHatchBrush.Create(HasData(pFill.Pattern), a, b);
				}

                case FlexCel.Core.TFillStyleType.Group:
                        return null;
			}
			return null;
		}

		/// <summary>
		/// Multiplies the alphas of all AlphaModFix transforms, so 0.5 and 0.8 give 0.4, and skips
		/// other transform types; transparency is applied only for a product in [0, 1), and null
		/// transforms give null attributes.
		/// </summary>
		private static FlexCel.Core.TUIImageAttributes UpdateTreeFrom(FlexCel.Core.TBlipTransformList transforms)
		{
			FlexCel.Core.TUIImageAttributes blipAttrs = null;
            if (transforms == null) {return blipAttrs;}

			double a = 1.0;
			for (int i = 0; i < transforms.Length; i++)
			{
				switch (transforms[i].TransformType)
				{
					case FlexCel.Core.TBlipTransformType.ColorChange:
					case FlexCel.Core.TBlipTransformType.Unknown:
						continue;
					case FlexCel.Core.TBlipTransformType.AlphaModFix:
                        a *= ((FlexCel.Core.TAlphaModFixBlipTransform)(transforms[i])).Alpha;
                        break;
				}
			}
			if (a >= 0 && a < 1)
			{
				TUIImageAttributes.MakeTransparent(ref blipAttrs, a);
			}
			return blipAttrs;
		}

		/// <summary>
		/// Null data gives null; the memory stream is disposed once FromStream returns.
		/// </summary>
		private static FlexCel.Core.TUIImage SetWindowLong(byte[] data)
		{
			if (data == null) { return null; }
			using (MemoryStream ms = new MemoryStream(data))
				return FlexCel.Core.TUIImage.FromStream(ms);
		}

		/// <summary>
		/// Some patterns share a hatch style: lgGrid and cross both give Cross, dnDiag and dkDnDiag
		/// both DarkDownwardDiagonal, upDiag and dkUpDiag both DarkUpwardDiagonal; unlisted
		/// patterns give Percent90.
		/// </summary>
		private static FlexCel.Core.TUIHatchStyle HasData(FlexCel.Core.TDrawingPattern pattern)
		{
			switch (pattern)
			{
				case FlexCel.Core.TDrawingPattern.pct5:
					return FlexCel.Core.TUIHatchStyle.Percent05;

				case FlexCel.Core.TDrawingPattern.pct10:
					return FlexCel.Core.TUIHatchStyle.Percent10;

				case FlexCel.Core.TDrawingPattern.pct20:
					return FlexCel.Core.TUIHatchStyle.Percent20;

				case FlexCel.Core.TDrawingPattern.pct25:
					return FlexCel.Core.TUIHatchStyle.Percent25;

				case FlexCel.Core.TDrawingPattern.pct30:
					return FlexCel.Core.TUIHatchStyle.Percent30;

				case FlexCel.Core.TDrawingPattern.pct40:
					return FlexCel.Core.TUIHatchStyle.Percent40;

				case FlexCel.Core.TDrawingPattern.pct50:
					return FlexCel.Core.TUIHatchStyle.Percent50;

				case FlexCel.Core.TDrawingPattern.pct60:
					return FlexCel.Core.TUIHatchStyle.Percent60;

				case FlexCel.Core.TDrawingPattern.pct70:
					return FlexCel.Core.TUIHatchStyle.Percent70;

				case FlexCel.Core.TDrawingPattern.pct75:
					return FlexCel.Core.TUIHatchStyle.Percent75;

				case FlexCel.Core.TDrawingPattern.pct80:
					return FlexCel.Core.TUIHatchStyle.Percent80;

				case FlexCel.Core.TDrawingPattern.pct90:
					return FlexCel.Core.TUIHatchStyle.Percent90;

				case FlexCel.Core.TDrawingPattern.horz:
					return FlexCel.Core.TUIHatchStyle.Horizontal;

				case FlexCel.Core.TDrawingPattern.vert:
					return FlexCel.Core.TUIHatchStyle.Vertical;

				case FlexCel.Core.TDrawingPattern.ltHorz:
					return FlexCel.Core.TUIHatchStyle.LightHorizontal;

				case FlexCel.Core.TDrawingPattern.ltVert:
					return FlexCel.Core.TUIHatchStyle.LightVertical;

				case FlexCel.Core.TDrawingPattern.dkHorz:
					return FlexCel.Core.TUIHatchStyle.DarkHorizontal;

				case FlexCel.Core.TDrawingPattern.dkVert:
					return FlexCel.Core.TUIHatchStyle.DarkVertical;

				case FlexCel.Core.TDrawingPattern.narHorz:
					return FlexCel.Core.TUIHatchStyle.NarrowHorizontal;

				case FlexCel.Core.TDrawingPattern.narVert:
					return FlexCel.Core.TUIHatchStyle.NarrowVertical;

				case FlexCel.Core.TDrawingPattern.dashHorz:
					return FlexCel.Core.TUIHatchStyle.DashedHorizontal;

				case FlexCel.Core.TDrawingPattern.dashVert:
					return FlexCel.Core.TUIHatchStyle.DashedVertical;

				case FlexCel.Core.TDrawingPattern.cross:
					return FlexCel.Core.TUIHatchStyle.Cross;

				case FlexCel.Core.TDrawingPattern.dnDiag:
					return FlexCel.Core.TUIHatchStyle.DarkDownwardDiagonal;

				case FlexCel.Core.TDrawingPattern.upDiag:
					return FlexCel.Core.TUIHatchStyle.DarkUpwardDiagonal;

				case FlexCel.Core.TDrawingPattern.ltDnDiag:
					return FlexCel.Core.TUIHatchStyle.LightDownwardDiagonal;

				case FlexCel.Core.TDrawingPattern.ltUpDiag:
					return FlexCel.Core.TUIHatchStyle.LightUpwardDiagonal;

				case FlexCel.Core.TDrawingPattern.dkDnDiag:
					return FlexCel.Core.TUIHatchStyle.DarkDownwardDiagonal;

				case FlexCel.Core.TDrawingPattern.dkUpDiag:
					return FlexCel.Core.TUIHatchStyle.DarkUpwardDiagonal;

				case FlexCel.Core.TDrawingPattern.wdDnDiag:
					return FlexCel.Core.TUIHatchStyle.WideDownwardDiagonal;

				case FlexCel.Core.TDrawingPattern.wdUpDiag:
					return FlexCel.Core.TUIHatchStyle.WideUpwardDiagonal;

				case FlexCel.Core.TDrawingPattern.dashDnDiag:
					return FlexCel.Core.TUIHatchStyle.DashedDownwardDiagonal;

				case FlexCel.Core.TDrawingPattern.dashUpDiag:
					return FlexCel.Core.TUIHatchStyle.DashedUpwardDiagonal;

				case FlexCel.Core.TDrawingPattern.diagCross:
					return FlexCel.Core.TUIHatchStyle.DiagonalCross;

				case FlexCel.Core.TDrawingPattern.smCheck:
					return FlexCel.Core.TUIHatchStyle.SmallCheckerBoard;

				case FlexCel.Core.TDrawingPattern.lgCheck:
					return FlexCel.Core.TUIHatchStyle.LargeCheckerBoard;

				case FlexCel.Core.TDrawingPattern.smGrid:
					return FlexCel.Core.TUIHatchStyle.SmallGrid;

				case FlexCel.Core.TDrawingPattern.lgGrid:
					return FlexCel.Core.TUIHatchStyle.Cross;

				case FlexCel.Core.TDrawingPattern.dotGrid:
					return FlexCel.Core.TUIHatchStyle.DottedGrid;

				case FlexCel.Core.TDrawingPattern.smConfetti:
					return FlexCel.Core.TUIHatchStyle.SmallConfetti;

				case FlexCel.Core.TDrawingPattern.lgConfetti:
					return FlexCel.Core.TUIHatchStyle.LargeConfetti;

				case FlexCel.Core.TDrawingPattern.horzBrick:
					return FlexCel.Core.TUIHatchStyle.HorizontalBrick;

				case FlexCel.Core.TDrawingPattern.diagBrick:
					return FlexCel.Core.TUIHatchStyle.DiagonalBrick;

				case FlexCel.Core.TDrawingPattern.solidDmnd:
					return FlexCel.Core.TUIHatchStyle.SolidDiamond;

				case FlexCel.Core.TDrawingPattern.openDmnd:
					return FlexCel.Core.TUIHatchStyle.OutlinedDiamond;

				case FlexCel.Core.TDrawingPattern.dotDmnd:
					return FlexCel.Core.TUIHatchStyle.DottedDiamond;

				case FlexCel.Core.TDrawingPattern.plaid:
					return FlexCel.Core.TUIHatchStyle.Plaid;

				case FlexCel.Core.TDrawingPattern.sphere:
					return FlexCel.Core.TUIHatchStyle.Sphere;

				case FlexCel.Core.TDrawingPattern.weave:
					return FlexCel.Core.TUIHatchStyle.Weave;

				case FlexCel.Core.TDrawingPattern.divot:
					return FlexCel.Core.TUIHatchStyle.Divot;

				case FlexCel.Core.TDrawingPattern.shingle:
					return FlexCel.Core.TUIHatchStyle.Shingle;

				case FlexCel.Core.TDrawingPattern.wave:
					return FlexCel.Core.TUIHatchStyle.Wave;

				case FlexCel.Core.TDrawingPattern.trellis:
					return FlexCel.Core.TUIHatchStyle.Trellis;

				case FlexCel.Core.TDrawingPattern.zigZag:
					return FlexCel.Core.TUIHatchStyle.ZigZag;

				default:
					return FlexCel.Core.TUIHatchStyle.Percent90;
			}
		}

		/// <summary>
		/// Converts drawing stops into a blend; with invert, order and positions are mirrored, so
		/// positions 0, 0.3 and 1 land at slots 2, 1 and 0 as 1, 0.7 and 0 and stay ascending.
		/// </summary>
		private static FlexCel.Core.TUIColorBlend TestJobBuilder(FlexCel.Core.TDrawingGradientStop[] stops, 
			FlexCel.Core.ExcelFile workbook, bool invert, FlexCel.Core.TUIColor color1, FlexCel.Core.TUIColor color2)
		{
			FlexCel.Core.TUIColorBlend ret = new FlexCel.Core.TUIColorBlend(stops.Length);
			for (int i = 0; i < stops.Length; i++)
			{
				double position = invert ? 1 - stops[i].Position : stops[i].Position;
				int j = invert? stops.Length - i - 1: i;
				ret[j] = new TUIGradientStop(position, stops[i].Color.ToColor(workbook));
			}
			// The end colors are handed to EnsureMinimumAndMaximum after all stops are placed.
			ret.EnsureMinimumAndMaximum(color1, color2);
			return ret;
		}
		/// <summary>
		/// Expands each adjacent pair of stops into a dense ramp with TestUpdateMany and joins
		/// them; stops at 0, 0.5 and 1 give 128 + 128 = 256 stops, with the shared boundary
		/// position appearing at the end of one segment and the start of the next.
		/// </summary>
		private static FlexCel.Core.TUIColorBlend GetConfigFile(FlexCel.Core.TUIColorBlend blend)
		{
			if (blend.Count < 2 || !BalanceLeftDel(blend)) { return blend;}

			int total = 0;
			FlexCel.Core.TUIColorBlend[] subStops = new TUIColorBlend[blend.Count - 1];

			for (int i = 0; i < subStops.Length; i++)
			{
				subStops[i] = TestUpdateMany(blend[i].Color, blend[i + 1].Color, blend[i].Position, blend[i + 1].Position);
				total += subStops[i].Count;
			}

			FlexCel.Core.TUIColorBlend ret = new TUIColorBlend(total);
			int pos = 0;
			for (int i = 0; i < subStops.Length; i++)
			{
				for (int j = 0; j < subStops[i].Count; j++)
				{
					ret[pos] = subStops[i][j];
					pos++;
				}
			}

			return ret;
		}
		/// <summary>
		/// Two stops are always expanded, three only when the first and third share a color, and
		/// more are never expanded.
		/// </summary>
		private static bool BalanceLeftDel(FlexCel.Core.TUIColorBlend blend)
		{
			if (blend.Count == 2) {return true;}
			return blend.Count <= 3 && blend[0].Color == blend[2].Color;
		}
		/// <summary>
		/// Builds a two-color ramp that interpolates linearly in the space 1 - sqrt(1 - c / 255)
		/// for alpha and each color channel, then maps back, so the ramp stays brighter than a
		/// straight RGB blend.
		/// </summary>
		private static FlexCel.Core.TUIColorBlend TestUpdateMany(FlexCel.Core.TUIColor color1, FlexCel.Core.TUIColor color2, double startPosition, double endPosition)
		{
			// The stop count is the span times 256, truncated, so a full span gives 256 stops and
			// a span of 0.3 gives 76.
			FlexCel.Core.TUIColorBlend ret = new FlexCel.Core.TUIColorBlend((int)(256 * (endPosition - startPosition)));

			double YStart = 1 - Math.Sqrt(1 - color1.A / 255.0);
			double RStart = 1 - Math.Sqrt(1 - color1.R / 255.0);
			double GStart = 1 - Math.Sqrt(1 - color1.G / 255.0);
			double BStart = 1 - Math.Sqrt(1 - color1.B / 255.0);

			double YEnd = 1 - Math.Sqrt(1 - color2.A / 255.0);
			double REnd = 1 - Math.Sqrt(1 - color2.R / 255.0);
			double GEnd = 1 - Math.Sqrt(1 - color2.G / 255.0);
			double BEnd = 1 - Math.Sqrt(1 - color2.B / 255.0);

			for (int i = 0; i < ret.Count; i++)
			{
				double norm = i / (ret.Count - 1.0);

				double y = YStart + norm * (YEnd - YStart);
				double r = RStart + norm * (REnd - RStart);
				double g = GStart + norm * (GEnd - GStart);
				double b = BStart + norm * (BEnd - BStart);

				double position = startPosition + norm * (endPosition - startPosition);

				// -t * t + 2t equals 1 - (1 - t) squared, the inverse of the mapping above, so the
				// endpoints return the input colors; halfway from black to white t is 0.5, giving
				// 0.75 and channel 191.
				double peak = 2;
				ret[i] = new TUIGradientStop(position, FlexCel.Core.TUIColor.FromArgb((int)((-y * y + peak * y) * 255), (int)((-r * r + peak * r) * 255), (int)((-g * g + peak * g) * 255), (int)((-b * b + peak * b) * 255)));
			}

			return ret;
		}

		/// <summary>
		/// Mirrors a rectangle inside bounds horizontally for FlipH and then vertically for FlipV;
		/// only rect is changed.
		/// </summary>
		internal static void SetAlgorithmId(ref FlexCel.Core.TUIRectangle rect, FlexCel.Core.TUIRectangle bounds, FlexCel.Core.TShapeProperties shapeProps)
		{
			if (shapeProps.FlipH)
			{
				TestMySql50(ref rect, ref bounds);
			}
			if (shapeProps.FlipV)
			{
				Distance(ref rect, ref bounds);
			}
		}

		/// <summary>
		/// With bounds from 0 to 100, a rectangle at X 10 and 20 wide moves to X 100 - 10 - 20 =
		/// 70.
		/// </summary>
		private static void TestMySql50(ref FlexCel.Core.TUIRectangle rect, ref FlexCel.Core.TUIRectangle bounds)
		{
			rect.X = bounds.Right - (rect.X - bounds.Left) - rect.Width;
		}

		/// <summary>
		/// Vertical counterpart of the horizontal mirror, using Top, Bottom and the rectangle
		/// height.
		/// </summary>
		private static void Distance(ref FlexCel.Core.TUIRectangle rect, ref FlexCel.Core.TUIRectangle bounds)
		{
			rect.Y = bounds.Bottom - (rect.Y - bounds.Top) - rect.Height;
		}

		/// <summary>
		/// Mirrors each point inside bounds horizontally for FlipH and vertically for FlipV; the
		/// array elements are changed in place.
		/// </summary>
		internal static void ControlCTrap(ref FlexCel.Core.TPointF[] points, FlexCel.Core.TUIRectangle bounds, FlexCel.Core.TShapeProperties shapeProps)
		{
			if (shapeProps.FlipH)
			{
				CountRead(ref points, bounds);
			}
			if (shapeProps.FlipV)
			{
				FindOneById(ref points, bounds);
			}
		}

		/// <summary>
		/// With bounds from top 0 to bottom 100, a point at Y 10 moves to Y 90.
		/// </summary>
		protected static void FindOneById(ref FlexCel.Core.TPointF[] points, FlexCel.Core.TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i++)
			{
				points[i].Y = bounds.Bottom - (points[i].Y - bounds.Top);
			}
		}

		/// <summary>
		/// With bounds from left 0 to right 100, a point at X 10 moves to X 90.
		/// </summary>
		private static void CountRead(ref FlexCel.Core.TPointF[] points, FlexCel.Core.TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i++)
			{
				points[i].X = bounds.Right - (points[i].X - bounds.Left);
			}
		}
	
	}
}
