/*
 * Stores a rectangle with two flags; the one-argument constructor sets both flags to false.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct ProcSym32
	{
		internal TUIRectangle InvalidAclType;
		internal bool Attempt;
		internal bool MotionUtil;

		public ProcSym32(TUIRectangle rect, bool firstFlag, bool secondFlag)
		{
			InvalidAclType = rect;
			Attempt = firstFlag;
			MotionUtil = secondFlag;
		}

		public ProcSym32(TUIRectangle rect)
			: this(rect, false, false)
		{
		}
	}

}
