/*
 * Three FuncBuilder subclasses that register a deferred action when MyMethod runs and then
 * delegate to the base. StreamDeleted hands its GenericArg to args.HostHeader. TypeTreeNode and
 * StoreColor build a new range one row and one column past the given position and pass it to
 * args.StartOffset.Difference. Their value types are FormatCell, DeleteRow and DeleteCol.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	class StreamDeleted: FuncBuilder
    {
		internal GenericArg BlobStorage;

        internal StreamDeleted(string name, TOneCellValue startRange, GenericArg f)
            : base(name, TValueType.FormatCell, -1)
        {
            BlobStorage = f;
        }

        internal static StreamDeleted WithinCircle(string name, TOneCellValue startR, GenericArg f)
        {
            return new StreamDeleted(name, startR, f);
        }

        protected override void MyMethod(int firstRow, int firstCol, int substractR, int substractC, XmlFoldStart args)
        {

            // Without a HostHeader, nothing is registered, but the base still runs.
            if (args.HostHeader != null) args.HostHeader.PrintMethod(BlobStorage);
            base.MyMethod(firstRow, firstCol, substractR, substractC, args);
        }
    }

	class TypeTreeNode: FuncBuilder
    {
		private CategoryDto LocationResult;

        internal TypeTreeNode(string name, TOneCellValue startR, CategoryDto LRes)
            : base(name, TValueType.DeleteRow, -1)
        {
            LocationResult = LRes;
        }

        protected override void MyMethod(int firstRow, int firstCol, int substractR, int substractC, XmlFoldStart args)
        {
            if (args.StartOffset != null)
            {
                CategoryDto oLRes = this.LocationResult;

                // For example, firstRow 4 and firstCol 2 become 5 and 3. ViewBag and JoinType are
                // copied from the stored range.
                int newFirstRow = firstRow + 1;
                int newFirstCol = firstCol + 1;
                CategoryDto newLRes = new CategoryDto(newFirstRow, oLRes.ViewBag, oLRes.JoinType, newFirstCol);
                args.StartOffset.Difference(newLRes);
            }
            base.MyMethod(firstRow, firstCol, substractR, substractC, args);
        }
    }

	class StoreColor: FuncBuilder
    {
		private MyBitVector FinallyExpr;

        internal StoreColor(string name, TOneCellValue startR, MyBitVector SecRange)
            : base(name, TValueType.DeleteCol, -1)
        {
            FinallyExpr = SecRange;
        }

        protected override void MyMethod(int firstRow, int firstCol, int substractR, int substractC, XmlFoldStart args)
        {
            if (args.StartOffset != null)
            {
                MyBitVector oSecRange = this.FinallyExpr;

                int newFirstRow = firstRow + 1;
                int newFirstCol = firstCol + 1;
                // Arguments pass by position into MyBitVector(firstRow, firstC, plusRow, firstC2).
                // The shifted column goes into the first-row slot and the shifted row into the
                // last slot, while Following and MarginControl are copied over.
                MyBitVector newSecRange = new MyBitVector(newFirstCol, oSecRange.Following, oSecRange.MarginControl, newFirstRow);
                args.StartOffset.Difference(newSecRange);
            }
            base.MyMethod(firstRow, firstCol, substractR, substractC, args);
        }
    }
}
