namespace FlexCel.Core
{
	internal sealed class CV_ptrmode : CopyDataStruct
	{
		#region Constructors
		internal CV_ptrmode(MouseLLHook typeIndices, ThreadScope s)
			: base(true, typeIndices, s)
		{
		}
		#endregion
	}
}
