namespace FlexCel.Core
{
	/// <summary>
	/// View options of a 3D chart.
	/// </summary>
	public class TChart3DOptions
	{
		/// <summary>Rotation around the vertical axis, in degrees.</summary>
		public int RotationAngle { get; set; }

		/// <summary>Elevation of the view, in degrees.</summary>
		public int ElevationAngle { get; set; }

		/// <summary>Perspective (field of view), in degrees.</summary>
		public int DistanceFromEye { get; set; }

		/// <summary>Height of the plot, in percent of its width.</summary>
		public int Height { get; set; }

		/// <summary>Depth of the plot, in percent of its width.</summary>
		public int Depth { get; set; }

		/// <summary>Gap between series, in percent of the width of a point.</summary>
		public int SeriesGap { get; set; }

		/// <summary>True if the axes are at right angles, with no perspective.</summary>
		public bool RightAngleAxes { get; set; }
	}
}
