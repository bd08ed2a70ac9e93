/*
 * Places each record of a band in the sheet, evens out the rows or columns the records grew by,
 * and then evaluates picture tags to resize, align and replace the images. StoreValue places every
 * record at a moving origin. That origin advances by the band's height or width plus the running
 * totals of inserted lines (StateExecuting, Unprivileged). ShowMailList turns the growth recorded
 * in StateLocked and PreJitGrant into inserted rows or columns, whose formats CreateBaseName
 * copies. A band with no records goes through WrapAccessor, which acts only when every enclosing
 * data band is on its last record or spans the band's rows. For pictures, Decrypt evaluates a tag
 * shape and then either deletes it or hands it to GetUrls, which sizes, fits and aligns the image
 * and rebuilds its anchor only when something changed.
 */
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using FlexCel.Core;
using SD = System.Drawing;

namespace FlexCel.Report
{
	public partial class FlexCelReport: Component, IReportDataSets
	{
		/// <summary>
		/// Writes every record of the band starting at row and col. A band that GetNegotiator
		/// accepts moves down by its row count per record. Otherwise, a band that HasNewEndpoint
		/// accepts moves right by its column count, and a band accepted by neither does not move.
		/// The step is added to baseRow or baseCol, and the inserted lines come from the running
		/// total, so they are not counted twice.
		/// </summary>
		private void StoreValue(TBand assignment, int row, int col, ref TObjectIdList nodeHelper, TSheetEndSettings queueItem)
		{
			// Rewinds to the first record so that the loop's MoveNext calls visit each record
			// once.
			assignment.MoveFirst(TBandMoveScope.Children);

			int rowStep = 0;
			int colStep = 0;
			if (GetNegotiator(assignment.TagType))
			{
				rowStep = assignment.Range.RowCount;
			}
			else
			{
				colStep = assignment.Range.ColCount;
			}
			int currentRow = row;
			int currentCol = col;
			int baseRow = currentRow;
			int baseCol = currentCol;
			bool isEmpty = true;
			int count = assignment.RecordCount;
			bool emptyRange = false;
			// With no records, the band still gets one pass, flagged emptyRange, when
			// LookupSubject is nonzero or NestedPointers is false. Only otherwise does the loop
			// not run, which leads to the WrapAccessor path below.
			if (count == 0 && ((int)LookupSubject(assignment) != 0 || !NestedPointers(assignment)))
			{
				emptyRange = true;
				count = 1;
			}
			for (int i = 0; i < count; i = checked(i + 1))
			{
				isEmpty = false;
				// Each record gets its own deferred action list, shared by GetLoggerFor and
				// CreateCore for that record only.
				TDeferredActionList bindings = new TDeferredActionList();
				GetLoggerFor(assignment, currentRow, currentCol, bindings, ref nodeHelper, queueItem, emptyRange);
				CreateCore(assignment, currentRow, currentCol, bindings, queueItem);
				if (PrepareAsync(assignment) || FindButton(assignment))
				{
					ShowMailList(assignment, currentRow, currentCol);
				}
				// MoveNext is skipped after the last record, so the band stays on its last record
				// once the loop ends.
				if (i < count - 1)
				{
					assignment.MoveNext(TBandMoveScope.Children);
				}
				if (GetNegotiator(assignment.TagType))
				{
					// Starts a fresh growth record for the next copy, keyed from X1 plus the
					// current column, and then moves down. Example: row 10 with rowStep 3, where
					// StateExecuting holds 2, puts the next record at 13 + 2 = 15.
					assignment.StateLocked = new TBandGrowth(checked(assignment.X1 + currentCol));
					baseRow = checked(baseRow + rowStep);
					currentRow = checked(baseRow + assignment.StateExecuting);
				}
				else if (HasNewEndpoint(assignment.TagType))
				{
					// The same as the row case, but across: the column growth restarts at Y1 plus
					// the current row, and the origin moves right by colStep plus Unprivileged.
					assignment.PreJitGrant = new TBandGrowth(checked(assignment.Y1 + currentRow));
					baseCol = checked(baseCol + colStep);
					currentCol = checked(baseCol + assignment.Unprivileged);
				}
			}
			// isEmpty stays true only when count was zero and no empty pass was forced.
			if (isEmpty)
			{
				WrapAccessor(assignment, row, col);
				ShowMailList(assignment, 0, 0);
			}
		}

		/// <summary>
		/// Does nothing while an enclosing data band still has records to come and this band lies
		/// outside that band's rows.
		/// </summary>
		private void WrapAccessor(TBand assignment, int row, int col)
		{
			if(!SetScopeRange(assignment)) return;
			TestSizeAndAll(assignment, row, col);
		}

		/// <summary>
		/// Recurses through full-row and row-range children. For each injected child whose
		/// LastResponse is zero, it builds the child's range with MakeParameter and passes it to
		/// GetMarshalInfo. All other children are skipped.
		/// </summary>
		private void TestSizeAndAll(TBand assignment, int row, int col)
		{
			for (int i = 0; i < assignment.Children.Count; i = checked(i + 1))
			{
				if ((assignment.Children[i].TagType == TBandType.FullRows) || (assignment.Children[i].TagType == TBandType.RowRange))
				{
					TestSizeAndAll(assignment.Children[i], row, col);
				}
				else if (assignment.Children[i].HasInjectedBand && assignment.Children[i].LastResponse == 0)
				{
					TXlsCellRange range = MakeParameter(assignment.Children[i], row, col);
					GetMarshalInfo(assignment.Children[i], row, range);
				}
			}
		}

		/// <summary>
		/// For an injected band accepted by HasNewEndpoint, rowOffset equals row, so the top stays
		/// at Range.Top and the left moves by col plus AddCustom(X1). Other injected bands keep
		/// Range.Left, and their top moves by row plus TestJSMode(Y1). A band without an injected
		/// band is shifted by both row and col. Example: with Range.Top 5 and row 4 in the first
		/// case, the top is 5 + 4 - 4 = 5.
		/// </summary>
		private static TXlsCellRange MakeParameter(TBand assignment, int row, int col)
		{
			int rowOffset = 0;
			int colOffset = 0;
			if (assignment.HasInjectedBand)
			{
				if (HasNewEndpoint(assignment.TagType))
				{
					rowOffset = row;
					colOffset = checked(0 - assignment.AddCustom(assignment.X1));
				}
				else
				{
					colOffset = col;
					rowOffset = checked(0 - assignment.TestJSMode(assignment.Y1));
				}
			}
			TXlsCellRange result = checked(assignment.Range.Offset(assignment.Range.Top + row - rowOffset, assignment.Range.Left + col - colOffset));
			// A column range band crossing a row band also takes the rows the row band's copies were
			// inserted into (a band of whole columns has every row already).
			if (assignment.HasInjectedBand && HasNewEndpoint(assignment.TagType) && result.Bottom <= FlxConsts.Max_Rows) result.Bottom = checked(result.Bottom + assignment.Parent.InsertedRows);
			return result;
		}

		/// <summary>
		/// Always true for a band without an injected band. An injected band also needs
		/// SetScopeRange to pass and LastResponse to be zero.
		/// </summary>
		private static bool NestedPointers(TBand assignment)
		{
			if (UpdateDataFrom(assignment))
			{
				if (!assignment.HasInjectedBand || assignment.LastResponse == 0)
				{
					return true;
				}
			}
			return false;
		}

		private static bool UpdateDataFrom(TBand assignment)
		{
			if (!assignment.HasInjectedBand)
			{
				return true;
			}
			return SetScopeRange(assignment);
		}

		/// <summary>
		/// Walks every ancestor and fails on the first one that has data, is not on its last record
		/// and does not span the target's rows. A band with no parent passes.
		/// </summary>
		private static bool SetScopeRange(TBand target)
		{
			for (TBand assignment = target.Parent; assignment != null; assignment = assignment.Parent)
			{
				if (assignment.Data != null && !RenderHeroCard(assignment) && !MatchReference(target, assignment))
				{
					return false;
				}
			}
			return true;
		}

		private static bool RenderHeroCard(TBand assignment)
		{
			// An empty source counts as finished. Example: with 5 records, position 4 passes and
			// position 3 fails.
			return (assignment.Data.Position == checked(assignment.RecordCount - 1)) || assignment.RecordCount == 0;
		}

		private static bool MatchReference(TBand inner, TBand outer)
		{
			// Compares rows only; columns are ignored. Example: inner 3..6 inside outer 2..8
			// passes, while inner 3..9 fails.
			return inner.Y1 >= outer.Y1 && !(inner.Y2 > outer.Y2);
		}

		/// <summary>
		/// Takes the row growth from StateLocked at column Range.Right + col, and the column growth
		/// from PreJitGrant at row Range.Bottom + row. It adds both to the totals StoreValue uses
		/// for the next record, records them on the band, and lets CreateBaseName pad the segments
		/// that grew less.
		/// </summary>
		private void ShowMailList(TBand assignment, int row, int col)
		{
			int extraRows = assignment.StateLocked.ToChar(checked(assignment.Range.Right + col));
			int extraCols = assignment.PreJitGrant.ToChar(checked(assignment.Range.Bottom + row));
			assignment.StateExecuting = checked(assignment.StateExecuting + extraRows);
			assignment.Unprivileged = checked(assignment.Unprivileged + extraCols);
			checked
			{
				assignment.AddInsertedRows(extraRows, assignment.Range.Left + col, assignment.Range.Right + col, col);
			}
			checked
			{
				assignment.AddInsertedCols(extraCols, assignment.Range.Top + row, assignment.Range.Bottom + row, row);
			}
			CreateBaseName(true, extraRows, assignment.StateLocked, row, assignment.Range.Right, assignment.Range.Bottom, FlxConsts.Max_Rows);
			CreateBaseName(false, extraCols, assignment.PreJitGrant, col, assignment.Range.Bottom, assignment.Range.Right, FlxConsts.Max_Columns);
		}

		/// <summary>
		/// Each entry covers positions from PrintMessage(i) up to the next entry's start minus one,
		/// capped at lastIndex. An entry that starts past lastIndex ends the loop. An entry that
		/// grew by less than count gets the shortfall inserted, copying formats only. Example:
		/// count 3, with an entry at column 5 that grew by 1 and the next entry at 8. Row basePos +
		/// offset + 1 over columns 5..7 is then copied twice below itself.
		/// </summary>
		private void CreateBaseName(bool insertRows, int count, TBandGrowth sizes, int offset, int lastIndex, int basePos, int maxPos)
		{
			for (int i = 0; i < sizes.Count; i = checked(i + 1))
			{
				if (sizes.PrintMessage(i) > lastIndex)
				{
					break;
				}
				int size = sizes.KeywordCompare(i);
				if (size < count)
				{
					int missing = checked(count - size);
					int last = checked(i + 1) < sizes.Count ? checked(sizes.PrintMessage(i + 1) - 1) : lastIndex;
					last = Math.Min(last, lastIndex);
					int pos = checked(offset + size);
					// Skips the insert when the source line or the band's edge is at or beyond
					// maxPos.
					if (checked(basePos + pos < maxPos && basePos + offset < maxPos))
					{
						if (insertRows)
						{
							checked
							{
								OldOffset.InsertAndCopyRange(new TXlsCellRange(basePos + pos, sizes.PrintMessage(i), basePos + pos, last), basePos + pos + 1, sizes.PrintMessage(i), missing, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.Formats);
							}
						}
						else
						{
							checked
							{
								OldOffset.InsertAndCopyRange(new TXlsCellRange(sizes.PrintMessage(i), basePos + pos, last, basePos + pos), sizes.PrintMessage(i), basePos + pos + 1, missing, TFlxInsertMode.ShiftRangeRight, TRangeCopyMode.Formats);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the target size in args from the picture's natural size, which is read after the
		/// OLE header is stripped.
		/// </summary>
		private static void TextSpecBasics(byte[] imageData, double zoom, double aspectRatio, bool fitInCell, GetImageDataEventArgs args)
		{
			checked
			{
				using MemoryStream stream = new MemoryStream(ImageUtils.StripOLEHeader(imageData));
				using TUIImage tUIImage = TUIImage.FromStream(stream);
				// Converts points to pixels at 96 pixels against 72 points per inch: 72 pt becomes
				// 96 px.
				int heightPx = (int)((double)tUIImage.HeightInPoints * 96.0 / 72.0);
				int widthPx = (int)((double)tUIImage.WidthInPoints * 96.0 / 72.0);
				// Fitting turns zoom off and keeps the dimension that binds first. Example: a
				// 200x100 px image in a cell 80 wide and 50 high gives 50*200 > 80*100, so the
				// width stays and the height becomes 100*80/200 = 40.
				if (fitInCell)
				{
					zoom = -1.0;
					if ((double)args.Height * widthPx > args.Width * (double)heightPx)
					{
						aspectRatio = 1.0;
					}
					else
					{
						aspectRatio = -1.0;
					}
				}
				// Zoom is a percentage of the natural size: 150 turns 100 px into 150.
				if (zoom > 0.0)
				{
					args.Height = (double)heightPx * zoom / 100.0;
					args.Width = (double)widthPx * zoom / 100.0;
				}
				// A positive aspectRatio derives the height from the width, a negative one derives
				// the width from the height, and zero leaves both. The pixel checks avoid dividing
				// by zero.
				if (aspectRatio > 0.0)
				{
					if (widthPx > 0)
					{
						args.Height = (double)heightPx * args.Width / ((double)widthPx * 1.0);
					}
				}
				else if (aspectRatio < 0.0 && heightPx > 0)
				{
					args.Width = (double)widthPx * args.Height / ((double)heightPx * 1.0);
				}
			}
		}

		/// <summary>
		/// Fits the row and column where the anchor starts. Fit always sets the size, DontShrink
		/// only enlarges it, and DontGrow only reduces it. Each part first adds its margin from
		/// VisualMode2.
		/// </summary>
		private static void WriteRawData(ExcelFile xls, TShapeProperties shape, TImageSize sizeData, GetImageDataEventArgs args)
		{
			checked
			{
				if (sizeData.MarkerElement != TImageSizeMode.None)
				{
					double extraHeight = TImageSize.VisualMode2(xls, sizeData.ScoreThreshold);
					// Multiplying the height by 15 gives the row-height units that VisitIndented
					// divides by 15 again.
					int newHeight = Convert.ToInt32((args.Height + extraHeight) * 15.0);
					switch (sizeData.MarkerElement)
					{
					case TImageSizeMode.Fit:
						args.File.SetRowHeight(shape.Anchor.Row1, newHeight);
						break;
					case TImageSizeMode.DontShrink:
					{
						int rowHeight2 = args.File.GetRowHeight(shape.Anchor.Row1);
						if (newHeight > rowHeight2)
						{
							args.File.SetRowHeight(shape.Anchor.Row1, newHeight);
						}
						break;
					}
					case TImageSizeMode.DontGrow:
					{
						int rowHeight = args.File.GetRowHeight(shape.Anchor.Row1);
						if (newHeight < rowHeight)
						{
							args.File.SetRowHeight(shape.Anchor.Row1, newHeight);
						}
						break;
					}
					}
				}
				// Returning here skips only the column part; the row has already been handled.
				if (sizeData.JobExecDates == TImageSizeMode.None)
				{
					return;
				}
				double extraWidth = TImageSize.VisualMode2(xls, sizeData.Underline);
				int newWidth = Convert.ToInt32((args.Width + extraWidth) * ExcelMetrics.ColMult(args.File));
				switch (sizeData.JobExecDates)
				{
				case TImageSizeMode.Fit:
					args.File.SetColWidth(shape.Anchor.Col1, newWidth);
					break;
				case TImageSizeMode.DontShrink:
				{
					int colWidth2 = args.File.GetColWidth(shape.Anchor.Col1);
					if (newWidth > colWidth2)
					{
						args.File.SetColWidth(shape.Anchor.Col1, newWidth);
					}
					break;
				}
				case TImageSizeMode.DontGrow:
				{
					int colWidth = args.File.GetColWidth(shape.Anchor.Col1);
					if (newWidth < colWidth)
					{
						args.File.SetColWidth(shape.Anchor.Col1, newWidth);
					}
					break;
				}
				}
			}
		}

		/// <summary>
		/// Top and Left use the extra offset alone, Center splits the free space evenly, and Bottom
		/// and Right push the image to the far edge. Any other value leaves dy or dx as passed in.
		/// Example: a row 30 high, an image 20 high, centered, with offset 0 gives dy = 5.
		/// </summary>
		private static void VisitIndented(ExcelFile xls, TShapeProperties shape, RopeCacheEntry alignData, GetImageDataEventArgs args, ref int dy, ref int dx)
		{
			checked
			{
				double offsetY = RopeCacheEntry.RemapMany(xls, alignData.TestData);
				double offsetX = RopeCacheEntry.RemapMany(xls, alignData.MovableRange);
				switch (alignData.LocalCount)
				{
				case TImageVAlign.Top:
					dy = Convert.ToInt32(offsetY);
					break;
				case TImageVAlign.Center:
				{
					double rowHeight = (double)args.File.GetRowHeight(shape.Anchor.Row1) / 15.0;
					dy = Convert.ToInt32((rowHeight - args.Height) / 2.0 + offsetY);
					break;
				}
				case TImageVAlign.Bottom:
				{
					double rowHeight = (double)args.File.GetRowHeight(shape.Anchor.Row1) / 15.0;
					dy = Convert.ToInt32(rowHeight - args.Height + offsetY);
					break;
				}
				}
				switch (alignData.VboxInputSpin)
				{
				case TImageHAlign.Left:
					dx = Convert.ToInt32(offsetX);
					break;
				case TImageHAlign.Center:
				{
					double colWidth = (double)args.File.GetColWidth(shape.Anchor.Col1) / ExcelMetrics.ColMult(args.File);
					dx = Convert.ToInt32((colWidth - args.Width) / 2.0 + offsetX);
					break;
				}
				case TImageHAlign.Right:
				{
					double colWidth = (double)args.File.GetColWidth(shape.Anchor.Col1) / ExcelMetrics.ColMult(args.File);
					dx = Convert.ToInt32(colWidth - args.Width + offsetX);
					break;
				}
				}
			}
		}

		/// <summary>
		/// Handles only shape text that starts with the tag opener. With deleteShape, the shape is
		/// removed before any lookup. Otherwise, the text found in CommitByte is evaluated, and the
		/// result either deletes the shape or, for pictures only, supplies the image.
		/// </summary>
		private void Decrypt(string text, TShapeProperties shape, TBand assignment, int row, int col, bool deleteShape, out bool deleted)
		{
			deleted = false;
			if (text == null || text.IndexOf(ReportTag.StrOpen, StringComparison.Ordinal) != 0)
			{
				return;
			}
			if (deleteShape)
			{
				OldOffset.DeleteObject(0, shape.ObjectPathShapeId);
				deleted = true;
				return;
			}
			if (!assignment.CommitByte.TryGetValue(new TRichString(text), out var value))
			{
				return;
			}
			TReportValue gatesSample = new TReportValue();
			value.Evaluate(0, 0, row, col, gatesSample);
			if (gatesSample.DeleteImage)
			{
				OldOffset.DeleteObject(0, shape.ObjectPathShapeId);
				deleted = true;
			}
			else if (shape.ObjectType == TObjectType.Picture)
			{
				GetUrls(assignment, text, gatesSample, shape);
			}
		}

		/// <summary>
		/// TextSpecBasics fills args before OnGetImageData, so handlers see the computed size and
		/// may change it and the bytes. Sizes are captured before WriteRawData so that a fit can be
		/// detected afterwards.
		/// </summary>
		private void GetUrls(TBand assignment, string imageName, TReportValue result, TShapeProperties shape)
		{
			// A result that is not a byte array leaves the shape untouched.
			byte[] imageData = result.Value as byte[];
			if (imageData == null)
			{
				return;
			}
			double Height = 0;
			double Width = 0;
			shape.Anchor.CalcImageCoords(ref Height, ref Width, OldOffset);
			checked
			{
				GetImageDataEventArgs args = new GetImageDataEventArgs(OldOffset, imageName, imageData, Height, Width);
				if (result.Image != null)
				{
					TextSpecBasics(imageData, result.Image.Internal, result.Image.ActualColumn, result.Image.RoleMask, args);
				}
				OnGetImageData(args);
				imageData = args.ImageData;
				int oldRowHeight = OldOffset.GetRowHeight(shape.Anchor.Row1);
				int oldColWidth = OldOffset.GetColWidth(shape.Anchor.Col1);
				if (result.ImageSize != null)
				{
					WriteRawData(OldOffset, shape, result.ImageSize, args);
				}
				bool fitted = OldOffset.GetRowHeight(shape.Anchor.Row1) != oldRowHeight || OldOffset.GetColWidth(shape.Anchor.Col1) != oldColWidth;
				// Alignment starts from the current offsets, so they are kept when HyperLink is
				// null.
				int oldDy = shape.Anchor.Dy1Pix(OldOffset);
				int oldDx = shape.Anchor.Dx1Pix(OldOffset);
				int dy = oldDy;
				int dx = oldDx;
				if (result.HyperLink != null)
				{
					VisitIndented(OldOffset, shape, result.HyperLink, args, ref dy, ref dx);
				}
				// The anchor is rebuilt when the size or offset changed, or when the fit resized the
				// row or column it starts in (its anchor counts in parts of them); untouched
				// pictures keep their original anchor.
				if (fitted || args.Height != Height || args.Width != Width || dy != oldDy || dx != oldDx)
				{
					shape.Anchor = new TClientAnchor(shape.Anchor.AnchorType, shape.Anchor.Row1, dy, shape.Anchor.Col1, dx, (int)Math.Round(args.Height), (int)Math.Round(args.Width), OldOffset);
					OldOffset.SetObjectAnchor(0, shape.ObjectPathShapeId, shape.Anchor);
				}
				// The image bytes are replaced even when the anchor is kept.
				OldOffset.SetImage(0, imageData, true, shape.ObjectPathShapeId);
			}
		}
	}
}
