using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal partial class TXlsxReader : InstanceProxy
{
    /// <summary>
    /// Reads one externalBook element into a TSupBookRecord for a linked outside workbook. An empty
    /// element, or one whose content cannot be entered, still returns the info with just the link
    /// target set.
    /// </summary>
    private TSupBookRecord OnInlineMethod(bool dates1904)
    {
        string id = n65c08eeb356d4631af4f0639549f6a59.GetNextElement("id");
        TSupBookRecord info = TSupBookRecord.Equals2(ShortenName(id), "");
        // An empty element has no children, so it is only stepped over; PopToken would otherwise
        // wait for an end tag that never comes.
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return info;
        }
        // The token marks this element's end, so the loop below stops at its closing tag and never
        // reads into a sibling.
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return info;
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            switch (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector())
            {
                case "definedNames":
                    OnDragEnter(info);
                    break;
                case "sheetDataSet":
                    SwitchMode4(info, dates1904);
                    break;
                case "sheetNames":
                    Symmetric(info);
                    break;
                default:
                    n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
                    break;
            }
        }
        return info;
    }

    private string ShortenName(string relationshipId)
    {
        string text = n65c08eeb356d4631af4f0639549f6a59.TransSt(relationshipId);
        if (text.StartsWith("file:///", StringComparison.Ordinal))
        {
            text = text.Substring("file:///".Length);
        }
        return Uri.UnescapeDataString(text);
    }

    private void OnDragEnter(TSupBookRecord info)
    {
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return;
        }
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return;
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "definedName")
            {
                // The XML sheetId is zero-based with -1 for a workbook-wide name; adding one maps
                // -1 to 0 and sheet 0 to 1.
                info.GetBounds(ObjectData.DoesNotInherit(checked(n65c08eeb356d4631af4f0639549f6a59.Remember("sheetId", -1) + 1), n65c08eeb356d4631af4f0639549f6a59.GetAttribute("name")));
                n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
            }
            else
            {
                n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }
    }

    private void SwitchMode4(TSupBookRecord info, bool dates1904)
    {
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return;
        }
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return;
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "sheetData")
            {
                GetScriptSite(info, dates1904);
            }
            else
            {
                n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }
    }

    private void GetScriptSite(TSupBookRecord info, bool dates1904)
    {
        // sheetId defaults to -1 when absent; when CreateMatch finds no sheet for it, the element
        // is skipped whole and its cells are not read.
        int sheetId = n65c08eeb356d4631af4f0639549f6a59.Remember("sheetId", -1);
        FragmentData fragmentData = info.CreateMatch(sheetId);
        if (fragmentData == null)
        {
            n65c08eeb356d4631af4f0639549f6a59.ClearSelection();
            return;
        }
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return;
        }
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return;
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "row")
            {
                ToTuplePairs(fragmentData, dates1904);
                continue;
            }
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
        }
    }

    private void ToTuplePairs(FragmentData fragmentData, bool dates1904)
    {
        // Row numbers in the XML are one-based and stored zero-based; r="1" becomes row 0, and a
        // missing "r" gives -1.
        int row = checked(n65c08eeb356d4631af4f0639549f6a59.Remember("r", 0) - 1);
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return;
        }
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return;
        }
        int col = -1;
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "cell")
            {
                HandleGrouping(fragmentData, row, ref col, dates1904);
                continue;
            }
            n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
        }
    }

    private void HandleGrouping(FragmentData fragmentData, int row, ref int col, bool dates1904)
    {
        string cellRef = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("r");
        if (cellRef != null && cellRef.Trim().Length > 0)
        {
            // A negative result means the "r" attribute is not a valid cell address, so the whole
            // read fails rather than storing the value in a guessed cell.
            if (TCellAddress.ClearCache(cellRef, 0, true, out col) < 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidRef, cellRef);
            }
            // The parsed column is one-based and stored zero-based; for "C5" the column 3 becomes
            // 2.
            col = checked(col - 1);
        }
        else
        {
            // A cell without an "r" attribute takes the column after the previous one in the same
            // row; col starts at -1, so the first such cell lands in column 0.
            col = checked(col + 1);
        }
        string cellType = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("t");
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return;
        }
        // Unlike the outer readers, a cell whose content cannot be entered is treated as a corrupt
        // file and throws.
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            // Only the "v" child carries the cached value; other children of the cell are skipped.
            if (n65c08eeb356d4631af4f0639549f6a59.ReadEntryPoint() == "v")
            {
                TCellValueRecord d = StateUpdated(n65c08eeb356d4631af4f0639549f6a59.ListFiles(), cellType, dates1904);
                fragmentData.HandleRenamed(row, col, d);
                continue;
            }
            n65c08eeb356d4631af4f0639549f6a59.ClearSelection();
        }
    }

    private static TCellValueRecord StateUpdated(string value, string cellType, bool dates1904)
    {
        // An empty or missing value is stored as an empty entry, except for inline strings, whose
        // text may be legitimately empty.
        if (string.IsNullOrEmpty(value) && cellType != "inlineStr")
        {
            return TEmptyCell.OldToNew;
        }
        // With no "t" attribute the value is a number, parsed with the invariant culture so the
        // decimal point never depends on the machine locale.
        if (cellType == null)
        {
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            // VisitKeywords picks between the two numeric value kinds; the same check is repeated
            // for every numeric branch so they all store numbers alike.
            if (MapEnumerator.VisitKeywords(number))
            {
                return new MapEnumerator(number);
            }
            return new MethodExpr(number);
        }
        if (cellType.Length == 1)
        {
            switch (cellType[0])
            {
                case 'b':
                    return new MyBinaryWriter(FlexCel.Core.ReactiveList.ParseSwitch(value));
                case 'e':
                    return new MyBinaryWriter((TFlxFormulaErrorValue)(int)TFormulaMessages.LookupPrefix(value, true));
                case 'd':
                    {
                        // Dates are converted to a serial number using the workbook's 1900 or 1904
                        // date system, so the same text yields different numbers under each.
                        DateTime dateTime = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                        double number = FlxDateTime.ToOADate(dateTime, dates1904);
                        if (MapEnumerator.VisitKeywords(number))
                        {
                            return new MapEnumerator(number);
                        }
                        return new MethodExpr(number);
                    }
                case 'n':
                    {
                        double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                        if (MapEnumerator.VisitKeywords(number))
                        {
                            return new MapEnumerator(number);
                        }
                        return new MethodExpr(number);
                    }
                // Unknown one-letter types yield null rather than throwing, so HandleRenamed
                // receives null for them.
                default:
                    return null;
            }
        }
        if (cellType == "str")
        {
            return new RegExNode(value);
        }
        if (cellType.Length == 1)
        {
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (MapEnumerator.VisitKeywords(number))
            {
                return new MapEnumerator(number);
            }
            return new MethodExpr(number);
        }
        return null;
    }

    private void Symmetric(TSupBookRecord info)
    {
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return;
        }
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return;
        }
        // Sheet names are gathered in document order and handed over together once the list
        // closes, so their positions match the sheetId values used by defined names and cell data.
        System.Collections.Generic.List<string> sheetNames = new System.Collections.Generic.List<string>();
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "sheetName")
            {
                sheetNames.Add(n65c08eeb356d4631af4f0639549f6a59.GetAttribute("val"));
                n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
            }
            else
            {
                n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }
        info.ToEnumerables(sheetNames);
    }

    /// <summary>
    /// Reads an oleLink element; the progId and resolved target are taken before the content, since
    /// attributes must be read while the reader is still on the start tag.
    /// </summary>
    private TSupBookRecord ClearLog()
    {
        string id = n65c08eeb356d4631af4f0639549f6a59.GetNextElement("id");
        TSupBookRecord info = TSupBookRecord.TestBsonArray(n65c08eeb356d4631af4f0639549f6a59.GetAttribute("progId"), ShortenName(id));
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return info;
        }
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return info;
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "oleItems")
            {
                MissingJson(info);
            }
            else
            {
                n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }
        return info;
    }

    private void MissingJson(TSupBookRecord info)
    {
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return;
        }
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return;
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "oleItem")
            {
                // Each flag attribute defaults to false when absent.
                info.GetBounds(ObjectData.SelectToken(n65c08eeb356d4631af4f0639549f6a59.GetAttribute("name"), n65c08eeb356d4631af4f0639549f6a59.CanHandleType("icon", false), n65c08eeb356d4631af4f0639549f6a59.CanHandleType("advise", false), n65c08eeb356d4631af4f0639549f6a59.CanHandleType("preferPic", false)));
                n65c08eeb356d4631af4f0639549f6a59.AsJEnumerable();
            }
            else
            {
                n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }
    }

    /// <summary>
    /// Reads a ddeLink element; service and topic come from its attributes and may be null when
    /// missing.
    /// </summary>
    private TSupBookRecord GetSetting()
    {
        string ddeService = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("ddeService");
        string ddeTopic = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("ddeTopic");
        TSupBookRecord info = TSupBookRecord.TestBsonArray(ddeService, ddeTopic);
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return info;
        }
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return info;
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "ddeItems")
            {
                ToExplicitArgs(info);
            }
            else
            {
                n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }
        return info;
    }

    private void ToExplicitArgs(TSupBookRecord info)
    {
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return;
        }
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return;
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "ddeItem")
            {
                info.GetBounds(ObjectData.AsTypes(n65c08eeb356d4631af4f0639549f6a59.GetAttribute("name"), n65c08eeb356d4631af4f0639549f6a59.CanHandleType("ole", false), n65c08eeb356d4631af4f0639549f6a59.CanHandleType("advise", false), n65c08eeb356d4631af4f0639549f6a59.CanHandleType("preferPic", false)));
                n65c08eeb356d4631af4f0639549f6a59.ClearSelection();
            }
            else
            {
                n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }
    }

    internal override void GetStoryboard(TThemeRecord fieldList, bool flag)
    {
        hdd89358879854e3b8bfebde1834c851b.DeviceCodeADAL(fieldList, flag);
    }

    /// <summary>
    /// Reads the core properties part into a new object that replaces any earlier one.
    /// </summary>
    internal void DelegateName(CV_LineSection properties)
    {
        properties.Floating = new Indirection();
        n65c08eeb356d4631af4f0639549f6a59.SetFileSize();
        while (n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "coreProperties")
            {
                TextNode(properties.Floating);
            }
            else
            {
                n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }
    }

    private void TextNode(Indirection coreProperties)
    {
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return;
        }
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return;
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            switch (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector())
            {
                // Dublin Core elements are matched by namespace and local name; the other
                // properties are matched by local name alone.
                case "http://purl.org/dc/elements/1.1/:title":
                    coreProperties.TcpEnvelope = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "http://purl.org/dc/elements/1.1/:subject":
                    coreProperties.OffParent = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "http://purl.org/dc/elements/1.1/:creator":
                    coreProperties.LeakDetector = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "keywords":
                    coreProperties.Synchronous = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "http://purl.org/dc/elements/1.1/:description":
                    coreProperties.CallCache = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "lastModifiedBy":
                    coreProperties.LastValueSent = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "lastPrinted":
                    coreProperties.TheModel = ResolveTypeRef(n65c08eeb356d4631af4f0639549f6a59.ListFiles());
                    break;
                case "http://purl.org/dc/terms/:created":
                    coreProperties.MarkLocalA = ResolveTypeRef(n65c08eeb356d4631af4f0639549f6a59.ListFiles());
                    break;
                case "http://purl.org/dc/terms/:modified":
                    coreProperties.FnDo18 = ResolveTypeRef(n65c08eeb356d4631af4f0639549f6a59.ListFiles());
                    break;
                case "revision":
                    coreProperties.UniqueChains = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "version":
                    coreProperties.LightResource = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "category":
                    coreProperties.UnlockedValue = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "contentStatus":
                    coreProperties.ResolveResults = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                default:
                    n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
                    break;
            }
        }
    }

    /// <summary>
    /// Returns null for empty or unparsable dates instead of throwing, so one bad date does not
    /// stop the rest of the properties from loading. The parse uses the current culture.
    /// </summary>
    private DateTime? ResolveTypeRef(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }
        if (DateTime.TryParse(value.Trim(), out var result))
        {
            return result;
        }
        return null;
    }

    /// <summary>
    /// Reads the extended properties part. It needs the core properties object already set, since
    /// the Application value is stored there.
    /// </summary>
    internal void TestNestedNor(CV_LineSection properties)
    {
        properties.FdFamily = new XmlDocRenderer();
        n65c08eeb356d4631af4f0639549f6a59.ResetLastError();
        while (n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "Properties")
            {
                BindSetMember(properties.Floating, properties.FdFamily);
            }
            else
            {
                n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }
    }

    private void BindSetMember(Indirection coreProperties, XmlDocRenderer extendedProperties)
    {
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return;
        }
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return;
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            switch (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector())
            {
                case "Manager":
                    extendedProperties.NiSource = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "Company":
                    extendedProperties.Queue = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "Template":
                    extendedProperties.EventMessage = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "HyperlinkBase":
                    extendedProperties.CapturedName = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                case "Application":
                    // When the core part was never read there is nowhere to keep the Application
                    // value, so it is dropped.
                    if (coreProperties == null)
                    {
                        break;
                    }
                    coreProperties.TokenList = n65c08eeb356d4631af4f0639549f6a59.ListFiles();
                    break;
                default:
                    n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
                    break;
            }
        }
    }

    /// <summary>
    /// Reads the custom properties part into a new collection that replaces any earlier one.
    /// </summary>
    internal void AnotherAction(CV_LineSection properties)
    {
        properties.ColBegin = new QueryViewModel();
        n65c08eeb356d4631af4f0639549f6a59.Decorated();
        while (n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "Properties")
            {
                RunProcess(properties.ColBegin);
            }
            else
            {
                n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }
    }

    private void RunProcess(QueryViewModel customProperties)
    {
        if (n65c08eeb356d4631af4f0639549f6a59.IsEmptyElement)
        {
            n65c08eeb356d4631af4f0639549f6a59.CreateFrom();
            return;
        }
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return;
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            if (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector() == "property")
            {
                TestInsert(customProperties);
            }
            else
            {
                n65c08eeb356d4631af4f0639549f6a59.XmlAndJson();
            }
        }
    }

    /// <summary>
    /// All attributes are read before entering the content, since the reader leaves the start tag
    /// after CreateFrom. Each property holds one typed child; pid defaults to 0.
    /// </summary>
    private void TestInsert(QueryViewModel customProperties)
    {
        string name = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("name");
        string fmtid = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("fmtid");
        int pid = n65c08eeb356d4631af4f0639549f6a59.Remember("pid", 0);
        string linkTarget = n65c08eeb356d4631af4f0639549f6a59.GetAttribute("linkTarget");
        string stopToken = n65c08eeb356d4631af4f0639549f6a59.PopToken();
        if (!n65c08eeb356d4631af4f0639549f6a59.CreateFrom())
        {
            return;
        }
        while (!n65c08eeb356d4631af4f0639549f6a59.UpdateTab(stopToken))
        {
            switch (n65c08eeb356d4631af4f0639549f6a59.OpenIdSelector())
            {
                // Both the strict and the transitional namespaces of each variant type are
                // accepted, so files of either flavour map to the same property type.
                case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:i4":
                case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:i4":
                    customProperties.FindAs(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.Long, n65c08eeb356d4631af4f0639549f6a59.ListFiles());
                    break;
                case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:r8":
                case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:r8":
                    customProperties.FindAs(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.Double, n65c08eeb356d4631af4f0639549f6a59.ListFiles());
                    break;
                case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:bool":
                case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:bool":
                    customProperties.FindAs(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.Boolean, n65c08eeb356d4631af4f0639549f6a59.ListFiles());
                    break;
                case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:filetime":
                case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:filetime":
                    customProperties.FindAs(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.DateTime, n65c08eeb356d4631af4f0639549f6a59.ListFiles());
                    break;
                case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:lpwstr":
                case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:lpwstr":
                    customProperties.FindAs(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.String, n65c08eeb356d4631af4f0639549f6a59.ListFiles());
                    break;
                case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:blob":
                case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:blob":
                    customProperties.FindAs(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.Blob, n65c08eeb356d4631af4f0639549f6a59.ListFiles());
                    break;
                default:
                    {
                        // Types not listed above are kept as Unknown together with the element
                        // name, so they are not lost.
                        string primitiveType = n65c08eeb356d4631af4f0639549f6a59.DeleteMin();
                        customProperties.InsertComments(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.Unknown, n65c08eeb356d4631af4f0639549f6a59.ListFiles(), primitiveType);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Loads every embedded part listed for NormalPosition into the target; with none listed
    /// nothing is added beyond the reset at the start.
    /// </summary>
    internal void NewDictionary(TCustomXmlPartList target)
    {
        target.ResumeTrigger();
        n65c08eeb356d4631af4f0639549f6a59.AskToCancel(out var _, out var _);
        System.Collections.Generic.List<string> names = n65c08eeb356d4631af4f0639549f6a59.TestAddressOf(o40aaaec544214c338c7c1fe572f506dc.NormalPosition);
        if (names == null)
        {
            return;
        }
        foreach (string name in names)
        {
            byte[] data = n65c08eeb356d4631af4f0639549f6a59.AsWrite(name, out var fullName);
            TCustomXmlPartData order = target.IsNotHidden(new TCustomXmlPartData(name, data));
            // Each part is marked as read once its data is taken.
            n65c08eeb356d4631af4f0639549f6a59.ReadInto(name, null);
            BeginCreate(order);
        }
    }
}
