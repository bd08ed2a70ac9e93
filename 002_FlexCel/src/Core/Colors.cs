namespace FlexCel.Core
{
	/// <summary>
	/// Named colors used by the renderers, with the same values as the web colors of System.Drawing.
	/// </summary>
	public static class Colors
	{
		/// <summary>Black (#000000).</summary>
		public static TUIColor Black { get { return TUIColor.FromArgb(0x00, 0x00, 0x00); } }
		/// <summary>White (#FFFFFF).</summary>
		public static TUIColor White { get { return TUIColor.FromArgb(0xFF, 0xFF, 0xFF); } }
		/// <summary>Silver (#C0C0C0).</summary>
		public static TUIColor Silver { get { return TUIColor.FromArgb(0xC0, 0xC0, 0xC0); } }
		/// <summary>Gray (#808080).</summary>
		public static TUIColor Gray { get { return TUIColor.FromArgb(0x80, 0x80, 0x80); } }
		/// <summary>LightGray (#D3D3D3).</summary>
		public static TUIColor LightGray { get { return TUIColor.FromArgb(0xD3, 0xD3, 0xD3); } }
		/// <summary>LightBlue (#ADD8E6).</summary>
		public static TUIColor LightBlue { get { return TUIColor.FromArgb(0xAD, 0xD8, 0xE6); } }
		/// <summary>Gainsboro (#DCDCDC).</summary>
		public static TUIColor Gainsboro { get { return TUIColor.FromArgb(0xDC, 0xDC, 0xDC); } }
		/// <summary>Azure (#F0FFFF).</summary>
		public static TUIColor Azure { get { return TUIColor.FromArgb(0xF0, 0xFF, 0xFF); } }
		/// <summary>Navy (#000080).</summary>
		public static TUIColor Navy { get { return TUIColor.FromArgb(0x00, 0x00, 0x80); } }
		/// <summary>Red (#FF0000).</summary>
		public static TUIColor Red { get { return TUIColor.FromArgb(0xFF, 0x00, 0x00); } }
		/// <summary>Yellow (#FFFF00).</summary>
		public static TUIColor Yellow { get { return TUIColor.FromArgb(0xFF, 0xFF, 0x00); } }
		/// <summary>Blue (#0000FF).</summary>
		public static TUIColor Blue { get { return TUIColor.FromArgb(0x00, 0x00, 0xFF); } }
		/// <summary>Magenta (#FF00FF).</summary>
		public static TUIColor Magenta { get { return TUIColor.FromArgb(0xFF, 0x00, 0xFF); } }
		/// <summary>Cyan (#00FFFF).</summary>
		public static TUIColor Cyan { get { return TUIColor.FromArgb(0x00, 0xFF, 0xFF); } }
		/// <summary>Lime (#00FF00).</summary>
		public static TUIColor Lime { get { return TUIColor.FromArgb(0x00, 0xFF, 0x00); } }
		/// <summary>Green (#008000).</summary>
		public static TUIColor Green { get { return TUIColor.FromArgb(0x00, 0x80, 0x00); } }
	}
}
