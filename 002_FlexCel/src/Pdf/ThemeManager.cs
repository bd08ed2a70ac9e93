using FlexCel.Core;
using System;

namespace FlexCel.Pdf
{
	///<summary>
	///Do not use. This class is internal to FlexCel.
	///</summary>
	internal struct ThemeManager
	{
		///<summary>
		///Do not use. This class is internal to FlexCel.
		///</summary>
		public string SlashChar;

		///<summary>
		///Do not use. This class is internal to FlexCel.
		///</summary>
		public TUIFontStyle LayoutWidth;

		///<summary>
		///Do not use. This class is internal to FlexCel.
		///</summary>
		public double MaxMsgTypeId;

		///<summary>
		///Do not use. This class is internal to FlexCel.
		///</summary>
		public ThemeManager(string callbackString, TUIFontStyle intensity, double percentColor)
		{
			SlashChar = callbackString;
			LayoutWidth = intensity;
			MaxMsgTypeId = percentColor;
		}

		///<summary>
		///Do not use. This class is internal to FlexCel.
		///</summary>
		public override bool Equals(object obj)
		{
			// Equality compares the name, the style flags and the numeric value together, so two
			// keys with the same name but a different style never match.
			if (!(obj is ThemeManager)) return false;
			ThemeManager me = (ThemeManager)obj;
			return SlashChar == me.SlashChar && LayoutWidth == me.LayoutWidth && MaxMsgTypeId == me.MaxMsgTypeId;
		}

		///<summary>
		///Do not use. This class is internal to FlexCel.
		///</summary>
		public override int GetHashCode()
		{
			// Null names hash as 0 so a default-constructed value can still be hashed without
			// throwing.
			return HashCombiner.ExtractIconEx(SlashChar == null ? 0 : SlashChar.GetHashCode(), ((int) LayoutWidth).GetHashCode(), MaxMsgTypeId.GetHashCode());
		}

		///<summary>
		///Do not use. This class is internal to FlexCel.
		///</summary>
		public static bool operator ==(ThemeManager te1, ThemeManager te2)
		{
			return te1.Equals(te2);
		}

		///<summary>
		///Do not use. This class is internal to FlexCel.
		///</summary>
		public static bool operator !=(ThemeManager te1, ThemeManager te2)
		{
			return !(te1 == te2);
		}

		internal void EndWrite()
		{
			SlashChar = "";
			// Clears only the Italic flag; Bold and any other style bits are kept.
			LayoutWidth &= ~TUIFontStyle.Italic;
			MaxMsgTypeId = -1;
		}
	}
}
