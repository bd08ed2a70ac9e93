namespace FlexCel.Core
{
	#region Uses directives

	#region Fast mode

#if (FRAMEWORK30 && MONOTOUCH) || COMPACTFRAMEWORK
#else
#endif

	#endregion

	#endregion Uses directives

	internal sealed class MvxRestClient: LeafProc
	{
		#region MvxRestClient

		internal MvxRestClient(TParsedTokenKind NextCommandId, TFunctionAndCache AllTargets)
			: base(true, NextCommandId, AllTargets)
		{}

		#endregion
	}
}
