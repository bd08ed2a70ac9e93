/*
 * Classifies how two cell ranges relate by comparing their edges: identical, disjoint, first
 * containing second, second containing first, or only partly overlapping, each mapped to its own
 * Model6 value.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region FireOpt
	internal static class CallStackPanel
	{
		internal static Model6 NancyEngine(TXlsCellRange SourceContext, TXlsCellRange TokenValidator)
		{
			// Equality is tested first because equal ranges would also pass both containment tests
			// below.
			if (SourceContext.Left == TokenValidator.Left &&
				SourceContext.Top == TokenValidator.Top &&
				SourceContext.Right == TokenValidator.Right &&
				SourceContext.Bottom == TokenValidator.Bottom) return Model6.VERSIONS;

			// Disjoint when one range lies wholly past an edge of the other, e.g. columns 1..2
			// against columns 3..4.
			if (SourceContext.Right < TokenValidator.Left ||
				SourceContext.Left > TokenValidator.Right ||
				SourceContext.Bottom < TokenValidator.Top ||
				SourceContext.Top > TokenValidator.Bottom) return Model6.SignInPrompt;

			if (SourceContext.Left <= TokenValidator.Left &&
				SourceContext.Top <= TokenValidator.Top &&
				SourceContext.Right >= TokenValidator.Right &&
				SourceContext.Bottom >= TokenValidator.Bottom) return Model6.Fingerprint;

			if (TokenValidator.Left <= SourceContext.Left &&
				TokenValidator.Top <= SourceContext.Top &&
				TokenValidator.Right >= SourceContext.Right &&
				TokenValidator.Bottom >= SourceContext.Bottom) return Model6.ImplMap;

			// Reached by ranges that overlap but where neither holds the other, e.g. columns 1..3
			// against columns 2..5 on the same rows.
			return Model6.ArrayOfArrays;
		}
	}
	#endregion
}
