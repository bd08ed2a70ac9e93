using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Effects of a shape or of text: the list of effects applied to it.
	/// </summary>
	public class TEffectProperties : ICloneable
	{
		/// <summary>The effects, or null when there are none.</summary>
		public TEffectList EffectLst { get; set; }

		/// <summary>True when there is at least one effect to apply.</summary>
		public bool HasEffects { get { return EffectLst != null && EffectLst.OuterShadow != null; } }

		/// <summary>Two effect properties are equal when they hold the same effects.</summary>
		public override bool Equals(object obj)
		{
			TEffectProperties o = obj as TEffectProperties;
			return o != null && Equals(EffectLst, o.EffectLst);
		}

		/// <summary>Hash code of the effects.</summary>
		public override int GetHashCode()
		{
			return EffectLst == null ? 0 : EffectLst.GetHashCode();
		}

		/// <summary>Returns a copy of these properties, with a copy of their list of effects.</summary>
		public object Clone()
		{
			TEffectProperties result = (TEffectProperties)MemberwiseClone();
			if (EffectLst != null) result.EffectLst = (TEffectList)EffectLst.Clone();
			return result;
		}
	}
}
