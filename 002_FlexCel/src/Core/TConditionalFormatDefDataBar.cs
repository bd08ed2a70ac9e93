using System;


namespace FlexCel.Core
{
	///<summary>
	///Applies a Data Bar icon to cells based on their relative values.
	///</summary>
	///<seealso cref="TConditionalFormatDef"/>
	///<seealso cref="TConditionalFormatDefStandard"/>
	///<seealso cref="TConditionalFormatDefColorScale"/>
	///<seealso cref="TConditionalFormatDefIconSet"/>
	///<seealso cref="TConditionalDataBarRule"/>
	public class TConditionalFormatDefDataBar: TConditionalFormatDef
	{
		private TConditionalFormatValueObject fMinLengthValue;
		private TConditionalFormatValueObject fMaxLengthValue;
		private TDataBarColors fColors;
		private int fMaxBarWidth;
		private int fMinBarWidth;
		private bool fShowValues;
		private bool fHasBorders;
		private bool fIsGradient;
		private TDataBarDirection fDirection;
		private bool fIsNegativeBarColorSameAsPositive;
		private bool fIsNegativeBarBorderColorSameAsPositive;
		private TDataBarAxisPosition fAxisPosition;

		///<summary>
		///Creates a new Data Bar conditional format definition.
		///</summary>
		public TConditionalFormatDefDataBar()
		{
			// Colors is read-only and must never be null: Clone copies it without a null check.
			fColors = new TDataBarColors();
		}

		///<summary>
		///The minimum authorized value to use in the colors.
		///</summary>
		public TConditionalFormatValueObject MinLengthValue
		{
			get {return fMinLengthValue;}
			set {fMinLengthValue = value;}
		}

		///<summary>
		///The maximum authorized value to use in the colors.
		///</summary>
		public TConditionalFormatValueObject MaxLengthValue
		{
			get {return fMaxLengthValue;}
			set {fMaxLengthValue = value;}
		}

		///<summary>
		///Defines the colors and gradient of the bars.
		///</summary>
		public TDataBarColors Colors
		{
			get {return fColors;}
		}

		/// <summary>
		/// The minimum length of the bar in percentage of the cell width.
		/// </summary>
		public int MinBarWidth
		{
			get {return fMinBarWidth;}
			set {fMinBarWidth = value;}
		}

		/// <summary>
		/// The maximum length of the bar in percentage of the cell width.
		/// </summary>
		public int MaxBarWidth
		{
			get {return fMaxBarWidth;}
			set {fMaxBarWidth = value;}
		}

		/// <summary>
		/// If true, the value of the cell will be also shown.
		/// </summary>
		public bool ShowValues
		{
			get {return fShowValues;}
			set {fShowValues = value;}
		}

		///<summary>
		///If HasBorders is true, the bars will have a border.
		///</summary>
		public bool HasBorders
		{
			get {return fHasBorders;}
			set {fHasBorders = value;}
		}

		/// <summary>
		/// If IsGradient is true, the foreground color will be merged into a gradient.
		/// </summary>
		public bool IsGradient
		{
			get {return fIsGradient;}
			set {fIsGradient = value;}
		}

		/// <summary>
		/// The direction of the bar chart.
		/// </summary>
		public TDataBarDirection Direction
		{
			get {return fDirection;}
			set {fDirection = value;}
		}

		/// <summary>
		/// If set to <b>true</b>, the negative bar will have the same color as the positive bar.
		/// </summary>
		public bool IsNegativeBarColorSameAsPositive
		{
			get {return fIsNegativeBarColorSameAsPositive;}
			set {fIsNegativeBarColorSameAsPositive = value;}
		}

		/// <summary>
		/// If set to <b>true</b>, the negative bar border color will be the same as the positive bar.
		/// If set to false, the border color will be <see cref="FlxTables.FlxWindowText"/>.
		/// </summary>
		public bool IsNegativeBarBorderColorSameAsPositive
		{
			get {return fIsNegativeBarBorderColorSameAsPositive;}
			set {fIsNegativeBarBorderColorSameAsPositive = value;}
		}

		/// <summary>
		/// How the axis used to determine negative values is positioned and if the
		/// negative bar fills backwards or forward.
		/// </summary>
		public TDataBarAxisPosition AxisPosition
		{
			get {return fAxisPosition;}
			set {fAxisPosition = value;}
		}

		/// <summary>
		/// Checks if this conditional format is valid according to the limits introduced in Excel 2007.
		/// </summary>
		public override CondFmtError CheckIsValid()
		{
			return CondFmtError.NoError;
		}

		/// <summary>
		/// Creates a deep copy of this instance.
		/// </summary>
		public override TConditionalFormatDef Clone()
		{
			// MemberwiseClone copies the value fields; the reference fields below are then
			// replaced so the copy shares no mutable object with this one.
			TConditionalFormatDefDataBar Result = (TConditionalFormatDefDataBar)MemberwiseClone();
			// A null length value stays null in the copy.
			if (fMinLengthValue != null) Result.fMinLengthValue = fMinLengthValue.Clone();
			if (fMaxLengthValue != null) Result.fMaxLengthValue = fMaxLengthValue.Clone();
			// No null check here, because the constructor always creates fColors and the property
			// has no setter.
			Result.fColors = fColors.Clone();

			return Result;
		}

		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			// All the settings that change how the bar looks are compared.
			TConditionalFormatDefDataBar Def2 = obj as TConditionalFormatDefDataBar;
			if (Def2 == null) return false;
			if (Def2.fColors.FillColor != fColors.FillColor || Def2.fColors.BorderColor != fColors.BorderColor || Def2.fColors.AxisColor != fColors.AxisColor) return false;
			if (Def2.fColors.NegativeFillColor != fColors.NegativeFillColor || Def2.fColors.NegativeBorderColor != fColors.NegativeBorderColor) return false;
			if (Def2.fHasBorders != fHasBorders) return false;
			if (Def2.fIsGradient != fIsGradient) return false;
			if (Def2.fDirection != fDirection) return false;
			if (Def2.fAxisPosition != fAxisPosition) return false;
			if (Def2.fIsNegativeBarColorSameAsPositive != fIsNegativeBarColorSameAsPositive) return false;
			if (Def2.fIsNegativeBarBorderColorSameAsPositive != fIsNegativeBarBorderColorSameAsPositive) return false;
			// Object.Equals treats two null length values as equal, and a null value as different
			// from a non-null one.
			if (!Object.Equals(Def2.MinLengthValue, MinLengthValue)) return false;
			if (!Object.Equals(Def2.MaxLengthValue, MaxLengthValue)) return false;
			if (Def2.fMinBarWidth!= fMinBarWidth) return false;
			if (Def2.fMaxBarWidth != fMaxBarWidth) return false;
			if (Def2.fShowValues != fShowValues) return false;

			return true;
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			int v1 = fShowValues ? 1 : 0;
			// A null length value hashes as 0, which keeps the hash consistent with the
			// null-tolerant comparison in Equals.
			int v2 = (MinLengthValue == null ? 0 : MinLengthValue.GetHashCode());
			int v3 = (MaxLengthValue == null ? 0 : MaxLengthValue.GetHashCode());

			// Only fields compared in Equals are hashed, so objects that are equal always get
			// the same hash.
			return QSimCNOT.BitwiseOr(v2, v3, fMinBarWidth, fMaxBarWidth, v1);
		}
	}
}
