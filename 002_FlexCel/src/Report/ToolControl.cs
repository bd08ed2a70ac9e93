/*
 * Implements report tags that change sheet layout while a report is generated: row heights and
 * column widths (show, hide, autofit or a fixed size), sheet visibility, global autofit settings,
 * merged ranges and page breaks. Each class parses its tag parameters once in its constructor. For
 * each parameter it keeps either a literal value or a compiled expression, and applies the effect
 * in ExecuteResult. ExecuteResult receives the zero-based row and column of the tag cell plus a
 * row and a column offset, and each override also calls the base version. The row and column
 * classes share ToolControl, whose protected helpers return the literal value or evaluate the
 * matching expression at the current cell.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    /// <summary>
    /// Shared logic for the row-height and column-width tags. The first parameter selects the mode.
    /// When it is neither a keyword nor a number it becomes an expression, and the mode is decided
    /// again at every cell.
    /// </summary>
    internal abstract class ToolControl: SkipException
    {
        /// <summary>
        /// Five parameter slots: slot 0 holds the mode or size, slot 1 the percentage adjustment,
        /// slot 2 the fixed adjustment, and slots 3 and 4 the two limits. A slot is filled only
        /// when its parameter was compiled as an expression. A null slot means the helper returns
        /// the cached literal field instead.
        /// </summary>
        private readonly TOneCellValue[] CachedGroupsData = new TOneCellValue[5];
        /// <summary>
        /// Fixed size, set when the first parameter is a plain number and read by GetHeight; it
        /// stays 0 for keyword modes.
        /// </summary>
        private readonly double	XmlMetadata2;
        /// <summary>
        /// Percentage adjustment divided by 100, so 110 is stored as 1.1; GenVar returns it when
        /// slot 1 is empty.
        /// </summary>
        private readonly double	OriginalStart;
        /// <summary>
        /// Fixed integer adjustment that TestJoin returns when slot 2 is empty.
        /// </summary>
        private readonly int Groups;
        /// <summary>
        /// First limit parsed from parameter 3; -1 stands for the don't-shrink keyword. It is the
        /// starting value in LeaseIdHeader.
        /// </summary>
        private readonly double Scrollable;
        /// <summary>
        /// Second limit parsed from parameter 4; -1 stands for the don't-grow keyword.
        /// </summary>
        private readonly double NoneBlobType;
        /// <summary>
        /// Mode decided at construction; SeqCountWorks falls back to it when slot 0 holds no
        /// expression.
        /// </summary>
        private readonly MvxCoordinates	QueueHash;
        /// <summary>
        /// Merged bounds of the tag cell, read from the output sheet on the first autofit run and
        /// reused on later runs.
        /// </summary>
        protected TXlsCellRange	ResetAllData;
        
        /// <summary>
        /// Parses ExportDir into the fields above. Only the autofit branch and the
        /// size-or-expression branch read more than the first entry; show and hide keep nothing but
        /// the mode.
        /// </summary>
        internal ToolControl(string ConvertLocale, TOneCellValue IsDebug, TValueType WsPath, TRichString[] ExportDir, ExcelFile CheckTest, FuncUtil AttributeGet, PowerSetting MessageId, FlexCelReport AddMail): 
            base(ConvertLocale, WsPath, -1)
        {
            // The first parameter, as plain text without surrounding spaces, decides which branch
            // runs.
            string SerialIds = LogWriter.RemoveHandlers(ExportDir[0]).Trim();
            QueueHash = BuildTextMap(SerialIds);

            switch (QueueHash)
            {
                // Autofit: parameters 1 and 2 are the adjustments and 3 and 4 the limits, and each
                // may be a number or an expression.
                case MvxCoordinates.WaitQueueSize:
                    string StyleMap = LogWriter.RemoveHandlers(ExportDir[1]).Trim();

                    // An empty or null parameter leaves the adjustment at 0.
                    if (StyleMap != null && StyleMap.Length > 0)
                    {
                        double Value = 0;
                        // A number is a percentage, so 120 is stored as 1.2. Any other text is
                        // compiled into slot 1 and evaluated per cell by GenVar.
                        if (FlexCel.Core.KVPair.FixUpOldFormat(StyleMap, CultureInfo.InvariantCulture, out Value))
                            OriginalStart = Value / 100;
                        else
                        {
                            OriginalStart = 0;

                            int VisObjSpecific = -1;
                            CachedGroupsData[1] = MockBuilder.ReadGuid(MockBuilder.ShowMenu(CheckTest, StyleMap, ref VisObjSpecific), CheckTest, AttributeGet, VisObjSpecific, MessageId, AddMail);
                        }
                    }
                    else
                        OriginalStart = 0;

                    // The fixed adjustment follows the same pattern. Convert.ToInt32 rounds to the
                    // nearest integer with ties to even, so 2.5 gives 2. An expression goes to
                    // slot 2 for TestJoin.
                    string ViewType = LogWriter.RemoveHandlers(ExportDir[2]).Trim();
                    if (ViewType != null && ViewType.Length > 0)
                    {
                        double Value = 0;
                        if (FlexCel.Core.KVPair.FixUpOldFormat(ViewType, CultureInfo.InvariantCulture, out Value))
                            Groups = Convert.ToInt32(Value);
                        else
                        {
                            int VisObjSpecific = -1;
                            Groups = 0;

                            CachedGroupsData[2] = MockBuilder.ReadGuid(MockBuilder.ShowMenu(CheckTest, ViewType, ref VisObjSpecific), CheckTest, AttributeGet, VisObjSpecific, MessageId, AddMail);
                        }
                    }
                    else
                        Groups = 0;

                    // SelectMedia handles parameters 3 and 4, writing both limits and any
                    // expression slots.
                    SelectMedia(ExportDir, out Scrollable, out NoneBlobType, CachedGroupsData, CheckTest, AttributeGet, MessageId, AddMail);
                    break;
                // Neither keyword: the first parameter is either a fixed size or an expression
                // that decides the mode or size per cell.
                case MvxCoordinates.Variant11:
                    double Default;
                    // A plain number is the fixed size; for example 15 later becomes a row height
                    // of 300 in ArrayShape.
                    if (FlexCel.Core.KVPair.FixUpOldFormat(SerialIds, CultureInfo.InvariantCulture, out Default))
                        XmlMetadata2 = Default;
                    else
                    {
                        // A null first parameter cannot be compiled, so it is reported as invalid
                        // together with the show, hide and autofit keywords.
                        if (ExportDir[0] == null) 
                            FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);

                        // Every non-null parameter is compiled into its slot, so the loop reads
                        // ExportDir up to index 4 and needs at least five entries. Null entries
                        // leave their slot empty, and the literal fields keep 0.
                        for (int i = 0; i < CachedGroupsData.Length; i++)
                        {
                            int VisObjSpecific = -1;
                            if (ExportDir[i] != null) CachedGroupsData[i] = MockBuilder.ReadGuid(MockBuilder.ShowMenu(CheckTest, ExportDir[i].ToString().Trim(), ref VisObjSpecific), CheckTest, AttributeGet, VisObjSpecific, MessageId, AddMail);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads the two limits from parameters 3 and 4, with both outputs starting at 0. A keyword
        /// or number is applied through VerifyToken. When CompareAlias rejects the text, it is
        /// compiled into slot i+3 for LeaseIdHeader to evaluate later.
        /// </summary>
        private static void SelectMedia(TRichString[] TableName, out double Config, out double SessionState, TOneCellValue[] SchemasEmail, ExcelFile ExportTraceError, FuncUtil FeatureVariation, PowerSetting CustomNamespace, FlexCelReport CodeNamespace)
        {
            Config = 0;
            SessionState = 0;

            for (int i = 0; i < 2; ++i)
            {
                if (!CompareAlias(LogWriter.RemoveHandlers(TableName[i + 3]).Trim(), out double XrdElements, out SkillResponses XtremwareVersion))
                {
                    int VisObjSpecific = -1;
                    SchemasEmail[i + 3] = MockBuilder.ReadGuid(MockBuilder.ShowMenu(ExportTraceError, TableName[i + 3], ref VisObjSpecific), ExportTraceError, FeatureVariation, VisObjSpecific, CustomNamespace, CodeNamespace);
                }
                else
                    VerifyToken(ref Config, ref SessionState, i, XrdElements, XtremwareVersion);
            }
        }

        /// <summary>
        /// Classifies a limit text, ignoring case. The don't-shrink keyword yields LoggerCache, the
        /// don't-grow keyword yields ToolbarTop, and a number yields its value with ServiceManager.
        /// Null or empty text is accepted with value 0. It returns false only for non-empty text
        /// that is neither a keyword nor a number.
        /// </summary>
        private static bool CompareAlias(string XrdAttributes, out double XrdValues, out SkillResponses Payload)
        {
            XrdValues = 0;
            Payload = SkillResponses.ServiceManager;
            if (string.Equals(XrdAttributes, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
            {
                Payload = SkillResponses.LoggerCache;
            }
            else if (string.Equals(XrdAttributes, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
            {
                Payload = SkillResponses.ToolbarTop;
            }
            else if (XrdAttributes != null && XrdAttributes.Length > 0)
            {
                double Default;
                if (FlexCel.Core.KVPair.FixUpOldFormat(XrdAttributes, CultureInfo.InvariantCulture, out Default))
                    XrdValues = Default;
                else
                    return (false);
            }

            return (true);
        }

        /// <summary>
        /// Returns the mode for the current cell. When slot 0 holds an expression, it is evaluated
        /// at this position and its text is mapped by BuildTextMap. A result that is not a keyword
        /// therefore yields Variant11, and the caller then reads the size through GetHeight.
        /// </summary>
        protected MvxCoordinates SeqCountWorks(int SatelliteIndex, int IsMerged, int DeleteState, int SettingsNode)
        {
            if (CachedGroupsData[0] != null)
            {
                TimerMessage HasBeenSeeked = new TimerMessage();
                CachedGroupsData[0].OpenSCManager(SatelliteIndex, IsMerged, DeleteState, SettingsNode, HasBeenSeeked);
                return BuildTextMap(LogWriter.RemoveHandlers(HasBeenSeeked.Committed2));
            }

            return QueueHash;
        }

        /// <summary>
        /// Maps the show, hide and autofit keywords to their modes, ignoring case. Any other text,
        /// null included, maps to Variant11, which callers treat as a size.
        /// </summary>
        private static MvxCoordinates BuildTextMap(string HasBeenSeeked)
        {
            if (string.Equals(HasBeenSeeked, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
            {
                return (MvxCoordinates.NumOfMessages);
            }
            if (string.Equals(HasBeenSeeked, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
            {
                return (MvxCoordinates.BaseCalendar);
            }
            if (string.Equals(HasBeenSeeked, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
            {
                return (MvxCoordinates.WaitQueueSize);
            }
            return (MvxCoordinates.Variant11);
        }
        
        /// <summary>
        /// Gives both limits for the current cell. It starts from the cached values and replaces
        /// each limit whose slot holds an expression. A null result sets that limit to 0. A result
        /// that CompareAlias rejects raises an error naming the shrink and grow keywords.
        /// </summary>
        protected void LeaseIdHeader(int StatusDetailData, int CreateId, int CurrentCount, int CurrentSubscriptions, out double NotPaged, out double NotPendingDelete)
        {
            NotPaged = Scrollable;
            NotPendingDelete = NoneBlobType;
            for (int i = 0; i < 2; ++i)
            {
                if (CachedGroupsData[i+3] != null)
                {
                    TimerMessage HasBeenSeeked = new TimerMessage();
                    CachedGroupsData[i + 3].OpenSCManager(StatusDetailData, CreateId, CurrentCount, CurrentSubscriptions, HasBeenSeeked);

                    if (HasBeenSeeked.Committed2 == null)
                    {
                        // Index 0 writes the first limit and index 1 the second.
                        GetUsers(0, i, ref NotPaged, ref NotPendingDelete);
                        continue;
                    }

                    if (!CompareAlias(HasBeenSeeked.Committed2.ToString().Trim(), out double XrdAttributes, out SkillResponses XrdElements))
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, HasBeenSeeked.Committed2, ReportTag.StrDontShrink, ReportTag.StrDontGrow);

                    VerifyToken(ref NotPaged, ref NotPendingDelete, i, XrdAttributes, XrdElements);
                }
            }
        }

        /// <summary>
        /// Applies one parsed limit. The don't-shrink keyword always sets the first output to -1
        /// and don't-grow always sets the second, whatever the index. A number goes to the output
        /// chosen by the index. A value of 0 leaves the output unchanged, so an empty parameter
        /// keeps the cached limit.
        /// </summary>
        private static void VerifyToken(ref double Delta, ref double MdsAppId, int XrdValues, double GameMapper, SkillResponses XrdElements)
        {
            switch (XrdElements)
            {
                case SkillResponses.LoggerCache:
                    Delta = -1;
                    break;
                case SkillResponses.ToolbarTop:
                    MdsAppId = -1;
                    break;
                default:
                    if (GameMapper != 0) GetUsers(GameMapper, XrdValues, ref Delta, ref MdsAppId);
                    break;
            }
        }

        /// <summary>
        /// Writes Init to the first output for index 0 or to the second for index 1. Any other
        /// index is an internal error, since only two limits exist.
        /// </summary>
        private static void GetUsers(double Init, int i1, ref double Request, ref double UpdatedUsersRequest)
        {
            switch (i1)
            {
                case 0:
                    Request = Init;
                    break;
                case 1:
                    UpdatedUsersRequest = Init;
                    break;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Gives the fixed size for the current cell. When slot 0 holds an expression, its result
        /// must be numeric: null gives 0, and other text raises the invalid-parameter error listing
        /// show, hide and autofit. Otherwise it returns the size parsed in the constructor.
        /// </summary>
        protected double GetHeight(int IsFooBarred, int FooBarNode, int IsMerged, int RecordDelete)
        {
            if (CachedGroupsData[0] != null)
            {
                TimerMessage HasBeenSeeked = new TimerMessage();
                CachedGroupsData[0].OpenSCManager(IsFooBarred, FooBarNode, IsMerged, RecordDelete, HasBeenSeeked);

                if (HasBeenSeeked.Committed2 == null)
                    return 0;

                double Default;
                if (FlexCel.Core.KVPair.FixUpOldFormat(HasBeenSeeked.Committed2.ToString(), CultureInfo.InvariantCulture, out Default))
                    return Default;
                
                FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, HasBeenSeeked.Committed2.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
            }

            return XmlMetadata2;
        }

        /// <summary>
        /// Percentage adjustment for the current cell, evaluated from slot 1 when it holds an
        /// expression. A numeric result is divided by 100, so 90 gives 0.9. Null or blank results
        /// give 0, and other text raises an error.
        /// </summary>
        protected double GenVar(int NamespaceIndex, int IsBlacklisted, int ModifierDefine, int CurrentCid)
        {
            if (CachedGroupsData[1] != null)
            {
                TimerMessage HasBeenSeeked = new TimerMessage();
                CachedGroupsData[1].OpenSCManager(NamespaceIndex, IsBlacklisted, ModifierDefine, CurrentCid, HasBeenSeeked);
                
                if (HasBeenSeeked.Committed2 == null)
                    return 0;

                string SettingsEmail = HasBeenSeeked.Committed2.ToString().Trim();
                if (SettingsEmail != null && SettingsEmail.Length > 0)
                {
                    double Value = 0;
                    if (FlexCel.Core.KVPair.FixUpOldFormat(SettingsEmail, CultureInfo.InvariantCulture, out Value))
                        return Value / 100;

                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, SettingsEmail);
                }
                else
                    return 0;
            }

            return OriginalStart;
        }

        /// <summary>
        /// Fixed adjustment for the current cell, computed like GenVar from slot 2 but not divided,
        /// and converted to an int with rounding.
        /// </summary>
        protected int TestJoin(int CurSelect, int IsCommitted, int TestDevice, int MediaUrl)
        {
            if (CachedGroupsData[2] != null)
            {
                TimerMessage HasBeenSeeked = new TimerMessage();

                CachedGroupsData[2].OpenSCManager(CurSelect, IsCommitted, TestDevice, MediaUrl, HasBeenSeeked);
                if (HasBeenSeeked.Committed2 == null) return (0);

                string SettingsEmail = HasBeenSeeked.Committed2.ToString().Trim();
                if (SettingsEmail != null && SettingsEmail.Length > 0)
                {
                    double Value = 0;
                    if (FlexCel.Core.KVPair.FixUpOldFormat(SettingsEmail, CultureInfo.InvariantCulture, out Value))
                        return Convert.ToInt32(Value);

                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, SettingsEmail);
                }
                else
                    return 0;
            }

            return Groups;
        }

        /// <summary>
        /// Disposes the base first, then every compiled expression slot, skipping empty ones; with
        /// false only the base is disposed.
        /// </summary>
        protected override void Dispose(bool Foorbar)
        {
            base.Dispose(Foorbar);

            if (Foorbar)
            {
                foreach (TOneCellValue ActiveTotals in CachedGroupsData)
                    ActiveTotals?.Dispose();
            }
        }
    }

    /// <summary>
    /// Row variant: passes TValueType.RowHeight to the base and applies the chosen mode to sheet
    /// rows.
    /// </summary>
    internal class ArrayShape:	ToolControl
    {
        internal ArrayShape(string HasBeenSeeked, TOneCellValue JavaTimeStamp, TRichString[] JavaDate, ExcelFile PackageVersion, FuncUtil DataJavaTimeStamp, PowerSetting XamlJavaDate, FlexCelReport ParentReport):
            base(HasBeenSeeked, JavaTimeStamp, TValueType.RowHeight, JavaDate, PackageVersion, DataJavaTimeStamp, XamlJavaDate, ParentReport)
        {
        }

        /// <summary>
        /// Acts only when WcfAccessToken is set. MessageId and RecordTag are the zero-based row and
        /// column of the tag cell, and FileCount is the row offset. So with MessageId 4 and
        /// FileCount 2, row 7 is changed.
        /// </summary>
        protected override void ExecuteResult(int MessageId, int RecordTag, int FileCount, int AllFolders, TimerMessage DbConnection)
        {
            if (DbConnection.WcfAccessToken != null)
            {
                switch (SeqCountWorks(MessageId, RecordTag, FileCount, AllFolders))
                {
                    case MvxCoordinates.NumOfMessages: DbConnection.WcfAccessToken.SetRowHidden(MessageId + 1 + FileCount, false); break;
                    case MvxCoordinates.BaseCalendar: DbConnection.WcfAccessToken.SetRowHidden(MessageId + 1 + FileCount, true); break;
                    case MvxCoordinates.WaitQueueSize:
                        // The merged bounds are read once, on the first autofit run. They tell
                        // MarkRowForAutofit whether the tag cell spans more than one row.
                        if (ResetAllData == null) ResetAllData = DbConnection.WcfAccessToken.CellMergedBounds(MessageId + 1, RecordTag + 1);
                        bool ExtractIds = ResetAllData.RowCount > 1;
                        
                        // Limits, percentage and fixed adjustment are each evaluated at this cell.
                        // Limits are multiplied by 20 and rounded, so 12.5 becomes 250 and a -1
                        // keyword marker becomes -20.
                        LeaseIdHeader(MessageId, RecordTag, FileCount, AllFolders, out double Request, out double UpdatedUsersRequest);
                        DbConnection.WcfAccessToken.MarkRowForAutofit(MessageId + 1 + FileCount, true, GenVar(MessageId, RecordTag, FileCount, AllFolders), TestJoin(MessageId, RecordTag, FileCount, AllFolders), (int)Math.Round(Request * 20), (int)Math.Round(UpdatedUsersRequest * 20), ExtractIds);
                        // Transactional is changed only while it still holds its default value, so
                        // a value already set is kept.
                        if (DbConnection.OffThunk != null && DbConnection.OffThunk.Transactional == default(AllUsersReader))
                            DbConnection.OffThunk.Transactional = AllUsersReader.ShortTypeName;
                        break;
                    // No keyword matched: GetHeight evaluates slot 0 again if needed, and the size
                    // times 20, rounded, becomes the row height.
                    default: DbConnection.WcfAccessToken.SetRowHeight(MessageId + 1 + FileCount, (int)Math.Round(GetHeight(MessageId, RecordTag, FileCount, AllFolders) * 20)); break;
                }
            }

            // The base runs in every case, including when no workbook was available.
            base.ExecuteResult(MessageId, RecordTag, FileCount, AllFolders, DbConnection);
        }
    }

    /// <summary>
    /// Column variant of the same logic. It uses TValueType.ColumnWidth, the column plus the column
    /// offset, and a factor of 256 instead of 20.
    /// </summary>
    internal class Convertible: ToolControl
    {
        internal Convertible(string ReadCustomKeys, TOneCellValue MoreDelta, TRichString[] RePaths, ExcelFile ForeignKeys, FuncUtil SrTrackId, PowerSetting StringSdRefId, FlexCelReport AllXmls):
            base(ReadCustomKeys, MoreDelta, TValueType.ColumnWidth, RePaths, ForeignKeys, SrTrackId, StringSdRefId, AllXmls)
        {
        }

        /// <summary>
        /// TestService is the zero-based column and RoomId the column offset. On the first autofit
        /// run, the merged bounds decide whether the cell spans more than one column.
        /// </summary>
        protected override void ExecuteResult(int SharedFlags, int TestService, int DogFood, int RoomId, TimerMessage LoadConfig)
        {
            if (LoadConfig.WcfAccessToken != null)
            {
                switch (SeqCountWorks(SharedFlags, TestService, DogFood, RoomId))
                {
                    case MvxCoordinates.NumOfMessages: LoadConfig.WcfAccessToken.SetColHidden(TestService + 1 + RoomId, false); break;
                    case MvxCoordinates.BaseCalendar: LoadConfig.WcfAccessToken.SetColHidden(TestService + 1 + RoomId, true); break;
                    case MvxCoordinates.WaitQueueSize:
                        if (ResetAllData == null) ResetAllData = LoadConfig.WcfAccessToken.CellMergedBounds(SharedFlags + 1, TestService + 1);
                        bool StorageKey = ResetAllData.ColCount > 1;

                        LeaseIdHeader(SharedFlags, TestService, DogFood, RoomId, out double Request, out double UpdatedUsersRequest);
                        // Limits are multiplied by 256 and rounded, so 8.5 becomes 2176 and a -1
                        // marker becomes -256.
                        LoadConfig.WcfAccessToken.MarkColForAutofit(TestService + 1 + RoomId, true, GenVar(SharedFlags, TestService, DogFood, RoomId), TestJoin(SharedFlags, TestService, DogFood, RoomId), (int)Math.Round(Request * 256), (int)Math.Round(UpdatedUsersRequest * 256), StorageKey);
                        if (LoadConfig.OffThunk != null && LoadConfig.OffThunk.Transactional == default(AllUsersReader))
                            LoadConfig.OffThunk.Transactional = AllUsersReader.ShortTypeName;
                        break;
                    // Fixed width: a value of 10 is set as 2560.
                    default: LoadConfig.WcfAccessToken.SetColWidth(TestService + 1 + RoomId, (int)Math.Round(GetHeight(SharedFlags, TestService, DogFood, RoomId) * 256)); break;
                }
            }
            
            base.ExecuteResult(SharedFlags, TestService, DogFood, RoomId, LoadConfig);
        }
    }

    /// <summary>
    /// Sheet visibility tag: the first parameter is parsed once, and every run sets the output
    /// sheet to that state.
    /// </summary>
    internal class MapperRegistry: SkipException
    {
        private TXlsSheetVisible Checksum;
        
        internal MapperRegistry(string ExportedXml, TOneCellValue CreateDev, TRichString[] NewRegistryTest, ExcelFile ModelRoot, FuncUtil StringAccount, PowerSetting PollIntervalPath, FlexCelReport AllSerials): 
            base(ExportedXml, TValueType.SheetVisible, -1)
        {
            string EmptyEmail = LogWriter.RemoveHandlers(NewRegistryTest[0]).Trim();
            // Only the first parameter is read, and it is never compiled as an expression.
            Checksum = PrintInteger(EmptyEmail);
        }

        /// <summary>
        /// Accepts the show, hide and very-hide keywords, ignoring case. Any other text, null
        /// included, raises the invalid sheet-visible error listing the three keywords.
        /// </summary>
        private static TXlsSheetVisible PrintInteger(string SchemeMap)
        {
            if (string.Equals(SchemeMap, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
            {
                return (TXlsSheetVisible.Visible);
            }
            if (string.Equals(SchemeMap,  ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) 
            {
                return (TXlsSheetVisible.Hidden);
            }
            if (string.Equals(SchemeMap, ReportTag.StrVeryHide, StringComparison.OrdinalIgnoreCase))
            {
                return (TXlsSheetVisible.VeryHidden);
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidSheetVisibleParameters, SchemeMap, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrVeryHide);
            return (TXlsSheetVisible.Visible);
        }
        
        protected override void ExecuteResult(int SatelliteIndex, int RedirectAttributes, int ModifierCid, int ModifierDefine, TimerMessage CollectionName)
        {
            // Without an output workbook nothing is set, but the base still runs.
            if (CollectionName.WcfAccessToken != null) CollectionName.WcfAccessToken.SheetVisible = Checksum;
            base.ExecuteResult(SatelliteIndex, RedirectAttributes, ModifierCid, ModifierDefine, CollectionName);
        }
    }

    /// <summary>
    /// Global autofit settings tag. Its text parameters are validated once in the constructor, and
    /// each run copies the results into OffThunk.
    /// </summary>
    internal class BlobAttributes: SkipException
    {
        /// <summary>
        /// Set to InitialType only for the autofit-on keyword; the off keyword leaves the default
        /// value.
        /// </summary>
        private readonly AllUsersReader DefList;
        private readonly bool RuntimeErrorId;
        /// <summary>
        /// Percentage adjustment as a fraction, 1 when the parameter is empty.
        /// </summary>
        private readonly double NullResult;
        /// <summary>
        /// Fixed adjustment, 0 when the parameter is empty.
        /// </summary>
        private readonly int Renderer;
        /// <summary>
        /// How merged cells are autofitted; PrepareEmit also writes it.
        /// </summary>
        private TAutofitMerged Hidden;
        
        internal BlobAttributes(string ArgsGenericMethodDefinition, TOneCellValue BaseloadConfig, string Result, string IsValid, string ResultBeconId, string RegionRepeat, string RangeBeconId):
            base(ArgsGenericMethodDefinition, TValueType.AutofitSettings, -1)
        {
            // Any value other than the on and off keywords, null included, raises the invalid
            // global autofit error.
            if (string.Equals(Result, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
            {
                DefList = AllUsersReader.InitialType;
            }
            else if (!string.Equals(Result, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, Result, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);
            }

            // The keep setting must be one of its two keywords; anything else raises the same
            // error with those keywords listed.
            if (string.Equals(IsValid, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
            {
                RuntimeErrorId = true;
            }
            else if (string.Equals(IsValid, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase)) 
            {
                RuntimeErrorId = false;
            }
            else
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, IsValid, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);
            }
            
            // Empty means 1; a number is a percentage, so 80 is stored as 0.8. Non-numeric text
            // raises an error.
            if (ResultBeconId == null || ResultBeconId.Length == 0)
                NullResult = 1;
            else
            {
                double Value = 0; 
                if (FlexCel.Core.KVPair.FixUpOldFormat(ResultBeconId, CultureInfo.InvariantCulture, out Value))
                    NullResult = Value / 100;
                else
                    FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, ResultBeconId);
            }

            // The fixed adjustment is rounded to an int and is 0 when empty.
            if (RegionRepeat == null || RegionRepeat.Length == 0)
                Renderer = 0;
            else
            { 
                double Value = 0; 
                if (FlexCel.Core.KVPair.FixUpOldFormat(RegionRepeat, CultureInfo.InvariantCulture, out Value))
                    Renderer = Convert.ToInt32(Value);
                else
                    FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, RegionRepeat);
            }

            // Merged mode: empty text selects the last cell. Then the none and balanced keywords
            // are matched exactly, ignoring case.
            if (RangeBeconId == null || RangeBeconId.Length == 0)
            {
                Hidden = TAutofitMerged.OnLastCell; return;
            }
                
            if (string.Equals(RangeBeconId, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
            {
                Hidden = TAutofitMerged.None; return;
            }

            if (string.Equals(RangeBeconId, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
            {
                Hidden = TAutofitMerged.Balanced;
                return;
            }

            // Each PrepareEmit returns false only when its prefix does not match, so the error
            // below is raised only when neither prefix matches. The first keyword takes '+' and
            // offsets 0 to 4, and the last keyword takes '-'.
            if (!PrepareEmit(RangeBeconId, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell) &&
                !PrepareEmit(RangeBeconId, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, RangeBeconId, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
        }
        
        /// <summary>
        /// Parses a prefix keyword followed by an optional signed offset into Hidden. It returns
        /// false when the prefix does not match; otherwise it sets Hidden and returns true, or
        /// raises the invalid merged-autofit error. With the first keyword and '+1', the sign is
        /// dropped, 1 parses and OnSecondCell is chosen; '+5' is out of range for five options.
        /// </summary>
        private bool PrepareEmit(string XrdAttributes, string Founcollectionname, string XrdValues, params TAutofitMerged[] DefAssets)
        {
            if (!XrdAttributes.StartsWith(Founcollectionname, StringComparison.OrdinalIgnoreCase))
                return (false);

            string SettingsEmail = XrdAttributes.Substring(Founcollectionname.Length).Trim();
            // The bare keyword selects the first option given, OnFirstCell or OnLastCell.
            if (SettingsEmail.Length == 0)
            {
                Hidden = DefAssets[0];
                return (true);
            }

            // The sign is compared ordinally, so the last keyword followed by '+' is rejected.
            if (!SettingsEmail.StartsWith(XrdValues, StringComparison.Ordinal))
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, XrdAttributes, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

            SettingsEmail = SettingsEmail.Substring(1);
            double Value = 0;
            if (FlexCel.Core.KVPair.FixUpOldFormat(SettingsEmail, CultureInfo.InvariantCulture, out Value))
            {
                // Convert.ToInt32 rounds, so an offset of 1.4 selects index 1.
                int HasBeenSeeked = Convert.ToInt32(Value);
                if (HasBeenSeeked < 0 || HasBeenSeeked >= DefAssets.Length)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, XrdAttributes, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

                Hidden = DefAssets[HasBeenSeeked];
                return (true);
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, XrdAttributes, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            return (false);
        }

        /// <summary>
        /// Here the base runs first. All five settings are then copied on every call, when OffThunk
        /// is present.
        /// </summary>
        protected override void ExecuteResult(int CompleteCid, int QueueConstraint, int TestConstraint, int OldConstraint, TimerMessage NamePort)
        {
            base.ExecuteResult(CompleteCid, QueueConstraint, TestConstraint, OldConstraint, NamePort);

            if (NamePort.OffThunk != null)
            {
                NamePort.OffThunk.Transactional = DefList;
                NamePort.OffThunk.RequestBodyKey = NullResult;
                NamePort.OffThunk.MachineHash = Renderer;
                NamePort.OffThunk.MinFlushDelay = RuntimeErrorId;
                NamePort.OffThunk.Alteration = Hidden;
            }
        }
    }

    /// <summary>
    /// Merge-range tag. The range is fixed at construction from a template name, or computed at
    /// each run from an expression whose result is a name or a cell reference. The stored corners
    /// are shifted by the row and column offsets and merged.
    /// </summary>
    internal class SubDestination: SkipException
    {
        /// <summary>
        /// The four fields hold the last resolved range: ExceptionRef the left column, DataRecord
        /// the top row, ExternKeyword the bottom row and PowerSaver the right column.
        /// </summary>
        private int		ExceptionRef;
        private int DataRecord;
        private int ExternKeyword;
        private int PowerSaver;
        /// <summary>
        /// Compiled range expression; it stays null when the parameter named a range in the
        /// template.
        /// </summary>
        private readonly TOneCellValue Chain;
        
        internal SubDestination(ExcelFile CompletePatch, FuncUtil ServiceNameRegistry, PowerSetting DependenciesLone, FlexCelReport AllWorkspaces, string OpeningState, TOneCellValue RecordPath, string RangeFilter):
            base(OpeningState, TValueType.MergeRange, -1)
        {
            // A name found in the template fixes the range, and no expression is compiled.
            if (GetRecipient(CompletePatch, RangeFilter)) return;
            int VisObjSpecific = -1;
            Chain = MockBuilder.ReadGuid(RangeFilter, CompletePatch, ServiceNameRegistry, VisObjSpecific, DependenciesLone, AllWorkspaces);
        }

        /// <summary>
        /// Looks the name up first in the active sheet, then with sheet index 0. When found, it
        /// copies the bounds into the four fields and returns true; otherwise it leaves them
        /// unchanged.
        /// </summary>
        private bool GetRecipient(ExcelFile MergeChange, string WebSocketUrl)
        {
            TXlsNamedRange Sessions = MergeChange.GetNamedRange(WebSocketUrl, -1, MergeChange.ActiveSheet);
            if (Sessions == null) Sessions = MergeChange.GetNamedRange(WebSocketUrl, -1, 0);
            if (Sessions != null)
            {
                DataRecord = Sessions.Top;
                ExceptionRef = Sessions.Left;
                ExternKeyword = Sessions.Bottom;
                PowerSaver = Sessions.Right;
                return (true);
            }

            return (false);
        }

        protected override void ExecuteResult(int TestData, int CloseData, int SettingsData, int LqvRoom, TimerMessage DbLqvRoom)
        {
            if (Chain != null)
            {
                TimerMessage HasBeenSeeked = new TimerMessage();
                // The expression is evaluated at the tag cell with zero offsets; offsets are added
                // only when merging.
                Chain.OpenSCManager(TestData, CloseData, 0, 0, HasBeenSeeked);
                string File = LogWriter.RemoveHandlers(HasBeenSeeked.Committed2);
                // A result that names a range in the output workbook is used directly; otherwise
                // it is read as one or two cell references.
                if (DbLqvRoom.WcfAccessToken != null && !GetRecipient(DbLqvRoom.WcfAccessToken, File))
                {
                    // Splitting on the range-separator character must give one or two parts. A
                    // single reference yields a one-cell range whose two corners are the same
                    // cell.
                    string[] MyReadFile = File.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
                    if (MyReadFile == null || (MyReadFile.Length != 2 && MyReadFile.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, File);
                    // For 'B2:C3' the corners are row 2, column 2 and row 3, column 3. With a row
                    // offset of 5, the merge covers rows 7 to 8 and columns 2 to 3.
                    TCellAddress SettingPath = new TCellAddress(MyReadFile[0]);
                    DataRecord = SettingPath.Row;
                    ExceptionRef = SettingPath.Col;
                    if (MyReadFile.Length > 1)
                        SettingPath = new TCellAddress(MyReadFile[1]);

                    ExternKeyword = SettingPath.Row;
                    PowerSaver = SettingPath.Col;
                }
            }

            // When Chain is null, the bounds stored by the constructor are used on every run.
            if (DbLqvRoom.WcfAccessToken != null) DbLqvRoom.WcfAccessToken.MergeCells(DataRecord + SettingsData, ExceptionRef + LqvRoom, ExternKeyword + SettingsData, PowerSaver + LqvRoom);
            
            base.ExecuteResult(TestData, CloseData, SettingsData, LqvRoom, DbLqvRoom);
        }
    }

    /// <summary>
    /// Horizontal page break tag; it keeps no parameters.
    /// </summary>
    internal class AlphaFixture: SkipException
    {
        internal AlphaFixture(string IsIndexed, TOneCellValue UFileContents):
            base(IsIndexed, TValueType.HPageBreak, -1)
        {
        }

        protected override void ExecuteResult(int HasBeenSeek, int FooBarDeleteData, int PageKeyCode, int IsQueued, TimerMessage IsCollected)
        {
            // The break goes at the one-based row of the tag cell plus the row offset.
            if (IsCollected.WcfAccessToken != null) IsCollected.WcfAccessToken.InsertHPageBreak(HasBeenSeek + 1 + PageKeyCode, true);
            base.ExecuteResult(HasBeenSeek, FooBarDeleteData, PageKeyCode, IsQueued, IsCollected);
        }
    }

    /// <summary>
    /// Vertical page break tag, mirroring AlphaFixture for columns.
    /// </summary>
    internal class FooLayout: SkipException
    {
        internal FooLayout(string UMode, TOneCellValue FakeSuper): 
            base(UMode, TValueType.VPageBreak, -1)
        {
        }

        protected override void ExecuteResult(int TestData, int ClieckEvent, int ScreenKey, int FirstUsers, TimerMessage BaseDate)
        {
            // The break goes at the one-based column of the tag cell plus the column offset.
            if (BaseDate.WcfAccessToken != null) BaseDate.WcfAccessToken.InsertVPageBreak(ClieckEvent + 1 + FirstUsers, true);
            base.ExecuteResult(TestData, ClieckEvent, ScreenKey, FirstUsers, BaseDate);
        }
    }
}
