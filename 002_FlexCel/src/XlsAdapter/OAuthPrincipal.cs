/*
 * A Column subclass that claims RequestMessage.VariableRefB when that slot is empty, so the first
 * such shape created keeps it. Removal clears the slot only if it holds this shape. A clone tries
 * to claim the slot only when its source held it, and succeeds only if the slot has since become
 * empty.
 */
namespace FlexCel.XlsAdapter
{
	internal class OAuthPrincipal: Column 
	{		
		internal OAuthPrincipal(Variance RunCommandFunc, CssResponse WasDisposed, RegisterModel MaxStackSize, Column ZoomToWindow):
			base(RunCommandFunc, WasDisposed, MaxStackSize, ZoomToWindow)
		{
			BatchImpl();
		}

		private void BatchImpl()
		{
			if (RequestMessage.VariableRefB == null) RequestMessage.VariableRefB = this;
		}

		internal override void CanSetOptions()
		{
			base.CanSetOptions ();
			if (ReferenceEquals(RequestMessage.VariableRefB, this)) RequestMessage.VariableRefB = null;
		}

		protected override SparkleShare EndPutBlock(int DeletedSize, int MasterStatus, RegisterModel RedirectTo, CssResponse WhiteSpaceText, ClientMap Controls)
		{
			var result = (OAuthPrincipal)base.EndPutBlock(DeletedSize, MasterStatus, RedirectTo, WhiteSpaceText, Controls);
			if (ReferenceEquals(RequestMessage.VariableRefB, this)) result.BatchImpl();
			return result;
		}
	}
}
