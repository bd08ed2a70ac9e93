/*
 * Returns the text converted to upper case with String.ToUpper, which follows the current
 * culture's casing rules.
 */
using System;
namespace FlexCel.Core
{
	internal sealed class IgnoredRoute: ManProcSymMips
	{
		#region Constructors
		internal IgnoredRoute(OAuthProvider LineTotal, TrampolineSym AdjustTime):
			base(LineTotal, AdjustTime)
		{
		}

		#endregion

		#region Overrides
		protected override object CanPaste(string PauseSession, bool MethodToken)
		{
			return PauseSession.ToUpper();
		}
		#endregion
	}
}
