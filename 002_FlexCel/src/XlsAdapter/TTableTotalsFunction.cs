namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The function a table column shows in the totals row, as the table records keep it.
	/// </summary>
	internal enum TTableTotalsFunction
	{
		/// <summary>No function.</summary>
		None = 0,
		/// <summary>Sum of the column.</summary>
		Sum = 1,
		/// <summary>Smallest value.</summary>
		Min = 2,
		/// <summary>Largest value.</summary>
		Max = 3,
		/// <summary>Average of the values.</summary>
		Average = 4,
		/// <summary>Count of the non-empty cells.</summary>
		Count = 5,
		/// <summary>Count of the numbers.</summary>
		CountNums = 6,
		/// <summary>Standard deviation.</summary>
		StdDev = 7,
		/// <summary>Variance.</summary>
		Var = 8,
		/// <summary>A formula of the user.</summary>
		Custom = 9,

		// The same values under the hash names their other callers use.
		laf3c3ac443684b919e04acdda1d5e43f = None,
		p20f8ad4b602342319d25e71fa52e1763 = Sum,
		ie8b0dda470914bbb967fe55309af533a = Min,
		q54fa050a34f64a8e889578790a3a48e1 = Max,
		yeb289ea75a334bbe9bda42aaef2cf471 = Average,
		e9f20bcd89eee44d78716a7adaca4207e = Count,
		oeb64263571714e85b105378243a401fa = CountNums,
		ida2400bf18f742ea95af52268bfb381b = StdDev,
		da46dada85f5542e78274ea9090120976 = Var,
		s6db29fcd416b4f5b9bdb6de75754cb43 = Custom
	}
}
