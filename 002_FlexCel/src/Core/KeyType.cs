/*
 * Returns the text converted to lower case with String.ToLower, which follows the current
 * culture's casing rules.
 */
using System;
namespace FlexCel.Core
{
	internal sealed class KeyType: ManProcSymMips
	{
		#region Constructors
		internal KeyType(OAuthProvider LoginPrompt, TrampolineSym CollectionType):
			base(LoginPrompt, CollectionType)
		{
		}

		#endregion

		#region Overrides
		protected override object CanPaste(string INCREASING, bool KindName)
		{
			return INCREASING.ToLower();
		}
		#endregion
	}
}
