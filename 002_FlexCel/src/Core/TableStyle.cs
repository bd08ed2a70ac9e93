using System.Drawing;

namespace FlexCel.Core
{
    #region TTableApplyFill
    /// <summary>
    /// A hash of all the properties to use or ignore when applyng a Fill record.
    /// </summary>
    public struct TTableApplyFill
    {
        /// <summary>
        /// Each flag is true when that part of the fill is ignored, so the default value of this
        /// struct ignores nothing and applies the whole fill.
        /// </summary>
        private bool FPattern;
        private bool FFgColor;
        private bool FBgColor;
        /// <summary>
        /// Create a new TTableApplyFill<br/>
        /// </summary>
        /// <param name="AllTrue">Indicates whether all properties should be ignored or not.</param>
        public TTableApplyFill(bool AllTrue)
        {
            // Starts from the all-false default, so any field not assigned below still means
            // "apply", never "ignore".
            this = new TTableApplyFill();

            // One flag sets every field, so TTableApplyFill(false) equals default(TTableApplyFill)
            // and IsEmpty is true, while TTableApplyFill(true) ignores pattern and both colors.
            FPattern = AllTrue;
            FFgColor = AllTrue;
            FBgColor = AllTrue;

        }

        /// <summary>
        /// Create a new TTableApplyFill<br/>
        /// </summary>
        /// <param name="aStyle">Indicates whether to ignore the Style (Up, down, etc...) property or not</param>
        /// <param name="aFgColor">Indicates whether to ignore the FgColor property or not</param>
        /// <param name="aBgColor">Indicates whether to ignore the BgColor property or not</param>
        public TTableApplyFill(bool aStyle, bool aFgColor, bool aBgColor)
        {
            this = new TTableApplyFill();

            FPattern = aStyle;
            FFgColor = aFgColor;
            FBgColor = aBgColor;
        }

        /// <summary>
        /// Compares all three flags, so two values are equal only when they ignore exactly the same
        /// parts of the fill.
        /// </summary>
        public static bool operator ==(TTableApplyFill o1, TTableApplyFill o2)
        {
            if (o1.FPattern != o2.FPattern) return false;
            if (o1.FgColor != o2.FFgColor) return false;
            if (o1.FBgColor != o2.FBgColor) return false;

            return true;
        }
        public static bool operator !=(TTableApplyFill o1, TTableApplyFill o2)
        {
            return !(o1 == o2);
        }

        public override bool Equals(object obj)
        {
            // A null argument or a boxed value of any other type fails this test and is never
            // equal.
            if (!(obj is TTableApplyFill))
            {
                return false;
            }
            // Unboxes a copy and reuses ==, so Equals and == cannot disagree.
            return (TTableApplyFill)obj == this;
        }

        public override int GetHashCode()
        {
            // Receives the same three fields that == compares and nothing else, so values that ==
            // reports equal pass identical arguments here.
            return HashCombiner.ValidateFloat(FPattern, FFgColor, FBgColor);
        }


        /// <summary>
        /// Indicates whether this Fill should ignore the Style (Up, down, etc...) property or not
        /// </summary>
        public bool Pattern
        {
            get { return FPattern; }
            set { FPattern = value; }
        }

        /// <summary>
        /// Indicates whether this Fill should ignore the FgColor property or not
        /// </summary>
        public bool FgColor
        {
            get { return FFgColor; }
            set { FFgColor = value; }
        }

        /// <summary>
        /// Indicates whether this Fill should ignore the BgColor property or not
        /// </summary>
        public bool BgColor
        {
            get { return FBgColor; }
            set { FBgColor = value; }
        }

        /// <summary>
        /// Indicates whether this object has all properties known by this object set to false or not.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // True means nothing is ignored, for example after TTableApplyFill(false) or with
                // default; setting any one flag makes this false.
                return
                    !FPattern &&
                    !FFgColor &&
                    !FBgColor;

            }
        }


    }
    #endregion

    #region TTableApplyBorders
    /// <summary>
    /// A hash of all the properties to use or ignore when applying a TableBorder record.
    /// </summary>
    public struct TTableApplyBorders
    {
        /// <summary>
        /// Same convention as the fill flags: true ignores that border, so the default value
        /// ignores none of the six.
        /// </summary>
        private bool FLeft;
        private bool FTop;
        private bool FRight;
        private bool FBottom;
        private bool FInsideVertical;
        private bool FInsideHorizontal;
        /// <summary>
        /// Creates a new TTableApplyBorders
        /// </summary>
        /// <param name="AllTrue">Indicates whether all properties should be ignored or not.</param>
        public TTableApplyBorders(bool AllTrue)
        {
            // Starts from the all-false default so that unassigned fields mean "apply".
            this = new TTableApplyBorders();

            FLeft = AllTrue;
            FTop = AllTrue;
            FRight = AllTrue;
            FBottom = AllTrue;
            FInsideVertical = AllTrue;
            FInsideHorizontal = AllTrue;
        }

        /// <summary>
        /// Creates a new TTableApplyBorders
        /// </summary>
        /// <param name="aLeft">Indicates whether to ignore the Left Border or not</param>
        /// <param name="aTop">Indicates whether to ignore the Top Border or not</param>
        /// <param name="aRight">Indicates whether to ignore the Right Border or not</param>
        /// <param name="aBottom">Indicates whether to ignore the Bottom Border or not</param>
        /// <param name="aInsideVertical">Indicates whether to ignore the InsideVertical Border or not</param>
        /// <param name="aInsideHorizontal">Indicates whether to ignore the InsideHorizontal Border or not</param>
        public TTableApplyBorders(bool aLeft, bool aTop, bool aRight, bool aBottom, bool aInsideVertical, bool aInsideHorizontal)
        {
            this = new TTableApplyBorders();

            FLeft = aLeft;
            FTop = aTop;
            FRight = aRight;
            FBottom = aBottom;
            FInsideVertical = aInsideVertical;
            FInsideHorizontal = aInsideHorizontal;

        }

        /// <summary>
        /// All six borders take part in the comparison; a difference in any single edge, inside
        /// lines included, makes the values unequal.
        /// </summary>
        public static bool operator ==(TTableApplyBorders o1, TTableApplyBorders o2)
        {
            if (o1.Left != o2.Left) return false;
            if (o1.Top != o2.Top) return false;
            if (o1.Right != o2.FRight) return false;
            if (o1.Bottom != o2.Bottom) return false;
            if (o1.FInsideVertical != o2.FInsideVertical) return false;
            if (o1.FInsideHorizontal != o2.FInsideHorizontal) return false;

            return true;
        }
        public static bool operator !=(TTableApplyBorders o1, TTableApplyBorders o2)
        {
            return !(o1 == o2);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TTableApplyBorders))
            {
                return false;
            }
            return (TTableApplyBorders)obj == this;
        }

        /// <summary>
        /// Passes the same six fields that == compares, in field order.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCombiner.ValidateFloat(FLeft, FTop, FRight, FBottom, FInsideVertical, FInsideHorizontal);
        }

        /// <summary>
        /// Indicates whether this object must ignore Left borders or not.
        /// True when the border should be ignored.
        /// </summary>
        public bool Left
        {
            get { return FLeft; }
            set { FLeft = value; }
        }
        /// <summary>
        /// Indicates whether this object must ignore Top borders or not.
        /// True when the border should be ignored.
        /// </summary>
        public bool Top
        {
            get { return FTop; }
            set { FTop = value; }
        }
        /// <summary>
        /// Indicates whether this object must ignore Right borders or not.
        /// True when the border should be ignored.
        /// </summary>
        public bool Right
        {
            get { return FRight; }
            set { FRight = value; }
        }
        /// <summary>
        /// Indicates whether this object must ignore Bottom borders or not.
        /// True when the border should be ignored.
        /// </summary>
        public bool Bottom
        {
            get { return FBottom; }
            set { FBottom = value; }
        }
        /// <summary>
        /// Indicates whether this object must ignore InsideVertical borders or not.
        /// True when the border should be ignored.
        /// </summary>
        public bool InsideVertical
        {
            get { return FInsideVertical; }
            set { FInsideVertical = value; }
        }
        /// <summary>
        /// Indicates whether this object must ignore InsideHorizontal borders or not.
        /// True when the border should be ignored.
        /// </summary>
        public bool InsideHorizontal
        {
            get { return FInsideHorizontal; }
            set { FInsideHorizontal = value; }
        }

        /// <summary>
        /// Indicates whether this object has all properties known by this object set to false or not.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Only true when none of the six borders is ignored; for example
                // TTableApplyBorders(false, false, false, false, false, true) is not empty.
                return
                    !FLeft &&
                    !FRight &&
                    !FTop &&
                    !FBottom &&
                    !FInsideVertical &&
                    !FInsideHorizontal;

            }
        }

    }
    #endregion

    #region TTableApplyFont
    /// <summary>
    /// A hash of all the properties to use or ignore when applyng a Font record.
    /// </summary>
    public struct TTableApplyFont
    {
        /// <summary>
        /// True ignores that font setting. Bold and italic share a single flag, so one cannot be
        /// ignored without the other.
        /// </summary>
        private bool FColor;
        private bool FBoldAndItalic;
        private bool FStrikeout;
        private bool FUnderline;
        /// <summary>
        /// Creates a new TTableApplyFont.
        /// </summary>
        /// <param name="AllTrue">Indicates whether all properties should be ignored or not.</param>
        public TTableApplyFont(bool AllTrue)
        {
            this = new TTableApplyFont();

            // With false, all four fields are false and the result equals
            // default(TTableApplyFont).
            FColor = AllTrue;
            FBoldAndItalic = AllTrue;
            FStrikeout = AllTrue;
            FUnderline = AllTrue;

        }

        /// <summary>
        /// Creates a new TTableApplyFont.
        /// </summary>
        /// <param name="aColor">Indicates whether to ignore the color properties or not.</param>
        /// <param name="aBoldAndItalic">Indicates whether to ignore the bold and italic properties or not.</param>
        /// <param name="aStrikeout">Indicates whether to ignore the strikeout properties or not.</param>
        /// <param name="aUnderline">Indicates whether to ignore the underline properties or not.</param>
        public TTableApplyFont(bool aColor, bool aBoldAndItalic, bool aStrikeout, bool aUnderline)
        {
            // Every field is assigned here, which is what makes this constructor valid without
            // first clearing the struct the way the others do.
            FColor = aColor;
            FBoldAndItalic = aBoldAndItalic;
            FStrikeout = aStrikeout;
            FUnderline = aUnderline;
        }

        /// <summary>
        /// Compares all four flags through their properties, which return the fields directly.
        /// </summary>
        public static bool operator ==(TTableApplyFont o1, TTableApplyFont o2)
        {
            if (o1.Color != o2.Color) return false;
            if (o1.BoldAndItalic != o2.BoldAndItalic) return false;
            if (o1.Strikeout != o2.Strikeout) return false;
            if (o1.Underline != o2.Underline) return false;

            return true;
        }
        public static bool operator !=(TTableApplyFont o1, TTableApplyFont o2)
        {
            return !(o1 == o2);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TTableApplyFont))
            {
                return false;
            }
            return (TTableApplyFont)obj == this;
        }

        public override int GetHashCode()
        {
            // Passes the same four fields that == compares.
            return HashCombiner.ValidateFloat(FColor, FBoldAndItalic, FStrikeout, FUnderline);
        }


        /// <summary>
        /// Indicates whether this object should ignore the properties related to color in TableStyleFont
        /// </summary>
        public bool Color
        {
            get { return FColor; }
            set { FColor = value; }
        }

        /// <summary>
        /// Indicates whether this object should ignore the properties related to bold and italic in TableStyleFont.
        /// </summary>
        public bool BoldAndItalic
        {
            get { return FBoldAndItalic; }
            set { FBoldAndItalic = value; }
        }

        /// <summary>
        /// Indicates whether this object should ignore the properties related to strikeout in TableStyleFont.
        /// </summary>
        public bool Strikeout
        {
            get { return FStrikeout; }
            set { FStrikeout = value; }
        }

        /// <summary>
        /// Indicates whether this object should ignore the properties related to Underline in TableStyleFont.
        /// </summary>
        public bool Underline
        {
            get { return FUnderline; }
            set { FUnderline = value; }
        }

        /// <summary>
        /// Indicates whether this object has all properties known by this object set to false or not.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // True only when color, bold and italic, strikeout and underline are all applied.
                return
                    !FBoldAndItalic &&
                    !FColor &&
                    !FStrikeout &&
                    !FUnderline;

            }
        }

    }
    #endregion
}
