using System;
using System.Collections.Generic;
using FlexCel.Core;


#nullable disable
namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxReader: InstanceProxy
    {
        /// <summary>
        /// Normalizes a loaded validation rule in place. Both formulas end up starting with the
        /// start-of-formula token exactly once. Empty or null formulas stay as they are and never
        /// get a lone prefix.
        /// </summary>
        static void IsWhitespace(TDataValidationInfo info)
        {
            // ExplicitList has to be worked out before the prefix below is added: once the
            // start-of-formula token is prepended, the formula no longer starts with the string
            // token and the test would always fail.
            info.ExplicitList = info.ValidationType == TDataValidationDataType.List && !string.IsNullOrEmpty(info.FirstFormula) && info.FirstFormula.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStr), StringComparison.Ordinal);
            
			string st = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula);
            if (!string.IsNullOrEmpty(info.FirstFormula))
            {
                // The prefix is added only when it is missing, so running this twice on the same
                // info leaves the formula unchanged.
                string sp = info.FirstFormula.StartsWith(st, StringComparison.Ordinal) ? "" : st;
                info.FirstFormula = sp + info.FirstFormula;
            }

            if (!string.IsNullOrEmpty(info.SecondFormula))
            {
                string sp = info.SecondFormula.StartsWith(st, StringComparison.Ordinal) ? "" : st;
                info.SecondFormula = sp + info.SecondFormula;
            }

        }

        private void FuncForWrapper(ref TXlsCellRange[] ranges, TDataValidationInfo info)
        {
            // If the flag is set, the reader is advanced once and nothing is read, so ranges and
            // info keep the values passed in and no normalization runs. The same early exit
            // appears in every child-reading loop in this class.
            if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement) { n65c08eeb356d4631af4f0639549f6a59.CreateFrom();  return; }
            string ruo = n65c08eeb356d4631af4f0639549f6a59.PopToken();
            if (!(n65c08eeb356d4631af4f0639549f6a59.CreateFrom())) { return; }
            // Loops until the end token taken above is reached. Any child not matched below must
            // be skipped through XmlAndJson, or the loop would stay on the same element.
            while (!(n65c08eeb356d4631af4f0639549f6a59.UpdateTab(ruo)))
            {
                switch (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector())
                {
                    case "formula1":
                        info.FirstFormula = HasAnyClaim();
                        break;
                    case "formula2":
                        info.SecondFormula = HasAnyClaim();
                        break;
                    case "http://schemas.microsoft.com/office/excel/2006/main:sqref":
                        // ranges is replaced only when an sqref child is present; otherwise the
                        // caller's array is returned untouched.
                        ranges = n65c08eeb356d4631af4f0639549f6a59.RunQuery(false, n65c08eeb356d4631af4f0639549f6a59.ListFiles());
                        break;
                    default:
                        n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
                        break;
                }
            }
            // Runs only after every child has been read, because ExplicitList depends on both the
            // type and the final first formula.
            IsWhitespace(info);
        }

        /// <summary>
        /// Returns the text of the last "f" child, or "" when there is none or the element is
        /// skipped early. A later "f" overwrites an earlier one.
        /// </summary>
        private string HasAnyClaim()
        {
            string formula = "";
            if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement) { n65c08eeb356d4631af4f0639549f6a59.CreateFrom();  return formula; }
            string ibe = n65c08eeb356d4631af4f0639549f6a59.PopToken();
            if (!(n65c08eeb356d4631af4f0639549f6a59.CreateFrom())) { return formula; }
            while (!(n65c08eeb356d4631af4f0639549f6a59.UpdateTab(ibe)))
            {
                if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "http://schemas.microsoft.com/office/excel/2006/main:f")
                    formula = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                else
                    n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
            return formula;
        }

        /// <summary>
        /// An unknown or missing operator falls back to Between rather than failing the load.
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
        /// Unknown icon names fall back to Stop.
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
        /// Unknown type names fall back to AnyValue, so the rule validates nothing instead of
        /// raising an error.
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
        /// Unknown IME modes fall back to NoControl.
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

        private void GetVisualColor(TSheet sheet)
        {
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
        }

        private void Test2x2(TSheet sheet, int index, List<string> ids)
        {
            ids.Add(n65c08eeb356d4631af4f0639549f6a59.GetNextElement("id"));
            n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
        }

        private void SerializeStack(TSheetPageSetup sheet)
        {
            // Attributes are read before the child loop because the reader moves past them once
            // the children are entered. Odd/even and first-page flags default to false; scale and
            // margin alignment default to true.
            sheet.OpenId20.DiffEvenPages = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("differentOddEven", false);
            sheet.OpenId20.DiffFirstPage = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("differentFirst", false);
            sheet.OpenId20.ScaleWithDoc = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("scaleWithDoc", true);
            sheet.OpenId20.AlignMargins = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("alignWithMargins", true);
            if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement) { n65c08eeb356d4631af4f0639549f6a59.CreateFrom();  return; }
            string ruo = n65c08eeb356d4631af4f0639549f6a59.PopToken();
            if (!(n65c08eeb356d4631af4f0639549f6a59.CreateFrom())) { return; }
            while (!(n65c08eeb356d4631af4f0639549f6a59.UpdateTab(ruo)))
            {
                switch (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector())
                {
                    case "oddHeader":
                        sheet.OpenId20.DefaultHeader = n65c08eeb356d4631af4f0639549f6a59.ListFiles(); break;
                    case "oddFooter":
                        sheet.OpenId20.DefaultFooter = n65c08eeb356d4631af4f0639549f6a59.ListFiles(); break;
                    case "evenHeader":
                        sheet.OpenId20.EvenHeader = n65c08eeb356d4631af4f0639549f6a59.ListFiles(); break;
                    case "evenFooter":
                        sheet.OpenId20.EvenFooter = n65c08eeb356d4631af4f0639549f6a59.ListFiles(); break;
                    case "firstHeader":
                        sheet.OpenId20.FirstHeader = n65c08eeb356d4631af4f0639549f6a59.ListFiles(); break;
                    case "firstFooter":
                        sheet.OpenId20.FirstFooter = n65c08eeb356d4631af4f0639549f6a59.ListFiles(); break;
                    default:
                        n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
                        break;
                }
            }
        }

        private void Decompress(TSheet sheet)
        {
            if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement) { n65c08eeb356d4631af4f0639549f6a59.CreateFrom();  return; }
            string ruo = n65c08eeb356d4631af4f0639549f6a59.PopToken();
            if (!(n65c08eeb356d4631af4f0639549f6a59.CreateFrom())) { return; }
            while (!(n65c08eeb356d4631af4f0639549f6a59.UpdateTab(ruo)))
            {
                if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "hyperlink")
                    sheet.PropertyTest.TestConcat(Equality5());
                else
                    n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }

        static THyperLinkType AsyncStepOver(string hyperlink, bool isAbsolute, THyperLink link)
        {
            if (string.IsNullOrEmpty(hyperlink))
            {
                return THyperLinkType.CurrentWorkbook;
            }

            // The test is made on link.Text, not on the joined hyperlink, so a base path does not
            // hide the prefix.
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

        THyperlinkRecord Equality5()
        {
            // Every attribute is read before AsJEnumerable closes the element; reading after that
            // would see the next element.
            TXlsCellRange cellRange = n65c08eeb356d4631af4f0639549f6a59.VerifyErrorUri("ref", false);
            THyperLink linkInfo = new THyperLink();
            var isAbsoluteEntryUri = true;
            linkInfo.Text = null;
            var hyperlink = null as string;
            var pathBases = n65c08eeb356d4631af4f0639549f6a59.GetNextElement("id");
            // A link without an id is an error only when recovery mode is off and the matching
            // error action is enabled. Otherwise it loads with a null Text and the CurrentWorkbook
            // type.
            if (string.IsNullOrEmpty(pathBases))
            {
                if (!(d192360fc20d2475180c7653269a50d43.RecoveryMode) && (d192360fc20d2475180c7653269a50d43.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidHyperlink) != 0)
                {
                    XlsMessages.ThrowException(XlsErr.ErrInvalidHyperLink);
                }
            }
            else
            {
                string t3 = n65c08eeb356d4631af4f0639549f6a59.TransSt(pathBases);
                linkInfo.Text = t3;
                var basePath = d192360fc20d2475180c7653269a50d43.DocumentProperties.GetStandardProperty(FlexCel.Core.TPropertyId.LinksBase) as string;
                linkInfo.BaseUrl = basePath;
                // The target is joined with the document's links-base property. The absolute check
                // uses the joined result, but Text keeps the unjoined value.
                hyperlink = FlxUtils.JoinHyperlinks(basePath, t3);
                isAbsoluteEntryUri = FlxUtils.IsAbsoluteUri(hyperlink);
            }
            linkInfo.TextMark = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("location");
            linkInfo.Hint = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("tooltip");
            linkInfo.Description = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("display");
            linkInfo.LinkType = AsyncStepOver(hyperlink, isAbsoluteEntryUri, linkInfo);
            n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
            return THyperlinkRecord.BindDistinct(cellRange, linkInfo);
        }

        private void FixupElement(TSheet sheet)
        {
            if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement) { n65c08eeb356d4631af4f0639549f6a59.CreateFrom();  return; }
            string endTag = n65c08eeb356d4631af4f0639549f6a59.PopToken();
            if (!(n65c08eeb356d4631af4f0639549f6a59.CreateFrom())) { return; }
            while (!(n65c08eeb356d4631af4f0639549f6a59.UpdateTab(endTag)))
            {
                n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector();
                n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }

        private void AttachTokens(TSheet sheet, List<string> ids)
        {
            ids.Add(n65c08eeb356d4631af4f0639549f6a59.GetNextElement("id"));
            n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
        }

        private void TheFirstRoute(TSheet sheet, List<string> ids)
        {
            ids.Add(n65c08eeb356d4631af4f0639549f6a59.GetNextElement("id"));
            n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
        }

        private void MediaBubbling3(TSheet sheet)
        {
            if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement) { n65c08eeb356d4631af4f0639549f6a59.CreateFrom();  return; }
            string ruo = n65c08eeb356d4631af4f0639549f6a59.PopToken();
            if (!(n65c08eeb356d4631af4f0639549f6a59.CreateFrom())) { return; }
            while (!(n65c08eeb356d4631af4f0639549f6a59.UpdateTab(ruo)))
            {
                if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "mergeCell")
                {
                    TXlsCellRange range = n65c08eeb356d4631af4f0639549f6a59.VerifyErrorUri("ref", false);
                    // A mergeCell with no usable ref is ignored, but the element is still closed
                    // so the loop can continue.
                    if (range != null)
                    {
                        sheet.Executed.BasicDefault(range);
                    }
                    n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
                }
                else
                    n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }

        private void AsUnmapKeys(TSheet sheet, Dictionary<int, BsonChunk> objects)
        {
            if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement) { n65c08eeb356d4631af4f0639549f6a59.CreateFrom();  return; }
            string ruo = n65c08eeb356d4631af4f0639549f6a59.PopToken();
            if (!(n65c08eeb356d4631af4f0639549f6a59.CreateFrom())) { return; }
            while (!(n65c08eeb356d4631af4f0639549f6a59.UpdateTab(ruo)))
            {
                if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "oleObject")
                {
                    BsonChunk chunk = new BsonChunk(false);
                    TestSpriting(sheet, chunk);
                    // Objects with a negative Division are dropped. A repeated Division overwrites
                    // the earlier entry, so the last one wins.
                    if (chunk.Division >= 0)
                    {
                        objects[chunk.Division] = chunk;
                    }
                }
                else
                    n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }

        private void StubPipeline(TSheetPageSetup sheet, string firstAttribute, string secondAttribute, string thirdAttribute, string fourthAttribute)
        {
            // Each missing attribute loads as 0. The four attribute names come from the caller, so
            // one method serves more than one element layout.
            sheet.ReplayFromByte = n65c08eeb356d4631af4f0639549f6a59.ApplyCondition(firstAttribute, 0D);
            sheet.BindingModes = n65c08eeb356d4631af4f0639549f6a59.ApplyCondition(thirdAttribute, 0D);
            sheet.ApiPath = n65c08eeb356d4631af4f0639549f6a59.ApplyCondition(secondAttribute, 0D);
            sheet.AdalCachePaths = n65c08eeb356d4631af4f0639549f6a59.ApplyCondition(fourthAttribute, 0D);
            sheet.PwdChar.b5a636e16f23f4a5f977e83ec6a65457b = n65c08eeb356d4631af4f0639549f6a59.ApplyCondition("header", 0D);
            sheet.PwdChar.dbc9df2c13809407a8a73def035ab5e06 = n65c08eeb356d4631af4f0639549f6a59.ApplyCondition("footer", 0D);
            n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
        }

        private void GetMagnitude(TSheetPageSetup sheet)
        {
            sheet.PwdChar.i617c117acc784cca9646fa79cdfb6cf3 = n65c08eeb356d4631af4f0639549f6a59.Remember("paperSize", 1);
            sheet.PwdChar.x3a09c09e6b3a42a29a1b725e8ff89a92 = n65c08eeb356d4631af4f0639549f6a59.Remember("scale", 100);
            // The value goes through short before int, so it wraps to 16 bits: 65535 becomes -1,
            // and 32768 becomes -32768.
            sheet.PwdChar.pc5742ba5b96349f1a20e894b524feee3 = (int)(short)n65c08eeb356d4631af4f0639549f6a59.FindFiles("firstPageNumber", 1);
            sheet.PwdChar.e92d18f579ccb4f549cfefb98ed5b8708 = n65c08eeb356d4631af4f0639549f6a59.Remember("fitToWidth", 1);
            sheet.PwdChar.s23129394da6c411888bce9a01e5e0265 = n65c08eeb356d4631af4f0639549f6a59.Remember("fitToHeight", 1);
            var usePrinterDefaults = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("usePrinterDefaults", true);

            // The entries are positional and their order must not change. The constant false keeps
            // its slot so that later entries stay in place.
            sheet.PwdChar.ThrowProtocol(FlexCel.Core.ByteArrayConverter.PackFlags(new[]
            {
                n65c08eeb356d4631af4f0639549f6a59.GetAttribute("pageOrder") == "overThenDown",
                n65c08eeb356d4631af4f0639549f6a59.GetAttribute("orientation") == "portrait",
                !usePrinterDefaults,
                n65c08eeb356d4631af4f0639549f6a59.CanHandleType("blackAndWhite", false),
                n65c08eeb356d4631af4f0639549f6a59.CanHandleType("draft", false),
                n65c08eeb356d4631af4f0639549f6a59.GetAttribute("cellComments") != "none" && !string.IsNullOrEmpty(n65c08eeb356d4631af4f0639549f6a59.GetAttribute("cellComments")),
                (n65c08eeb356d4631af4f0639549f6a59.GetAttribute("orientation") ?? "default") == "default",
                n65c08eeb356d4631af4f0639549f6a59.CanHandleType("useFirstPageNumber", false),
#pragma warning disable 612, 618
                    false,
#pragma warning restore 612, 618
                n65c08eeb356d4631af4f0639549f6a59.GetAttribute("cellComments") == "atEnd",
                InitMainMenu("errors", true),
                InitMainMenu("errors", false)
            }));

            // DPI values outside 0 to int.MaxValue-1 are not stored, so the field keeps whatever
            // value it held before; the default is 600.
            long horizontalDpi = n65c08eeb356d4631af4f0639549f6a59.FindFiles("horizontalDpi", 600);
            if (horizontalDpi < int.MaxValue && horizontalDpi >= 0) sheet.PwdChar.ne2fb312370e34473b75f052d3f507b1d = (int)horizontalDpi;
            long verticalDpi = n65c08eeb356d4631af4f0639549f6a59.FindFiles("verticalDpi", 600);
            if (verticalDpi < int.MaxValue && verticalDpi >= 0) sheet.PwdChar.te8a1ec6cff7444e39dca3fe863a90148 = (int)verticalDpi;
            sheet.PwdChar.v6d26e3ca7d8d477d8048f5c8b762f54c = n65c08eeb356d4631af4f0639549f6a59.Remember("copies", 1);
            // Printer data is stored only when the referenced part was found.
            byte[] printerData = n65c08eeb356d4631af4f0639549f6a59.TrickyCast1("id", 2, 2, out _, out _);
            if (printerData != null) sheet.InXmlCloseTag = WriteOperation.ClearTake(printerData);
            // Runs only when the file says not to use printer defaults. It comes after all fields
            // above are set.
            if (!usePrinterDefaults)
            {
                sheet.PwdChar.PasswordPrompt();
            }

            n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
        }

        /// <summary>
        /// Maps one "errors" attribute value to a bit; blankValue selects which of blank or dash
        /// sets it.
        /// </summary>
        private bool InitMainMenu(string attributeName, bool blankValue)
        {
            switch (n65c08eeb356d4631af4f0639549f6a59.GetAttribute(attributeName))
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

        private void GetFreeMem(TSheet sheet)
        {
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
        }

        private void GenericMethod(TSheet sheet)
        {
            byte[] data = n65c08eeb356d4631af4f0639549f6a59.TrickyCast1("id", 0, 0, out string contentType, out string otherInfo);
            TXlsImgType imageType = TDrawing.ResetError(data, contentType);
            // Image data of an unknown type is dropped, and the element is still closed.
            if (imageType != TXlsImgType.Unknown)
            {
                sheet.BadPipe = new TaskCheckpoint(imageType, data);
            }
            n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
        }

        private void Locate(TSheet sheet)
        {
            sheet.RouteTries.SWITCH = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("horizontalCentered", false);
            sheet.RouteTries.MdFamORAssem = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("verticalCentered", false);
            sheet.DefaultUser.NoMutex = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("headings", false);
            sheet.DefaultUser.ValueOption = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("gridLines", false);
            // gridLinesSet defaults to true when absent, unlike the other flags here.
            sheet.DefaultUser.MoveAllForward = n65c08eeb356d4631af4f0639549f6a59.CanHandleType("gridLinesSet", true);
            // This element is closed with ClearSelection rather than AsJEnumerable.
            n65c08eeb356d4631af4f0639549f6a59.ClearSelection();
        }

        private void ResultUpdated(TSheet sheet)
        {
            if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement) { n65c08eeb356d4631af4f0639549f6a59.CreateFrom();  return; }
            string ruo = n65c08eeb356d4631af4f0639549f6a59.PopToken();
            if (!(n65c08eeb356d4631af4f0639549f6a59.CreateFrom())) { return; }
            while (!(n65c08eeb356d4631af4f0639549f6a59.UpdateTab(ruo)))
            {
                if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "protectedRange")
                {
                    sheet.AllToDoItems.MaxFileAge.GetCallback(TestPullQuery());
                }
                else
                    n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }

        TProtectedRange TestPullQuery()
        {
            TProtectedRange ba = new TProtectedRange();
            // All attributes are read before the element is closed; a missing password or
            // descriptor gives whatever GetAttribute returns for an absent attribute.
            ba.Ranges = n65c08eeb356d4631af4f0639549f6a59.SetLeasedState("sqref", false);
            ba.Name = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("name");
            ba.PasswordHash = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("password");
            ba.SecurityDescriptorXLSX = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("securityDescriptor");
            n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
            return ba;
        }

        private void GetNavigator(TSheet sheet)
        {
            if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement) { n65c08eeb356d4631af4f0639549f6a59.CreateFrom();  return; }
            string ruo = n65c08eeb356d4631af4f0639549f6a59.PopToken();
            if (!(n65c08eeb356d4631af4f0639549f6a59.CreateFrom())) { return; }
            while (!(n65c08eeb356d4631af4f0639549f6a59.UpdateTab(ruo)))
            {
                if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "brk")
                {
                    PopColor(sheet.DefaultUser.Dialog);
                    n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
                }
                else
                    n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }

        private void TryJoin(TSheet sheet)
        {
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
        }

        private void Example2(TSheet sheet)
        {
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
        }

        private void LoadSchemaSet(TSheet sheet, int sheetIndex)
        {
            if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement) { n65c08eeb356d4631af4f0639549f6a59.CreateFrom();  return; }
            string ruo = n65c08eeb356d4631af4f0639549f6a59.PopToken();
            if (!(n65c08eeb356d4631af4f0639549f6a59.CreateFrom())) { return; }
            // The row cache and last row are shared across all rows of this sheet; -1 means no row
            // has been read yet.
            Dictionary<int, UserBlendOp> rowCache = new Dictionary<int, UserBlendOp>();
            int lastRow = -1;
            bool rowState = false;
            // Checked once, so the stop flag is never read through a null DoNotWrap.
            bool canStop = DoNotWrap != null;
            while (!(n65c08eeb356d4631af4f0639549f6a59.UpdateTab(ruo)))
            {
                if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "row")
                {

                    TypeParser.UnloadAssembly(d192360fc20d2475180c7653269a50d43, VerBuild, DoNotWrap, n65c08eeb356d4631af4f0639549f6a59, sheet, sheetIndex, ref lastRow, rowCache, ref rowState, d192360fc20d2475180c7653269a50d43.OptionsDates1904, oaa290e8b4a7d427da9604f867e09bfff);
                    // Returning here leaves the remaining rows and the closing token unread, so
                    // the caller must not expect the reader to be at the end of this element.
                    if (canStop && DoNotWrap.q1e4222746ecf40db887dcfd05c46806d) return;
                }
                else
                    n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }
    }
}
