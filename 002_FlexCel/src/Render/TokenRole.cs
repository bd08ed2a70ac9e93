/*
 * Lays out and draws the value labels of chart data series, keeping one RequestFixture per point
 * and series in a bars grid indexed [point, series]. ModeEncoding creates the grid and fills in
 * label text and color, and FieldAttr places each entry at the midpoint of its slot.
 * Process32First then widens each entry up to the next placed entry and measures it. EndOfWord5
 * gives all labels of a series one size and stacks the series, GetReply fills opaque backgrounds,
 * VisitGetItem draws the text and IntroCard draws the reference lines. OnSourceEvent draws one
 * label per call, carrying the next label's text and color between calls through its ref
 * parameters.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
  internal partial class TokenRole : AnyNode
  {
    #region Data Series
    /// <summary>
    /// Calculates the label rectangles for each data series.
    /// </summary>
    private void Process32First(TUIRectangle rect, bool xAxisIsCat, bool showHelp, LinqAggregates c, LinqAggregates srcm, ReplayStorage g, RequestFixture[,] bars, UshortParser opts, TUIRectangle serrect, TUISize layoutSize, TUIFont dgFont)
    {
      // The series loop stops one short of the last column, so the final series column of bars is
      // never laid out here; EndOfWord5, GetReply, VisitGetItem and IntroCard skip the same
      // column.
      for (int i = 0; i < bars.GetLength(0); i++)
      {
        for (int serNum = 0; serNum < bars.GetLength(1) - 1; serNum++)
        {
          // An entry with empty text has no label, and every later pass skips it by the same test.
          if (i < bars.GetLength(0) && !String.IsNullOrEmpty(bars[i, serNum].XWPFNamespace))
          {
            // The true branch lays labels out along X at angle 0; the else branch, marked as
            // horizontal bars, lays them out along Y at angle 90.
            if (c.CompiledType)
            {
              if (bars[i, serNum].WasContentSet.Left != 0)
              {
                // The band runs from this entry's Left to the Left of the next placed entry found
                // by RawUrl, or to the plot's right edge if there is none. For example, Left 100
                // and a next Left of 160 give Width 60.
                bars[i, serNum].WasContentSet.Width = RawUrl(c.CompiledType, rect, bars, i, serNum).Left - bars[i, serNum].WasContentSet.Left;
                TTextAndUnicodeInfo font;
                // center is the cross-axis anchor. It is OverThreshold, or else rect.Bottom, when
                // X is the category axis, and IdMaxLengh, or else rect.Top, otherwise.
                double center = c.ContactsPhotos.OverThreshold != null ? (double)c.ContactsPhotos.OverThreshold : rect.Bottom;
                if (!xAxisIsCat)
                {
                  center = c.ContactsPhotos.IdMaxLengh != null ? (double)c.ContactsPhotos.IdMaxLengh : rect.Top;
                }

                // The measured font, size, result and line info are stored in the entry's
                // DocumentEnd, CharSetAuto and BuildInEvents fields so that VisitGetItem can draw
                // the label later without measuring again.
                TUIRectangle r = GetChangeSets(g, opts, serrect, rect, c, srcm, center, dgFont, layoutSize, bars[i, serNum].WasContentSet.Left, showHelp, 1, 0.0, bars[i, serNum].WasContentSet.Width, bars[i, serNum].XWPFNamespace, 0, false, 0, out font, out bars[i, serNum].DocumentEnd, out bars[i, serNum].CharSetAuto, out bars[i, serNum].BuildInEvents);

                var align = GrandChild.Declined;
                // When the band has no area, the entry keeps its old vertical extent and
                // Serializers, and only its Width was changed above.
                if (r.Width > 0 && r.Height > 0)
                {
                  // Angle 0 is passed with sin 0 and cos 1. The per-line coordinates come back in
                  // Nobody and HandlerMock, which TemplateFor and GetHttpClient then shift
                  // together with the rectangle.
                  TUIRectangle layout = ReferencedList.GetViewEngines(out bars[i, serNum].Nobody, out bars[i, serNum].HandlerMock, font, RepositoryStub.Fiber, ref align, 0, 0, r, 0, bars[i, serNum].DocumentEnd, false, false, 0, 1, bars[i, serNum].CharSetAuto, ThisCall.Linespacing, TVFlxAlignment.top, false);
                  bars[i, serNum].Serializers = TemplateFor(c, xAxisIsCat, layoutSize, layout, layout, ref bars[i, serNum].Nobody, ref bars[i, serNum].HandlerMock, 0);
                  bars[i, serNum].Serializers = GetHttpClient(g, c, srcm, bars[i, serNum].Serializers, bars[i, serNum].CharSetAuto, 0.0, 1.0, ref bars[i, serNum].Nobody, ref bars[i, serNum].HandlerMock);
                  // Only the vertical extent is copied back, so the X band found above is kept and
                  // EndOfWord5 can later set all labels of a series to the same height.
                  bars[i, serNum].WasContentSet.Y = bars[i, serNum].Serializers.Y;
                  bars[i, serNum].WasContentSet.Height = bars[i, serNum].Serializers.Height;
                }
              }
            }
            else
            {
              //Horizontal bars.
              if (bars[i, serNum].WasContentSet.Bottom != 0)
              {
                // The rectangle grows toward the next placed entry's Bottom and Y is pulled back
                // by the same amount. For example, with Y at 300 and height 0, a next Bottom of
                // 240 gives Height 60 and then Y 240, so the band covers 240 to 300.
                bars[i, serNum].WasContentSet.Height = -RawUrl(c.CompiledType, rect, bars, i, serNum).Bottom + bars[i, serNum].WasContentSet.Bottom;
                bars[i, serNum].WasContentSet.Y -= bars[i, serNum].WasContentSet.Height;

                TTextAndUnicodeInfo font;
                // The anchor is Evaluator, or else rect.Left, for a category X axis, and
                // QueueHash, or else rect.Right, otherwise.
                double center = c.ContactsPhotos.Evaluator != null ? (double)c.ContactsPhotos.Evaluator : rect.Left;
                if (!xAxisIsCat)
                {
                  center = c.ContactsPhotos.QueueHash != null ? (double)c.ContactsPhotos.QueueHash : rect.Right;
                }
                // Here the band's start is Top and its length is Height, and the text is measured
                // at 90 degrees.
                TUIRectangle r = GetChangeSets(g, opts, serrect, rect, c, srcm, center, dgFont, layoutSize, bars[i, serNum].WasContentSet.Top, showHelp, 1, 0.0, bars[i, serNum].WasContentSet.Height, bars[i, serNum].XWPFNamespace, 90, false, 0, out font, out bars[i, serNum].DocumentEnd, out bars[i, serNum].CharSetAuto, out bars[i, serNum].BuildInEvents);

                var align = GrandChild.ErrorMessage;
                if (r.Width > 0 && r.Height > 0)
                {
                  // Angle 90 is passed with sin 1 and cos 0, matching the rotation used at
                  // measurement.
                  TUIRectangle layout = ReferencedList.GetViewEngines(out bars[i, serNum].Nobody, out bars[i, serNum].HandlerMock, font, RepositoryStub.DbLock, ref align, 0, 90, r, 0, bars[i, serNum].DocumentEnd, false, false, 1, 0, bars[i, serNum].CharSetAuto, ThisCall.Linespacing, TVFlxAlignment.center, false);
                  bars[i, serNum].Serializers = TemplateFor(c, xAxisIsCat, layoutSize, layout, layout, ref bars[i, serNum].Nobody, ref bars[i, serNum].HandlerMock, 0);
                  bars[i, serNum].Serializers = GetHttpClient(g, c, srcm, bars[i, serNum].Serializers, bars[i, serNum].CharSetAuto, 1.0, 0.0, ref bars[i, serNum].Nobody, ref bars[i, serNum].HandlerMock);
                  // Only the horizontal extent is copied back, so the Y band found above is kept.
                  bars[i, serNum].WasContentSet.X = bars[i, serNum].Serializers.Left;
                  bars[i, serNum].WasContentSet.Width = bars[i, serNum].Serializers.Width;
                }
              }
            }
          }
        }
      }

    }


    /// <summary>
    /// Gives all labels of a series the same size and stacks the series one after the other.
    /// </summary>
    private void EndOfWord5(bool xAxisIsCat, bool isBar, RequestFixture[,] bars, TUIFont textFont, TUISize layoutSize)
    {

      // offset adds up the size of the series already stacked, plus one gap per non-empty series,
      // so each series moves past the ones handled before it.
      double offset = 0;
      // gap is the part of the layout height that is not taken up by the font's line spacing and
      // descent.
      double gap = layoutSize.Height - QueryProtocol.FontLinespacing(textFont) - QueryProtocol.FontDescent(textFont);

      // Series are walked from the highest laid-out index down to 0, so the highest one stays in
      // place and lower indices are pushed further out.
      for (int serNum = bars.GetLength(1) - 2; serNum >= 0; serNum--)
      {
        // maxW is the largest label height when isBar is set, otherwise the largest width, across
        // all points of this series.
        double maxW = 0;
        for (int i = 0; i < bars.GetLength(0); i++)
        {
          if (i < bars.GetLength(0) && !String.IsNullOrEmpty(bars[i, serNum].XWPFNamespace))
          {
            if (isBar)
            {
              if (bars[i, serNum].WasContentSet.Height > maxW) maxW = bars[i, serNum].WasContentSet.Height;
            }
            else
            {
              if (bars[i, serNum].WasContentSet.Width > maxW) maxW = bars[i, serNum].WasContentSet.Width;
            }
          }
        }

        // A second pass is needed because maxW must be known before any label of the series is
        // resized.
        for (int i = 0; i < bars.GetLength(0); i++)
        {
          if (i < bars.GetLength(0) && !String.IsNullOrEmpty(bars[i, serNum].XWPFNamespace))
          {
            if (isBar)
            {
              // The shift is positive when X is the category axis and negative otherwise. DoSave
              // moves the rectangle and the per-line coordinates together.
              double dir = xAxisIsCat ? offset : -offset;
              bars[i, serNum].Serializers.Height = maxW;
              bars[i, serNum].Serializers.Y += dir;
              bars[i, serNum].WasContentSet.Height = maxW;
              ReferencedList.DoSave(ref bars[i, serNum].WasContentSet, bars[i, serNum].Nobody, bars[i, serNum].HandlerMock, 0, dir);
            }
            else
            {
              double dir = xAxisIsCat ? offset : -offset;
              bars[i, serNum].Serializers.Width = maxW;
              // Serializers moves by -dir on X, and DoSave receives the same -dir, so the fill
              // rectangle and the text stay aligned.
              bars[i, serNum].Serializers.X -= dir;
              bars[i, serNum].WasContentSet.Width = maxW;
              ReferencedList.DoSave(ref bars[i, serNum].WasContentSet, bars[i, serNum].Nobody, bars[i, serNum].HandlerMock, -dir, 0);
            }
          }
        }
        // A series with no labels adds no space. For example, heights 20 then 30 with a gap of 4
        // leave the first series at offset 0 and shift the next one by 24.
        if (maxW > 0) offset += maxW + gap;
      }

    }

    /// <summary>
    /// Fills the background of every laid-out label's Serializers rectangle, in the same series
    /// order as EndOfWord5. NullSafeTrim decides whether each fill happens.
    /// </summary>
    private static void GetReply(LinqAggregates c, TUIRectangle plotArea, ReplayStorage g, RequestFixture[,] bars, TUIBrush errBrush)
    {

      for (int serNum = bars.GetLength(1) - 2; serNum >= 0; serNum--)
      {
        for (int i = 0; i < bars.GetLength(0); i++)
        {
          var fmtDataSeries = bars[i, serNum];
          if (i < bars.GetLength(0) && !String.IsNullOrEmpty(fmtDataSeries.XWPFNamespace))
          {
            NullSafeTrim(g, plotArea, c, errBrush, bars[i, serNum].Serializers);
          }
        }
      }

    }

    #endregion

    #region Units
    /// <summary>
    /// Draws the labels of the data series.
    /// </summary>
    private void VisitGetItem(TUIFont textFont, TUITextDecoration unitSpan, TUIRectangle serRect, UshortParser opts, ReplayStorage g, RequestFixture[,] bars, bool xIsCat)
    {
      // SaveState and RestoreState wrap each label, so anything RootDirectory changes on
      // QueryProtocol is undone even if drawing throws.
      for (int serNum = bars.GetLength(1) - 2; serNum >= 0; serNum--)
      {
        for (int i = 0; i < bars.GetLength(0); i++)
        {
          var fmtDataSeries = bars[i, serNum];
          if (i < bars.GetLength(0) && !String.IsNullOrEmpty(fmtDataSeries.XWPFNamespace))
          {
            TUIRectangle pos = fmtDataSeries.WasContentSet;
            // Angle and alignment follow the same choice made at layout time: angle 0 with
            // top-centered text for a category X axis, and angle 90 with left and middle alignment
            // otherwise.
            double angle = xIsCat ? 0 : 90;
            THFlxAlignment align = xIsCat ? THFlxAlignment.center : THFlxAlignment.left;
            TVFlxAlignment valign = xIsCat ? TVFlxAlignment.top : TVFlxAlignment.center;

            QueryProtocol.SaveState();
            try
            {
              ReferencedList.RootDirectory(ThisCall, g.Alignment4, opts, BeforeRequest, Recipient, fmtDataSeries.WasContentSet, serRect, pos, fmtDataSeries.WasContentSet, 0, align, valign, angle, fmtDataSeries.Nextpage, new SimpleJob1(TFlxFontStyles.None), fmtDataSeries.DocumentEnd, fmtDataSeries.CharSetAuto, textFont,
                unitSpan, fmtDataSeries.BuildInEvents, fmtDataSeries.Nobody, fmtDataSeries.HandlerMock, 1);
            }
            finally
            {
              QueryProtocol.RestoreState();
            }
          }
        }
      }
    }
    #endregion

    #region Series Reference Lines

    /// <summary>
    /// Draws guide lines from the axis position of zeroPos to each label's edge. The drawn set keys
    /// on exact double coordinates, so a coordinate that was already drawn is not drawn again,
    /// including the plot edges added at series 0. The pen is disposed when the loops end.
    /// </summary>
    private void IntroCard(TUIRectangle rect, bool xAxisIsCat, LinqAggregates c, LinqAggregates srcm, ReplayStorage g, RequestFixture[,] bars, double zeroPos)
    {
      double currPos = g.ControlCTrap(c, srcm, zeroPos, !c.CompiledType);

      HashSet<double> drawn = new HashSet<double>();
      using (var pen = GetBlockIdList(c.DueTime))
      {
        for (int serNum = 0; serNum < bars.GetLength(1) - 1; serNum++)
        {
          for (int i = 0; i < bars.GetLength(0); i++)
          {
            if (i < bars.GetLength(0) && !String.IsNullOrEmpty(bars[i, serNum].XWPFNamespace))
            {

              if (c.CompiledType)
              {
                // The entry's Left is mapped through ControlCTrap before the duplicate check, so
                // two labels that map to the same position share one line.
                double otherPos = g.ControlCTrap(c, srcm, bars[i, serNum].WasContentSet.Left, true);
                if (!drawn.Contains(otherPos))
                {
                  drawn.Add(otherPos);

                  double v1 = currPos;
                  // The line ends at the label's Bottom when X is the category axis and at its Top
                  // otherwise. The else branch uses Left or Right in the same way.
                  double v2 = xAxisIsCat ? bars[i, serNum].WasContentSet.Bottom : bars[i, serNum].WasContentSet.Top;
                  g.Alignment4.DrawLine(pen, otherPos, v1, otherPos, v2);
                }
              }
              else
              {
                double otherPos = g.ControlCTrap(c, srcm, bars[i, serNum].WasContentSet.Bottom, false);
                if (!drawn.Contains(otherPos))
                {
                  drawn.Add(otherPos);

                  double v1 = currPos;
                  double v2 = xAxisIsCat ? bars[i, serNum].WasContentSet.Left : bars[i, serNum].WasContentSet.Right;
                  g.Alignment4.DrawLine(pen, v1, otherPos, v2, otherPos);
                }
              }
            }
          }

          // The edge lines are added once, after the first series has been processed. They run
          // from currPos to the first placed entry after point 0, or to the plot corner when there
          // is none.
          if (serNum == 0)
          {
            //Just one top / bottom or left / right line is drawn
            TUIRectangle first = RawUrl(c.CompiledType, rect, bars, 0, 0);
            if (c.CompiledType)
            {
              double v2 = xAxisIsCat ? first.Bottom : first.Top;
              double v1 = currPos;
              if (!drawn.Contains(rect.Left))
              {
                g.Alignment4.DrawLine(pen, rect.Left, v1, rect.Left, v2);
                drawn.Add(rect.Left);
              }

              if (!drawn.Contains(rect.Right))
              {
                g.Alignment4.DrawLine(pen, rect.Right, v1, rect.Right, v2);
                drawn.Add(rect.Right);
              }
            }
            else
            {
              double v2 = xAxisIsCat ? first.Left : first.Right;
              double v1 = currPos;

              if (!drawn.Contains(rect.Top))
              {
                g.Alignment4.DrawLine(pen, v1, rect.Top, v2, rect.Top);
                drawn.Add(rect.Top);
              }
              if (!drawn.Contains(rect.Bottom))
              {
                g.Alignment4.DrawLine(pen, v1, rect.Bottom, v2, rect.Bottom);
                drawn.Add(rect.Bottom);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Finds the next placed neighbor. It scans points after sIndex and, within each point, series
    /// from serNum down to 0. For example, sIndex 2 and serNum 1 check [3,1], [3,0], [4,1] and so
    /// on. With no match it returns a zero-size rectangle at the plot's right-bottom (compiledType)
    /// or left-top corner.
    /// </summary>
    private static TUIRectangle RawUrl(bool compiledType, TUIRectangle plot, RequestFixture[,] bars, int sIndex, int serNum)
    {
      for (int c = sIndex + 1; c < bars.GetLength(0); c++)
      {
        for (int s = serNum; s >= 0; s--)
        {
          if (!DecompileEvent(bars[c, s], compiledType)) return bars[c, s].WasContentSet;
        }
      }
      if (compiledType)
      {
        return new TUIRectangle(plot.Right, plot.Bottom, 0, 0);
      }
      else
      {
        return new TUIRectangle(plot.Left, plot.Top, 0, 0);
      }
    }

    /// <summary>
    /// Returns true for entries that cannot serve as a neighbor: those with no text, or with a Left
    /// (compiledType) or Top of exactly 0. A label placed at coordinate 0 counts as unplaced.
    /// </summary>
    private static bool DecompileEvent(RequestFixture dataForSpan, bool compiledType)
    {
      if (String.IsNullOrEmpty(dataForSpan.XWPFNamespace)) return true;
      if (compiledType && dataForSpan.WasContentSet.Left == 0) return true;
      if (!compiledType && dataForSpan.WasContentSet.Top == 0) return true;
      return false;
    }

    /// <summary>
    /// Places the first series entries of point sIndex as zero-size rectangles at the midpoint of
    /// start and end, on X or Y according to CompiledType. For example, start 100 and end 160 give
    /// 130. Process32First later grows them from this point.
    /// </summary>
    private static void FieldAttr(LinqAggregates f, int series, int sIndex, RequestFixture[,] bars, double start, double end)
    {
      for (int s = 0; s < series; s++)
      {
        if (sIndex < bars.GetLength(0) && !String.IsNullOrEmpty(bars[sIndex, s].XWPFNamespace))
        {
          if (f.CompiledType)
          {
            bars[sIndex, s].WasContentSet = new TUIRectangle((start + end) / 2, 0, 0, 0);
          }
          else
          {
            bars[sIndex, s].WasContentSet = new TUIRectangle(0, (start + end) / 2, 0, 0);
          }
        }
      }
    }

    /// <summary>
    /// Creates bars only when NoEvents3 accepts the options. Otherwise bars stays null and false is
    /// returned. The grid has the dimensions of WorkWrite, and entries are created only for points
    /// that GetArgCount does not skip, with zeroPos and viewScale taking its minVal and maxVal
    /// roles.
    /// </summary>
    private bool ModeEncoding(LinqAggregates options, double zeroPosPix, double originOffsetPix, double zeroPos, TUISize charSize, double viewScale, out RequestFixture[,] bars)
    {
      bool isRegular = NoEvents3(options);

      bars = null;
      
      if (isRegular)
      {
        bars = new RequestFixture[options.WorkWrite.GetLength(0), options.WorkWrite.GetLength(1)];

        for (int i = 0; i < options.WorkWrite.GetLength(0); i++)
        {
          for (int serNum = 0; serNum < options.WorkWrite.GetLength(1); serNum++)
          {
            int idSeries;
            if (!GetArgCount(options, i, charSize, zeroPos, viewScale, out idSeries))
            {
              TUIColor knownType;
              string r;
              // Multi-line labels are always joined with a newline here, unlike OnSourceEvent,
              // which uses a space when CaretData is set.
              RunQasm(options, i, serNum, "\n", zeroPosPix, out knownType, out r);

              bars[i, serNum] = new RequestFixture();
              bars[i, serNum].XWPFNamespace = r;
              bars[i, serNum].Nextpage = knownType;
            }
          }
        }
      }
      return isRegular;
    }

    /// <summary>
    /// Returns true when point sIndex gets no label. idSeries comes back as the label step: 1 by
    /// default, LabelFrequency when VerMajor is present, and computed when that frequency is 0.
    /// </summary>
    private static bool GetArgCount(LinqAggregates c, int sIndex, TUISize charSize, double minVal, double maxVal, out int idSeries)
    {
      idSeries = 1;
      // A missing label setting or a None label position hides every label.
      if (c.StrictMode == null || c.StrictMode.LabelPosition == TLabelPosition.None) return true;

      if (c.DueTime != null && c.DueTime.DoNotDrawLabelsIfNotDrawingAxis)
      {
        // When labels are tied to the axis, a missing main axis, missing line or hidden line hides
        // them all.
        if (c.DueTime.MainAxis == null || c.DueTime.MainAxis.Line == null || !c.DueTime.MainAxis.Line.HasLine) return true;
      }

      if (c.VerMajor != null) idSeries = c.VerMajor.LabelFrequency;
      if (idSeries == 0)
      {
        if (c.CaretData || NoEvents3(c))
        {
          idSeries = 1;
        }
        else
        {
          // The automatic step is the smaller of the value ratio and the character-width ratio,
          // rounded up and at least 1. For example, maxVal 50 and minVal 20 give 2.75, a char
          // width of 7 gives 2.43, and the step is 3, so only points 0, 3, 6 and so on keep
          // labels.
          double isValue = maxVal * 1.1 / minVal;
          double isInst = charSize.Width * 6.94 / minVal;
          idSeries = (int)Math.Ceiling(Math.Min(isValue, isInst));
          if (idSeries < 1) idSeries = 1;
        }
      }

      // A negative frequency fails the idSeries > 0 test, so no point is skipped.
      if (idSeries > 0 && sIndex % idSeries != 0) return true;
      return false;
    }
    #endregion

    /// <summary>
    /// Draws one data label for point sIndex. Calls must come in increasing sIndex order, with
    /// prevLabel, nextLabel and nextColor carried between them. From index 1 onward, a label's text
    /// and color are the ones fetched for the following index on the previous call.
    /// </summary>
    private void OnSourceEvent(
      ReplayStorage g,
      UshortParser opts,
      TUIRectangle serRect,
      TUIRectangle rect,
      LinqAggregates c,
      LinqAggregates srcm,
      TUIBrush bgBrush,
      double center,
      bool isPositive,
      TUIFont textFont,
      TUITextDecoration textDecoration,
      TUISize layoutSize,
      double position,
      int sIndex,
      int serNum,
      double zeroPosPix,
      double minVal,
      double barWidth,
      ref string prevLabel,
      ref string nextLabel,
      ref TUIColor nextColor,
      bool canRetry,
      double maxVal)
    {
      int idSeries;
      if (GetArgCount(c, sIndex, layoutSize, minVal, maxVal, out idSeries)) return;

      // needFlip is set when exactly one of isPositive and srcm.Defaults is true.
      bool needFlip = isPositive ^ srcm.Defaults;
      TUIColor knownType;
      string origFormat;

      string lfString = c.CaretData ? " " : "\n";
      if (sIndex == 0)
      {
        RunQasm(c, sIndex, serNum, lfString, zeroPosPix, out knownType, out origFormat);
      }
      else
      {
        origFormat = nextLabel;
        knownType = nextColor;
      }

      // The text for sIndex + idSeries is fetched now so the next call can reuse it and the retry
      // at the span-4 step can see whether that neighbor is empty.
      RunQasm(c, sIndex + idSeries, serNum, lfString, zeroPosPix, out nextColor, out nextLabel);
      bool VCenterValuesText = false;

      var align = THFlxAlignment.center;
      var valign = isPositive ? TVFlxAlignment.top : TVFlxAlignment.bottom;
      if (!c.CompiledType)
      {
        align = (THFlxAlignment)(isPositive ? THFlxAlignment.right : THFlxAlignment.left);
        valign = TVFlxAlignment.center;
      }

      bool isVert;
      int mm = GetReader(c, out isVert);

      bool needVFlip;
      double foo = Math.Abs(barWidth);
      // signedOffset starts at half the bar width, which centers the label band on position. The
      // rotation branches below move it to 0 or to the full width.
      double signedOffset = foo / 2;
      double cAngle = QualifiedType.EnterReadLock(mm, out needVFlip, VCenterValuesText);

      double dAngle = c.CaretData ? 0 : cAngle;

      if (c.CompiledType)
      {
        if (dAngle != 90 && dAngle != -90)
        {
          // For rotated but not vertical text, turnedForward or turnedBack combined with OrigSize
          // choose which side the label hangs from. For example, dAngle 45, needFlip true and
          // OrigSize false give turnedForward, so the text is right-aligned with offset equal to
          // the full width.
          bool turnedForward = dAngle > 0 && needFlip || dAngle < 0 && !needFlip;
          bool turnedBack = dAngle > 0 && !needFlip || dAngle < 0 && needFlip;
          if (turnedForward && !c.OrigSize || turnedBack && c.OrigSize)
          {
            align = THFlxAlignment.right;
            signedOffset = foo;
          }
          else if (turnedForward && c.OrigSize || turnedBack && !c.OrigSize)
          {
            align = THFlxAlignment.left;
            signedOffset = 0;
          }
        }
        else if (!isPositive)
        {
          valign = TVFlxAlignment.bottom;
        }
      }
      else if (cAngle != 90 && cAngle != -90)
      {
        bool turnedForward = cAngle > 0 && needFlip || cAngle < 0 && !needFlip;
        bool turnedBack = cAngle > 0 && !needFlip || cAngle < 0 && needFlip;
        if (turnedForward && !c.OrigSize || turnedBack && c.OrigSize)
        {
          valign = TVFlxAlignment.top;
          signedOffset = 0;
        }
        else if (turnedForward && c.OrigSize || turnedBack && !c.OrigSize)
        {
          valign = TVFlxAlignment.bottom;
          signedOffset = foo;
        }
      }
      else if (!isPositive)
      {
        align = THFlxAlignment.right;
      }

      double sin = Math.Sin(cAngle * Math.PI / 180);
      double cos = Math.Cos(cAngle * Math.PI / 180);
      var always = GrandChild.Declined;
      var never = RepositoryStub.DbLock;
      QualifiedType.GenAssignLocal(align, ref always, out VCenterValuesText);
      QualifiedType.RemoveBorder(valign, cAngle, ref never);
      // jz is the number of bar slots the label may span and starts at the label step.
      int jz = (idSeries);

      TUIRectangle r = GetChangeSets(g, opts, serRect, rect, c, srcm, center, textFont, layoutSize, position, needFlip, jz, signedOffset, foo, origFormat, cAngle, needVFlip, sIndex, out TTextAndUnicodeInfo font, out TUISize s, out VersionCommand result, out TimeOfDay setter);

      // If the text does not fit according to KnownTypes, and it is the only label with both
      // neighbors empty and no points skipped, it is measured again across 4 slots.
      if (result.KnownTypes && String.IsNullOrEmpty(prevLabel) && String.IsNullOrEmpty(nextLabel) && idSeries == 1)
      {
        jz = (4);
        r = GetChangeSets(g, opts, serRect, rect, c, srcm, center, textFont, layoutSize, position, needFlip, jz, signedOffset, foo, origFormat, cAngle, needVFlip, sIndex, out font, out s, out result, out setter);
      }

      // prevLabel is updated before the early returns, so a label that is not drawn still counts
      // as the previous one for the next call.
      prevLabel = origFormat;
      if (result.Count <= 0) return;
      // If the text still does not fit on a non-vertical axis, c.ThrowError is set to 45 and the
      // method returns without drawing. Once the value is 45, or when canRetry is false, the label
      // is drawn anyway.
      if (result.KnownTypes && !isVert && c.ThrowError != 45 && canRetry) { c.ThrowError = 45; return; }

      TUIRectangle layout = ReferencedList.GetViewEngines(out double[] coordsX, out double[] coordsY, font, never, ref always, 0, cAngle, r, 0, s, VCenterValuesText, needVFlip, sin, cos, result, ThisCall.Linespacing, valign, false);

      layout = TemplateFor(c, isPositive, layoutSize, layout, r, ref coordsX, ref coordsY, sIndex);
      // The layout is passed to GetBlendOps twice, with c.ContactsPhotos before GetHttpClient
      // adjusts it and with c.PublicKeyRead after, so both positions are recorded.
      GetBlendOps(ref c.ContactsPhotos, layout);
      layout = GetHttpClient(g, c, srcm, layout, result, sin, cos, ref coordsX, ref coordsY);
      NullSafeTrim(g, serRect, c, bgBrush, layout);
      GetBlendOps(ref c.PublicKeyRead, layout);
      ReferencedList.RootDirectory(ThisCall, g.Alignment4, opts, BeforeRequest, Recipient, layout, serRect, layout, layout, 0, align, valign, cAngle, knownType, new SimpleJob1(TFlxFontStyles.None), s, result, textFont, textDecoration, setter, coordsX, coordsY, 1);

    }

    /// <summary>
    /// Fills the background of a label when the background is opaque and the label is inside the clipping area. 
    /// </summary>
    private static void NullSafeTrim(ReplayStorage g, TUIRectangle clipRect, LinqAggregates c, TUIBrush brush, TUIRectangle labelRect)
    {
      // Only an opaque background is filled, and only when the label overlaps the clip rectangle.
      // A label that merely touches an edge counts as outside.
      if (c.StrictMode != null && c.StrictMode.BackgroundMode == TBackgroundMode.Opaque)
          if (!(labelRect.Right <= clipRect.Left || labelRect.Left >= clipRect.Right ||
                labelRect.Top >= clipRect.Bottom || labelRect.Bottom <= clipRect.Top))
            g.Alignment4.FillRectangle(brush, labelRect);
    }


    /// <summary>
    /// Moves a laid-out label and its per-line coordinates. When both CompiledType and CaretData
    /// are set, point 0 moves up by its full height, and the other points move up by half their
    /// height and sideways by half their width in opposite directions for each half of the points.
    /// For example, with 6 points, 1 and 2 go one way, 3 is not moved, and 4 and 5 go the other
    /// way.
    /// </summary>
    private static TUIRectangle TemplateFor(LinqAggregates c, bool xAxisIsCat, TUISize layoutSize, TUIRectangle textRect, TUIRectangle boundsRect, ref double[] coordsX, ref double[] coordsY, int sIndex)
    {
      TUIRectangle layout = textRect;

      if (c.CompiledType && c.CaretData)
      {
        if (sIndex != 0)
        {
          double pointCount = c.SnippetWrite - c.GetterMethod + 1;
          // OrigSize reverses the sideways direction for both halves.
          double rotOff = c.OrigSize ? -1 : 1;

          if (sIndex * 2 < pointCount)
          {
            ReferencedList.DoSave(ref layout, coordsX, coordsY, rotOff * textRect.Width / 2, -textRect.Height / 2);
          }
          else if (sIndex * 2 > pointCount)
          {
            ReferencedList.DoSave(ref layout, coordsX, coordsY, -rotOff * textRect.Width / 2, -textRect.Height / 2);
          }
        }
        else
        {
          ReferencedList.DoSave(ref layout, coordsX, coordsY, 0, -textRect.Height);
        }
      }
      else
      {
        // Outside that case, the label moves above its bounds by 1.6 layout heights, or to the
        // left of them by 2 layout widths, depending on CompiledType and xAxisIsCat.
        if (c.CompiledType && !xAxisIsCat)
        {
          ReferencedList.DoSave(ref layout, coordsX, coordsY, 0, -boundsRect.Height - layoutSize.Height * 1.6);
        }
        if (!c.CompiledType && xAxisIsCat)
        {
          ReferencedList.DoSave(ref layout, coordsX, coordsY, -boundsRect.Width - layoutSize.Width * 2, 0);
        }
      }
      return layout;

    }

    /// <summary>
    /// Returns the label rectangle, moved for a reversed axis. With CaretData, it is left unchanged
    /// when CompiledType is set or the canvas is a FuncUtil. Otherwise it is adjusted only when
    /// OrigSize is set on c or srcm, and that adjustment is done by InvocableRule2.
    /// </summary>
    private static TUIRectangle GetHttpClient(ReplayStorage g, LinqAggregates c, LinqAggregates srcm, TUIRectangle rect, VersionCommand textResult, double sin, double cos, ref double[] coordsX, ref double[] coordsY)
    {
      TUIRectangle serHeb = rect;
      if (c.CaretData)
      {
        if (c.CompiledType || g.Alignment4 is FuncUtil) return serHeb;
        if (c.OrigSize)
        {
          TUIRectangle plot = g.SvgContentType;
          double originOffsetPix = plot.Top;
          double center = (plot.Bottom + plot.Top) / 2 - serHeb.Top;

          // me works out to the plot's vertical middle plus its Top, minus the label's Top and
          // Bottom. For example, plot 100 to 300 and label 50 to 70 give 150 + 100 - 70 = 180,
          // which moves the label to 230 to 250.
          double me = center + originOffsetPix - serHeb.Bottom;
          ReferencedList.DoSave(ref serHeb, coordsX, coordsY, 0, me);
        }
      }
      else
      {
        if (srcm.OrigSize || c.OrigSize)
        {
          g.InvocableRule2(c, srcm, ref serHeb, ref coordsX, ref coordsY, textResult, sin, cos);
        }
      }
      return serHeb;
    }

    /// <summary>
    /// Gets the rectangle where a label should be drawn and measures its text.
    /// </summary>
    private TUIRectangle GetChangeSets(
      ReplayStorage g, UshortParser opts, TUIRectangle serRect, TUIRectangle rect, LinqAggregates c, LinqAggregates srcm, double center, TUIFont textFont, TUISize layoutSize,
     //Data + Rendering
      double position, bool flip, int span, double offset, double width,
      string text, double angle, bool vFlip, int sIndex,

      //Results
      out TTextAndUnicodeInfo textInfo, out TUISize textSize, out VersionCommand result, out TimeOfDay lineInfo)
    {
      // Builds the band a label may occupy, then measures the text in it with FindWord4. Measuring
      // does not change the returned rectangle. The font, size, fit result and line info come back
      // through the out parameters.
      TUIRectangle sRect;
      if (c.CompiledType)
      {
        if (c.CaretData)
        {
          TPointF centerPoint = new TPointF((rect.Left + rect.Right) / 2,
          (rect.Top + rect.Bottom) / 2);
          //offset text to the side instead of the middle of the circle for pie charts (we want the value next to the pie).
          TPointF radp = new TPointF(centerPoint.X, rect.Top - 2 * BeforeRequest); //2 times the point to separate the text from the offset position
          // With CaretData, the label's angle around the center is sIndex divided by the point
          // count times a full turn, measured clockwise and reversed by OrigSize. For example, 4
          // points and sIndex 1 give -π/2.
          double ccc = c.SnippetWrite - c.GetterMethod + 1;
          double pieAngle = -(sIndex / ccc) * 2 * Math.PI;
          if (c.OrigSize) pieAngle = -pieAngle;

          double x0 = Math.Cos(pieAngle);
          double y0 = Math.Sin(pieAngle);

          var txtLbl = InPlaceMulAdd(centerPoint, y0, x0, radp);

          sRect = new TUIRectangle(txtLbl.X - width / 2, txtLbl.Y, width, rect.Height);

        }
        else
        {
          // re is center mapped through IsAbstract, and it bounds the band's height on the flipped
          // or unflipped side. The band's top is taken from the unmapped center plus the gap.
          double re = center;
          g.IsAbstract(srcm, ref re, 0);
          double gap = layoutSize.Height - QueryProtocol.FontLinespacing(textFont) - QueryProtocol.FontDescent(textFont);
          double sTop = center + gap;
          double size = flip ? serRect.Bottom - (re + gap) : re - gap - serRect.Top;
          // The band starts span * offset before position and is span * width wide. For example,
          // position 100, span 1, offset 10 and width 20 give X 90 and width 20.
          sRect = new TUIRectangle(position - span * offset, sTop, span * width, size);
        }
      }
      else
      {
        double vl = center;
        g.ApplyRules(srcm, ref vl, 0);
        // The band starts one layout width past center, and its length is the room left between
        // the mapped center and the far edge of serRect, on the side chosen by flip.
        double sLeft = flip ? vl - layoutSize.Width - serRect.Left : serRect.Right - vl - layoutSize.Width;
        sRect = new TUIRectangle(center + layoutSize.Width, position - span * offset, sLeft, span * width);
      }

      textInfo = new TTextAndUnicodeInfo(new TRichString(text), TFlxReadingOrder.Context);

      ReferencedList.FindWord4(g.Alignment4, opts, BeforeRequest, sRect, 0, true, angle, vFlip, textInfo, textFont, null, out textSize, out result, out lineInfo);
      return sRect;
    }

  }
}
