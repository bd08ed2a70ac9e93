namespace FlexCel.Core
{
	/// <summary>
	/// Multiplies the opacity of a picture by a fixed amount.
	/// </summary>
	public class TAlphaModFixBlipTransform : TBlipTransform
	{
		/// <summary>
		/// Creates the transform.
		/// </summary>
		/// <param name="aAlpha">Amount the opacity is multiplied by: 1 keeps it, 0.5 makes the picture half transparent.</param>
		public TAlphaModFixBlipTransform(double aAlpha)
		{
			Alpha = aAlpha;
		}

		/// <summary>Amount the opacity is multiplied by: 1 keeps it, 0.5 makes the picture half transparent.</summary>
		public double Alpha { get; }

		/// <inheritdoc />
		public override TBlipTransformType TransformType => TBlipTransformType.AlphaModFix;

		/// <inheritdoc />
		protected override int CompareValues(TBlipTransform other)
		{
			return Alpha.CompareTo(((TAlphaModFixBlipTransform)other).Alpha);
		}
	}
}
