/*
 * Reads conditional-format rule parts, sheet controls and data validations out of a sheet's Open
 * XML and stores them in the sheet and workbook model. Most element readers follow one scheme. An
 * empty element is stepped past. Otherwise the closing tag is noted with PopToken, children are
 * visited until UpdateTab reports that tag, and any child not handled is skipped with XmlAndJson.
 * Attributes are read before CreateFrom moves into the children. Small switch methods turn
 * attribute strings into enum or integer codes, with a fallback for unknown text. Control parsing
 * may open a related ctrlProp part and return from it, and extension data validations are read
 * with the reader's YubicoButton namespace switched.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxReader: InstanceProxy
    {
        /// <summary>
        /// Collects the text of an "id" child into id and skips every other child; if several "id"
        /// children appear, the last one read wins.
        /// </summary>
        private void XmlInputIs(out string id)
        {
          // Set first so the caller gets an empty string when the element is empty, cannot be
          // entered, or has no "id" child.
          id = "";
          // Like the other readers, an empty element is stepped past with CreateFrom, so
          // the caller sees the reader after it.
          if (reader.IsEmptyElement){
            reader.CreateFrom();return;
          }
          // The closing tag is saved before CreateFrom steps into the children, because the loop
          // below stops only when UpdateTab reports that same tag.
          string endTag = reader.PopToken();
          if (!reader.CreateFrom()) return;
          while (!reader.UpdateTab(endTag))
          {
            if (reader.DeleteMin() == "id"){
              id = reader.ListFiles();
            } else {
              reader.XmlAndJson();
            }
          }
        }
        /// <summary>
        /// Returns a TColorScaleDef only when a "colorScale" child is present, otherwise null. The
        /// text of an "f" or "formula" child goes to formula, and the last such child wins.
        /// </summary>
        private TColorScaleDef AddMap(bool extended, out string formula, int row, int col)
        {
          formula = "";
          TColorScaleDef entry = null;
          if (reader.IsEmptyElement){
            reader.CreateFrom();return null;
          }
          string endTag = reader.PopToken();
          if (!reader.CreateFrom()) return null;
          while (!reader.UpdateTab(endTag))
          {
            switch (reader.DeleteMin()) {
              case "colorScale":
                // A second "colorScale" child reuses the same entry, so ToNative is handed the
                // same target members again rather than a new object.
                if (entry == null) {
                entry = new TColorScaleDef();}
                // extended, row and col are passed through unchanged so ToNative reads the colour
                // scale in the same context as the enclosing rule.
                ToNative(entry.Hashcode.SelectForLock, entry.Hashcode.FtrCtr, null, null, extended, row, col);
              break;
              case "f":
              case "formula":
                formula = reader.ListFiles();
              break;
              default:
              reader.XmlAndJson();
              break;
            }
          }
          return entry;
        }
        /// <summary>
        /// Maps a time-period attribute string to TTimePeriod; any other text, including null,
        /// falls to Undefined.
        /// </summary>
        private TTimePeriod TrimLeft(string value)
        {
          switch (value){
            case "today":
              return TTimePeriod.Today;
            case "yesterday":
              return TTimePeriod.Yesterday;
            case "tomorrow":
              return TTimePeriod.Tomorrow;
            case "last7Days":
              return TTimePeriod.Last7Days;
            case "thisMonth":
              return TTimePeriod.ThisMonth;
            case "lastMonth":
              return TTimePeriod.LastMonth;
            case "nextMonth":
              return TTimePeriod.NextMonth;
            case "thisWeek":
              return TTimePeriod.ThisWeek;
            case "lastWeek":
              return TTimePeriod.LastWeek;
            case "nextWeek":
              return TTimePeriod.NextWeek;
            default:
              return (TTimePeriod.Undefined);
          }
        }
        /// <summary>
        /// Maps an operator attribute string to TConditionType; unknown or missing text gives
        /// NoComparison.
        /// </summary>
        private TConditionType NextToken(string value)
        {
          switch (value){
            case "lessThan":
              return TConditionType.LessThan;
            case "lessThanOrEqual":
              return TConditionType.LessOrEqual;
            case "equal":
              return TConditionType.Equal;
            case "notEqual":
              return TConditionType.NotEqual;
            case "greaterThanOrEqual":
              return TConditionType.GreaterOrEqual;
            case "greaterThan":
              return TConditionType.GreaterThan;
            case "between":
              return TConditionType.Between;
            case "notBetween":
              return TConditionType.NotBetween;
            default:
              return TConditionType.NoComparison;
          }
        }
        /// <summary>
        /// Reads the formulas and differential format of one rule. firstFormula and secondFormula
        /// start empty, and dxfIndex keeps the caller's value unless a "dxf" child is found.
        /// </summary>
        private void TestExec(TWorkbookGlobals workbook, TOpenXmlReader source, out string firstFormula, out string secondFormula, ref int dxfIndex)
        {
          firstFormula = "";
          secondFormula = "";
          if (reader.IsEmptyElement){
            reader.CreateFrom();return;
          }
          string endTag = reader.PopToken();
          if (!reader.CreateFrom()) return;
          int formulaCount = 0;
          while (!reader.UpdateTab(endTag))
          {
            switch (reader.DeleteMin()) {
              case "formula":
              case "f":
                  if (formulaCount == 0){
                    firstFormula = reader.ListFiles();
                  }
                  if (formulaCount == 1){
                    secondFormula = reader.ListFiles();
                  }
                  // The counter stops at 2, so only the first two formula children are stored. For
                  // example, with three "f" children the first becomes firstFormula, the second
                  // becomes secondFormula, and the third assigns nothing.
                  if (formulaCount < 2){
                    formulaCount++;
                  }
                break;
             case "dxf":
              TDxfRecord dxf = new TDxfRecord();
              DecompileEvent(dxf);
              // The filled record is handed to the workbook-level object, and the int it returns
              // becomes the rule's dxfIndex; the second out value is discarded.
              dxfIndex = workbook.bbd9ee7515c1646ecb777d518a9f9a49a.IsDerivedFrom(dxf, out _);
             break;
             default:
              reader.XmlAndJson();
              break;
            }
          }
        }
        /// <summary>
        /// Maps a rule "type" attribute to TConditionalFormatKind, with "top10" becoming TopN;
        /// unknown text gives Automatic.
        /// </summary>
        private TConditionalFormatKind ClearIndent(string value)
        {
          switch (value){
            case "expression":
               return TConditionalFormatKind.Expression;
            case "cellIs":
               return TConditionalFormatKind.CellIs;
            case "colorScale":
               return TConditionalFormatKind.ColorScale;
            case "dataBar":
               return TConditionalFormatKind.DataBar;
            case "iconSet":
               return TConditionalFormatKind.IconSet;
            case "top10":
               return TConditionalFormatKind.TopN;
            case "uniqueValues":
               return TConditionalFormatKind.UniqueValues;
            case "duplicateValues":
               return TConditionalFormatKind.DuplicateValues;
            case "containsText":
               return TConditionalFormatKind.ContainsText;
            case "notContainsText":
               return TConditionalFormatKind.NotContainsText;
            case "beginsWith":
               return TConditionalFormatKind.BeginsWith;
            case "endsWith":
               return TConditionalFormatKind.EndsWith;
            case "containsBlanks":
               return TConditionalFormatKind.ContainsBlanks;
            case "notContainsBlanks":
               return TConditionalFormatKind.NotContainsBlanks;
            case "containsErrors":
               return TConditionalFormatKind.ContainsErrors;
            case "notContainsErrors":
               return TConditionalFormatKind.NotContainsErrors;
            case "timePeriod":
               return TConditionalFormatKind.TimePeriod;
            case "aboveAverage":
               return TConditionalFormatKind.AboveAverage;
            default:
              return (TConditionalFormatKind.Automatic);
          }
        }
        /// <summary>
        /// Reads a controls container: each "control" child is parsed into a new BsonChunk and
        /// stored in controls under its Division value.
        /// </summary>
        private void TestNotRegex(TSheet sheet, Dictionary<int, FlexCel.Core.BsonChunk> controls)
        {
          if (reader.IsEmptyElement){
            reader.CreateFrom();return;
          }
          string endTag = reader.PopToken();
          if (!reader.CreateFrom()) return;
          while (!reader.UpdateTab(endTag))
          {
            if (reader.OpenIdSelector() == "control"){
              FlexCel.Core.BsonChunk control = new FlexCel.Core.BsonChunk(true);
              TestSpriting(sheet, control);
              // Division comes from shapeId with a fallback of -1, so a control without a usable
              // shapeId is parsed but not stored. A repeated shapeId replaces the earlier entry.
              if (control.Division >= 0)
              {
                controls[control.Division] = control;
              }
            } else {
              reader.XmlAndJson();
            }
          }
        }
        /// <summary>
        /// Fills one control from its attributes, an optional related part and its objectPr or
        /// controlPr children.
        /// </summary>
        private void TestSpriting(TSheet sheet, FlexCel.Core.BsonChunk control)
        {
          // -1 is the fallback passed to Remember, which TestNotRegex uses to drop the control.
          control.Division = reader.Remember("shapeId", -1);
          // The progId, link, dvAspect, oleUpdate and autoLoad attributes are read only when
          // OpenSetType is false.
          if (!control.OpenSetType){
            control.SkydriveUpdate = reader.GetAttribute("progId");
            control.SetCookie = reader.GetAttribute("link");
            // OneWayToSource is true only for the exact value "DVASPECT_ICON"; any other value or
            // a missing attribute gives false.
            control.OneWayToSource = reader.GetAttribute("dvAspect") == "DVASPECT_ICON";
            control.LeftThumb = reader.GetAttribute("oleUpdate");
            control.NoNewTime = reader.CanHandleType("autoLoad");
          }
          string relId = reader.GetNextElement("id");
          // With a relationship id, its type decides the path. A ctrlProp relationship is parsed
          // as a separate part by StartAsync; any other type stores the result of SetFieldRVA in
          // AnsiClass.
          if (!string.IsNullOrEmpty(relId)){
            if (reader.ApplyStatic(relId) == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/ctrlProp"){
              StartAsync(sheet, control, relId);
            } else {
              control.AnsiClass = reader.SetFieldRVA(relId);
            }
          }
          // "name" and the children are read after StartAsync returns, so this relies on
          // DoAsPostAsync leaving the reader back on this control element.
          control.ChildSections = reader.GetAttribute("name");
          if (reader.IsEmptyElement){
            reader.CreateFrom();return;
          }
          string endTag = reader.PopToken();
          if (!reader.CreateFrom()) return;
          while (!reader.UpdateTab(endTag))
          {
            string elementName = reader.OpenIdSelector();
            // Both "objectPr" and "controlPr" go to GetNextNode, and each call builds a new
            // Drawing. If both appear, the later one is kept.
            if (elementName == "objectPr" || elementName == "controlPr") {
              GetNextNode(sheet, control);
            } else {
              reader.XmlAndJson();
            }
          }
        }
        /// <summary>
        /// Opens the part named by relId with the 2009/9 spreadsheetml namespace, visits every node
        /// until CreateFrom returns false, and reads each "formControlPr" into the control.
        /// DoAsPostAsync closes the pairing begun by OneWayBind.
        /// </summary>
        private void StartAsync(TSheet sheet, FlexCel.Core.BsonChunk control, string relId)
        {
          reader.OneWayBind(relId, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main", false);
          while (reader.CreateFrom()) {
            if (reader.OpenIdSelector() == "formControlPr"){
              GetFakeUrl(sheet, control);
            } else {
              reader.XmlAndJson();
            }
          }
          reader.DoAsPostAsync();
        }
        /// <summary>
        /// Builds a new MyOwnUrlMaker for the control from the attributes of one formControlPr
        /// element; its children are skipped.
        /// </summary>
        private void GetFakeUrl(TSheet sheet, FlexCel.Core.BsonChunk control)
        {
          control.EmptyEdit = new FlexCel.Core.MyOwnUrlMaker();
          FlexCel.Core.MyOwnUrlMaker props = control.EmptyEdit;
          // objectType and checked are mapped by NullableCasts and IsErrorHandled, so an unknown
          // object type gives Undefined and an unknown checked state gives -1.
          props.GetterBuilder = NullableCasts(reader.GetAttribute("objectType"));
          props.AlwaysShowUi = IsErrorHandled(reader.GetAttribute("checked"));
          // Missing integer attributes fall back to the values passed to Remember: -1 for
          // dropLines, dx, page, sel and val, 1 for inc, and 0 for max and min.
          props.LoadStore = reader.Remember("dropLines", -1);
          props.Position2 = reader.Remember("dx", -1);
          props.PerfServer = reader.GetAttribute("fmlaLink");
          props.MessagePrompt = reader.GetAttribute("fmlaRange");
          // When fmlaLink is missing or empty, fmlaTxbx is used for the same property, so at most
          // one of the two ends up stored.
          if (string.IsNullOrEmpty(props.PerfServer)){
            props.PerfServer = reader.GetAttribute("fmlaTxbx");
          }
          // OriginalChain is only ever set to true here; when horiz is not reported it keeps
          // whatever the new object starts with.
          if (reader.CanHandleType("horiz")){
            props.OriginalChain = true;
          }
          props.Reconnecting = reader.Remember("inc", 1);
          props.EventsJson = reader.CanHandleType("lockText");
          props.ChunkEndNumber = reader.Remember("max", 0);
          props.InnerContext = reader.Remember("min", 0);
          props.LanguageRow = AddParameter(reader.GetAttribute("multiSel"));
          // The flag is stored negated. For example, noThreeD reported true gives IntoAttribute
          // false.
          props.IntoAttribute = !reader.CanHandleType("noThreeD");
          props.EnvVar2Value = reader.Remember("page", -1);
          props.RemoteProxy = reader.Remember("sel", -1);
          props.CbLocals = GetTodosHtml(reader.GetAttribute("seltype"));
          props.DependsOn = reader.Remember("val", -1);
          if (reader.IsEmptyElement){
            reader.CreateFrom();return;
          }
          string endTag = reader.PopToken();
          if (!reader.CreateFrom()) return;
          while (!reader.UpdateTab(endTag))
          {
            reader.XmlAndJson();
          }
        }
        /// <summary>
        /// Maps a form control objectType to TObjectType. "Edit" and "EditBox" both give EditBox,
        /// and unknown text gives Undefined.
        /// </summary>
        private TObjectType NullableCasts(string value)
        {
          switch (value){
            case "Dialog":
              return TObjectType.DialogBox;
            case "CheckBox":
              return TObjectType.CheckBox;
            case "Radio":
              return TObjectType.OptionButton;
            case "GBox":
              return TObjectType.GroupBox;
            case "Button":
              return TObjectType.Button;
            case "Drop":
              return TObjectType.ComboBox;
            case "List":
              return TObjectType.ListBox;
            case "Label":
              return TObjectType.Label;
            case "Edit":
            case "EditBox":
              return TObjectType.EditBox;
            case "Spin":
              return TObjectType.Spinner;
            case "Scroll":
              return TObjectType.ScrollBar;
            default:
              return (TObjectType.Undefined);
          }
        }
        /// <summary>
        /// Turns a checked-state string into 0, 1 or 2; anything else, including a missing
        /// attribute, gives -1.
        /// </summary>
        private int IsErrorHandled(string value)
        {
          switch (value){
            case "Unchecked":
              return 0;
            case "Checked":
              return 1;
            case "Mixed":
              return 2;
            default:
              return -1;
          }
        }
        /// <summary>
        /// Creates the control's Drawing from objectPr or controlPr attributes, loads any part
        /// referenced by "id", and passes an "anchor" child to the helper.
        /// </summary>
        private void GetNextNode(TSheet sheet, FlexCel.Core.BsonChunk control)
        {
          control.Drawing = new FlexCel.Core.PackageObject();
          control.Drawing.PftEvenOdd = reader.CanHandleType("locked", true);
          control.Drawing.DefaultSize = reader.CanHandleType("defaultSize", true);
          control.Drawing.Print = reader.CanHandleType("print", true);
          control.Drawing.Disabled = reader.CanHandleType("disabled");
          control.Drawing.Latest = reader.CanHandleType("recalcAlways");
          control.Drawing.Phonenumber = reader.CanHandleType("uiObject");
          control.Drawing.j98bee10347e645e4b8a3b3f6e50c3934 = reader.CanHandleType("autoFill", true);
          control.Drawing.f2d8dd9c18d6d4325b1eb8af8e1905d4d = reader.CanHandleType("autoLine", true);
          control.Drawing.ab91e0306c9e346ff874fdbc73f7b99b5 = reader.CanHandleType("autoPict", true);
          control.Drawing.Macro = reader.GetAttribute("macro");
          control.Drawing.NsKey = reader.GetAttribute("altText");
          control.Drawing.DeviceName = reader.GetAttribute("linkedCell");
          control.Drawing.FakeHost = reader.GetAttribute("listFillRange");
          control.Drawing.SpanMap = reader.GetAttribute("cf");
          // A missing or empty "cf" attribute is stored as "pict".
          if (string.IsNullOrEmpty(control.Drawing.SpanMap)){
            control.Drawing.SpanMap = "pict";
          }
          // As with the control's own attributes, "dde" is only read when OpenSetType is false.
          if (!control.OpenSetType){
            control.Drawing.Capture = reader.CanHandleType("dde");
          }
          string partName, partType;
          // The three part fields are assigned only when TrickyCast1 returns data, so a missing or
          // unresolved "id" leaves them at their initial values.
          byte[] data = reader.TrickyCast1("id", 0, 0, out partName, out partType);
          if (data != null){
            control.Drawing.ModuleId = data;
            control.Drawing.Ensures = partType;
            control.Drawing.SearchRaw = partName;
          }
          if (reader.IsEmptyElement){
            reader.CreateFrom();return;
          }
          string endTag = reader.PopToken();
          if (!reader.CreateFrom()) return;
          while (!reader.UpdateTab(endTag))
          {
            if (reader.OpenIdSelector() == "anchor"){
              // The helper receives this control's Drawing, so anchor data read there is attached
              // to this Drawing.
              helper.SetSortOrder(sheet, control.Drawing);
            } else {
              reader.XmlAndJson();
            }
          }
        }
        /// <summary>
        /// Skips the whole element with XmlAndJson; nothing from it is stored on the sheet.
        /// </summary>
        private void Command4(TSheet sheet)
        {
          reader.XmlAndJson();
        }
        /// <summary>
        /// Skips the whole element with XmlAndJson; nothing from it is stored.
        /// </summary>
        private void GetTableInfo(TSheet sheet)
        {
          reader.XmlAndJson();
        }
        /// <summary>
        /// Skips the whole element with XmlAndJson; nothing from it is stored.
        /// </summary>
        private void WriteJsonDates(TSheet sheet)
        {
          reader.XmlAndJson();
        }
        /// <summary>
        /// Reads a dataValidations container and passes each "dataValidation" child to
        /// HashAssemblies with the same isExtension flag.
        /// </summary>
        private void CenterViewOn(TSheet sheet, bool isExtension)
        {
          if (reader.IsEmptyElement){
            reader.CreateFrom();return;
          }
          string endTag = reader.PopToken();
          // The container attributes are read after PopToken but before CreateFrom moves into the
          // children. An empty container returns earlier, so these three values are left
          // untouched.
          sheet.NoTitle.pea58d36b7325437d9f013f3723a1f18d = reader.CanHandleType("disablePrompts");
          sheet.NoTitle.l0803d05b283f4b6bb5f7ad090b9316b7 = reader.Remember("xWindow", 0);
          sheet.NoTitle.j6b9a25d2bf4549c586ea2f8af8740210 = reader.Remember("yWindow", 0);
          if (!reader.CreateFrom()) return;
          while (!reader.UpdateTab(endTag))
          {
            if (reader.OpenIdSelector() == "dataValidation"){
              HashAssemblies(sheet, isExtension);
            } else {
              reader.XmlAndJson();
            }
          }
        }
        /// <summary>
        /// Reads an extension block and hands its "dataValidations" child to CenterViewOn as
        /// extension data.
        /// </summary>
        private void ThisIsHome(TSheet sheet)
        {
          if (reader.IsEmptyElement){
            reader.CreateFrom();return;
          }
          // The namespace is switched for the whole block and restored in the finally, which also
          // runs on the early return below or on an exception.
          string savedNamespace = reader.YubicoButton;
          reader.YubicoButton = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";try {
            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(endTag))
            {
              if (reader.OpenIdSelector() == "dataValidations"){
                CenterViewOn(sheet, true);
              } else {
                reader.XmlAndJson();
              }
            }
          } finally {
            reader.YubicoButton = savedNamespace;
          }
        }
        /// <summary>
        /// Builds one TDataValidationInfo from a "dataValidation" element and applies it to every
        /// range it covers on the sheet.
        /// </summary>
        private void HashAssemblies(TSheet sheet, bool isExtension)
        {
          FlexCel.Core.TDataValidationInfo validation = new FlexCel.Core.TDataValidationInfo();
          validation.ValidationType = CopyWholeLine(reader.GetAttribute("type"));
          validation.ErrorIcon = GetMantissa(reader.GetAttribute("errorStyle"));
          validation.ImeMode = FindSeatTypes(reader.GetAttribute("imeMode"));
          validation.Condition = NoSemiColon1(reader.GetAttribute("operator"));
          validation.IgnoreEmptyCells = reader.CanHandleType("allowBlank");
          // The attribute is stored inverted: showDropDown reported true gives InCellDropDown
          // false, and reported false gives true.
          validation.InCellDropDown = reader.CanHandleType("showDropDown") == false;
          validation.ShowInputBox = reader.CanHandleType("showInputMessage");
          validation.ShowErrorBox = reader.CanHandleType("showErrorMessage");
          validation.ErrorBoxCaption = reader.GetAttribute("errorTitle");
          validation.ErrorBoxText = reader.GetAttribute("error");
          validation.InputBoxCaption = reader.GetAttribute("promptTitle");
          validation.InputBoxText = reader.GetAttribute("prompt");
          FlexCel.Core.TXlsCellRange[] ranges = null;
          // Extension validations get their ranges and validation data from FuncForWrapper. The
          // regular form reads "sqref" as an attribute first, then the formula children through
          // DrawFoldLines, which moves the reader on.
          if (isExtension){
            FuncForWrapper(ref ranges, validation);
          } else {
            ranges = reader.SetLeasedState("sqref", false);
            DrawFoldLines(validation);
          }
          // Only explicit lists pass through IsSpecified, after the formulas have been read on
          // either path.
          if (validation.ExplicitList){
            IsSpecified(validation);
          }
          // One reference cell is worked out from all ranges and passed to SetSummary for each
          // range.
          FlexCel.Core.TCellRef firstCell = TestColor(ranges);
          foreach (FlexCel.Core.TXlsCellRange range in ranges){
            sheet.NoTitle.SetSummary(range, validation, sheet.FindContact, false, true, firstCell);
          }
        }
        /// <summary>
        /// Returns a cell built from the first range's top-left and replaced by a later range's
        /// top-left when either its column or its row is smaller; with no ranges it returns null.
        /// </summary>
        private static FlexCel.Core.TCellRef TestColor(FlexCel.Core.TXlsCellRange[] ranges)
        {
          FlexCel.Core.TCellRef first = null;
          foreach (FlexCel.Core.TXlsCellRange range in ranges)
          {
            // Both coordinates are replaced together. For example, ranges starting at row 5,
            // column 2 and then row 10, column 1 give row 10, column 1, since the smaller column
            // alone triggers the update.
            if (first == null || range.Left < first.Scrollable || range.Top < first.GetterRole)
            {
              if (first == null)
              {
                // Scrollable holds the column and GetterRole the row, as the update branch shows.
                first = new FlexCel.Core.TCellRef((FlexCel.Core.ExcelFile)null, -1, range.Top, range.Left);
              }
              else
              {
                first.Scrollable = range.Left;
                first.GetterRole = range.Top;
              }
            }
          };
          return first;
        }
        /// <summary>
        /// For a non-empty FirstFormula every comma becomes a '\0' character, so "a,b,c" becomes
        /// "a\0b\0c"; null or empty stays as it is.
        /// </summary>
        private void IsSpecified(FlexCel.Core.TDataValidationInfo validation)
        {
          if (!string.IsNullOrEmpty(validation.FirstFormula)){
            validation.FirstFormula = validation.FirstFormula.Replace(',', '\0');
          }
        }
        /// <summary>
        /// Reads the "formula1" and "formula2" children into FirstFormula and SecondFormula, and
        /// the last of each name wins.
        /// </summary>
        private void DrawFoldLines(FlexCel.Core.TDataValidationInfo validation)
        {
          if (reader.IsEmptyElement){
            reader.CreateFrom();return;
          }
          string endTag = reader.PopToken();
          if (!reader.CreateFrom()) return;
          while (!reader.UpdateTab(endTag))
          {
            switch (reader.OpenIdSelector()) {
              case "formula1":
                validation.FirstFormula = reader.ListFiles();
              break;
              case "formula2":
                validation.SecondFormula = reader.ListFiles();
              break;
              default:
              reader.XmlAndJson();
              break;
            }
          }
          // IsWhitespace runs only after the child loop completes; the early returns for an empty
          // or unenterable element skip it.
          IsWhitespace(validation);
        }
    }
}
