/*
 * Sends PDF dictionary pieces through the inherited ParseAliasList and Test3x1: the opening and
 * closing dictionary tokens and key-value entries. Current puts a space between the key and a raw
 * value; ToAbsoluteUrl passes the value to GetTotal between string delimiters; Detect converts an
 * integer with HmacAlgorithms.AsSource first.
 */
#pragma warning disable 1591

namespace FlexCel.Pdf
{
	internal class DateAuto : Detail
	{
		public static void GetUserState(AsyncAction FormattingType)
		{
			ParseAliasList(FormattingType, TPdfTokens.GetString(TPdfToken.StartDictionary));
		}

		public static void  NestedGenerics(AsyncAction IsDebugging)
		{
            Test3x1(IsDebugging, TPdfTokens.GetString(TPdfToken.EndDictionary));
		}
		
		public static void Current(AsyncAction DeletedSize, TPdfToken BlargMinus2, string IoTHubDeviceId)
		{
			ParseAliasList(DeletedSize, TPdfTokens.GetString(BlargMinus2) + " " + IoTHubDeviceId);
		}
		
		public static void ToAbsoluteUrl(AsyncAction DisposingField, TPdfToken ExceptionText, string NestedSource)
		{
            ParseAliasList(DisposingField, TPdfTokens.GetString(ExceptionText) + TPdfTokens.GetString(TPdfToken.OpenString));
			GetTotal(DisposingField, NestedSource);
            ParseAliasList(DisposingField, TPdfTokens.GetString(TPdfToken.CloseString));
		}
		
		public static void Detect(AsyncAction UnsafeToken, TPdfToken IsParams, int BreakToken)
		{
            Current(UnsafeToken, IsParams, HmacAlgorithms.AsSource(BreakToken));
		}

        internal static void WriteIntPtr(AsyncAction OnCommitted, TPdfToken ViewResolver, TPdfToken ExecuteId)
        {
            string s1 = TPdfTokens.GetString(ViewResolver);
            string s2 = TPdfTokens.GetString(ExecuteId);

            // A space separates the two tokens only when the second does not start with '/', since
            // '/' already separates tokens in PDF syntax.
            if (s2[0] != '/') s1 = s1 + " ";

            ParseAliasList(OnCommitted, s1 + s2);
        }

    }
}
