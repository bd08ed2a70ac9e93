/*
 * Resolves a lookup through a three-level table of MySpecificDto entries and hands the chosen
 * entry to its GetCurrentDate. The table is built top-down: GetIteration sizes the outer level,
 * RepairDatabase and UpdateEvent size the inner levels, and Primary fills entries. AddToSelf sets
 * the side array, whose entries give the innermost index and a second MySpecificDto. All of these
 * must run before CreateTwo.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{

    internal class IndexerExpr : SimpleVaryBy
    {
        public AfterPipeline PtMaxTrackSize;
        public AfterPipeline PQRSTermType;
        DtoSubObject[] ColumnContext;
        MySpecificDto[][][] FrontModel;

        internal void GetIteration(int String3)
        {
            FrontModel = new MySpecificDto[String3][][];
        }

        internal void RepairDatabase(int MaxBatchSize, int AdjustSubject)
        {
            FrontModel[MaxBatchSize] = new MySpecificDto[AdjustSubject][];
        }

        internal void UpdateEvent(int UpdateDelay, int Altitude, int OnCommitted)
        {
            FrontModel[UpdateDelay][Altitude] = new MySpecificDto[OnCommitted];
        }

        internal void Primary(int EventHubName, int NoDefaultValue, int NextPage, MySpecificDto RequestId)
        {
            FrontModel[EventHubName][NoDefaultValue][NextPage] = RequestId;
        }

        internal void AddToSelf(DtoSubObject[] EntireSurface)
        {
            ColumnContext = EntireSurface;
        }

        /// <summary>
        /// The value at n goes through PQRSTermType to select the outer level. The value at 0 goes
        /// through PtMaxTrackSize to pick a ColumnContext entry, whose LineEnd is the innermost
        /// index, and SameValue(0).IsAcquired gives the middle index. Every index is range-checked,
        /// and any miss, including a failed ProjectFields with its fixed 8, returns false before
        /// anything is called.
        /// </summary>
        public override bool CreateTwo(LogEventInfo IgnoreIfNull, YubikeyResult OriginalPath, int OptionType, int[] WithHeader, int UrlReferrer, SparkleSetup NIndexesWas, ushort Orderings)
        {
            int n;
            if (!IgnoreIfNull.ProjectFields(NIndexesWas, 8, out n))
                return false;

            int OverflowToken = PQRSTermType.SetReadRole(IgnoreIfNull.AssertValid(n));
            if (OverflowToken < 0 || OverflowToken >= FrontModel.Length)
                return false;
            int Invite = PtMaxTrackSize.SetReadRole(IgnoreIfNull.AssertValid(0));
            if (Invite < 0 || Invite >= ColumnContext.Length)
                return false;
            ushort ContainValue = ColumnContext[Invite].LineEnd;

            Base64Encoder Poll = IgnoreIfNull.SameValue(0);

            if (Poll.IsAcquired < 0 || Poll.IsAcquired >= FrontModel[OverflowToken].Length)
                return false;
            if (ContainValue >= FrontModel[OverflowToken][Poll.IsAcquired].Length)
                return false;
            MySpecificDto FromOffset = FrontModel[OverflowToken][Poll.IsAcquired][ContainValue];
            MySpecificDto HandleAuthenticate = ColumnContext[Invite].Addition;
            FromOffset.GetCurrentDate(HandleAuthenticate, IgnoreIfNull, PutUserData.MakeRegion(IgnoreIfNull.AssertValid(n), WithHeader), UrlReferrer, n);
            return true;
        }
    }
}
