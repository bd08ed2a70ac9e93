/*
 * Renders freeform shapes and several form controls onto Canvas at Zoom scale. For freeforms,
 * QueueResize reads a vertex record and a guide record from the shape options. It resolves each
 * coordinate through LoadData and UnmapMember, which call each other for guide references with a
 * depth cap of 128. It then maps the results from the geo box onto Coords and draws according to
 * the path type. WritePages and FlushLog turn one segment command and its count into points
 * appended to a shared output list, converting four-point groups into arc points. The control
 * methods draw their widget and return the rectangle left for label, caption or item text.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class TShapeRenderer : TBaseObjectRenderer
	{
		/// <summary>
		/// Consumes one path segment: the low five bits of thinkTime pick the command, capacity is
		/// its point count, and n is the running index into points, advanced past what the segment
		/// used. Returns false only when an arc group would read outside points; commands 11 and 12
		/// clear the fill and line flags in setOutput and leave n unchanged.
		/// </summary>
		private static bool WritePages(TPointF[] points, List<TPointF> sequence, byte capacity, byte thinkTime, ref int n, int block, ref NodeOutput setOutput)
		{
			int mask = capacity;
			switch (thinkTime & 0x1F)
			{
				case 0: //End
					n += mask;
					break;
				case 1: //Moveto
					n += mask;
					break;
				case 2: //LineTo

					n += mask;
					break;
				case 3: //CurveTo
					// Each arc group takes four points, so a count of 8 yields two arcs; a
					// remainder below 4 is neither converted nor skipped, because n moves by 4 per
					// group rather than by the full count.
					for (int i = 0; i < mask / 4; i++)
					{
						// The check covers all four reads, n to n+3, that FlushLog makes; a
						// failure abandons the whole segment.
						if (n >= 0 && n + 3 < points.Length)
							FlushLog(points, sequence, n, false);
						else
							return false;
						n += 4;
					}
					break;
				case 4: //AngleEllipseTo
					for (int i = 0; i < mask / 4; i++)
					{
						if (n >= 0 && n + 3 < points.Length)
							FlushLog(points, sequence, n, false);
						else
							return false;
						n += 4;
					}
					break;
				// Commands 5 and 6 pass true to FlushLog, which swaps the order in which the two
				// angles are handed to TArcToBezier compared with commands 3 and 4.
				case 5: //ArcTo
					for (int i = 0; i < mask / 4; i++)
					{
						if (n >= 0 && n + 3 < points.Length)
							FlushLog(points, sequence, n, true);
						else
							return false;
						n += 4;
					}
					break;
				case 6: //Clock wise ArcTo
					for (int i = 0; i < mask / 4; i++)
					{
						if (n >= 0 && n + 3 < points.Length)
							FlushLog(points, sequence, n, true);
						else
							return false;
						n += 4;
					}
					break;
				case 7: //EscapePressed
					n += mask;
					break;
				case 8: //Close
					n += mask;
					break;
				case 9: //End
					// Copies vertices starting at n, and the copy is capped at the
					// array length, so a large count cannot index past the end.
					for (int i = 0; i < mask && n + i < points.Length; i++)
					{
						sequence.Add(points[n + i]);
					}
					n += mask;
					break;
				case 11: //NoFill
					setOutput.ConfirmCreate = false;
					break;
				case 12: //NoLine
					setOutput.ThreadPattern = false;
					break;
				default:
					n += mask;
					break;
			}
			return true;
		}

		/// <summary>
		/// Turns four points into arc points. The first two are opposite corners of the ellipse's
		/// bounding box, whose midpoint is the centre and whose half-extents are the radii; the
		/// last two give the start and end directions from the centre. Example: corners (0,0) and
		/// (100,50) give centre (50,25) and radii 50 and 25, and a direction point at (100,25)
		/// gives angle 0.
		/// </summary>
		private static void FlushLog(TPointF[] points, List<TPointF> sequence, int index, bool isReverse)
		{
			double doubleE = (points[index].X + points[index + 1].X) / 2;
			double doubleF = (points[index].Y + points[index + 1].Y) / 2;
			double doubleG = Math.Abs(points[index].X - doubleE);
			double doubleH = Math.Abs(points[index].Y - doubleF);

			double doubleC = Math.Atan2(points[index + 2].Y - doubleF, points[index + 2].X - doubleE);
			double doubleD = Math.Atan2(points[index + 3].Y - doubleF, points[index + 3].X - doubleE);

			// With isReverse false the arc is computed from the fourth point's angle to the
			// third's and the list is reversed afterward; with true it is computed from third to
			// fourth and kept as is.
			double startAngle = isReverse ? doubleC : doubleD;
			double endAngle = isReverse ? doubleD : doubleC;

			TPointF[] list = TArcToBezier.ReplaceAll(doubleE, doubleF, doubleG, doubleH, 0, startAngle, endAngle);
			if (!isReverse) Array.Reverse(list);

			// Adds two control points before the arc so that the joining cubic segment is a
			// straight line from the previous point. An empty path starts at the arc start.
			if (sequence.Count > 0)
			{
				// Both adds read the current last element, so the second copies the point the
				// first just added: the result is two copies of the previous end point.
				sequence.Add(sequence[sequence.Count - 1]);
				sequence.Add(sequence[sequence.Count - 1]);
			}
			else
			{
				sequence.AddRange(list);
				return;
			}
			sequence.AddRange(list);
		}

		/// <summary>
		/// Draws a freeform shape. Vertices in geo units (default box 0..21600) are mapped onto
		/// Coords. For example, with the default box, x = 10800 maps to the horizontal middle.
		/// </summary>
		internal TUIRectangle QueueResize()
		{
			// The geo box defaults to 0..21600 on both axes when the options are unset; vertices
			// and guide results are expressed in these units.
			double left = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
			double right = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
			double top = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
			double bottom = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);
			double width = right - left;
			double height = bottom - top;

			byte[] verticesRec = ShapeProperties.ShapeOptions.AsByteArray(TShapeOption.pVertices);
			// Coords is returned with nothing drawn when vertices are missing, the box has zero
			// width or height (both are divisors below), or the record has no data past its
			// six-byte header.
			if (verticesRec == null || width == 0 || height == 0 || verticesRec.Length <= 6) return Coords;
			// Header layout: bytes 0-1 hold the vertex count, bytes 4-5 a size code for each
			// vertex, which BatchInsert interprets.
			int verticesStep = BitConverter.ToUInt16(verticesRec, 4);
			byte[] segmentsRec = ShapeProperties.ShapeOptions.AsByteArray(TShapeOption.pGuides);

			// The count is read as a signed 16-bit value and clamped, so a negative count yields
			// an empty array.
			TPointF[] verticesArray = new TPointF[Math.Max(0, (int)BitConverter.ToInt16(verticesRec, 0))];
			for (int index = 0; index < verticesArray.Length; index++)
			{
				TPoint point = BatchInsert(verticesRec, index, verticesStep);
				// Each coordinate may be a guide reference, so it is resolved through LoadData
				// before mapping. Example: geo box 0..21600, Coords.Left 100 and Width 200,
				// resolved x 5400 gives 100 + 200 * 0.25 = 150.
				verticesArray[index] = new TPointF(
					Coords.Left + Coords.Width * (LoadData(point.X, segmentsRec, 0, ShapeProperties, Coords, width, height) - left) / width,
					Coords.Top + Coords.Height * (LoadData(point.Y, segmentsRec, 0, ShapeProperties, Coords, width, height) - top) / height);
			}
			// Passed by ref, so it may replace verticesArray before anything is drawn.
			TBaseObjectRenderer.OnViewCreate(ref verticesArray, Coords, ShapeProperties);
			using (TUIBrush fillBrush = IsConvertible())
			{
				using (TUIPen outLine = Unmap2())
				{
					// Path type defaults to 4, the segment-driven path.
					switch (ShapeProperties.ShapeOptions.AsLong(TShapeOption.shapePath, 4))
					{
						case 0: //Lines
							// The open polyline is stroked only when Clipping is 0; the fill is a
							// separate call with a null pen, so no closing edge is stroked.
							if (Clipping == 0) Canvas.DrawLines(outLine, verticesArray);
							if (fillBrush != null) Canvas.DrawAndFillPolygon(null, fillBrush, verticesArray, Clipping);
							break;

						case 1: //LinesClosed
							Canvas.DrawAndFillPolygon(outLine, fillBrush, verticesArray, Clipping);
							break;

						case 2: //Curves
							Canvas.DrawAndFillBeziers(outLine, fillBrush, verticesArray, false, Clipping);
							break;

						case 3: //CurvesClosed
							// Unlike the other cases, this call passes no Clipping argument.
							Canvas.DrawAndFillBeziers(outLine, fillBrush, verticesArray, true);
							break;

						case 4: //Complex
							// GetLines splits the vertices into parts, each with its own points,
							// closed flag and fill and line switches; a null result draws nothing.
							NodeOutput[] allPartsOfLine = GetLines(verticesArray, ShapeProperties);
							if (allPartsOfLine == null) return Coords;
							for (int i = 0; i < allPartsOfLine.Length; i++)
							{
								NodeOutput output = allPartsOfLine[i];
								// A part with its line flag cleared gets a null pen and one with
								// fill cleared gets a null brush, so each part can be outline
								// only, fill only, both or neither.
								TUIPen page = output.ThreadPattern ? outLine : null;
								TUIBrush brush = output.ConfirmCreate ? fillBrush : null;
								// A part without points stops drawing, so any later parts are left
								// undrawn.
								if (output.PQQRTermType == null) return Coords;
								Canvas.DrawAndFillBeziers(page, brush, output.PQQRTermType, output.Ambdata, Clipping);
							}
							break;
					}
				}
			}
			return Coords;
		}



		/// <summary>
		/// Loads a value depending on its decoding.
		/// </summary>
		private static double LoadData(int g, byte[] complexData, int levelCount, TShapeProperties fontOptions, TUIRectangle fileViewBox, double width, double height)
		{
			// Guides can refer to other guides through UnmapMember, which adds one to levelCount
			// per hop; past 128 the value is 0, which ends reference cycles.
			if (levelCount > 128) return 0; //Recursive functions?

			uint pOrigin = (uint)g;
			// Only 0x80000000 to 0x8000007F are guide references, giving 128 slots; any other
			// value is a literal coordinate. Example: -5 becomes 0xFFFFFFFB as uint and is
			// returned as -5.
			if (pOrigin < 0x80000000 || pOrigin > 0x8000007F) return g;

			pOrigin -= 0x80000000;
			if (complexData == null) return 0;

			// Guide entries are eight bytes each after a six-byte header: a flags word, then three
			// 16-bit arguments. Example: guide 2 starts at byte 22 and needs a record of at least
			// 30 bytes; a shorter one gives 0.
			int byteOffset = (int)(6 + pOrigin * 8);
			if (complexData.Length < byteOffset + 8) return 0;
			ushort entryMask = BitConverter.ToUInt16(complexData, byteOffset);
			// The low 13 bits select the operation; bits 13, 14 and 15 mark whether arguments A, B
			// and C are references resolved by UnmapMember rather than plain constants.
			ErrorCodeProc fontPath = (ErrorCodeProc)(entryMask & 0x1FFF);
			bool queueUp = ((entryMask >> 13) & 1) != 0;
			bool timeSlot = ((entryMask >> 14) & 1) != 0;
			bool capacity = ((entryMask >> 15) & 1) != 0;

			double doubleA = UnmapMember(BitConverter.ToUInt16(complexData, byteOffset + 2), queueUp, complexData, levelCount, fontOptions, fileViewBox, width, height);
			double doubleB = UnmapMember(BitConverter.ToUInt16(complexData, byteOffset + 4), timeSlot, complexData, levelCount, fontOptions, fileViewBox, width, height);
			double doubleC = UnmapMember(BitConverter.ToUInt16(complexData, byteOffset + 6), capacity, complexData, levelCount, fontOptions, fileViewBox, width, height);

			switch (fontPath)
			{
				// Example: A=10, B=4, C=3 gives 11 here; the next case gives 10*4/3 but returns 0
				// when C is 0 instead of dividing.
				case ErrorCodeProc.StartMouseXY: return doubleA + doubleB - doubleC;
				case ErrorCodeProc.Function: return doubleC == 0 ? 0 : doubleA * doubleB / doubleC;

				case ErrorCodeProc.InputStream: return (doubleA + doubleB) / 2.0;
				case ErrorCodeProc.TimeDateStamp: return Math.Abs(doubleA);

				case ErrorCodeProc.DefaultPooled: return Math.Min(doubleA, doubleB);
				case ErrorCodeProc.EscapePressed: return Math.Max(doubleA, doubleB);

				// Picks B when A is positive and C otherwise, including when A is exactly 0.
				case ErrorCodeProc.NFileSizeHigh: return doubleA > 0 ? doubleB : doubleC; //Returns y if x>0.

				case ErrorCodeProc.SliceSize: return Math.Sqrt(Math.Pow(doubleA, 2) + Math.Pow(doubleB, 2) + Math.Pow(doubleC, 2));

				// Angle arguments are converted to radians through SendPost before they reach
				// Math.
				case ErrorCodeProc.PropertyAccess: return Math.Atan2(SendPost(doubleB), SendPost(doubleA));
				case ErrorCodeProc.StorageKey: return doubleA * Math.Sin(SendPost(doubleB));
				case ErrorCodeProc.FnDo9: return doubleA * Math.Cos(SendPost(doubleB));

				case ErrorCodeProc.HmacSha256: return doubleA * Math.Cos(Math.Atan2(SendPost(doubleC), SendPost(doubleB)));
				case ErrorCodeProc.ActiveObjects: return doubleA * Math.Sin(Math.Atan2(SendPost(doubleC), SendPost(doubleB)));

				case ErrorCodeProc.RedirectUrl: return Math.Sqrt(doubleA);

				// B and C are scaled by 65536 before being combined with A.
				case ErrorCodeProc.ResolveLinkTos: return doubleA + doubleB * 65536 - doubleC * 65536;
				case ErrorCodeProc.OverheadValid: return doubleC * Math.Sqrt(1 - Math.Pow(doubleA / doubleB, 2));
				case ErrorCodeProc.SeqRange3: return doubleA * Math.Tan(SendPost(doubleB));
			}
			// Operation codes not listed above produce 0.
			return 0;
		}

		/// <summary>
		/// The argument is truncated to a whole number before TShapeOptionList.ToJson converts it;
		/// the result is read as degrees, so a result of 180 becomes π.
		/// </summary>
		private static double SendPost(double angleA)
		{
			return TShapeOptionList.ToJson((long)angleA) * Math.PI / 180.0;
		}

		/// <summary>
		/// Unmaps a value (constant or position)
		/// </summary>
		private static double UnmapMember(ushort constantOrPosition, bool isPosition, byte[] complexData, int loopCount, TShapeProperties fontOptions, TUIRectangle fileViewBox, double width, double height)
		{
			// A constant argument is returned as is, so constants range from 0 to 65535 and cannot
			// be negative.
			if (!isPosition) return constantOrPosition;
			double y = 0;

			switch (constantOrPosition)
			{
				// Selectors 0x140-0x143 read the geo box size passed down from QueueResize: half
				// width, half height, width and height.
				case 0x140: //f_geo_w
					return width / 2;

				case 0x141: //f_geo_h
					return height / 2;

				case 0x142: //f_geoWidth
					return width;

				case 0x143: //f_geoHeight
					return height;

				// Adjust values default to 0 when the shape does not set them.
				case 0x147: //f_adjustValue
					return fontOptions.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);

				case 0x148: //f_adjust2Value
					return fontOptions.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);

				case 0x149: //f_adjust3Value
					return fontOptions.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);

				case 0x14A: //f_adjust4Value
					return fontOptions.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);

				case 0x14B: //f_adjust5Value
					return fontOptions.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);

				case 0x14C: //f_adjust6Value
					return fontOptions.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);

				case 0x14D: //f_adjust7Value
					return fontOptions.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);

				case 0x14E: //f_adjust8Value
					return fontOptions.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);

				case 0x153: //f_xLimo
					// These two selectors default to 0x80000000 when the option is unset.
					return fontOptions.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 0x80000000);

				case 0x154: //f_yLimo
					return fontOptions.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 0x80000000);

				// This selector and 0x4F7 both yield 0 through y.
				case 0x1FC: //f_geoLeft
					return y;

				case 0x4F7: //f_pWidth
					return y;

				case 0x4F8: //f_pHeight
					// Dividing by 4/3 is multiplying by 0.75: a view box 400 wide gives 300.
					return fileViewBox.Width / (4.0 / 3.0);

				default:
					// Selectors 0x400-0x47F name guides 0-127; the selector is rebuilt as the
					// 0x80000000-based code LoadData expects, with the depth counter incremented.
					// Example: 0x403 becomes 0x80000003, guide 3.
					if (constantOrPosition >= 0x400 && constantOrPosition <= 0x47F)
						return LoadData(unchecked((int)(uint)(0x80000000L + (constantOrPosition - 0x400))), complexData, loopCount + 1, fontOptions, fileViewBox, width, height);
					break;
			}
			// Unrecognized selectors give 0.
			return 0;
		}


		/// <summary>
		/// Reads one vertex from the data after the six-byte header using the size code: 2 means
		/// two signed bytes, 4 two signed 16-bit values, 0xFFF0 two unsigned 16-bit values and 8
		/// two 32-bit values. Bound checks use long arithmetic so a large index cannot overflow;
		/// out-of-range or unknown codes yield (0,0). Example: code 4 with index 3 reads bytes
		/// 18-21 and needs a length of at least 22.
		/// </summary>
		private static TPoint BatchInsert(byte[] verticesRec, int index, int verticesStep)
		{
			switch (verticesStep)
			{
				case 0x0002:
					if (6L + ((long)index + 1) * 2 > verticesRec.Length) break;
					return new TPoint((sbyte)verticesRec[6 + (index * 2)], (sbyte)verticesRec[6 + (index * 2) + 1]);
				case 0xFFF0:
					if (6L + ((long)index + 1) * 4 > verticesRec.Length) break;
					return new TPoint(BitConverter.ToUInt16(verticesRec, 6 + (index * 4)), BitConverter.ToUInt16(verticesRec, 6 + (index * 4) + 2));
				case 0x0004:
					if (6L + ((long)index + 1) * 4 > verticesRec.Length) break;
					return new TPoint(BitConverter.ToInt16(verticesRec, 6 + (index * 4)), BitConverter.ToInt16(verticesRec, 6 + (index * 4) + 2));
				case 0x0008:
					if (6L + ((long)index + 1) * 8 > verticesRec.Length) break;
					return new TPoint(BitConverter.ToInt32(verticesRec, 6 + (index * 8)), BitConverter.ToInt32(verticesRec, 6 + (index * 8) + 4));
			}
			return new TPoint(0, 0);
		}




		#region IListItem Members

		/// <summary>
		/// Draws a checkbox square at the left of Coords and returns the area to its right for the
		/// label. All sizes scale with Zoom; at Zoom 1 the square is 9 wide, starts 3 in from the
		/// left edge, and its centre sits 0.72 toward Top from the middle of Coords.
		/// </summary>
		public TUIRectangle RouteInputFor(int index)
		{
			double boxSize = 4.5 * Zoom;
			double barWidth = 2.0 * boxSize;
			double bigTickWidth = boxSize / 2.5;
			double tickWidth = boxSize / 2;
			double whidth = Zoom * 0.72;
			double top = (Coords.Top + Coords.Bottom) / 2 - whidth;
			double left = Coords.Left + 3 * Zoom;

			TCheckboxState ch = Workbook.GetCheckboxState(index, ShapeProperties.ObjectPath);
			// The indeterminate state gets a 50% hatch; other states get plain white.
			using (TUIBrush fill = AddNewChunk(ch))
			{
				using (TUIPen outline = FromOldFormat(Colors.Black, Zoom))
				{
					Canvas.DrawAndFillRectangle(outline, fill, left, top - boxSize, barWidth, barWidth);
				}
			}

			if (ch == TCheckboxState.Checked)
				using (TUIPen outline = FromOldFormat(Colors.Black, 1.5 * Zoom))
				{
					// Relative to the box's left edge and centre line at Zoom 1, the tick runs
					// from (1.8, 0) through (4.5, +2.25) to (7.2, -2.25).
					Canvas.DrawLines(outline, new TPointF[] { new TPointF(left + bigTickWidth, top), new TPointF(left + boxSize, top + tickWidth), new TPointF(left + barWidth - bigTickWidth, top - tickWidth) });
				}

			// The label starts 13 * Zoom right of Coords.Left, made of a 4 gap plus the 9-wide
			// box; the width is passed unchanged and the height shrinks by 1.44 * Zoom.
			double newRectangleX = (4 * Zoom) + barWidth;
			return new TUIRectangle(Coords.Left + newRectangleX, Coords.Top, Coords.Width, Coords.Height - 2 * whidth);
		}

		private static TUIBrush AddNewChunk(TCheckboxState check)
		{
			if (check == TCheckboxState.Indeterminate)
				return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);

			return TUISolidBrush.Create(Colors.White);
		}

		/// <summary>
		/// Draws a radio button with the checkbox layout: a white circle of radius 4.5 * Zoom
		/// centred at (left + 4.5 * Zoom, top), plus a black circle of half that radius when
		/// selected. It returns the same label rectangle, shifted 13 * Zoom right.
		/// </summary>
		public TUIRectangle GetInstance(int index)
		{
			double boxSize = 4.5 * Zoom;
			double whidth = Zoom * 0.72;
			double top = (Coords.Top + Coords.Bottom) / 2 - whidth;
			double left = Coords.Left + 3 * Zoom;

			bool isSelected = Workbook.GetRadioButtonState(index, ShapeProperties.ObjectPath);

			TPointF[] polyLine = TArcToBezier.ReplaceAll(left + boxSize, top, boxSize, boxSize, 0, 0, Math.PI * 2);
			using (TUIPen outline = FromOldFormat(Colors.Black, Zoom))
			{
				Canvas.DrawAndFillBeziers(outline, Canvas.BrushesWhite, polyLine, true);
				if (isSelected)
				{
					double smallSize = boxSize / 2;
					TPointF[] selectedPolyLine = TArcToBezier.ReplaceAll(left + boxSize, top, smallSize, smallSize, 0, 0, Math.PI * 2);
					Canvas.DrawAndFillBeziers(outline, Canvas.BrushesBlack, selectedPolyLine, true);
				}
			}

			double newRectangleX = (4 * Zoom) + 2 * boxSize;
			return new TUIRectangle(Coords.Left + newRectangleX, Coords.Top, Coords.Width, Coords.Height - 2 * whidth);
		}

		/// <summary>
		/// Draws a frame around Coords with a caption from the shape text, leaving a gap in the top
		/// edge for it, and returns the caption rectangle. Without text, the full rectangle is
		/// drawn with the other pen variant and Coords is returned.
		/// </summary>
		public TUIRectangle ImportRegex(int index)
		{
			if (ShapeProperties.Text == null || ShapeProperties.Text.Length == 0)
			{
				using (TUIPen outline = SerializeEnum(true)) Canvas.DrawRectangle(outline, Coords.Left, Coords.Top, Coords.Width, Coords.Height);
				return Coords;
			}

			// Falls back to Arial 10 unless the first run of the first paragraph sets a positive
			// size or a Latin typeface.
			string fontName = "Arial";
			double size = 10;
			if (ShapeProperties.Text.ParagraphCount > 0
				&& ShapeProperties.Text.Paragraph(0).TextRunCount > 0)
			{
				TDrawingTextProperties tp = ShapeProperties.Text.Paragraph(0).TextRun(0).TextProperties;
				if (tp.Attributes.Size.HasValue && tp.Attributes.Size.Value > 0)
					size = (double)tp.Attributes.Size.Value / 100;

				if (tp.Latin.HasValue)
					fontName = tp.Latin.Value.TypefaceName(Workbook);
			}

			using (TUIFont f = TUIFont.Create(fontName, size))
			{
				double margin = 5;
				TTextAndUnicodeInfo txt = new TTextAndUnicodeInfo((TRichString)ShapeProperties.Text.ToString(), TFlxReadingOrder.Context);
				TUISize measure = Canvas.MeasureString(txt, f);

				// The caption box starts 5 * Zoom in from the left, is lifted so it straddles the
				// top edge, and is padded by 5 on each side. Example at Zoom 1 with text measuring
				// 40x12: left +5, top -7.25, width 50, height 22.
				TUIRectangle descriptionRec = new TUIRectangle(
					Coords.Left + (margin * Zoom),
					Coords.Top - ((measure.Height + margin / 2) / 2) * Zoom,
					(measure.Width + 2 * margin) * Zoom,
					(measure.Height + 2 * margin) * Zoom);

				using (TUIPen outline = SerializeEnum(false))
				{
					//Write lines bottom, left, right and top, skipping description.
					Canvas.DrawLine(outline, Coords.Left, Coords.Bottom, Coords.Right, Coords.Bottom);
					Canvas.DrawLine(outline, Coords.Left, Coords.Bottom, Coords.Left, Coords.Top);
					Canvas.DrawLine(outline, Coords.Right, Coords.Bottom, Coords.Right, Coords.Top);
					// The top edge is split at the caption box's left and right so the line does
					// not cross the caption.
					Canvas.DrawLine(outline, Coords.Left, Coords.Top, descriptionRec.Left, Coords.Top);
					Canvas.DrawLine(outline, descriptionRec.Right, Coords.Top, Coords.Right, Coords.Top);
				}

				return descriptionRec;
			}
		}

		/// <summary>
		/// Draws a white box with a silver border and lets ComputeFuture lay out its inner area. It
		/// then shows the selected item: the value of the cell at the selected position in the
		/// linked input range, formatted with that cell's number format.
		/// </summary>
		public TUIRectangle TestGreenInfo(int instance, InputModel ot, IObjectPositionProvider endX)
		{
			TUIRectangle rectangle;
			using (TUIPen outline = FromOldFormat(Colors.Silver, Zoom))
			{
				Canvas.DrawAndFillRectangle(outline, Canvas.BrushesWhite, Coords.Left, Coords.Top, Coords.Width, Coords.Height);
				double simSize = Math.Min(Coords.Height, Coords.Width);
				rectangle = ComputeFuture(Canvas, Zoom, Coords, outline, simSize, false, false);
			}

			int selection = Workbook.GetObjectSelection(instance, ShapeProperties.ObjectPath); //That's nonsense, but is like this in Excel.
			// The selection is 1-based; 0 or less means nothing is chosen, and Coords is returned
			// without text.
			if (selection <= 0) return Coords;

			TCellAddressRange linkedRange = Workbook.GetObjectInputRange(instance, ShapeProperties.ObjectPath);
			if (linkedRange == null) return Coords;

			int firstRow = linkedRange.TopLeft.Row;
			int lastRow = linkedRange.BottomRight.Row;

			// Example: linked rows 5 to 9 with selection 3 give row 7; selection 6 gives row 10,
			// which is beyond the range, so no text is drawn.
			int checkedRow = firstRow + selection - 1;
			if (checkedRow > lastRow) return Coords;

			int xf = -1;
			// A range without a sheet name is read from the active sheet.
			int sheetInd = string.IsNullOrEmpty(linkedRange.TopLeft.Sheet) ? Workbook.ActiveSheet : Workbook.GetSheetIndex(linkedRange.TopLeft.Sheet);
			// GetCellValue fills xf with the cell's format index, which GetFormat then needs; the
			// value is read from the range's first column.
			TRichString str = (TRichString)TFlxNumberFormat.FormatValue(Workbook.GetCellValue(sheetInd, checkedRow, linkedRange.TopLeft.Col, ref xf), Workbook.GetFormat(xf).Format, Workbook);
			if (str == null) return rectangle;

			// rectangle is passed by ref, so the returned value reflects any change CanProcess3
			// makes.
			CanProcess3(Canvas, Workbook, Zoom, ot, RETURN, endX, ref rectangle, str);

			return rectangle;
		}
		#endregion  //IListItem Members
	}
}
