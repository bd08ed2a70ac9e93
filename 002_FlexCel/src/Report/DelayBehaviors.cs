/*
 * Value tagged VPageBreak. When the node has a HoverLogic target, it calls IsComplete with the
 * second argument plus the fourth plus one, and then runs the base step.
 */
namespace FlexCel.Report
{
	//inserts a column pagebreak at the left of the current condition.
	internal class DelayBehaviors: Model3
	{
		internal DelayBehaviors(string Authenticator, TOneCellValue GenderEnum)
			: base(Authenticator, TValueType.VPageBreak, -1)
		{
		}

		protected override void ProcessStream(int TimerService, int TargetKeyword, int IsCSSHack, int HookFormSubmit, FieldRVATable InvalidScheme)
		{
			// For example, a second argument of 5 with an offset of 2 passes 8.
			if (InvalidScheme.HoverLogic != null) InvalidScheme.HoverLogic.IsComplete(TargetKeyword + 1 + HookFormSubmit, true);
			base.ProcessStream(TimerService, TargetKeyword, IsCSSHack, HookFormSubmit, InvalidScheme);
		}
	}
}
