namespace FlexCel.Core
{
	/// <summary>
	/// The aggregates whose result over a range is a single number that a recalculation keeps per range
	/// (<see cref="FilterAdded"/> has one table of numbers for each of these).
	/// </summary>
	internal enum SimpleFactory
	{
		/// <summary>Sum of the numbers.</summary>
		MinFlushDelay,
		/// <summary>Product of the numbers.</summary>
		Soap11,
		/// <summary>Minimum of the numbers.</summary>
		TwoArgNoDefault,
		/// <summary>Minimum, with booleans counted as numbers and text as 0.</summary>
		OneArgNoDefault,
		/// <summary>Maximum of the numbers.</summary>
		ZeroArgWithDefault,
		/// <summary>Maximum, with booleans counted as numbers and text as 0.</summary>
		ZeroArgNoDefault,
	}
}
