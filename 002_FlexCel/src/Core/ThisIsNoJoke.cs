/*
 * Trims text: drops leading spaces, collapses each run of inner spaces to one and removes a
 * trailing space. Only the space character counts, not tabs or other whitespace.
 */
using System;
using System.Text;
using FlexCel.Core;


namespace FlexCel.Core
{
	internal sealed class ThisIsNoJoke:WCount
	{
		internal ThisIsNoJoke(TParsedTokenKind Nke, TFunctionAndCache
 DropModules):base(Nke, DropModules){}

		protected override object ParseScript(string ParamName, bool BoolRtl)
		{
			StringBuilder ret1 = new StringBuilder(ParamName.Length);
			bool LastIteration = true;
			for (int i = 0; i < ParamName.Length; i = checked(i + 1))
			{
				// LastIteration stays true until the first kept character, so every leading space
				// is skipped; after that a space is skipped only when the character before it is a
				// space. Example: "  a  b " becomes "a b " and then "a b".
				if (!(ParamName[i] == ' ' && SkipSpace(ParamName, i, LastIteration))) 
				{
					LastIteration = false;
					ret1.Append(ParamName[i]);
				}
			}

			//remove last space if there is any.
			if (ret1.Length > 0 && ret1[ret1.Length - 1] == ' ')
			{
				ret1.Remove(ret1.Length - 1, 1);
			}

			return ret1.ToString();
		}
		
		private bool SkipSpace(string B, int Index, bool Last)
		{
			if (Last) return true;
			return B[Index - 1] == ' ';
		}
	}
}
