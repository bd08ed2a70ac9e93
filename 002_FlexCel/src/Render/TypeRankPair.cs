/*
 * Value type holding three flags and a point array, which the constructor leaves null.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct TypeRankPair
	{
		internal bool StepIn;
		internal bool PreIncrement;
        internal bool ShiftLeftRole;
        internal TPointF[] AuthSvc;

		internal TypeRankPair(bool Sprites, bool Reporting, bool Venues )
		{
			StepIn = Sprites;
			PreIncrement = Reporting;
			ShiftLeftRole = Venues;
            AuthSvc = null;
		}
	}
}
