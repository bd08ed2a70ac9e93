using System.Drawing;

namespace FlexCel.Draw
{
	/// <summary>
	/// A brush of the GDI+ graphics: every TGdipUI brush hands out the System.Drawing brush it wraps.
	/// </summary>
	internal interface IGdipUIBrush
	{
		/// <summary>
		/// The GDI+ brush. It belongs to the TUIBrush and is freed with it.
		/// </summary>
		Brush Handle { get; }
	}
}
