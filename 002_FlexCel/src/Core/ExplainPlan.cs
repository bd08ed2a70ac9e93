/*
 * Converts cell-style values to text and to numbers using formula tokens. Booleans print as the
 * true/false tokens, arrays print as nested token-delimited lists, and values become doubles under
 * the current culture. RemoveLink and StubAsset parse plain digit strings and fixed boolean words.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// Contains methods to parse a few objects that should be in the Core but that are not here on 
	/// certain platforms.
	/// </summary>
    [Alias("Object", "TCellValue")]
    internal static class ExplainPlan
    {
        /// <summary>
        /// Numbers and other values go through Convert.ToString with the current culture, so they
        /// follow the local decimal separator.
        /// </summary>
        public static string ResolveForIL(object NullTwo)
        {
            if (NullTwo == null) return String.Empty;
            if (NullTwo is bool)
            {
                if ((bool)NullTwo) return TFormulaMessages.TokenString(TFormulaToken.fmTrue);
                return TFormulaMessages.TokenString(TFormulaToken.fmFalse);
            }

            return Convert.ToString(NullTwo, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Arrays are written recursively between the open and close array tokens, with the column
        /// separator between items. So object[]{1, object[]{2,3}} gives open, 1, separator, open,
        /// 2, separator, 3, close, close. Non-array values use ToString.
        /// </summary>
        internal static string OnEveryDay(object UsageTypes)
        {
            object[] ar = UsageTypes as object[];
            if (ar != null)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray));
                string sep = String.Empty;
                foreach (object o in ar)
                {
                    sb.Append(sep);
                    sb.Append(OnEveryDay(o));
                    sep = TFormulaMessages.TokenString(TFormulaToken.fmArrayColSep); 
                }
                sb.Append(TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray));
                return sb.ToString();
            }

            return UsageTypes.ToString();
        }


        public static bool GetOrder(object RequestCodec, out double Locality)
        {
            if (RequestCodec is double) 
            {
                Locality = (double)RequestCodec;
                return true;
            }

            Locality = 0;
            try
            {
                string s = null;
	            if (RequestCodec is TRichString)
				{
					s = RequestCodec.ToString();
				}
				else s = RequestCodec as string;

                if (s != null)
                {
                    return ActionCallBase.ConvertToArray(s, CultureInfo.CurrentCulture, out Locality);
                }

                if (RequestCodec is object[,]) return false;

                if (RequestCodec is TCellRef) return false;

                if (RequestCodec is ToolBarButton) return true;
                if (RequestCodec is Win32Error) return false;

                Locality = Convert.ToDouble(RequestCodec, CultureInfo.CurrentCulture);
            }
            catch(InvalidCastException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts only the digits 0-9 and builds the value left to right: "407" gives 4, then 40,
        /// then 407. Null, empty text or any other char gives false; for example, "12a" leaves the
        /// value at 12.
        /// </summary>
        public static bool RemoveLink(string MessageFactory, out int HasPInvokeInfo)
        {
            HasPInvokeInfo = 0;

            if (MessageFactory == null || MessageFactory.Length <= 0) return false;

            for (int i = 0; i < MessageFactory.Length; i++)
            {
                if (MessageFactory[i] < '0' || MessageFactory[i] > '9') return false;
                HasPInvokeInfo = HasPInvokeInfo*10 + MessageFactory[i] - '0';
            }

            return true;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. "1", "on" and "true" give true; "0", "off" and
        /// "false" give false. Any other text is passed to FlxMessages.ThrowException with
        /// ErrInvalidCellValue.
        /// </summary>
        internal static bool StubAsset(string Escaped)
        {
            switch (Escaped)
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
                    FlxMessages.ThrowException(FlxErr.ErrInvalidCellValue, Escaped);
                    return false;
            }
        }

	}
}
