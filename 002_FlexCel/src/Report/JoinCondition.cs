/*
 * Offsets that FooResolver.ShowText applies: a plain row and column shift, plus an extra shift
 * added only to coordinates that still lie past lastRow or lastCol after that shift.
 */
namespace FlexCel.Report
{
	internal class JoinCondition
	{
        internal int Users;
        internal int ServerLock;
        internal int FdPublic;
        internal int IsIdentity;
        internal int CONTINUE;
        internal int PtrType;

        internal JoinCondition(int rowOffset, int colOffset, int extraRowOffset, int extraColOffset, int lastRow, int lastCol)
        {
            this.Users = rowOffset;
            this.ServerLock = colOffset;
            this.FdPublic = extraRowOffset;
            this.IsIdentity = extraColOffset;
            this.CONTINUE = lastRow;
            this.PtrType = lastCol;
        }
	}
}
