/*
 * A NoCodec item that passes its four bounds to the base constructor and also carries a
 * ControllerBase array.
 */
namespace FlexCel.XlsAdapter
{
	internal class ScreenBlendOp : NoCodec
	{
		public ControllerBase[] FromDate;

		public ScreenBlendOp(int EqualsSign, int RequestMessage, int MsDateUtc, int ViewModelType, ControllerBase[] Attempts): base (EqualsSign, RequestMessage, MsDateUtc, ViewModelType)
		{
			FromDate = Attempts;
		}
	}
}
