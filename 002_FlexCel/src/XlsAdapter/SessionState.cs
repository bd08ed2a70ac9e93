/*
 * Holds one entry's settings and copies them in AddOverrides, passing reference members through
 * NestedParens, Clone, LShiftLong and TryReadLast; SaveMessage updates VarType in place via
 * MatchMethod.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SessionState 
	{
		internal long LeftJustify;
		internal bool PowerAssign;
		internal CopyDataStruct LockStatement;
		internal bool BlobType;
		internal long? OPERATOR;
		internal TObjectProperties EndValue;
		internal CV_ptrmode Typearg;
		public UsingNamespace VarType;

		internal SessionState AddOverrides() {
			var Line = new SessionState();
			Line.LeftJustify = LeftJustify;
			Line.PowerAssign = PowerAssign;
			// Null LockStatement, EndValue and Typearg stay null in the copy instead of being
			// passed to their copy methods.
			if (LockStatement != null) Line.LockStatement = LockStatement.NestedParens();
            Line.BlobType = BlobType;
			Line.OPERATOR = OPERATOR;
			if (EndValue != null) Line.EndValue = (TObjectProperties)EndValue.Clone();
			if (Typearg != null) Line.Typearg = Typearg.LShiftLong();
			Line.VarType = UsingNamespace.TryReadLast(VarType);

			return Line;
		}

		internal void SaveMessage(CaseExpr ToolbarOrder)
        {
            UsingNamespace.MatchMethod(ref VarType, ToolbarOrder);
		}
	}
}
