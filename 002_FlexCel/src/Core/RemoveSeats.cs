/*
 * Node holding its HttpCompleted parent in PackSize, which CStyleComment carries over into the
 * copy it returns.
 */
namespace FlexCel.Core
{
	internal class RemoveSeats: AttributedNode
	{			
		internal HttpCompleted PackSize;

		internal RemoveSeats(HttpCompleted parent)
		{
			this.PackSize = parent;
		}

		internal override AttributedNode CStyleComment()
		{
			RemoveSeats result = (RemoveSeats)base.CStyleComment();
			// A null PackSize skips DoneRecovering, so the result keeps whatever
			// base.CStyleComment gave it.
			if (PackSize != null) result.PackSize = PackSize.DoneRecovering();
			return result;
		}
	}
}
