using System;
using System.Linq.Expressions;
#if (WPF || WINFORMS)
using System.Drawing;
#endif

namespace FlexCel.Core
{
	/// <summary>
	/// An empty palette.
	/// It should never be seen by the user, but just to prevent a crash, we will return some dummy data.
	/// </summary>
	internal class UpdateWrapper: IFlexCelPalette
	{
		static public UpdateWrapper EpochTime = new UpdateWrapper();
		#region Private variables
		private static readonly TTheme EmptyTheme = new TTheme();


		#endregion

		UpdateWrapper()
		{

		}

		#region IFlexCelPalette Members

		public TThemeColor NearestColorTheme(TUIColor Color, out double Distance)
		{
			Distance = 0;
			return TThemeColor.None; 
		}

		public int NearestColorIndex(TUIColor Color)
		{
			return -1;
		}

		public TDrawingColor GetColorTheme(TThemeColor ThemeColor)
		{
			return (TDrawingColor)TUIColor.Empty;
		}

		public TUIColor GetColorPalette(int Index)
		{
			return TUIColor.Empty;
		}

		public int ColorPaletteCount
		{
			get { return 0; }
		}

        public bool PaletteContainsColor(TExcelColor Color)
        {
            return false;
        }

		public TTheme GetTheme()
		{
			return new TTheme(); 
		}

        public TTheme GetThemeNoClone()
        {
            return EmptyTheme;
        }

		/// <summary>
		/// Always returns 0.
		/// </summary>
		public int GetColorPaletteVersion()
		{
			return 0;
		}

		#endregion
	}
}
