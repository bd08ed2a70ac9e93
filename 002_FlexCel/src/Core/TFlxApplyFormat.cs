using System;

 namespace FlexCel.Core
{


#region TFlxApplyFont

    /// <summary>
    /// Indicates wheter a font needs to be applied to a cell format or not.
    /// </summary>
    /// <remarks>If a property on this class is set to true, but the corresponding value is not changed
    /// when applying it to a cell format, this will not take effect.</remarks>
    public class TFlxApplyFont : ICloneable
    {
        /// <summary>
        /// This mask lists the same nine flags that SetAllStyles and HasAllStyles spell out inline.
        /// A flag added to one list must be added to all three, or Style stops round-tripping.
        /// </summary>
        private const TFlxFontStyles AllStyles = TFlxFontStyles.Bold | TFlxFontStyles.Italic | TFlxFontStyles.StrikeOut | TFlxFontStyles.Superscript | TFlxFontStyles.Subscript | TFlxFontStyles.Outline | TFlxFontStyles.Shadow | TFlxFontStyles.Condense | TFlxFontStyles.Extend;
        private bool FName;
        private bool FSize20;
        private bool FColor;
        private TFlxFontStyles FStyle;
        private bool FUnderline;
        private bool FFamily;
        private bool FCharSet;
        private bool FScheme;

        /// <summary>
        /// If true, font name will be applied.
        /// </summary>
        public bool Name
        {
            get { return FName; }
            set { FName = value; }
        }

        /// <summary>
        /// If true, font Size20 will be applied.
        /// </summary>
        public bool Size20
        {
            get { return FSize20; }
            set { FSize20 = value; }
        }


        /// <summary>
        /// If true, font color will be applied.
        /// </summary>
        public bool Color
        {
            get { return FColor; }
            set { FColor = value; }
        }


        /// <summary>
        /// If true, font style will be applied.
        /// </summary>
        public bool Style
        {
            // Style reads true only when every one of the nine flags is on. A StyleEx holding some
            // of them, such as Bold alone, reads false even though those bits still apply.
            get { return HasAllStyles(); }
            set { SetAllStyles(value); }
        }

        /// <summary>
        /// Can be used to apply a Font.Style value to a format.
        /// </summary>
        public TFlxFontStyles StyleEx
        {
            get { return FStyle; }
            set { FStyle = value; }
        }

        /// <summary>
        /// If true, font underline will be applied.
        /// </summary>
        public bool Underline
        {
            get { return FUnderline; }
            set { FUnderline = value; }
        }


        /// <summary>
        /// If true, font family will be applied.
        /// </summary>
        public bool Family
        {
            get { return FFamily; }
            set { FFamily = value; }
        }

        /// <summary>
        /// If true, font charset will be applied.
        /// </summary>
        public bool CharSet
        {
            get { return FCharSet; }
            set { FCharSet = value; }
        }

        /// <summary>
        /// If true, font scheme will be applied.
        /// </summary>
        public bool Scheme
        {
            get { return FScheme; }
            set { FScheme = value; }
        }

        /// <summary>
        /// Sets the same value to all predefined members. More members might be added in the future.
        /// </summary>
        public void SetAllMembers(bool Value)
        {
            FName = Value;
            FSize20 = Value;
            FColor = Value;
            // Setting all members to true turns on every style bit, so Style then reads true.
            // Setting them to false gives TFlxFontStyles.None.
            SetAllStyles(Value);
            FUnderline = Value;
            FFamily = Value;
            FCharSet = Value;
            FScheme = Value;
        }

        private void SetAllStyles(bool Value)
        {
            if (Value)
            {
                FStyle = TFlxFontStyles.Bold | TFlxFontStyles.Italic | TFlxFontStyles.StrikeOut | TFlxFontStyles.Superscript |
                    TFlxFontStyles.Subscript | TFlxFontStyles.Outline | TFlxFontStyles.Shadow | TFlxFontStyles.Condense | TFlxFontStyles.Extend;
            }
            else
            {
                FStyle = TFlxFontStyles.None;
            }
        }

        private bool HasAllStyles()
        {
            return FStyle == (TFlxFontStyles.Bold | TFlxFontStyles.Italic | TFlxFontStyles.StrikeOut | TFlxFontStyles.Superscript |
                    TFlxFontStyles.Subscript | TFlxFontStyles.Outline | TFlxFontStyles.Shadow | TFlxFontStyles.Condense | TFlxFontStyles.Extend);
        }

        /// <summary>
        /// True if all members are false.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Style counts as empty only when no bit is set. A single flag in StyleEx keeps
                // IsEmpty false.
                return  !FName &&
                        !FSize20 &&
                        !FColor &&
                        FStyle == TFlxFontStyles.None &&
                        !FUnderline &&
                        !FFamily &&
                        !FCharSet &&
                        !FScheme;
            }
        }

        /// <summary>
        /// Copies each switched-on font part from newFormat into existingFormat, and only where the
        /// values differ. It returns true when at least one part was written. Both fonts are
        /// dereferenced without a null check.
        /// </summary>
        public bool Apply(TFlxFont existingFormat, TFlxFont newFormat)
        {
            bool Changed = false;

            if (FName && existingFormat.Name != newFormat.Name) { Changed = true; existingFormat.Name = newFormat.Name;}
			if (FSize20 && existingFormat.Size20 != newFormat.Size20) { Changed = true; existingFormat.Size20 = newFormat.Size20; }
			if (FColor && existingFormat.Color != newFormat.Color) { Changed = true; existingFormat.Color = newFormat.Color; }
			// Style bits are not gated by FStyle here but bit by bit in ApplyStyle, so with
			// StyleEx empty nothing in the style changes. This outer test only skips the nine
			// per-bit calls when the two styles already match.
			if (existingFormat.Style != newFormat.Style) 
			{
				ApplyStyle(existingFormat, newFormat, TFlxFontStyles.Bold    , ref Changed);
				ApplyStyle(existingFormat, newFormat, TFlxFontStyles.Italic    , ref Changed);
				ApplyStyle(existingFormat, newFormat, TFlxFontStyles.StrikeOut    , ref Changed);
				ApplyStyle(existingFormat, newFormat, TFlxFontStyles.Superscript    , ref Changed);
				ApplyStyle(existingFormat, newFormat, TFlxFontStyles.Subscript    , ref Changed);
				ApplyStyle(existingFormat, newFormat, TFlxFontStyles.Outline    , ref Changed);
				ApplyStyle(existingFormat, newFormat, TFlxFontStyles.Shadow    , ref Changed);
				ApplyStyle(existingFormat, newFormat, TFlxFontStyles.Condense    , ref Changed);
				ApplyStyle(existingFormat, newFormat, TFlxFontStyles.Extend    , ref Changed);
			}
			if (FUnderline && existingFormat.Underline != newFormat.Underline) { Changed = true; existingFormat.Underline = newFormat.Underline; }
			if (FFamily && existingFormat.Family != newFormat.Family) { Changed = true; existingFormat.Family = newFormat.Family; }
			if (FCharSet && existingFormat.CharSet != newFormat.CharSet) { Changed = true; existingFormat.CharSet = newFormat.CharSet; }
			if (FScheme && existingFormat.Scheme != newFormat.Scheme) { Changed = true; existingFormat.Scheme = newFormat.Scheme; }

            return Changed;
        }

        private void ApplyStyle(TFlxFont ExistingFont, TFlxFont NewFont, TFlxFontStyles StyleFlag, ref bool Changed)
        {
            // A bit is copied only when it is switched on in FStyle and differs between the fonts.
            // Example: FStyle = Bold, existing = Bold|Italic, new = Italic clears Bold, keeps
            // Italic and sets Changed.
            if ((FStyle & StyleFlag) != 0 && (ExistingFont.Style & StyleFlag) != (NewFont.Style & StyleFlag))
            {
                Changed = true;
                // The new font's bit decides the direction: set it when present, clear it with the
                // inverted mask when absent, and leave every other bit untouched.
                if ((NewFont.Style & StyleFlag) != 0)
                {
                    ExistingFont.Style |= StyleFlag;
                }
                else
                {
                    ExistingFont.Style &= ~StyleFlag;
                }
            }
        }

        /// <summary>
        /// Clones the TFlxApplyFont.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return MemberwiseClone();
        }


        /// <summary>
        /// Checks to see if 2 objects are equal.
        /// </summary>
        /// <param name="obj">Object to compare to.</param>
        /// <returns>True if all members are the same.</returns>
        public override bool Equals(object obj)
        {
            TFlxApplyFont ApplyObj = obj as TFlxApplyFont;
            if (ApplyObj == null) return false;

            if (FName != ApplyObj.FName) return false;
            if (FSize20 != ApplyObj.FSize20) return false;
            if (FColor != ApplyObj.FColor) return false;
            // StyleEx is compared as a whole value, so two objects that both read Style as false
            // can still differ.
            if (FStyle != ApplyObj.FStyle) return false;
            if (FUnderline != ApplyObj.FUnderline) return false;
            if (FFamily != ApplyObj.FFamily) return false;
            if (FCharSet != ApplyObj.FCharSet) return false;
            if (FScheme != ApplyObj.FScheme) return false;

            return true;
        }

        /// <summary>
        /// Returns the HashCode for the TFlxApplyFont
        /// </summary>		
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The value passed for the style is the int of the full StyleEx flag set, matching how
            // Equals compares FStyle as a whole.
            return HashCombiner.ValidateFloat(new object[] { FName, FSize20, FColor, (int)FStyle, FUnderline, FFamily, FCharSet, FScheme });
        }

        /// <summary>
        /// True if the StyleEx property  includes the strikeout flag.
        /// </summary>
        /// <returns></returns>
        public bool HasStyleStrikeout()
        {
            return ((StyleEx & TFlxFontStyles.StrikeOut) != 0);
        }

        //Used to know if the formatted object has to be saved to an xml file. This is not the same as the member's style is applied, because bold from theme doesn't count.
        internal bool FormatJson()
        {
            return ((StyleEx & TFlxFontStyles.Bold) != 0 || (StyleEx & TFlxFontStyles.Italic) != 0);
        }

        //Used to know if the formatted object has to be saved to an xml file.
        internal bool FileTouched()
        {
            return ((StyleEx & TFlxFontStyles.Subscript) != 0 || (StyleEx & TFlxFontStyles.Superscript) != 0);
        }

    }

#endregion

#region TFlxApplyBorders

    /// <summary>
    /// Indicates wheter borders need to be applied to a cell format or not.
    /// </summary>
    public class TFlxApplyBorders : ICloneable
	{
		private bool FLeft;
		private bool FRight;
		private bool FTop;
		private bool FBottom;
		private bool FDiagonal;
		private bool FDiagonalStyle;

        /// <summary>
        /// Constructs a TFlxApplyBorders class.
        /// </summary>
        public TFlxApplyBorders()
        {
        }


        /// <summary>
        /// Constructs a TFlxApplyBorders class.
        /// </summary>
        public TFlxApplyBorders(bool AllTrue)
        {
			FLeft=AllTrue;
			FRight=AllTrue;
			FTop=AllTrue;
			FBottom=AllTrue;
			FDiagonal=AllTrue;
			FDiagonalStyle=AllTrue;
        }

        /// <summary>
        /// If true, left border will be applied.
        /// </summary>
		public bool Left
		{
			get{return FLeft;}
			set{FLeft=value;}
		}


        /// <summary>
        /// If true, right border will be applied.
        /// </summary>
		public bool Right
		{
			get{return FRight;}
			set{FRight=value;}
		}


        /// <summary>
        /// If true, top border will be applied.
        /// </summary>
		public bool Top
		{
			get{return FTop;}
			set{FTop=value;}
		}


        /// <summary>
        /// If true, bottom border will be applied.
        /// </summary>
		public bool Bottom
		{
			get{return FBottom;}
			set{FBottom=value;}
		}


        /// <summary>
        /// If true, diagonal border will be applied.
        /// </summary>
        public bool Diagonal
		{
			get{return FDiagonal;}
			set{FDiagonal=value;}
		}


        /// <summary>
        /// If true, diagonal border style will be applied.
        /// </summary>
		public bool DiagonalStyle
		{
			get{return FDiagonalStyle;}
			set{FDiagonalStyle=value;}
		}


        /// <summary>
        /// Sets the same value to all predefined members. More members might be added in the future.
        /// </summary>
        public void SetAllMembers(bool Value)
        {
			FLeft=Value;
			FRight=Value;
			FTop=Value;
			FBottom=Value;
			FDiagonal=Value;
			FDiagonalStyle=Value;
        }

        /// <summary>
        /// True if all members are false.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return 
					!FLeft &&
					!FRight &&
					!FTop &&
					!FBottom &&
					!FDiagonal &&
					!FDiagonalStyle;

            }
        }
        
        /// <summary>
        /// Same pattern as the font: each switched-on side is copied only when it differs, and the
        /// return value tells whether anything was written.
        /// </summary>
        public bool Apply(TFlxBorders existingFormat, TFlxBorders newFormat)
        {
            bool Changed = false;

					if (FLeft && existingFormat.Left != newFormat.Left) { Changed = true; existingFormat.Left = newFormat.Left; }
					if (FRight && existingFormat.Right != newFormat.Right) { Changed = true; existingFormat.Right = newFormat.Right; }
					if (FTop && existingFormat.Top != newFormat.Top) { Changed = true; existingFormat.Top = newFormat.Top; }
					if (FBottom && existingFormat.Bottom != newFormat.Bottom) { Changed = true; existingFormat.Bottom = newFormat.Bottom; }
					if (FDiagonal && existingFormat.Diagonal != newFormat.Diagonal) { Changed = true; existingFormat.Diagonal = newFormat.Diagonal; }
					if (FDiagonalStyle && existingFormat.DiagonalStyle != newFormat.DiagonalStyle) { Changed = true; existingFormat.DiagonalStyle = newFormat.DiagonalStyle; }

			return Changed;
        }

        /// <summary>
        /// Clones the TFlxApplyBorders.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return MemberwiseClone();
        }

		/// <summary>
		/// Checks to see if 2 objects are equal.
		/// </summary>
		/// <param name="obj">Object to compare to.</param>
		/// <returns>True if all members are the same.</returns>
		public override bool Equals(object obj)
		{
			TFlxApplyBorders ApplyObj = obj as TFlxApplyBorders;
			if (ApplyObj == null) return false;

			return(
					FLeft == ApplyObj.FLeft &&
					FRight == ApplyObj.FRight &&
					FTop == ApplyObj.FTop &&
					FBottom == ApplyObj.FBottom &&
					FDiagonal == ApplyObj.FDiagonal &&
					FDiagonalStyle == ApplyObj.FDiagonalStyle &&
					true);
		}

		/// <summary>
		/// Returns the HashCode for the TFlxApplyBorders
		/// </summary>		
		/// <returns></returns>
		public override int GetHashCode()
		{
			// All six switches feed the hash, in the same order that Equals compares them.
			return HashCombiner.Substitute5(FLeft.GetHashCode(), FRight.GetHashCode(), FTop.GetHashCode(), FBottom.GetHashCode(), FDiagonal.GetHashCode(), FDiagonalStyle.GetHashCode());
		}
    }

#endregion

#region TFlxApplyFillPattern
    /// <summary>
    /// Indicates wheter FillPattern members needs to be applied to a cell format or not.
    /// </summary>
    public struct TFlxApplyFillPattern
    {
		private bool FPattern;
		private bool FFgColor;
		private bool FBgColor;
		private bool FGradient;

        /// <summary>
        /// Constructs a new TFlxApplyFillPattern
        /// </summary>
        /// <param name="AllTrue"></param>
        public TFlxApplyFillPattern(bool AllTrue)
        {
			FPattern = AllTrue;
			FFgColor = AllTrue;
			FBgColor = AllTrue;
			FGradient = AllTrue;
        }
        

		/// <summary>
		/// If true, fill pattern will be applied.
		/// </summary>
		public bool Pattern
		{
			get{return FPattern;}
			set{FPattern=value;}
		}
        
		/// <summary>
		/// If true, fill pattern foreground color will be applied.
		/// </summary>
		public bool FgColor
		{
			get{return FFgColor;}
			set{FFgColor=value;}
		}
        
        
		/// <summary>
		/// If true, fill pattern background color will be applied.
		/// </summary>
		public bool BgColor
		{
			get{return FBgColor;}
			set{FBgColor=value;}
		}
        
		/// <summary>
		/// If true, fill pattern gradient will be applied.
		/// </summary>
		public bool Gradient
		{
			get{return FGradient;}
			set{FGradient=value;}
		}

        /// <summary>
        /// Sets the same value to all predefined members. More members might be added in the future.
        /// </summary>
        public void SetAllMembers(bool Value)
        {
			FPattern = Value;
			FFgColor = Value;
			FBgColor = Value;
			FGradient = Value;
        }

        /// <summary>
        /// True if all members are false.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return 
					!FPattern &&
					!FFgColor &&
					!FBgColor &&
					!FGradient;

            }
        }
        
        /// <summary>
        /// Both patterns are passed by ref because TFlxFillPattern is written in place. newFormat
        /// is only read.
        /// </summary>
        public bool Apply(ref TFlxFillPattern existingFormat, ref TFlxFillPattern newFormat)
        {
            bool Changed = false;

					if (FPattern && existingFormat.Pattern != newFormat.Pattern) { Changed = true; existingFormat.Pattern = newFormat.Pattern; }
					if (FFgColor && existingFormat.FgColor != newFormat.FgColor) { Changed = true; existingFormat.FgColor = newFormat.FgColor; }
					if (FBgColor && existingFormat.BgColor != newFormat.BgColor) { Changed = true; existingFormat.BgColor = newFormat.BgColor; }
					// object.Equals is used for the gradient so that two nulls count as equal and
					// a null on one side counts as a difference. The other members are compared
					// with !=.
					if (FGradient && !object.Equals(existingFormat.Gradient, newFormat.Gradient)) { Changed = true; existingFormat.Gradient = newFormat.Gradient; }

			return Changed;
        }

		/// <summary>
		/// Objects are equal if data is the same.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			if (!(obj is TFlxApplyFillPattern)) return false;
		
			// The comparison goes through the == operator, which compares all four switches.
			return (TFlxApplyFillPattern) obj == this;
		}

		/// <summary>
		/// Compares for equality.
		/// </summary>
		public static bool operator ==(TFlxApplyFillPattern f1, TFlxApplyFillPattern f2)
		{
			return 
				f1.Pattern == f2.Pattern && 
				f1.FgColor == f2.FgColor && 
				f1.BgColor == f2.BgColor &&
				f1.Gradient == f2.Gradient;
		}

		/// <summary>
		/// Compares for not equality.
		/// </summary>
		public static bool operator !=(TFlxApplyFillPattern f1, TFlxApplyFillPattern f2)
		{
			return !(f1==f2);
		}

		/// <summary>
		/// Returns the HashCode for the TFlxFillPattern
		/// </summary>		
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Each switch takes its own bit, so the 16 possible combinations give distinct codes
			// from 0 to 15. For example, Pattern with BgColor gives 1 + 4 = 5.
			return (Pattern ? 1 : 0) + (FgColor ? 2 : 0) + (BgColor ? 4 : 0) + (Gradient ? 8 : 0);
		}
    }
#endregion

#region TFlxApplyFormat

    /// <summary>
    /// Indicates wheter format members need to be applied to a cell format or not.
    /// </summary>
    public class TFlxApplyFormat : ICloneable
    {
		private TFlxApplyFont FFont;
		private TFlxApplyBorders FBorders;
		private bool FFormat;
		private bool FHAlignment;
		private bool FVAlignment;
		private bool FLocked;
		private bool FHidden;
		private bool FParentStyle;
		private bool FWrapText;
		private bool FShrinkToFit;
		private bool FRotation;
		private bool FIndent;
		private bool FReadingOrder;
		private bool FLotus123Prefix;

        /// <summary>
        /// Constructs a TFlxApplyFormat class.
        /// </summary>
		public TFlxApplyFormat()
        {
			FFont = new TFlxApplyFont();
			FBorders = new TFlxApplyBorders();
			// Assigning a default struct leaves all four switches false, the same as the fields
			// would already be.
			FillPattern = new TFlxApplyFillPattern();
        }

        /// <summary>
        /// Indicates if font should be applied or not.
        /// </summary>
        public TFlxApplyFont Font
        {
            get { return FFont; }
        }

		/// <summary>
		/// Indicates if borders should be applied or not.
		/// </summary>
		public TFlxApplyBorders Borders
		{
			get { return FBorders; }
		}

 
        /// <summary>
        /// If true, the Format property will be applied. 
        /// </summary>
		public bool Format
		{
			get{return FFormat;}
			set{FFormat=value;}
		}


        /// <summary>
        /// If true, the HAlignment property will be applied.
        /// </summary>
		public bool HAlignment
		{
			get{return FHAlignment;}
			set{FHAlignment=value;}
		}


        /// <summary>
        /// If true, the VAlignment property will be applied.
        /// </summary>
		public bool VAlignment
		{
			get{return FVAlignment;}
			set{FVAlignment=value;}
		}


        /// <summary>
        /// Indicates which fill pattern members should be applied.
        /// </summary>
        public TFlxApplyFillPattern FillPattern;
        
		/// <summary>
		/// If true, the Locked property will be applied.
		/// </summary>
		public bool Locked
		{
			get{return FLocked;}
			set{FLocked=value;}
		}
        
		/// <summary>
		/// If true, the Hidden property will be applied.
		/// </summary>
		public bool Hidden
		{
			get{return FHidden;}
			set{FHidden=value;}
		}

        
		/// <summary>
		/// If true, parent style will be applied. Note that this doesn't apply to the parent itself, just to the formats that have this
		/// set to true.
		/// </summary>
		public bool ParentStyle
		{
			get{return FParentStyle;}
			set{FParentStyle=value;}
		}
        
		/// <summary>
		/// If true, the WrapText property will be applied.
		/// </summary>
		public bool WrapText
		{
			get{return FWrapText;}
			set{FWrapText=value;}
		}
        
		/// <summary>
		/// If true, the ShrinkToFit property will be applied.
		/// </summary>
		public bool ShrinkToFit
		{
			get{return FShrinkToFit;}
			set{FShrinkToFit=value;}
		}
        
        
		/// <summary>
		/// If true, the Rotation property will be applied.
		/// </summary>
		public bool Rotation
		{
			get{return FRotation;}
			set{FRotation=value;}
		}
        
		/// <summary>
		/// If true, the Indent property will be applied.
		/// </summary>
		public bool Indent
		{
			get{return FIndent;}
			set{FIndent=value;}
		}
        
		/// <summary>
		/// If true, the ReadingOrder property will be applied. 
		/// </summary>
		public bool ReadingOrder
		{
			get{return FReadingOrder;}
			set{FReadingOrder=value;}
		}
        
        
		/// <summary>
		/// If true, the Lotus123Prefix property will be applied.
		/// </summary>
		public bool Lotus123Prefix
		{
			get{return FLotus123Prefix;}
			set{FLotus123Prefix=value;}
		}
        
        
        /// <summary>
        /// Sets the same value to all predefined members. More members might be added in the future.
        /// </summary>
        public void SetAllMembers(bool Value)
        {
			Font.SetAllMembers(Value);
			Borders.SetAllMembers(Value);
			FFormat=Value;
			// This call changes the struct stored in the field, because FillPattern is a field and
			// not a copy.
			FillPattern.SetAllMembers(Value);
			FHAlignment=Value;
			FVAlignment=Value;
			FLocked=Value;
			FHidden=Value;
			FParentStyle=Value;
			FWrapText=Value;
			FShrinkToFit=Value;
			FRotation=Value;
			FIndent=Value;
			FReadingOrder=Value;
			FLotus123Prefix=Value;
        }

        /// <summary>
        /// True if all members are false.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return AllMembersEmpty(true);
            }
        }

        /// <summary>
        /// True if all members are false except borders.
        /// </summary>
        public bool HasOnlyBorders
        {
            get
            {
                return AllMembersEmpty(false);
            }
        }

        /// <summary>
        /// When CheckBorders is false, the border switches are ignored, so HasOnlyBorders is also
        /// true when no borders are switched on at all.
        /// </summary>
        private bool AllMembersEmpty(bool CheckBorders)
        {
			if (
					Font.IsEmpty &&
					!FFormat &&
					FillPattern.IsEmpty &&
					(!CheckBorders || Borders.IsEmpty) &&
					!FHAlignment &&
					!FVAlignment &&
					!FLocked &&
					!FHidden &&
					!FParentStyle &&
					!FWrapText &&
					!FShrinkToFit &&
					!FRotation &&
					!FIndent &&
					!FReadingOrder &&
					!FLotus123Prefix)
					{return true;}
			return false;
        }

		/// <summary>
		/// Applies font, borders and fill first, then the scalar parts. Each part is gated by its
		/// own switch, and the result is true if any part changed existingFormat.
		/// </summary>
		public bool Apply(TFlxFormat existingFormat, TFlxFormat newFormat)
		{
			bool Changed = false;

			if (Font.Apply(existingFormat.Font, newFormat.Font)) Changed = true;
			if (Borders.Apply(existingFormat.Borders, newFormat.Borders)) Changed = true;

			if (FFormat && existingFormat.Format != newFormat.Format) { Changed = true; existingFormat.Format = newFormat.Format; }
			if (FillPattern.Apply(ref existingFormat.FillPattern, ref newFormat.FillPattern)) Changed = true;
			if (FHAlignment && existingFormat.HAlignment != newFormat.HAlignment) { Changed = true; existingFormat.HAlignment = newFormat.HAlignment; }
			if (FVAlignment && existingFormat.VAlignment != newFormat.VAlignment) { Changed = true; existingFormat.VAlignment = newFormat.VAlignment; }

			if (FLocked && existingFormat.Locked != newFormat.Locked) { Changed = true; existingFormat.Locked = newFormat.Locked; }
			if (FHidden && existingFormat.Hidden != newFormat.Hidden) { Changed = true; existingFormat.Hidden = newFormat.Hidden; }

			// The parent style and linked style are copied together. The condition is entered when
			// the not-null parent names differ, and also when SameData reports the linked styles
			// as not matching.
			if (FParentStyle && (existingFormat.NotNullParentStyle != newFormat.NotNullParentStyle || !existingFormat.LinkedStyle.SameData(newFormat.LinkedStyle)))
			{
				Changed = true; 
				// ParentStyle is assigned directly, but LinkedStyle is copied into the existing
				// object through Assign, so existingFormat keeps its own LinkedStyle instance.
				existingFormat.ParentStyle = newFormat.ParentStyle;
				existingFormat.LinkedStyle.Assign(newFormat.LinkedStyle);
			}
			
			if (FWrapText && existingFormat.WrapText != newFormat.WrapText) { Changed = true; existingFormat.WrapText = newFormat.WrapText; }
			if (FShrinkToFit && existingFormat.ShrinkToFit != newFormat.ShrinkToFit) { Changed = true; existingFormat.ShrinkToFit = newFormat.ShrinkToFit; }
			if (FRotation && existingFormat.Rotation != newFormat.Rotation) { Changed = true; existingFormat.Rotation = newFormat.Rotation; }
			if (FIndent && existingFormat.Indent != newFormat.Indent) { Changed = true; existingFormat.Indent = newFormat.Indent; }
			if (FReadingOrder && existingFormat.ReadingOrder != newFormat.ReadingOrder) { Changed = true; existingFormat.ReadingOrder = newFormat.ReadingOrder; }
			if (FLotus123Prefix && existingFormat.Lotus123Prefix != newFormat.Lotus123Prefix) { Changed = true; existingFormat.Lotus123Prefix = newFormat.Lotus123Prefix; }


			return Changed;
        }

        /// <summary>
        /// Clones the TFlxApplyFormat.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies the FillPattern struct by value but shares the font and
            // border objects. Those two are cloned next so the copy can be changed without
            // touching this instance.
            TFlxApplyFormat Result = (TFlxApplyFormat)this.MemberwiseClone();
            Result.FFont = (TFlxApplyFont)this.Font.Clone();
            Result.FBorders = (TFlxApplyBorders)this.Borders.Clone();
            return Result;
        }
    }

#endregion

#region TFlxPartialFormat

    /// <summary>
    /// Indicates wheter format members need to be applied to a cell format or not.
    /// </summary>
    public struct TFlxPartialFormat
    {
        /// <summary>
        /// Both fields are readonly, but Apply is a class, so its switches can still be changed
        /// through any copy of this struct.
        /// </summary>
        public readonly TFlxFormat Format;
        public readonly TFlxApplyFormat Apply;

        //Some input formats are not complete and restoring border and priority needs to be done when applying the format.
        //not for user's concern.
        public readonly bool ExternalBorders;

        /// <summary>
        /// The arguments are stored as given, with no null check and no cloning.
        /// </summary>
        public TFlxPartialFormat(TFlxFormat aFormat, TFlxApplyFormat aApply, bool  aExternalBorders)
        {
            Format = aFormat;
            Apply = aApply;
            ExternalBorders = aExternalBorders;
        }
    }

#endregion

}
