/*
 * Supporting data for exporting a sheet as CSS-styled output and as tagged PDF. An export state
 * object owns collections that are filled while cells are scanned and then read back by cell
 * coordinates, mostly through a long key built from row and column or a sheet/top/left key. Cell
 * formats are compared only on the properties that reach the generated style text, and that text
 * is produced as CRLF-separated CSS declarations. A sorted range list merges entries that overlap
 * in rows and answers which stored range covers a row. The PDF tag handler reserves structure
 * object ids lazily as pages arrive and closes one Workbook element at teardown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;
namespace FlexCel.Render {
/// <summary>
/// Export state: it creates the empty per-export collections, keeps the caller's sheet selector,
/// font event and background color, and resolves CSS information so that TypeGen can always be
/// read.
/// </summary>
internal class EncodeMethod {
internal DockObject IndentChar;
internal JValue SumName;
internal DestinationFoo ConverterType;
internal AnyPattern PackageNumber;
internal TypeParameters OriginalEnd;
internal OneEndpoint TypeGen;
internal TCssInformation FSharp;
internal TSheetSelector ServerLock;
internal FlexCel.Core.IHtmlFontEvent StaticFields;
internal FlexCel.Core.TUIColor LoadFrom;
internal ResponseStatus ErrorText;
internal PosConverter CurrentCall;
internal StartReader Annotations;
public EncodeMethod(TCssInformation cssInfo, TSheetSelector sheetSelector, FlexCel.Core.IHtmlFontEvent fontEvent, FlexCel.Core.TUIColor backgroundColor)
{
ServerLock = sheetSelector;
IndentChar = new DockObject();
SumName = new JValue();
ConverterType = new DestinationFoo();
PackageNumber = new AnyPattern();
OriginalEnd = new TypeParameters();
StaticFields = fontEvent;
// A null cssInfo is replaced by one built with a null writer and null name, so FSharp is never
// null when the next line reads RequestHandler from it.
if (cssInfo == null) FSharp = new TCssInformation((TextWriter)null, (string)null);
else FSharp = cssInfo;
TypeGen = FSharp.RequestHandler;
LoadFrom = backgroundColor;
ErrorText = new ResponseStatus();
}
}
/// <summary>
/// Immutable description of one object anchored in a cell, with its z-order, size, offset, bounds,
/// link and text attributes, and the output image format and MIME type.
/// </summary>
internal class DockPosition {
internal readonly int TotalBytes;
internal readonly int Writable;
internal readonly int IsoDateFormat;
internal readonly int EventStore;
internal readonly String BlockType;
internal readonly bool Biography;
internal readonly bool Alignment3;
internal readonly int Adapter;
internal readonly FlexCel.Core.TUISize Endpoints;
internal readonly FlexCel.Core.TUIRectangle CustomProfile;
internal readonly FlexCel.Core.TPointF FaultedReason;
internal readonly String ToolbarBottom;
internal readonly String PersonsName;
internal readonly String ChildModels;
internal readonly int FakeDnsCmd;
internal readonly THtmlImageFormat ExceptionInfo;
internal readonly String Callback;
internal DockPosition(
int row,
int col,
int index,
int objectIndex,
String fileName,
bool hidden,
bool isChart,
int zOrder,
FlexCel.Core.TUISize size,
FlexCel.Core.TPointF offset,
FlexCel.Core.TUIRectangle bounds,
String altText,
String linkUrl,
String title,
int imageId,
THtmlImageFormat imageFormat,
String mimeType
) {
this.TotalBytes = row;
this.Writable = col;
this.IsoDateFormat = index;
this.EventStore = objectIndex;
this.BlockType = fileName;
this.Biography = hidden;
this.Alignment3 = isChart;
this.Adapter = zOrder;
this.Endpoints = size;
this.CustomProfile = bounds;
this.FaultedReason = offset;
this.ToolbarBottom = altText;
this.PersonsName = linkUrl;
this.ChildModels = title;
this.FakeDnsCmd = imageId;
this.ExceptionInfo = imageFormat;
this.Callback = mimeType;
}
}
/// <summary>
/// Maps a cell, packed into one long key by FakeTableIndex.ProcessEntry, to the array of all
/// positions anchored there, because several objects can share a cell.
/// </summary>
internal class DockObject:System.Collections.Generic.Dictionary<long, DockPosition[]> {
/// <summary>
/// Appends by copying into an array one element longer, so entries keep insertion order. For
/// example, a cell holding 2 entries gets a new 3-element array with the new position at index 2.
/// The array is stored back under the key because the old one can't grow.
/// </summary>
public void VerifyAccess(int row, int col, DockPosition position)
{
long key=FlexCel.Core.FakeTableIndex.ProcessEntry(row, col);
DockPosition[] positions;
if (base.TryGetValue(key, out positions))
{
DockPosition[] newPositions=new DockPosition[positions.Length+1];
Array.Copy(positions, 0, newPositions, 0, positions.Length);
newPositions[positions.Length]=position;
positions=newPositions;
}
else
{
positions=new DockPosition[1];
positions[0]=position;
}
base[key]=positions;
}
/// <summary>
/// Gathers the arrays for the block of rowCount by colCount cells starting at firstRow, firstCol
/// into a 2D array indexed relative to that corner. The result is allocated only on the first hit,
/// so it stays null and false is returned when no cell has entries. Zero or negative counts skip
/// the loops, and cells without entries stay null.
/// </summary>
public bool GoToFile1(int firstRow, int firstCol, int rowCount, int colCount, out DockPosition[, ][] result)
{
result=null;
for (int r=0; r<rowCount; r++) {
for (int c=0; c<colCount; c++) {
DockPosition[] positions;
if (base.TryGetValue(FlexCel.Core.FakeTableIndex.ProcessEntry(firstRow+r, firstCol+c), out positions)) {
if (result==null) result=new DockPosition[rowCount, colCount][];
result[r, c]=positions;
}
}
}
return result!=null;
}
}
/// <summary>
/// A text item tied to a row and column, with a flag, an image format and an extra string. JValue
/// keeps these in a plain list.
/// </summary>
internal class ElementRule {
internal int WarningLevel;
internal int TypeSystem;
internal string PreLiteral;
internal string Attachment;
internal bool RequestFormat;
internal THtmlImageFormat HeightTree;
internal ElementRule(int row, int col, string text, bool flag, THtmlImageFormat imageFormat, string extra)
{
WarningLevel = row;
TypeSystem = col;
PreLiteral = text;
RequestFormat = flag;
HeightTree = imageFormat;
Attachment = extra;
}
}
internal class JValue: System.Collections.Generic.List<ElementRule> {
public JValue ()
{
}
}
/// <summary>
/// Same shape as ElementRule, but placed by a header/footer position instead of a cell.
/// DestinationFoo lists these.
/// </summary>
internal class FakeEngine {
internal FlexCel.Core.THeaderAndFooterPos Registries;
internal string CurveR;
internal  string KeywordTable;
internal  bool TaggerFactory;
internal THtmlImageFormat Reflect;
internal FakeEngine(FlexCel.Core.THeaderAndFooterPos position, string text, bool flag, THtmlImageFormat imageFormat, string extra)
{
Registries = position;
CurveR = text;
TaggerFactory = flag;
Reflect = imageFormat;
KeywordTable = extra;
}
}
internal class DestinationFoo:List<FakeEngine> {
public DestinationFoo()
{
}
}
/// <summary>
/// Indexes named ranges by sheet index and top-left corner, so the ranges starting at a given cell
/// can be found directly.
/// </summary>
internal class StartReader: System.Collections.Generic.Dictionary<FlexCel.Core.NestedSource, FlexCel.Core.TXlsNamedRange[]> {
internal void ListTables(FlexCel.Core.ExcelFile xls)
{
// Walks names from NamedRangeCount down to 1. Built-in names and names whose SheetIndex is not
// positive are skipped. Because matches are appended, ranges sharing a corner end up in reverse
// index order.
for (int i=xls.NamedRangeCount; i>0; i--) {
FlexCel.Core.TXlsNamedRange range=xls.GetNamedRange(i);
if (!range.BuiltIn&&range.SheetIndex>0) {
FlexCel.Core.NestedSource key=new FlexCel.Core.NestedSource(range.SheetIndex, range.Top, range.Left);
FlexCel.Core.TXlsNamedRange[] ranges;
if (base.TryGetValue(key, out ranges)) {
// Array.Resize produces a new array, so it must be stored back under the key.
System.Array.Resize(ref ranges, ranges.Length+1);
ranges[ranges.Length-1]=range;
base[key]=ranges;
} else {
base[key]=new FlexCel.Core.TXlsNamedRange[]{range};
}
}
}
}
}
/// <summary>
/// Equality over only the format properties that the style text uses: fill, font color, size,
/// style, name, alignments and wrap. Formats differing in any other property compare equal and can
/// share one style.
/// </summary>
internal class MockVimHost: System.Collections.Generic.IEqualityComparer<FlexCel.Core.TFlxFormat> {
#region IEqualityComparer<TFlxFormat> Members
public bool Equals(FlexCel.Core.TFlxFormat x, FlexCel.Core.TFlxFormat y)
{
// Solid fills match on foreground color. Any other fill must agree with the other on whether it is
// None, and then on background color.
if (x.FillPattern.Pattern==FlexCel.Core.TFlxPatternStyle.Solid) {
if (y.FillPattern.Pattern!=FlexCel.Core.TFlxPatternStyle.Solid) return false;
if (x.FillPattern.FgColor!=y.FillPattern.FgColor) return false;
} else {
if (y.FillPattern.Pattern==FlexCel.Core.TFlxPatternStyle.Solid) return false;
if ((x.FillPattern.Pattern==FlexCel.Core.TFlxPatternStyle.None)!=(y.FillPattern.Pattern==FlexCel.Core.TFlxPatternStyle.None)) return false;
if (x.FillPattern.BgColor!=y.FillPattern.BgColor) return false;
}
if (x.Font.Color!=y.Font.Color) return false;
if (x.Font.Size20!=y.Font.Size20) return false;
if (x.Font.Style!=y.Font.Style) return false;
if (x.Font.Name!=y.Font.Name) return false;
if (x.HAlignment!=y.HAlignment) return false;
if (x.VAlignment!=y.VAlignment) return false;
if (x.WillWrap!=y.WillWrap) return false;
return true;
}
public int GetHashCode(FlexCel.Core.TFlxFormat format)
{
// The hash picks the fill color the same way Equals does, so formats that Equals treats as equal
// always hash alike.
return FlexCel.Core.InstanceOption.PopToken(new object[]{format.FillPattern.Pattern==FlexCel.Core.TFlxPatternStyle.Solid? format.FillPattern.FgColor:format.FillPattern.BgColor, format.Font.Color, format.Font.Size20, (int)format.Font.Style, format.Font.Name, (int)format.HAlignment, (int)format.VAlignment, format.WillWrap});
}
#endregion
}
/// <summary>
/// A numbered style body. Instances sort by the style text with ordinal comparison, ignoring the
/// index.
/// </summary>
internal struct CompatMixins:IComparable {
internal int SnOmapFromSrc;
internal string Scheduled;
public CompatMixins(FlexCel.Core.ExcelFile xls, FlexCel.Core.TFlxFormat format, int index, string fontFamily, FlexCel.Core.TUIColor backgroundColor, double zoom)
{
SnOmapFromSrc=index;
// Appending " }" and a newline makes Scheduled a declaration list closed by a brace. The selector
// and the opening brace are not part of it.
Scheduled=ReadUTF8String(xls, format, fontFamily, backgroundColor, zoom, false)+" }"+Environment.NewLine;
}
public CompatMixins(int index, string style)
{
SnOmapFromSrc=index;
Scheduled=style;
}
/// <summary>
/// Builds CSS declarations, each ending in CRLF, from the format, with colors resolved against the
/// workbook and backgroundColor. skipGeneralAlign only affects text-align.
/// </summary>
internal static string ReadUTF8String(FlexCel.Core.ExcelFile xls, FlexCel.Core.TFlxFormat format, string fontFamily, FlexCel.Core.TUIColor backgroundColor, double zoom, bool skipGeneralAlign)
{
StringBuilder sb=new StringBuilder();
// A solid fill uses its foreground color. No fill emits the automatic color only when a page
// background color is set. Patterned fills fall back to their background color.
if (format.FillPattern.Pattern==FlexCel.Core.TFlxPatternStyle.Solid) {
TrickyCast5(xls, format.FillPattern.FgColor, sb, backgroundColor);
} else if (format.FillPattern.Pattern==FlexCel.Core.TFlxPatternStyle.None) {
if (!backgroundColor.IsEmpty) TrickyCast5(xls, TExcelColor.Automatic, sb, backgroundColor);
} else {
TrickyCast5(xls, format.FillPattern.BgColor, sb, backgroundColor);
}
WpfDoEvents(sb, "  color:"+FilterSettings.TypeConverter(xls, format.Font.Color, FlexCel.Core.Colors.Black)+";");
sb.Append("  font-size:");
// Size20 is divided by 20 and scaled by zoom, then written with at most one decimal in invariant
// culture. For example, Size20 220 at zoom 1.5 gives 220/20*1.5 = 16.5pt.
sb.Append(((double)format.Font.Size20/20.0*zoom).ToString("0.#", CultureInfo.InvariantCulture));
WpfDoEvents(sb, "pt;");
String weight=((format.Font.Style&TFlxFontStyles.Bold)!=0)? "bold":"normal";
WpfDoEvents(sb, "  font-weight:"+weight+";");
String fontStyle=((format.Font.Style&TFlxFontStyles.Italic)!=0)? "italic":"normal";
WpfDoEvents(sb, "  font-style:"+fontStyle+";");
WpfDoEvents(sb, "  font-family:"+fontFamily+";");
String hAlign="left";
switch(format.HAlignment)
{
case THFlxAlignment.left:
hAlign="left";
break;
case THFlxAlignment.center:
case THFlxAlignment.center_across_selection:
hAlign="center";
break;
case THFlxAlignment.right:
hAlign="right";
break;
case THFlxAlignment.fill:
case THFlxAlignment.justify:
case THFlxAlignment.distributed:
hAlign="justify";
break;
// General alignment keeps the initial "left".
case THFlxAlignment.general:
break;
}
// With skipGeneralAlign set, text-align is omitted when HAlignment is the enum's zero value.
if (!skipGeneralAlign||format.HAlignment!=0) WpfDoEvents(sb, "  text-align:"+hAlign+";");
String vAlign="top";
switch(format.VAlignment)
{
case TVFlxAlignment.top:
vAlign="top";
break;
case TVFlxAlignment.center:
vAlign="middle";
break;
case TVFlxAlignment.bottom:
vAlign="bottom";
break;
// Justify and distributed keep the initial "top".
case TVFlxAlignment.justify:
break;
case TVFlxAlignment.distributed:
break;
}
WpfDoEvents(sb, "  vertical-align:"+vAlign+";");
String whiteSpace=(format.WillWrap)? "normal":"nowrap";
WpfDoEvents(sb, "  white-space:"+whiteSpace+";");
return sb.ToString();
}
private static void TrickyCast5(FlexCel.Core.ExcelFile xls, FlexCel.Core.TExcelColor excelColor, StringBuilder sb, FlexCel.Core.TUIColor backgroundColor)
{
// An empty resolved color writes no background-color at all.
TUIColor color=excelColor.ToColor(xls, backgroundColor);
if (color.IsEmpty)  return;
WpfDoEvents(sb, "  background-color:"+FlexCel.Core.THtmlColors.GetColor(color)+";");
}
private static void WpfDoEvents(StringBuilder sb, string line)
{
sb.Append(line);
sb.Append("\r\n");
}
#region IComparable Members
public int CompareTo(object obj)
{
// Non-CompatMixins objects always sort before this one.
if (!(obj is CompatMixins)) return -1;
CompatMixins other=(CompatMixins)obj;
return string.Compare(this.Scheduled, other.Scheduled, StringComparison.Ordinal);
}
#endregion
}
/// <summary>
/// Keeps ranges sorted by first row, merging any that overlap in rows, and finds which stored range
/// covers a row.
/// </summary>
internal class EnumParser {
private List<PropertyRule> ExternalIpCmd;
internal EnumParser()
{
ExternalIpCmd=new List<PropertyRule>();
}
/// <summary>
/// Finds the insertion point by first row and starts at the predecessor, which may overlap. Every
/// overlapping entry is folded into range (row and column bounds widened to min/max). The first
/// merge replaces that entry and later ones are removed. Scanning stops at the first non-overlap
/// past the start. Example: for [1-3, 10-12], adding 2-11 gives [1-12]. On an exact first-row hit
/// the entry always overlaps, so the unset insertPos is never used. The ref parameter returns the
/// merged bounds.
/// </summary>
internal void TestHashed(ref PropertyRule range)
{
if (ExternalIpCmd.Count==0) {
ExternalIpCmd.Add(range);
return;
}
int insertPos=-1;
int index=ExternalIpCmd.BinarySearch(range);
if (index<0) {
insertPos=~index;
index=insertPos-1;
if (index<0) index=0;
}
int mergedIndex=-1;
int i=index;
while (i<ExternalIpCmd.Count) {
PropertyRule existing=ExternalIpCmd[i];
if (existing.NewNode<=range.OnMethod&&existing.OnMethod>=range.NewNode) {
range.NewNode=Math.Min(existing.NewNode, range.NewNode);
range.OnMethod=Math.Max(existing.OnMethod, range.OnMethod);
range.AccessPolicy=Math.Min(existing.AccessPolicy, range.AccessPolicy);
range.Managed=Math.Max(existing.Managed, range.Managed);
if (mergedIndex<0) mergedIndex=i;
ExternalIpCmd[mergedIndex]=range;
if (mergedIndex==i) i++;
else ExternalIpCmd.RemoveAt(i);
} else if (i==index) {
i++;
} else {
if (mergedIndex<0) ExternalIpCmd.Insert(insertPos, range);
return;
}
}
if (mergedIndex<0) ExternalIpCmd.Insert(insertPos, range);
}
/// <summary>
/// Searches for the last range starting at or before row, then tests it and the next entry. Only
/// rows are tested. If neither covers the row, a single-cell range at row, col is returned.
/// </summary>
internal TXlsCellRange FindOrder(int row, int col)
{
// The probe is compared by first row only, so its column values don't matter.
PropertyRule probe=new PropertyRule(row, 1, row, 1);
int index=ExternalIpCmd.BinarySearch(probe);
if (index<0) {
index=~index-1;
if (index<0) index=0;
}
for (int i=index; i<=index+1; i++) {
TXlsCellRange result=ToType(row, i);
if (result!=null) return result;
}
return new TXlsCellRange(row, col, row, col);
}
private TXlsCellRange ToType(int row, int index)
{
// An index past the end simply yields no match, which the caller's index+1 probe relies on.
if (index>=ExternalIpCmd.Count) return null;
PropertyRule range=ExternalIpCmd[index];
if (range.NewNode<=row&&range.OnMethod>=row) return new TXlsCellRange(range.NewNode, range.AccessPolicy, range.OnMethod, range.Managed);
return null;
}
}
/// <summary>
/// NewNode and OnMethod are the first and last rows, and AccessPolicy and Managed the first and
/// last columns. Ordering uses first row only, while equality and hashing use all four bounds, so
/// CompareTo can return 0 for unequal ranges.
/// </summary>
internal struct PropertyRule: IComparable {
internal int NewNode;
internal int OnMethod;
internal int AccessPolicy;
internal int Managed;
public PropertyRule(int firstRow, int firstCol, int lastRow, int lastCol)
{
NewNode = firstRow;
AccessPolicy = firstCol;
OnMethod = lastRow;
Managed = lastCol;
}
#region IComparable Members
public int CompareTo(object obj)
{
if (!(obj is PropertyRule)) return -1;
PropertyRule other=(PropertyRule)obj;
return NewNode.CompareTo(other.NewNode);
}
public override bool Equals(object obj)
{
if (!(obj is PropertyRule)) return false;
return ((PropertyRule)obj)==this;
}
public override int GetHashCode()
{
return FlexCel.Core.InstanceOption.EvaluateTest(new int[]{NewNode, AccessPolicy, OnMethod, Managed});
}
#endregion
public static bool operator ==(PropertyRule left, PropertyRule right)
{
return left.NewNode==right.NewNode&&left.OnMethod==right.OnMethod&&left.AccessPolicy==right.AccessPolicy&&left.Managed==right.Managed;
}
public static bool operator !=(PropertyRule left, PropertyRule right)
{
return !(left==right);
}
}
internal class BlobProperties:Event1 {
private FlexCel.Core.TUIImage StatsLock;
private THtmlImageFormat NameProperty;
internal BlobProperties(FlexCel.Core.TUIImage image, THtmlImageFormat imageFormat)
{
StatsLock = image;
NameProperty = imageFormat;
}
/// <summary>
/// Saves the image in the format that FilterSettings.TestForEach maps from the HTML image format.
/// </summary>
protected override void ApplyBindings(System.IO.Stream stream)
{
StatsLock.Save(stream, FilterSettings.TestForEach(NameProperty));
}
}
internal class FrameProcSym:Event1 {
private Action<Stream> AutoLayout;
internal FrameProcSym(Action<Stream> saveAction)
{
AutoLayout = saveAction;
}
/// <summary>
/// Delegates the whole write to the action given at construction.
/// </summary>
protected override void ApplyBindings(Stream stream)
{
AutoLayout(stream);
}
}
/// <summary>
/// PDF tag callbacks for a workbook. Sheets are built one at a time by a Filenative, and their
/// completed ids become children of one Workbook structure element. ReadChar must precede a sheet's
/// first page. GetFactory ends the sheet after the next tagged page. FillFromStatic and TestEnUs
/// queue content that the next page applies.
/// </summary>
internal class WindowsNewLine:FlexCel.Pdf.IPdfTagActions {
private FlexCel.Pdf.MemberType TypeUsageCount;
private int PushCount = -1;
private FlexCel.Pdf.Filenative RunCommand;
private int HighAscii;
private bool BadRequest;
private bool DatabaseStatus;
private List<int> BufferIndex = new List<int>();
private FlexCel.Core.TSheetType FMisfireCount;
public WindowsNewLine(bool option)
{
DatabaseStatus = option;
}
public void TagsInPage(int page, FlexCel.Pdf.IPdfPageTagger tagger)
{
// The workbook element id is reserved on the first page. Before that it stays -1, which
// TagsTeardown checks.
if (PushCount<=0) {
PushCount=tagger.GetObjectIds(1);
}
if (RunCommand==null) {
int sheetId=tagger.GetObjectIds(1);
// Item ids are split into groups of DestType.HandleChanged(DatabaseStatus). If that is 50, then
// 120 items need 119/50+1 = 3 groups. With 0 items, -1/50 truncates to 0, giving 1 group.
int groupCount=(HighAscii-1)/FlexCel.Pdf.DestType.HandleChanged(DatabaseStatus)+1;
if (groupCount<1) groupCount=1;
// Chart sheets get no group ids, marked by -1.
int groupIds=(FMisfireCount==FlexCel.Core.TSheetType.Chart)? -1:tagger.GetObjectIds(groupCount);
int itemIds=tagger.GetObjectIds(HighAscii);
RunCommand=new FlexCel.Pdf.Filenative(sheetId,groupIds,groupCount,itemIds,HighAscii,DatabaseStatus,FMisfireCount);
}
// Queued content is applied to the current sheet builder, then cleared so it is applied once.
if (TypeUsageCount!=null) {
TypeUsageCount.LoadMenu(RunCommand,tagger);
TypeUsageCount=null;
}
// The sheet is written, its id kept as a workbook child, and the builder cleared so the next page
// starts a new sheet.
if (BadRequest) {
RunCommand.TestMonOnly(PushCount, tagger);
BufferIndex.Add(RunCommand.OnCompleted);
RunCommand=null;
BadRequest=false;
}
}
public void TagsTeardown(FlexCel.Pdf.IPdfTeardownTagger tagger)
{
// Nothing is written when no page was ever tagged.
if (PushCount<0) return;
// A sheet still open at the end is closed here so its id is included.
if (RunCommand!=null) {
RunCommand.TestMonOnly(PushCount, tagger);
BufferIndex.Add(RunCommand.OnCompleted);
}
tagger.AddStructTag(PushCount, -1, BufferIndex, "Workbook", null);
}
/// <summary>
/// Maps the custom structure types used here onto standard PDF roles.
/// </summary>
public void DefineRoles(FlexCel.Pdf.IPdfRoleTag roleTag)
{
roleTag.AddRole("Chart", "Figure");
roleTag.AddRole("Chartsheet", "Sect");
roleTag.AddRole("Diagram", "Figure");
roleTag.AddRole("Dialogsheet", "Sect");
roleTag.AddRole("Macrosheet", "Sect");
roleTag.AddRole("TextBox", "Art");
roleTag.AddRole("Workbook", "Document");
roleTag.AddRole("Worksheet", "Sect");
}
internal  void  GetFactory()
{
BadRequest=true;
}
/// <summary>
/// Sets the sheet type and item count read when the next sheet builder is created.
/// </summary>
internal void ReadChar(FlexCel.Core.TSheetType sheetType, int count)
{
HighAscii=count;
FMisfireCount=sheetType;
}
internal void FillFromStatic(int id, string text, RecordedEvent recordedEvent)
{
TestWithin();
TypeUsageCount.FindImpl(id,text,recordedEvent);
}
private void TestWithin()
{
// Created lazily so that queued content exists only when something was added.
if (TypeUsageCount==null) TypeUsageCount=new FlexCel.Pdf.MemberType();
}
internal void  TestEnUs(int firstValue, int secondValue, int thirdValue)
{
TestWithin();
TypeUsageCount.ReOpenDb(firstValue, secondValue, thirdValue);
}
}
}
