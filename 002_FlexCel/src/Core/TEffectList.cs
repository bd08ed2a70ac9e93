using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The effects applied to a shape or to text, each one set or null.
	/// </summary>
	public class TEffectList : ICloneable
	{
		/// <summary>Shadow drawn outside the shape, or null for none.</summary>
		public TOuterShadowEffect OuterShadow { get; set; }

		/// <summary>Two effect lists are equal when they hold the same effects.</summary>
		public override bool Equals(object obj)
		{
			TEffectList o = obj as TEffectList;
			return o != null && Equals(OuterShadow, o.OuterShadow);
		}

		/// <summary>Hash code of the effects.</summary>
		public override int GetHashCode()
		{
			return OuterShadow == null ? 0 : OuterShadow.GetHashCode();
		}

		/// <summary>Returns a copy of this list. The effects are immutable and are shared.</summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
