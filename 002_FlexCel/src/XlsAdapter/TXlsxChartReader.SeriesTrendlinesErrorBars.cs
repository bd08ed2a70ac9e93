/*
 * Reads chart XML into chart model objects: an area-type chart group with its axis ids, series,
 * data points, trendlines, error bars and the category and value data sources behind each series.
 * Each element reader takes the shared dataReader positioned on an element. It returns at once for
 * an empty element; otherwise it keeps the end tag from PopToken and loops until UpdateTab reports
 * that tag, switching on the child name from OpenIdSelector. Children that can repeat (axis ids,
 * data points, error bars, cache levels and points) are appended, while single children overwrite
 * their field. Unrecognised series children fall through FreezeInternal, then DivisionByZero, then
 * ParsePageRange, and other unknown children go to dataReader.XmlAndJson.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxChartReader
    {

       /// <summary>
       /// The chart object is added to charts before anything is read, so even an empty or
       /// unreadable element leaves a chart with default values in the list.
       /// </summary>
       private void ErrorMsg (System.Collections.Generic.List<TChartGroupBase> charts) { LabelSym32 chart = new LabelSym32();
  // An empty element has no children, so the reader is advanced past it and the defaults stay.
  charts.Add (chart);   if (dataReader.IsEmptyElement) { dataReader.CreateFrom();
// The end tag is kept so the loop below knows where this element's children stop; if advancing
// fails, the chart already added stays in the list.
return; } string endTag = dataReader.PopToken();   if (!dataReader.CreateFrom()) return;
   while ( !dataReader.UpdateTab (endTag)) { dataReader.OpenIdSelector();
// JTokenToString takes LabelSym32 as a TXlsxAreaChartBase.
JTokenToString (chart); } }
/// <summary>
/// Dispatches one child of the chart-group element by name: axId values accumulate, grouping and
/// varyColors set single fields, each ser adds a series, dropLines fills its own field and anything
/// else goes to ReadLine.
/// </summary>
private void JTokenToString (FlexCel.XlsAdapter.TXlsxAreaChartBase chart) {  switch (dataReader.OpenIdSelector()) { case "axId": MakeRed( ref chart.AxisIds);
       return;  case "grouping": chart.ge02ab49cb6494f8cb5c68e47a50a399c = TryGetHistory();
       return;  case "varyColors": chart.yd44000f76fd84e7d9d17dde400181d05 = EntireBuffer();
       return;  case "ser": TestFileExists( ref chart.pa151dd8e23174952bf4360bcc124e841);
       return;  case "dropLines": SaveMessage (out chart.l672349c041f64eca8a7ddfa2116994e8);
       return;  default: ReadLine (chart);
       return; } }
/// <summary>
/// Every axId element adds one more id, so two axId children give an array of length 2.
/// </summary>
private void MakeRed ( ref long[] axisIds) { IsElement ( ref axisIds); }
/// <summary>
/// Grows the array by exactly one slot per call and stores the next long from LongStringTest in the
/// last slot. For example, values {5, 7} becomes a new array of length 3 whose first two entries
/// are copied and whose third is the new value; a null array becomes a one-element array.
/// </summary>
private void IsElement ( ref long[] values) {  if (values == null) { values = new long[1];
 } else { long[] grown = new long[values.Length + 1];
Array.Copy ((Array) values, 0, (Array) grown, 0, values.Length);
values = grown; } values[unchecked (values.Length - 1)] = LongStringTest(); }
/// <summary>
/// Maps the val attribute of a grouping element to a stacking mode.
/// </summary>
private FlexCel.Core.TStackedMode TryGetHistory() { string value = dataReader.GetAttribute ("val");   dataReader.AsJEnumerable();
     switch (value) { case "percentStacked": return FlexCel.Core.TStackedMode.Stacked100;
       case "stacked": return FlexCel.Core.TStackedMode.Stacked;
       case "standard": return FlexCel.Core.TStackedMode.Standard;
       // "clustered", any unknown string and a null value (C# switch sends null to default) all
       // give Clustered.
       case "clustered": default: return FlexCel.Core.TStackedMode.Clustered; } }
/// <summary>
/// The series list is created on the first ser element; each later ser appends to the same list
/// through WithModel, and the returned series is then filled from the element.
/// </summary>
private void TestFileExists ( ref TXlsxChartSeriesList<LispReader> seriesList) {  if (seriesList == null) { seriesList = new TXlsxChartSeriesList<LispReader>();
 } LispReader series = seriesList.WithModel (new LispReader());
ListFromYaml (series); }
/// <summary>
/// Reads one ser element. pictureOptions and dPt are handled here; every other child goes down the
/// FreezeInternal fallback chain with the same series object.
/// </summary>
private void ListFromYaml (FlexCel.XlsAdapter.LispReader series) { if (dataReader.IsEmptyElement) { dataReader.CreateFrom();
return; } string endTag = dataReader.PopToken ();  if (!dataReader.CreateFrom()) return;
// Data points are collected locally and stored on the series only after the loop finishes.
List<FlexCel.XlsAdapter.Examples> points = new List<FlexCel.XlsAdapter.Examples>();
 while ( !dataReader.UpdateTab (endTag)) { switch (dataReader.OpenIdSelector()) { case "pictureOptions": TestSaveD (out series.i88a3c629536941fca18503da3be8baec);
       break;  case "dPt": ExceptionTest2 (points);
       break;  default: FreezeInternal (series);
       // The point wrapper is created only when at least one dPt was read, so a series without dPt
       // leaves that field unchanged.
       break; } } if (points.Count > 0) { series.c593d5fcafb24454a979fe47426519b14 = new FlexCel.XlsAdapter.ULongLiteral();
series.c593d5fcafb24454a979fe47426519b14.b5d3a479ecb8a4f909b38680e031f2cf4 = points.ToArray();
 } }
/// <summary>
/// Reads one dPt element. An empty dPt adds nothing; otherwise a new point is appended before its
/// children are read, so it stays in the list even if its children are incomplete.
/// </summary>
private void ExceptionTest2 (System.Collections.Generic.List<FlexCel.XlsAdapter.Examples> points) { if (dataReader.IsEmptyElement) { dataReader.CreateFrom();
return; } string endTag = dataReader.PopToken ();  if (!dataReader.CreateFrom()) return;
points.Add (new FlexCel.XlsAdapter.Examples());
FlexCel.XlsAdapter.Examples point = points[unchecked (points.Count - 1)];
 while ( !dataReader.UpdateTab (endTag)) { switch (dataReader.OpenIdSelector()) { case "idx": point.x0af58cc5027c45a2b58188f92963f2d4 = LongStringTest();
       break;  case "invertIfNegative": point.qeb28db2c91bb445793df0c7134f0d3c8 = EntireBuffer();
       break;  case "marker": FlattenImage (out point.f100c418c16294e68b17f95929a25a28a);
       break;  case "bubble3D": point.s8d00ea95d5dd48b788dc47bc4570ae32 = EntireBuffer();
       break;  case "explosion": point.pd399440798de4003af21003df0d089d1 = LongStringTest();
       break;  case "spPr": TestSparse (out point.fd72c32ad5ff649e39e82675c214cdcfa);
       break;  case "pictureOptions": TestSaveD (out point.dca18a38712654e29901ca821ba33896e);
       // The extension list is wrapped in a TKeptXmlElement built from the reader and handed to
       // the point.
       break;  case "extLst": point.TryGetPairFrom (new FlexCel.XlsAdapter.TKeptXmlElement (dataReader));
       break;  default: dataReader.XmlAndJson();
       break; } } }
/// <summary>
/// Second level of the series fallback chain. Because IsWindow writes through out and first sets
/// its result to null, a later trendline element replaces an earlier one, and an empty one leaves
/// null.
/// </summary>
private void FreezeInternal (FlexCel.XlsAdapter.SimpleTrigger series) {  switch (dataReader.OpenIdSelector()) { case "trendline": IsWindow (out series.n95f01bb424e44a37a8c3773852ae5afa);
       // Error bars accumulate instead: the array grows by one per errBars element, from null to
       // length 1, or from length 2 to 3.
       return;  case "errBars": int newLength; if (series.uc1491e8c2d3b4de4afb795469780a63b == null) newLength  = 1; else newLength = series.uc1491e8c2d3b4de4afb795469780a63b.Length + 1;
    Array.Resize<TXlsxErrorBars>(ref series.uc1491e8c2d3b4de4afb795469780a63b, newLength);
 // The new last slot is filled by GetDefaultWeb; an empty errBars element leaves that slot null.
 GetDefaultWeb ( out series.uc1491e8c2d3b4de4afb795469780a63b[unchecked (series.uc1491e8c2d3b4de4afb795469780a63b.Length - 1)]);
       // Any child that is neither trendline nor errBars goes to the data-source level,
       // DivisionByZero.
       return;  default: DivisionByZero (series);
       return; } }
/// <summary>
/// Reads one trendline element; the trendline object is created only when the element has content.
/// </summary>
private void IsWindow ( out FlexCel.XlsAdapter.TXlsxTrendline trendline) { trendline = null;  if (dataReader.IsEmptyElement) { dataReader.CreateFrom();
return; } string endTag = dataReader.PopToken ();  if (!dataReader.CreateFrom()) return;
       trendline = new FlexCel.XlsAdapter.TXlsxTrendline();
  while ( !dataReader.UpdateTab (endTag)) { switch (dataReader.OpenIdSelector()) { case "name": trendline.j69bb4704c6c344a788a78435279cb606 = dataReader.ListFiles();
break;  case "spPr": TestSparse (out trendline.w2a7770bb449b43d2850f60e633312884);
       break;  case "trendlineType": trendline.nae42663b6b394c0f99d20b9be014fd28 = CmdWhere();
       break;  case "order": trendline.w3ff108bb777348a58ee278d8c65e50ed = ShouldNotEqual();
      // Only orders 2 through 6 are kept; anything else is replaced by 2, so 4 stays 4 while 1 or
      // 7 becomes 2.
      if (trendline.w3ff108bb777348a58ee278d8c65e50ed >= 2 && trendline.w3ff108bb777348a58ee278d8c65e50ed <= 6)
      break;
    else
      trendline.w3ff108bb777348a58ee278d8c65e50ed = 2;
       break;  case "period": trendline.z2fdd5c7ca4c849cda844e6122ffd1375 = LongStringTest();
      // A period below 2 is raised to 2, so 0 becomes 2 and 5 stays 5.
      if (trendline.z2fdd5c7ca4c849cda844e6122ffd1375 >= 2L)
      break;
    else
      trendline.z2fdd5c7ca4c849cda844e6122ffd1375 = 2;
       // forward, backward and intercept are all read with AddOperator.
       break;  case "forward": trendline.gbc19103be2914a18bc75e205f316ac88 = AddOperator();
       break;  case "backward": trendline.qa84efb7a05fa4c1a93b72078cfcadf10 = AddOperator();
       break;  case "intercept": trendline.x3a67ac7165ec4f9aae86be4123b0aaa1 = AddOperator();
       break;  case "dispRSqr": trendline.vd83ad9bde1e840d68cc25fc5003cffb5 = EntireBuffer();
       break;  case "dispEq": trendline.s8a4ff6fc1dae4cc1b0f2588b008f9f64 = EntireBuffer();
       // The trendline label is read by BuildEvent, which leaves null for an empty element.
       break;  case "trendlineLbl": BuildEvent (out trendline.fa92889342a1042518100fb1ef164ff04);
       break;  case "extLst": trendline.CanBind (new FlexCel.XlsAdapter.TKeptXmlElement (dataReader));
       break;  default: dataReader.XmlAndJson();
       break; } } }
/// <summary>
/// Maps the val attribute of trendlineType to a trendline type; an unknown or null value gives the
/// same result as "linear".
/// </summary>
private TXlsxTrendlineType CmdWhere() { string value = dataReader.GetAttribute ("val");   dataReader.AsJEnumerable();
     switch (value) { case "exp": return TXlsxTrendlineType.i5677b97fb85b4a268d91a7bb763f46fd;
       case "linear": return TXlsxTrendlineType.qcfea85e3f32147fc90e5c5b331a10142;
       case "log": return TXlsxTrendlineType.pf601ef5233e24c408c2385d2d301f7aa;
       case "movingAvg": return TXlsxTrendlineType.nad7ae88ab0374a97861572032d78ff4a;
       case "poly": return TXlsxTrendlineType.f28805cf760ee471093ab3b8ae8f89c1d;
       case "power": return TXlsxTrendlineType.idcaf15f952f4440aa159f57e28adce06;
       default: return TXlsxTrendlineType.qcfea85e3f32147fc90e5c5b331a10142; } }
/// <summary>
/// Reads one trendlineLbl element into a new label; layout, tx, numFmt, spPr and txPr each fill one
/// field, and a repeated child overwrites the earlier one.
/// </summary>
private void BuildEvent ( out FlexCel.XlsAdapter.BlueFoo label) { label = null;  if (dataReader.IsEmptyElement) { dataReader.CreateFrom();
return; } string endTag = dataReader.PopToken ();  if (!dataReader.CreateFrom()) return;
       label = new FlexCel.XlsAdapter.BlueFoo();
  while ( !dataReader.UpdateTab (endTag)) { switch (dataReader.OpenIdSelector()) { case "layout": ValidateChange (out label.l512e640b867543609aab62ad4abb87b8);
       break;  case "tx": GetSecondaries (out label.vd121b99d25814211b0ee0ee9c74e1dea);
       break;  case "numFmt": OnStop (out label.s205815c0dea8441dae5faf22a127bd5c);
       break;  case "spPr": TestSparse (out label.oada512df17a24dc385961b9bd6fec351);
       break;  case "txPr": HashPublicKey (out label.k4f246e83834343f19487077a6bdfb479);
       break;  case "extLst": label.TriggersPaused (new FlexCel.XlsAdapter.TKeptXmlElement (dataReader));
       break;  default: dataReader.XmlAndJson();
       break; } } }
/// <summary>
/// Reads one errBars element. plus and minus both use ParseStub, the same reader used for series
/// values, and val is read with AddOperator.
/// </summary>
private void GetDefaultWeb ( out FlexCel.XlsAdapter.TXlsxErrorBars errorBars) { errorBars = null;  if (dataReader.IsEmptyElement) { dataReader.CreateFrom();
return; } string endTag = dataReader.PopToken ();  if (!dataReader.CreateFrom()) return;
       errorBars = new FlexCel.XlsAdapter.TXlsxErrorBars();
  while ( !dataReader.UpdateTab (endTag)) { switch (dataReader.OpenIdSelector()) { case "errDir": errorBars.f6cf0a48c5b29445899e4cce6c64997c5 = SetStartMode();
       break;  case "errBarType": errorBars.ebc463c32c01d46849a89d8ffa6e62f90 = GetHitPoint();
       break;  case "errValType": errorBars.tcc97e6828a6c4f27bcf1c9309226c310 = VerifyRange();
       break;  case "noEndCap": errorBars.ide826054de954852b82ce2e33e4c231a = EntireBuffer();
       break;  case "plus": ParseStub (out errorBars.ne65ca3a19c704124aa7184abbc836b19);
       break;  case "minus": ParseStub (out errorBars.x06c5663d269545f0aa28eb784b8d6cc7);
       break;  case "val": errorBars.v2f725b0d20754cb3b3fdd73d9b79a4b0 = AddOperator();
       break;  case "spPr": TestSparse (out errorBars.z10bcb9ca488f45abad0c9329dbc34226);
       break;  case "extLst": errorBars.KeyDown5 (new FlexCel.XlsAdapter.TKeptXmlElement (dataReader));
       break;  default: dataReader.XmlAndJson();
       break; } } }
/// <summary>
/// Maps errDir to a direction; "x", an unknown value and null all give the same member.
/// </summary>
private FlexCel.XlsAdapter.TXlsxErrorBarDirection SetStartMode() { string value = dataReader.GetAttribute ("val");   dataReader.AsJEnumerable();
     switch (value) { case "x": return FlexCel.XlsAdapter.TXlsxErrorBarDirection.b8f5f2b0426a945a78c8f7758661ce064;
       case "y": return FlexCel.XlsAdapter.TXlsxErrorBarDirection.u0b7170a066774951a317db6837ae8c2b;
       default: return FlexCel.XlsAdapter.TXlsxErrorBarDirection.b8f5f2b0426a945a78c8f7758661ce064; } }
/// <summary>
/// Maps errBarType; an unknown or null value gives the same member as "both".
/// </summary>
private FlexCel.XlsAdapter.TXlsxErrorBarType GetHitPoint() { string value = dataReader.GetAttribute ("val");   dataReader.AsJEnumerable();
     switch (value) { case "both": return FlexCel.XlsAdapter.TXlsxErrorBarType.v1af8144aebb84fd1babcdf84a9488649;
       case "minus": return FlexCel.XlsAdapter.TXlsxErrorBarType.f6260410e9bc844789b9444c357ef6691;
       case "plus": return FlexCel.XlsAdapter.TXlsxErrorBarType.qd94c0f2cae824eb1926021437bacbdda;
       default: return FlexCel.XlsAdapter.TXlsxErrorBarType.v1af8144aebb84fd1babcdf84a9488649; } }
/// <summary>
/// Maps errValType; an unknown or null value gives the same member as "fixedVal".
/// </summary>
private FlexCel.XlsAdapter.TXlsxErrorValueType VerifyRange() { string value = dataReader.GetAttribute ("val");   dataReader.AsJEnumerable();
     switch (value) { case "cust": return FlexCel.XlsAdapter.TXlsxErrorValueType.o63a42e5835de4bdf982c361826802833;
       case "fixedVal": return FlexCel.XlsAdapter.TXlsxErrorValueType.i7aa645272a874d68a028b3053919ee1b;
       case "percentage": return FlexCel.XlsAdapter.TXlsxErrorValueType.f6fffcf39b98d4612937ff1e7a8c5fdf2;
       case "stdDev": return FlexCel.XlsAdapter.TXlsxErrorValueType.u2fbe5f477ae1424e957180dc78493eae;
       case "stdErr": return FlexCel.XlsAdapter.TXlsxErrorValueType.eb2392dc109914134876af8c297458bcc;
       default: return FlexCel.XlsAdapter.TXlsxErrorValueType.i7aa645272a874d68a028b3053919ee1b; } }
/// <summary>
/// Third level of the series fallback chain: cat and xVal share one field, and val and yVal share
/// another, so whichever appears later wins; all other children go to ParsePageRange.
/// </summary>
private void DivisionByZero (FlexCel.XlsAdapter.OpenIdButton series) {  switch (dataReader.OpenIdSelector()) { case "cat": case "xVal": AddSourceFile (out series.cfeb7fb3c67ef485ca0d2c00ab2c92578);
       break;  case "val": case "yVal": ParseStub (out series.lc3996245170b4d14ac3fbb1dd53a6258);
       break;  case "dLbls": Clear2 (out series.yae77d55f57364da2872d6b4d48360b3f);
       break;  default: ParsePageRange (series);
       break; } }
/// <summary>
/// Reads a category or x-value source. Each recognised child builds a new FindByCommand tagged with
/// its data kind, so with several children the last one wins; with no recognised child, data stays
/// null.
/// </summary>
private void AddSourceFile ( out FlexCel.XlsAdapter.FindByCommand data) { data = null;  if (dataReader.IsEmptyElement) { dataReader.CreateFrom();
return; } string endTag = dataReader.PopToken ();  if (!dataReader.CreateFrom()) return;
   while ( !dataReader.UpdateTab (endTag)) { switch (dataReader.OpenIdSelector()) { case "multiLvlStrRef": data = new FlexCel.XlsAdapter.FindByCommand (FlexCel.XlsAdapter.TXlsxCategoryDataKind.zad67ad4a0144430084233923613e4ad0);
// A multi-level string reference is parsed into a local variable first and then stored in the
// shared field of the new FindByCommand.
FlexCel.XlsAdapter.TypeOfField multiLevelRef; EmitStatement (out multiLevelRef);
data.ab4386d26421541469c36793c210fb47a = multiLevelRef;
       // numRef and numLit both produce a TXlsxNumberRef, read by SetRange and Overflow
       // respectively, and differ only in the kind passed to the constructor.
       break;  case "numRef": data = new FlexCel.XlsAdapter.FindByCommand (FlexCel.XlsAdapter.TXlsxCategoryDataKind.o383423224a4b48bf9645884e8c7b4480);
FlexCel.XlsAdapter.TXlsxNumberRef numberRef; SetRange (out numberRef);
data.ab4386d26421541469c36793c210fb47a = numberRef;
       break;  case "numLit": data = new FlexCel.XlsAdapter.FindByCommand (FlexCel.XlsAdapter.TXlsxCategoryDataKind.s7702ca9f8ef642ccabbb6d8c3739dae6);
FlexCel.XlsAdapter.TXlsxNumberRef numberLiteral; Overflow (out numberLiteral);
data.ab4386d26421541469c36793c210fb47a = numberLiteral;
       // strRef and strLit both produce a TXlsxStringRef, read by GetBoolValue and SetTagCache
       // respectively.
       break;  case "strRef": data = new FlexCel.XlsAdapter.FindByCommand (FlexCel.XlsAdapter.TXlsxCategoryDataKind.wb503cf0a4b194751be21cc548cc9bb5f);
FlexCel.XlsAdapter.TXlsxStringRef stringRef; GetBoolValue (out stringRef);
data.ab4386d26421541469c36793c210fb47a = stringRef;
       break;  case "strLit": data = new FlexCel.XlsAdapter.FindByCommand (FlexCel.XlsAdapter.TXlsxCategoryDataKind.wf76c3b9f30ca4439ad095e4f10eb8df2);
FlexCel.XlsAdapter.TXlsxStringRef stringLiteral; SetTagCache (out stringLiteral);
data.ab4386d26421541469c36793c210fb47a = stringLiteral;
       break;  default: dataReader.XmlAndJson();
       break; } } }
/// <summary>
/// Reads a multiLvlStrRef: the f child is read by TransformToCss, and the multi-level cache by
/// DeclareLocal.
/// </summary>
private void EmitStatement ( out FlexCel.XlsAdapter.TypeOfField reference) { reference = null;  if (dataReader.IsEmptyElement) { dataReader.CreateFrom();
return; } string endTag = dataReader.PopToken ();  if (!dataReader.CreateFrom()) return;
       reference = new FlexCel.XlsAdapter.TypeOfField();
  while ( !dataReader.UpdateTab (endTag)) { switch (dataReader.OpenIdSelector()) { case "f": TransformToCss (out reference.i4b374617dd714d5a92368b5fb777c1da);
       break;  case "multiLvlStrCache": DeclareLocal (out reference.Data);
       break;  case "extLst": reference.SplitName (new FlexCel.XlsAdapter.TKeptXmlElement (dataReader));
       break;  default: dataReader.XmlAndJson();
       break; } } }
/// <summary>
/// Reads a multiLvlStrCache. ptCount is passed to XmlAndJson without being stored, and each lvl
/// element adds one level in document order.
/// </summary>
private void DeclareLocal ( out FlexCel.XlsAdapter.SeatOrderLine cache) { cache = null;  if (dataReader.IsEmptyElement) { dataReader.CreateFrom();
return; } string endTag = dataReader.PopToken ();  if (!dataReader.CreateFrom()) return;
       cache = new FlexCel.XlsAdapter.SeatOrderLine();
       List<FlexCel.XlsAdapter.TXlsxStringCacheLevel> levels = new List<FlexCel.XlsAdapter.TXlsxStringCacheLevel>();
  while ( !dataReader.UpdateTab (endTag)) { switch (dataReader.OpenIdSelector()) { case "ptCount": dataReader.XmlAndJson();
       break;  case "lvl": levels.Add (new FlexCel.XlsAdapter.TXlsxStringCacheLevel());
PrimitiveInt (levels[unchecked (levels.Count - 1)]);
       break;  case "extLst": cache.SetDescription (new FlexCel.XlsAdapter.TKeptXmlElement (dataReader));
       break;  default: dataReader.XmlAndJson();
       break; } }
       // Levels is assigned after the loop, so a cache with no lvl children gets an empty array
       // rather than null. PrimitiveInt then fills one level: each pt child becomes a new point
       // read by IsRequest, and other children go to XmlAndJson.
       cache.Levels = levels.ToArray();} private void PrimitiveInt (FlexCel.XlsAdapter.TXlsxStringCacheLevel level) { if (dataReader.IsEmptyElement) { dataReader.CreateFrom();
return; } string endTag = dataReader.PopToken ();  if (!dataReader.CreateFrom()) return;
List<FlexCel.XlsAdapter.TXlsxStringCachePoint> points = new List<FlexCel.XlsAdapter.TXlsxStringCachePoint>();
 while ( !dataReader.UpdateTab (endTag)) { if (dataReader.OpenIdSelector() == "pt") { points.Add (new FlexCel.XlsAdapter.TXlsxStringCachePoint());
IsRequest (points[unchecked (points.Count - 1)]); } else { dataReader.XmlAndJson();
 } }
// Like Levels, Entries becomes an empty array when no pt child exists, but it is left untouched
// when the method returns early.
level.Entries = points.ToArray(); }
       /// <summary>
       /// Unlike the reference readers, this one always creates the result, even for an empty
       /// element, and leaves reading the element to Pluralize.
       /// </summary>
       private void SetTagCache ( out FlexCel.XlsAdapter.TXlsxStringRef literal) { literal = new FlexCel.XlsAdapter.TXlsxStringRef();
 Pluralize ( out literal.q1739ba4c6da441dc90069093ead0eab7); }
/// <summary>
/// Reads a numeric value source. numRef sets the flag to true and numLit sets it to false, and both
/// write the same field, so with both present the later child decides both the flag and the data.
/// </summary>
private void ParseStub ( out FlexCel.XlsAdapter.WrappingReader numbers) { numbers = null;  if (dataReader.IsEmptyElement) { dataReader.CreateFrom();
return; } string endTag = dataReader.PopToken ();  if (!dataReader.CreateFrom()) return;
       numbers = new FlexCel.XlsAdapter.WrappingReader();
  while ( !dataReader.UpdateTab (endTag)) { switch (dataReader.OpenIdSelector()) { case "numRef": numbers.r545f07f5fb114ea7bdbd8a4ae8ff4bed = true;
SetRange (out numbers.lac8939332644404c952d629907ba7d68);
       break;  case "numLit": numbers.r545f07f5fb114ea7bdbd8a4ae8ff4bed = false;
Overflow (out numbers.lac8939332644404c952d629907ba7d68);
       break;  default: dataReader.XmlAndJson();
       break; } } }
/// <summary>
/// Reads a numRef: f is read by TransformToCss and numCache by HashSmall; for an empty element the
/// reference stays null.
/// </summary>
private void SetRange ( out FlexCel.XlsAdapter.TXlsxNumberRef reference) { reference = null;  if (dataReader.IsEmptyElement) { dataReader.CreateFrom();
return; } string endTag = dataReader.PopToken ();  if (!dataReader.CreateFrom()) return;
       reference = new FlexCel.XlsAdapter.TXlsxNumberRef();
  while ( !dataReader.UpdateTab (endTag)) { switch (dataReader.OpenIdSelector()) { case "f": TransformToCss (out reference.i4b374617dd714d5a92368b5fb777c1da);
       break;  case "numCache": HashSmall (out reference.aa5d056dca681436fa57a4de5f42958b2);
       break;  case "extLst": reference.SplitName (new FlexCel.XlsAdapter.TKeptXmlElement (dataReader));
       break;  default: dataReader.XmlAndJson();
       break; } } }
/// <summary>
/// A numeric literal reuses TXlsxNumberRef with only the cache field filled by HashSmall; the
/// object is always created, so the result is never null.
/// </summary>
private void Overflow ( out FlexCel.XlsAdapter.TXlsxNumberRef literal) { literal = new FlexCel.XlsAdapter.TXlsxNumberRef();
 HashSmall ( out literal.aa5d056dca681436fa57a4de5f42958b2); }
    }
}
