/*
 * Reads conditional-formatting XML from a worksheet reader into sheet objects, and also turns one
 * element's min/max, width, style and flag attributes into a packed record. ToBingAddress walks an
 * extension block under a temporarily replaced YubicoButton value and gives each
 * conditionalFormattings group to AddEvents, which calls ValidateDate for every
 * conditionalFormatting child. ValidateDate gathers rules from CheckBytes and registers them on
 * sheet.ResetContent. CheckBytes picks a helper by rule type (AddEventsRange, MakeJsonPost,
 * ToNative, SetCapped) to read nested children. Every reading method shares the `reader` cursor
 * and uses one loop shape: handle an empty element, take a token with PopToken, advance with
 * CreateFrom, loop until UpdateTab(token) is true, and pass unknown children to XmlAndJson.
 */
#nullable disable
using System;
using System.Linq;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    partial class TXlsxReader: InstanceProxy
    {
        /// <summary>
        /// Builds one MyAsyncTarget from the current element's attributes and hands it to
        /// sheet.LocalId.AnchorPoint2; min and max are 1-based in the XML and stored 0-based, so
        /// min=1,max=3 becomes 0..2.
        /// </summary>
        void Extend(TSheet sheet)
        {
            int min = reader.Remember("min", -1);
            // A missing min or max reads as -1, and zero is also rejected, so the element is
            // dropped without touching the sheet unless both are at least 1.
            if (min <= 0) return;
            int max = reader.Remember("max", -1);
            if (max <= 0) return;

            // Flags word: PackFlags packs the four booleans, outlineLevel is masked to 0..7 and
            // moved to bits 8-10 (outlineLevel 3 gives 768, 9 is masked to 1 and gives 256), and
            // collapsed adds 4096; customWidth counts only when a width attribute is actually
            // present.
            sheet.LocalId.AnchorPoint2(new MyAsyncTarget(min - 1, max - 1,
                InsertAfter(reader.ApplyCondition("width", 8.43)),
                reader.Remember("style", 0),
                (FlexCel.Core.ByteArrayConverter.PackFlags
                    (
                        new[] {
                            reader.CanHandleType("hidden", false),
                            reader.CanHandleType("customWidth", false) && reader.HasAttribute("width"),
                            reader.CanHandleType("bestFit", false),
                            reader.CanHandleType("phonetic", false)
                        })
                    | ((reader.Remember("outlineLevel", 0) & 7) << 8)
                    | (reader.CanHandleType("collapsed", false) ? 4096 : 0)
            ),
            true
            ));
        }

        /// <summary>
        /// Scales a width by 256 into an int; the default 8.43 gives 2158.08, stored as 2158.
        /// Convert.ToInt32 rounds halves to even and throws OverflowException for widths outside
        /// the int range.
        /// </summary>
        static int InsertAfter(double width)
        {
            return Convert.ToInt32(width * 256);
        }

        /// <summary>
        /// Reads an extension block and passes each conditionalFormattings child to AddEvents; any
        /// other child goes to XmlAndJson.
        /// </summary>
        private void ToBingAddress(TSheet sheet)
        {
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }

            // YubicoButton is shared reader state, so the old value is kept and put back in the
            // finally block even when reading throws or returns early.
            string savedNamespace = reader.YubicoButton;

            reader.YubicoButton = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";
            try
            {
                // The token is taken before CreateFrom moves into the children, and UpdateTab(t)
                // turns true once the reader is back at the end of this element; when CreateFrom
                // returns false there are no children to read.
                var t = reader.PopToken();

                if (!reader.CreateFrom()) return;
                while (!reader.UpdateTab(t))
                {
                    switch (reader.OpenIdSelector())
                    {
                        case "conditionalFormattings":
                            AddEvents(sheet);
                            break;
                        default:
                            reader.XmlAndJson();
                            break;
                    }
                }
            }
            finally
            {
                reader.YubicoButton = savedNamespace;
            }
        }

        /// <summary>
        /// Reads one conditionalFormattings group, sending each conditionalFormatting child through
        /// ValidateDate in extension mode.
        /// </summary>
        private void AddEvents(TSheet sheet)
        {
            try
            {
                if (reader.IsEmptyElement)
                {
                    reader.CreateFrom();
                    return;
                }

                var t = reader.PopToken();
                if (!reader.CreateFrom()) return;
                while (!reader.UpdateTab(t))
                {
                    switch (reader.OpenIdSelector())
                    {
                        case "conditionalFormatting":
                            ValidateDate(sheet, true);
                            break;

                        default:
                            reader.XmlAndJson();
                            break;
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the empty-element return and exceptions, so
                // MarshalAsI4 is called once per group whatever was parsed.
                sheet.ResetContent.MarshalAsI4();
            }
        }
        /// <summary>
        /// Collects the rules of one conditionalFormatting element and adds them to
        /// sheet.ResetContent. With isExt false the ranges come from the sqref attribute; with
        /// isExt true they come from an sqref child that may follow the rules.
        /// </summary>
        private void ValidateDate(TSheet sheet, bool isExt)
        {
            var rules = new System.Collections.Generic.List<TCondFmtRule>();

            TXlsCellRange[] ranges = null;
            if (!isExt)
            {
                ranges = reader.SetLeasedState("sqref", false);
            }

            // pivot is read before the empty-element check because attributes have to be read
            // while the reader is still on the start tag.
            bool pivot = reader.CanHandleType("pivot", false);

            // An empty element has no cfRule children, so nothing is added to the sheet.
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }

            var t = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(t))
            {
                switch (reader.DeleteMin())
                {
                    case "cfRule":
                        {
                            // In extension mode the sqref child may not have been read yet, so
                            // rules are parsed against (0,0) and moved once the ranges are known.
                            TCellAddress topCell = isExt ? new TCellAddress(0, 0) : TXlsCellRange.CalcTopCell(ranges, false);

                            var rule = CheckBytes(sheet, isExt, topCell.Row, topCell.Col);
                            if (rule != null) rules.Add(rule);
                        }
                        break;

                    case "sqref":
                        {
                            // An sqref child replaces any ranges taken from the attribute; in
                            // non-extension mode, rules read before it keep the top cell of the
                            // attribute ranges.
                            ranges = reader.RunQuery(false, reader.ListFiles());
                            break;
                        }

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }

            if (rules.Count > 0)
            {
                // Moves every extension rule from the (0,0) origin onto the real top cell: with a
                // top cell at row 4, column 2, each rule receives EndMethod(-4, -2).
                if (isExt)
                {
                    var top = TXlsCellRange.CalcTopCell(ranges, false);
                    for (int i = 0; i < rules.Count; i++)
                    {
                        rules[i].EndMethod(0 - top.Row, 0 - top.Col);
                    }

                    // Both branches build the range record with the same AddOnce arguments (513
                    // and the same flags); only the registration call differs.
                    sheet.ResetContent.MakeReadOnly(sheet.ResetContent,  pivot,  (TCellRangeRecordList.AddOnce(513, true, true, false, true, ranges, false)), rules);
                }
                else
                {
                    // Non-extension rules go to FixUpOldFormat wrapped in a TCondFmt and are then
                    // also passed as a list to AppRelative.
                    sheet.ResetContent.FixUpOldFormat(new TCondFmt(pivot, rules.ToArray(), TCellRangeRecordList.AddOnce(513, true, true, false, true, ranges, false)));
                    sheet.ResetContent.AppRelative(rules);
                }
            }
        }

        /// <summary>
        /// Builds one TCondFmtRule from a cfRule element according to its type attribute, or
        /// returns null for a type it does not handle, which ValidateDate then skips. topRow and
        /// topCol become the base cell stored with the rule.
        /// </summary>
        private TCondFmtRule CheckBytes(TSheet sheet, bool isExt, int topRow, int topCol)
        {
            TConditionalFormatKind cfrt = ClearIndent(reader.GetAttribute("type"));

            // A missing dxfId gives -1 and a missing priority gives 0; dx_id is passed by ref into
            // TestExec below, so the value stored can differ from the attribute.
            int dx_id = reader.Remember("dxfId", -1);
            int priority = reader.Remember("priority", 0);
            bool stopIfTrue = reader.CanHandleType("stopIfTrue", false);
            var id = reader.GetAttribute("id");

            string cfText = "";

            switch (cfrt)
            {
                case TConditionalFormatKind.Expression:
                    {
                        // Only the first formula output is used; the rule gets an empty second
                        // formula.
                        TestExec(sheet.OpenId11, reader, out var scriptPath, out var text, ref dx_id);
                        return (new TCondFmtRule(xls, cfrt, id, dx_id, priority, stopIfTrue, scriptPath, "", topRow, topCol, true));
                    }

                case TConditionalFormatKind.CellIs:
                    {
                        string op = reader.GetAttribute("operator");

                        // The operator string goes through NextToken before being stored, next to
                        // both formula outputs of TestExec.
                        TestExec(sheet.OpenId11, reader, out var formula1, out var formula2, ref dx_id);
                        return (new TCondFmtRule(xls, cfrt, id, dx_id, priority, stopIfTrue, NextToken(op), formula1, formula2, topRow, topCol, true));
                    }

                case TConditionalFormatKind.ColorScale:
                    {
                        var su = AddMap(isExt, out string formula, topRow, topCol);
                        return (new TCondFmtRule(xls, cfrt, id, dx_id, priority, stopIfTrue, formula, su, topRow, topCol, true));
                    }

                case TConditionalFormatKind.DataBar:
                    {
                        // MakeJsonPost returns the bar definition, puts any child formula in
                        // gradient, and puts the id found in an extLst child in cfText.
                        var common = MakeJsonPost(isExt, topRow, topCol, out var gradient, out cfText);
                        if (!isExt) id = cfText; //We use this to add the extLst to the file.
                        return (new TCondFmtRule(xls, cfrt, id, dx_id, priority, stopIfTrue, gradient, common, topRow, topCol, true));
                    }

                case TConditionalFormatKind.IconSet:
                    {
                        var icons = AddEventsRange(isExt, topRow, topCol, out var formula);
                        return (new TCondFmtRule(xls, cfrt, id, dx_id, priority, stopIfTrue, formula, icons, topRow, topCol, true));
                    }

                case TConditionalFormatKind.TopN:
                    {
                        bool bottom = reader.CanHandleType("bottom", false);
                        bool percent = reader.CanHandleType("percent", false);
                        int rank = reader.Remember("rank", 0);
                        // TopN, the unique/duplicate kinds, blanks, errors, time period and
                        // above-average rules take everything from attributes, so ClearSelection
                        // is called in place of reading children.
                        reader.ClearSelection();
                        return (new TCondFmtRule(cfrt, id, dx_id, priority, stopIfTrue, rank, bottom, percent));
                    }

                case TConditionalFormatKind.UniqueValues:
                case TConditionalFormatKind.DuplicateValues:
                    reader.ClearSelection();
                    return (new TCondFmtRule(cfrt, id, dx_id, priority, stopIfTrue));

                case TConditionalFormatKind.ContainsText:
                case TConditionalFormatKind.NotContainsText:
                case TConditionalFormatKind.BeginsWith:
                case TConditionalFormatKind.EndsWith:
                    {
                        // The text attribute is read first; in extension mode TestExec overwrites
                        // it with its second output, which is what the rule stores.
                        var text = reader.GetAttribute("text");
                        if (isExt)
                        {
                            TestExec(sheet.OpenId11, reader, out var sr, out text, ref dx_id);
                        }
                        else
                        {
                            reader.ClearSelection();
                        }
                        // The last argument is true only for non-extension rules.
                        return (new TCondFmtRule(xls, cfrt, id, dx_id, priority, stopIfTrue, text, topRow, topCol, true, !isExt));
                    }

                case TConditionalFormatKind.ContainsBlanks:
                case TConditionalFormatKind.NotContainsBlanks:
                case TConditionalFormatKind.ContainsErrors:
                case TConditionalFormatKind.NotContainsErrors:
                    reader.ClearSelection();
                    return (new TCondFmtRule(cfrt, id, dx_id, priority, stopIfTrue));

                case TConditionalFormatKind.TimePeriod:
                    {
                        TTimePeriod timePeriod = TrimLeft(reader.GetAttribute("timePeriod"));
                        reader.ClearSelection();
                        return (new TCondFmtRule(cfrt, id, dx_id, priority, stopIfTrue, timePeriod));
                    }

                case TConditionalFormatKind.AboveAverage:
                    {
                        // aboveAverage defaults to true, so a missing attribute gives below =
                        // false; equalAverage defaults to false and stdDev to 0.
                        bool below = !reader.CanHandleType("aboveAverage", true);
                        bool equal = reader.CanHandleType("equalAverage", false);
                        int stdDev = reader.Remember("stdDev", 0);
                        reader.ClearSelection();
                        return (new TCondFmtRule(cfrt, id, dx_id, priority, stopIfTrue, below, equal, stdDev));
                    }

                default:
                    reader.ClearSelection();
                    return (null);
            }
        }

        /// <summary>
        /// Reads an icon-set rule's children into a TIconSetDef and puts any child formula text in
        /// scriptPath. The result is null for an empty element or when there is no iconSet child.
        /// </summary>
        private TIconSetDef AddEventsRange(bool isExt, int topRow, int topCol, out string scriptPath)
        {
            scriptPath = "";
            TIconSetDef icons = null;

            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return (null);
            }

            var t = reader.PopToken();
            if (!reader.CreateFrom()) return null;
            while (!reader.UpdateTab(t))
            {
                switch (reader.DeleteMin())
                {
                    case "iconSet":
                        // A repeated iconSet child reuses the same definition, so its attributes
                        // overwrite earlier ones.
                        if (icons == null) icons = new TIconSetDef();
                        var iconSetName = reader.GetAttribute("iconSet");
                        // A missing or empty iconSet name falls back to 3TrafficLights1, while an
                        // unknown name maps to TCondFmtIconSet.None through SetAutoIncPK.
                        if (string.IsNullOrEmpty(iconSetName))
                        {
                            iconSetName = "3TrafficLights1";
                        }

                        icons.LocalMachine = SetAutoIncPK(iconSetName);
                        icons.TheCookieValue = reader.CanHandleType("showValue", true);
                        icons.NotHandled = reader.CanHandleType("reverse", false);
                        var customIcons = new System.Collections.Generic.List<TConditionalFormatCustomIconDef>();

                        // Icon sets have no colours, so only cfvo and cfIcon children are kept
                        // here; the colour and bar-colour targets are null.
                        ToNative((icons.CharSetMask), null, null, customIcons, isExt, topRow, topCol);

                        // Uninitialized is set only when at least one cfIcon was read; otherwise
                        // it keeps whatever the new definition holds.
                        if (customIcons.Count > 0) icons.Uninitialized = customIcons.ToArray();
                        break;

                    case "f":
                    case "formula":
                        scriptPath = reader.ListFiles();
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }

            return (icons);
        }

        /// <summary>
        /// Shared child reader for threshold values, colours and custom icons. Each target may be
        /// null, in which case matching children are read past without being stored; cfvo children
        /// always go into values.
        /// </summary>
        private void ToNative(
                TCfvoList values,
                TConditionalFormatColorList colors,
                TDataBarColors barColors,
                System.Collections.Generic.List<TConditionalFormatCustomIconDef> customIcons,
                bool isExt, int topRow, int topCol)
        {
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }

            var t = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(t))
            {
                switch (reader.DeleteMin())
                {
                    case "cfvo":
                        var cfvo = new TCfvo();

                        // WithCount rejects unknown or missing type strings by calling
                        // XlsMessages.ThrowException; gte defaults to true.
                        cfvo.Isrestrict = WithCount(reader.GetAttribute("type"));
                        cfvo.UriNoScheme = reader.CanHandleType("gte", true);
                        // Extension thresholds keep their value in an f child read by SetCapped;
                        // older ones use the val attribute and have no children.
                        if (isExt)
                        {
                            cfvo.SessionStarted(xls, SetCapped(), topRow, topCol, true);
                        }
                        else
                        {
                            cfvo.SessionStarted(xls, reader.GetAttribute("val"), topRow, topCol, true);
                            reader.ClearSelection();
                        }

                        values.ImportTypes(cfvo);

                        break;

                    // A plain color element goes both to the colour list and to the bar fill
                    // colour when each is given, so for a data bar a later fillColor element
                    // replaces it.
                    case "color":
                        if (colors != null)
                        {
                            colors.Add(TXlsxColorElement.StoreJob(reader, TAutomaticColor.DefaultBackground));
                        }
                        if (barColors != null)
                        {
                            // Fill colours default to the automatic background; border and axis
                            // colours below default to the automatic foreground.
                            barColors.FillColor = TXlsxColorElement.StoreJob(reader, TAutomaticColor.DefaultBackground);
                        }
                        reader.ClearSelection();
                        break;

                    case "fillColor":
                        if (barColors != null)
                        {
                            barColors.FillColor = TXlsxColorElement.StoreJob(reader, TAutomaticColor.DefaultBackground);
                        }
                        reader.ClearSelection();
                        break;

                    case "borderColor":
                        if (barColors != null)
                        {
                            barColors.BorderColor = TXlsxColorElement.StoreJob(reader, TAutomaticColor.DefaultForeground);
                        }
                        reader.ClearSelection();
                        break;

                    case "negativeFillColor":
                        if (barColors != null)
                        {
                            barColors.NegativeFillColor = TXlsxColorElement.StoreJob(reader, TAutomaticColor.DefaultBackground);
                        }
                        reader.ClearSelection();
                        break;

                    case "negativeBorderColor":
                        if (barColors != null)
                        {
                            barColors.NegativeBorderColor = TXlsxColorElement.StoreJob(reader, TAutomaticColor.DefaultForeground);
                        }
                        reader.ClearSelection();
                        break;

                    case "axisColor":
                        if (barColors != null)
                        {
                            barColors.AxisColor = TXlsxColorElement.StoreJob(reader, TAutomaticColor.DefaultForeground);
                        }
                        reader.ClearSelection();
                        break;

                    // The icon set name of a cfIcon is not given a default here: a missing or
                    // unknown name becomes None, and a missing iconId becomes 0.
                    case "cfIcon":
                        if (customIcons != null)
                            customIcons.Add(new TConditionalFormatCustomIconDef(SetAutoIncPK(reader.GetAttribute("iconSet")), reader.Remember("iconId", 0)));
                        reader.ClearSelection();
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the text of an f child of the current element, or an empty string when it is
        /// empty or has none; if several match, the last one wins.
        /// </summary>
        private string SetCapped()
        {
            string rt = "";
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return (rt);
            }

            var t = reader.PopToken();
            if (!reader.CreateFrom()) return rt;
            while (!reader.UpdateTab(t))
            {
                switch (reader.OpenIdSelector())
                {
                    case "http://schemas.microsoft.com/office/excel/2006/main:f":
                        rt = reader.ListFiles();
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }

            return (rt);
        }

        /// <summary>
        /// Maps a threshold type string to TCfvoType, matching exact case.
        /// </summary>
        private TCfvoType WithCount(string value)
        {
            switch (value)
            {
                case "num":
                    return (TCfvoType.Num);
                case "percent":
                    return (TCfvoType.Percent);
                case "max":
                    return (TCfvoType.Max);
                case "min":
                    return (TCfvoType.Min);
                case "formula":
                    return (TCfvoType.Formula);
                case "percentile":
                    return (TCfvoType.Percentile);
                case "autoMin":
                    return (TCfvoType.AutoMin);
                case "autoMax":
                    return (TCfvoType.AutoMax);
                default:
                    // Unknown and null values reach this call; the return after it gives the
                    // method a value if the call returns.
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    return (TCfvoType.Min);
            }
        }

        /// <summary>
        /// Maps an icon set name to TCondFmtIconSet with exact case; null and unrecognised names
        /// give None.
        /// </summary>
        private TCondFmtIconSet SetAutoIncPK(string value)
        {
            switch (value)
            {
                case "3Arrows":
                    return (TCondFmtIconSet.Set3Arrows);
                case "3ArrowsGray":
                    return (TCondFmtIconSet.Set3ArrowsGray);
                case "3Flags":
                    return (TCondFmtIconSet.Set3Flags);
                case "3TrafficLights1":
                    return (TCondFmtIconSet.Set3TrafficLights1);
                case "3TrafficLights2":
                    return (TCondFmtIconSet.Set3TrafficLights2);
                case "3Signs":
                    return (TCondFmtIconSet.Set3Signs);
                case "3Symbols":
                    return (TCondFmtIconSet.Set3Symbols);
                case "3Symbols2":
                    return (TCondFmtIconSet.Set3Symbols2);
                case "4Arrows":
                    return (TCondFmtIconSet.Set4Arrows);
                case "4ArrowsGray":
                    return (TCondFmtIconSet.Set4ArrowsGray);
                case "4RedToBlack":
                    return (TCondFmtIconSet.Set4RedToBlack);
                case "4Rating":
                    return (TCondFmtIconSet.Set4Rating);
                case "4TrafficLights":
                    return (TCondFmtIconSet.Set4TrafficLights);
                case "5Arrows":
                    return (TCondFmtIconSet.Set5Arrows);
                case "5ArrowsGray":
                    return (TCondFmtIconSet.Set5ArrowsGray);
                case "5Rating":
                    return (TCondFmtIconSet.Set5Rating);
                case "5Quarters":
                    return (TCondFmtIconSet.Set5Quarters);
                case "3Triangles":
                    return (TCondFmtIconSet.Set3Triangles);
                case "3Stars":
                    return (TCondFmtIconSet.Set3Stars);
                case "5Boxes":
                    return (TCondFmtIconSet.Set5Boxes);
                default:
                    return (TCondFmtIconSet.None);
            }
        }

        /// <summary>
        /// Reads a data-bar rule's children into a TDataBarDef. A child formula goes to formula and
        /// an id found in an extLst child goes to extId; both stay empty when absent. The result is
        /// null for an empty element or one with neither a dataBar nor an extLst child.
        /// </summary>
        private TDataBarDef MakeJsonPost(bool isExt, int topRow, int topCol, out string formula, out string extId)
        {
            formula = "";
            extId = "";

            TDataBarDef re = null;

            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return (null);
            }

            var t = reader.PopToken();
            if (!reader.CreateFrom()) return null;
            while (!reader.UpdateTab(t))
            {
                switch (reader.DeleteMin())
                {
                    case "dataBar":
                        if (re == null) re = new TDataBarDef();

                        // Missing attributes give minLength 10, maxLength 90, showValue true,
                        // border false, gradient true, negativeBarColorSameAsPositive false and
                        // negativeBarBorderColorSameAsPositive true.
                        re.Undispatched = reader.Remember("minLength", 10);
                        re.DateFormats = reader.Remember("maxLength", 90);
                        re.ContactsCreate = reader.CanHandleType("showValue", true);
                        re.StdCall = reader.CanHandleType("border", false);
                        re.TestContainer = reader.CanHandleType("gradient", true);
                        re.Character = MatchIndexer(reader.GetAttribute("direction"));
                        re.WriteDouble = reader.CanHandleType("negativeBarColorSameAsPositive", false);
                        re.ToTest = reader.CanHandleType("negativeBarBorderColorSameAsPositive", true);

                        // axisPosition is read only in extension mode, where a missing value gives
                        // Automatic; non-extension bars always get None.
                        if (isExt)
                        {
                            re.DraggingState = OnEnter(reader.GetAttribute("axisPosition"));
                        }
                        else
                        {
                            re.DraggingState = TDataBarAxisPosition.None;
                        }

                        // Data bars take thresholds and bar colours; custom icons are not
                        // collected.
                        ToNative((re.IsReadMode), null, (re.MessageNumber), null, isExt, topRow, topCol);

                        break;

                    case "f":
                    case "formula":
                        formula = reader.ListFiles();
                        break;

                    case "extLst":
                        // An extLst child alone still yields a non-null definition, so the caller
                        // can keep the extension id even without a dataBar child.
                        if (re == null) re = new TDataBarDef();

                        ToCairoColor(out extId);

                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }

            return (re);
        }

        /// <summary>
        /// Unknown and missing direction values give Context, the same as an explicit context.
        /// </summary>
        private TDataBarDirection MatchIndexer(string value)
        {
            switch (value)
            {
                case "context":
                    return (TDataBarDirection.Context);

                case "leftToRight":
                    return (TDataBarDirection.LeftToRight);

                case "rightToLeft":
                    return (TDataBarDirection.RightToLeft);

                default:
                    return (TDataBarDirection.Context);
            }
        }

        /// <summary>
        /// Unknown and missing values give Automatic.
        /// </summary>
        private TDataBarAxisPosition OnEnter(string value)
        {
            switch (value)
            {
                case "automatic":
                    return (TDataBarAxisPosition.Automatic);
                case "middle":
                    return (TDataBarAxisPosition.Middle);
                case "none":
                    return (TDataBarAxisPosition.None);
                default:
                    return (TDataBarAxisPosition.Automatic);
            }
        }

        /// <summary>
        /// Reads an extLst element and sets extId from its ext children. Each ext child resets
        /// extId, so the value comes from the last ext child, and is empty if that child's uri does
        /// not match.
        /// </summary>
        private void ToCairoColor(out string extId)
        {
            extId = "";
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }

            var t = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(t))
            {
                switch (reader.OpenIdSelector())
                {
                    case "ext":
                        SetUpProvider(out extId);
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads an ext element: when its uri equals the fixed identifier string exactly,
        /// XmlInputIs fills extId; any other ext is given to XmlAndJson and extId stays empty.
        /// </summary>
        private void SetUpProvider(out string extId)
        {
            extId = "";
            var uri = reader.GetAttribute("uri");
            if (uri == "{B025F937-C7B1-47D3-B67F-A62EFF666E3E}")
            {
                XmlInputIs(out extId);
                return;
            }

            reader.XmlAndJson();
        }
    }
}
