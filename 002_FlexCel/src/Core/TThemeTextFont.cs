using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A font of a theme or of a text run of a drawing. The typeface can be a reference to a font of the theme:
	/// "+mj-lt" (major, latin), "+mn-lt" (minor, latin), and "-ea" or "-cs" for east asian or complex script.
	/// This struct is immutable; text properties hold it as a nullable value, null meaning not set.
	/// </summary>
	public partial struct TThemeTextFont : IEquatable<TThemeTextFont>
	{
		/// <summary>
		/// Creates a font.
		/// </summary>
		public TThemeTextFont(string typeface, string panose, TPitchFamily pitchFamily, TFontCharSet charSet)
		{
			Typeface = typeface;
			Panose = panose;
			Pitch = pitchFamily;
			CharSet = charSet;
		}

		/// <summary>Name of the font, or a reference to a font of the theme.</summary>
		public string Typeface { get; }

		/// <summary>PANOSE classification of the font, as hexadecimal text.</summary>
		public string Panose { get; }

		/// <summary>Pitch and family.</summary>
		public TPitchFamily Pitch { get; }

		/// <summary>Character set.</summary>
		public TFontCharSet CharSet { get; }

		/// <summary>
		/// Font of the theme the typeface refers to: <see cref="TFontScheme.Major"/> for "+mj-..." references,
		/// <see cref="TFontScheme.Minor"/> for "+mn-..." ones, and <see cref="TFontScheme.None"/> for a font given by name.
		/// </summary>
		public TFontScheme Scheme
		{
			get
			{
				if (Typeface == null) return TFontScheme.None;
				if (Typeface.StartsWith("+mj", StringComparison.Ordinal)) return TFontScheme.Major;
				if (Typeface.StartsWith("+mn", StringComparison.Ordinal)) return TFontScheme.Minor;
				return TFontScheme.None;
			}
		}

		/// <summary>Two fonts are equal when their typeface, classification, pitch and character set are.</summary>
		public bool Equals(TThemeTextFont other)
		{
			return Typeface == other.Typeface && Panose == other.Panose && Pitch == other.Pitch && CharSet == other.CharSet;
		}

		/// <summary>Two fonts are equal when their typeface, classification, pitch and character set are.</summary>
		public override bool Equals(object obj)
		{
			return obj is TThemeTextFont && Equals((TThemeTextFont)obj);
		}

		/// <summary>Hash code of the font.</summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(Typeface, Panose, Pitch, CharSet);
		}

		/// <summary>Determines whether two fonts are equal.</summary>
		public static bool operator ==(TThemeTextFont a, TThemeTextFont b)
		{
			return a.Equals(b);
		}

		/// <summary>Determines whether two fonts are not equal.</summary>
		public static bool operator !=(TThemeTextFont a, TThemeTextFont b)
		{
			return !a.Equals(b);
		}
	}
}
