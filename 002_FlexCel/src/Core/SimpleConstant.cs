/*
 * Removes every character below the space character, that is the control codes 0 to 31, from the
 * text.
 */
using System.Collections.Generic;
using System.Text;
namespace FlexCel.Core
{
	internal sealed class SimpleConstant: ManProcSymMips
	{
		#region Constructors
		internal SimpleConstant(OAuthProvider CreatedType, TrampolineSym Metadata):
			base(CreatedType, Metadata)
		{
		}

		#endregion

		#region Overrides
		protected override object CanPaste(string BatchSize, bool Tagline)
		{
			StringBuilder sb = new StringBuilder(BatchSize);
			// Walking backwards keeps the indexes still to visit valid after each removal.
			for (int i = BatchSize.Length - 1; i >= 0; i--)
			{
				if (sb[i]<' ') sb.Remove(i, 1);
			}
			return sb.ToString();
		}
		#endregion
	}
}
