namespace FlexCel.Core
{
	/// <summary>
	/// A data validation of a range of cells.
	/// </summary>
	public class TDataValidationInfo
	{
		/// <summary>What the cells allow.</summary>
		public TDataValidationDataType ValidationType { get; set; }

		/// <summary>Comparison with the formulas.</summary>
		public TDataValidationConditionType Condition { get; set; }

		/// <summary>First formula (or the list); it starts with "=".</summary>
		public string FirstFormula { get; set; }

		/// <summary>Second formula, for Between and NotBetween.</summary>
		public string SecondFormula { get; set; }

		/// <summary>Empty cells are valid.</summary>
		public bool IgnoreEmptyCells { get; set; }

		/// <summary>Shows a drop down in the cell for lists.</summary>
		public bool InCellDropDown { get; set; }

		/// <summary>The list is given in FirstFormula, not as a range.</summary>
		public bool ExplicitList { get; set; }

		/// <summary>Icon of the error box.</summary>
		public TDataValidationIcon ErrorIcon { get; set; }

		/// <summary>Input method mode.</summary>
		public TDataValidationImeMode ImeMode { get; set; }

		/// <summary>Shows an error box for invalid values.</summary>
		public bool ShowErrorBox { get; set; }

		/// <summary>Caption of the error box.</summary>
		public string ErrorBoxCaption { get; set; }

		/// <summary>Text of the error box.</summary>
		public string ErrorBoxText { get; set; }

		/// <summary>Shows an input box when the cell is selected.</summary>
		public bool ShowInputBox { get; set; }

		/// <summary>Caption of the input box.</summary>
		public string InputBoxCaption { get; set; }

		/// <summary>Text of the input box.</summary>
		public string InputBoxText { get; set; }
	}
}
