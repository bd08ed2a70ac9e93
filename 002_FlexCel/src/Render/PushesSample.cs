/*
 * Holds two flags and optional arrays of point lists, and reports whether any list actually
 * contains points.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct PushesSample
	{
		internal bool LogsDirectory;
		internal bool StateExpandUp;
		internal bool[] NoSpecInt;
		internal FlexCel.Core.TPointF[][] FeedbackRecord;


		internal PushesSample(bool Vs13, bool LxG)
		{
			NoSpecInt = null;

			LogsDirectory = Vs13;
			StateExpandUp = LxG;

			FeedbackRecord = null;
		}

		internal bool IsSameType()
		{
			// Null or empty inner lists count as no points; the first non-empty one returns true.
			if (FeedbackRecord == null) return false;

			for (int i = 0; i < FeedbackRecord.Length; i++)
			{
				if (FeedbackRecord[i] != null && FeedbackRecord[i].Length > 0) return true;
			}

			return false;
		}
	}
}
