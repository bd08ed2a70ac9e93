namespace FlexCel.Report
{
	/// <summary>
	/// One case of a switch tag: the text of the case, the condition that the switch expression is compared with (none
	/// for the default case, which always matches) and the value the tag takes when it matches.
	/// </summary>
	internal struct FakeSkillLU
	{
		/// <summary>
		/// Text of the case, for debug output.
		/// </summary>
		public string ConfigsDefault;

		/// <summary>
		/// Condition of the case, or null for the default case.
		/// </summary>
		public TReportFormula SectionRegex;

		/// <summary>
		/// Value of the tag when the case matches.
		/// </summary>
		public TOneCellValue PQTermType;
	}
}
