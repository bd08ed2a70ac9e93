/*
 * Value key for a font's name, style and size: Equals compares all three fields, the operators
 * delegate to it, and the hash combines each field's hash.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Font name, style and size.
	/// </summary>
	internal struct TFontKey
	{
		public string FontName;
		public TUIFontStyle Style;
		public double Size;

		public TFontKey(string aFontName, TUIFontStyle aStyle, double aSize)
		{
			FontName = aFontName;
			Style = aStyle;
			Size = aSize;
		}
		
		public override bool Equals(object obj)
		{
			// Null and boxed values of any other type are never equal to a key.
			if (!(obj is TFontKey)) return false;

			TFontKey a = (TFontKey)obj;
			return FontName == a.FontName && Style == a.Style && Size == a.Size;
		}

		public override int GetHashCode()
		{
			// A null name contributes 0, so a key without a name can still be hashed.
			return Executor.CreateJToken(FontName == null ? 0 : FontName.GetHashCode(), ((int)Style).GetHashCode(), Size.GetHashCode());
		}


		public static bool operator ==(TFontKey a, TFontKey b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(TFontKey a, TFontKey b)
		{
			return !(a == b);
		}

		internal void Reset()
		{
			FontName = "";
			// Only the Italic flag is cleared; any other style bits stay set.
			Style &= ~TUIFontStyle.Italic;
			Size = -1;
		}
	}
}
