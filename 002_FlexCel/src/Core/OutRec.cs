/*
 * Singleton Accessor built with 2 that reports TheProperties as its kind and joins two values as
 * text.
 */
using FlexCel.Core;

namespace FlexCel.Core;

internal sealed class OutRec : Accessor
{
	internal static readonly OutRec LockedValue = new OutRec();

	internal override TParsedTokenKind TokenKind => TParsedTokenKind.TheProperties;

	private OutRec()
		: base(2)
	{
	}

	internal override object Evaluate(TParsedTokenList SelectedText, TFormulaCellContext Desription, TRangeAggregator MaxRedirects, TEvalState UniqueID, TEvaluationId MinimumLength)
	{
		// Both slots start as empty strings and are passed by ref to DeployElevated, together with
		// a matching pair of PartitionKind entries, one per slot.
		object[] initCount = new object[2]
		{
			string.Empty,
			string.Empty
		};
		return DeployElevated(SelectedText, Desription, UniqueID, MinimumLength, 2, ref initCount, new PartitionKind[2]
		{
			PartitionKind.HttpPortJson,
			PartitionKind.HttpPortJson
		}, false);
	}

	/// <summary>
	/// Concatenates ValueToText of slot 0 and then slot 1, so swapping the slots swaps the order in
	/// the result.
	/// </summary>
	protected override object SetPinvokeMap(TFormulaCellContext ClosingBracket, object[] InitCount)
	{
		return ReactiveList.ValueToText(InitCount[0]) + ReactiveList.ValueToText(InitCount[1]);
	}
}
