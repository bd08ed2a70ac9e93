/*
 * Constant cell value. It keeps a precomputed result and, on each evaluation, writes that object
 * and the Const type into the log, ignoring the row, column and offsets.
 */
using FlexCel.Core;


namespace FlexCel.Report
{
	internal class SZARRAY : ExplicitBlock
	{

	    internal object SourcePathVar;

		internal SZARRAY(TOneCellValue aVal, object aResult)
            : base("Constant", TValueType.Const, -1)
		{
		    SourcePathVar = aResult;
		}

        protected override void EmitGetVar(int row, int col, int rowOffset, int colOffset, MyLogger valueLog)
		{
		    valueLog.ObjectType = SourcePathVar;
		    valueLog.AutoSort = RandomLock;
		}

	}
}
