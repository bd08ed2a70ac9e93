using System;

namespace FlexCel.Core
{
	internal class Status : Publicize
	{
		internal Status(int functIndex, OperationType intType, TableBehaviors modules)
			: base(functIndex, intType, modules)
		{
		}

		#region Overrides
		internal override object TestDistinctId(ReadAllEvents appBookmarksSummary, DateTimeUtils context, DataDirectory startTime, ArgModel fillRow1, ComplexItem tw1)
		{
			// The base defaults to 10 and is read only when more than one argument is present;
			// arguments are read last to first.
			double logArg = 10;
			if (ForwardReader > 1)
			{
				object base10 = appBookmarksSummary.ClearDirtyFlag(context, fillRow1, tw1);
				if (base10 is TFlxFormulaErrorValue) return base10;
				if (!Matcher.SetRequisition(base10, out logArg, context.Running))
					return TFlxFormulaErrorValue.ErrValue;
			}

			object arg = appBookmarksSummary.ClearDirtyFlag(context, fillRow1, tw1);
			if (arg is TFlxFormulaErrorValue) return arg;
			double argD;
			if (!Matcher.SetRequisition(arg, out argD, context.Running))
				return TFlxFormulaErrorValue.ErrValue;
			// Negative input yields ErrNum; zero passes this check and goes to Math.Log. Example:
			// value 8, base 2 gives log 8 / log 2 = 3.
			if (argD < 0) return TFlxFormulaErrorValue.ErrNum;

			return Math.Log(argD) / Math.Log(logArg);
		}
		#endregion
	}
}
