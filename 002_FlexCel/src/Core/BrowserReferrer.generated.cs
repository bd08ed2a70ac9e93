/*
 * Remembers, for each range keyed by five integers, the first position at which each value was
 * seen and a position one past the last recorded one. TestInt64Shell records positions,
 * StartReceive looks a value up and gives -1 when it is absent, and GetFieldProps returns the
 * position to resume from.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Keeps the positions where values were found, grouped by range.
	/// </summary>
	internal class ErrorType
	{
        private Dictionary<TheBuildMethod, PausedReason> FirstEventId = new Dictionary<TheBuildMethod, PausedReason>();

		internal bool StartReceive(int Decimal2, int ParameterType,int ElementNames, int Enabled, int ResizeWithGrip, object UselessOption1, out int EraseSelection)
        {
			EraseSelection = -1;

            PausedReason lp;

            if (!FirstEventId.TryGetValue(new TheBuildMethod(Decimal2, ParameterType, ElementNames, Enabled, ResizeWithGrip), out lp))
				return false;

            // The out value stays -1 when the range or the value is unknown.
            return lp.DbMutex.TryGetValue(UselessOption1, out EraseSelection);
        }

        internal int GetFieldProps(int HttpWebRequest, int HeadRevision, int IfMatch, int AuthorSummary, int Accept)
		{
            PausedReason lp;

            // An unknown range resumes from its second argument.
            if (!FirstEventId.TryGetValue(new TheBuildMethod(HttpWebRequest, HeadRevision, IfMatch, AuthorSummary, Accept), out lp))
				return HeadRevision;

            return lp.Indirect;
        }

        internal void TestInt64Shell(int DoNewLine, int SelectionEnd, int Invoked, int TextEditor, int Mscorlib, int CronExpression, object IsTryCast)
        {
			// Null values and spans under 5 are not recorded, so lookups for them fall back to the
			// defaults.
			if (IsTryCast == null) return;

			if (TextEditor - SelectionEnd < 5)
				return;

            TheBuildMethod kInt;
            PausedReason lp;

            kInt = new TheBuildMethod(DoNewLine, SelectionEnd, Invoked, TextEditor, Mscorlib);
            if (!FirstEventId.TryGetValue(kInt, out lp))
            {
                lp = new PausedReason(SelectionEnd);
                FirstEventId[kInt] = lp;
            }

            // Only the first position for each value is kept, while every call moves the resume
            // point.
            if (!lp.DbMutex.ContainsKey(IsTryCast)) lp.DbMutex[IsTryCast] = CronExpression;

            lp.Indirect = CronExpression + 1;
        }
	}
}
