namespace FlexCel.AddinFunctions
{
	using FlexCel.Core;
	using System;
	using System.Text;

	/// <summary>
	/// Base of the functions that convert numbers between binary, octal, decimal and hexadecimal
	/// (BIN2DEC, DEC2HEX, HEX2OCT, ...). Binary, octal and hexadecimal numbers have at most 10
	/// digits, and a number of 10 digits whose first bit is set is negative, in two's complement.
	/// </summary>
	public abstract class BaseRadixConversion : TUserDefinedFunction
	{
		private const int MaxDigits = 10;
		private readonly int FromRadix;
		private readonly int ToRadix;

		/// <summary>
		/// Creates the function with its name and the radixes it converts from and to (2, 8, 10 or 16).
		/// </summary>
		protected BaseRadixConversion(string name, int fromRadix, int toRadix)
			: base(name)
		{
			FromRadix = fromRadix;
			ToRadix = toRadix;
		}

		/// <summary>
		/// Called when Microsoft Excel calculates the function. The first argument is the number,
		/// the second (not for conversions to decimal) the optional number of characters to write.
		/// </summary>
		/// <param name="arguments">Arguments to the function.</param>
		/// <param name="parameters">Parameters to the function.</param>
		public override object Evaluate(TUdfEventArgs arguments, object[] parameters)
		{
			TFlxFormulaErrorValue error;
			if (!CheckParameters(parameters, -1, out error)) return error;
			int maxParams = ToRadix == 10 ? 1 : 2;
			if (parameters.Length < 1 || parameters.Length > maxParams) return TFlxFormulaErrorValue.ErrValue;

			// A boolean is no number for these functions: BIN2DEC(TRUE) is #VALUE!.
			if (parameters[0] is bool) return TFlxFormulaErrorValue.ErrValue;

			double number;
			if (FromRadix == 10)
			{
				if (!TryGetDouble(arguments.Xls, parameters[0], out number, out error)) return error;
				// DEC2BIN(9.9) is DEC2BIN(9).
				number = Math.Truncate(number);
			}
			else
			{
				string digits;
				if (!TryGetString(arguments.Xls, parameters[0], out digits, out error)) return error;
				if (!TryParse(digits.Trim(), FromRadix, out number)) return TFlxFormulaErrorValue.ErrNum;
			}

			if (ToRadix == 10) return number;

			int places = -1;
			if (parameters.Length > 1 && parameters[1] != null)
			{
				double p;
				if (!TryGetDouble(arguments.Xls, parameters[1], out p, out error)) return error;
				p = Math.Truncate(p);
				if (p < 0 || p > MaxDigits) return TFlxFormulaErrorValue.ErrNum;
				places = (int)p;
			}

			string result;
			if (!TryWrite(number, ToRadix, places, out result)) return TFlxFormulaErrorValue.ErrNum;
			return result;
		}

		/// <summary>
		/// Bits that 10 digits of the radix hold: 10 for binary, 30 for octal and 40 for hexadecimal.
		/// </summary>
		private static int Bits(int radix)
		{
			switch (radix)
			{
				case 2: return 10;
				case 8: return 30;
				default: return 40;
			}
		}

		/// <summary>
		/// Reads up to 10 digits of the radix, in any case. "1111111111" in binary is -1, and an empty
		/// text is 0.
		/// </summary>
		private static bool TryParse(string digits, int radix, out double number)
		{
			number = 0;
			if (digits.Length > MaxDigits) return false;
			foreach (char c in digits)
			{
				char u = Char.ToUpperInvariant(c);
				int d;
				if (u >= '0' && u <= '9') d = u - '0';
				else if (u >= 'A' && u <= 'Z') d = u - 'A' + 10;
				else return false;
				if (d >= radix) return false;
				number = number * radix + d;
			}

			double full = Math.Pow(2, Bits(radix));
			if (digits.Length == MaxDigits && number >= full / 2) number -= full;
			return true;
		}

		/// <summary>
		/// Writes a whole number in the radix. Negative numbers are written with 10 digits in two's
		/// complement and ignore places; positive ones are padded with zeros to places, and fail when
		/// they need more digits than places.
		/// </summary>
		private static bool TryWrite(double number, int radix, int places, out string result)
		{
			result = null;
			double full = Math.Pow(2, Bits(radix));
			if (number < -full / 2 || number > full / 2 - 1) return false;

			bool negative = number < 0;
			long value = (long)(negative ? number + full : number);

			StringBuilder sb = new StringBuilder();
			do
			{
				int d = (int)(value % radix);
				sb.Insert(0, (char)(d < 10 ? '0' + d : 'A' + d - 10));
				value /= radix;
			}
			while (value > 0);

			// A negative number plus 2^bits has its top bit set, so it always takes the 10 digits.
			if (!negative && places >= 0)
			{
				if (sb.Length > places) return false;
				sb.Insert(0, "0", places - sb.Length);
			}
			result = sb.ToString();
			return true;
		}
	}
}
