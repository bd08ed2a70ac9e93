using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Base of the fonts the renderers measure and draw text with. <see cref="Create(string, double, TUIFontStyle)"/>
	/// returns the font of this build's graphics (GDI+). Dispose a font when done with it.
	/// </summary>
	public abstract class TUIFont: IDisposable
	{
		#region Create
		/// <summary>
		/// Creates a regular font.
		/// </summary>
		public static TUIFont Create(string aName, double aSizeInPoints)
		{
			return Create(aName, aSizeInPoints, TUIFontStyle.Regular);
		}

		/// <summary>
		/// Creates a font of this build's graphics. When no font of that name is installed, the
		/// graphics picks a similar one.
		/// </summary>
		public static TUIFont Create(string aName, double aSizeInPoints, TUIFontStyle aStyle)
		{
			return new FlexCel.Draw.TGdipUIFont(aName, aSizeInPoints, aStyle);
		}
		#endregion

		#region Abstract members
		/// <summary>
		/// Name of the font family.
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Size of the font in points.
		/// </summary>
		public abstract double SizeInPoints { get; }

		/// <summary>
		/// Bold, italic, underline and strikeout.
		/// </summary>
		public abstract TUIFontStyle Style { get; }

		/// <summary>
		/// Line height of the font in pixels at dpi dots per inch.
		/// </summary>
		public abstract double GetHeight(int dpi);

		/// <summary>
		/// Width of aText in pixels at dpi dots per inch.
		/// </summary>
		public abstract double GetWidth(string aText, int dpi, TFlxReadingOrder aReadingOrder);

		/// <summary>
		/// Width of aText in pixels at dpi dots per inch, with the reading order of its context.
		/// </summary>
		public double GetWidth(string aText, int dpi)
		{
			return GetWidth(aText, dpi, TFlxReadingOrder.Context);
		}

		/// <summary>
		/// Distance from the baseline to the bottom of the lowest glyphs, in points.
		/// </summary>
		public abstract double FontDescent();

		/// <summary>
		/// Extra space between lines (the leading), in points.
		/// </summary>
		public abstract double FontLinespacing();

		/// <summary>
		/// True when <see cref="GetTTFTable"/> can read the tables of the font file.
		/// </summary>
		public abstract bool SupportsTTFTables();

		/// <summary>
		/// Returns the table tableName (its four letter tag read as a big endian number) of the
		/// TrueType file of the font, or null when the font has no such table.
		/// </summary>
		public abstract byte[] GetTTFTable(long tableName);
		#endregion

		#region Style
		/// <summary>
		/// True when <see cref="Style"/> has Bold.
		/// </summary>
		public bool Bold { get { return (Style & TUIFontStyle.Bold) != 0; } }

		/// <summary>
		/// True when <see cref="Style"/> has Italic.
		/// </summary>
		public bool Italic { get { return (Style & TUIFontStyle.Italic) != 0; } }

		/// <summary>
		/// True when <see cref="Style"/> has Underline.
		/// </summary>
		public bool Underline { get { return (Style & TUIFontStyle.Underline) != 0; } }

		/// <summary>
		/// True when <see cref="Style"/> has Strikeout.
		/// </summary>
		public bool Strikeout { get { return (Style & TUIFontStyle.Strikeout) != 0; } }
		#endregion

		#region Data
		/// <summary>
		/// The font file this font was made from, or null when it was made from a name of an
		/// installed font: then the font file must be found by other means (<see cref="GetTTFTable"/>
		/// or the font folders).
		/// </summary>
		public virtual byte[] GetBytes()
		{
			return null;
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Frees the native font.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Derived fonts free their native objects here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion
	}
}
