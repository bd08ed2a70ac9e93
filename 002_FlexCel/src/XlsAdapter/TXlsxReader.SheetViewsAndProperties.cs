/*
 * Reads worksheet XML elements from an xlsx package into a TSheet: format defaults for column
 * width and row height, sheet properties, sheet protection, sheet views with panes and selections,
 * and table parts. Every method reads attributes through the shared reader, writes them into the
 * sheet or view, and then moves the reader past the element. Methods for elements with children
 * share one loop shape: an empty element just calls CreateFrom; otherwise PopToken keeps the tag
 * name and CreateFrom steps inside. Children are then dispatched on OpenIdSelector until UpdateTab
 * reports that element's end. Cell addresses in the XML are 1-based and are stored 0-based.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing;
using System.Linq.Expressions;
using System.Linq;
using System.Runtime.CompilerServices;



namespace FlexCel.XlsAdapter;

internal partial class TXlsxReader:InstanceProxy
{

    #region RowsUsed
    ///     
    /// Loads the data from xlsx into the worksheet.
    /// 
    private void IsVoid(TSheet e)
    {
        // A fresh default row record is created here so that its flags can be packed into it at
        // the end of the method.
        e.DefaultUser.Owner = new TDefaultRowHeightRecord();
        //Font size and width.
        double baseColWidth = reader.ApplyCondition("baseColWidth", 8);
        // A zero or negative baseColWidth falls back to the same default of 8 that is used when
        // the attribute is missing.
        if(baseColWidth <= 0) baseColWidth = 8; 
        // Scales a width in characters into 1/256 units.
        const int columnWith = 256;
        //Width in pixels (*256)
        double font0pix = ExcelMetrics.GetFont0Width(xls, true);

        // This computed width in characters is only the fallback for when defaultColWidth is
        // absent.
        double fontBasedDefaultWidthPixel = BeforeTest(font0pix, baseColWidth); 
        // The checked cast throws instead of wrapping if the scaled width does not fit in an int.
        e.LocalId.kcef4ab8ac3204998808c4b4b1d294927 = checked((int) (reader.ApplyCondition("defaultColWidth", fontBasedDefaultWidthPixel) * columnWith)); 

        //row height
        int defaultRowContribution = reader.HasAttribute("defaultRowHeight")?15: ExcelMetrics.IsGroupingKey(xls.GetDefaultFont);
        // Row heights are stored in twentieths of a point, so a 15-point row becomes 300.
        const int defaultRowHeight = 20;
        e.k420c358e9685490bbd7ca81de9587f01 = checked((int)(reader.ApplyCondition("defaultRowHeight", defaultRowContribution) * defaultRowHeight));

        // The four attributes are packed in this order, so their flag positions depend on the
        // array order.
        e.DefaultUser.Owner.ie56bc02883d74aafb5824d02569401a5 = FlexCel.Core.ByteArrayConverter.PackFlags(new bool[] { reader.CanHandleType("customHeight", false),
            reader.CanHandleType("zeroHeight", false), reader.CanHandleType("thickTop", false), reader.CanHandleType("thickBottom", false) });


        //ignore attribute "outlineLevelCol"
        reader.AsJEnumerable();
    }
 
    /// 
    /// Default width in chars.
    /// 
    /// 
    /// Width in pixel with *256
    /// 
    private static double BeforeTest(double nSF0, double cBASE_COL_WIDTH)
    {
        // Rounds the font width up to a multiple of 16, expressed in eighths; for nSF0 = 7 this
        // gives 8 * (0 + 1) = 8.
        double nMaxDigitWidth = 8 * (Math.Truncate((nSF0 + 3) / 16) + 1); //Max digit width in SF0, in 1/8 pixel.

        // The factor cBASE_COL_WIDTH % 8 makes the padding zero whenever the base width is a
        // multiple of 8, as with the default of 8.
        double nPaddingPixel = (4 - (nSF0 + 4) % 8) * (cBASE_COL_WIDTH % 8);

        const double precision = 256;

        //Padding
        double dX = 10 + (Math.Truncate((nSF0 - 1) / 4) * 2); //Padding.
        // For nSF0 = 7, dX = 10 + 1 * 2 = 12 and dMinX = 5.
        double dMinX = dX - 7; //This was calculated with trial and error. With a really narrow font (like tiny for segoe UI), the power formula fails, but this seems to work.
        
        // With nSF0 = 7 and a base width of 8, nDPS = 8 + 0 = 8, which already lies between 5 and
        // 12, so neither loop below changes it.
        double nDPS = nMaxDigitWidth + nPaddingPixel; //DPS= Default pixel size if cell size is 8

        // These two loops move nDPS in steps of 8 until it is no longer below dMinX and no longer
        // above dX.
        while (nDPS < dMinX)
        {
            nDPS += 8;
        }

        while (nDPS > dX)
        {
            nDPS -= 8;
        }

        // Truncates to a multiple of 1/256; for nSF0 = 7, base 8 and nDPS = 8, this is (56 + 8) /
        // 7 = 9.142857, giving 2340 / 256 = 9.140625 characters.
        return Math.Truncate((cBASE_COL_WIDTH * nSF0 + nDPS) / nSF0 * precision)/precision;
    }


    /// <summary>
    /// Reads the sheetPr element: its sync, transition, publish, code name and filter attributes
    /// first, then its tabColor, outlinePr and pageSetUpPr children.
    /// </summary>
    private void FormatSpeed(TSheet e1)
    {
        //<sheet Pr> 11.2.1.82 pg 2333
        string syncRef = reader.GetAttribute("syncRef");
        if (!string.IsNullOrEmpty(syncRef))
        {
            TCellAddress a = new TCellAddress(syncRef);
            // syncRef is 1-based, so a reference to A1 becomes row 0, column 0.
            e1.DefaultUser.ReplyIndex = checked(new TimerType(a.Row - 1, a.Col - 1));
        }
        e1.DefaultUser.MachineKeyImpl.Unidentified = reader.CanHandleType("syncHorizontal", false);
        e1.DefaultUser.MachineKeyImpl.StringInequal = reader.CanHandleType("syncVertical", false);
        e1.DefaultUser.MachineKeyImpl.FailedCount = reader.CanHandleType("transitionEntry", false);
        e1.DefaultUser.MachineKeyImpl.MouseHovering = reader.CanHandleType("transitionEvaluation", false);
        if (!reader.CanHandleType("published", true))
        {
            // The holder object is created only when needed, with an automatic color, so the sheet
            // keeps a null holder unless some attribute here or in TestSetCreator must be stored
            // in it.
            if (e1.XmlOpenTag == null) e1.XmlOpenTag = new ParseMaster(TExcelColor.Automatic);
            e1.XmlOpenTag.IsDependency = true;
        }

        if (!reader.CanHandleType("enableFormatConditionsCalculation", true))
        {
            if (e1.XmlOpenTag == null) e1.XmlOpenTag = new ParseMaster(TExcelColor.Automatic);
            e1.XmlOpenTag.Figures = false;

        }

        // codeName may be missing, and its value is passed to ArglistCall as it is.
        e1.ArglistCall(reader.GetAttribute("codeName"), false);
        e1.Cres3.LastTop = reader.CanHandleType("filterMode", false);

        // An empty sheetPr has no children, so the reader only needs to move past it.
        if (reader.IsEmptyElement) reader.CreateFrom();
        else
        {
            string tagName = reader.PopToken();
            // If the reader cannot step inside the element, the children are not read.
            if (!reader.CreateFrom()) return; 

            while (!reader.UpdateTab(tagName)) //While not end of this section of the file.
            {
                switch (reader.OpenIdSelector())
                {
                    case "tabColor":
                        TestSetCreator(e1);
                        break;

                    case "outlinePr":
                        FindInContext(e1);
                        break;

                    case "pageSetUpPr":
                        SyncDownBase(e1);
                        break;

                    default: 
                        //PhoneticPr, extList. Ignore.
                        reader.XmlAndJson();
                        break;
                }

            }
        }
    }

    ///     
    /// Imports the tabColor element into the worksheet.Pr
    /// 
    private void TestSetCreator(TSheet pr)
    {
        //<tabColor tint="0.59999389629810485" rgb="FFFF00FF"/>
        if (pr.XmlOpenTag == null) pr.XmlOpenTag = new ParseMaster(TExcelColor.Automatic);
        pr.XmlOpenTag.UsingVariable = TXlsxColorElement.StoreJob(reader, TAutomaticColor.None); //If we don't detectr rgb, it is a theme color => TAutomaticColor.None, even if all attributes are missing.

        // Moves the reader past the tabColor element after its attributes have been read.
        reader.AsJEnumerable(); 
    }

    ///     
    /// Reads the page setup properties
    /// 
    private void SyncDownBase(TSheet pr)
    {
        //<Pr><pageSetUpPr autoPageBreaks="0" fitToPage="1"/></Pr> <- Imports into worksheet.Pr.autoBreaks and fitTopage

        pr.DefaultUser.MachineKeyImpl.NoEmailContent = reader.CanHandleType("autoPageBreaks", true);
        // autoPageBreaks defaults to true and fitToPage defaults to false when they are missing.
        pr.DefaultUser.MachineKeyImpl.MAKEREF = reader.CanHandleType("fitToPage", false);
        reader.AsJEnumerable();
    }

    ///     
    /// Imports the options of grouping into the worksheet.Pr.
    /// 
    private void FindInContext(TSheet pr)
    {
        // applyStyles defaults to false, and the other three attributes default to true when
        // missing.
        pr.DefaultUser.MachineKeyImpl.TestDupEmail = reader.CanHandleType("applyStyles", false);
        pr.DefaultUser.MachineKeyImpl.GlowEffect = reader.CanHandleType("summaryBelow", true);
        pr.DefaultUser.MachineKeyImpl.CurBufPages = reader.CanHandleType("summaryRight", true);
        pr.DefaultUser.MachineKeyImpl.TestScopes = reader.CanHandleType("showOutlineSymbols", true);
        reader.AsJEnumerable();
    }

    ///     
    /// Imports the sheetProtection into activeSheet.Options.
    /// 
    private void TestMod(TSheet pr)
    {
        // The options are collected into this object and handed to the sheet in one call by
        // WarnException after all attributes are read.
        TSheetProtectionOptions p = new TSheetProtectionOptions();
        int n3hash = 0;
        // Any exception while reading the numeric password, including a value too large for the
        // checked int cast, is swallowed and leaves n3hash at 0.
        try
        {
            n3hash = checked((int)reader.AddVariable("password", 0L));
        }
        catch (Exception) {}

        // A nonzero numeric hash takes priority, and the hashValue/salt/spinCount form is read
        // only when that hash is zero or missing.
        if (n3hash != 0)
        {
            pr.AllToDoItems.AlreadyUsed = new LookupTable(n3hash);
        }
        else
        {
            string hashValue = reader.GetAttribute("hashValue");
            // With neither a numeric hash nor a hashValue, no password object is set on the sheet.
            if (!string.IsNullOrEmpty(hashValue))
            {
                string algorithmName = reader.GetAttribute("algorithmName");
                string saltValue = reader.GetAttribute("saltValue");
                int spinCount = reader.Remember("spinCount", 0);

                LookupTable pwd = new LookupTable(algorithmName, hashValue, saltValue, spinCount);
                pr.AllToDoItems.AlreadyUsed = pwd;
            }
        }
        // The first three flags copy their attributes as they are, while the ones below are
        // inverted, so a missing formatCells (default true) gives CellFormatting = false.
        p.Contents = reader.CanHandleType("sheet", false);
        p.Objects = reader.CanHandleType("objects", false);
        p.Scenarios = reader.CanHandleType("scenarios", false);
        p.CellFormatting = !reader.CanHandleType("formatCells", true);
        p.ColumnFormatting = !reader.CanHandleType("formatColumns", true);
        p.RowFormatting = !reader.CanHandleType("formatRows", true);
        p.InsertColumns = !reader.CanHandleType("insertColumns", true);
        p.InsertRows = !reader.CanHandleType("insertRows", true);
        p.InsertHyperlinks = !reader.CanHandleType("insertHyperlinks", true);
        p.DeleteColumns = !reader.CanHandleType("deleteColumns", true);
        p.DeleteRows = !reader.CanHandleType("deleteRows", true);
        p.SelectLockedCells = !reader.CanHandleType("selectLockedCells", false);
        p.SortCellRange = !reader.CanHandleType("sort", true);
        p.EditAutoFilters = !reader.CanHandleType("autoFilter", true);
        p.EditPivotTables = !reader.CanHandleType("pivotTables", true);
        p.SelectUnlockedCells = !reader.CanHandleType("selectUnlockedCells", false);

        pr.WarnException(p);
        reader.AsJEnumerable();
    }

    #endregion

    #region Views
    ///     
    /// Imports the sheetViews into the worksheet.Views.
    /// 
    private void StarRegister2(TSheet p)
    { 
        // Reads sheetViews: each sheetView child becomes a new TSheetWindowView, and any other
        // child is kept as raw XML on the sheet.
        if (reader.IsEmptyElement) reader.CreateFrom();
        else
        {
            string s = reader.PopToken();
            if (!reader.CreateFrom()) return;

            // selectionId is overwritten by each sheetView, and each view is registered with its
            // own workbookViewId.
            int selectionId = 0; 
            while (!reader.UpdateTab(s))
            {
                switch (reader.OpenIdSelector())
                {
                    case "sheetView": TSheetWindowView v = new TSheetWindowView();
                        GetToolbar(v, out selectionId);
                        p.RemoveLink(v, selectionId); break;
                    default: 
                        // Unknown children are preserved as TKeptXmlElement instead of being
                        // dropped.
                        p.a23f72c4729144a6daa6b79f20e7bbc01.CreateForLine(new TKeptXmlElement(reader));
                        break;
                }

            }
        }

    }

    ///     
    /// Reads a sheetView element.
    /// 
    /// The view to be populated.
    /// Id of the workbook view.
    private void GetToolbar(TSheetWindowView p, out int selectionId)
    { 
        // Each view gets a new window record, whose display flags and zoom values are filled from
        // the sheetView attributes.
        p.NicknameRow = new TWindow2Record(false);
        // colorId defaults to 64 when the attribute is missing.
        p.NicknameRow.Sentiment(TExcelColor.IsCoreTable(reader.Remember("colorId", 64)));

        // Flags are placed by their array position: positions 3, 8 and 10 are always false, and
        // the last one is true only when view is "pageBreakPreview".
        p.NicknameRow.i900a57202b914730b0724cba36793ec6 = FlexCel.Core.ByteArrayConverter.PackFlags(new bool[] { reader.CanHandleType("showFormulas", false), //0
            reader.CanHandleType("showGridLines", true),
            reader.CanHandleType("showRowColHeaders", true),
            false,
            reader.CanHandleType("showZeros", true),
            reader.CanHandleType("defaultGridColor", true),
            reader.CanHandleType("rightToLeft", false),
            reader.CanHandleType("showOutlineSymbols", true),
            false,
            reader.CanHandleType("tabSelected", false), //9         
            false, //auto_outline
            reader.GetAttribute("view") =="pageBreakPreview"
        });


        // A missing topLeftCell leaves the record's top row and left column unset.
        TCellAddress topLeft = reader.CtorCountZero("topLeftCell");
        if (topLeft != null)
        {
            p.NicknameRow.ReadDeferred = checked(topLeft.Row - 1);
            p.NicknameRow.InvalidMillis = checked(topLeft.Col - 1);
        }

        selectionId = reader.Remember("workbookViewId", 0);

        // showWhiteSpace is inverted before it is passed, and the second argument is true only
        // when view is "pageLayout".
        p.Inclock = new FadeInFunction(reader.Remember("zoomScalePageLayoutView", 0), reader.GetAttribute("view") == "pageLayout" , reader.CanHandleType("showRuler", true), !reader.CanHandleType("showWhiteSpace", true));
        // Zoom is set only when zoomScale is present, so a missing attribute leaves Alias
        // untouched instead of forcing 100.
        if (reader.GetAttribute("zoomScale") != null) p.Alias = new TZoomFraction(reader.Remember("zoomScale", 100)); //Attribute default = 100 = %. 
        p.eddb4b9345c27481e80d3e54b2f2cbaf9 =  reader.CanHandleType("zoomToFit", false);
        p.NicknameRow.Compact =  reader.Remember("zoomScaleNormal", 0);
        p.NicknameRow.HttpUserAgent = reader.Remember("zoomScaleSheetLayoutView", 0);

        if (reader.IsEmptyElement) reader.CreateFrom();
        else
        {    
            string tagName = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(tagName)) //While not end of this section of the file.
            {
                switch (reader.OpenIdSelector())
                {
                    case "pane": EmitMoveNext(p); break;

                    case "selection": OffsetToString(p); break;

                    //Ignore attributes <pivotSelection>: pane,showHeader,label,axis,field,type,dataOnly,extLst, <pivotSelection>
                    case "pivotSelection": ReadElemValue(p); break;

                    // Children other than pane, selection and pivotSelection are kept as raw XML
                    // on the view.
                    default:  p.CreateForLine(new TKeptXmlElement(reader)); break;
                }
            }
        }
    }

    ///     
    /// Reads the pane element of a sheet view.
    /// 
    private void EmitMoveNext(TSheetWindowView p)
    { 
        // Every pane element replaces the view's pane object with a new one.
        p.StatIndex = new AdalConfig();
        // Split values are read as doubles and truncated by the cast, and the checked cast throws
        // if a value is beyond the int range.
        p.StatIndex.DisplayOrder = checked((int)reader.ApplyCondition("xSplit", 0d));
        p.StatIndex.FlushLocker = checked((int)reader.ApplyCondition("ySplit", 0d));

        TCellAddress topLeft = reader.CtorCountZero("topLeftCell");
        if (topLeft != null)
        {
            p.StatIndex.DeleteToDo = checked(topLeft.Row - 1);
            p.StatIndex.MongoDefault = checked(topLeft.Col - 1);
        }
        // A missing or unknown activePane maps to UpperLeft through GetByLocalName.
        p.StatIndex.ContentBox = (int) GetByLocalName(reader.GetAttribute("activePane"));

        // frozen sets both record flags, frozenSplit sets only the first one, and split or any
        // other value sets neither.
        switch (reader.GetAttribute("state"))
        {
            case "frozen": 
                p.NicknameRow.k0d6ef44b18094e72b3c19b1fed0f51eb = true;
                p.NicknameRow.lfbbb8ca66da24983bda10912481f57eb = true;
                break;
            case "frozenSplit": 
                p.NicknameRow.k0d6ef44b18094e72b3c19b1fed0f51eb = true; 
                break;
            case "split":
                break;
            default:
                //We will assume this is a split sheet.
                break;
        }
        reader.AsJEnumerable();
    }

    ///     
    /// Imports the selection element into the various worsheet.Views.Selections.
    /// 
    private void OffsetToString(TSheetWindowView p)
    { 
        // The selection list is created once per view, and every selection element of that view is
        // added to the same list.
        if (p.OriginalColor == null) p.OriginalColor = new TPaneSelectionList();

        // -1 for the row and column marks a selection with no activeCell attribute.
        int cellRow = -1;
        int cellCol = -1;
        TCellAddress activeCell = reader.CtorCountZero("activeCell");
        if (activeCell != null)
        {
            cellRow = checked(activeCell.Row - 1);
            cellCol = checked(activeCell.Col - 1);
        }

        // Passes the pane position, the sqref ranges, the 0-based active cell and activeCellId
        // (default 0) into the list.
        p.OriginalColor.TestArbiters(GetByLocalName(reader.GetAttribute("pane")), reader.SetLeasedState("sqref", false), cellRow, cellCol, reader.Remember("activeCellId", 0));

        reader.AsJEnumerable(); 
    }

    /// <summary>
    /// Maps the pane names to positions, and null or any unrecognized name gives UpperLeft.
    /// </summary>
    private TPanePosition GetByLocalName(string s)
    {
        switch (s)
        {
            case "bottomRight": return TPanePosition.LowerRight;
            case "topRight": return TPanePosition.UpperRight;
            case "bottomLeft": return TPanePosition.LowerLeft;
            default: return TPanePosition.UpperLeft;
        }
    }


    /// <summary>
    /// pivotSelection is skipped completely, so nothing from it is stored on the view.
    /// </summary>
    private void ReadElemValue(TSheetWindowView p)
    {
        //ignore attributes <pivotSelection>: pane,showHeader,label,axis,field,type,dataOnly,extLst,
        reader.XmlAndJson();
    }

    #endregion

    #region Tables
    /// <summary>
    /// Skips the whole element without storing anything on the sheet.
    /// </summary>
    private void OnMouseUp(TSheet p)
    {
        //All attributes are ignored.
        reader.XmlAndJson();
    }

    /// <summary>
    /// Skips the element together with its content, storing nothing.
    /// </summary>
    private void AssignValue(TSheet p)
    {
        //All attributes ignored, but we still need to parse inside.
        reader.XmlAndJson();
    }
    #endregion

    #region Parts
    /// <summary>
    /// For each tablePart, the reader is pointed at the part given by the relationship id;
    /// InitSkills reads its tables, and DoAsPostAsync is called before the tablePart element is
    /// finished.
    /// </summary>
    private void GetLeaseId(TSheet p, int ownerTab)
    {
        if (reader.IsEmptyElement) reader.CreateFrom();
        else
        {
            string s = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(s))
            {
                switch (reader.OpenIdSelector())
                {
                    case "tablePart":
                        string rId = reader.GetNextElement("id");
                        reader.OneWayBind(rId, queryClause.Tablename, false);
                        // The tables read here are added to the sheet's InvalidRequest collection
                        // and registered with the sheet's XmlnsNamespace object.
                        InitSkills(p.InvalidRequest, p.OpenId11.XmlnsNamespace, ownerTab, p.IsControl);
                        reader.DoAsPostAsync();
                        reader.AsJEnumerable();
                        break;

                    default: reader.XmlAndJson(); break;
                }

            }
        }
    }

    /// 
    ///     
    /// Adds tables into sheet.
    /// 
    private void InitSkills(Service1 sheet, ErrorDialog names, int ownerTab, Guid owner)
    {
        // Reads the table part: each "table" element is built by CtorBlank and appended to the
        // sheet, and any other element is skipped.
        while (reader.CreateFrom())
        {
            if (reader.OpenIdSelector() == "table")
            {

                sheet.CanAccess(CtorBlank(ownerTab, owner));
                // Registers the table that was just appended, found at count - 1, so after the
                // first table the index is 0.
                names.OneInZeroOut(sheet[checked(sheet.v7f59a32aae4446cd9b1ba96dfa25bac2-1)], null);
            }
            else reader.XmlAndJson();
        }
    }

    
    /// <summary>
    /// Builds a table by reading its main data with GetEndPoint and then its extra value through
    /// ShouldCheckMap.
    /// </summary>
    private TTable CtorBlank(int ownerTab, Guid tableGuid)
    {
        TTable t = new TTable();

        GetEndPoint(t, ownerTab, tableGuid);
        ShouldCheckMap(t);
        return t;
    }
    
    /// <summary>
    /// Sets the table's value only when the reader returns exactly one string, and leaves it unset
    /// on null, empty or multiple results.
    /// </summary>
    private void ShouldCheckMap(TTable t)
    {
        List<string> tmpVals = reader.TestAddressOf(queryClause.BlobsElement);
        if (tmpVals == null || tmpVals.Count != 1) return;
        t.l21c7aab91a9b43dfab78bab0c4a707bd = ProcessWrites(tmpVals[0]);
    }

    
    #endregion

}
