/*
 * Reads the external-link and document-property parts of an xlsx package with one shared pull
 * reader. Each element reader follows the same pattern. An empty element is stepped past.
 * Otherwise a stop token is taken, and child elements are dispatched by name until UpdateTab
 * reports that token; unknown children go to XmlAndJson. External links come back as
 * TSupBookRecord objects for outside workbooks, OLE links and DDE links, and cached sheet data is
 * read down through sheetDataSet, sheetData, row and cell to typed cell values. Core, extended and
 * custom properties fill the sub-objects of a CV_LineSection, and custom XML parts go into a
 * TCustomXmlPartList.
 */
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
        // The relationship id is read while the reader is still on the externalBook start tag,
        // before CreateFrom moves into the children; ShortenName turns it into the path of the
        // linked workbook.
        string id = reader.GetNextElement("id");
        TSupBookRecord info = TSupBookRecord.Equals2(ShortenName(id), "");
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return info;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return info;
        }
        // Children are dispatched by name until UpdateTab reports the stop token taken above; any
        // child other than the three handled ones is handed to XmlAndJson so the loop keeps
        // advancing.
        while (!reader.UpdateTab(stopToken))
        {
            switch (reader.OpenIdSelector())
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
                    reader.XmlAndJson();
                    break;
            }
        }
        return info;
    }

    private string ShortenName(string relationshipId)
    {
        string text = reader.TransSt(relationshipId);
        if (text.StartsWith("file:///", StringComparison.Ordinal))
        {
            text = text.Substring("file:///".Length);
        }
        return Uri.UnescapeDataString(text);
    }

    /// <summary>
    /// Adds one entry to the info per definedName child, built from its sheetId and name
    /// attributes; other children are passed to XmlAndJson.
    /// </summary>
    private void OnDragEnter(TSupBookRecord info)
    {
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return;
        }
        while (!reader.UpdateTab(stopToken))
        {
            if (reader.OpenIdSelector() == "definedName")
            {
                // The sheetId from the file is shifted up by one before it is stored with the
                // name: sheetId 0 gives 1, and a missing sheetId gives the default -1 plus one,
                // which is 0. The checked block makes a sheetId of int.MaxValue throw
                // OverflowException instead of wrapping to a negative number.
                info.GetBounds(ObjectData.DoesNotInherit(checked(reader.Remember("sheetId", -1) + 1), reader.GetAttribute("name")));
                reader.AsJEnumerable();
            }
            else
            {
                reader.XmlAndJson();
            }
        }
    }

    /// <summary>
    /// Walks the cached sheetDataSet and hands each sheetData child to GetScriptSite, passing
    /// dates1904 along so date cells convert in the workbook's date system.
    /// </summary>
    private void SwitchMode4(TSupBookRecord info, bool dates1904)
    {
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return;
        }
        while (!reader.UpdateTab(stopToken))
        {
            if (reader.OpenIdSelector() == "sheetData")
            {
                GetScriptSite(info, dates1904);
            }
            else
            {
                reader.XmlAndJson();
            }
        }
    }

    /// <summary>
    /// Reads one cached sheet: its sheetId selects the fragment from the info, and each row child
    /// is read into that fragment by ToTuplePairs.
    /// </summary>
    private void GetScriptSite(TSupBookRecord info, bool dates1904)
    {
        // A missing sheetId reads as -1. When CreateMatch gives no fragment for the sheet, the
        // sheetData element goes to ClearSelection instead of being walked, and none of its rows
        // are stored.
        int sheetId = reader.Remember("sheetId", -1);
        FragmentData fragmentData = info.CreateMatch(sheetId);
        if (fragmentData == null)
        {
            reader.ClearSelection();
            return;
        }
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return;
        }
        while (!reader.UpdateTab(stopToken))
        {
            if (reader.OpenIdSelector() == "row")
            {
                ToTuplePairs(fragmentData, dates1904);
                continue;
            }
            reader.XmlAndJson();
        }
    }

    /// <summary>
    /// Reads one cached row and passes each cell child, with the row index and a running column, to
    /// HandleGrouping.
    /// </summary>
    private void ToTuplePairs(FragmentData fragmentData, bool dates1904)
    {
        // Row numbers in the file count from 1: r="5" gives row 4, and a missing r gives the
        // default 0 minus one, which is -1.
        int row = checked(reader.Remember("r", 0) - 1);
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return;
        }
        // The column starts at -1 so that a first cell with no r attribute lands in column 0; it
        // is passed by ref so each cell's column carries over to the next cell of the row.
        int col = -1;
        while (!reader.UpdateTab(stopToken))
        {
            if (reader.OpenIdSelector() == "cell")
            {
                HandleGrouping(fragmentData, row, ref col, dates1904);
                continue;
            }
            reader.XmlAndJson();
        }
    }

    /// <summary>
    /// Works out the column of one cached cell and stores each of its v values into the fragment at
    /// (row, col). With an r attribute the column is the out value of TCellAddress.ClearCache minus
    /// one; without one the previous column is advanced by one. For example, after a cell placed at
    /// column 2, cells with no r go to columns 3, 4 and so on.
    /// </summary>
    private void HandleGrouping(FragmentData fragmentData, int row, ref int col, bool dates1904)
    {
        string cellRef = reader.GetAttribute("r");
        if (cellRef != null && cellRef.Trim().Length > 0)
        {
            // A negative result from ClearCache raises ErrInvalidRef with the reference text, so
            // the load stops at that cell.
            if (TCellAddress.ClearCache(cellRef, 0, true, out col) < 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidRef, cellRef);
            }
            col = checked(col - 1);
        }
        else
        {
            col = checked(col + 1);
        }
        string cellType = reader.GetAttribute("t");
        // Unlike the sibling readers, the stop token is taken before the empty check here, and a
        // failed CreateFrom after a non-empty cell start raises ErrExcelInvalid instead of
        // returning.
        string stopToken = reader.PopToken();
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return;
        }
        if (!reader.CreateFrom())
        {
            XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
        }
        while (!reader.UpdateTab(stopToken))
        {
            // Only v children are converted, using the t attribute read from the cell start tag;
            // every other child goes to ClearSelection. Several v children would each be passed to
            // HandleRenamed with the same row and col.
            if (reader.ReadEntryPoint() == "v")
            {
                TCellValueRecord d = StateUpdated(reader.ListFiles(), cellType, dates1904);
                fragmentData.HandleRenamed(row, col, d);
                continue;
            }
            reader.ClearSelection();
        }
    }

    /// <summary>
    /// Converts the text of a cached v element into a cell value record chosen by the t attribute.
    /// No t means a number; b, e, d and n pick boolean, error, date and number handling; str gives
    /// a string record; any other type gives null. Each number goes through
    /// MapEnumerator.VisitKeywords, which decides between a MapEnumerator and a MethodExpr record
    /// for the same double.
    /// </summary>
    private static TCellValueRecord StateUpdated(string value, string cellType, bool dates1904)
    {
        // A null or empty value yields the TEmptyCell.OldToNew record for every type except
        // inlineStr, which continues to the type checks below.
        if (string.IsNullOrEmpty(value) && cellType != "inlineStr")
        {
            return TEmptyCell.OldToNew;
        }
        if (cellType == null)
        {
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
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
                    // The error text is looked up through TFormulaMessages.LookupPrefix and the
                    // result is cast to TFlxFormulaErrorValue; booleans and errors both end up in
                    // a MyBinaryWriter record.
                    return new MyBinaryWriter((TFlxFormulaErrorValue)(int)TFormulaMessages.LookupPrefix(value, true));
                case 'd':
                    {
                        // A d value is parsed with the invariant culture and turned into a serial
                        // number in the date system chosen by dates1904, then stored exactly as an
                        // n value would be.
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
                default:
                    return null;
            }
        }
        // str values keep their text unchanged in a RegExNode.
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

    /// <summary>
    /// Collects the val attribute of each sheetName child in document order and hands the list to
    /// the info once the element ends. An empty sheetNames element returns before ToEnumerables is
    /// called, while a non-empty one with no sheetName children passes an empty list.
    /// </summary>
    private void Symmetric(TSupBookRecord info)
    {
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return;
        }
        System.Collections.Generic.List<string> sheetNames = new System.Collections.Generic.List<string>();
        while (!reader.UpdateTab(stopToken))
        {
            if (reader.OpenIdSelector() == "sheetName")
            {
                sheetNames.Add(reader.GetAttribute("val"));
                reader.AsJEnumerable();
            }
            else
            {
                reader.XmlAndJson();
            }
        }
        info.ToEnumerables(sheetNames);
    }

    /// <summary>
    /// Reads an OLE link: the progId attribute and the resolved link target build the info, and
    /// each oleItem found under oleItems is added to it.
    /// </summary>
    private TSupBookRecord ClearLog()
    {
        string id = reader.GetNextElement("id");
        TSupBookRecord info = TSupBookRecord.TestBsonArray(reader.GetAttribute("progId"), ShortenName(id));
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return info;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return info;
        }
        while (!reader.UpdateTab(stopToken))
        {
            if (reader.OpenIdSelector() == "oleItems")
            {
                MissingJson(info);
            }
            else
            {
                reader.XmlAndJson();
            }
        }
        return info;
    }

    /// <summary>
    /// Adds one item per oleItem child, built from its name and the icon, advise and preferPic
    /// flags read through CanHandleType.
    /// </summary>
    private void MissingJson(TSupBookRecord info)
    {
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return;
        }
        while (!reader.UpdateTab(stopToken))
        {
            if (reader.OpenIdSelector() == "oleItem")
            {
                info.GetBounds(ObjectData.SelectToken(reader.GetAttribute("name"), reader.CanHandleType("icon", false), reader.CanHandleType("advise", false), reader.CanHandleType("preferPic", false)));
                reader.AsJEnumerable();
            }
            else
            {
                reader.XmlAndJson();
            }
        }
    }

    /// <summary>
    /// Reads a DDE link: the ddeService and ddeTopic attributes build the info directly, with no
    /// relationship lookup, and each ddeItem under ddeItems becomes one item on it.
    /// </summary>
    private TSupBookRecord GetSetting()
    {
        string ddeService = reader.GetAttribute("ddeService");
        string ddeTopic = reader.GetAttribute("ddeTopic");
        TSupBookRecord info = TSupBookRecord.TestBsonArray(ddeService, ddeTopic);
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return info;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return info;
        }
        while (!reader.UpdateTab(stopToken))
        {
            if (reader.OpenIdSelector() == "ddeItems")
            {
                ToExplicitArgs(info);
            }
            else
            {
                reader.XmlAndJson();
            }
        }
        return info;
    }

    private void ToExplicitArgs(TSupBookRecord info)
    {
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return;
        }
        while (!reader.UpdateTab(stopToken))
        {
            if (reader.OpenIdSelector() == "ddeItem")
            {
                info.GetBounds(ObjectData.AsTypes(reader.GetAttribute("name"), reader.CanHandleType("ole", false), reader.CanHandleType("advise", false), reader.CanHandleType("preferPic", false)));
                reader.ClearSelection();
            }
            else
            {
                reader.XmlAndJson();
            }
        }
    }

    /// <summary>
    /// Passes the theme record and flag unchanged to the helper's DeviceCodeADAL.
    /// </summary>
    internal override void GetStoryboard(TThemeRecord fieldList, bool flag)
    {
        helper.DeviceCodeADAL(fieldList, flag);
    }

    /// <summary>
    /// Fills the core properties. A new Indirection replaces any earlier one on properties.Floating
    /// before reading, so values from an earlier read do not carry over. Top-level elements are
    /// scanned while CreateFrom succeeds, and only coreProperties is read.
    /// </summary>
    internal void DelegateName(CV_LineSection properties)
    {
        properties.Floating = new Indirection();
        reader.SetFileSize();
        while (reader.CreateFrom())
        {
            if (reader.OpenIdSelector() == "coreProperties")
            {
                TextNode(properties.Floating);
            }
            else
            {
                reader.XmlAndJson();
            }
        }
    }

    private void TextNode(Indirection coreProperties)
    {
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return;
        }
        while (!reader.UpdateTab(stopToken))
        {
            switch (reader.OpenIdSelector())
            {
                // Title, subject, creator and description are matched with their Dublin Core
                // namespace, and created and modified with the Dublin Core terms namespace;
                // keywords, lastModifiedBy, lastPrinted, revision, version, category and
                // contentStatus are matched by bare name.
                case "http://purl.org/dc/elements/1.1/:title":
                    coreProperties.TcpEnvelope = reader.ListFiles();
                    break;
                case "http://purl.org/dc/elements/1.1/:subject":
                    coreProperties.OffParent = reader.ListFiles();
                    break;
                case "http://purl.org/dc/elements/1.1/:creator":
                    coreProperties.LeakDetector = reader.ListFiles();
                    break;
                case "keywords":
                    coreProperties.Synchronous = reader.ListFiles();
                    break;
                case "http://purl.org/dc/elements/1.1/:description":
                    coreProperties.CallCache = reader.ListFiles();
                    break;
                case "lastModifiedBy":
                    coreProperties.LastValueSent = reader.ListFiles();
                    break;
                case "lastPrinted":
                    // The three date fields go through ResolveTypeRef, so an empty or unreadable
                    // date leaves the property null instead of failing the load.
                    coreProperties.TheModel = ResolveTypeRef(reader.ListFiles());
                    break;
                case "http://purl.org/dc/terms/:created":
                    coreProperties.MarkLocalA = ResolveTypeRef(reader.ListFiles());
                    break;
                case "http://purl.org/dc/terms/:modified":
                    coreProperties.FnDo18 = ResolveTypeRef(reader.ListFiles());
                    break;
                case "revision":
                    coreProperties.UniqueChains = reader.ListFiles();
                    break;
                case "version":
                    coreProperties.LightResource = reader.ListFiles();
                    break;
                case "category":
                    coreProperties.UnlockedValue = reader.ListFiles();
                    break;
                case "contentStatus":
                    coreProperties.ResolveResults = reader.ListFiles();
                    break;
                default:
                    reader.XmlAndJson();
                    break;
            }
        }
    }

    /// <summary>
    /// Returns null for null, empty or unparseable text. Leading and trailing spaces are trimmed
    /// first, and DateTime.TryParse without a culture argument reads the text with the current
    /// culture.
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
    /// Reads the extended properties into a fresh XmlDocRenderer. Application is written into
    /// properties.Floating, so it is kept only if DelegateName has already set that object; when
    /// Floating is null the value is skipped.
    /// </summary>
    internal void TestNestedNor(CV_LineSection properties)
    {
        properties.FdFamily = new XmlDocRenderer();
        reader.ResetLastError();
        while (reader.CreateFrom())
        {
            if (reader.OpenIdSelector() == "Properties")
            {
                BindSetMember(properties.Floating, properties.FdFamily);
            }
            else
            {
                reader.XmlAndJson();
            }
        }
    }

    private void BindSetMember(Indirection coreProperties, XmlDocRenderer extendedProperties)
    {
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return;
        }
        while (!reader.UpdateTab(stopToken))
        {
            switch (reader.OpenIdSelector())
            {
                case "Manager":
                    extendedProperties.NiSource = reader.ListFiles();
                    break;
                case "Company":
                    extendedProperties.Queue = reader.ListFiles();
                    break;
                case "Template":
                    extendedProperties.EventMessage = reader.ListFiles();
                    break;
                case "HyperlinkBase":
                    extendedProperties.CapturedName = reader.ListFiles();
                    break;
                case "Application":
                    if (coreProperties == null)
                    {
                        break;
                    }
                    coreProperties.TokenList = reader.ListFiles();
                    break;
                default:
                    reader.XmlAndJson();
                    break;
            }
        }
    }

    /// <summary>
    /// Reads custom properties into a fresh QueryViewModel on properties.ColBegin, handing each
    /// property child of the Properties root to TestInsert.
    /// </summary>
    internal void AnotherAction(CV_LineSection properties)
    {
        properties.ColBegin = new QueryViewModel();
        reader.Decorated();
        while (reader.CreateFrom())
        {
            if (reader.OpenIdSelector() == "Properties")
            {
                RunProcess(properties.ColBegin);
            }
            else
            {
                reader.XmlAndJson();
            }
        }
    }

    private void RunProcess(QueryViewModel customProperties)
    {
        if (reader.IsEmptyElement)
        {
            reader.CreateFrom();
            return;
        }
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return;
        }
        while (!reader.UpdateTab(stopToken))
        {
            if (reader.OpenIdSelector() == "property")
            {
                TestInsert(customProperties);
            }
            else
            {
                reader.XmlAndJson();
            }
        }
    }

    /// <summary>
    /// The name, fmtid, pid and linkTarget attributes are read before CreateFrom moves into the
    /// children, because they sit on the property start tag; a missing pid reads as 0. Each child
    /// then records one value whose type comes from the child's element name.
    /// </summary>
    private void TestInsert(QueryViewModel customProperties)
    {
        string name = reader.GetAttribute("name");
        string fmtid = reader.GetAttribute("fmtid");
        int pid = reader.Remember("pid", 0);
        string linkTarget = reader.GetAttribute("linkTarget");
        string stopToken = reader.PopToken();
        if (!reader.CreateFrom())
        {
            return;
        }
        while (!reader.UpdateTab(stopToken))
        {
            switch (reader.OpenIdSelector())
            {
                // The variant types in both the strict (purl.oclc.org) and transitional
                // (schemas.openxmlformats.org) namespaces map to the same property type, so files
                // in either form load alike.
                case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:i4":
                case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:i4":
                    customProperties.FindAs(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.Long, reader.ListFiles());
                    break;
                case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:r8":
                case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:r8":
                    customProperties.FindAs(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.Double, reader.ListFiles());
                    break;
                case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:bool":
                case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:bool":
                    customProperties.FindAs(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.Boolean, reader.ListFiles());
                    break;
                case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:filetime":
                case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:filetime":
                    customProperties.FindAs(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.DateTime, reader.ListFiles());
                    break;
                case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:lpwstr":
                case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:lpwstr":
                    customProperties.FindAs(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.String, reader.ListFiles());
                    break;
                case "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes:blob":
                case "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes:blob":
                    customProperties.FindAs(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.Blob, reader.ListFiles());
                    break;
                // Any other variant element is stored with type Unknown through InsertComments,
                // and the string from DeleteMin is passed along as primitiveType.
                default:
                    {
                        string primitiveType = reader.DeleteMin();
                        customProperties.InsertComments(name, fmtid, pid, linkTarget, TDocumentCustomPropertyType.Unknown, reader.ListFiles(), primitiveType);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Loads custom XML parts. ResumeTrigger is called on the target first, and the part names come
    /// from TestAddressOf; a null name list returns at once. For each name, the bytes from AsWrite
    /// are wrapped in a TCustomXmlPartData and handed to IsNotHidden. ReadInto(name, null) is then
    /// called, and BeginCreate receives the entry that IsNotHidden returned.
    /// </summary>
    internal void NewDictionary(TCustomXmlPartList target)
    {
        target.ResumeTrigger();
        reader.AskToCancel(out var _, out var _);
        System.Collections.Generic.List<string> names = reader.TestAddressOf(queryClause.NormalPosition);
        if (names == null)
        {
            return;
        }
        foreach (string name in names)
        {
            byte[] data = reader.AsWrite(name, out var fullName);
            TCustomXmlPartData order = target.IsNotHidden(new TCustomXmlPartData(name, data));
            reader.ReadInto(name, null);
            BeginCreate(order);
        }
    }
}
