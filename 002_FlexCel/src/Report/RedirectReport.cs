/*
 * Implements the report commands that act on images, rows, columns, merged ranges and page breaks.
 * Each concrete class is a TemplateFile with its own TValueType. Its WriteMinKey override does its
 * work on the PluginLoader it receives and then hands off to the base WriteMinKey. Parameters are
 * parsed once, at construction: plain literals are kept in fields, and any other text becomes an
 * expression through ProgressDialog.TryHandlePaste and AssertPoint. Those expressions are
 * evaluated at write time through GetUnchecked, and their result is read from LazyGrid. In the
 * overrides that address cells, the first and third integers combine into a row and the second and
 * fourth into a column.
 */
using FlexCel.Core;
using System;


using FlexCel.Render;
using System.Runtime.CompilerServices;
using FlexCel.Pdf;


namespace FlexCel.Report
{
    /// <summary>
    /// This control represents the ImgFit command.
    /// </summary>
    internal class JsonArray: TemplateFile
    {
        /// <summary>
        /// Fit settings are built once in the constructor and handed to each write through
        /// PluginLoader.Dissoc.
        /// </summary>
        internal RedirectReport CenterOffset;

        private JsonArray(String table, TOneCellValue PSOnly, MediaType is64, MediaType Is_XAML, TOneCellValue isNeg, TOneCellValue SKDefer)
            : base(table, TValueType.ImgFit, -1)
        {
            CenterOffset = new RedirectReport(is64, Is_XAML, isNeg, SKDefer);
        }

        /// <summary>
        /// Builds the command from its raw parameter text, split into at most four slots. A slot
        /// left null keeps its default, so a call with no parameters yields ChunkSize for both
        /// modes and no expressions. Slots 0 and 1 are keywords for the row and column fit modes.
        /// Slots 2 and 3 are compiled into expressions, with Frst and Lst carrying the value that
        /// TryHandlePaste sets by reference on into AssertPoint.
        /// </summary>
        internal static JsonArray ReadElem(ExcelFile lFile, TextAnchorNode Anchor, HostControl anOthers, FlexCelReport lReport, TOneCellValue lTable, TRichString nomsg, TRichString Xram)
        {
            MediaType is64 = MediaType.ChunkSize;
            MediaType Is_XAML = MediaType.ChunkSize;
            TOneCellValue isNeg = null;
            TOneCellValue SKDefer = null;

            TRichString[] parms = new TRichString[4];
            ProgressDialog.InstallService(nomsg, Xram, parms, true);

            if (parms[0] != null)
            {
                is64 = TryProcess(parms[0].ToString());
            }

            if (parms[1] != null)
            {
                Is_XAML = AddChild(parms[1].ToString());
            }

            int Frst = -1;
            int Lst = -1;

            if (parms[2] != null)
            {
                isNeg = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(lFile, parms[2], ref Frst), lFile, Anchor, Frst, anOthers, lReport);
            }

            if (parms[3] != null)
            {
                SKDefer = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(lFile, parms[3], ref Lst), lFile, Anchor, Lst, anOthers, lReport);
            }

            return new JsonArray(nomsg.ToString(), lTable, is64, Is_XAML, isNeg, SKDefer);
        }


        /// <summary>
        /// Maps the row fit keyword case-insensitively. Empty or whitespace gives ChunkSize, InRow
        /// gives ReaderSettings, DontGrow gives Array0 and DontShrink gives OwnerTree. Any other
        /// text throws ErrInvalidImgFitParameter, naming InRow as the expected word. Only the
        /// emptiness check trims, so a keyword with surrounding spaces does not match and throws.
        /// </summary>
        private static MediaType TryProcess(String SKGETKEYWORD)
        {
            if (SKGETKEYWORD == null || SKGETKEYWORD.Trim().Length == 0) return MediaType.ChunkSize;
            if (String.Equals(SKGETKEYWORD, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return MediaType.ReaderSettings;
            if (String.Equals(SKGETKEYWORD, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return MediaType.Array0;
            if (String.Equals(SKGETKEYWORD, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return MediaType.OwnerTree;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter,
                SKGETKEYWORD, ReportTag.StrInRow);

            return MediaType.ChunkSize; //not reachable.
        }

        /// <summary>
        /// Same mapping for the column mode, with InCol in place of InRow both as the keyword and
        /// in the error message.
        /// </summary>
        private static MediaType AddChild(String SKDefer)
        {
            if (SKDefer == null || SKDefer.Trim().Length == 0) return MediaType.ChunkSize;
            if (String.Equals(SKDefer, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return MediaType.ReaderSettings;
            if (String.Equals(SKDefer, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return MediaType.Array0;
            if (String.Equals(SKDefer, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return MediaType.OwnerTree;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter,
                SKDefer, ReportTag.StrInCol);

            return MediaType.ChunkSize; //not reachable.
        }

        protected override void WriteMinKey(int WIDTHRANGEVALUE, int BEHAVIORID, int top, int WIDTHEXTRAVALUE, PluginLoader TARSum)
        {
            // Set before the base call so the fit settings are already in place when the base
            // WriteMinKey runs.
            TARSum.Dissoc = CenterOffset;
            base.WriteMinKey(WIDTHRANGEVALUE, BEHAVIORID, top, WIDTHEXTRAVALUE, TARSum);
        }
    }

    /// <summary>
    /// This control represents the ImgDelete command.
    /// </summary>
    internal class CacheMiss : TemplateFile
    {
        internal CacheMiss(String SideLink, TOneCellValue DataGroupLevel)
            : base(SideLink, TValueType.ImgDelete, -1)
        {
        }

        protected override void WriteMinKey(int Dups, int Weight, int Monthly, int style, PluginLoader ProgramFolder)
        {
            // Raises the ANSIBStr flag on the shared PluginLoader before the base write. This
            // command touches no cell itself.
            ProgramFolder.ANSIBStr = true;
            base.WriteMinKey(Dups, Weight, Monthly, style, ProgramFolder);
        }
    }

    /// <summary>
    /// This control represents the DeleteRow command.
    /// </summary>
    internal class XrdsStrings : TemplateFile
    {
        /// <summary>
        /// Template range of the DeleteRow command; only its Friend and AssertVar members are
        /// copied into each recorded range.
        /// </summary>
        BaseSource vmallocs;

        internal XrdsStrings(String SortOrder, TOneCellValue LastDayOfYear, BaseSource pngexternal)
            : base(SortOrder, TValueType.DeleteRow, -1)
        {
            vmallocs = pngexternal;
        }


        protected override void WriteMinKey(int INDICATORVALUE, int HEIGHTVALUE, int METADATAVALUE, int GanttChart, PluginLoader Status)
        {
            // Records a range only when the loader carries a GetAllUrl collection; otherwise the
            // write goes straight to the base. The new BaseSource takes the row and column indices
            // each shifted by one, with Friend and AssertVar kept from the template, so indices 4
            // and 7 give 5 and 8.
            if (Status.GetAllUrl != null)
            {
                BaseSource OleLinkOverLimit = new BaseSource(INDICATORVALUE + 1, vmallocs.Friend, vmallocs.AssertVar, HEIGHTVALUE + 1);
                Status.GetAllUrl.AddArguments(OleLinkOverLimit);
            }
            base.WriteMinKey(INDICATORVALUE, HEIGHTVALUE, METADATAVALUE, GanttChart, Status);
        }
    }

    /// <summary>
    /// This control represents the DeleteCol command.
    /// </summary>
    internal class VenuesResponse : TemplateFile
    {
        /// <summary>
        /// Template range of the DeleteCol command; only LocationsBag and VisualColors are copied
        /// into each recorded range.
        /// </summary>
        ModelDto2 small5;

        internal VenuesResponse(String Up, TOneCellValue EntrySeparator, ModelDto2 bigintNew)
            : base(Up, TValueType.DeleteCol, -1)
        {
            small5 = bigintNew;
        }


        protected override void WriteMinKey(int ALERTVALUE, int NAMEVALUE, int ARGOTHERVALUE, int DBNULLMAXVALUE, PluginLoader Authorization)
        {
            if (Authorization.GetAllUrl != null)
            {
                // Mirror of the DeleteRow case with the two index positions swapped. The column
                // index plus one goes first and the row index plus one goes last, so row 4, column
                // 7 yields 8 and 5.
                ModelDto2 range = new ModelDto2(NAMEVALUE + 1, small5.LocationsBag, small5.VisualColors, ALERTVALUE + 1);
                Authorization.GetAllUrl.AddArguments(range);
            }
            base.WriteMinKey(ALERTVALUE, NAMEVALUE, ARGOTHERVALUE, DBNULLMAXVALUE, Authorization);
        }
    }

    /// <summary>
    /// This object represents commands with lenght on a report. (i.e. Row, Col)
    /// </summary>
    internal abstract class SomeEnum : TemplateFile
    {
        /// <summary>
        /// Fixed size used when the first parameter is a plain number; it stays 0 in every other
        /// mode.
        /// </summary>
        private readonly double Weekday;
        /// <summary>
        /// Autofit percentage stored as a fraction, that is the literal divided by 100; 0 when
        /// missing or given as an expression.
        /// </summary>
        private readonly double SourceCode;
        /// <summary>
        /// Integer autofit parameter rounded from its literal; 0 when missing or given as an
        /// expression.
        /// </summary>
        private readonly int Git_locals;
        /// <summary>
        /// Minimum and maximum autofit limits. DontShrink sets the minimum to -1 and DontGrow sets
        /// the maximum to -1; each is 0 when no literal is given.
        /// </summary>
        private readonly double BackwardSlash;
        private readonly double SimpleConstraints;
        /// <summary>
        /// Mode parsed from the first parameter at construction; ReadCallSite returns it when slot
        /// 0 holds no expression.
        /// </summary>
        private readonly DynamicDrop sttsrt;
        /// <summary>
        /// Merged bounds of the command's cell, fetched on the first autofit write and reused
        /// afterwards.
        /// </summary>
        protected TXlsCellRange trivial;

        /// <summary>
        /// Expressions for parameters that were not literals, one slot for each parameter position
        /// from 0 to 4. A null slot means the matching literal field is used instead.
        /// </summary>
        private TOneCellValue[] Rsched = new TOneCellValue[5];

        /// <summary>
        /// Parses the parameters according to the mode. For Autofit, slot 1 is a percentage, slot 2
        /// an integer, and slots 3 and 4 the limits; any of them that is not a number is kept as an
        /// expression and its literal field is set to 0. Text other than Show, Hide or Autofit is
        /// treated as a number. If that number does not parse, every non-null parameter among the
        /// first five is compiled, so the array must hold at least five entries.
        /// </summary>
        internal SomeEnum(String tableDot, TOneCellValue ANETSum, TValueType DATECREATEDValue, TRichString[] BackgroundColor, ExcelFile Bottom, TextAnchorNode Later, HostControl Five, FlexCelReport quarts)
            : base(tableDot, DATECREATEDValue, -1)
        {

            String Name = CascadeMode.GetBase(BackgroundColor[0]).Trim();
            this.sttsrt = ParsePredicate(Name);

            DynamicDrop newWidth = this.sttsrt;
            switch (newWidth)
            {
                case DynamicDrop.HueDelta:
                    {
                        String ws = CascadeMode.GetBase(BackgroundColor[1]).Trim();
                        if (ws != null && ws.Length > 0)
                        {
                            double tmp;
                            if (GeoNearOptions.FindVariable(ws, System.Globalization.CultureInfo.InvariantCulture, out tmp))
                                this.SourceCode = tmp / 100;
                            else
                            {
                                this.SourceCode = 0;
                                int wildcard = -1;
                                Rsched[1] = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(Bottom, new TRichString(ws), ref wildcard), Bottom, Later, wildcard, Five, quarts);
                            }
                        }
                        else this.SourceCode = 0;

                        String ts = CascadeMode.GetBase(BackgroundColor[2]).Trim();

                        if (ts != null && ts.Length > 0)
                        {
                            double tmp;
                            if (GeoNearOptions.FindVariable(ts, System.Globalization.CultureInfo.InvariantCulture, out tmp))
                                this.Git_locals = Convert.ToInt32(tmp);
                            else
                            {
                                int wildcard = -1;
                                this.Git_locals = 0;
                                Rsched[2] = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(Bottom, new TRichString(ts), ref wildcard), Bottom, Later, wildcard, Five, quarts);
                            }
                        }
                        else this.Git_locals = 0;

                        GetExpires(BackgroundColor, out this.BackwardSlash, out this.SimpleConstraints, this.Rsched, Bottom, Later, Five, quarts);
                    }
                    break;
                case DynamicDrop.SnException:
                    {
                        double tmp;
                        if (GeoNearOptions.FindVariable(Name, System.Globalization.CultureInfo.InvariantCulture, out tmp))
                            this.Weekday = tmp;
                        else
                        {
                            // With no first parameter there is no size or mode, so the error lists
                            // Show, Hide and Autofit as the accepted words.
                            if (BackgroundColor[0] == null)
                                FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "",
                                    ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);

                            for (int i = 0; i < this.Rsched.Length; i++)
                            {
                                int RunningOnWeb = -1;
                                if (BackgroundColor[i] != null)
                                {
                                    Rsched[i] = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(Bottom, (TRichString)BackgroundColor[i].ToString().Trim(), ref RunningOnWeb), Bottom, Later, RunningOnWeb, Five, quarts);
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads the minimum (slot 3) and maximum (slot 4) autofit limits. A literal number or
        /// keyword is applied at once through ReadReference. Any other text becomes an expression
        /// in the matching ModifyDate slot, and that limit stays 0 until AddKey evaluates it on
        /// each write.
        /// </summary>
        private static void GetExpires(TRichString[] Effort, out double TheTableToSearch, out double RepDate, TOneCellValue[] ModifyDate, ExcelFile Clock, TextAnchorNode Sgl, HostControl joiner, FlexCelReport BusyVar)
        {
            TheTableToSearch = 0;
            RepDate = 0;

            for (int i = 0; i < 2; i++)
            {
                double Regionstring;
                MediaType FSQLVanillaTable;
                if (!TestMethodName(CascadeMode.GetBase(Effort[3 + i]).Trim(), out Regionstring, out FSQLVanillaTable))
                {
                    int where = -1;
                    ModifyDate[3 + i] = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(Clock, Effort[3 + i], ref where), Clock, Sgl, where, joiner, BusyVar);
                    continue;
                }

                ReadReference(ref TheTableToSearch, ref RepDate, i, Regionstring, FSQLVanillaTable);
            }
        }

        /// <summary>
        /// Classifies one limit parameter and returns false only for non-empty text that is neither
        /// DontShrink, DontGrow nor a number. DontShrink yields OwnerTree and DontGrow yields
        /// Array0. A number yields ReaderSettings with its value in Qtable, and empty or null text
        /// yields ReaderSettings with 0, which leaves the limit unchanged.
        /// </summary>
        private static bool TestMethodName(String UI_style, out double Qtable, out MediaType Threadstarttable)
        {
            Qtable = 0;
            Threadstarttable = MediaType.ReaderSettings;
            if (String.Equals(UI_style, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
            {
                Threadstarttable = MediaType.OwnerTree;
                return true;
            }

            if (String.Equals(UI_style, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
            {
                Threadstarttable = MediaType.Array0;
                return true;
            }

            if (UI_style != null && UI_style.Length > 0)
            {
                double tmp;
                if (GeoNearOptions.FindVariable(UI_style, System.Globalization.CultureInfo.InvariantCulture, out tmp))
                {
                    Qtable = tmp;
                    return true;
                }
                else return false;
            }
            else
            {
                Threadstarttable = MediaType.ReaderSettings;
                return true;
            }
        }

        /// <summary>
        /// Returns the display mode for one write. When slot 0 holds an expression, it is evaluated
        /// at these coordinates and its text is parsed, so a formula may choose Show, Hide, Autofit
        /// or, for anything else, a numeric size. Otherwise the mode fixed at construction is
        /// returned.
        /// </summary>
        protected DynamicDrop ReadCallSite(int TARVALUE, int VALVALUE, int the, int surcharge)
        {
            if (Rsched[0] != null)
            {
                PluginLoader VersionReport = new PluginLoader();
                Rsched[0].GetUnchecked(TARVALUE, VALVALUE, the, surcharge, VersionReport);
                String Name2 = CascadeMode.GetBase(VersionReport.LazyGrid);
                return ParsePredicate(Name2);
            }

            return sttsrt;
        }

        /// <summary>
        /// Matching is case-insensitive. Anything unmatched, including null, falls to SnException,
        /// which the callers treat as a numeric size.
        /// </summary>
        private static DynamicDrop ParsePredicate(string NextNode)
        {
            if (String.Equals(NextNode, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) return DynamicDrop.TokenProvider;
            if (String.Equals(NextNode, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) return DynamicDrop.LeaseLost;
            if (String.Equals(NextNode, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase)) return DynamicDrop.HueDelta;
            return DynamicDrop.SnException;
        }

        /// <summary>
        /// Computes the autofit limits for one write, starting from the literal values and
        /// overriding them with any evaluated expressions in slots 3 and 4. An expression that
        /// yields null sets its limit to 0, and a result that is neither a keyword nor a number
        /// throws ErrInvalidRowColParameters4. For example, a minimum literal of 5 and a maximum
        /// expression giving "DontGrow" return 5 and -1.
        /// </summary>
        protected void AddKey(int rcount, int ItemModel, int Unless, int HTMLCOLORVALUE, out double IncValue, out double MirrorCtrlPolicy)
        {
            IncValue = this.BackwardSlash;
            MirrorCtrlPolicy = SimpleConstraints;
            for (int i = 0; i < 2; i++)
                if (Rsched[i + 3] != null)
                {
                    PluginLoader ListInstallers = new PluginLoader();
                    Rsched[i + 3].GetUnchecked(rcount, ItemModel, Unless, HTMLCOLORVALUE, ListInstallers);
                    if (ListInstallers.LazyGrid == null)
                    {
                        CustomRelator(0, i, ref IncValue, ref MirrorCtrlPolicy);
                        continue;
                    }

                    String Name2 = ListInstallers.LazyGrid.ToString().Trim();
                    double Regionstring;
                    MediaType FSQLVanillaTable;
                    if (!TestMethodName(Name2, out Regionstring, out FSQLVanillaTable))
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, ListInstallers.LazyGrid, ReportTag.StrDontShrink, ReportTag.StrDontGrow);



                    ReadReference(ref IncValue, ref MirrorCtrlPolicy, i, Regionstring, FSQLVanillaTable);
                }
        }

        /// <summary>
        /// Applies one classified limit, with index 0 for the minimum and 1 for the maximum.
        /// DontShrink forces the minimum to -1 and DontGrow forces the maximum to -1, whatever the
        /// index. A number is stored in the slot for the index only when it is nonzero, so 0 or
        /// empty keeps the current value.
        /// </summary>
        private static void ReadReference(ref double Enu, ref double obj, int int9096, double New_created, MediaType gender_mixed)
        {
            switch (gender_mixed)
            {
                case MediaType.OwnerTree:
                    Enu = -1;
                    return;
                case MediaType.Array0:
                    obj = -1;
                    return;
            }

            if (New_created != 0)
                CustomRelator(New_created, int9096, ref Enu, ref obj);
        }


        /// <summary>
        /// Writes the value into the minimum for index 0 or into the maximum for index 1; any other
        /// index is reported as an internal error.
        /// </summary>
        private static void CustomRelator(double base_width, int HeadersBlob, ref double mirror3, ref double InnerPaginatedContainer)
        {
            switch (HeadersBlob)
            {
                case 0:
                    mirror3 = base_width;
                    return;
                case 1:
                    InnerPaginatedContainer = base_width;
                    return;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return;
            }
        }

        /// <summary>
        /// Numeric size for one write: the evaluated slot 0 expression when one is present, 0 when
        /// it evaluates to null, and otherwise the literal Weekday. A result that is not a number
        /// throws, naming Show, Hide and Autofit as the accepted words.
        /// </summary>
        protected double OnEnter1(int FILECHUNKS, int SECONDS, int BEHAVIORID, int BODYVALUE)
        {
            if (Rsched[0] != null)
            {
                PluginLoader Indent = new PluginLoader();
                Rsched[0].GetUnchecked(FILECHUNKS, SECONDS, BEHAVIORID, BODYVALUE, Indent);
                if (Indent.LazyGrid == null) return 0;
                double tmp;
                if (GeoNearOptions.FindVariable(Indent.LazyGrid.ToString(), System.Globalization.CultureInfo.InvariantCulture, out tmp))
                    return tmp;
                FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, Indent.LazyGrid.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
            }

            return Weekday;
        }

        /// <summary>
        /// Autofit percentage for one write. An evaluated slot 1 expression is divided by 100 just
        /// like the literal, so 150 gives 1.5. Null or blank yields 0, and non-numeric text throws
        /// ErrInvalidRowColParameters2.
        /// </summary>
        protected double MakePinnedType(int code, int Induplicates, int line_start, int IntRange)
        {
            if (Rsched[1] != null)
            {
                PluginLoader BytedAlphabet = new PluginLoader();
                Rsched[1].GetUnchecked(code, Induplicates, line_start, IntRange, BytedAlphabet);
                if (BytedAlphabet.LazyGrid == null) return 0;
                String Name2 = BytedAlphabet.LazyGrid.ToString().Trim();
                if (Name2 != null && Name2.Length > 0)
                {
                    double tmp;
                    if (GeoNearOptions.FindVariable(Name2, System.Globalization.CultureInfo.InvariantCulture, out tmp))
                        return tmp / 100;
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, Name2);
                }
                else return 0;
            }

            return SourceCode;
        }

        /// <summary>
        /// Integer autofit parameter for one write, taken from slot 2 when it holds an expression
        /// and from the literal otherwise. Null or blank yields 0, numbers are rounded with
        /// Convert.ToInt32, and anything else throws ErrInvalidRowColParameters3.
        /// </summary>
        protected int ModulusTest(int COUNTVALUE, int YEARVALUE, int Lease, int NAMEVALUE)
        {
            if (Rsched[2] != null)
            {
                PluginLoader Sub = new PluginLoader();
                Rsched[2].GetUnchecked(COUNTVALUE, YEARVALUE, Lease, NAMEVALUE, Sub);
                if (Sub.LazyGrid == null) return 0;
                String Name2 = Sub.LazyGrid.ToString().Trim();
                if (Name2 != null && Name2.Length > 0)
                {
                    double tmp;
                    if (GeoNearOptions.FindVariable(Name2, System.Globalization.CultureInfo.InvariantCulture, out tmp))
                        return Convert.ToInt32(tmp);
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, Name2);
                }
                else return 0;
            }
            return Git_locals;
        }

        /// <summary>
        /// Disposes the stored expressions only on an explicit dispose, after the base class has
        /// released its own resources.
        /// </summary>
        protected override void Dispose(bool noQuote)
        {
            base.Dispose(noQuote);
            if (noQuote)
            {
                foreach (TOneCellValue LastAccess6QF in Rsched)
                {
                    if (LastAccess6QF != null) LastAccess6QF.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// This control represents Col commands that format columns.
    /// </summary>
    internal class JsonTokenType : SomeEnum
    {
        /// <summary>
        /// Uses ColumnWidth as its value type and leaves all parameter parsing to the base
        /// constructor.
        /// </summary>
        internal JsonTokenType(String Columns, TOneCellValue NutsKeys, TRichString[] Duplicated, ExcelFile lccm, TextAnchorNode variadic, HostControl Indent, FlexCelReport SKDEFERValue)
            : base(Columns, NutsKeys, TValueType.ColumnWidth, Duplicated, lccm, variadic, Indent, SKDEFERValue)
        {
        }


        /// <summary>
        /// Acts only when the loader has a NoCode sheet. The target column is the second index plus
        /// one plus the column offset, so 2 and 3 give column 6. Show and Hide toggle visibility,
        /// Autofit marks the column, and any other mode sets a fixed width.
        /// </summary>
        protected override void WriteMinKey(int TARVALUE, int SECONDS, int METADATAVALUE, int SNDAYVALUE, PluginLoader APIVersion)
        {
            if (APIVersion.NoCode != null)
            {
                DynamicDrop said = ReadCallSite(TARVALUE, SECONDS, METADATAVALUE, SNDAYVALUE);
                switch (said)
                {
                    case DynamicDrop.TokenProvider:
                        APIVersion.NoCode.SetColHidden(SECONDS + 1 + SNDAYVALUE, false);
                        break;

                    case DynamicDrop.LeaseLost:
                            APIVersion.NoCode.SetColHidden(SECONDS + 1 + SNDAYVALUE, true);
                        break;

                    case DynamicDrop.HueDelta:
                        // The merged bounds are read once, at the template position without
                        // offsets, and cached for later writes. spans is true when that merge
                        // covers more than one column.
                        if (trivial == null) trivial = APIVersion.NoCode.CellMergedBounds(TARVALUE + 1, SECONDS + 1);

                        bool spans = trivial.ColCount > 1;

                        double minWidth;
                        double maxWidth;
                        AddKey(TARVALUE, SECONDS, METADATAVALUE, SNDAYVALUE, out minWidth, out maxWidth);

                        // The limits are scaled by 256 and rounded, so 5 becomes 1280 and a -1
                        // limit becomes -256.
                        APIVersion.NoCode.MarkColForAutofit(SECONDS + 1 + SNDAYVALUE, true, MakePinnedType(TARVALUE, SECONDS, METADATAVALUE, SNDAYVALUE), ModulusTest(TARVALUE, SECONDS, METADATAVALUE, SNDAYVALUE), (int)Math.Round(minWidth * 256), (int)Math.Round(maxWidth * 256), spans);
                        // ServerInfo is changed only while it is 0, so an earlier nonzero value is
                        // kept.
                        if (APIVersion.Nearest != null && (int)APIVersion.Nearest.ServerInfo == 0) APIVersion.Nearest.ServerInfo = MvxViewModel.HtmlRe;//al menos una columna se debe autofitear
                        break;

                    default:
                        // The size is scaled by 256 and rounded, so 10.5 gives 2688.
                        APIVersion.NoCode.SetColWidth(SECONDS + 1 + SNDAYVALUE, (int)Math.Round(OnEnter1(TARVALUE, SECONDS, METADATAVALUE, SNDAYVALUE) * 256));
                        break;
                }
            }
            base.WriteMinKey(TARVALUE, SECONDS, METADATAVALUE, SNDAYVALUE, APIVersion);
        }
    }

    /// <summary>
    /// MergeRange command. Its bounds come either from a named range found when the template is
    /// read, or from an expression evaluated on each write into a range name or reference. Those
    /// bounds are then offset and merged.
    /// </summary>
    internal class SentinelType : TemplateFile
    {
        /// <summary>
        /// Top row, left column, bottom row and right column of the range to merge, before any
        /// offsets are added.
        /// </summary>
        int PersistMode;
        int DocBody;
        int DomainModels;
        int InSource;
        /// <summary>
        /// Expression for the range text; it stays null when the name already resolved to a named
        /// range in the template.
        /// </summary>
        TOneCellValue FeatNeg;


        internal SentinelType(ExcelFile Tuple, TextAnchorNode SKPlacement, HostControl SKIndex, FlexCelReport resllt,
            String SKPlacementP, TOneCellValue HUEValue, String  Name)
            : base(SKPlacementP, TValueType.MergeRange, -1)
        {
            // A name found in the template fixes the bounds at once, and no expression is built.
            if (TestInnerEnums(Tuple, Name)) return;

            int metaData = -1;
            FeatNeg = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(Tuple, new TRichString(Name), ref metaData), Tuple, SKPlacement, metaData, SKIndex, resllt);
        }

        /// <summary>
        /// Looks up the name first on the active sheet and then with sheet 0, copying the bounds
        /// into the four fields on success. Returns false and leaves the fields untouched when
        /// neither lookup finds it.
        /// </summary>
        private bool TestInnerEnums(ExcelFile ImgDelete, string SKPlacementPM)
        {
            TXlsNamedRange SKPlacementPM1 = ImgDelete.GetNamedRange(SKPlacementPM, -1, ImgDelete.ActiveSheet);
            if (SKPlacementPM1 == null) SKPlacementPM1 = ImgDelete.GetNamedRange(SKPlacementPM, -1, 0);
            if (SKPlacementPM1 != null)
            {
                PersistMode = SKPlacementPM1.Top;
                DocBody = SKPlacementPM1.Left;
                DomainModels = SKPlacementPM1.Bottom;
                InSource = SKPlacementPM1.Right;
                return true;
            }

            return false;
        }

        protected override void WriteMinKey(int AssetPath, int Ambient, int AssetKind, int Sigma, PluginLoader OptionType)
        {
            if (FeatNeg != null)
            {
                PluginLoader DPLASource = new PluginLoader();
                // Evaluated with both offsets at 0; the offsets are added only at the merge below.
                FeatNeg.GetUnchecked(AssetPath, Ambient, 0, 0, DPLASource);
                String SKPlacementPM = CascadeMode.GetBase(DPLASource.LazyGrid);

                // The evaluated text is first tried as a named range in the output file. It is
                // parsed as a reference only when that lookup fails.
                if (OptionType.NoCode != null && !TestInnerEnums(OptionType.NoCode, SKPlacementPM))
                {
                    // Splitting on the range separator must give one or two parts. Two parts take
                    // the top-left corner from the first and the bottom-right from the second. A
                    // single part uses the same cell for both corners, so only that cell is
                    // merged.
                    String[] SKPlacementPM1 = SKPlacementPM.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
                    if (SKPlacementPM1 == null || (SKPlacementPM1.Length != 2 && SKPlacementPM1.Length != 1))
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRef, SKPlacementPM);

                    TCellAddress MOD = new TCellAddress(SKPlacementPM1[0]);
                    PersistMode = MOD.Row;
                    DocBody = MOD.Col;
                    if (SKPlacementPM1.Length > 1)
                        MOD = new TCellAddress(SKPlacementPM1[1]);

                    DomainModels = MOD.Row;
                    InSource = MOD.Col;
                }
            }

            // Rows are shifted by the third argument and columns by the fourth. With no
            // expression, the bounds from construction are reused. Without a NoCode sheet nothing
            // is merged.
            if (OptionType.NoCode != null) OptionType.NoCode.MergeCells(PersistMode + AssetKind, DocBody + Sigma, DomainModels + AssetKind, InSource + Sigma);

            base.WriteMinKey(AssetPath, Ambient, AssetKind, Sigma, OptionType);
        }
    }

    /// <summary>
    /// HPageBreak command: inserts a horizontal page break at the row given by the first index plus
    /// one plus the row offset.
    /// </summary>
    internal class MemberList : TemplateFile
    {
        internal MemberList(String end, TOneCellValue SKMoNTH)
            : base(end, TValueType.HPageBreak, -1)
        {
        }

        protected override void WriteMinKey(int WOLFRAMNAME, int ECHOVALUE, int encoder, int BYTESVALUE, PluginLoader SKPORT)
        {
            if (SKPORT.NoCode != null) SKPORT.NoCode.InsertHPageBreak(WOLFRAMNAME + 1 + encoder, true);
            base.WriteMinKey(WOLFRAMNAME, ECHOVALUE, encoder, BYTESVALUE, SKPORT);
        }
    }

    /// <summary>
    /// VPageBreak command: inserts a vertical page break at the column given by the second index
    /// plus one plus the column offset.
    /// </summary>
    internal class SpecialModel : TemplateFile
    {
        internal SpecialModel(String Consumables, TOneCellValue SKURATING)
            : base(Consumables, TValueType.VPageBreak, -1)
        {
        }

        protected override void WriteMinKey(int FILESEPVALUE, int STATUSVALUE, int NULLVALUE, int TARVALUE, PluginLoader GGVALUE)
        {
            if (GGVALUE.NoCode != null) GGVALUE.NoCode.InsertVPageBreak(STATUSVALUE + 1 + TARVALUE, true);
            base.WriteMinKey(FILESEPVALUE, STATUSVALUE, NULLVALUE, TARVALUE, GGVALUE);
        }
    }
}
