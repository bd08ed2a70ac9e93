using System;

namespace FlexCel.Core
{
		/// <summary>
		/// Represents a conditional format using an Excel Function to evaluate.
		/// </summary>
	public class TConditionalFormulaRule: TConditionalFormatRule, ICloneable
	{

		#region Fields and Properties
		private string FFormula;

		/// <summary>
		/// Formula used for the condition.
		/// This property uses R1C1 style addresses if the the sheet ReferenceStyle is R1C1.
		/// </summary>
		public string Formula
		{
			get {return FFormula;}
			set {FFormula = value;}
		}
		#endregion

		/// <summary>
		/// Creates a new conditional format that uses Excel Functions.
		/// </summary>
		/// <param name="aFormatDef">A list of formatting options to apply.</param>
		/// <param name="aStopIfTrue">Set to true to stop evaluating more Conditional Formatting rules.</param>
		/// <param name="aFormula">Formula used for the condition. Formula must return TRUE or FALSE. Only Excel functions can be used.
		/// If ReferenceStyle in the ExcelFile using this conditional format is <b>A1</b>, use A1 style references, If ReferenceStyle is
		/// <b>R1C1</b> use R1C1 style references.</param>
		public TConditionalFormulaRule(TConditionalFormatDefStandard aFormatDef, bool aStopIfTrue, string aFormula)
			: base(aFormatDef, aStopIfTrue)
		{
			FFormula = aFormula;
		}

		#region Overrides
		/// <summary>
		/// Compares two conditional formats. Two conditional formats are equal if all properties are the same.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;

			TConditionalFormulaRule c = obj as TConditionalFormulaRule;
			if (c == null) return false;

			// Formula text is compared ignoring case under the current culture, so "=a1>0" and
			// "=A1>0" count as the same rule.
			return string.Equals(c.Formula, Formula, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Gets a hashcode for this conditional format.
		/// </summary>
		public override int GetHashCode()
		{
			// Only the base hash is used, so rules that differ just in formula share a hash code;
			// that stays consistent with Equals, which adds checks on top of the base comparison.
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
