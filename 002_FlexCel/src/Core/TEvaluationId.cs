namespace FlexCel.Core
{
	/// <summary>
	/// The watch of one evaluation of a formula: the evaluator creates one for each cell it
	/// calculates and hands it, unchanged, down to every token of the formula, so that the tokens
	/// that calculate other cells can tell which evaluation they belong to. It holds no data of
	/// its own; each evaluation is told apart by its instance.
	/// </summary>
	internal sealed class TEvaluationId
	{
	}
}
