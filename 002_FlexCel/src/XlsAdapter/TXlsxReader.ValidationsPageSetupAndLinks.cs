/*
 * Reads worksheet XML elements into sheet and page-setup objects, all driven through the shared
 * forward-only `reader`. It covers data validations, headers and footers, hyperlinks, merged
 * cells, OLE objects, margins, page setup, print options, protected ranges, breaks and rows.
 * Container readers share one loop: an empty element is consumed and the method returns; otherwise
 * the closing name is taken from `PopToken`, and children are dispatched by name until `UpdateTab`
 * reports that closing name, with unknown children handed to `XmlAndJson`. Leaf readers take
 * attributes first and then call `AsJEnumerable` to finish the element, so the reader always ends
 * past the element it was given.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


#nullable disable
namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxReader: InstanceProxy
    {
        /// <summary>
        /// Normalises a parsed validation after its children are read. `ExplicitList` is decided on
        /// the raw first formula, before any prefix is added. It is true only for List validations
        /// whose first formula starts with the string token. Each non-empty formula then gets the
        /// start-formula token prepended unless it already has one, so "A1:A5" becomes that token
        /// followed by "A1:A5", and a second call adds nothing.
        /// </summary>
        static void IsWhitespace(TDataValidationInfo info)
        {
            info.ExplicitList = info.ValidationType == TDataValidationDataType.List && !string.IsNullOrEmpty(info.FirstFormula) && info.FirstFormula.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStr), StringComparison.Ordinal);
            
			string st = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula);
            if (!string.IsNullOrEmpty(info.FirstFormula))
            {
                string sp = info.FirstFormula.StartsWith(st, StringComparison.Ordinal) ? "" : st;
                info.FirstFormula = sp + info.FirstFormula;
            }

            if (!string.IsNullOrEmpty(info.SecondFormula))
            {
                string sp = info.SecondFormula.StartsWith(st, StringComparison.Ordinal) ? "" : st;
                info.SecondFormula = sp + info.SecondFormula;
            }

        }

        /// <summary>
        /// Reads one validation element's children into `info` and `ranges`. `ranges` is passed by
        /// ref and is only replaced when an sqref child is present. The early returns skip
        /// `IsWhitespace`, so an empty element leaves the formulas un-prefixed.
        /// </summary>
        private void FuncForWrapper(ref TXlsCellRange[] ranges, TDataValidationInfo info)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom();  return; }
            string ruo = reader.PopToken();
            if (!(reader.CreateFrom())) { return; }
            while (!(reader.UpdateTab(ruo)))
            {
                switch (reader.OpenIdSelector())
                {
                    case "formula1":
                        info.FirstFormula = HasAnyClaim();
                        break;
                    case "formula2":
                        info.SecondFormula = HasAnyClaim();
                        break;
                    case "http://schemas.microsoft.com/office/excel/2006/main:sqref":
                        // The element text is read with `ListFiles` and handed to `RunQuery` with
                        // false to produce the cell ranges.
                        ranges = reader.RunQuery(false, reader.ListFiles());
                        break;
                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
            // Runs only after both formulas are set, because `ExplicitList` depends on the type
            // and first formula together.
            IsWhitespace(info);
        }

        /// <summary>
        /// Returns the text of the f child inside a formula element, or "" when the element is
        /// empty or has no f child. If several f children occur, the last one wins.
        /// </summary>
        private string HasAnyClaim()
        {
            string formula = "";
            if (reader.IsEmptyElement) { reader.CreateFrom();  return formula; }
            string ibe = reader.PopToken();
            if (!(reader.CreateFrom())) { return formula; }
            while (!(reader.UpdateTab(ibe)))
            {
                if (reader.OpenIdSelector() == "http://schemas.microsoft.com/office/excel/2006/main:f")
                    formula = reader.ListFiles();
                else
                    reader.XmlAndJson();
            }
            return formula;
        }

        /// <summary>
        /// Maps a validation operator attribute to its enum. Unknown or missing text falls back to
        /// Between, the same result as "between".
        /// </summary>
        private TDataValidationConditionType NoSemiColon1(string value)
        {
            switch (value)
            {
                case "between":
                    return TDataValidationConditionType.Between;
                case "notBetween":
                    return TDataValidationConditionType.NotBetween;
                case "equal":
                    return TDataValidationConditionType.EqualTo;
                case "notEqual":
                    return TDataValidationConditionType.NotEqualTo;
                case "lessThan":
                    return TDataValidationConditionType.LessThan;
                case "lessThanOrEqual":
                    return TDataValidationConditionType.LessThanOrEqualTo;
                case "greaterThan":
                    return TDataValidationConditionType.GreaterThan;
                case "greaterThanOrEqual":
                    return TDataValidationConditionType.GreaterThanOrEqualTo;
                default:
                    return TDataValidationConditionType.Between;
            }
        }


        /// <summary>
        /// Maps an error-style attribute to its icon. Anything other than the three known words
        /// gives Stop.
        /// </summary>
        private TDataValidationIcon GetMantissa(string value)
        {
            switch (value)
            {
                case "stop":
                    return TDataValidationIcon.Stop;
                case "warning":
                    return TDataValidationIcon.Warning;
                case "information":
                    return TDataValidationIcon.Information;
                default:
                    return TDataValidationIcon.Stop;
            }
        }

        /// <summary>
        /// Maps a validation type attribute to its data type. Unrecognised text is treated as
        /// "none", giving AnyValue.
        /// </summary>
        private TDataValidationDataType CopyWholeLine(string value)
        {
            switch (value)
            {
                case "none":
                    return TDataValidationDataType.AnyValue;
                case "whole":
                    return TDataValidationDataType.WholeNumber;
                case "decimal":
                    return TDataValidationDataType.Decimal;
                case "list":
                    return TDataValidationDataType.List;
                case "date":
                    return TDataValidationDataType.Date;
                case "time":
                    return TDataValidationDataType.Time;
                case "textLength":
                    return TDataValidationDataType.TextLenght;
                case "custom":
                    return TDataValidationDataType.Custom;
                default:
                    return TDataValidationDataType.AnyValue;
            }
        }

        /// <summary>
        /// Maps an IME mode attribute to its enum. Unknown text gives NoControl, the same as
        /// "noControl".
        /// </summary>
        private TDataValidationImeMode FindSeatTypes(string value)
        {
            switch (value)
            {
                case "noControl":
                    return TDataValidationImeMode.NoControl;
                case "off":
                    return TDataValidationImeMode.Off;
                case "on":
                    return TDataValidationImeMode.On;
                case "disabled":
                    return TDataValidationImeMode.Disabled;
                case "hiragana":
                    return TDataValidationImeMode.Hiragana;
                case "fullKatakana":
                    return TDataValidationImeMode.FullKatakana;
                case "halfKatakana":
                    return TDataValidationImeMode.HalfKatakana;
                case "fullAlpha":
                    return TDataValidationImeMode.FullAlpha;
                case "halfAlpha":
                    return TDataValidationImeMode.HalfAlpha;
                case "fullHangul":
                    return TDataValidationImeMode.FullHangul;
                case "halfHangul":
                    return TDataValidationImeMode.HalfHangul;
                default:
                    return TDataValidationImeMode.NoControl;
            }
        }

        /// <summary>
        /// Skips the whole element via `XmlAndJson` without storing anything on the sheet.
        /// </summary>
        private void GetVisualColor(TSheet sheet)
        {
            reader.XmlAndJson();
        }

        /// <summary>
        /// Records the element's id attribute in `ids` and then finishes the element.
        /// </summary>
        private void Test2x2(TSheet sheet, int index, List<string> ids)
        {
            ids.Add(reader.GetNextElement("id"));
            reader.AsJEnumerable();
        }

        /// <summary>
        /// Attribute flags are read before descending into children, while the reader still sits on
        /// this element. differentOddEven and differentFirst default to false; scaleWithDoc and
        /// alignWithMargins default to true.
        /// </summary>
        private void SerializeStack(TSheetPageSetup sheet)
        {
            sheet.OpenId20.DiffEvenPages = reader.CanHandleType("differentOddEven", false);
            sheet.OpenId20.DiffFirstPage = reader.CanHandleType("differentFirst", false);
            sheet.OpenId20.ScaleWithDoc = reader.CanHandleType("scaleWithDoc", true);
            sheet.OpenId20.AlignMargins = reader.CanHandleType("alignWithMargins", true);
            if (reader.IsEmptyElement) { reader.CreateFrom();  return; }
            string ruo = reader.PopToken();
            if (!(reader.CreateFrom())) { return; }
            while (!(reader.UpdateTab(ruo)))
            {
                // Each of the six header/footer children stores its text in the matching
                // `OpenId20` slot. The odd pair goes to the default header and footer, and a
                // repeated child overwrites the earlier value.
                switch (reader.OpenIdSelector())
                {
                    case "oddHeader":
                        sheet.OpenId20.DefaultHeader = reader.ListFiles(); break;
                    case "oddFooter":
                        sheet.OpenId20.DefaultFooter = reader.ListFiles(); break;
                    case "evenHeader":
                        sheet.OpenId20.EvenHeader = reader.ListFiles(); break;
                    case "evenFooter":
                        sheet.OpenId20.EvenFooter = reader.ListFiles(); break;
                    case "firstHeader":
                        sheet.OpenId20.FirstHeader = reader.ListFiles(); break;
                    case "firstFooter":
                        sheet.OpenId20.FirstFooter = reader.ListFiles(); break;
                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// Walks a list of hyperlink elements. Each one is turned into a record by `Equality5` and
        /// added through `sheet.PropertyTest.TestConcat`.
        /// </summary>
        private void Decompress(TSheet sheet)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom();  return; }
            string ruo = reader.PopToken();
            if (!(reader.CreateFrom())) { return; }
            while (!(reader.UpdateTab(ruo)))
            {
                if (reader.OpenIdSelector() == "hyperlink")
                    sheet.PropertyTest.TestConcat(Equality5());
                else
                    reader.XmlAndJson();
            }
        }

        static THyperLinkType AsyncStepOver(string hyperlink, bool isAbsolute, THyperLink link)
        {
            if (string.IsNullOrEmpty(hyperlink))
            {
                return THyperLinkType.CurrentWorkbook;
            }

            if (link.Text.StartsWith("file:///", StringComparison.OrdinalIgnoreCase))
            {
                link.Text = link.Text.Remove(0, "file:///".Length);
                return THyperLinkType.UNC;
            }

            if (!isAbsolute)
            {
                return THyperLinkType.LocalFile;
            }

            return THyperLinkType.URL;
        }

        /// <summary>
        /// Builds one hyperlink record from the current element's attributes. The id attribute is
        /// resolved to target text through `TransSt`, and that text is joined with the workbook's
        /// LinksBase document property to test whether the result is absolute.
        /// </summary>
        THyperlinkRecord Equality5()
        {
            TXlsCellRange cellRange = reader.VerifyErrorUri("ref", false);
            THyperLink linkInfo = new THyperLink();
            // Starts as true, but it is never consulted when there is no id: `hyperlink` then
            // stays null and `AsyncStepOver` returns CurrentWorkbook first.
            var isAbsoluteEntryUri = true;
            linkInfo.Text = null;
            var hyperlink = null as string;
            var pathBases = reader.GetNextElement("id");
            if (string.IsNullOrEmpty(pathBases))
            {
                // A missing id only throws when recovery mode is off and the
                // ErrorOnXlsxInvalidHyperlink action bit is set. Otherwise the link is kept with
                // null text, as an internal-location link.
                if (!(xls.RecoveryMode) && (xls.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidHyperlink) != 0)
                {
                    XlsMessages.ThrowException(XlsErr.ErrInvalidHyperLink);
                }
            }
            else
            {
                string t3 = reader.TransSt(pathBases);
                linkInfo.Text = t3;
                var basePath = xls.DocumentProperties.GetStandardProperty(FlexCel.Core.TPropertyId.LinksBase) as string;
                linkInfo.BaseUrl = basePath;
                hyperlink = FlxUtils.JoinHyperlinks(basePath, t3);
                // Absoluteness is judged on the joined string, so a relative id under an absolute
                // base path counts as a URL.
                isAbsoluteEntryUri = FlxUtils.IsAbsoluteUri(hyperlink);
            }
            linkInfo.TextMark = reader.GetAttribute("location");
            linkInfo.Hint = reader.GetAttribute("tooltip");
            linkInfo.Description = reader.GetAttribute("display");
            // Classification runs after `Text` is set because it may rewrite `Text`.
            linkInfo.LinkType = AsyncStepOver(hyperlink, isAbsoluteEntryUri, linkInfo);
            reader.AsJEnumerable();
            return THyperlinkRecord.BindDistinct(cellRange, linkInfo);
        }

        /// <summary>
        /// Consumes the element and every child without reading any of them.
        /// </summary>
        private void FixupElement(TSheet sheet)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom();  return; }
            string endTag = reader.PopToken();
            if (!(reader.CreateFrom())) { return; }
            while (!(reader.UpdateTab(endTag)))
            {
                reader.OpenIdSelector();
                reader.XmlAndJson();
            }
        }

        /// <summary>
        /// Same as the other id collectors: appends the id attribute to `ids` and finishes the
        /// element.
        /// </summary>
        private void AttachTokens(TSheet sheet, List<string> ids)
        {
            ids.Add(reader.GetNextElement("id"));
            reader.AsJEnumerable();
        }

        private void TheFirstRoute(TSheet sheet, List<string> ids)
        {
            ids.Add(reader.GetNextElement("id"));
            reader.AsJEnumerable();
        }

        /// <summary>
        /// Reads merged-cell areas. A mergeCell whose ref yields no range is skipped, but
        /// `AsJEnumerable` still runs so the reader moves past it.
        /// </summary>
        private void MediaBubbling3(TSheet sheet)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom();  return; }
            string ruo = reader.PopToken();
            if (!(reader.CreateFrom())) { return; }
            while (!(reader.UpdateTab(ruo)))
            {
                if (reader.OpenIdSelector() == "mergeCell")
                {
                    TXlsCellRange range = reader.VerifyErrorUri("ref", false);
                    if (range != null)
                    {
                        sheet.Executed.BasicDefault(range);
                    }
                    reader.AsJEnumerable();
                }
                else
                    reader.XmlAndJson();
            }
        }

        /// <summary>
        /// Reads OLE object entries into `objects`, keyed by each chunk's `Division` as set by
        /// `TestSpriting`.
        /// </summary>
        private void AsUnmapKeys(TSheet sheet, Dictionary<int, BsonChunk> objects)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom();  return; }
            string ruo = reader.PopToken();
            if (!(reader.CreateFrom())) { return; }
            while (!(reader.UpdateTab(ruo)))
            {
                if (reader.OpenIdSelector() == "oleObject")
                {
                    BsonChunk chunk = new BsonChunk(false);
                    TestSpriting(sheet, chunk);
                    // Chunks with a negative `Division` are dropped. A repeated key replaces the
                    // earlier chunk.
                    if (chunk.Division >= 0)
                    {
                        objects[chunk.Division] = chunk;
                    }
                }
                else
                    reader.XmlAndJson();
            }
        }

        /// <summary>
        /// Reads six margin values, defaulting each to 0. The caller supplies four attribute names,
        /// so one method serves elements whose margin attributes are named differently. The second
        /// name feeds `ApiPath` and the third feeds `BindingModes`, so argument order must match
        /// these assignments, not the parameter order.
        /// </summary>
        private void StubPipeline(TSheetPageSetup sheet, string firstAttribute, string secondAttribute, string thirdAttribute, string fourthAttribute)
        {
            sheet.ReplayFromByte = reader.ApplyCondition(firstAttribute, 0D);
            sheet.BindingModes = reader.ApplyCondition(thirdAttribute, 0D);
            sheet.ApiPath = reader.ApplyCondition(secondAttribute, 0D);
            sheet.AdalCachePaths = reader.ApplyCondition(fourthAttribute, 0D);
            sheet.PwdChar.b5a636e16f23f4a5f977e83ec6a65457b = reader.ApplyCondition("header", 0D);
            sheet.PwdChar.dbc9df2c13809407a8a73def035ab5e06 = reader.ApplyCondition("footer", 0D);
            reader.AsJEnumerable();
        }

        /// <summary>
        /// Reads the page setup element's attributes, each with its default. The defaults are
        /// paperSize 1, scale 100, firstPageNumber 1, fitToWidth 1, fitToHeight 1, DPI 600 and
        /// copies 1. A printer-settings blob is also pulled through the id attribute.
        /// </summary>
        private void GetMagnitude(TSheetPageSetup sheet)
        {
            sheet.PwdChar.i617c117acc784cca9646fa79cdfb6cf3 = reader.Remember("paperSize", 1);
            sheet.PwdChar.x3a09c09e6b3a42a29a1b725e8ff89a92 = reader.Remember("scale", 100);
            // The value is narrowed to 16 bits and sign-extended. For example 70000 becomes 4464
            // and 40000 becomes -25536.
            sheet.PwdChar.pc5742ba5b96349f1a20e894b524feee3 = (int)(short)reader.FindFiles("firstPageNumber", 1);
            sheet.PwdChar.e92d18f579ccb4f549cfefb98ed5b8708 = reader.Remember("fitToWidth", 1);
            sheet.PwdChar.s23129394da6c411888bce9a01e5e0265 = reader.Remember("fitToHeight", 1);
            var usePrinterDefaults = reader.CanHandleType("usePrinterDefaults", true);

            // Packs twelve flags, and each entry's position in the array fixes its place in the
            // packed value, so inserting or reordering entries changes every later flag. A missing
            // orientation counts as "default" but not as "portrait".
            sheet.PwdChar.ThrowProtocol(FlexCel.Core.ByteArrayConverter.PackFlags(new[]
            {
                reader.GetAttribute("pageOrder") == "overThenDown",
                reader.GetAttribute("orientation") == "portrait",
                !usePrinterDefaults,
                reader.CanHandleType("blackAndWhite", false),
                reader.CanHandleType("draft", false),
                reader.GetAttribute("cellComments") != "none" && !string.IsNullOrEmpty(reader.GetAttribute("cellComments")),
                (reader.GetAttribute("orientation") ?? "default") == "default",
                reader.CanHandleType("useFirstPageNumber", false),
#pragma warning disable 612, 618
                    false,
#pragma warning restore 612, 618
                reader.GetAttribute("cellComments") == "atEnd",
                InitMainMenu("errors", true),
                InitMainMenu("errors", false)
            }));

            long horizontalDpi = reader.FindFiles("horizontalDpi", 600);
            // DPI is stored only when it fits in a non-negative int. Otherwise the field keeps
            // whatever value it already had.
            if (horizontalDpi < int.MaxValue && horizontalDpi >= 0) sheet.PwdChar.ne2fb312370e34473b75f052d3f507b1d = (int)horizontalDpi;
            long verticalDpi = reader.FindFiles("verticalDpi", 600);
            if (verticalDpi < int.MaxValue && verticalDpi >= 0) sheet.PwdChar.te8a1ec6cff7444e39dca3fe863a90148 = (int)verticalDpi;
            sheet.PwdChar.v6d26e3ca7d8d477d8048f5c8b762f54c = reader.Remember("copies", 1);
            byte[] printerData = reader.TrickyCast1("id", 2, 2, out _, out _);
            // Printer data is converted and stored only when the id resolves to bytes.
            if (printerData != null) sheet.InXmlCloseTag = WriteOperation.ClearTake(printerData);
            // When printer defaults are not used, `PasswordPrompt` runs after all the fields above
            // have been set.
            if (!usePrinterDefaults)
            {
                sheet.PwdChar.PasswordPrompt();
            }

            reader.AsJEnumerable();
        }

        /// <summary>
        /// Decodes an errors attribute into one bit. `blankValue` selects which bit is asked for,
        /// and "NA" sets both bits, so two calls with true and false give the pair used above.
        /// </summary>
        private bool InitMainMenu(string attributeName, bool blankValue)
        {
            switch (reader.GetAttribute(attributeName))
            {
                case "displayed":
                    return false;
                case "blank":
                    return blankValue;
                case "dash":
                    return !blankValue;
                case "NA":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Skips the element without storing anything.
        /// </summary>
        private void GetFreeMem(TSheet sheet)
        {
            reader.XmlAndJson();
        }

        /// <summary>
        /// Loads a background picture through the id attribute. The bytes and content type are
        /// sniffed by `TDrawing.ResetError`, and the image is attached only when its type is
        /// recognised, so an unknown format leaves `BadPipe` untouched.
        /// </summary>
        private void GenericMethod(TSheet sheet)
        {
            byte[] data = reader.TrickyCast1("id", 0, 0, out string contentType, out string otherInfo);
            TXlsImgType imageType = TDrawing.ResetError(data, contentType);
            if (imageType != TXlsImgType.Unknown)
            {
                sheet.BadPipe = new TaskCheckpoint(imageType, data);
            }
            reader.AsJEnumerable();
        }

        /// <summary>
        /// Reads print options, all defaulting to false except gridLinesSet, which defaults to
        /// true. The element is then finished with `ClearSelection`, not `AsJEnumerable`.
        /// </summary>
        private void Locate(TSheet sheet)
        {
            sheet.RouteTries.SWITCH = reader.CanHandleType("horizontalCentered", false);
            sheet.RouteTries.MdFamORAssem = reader.CanHandleType("verticalCentered", false);
            sheet.DefaultUser.NoMutex = reader.CanHandleType("headings", false);
            sheet.DefaultUser.ValueOption = reader.CanHandleType("gridLines", false);
            sheet.DefaultUser.MoveAllForward = reader.CanHandleType("gridLinesSet", true);
            reader.ClearSelection();
        }

        /// <summary>
        /// Walks protected-range entries, building each with `TestPullQuery` and passing it to
        /// `sheet.AllToDoItems.MaxFileAge.GetCallback`.
        /// </summary>
        private void ResultUpdated(TSheet sheet)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom();  return; }
            string ruo = reader.PopToken();
            if (!(reader.CreateFrom())) { return; }
            while (!(reader.UpdateTab(ruo)))
            {
                if (reader.OpenIdSelector() == "protectedRange")
                {
                    sheet.AllToDoItems.MaxFileAge.GetCallback(TestPullQuery());
                }
                else
                    reader.XmlAndJson();
            }
        }

        /// <summary>
        /// Builds a protected range from its attributes. Ranges come from sqref via
        /// `SetLeasedState`, and name, password hash and security descriptor are copied as raw
        /// attribute text, which may be absent.
        /// </summary>
        TProtectedRange TestPullQuery()
        {
            TProtectedRange ba = new TProtectedRange();
            ba.Ranges = reader.SetLeasedState("sqref", false);
            ba.Name = reader.GetAttribute("name");
            ba.PasswordHash = reader.GetAttribute("password");
            ba.SecurityDescriptorXLSX = reader.GetAttribute("securityDescriptor");
            reader.AsJEnumerable();
            return ba;
        }

        /// <summary>
        /// Reads page breaks. Each brk child is handed to `PopColor` with
        /// `sheet.DefaultUser.Dialog` and then finished here, so `PopColor` reads attributes only.
        /// </summary>
        private void GetNavigator(TSheet sheet)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom();  return; }
            string ruo = reader.PopToken();
            if (!(reader.CreateFrom())) { return; }
            while (!(reader.UpdateTab(ruo)))
            {
                if (reader.OpenIdSelector() == "brk")
                {
                    PopColor(sheet.DefaultUser.Dialog);
                    reader.AsJEnumerable();
                }
                else
                    reader.XmlAndJson();
            }
        }

        /// <summary>
        /// Skips the element without storing anything.
        /// </summary>
        private void TryJoin(TSheet sheet)
        {
            reader.XmlAndJson();
        }

        /// <summary>
        /// Skips the element without storing anything.
        /// </summary>
        private void Example2(TSheet sheet)
        {
            reader.XmlAndJson();
        }

        /// <summary>
        /// Reads sheet rows. Each row element is passed to `TypeParser.UnloadAssembly` together
        /// with state shared across the whole loop. `lastRow` starts at -1 and, with `rowState`
        /// passed by ref and `rowCache`, carries information from one row call to the next, so rows
        /// must be handed over in document order.
        /// </summary>
        private void LoadSchemaSet(TSheet sheet, int sheetIndex)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom();  return; }
            string ruo = reader.PopToken();
            if (!(reader.CreateFrom())) { return; }
            Dictionary<int, UserBlendOp> rowCache = new Dictionary<int, UserBlendOp>();
            int lastRow = -1;
            bool rowState = false;
            // Early stopping is possible only when `DoNotWrap` is set. After any row, a raised
            // flag makes the method return at once, leaving later rows unread.
            bool canStop = DoNotWrap != null;
            while (!(reader.UpdateTab(ruo)))
            {
                if (reader.OpenIdSelector() == "row")
                {

                    TypeParser.UnloadAssembly(xls, VerBuild, DoNotWrap, reader, sheet, sheetIndex, ref lastRow, rowCache, ref rowState, xls.OptionsDates1904, context);
                    if (canStop && DoNotWrap.q1e4222746ecf40db887dcfd05c46806d) return;
                }
                else
                    reader.XmlAndJson();
            }
        }
    }
}
