using System;

namespace FlexCel.Core
{
		/// <summary>
		/// Represents a conditional format based on the value of a cell.
		/// </summary>
	public class TConditionalCellValueRule: TConditionalFormatRule, ICloneable
	{

		#region Fields and Properties
		TConditionType FConditionType;
		/// <summary>
		/// Type of formula evaluation to apply in this conditional Format.
		/// </summary>
		public TConditionType ConditionType
		{
			get {return FConditionType;}
			set {FConditionType = value;}
		}

		string FFormula1;
		/// <summary>
		/// formula that evaluates a number that will be compared with the cell value.
		/// This property uses R1C1 style addresses if the the sheet ReferenceStyle is R1C1.
		/// </summary>
		public string Formula1
		{
			get {return FFormula1;}
			set {FFormula1 = value;}
		}

		string FFormula2;
		/// <summary>
		/// Formula that evaluates a number that will be compared with the cell value. 
		/// This is used only for <see cref="TConditionType.Between"/> and <see cref="TConditionType.NotBetween"/>
		/// This property uses R1C1 style addresses if the the sheet ReferenceStyle is R1C1.
		/// </summary>
		public string Formula2
		{
			get {return FFormula2;}
			set {FFormula2 = value;}
		}
		#endregion


		/// <summary>
		/// Creates a value-based conditional format.
		/// </summary>
		/// <param name="aFormatDef">A list of formatting options to apply.</param>
		/// <param name="aStopIfTrue">Set to true to stop evaluating more Conditional Formatting rules.</param>
		/// <param name="aConditionType">Type of formula evaluation to apply in this conditional Format.</param>
		/// <param name="aFormula1">Formula that evaluates a number that will be compared with the cell value. If ReferenceStyle in the ExcelFile using 
		/// this conditional format is <b>A1</b>, use A1 style references, If ReferenceStyle is <b>R1C1</b> use R1C1 style references.</param>
		/// <param name="aFormula2">Formula that evaluates a number that will be compared with the cell value. This is used only for <see cref="TConditionType.Between"/> 
		/// and <see cref="TConditionType.NotBetween"/>. If ReferenceStyle in the ExcelFile using 
		/// this conditional format is <b>A1</b>, use A1 style references, If ReferenceStyle is <b>R1C1</b> use R1C1 style references.</param>
		public TConditionalCellValueRule(TConditionalFormatDefStandard aFormatDef, bool aStopIfTrue, TConditionType aConditionType, string aFormula1, string aFormula2)
			: base(aFormatDef, aStopIfTrue)
		{
			FConditionType = aConditionType;
			FFormula1 = aFormula1;
			FFormula2 = aFormula2;
		}

		#region Overrides
		/// <summary>
		/// Compares two conditional formats. Two conditional formats are equal if all properties are the same.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;

			TConditionalCellValueRule c = obj as TConditionalCellValueRule;
			if (c == null) return false;
			if (c.ConditionType != ConditionType) return false;
			// Both formulas compare ignoring case under the current culture; two null formulas are
			// equal, null against text is not.
			if (!string.Equals(c.Formula1, Formula1, StringComparison.CurrentCultureIgnoreCase)) return false;
			if (!string.Equals(c.Formula2, Formula2, StringComparison.CurrentCultureIgnoreCase)) return false;

			return true;
		}


		/// <summary>
		/// Gets a hashcode for this conditional format.
		/// </summary>
		public override int GetHashCode()
		{
			// Condition type and formulas are left out of the hash, which only widens collisions
			// and keeps it consistent with Equals.
			return base.GetHashCode();
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Returns a copy of this conditional format.
		/// </summary>
		override public object Clone()
		{
			return base.Clone();
		}

		#endregion

	}
}
