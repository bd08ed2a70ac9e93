/*
 * Writes parts of a worksheet as SpreadsheetML through the IsConverting writer: icon-set
 * conditional formats, the formulas behind text, date, blank and error rules, data validations,
 * hyperlinks, print options, page margins and setup, headers and footers, and manual page breaks.
 * Each writer method opens an element with OpenScope (or TestQueryNin), adds attributes and
 * children, and ends it with Diagnostics, so the opening and closing calls must stay balanced when
 * code is moved. The formula-based rules take the top cell of their ranges from SetTop and build
 * an Excel formula around that cell's reference. A boolean argument picks between a plain formula
 * element and an f element with the xm prefix in the excel/2006/main namespace, which is the form
 * used inside extension lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal partial class ModelBind
    {
        #region Ranges
        /// <summary>
        /// Writes an iconSet element, then lets AddButton write its content while the element is
        /// still open, and adds custom icons when needed. IsSpecialCss selects the extended form,
        /// which is the only one that carries the custom attribute and cfIcon children.
        /// </summary>
        private void ReadAssembly(int Secondaries, BaseDomain FieldType, bool IsSpecialCss, TChartFontIndexRecord HasChildren)
        {
            IsConverting.OpenScope("iconSet");

            // 3TrafficLights1 is the default icon set in the schema, so the attribute is left out
            // for it and every other set gets its name from DownloadText.
            if (FieldType.RoSources != TCondFmtIconSet.Set3TrafficLights1)
                IsConverting.CopyTo("iconSet", DownloadText(FieldType.RoSources));
            // The trailing booleans are the schema defaults for these attributes: showValue
            // defaults to true and reverse to false.
            IsConverting.PeekReturnsVal("showValue", FieldType.Detailed, true);
            IsConverting.PeekReturnsVal("reverse", FieldType.TrsutedAuth, false);
            if (IsSpecialCss)
                IsConverting.PeekReturnsVal("custom", FieldType.TokenId, false);

            // Everything AddButton writes lands inside the open iconSet element, before any cfIcon
            // children.
            AddButton(FieldType.NumberOfJobs, IsSpecialCss, HasChildren);

            // Custom icons are written only when both conditions hold: the extended form is being
            // written and the set is flagged as custom (TokenId).
            if (IsSpecialCss && FieldType.TokenId)
                TestOkMissing(FieldType.JsonTemplate);
            IsConverting.Diagnostics();
        }

        /// <summary>
        /// Writes one cfIcon element for each custom icon definition, in array order. Each element
        /// holds its own icon set name and an icon index. A null array writes nothing, and an empty
        /// array leads to no loop passes.
        /// </summary>
        private void TestOkMissing(TConditionalFormatCustomIconDef[] CacheHits)
        {
            if (CacheHits == null) return;
            checked
            {
                for (int i = 0; i < CacheHits.Length; i++)
                {
                    IsConverting.OpenScope("cfIcon");
                    // Each icon can come from a different set, so the set name is written on every
                    // icon and is not taken from the parent iconSet.
                    IsConverting.CopyTo("iconSet", DownloadText(CacheHits[i].IconSet));
                    IsConverting.ClassStart("iconId", CacheHits[i].IconNumber);
                    IsConverting.Diagnostics();
                }
            }
        }

        /// <summary>
        /// Maps the icon set enum to its SpreadsheetML name. None maps to NoIcons. Any value
        /// outside the listed cases falls back to 3TrafficLights1, so the method never returns
        /// null.
        /// </summary>
        private string DownloadText(TCondFmtIconSet RouteName)
        {
            switch (RouteName)
            {
                case TCondFmtIconSet.None:
                    return "NoIcons";

                case TCondFmtIconSet.Set3Arrows:
                    return "3Arrows";

                case TCondFmtIconSet.Set3ArrowsGray:
                    return "3ArrowsGray";

                case TCondFmtIconSet.Set3Flags:
                    return "3Flags";

                case TCondFmtIconSet.Set3TrafficLights1:
                    return "3TrafficLights1";

                case TCondFmtIconSet.Set3TrafficLights2:
                    return "3TrafficLights2";

                case TCondFmtIconSet.Set3Signs:
                    return "3Signs";

                case TCondFmtIconSet.Set3Symbols:
                    return "3Symbols";

                case TCondFmtIconSet.Set3Symbols2:
                    return "3Symbols2";

                case TCondFmtIconSet.Set4Arrows:
                    return "4Arrows";

                case TCondFmtIconSet.Set4ArrowsGray:
                    return "4ArrowsGray";

                case TCondFmtIconSet.Set4RedToBlack:
                    return "4RedToBlack";

                case TCondFmtIconSet.Set4Rating:
                    return "4Rating";

                case TCondFmtIconSet.Set4TrafficLights:
                    return "4TrafficLights";

                case TCondFmtIconSet.Set5Arrows:
                    return "5Arrows";

                case TCondFmtIconSet.Set5ArrowsGray:
                    return "5ArrowsGray";

                case TCondFmtIconSet.Set5Rating:
                    return "5Rating";

                case TCondFmtIconSet.Set5Quarters:
                    return "5Quarters";

                case TCondFmtIconSet.Set3Triangles:
                    return "3Triangles";

                case TCondFmtIconSet.Set3Stars:
                    return "3Stars";

                case TCondFmtIconSet.Set5Boxes:
                    return "5Boxes";

                default:
                    return "3TrafficLights1";
            }
        }
        #endregion

        #region Text Based
        /// <summary>
        /// Returns early without writing anything when TestMySql10 on the rule is true. Otherwise
        /// it writes activePresent with the value true.
        /// </summary>
        private void PopFront(IconBarManager SendCallbacks)
        {
            if (SendCallbacks.TestMySql10()) return;
            IsConverting.ScanAssemblyOf("activePresent", true);
        }


        /// <summary>
        /// Finds the top cell of the rule's ranges (SetTop with false) and passes its row and
        /// column on, so the rule's expression is rendered relative to that cell.
        /// </summary>
        private void ParseNullText(NewImageDialog LoggerOrdinal, IconBarManager CodeValue2, TXlsCellRange[] IsThreadSafe, bool UserStateId)
        {
            TCellAddress Cell = SetTop(IsThreadSafe, false);
            ListProcesses(LoggerOrdinal, CodeValue2, Cell.Row, Cell.Col, UserStateId);
        }

        /// <summary>
        /// Writes the text from Rebase as a formula, but only when TestMySql10 is false. With
        /// UnderlyingList set, the formula goes out as xm:f in the excel/2006/main namespace;
        /// otherwise it is a plain formula element with no prefix.
        /// </summary>
        private void ListProcesses(NewImageDialog AccessorAdd, IconBarManager IsInDesignTool, int AsObjectId, int ServerVersion, bool UnderlyingList)
        {
            if (!IsInDesignTool.TestMySql10())
            {
                if (UnderlyingList)
                {
                    IsConverting.Exception2("f", IsInDesignTool.Rebase(AccessorAdd.AmbiguousMatch, AsObjectId, ServerVersion, true), true, "xm", "http://schemas.microsoft.com/office/excel/2006/main");
                }
                else
                {
                    IsConverting.Exception2("formula", IsInDesignTool.Rebase(AccessorAdd.AmbiguousMatch, AsObjectId, ServerVersion, true), true, null, null);
                }
            }
        }
        #endregion

        #region Formula Based
        /// <summary>
        /// Mirrors ParseNullText. It finds the top cell of the ranges and passes its row and column
        /// to MDCTest1.
        /// </summary>
        private void CheckFix(NewImageDialog IsLiteral, IconBarManager OutputCount, TXlsCellRange[] IsInstance, bool Claims)
        {
            TCellAddress Cell = SetTop(IsInstance, false);
            MDCTest1(IsLiteral, OutputCount, Cell.Row, Cell.Col, Claims);
        }

        /// <summary>
        /// Works like ListProcesses, except that it is gated by StartRender and renders the
        /// expression through LongStringTest. The flag chooses between xm:f and a plain formula
        /// element in the same way.
        /// </summary>
        private void MDCTest1(NewImageDialog UserUrl, IconBarManager MenuCategory, int IsVerbatim, int BusyToolTip, bool LoggingRules)
        {
            if (!MenuCategory.StartRender())
            {
                if (LoggingRules)
                {
                    IsConverting.Exception2("f", MenuCategory.LongStringTest(UserUrl.AmbiguousMatch, IsVerbatim, BusyToolTip, true), true, "xm", "http://schemas.microsoft.com/office/excel/2006/main");
                }
                else
                {
                    IsConverting.Exception2("formula", MenuCategory.LongStringTest(UserUrl.AmbiguousMatch, IsVerbatim, BusyToolTip, true), true, null, null);
                }
            }

        }

        /// <summary>
        /// Writes the attributes of a top/bottom rule. percent and bottom default to false in the
        /// schema, and rank is written in every case.
        /// </summary>
        private void GetHostAddress(IconBarManager AuthType)
        {
            IsConverting.PeekReturnsVal("percent", AuthType.DelAndC1Table, false);
            IsConverting.PeekReturnsVal("bottom", AuthType.NoAccessors, false);
            IsConverting.ClassStart("rank", AuthType.InsertUtil);
        }


        /// <summary>
        /// Shared writer for the four text-comparison rules. It renders the comparison text
        /// relative to the top cell, sets the operator attribute, and formats Passives into the
        /// test formula. {0} receives the comparison operand and {1} receives the reference of
        /// Cell2. ShowLogo selects the extension-list form.
        /// </summary>
        private void RunDecodeTest(bool ShowLogo, IconBarManager ValueUser, TChartFontIndexRecord SubjectFormat, string DebugMessages, string Passives, TXlsCellRange[] OrderType)
        {
            TCellAddress Cell = SetTop(OrderType, false);
            // Cell2 adds one to both the row and the column of the top cell before its CellRef is
            // read. The other formula builders instead call SetTop with true and read CellRef
            // directly. The checked block turns an overflow in the additions into an exception.
            TCellAddress Cell2 = checked(new TCellAddress(Cell.Row + 1, Cell.Col + 1));

            string InitialCellRef = ValueUser.Rebase(SubjectFormat, Cell.Row, Cell.Col, true);
            // An empty render becomes the literal "" so the formula still has an operand. For
            // containsText this yields NOT(ISERROR(SEARCH("",B2))) when Cell2's reference is B2.
            if (string.IsNullOrEmpty(InitialCellRef)) InitialCellRef = "\"\"";

            IsConverting.CopyTo("operator", DebugMessages);
            if (!ShowLogo)
            {

                // The text attribute is filled only when CacheManager exists, its PostComments is
                // 1, and its first entry (Equality2(0)) is of kind STATIC. That entry is cast to
                // ProxyMode, and its IsLabel result is written. In every other case an empty text
                // is passed to CreatePush.
                if (ValueUser.CacheManager != null && ValueUser.CacheManager.PostComments == 1 && ValueUser.CacheManager.Equality2(0).IsNotId == OAuthProvider.STATIC)
                {
                    var DisposeCss = ((FlexCel.Core.ProxyMode)ValueUser.CacheManager.Equality2(0)).IsLabel();
                    IsConverting.CopyTo("text", DisposeCss);
                }
                else
                {
                    IsConverting.CreatePush("text", string.Empty, false);
                }
            }

            // These three values carry the ShowLogo choice into both formula writes below.
            string tag = ShowLogo ? "f" : "formula";
            string prefix = ShowLogo ? "xm" : null;
            string ns = ShowLogo ? "http://schemas.microsoft.com/office/excel/2006/main" : null;


            // For example, with Passives LEFT({1},LEN({0}))={0}, an operand "x" and a Cell2
            // reference of B2, this writes LEFT(B2,LEN("x"))="x".
            IsConverting.Exception2(tag, string.Format(Passives, InitialCellRef, Cell2.CellRef), true, prefix, ns);
            // In the extension form the text attribute was skipped above, so the bare operand is
            // written as a second f element after the test formula.
            if (ShowLogo)
            {
                IsConverting.Exception2(tag, InitialCellRef, true, prefix, ns);
            }
        }

        /// <summary>
        /// containsText rule: true when SEARCH finds the operand anywhere in the cell, tested by
        /// checking that it does not return an error.
        /// </summary>
        private void HasChild(bool Slider, IconBarManager CallbackUri, TChartFontIndexRecord MessagesSent, TXlsCellRange[] FromFormat)
        {
            RunDecodeTest(Slider, CallbackUri, MessagesSent, "containsText", "NOT(ISERROR(SEARCH({0},{1})))", FromFormat);
        }

        /// <summary>
        /// notContains rule: the opposite test, true when SEARCH returns an error because the text
        /// is absent.
        /// </summary>
        private void PixelAlign(bool MaximumItems, IconBarManager BookMeeting, TChartFontIndexRecord StockCount, TXlsCellRange[] ImplClassName)
        {
            RunDecodeTest(MaximumItems, BookMeeting, StockCount, "notContains", "ISERROR(SEARCH({0},{1}))", ImplClassName);
        }

        /// <summary>
        /// beginsWith rule: compares the operand with the cell's leftmost LEN(operand) characters.
        /// </summary>
        private void Sibling(bool ArrowVisible, IconBarManager SpaRoom13, TChartFontIndexRecord ActionName, TXlsCellRange[] Shortened)
        {
            RunDecodeTest(ArrowVisible, SpaRoom13, ActionName, "beginsWith", "LEFT({1},LEN({0}))={0}", Shortened);
        }

        /// <summary>
        /// endsWith rule: compares the operand with the cell's rightmost LEN(operand) characters.
        /// </summary>
        private void OrDefault(bool SpaceId, IconBarManager FieldOfView, TChartFontIndexRecord ScrolledWindow, TXlsCellRange[] UnsavedValue)
        {
            RunDecodeTest(SpaceId, FieldOfView, ScrolledWindow, "endsWith", "RIGHT({1},LEN({0}))={0}", UnsavedValue);
        }

        /// <summary>
        /// Builds the blank test on the top cell (SetTop with true). With top cell A1, IsInProgress
        /// true writes LEN(TRIM(A1))=0 and false writes LEN(TRIM(A1))&gt;0. TRIM means a cell
        /// holding only spaces counts as blank.
        /// </summary>
        private void AbortCopyAsync(IconBarManager IsUnrealized, TXlsCellRange[] CanAccept, bool IsInProgress)
        {
            string opr = IsInProgress ? "=" : ">";
            IsConverting.Exception2("formula", "LEN(TRIM(" + SetTop(CanAccept, true).CellRef + "))" + opr + "0", true, null, null);
        }

        /// <summary>
        /// Builds the error test on the top cell. With top cell A1, IsReplicaSet true writes
        /// ISERROR(A1) and false writes NOT(ISERROR(A1)).
        /// </summary>
        private void LoadCodeFor(IconBarManager CompileUnits, TXlsCellRange[] IsByteArray, bool IsReplicaSet)
        {
            string NotS = IsReplicaSet ? "" : "NOT(";
            string CloseParNotS = IsReplicaSet ? "" : ")";
            IsConverting.Exception2("formula", NotS + "ISERROR(" + SetTop(IsByteArray, true).CellRef + ")" + CloseParNotS, true, null, null);
        }

        /// <summary>
        /// Writes the timePeriod attribute and the matching formula for a date-occurring rule.
        /// FLOOR(x,1) and ROUNDDOWN(x,0) drop the time-of-day fraction, so only the day serial is
        /// compared. Any period not listed throws ErrExcelInvalid before either attribute is
        /// written.
        /// </summary>
        private void MatchTags(IconBarManager PlaParent, TXlsCellRange[] NextActionTime)
        {
            string TimePeriod = "";
            string Formula = "";
            string Cell = SetTop(NextActionTime, true).CellRef;

            switch (PlaParent.ComErrorMask)
            {
                case TTimePeriod.Today:
                    TimePeriod = "today";
                    Formula = "FLOOR(" + Cell + ",1)=TODAY()";
                    break;

                case TTimePeriod.Yesterday:
                    TimePeriod = "yesterday";
                    Formula = "FLOOR(" + Cell + ",1)=TODAY()-1";
                    break;

                case TTimePeriod.Tomorrow:
                    TimePeriod = "tomorrow";
                    Formula = "FLOOR(" + Cell + ",1)=TODAY()+1";
                    break;

                case TTimePeriod.Last7Days:
                    TimePeriod = "last7Days";
                    // With today's serial T, a date of T-6 passes both tests (6<=6) and T-7 fails
                    // the first one. The second test rejects future dates.
                    Formula = "AND(TODAY()-FLOOR(" + Cell + ",1)<=6,FLOOR(" + Cell + ",1)<=TODAY())";
                    break;

                case TTimePeriod.ThisMonth:
                    TimePeriod = "thisMonth";
                    Formula = "AND(MONTH(" + Cell + ")=MONTH(TODAY()),YEAR(" + Cell + ")=YEAR(TODAY()))";
                    break;

                case TTimePeriod.LastMonth:
                    TimePeriod = "lastMonth";
                    // EDATE(TODAY(),-1) lands in the previous month. Comparing both MONTH and YEAR
                    // keeps January correct by matching December of the previous year.
                    Formula = "AND(MONTH(" + Cell + ")=MONTH(EDATE(TODAY(),0-1)),YEAR(" + Cell + ")=YEAR(EDATE(TODAY(),0-1)))";
                    break;

                case TTimePeriod.NextMonth:
                    TimePeriod = "nextMonth";
                    Formula = "AND(MONTH(" + Cell + ")=MONTH(EDATE(TODAY(),0+1)),YEAR(" + Cell + ")=YEAR(EDATE(TODAY(),0+1)))";
                    break;

                case TTimePeriod.ThisWeek:
                    TimePeriod = "thisWeek";
                    // With the default WEEKDAY numbering (Sunday = 1) and today a Wednesday (4),
                    // this accepts T-3 through T+3, which is Sunday to Saturday of the current
                    // week.
                    Formula = "AND(TODAY()-ROUNDDOWN(" + Cell + ",0)<=WEEKDAY(TODAY())-1,ROUNDDOWN(" + Cell + ",0)-TODAY()<=7-WEEKDAY(TODAY()))";
                    break;

                case TTimePeriod.LastWeek:
                    TimePeriod = "lastWeek";
                    // With today a Wednesday (4), this accepts dates where T minus the date is
                    // from 4 through 10, which is T-10 (Sunday) to T-4 (Saturday) of the previous
                    // week.
                    Formula = "AND(TODAY()-ROUNDDOWN(" + Cell + ",0)>=(WEEKDAY(TODAY())),TODAY()-ROUNDDOWN(" + Cell + ",0)<(WEEKDAY(TODAY())+7))";
                    break;
                
                case TTimePeriod.NextWeek:
                    TimePeriod = "nextWeek";
                    // With today a Wednesday (4), this accepts dates where the date minus T is
                    // over 3 and under 11, which is T+4 (Sunday) to T+10 (Saturday) of the next
                    // week.
                    Formula = "AND(ROUNDDOWN(" + Cell + ",0)-TODAY()>(7-WEEKDAY(TODAY())),ROUNDDOWN(" + Cell + ",0)-TODAY()<(15-WEEKDAY(TODAY())))";
                    break;

                default:
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    break;
            }

            IsConverting.CopyTo("timePeriod", TimePeriod);
            IsConverting.Exception2("formula", Formula, true, null, null);
        }

        /// <summary>
        /// Thin wrapper over TXlsCellRange.CalcTopCell that passes the flag through unchanged.
        /// Callers that read CellRef directly pass true, and those that need row and column values
        /// pass false.
        /// </summary>
        private TCellAddress SetTop(TXlsCellRange[] AsBsonValue, bool InputDateTime)
        {
            return TXlsCellRange.CalcTopCell(AsBsonValue, InputDateTime);
        }
        #endregion
        #region New Style

        /// <summary>
        /// Writes the attributes of an average rule. aboveAverage is the negation of DeleteToDo and
        /// defaults to true. equalAverage defaults to false, and stdDev defaults to 0.
        /// </summary>
        private void RemoveField(IconBarManager ResponseLength)
        {
            IsConverting.PeekReturnsVal("aboveAverage", !ResponseLength.DeleteToDo, true);
            IsConverting.PeekReturnsVal("equalAverage", ResponseLength.ShardRouter, false);
            IsConverting.GetMembers("stdDev", ResponseLength.RESERVERD, 0);
        }
        #endregion
        #region DataValidation
        /// <summary>
        /// Writes the dataValidations block for one form, chosen by CanEvaluate: the plain form, or
        /// the extension form with xm-prefixed children. A count of zero from IsPluginLoaded skips
        /// the whole element. The loop filters entries with GetForeignKeys using the same flag that
        /// produced the count.
        /// </summary>
        private void GetColumn(NewImageDialog Subdomain, bool CanEvaluate)
        {
            int Count = Subdomain.LicenseLines.IsPluginLoaded(CanEvaluate);
            if (Count == 0) return;


            IsConverting.OpenScope("dataValidations");
            IsConverting.GetMembers("xWindow", Subdomain.LicenseLines.OtherId, 0);
            IsConverting.GetMembers("yWindow", Subdomain.LicenseLines.CurrentVal, 0);
            IsConverting.PeekReturnsVal("disablePrompts", Subdomain.LicenseLines.ErrorContext, false);
            IsConverting.ClassStart("count", Count);
            if (CanEvaluate)
            {
                // The extension form declares the xm prefix on the container, so the xm:f and
                // xm:sqref children written by OutputJson1 can use it.
                IsConverting.WithParentKey("xmlns", "xm", null, "http://schemas.microsoft.com/office/excel/2006/main");
            }

            checked
            {
                for (int i = 0; i < Subdomain.LicenseLines.Deployments; i++)
                {
                    if (!Subdomain.LicenseLines.GetForeignKeys(i, CanEvaluate)) continue;
                    // SetReadRole builds the validation info for entry i, and TestJournal supplies
                    // the ranges it applies to.
                    OutputJson1(Subdomain.LicenseLines.SetReadRole(i, Subdomain.AmbiguousMatch, true, YieldBreak), Subdomain.LicenseLines.TestJournal(i, false), CanEvaluate);
                }
            }
            IsConverting.Diagnostics();
        }

        /// <summary>
        /// Writes one dataValidation element. IssuedUtc selects the extension form, which moves the
        /// ranges from an sqref attribute into an xm:sqref child and wraps each formula's text in
        /// an xm:f element. The element opened by TestQueryNin is closed by the final Diagnostics.
        /// </summary>
        private void OutputJson1(TDataValidationInfo PInvokeInfo, TXlsCellRange[] IsComplex, bool IssuedUtc)
        {
            IsConverting.TestQueryNin("dataValidation", false);

            // The enum mappers return empty or null for the schema defaults (any value, stop,
            // noControl, between).
            IsConverting.CopyTo("type", NDCTest2(PInvokeInfo.ValidationType));
            IsConverting.CopyTo("errorStyle", OpenTruncate(PInvokeInfo.ErrorIcon));
            IsConverting.CopyTo("imeMode", UnlockUser(PInvokeInfo.ImeMode));
            IsConverting.CopyTo("operator", OddPow(PInvokeInfo.Condition));
            IsConverting.PeekReturnsVal("allowBlank", PInvokeInfo.IgnoreEmptyCells, false);
            // In SpreadsheetML, showDropDown set to true hides the in-cell list, so the attribute
            // holds the negation of InCellDropDown.
            IsConverting.PeekReturnsVal("showDropDown", !PInvokeInfo.InCellDropDown, false);
            IsConverting.PeekReturnsVal("showInputMessage", PInvokeInfo.ShowInputBox, false);
            IsConverting.PeekReturnsVal("showErrorMessage", PInvokeInfo.ShowErrorBox, false);

            // Titles and messages are cut to the FlxConsts length limits before they are written.
            IsConverting.CopyTo("errorTitle", ResolveSizeOf(PInvokeInfo.ErrorBoxCaption, FlxConsts.Max_DvErrorTitleLen));
            IsConverting.CopyTo("error", ResolveSizeOf(PInvokeInfo.ErrorBoxText, FlxConsts.Max_DvErrorTextLen));
            IsConverting.CopyTo("promptTitle", ResolveSizeOf(PInvokeInfo.InputBoxCaption, FlxConsts.Max_DvInputTitleLen));
            IsConverting.CopyTo("prompt", ResolveSizeOf(PInvokeInfo.InputBoxText, FlxConsts.Max_DvInputTextLen));


            // In the plain form the ranges go out as an attribute here, before any child formula
            // element is written.
            if (!IssuedUtc)
                IsConverting.Delete("sqref", IsComplex, false);

            // Both formula blocks write only when their formula is non-empty. In the plain form
            // the tag is formula1 with the writer's default prefix (Example). In the extension
            // form a formula1 element is opened and its text is written as an xm:f child.
            if (!string.IsNullOrEmpty(PInvokeInfo.FirstFormula))
            {
                string fTag = "formula1";
                string fPrefix = IsConverting.Example;
                string fNs = null;
                if (IssuedUtc)
                {
                    IsConverting.OpenScope(fTag);
                    fTag = "f";
                    fPrefix = "xm";
                    fNs = "http://schemas.microsoft.com/office/excel/2006/main";
                }
                // FillFrom strips the leading formula-start token. For explicit lists, TryStart
                // turns NUL separators into commas, so "a\0b\0c" becomes "a,b,c".
                IsConverting.Exception2(fTag, TryStart(PInvokeInfo.ExplicitList, FillFrom(PInvokeInfo.FirstFormula)), true, fPrefix, fNs);
                if (IssuedUtc)
                { IsConverting.Diagnostics(); }
            }

            if (!string.IsNullOrEmpty(PInvokeInfo.SecondFormula))
            {
                string fTag = "formula2";
                string fPrefix = IsConverting.Example;
                string fNs = null;
                if (IssuedUtc)
                {
                    IsConverting.OpenScope(fTag);
                    fTag = "f";
                    fPrefix = "xm";
                    fNs = "http://schemas.microsoft.com/office/excel/2006/main";
                }
                // The second formula gets the same wrapping as the first but no list conversion,
                // because only formula1 is passed through TryStart.
                IsConverting.Exception2(fTag, FillFrom(PInvokeInfo.SecondFormula), true, fPrefix, fNs);
                if (IssuedUtc)
                { IsConverting.Diagnostics(); }
            }

            // The extension form writes the ranges last, as an xm:sqref element after the
            // formulas.
            if (IssuedUtc)
            {
                IsConverting.Exception2("sqref", MethodInput.ReadMethodSpec(IsComplex, false), false, "xm", "http://schemas.microsoft.com/office/excel/2006/main");
            }


            IsConverting.Diagnostics();
        }

        /// <summary>
        /// Cuts a string to at most UnixEpoch characters. Null, and strings at or under the limit,
        /// come back as they are. With a limit of 3, "abcdef" becomes "abc".
        /// </summary>
        private string ResolveSizeOf(string Sensors, int UnixEpoch)
        {
            if (Sensors == null || Sensors.Length <= UnixEpoch) return Sensors;
            return Sensors.Substring(0, UnixEpoch);
        }

        /// <summary>
        /// For an explicit list (BlargPlus3 true), replaces every NUL character with a comma. Null,
        /// empty or non-list values are returned unchanged.
        /// </summary>
        private string TryStart(bool BlargPlus3, string Numbers)
        {
            if (string.IsNullOrEmpty(Numbers)) return Numbers;
            if (!BlargPlus3) return Numbers;
            return Numbers.Replace('\x0000', ',');
        }

        /// <summary>
        /// Removes exactly one leading character when the text starts with the fmStartFormula token
        /// string, compared ordinally. Any other text, including null and empty, is returned
        /// unchanged.
        /// </summary>
        private string FillFrom(string UrlPathSegment)
        {
            if (string.IsNullOrEmpty(UrlPathSegment)) return UrlPathSegment;
            if (UrlPathSegment.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
                return UrlPathSegment.Substring(1);
            return UrlPathSegment;
        }
        /// <summary>
        /// Maps the validation operator to its SpreadsheetML name. Between returns null, the same
        /// as unlisted values, because between is the schema default.
        /// </summary>
        private string OddPow(TDataValidationConditionType KeysAsStrings)
        {
            switch (KeysAsStrings)
            {
                case TDataValidationConditionType.Between:
                    return null;
                case TDataValidationConditionType.NotBetween:
                    return "notBetween";
                case TDataValidationConditionType.EqualTo:
                    return "equal";
                case TDataValidationConditionType.NotEqualTo:
                    return "notEqual";
                case TDataValidationConditionType.LessThan:
                    return "lessThan";
                case TDataValidationConditionType.LessThanOrEqualTo:
                    return "lessThanOrEqual";
                case TDataValidationConditionType.GreaterThan:
                    return "greaterThan";
                case TDataValidationConditionType.GreaterThanOrEqualTo:
                    return "greaterThanOrEqual";
                default:
                    return null;
            }
        }


        /// <summary>
        /// Maps the IME mode to its SpreadsheetML name. NoControl and unlisted values give an empty
        /// string, since noControl is the schema default.
        /// </summary>
        private string UnlockUser(TDataValidationImeMode Relevant)
        {
            switch (Relevant)
            {
                case TDataValidationImeMode.NoControl:
                    return string.Empty;
                case TDataValidationImeMode.Off:
                    return "off";
                case TDataValidationImeMode.On:
                    return "on";
                case TDataValidationImeMode.Disabled:
                    return "disabled";
                case TDataValidationImeMode.Hiragana:
                    return "hiragana";
                case TDataValidationImeMode.FullKatakana:
                    return "fullKatakana";
                case TDataValidationImeMode.HalfKatakana:
                    return "halfKatakana";
                case TDataValidationImeMode.FullAlpha:
                    return "fullAlpha";
                case TDataValidationImeMode.HalfAlpha:
                    return "halfAlpha";
                case TDataValidationImeMode.FullHangul:
                    return "fullHangul";
                case TDataValidationImeMode.HalfHangul:
                    return "halfHangul";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps the error icon to the errorStyle name. Stop and unlisted values give an empty
        /// string, since stop is the schema default.
        /// </summary>
        private string OpenTruncate(TDataValidationIcon Rights)
        {
            switch (Rights)
            {
                case TDataValidationIcon.Stop:
                    return string.Empty;
                case TDataValidationIcon.Warning:
                    return "warning";
                case TDataValidationIcon.Information:
                    return "information";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps the validation data type to its SpreadsheetML name. AnyValue and unlisted values
        /// give an empty string. The enum member TextLenght maps to textLength.
        /// </summary>
        private string NDCTest2(TDataValidationDataType Deletetrigger)
        {
            switch (Deletetrigger)
            {
                case TDataValidationDataType.AnyValue:
                    return string.Empty;
                case TDataValidationDataType.WholeNumber:
                    return "whole";
                case TDataValidationDataType.Decimal:
                    return "decimal";
                case TDataValidationDataType.List:
                    return "list";
                case TDataValidationDataType.Date:
                    return "date";
                case TDataValidationDataType.Time:
                    return "time";
                case TDataValidationDataType.TextLenght:
                    return "textLength";
                case TDataValidationDataType.Custom:
                    return "custom";
                default:
                    return string.Empty;
            }
        }
        #endregion

        #region Hyperlinks
        /// <summary>
        /// Writes the hyperlinks container and one hyperlink child for each of the IsVirtualCall
        /// entries in Annotations, in index order. The container is opened even when there are no
        /// entries.
        /// </summary>
        private void ParseMain(NewImageDialog OAuthChannel)
        {
            IsConverting.OpenScope("hyperlinks");
            checked
            {
                for (int i = 0; i < OAuthChannel.Annotations.IsVirtualCall; i++)
                {
                    ApplyWithAlpha(OAuthChannel.Annotations[i]);
                }
            }
            IsConverting.Diagnostics();
        }

        /// <summary>
        /// Writes one hyperlink element: its cell reference, an optional external target, the
        /// in-workbook location, a tooltip and the display text.
        /// </summary>
        private void ApplyWithAlpha(PackageObject CacheEnabled)
        {
            IsConverting.OpenScope("hyperlink");

            IsConverting.OnValueChanged("ref", CacheEnabled.CustomIndex(), false);

            if (!string.IsNullOrEmpty(CacheEnabled.Symbols))
            {
                string Url = CacheEnabled.Symbols;
                if (CacheEnabled.HasOperators == THyperLinkType.UNC)
                {
                    Url = "file:///" + Url;
                }

                // RotationY is read for the id attribute only after ProcessCore has been given the
                // URL.
                IsConverting.ProcessCore(Url, MockLayout.CallNum, UserIdProperty.Undolist);
                IsConverting.SimulateEvents("id", IsConverting.RotationY, Url);
            }
            IsConverting.CopyTo("location", CacheEnabled.DeletedSize);
            // The tooltip is written only when Sequences exists. Reading ShowSpaces on a null
            // Sequences would throw.
            if (CacheEnabled.Sequences != null)
                IsConverting.CopyTo("tooltip", CacheEnabled.Sequences.ShowSpaces);
            IsConverting.CopyTo("display", CacheEnabled.AppInfo);

            IsConverting.Diagnostics();
        }
        #endregion

        #region Page Setup
        /// <summary>
        /// Writes printOptions. Every flag defaults to false except gridLinesSet, which defaults to
        /// true.
        /// </summary>
        private void StubPipeline(NewImageDialog RequestedSeats)
        {
            IsConverting.OpenScope("printOptions");
            IsConverting.PeekReturnsVal("horizontalCentered", RequestedSeats.Cnested.TimedOut, false);
            IsConverting.PeekReturnsVal("verticalCentered", RequestedSeats.Cnested.MethodLists, false);
            IsConverting.PeekReturnsVal("headings", RequestedSeats.Paths.WinExe, false);
            IsConverting.PeekReturnsVal("gridLines", RequestedSeats.Paths.Salt2, false);
            IsConverting.PeekReturnsVal("gridLinesSet", RequestedSeats.Paths.DarkColor, true);
            IsConverting.Diagnostics();
        }

        /// <summary>
        /// Writes pageMargins with four margin attribute names supplied by the caller, plus header
        /// and footer. The names are paired with values in write order: the first parameter with
        /// Secure, the third with TextTop, the second with BuiltInLibs and the fourth with
        /// FinishButton.
        /// </summary>
        private void GetStepper(BeforePipeline InPath, string PreviousLevel, string ModifierTokens, string NumericValue, string IsCSSHack)
        {
            if (InPath == null) return;

            // If any of the six values is negative, the whole pageMargins element is skipped and
            // nothing is written.
            if (!(InPath.Secure >= 0 && InPath.TextTop >= 0 && InPath.BuiltInLibs >= 0 && InPath.FinishButton >= 0 && InPath.CastConverters.TimeLocked >= 0 && InPath.CastConverters.Restore >= 0))
            {
                return;
            }

            IsConverting.OpenScope("pageMargins");
            IsConverting.DoCommute(PreviousLevel, InPath.Secure);
            IsConverting.DoCommute(NumericValue, InPath.TextTop);
            IsConverting.DoCommute(ModifierTokens, InPath.BuiltInLibs);
            IsConverting.DoCommute(IsCSSHack, InPath.FinishButton);
            IsConverting.DoCommute("header", InPath.CastConverters.TimeLocked);
            IsConverting.DoCommute("footer", InPath.CastConverters.Restore);
            IsConverting.Diagnostics();
        }

        /// <summary>
        /// Writes pageSetup. NeedFontSize is true when RequiredList is false. Only then are paper
        /// size, scale, orientation, DPI and copies written, and NeedFontSize is also the value of
        /// usePrinterDefaults. Values equal to their schema defaults are left out: paperSize 1,
        /// scale 100, fitToWidth 1, fitToHeight 1, DPI 600 and copies 1.
        /// </summary>
        private void Register0(bool AspectRatio, BeforePipeline RChevronToken, int SmtpServer)
        {
            if (RChevronToken == null) return;

            IsConverting.OpenScope("pageSetup");
            bool NeedFontSize = !(RChevronToken.CastConverters.RequiredList);

            if (NeedFontSize)
            {
                if (RChevronToken.CastConverters.TodayLower != 1)
                    IsConverting.ClassStart("paperSize", RChevronToken.CastConverters.TodayLower);
                if (RChevronToken.CastConverters.ClientMode != 100)
                    IsConverting.ClassStart("scale", RChevronToken.CastConverters.ClientMode);
            }
            if (RChevronToken.CastConverters.DeleteAllTasks != null)
                IsConverting.AddSourceFile("firstPageNumber", (uint)RChevronToken.CastConverters.DeleteAllTasks.Value);
            if (RChevronToken.CastConverters.AggregateId != 1)
                IsConverting.ClassStart("fitToWidth", RChevronToken.CastConverters.AggregateId);
            if (RChevronToken.CastConverters.GenderEnum != 1)
                IsConverting.ClassStart("fitToHeight", RChevronToken.CastConverters.GenderEnum);

            // Options is a bit mask that drives the flags below. For example, 0xA22 sets bit 2
            // (portrait), bit 32 (comments printed), bit 512 (comments atEnd), and (0xA22>>10)&3 =
            // 2, which gives errors="dash".
            int Options = RChevronToken.CastConverters.OnInlineSByte(!AspectRatio);

            if ((Options & 1) != 0)
                IsConverting.CopyTo("pageOrder", "overThenDown");
            IsConverting.PeekReturnsVal("usePrinterDefaults", NeedFontSize, true);
            IsConverting.PeekReturnsVal("blackAndWhite", (Options & 8) != 0, false);
            IsConverting.PeekReturnsVal("draft", (Options & 16) != 0, false);
            if (NeedFontSize)
            {
                if ((Options & 2) != 0)
                    IsConverting.CopyTo("orientation", "portrait");
                else
                    IsConverting.CopyTo("orientation", "landscape");
            }
            IsConverting.PeekReturnsVal("useFirstPageNumber", (Options & 128) != 0, false);
            if ((Options & 32) != 0)
            {
                if ((Options & 512) != 0)
                    IsConverting.CopyTo("cellComments", "atEnd");
                else
                    IsConverting.CopyTo("cellComments", "asDisplayed");
            }
            // Bits 10 and 11 choose how errors are printed. A value of 0 writes no errors
            // attribute and leaves the schema default.
            switch ((Options >> 10) & 3)
            {
                case 1:
                    IsConverting.CopyTo("errors", "blank");
                    break;

                case 2:
                    IsConverting.CopyTo("errors", "dash");
                    break;

                case 3:
                    IsConverting.CopyTo("errors", "NA");
                    break;
            }

            if (NeedFontSize && RChevronToken.CastConverters.SourceBarValue != 600)
                IsConverting.ClassStart("horizontalDpi", RChevronToken.CastConverters.SourceBarValue);
            if (NeedFontSize && RChevronToken.CastConverters.Value2fff != 600)
                IsConverting.ClassStart("verticalDpi", RChevronToken.CastConverters.Value2fff);
            if (NeedFontSize && RChevronToken.CastConverters.Advanced != 1)
                IsConverting.ClassStart("copies", RChevronToken.CastConverters.Advanced);

            // The relationship id for the printer settings is written only when ButtonReset
            // exists. Its value comes from SetMemberName(SmtpServer).
            if (RChevronToken.ButtonReset != null)
                IsConverting.SimulateEvents("id", IsConverting.RotationY, SetMemberName(SmtpServer));

            IsConverting.Diagnostics();
        }

        /// <summary>
        /// Writes headerFooter. The odd header and footer are written only when non-empty. The even
        /// and first-page pairs are written whenever their flags are set, whatever their content.
        /// </summary>
        private void EditWikiPage(BeforePipeline WebRootUrl)
        {
            if (WebRootUrl == null) return;

            IsConverting.OpenScope("headerFooter");
            THeaderAndFooter HeaderAndFooter = WebRootUrl.Table1;
            IsConverting.PeekReturnsVal("differentOddEven", HeaderAndFooter.DiffEvenPages, false);
            IsConverting.PeekReturnsVal("differentFirst", HeaderAndFooter.DiffFirstPage, false);
            IsConverting.PeekReturnsVal("scaleWithDoc", HeaderAndFooter.ScaleWithDoc, true);
            IsConverting.PeekReturnsVal("alignWithMargins", HeaderAndFooter.AlignMargins, true);
            if (HeaderAndFooter.DefaultHeader != null && HeaderAndFooter.DefaultHeader.Length > 0)
                IsConverting.NaturalPaging("oddHeader", HeaderAndFooter.DefaultHeader);
            if (HeaderAndFooter.DefaultFooter != null && HeaderAndFooter.DefaultFooter.Length > 0)
                IsConverting.NaturalPaging("oddFooter", HeaderAndFooter.DefaultFooter);
            if (HeaderAndFooter.DiffEvenPages)
            {
                IsConverting.NaturalPaging("evenHeader", HeaderAndFooter.EvenHeader);
                IsConverting.NaturalPaging("evenFooter", HeaderAndFooter.EvenFooter);
            }
            if (HeaderAndFooter.DiffFirstPage)
            {
                IsConverting.NaturalPaging("firstHeader", HeaderAndFooter.FirstHeader);
                IsConverting.NaturalPaging("firstFooter", HeaderAndFooter.FirstFooter);
            }

            IsConverting.Diagnostics();
        }


        /// <summary>
        /// Writes rowBreaks. This method and GetEndOfRun both call PlusEq, so they write in the
        /// same way and differ only in the break list and element name.
        /// </summary>
        private void CheckSwitch(NewImageDialog TooltipText)
        {
            IsConverting.OpenScope("rowBreaks");
            PlusEq(TooltipText.Paths.DefaultCharset);
            IsConverting.Diagnostics();
        }

        private void GetEndOfRun(NewImageDialog CorAppDomain2)
        {
            IsConverting.OpenScope("colBreaks");
            PlusEq(CorAppDomain2.Paths.JobBlockTime);
            IsConverting.Diagnostics();
        }

        /// <summary>
        /// Writes the breaks of one list into the already open container. When TestReconnect
        /// reports too many breaks, it throws ErrTooManyPageBreaks if the error actions ask for
        /// that. Otherwise it traces a warning when tracing is enabled and goes on writing.
        /// </summary>
        private void PlusEq(ArraySeq_char LengthInMeters)
        {
            if (LengthInMeters.TestReconnect())
            {
                if ((Structure.ErrorActions & TExcelFileErrorActions.ErrorOnTooManyPageBreaks) != 0)
                {
                    XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);
                }

                if (FlexCelTrace.Enabled)
                {
                    FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), Structure.ActiveFileName));
                }
            }

            // A count of zero or less leaves the container empty, because the caller has already
            // opened it.
            int Count = LengthInMeters.AddEndpoint();
            if (Count <= 0) return;

            // count and manualBreakCount get the same value because every brk written here is
            // marked man="true".
            IsConverting.ClassStart("count", Count);
            IsConverting.ClassStart("manualBreakCount", Count);
            checked
            {
                for (int i = 0; i < Count; i++)
                {
                    MinifyAssets Cur = LengthInMeters.ReadTokenFrom(i);
                    IsConverting.OpenScope("brk");
                    IsConverting.PeekReturnsVal("man", true, false);
                    IsConverting.ClassStart("id", Cur.WatermarkText);
                    // min and max are written only when they are positive. Zero leaves the
                    // attribute out.
                    if (Cur.SpaPackage3 > 0)
                        IsConverting.ClassStart("min", Cur.SpaPackage3);
                    if (Cur.ValidatorType > 0)
                        IsConverting.ClassStart("max", Cur.ValidatorType);
                    IsConverting.Diagnostics();
                }
            }
        }
        #endregion

        #region Custom Properties
        /// <summary>
        /// Writes an empty customProperties element with no attributes or children.
        /// </summary>
        private void LogSwitch(NewImageDialog ViewBag)
        {
            IsConverting.OpenScope("customProperties");

            IsConverting.Diagnostics();
        }
        #endregion
    }
}
