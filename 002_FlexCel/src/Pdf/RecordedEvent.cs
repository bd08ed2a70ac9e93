/*
 * Static helpers that write dictionary pieces through ProfileFields: the start token, name-value
 * entries, escaped string values, integer values and the end token. AddWorkspace writes its token
 * followed by ThingService.Blogger, while the other helpers add no separator after what they
 * write.
 */
using FlexCel.Core;


namespace FlexCel.Pdf
{
	internal class RecordedEvent: ProfileFields
	{
        public static void ReadInt64(SimpleSource me)
		{
			ProfileFields.CacheLongTime(me, ThingService.ScrollToLine(TPdfToken.StartDictionary));
        }

        public static void AddWorkspace(SimpleSource me)
		{
			ProfileFields.GetLogoutUrl(me, ThingService.ScrollToLine(TPdfToken.EndDictionary));
		}

        public static void TestSetup(SimpleSource obj, TPdfToken name, string value)
		{
			ProfileFields.CacheLongTime(obj, ThingService.ScrollToLine(name) + " " + value);
		}

        public static void AssertUnmap(SimpleSource obj, TPdfToken name, string value)
        {
            // IndexerOnly escapes the value but writes no delimiters, so the open and close string
            // tokens are written around it here.
            ProfileFields.CacheLongTime(obj, ThingService.ScrollToLine(name) + ThingService.ScrollToLine(TPdfToken.OpenString));
            ProfileFields.IndexerOnly(obj, value);
            ProfileFields.CacheLongTime(obj, ThingService.ScrollToLine(TPdfToken.CloseString));
        }

        public static void StartScript(SimpleSource obj, TPdfToken name, int value)
        {
            TestSetup(obj, name, LoggedEndpoint.IsInPartial(value));
        }

		internal static void BindProperties(SimpleSource obj, TPdfToken name1, TPdfToken name2)
		{
			string s1 = ThingService.ScrollToLine(name1);
			string s2 = ThingService.ScrollToLine(name2);
			// When the second name starts with '/', that slash already separates the two names, so
			// they are joined directly; otherwise a space keeps them apart.
			if (s2[0] != '/') s1 += " ";
			ProfileFields.CacheLongTime(obj, s1 + s2); 
		}        
	}
}
