namespace FlexCel.Core
{
	/// <summary>
	/// Operators of a <see cref="TTokenOperator"/>. The values are the codes the operators have in a
	/// stored formula, so a code read from a file can be cast to this type.
	/// </summary>
	public enum TOperator
	{
		/// <summary>No operator.</summary>
		Nop = 0x00,

		/// <summary>Addition (+).</summary>
		Add = 0x03,

		/// <summary>Subtraction (-).</summary>
		Sub = 0x04,

		/// <summary>Multiplication (*).</summary>
		Mul = 0x05,

		/// <summary>Division (/).</summary>
		Div = 0x06,

		/// <summary>Exponentiation (^).</summary>
		Power = 0x07,

		/// <summary>Text concatenation (&amp;).</summary>
		Concat = 0x08,

		/// <summary>Less than (&lt;).</summary>
		LT = 0x09,

		/// <summary>Less than or equal (&lt;=).</summary>
		LE = 0x0A,

		/// <summary>Equal (=).</summary>
		EQ = 0x0B,

		/// <summary>Greater than or equal (&gt;=).</summary>
		GE = 0x0C,

		/// <summary>Greater than (&gt;).</summary>
		GT = 0x0D,

		/// <summary>Not equal (&lt;&gt;).</summary>
		NE = 0x0E,

		/// <summary>Unary plus (+A1).</summary>
		UPlus = 0x12,

		/// <summary>Unary minus (-A1).</summary>
		Neg = 0x13,

		/// <summary>Percent (A1%).</summary>
		Percent = 0x14
	}
}
