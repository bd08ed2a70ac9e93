/*
 * Carries two flags and optional arrays of booleans and point groups; BindModelsWith tells whether
 * at least one point group holds a point.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct TextDocument
	{
		internal bool TypeMaps;
		internal bool Reply;
		internal bool[] SetterRole;
        internal TPointF[][] Group;
  
        internal TextDocument(bool ShowModifiers, bool LoginPrompt)
		{
			SetterRole = null;
			TypeMaps = ShowModifiers;
			Reply = LoginPrompt;
			Group = null;
		}

        internal bool BindModelsWith()
        {
            if (Group == null) return false;

            for (int i = 0; i < Group.Length; i++)
            {
                // Null or empty inner groups are skipped, so {null, []} gives false.
                if (Group[i] != null && Group[i].Length > 0)
                    return true;
            }

            return false;
        }
	}
}
