/*
 * A sealed CopyDataStruct token that always passes true as the first argument to its base
 * constructor.
 */
namespace FlexCel.Core
{
	internal sealed class CV_ptrmode : CopyDataStruct
	{
		#region Constructors
		internal CV_ptrmode(TParsedTokenKind typeIndices, TFunctionAndCache s)
			: base(true, typeIndices, s)
		{
		}
		#endregion
	}
}
