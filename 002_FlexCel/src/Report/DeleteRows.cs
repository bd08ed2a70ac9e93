/*
 * Two report actions that each delete a one-cell-thick strip from the output sheet and then keep a
 * PanoramaTile in step with the change. ContentFormat deletes part of one row using ShiftRangeDown
 * mode. MockEndPoint deletes part of one column using ShiftRangeRight mode. Both map template
 * positions to output positions by adding the CopyState offsets, plus an extra offset for
 * positions past a threshold.
 */
namespace FlexCel.Report
{
    internal class ContentFormat : JsonScanner
    {
        internal int DevOpsScope;
        private readonly bool Descending;

        internal ContentFormat(int ReturnLabel, int ExtentCount, int MaxColor, int NewEndTime)
            : base(SeatQuantity.SkillMode, ReturnLabel, ExtentCount, ReturnLabel, NewEndTime)
        {
            DevOpsScope = MaxColor;
            // When this is set, DelayAction ignores the computed columns and deletes from column 1
            // to MaxColCount.
            Descending = ExtentCount <= 1 && !(MaxColor < Core.FlxConsts.MaxColCount);
        }

        internal override void DelayAction(Core.ExcelFile SkipFinally, CopyState UrlCategory, PanoramaTile AllEndpoints)
        {
            // Example: ContentToShow 5 plus CommitCountEnv 2 gives 7. With LineEnd 6 that passes
            // the threshold, so LogToConsole 3 is added as well, making row 10.
            int NullProperties = ContentToShow;
            NullProperties += UrlCategory.CommitCountEnv;
            if (NullProperties > UrlCategory.LineEnd) NullProperties += UrlCategory.LogToConsole;

            int DomainList = IsInt64;
            DomainList += UrlCategory.MyVidoop;            
            if (DomainList > UrlCategory.NavPage3) DomainList += UrlCategory.ClusterDnsJson;

            int BaseName = DevOpsScope;
            BaseName += UrlCategory.MyVidoop;
            if (BaseName > UrlCategory.NavPage3) BaseName += UrlCategory.ClusterDnsJson;

            // The start column is raised to at least 1 and the end column lowered to at most
            // MaxColCount, so the deleted strip stays within the sheet.
            if (Descending || DomainList < 1) DomainList = 1;
            if (Descending || BaseName > Core.FlxConsts.MaxColCount) BaseName = Core.FlxConsts.MaxColCount;

            SkipFinally.DeleteRange(new Core.TXlsCellRange(NullProperties, DomainList, NullProperties, BaseName), Core.TFlxInsertMode.ShiftRangeDown);

            // The tile is updated through Locate with -1, meaning one row removed. The column span
            // it gets is offset only by MyVidoop and skips the threshold adjustment used for the
            // deletion. SameAccess is then lowered by one.
            AllEndpoints.Locate(-1, IsInt64 + UrlCategory.MyVidoop, DevOpsScope + UrlCategory.MyVidoop, UrlCategory.MyVidoop);
            AllEndpoints.SameAccess = AllEndpoints.SameAccess - 1;
        }
    }

    internal class MockEndPoint : JsonScanner
    {
        internal int StartLocations;
        private readonly bool ReadForStage;

        internal MockEndPoint(int ViewBag,  int Symbols, int SchemaProvider, int LastReading)
			: base(SeatQuantity.DefaultParser, Symbols, ViewBag, LastReading, ViewBag)
        {
            StartLocations = SchemaProvider;
            // This is the row-wise mirror of the flag in ContentFormat: when set, rows 1 to
            // MaxRowCount are deleted in the column.
            ReadForStage = Symbols <= 1 && !(SchemaProvider < Core.FlxConsts.MaxRowCount);
        }

        internal override void DelayAction(Core.ExcelFile Int64N, CopyState TimeMinutes, PanoramaTile FontHeight)
        {
            int FamilyName = ContentToShow;
            FamilyName += TimeMinutes.CommitCountEnv;
            if (FamilyName > TimeMinutes.LineEnd) FamilyName += TimeMinutes.LogToConsole;

            int LocalStream = StartLocations;
            LocalStream += TimeMinutes.CommitCountEnv;
            if (LocalStream > TimeMinutes.LineEnd) LocalStream += TimeMinutes.LogToConsole;

            int WithTodos = IsInt64;
            WithTodos += TimeMinutes.MyVidoop;            
            if (WithTodos > TimeMinutes.NavPage3) WithTodos += TimeMinutes.ClusterDnsJson;

            // The start row is raised to at least 1 and the end row lowered to at most
            // MaxRowCount.
            if (ReadForStage || FamilyName < 1) FamilyName = 1;
            if (ReadForStage || LocalStream > Core.FlxConsts.MaxRowCount) LocalStream = Core.FlxConsts.MaxRowCount;

            Int64N.DeleteRange(new Core.TXlsCellRange(FamilyName, WithTodos, LocalStream, WithTodos), Core.TFlxInsertMode.ShiftRangeRight);

            // The tile is told of one removed column over the rows offset by CommitCountEnv alone,
            // and EmptyObject is lowered by one.
            FontHeight.CloneContext(-1, ContentToShow + TimeMinutes.CommitCountEnv, StartLocations + TimeMinutes.CommitCountEnv, TimeMinutes.CommitCountEnv);
            FontHeight.EmptyObject = FontHeight.EmptyObject - 1;
        }
    }
}
