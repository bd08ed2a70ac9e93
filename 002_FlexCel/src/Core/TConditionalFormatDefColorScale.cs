using System;


namespace FlexCel.Core
{
	/// <summary>
	/// Defines the color scale for a <see cref="TConditionalColorScaleRule"/>.
	/// </summary>
	public class TConditionalFormatDefColorScale: TConditionalFormatDef
	{
		private TConditionalFormatValueAndColorList fValuesAndColors;

		/// <summary>
		/// Creates a new Color Scale Definition.
		/// </summary>
		public TConditionalFormatDefColorScale()
		{
			fValuesAndColors = new TConditionalFormatValueAndColorList();
		}
	
		/// <summary>
		/// The values and colors of the different scales.
		/// </summary>
		public TConditionalFormatValueAndColorList ValuesAndColors
		{
			get {return fValuesAndColors;}
		}

		/// <summary>
		/// Checks if this conditional format is valid according to the limits introduced in Excel 2007.
		/// </summary>
		public override CondFmtError CheckIsValid()
		{
			// A scale needs at least two stops. A list with one value is rejected even when it has
			// a matching colour.
			if (ValuesAndColors.Values.Count < 2) return CondFmtError.ColorScalesMustHaveAtLeast2Values;
			// Each value needs exactly one colour. For example, 3 values with 2 colours return
			// this error.
			if (ValuesAndColors.Colors.Count != ValuesAndColors.Values.Count) return CondFmtError.ColorScalesMustHaveTheSameNumberOfValuesAndColors;
			return CondFmtError.NoError;
		}

		/// <summary>
		/// Creates a deep copy of this instance.
		/// </summary>
		public override TConditionalFormatDef Clone()
		{
			TConditionalFormatDefColorScale Result = (TConditionalFormatDefColorScale)MemberwiseClone();
			// The list is cloned so that editing the copy's stops leaves the original unchanged.
			Result.fValuesAndColors = fValuesAndColors.Clone();
			return Result;
		}

		/// <summary>
		///Determines whether the specified Object is equal to the current object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			TConditionalFormatDefColorScale Def2 = obj as TConditionalFormatDefColorScale;
			if (Def2 == null) return false;
			if (!Def2.fValuesAndColors.Equals(fValuesAndColors)) return false;
			return true;
		}

		/// <summary>
		///Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			// This hashes the same list that Equals compares.
			return QSimCNOT.BitwiseOr(fValuesAndColors.GetHashCode());
		}
	}



}
