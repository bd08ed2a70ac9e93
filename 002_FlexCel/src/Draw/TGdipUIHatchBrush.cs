using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// GDI+ hatch brush. TUIHatchStyle has the values of GDI+ HatchStyle.
	/// </summary>
	public class TGdipUIHatchBrush: TUIHatchBrush, IGdipUIBrush
	{
		#region Variables
		private readonly TUIHatchStyle FHatchStyle;
		private readonly TUIColor FForegroundColor;
		private readonly TUIColor FBackgroundColor;
		private HatchBrush FHandle;
		#endregion

		#region Constructors
		internal TGdipUIHatchBrush(TUIHatchStyle aHatchStyle, TUIColor aForegroundColor, TUIColor aBackgroundColor)
		{
			FHatchStyle = aHatchStyle;
			FForegroundColor = aForegroundColor;
			FBackgroundColor = aBackgroundColor;
			FHandle = new HatchBrush((HatchStyle)aHatchStyle, aForegroundColor, aBackgroundColor);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Color of the pattern lines.
		/// </summary>
		public override TUIColor ForegroundColor { get { return FForegroundColor; } }

		/// <summary>
		/// Color between the pattern lines.
		/// </summary>
		public override TUIColor BackgroundColor { get { return FBackgroundColor; } }

		/// <summary>
		/// The pattern.
		/// </summary>
		public override TUIHatchStyle HatchStyle { get { return FHatchStyle; } }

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
