using System;
using FlexCel.Core;
#if (MONOMAC || MACCATALYST)
#elif (XAMARINIOS)
using UIKit;
#else
using System.Security.Cryptography;
#endif

#pragma warning disable 1591 // disable warning for undocumented code
namespace FlexCel.Pdf
{
	internal struct FontKey
	{
		public string FontName;
		public TUIFontStyle Style;
		public double Size;

		public FontKey(string aFontName, TUIFontStyle aStyle, double aSize)
		{
			FontName = aFontName;
			Style = aStyle;
			Size = aSize;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is FontKey))
				return false;

			FontKey cast = (FontKey)obj;
			return FontName == cast.FontName && Style == cast.Style && Size == cast.Size;
		}

		public override int GetHashCode()
		{
			return LogLevel.GetFirst(FontName == null ? 0 : FontName.GetHashCode(), ((int)Style).GetHashCode(), Size.GetHashCode());
		}

		public static bool operator ==(FontKey key1, FontKey key2)
		{
			return key1.Equals((object)key2);
		}

		public static bool operator !=(FontKey key1, FontKey key2)
		{
			return !(key1 == key2);
		}

		internal void Reset()
		{
			FontName = "";
			Style &= ~TUIFontStyle.Italic;
			Size = -1;
		}
	}
}
