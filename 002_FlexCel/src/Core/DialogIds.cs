namespace FlexCel.Core
{
	/// <summary>
	/// This function returns a text.
	/// </summary>
	internal sealed class DialogIds: Publicize
	{
		internal DialogIds(OperationType retValCorrect, TableBehaviors modules)
			: base(1, retValCorrect, modules)
		{
		}

		#region Overrides
		internal override object TestDistinctId(ReadAllEvents debuglimit, DateTimeUtils PostIOcontext, DataDirectory Warden, ArgModel Result1, ComplexItem Response)
		{
			object args = debuglimit.ClearDirtyFlag(PostIOcontext, Result1, Response);
			if (args is TFlxFormulaErrorValue) return args;

			// Values that CollapseText does not turn into a string give empty text, not an error.
			string ts = Matcher.CollapseText(args, PostIOcontext.Running) as string;
			if (ts == null)
				return string.Empty;

			return ts;
		}
		#endregion
	}
}
