/*
 * Passes its three arguments straight to ParserContext and adds nothing of its own.
 */
namespace FlexCel.XlsAdapter
{
	#region Request
	internal class Request : ParserContext
	{
        internal Request(int CanPage, byte[] IsPInvokeImpl, CodeWScope AnotherInt)
            : base(CanPage, IsPInvokeImpl, AnotherInt)
		{
		
		}
	}
	#endregion
}
