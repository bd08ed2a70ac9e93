namespace FlexCel.Report
{
	/// <summary>
	/// Values 0 to 3 by declared order; default(TokenRole) is TriggerAfter.
	/// </summary>
	internal enum TokenRole
	{
		TriggerAfter, TotalSnapshots, ConstantsVar, MessageBuffer
	}
}
