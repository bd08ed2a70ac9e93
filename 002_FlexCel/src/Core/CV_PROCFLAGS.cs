/*
 * Returns the length of a text value as a double, counting UTF-16 code units, so a character
 * outside the BMP counts as 2.
 */
namespace FlexCel.Core
{
	internal sealed class CV_PROCFLAGS: ManProcSymMips
	{
		#region Constructors
		internal CV_PROCFLAGS(OAuthProvider ExitKind, TrampolineSym IsFinal):
			base(ExitKind,IsFinal)
		{
		}

		#endregion

		#region Overrides
		protected override object CanPaste(string ShowSelection, bool IsElevated)
		{
			return (double)ShowSelection.Length;

		}
		#endregion
	}
}
