/*
 * Decides whether a single cell value matches a search value, for a find-and-replace style scan.
 * The constructor converts the search value once and picks a case-sensitive or case-insensitive
 * culture comparison. AppendPrintTo tries an exact match first: string equality for string search
 * values, or value equality plus a date-versus-number check for other values. Unless whole-cell
 * matching is on, it then falls back to a substring test on the text form. A match is passed to
 * the subclass's TestMonOnly, and a true result from it ends the scan; HoganServices calls
 * ConvertMode when a scan finishes without stopping.
 */
using System;
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter;

[Alias("Object", "TCellValue")]
internal abstract class GlowBlendOp
{
  protected readonly bool UniqueColors;
  protected readonly bool VersionField;
  protected readonly bool Encoded;
  private readonly StringComparison Comparison;
  /// <summary>
  /// Search value after TExcelTypes.ConvertToAllowedObject; null means the search is for empty
  /// cells.
  /// </summary>
  protected object IpAddress;
  /// <summary>
  /// True when the caller searched for a DateTime; SameKindOfNumber compares it with the cell's
  /// format.
  /// </summary>
  protected bool Rewriter;
  /// <summary>
  /// Non-null only for string search values, and it selects the string-equality branch of
  /// AppendPrintTo.
  /// </summary>
  private readonly string SearchString;
  protected readonly object ArgType;
  /// <summary>
  /// Upper-cased copy of CbSize, used only for the case-insensitive substring test.
  /// </summary>
  protected string ExtensionsOnly;
  /// <summary>
  /// Text form of the original search value; it stays null when the converted value is null, and
  /// AppendPrintTo returns before reading it in that case.
  /// </summary>
  protected string CbSize;
  protected bool GroupColumns;

  internal abstract void ConvertMode();

  /// <summary>
  /// Receives each matching cell; PartialMatch is true when the cell text contains the search text
  /// but differs from it, and a true return stops the scan.
  /// </summary>
  internal abstract bool TestMonOnly(
    ExcelFile Xls,
    object Value,
    int Row,
    int Col,
    bool PartialMatch);

  internal GlowBlendOp(
    bool Dates1904,
    object SearchValue,
    bool IgnoreCase,
    bool SearchInFormulas,
    bool WholeCellOnly)
  {
    this.GroupColumns = Dates1904;
    this.ArgType = SearchValue;
    this.Rewriter = SearchValue is DateTime;
    this.IpAddress = TExcelTypes.ConvertToAllowedObject(SearchValue, Dates1904);
    this.SearchString = SearchValue as string;
    this.UniqueColors = IgnoreCase;
    if (IgnoreCase)
      this.Comparison = StringComparison.CurrentCultureIgnoreCase;
    else
      this.Comparison = StringComparison.CurrentCulture;
    this.VersionField = SearchInFormulas;
    this.Encoded = WholeCellOnly;
    if (this.IpAddress == null)
      return;
    this.CbSize = this.ArgType.ToString();
    this.ExtensionsOnly = this.CbSize.ToUpper();
  }

  internal virtual bool AppendPrintTo(
    ExcelFile Xls,
    object CellValue,
    int Row,
    int Col)
  {
    object Value = CellValue;
    // In formula mode, only the top-left cell of a formula span is tested, using its formula text;
    // the other cells of the span never match.
    if (this.VersionField && CellValue is TFormula formula)
    {
      if (!formula.Span.IsTopLeft)
        return false;
      Value = (object) formula.Text;
    }
    // An empty search matches only null values.
    if (this.IpAddress == null)
      return Value == null && this.TestMonOnly(Xls, Value, Row, Col, false);
    if (Value == null)
      return false;
    if (this.SearchString != null)
    {
      if (Value is string valueString && string.Equals(valueString, this.SearchString, this.Comparison))
        return this.TestMonOnly(Xls, Value, Row, Col, false);
      // Whole-cell mode stops here, so only the substring test below can produce a partial match.
      if (this.Encoded)
        return false;
    }
    else
    {
      if (this.IpAddress.Equals(Value) && this.SameKindOfNumber(Xls, Row, Col, Value))
        return this.TestMonOnly(Xls, Value, Row, Col, false);
      if (this.Encoded)
        return false;
    }
    // Example: searching 12 in a cell holding 123 gives "123", which contains "12" but is not
    // equal to it, so TestMonOnly gets PartialMatch true.
    string str = Value.ToString();
    if (this.UniqueColors)
    {
      if (str.IndexOf(this.ExtensionsOnly, StringComparison.CurrentCultureIgnoreCase) >= 0)
        return this.TestMonOnly(Xls, Value, Row, Col, !string.Equals(str, this.ExtensionsOnly, StringComparison.CurrentCultureIgnoreCase));
    }
    else if (str.IndexOf(this.CbSize, StringComparison.CurrentCulture) >= 0)
      return this.TestMonOnly(Xls, Value, Row, Col, !string.Equals(str, this.CbSize, StringComparison.CurrentCulture));
    return false;
  }

  /// <summary>
  /// Non-double values always pass. A double passes only when the cell's date-or-time format agrees
  /// with whether a DateTime was searched, so a DateTime search does not match 45000 in a cell with
  /// a plain number format.
  /// </summary>
  private bool SameKindOfNumber(ExcelFile Xls, int Row, int Col, object Value)
  {
    if (!(Value is double))
      return true;
    bool flag = TFlxNumberFormat.HasDateOrTime(Xls.GetFormat(Xls.GetCellFormat(Row, Col)).Format);
    return flag && this.Rewriter || !flag && !this.Rewriter;
  }
}
