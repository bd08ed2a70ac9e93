/*
 * Trims a text: leading spaces are dropped, runs of spaces shrink to one, and one trailing space
 * is then removed. Only the ' ' character counts, not tabs.
 */
using System.Text;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal sealed class LessWeb : ManProcSymMips
	{
		#region Constructors

		internal LessWeb(OAuthProvider ModuleType, TrampolineSym IndexValue) :
			base(ModuleType, IndexValue)
		{
		}

		#endregion

		#region Overrides
		protected override object CanPaste(string BeepCount, bool Descendants)
		{
			StringBuilder st = new StringBuilder(BeepCount.Length);
			bool beginning = true;
			for (int i = 0; i < BeepCount.Length; i++)
			{
				if (BeepCount[i] == ' ' && ReplaceMode1(BeepCount, i, beginning)) continue; //ignore

				beginning = false;
				st.Append(BeepCount[i]);
			}

			// Runs are already single, so at most one trailing space can remain. Example: "  a   b
			// " becomes "a b".
			if (st.Length > 0 && st[st.Length - 1] == ' ') st.Remove(st.Length - 1, 1);
			return st.ToString();



		}

		private bool ReplaceMode1(string HasChanged, int NewListName, bool ViewName)
		{
			if (ViewName) return true;
			// Reached only after some character was kept, so NewListName is at least 1 here.
			return HasChanged[NewListName-1] == ' ';
		}
		#endregion
	}
}
