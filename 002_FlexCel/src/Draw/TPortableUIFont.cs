using System;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using FlexCel.Core;
using FlexCel.Draw;

namespace FlexCel.Draw
{
	/// <summary>
	/// Defines the format of text.
	/// </summary>
	public class TPortableUIFont : TUIFont
	{
		private FontFamily FDrawingFont;
		private TUIFontStyle FStyle;
		private double FSize;
		private string FName;

		#region Constructors
		internal TPortableUIFont(string aName, double aSize, TUIFontStyle aStyle)
		{
			FStyle = aStyle;
			// The size passes through float, so it is stored with single precision.
			FSize = (float)aSize;
			FName = aName;
		}

		internal TPortableUIFont(byte[] memory, double aSize, TUIFontStyle aStyle, int index)
		{
			// Fonts loaded from bytes or files always throw on this platform.
			throw new Exception("TUIFont.CreateFromMemory/File is not supported in UWP");
		}
		#endregion

		#region Static Methods

		/// <summary>
		/// If the font cannot be built, falls back to regular Arial at the same size.
		/// </summary>
		internal static TUIFont CreateTUIFontNative(string aName, double aSize, TUIFontStyle aStyle)
		{
			try
			{
				return new TPortableUIFont(aName, aSize, aStyle);
			}
			catch (Exception)
			{
			}
			return TUIFont.Create("Arial", aSize, TUIFontStyle.Regular);
		}
		#endregion

		/// <summary>
		/// Gets the family name of this font.
		/// </summary>
		public override string Name { get { return FName; } }
		/// <summary>
		/// Gets the em-size of this font in points.
		/// </summary>
		public override double SizeInPoints { get { return FSize; } }
		/// <summary>
		/// Gets style information for this font.
		/// </summary>
		public override TUIFontStyle Style { get { return FStyle; } }
		/// <summary>
		/// Gets the descent of this font in pixels.
		/// </summary>
		/// <returns></returns>
		public override double FontDescent()
		{
			// Always zero here; callers get no descent from this font.
			return 0;
		}


		/// <summary>
		/// Gets the line spacing of this font in pixels.
		/// </summary>
		/// <returns></returns>
		public override double FontLinespacing()
		{
			// Always zero here; callers get no line spacing from this font.
			return 0;
		}

		/// <summary>
		/// Measures one line of text in DIPs with no wrapping or trimming, building a throwaway
		/// TextBlock on the UI thread.
		/// </summary>
		internal TUISize MeasureText(string value)
		{
			var Local_EndsWithSpace = value.EndsWith(" ");
			TextBlock Local_txt = null;
			WithType.Run(() => 
			{
				var Local_Temp = new TextBlock();
				// A trailing space would be dropped from ActualWidth, so a "." is appended and its
				// width subtracted later.
				Local_Temp.Text = value + (Local_EndsWithSpace ? "." : "");
				Local_Temp.FontFamily = this.Handle;
				Local_Temp.FontStyle = Italic ? FontStyle.Italic : FontStyle.Normal;
				Local_Temp.FontWeight = Bold ? FontWeights.Bold : FontWeights.Normal;
				Local_Temp.TextTrimming = TextTrimming.None;
				Local_Temp.TextWrapping = TextWrapping.NoWrap;
				// The font size in points is used as DIPs directly, so results are treated as
				// points by GetHeight and GetWidth.
				Local_Temp.FontSize = SizeInPoints; //The perfect fit for DIP if there is scale is 1.
				Local_txt = Local_Temp;
			});
			// An empty available size is passed so the text is laid out unconstrained.
			WithType.Run(() => Local_txt.Measure(Windows.Foundation.Size.Empty));
			TUISize Local_Result = TUISize.Empty;
			WithType.Run(() => Local_Result = new TUISize(Local_txt.ActualWidth, Local_txt.ActualHeight));

			if (!Local_EndsWithSpace) return Local_Result;

			//if an string ends with space, ActualWidth will just trim the space. This is important to calculate the height of a lines that ends with many spaces. We can avoid this using the following trick.
			WithType.Run(() => 
			{
				Local_txt.Text = ".";
				Local_txt.Measure(Windows.Foundation.Size.Empty);
			});
			TUISize Local_Result2 = TUISize.Empty;
			WithType.Run(() => Local_Result2 = new TUISize(Local_txt.ActualWidth, Local_txt.ActualHeight));
			// Width of the text plus "." minus the width of "." alone gives the width including
			// the trailing spaces; height comes from the full string.
			return new TUISize(Local_Result.Width - Local_Result2.Width, Local_Result.Height);
		}

		/// <summary>
		/// Returns the height in pixels for this font.
		/// </summary>
		/// <param name="dpi"></param>
		/// <returns></returns>
		public override double GetHeight(int dpi)
		{
			// "Mg" has both an ascender and a descender, so its height covers the full line.
			// Points to pixels: at 96 dpi, 12 points gives 16 pixels.
			return MeasureText("Mg").Height * dpi / 72.0;
		}
		/// <summary>
		/// Returns the with in pixels of a string.
		/// </summary>
		/// <param name="aText">Text to measure with.</param>
		/// <param name="dpi">DPI of the rasterizing device.</param>
		/// <param name="aReadingOrder"></param>
		/// <returns></returns>
		public override double GetWidth(string aText, int dpi, TFlxReadingOrder aReadingOrder)
		{
			return MeasureText(aText).Width * dpi / 72.0;
		}
		/// <summary>
		/// Gets a handle to the native FontFamily object.
		/// </summary>
		public FontFamily Handle
		{
			get
			{
				// Created lazily on the UI thread and cached for the lifetime of the font, since
				// name, size and style never change.
				if (FDrawingFont == null) WithType.Run(() => FDrawingFont = new FontFamily(FName));
				return FDrawingFont;
			}
		}

	}
}
