using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A gradient fill of a cell: its colors (stops) and how they change.
	/// </summary>
	public abstract class TExcelGradient : ICloneable
	{
		/// <summary>
		/// Creates a gradient with the given stops.
		/// </summary>
		protected TExcelGradient(TGradientStop[] stops)
		{
			Stops = stops;
		}

		/// <summary>Colors of the gradient, by position.</summary>
		public TGradientStop[] Stops { get; set; }

		/// <summary>Kind of gradient.</summary>
		public abstract TGradientType GradientType { get; }

		/// <summary>
		/// Returns a copy of the gradient; the stops are copied too.
		/// </summary>
		public object Clone()
		{
			TExcelGradient result = (TExcelGradient)MemberwiseClone();
			if (Stops != null) result.Stops = (TGradientStop[])Stops.Clone();
			return result;
		}
	}
}
