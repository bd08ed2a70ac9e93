/*
 * Writes the text around a PDF stream's data. TestOneString and its two shorter overloads write a
 * dictionary holding a Length entry that refers to object NoInlining, any extra key/value pairs
 * and an optional Flate filter, followed by the Stream token. SumAggregate writes the closing text
 * after the data.
 */
namespace FlexCel.Pdf
{
    internal static class InvalidLogger
    {
        /// <summary>
        /// Header with no extra dictionary entries.
        /// </summary>
        public static void IsGeneral(SimpleSource Optimization, int IsEndOfStream, bool ParameterName)
        {
            GetByInput(Optimization, IsEndOfStream, ParameterName, null, null);
        }

        public static void GetByInput(SimpleSource InlineCssFiles, int IsDelegate, bool CaretBlinkTime, TPdfToken[] FirstSegment, string[] WithException)
        {
            TestOneString(InlineCssFiles, IsDelegate, CaretBlinkTime, FirstSegment, WithException, null);
        }

        /// <summary>
        /// Account, QuitMenuItem and QueueLimit are read by the same index, so the last two must be
        /// at least as long as Account; QueueLimit may be null. Pairs whose QueueLimit entry is
        /// false, or every pair when QueueLimit is null, go through TestSetup, and the rest through
        /// AssertUnmap.
        /// </summary>
        public static void TestOneString(SimpleSource WhileToken, int NoInlining, bool TheString1, TPdfToken[] Account, string[] QuitMenuItem, bool[] QueueLimit)
        {
            RecordedEvent.ReadInt64(WhileToken);
            // The length is written as a reference built from NoInlining, not as a literal value.
            ProfileFields.CacheLongTime(WhileToken, ThingService.ScrollToLine(TPdfToken.LengthName) + " ");
            SnToolTask.BaseTestMethod(WhileToken, NoInlining);
            if (Account != null)
            {
                for (int i = 0; i < Account.Length; i++)
                {
                    if (QueueLimit == null || !QueueLimit[i])
                    {
                        RecordedEvent.TestSetup(WhileToken, Account[i], QuitMenuItem[i]);
                    }
                    else
                    {
                        RecordedEvent.AssertUnmap(WhileToken, Account[i], QuitMenuItem[i]);
                    }
                }
            }

            if (TheString1)
            {
                AddToList(WhileToken);
            }

            RecordedEvent.AddWorkspace(WhileToken);
            // The Stream token follows the closed dictionary.
            ProjectFields(WhileToken);
        }

        public static void AddToList(SimpleSource Aggregator)
        {
            RecordedEvent.BindProperties(Aggregator, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
        }

        public static void ProjectFields(SimpleSource BsonArray)
        {
            ProfileFields.GetLogoutUrl(BsonArray, ThingService.ScrollToLine(TPdfToken.Stream));
        }

        /// <summary>
        /// Writes ThingService.Blogger and then the EndStream token after the stream data.
        /// </summary>
        public static void SumAggregate(SimpleSource OtherSub)
        {
            ProfileFields.CacheLongTime(OtherSub, ThingService.Blogger);
            ProfileFields.GetLogoutUrl(OtherSub, ThingService.ScrollToLine(TPdfToken.EndStream));
        }
    }
}
