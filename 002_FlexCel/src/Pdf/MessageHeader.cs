using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Utility methods to write numbers and arrays in a PDF file.
	/// </summary>
	internal static class MessageHeader
	{
		/// <summary>
		/// Creates a string to be used on a PDF file. The "." is used independently on the current culture.
		/// Up to 4 digits are used after the period.
		/// </summary>
		/// <param name="Value">Number to write.</param>
		/// <returns>String that has the number representation.</returns>
        public static string CheckError(double Value)
		{
            // Values are clamped to plus or minus 4000000 so huge doubles are never written in
            // exponent form, which PDF readers cannot parse.
            if (Value > 4000000) Value = 4000000; // else pdf numbers might look 1.79E+308 and that will make acroread crash.
            if (Value < -4000000) Value = -4000000;
    
            // Invariant culture always gives a "." decimal separator; at most 4 decimals, trailing
            // zeros dropped, so 1.50 becomes "1.5".
            return Value.ToString("0.####", CultureInfo.InvariantCulture);			
		}

		/// <summary>
		/// Same format as CheckError but without clamping.
		/// </summary>
		public static string ToColorBgra(double Value)
		{
			return Value.ToString("0.####", CultureInfo.InvariantCulture);
		}


		/// <summary>
		/// Generates a string to represent a long.
		/// </summary>
		/// <param name="Value">Integer to render.</param>
		/// <returns>String that contains the Value.ToString() value.</returns>
        public static string Search(long Value)
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}


		/// <summary>
		/// Adds triplets of RGB numbers. No separator or brackets are added at the beginning or end.
		/// The final string has the values in 0 to 1 range, using only 4 digits.
		/// </summary>
		/// <param name="Color">Color to convert.</param>
        public static string GetTags(TUIColor Color)
		{
			// Scales each 0 to 255 channel to 0 to 1; 128 becomes 0.502.
			return MessageHeader.CheckError(Color.R / 255.0) + " " +
				MessageHeader.CheckError(Color.G / 255.0) + " " +
				MessageHeader.CheckError(Color.B / 255.0);
		}


        /// <summary>
        /// Writes left, top, right and bottom corners, as PDF rectangles expect.
        /// </summary>
        public static string GenerateName(TUIRectangle Rectangle, bool AddSquareBrackets)
		{
			StringBuilder ret = new StringBuilder();
			if (AddSquareBrackets) ret.Append(RunnerForm.GetJobBuilder(TPdfToken.OpenArray));
			ret.Append(CheckError(Rectangle.Left));
			ret.Append(" ");
			ret.Append(CheckError(Rectangle.Top));
			ret.Append(" ");
			ret.Append(CheckError(Rectangle.Right));
			ret.Append(" ");
			ret.Append(CheckError(Rectangle.Bottom));
			if (AddSquareBrackets) ret.Append(RunnerForm.GetJobBuilder(TPdfToken.CloseArray));
			return ret.ToString();
		}

        /// <summary>
        /// Unlike GenerateName, writes width and height as the last two values.
        /// </summary>
        public static string SetTextEffects(TUIRectangle Rectangle, bool AddSquareBrackets)
		{
			StringBuilder ret = new StringBuilder();
			if (AddSquareBrackets) ret.Append(RunnerForm.GetJobBuilder(TPdfToken.OpenArray));
			ret.Append(CheckError(Rectangle.Left));
			ret.Append(" ");
			ret.Append(CheckError(Rectangle.Top));
			ret.Append(" ");
			ret.Append(CheckError(Rectangle.Width));
			ret.Append(" ");
			ret.Append(CheckError(Rectangle.Height));
			if (AddSquareBrackets) ret.Append(RunnerForm.GetJobBuilder(TPdfToken.CloseArray));
			return ret.ToString();
		}

        public static string TestMapUInt64(double[] Values, bool AddSquareBrackets)
		{
			StringBuilder ret = new StringBuilder();
			if (AddSquareBrackets) ret.Append(RunnerForm.GetJobBuilder(TPdfToken.OpenArray));

			for (int i = 0; i < Values.Length; i++)
			{
				ret.Append(CheckError(Values[i]));
				if (i < Values.Length - 1) ret.Append(" ");
			}

			if (AddSquareBrackets) ret.Append(RunnerForm.GetJobBuilder(TPdfToken.CloseArray));
			return ret.ToString();
		}

        public static string OnEnterScript(int[] Values, bool AddSquareBrackets)
		{
			StringBuilder ret = new StringBuilder();
			if (AddSquareBrackets) ret.Append(RunnerForm.GetJobBuilder(TPdfToken.OpenArray));

			for (int i = 0; i < Values.Length; i++)
			{
				ret.Append(Search(Values[i]));
				if (i < Values.Length - 1) ret.Append(" ");
			}

			if (AddSquareBrackets) ret.Append(RunnerForm.GetJobBuilder(TPdfToken.CloseArray));
			return ret.ToString();
		}

        /// <summary>
        /// Two uppercase hex digits per byte, so bytes 10 and 255 give "0AFF", optionally wrapped
        /// in angle brackets as a PDF hex string.
        /// </summary>
        public static string ByteArrays(byte[] value, bool AddGreaterThanSign)
		{
			StringBuilder ret = new StringBuilder(value.Length * 2 + 4);
			if (AddGreaterThanSign) ret.Append("<");
			for (int i = 0; i < value.Length; i++)
			{
				ret.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", value[i]);
			}
			if (AddGreaterThanSign) ret.Append(">");
			return ret.ToString();
		}
	}
}
