namespace FlexCel.Core
{
	/// <summary>
	/// Describes a font in an Html table.
	/// </summary>
	public struct TTableFont
	{
		/// <summary>
		/// Font Color.
		/// </summary>
		public TExcelColor Color;

		/// <summary>
		/// Font Style.
		/// </summary>
		public TFlxFontStyles Style;
		/// <summary>
		/// Font Underline.
		/// </summary>
		public TFlxUnderline Underline;
		
		///<summary>
		/// Creates a table font.
		///</summary>
		public TTableFont(int aSize20, TExcelColor aColor, TFlxFontStyles aStyle, TFlxUnderline aUnderline)
		{
			Color = aColor;
			Style = aStyle;
			Underline = aUnderline;
		}

		///<summary>
		/// Compare two TTableFont structs and determined whether the first one is equal to the second.
		///</summary>
		public static bool operator == (TTableFont o1, TTableFont o2)
		{
			// Equality covers only color, style and underline.
			return o1.Color == o2.Color && o1.Style == o2.Style && o1.Underline == o2.Underline;
		}

		///<summary>
		/// Compare two TTableFont structs and determined whether the first one is different from the second.
		///</summary>
		public static bool operator != (TTableFont o1, TTableFont o2)
		{
			return !(o1 == o2);
		}
		
		///<summary>
		/// Indicates whether this instance and a specified TTableFont are equal.
		///</summary>
		public override bool Equals(object obj)
		{
			if (!(obj is TTableFont)) return false;
			return (TTableFont)obj == this;
		}
		
		///<summary> 
		/// Returns the hash code for this instance.
		///</summary>
		public override int GetHashCode() 
		{
			// Hashes the same three fields that == compares, so equal fonts share a hash.
			return HashCombiner.ValidateFloat(Color, Style, Underline);
		}
	}
}
