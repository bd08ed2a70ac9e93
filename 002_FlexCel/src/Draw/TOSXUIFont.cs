using System;
#if MONOMAC
using MonoMac.Foundation;
using MonoMac.CoreGraphics;
using MonoMac.CoreText;
using MonoMac.ObjCRuntime;
using System.Drawing;
#else
using Foundation;
using CoreGraphics;
using CoreText;
using System.Drawing;
using ObjCRuntime;
#endif
using System.Runtime.InteropServices;
using FlexCel.Core; using FlexCel.Draw;

namespace FlexCel.Draw 
{	
	/// <summary>
    /// Describes a font used when drawing on the OSX/iOS CGContext.
    /// </summary>
    public class TOSXUIFont: TUIFont 
    {
		private CTFont FFont;
		private TUIFontStyle FFontStyle;
		private nfloat FFontSize;
		private string FFontName;

		internal TOSXUIFont(string aName, double aSize, TUIFontStyle aFontStyle)
		{
			FFontStyle = aFontStyle;
			FFontSize = (nfloat)aSize;
			FFont = new CTFont(postcriptName(aName), (nfloat)aSize);
			if ((aFontStyle & TUIFontStyle.Bold) != 0)
			{
				CTFont tmp = FFont.WithSymbolicTraits((nfloat)0, CTFontSymbolicTraits.Bold, CTFontSymbolicTraits.Bold);
				if (tmp != null) { FFont.Dispose(); FFont = tmp; }
			}
			if ((aFontStyle & TUIFontStyle.Italic) != 0)
			{
				CTFont tmp = FFont.WithSymbolicTraits((nfloat)0, CTFontSymbolicTraits.Italic, CTFontSymbolicTraits.Italic);
				if (tmp != null) { FFont.Dispose(); FFont = tmp; }
			}
			FFontName = FFont.FamilyName;
		}

		internal TOSXUIFont(byte[] aFontData, double aSize, TUIFontStyle aFontStyle, int aFontIndex)
		{
			FFontStyle = aFontStyle;
			FFontSize = (nfloat)aSize;

			using (NSData data = NSData.FromArray(aFontData))
			using (CGDataProvider provider = new CGDataProvider(data))
			using (CGFont font = CGFont.CreateFromProvider(provider))
			{
				FFont = new CTFont(font, (nfloat)(float)aSize, null);
			}
			if ((aFontStyle & TUIFontStyle.Bold) != 0)
			{
				CTFont tmp = FFont.WithSymbolicTraits((nfloat)0, CTFontSymbolicTraits.Bold, CTFontSymbolicTraits.Bold);
				if (tmp != null) { FFont.Dispose(); FFont = tmp; }
			}
			if ((aFontStyle & TUIFontStyle.Italic) != 0)
			{
				CTFont tmp = FFont.WithSymbolicTraits((nfloat)0, CTFontSymbolicTraits.Italic, CTFontSymbolicTraits.Italic);
				if (tmp != null) { FFont.Dispose(); FFont = tmp; }
			}
			FFontName = FFont.FamilyName;
		}

		private string postcriptName(string aName)
		{
			//On some setups we cannot get the font data from GetTTFTable. In those cases
            // we'll attemp to create the font with its name.
			//The actual name of the font is not its PostScript name, so to make sure we 
            //find the font, we must do this ugly hack.
			string ret = aName; 
			try
			{
				using (CGFont cgFont = CGFont.CreateWithFontName(aName))
				{
					if (cgFont == null) return aName;
					ret = cgFont.PostScriptName;
				}
			}
			catch 
			{
			}
			return ret;
		}

		internal static TUIFont CreateSimilarFontInternal(string FontName, double FontSize, TUIFontStyle Style)
		{
			return new TOSXUIFont(FontName, FontSize, Style);
		}


		private TUISize MeasureHW(string s, double dpi, TFlxReadingOrder aReadingOrder)
		{
			using (NSDictionary att = NSDictionary.FromObjectAndKey(NSObject.FromObject(FFont), CTStringAttributeKey.Font))
			using (NSAttributedString stext = new NSAttributedString(s, att))
			using (CTLine ctLine = new CTLine(stext))
			{
				nfloat ascent;
				nfloat descent; 
				nfloat leading;
				double w = ctLine.GetTypographicBounds(out ascent, out descent, out leading) * dpi  / 72.0;
				double h = (ascent + descent + leading) * dpi  / 72.0;

				return new TUISize(w, h);
			}
		}
		
		/// <summary>
		/// Gets the font name.
		/// </summary>
		public override string Name
		{
			get { return FFontName; }
		}

		/// <summary>
		/// Gets the font size, in points (1 inch = 72 points)
		/// </summary>
		public override double SizeInPoints
		{
			get { return FFontSize; }
		}

		/// <summary>
		/// Gets the TFontStyle of this font.
		/// </summary>
		public override TUIFontStyle Style
		{
			get {return FFontStyle;}
		}

		public override double GetHeight(int dpi)
		{
			return MeasureHW("Mg", dpi, TFlxReadingOrder.Context).Height;
		}

		public override double GetWidth(string aText, int dpi, TFlxReadingOrder aReadingOrder)
		{
			return MeasureHW(aText, dpi, aReadingOrder).Width;
		}

		public override double FontDescent()
		{
			return FFont.DescentMetric;
		}

		public override double FontLinespacing()
		{
			return FFont.LeadingMetric;
		}


		/// <summary>
		/// Gets whether or not the font can be read in binary TTF format.
		/// </summary>
		public override bool SupportsTTFTables()
		{
			return true;
		}

		/// <summary>
		/// Gets an array of bytes with binary data for a certain table in a TTF file.
		/// </summary>
		/// <remarks>
		/// This function is only available if SupportsTTFTables() is true.
		/// </remarks>		
		/// <param name="tableName">The name of the table to extract.</param>
		/// <returns>A <see cref="System.Byte"/> array, where the table data will be stored.</returns>
		public override byte[] GetTTFTable(long tableName)
		{
            using (NSData data = Handle.GetFontTableData((CTFontTable)tableName, CTFontTableOptions.None))
			{
				if (data == null) return null;
				byte[] buffer = new byte[data.Length];
				Marshal.Copy(data.Bytes, buffer, 0, Convert.ToInt32(data.Length));
				return buffer;
			}
		}


		/// <summary>
		/// Gets or sets the handle used to draw with this font.
		/// </summary>
		[CLSCompliant(false)]
		public CTFont Handle
		{
			get { return FFont; }
		}


		protected override void Dispose(bool disposing) 
		{
			if (disposing)
			{
				if (FFont != null) FFont.Dispose();
				FFont = null;
			}
		}


    }
}
