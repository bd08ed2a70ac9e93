/*
 * Capitalizes a text word by word: a character after a letter is lowered and any other is raised,
 * using the current culture. Example: "hello WORLD-x2y" becomes "Hello World-X2Y".
 */
using System;
namespace FlexCel.Core
{
	internal sealed class StreamInfo: ManProcSymMips
	{
		#region Constructors
		internal StreamInfo(OAuthProvider CaseToken, TrampolineSym Primitive):
			base(CaseToken, Primitive)
		{
		}

		#endregion

		#region Overrides
		protected override object CanPaste(string Boolean2, bool AppSecret)
		{
			char[] upper = Boolean2.ToCharArray();

			for (int i = 0; i< upper.Length; i++)
			{
				if (i>0 && char.IsLetter(upper[i - 1]))
					upper[i] = char.ToLower(upper[i]);
				else
					upper[i] = char.ToUpper(upper[i]);
			}

			return new string(upper);
		}
		#endregion
	}
}
