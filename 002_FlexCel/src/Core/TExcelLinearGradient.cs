namespace FlexCel.Core
{
	/// <summary>
	/// A gradient whose colors change along a line.
	/// </summary>
	public class TExcelLinearGradient : TExcelGradient
	{
		/// <summary>
		/// Creates a horizontal gradient with no stops.
		/// </summary>
		public TExcelLinearGradient()
			: this(null, 0)
		{
		}

		/// <summary>
		/// Creates a gradient along a line at rotationAngle degrees.
		/// </summary>
		public TExcelLinearGradient(TGradientStop[] stops, double rotationAngle)
			: base(stops)
		{
			RotationAngle = rotationAngle;
		}

		/// <summary>Angle of the line, in degrees.</summary>
		public double RotationAngle { get; set; }

		/// <inheritdoc />
		public override TGradientType GradientType
		{
			get { return TGradientType.Linear; }
		}
	}
}
