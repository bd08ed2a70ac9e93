/*
 * Reads and writes a workbook's document properties, charts, search, sort and option flags, mostly
 * by delegating to the HttpPortCmd and OnKey structures. Standard properties come from the
 * OnKey.Floating and OnKey.FdFamily holders when they exist. Otherwise they come from two OLE
 * property sets, which are parsed lazily from the ClassProps bytes and cached in SystemVersion and
 * ScrollTarget. Ids of 65535 and above address the DocumentSummaryInformation set, with 65535
 * subtracted. Custom properties are parsed once into OnKey.ColBegin, and AddTopLevel drops the
 * cached sets so the next read parses ClassProps again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    public partial class XlsFile : FlexCel.Core.ExcelFile
    {
        #region CustomDocProperties

        /// <summary>
        /// For each listed id, the holder's value is returned as soon as that holder exists, even
        /// when the value is null. Only a missing holder, or an id not in the switch, falls through
        /// to the raw property sets.
        /// </summary>
        internal override object SanitizeName(TPropertyId p)
        {
            switch (p)
            {
                case TPropertyId.Title: if (OnKey.Floating != null) return OnKey.Floating.TcpEnvelope; break;
                case TPropertyId.Subject: if (OnKey.Floating != null) return OnKey.Floating.OffParent; break;
                case TPropertyId.Author: if (OnKey.Floating != null) return OnKey.Floating.LeakDetector; break;
                case TPropertyId.Keywords: if (OnKey.Floating != null) return OnKey.Floating.Synchronous; break;
                case TPropertyId.Comments: if (OnKey.Floating != null) return OnKey.Floating.CallCache; break;
                case TPropertyId.Template: if (OnKey.FdFamily != null) return OnKey.FdFamily.EventMessage; break;
                case TPropertyId.LastSavedBy: if (OnKey.Floating != null) return OnKey.Floating.LastValueSent; break;
                case TPropertyId.RevisionNumber: if (OnKey.Floating != null) return OnKey.Floating.UniqueChains; break;
                case TPropertyId.NameOfCreatingApplication: if (OnKey.Floating != null) return OnKey.Floating.TokenList; break;
                case TPropertyId.Category: if (OnKey.Floating != null) return OnKey.Floating.UnlockedValue; break;
                case TPropertyId.Company: if (OnKey.FdFamily != null) return OnKey.FdFamily.Queue; break;
                case TPropertyId.Manager: if (OnKey.FdFamily != null) return OnKey.FdFamily.NiSource; break;
                // LinksBase never reaches GetRegisterSet. Without FdFamily it falls back on the
                // "_PID_LINKBASE" custom property converted by ExpectInt32, and a FlexCelException
                // there yields null.
                case TPropertyId.LinksBase:
                    {
                        if (OnKey.FdFamily != null) return OnKey.FdFamily.CapturedName;
                        try
                        {
                            return XmlDocRenderer.ExpectInt32(DoRead("_PID_LINKBASE"));
                        }
                        catch (FlexCelException)
                        {
                            return null;
                        }
                    }
                // Nullable dates are unboxed to a DateTime or returned as null; an empty date does
                // not fall back on the raw sets.
                case TPropertyId.CreateTimeDate: if (OnKey.Floating != null) { if (OnKey.Floating.MarkLocalA.HasValue) return OnKey.Floating.MarkLocalA.Value; return null; } break;
                case TPropertyId.LastSavedTimeDate: if (OnKey.Floating != null) { if (OnKey.Floating.FnDo18.HasValue) return OnKey.Floating.FnDo18.Value; return null; } break;
                case TPropertyId.LastPrinted: if (OnKey.Floating != null) { if (OnKey.Floating.TheModel.HasValue) return OnKey.Floating.TheModel.Value; return null; } break;
                case TPropertyId.Status: if (OnKey.Floating != null) return OnKey.Floating.ResolveResults; break;
                case TPropertyId.Version: if (OnKey.Floating != null) return OnKey.Floating.LightResource; break;
            }

            return GetRegisterSet(p);
        }

       
        /// <summary>
        /// Splits the id space in two. For example, 65537 becomes id 2 in
        /// DocumentSummaryInformation, while 2 stays id 2 in SummaryInformation. The checked
        /// conversions throw OverflowException on ids outside the int or uint range.
        /// </summary>
        internal override object GetRegisterSet(TPropertyId propertyId)
        {
            bool flag = checked((int)propertyId) >= 65535;

            if (flag) propertyId = (TPropertyId)checked((long)propertyId - 65535L);

            var gzipSerializer = ExecuteAsync(flag);

            // Null means the set could not be loaded, for example because ClassProps is null or
            // the stream is absent.
            if (gzipSerializer == null) return null;
            return gzipSerializer.AppendPolygon(checked((uint)propertyId));
        }

        /// <summary>
        /// Parses the requested set on first use and caches it in ScrollTarget or SystemVersion.
        /// The empty set is stored in the field before ClassProps or the stream is checked. So a
        /// first call that fails returns null, and later calls get that cached, empty set.
        /// </summary>
        private TOlePropertySet ExecuteAsync(bool documentSummary)
        {
            var gzipSerializer = documentSummary ? ScrollTarget : SystemVersion;

            if (gzipSerializer == null)
            {
                gzipSerializer = new TOlePropertySet();
                if (documentSummary) ScrollTarget = gzipSerializer;
                else SystemVersion = gzipSerializer;

                if (ClassProps == null) { return null; }

                using (MemoryStream mso = new MemoryStream(ClassProps))
                {
                    using (TOle2File ms = new TOle2File(mso))
                    {
                        if (documentSummary) { if (!ms.SoftWait("\u0005DocumentSummaryInformation", true)) { return null; } }
                        else { if (!ms.SoftWait("\u0005SummaryInformation", true)) { return null; } }

                        gzipSerializer.BeginSession(ms, documentSummary, 0);
                    }
                }
            }

            return gzipSerializer;
        }

        /// <summary>
        /// Lists the ids that hold a non-empty value. If either holder exists, only the holders are
        /// consulted; otherwise the raw OLE sets are. With simpleOnly, the result is filtered
        /// through SimpleNames.
        /// </summary>
        internal override TPropertyId[] EmitArrayStore(bool simpleOnly)
        {
            if (OnKey.Floating == null && OnKey.FdFamily == null)
            {
                return ParseHexString(simpleOnly);
            }

            return TestHours(simpleOnly);
        }

        /// <summary>
        /// Missing holders contribute nothing, and ids are appended in the fixed order of the calls
        /// below.
        /// </summary>
        private TPropertyId[] TestHours(bool simpleOnly)
        {
            List<TPropertyId> cpids = new List<TPropertyId>();
            if (OnKey.Floating != null)
            {
                GetConvention(cpids, simpleOnly, TPropertyId.Category, OnKey.Floating.UnlockedValue);
                GetConvention(cpids, simpleOnly, TPropertyId.Status, OnKey.Floating.ResolveResults);
                GetConvention(cpids, simpleOnly, TPropertyId.Author, OnKey.Floating.LeakDetector);
                GetConvention(cpids, simpleOnly, TPropertyId.LastSavedBy, OnKey.Floating.LastValueSent);
                GetConvention(cpids, simpleOnly, TPropertyId.Comments, OnKey.Floating.CallCache);
                GetConvention(cpids, simpleOnly, TPropertyId.Keywords, OnKey.Floating.Synchronous);
                GetConvention(cpids, simpleOnly, TPropertyId.RevisionNumber, OnKey.Floating.UniqueChains);
                GetConvention(cpids, simpleOnly, TPropertyId.Version, OnKey.Floating.LightResource);
                GetConvention(cpids, simpleOnly, TPropertyId.Subject, OnKey.Floating.OffParent);
                GetConvention(cpids, simpleOnly, TPropertyId.Title, OnKey.Floating.TcpEnvelope);
                // The ISO 8601 text only serves the emptiness test in GetConvention, so a date
                // that has a value is always listed.
                if (OnKey.Floating.MarkLocalA.HasValue) GetConvention(cpids, simpleOnly, TPropertyId.CreateTimeDate, FlxDateTime.ToISO8601(OnKey.Floating.MarkLocalA.Value));
                if (OnKey.Floating.FnDo18.HasValue) GetConvention(cpids, simpleOnly, TPropertyId.LastSavedTimeDate, FlxDateTime.ToISO8601(OnKey.Floating.FnDo18.Value));
                if (OnKey.Floating.TheModel.HasValue) GetConvention(cpids, simpleOnly, TPropertyId.LastPrinted, FlxDateTime.ToISO8601(OnKey.Floating.TheModel.Value));

                GetConvention(cpids, simpleOnly, TPropertyId.NameOfCreatingApplication, OnKey.Floating.TokenList);
            }

            if (OnKey.FdFamily != null)
            {
                GetConvention(cpids, simpleOnly, TPropertyId.Manager, OnKey.FdFamily.NiSource);
                GetConvention(cpids, simpleOnly, TPropertyId.Company, OnKey.FdFamily.Queue);
                GetConvention(cpids, simpleOnly, TPropertyId.Template, OnKey.FdFamily.EventMessage);
                GetConvention(cpids, simpleOnly, TPropertyId.LinksBase, OnKey.FdFamily.CapturedName);
            }
            
            return cpids.ToArray();
        }

        /// <summary>
        /// Adds id only when value is neither null nor "", and, under simpleOnly, only when
        /// SimpleNames accepts it.
        /// </summary>
        private static void GetConvention(List<TPropertyId> ids, bool simpleOnly, TPropertyId id, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (!simpleOnly || SimpleNames(id))
                {
                    ids.Add(id);
                }
            }
        }

        /// <summary>
        /// Keys of the SummaryInformation set are returned as they are, and keys of
        /// DocumentSummaryInformation are shifted up by 65535. This mirrors GetRegisterSet, so key
        /// 2 there becomes 65537 and reads back through SanitizeName.
        /// </summary>
        private TPropertyId[] ParseHexString(bool simpleOnly)
        {
            var sys1 = ExecuteAsync(false);
            var sys2 = ExecuteAsync(true);

            int notFound = sys1 == null ? 0 : sys1.IsConvertable.Count;
            int custom = sys2 == null ? 0 : sys2.IsConvertable.Count;
            // The sum of both counts is an upper bound, since filtered or empty entries are
            // skipped.
            List<TPropertyId> result = new List<TPropertyId>(checked(notFound + custom));

            if (notFound > 0)
            {
                foreach (uint k in sys1.IsConvertable.Keys)
                {
                    if (!simpleOnly || SimpleNames((TPropertyId)k))
                    {
                        if (AddUrlAcl(sys1.IsConvertable[k].YuiLoaderHttps)) result.Add((TPropertyId)k);
                    }
                }
            }

            if (custom > 0)
            {
                foreach (uint k in sys2.IsConvertable.Keys)
                {
                    if (!simpleOnly || SimpleNames((TPropertyId)checked(k + 65535u)))
                    {
                        if (AddUrlAcl(sys2.IsConvertable[k].YuiLoaderHttps)) result.Add((TPropertyId)checked(k + 65535u));
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Only null and the empty string count as absent. Any other object, such as a number, a
        /// date or a whitespace string, counts as present.
        /// </summary>
        private static bool AddUrlAcl(object value)
        {
            if (value == null) return false;
            string sv = value as string;
            if (sv != null && sv == "") return false;
            return true;
        }

        /// <summary>
        /// Accepts exactly 14 ids. RevisionNumber, LastSavedTimeDate, LastPrinted and
        /// NameOfCreatingApplication are among those left out, so simpleOnly drops them.
        /// </summary>
        private static bool SimpleNames(TPropertyId id)
        {
            switch (id)
            {
                case TPropertyId.Title:
                case TPropertyId.Subject:
                case TPropertyId.Author:
                case TPropertyId.Keywords:
                case TPropertyId.Comments:
                case TPropertyId.LastSavedBy:
                case TPropertyId.Template:
                case TPropertyId.Category:
                case TPropertyId.CreateTimeDate:
                case TPropertyId.Company:
                case TPropertyId.LinksBase:
                case TPropertyId.Manager:
                case TPropertyId.Status:
                case TPropertyId.Version:
                    return true;
                default:
                    return false;
            }
        }


        /// <summary>
        /// Creates both holders if either is missing, so afterwards SanitizeName and EmitArrayStore
        /// read from the holders instead of the raw sets. Ids not in the switch change nothing
        /// beyond that creation.
        /// </summary>
        internal override void SetCulture(TPropertyId id, string value)
        {
            Logical3();
            if (OnKey.Floating == null) OnKey.Floating = Indirection.ProcessDefault(this);
            if (OnKey.FdFamily == null) OnKey.FdFamily = XmlDocRenderer.ToInts(this);

            switch (id)
            {
                case TPropertyId.Title: OnKey.Floating.TcpEnvelope = value; break;
                case TPropertyId.Subject: OnKey.Floating.OffParent = value; break;
                case TPropertyId.Author: OnKey.Floating.LeakDetector = value; break;
                case TPropertyId.Keywords: OnKey.Floating.Synchronous = value; break;
                case TPropertyId.Comments: OnKey.Floating.CallCache = value; break;
                case TPropertyId.Template: OnKey.FdFamily.EventMessage = value; break;
                // Setting LastSavedBy also raises FNaked on the holder.
                case TPropertyId.LastSavedBy: OnKey.Floating.LastValueSent = value; OnKey.Floating.FNaked = true; break;
                case TPropertyId.RevisionNumber: OnKey.Floating.UniqueChains = value; break;
                case TPropertyId.Category: OnKey.Floating.UnlockedValue = value; break;
                case TPropertyId.Status: OnKey.Floating.ResolveResults = value; break;
                case TPropertyId.Manager: OnKey.FdFamily.NiSource = value; break;
                case TPropertyId.Company: OnKey.FdFamily.Queue = value; break;
                case TPropertyId.LinksBase: OnKey.FdFamily.CapturedName = value; break;
                // DateTime.TryParse uses the current culture. Text it cannot parse leaves the
                // stored date and Method1 untouched, with no error. Method1 is the flag that
                // PropertyA exposes.
                case TPropertyId.CreateTimeDate: {System.DateTime d; if (System.DateTime.TryParse(value, out d)) { OnKey.Floating.Method1 = true; OnKey.Floating.MarkLocalA = d; } break; }
                // Sets Alteration, the flag behind MemberFinder, only when the text parses.
                case TPropertyId.LastSavedTimeDate: {System.DateTime d; if (System.DateTime.TryParse(value, out d)) { OnKey.Floating.Alteration = true; OnKey.Floating.FnDo18 = d; } break; }
                // LastPrinted sets no flag, unlike the other two dates.
                case TPropertyId.LastPrinted: {System.DateTime d; if (System.DateTime.TryParse(value, out d)) { OnKey.Floating.TheModel = d; } break; }
                case TPropertyId.Version: OnKey.Floating.LightResource = value; break;
                // MetricsName is raised before TokenList is assigned, whatever the value.
                case TPropertyId.NameOfCreatingApplication: OnKey.Floating.MetricsName = true; OnKey.Floating.TokenList = value; break;
            }
        }

        /// <summary>
        /// Loads the custom properties if needed, then returns their names. When none were found,
        /// it falls back on ValidateResult.GetStringIndex&lt;string&gt;().
        /// </summary>
        internal override string[] ApiAsync()
        {
            SetDisplayName();
            if (OnKey.ColBegin == null) return ValidateResult.GetStringIndex<string>();
            return OnKey.ColBegin.AllChars1();
        }

        /// <summary>
        /// Returns TDocumentCustomProperty.Empty when no custom properties were loaded, so callers
        /// get a value rather than null.
        /// </summary>
        internal override  TDocumentCustomProperty DoRead(string name)
        {
            SetDisplayName();
            if (OnKey.ColBegin == null) return TDocumentCustomProperty.Empty;
            return OnKey.ColBegin.EvaluateNode(name);
        }

        /// <summary>
        /// Fills OnKey.ColBegin once from the DocumentSummaryInformation stream. Entry 0 holds an
        /// array of TryFinally items whose SharedSize is a property id and PrivateSize its display
        /// name. Each name is matched to the stored value of that id. For example, an item (2,
        /// "Client") paired with a string under id 2 registers "Client" with id 2. ColBegin stays
        /// null when the stream or entry 0 is missing, so later calls retry.
        /// </summary>
        private void SetDisplayName()
        {
            if (OnKey.ColBegin != null) return;
            if (ClassProps == null) return;

            using (MemoryStream msys = new MemoryStream(ClassProps))
            {
                using (TOle2File ms = new TOle2File(msys))
                {
                    if (!ms.SoftWait("\u0005DocumentSummaryInformation", true)) return;
                    var gzipSerializer = new TOlePropertySet();
                    gzipSerializer.BeginSession(ms, true, 1);
                    // A count above 1 requires entry 0 plus at least one value.
                    if (gzipSerializer.IsConvertable.Count > 1 && gzipSerializer.IsConvertable.TryGetValue(0, out var pids))
                    {
                        if (pids.YuiLoaderHttps is not object[] osSupport) return;
                        OnKey.ColBegin = new QueryViewModel();

                        for (int i = 0; i < osSupport.Length; i++)
                        {
                            // Names whose id has no stored value are skipped, and so are values
                            // whose type TOlePropertySet.WithDialect reports as Unknown.
                            if (osSupport[i] is FlexCel.Core.TryFinally pid && gzipSerializer.IsConvertable.TryGetValue((uint)pid.SharedSize, out var datatype))
                            {
                                string displayName = pid.PrivateSize;
                                var t = TOlePropertySet.WithDialect(datatype, out var value);
                                if (t != TDocumentCustomPropertyType.Unknown)
                                {
                                    // The checked conversion throws OverflowException when the id
                                    // does not fit an int.
                                    OnKey.ColBegin.FindAs(displayName, null, checked((int)pid.SharedSize), null, t, value);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates ColBegin empty, without going through SetDisplayName. Since SetDisplayName
        /// returns once ColBegin exists, stored custom properties are only kept if ApiAsync or
        /// DoRead ran before the first call here.
        /// </summary>
        internal override  void StartNow(string name, TDocumentCustomPropertyType propertyType, string value, int propertyId)
        {
            OnKey.ColBegin ??= new QueryViewModel();
            OnKey.ColBegin.AsUInt32(name, propertyType, value, propertyId);
        }

        /// <summary>
        /// Reads false while Floating is null, and the setter creates Floating first. This is the
        /// flag that SetCulture raises for a parsed CreateTimeDate.
        /// </summary>
        internal override  bool PropertyA
        {
            get { return OnKey.Floating == null ? false : OnKey.Floating.Method1; }
            set { if (OnKey.Floating == null) OnKey.Floating = Indirection.ProcessDefault(this); OnKey.Floating.Method1 = value; }
        }

        /// <summary>
        /// The same pattern as PropertyA, backed by the Alteration flag that SetCulture raises for
        /// LastSavedTimeDate.
        /// </summary>
        internal override  bool MemberFinder
        {
            get { return OnKey.Floating == null ? false : OnKey.Floating.Alteration; }
            set { if (OnKey.Floating == null) OnKey.Floating = Indirection.ProcessDefault(this); OnKey.Floating.Alteration = value; }
        }

        /// <summary>
        /// Resets the OnKey holders and drops both cached property sets, so the next read parses
        /// ClassProps again. ClassProps is then replaced by what GetCharAt writes from the old
        /// container. ClassProps must not be null here, because MemoryStream's constructor throws
        /// ArgumentNullException on null.
        /// </summary>
        internal override  void AddTopLevel()
        {
            Logical3();
            OnKey.SetFields();
            SystemVersion = null;
            ScrollTarget = null;

            using (MemoryStream msoin = new MemoryStream(ClassProps))
            {
                using (MemoryStream msoout = new MemoryStream())
                {
                    using (TOle2File ms = new TOle2File(msoin))
                    {
                        ms.GetCharAt(msoout, "Workbook", InsertCommand.HmacSha512);
                    }
                    ClassProps = msoout.ToArray();
                }
            }
        }

        /// <summary>
        /// Builds the connections from a field of HttpPortCmd.Globals together with StrictOpenXml.
        /// SetDataConnections writes the same field back, so the two methods round-trip.
        /// </summary>
        public override TDataConnections GetDataConnections()
        {
            return new WeirdEndPoint().AddKey(HttpPortCmd.Globals.jb7c4564f45fc475997254e94589b8ea5, StrictOpenXml);
        }

        public override void SetDataConnections(TDataConnections connections)
        {
            HttpPortCmd.Globals.jb7c4564f45fc475997254e94589b8ea5 = new PosDouble().HashSettings(connections, StrictOpenXml);
        }

        #region Charts
        /// <summary>
        /// NugetFile is used as a 1-based sheet index, hence the minus one.
        /// </summary>
        public override int ChartCount { get { Logical3(); return HttpPortCmd.Sheets[NugetFile - 1].w721a5941756f430195a72be5d24f20ac; } }

        /// <summary>
        /// A sheet that EnumProcesses rejects gets a fresh TCellList as chart context. With a null
        /// objectPath and a chart sheet, the sheet's own chart is returned and objectIndex is
        /// ignored. Otherwise objectIndex is 1-based and passed to MatchNumber minus one, so
        /// objectIndex 3 looks up object 2. Null comes back when no chart is there.
        /// </summary>
        public override ExcelChart GetChart(int objectIndex, string objectPath)
        {
            Logical3();
            TCellList appInsights;
            if (HttpPortCmd.EnumProcesses(NugetFile - 1))
            {
                appInsights = y589299e8740f4eb087f4d45060c5e1dd.FindContact;
            }
            else
            {
                appInsights = new TCellList(HttpPortCmd.Globals, null, null, false);
            }

            TChartSheet te = null;

            if (objectPath == null)
            {
                // The cast through object lets "as" yield null when the current sheet is not a
                // TChartSheet.
                te = (object)y589299e8740f4eb087f4d45060c5e1dd as TChartSheet;
            }

            if (te != null) return RegisterFile(te, appInsights);

            // ShortName receives the bounds 1 and ObjectCount together with FlxParam.ObjectIndex
            // for the given index and path.
            FlexCel.Core.ExcelFile.ShortName(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);

            te = y589299e8740f4eb087f4d45060c5e1dd.NonceLock.MatchNumber(objectIndex - 1, objectPath);
            if (te == null) return null;

            return RegisterFile(te, appInsights);
        }

        /// <summary>
        /// Picks XlsxChart only when TokenMissing exists and OnSizeMotion returns true; every other
        /// shape gets XlsChart with the same arguments.
        /// </summary>
        private ExcelChart RegisterFile(TChartSheet shape, TCellList context)
        {
            if (shape.TokenMissing != null && shape.TokenMissing.OnSizeMotion())
                return new XlsxChart(this, shape, context);

            return new XlsChart(this, shape, context);
        }

        /// <summary>
        /// Works only on sheets that EnumProcesses accepts, and throws
        /// ErrCantInsertAChartInANotWorksheet otherwise. The object count is captured before
        /// insertion to check afterwards that exactly one object was added.
        /// </summary>
        public override ExcelChart AddChart(TShapeProperties objProps, TChartType chartType, ChartStyle aChartStyle, bool roundedCorners)
        {
            if (!HttpPortCmd.EnumProcesses(NugetFile - 1)) FlxMessages.ThrowException(FlxErr.ErrCantInsertAChartInANotWorksheet);
            int objectCount = ObjectCount;

            var drawingProps = new TXlsxChartSpace();
            // The chart takes the workbook's 1904 date setting so its dates match the cells.
            drawingProps.ManagedMask = OptionsDates1904;
            // Extended styles are offset by 100, so style 5 extended gives 105 and style 5 plain
            // gives 5.
            drawingProps.EnvVarKey = aChartStyle.Id + (aChartStyle.IsExtended ? 100 : 0);
            drawingProps.OnStage = roundedCorners;
            drawingProps.PicasaWeb = new OneRowTable();
            drawingProps.PicasaWeb.CLIHeader = new TPlotArea();
            drawingProps.PicasaWeb.CLIHeader.GetExpecting(chartType, 0);
           
            
            TChartSheet newChart = new TChartSheet(f0f2b3cb5d56b49dfab76e9dcddbd9da3.Globals, true, new TChartRecords(f0f2b3cb5d56b49dfab76e9dcddbd9da3.Globals, drawingProps, (TObjectProperties)null), Guid.NewGuid());
            y589299e8740f4eb087f4d45060c5e1dd.NonceLock.SetStackTrace(this, y589299e8740f4eb087f4d45060c5e1dd, ActiveSheet, objProps, null, false, newChart);            
            // Any count other than one more than before throws ErrInternal, because
            // GetChart(ObjectCount, null) below assumes the new chart is the last object.
            if (ObjectCount != objectCount + 1) FlxMessages.ThrowException(FlxErr.ErrInternal);
            return GetChart(ObjectCount, null);
        }
        #endregion

        #region Search
        /// <summary>
        /// The request object carries the criteria and the date system. Redden walks Range from
        /// Start, by rows or by columns, and the match is read from StreamVersion once the walk
        /// ends.
        /// </summary>
        public override TCellAddress Find(object value, TXlsCellRange Range, TCellAddress Start, bool ByRows, bool CaseInsensitive, bool SearchInFormulas, bool WholeCellContents)
        {
            var rec = new AspNetRequest(OptionsDates1904, value, CaseInsensitive, SearchInFormulas, WholeCellContents);
            CloudBlockBlob.Redden(this, Range, Start, ByRows, rec);
            return rec.StreamVersion;
        }

        /// <summary>
        /// Uses the same walk with no start cell and ByRows false. The count returned comes from
        /// StateText after every match has been replaced and reported through ReplaceAction.
        /// </summary>
        public override int Replace(object oldValue, object newValue, TXlsCellRange Range, bool CaseInsensitive, bool SearchInFormulas, bool WholeCellContents, Action<TReplaceAction> ReplaceAction)
        {
            var rec = new JsonCodec(OptionsDates1904, oldValue, newValue, CaseInsensitive, SearchInFormulas, WholeCellContents, ReplaceAction);
            CloudBlockBlob.Redden(this, Range, null, false, rec);
            return rec.StateText;
        }
        #endregion

        #region Sort
        public override void Sort(TXlsCellRange Range, bool ByRows, int[] Keys, TSortOrder[] SortOrder, IComparer Comparer, TSortFormulaMode SortFormulaMode)
        {
            // Captured before sorting, so that trimming stops at the row count the sheet had
            // before.
            int rowCount = RowCount;
            // Only TSortFormulaMode.MoveFormulas passes true; every other mode passes false.
            LastWritten.ExtensionTest4(this, Range, ByRows, Keys, SortOrder, Comparer, SortFormulaMode == TSortFormulaMode.MoveFormulas);
            // The scratch line, past the used rows, leaves empty rows behind: they go, so that the used range stays.
            TCellList cells = UsingClauses.FindContact;
            while (cells.oc35139c6e941408bae3911419038ee0c > rowCount && cells.DetectAXFormat(cells.oc35139c6e941408bae3911419038ee0c) == 0) cells.TestNewDateYMD(cells.oc35139c6e941408bae3911419038ee0c - 1);
        }
        #endregion       

        #region Options
        /// <summary>
        /// True if dates are stored using the 1904 system instead of the 1900 system.
        /// </summary>
        public override bool OptionsDates1904 { 
            // The getter reads without calling Logical3, while the setter calls it first, as the
            // other Options accessors do. AddChart, Find and Replace read this flag.
            get { return HttpPortCmd.Globals.MarshalAs;}
            set { Logical3();
                HttpPortCmd.Globals.MarshalAs = value;}
        }

        public override bool OptionsR1C1 { 
            // Unlike the other options, this flag is stored on HttpPortCmd itself rather than on
            // its Globals.
            get {Logical3(); return HttpPortCmd.rd0f0ad53a906468291431bf754b43fe3;}
            set{Logical3(); HttpPortCmd.rd0f0ad53a906468291431bf754b43fe3 = value;}
        }

        public override bool OptionsSaveExternalLinkValues { 
            get {Logical3(); return HttpPortCmd.Globals.g0fa4e68e39244de1a2c015ca98e2f11d;} 
            set{Logical3(); HttpPortCmd.Globals.g0fa4e68e39244de1a2c015ca98e2f11d = value;}
        }

        public override bool OptionsPrecisionAsDisplayed { 
            get {Logical3(); return HttpPortCmd.Globals.ColumnStrProp1;}
            set{Logical3(); HttpPortCmd.Globals.ColumnStrProp1 = value;}
        }

        public override bool OptionsFullRecalcOnLoad
        {
            get{Logical3(); return HttpPortCmd.Globals.n34e11d148c7f47459c307a43e778eaa7;}
            set{Logical3(); HttpPortCmd.Globals.n34e11d148c7f47459c307a43e778eaa7 = value;}
        }

        public override int OptionsMultithreadRecalc
        {
            // The int value is passed through both ways with no range check in this code.
            get{Logical3(); return HttpPortCmd.Globals.f2e6316aa3435403199b52938e4757888;}
            set{Logical3(); HttpPortCmd.Globals.f2e6316aa3435403199b52938e4757888 = value;}
        }

        #endregion
    }
}
