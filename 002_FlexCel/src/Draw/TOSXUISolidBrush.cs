using System.Drawing;
using FlexCel.Core; using FlexCel.Draw;

namespace FlexCel.Draw 
{
	/// <summary>
	/// Defines a solid color brush.
	/// </summary>
	public class TOSXUISolidBrush: TUISolidBrush
	{
		/// <summary>
		/// Stored as given; no copy is made.
		/// </summary>
		private TUIColor FColor;

		/// <summary>
		/// The brush only holds the color; drawing code reads it.
		/// </summary>
		internal TOSXUISolidBrush(TUIColor aColor)
		{
			FColor = aColor;
		}

		/// <summary>
		/// Gets the color of this brush.
		/// </summary>
		public override TUIColor Color
		{
			get{return FColor;}
		}

    }
}
