namespace FlexCel.Core
{
	/// <summary>
	/// One change applied to a drawing color, with its value (percentages are given as fractions, 1 = 100%).
	/// </summary>
	public struct TColorTransform
	{
		/// <summary>
		/// Creates a transform.
		/// </summary>
		public TColorTransform(TColorTransformType colorTransformType, double value)
		{
			ColorTransformType = colorTransformType;
			Value = value;
		}

		/// <summary>What the transform changes.</summary>
		public TColorTransformType ColorTransformType { get; }

		/// <summary>Amount of the change.</summary>
		public double Value { get; }
	}
}
