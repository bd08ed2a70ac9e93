namespace FlexCel.Core
{
	public partial class TObjectProperties
	{
		#region Text
		/// <summary>How the text of the object is laid out, or null for the default layout.</summary>
		public TObjectTextProperties FTextProperties { get; set; }
		#endregion

		#region Names a sheet's drawing uses
		/// <summary>The fill of the object (<see cref="TObjectProperties.ShapeFill"/>), under the name the drawing gives it.</summary>
		internal TShapeFill FnDo15 { get { return ShapeFill; } set { ShapeFill = value; } }
		/// <summary>The outline of the object (<see cref="TObjectProperties.ShapeBorder"/>), under the name the drawing gives it.</summary>
		internal TShapeLine LayoutHeight { get { return ShapeBorder; } set { ShapeBorder = value; } }
		#endregion

		#region Text overflow
		/// <summary>
		/// What happens to text that does not fit the width of the object, or null to keep what the
		/// shape has.
		/// </summary>
		internal TTextHorzOverflow? YRepeat { get; set; }

		/// <summary>
		/// What happens to text that does not fit the height of the object, or null to keep what the
		/// shape has.
		/// </summary>
		internal TTextVertOverflow? SpinOrbitals { get; set; }
		#endregion
	}
}
