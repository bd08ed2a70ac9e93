/*
 * Measures how tall a cell must be to show its text, and how large an anchor must be to fit a
 * block of text. At construction it caches, for each XF, a font and a default row height.
 * TestMapUInt16 lays out a cell's text with the shared Painter and turns the total line height,
 * margins and rotation into a height. Cells merged over several rows are reported through
 * FetchRequest instead of being sized directly. TestManyPoints repeatedly calls AddEnumMember to
 * resize an anchor to its text, then pushes its shape toward a target ratio. Dispose releases the
 * Painter.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

#nullable disable
namespace FlexCel.XlsAdapter;

internal class PdbFile : IDisposable
{
  /// <summary>
  /// Indexed by XF; filled by InitFonts with ExcelMetrics.IsAlive of that XF's font.
  /// </summary>
  private int[] DefaultRowHeights;
  private TFlxFont[] Fonts;
  [Borrower]
  private readonly TCustomTableStyleData Workbook;
  /// <summary>
  /// Measuring context shared by every layout call; released in Dispose.
  /// </summary>
  private readonly InstanceProxy Painter;

  internal PdbFile(TCustomTableStyleData WorkbookData)
  {
    this.Workbook = WorkbookData;
    this.Painter = new InstanceProxy();
    this.InitFonts();
  }

  /// <summary>
  /// Both arrays are sized to the XF count at construction, so an XF added afterwards falls outside
  /// them.
  /// </summary>
  private void InitFonts()
  {
    this.DefaultRowHeights = new int[this.Workbook.NewToken.LoadedSchemas];
    this.Fonts = new TFlxFont[this.DefaultRowHeights.Length];
    for (int index = 0; index < this.DefaultRowHeights.Length; index = checked (index + 1))
    {
      int FontIndex = this.Workbook.NewToken[index].AllText(this.Workbook.Counter7);
      DockGroup dockGroup = this.Workbook.Counter7[FontIndex];
      this.Fonts[index] = dockGroup.GetHosting();
      this.DefaultRowHeights[index] = ExcelMetrics.IsAlive(this.Fonts[index]);
    }
  }

  internal int TestMapUInt16(
    int Row,
    int Col,
    TRichString Text,
    int XF,
    ExcelFile Xls,
    double Adjustment,
    double ColWidthScale,
    FetchRequest MergedCells)
  {
    // An XF outside the cached arrays yields 255 rather than an exception.
    if (XF < 0)
      return (int) byte.MaxValue;
    if (XF >= this.DefaultRowHeights.Length)
      return (int) byte.MaxValue;
    int defaultHeight = this.DefaultRowHeights[XF];
    int num = defaultHeight;
    if (Text == (TRichString) null)
      return defaultHeight;
    GeoNearHit geoNearHit = this.Workbook.NewToken[XF];
    bool vertical;
    double Angle = HtmlStylizer.RemoveSegment(geoNearHit.StringProperty, out vertical, Xls.SheetIsRightToLeft);
    if (FlxUtils.IsSubnormal(Angle))
      Angle = 0.0;
    // Text that neither wraps, runs vertically, nor is rotated keeps the XF's default height, and
    // no layout is done.
    if (!geoNearHit.RetrieveRowKey && !vertical && Angle == 0.0)
      return defaultHeight;
    TUIFont font = this.Painter.AutoShowFrame.VisitNewLine(this.Fonts[XF], 1.0);
    TUIRectangle bounds = new TUIRectangle();
    TXlsCellRange txlsCellRange = Xls.CellMergedBounds(Row, Col);
    // The available width is the sum of all merged columns, each divided by ColWidthScale.
    for (int column = txlsCellRange.Left; column <= txlsCellRange.Right; column = checked (column + 1))
      bounds.Width += (float) ((double) Xls.GetColWidth(column, true) / (double) ColWidthScale);
    ErrorType format = new ErrorType();
    ScreenFunction screenFunction = new ScreenFunction();
    double num1 = (double) Xls.CellMarginFactor * 72.0 / 100.0;
    double num3 = 0.0;
    // Indent allowance: three space widths of font 0 per ReflectionName step, scaled by 0.743.
    if (geoNearHit.ReflectionName != 0)
      num3 = (double) checked (geoNearHit.ReflectionName * 3) * ExcelMetrics.GetFont0SpaceWidth(Xls) * 0.7430000305175781;
    // Rotated text gets a very large width, so it is never wrapped.
    double num4 = Angle != 0.0 ? 1000000.0 : (double) bounds.Right - (double) bounds.Left - 2.0 * num1 - num3;
    TTextAndUnicodeInfo text = new TTextAndUnicodeInfo(Text, (TFlxReadingOrder) geoNearHit.RenderThreads);
    TUISize size;
    AddressDetails.SetDropDups(this.Painter.Endpoints, this.Painter.AutoShowFrame, 1.0, text, font, num4, format, out size, vertical, screenFunction, null);
    if (format.Count <= 0)
      return defaultHeight;
    double num5 = 0.0;
    double num6 = 0.0;
    // Adds up SpecialName over the laid-out lines and keeps the largest PInvokeMethod.
    for (int index = 0; index < format.Count; index = checked (index + 1))
    {
      num5 += (double) format[index].SpecialName;
      if ((double) format[index].PInvokeMethod > num6)
        num6 = (double) format[index].PInvokeMethod;
    }
    if (Angle != 0.0)
    {
      double sin = Math.Sin(Angle * 3.1415926535897931 / 180.0);
      double cos = Math.Cos(Angle * 3.1415926535897931 / 180.0);
      // Projects the rotated block onto the vertical; at 90 degrees only the largest PInvokeMethod
      // counts.
      num5 = num5 * cos + num6 * Math.Abs(sin);
    }
    int num7 = checked ((int) Math.Ceiling(Adjustment * (num5 + 2.0 * num1)));
    // A height measured for a multi-row merge is queued in MergedCells for later sharing out, and
    // this row keeps its default height.
    if (txlsCellRange.RowCount > 1)
    {
      if (MergedCells != null)
        MergedCells.Add(new PdbHelper(txlsCellRange, num7));
      return num;
    }
    if (num7 < 0)
      num7 = 0;
    return num7;
  }

  /// <summary>
  /// Up to five passes. Each pass refits the anchor to the text, then, if TargetRatio is nonzero,
  /// scales one side by sqrt(num1) and the other by its inverse. Example: ratio 2 with 100 by 100
  /// gives a factor of about 1.414, so 141 and 70. The loop stops once a change would be under 30.
  /// </summary>
  internal TClientAnchor TestManyPoints(
    ExcelFile Xls,
    TRichString Text,
    double TargetRatio,
    bool OnlyGrow,
    double HeightAdjust,
    double HeightOffset,
    TClientAnchor Anchor)
  {
    double Heigh = 0.0;
    double ImgW = 0.0;
    Anchor.CalcImageCoords(ref ImgW, ref Heigh, (IRowColSize) Xls);
    TClientAnchor foundAnchor = Anchor;
    for (int index = 0; index < 5; index = checked (index + 1))
    {
      foundAnchor = this.AddEnumMember(Xls, Text, OnlyGrow, HeightAdjust, HeightOffset, foundAnchor, ImgW);
      double ImgW1 = 0.0;
      double Heigh1 = 0.0;
      foundAnchor.CalcImageCoords(ref ImgW1, ref Heigh1, (IRowColSize) Xls);
      if (TargetRatio != 0.0 && Heigh1 > 0.0 && ImgW1 > 0.0)
      {
        double num1 = TargetRatio * ImgW1 / Heigh1;
        if (num1 > 0.0)
        {
          double num2 = Math.Sqrt(num1);
          double num3 = Heigh1 * num2;
          if (num2 > 0.0 && Math.Abs(num3 - Heigh1) >= 30.0)
          {
            // OnlyGrow keeps the scaled size from dropping below the anchor's starting Heigh.
            if (OnlyGrow && num3 < Heigh)
              num3 = Heigh;
            foundAnchor = checked (new TClientAnchor(foundAnchor.AnchorType, foundAnchor.Row1, foundAnchor.Dy1Pix((IRowColSize) Xls), foundAnchor.Col1, foundAnchor.Dx1Pix((IRowColSize) Xls), (int) (ImgW1 / num2), (int) num3, (IRowColSize) Xls));
            continue;
          }
          break;
        }
        break;
      }
      break;
    }
    return foundAnchor;
  }

  /// <summary>
  /// Lays out the text in font 0, with a wrap width taken from the anchor's Heigh converted by
  /// 72/96 minus both margins. Example: a layout height of 36 with adjust 1 and offset 0 gives
  /// 36/72*96*1.2 = 57.6, rounded up to 58.
  /// </summary>
  internal TClientAnchor AddEnumMember(
    ExcelFile Xls,
    TRichString Text,
    bool OnlyGrow,
    double HeightAdjust,
    double HeightOffset,
    TClientAnchor Anchor,
    double MinHeight)
  {
    TUISize size;
    ErrorType format = new ErrorType();
    ScreenFunction screenFunction = new ScreenFunction();
    double num1 = (double) Xls.CellMarginFactor * 72.0 / 100.0;
    TUIFont font = this.Painter.AutoShowFrame.VisitNewLine(this.Fonts[0], 1.0);
    double Heigh = 0.0;
    double ImgW = 0.0;
    Anchor.CalcImageCoords(ref ImgW, ref Heigh, (IRowColSize) Xls);
    double MaxWidth = Heigh * 72.0 / 96.0 - 2.0 * num1;
    AddressDetails.SetDropDups(this.Painter.Endpoints, this.Painter.AutoShowFrame, 1.0, new TTextAndUnicodeInfo(Text, TFlxReadingOrder.Context), font, MaxWidth, format, out size, false, screenFunction, null);
    int Height = checked ((int) Math.Ceiling((double) size.Height / 72.0 * 96.0 * 1.2000000476837158 * (double) HeightAdjust + (double) HeightOffset));
    // OnlyGrow never returns less than MinHeight.
    if (OnlyGrow && Height < MinHeight)
      Height = checked ((int) Math.Ceiling(MinHeight));
    return new TClientAnchor(Anchor.AnchorType, Anchor.Row1, Anchor.Dy1Pix((IRowColSize) Xls), Anchor.Col1, Anchor.Dx1Pix((IRowColSize) Xls), Height, checked ((int) Heigh), (IRowColSize) Xls);
  }

  public void Dispose()
  {
    this.Painter.Dispose();
    GC.SuppressFinalize((object) this);
  }
}
