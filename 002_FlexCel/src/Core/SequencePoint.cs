namespace FlexCel.Core
{
	/// <summary>
	/// The aggregates whose result over a range is a running state (<see cref="TValueAndCount"/>) that a
	/// recalculation keeps per range (<see cref="FilterAdded"/> has one table of states for each of these).
	/// </summary>
	internal enum SequencePoint
	{
		/// <summary>Count of the numbers.</summary>
		Quantity,
		/// <summary>Sum and count for an average of the numbers.</summary>
		LoggedTransaction,
		/// <summary>Sum and count for an average, with booleans counted as numbers and text as 0.</summary>
		Wasted,
		/// <summary>Sum of the squared deviations of the numbers from a mean.</summary>
		CIJump,
		/// <summary>Sum of the squared deviations, with booleans counted as numbers and text as 0.</summary>
		OneArg,
		/// <summary>Count of the cells that are not blank.</summary>
		NonEditable,
		/// <summary>Count of the blank cells.</summary>
		Pairs,
	}
}
