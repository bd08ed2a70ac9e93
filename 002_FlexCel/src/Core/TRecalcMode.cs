namespace FlexCel.Core
{
	/// <summary>
	/// When a workbook recalculates its formulas.
	/// </summary>
	public enum TRecalcMode
	{
		/// <summary>Formulas are recalculated only when asked for (by calling Recalc).</summary>
		Manual,

		/// <summary>Formulas are recalculated before saving or exporting, and only when something changed since the last recalculation.</summary>
		Smart,

		/// <summary>Formulas are recalculated before saving or exporting, even when nothing changed.</summary>
		Forced,

		/// <summary>Formulas are recalculated after every change to a cell. This is slow, and meant for debugging.</summary>
		OnEveryChange
	}
}
