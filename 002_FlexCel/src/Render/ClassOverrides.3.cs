/*
 * Lays out and draws axis labels, both as a grid of several label levels and as single labels
 * placed beside an axis or around a circle. RunEmbedded handles one label per call: it gets text
 * and color from DoUpdateQuery, sizes a column rectangle with Trivial, lays the text out, shifts
 * it with ModelDirective and TestCopy, records its bounds with ExpectWeak, fills its background
 * with TestToJson and then draws it. The grid methods take a JsonFormatter grid like the one
 * GetPrefix builds. IsString stacks each level's rectangles; UIntPrecision, CheckContext and
 * Define then paint backgrounds, text and separator lines from the stacked cells. In every grid
 * loop, a cell whose DelegateInvoke is null or empty counts as absent.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace FlexCel.Render
{	internal partial class ClassOverrides: LoggedEndpoint
	{
        #region Private methods

        /// <summary>
        /// Stacks the label levels along one direction. Levels run from index GetLength(1)-2 down
        /// to 0, so the last index is never placed. Each level gets one thickness, the largest
        /// Violet height (or width when bRotationX is false) among its cells. Each level is pushed
        /// past the levels before it by their thicknesses plus a gap. Example: levels 10 and 12
        /// thick with a gap of 2 get offsets 0 and 12.
        /// </summary>
        private void IsString(bool bForward, bool bRotationX, JsonFormatter[,] oCell, TUIFont fntPrev, TUISize szl)
		{
			double dTop = 0;
			// The gap between levels is szl.Height less the two font-derived amounts. Trivial
			// subtracts the same amounts when it sizes a column.
			double dBorder = szl.Height - GlobalAlias.RunTask(fntPrev) - GlobalAlias.ApplyFilter(fntPrev);

			// First pass over the level: find its thickness so every cell in it can be made
			// equally thick.
			for (int i = oCell.GetLength(1) - 2; i >= 0; i--)
			{
				double dRowHeight = 0;

				for (int j = 0; j < oCell.GetLength(0); j++)
				{
					if (j < oCell.GetLength(0) && !string.IsNullOrEmpty(oCell[j, i].DelegateInvoke))
					{
						if (bRotationX)
						{
							if (oCell[j, i].Violet.Height > dRowHeight) dRowHeight = oCell[j, i].Violet.Height;
						}
						else
						{
							if (oCell[j, i].Violet.Width > dRowHeight) dRowHeight = oCell[j, i].Violet.Width;
						}
					}
				}

				for (int j = 0; j < oCell.GetLength(0); j++)
				{
					if (j < oCell.GetLength(0) && !string.IsNullOrEmpty(oCell[j, i].DelegateInvoke))
					{
						if (bRotationX)
						{
							// bForward picks the direction of the stack. Vertically, a positive
							// offset moves levels down; horizontally, X moves the other way (note
							// the minus).
							double dScale = bForward ? 1 : -1;
							oCell[j, i].FileNames.Height = dRowHeight;
							oCell[j, i].FileNames.Y += dTop * dScale;
                            oCell[j, i].Violet.Height = dRowHeight;
                            // ReadChars moves Violet together with the ViewModel and
                            // WasDoubleClick arrays by the same offset, so the stored glyph
                            // positions stay with the rectangle.
                            BlobRequest.ReadChars(ref oCell[j, i].Violet, oCell[j, i].ViewModel, oCell[j, i].WasDoubleClick, 0, dTop * dScale);
                        }
						else
						{
							double dScale = bForward ? 1 : -1;

							oCell[j, i].FileNames.Width = dRowHeight;
							oCell[j, i].FileNames.X -= dTop * dScale;
                            oCell[j, i].Violet.Width = dRowHeight;
                            BlobRequest.ReadChars(ref oCell[j, i].Violet, oCell[j, i].ViewModel, oCell[j, i].WasDoubleClick, -dTop * dScale, 0);
						}
					}
				}

				// Levels with no text add no thickness and no gap, so empty levels leave no hole
				// in the stack.
				if (dRowHeight > 0)
				{
					dTop += dRowHeight + dBorder;
				}
			}
		}

		/// <summary>
		/// Paints the background behind every present cell, using its FileNames rectangle.
		/// TestToJson decides whether anything is drawn at all.
		/// </summary>
		private void UIntPrecision(NLogger fmt, TUIRectangle oBoundsPixels, DynamicLoader oCanvas, JsonFormatter[,] oCell, TUIBrush oBackGround)
		{
			for (int i = oCell.GetLength(1) - 2; i >= 0; i--)
			{
				for (int j = 0; j < oCell.GetLength(0); j++)
				{
					JsonFormatter oRC = oCell[j, i];

					if (j < oCell.GetLength(0) && !string.IsNullOrEmpty(oRC.DelegateInvoke))
					{
						TestToJson(oCanvas, oBoundsPixels, fmt, oBackGround, oCell[j, i].FileNames);
					}
				}
			}
		}

		/// <summary>
		/// Draws each present cell's text into its Violet rectangle. When bRotation is false the
		/// text is turned 90 degrees and aligned left and centered; otherwise it is horizontal,
		/// centered and top-aligned.
		/// </summary>
		private void CheckContext(TUIFont fntPrev, TUITextDecoration eff, TUIRectangle boundsPixels, BigDecimalOps fontCache, DynamicLoader renderer, JsonFormatter[,] oCell, bool bRotation)
		{
			for (int i = oCell.GetLength(1) - 2; i >= 0; i--)
			{
				for (int j = 0; j < oCell.GetLength(0); j++)
				{
					JsonFormatter oRC = oCell[j, i];

					if (j < oCell.GetLength(0) && !string.IsNullOrEmpty(oRC.DelegateInvoke))
					{
						TUIRectangle cell = oCell[j, i].Violet;

						double dRot = bRotation ? 0 : 90;
						THFlxAlignment halign = bRotation ? THFlxAlignment.center : THFlxAlignment.left;
						TVFlxAlignment valign = bRotation ? TVFlxAlignment.top : TVFlxAlignment.center;

						// The ParseDecimal call is paired with AddToTextView in the finally block,
						// so the closing call runs even if drawing throws.
						GlobalAlias.ParseDecimal();
						try
						{
							BlobRequest.SetPrelight(EmptyStream, renderer.Syncpoint, fontCache, RunnerRaw, EventsCreate, oCell[j, i].Violet, boundsPixels, cell, oCell[j, i].Violet, 0, halign, valign, dRot, oCell[j, i].InstanceSeed, new ShellExecutor(TFlxFontStyles.None), oCell[j, i].TransactionId, oCell[j, i].ChildValidator, fntPrev, eff, oCell[j, i].ValidData, oCell[j, i].ViewModel, oCell[j, i].WasDoubleClick, 1);
						}
						finally
						{
							GlobalAlias.AddToTextView();
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws the separator lines between labels. It uses one pen made from fmt.IndexMap and
		/// disposes it at the end. Every line starts at dLineShade, which is dLineShade computed
		/// from arrowHeightPixels. The offsets set keeps a line at any coordinate from being drawn
		/// twice, even when several cells or levels share an edge.
		/// </summary>
		private void Define(TUIRectangle oRc, bool bRotation, NLogger fmt, NLogger axis, DynamicLoader oCanvas, JsonFormatter[,] oCell, double arrowHeightPixels)
		{
			double dLineShade = oCanvas.IncludeTypes(fmt, axis, arrowHeightPixels, !fmt.Hashcode);
			HashSet<double> offsets = new HashSet<double>();
			using (TUIPen p = ReplyError(fmt.IndexMap))
			{
				for (int i = 0; i < oCell.GetLength(1) - 1; i++)
				{
					for (int j = 0; j < oCell.GetLength(0); j++)
					{
						if (j < oCell.GetLength(0) && !string.IsNullOrEmpty(oCell[j, i].DelegateInvoke))
						{
							// With Hashcode the lines are vertical at each cell's left edge and
							// end at the cell's bottom or top. Without it they are horizontal at
							// each cell's bottom edge and end at its left or right.
							if (fmt.Hashcode)
							{
								double dShadowX = oCanvas.IncludeTypes(fmt, axis, oCell[j, i].Violet.Left, true);
                                if (!offsets.Contains(dShadowX))
                                {
                                    offsets.Add(dShadowX);
                                    double dShadowEndX = dLineShade;
                                    double dShadowEndY = bRotation ? oCell[j, i].Violet.Bottom : oCell[j, i].Violet.Top;
                                    oCanvas.Syncpoint.IsEnabled(p, dShadowX, dShadowEndX, dShadowX, dShadowEndY);
                                }
							}
							else
							{
								double dShadowY = oCanvas.IncludeTypes(fmt, axis, oCell[j, i].Violet.Bottom, false);
                                if (!offsets.Contains(dShadowY))
                                {
                                    offsets.Add(dShadowY);
                                    double dShadowEndX = dLineShade;
                                    double dShadowEndY = bRotation ? oCell[j, i].Violet.Left : oCell[j, i].Violet.Right;
                                    oCanvas.Syncpoint.IsEnabled(p, dShadowEndX, dShadowY, dShadowEndY, dShadowY);
                                }
							}
						}
					}

					// Only once, while handling level 0, the two outer edges of oRc also get
					// lines. They run to the edge of the first placed cell that IsBaseType finds.
					if (i == 0)
					{
						TUIRectangle oCfRc = IsBaseType(fmt.Hashcode, oRc, oCell, 0, 0);

						if (fmt.Hashcode)
						{
							double fY = bRotation ? oCfRc.Bottom : oCfRc.Top;
							double shadowEnd = dLineShade;
							if (!offsets.Contains(oRc.Left))
							{
								oCanvas.Syncpoint.IsEnabled(p, oRc.Left, shadowEnd, oRc.Left, fY);//Start X
								offsets.Add(oRc.Left);
							}
							if (!offsets.Contains(oRc.Right))
							{
								oCanvas.Syncpoint.IsEnabled(p, oRc.Right, shadowEnd, oRc.Right, fY);//End X
								offsets.Add(oRc.Right);
							}
						}
						else
						{
							double fX = bRotation ? oCfRc.Left : oCfRc.Right;
							double shadowEnd = dLineShade;
							if (!offsets.Contains(oRc.Top))
							{
								oCanvas.Syncpoint.IsEnabled(p, shadowEnd, oRc.Top, fX, oRc.Top);
								offsets.Add(oRc.Top);
							}
							if (!offsets.Contains(oRc.Bottom))
							{
								oCanvas.Syncpoint.IsEnabled(p, shadowEnd, oRc.Bottom, fX, oRc.Bottom);
								offsets.Add(oRc.Bottom);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Looks for the nearest placed cell after row nRow. Rows go forward from nRow+1, and
		/// within each row columns go backward from nColActual to 0; the first cell that
		/// MultipleMixins accepts is returned. If there is none, a zero-size rectangle at oRc's
		/// bottom-right (bRotation) or top-left corner is returned instead.
		/// </summary>
		private TUIRectangle IsBaseType(bool bRotation, TUIRectangle oRc, JsonFormatter[,] oCell, int nRow, int nColActual)
		{
			for (int c = nRow + 1; c < oCell.GetLength(0); c++)
			{
				for (int cs = nColActual; cs >= 0; cs--)
				{
					if (!MultipleMixins(oCell[c, cs], bRotation)) return oCell[c, cs].Violet;
				}
			}

			if (bRotation) return new TUIRectangle(oRc.Right, oRc.Bottom, 0, 0);
			else return new TUIRectangle(oRc.Left, oRc.Top, 0, 0);
		}

		/// <summary>
		/// Returns true for cells IsBaseType must skip. A cell whose Left (bRotation) or Top is
		/// exactly 0 counts the same as a cell with no text.
		/// </summary>
		private bool MultipleMixins(JsonFormatter oSrc, bool bRotation)
		{
			if (string.IsNullOrEmpty(oSrc.DelegateInvoke)) return true;
			if (bRotation && oSrc.Violet.Left == 0) return true;
			if (!bRotation && oSrc.Violet.Top == 0) return true;
			return false;
		}

		/// <summary>
		/// Puts the present cells of row nRow, columns 0 to cs-1, at the midpoint of topOffset and
		/// hOffset as zero-size rectangles. Example: 10 and 30 give 20, used as X when
		/// axis.Hashcode is set and as Y otherwise.
		/// </summary>
		private void DispatchCommit(NLogger axis, int cs, int nRow, JsonFormatter[,] oCell, double topOffset, double hOffset)
		{
			for (int c = 0; c < cs; c++)
			{
				if (nRow < oCell.GetLength(0) && !string.IsNullOrEmpty(oCell[nRow, c].DelegateInvoke))
				{
					if (axis.Hashcode)
					{
						oCell[nRow, c].Violet = new TUIRectangle((topOffset + hOffset)/2, 0, 0, 0);
					}
					else
					{
						oCell[nRow, c].Violet = new TUIRectangle(0, (topOffset + hOffset)/2, 0, 0);
					}
				}
			}
		}

		/// <summary>
		/// Builds the label grid only when RemoveOrThrow(fmt) is true. Otherwise oCell stays null
		/// and false is returned, so callers must check the result before using the grid. The grid
		/// has the same dimensions as fmt.ServiceAndApi. Each cell gets text joined with "\n" and a
		/// color.
		/// </summary>
		private bool GetPrefix(NLogger fmt, double pointsOffsetX, double sizeOffsetX, out JsonFormatter[,] oCell)
		{
			bool bRotation = RemoveOrThrow(fmt);
			oCell = null;

			if (bRotation)
			{
				oCell = new JsonFormatter[fmt.ServiceAndApi.GetLength(0), fmt.ServiceAndApi.GetLength(1)];

				for (int i = 0; i < fmt.ServiceAndApi.GetLength(0); i++)
				{
					for (int j = 0; j < fmt.ServiceAndApi.GetLength(1); j++)
					{
						int nSizeY;
						// Rows that PeekReturnsVal skips keep their default value. Its empty text
						// makes every grid method treat them as absent.
						if (PeekReturnsVal(fmt, i, out nSizeY)) continue;
						TUIColor newColor;
						string format;
						DoUpdateQuery(fmt, i, j, "\n", pointsOffsetX, out newColor, out format);
                        oCell[i, j] = default(JsonFormatter);
                        oCell[i, j].DelegateInvoke = format;
                        oCell[i, j].InstanceSeed = newColor;
					}
				}
			}
			return bRotation;
		}

		/// <summary>
		/// Returns true when the label at nIndexText must not be drawn. That happens when there are
		/// no label settings, when labels are invisible, when labels need a drawn main axis line
		/// and there is none, or when the index is not a multiple of LabelFrequency. Example:
		/// frequency 3 draws indices 0, 3, 6 and skips 1, 2, 4. A frequency of 0 or less skips
		/// nothing by index. The out value is 1 unless LastName gives a frequency.
		/// </summary>
		private static bool PeekReturnsVal(NLogger fmt, int nIndexText, out int nAxisLabelEndPos)
		{
			nAxisLabelEndPos = 1;
			if (fmt.Authority == null || fmt.Authority.LabelPosition == TLabelPosition.Invisible) return true;
			if (fmt.IndexMap != null && fmt.IndexMap.DoNotDrawLabelsIfNotDrawingAxis)
			{
				if (fmt.IndexMap.MainAxis == null || fmt.IndexMap.MainAxis.Line == null || !fmt.IndexMap.MainAxis.Line.HasLine) return true;
			}
			if (fmt.LastName != null) nAxisLabelEndPos = fmt.LastName.LabelFrequency;
			if (nAxisLabelEndPos > 0 && nIndexText % nAxisLabelEndPos != 0) return true;
			return false;
		}

        /// <summary>
        /// Draws one label. The text for the next drawn label is computed ahead of time into
        /// savedText and savedColor, and the call for label nSeries picks it up. So callers must
        /// make these calls in order, starting at nSeries 0, and pass the same ref variables each
        /// time. newText returns this label's text, which the next call reads to decide whether to
        /// widen its rectangle.
        /// </summary>
        private void RunEmbedded(DynamicLoader oCanvas, BigDecimalOps fontCache, TUIRectangle oBoundsPixels, TUIRectangle fontRectangle, NLogger fmt, NLogger axis, TUIBrush oBackColor, double topOffset, bool DoNotLs, TUIFont fntPrev, TUITextDecoration eff, TUISize szl, double labelPosition, int nSeries, int nItem, double pointsOffsetX, double dRightPositionToDraw, ref string newText, ref string savedText, ref TUIColor savedColor, bool dSign)
		{
			int labelIndex;
			if (PeekReturnsVal(fmt, nSeries, out labelIndex)) return;
			bool bLeft = DoNotLs ^ axis.ResponseLength;
			TUIColor newColor;
			string text;

			// With PaymentDao, multi-value labels are joined with spaces, not line breaks. This
			// also changes the column order in FillDefaults.
			string lineBreak = fmt.PaymentDao ? " " : "\n";

			if (nSeries == 0)
			{
				DoUpdateQuery(fmt, nSeries, nItem, lineBreak, pointsOffsetX, out newColor, out text);
			}
			else
			{
				text = savedText;
				newColor = savedColor;
			}

			DoUpdateQuery(fmt, nSeries + labelIndex, nItem, lineBreak, pointsOffsetX, out savedColor, out savedText);

			THFlxAlignment halign = THFlxAlignment.center;
			TVFlxAlignment valign = DoNotLs ? TVFlxAlignment.top : TVFlxAlignment.bottom;
			if (!fmt.Hashcode)
			{
				halign = DoNotLs ? THFlxAlignment.right : THFlxAlignment.left;
				valign = TVFlxAlignment.center;
			}

			bool hasRotation;
			int nRotation = CalcNewSizes(fmt, out hasRotation);
			bool isRotationUsed;
			double dargetSize = Math.Abs(dRightPositionToDraw);
			double dDeltaX = dargetSize / 2; //0 =left, maxWidth = right
			double rotation = NancyContext.StripQuote(nRotation, out isRotationUsed, false);
			// With PaymentDao the alignment is worked out as if there were no rotation, though the
			// text is still drawn rotated.
			double anchor = fmt.PaymentDao ? 0 : rotation;

			if (fmt.Hashcode)
			{
				// Slanted text is anchored by the end nearest the axis. Example: Hashcode, anchor
				// 45, bLeft true, Finders false makes bRotationLeft true, so the text is
				// right-aligned and dDeltaX becomes the full size. A vertical anchor keeps the
				// center alignment.
				if (anchor != 90 && anchor != -90)
				{
					bool bRotationLeft = anchor > 0 && bLeft || anchor < 0 && !bLeft;
					bool bRotationRight = anchor > 0 && !bLeft || anchor < 0 && bLeft;
					if (bRotationLeft && !fmt.Finders || bRotationRight && fmt.Finders)
					{
						halign = THFlxAlignment.right;
						dDeltaX = dargetSize;
					}
					else if (bRotationLeft && fmt.Finders || bRotationRight && !fmt.Finders)
					{
						halign = THFlxAlignment.left;
						dDeltaX = 0;
					}
				}
				else
				{
					if (!DoNotLs) valign = TVFlxAlignment.bottom;
				}
			}
			else
			{
				// The same choice as above for the other orientation, made on valign. Top keeps
				// the rectangle's start at the offset and bottom moves it by the full size.
				if (rotation != 90 && rotation != -90)
				{
					bool bRotationTop = rotation > 0 && bLeft || rotation < 0 && !bLeft;
					bool bRotationBottom = rotation > 0 && !bLeft || rotation < 0 && bLeft;
					if (bRotationTop && !fmt.Finders || bRotationBottom && fmt.Finders)
					{
						valign = TVFlxAlignment.top;
						dDeltaX = 0;
					}
					else if (bRotationTop && fmt.Finders || bRotationBottom && !fmt.Finders)
					{
						valign = TVFlxAlignment.bottom;
						dDeltaX = dargetSize;
					}
				}
				else
				{
					if (!DoNotLs) halign = THFlxAlignment.right;
				}
			}

			double sinRot = Math.Sin(rotation * Math.PI / 180);
			double cosRot = Math.Cos(rotation * Math.PI / 180);

			FlexCel.Core.DefRangeSym tr;
            SimpleFunction numberFormat;
            TUISize newSize;
            MyCoolResolver useIt;
			TypeArguments textAlign = TypeArguments.Evaluating;
			ExceptionJob vertAlign = ExceptionJob.VnodeState;
			bool isRotated;

			NancyContext.ReadNativeType(halign, ref textAlign, out isRotated);
			NancyContext.OutputJson2(valign, rotation, ref vertAlign);

			int useSurname = labelIndex;
			TUIRectangle colRect = Trivial(oCanvas, fontCache, oBoundsPixels, fontRectangle, fmt,
				 axis, topOffset, fntPrev, szl, labelPosition, bLeft,
				 useSurname, dDeltaX, dargetSize, text, rotation, isRotationUsed, nSeries,
				 out tr, out newSize, out numberFormat, out useIt);

			// If the text needs to wrap, both neighbouring labels are empty and every label is
			// drawn, the rectangle is rebuilt with useSurname 4. Trivial multiplies the column
			// width by this count, so the label can use the free space on both sides.
			if (numberFormat.MessageLength && string.IsNullOrEmpty(newText) && string.IsNullOrEmpty(savedText) && labelIndex == 1)
			{
				useSurname = 4;
				colRect = Trivial(oCanvas, fontCache, oBoundsPixels, fontRectangle, fmt,
					 axis, topOffset, fntPrev, szl, labelPosition, bLeft,
					 useSurname, dDeltaX, dargetSize, text, rotation, isRotationUsed, nSeries,
					 out tr, out newSize, out numberFormat, out useIt);
			}

			newText = text;

			// A count of 0 or less means there is nothing to draw. newText has already been set so
			// the next call still sees this label's text.
			if (numberFormat.Count <= 0) return;

			// If the text does not fit, no rotation is set and dSign allows it, the label is not
			// drawn; fmt.Liquid is set to 45 instead. With Hashcode and no explicit rotation,
			// CalcNewSizes returns Liquid, so later layouts of this axis use 45 degrees.
			if ((numberFormat.MessageLength && !hasRotation && fmt.Liquid != 45) && dSign)
			{
				fmt.Liquid = 45;
				return;
			}

			TUIRectangle textBounds;
			double[] colXs;
			double[] colYs;

			TUIRectangle anchorRect;

			textBounds = BlobRequest.SetVersion(out colXs, out colYs, tr, vertAlign, ref textAlign, 0, rotation, colRect, 0, newSize, isRotated, isRotationUsed, sinRot, cosRot, numberFormat, EmptyStream.Linespacing, valign, false);

			anchorRect = ModelDirective(fmt, DoNotLs, szl, textBounds, colRect, ref colXs, ref colYs, nSeries);

			// Each bounds value is read into a local, grown with ExpectWeak, and written back so
			// the property gets the change. Language gets the bounds before TestCopy and
			// XmlMetadata gets them after.
			AReference o = fmt.Language;
			ExpectWeak(ref o, anchorRect);
			fmt.Language = o;

			anchorRect = TestCopy(oCanvas, fmt, axis, anchorRect, numberFormat, sinRot, cosRot, ref colXs, ref colYs);
			// The background is filled before the text is drawn, so the text is not covered.
			TestToJson(oCanvas, oBoundsPixels, fmt, oBackColor, anchorRect);

			AReference o1 = fmt.XmlMetadata;
			ExpectWeak(ref o1, anchorRect);
			fmt.XmlMetadata = o1;


			//Main text
			BlobRequest.SetPrelight(EmptyStream, oCanvas.Syncpoint, fontCache, RunnerRaw, EventsCreate, anchorRect, oBoundsPixels,
				anchorRect, anchorRect, 0, halign, valign, rotation, newColor, new ShellExecutor(TFlxFontStyles.None), newSize, numberFormat,
				fntPrev, eff, useIt, colXs, colYs, 1);
		}

		private static void TestToJson(DynamicLoader o, TUIRectangle cliRect, NLogger fmt, TUIBrush oBackColor, TUIRectangle location)
		{
			if (fmt.Authority != null && fmt.Authority.BackgroundMode == TBackgroundMode.Opaque)
			{
				if (location.Right <= cliRect.Left) return;
				if (location.Left >= cliRect.Right) return;
				if (location.Top >= cliRect.Bottom) return;
				if (location.Bottom <= cliRect.Top) return;

				o.Syncpoint.GetEndOfRun(oBackColor, location);
			}
		}

		/// <summary>
		/// Moves laid-out text away from its anchor and moves its glyph arrays with it. Around a
		/// circle (Hashcode with PaymentDao), label 0 moves up by its own height. Labels in the
		/// first half of the count move half a width one way and half a height up, and those in the
		/// second half move the other way. With a count of 8, labels 3, 4 and 5 give 6 &lt; 8, 8 =
		/// 8 (not moved) and 10 &gt; 8.
		/// </summary>
		private static TUIRectangle ModelDirective(NLogger fmt, bool bRotationLeft, TUISize szl, TUIRectangle anchorRect,
			TUIRectangle containerRectangle, ref double[] colXs, ref double[] colYs, int nLabelIndex)
		{
			TUIRectangle retVal = anchorRect;
			if (fmt.Hashcode && fmt.PaymentDao)
			{
				if (nLabelIndex == 0)
				{
					BlobRequest.ReadChars(ref retVal, colXs, colYs, 0, -anchorRect.Height);
				}
				else
				{
					double nArray = fmt.ColumnEndTime - fmt.NLogTestUser + 1;
					double dScale = fmt.Finders ? -1 : 1;

					if (nLabelIndex * 2 < nArray)
					{
						BlobRequest.ReadChars(ref retVal, colXs, colYs, dScale * anchorRect.Width / 2, -anchorRect.Height / 2);
					}
					else if (nLabelIndex * 2 > nArray)
					{
						BlobRequest.ReadChars(ref retVal, colXs, colYs, -dScale * anchorRect.Width / 2, -anchorRect.Height / 2);
					}
				}
			}
			else
			{
				// Labels above a horizontal axis, or left of a vertical one, move by the whole
				// column size plus a margin taken from szl.
				if (fmt.Hashcode && !bRotationLeft) BlobRequest.ReadChars(ref retVal, colXs, colYs, 0, -containerRectangle.Height - 1.6 * szl.Height); //Top
				if (!fmt.Hashcode && bRotationLeft) BlobRequest.ReadChars(ref retVal, colXs, colYs, -containerRectangle.Width - 2 * szl.Width, 0); // Left

			}
			return retVal;
		}

		/// <summary>
		/// Here nSizeX and dChartWindowH carry the sine and cosine of the rotation. With PaymentDao
		/// and Finders, the text is mirrored about the middle of GoogleBase. Example: a base from 0
		/// to 100 and text from 10 to 20 gives nY1 = 70, which moves the text to 80 to 90. When
		/// either axis has Finders set, all other cases go to ExecuteCopy.
		/// </summary>
		private static TUIRectangle TestCopy(DynamicLoader o, NLogger categoryAxis, NLogger valueAxis, TUIRectangle oRc, SimpleFunction oF, double nSizeX, double dChartWindowH, ref double[] colXs, ref double[] colYs)
		{
			TUIRectangle retVal = oRc;
			if (categoryAxis.PaymentDao)
			{
				if (categoryAxis.Hashcode || o.Syncpoint is NoRetry) return retVal;
				if (categoryAxis.Finders)
				{
					TUIRectangle axisRect = o.GoogleBase;
					double dTop = axisRect.Top;
					double nY1 = axisRect.Bottom + dTop - retVal.Top - retVal.Bottom;
					BlobRequest.ReadChars(ref retVal, colXs, colYs, 0, nY1);
				}
				return retVal;
			}

			if (valueAxis.Finders || categoryAxis.Finders)
			{
                o.ExecuteCopy(categoryAxis, valueAxis, ref retVal, ref colXs, ref colYs, oF, nSizeX, dChartWindowH);
			}
			return retVal;
		}

		/// <summary>
		/// Builds the rectangle the label text is fitted into. It then measures the text with
		/// ToCapiKeyBlob, which returns its size, line layout and a MyCoolResolver value. nCnt
		/// widens the rectangle around its anchor. Example: offset 100, oXMove 20 and dMovedOfs 10
		/// give X 90 and width 20 for nCnt 1, and X 60 and width 80 for nCnt 4, both centered on
		/// 100.
		/// </summary>
		private TUIRectangle Trivial(DynamicLoader o, BigDecimalOps fontCache, TUIRectangle graphBounds, TUIRectangle fontRectangle, NLogger fmt,
			 NLogger axis, double topOffset, TUIFont fntPrev, TUISize szl, double nCorrectedXOffset, bool isLeft,
			 int nCnt, double dMovedOfs, double oXMove, string newText, double rotation, bool isRotationUsed, int nGroupIndex,
			 out FlexCel.Core.DefRangeSym tr, out TUISize newSize, out SimpleFunction numberFormat, out MyCoolResolver useIt)
		{
			TUIRectangle colRect;
			if (fmt.Hashcode)
			{
				if (fmt.PaymentDao)
				{
					// The label goes on a circle around fontRectangle's center, starting
					// 2*RunnerRaw above its top. Each group turns by its share of a full turn:
					// with 4 groups, group 1 is at -pi/2. Finders reverses the direction.
					TPointF ptAxisCircleCenter = new TPointF((fontRectangle.Left + fontRectangle.Right) / 2, (fontRectangle.Top + fontRectangle.Bottom) / 2);
					TPointF ptAxisCircleTop = new TPointF(ptAxisCircleCenter.X, fontRectangle.Top - 2 * RunnerRaw);
					double nRotationWidth = fmt.ColumnEndTime - fmt.NLogTestUser + 1;
					double dAngle = -(nGroupIndex / nRotationWidth) * 2 * Math.PI;
					if (fmt.Finders) dAngle = -dAngle;
					double dCos = Math.Cos(dAngle);
					double dSin = Math.Sin(dAngle);
					TPointF ret = TestToBson(ptAxisCircleCenter, dSin, dCos, ptAxisCircleTop);
					colRect = new TUIRectangle(ret.X - oXMove / 2, ret.Y, oXMove, fontRectangle.Height);
				}
				else
				{
					double fixedAxis = topOffset;
					o.GetPort(axis, ref fixedAxis, 0);

					double height = szl.Height - GlobalAlias.RunTask(fntPrev) - GlobalAlias.ApplyFilter(fntPrev);
					double notAxisTop = topOffset + height;
					// The height is the room left between the axis, adjusted by GetPort, and the
					// graph's bottom or top edge, depending on isLeft.
					double heightFromAxis = isLeft ? graphBounds.Bottom - (fixedAxis + height) : fixedAxis - height - graphBounds.Top;

					colRect = new TUIRectangle(nCorrectedXOffset - nCnt * dMovedOfs, notAxisTop, nCnt * oXMove, heightFromAxis);
				}
			}
			else
			{
				double fix = topOffset;
				o.GetListOfTags(axis, ref fix, 0);
				// The width is the room between the axis, adjusted by GetListOfTags, and the
				// graph's left or right edge, less the szl.Width margin.
				double width = isLeft ? fix - szl.Width - graphBounds.Left : graphBounds.Right - fix - szl.Width;
				colRect = new TUIRectangle(topOffset + szl.Width, nCorrectedXOffset - nCnt * dMovedOfs, width, nCnt * oXMove);
			}

			tr = new FlexCel.Core.DefRangeSym(new FlexCel.Core.TRichString(newText), FlexCel.Core.TFlxReadingOrder.Context);
            BlobRequest.ToCapiKeyBlob(o.Syncpoint, fontCache, RunnerRaw, colRect, 0, true, rotation, isRotationUsed, tr, fntPrev, null, out newSize, out numberFormat, out useIt);
			return colRect;
		}

		/// <summary>
		/// An explicit rotation from Authority wins, and AutoSize reports whether one was set.
		/// Otherwise RespondNull gives fmt.Liquid for a Hashcode axis and 0 for any other.
		/// </summary>
		private static int CalcNewSizes(NLogger Split, out bool AutoSize)
		{
			int? rotation = null;
			if (Split.Authority != null) rotation = Split.Authority.Rotation;
			AutoSize = rotation != null;
			if (rotation == null) return RespondNull(Split);
			return (int)rotation;
		}

		private static int RespondNull(NLogger Req)
		{
			if (Req.Hashcode)
				return Req.Liquid;
			else
				return 0;
		}

		/// <summary>
		/// Grows the stored bounds so they also hold oRect. Unset edges take oRect's values.
		/// Otherwise the smaller left and top and the larger right and bottom are kept. Example: a
		/// stored left of 5 and a rect left of 3 give 3.
		/// </summary>
		private static void ExpectWeak(ref AReference Easting, TUIRectangle oRect)
		{
			if (!Easting.Creating.HasValue || Easting.Creating.Value > oRect.Left) Easting.Creating = oRect.Left;
			if (!Easting.Unescaped.HasValue || Easting.Unescaped.Value > oRect.Top) Easting.Unescaped = oRect.Top;
			if (!Easting.Common.HasValue || Easting.Common.Value < oRect.Right) Easting.Common = oRect.Right;
			if (!Easting.Receiver.HasValue || Easting.Receiver.Value < oRect.Bottom) Easting.Receiver = oRect.Bottom;
		}
        #endregion

        ///<summary>
        ///Returns the color and text for a label at a given position.
        ///</summary>
        internal override void DoUpdateQuery(NLogger fmt, int itemIndex, int seriesIndex, string lineBreak, double dCoef, out TUIColor newColor, out string tr)
		{
			// The label starts with the theme's Dark1 color. Later steps can change it: the label
			// color from Authority, and number formats that carry a color through the ref
			// argument.
			tr = null;
			newColor = EmptyStream.GetColorTheme(TThemeColor.Dark1).ToColor(EmptyStream);

			if (fmt == null)
				fmt = new NLogger(1, 1, 1, 1, false, false, false, false);

			if (fmt.Authority != null)
				newColor = fmt.Authority.LabelColor.ToColor(EmptyStream);

			// A format from the per-cell grid (Generate) wins. If there is none, the axis-wide
			// format from TestIncDouble is used.
			string numberFormat = Generate(fmt, itemIndex, seriesIndex);
			if (string.IsNullOrEmpty(numberFormat)) numberFormat = TestIncDouble(fmt.Profile, fmt.InCall, fmt, DLeftToRight);


			if (fmt.ServiceAndApi == null)
			{
				// With no value grid, the value is worked out from the index. On a linear scale
				// NLogTestUser 0, dCoef 5 and item 3 give 15. With DeleteRoles it is a power: base
				// 10, Descendents 1, item 2 and dCoef 1 give 1000.
				double value = fmt.DeleteRoles ? Math.Pow(fmt.DbBinaryType, fmt.Descendents + itemIndex * dCoef) :
					fmt.NLogTestUser + itemIndex * dCoef;

				if (fmt.ConstantsVar) value = TableAttribute.HasBookmark(fmt.NLogTestUser, fmt.JsonData, (int)dCoef * itemIndex, EmptyStream.OptionsDates1904);


                bool isDate, hasFlag;
                int percentCount;
                TAdaptativeFormats adaptativeFormats;

                FlexCel.Core.TRichString str = FlexCel.Core.TFlxNumberFormat.LowerBound(value, numberFormat, ref newColor, EmptyStream, default(Disable), out isDate, out hasFlag, out percentCount, out adaptativeFormats, false);
				// A % in a number format multiplies by 100, so the value is divided first to keep
				// the number shown unchanged. If the format has no %, one is added to the text
				// instead.
				if (fmt.Sealed && percentCount > 0)
				{
					str = FlexCel.Core.TFlxNumberFormat.FormatValue(value / 100, numberFormat, ref newColor, EmptyStream, false);
				}

				tr = (str == null) ? string.Empty : str.ToString(CultureInfo.CurrentCulture);
				if (fmt.Sealed && percentCount == 0)
				{
					tr = tr + "%";
				}
			}
			else
			{
				FillDefaults(fmt, itemIndex, seriesIndex, lineBreak, dCoef, ref newColor, out tr, numberFormat);
			}
		}

		/// <summary>
		/// Formats grid values for row (int)(itemIndex*dCoef). Rows past the end give empty text. A
		/// series index that is 0 or more formats that one column, or gives empty text if it is out
		/// of range. A negative index joins every column with lineBreak, each with its own format;
		/// with "\n" the columns are joined in reverse, so 3 columns give 2, 1, 0 from top to
		/// bottom.
		/// </summary>
		private void FillDefaults(NLogger fmt, int itemIndex, int seriesIndex, string lineBreak, double dCoef, ref TUIColor newColor, out string tr, string numberFormat)
		{
			int nI = (int)(itemIndex * dCoef);
			if (nI >= fmt.ServiceAndApi.GetLength(0))
			{
				tr = string.Empty;
				return;
			}

			if (seriesIndex >= 0)
			{
				if (seriesIndex < fmt.ServiceAndApi.GetLength(1))
				{
					tr = FlexCel.Core.ExplainPlan.ResolveForIL(FlexCel.Core.TFlxNumberFormat.FormatValue(fmt.ServiceAndApi[nI, seriesIndex], numberFormat, ref newColor, EmptyStream, false));
				}
				else
				{
					tr = "";
				}
			}

			else
			{
				tr = "";
				for (int j = 0; j < fmt.ServiceAndApi.GetLength(1); j++)
				{
					int idx = (lineBreak != " ") ? fmt.ServiceAndApi.GetLength(1) - 1 - j : j;

					numberFormat = Generate(fmt, itemIndex, idx);
					if (string.IsNullOrEmpty(numberFormat)) numberFormat = TestIncDouble(fmt.Profile, fmt.InCall, fmt, DLeftToRight);
					// Empty results at the start add no separator, because the break is only added
					// once the text is no longer empty.
					if (tr != "") tr = tr + lineBreak;
					tr = tr + FlexCel.Core.ExplainPlan.ResolveForIL(FlexCel.Core.TFlxNumberFormat.FormatValue(fmt.ServiceAndApi[nI, idx], numberFormat, ref newColor, EmptyStream, false));
				}
			}
		}

		/// <summary>
		/// Returns null, so the caller falls back to the axis format, when per-cell formats are
		/// disabled, missing, or the indices fall outside OnceOnly. A negative series index always
		/// gives null.
		/// </summary>
		private string Generate(NLogger fmt, int itemIndex, int seriesIndex)
		{
			if (!fmt.WriteToStream && !RemoveOrThrow(fmt)) return null;
			if (fmt.OnceOnly == null) return null;
			if (itemIndex >= fmt.OnceOnly.GetLength(0)) return null;
			if (seriesIndex >= fmt.OnceOnly.GetLength(1)) return null;
			if (seriesIndex < 0) return null;


			return fmt.OnceOnly[itemIndex, seriesIndex];

		}

        /// <summary>
        /// Only when series has an IndexMap is a pen made from it. The pen is passed to
        /// GetSpanStack with row as both rectangles and is disposed when the call returns.
        /// </summary>
        private void NotifyResumed(DynamicLoader o, TUIRectangle row, NLogger series, NLogger canvas, double dropL)
		{
			if (series.IndexMap != null)
			{
				using (TUIPen c = ReplyError(series.IndexMap))
				{
					GetSpanStack(o, c, row, row, dropL, canvas, series, OutputNode.DwSize);
				}
			}
		}
	}
}
