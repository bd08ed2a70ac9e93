using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The effects of a shape, such as its shadow.
	/// </summary>
	public class TEffectStyle : ICloneable
	{
		/// <summary>The effect properties, or null when they are not set.</summary>
		public TEffectProperties Properties { get; set; }

		/// <summary>
		/// Makes sure that <see cref="Properties"/> and its list of effects exist, creating empty ones where they are null.
		/// </summary>
		public void EnsureEffectLst()
		{
			if (Properties == null) Properties = new TEffectProperties();
			if (Properties.EffectLst == null) Properties.EffectLst = new TEffectList();
		}

		/// <summary>
		/// True when the style has a shadow outside the shape.
		/// </summary>
		public bool HasOuterShadowEffect()
		{
			return Properties != null && Properties.EffectLst != null && Properties.EffectLst.OuterShadow != null;
		}

		/// <summary>Two effect styles are equal when they hold the same effects.</summary>
		public override bool Equals(object obj)
		{
			TEffectStyle o = obj as TEffectStyle;
			return o != null && Equals(Properties, o.Properties);
		}

		/// <summary>Hash code of the effects.</summary>
		public override int GetHashCode()
		{
			return Properties == null ? 0 : Properties.GetHashCode();
		}

		/// <summary>Returns a copy of this style and its properties.</summary>
		public object Clone()
		{
			TEffectStyle result = (TEffectStyle)MemberwiseClone();
			if (Properties != null) result.Properties = (TEffectProperties)Properties.Clone();
			return result;
		}
	}
}
