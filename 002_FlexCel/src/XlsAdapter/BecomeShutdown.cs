using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Record holder with no behavior of its own beyond TXlsRecord.
	/// </summary>
	internal class BecomeShutdown:TXlsRecord
	{
		#region Constructors
		internal BecomeShutdown(int aXFId, byte[] data, TContinueRecord aXfc): base(aXFId, data, aXfc)
		{}

		#endregion
		
	}
}
