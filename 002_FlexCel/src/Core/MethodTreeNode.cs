/*
 * A RangeSlider token holding a ProxyDetector and an integer. GetShadedAreas replaces the detector
 * in place and returns this same instance rather than a copy. Equality needs the base test, the
 * same detector compared with !=, and the same integer.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class MethodTreeNode: RangeSlider
	{
		#region Constructors
		internal MethodTreeNode(ProxyDetector SkipLockedRows, int RequireSsl):base(0)
		{
			DragStarted = SkipLockedRows;
			LineSeparator = RequireSsl;
		}
		#endregion

		#region Private
		private ProxyDetector DragStarted;
		#endregion

		internal override ProxyDetector ResponseNonce{get{return DragStarted;}}
		internal override CountComparer GetShadedAreas(ProxyDetector AsOfUtc, TypePair SomeValuefff) {DragStarted = AsOfUtc; return this;}
		internal int LineSeparator;
		#region Comparer
		internal override bool WriteUInt64(CountComparer Department)
		{
			if (!base.WriteUInt64(Department)) return false;
			MethodTreeNode det = Department as MethodTreeNode;
			if (det == null) return false;
			if (det.DragStarted != DragStarted || LineSeparator != det.LineSeparator) return false;
			return true;
		}
		#endregion
	}
}
