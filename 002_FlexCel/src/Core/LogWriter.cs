/*
 * Converts cell values between forms: to display text, to a double, from a digit string to a
 * non-negative integer, and from an on/off word to a boolean.
 */
using System;
using System.Globalization;

#pragma warning disable 1591


namespace FlexCel.Core
{
[Alias("Object", "TCellValue")]
internal static partial class LogWriter
{
	/// <summary>
	/// Null gives an empty string, and booleans use the formula tokens for true and false instead
	/// of the .NET names. Anything else goes through Convert.ToString with the current culture.
	/// </summary>
	public static string RemoveHandlers(object Encodings)
	{
		if (Encodings == null) return string.Empty;
		if (Encodings is bool)
		{
			if ((bool)Encodings) return TFormulaMessages.TokenString(TFormulaToken.fmTrue);
			return TFormulaMessages.TokenString(TFormulaToken.fmFalse);
		}

		string Result = Convert.ToString(Encodings, CultureInfo.CurrentCulture);
		if (Result != null) return Result;
		return "";
	}


	public static bool Center([Keep] object v, [Keep] out double d)
	{

		if (v is double)
		{
			double dd = (double)v;
			d = dd;
			return true;
		}

		d = 0;

		try
		{
			string s = null;

			if (v is TRichString) s = v.ToString();
			else s = v as string;


			if (s != null) return KVPair.FixUpOldFormat(s, CultureInfo.CurrentCulture, out d);
			if (v is object[,]) return false;
			if (v is TCellRef) return false;
			if (v is FoodTypeInfo) return true;
			if (v is TypeRefProps) return false;
			d = Convert.ToDouble(v, CultureInfo.CurrentCulture);
		}
		catch (InvalidCastException)
		{
			return false;
		}


		return true;
	}



	/// <summary>
	/// Parses the Input into an integer.
	/// </summary>
	/// <param name="Fronttrack">Input String.</param>
	/// <param name="TypeElements">Number Result.</param>
	/// <returns>False if error, otherwise true.</returns>
	public static bool CreateOneTime(string Fronttrack, out int TypeElements)
	{
		TypeElements = 0;
		if (Fronttrack == null || Fronttrack.Length <= 0) return false;

		// Only the digits 0-9 are accepted, so signs and spaces fail. For "42", the loop gives
		// 0*10+4=4, then 4*10+2=42, and a value past int.MaxValue throws OverflowException from
		// the checked arithmetic.
		for (int i = 0; i < Fronttrack.Length; i = checked(i + 1))
		{
			if (Fronttrack[i] < '0' || Fronttrack[i] > '9') return false;
			TypeElements = checked(TypeElements * 10 + Fronttrack[i] - '0');
		}
		return true;
	}

    internal static bool GetArgNames(string QueryCompleted)
    {
        // Matching is exact and case-sensitive: "1", "on" and "true" give true, "0", "off" and
        // "false" give false, and anything else raises ErrInvalidCellValue.
        switch (QueryCompleted)
        {
            case "1":
            case "on":
            case "true":
                return true;

            case "0":
            case "off":
            case "false":
                return false;

            default:
                FlxMessages.ThrowException(FlxErr.ErrInvalidCellValue, QueryCompleted);
                return false;
        }
    }

}
}
