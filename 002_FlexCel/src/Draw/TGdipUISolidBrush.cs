using System.Drawing;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// GDI+ solid brush.
	/// </summary>
	public class TGdipUISolidBrush: TUISolidBrush, IGdipUIBrush
	{
		#region Variables
		private readonly TUIColor FColor;
		private SolidBrush FHandle;
		#endregion

		#region Constructors
		internal TGdipUISolidBrush(TUIColor aColor)
		{
			FColor = aColor;
			FHandle = new SolidBrush(aColor);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The fill color.
		/// </summary>
		public override TUIColor Color { get { return FColor; } }

		/// <summary>
		/// The GDI+ brush.
		/// </summary>
		public Brush Handle { get { return FHandle; } }
		#endregion

		/// <summary>
		/// Frees the GDI+ brush.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && FHandle != null)
			{
				FHandle.Dispose();
				FHandle = null;
			}
			base.Dispose(disposing);
		}
	}
}
