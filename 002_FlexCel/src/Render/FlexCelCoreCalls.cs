/*
 * Looks up cell formats with caching, keeps a small list of cell ranges, and measures where
 * drawing calls would land on a page. ResultHelper asks the ExcelFile for a cell's format and
 * remembers formats by id. Once RemoveValue sets a window, ScriptResult also stores each cell's
 * final format, conditional format and row and column visibility, until IntValueConst drops the
 * window. ValueTypes searches its ranges newest first. StatsContainer creates a drawing object and
 * its canvas and disposes them together. MethodExpr is a canvas that paints nothing; it only
 * collects the bounding box of rectangles and text under a transform saved and restored with a
 * stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region Utility
	class ScriptResult
	{
		/// <summary>
		/// Indexed as [row - FirstRow, col - FirstCol]; a null entry means that cell has not been
		/// cached yet.
		/// </summary>
		private readonly TFlxFormat[,] Formats;
		/// <summary>
		/// Created on the first SetCondFormat, so it stays null while no cell in the window has a
		/// conditional format.
		/// </summary>
		private TDrawingConditionalFormat[,] CondFormats;
		private readonly int FirstRow;
		private readonly int FirstCol;
		private readonly int RowCount;
		private readonly int ColCount;
		/// <summary>
		/// Visibility codes written by ResultHelper.IsVisible: 0 unknown, 1 visible, 2 hidden.
		/// </summary>
		private readonly byte[] RowVisibility;
		private readonly byte[] ColVisibility;


		internal ScriptResult(int top, int left, int rowCount, int colCount)
		{
			FirstRow = top;
			FirstCol = left;
			// The arrays hold one more row and column than passed, so top 5 with rowCount 3 gives
			// RowCount 4 and covers rows 5 to 8.
			RowCount = rowCount + 1;
			ColCount = colCount + 1;

			Formats = new TFlxFormat[RowCount, ColCount];
			CondFormats = null;

			RowVisibility = new byte[RowCount];
			ColVisibility = new byte[ColCount];
		}


		internal bool InRange(int row, int col)
		{
			return 
			row >= FirstRow &&
			row < FirstRow + RowCount &&
			col >= FirstCol &&
			col < FirstCol + ColCount;
		}

		internal bool HasFormat(int row, int col)
		{
			return InRange(row, col) && Formats[row - FirstRow, col - FirstCol] != null;
		}

		internal void SetFormat(int row, int col, TFlxFormat format)
		{
			if (!InRange(row, col)) return;
			Formats[row - FirstRow, col - FirstCol] = format;
		}

		internal void SetCondFormat(int row, int col, TDrawingConditionalFormat condFormat)
		{
			if (!InRange(row, col)) return;
			if (CondFormats == null) CondFormats = new TDrawingConditionalFormat[RowCount, ColCount];
			CondFormats[row - FirstRow, col - FirstCol] = condFormat;
		}

		//only use if HasFormat is true.
		internal TFlxFormat GetFormat(int row, int col)
		{
			// There is no bounds check here, so a cell outside the window throws
			// IndexOutOfRangeException.
			return Formats[row - FirstRow, col - FirstCol];
		}

		//only use if HasFormat is true.
		internal TDrawingConditionalFormat GetCondFormat(int row, int col)
		{
			// With no conditional format stored anywhere, every cell reports null.
			if (CondFormats == null) return null;
			return CondFormats[row - FirstRow, col - FirstCol];
		}

		//only use if InRange is true.
		internal byte GetRowVisibility(int row)
		{
			return RowVisibility[row - FirstRow];
		}

		//only use if InRange is true.
		internal byte GetColVisibility(int col)
		{
			return ColVisibility[col - FirstCol];
		}

		//only use if InRange is true.
		internal void SetRowVisibility(int row, byte value)
		{
			RowVisibility[row - FirstRow] = value;
		}

		//only use if InRange is true.
		internal void SetColVisibility(int col, byte value)
		{
			ColVisibility[col - FirstCol] = value;
		}

	}

	class ResultHelper
	{
		private ScriptResult Cache;
		private readonly Dictionary<int, TFlxFormat> FormatsById;

		public ResultHelper()
		{
			FormatsById = new Dictionary<int, TFlxFormat>();
		}

		//Returns true for all visible rows and cols. Also stores the visibility in the cache when the cell is inside it.
		private bool IsVisible(ExcelFile Xls, int Row, int Col)
		{
			// 0 is also what the cache holds for cells never checked, so both cases fall through
			// to asking the ExcelFile.
			byte HiddenRow = 0;
			byte HiddenCol = 0;
			bool used = false;
			if (Cache != null && Cache.InRange(Row, Col))
			{
				HiddenRow = Cache.GetRowVisibility(Row);
				HiddenCol = Cache.GetColVisibility(Col);
				used = true;
			}

			if (HiddenRow == 0)
			{
				if (Xls.GetRowHeight(Row, true) > 0) HiddenRow = 1;
				else HiddenRow = 2;

				// The answer is written back only when the cell lies inside the window, so later
				// cells in the same row skip GetRowHeight.
				if (used) Cache.SetRowVisibility(Row, HiddenRow);
			}

			if (HiddenCol == 0)
			{
				if (Xls.GetColWidth(Col, true) > 0) HiddenCol = 1;
				else HiddenCol = 2;

				if (used) Cache.SetColVisibility(Col, HiddenCol);
			}

			// A cell counts as visible only when both its row and its column are visible.
			return (HiddenCol == 1 && HiddenRow == 1);
		}

		/// <summary>
		/// Conditional formatting is always applied here, and the conditional format that comes
		/// back is discarded.
		/// </summary>
		public TFlxFormat NewString(ExcelFile Xls, int Row, int Col, bool AssumeVisible)
		{
			TDrawingConditionalFormat condFormat;
			return FakeMessage(Xls, Row, Col, AssumeVisible, true, out condFormat);
		}

		/// <summary>
		/// A hidden cell, unless AssumeVisible is set, gets the file's default format, skips
		/// conditional formatting and is never cached.
		/// </summary>
		public TFlxFormat FakeMessage(ExcelFile Xls, int Row, int Col, bool AssumeVisible, bool ApplyConditional, out TDrawingConditionalFormat CondFormat)
		{
			CondFormat = null;
			int Id = Xls.DefaultFormatId;
			bool VisibleOnly = AssumeVisible || IsVisible(Xls, Row, Col);
			if (VisibleOnly)
			{
				// A cached entry already includes any conditional change, so it is returned
				// without evaluating the conditions again.
				if (Cache != null && Cache.HasFormat(Row, Col))
				{
					CondFormat = Cache.GetCondFormat(Row, Col);
					return Cache.GetFormat(Row, Col);
				}

				Id = Xls.GetCellVisibleFormat(Row, Col);
			}

			TFlxFormat fmt;
			// Formats are memoized by id, so cells sharing a style cause one GetFormat call.
			if (!FormatsById.TryGetValue(Id, out fmt))
			{
				fmt = Xls.GetFormat(Id);
				FormatsById[Id] = fmt;
			}

			// When a window is active, conditions are evaluated even if ApplyConditional is false,
			// so cached entries always hold the conditional result, and later calls for that cell
			// return it whatever ApplyConditional is.
			if (ApplyConditional || Cache != null)
			{
				if (VisibleOnly)
				{
					TFlxFormat tmp = Xls.ConditionallyModifyFormat(fmt, Row, Col, true, out CondFormat);

					// A null tmp means the conditions left the format unchanged, though a
					// conditional format may still have been returned.
					if (tmp != null || CondFormat != null)
					{
						if (Cache != null)
						{
							if (tmp != null) Cache.SetFormat(Row, Col, tmp);
							if (CondFormat != null) Cache.SetCondFormat(Row, Col, CondFormat);
						}

						if (tmp != null) return tmp;
					}
				}

			}

			// The base format is stored as well, so the next lookup of a visible cell with no
			// conditional change also hits the cache.
			if (Cache != null & VisibleOnly) Cache.SetFormat(Row, Col, fmt);
			return fmt;
		}

		public void SetReplayData()
		{
			// Later lookups read formats from the ExcelFile again instead of using remembered
			// ones.
			FormatsById.Clear();
		}

		public void RemoveValue(TXlsCellRange Range)
		{
			// Replaces any earlier window, dropping all cached formats and visibility.
			Cache = new ScriptResult(Range.Top, Range.Left, Range.RowCount, Range.ColCount);
		}

		public void IntValueConst()
		{
			// Cell and visibility caching stop; the formats remembered by id stay.
			Cache = null;
		}
	}

    //The number of ranges will be small, so linear search is ok.
	class ValueTypes
	{
		private readonly List<TXlsCellRange> Ranges;
		internal ValueTypes()
		{
            Ranges = new List<TXlsCellRange>();
		}

		/// <summary>
		/// Searching from the end means the most recently added range wins when ranges overlap;
		/// Index is -1 when none contains the cell.
		/// </summary>
		internal bool GetCollection(int Row, int Col, out int Index)
		{
			for (int i = Ranges.Count - 1; i >= 0; i--)
			{
				TXlsCellRange r = Ranges[i];
				if (r.HasRow(Row) && r.HasCol(Col))
				{
                    Index = i;
					return true;
				}
			}

            Index = -1;
			return false;
		}

		internal bool GetServer(int Row, int Col)
		{
            int Result;
            return GetCollection(Row, Col, out Result);
		}

		internal void GetIndex(int Top, int Left, int EndRow, int EndCol)
		{
			// EndRow and EndCol are exclusive, so the last row and column stored are one less: (2,
			// 3, 5, 7) covers rows 2 to 4 and columns 3 to 6.
			Ranges.Add(new TXlsCellRange(Top, Left, EndRow - 1, EndCol - 1));
		}

		internal void GetLookupName(int Row)
		{
			// Drops every range whose bottom is above Row; going backwards keeps RemoveAt from
			// shifting entries not yet checked.
			for (int i = Ranges.Count - 1; i >= 0; i--)
			{
				if (Ranges[i].Bottom < Row)
				{
                    Ranges.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Indices from GetCollection are valid only until GetLookupName removes entries.
		/// </summary>
		internal TXlsCellRange this[int Index]
		{
			get
			{
                return Ranges[Index];
			}
		}
	}
	#endregion

	#region OptimizedFlexCellRender

	class StatsContainer:IDisposable
	{
		public readonly ProviderHelper Listeners;

		private readonly JobBuilder UIGraphics;
		public readonly CV_CFL_DATA StartReturn;

		internal StatsContainer()
		{
			Listeners = new ProviderHelper();
            // The canvas is taken from this object right after it is built.
            UIGraphics = JobBuilder.ShowEmailList(FlxConsts.Stopping, TUISmoothingMode.FlexCelDefault, true, TUIInterpolationMode.FlexCelDefault, TUIColor.Empty, 1, 1);
			StartReturn = UIGraphics.SaveLayouts();
			StartReturn.DeleteFile();
		}


		#region IDisposable Members

		public void Dispose()
		{
			// Released in reverse order of creation: canvas first, then the object that made it,
			// then the listeners.
			StartReturn.DisposeScript();
			UIGraphics.Dispose();
			Listeners.Dispose();

			GC.SuppressFinalize(this);
		}

		#endregion
	}

	class MethodExpr: DockerOutline
	{
		private readonly CV_CFL_DATA Canvas;

		/// <summary>
		/// The box is in transformed coordinates; until HasBounds is set, TwoWay returns an empty
		/// rectangle at 0,0.
		/// </summary>
		private double MinX;
		private double MinY;
		private double MaxX;
		private double MaxY;
        private bool HasBounds;

		/// <summary>
		/// Starts as the identity; Translate, Rotate and HasClaims treat entries 0 to 3 as the
		/// linear part and entries 4 and 5 as the offset.
		/// </summary>
		private double[] Transform = new double[] {1, 0, 0, 1, 0, 0};
		private readonly Stack<double[]> TransformStack = new Stack<double[]>();


		public MethodExpr(CV_CFL_DATA canvas): base()
		{
			Canvas = canvas;
			MinX = 0;
			MaxX = 0;
			MinY = 0;
			MaxY = 0;
            HasBounds = false;
		}

		public override TUIRectangle ValuePlusTwo
		{
            get { return Canvas.ValuePlusTwo; }
		}

		public override bool Localization
		{
			get { return false; }
		}

		public override void DeleteFile()
		{
		}

		public override void DisposeScript()
		{
		}

		public override void TestElement(TUIPen pen, TUIBrush brush, TPointF[][] paths, bool[] closed, TClippingStyle clippingStyle)
		{
		}

		public override void GetCommit(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
		{
		}

		/// <summary>
		/// Only filled rectangles here and outlined ones in OnDrop widen the bounds; other shapes,
		/// images and lines are ignored.
		/// </summary>
		public override void ObjectEquals(TUIPen pen, TUIBrush brush, [EventSpec] double x, [EventSpec] double y, [EventSpec] double width, [EventSpec] double height)
		{
			AddRect(new TUIRectangle(x, y, width, height));
		}

		public override void SetWithBuffer(TUIImage image, [EventSpec] TUIRectangle destRect, [EventSpec] TUIRectangle srcRect, long colorKey, int brightness, int contrast, int gamma, TUIColor backColor, System.IO.Stream imageData)
		{
		}

		public override void IsMaxima(TUIPen pen, [EventSpec] double x1, [EventSpec] double y1, [EventSpec] double x2, [EventSpec] double y2)
		{
		}

		public override void IsBaseOf(TUIPen pen, TPointF[] points)
		{
		}

		public override void OnDrop(TUIPen pen, [EventSpec] double x, [EventSpec] double y, [EventSpec] double width, [EventSpec] double height)
		{
			AddRect(new TUIRectangle(x, y, width, height));
		}

		/// <summary>
		/// The text box runs from the baseline up by the text height: x 10, y 20 and size 30 by 8
		/// give corners (10,12) to (40,20). The angle is ignored here.
		/// </summary>
		public override void HeaderExpose(UnassignSeat text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advance, double angle, MethodSpec mode)
		{
			TUISize Size = Canvas.GetNode(text, font, mode);
			TPointF TL = new TPointF(x, y - Size.Height);
			TPointF BL = new TPointF(x, y);
			TPointF TR = new TPointF(x + Size.Width, y - Size.Height);
			TPointF BR = new TPointF(x + Size.Width, y);
			AddPoints(TL, BL, TR, BR);

			if (advance) x = x + Size.Width;
		}

		private void AddRect(TUIRectangle rect)
		{
			TPointF T = new TPointF(rect.Left, rect.Top);
			TPointF B = new TPointF(rect.Left, rect.Bottom);
			TPointF A = new TPointF(rect.Right, rect.Top);
			TPointF C = new TPointF(rect.Right, rect.Bottom);
			AddPoints(T, B, A, C);
		}

		private void AddPoints(TPointF p1, TPointF p2, TPointF p3, TPointF p4)
		{
			// All four corners are transformed before taking min and max, so a rotated shape
			// yields the axis-aligned box around it.
			p1 = ResolveAsType(p1);
			p2 = ResolveAsType(p2);
			p3 = ResolveAsType(p3);
			p4 = ResolveAsType(p4);

			double x0 = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
			double y0 = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
			double x1 = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
			double y1 = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

			if (!HasBounds)
			{
				MinX = x0;
				MinY = y0;
				MaxX = x1;
				MaxY = y1;
				HasBounds = true;
				return;
			}

			if (x0 < MinX) MinX = x0;
			if (y0 < MinY) MinY = y0;
			if (x1 > MaxX) MaxX = x1;
			if (y1 > MaxY) MaxY = y1;
		}

		public override double AddTerminal(double value, TFlxReadingOrder readingOrder)
		{
			return value;
		}

		/// <summary>
		/// With scale 2 and 3 and offset (5,5), size (10,4) maps to P (25,17) and o (5,5), giving
		/// (20,12).
		/// </summary>
		private TUISize TransformSize(TUISize size)
		{
			// The transformed origin is subtracted, so a translation does not change the size.
			TPointF P = ResolveAsType(new TPointF(size.Width, size.Height));
			TPointF o = ResolveAsType(TPointF.Empty);
			return new TUISize(P.X - o.X, P.Y - o.Y);
		}

		public override void GetBinder(UnassignSeat text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advance, double angle, MethodSpec mode)
		{
			HeaderExpose(text, font, decoration, brush, ref x, y, advance, angle, mode);
		}

		public override void MakeJoinText(TUIBrush brush, [EventSpec] TUIRectangle rect)
		{
		}

		public override void MakeSafe(TUIBrush brush, [EventSpec] TUIRectangle rect, TClippingStyle clippingStyle)
		{
		}

		public override void GetSearchUrl(TUIBrush brush, [EventSpec] double x, [EventSpec] double y, [EventSpec] double width, [EventSpec] double height)
		{
		}

		public override double HandleChanged(TUIFont font)
		{
			// Font metrics come from the real canvas, while line spacing is read from the font
			// itself.
			return Canvas.HandleChanged(font);
		}

		public override double RunEmbedded(TUIFont font)
		{
			return font.FontLinespacing();
		}

		public override double[] GetStatus()
		{
			// The live array is returned, so a caller that changes it changes this object's
			// transform.
			return Transform;
		}

		public override TUISize GetNode(UnassignSeat text, TUIFont font, MethodSpec mode)
		{
			return GetSlice(text, font, TPointF.Empty, mode);
		}

		public override TUISize GetSlice(UnassignSeat text, TUIFont font, TPointF origin, MethodSpec mode)
		{
			return TransformSize(Canvas.GetSlice(text, font, origin, mode));
		}

		public override TUISize CheckColor(UnassignSeat text, TUIFont font, MethodSpec mode)
		{
			return TransformSize(Canvas.CheckColor(text, font, mode));
		}

		#region Unused
		public override void RunTask()
		{
		}

		#endregion

		public override void BuildEvent()
		{
			// Restores the matrix saved by GetParents; Pop throws InvalidOperationException on an
			// empty stack, so each restore needs an earlier save.
			Transform = TransformStack.Pop();
		}

		/// <summary>
		/// Rotates about (x,y) by moving the origin there, rotating by the negated angle and moving
		/// back.
		/// </summary>
		public override void OnStateChanged(double x, double y, double angle)
		{
			Translate(x, y);
			Rotate(-angle);
			Translate(-x, -y);
		}

		public override void Capitalize(double x, double y, double scaleX, double scaleY)
		{
			Translate(x, y);
			HasClaims(scaleX, scaleY);
			Translate(-x, -y);
		}

		/// <summary>
		/// Scales the x and y axis columns of the matrix; the offset is left unchanged.
		/// </summary>
		public override void HasClaims(double scaleX, double scaleY)
		{
			Transform[0] *= scaleX;
			Transform[1] *= scaleX;

			Transform[2] *= scaleY;
			Transform[3] *= scaleY;
		}

		private void Translate(double x, double y)
		{
			Transform[4] += x * Transform[0] + y * Transform[2];
			Transform[5] += x * Transform[1] + y * Transform[3];
		}

		private void Rotate(double angle)
		{
			// Degrees become radians, so 90 gives cos 0 and sin 1.
			double rad = angle * Math.PI / 180d;
			double cos = Math.Cos(rad);
			double sin = Math.Sin(rad);

			double t;
			for (int i = 0; i < 2; i++)
			{
				// t holds the new entry i, because the old Transform[i] is still needed for
				// Transform[2 + i].
				t = Transform[i] * cos + Transform[2 + i] * sin;
				Transform[2 + i] = -Transform[i] * sin + Transform[2 + i] * cos;
				Transform[i] = t;
			}
		}

		public override void GetParents()
		{
			// A clone is pushed because later calls change Transform in place and would otherwise
			// alter the saved copy.
			TransformStack.Push((double[])Transform.Clone());
		}

		#region Unused
		public override void ForeachLine([EventSpec] TUIRectangle rect)
		{
		}

		#endregion

		public override void TestCtor([EventSpec] TUIRectangle rect)
		{
		}

		public override TPointF ResolveAsType([EventSpec] TPointF point)
		{
			return DoSend(point, Transform);
		}

		/// <summary>
		/// Returns the collected bounds as left, top, right and bottom.
		/// </summary>
		internal TUIRectangle TwoWay()
		{
            return TUIRectangle.FromLTRB(MinX, MinY, MaxX, MaxY);
		}
	}
	#endregion
}
