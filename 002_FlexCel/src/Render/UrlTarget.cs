/*
 * Carries three flags and a jagged array of point lists. SetupParser reports whether any list
 * holds at least one point.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct UrlTarget
	{
		internal bool ChunkSize;
		internal bool OrigPos;
		internal bool EndOfArray;

		internal TPointF[][] Tagger;


		internal UrlTarget(bool LineCount, bool FollowUpDays, bool IsForwardRef)
		{
			ChunkSize = LineCount;
			OrigPos = FollowUpDays;
			EndOfArray = IsForwardRef;
			Tagger = null;
		}

		internal bool SetupParser()
		{
			// A null outer array, null inner arrays and empty inner arrays all count as having no
			// points.
			if (Tagger == null) return false;
			for (int i = 0; i < Tagger.Length; i++)
			{
				if (Tagger[i] != null && Tagger[i].Length > 0) return true;
			}
			return false;
		}
	}
}
