using System;


namespace FlexCel.Core
{
	/// <summary>
	///Chooses a custom icon for an different value range of the cell.
	/// </summary>
	public struct TConditionalFormatCustomIconDef: IComparable<TConditionalFormatCustomIconDef>
	{
		private readonly TCondFmtIconSet fIconSet;
		private readonly int fIconNumber;
		
		/// <summary>
		/// Creates a new structure specifing an Icon number.
		/// </summary>
		public TConditionalFormatCustomIconDef(TCondFmtIconSet aIconSet, int aIconNumber)
		{
			fIconSet = aIconSet;
			fIconNumber = aIconNumber;
		}

		/// <summary>
		/// The Icon set used for this custom icon.
		/// </summary>
		public TCondFmtIconSet IconSet
		{
			get {return fIconSet;}
		}

		/// <summary>
		/// The Icon number of the specified icon set.
		/// </summary>
		public int IconNumber
		{
			get {return fIconNumber;}
		}

		/// <summary>
		/// Compares this structure with other.
		/// </summary>
		public int CompareTo(TConditionalFormatCustomIconDef other)
		{
			// Icons sort first by set and then by number within that set.
			if (IconSet != other.IconSet) return IconSet.CompareTo(other.IconSet);
			return IconNumber.CompareTo(other.IconNumber);
		}
	}

	/// <summary>
	/// Applies a set of three, four or five Icons to cells based on their values.
	/// </summary>
	/// <seealso cref="TCondFmtIconSet"/>
	public class TConditionalFormatDefIconSet: TConditionalFormatDef
	{
		private TConditionalFormatValueList fValues;
		private TCondFmtIconSet fIconSet;
		private TConditionalFormatCustomIconDef[] fCustomIcons;
		private bool fReverse;
		private bool fShowValues;


		/// <summary>
		///Creates a new Icon Set conditional format definition.
		/// </summary>
		public TConditionalFormatDefIconSet()
		{
			fValues = new TConditionalFormatValueList();
		}

		///<summary>
		///The values that separate the icons of this conditional rule.
		///</summary>
		///<remarks>There is one less value in the <see cref="Values"/> property than the number of  icons in this icon set.</remarks>
		public TConditionalFormatValueList Values
		{
			get {return fValues;}
		}

		/// <summary>
		/// The Icon Set used for this conditional rule.
		/// </summary>
		public TCondFmtIconSet IconSet
		{
			get {return fIconSet;}
			set {fIconSet = value;}
		}

		/// <summary>
		/// If true, the icon will be Reversed, so the first value will contain the most important icon.
		/// </summary>
		public bool Reverse
		{
			get {return fReverse;}
			set {fReverse = value;}
		}
		
		/// <summary>
		/// If true the cell will also display the value.
		/// </summary>
		public bool ShowValues
		{
			get {return fShowValues;}
			set {fShowValues = value;}
		}

		/// <summary>
		/// Allows to specify custom icons instead of the default ones in this icon set.
		/// </summary>
		public TConditionalFormatCustomIconDef[] CustomIcons
		{
			get {return fCustomIcons;}
			set{fCustomIcons = value;}
		}

		/// <summary>
		/// If this icon set is using custom icons or not.
		/// </summary>
		public bool IsCustom
		{
			// A null array and an empty array both mean that the default icons of IconSet are
			// used.
			get {return fCustomIcons != null && fCustomIcons.Length > 0;}
		}

		/// <summary>
		/// Checks if this conditional format is valid according to the limits introduced in Excel 2007.
		/// </summary>
		public override CondFmtError CheckIsValid()
		{
			if (IconSet == TCondFmtIconSet.None) return CondFmtError.IconSetCantBeNone;
			// The thresholds are the boundaries between icons, so there is one fewer than the
			// number of icons. Set3Arrows needs 2 values and Set5Boxes needs 4.
			if (Values.Count != GetIconCount(IconSet) - 1)return CondFmtError.IconSetMustHaveIconCountLess1Values;
			return CondFmtError.NoError;
		}

		/// <summary>
		/// Returns the number of icons in this IconSet.
		/// </summary>
		public static int GetIconCount(TCondFmtIconSet IconSet)
		{
			switch (IconSet)
			{
				// None and unknown sets both return 0. With 0 icons, CheckIsValid would expect -1
				// values, so no value list can pass.
				case TCondFmtIconSet.None: return 0;
				case TCondFmtIconSet.Set3Arrows:
				case TCondFmtIconSet.Set3ArrowsGray:
				case TCondFmtIconSet.Set3Flags:
				case TCondFmtIconSet.Set3TrafficLights1:
				case TCondFmtIconSet.Set3TrafficLights2:
				case TCondFmtIconSet.Set3Signs:
				case TCondFmtIconSet.Set3Symbols:
				case TCondFmtIconSet.Set3Symbols2:
				case TCondFmtIconSet.Set3Triangles:
				case TCondFmtIconSet.Set3Stars:
					return 3;
				case TCondFmtIconSet.Set4Arrows:
				case TCondFmtIconSet.Set4ArrowsGray:
				case TCondFmtIconSet.Set4RedToBlack:
				case TCondFmtIconSet.Set4Rating:
				case TCondFmtIconSet.Set4TrafficLights:
					return 4;
				case TCondFmtIconSet.Set5Arrows:
				case TCondFmtIconSet.Set5ArrowsGray:
				case TCondFmtIconSet.Set5Rating:
				case TCondFmtIconSet.Set5Quarters:
				case TCondFmtIconSet.Set5Boxes:
					return 5;
				default:
					return 0;
			}
		}


		/// <summary>
		/// Creates a deep copy of this instance.
		/// </summary>
		public override TConditionalFormatDef Clone()
		{
			TConditionalFormatDefIconSet Result = (TConditionalFormatDefIconSet)MemberwiseClone();
			// fValues is assumed non-null here; the constructor creates it and the property has no
			// setter.
			Result.fValues = fValues.Clone();
			if (fCustomIcons != null)
			{
				// The array is copied instead of shared, so replacing an element in the copy does
				// not touch the original. The elements are structs, so an element copy is enough.
				Result.fCustomIcons = new TConditionalFormatCustomIconDef[fCustomIcons.Length];
				Array.Copy(fCustomIcons, Result.fCustomIcons, fCustomIcons.Length);
			}

			return Result;
		}

		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			TConditionalFormatDefIconSet Def2 = obj as TConditionalFormatDefIconSet;
			if (Def2 == null) return false;
			// CustomIcons is not compared, so two sets that differ only in custom icons count as
			// equal.
			if (!Def2.fValues.Equals(fValues)) return false;
			if (Def2.IconSet != IconSet) return false;
			if (Def2.Reverse != Reverse) return false;
			if (Def2.ShowValues != ShowValues) return false;
			return true;
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			int r = fReverse ? 1 : 0;
			int ss = fShowValues ? 1 : 0;

			// The enum is cast to int so that IconSet joins the integer hash combine.
			return QSimCNOT.BitwiseOr(fValues.GetHashCode(), (int)IconSet, r, ss);
		}
	}
}
