/*
 * Lays out and draws one chart axis label. SetEndpoint asks AddProperty whether the label at an
 * index is shown and how many slots apart shown labels are. It then picks an alignment from the
 * rotation and the axis direction, and measures the label in RemoveRight, retrying wider when
 * words split. The box is offset by TestSeconds and mirrored by UpdateRecord before it is drawn.
 * Label text and color move between consecutive calls through ref parameters, and each drawn box
 * widens two running bounds on the axis info through AddWarningOnly.
 */
using System;

namespace FlexCel.Render
{
	internal partial class TChartRenderer : TBaseChartRenderer
	{
		/// <summary>
		/// Returns true when the label at index iterator must be skipped, and gives the spacing
		/// between drawn labels in additionalCount. A missing label setting or LabelPosition 0
		/// hides every label.
		/// </summary>
		private static bool AddProperty(TAxisInfo roomNumber, int iterator, FlexCel.Core.TUISize dimensions, double panX, double transformCount, out int additionalCount)
		{
			additionalCount = 1;
			if (roomNumber.FIsAggregated == null || roomNumber.FIsAggregated.LabelPosition == 0)
				return true;

			if (roomNumber.UncachedChunk is {DoNotDrawLabelsIfNotDrawingAxis: true} && roomNumber.UncachedChunk.MainAxis is not {Line: {HasLine: true}})
				return true;

			// A LabelFrequency of 0, or a missing Requests that leaves the default step of 1,
			// decides between automatic and fixed spacing below.
			if (roomNumber.Requests != null) additionalCount = roomNumber.Requests.LabelFrequency;
			if (additionalCount == 0)
			{
				if (roomNumber.SingleLine || CreateSocket(roomNumber))
				{
					additionalCount = 1;
				}
				else
				{
					// Example: transformCount 20 and panX 10 give a = 2.2; width 8 gives b = 5.55.
					// The step is Ceiling(2.2) = 3.
					double a = transformCount * 1.1 / panX; //1.1 is the typical width of a dot. I do this to have spaces among dots.
					double b = dimensions.Width * 6.94 / panX; //6.94 is the minimum label width.
					additionalCount = (int)Math.Ceiling(Math.Min(a, b));
					if (additionalCount < 1) additionalCount = 1;
				}
			}

			// Only indexes that are multiples of the step are drawn. With step 3, that is 0, 3, 6
			// and so on.
			if (additionalCount > 0 && iterator % additionalCount != 0)
				return true;

			return false;
		}


		private void SetEndpoint(TAxisCanvas pageObject, FlexCel.Core.InputModel stream, FlexCel.Core.TUIRectangle offsetXY, FlexCel.Core.TUIRectangle align, 
			TAxisInfo extensions, TAxisInfo iterator, FlexCel.Core.TUIBrush param0, double identity,
			bool isX, FlexCel.Core.TUIFont providedOutput, FlexCel.Core.TUITextDecoration strict, FlexCel.Core.TUISize compound, double convertToInterface, int additionalCount,
			int nrows, double vi1, double dx, double dy,
			ref string param8, ref string param9, ref FlexCel.Core.TUIColor param10, bool quoted, double noware)
		{
			// Here additionalCount is the label index, and passCount is the step between drawn
			// labels. param8 holds the previous label's text, and param9/param10 hold this label's
			// text and color from the prior call.
			if (AddProperty(extensions, additionalCount, compound, dx, noware, out int passCount))
				return;

			// Flips the side labels grow toward when the other axis is drawn reversed.
			var up = isX ^ iterator.EffectiveReverse;
			string rxTime = extensions.SingleLine? " " : "\n";
			FlexCel.Core.TUIColor fch;
			string rightTime;

			// At index 0 no earlier call has filled param9/param10, so this label's own text and
			// color are computed here.
			if (additionalCount == 0)
			{
				Repeat2(extensions, additionalCount, nrows, rxTime, vi1, out fch, out rightTime);
			}
			else
			{
				rightTime = param9;
				fch = param10;
			}
			// Looks ahead to the next drawn label, index plus step, and stores its text and color
			// for the next call.
			Repeat2(extensions, additionalCount + passCount, nrows, rxTime, vi1, out param10, out param9);

			var halignRx = FlexCel.Core.THFlxAlignment.center;
			var valignRx = isX ? FlexCel.Core.TVFlxAlignment.top : FlexCel.Core.TVFlxAlignment.bottom;

			if (!extensions.Horizontal)
			{
				halignRx = isX ? FlexCel.Core.THFlxAlignment.right : FlexCel.Core.THFlxAlignment.left;
				valignRx = FlexCel.Core.TVFlxAlignment.center;
			}

			// disambiguator is true only when the axis sets an explicit rotation. Otherwise the
			// angle comes from BaseSetup.
			var matchFlag = PauseTrigger(extensions, out var disambiguator);
			var du2 = Math.Abs(dy);
			// ndy is how far the box starts before the tick, per slot. Half of the slot centers
			// the box; 0 starts it at the tick; the full slot ends it at the tick.
			double ndy = du2 / 2;

			double cvGps = TRenderEngine.GetTextRotationAngle(matchFlag, out bool isNegative, false);
			double cv1 = extensions.SingleLine? 0 : cvGps;


			if (extensions.Horizontal)
			{
				if (cv1 is not 90 and not -90)
				{
					bool needsUpdate = (cv1 > 0 && up) || (cv1 < 0 && !up);
					bool direct = (cv1 > 0 && !up) || (cv1 < 0 && up);
					// The rotation sign, the axis side and Reversed together decide whether
					// the text is anchored at its right or left end. ndy moves with it, so the
					// anchor stays on the tick.
					if (needsUpdate && !extensions.Reversed || direct && extensions.Reversed)
					{
						halignRx = FlexCel.Core.THFlxAlignment.right;
						ndy = du2;
					}
					else if (needsUpdate && extensions.Reversed || direct && !extensions.Reversed)
					{
						halignRx = FlexCel.Core.THFlxAlignment.left;
						ndy = 0;
					}
				}
				else
				{
					if (!isX)
						valignRx = FlexCel.Core.TVFlxAlignment.bottom;
				}
			}
			else if (cvGps is not 90 and not -90)
			{
				bool needsUpdate = (cvGps > 0 && up) || (cvGps < 0 && !up);
				bool direct = (cvGps > 0 && !up) || (cvGps < 0 && up);

				if (needsUpdate && !extensions.Reversed || direct && extensions.Reversed)
				{
					valignRx = FlexCel.Core.TVFlxAlignment.top;
					ndy = 0;
				}
				else if (needsUpdate && extensions.Reversed || direct && !extensions.Reversed)
				{
					valignRx = FlexCel.Core.TVFlxAlignment.bottom;
					ndy = du2;
				}
			}
			else
			{
				if (!isX)
					halignRx = FlexCel.Core.THFlxAlignment.right;
			}

			double sin = Math.Sin(cvGps * Math.PI / 180);
			double cos = Math.Cos(cvGps * Math.PI / 180);

			var v1 = TAlignSide.SrcPtrs;
			var t = TVAlignSide.DeviceSubtype;
			TRenderEngine.RemoveRecord(halignRx, ref v1, out bool major);
			TRenderEngine.InitObj2(valignRx, cvGps, ref t);
			var st = passCount;
			// The step is passed as the row count, so the box spans passCount slots. Example: step
			// 3, slot 10, ndy 5 gives a box starting 15 before the tick and 30 wide.
			var snp = RemoveRight(
				pageObject, stream, offsetXY, align, extensions, iterator, identity, providedOutput, compound, convertToInterface, up, st, ndy, du2, rightTime, cvGps, isNegative, additionalCount, out var alignr,
				out var snp0, out var p0, out var di);

			// If the first measure reports SplitsWord, no text came before this label, and every label
			// is drawn, the label is measured again with 4 in place of the step.
			if (p0.SplitsWord && string.IsNullOrEmpty(param8) && string.IsNullOrEmpty(param9) && passCount == 1)
			{
				st = 4;
				snp = RemoveRight(pageObject, stream, offsetXY, align, extensions, iterator, identity, providedOutput, compound, convertToInterface, up, st, ndy, du2, rightTime, cvGps, isNegative, additionalCount, out alignr,
					out snp0, out p0, out di);
			}

			// Set before the empty-layout return below, so the next call sees this text as the
			// previous label even when nothing is drawn.
			param8 = rightTime;


			if (p0.Count <= 0)
				return;

			// Without an explicit rotation, BaseSetup reads OffsetPattern as the angle for
			// horizontal axes. Setting 45 makes later labels slant, and this label is left
			// undrawn.
			if (p0.SplitsWord && !disambiguator && extensions.OffsetPattern != 45 && quoted)
			{
				extensions.OffsetPattern = 45;
				return;
			}

			var pdffuh = TTextRenderer.AlignLines(out double[] pointsX, out double[] pointsY, alignr, t, ref v1, 0, cvGps, snp, 0, snp0,
				major, isNegative, sin, cos, p0, Workbook.Linespacing, valignRx, false);

			// The bounds in WholeDocument are taken before mirroring, and those in FleurCursor
			// after it. The order of these calls sets which box each one records.
			pdffuh = TestSeconds(extensions, isX, compound, pdffuh, snp, ref pointsX, ref pointsY, additionalCount);

			AddWarningOnly(ref extensions.WholeDocument, pdffuh);

			pdffuh = UpdateRecord(pageObject, extensions, iterator, pdffuh, p0, sin, cos, ref pointsX, ref pointsY);

			ContainsSingle(pageObject, offsetXY, extensions, param0, pdffuh);

			
			AddWarningOnly(ref extensions.FleurCursor, pdffuh);

			TTextRenderer.DrawText(Workbook, pageObject.Canvas, stream, Zoom, RETURN, pdffuh, offsetXY, pdffuh, pdffuh, 0,
				halignRx, valignRx, cvGps, fch, new TSubSuperscript(FlexCel.Core.TFlxFontStyles.None), snp0, p0, providedOutput, strict, di,
				pointsX, pointsY, 1);
		}

		/// <summary>
		/// Fills the label background only when the mode is Opaque and the box overlaps offsetXY.
		/// Boxes that merely touch its edges are not filled.
		/// </summary>
		private static void ContainsSingle(TAxisCanvas pageObject, FlexCel.Core.TUIRectangle offsetXY, TAxisInfo extensions, FlexCel.Core.TUIBrush param0, FlexCel.Core.TUIRectangle pdffuh)
		{
			if (extensions.FIsAggregated is { BackgroundMode: FlexCel.Core.TBackgroundMode.Opaque } &&
				!(pdffuh.Right <= offsetXY.Left || pdffuh.Left >= offsetXY.Right || pdffuh.Top >= offsetXY.Bottom || pdffuh.Bottom <= offsetXY.Top))
			{
				pageObject.Canvas.FillRectangle(param0, pdffuh);
			}
		}

		private static FlexCel.Core.TUIRectangle TestSeconds(TAxisInfo iterator, bool isX, FlexCel.Core.TUISize compound, FlexCel.Core.TUIRectangle pvidr, FlexCel.Core.TUIRectangle ringSize, ref double[] point_Array, ref double[] iterator_Array, int additionalCount)
		{
			var nwnrrp = pvidr;

			// Single-line horizontal labels sit around a circle. Index 0 moves up by its full
			// height. Labels in the first half of the turn move right by half their width, those
			// in the second half move left, and Reversed swaps the sides.
			if (iterator.Horizontal && iterator.SingleLine)
			{
				if (additionalCount == 0)
				{
					TTextRenderer.OffsetText(ref nwnrrp, point_Array, iterator_Array, 0, -pvidr.Height);
				}
				else
				{
					double howmany = iterator.ParamMax - iterator.ParamMin + 1;
					double mode = iterator.Reversed? -1 : 1;

					// Example: with 8 labels, index 2 moves right, index 6 moves left, and index 4
					// (exactly half) is not moved at all.
					if (additionalCount * 2 < howmany)
						TTextRenderer.OffsetText(ref nwnrrp, point_Array, iterator_Array, mode * pvidr.Width/2, -pvidr.Height/2);
					else if (additionalCount *2 > howmany)
						TTextRenderer.OffsetText(ref nwnrrp, point_Array, iterator_Array, -mode * pvidr.Width/2, -pvidr.Height/2);

				}
			}
			else
			{
				if (iterator.Horizontal)
				{
					if (!isX)
						TTextRenderer.OffsetText(ref nwnrrp, point_Array, iterator_Array, 0, - ringSize.Height - 1.6 * compound.Height);
				}
				else
				{
					if (isX)
						TTextRenderer.OffsetText(ref nwnrrp, point_Array, iterator_Array, - ringSize.Width - 2 * compound.Width, 0);
				}
			}

			return nwnrrp;
		}

		/// <summary>
		/// cvGps and cvh receive the sine and cosine of the label angle, not angles.
		/// </summary>
		private static FlexCel.Core.TUIRectangle UpdateRecord(TAxisCanvas pageObject, TAxisInfo iterator, TAxisInfo otherAxis, FlexCel.Core.TUIRectangle pvidr, TTextLines param12, double cvGps, double cvh, ref double[] point_Array, ref double[] iterator_Array)
		{
			var nwnrrp = pvidr;
			if (iterator.SingleLine)
			{
				if (iterator.Horizontal || pageObject.Canvas is FakeView)
					return nwnrrp;

				if (iterator.Reversed)
				{
					var splited = pageObject.BoundRect;
					var y = splited.Top;
					
					// Reflects the box across the middle of BoundRect. Example: bounds 0 to 100
					// and a box from 10 to 20 give a shift of 70, so the box ends up at 80 to 90.
					var newValue = splited.Bottom + y - nwnrrp.Top - nwnrrp.Bottom;

					TTextRenderer.OffsetText(ref nwnrrp, point_Array, iterator_Array, 0, newValue);
				}

				return nwnrrp;
			}

			if (otherAxis.Reversed || iterator.Reversed)
			{
				pageObject.MirrorText(iterator, otherAxis, ref nwnrrp, ref point_Array, ref iterator_Array,
						param12, cvGps, cvh);
			}

			return nwnrrp;
		}


		private FlexCel.Core.TUIRectangle RemoveRight(TAxisCanvas pageObject, FlexCel.Core.InputModel stream, FlexCel.Core.TUIRectangle offsetXY, FlexCel.Core.TUIRectangle align, 
			TAxisInfo extensions, TAxisInfo iterator, double identity, 
			FlexCel.Core.TUIFont providedOutput, FlexCel.Core.TUISize compound, double convertToInterface, bool isX, int nrows, double dx, double dy, string param8,
			double cvGps, bool isNegative, int matchFlag,
			out FlexCel.Core.TTextAndUnicodeInfo measurementTool, out FlexCel.Core.TUISize labelSize, out TTextLines moreRows, out TLineDescents context)
		{
			FlexCel.Core.TUIRectangle measure;
			if (extensions.Horizontal)
			{
				if (extensions.SingleLine)
				{
					var startXPoint = new FlexCel.Core.TPointF(
						(align.Left + align.Right)/2 ,
						(align.Top + align.Bottom)/2
						);

					var labelSideEndpoint = new FlexCel.Core.TPointF(
						startXPoint.X ,
						align.Top - 2 * Zoom
					);

					// Counts every label between ParamMin and ParamMax inclusive, so the index
					// maps to an even share of the full turn.
					double dangle = extensions.ParamMax - extensions.ParamMin + 1;

					// Fraction of a full turn. Example: index 2 of 8 labels gives -π/2;
					// Reversed reverses the direction.
					var fuse = - (matchFlag / dangle) * 2 * Math.PI;

					if (extensions.Reversed)
						fuse = -fuse;

					double cos = Math.Cos(fuse);
					double sin = Math.Sin(fuse);

					// The point 2 zoomed units above align is turned about align's center by the
					// angle, and the label box is centered on the result.
					var noobj = TestReplace(startXPoint, sin, cos, labelSideEndpoint);


					measure = new FlexCel.Core.TUIRectangle( noobj.X - dy/2, noobj.Y, dy, align.Height);
				}
				else
				{
					var y = identity;

					// y is mirrored for the axis and only sets the available height. The box
					// itself starts at the unmirrored identity.
					pageObject.MirrorTopByAxis(iterator, ref y, 0);

					// Font height left over after removing line spacing and descent. It separates
					// the label from the axis line.
					var cosinesHeight = compound.Height - Canvas.FontLinespacing(providedOutput) - Canvas.FontDescent(providedOutput);
					var yReal = identity + cosinesHeight;

					double dybj;

					if (isX)
					{
						// For one side, the height runs from below the label start down to
						// offsetXY.Bottom. For the other side, it runs from offsetXY.Top up to the
						// label start.
						dybj = offsetXY.Bottom - (y + cosinesHeight);
					}
					else
					{
						dybj = y - cosinesHeight - offsetXY.Top;
					}

					measure = new FlexCel.Core.TUIRectangle(convertToInterface - nrows * dx,
						yReal, nrows * dy, dybj);
				}
			}
			else
			{
				var qXRcond = identity;

				pageObject.MirrorLeftByAxis(iterator, ref qXRcond, 0);

				// Width available between the mirrored axis position and the edge of offsetXY on
				// the label's side, less one font width.
				var prob = isX
					? qXRcond - compound.Width - offsetXY.Left
					: offsetXY.Right - qXRcond - compound.Width;

				measure = new FlexCel.Core.TUIRectangle( identity + compound.Width, convertToInterface - nrows * dx,
					prob, nrows * dy);
			}

			measurementTool = new FlexCel.Core.TTextAndUnicodeInfo(new
					FlexCel.Core.TRichString(param8), FlexCel.Core.TFlxReadingOrder.Context);
			// Lays the text out in the measure box to get its size, its lines and their descents.
			// SetEndpoint checks these for word splits and an empty result.
			TTextRenderer.LayoutLines(pageObject.Canvas, stream, Zoom, measure, 0, true,
					cvGps, isNegative, measurementTool, providedOutput, null, out labelSize,
					out moreRows, out context);
			return measure;
		}


		/// <summary>
		/// An explicit Rotation wins. Otherwise vertical axes use 0 and horizontal axes use
		/// OffsetPattern.
		/// </summary>
		private static int PauseTrigger(TAxisInfo roomNumber, out bool hasAngle)
		{
			int? pause = null;
			if (roomNumber.FIsAggregated != null)
				pause = roomNumber.FIsAggregated.Rotation;

			hasAngle = pause.HasValue;
			if (!pause.HasValue)
			{
				return BaseSetup(roomNumber);
			}

			return pause.Value;
		}

		private static int BaseSetup(TAxisInfo roomNumber)
		{
			return !roomNumber.Horizontal
				? 0
				: roomNumber.OffsetPattern;
		}

		/// <summary>
		/// Grows a running bounding box to include param6: the two smallest edges for left and top,
		/// the two largest for right and bottom. A field that is still unset takes the first value
		/// it sees.
		/// </summary>
		private static void AddWarningOnly(ref JsonLists formsToAnswer, FlexCel.Core.TUIRectangle param6)
		{
			if (!formsToAnswer.SequentialScan.HasValue || formsToAnswer.SequentialScan.Value > param6.Left)
				formsToAnswer.SequentialScan = param6.Left;

			if (!formsToAnswer.DayMap.HasValue || formsToAnswer.DayMap.Value > param6.Top)
				formsToAnswer.DayMap = param6.Top;

			if (!formsToAnswer.Project.HasValue || formsToAnswer.Project.Value < param6.Right)
				formsToAnswer.Project = param6.Right;

			if (!formsToAnswer.IpEndPoint.HasValue || formsToAnswer.IpEndPoint.Value < param6.Bottom)
				formsToAnswer.IpEndPoint = param6.Bottom;
		}
	}
}
