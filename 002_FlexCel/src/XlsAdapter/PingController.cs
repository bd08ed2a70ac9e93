/*
 * Measures how wide a column must be to show a cell's text, using fonts cached per XF at
 * construction and the shared Painter for layout. GetDefinition lays out the text, projects it for
 * rotation and adds margins and indent. Cells merged over several columns are queued in
 * FetchRequest and return 0. Dispose releases the Painter.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

#nullable disable
namespace FlexCel.XlsAdapter;

internal class PingController : IDisposable
{
  private TFlxFont[] Fonts;
  private readonly TCustomTableStyleData Workbook;
  private readonly InstanceProxy Painter;

  internal PingController(TCustomTableStyleData WorkbookData)
  {
    this.Workbook = WorkbookData;
    this.Painter = new InstanceProxy();
    this.InitFonts();
  }

  private void InitFonts()
  {
    this.Fonts = new TFlxFont[this.Workbook.NewToken.LoadedSchemas];
    for (int index = 0; index < this.Fonts.Length; index = checked (index + 1))
    {
      int FontIndex = this.Workbook.NewToken[index].AllText(this.Workbook.Counter7);
      DockGroup dockGroup = this.Workbook.Counter7[FontIndex];
      this.Fonts[index] = dockGroup.GetHosting();
    }
  }

  /// <summary>
  /// XF indexes Fonts and NewToken directly, so it must be below the XF count at construction.
  /// </summary>
  internal int GetDefinition(
    int Row,
    int Col,
    TRichString Text,
    int XF,
    ExcelFile Xls,
    double RowHeightScale,
    double Adjustment,
    FetchRequest MergedCells)
  {
    // Null or empty text needs no width.
    if (Text == (TRichString) null || Text.Length == 0)
      return 0;
    GeoNearHit geoNearHit = this.Workbook.NewToken[XF];
    bool vertical;
    double Angle = HtmlStylizer.RemoveSegment(geoNearHit.StringProperty, out vertical, Xls.SheetIsRightToLeft);
    TUIFont font = this.Painter.AutoShowFrame.VisitNewLine(this.Fonts[XF], 1.0);
    TXlsCellRange txlsCellRange = Xls.CellMergedBounds(Row, Col);
    double num1 = (double) Xls.CellMarginFactor * 72.0 / 100.0;
    double num2 = 0.0;
    // For non-wrapped text, each '\n' is replaced by '\0' directly in the caller's TRichString.
    if (!geoNearHit.RetrieveRowKey && Text.Value != null && EffectsManager.TransformFor(Text.Value, '\n'))
      Text.Value = Text.Value.Replace('\n', char.MinValue);
    // Only wrapped text at plus or minus 90 degrees is limited, by the merged rows' total height
    // minus margins; everything else gets a very large limit.
    if (Angle != 90.0 && Angle != -90.0 || !geoNearHit.RetrieveRowKey)
    {
      num2 = 1000000.0;
    }
    else
    {
      TUIRectangle bounds = new TUIRectangle();
      for (int rowIndex = txlsCellRange.Top; rowIndex <= txlsCellRange.Bottom; rowIndex = checked (rowIndex + 1))
        bounds.Height += (float) ((double) Xls.GetRowHeight(rowIndex, true) / (double) RowHeightScale);
      num2 = (double) bounds.Height - 2.0 * num1;
    }
    TTextAndUnicodeInfo text = new TTextAndUnicodeInfo(Text, (TFlxReadingOrder) geoNearHit.RenderThreads);
    TUISize size;
    ErrorType format = new ErrorType();
    ScreenFunction screenFunction = new ScreenFunction();
    AddressDetails.SetDropDups(this.Painter.Endpoints, this.Painter.AutoShowFrame, 1.0, text, font, num2, format, out size, vertical, screenFunction, null);
    if (format.Count <= 0)
      return 0;
    double num3 = 0.0;
    double num4 = 0.0;
    for (int index = 0; index < format.Count; index = checked (index + 1))
    {
      num3 += (double) format[index].SpecialName;
      if ((double) format[index].PInvokeMethod > num4)
        num4 = (double) format[index].PInvokeMethod;
    }
    if (Angle != 0.0)
    {
      double sin = Math.Sin(Angle * 3.1415926535897931 / 180.0);
      double cos = Math.Cos(Angle * 3.1415926535897931 / 180.0);
      // Horizontal extent of the rotated block; at 0 degrees it is just the largest PInvokeMethod.
      num4 = num4 * cos + num3 * Math.Abs(sin);
    }
    double num5 = 0.0;
    if (geoNearHit.ReflectionName != 0)
      num5 = (double) checked (geoNearHit.ReflectionName * 3) * ExcelMetrics.GetFont0SpaceWidth(Xls) * 0.7430000305175781;
    int num6 = checked ((int) Math.Ceiling(Adjustment * (num4 + 4.0 * num1 + num5)));
    // Widths for multi-column merges are queued in MergedCells, and 0 is returned for the column.
    if (txlsCellRange.ColCount > 1)
    {
      if (MergedCells != null)
        MergedCells.Add(new PdbHelper(txlsCellRange, num6));
      return 0;
    }
    if (num6 < 0)
      num6 = 0;
    return num6;
  }

  public void Dispose()
  {
    this.Painter.Dispose();
    GC.SuppressFinalize((object) this);
  }
}
