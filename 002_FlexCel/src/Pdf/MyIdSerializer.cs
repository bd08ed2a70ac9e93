/*
 * Two-level form of the same lookup: a MySpecificDto table indexed by an ADDRESS lookup and by the
 * LineEnd of a SkipCheck entry chosen through Controller. ReadLeb128 sizes the outer level,
 * GetShared sizes each row, DeleteTrigger fills entries and TransactionEnd sets the SkipCheck
 * array; all of them must run before CreateTwo.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class MyIdSerializer : SimpleVaryBy
    {
        public bool Constraints;
        public AfterPipeline Controller;
        public AfterPipeline ADDRESS;
        DtoSubObject[] SkipCheck;
        MySpecificDto[][] BuildinUsers;

        internal MyIdSerializer(bool FalseExpr)
        {
            Constraints = FalseExpr;
        }

        internal void ReadLeb128(int Evaluating)
        {
            BuildinUsers = new MySpecificDto[Evaluating][];
        }

        internal void GetShared(int MaximumSize, int TimeType)
        {
            BuildinUsers[MaximumSize] = new MySpecificDto[TimeType];
        }

        internal void DeleteTrigger(int ArrayProperty, int VerifyText, MySpecificDto FacebookName)
        {
            BuildinUsers[ArrayProperty][VerifyText] = FacebookName;
        }

        internal void TransactionEnd(DtoSubObject[] LocalFileName)
        {
            SkipCheck = LocalFileName;
        }

        /// <summary>
        /// NullableInt is passed on to ProjectFields. A false result, a lookup outside BuildinUsers
        /// or SkipCheck, or a LineEnd beyond the row length returns false. Otherwise the entry's
        /// GetCurrentDate is called with the SkipCheck entry's Addition, and true is returned.
        /// </summary>
        public override bool CreateTwo(LogEventInfo Int64Null, YubikeyResult LookupIndex, int RawString, int[] HomePath, int AskForEndTime, SparkleSetup InsertBanner, ushort NullableInt)
        {
            int n;
            if (!Int64Null.ProjectFields(InsertBanner, NullableInt, out n))
                return false;
            int OverflowToken = ADDRESS.SetReadRole(Int64Null.AssertValid(n));
            if (OverflowToken < 0 || OverflowToken >= BuildinUsers.Length)
                return false;

            int Invite = Controller.SetReadRole(Int64Null.AssertValid(0));
            if (Invite < 0 || Invite >= SkipCheck.Length)
                return false;
            ushort ContainValue = SkipCheck[Invite].LineEnd;

            if (ContainValue >= BuildinUsers[OverflowToken].Length)
                return false;
            MySpecificDto FromOffset = BuildinUsers[OverflowToken][ContainValue];
            MySpecificDto HandleAuthenticate = SkipCheck[Invite].Addition;
            FromOffset.GetCurrentDate(HandleAuthenticate, Int64Null, PutUserData.MakeRegion(Int64Null.AssertValid(n), HomePath), AskForEndTime, n);
            return true;
        }
    }
}
