/*
 * Forwards all three constructor arguments unchanged to the UnaryPixelOp base class and adds no
 * members of its own.
 */
namespace FlexCel.XlsAdapter
{
#region AcceptElement
	/// <summary>
	/// A DataValidation record.
	/// </summary>
	internal class AcceptElement: UnaryPixelOp
	{
		internal AcceptElement(int FixedInstances, byte[] SpeechRegion, PendingEvent AppGuid): base(FixedInstances, SpeechRegion, AppGuid)
		{            
		}
	}
#endregion
}
