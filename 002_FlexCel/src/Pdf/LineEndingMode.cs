/*
 * Classifies a string once and keeps the result: flag ReadRes is set when any character fails
 * InsideBehavior.ResolveFile, and flag Navigators when any character passes EdgeSide.TestColor.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct LineEndingMode
    {
        public readonly string LogPosition;
        public string Entities;
                public Section[] Atypes;
        public Section[] Contravariant;
		public LiftedNull LastCleaning;

		public LineEndingMode(string IsGroupJoin)
        {
            LogPosition = IsGroupJoin;
			LastCleaning = ValidateConfig(IsGroupJoin);

			// The string is split by EdgeSide.ReadResolution only when Navigators is set;
			// otherwise Entities is the original string and both arrays are null.
			if ((LastCleaning & LiftedNull.Navigators) != 0) //has embedded styles.
			{
				Entities = EdgeSide.ReadResolution(IsGroupJoin, out Atypes, out Contravariant);
			}
			else
			{
				Entities = LogPosition;
				Atypes = null;
				Contravariant = null;
            }
        }

		public bool AssertMessage
		{
			get
			{
				return (LastCleaning & LiftedNull.ReadRes) != 0;
			}
		}

		public bool FontHeight
		{
			get
			{
				return (LastCleaning & LiftedNull.Navigators) != 0;
			}
		}

		private static LiftedNull ValidateConfig(string DefaultLayout)
		{
			// An empty string keeps just ImportCss; the loop returns early once res equals
			// CartIdReprompt.
			LiftedNull res = LiftedNull.ImportCss;

			for (int i = 0; i < DefaultLayout.Length; i++)
			{
				if (!InsideBehavior.ResolveFile(DefaultLayout[i])) res |= LiftedNull.ReadRes;
				if (EdgeSide.TestColor(DefaultLayout[i])) res |= LiftedNull.Navigators;

				if (res == LiftedNull.CartIdReprompt) return res;
			}

			return res;
        }
	}
}
