/*
 * Sends the start and end of numbered PDF objects and builds references to them from the Obj,
 * EndObj and CallObj format tokens. When RawBytes is set, Unprocessed hands the object number to
 * NormalizeUri and HasParameters instead of sending a header, and PutAsString sends no end token,
 * so the two match.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	internal static class FadeInFunction
	{
		public static void Unprocessed(Return LogOnText, AsyncAction PublishedDate, int CurrentTool)
		{
			if (PublishedDate.RawBytes) 
			{
				PublishedDate.NormalizeUri(LogOnText, CurrentTool);
                LogOnText.HasParameters(CurrentTool, PublishedDate.TestAllNulls(LogOnText), PublishedDate.RealObject);
				return;
			}
			LogOnText.ToDictionary(CurrentTool, PublishedDate);
            Detail.Test3x1(PublishedDate, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.Obj), CurrentTool));
		}

		public static void PutAsString(AsyncAction PropertyMaps)
		{
			if (!PropertyMaps.RawBytes)
                Detail.Test3x1(PropertyMaps, TPdfTokens.GetString(TPdfToken.EndObj));
		}
		
		public static void InvalidateAll(AsyncAction ClassName, int KeyType)
		{
            Detail.Test3x1(ClassName, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), KeyType));
		}

        /// <summary>
        /// Same text as InvalidateAll, returned instead of sent.
        /// </summary>
        public static string CommitChanges(int CorDebug)
        {
            return string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), CorDebug);
        }
    }
}
