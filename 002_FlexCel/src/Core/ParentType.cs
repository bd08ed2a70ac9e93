/*
 * Two-argument function, shared as MasterTable, that joins the text forms of its arguments.
 * Evaluate seeds both argument slots with empty strings and hands them to DeployElevated.
 * SetPinvokeMap converts each argument with ReactiveList.ValueToText and concatenates the first
 * text followed by the second.
 */
namespace FlexCel.Core
{
	#region Conditional
	internal sealed class ParentType: SpinOrbital
	{
		private ParentType(): base(2){}

		internal override TParsedTokenKind WindowIsOpen { get { return TParsedTokenKind.NextLine; } }

		internal override object Evaluate(TParsedTokenList AdminName, TFormulaCellContext visibleChannels, TRangeAggregator Gujarati, TEvalState Disabled, TEvaluationId StyledTable)
		{
			object[] aa = new object[]{string.Empty, string.Empty};
			return DeployElevated(AdminName, visibleChannels, Disabled, StyledTable, 2, ref aa, new SparkleGitBin[] {SparkleGitBin.HttpPortJson, SparkleGitBin.HttpPortJson}, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext PostUpdateFreeze, object[] args)
		{
			return ReactiveList.ValueToText(args[0]) + ReactiveList.ValueToText(args[1]);
		}

		static internal readonly ParentType MasterTable = new ParentType();
	}
	#endregion
}
