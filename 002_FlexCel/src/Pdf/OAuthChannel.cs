/*
 * Writes small PDF dictionary fragments through the LeafEnumerate writers. These are the
 * dictionary open and close tokens, a key token with a raw value, a key with a value wrapped in
 * string delimiters, or two tokens joined together.
 */
namespace FlexCel.Pdf
{
    internal class OAuthChannel : LeafEnumerate
    {
        public static void UpdatePosition(Widget1 HasEndTag)
        {
            TestUsername(HasEndTag, TPdfTokens.GetString(TPdfToken.StartDictionary));
        }

        public static void ShiftByte(Widget1 DateFormat)
        {
            VisitChoice(DateFormat, TPdfTokens.GetString(TPdfToken.EndDictionary));
        }

        /// <summary>
        /// The value is written verbatim after one space. ExistingEvent uses this to pass a number
        /// formatted by LeafSkip.ReadSize.
        /// </summary>
        public static void EditSeat(Widget1 IsModifiable, TPdfToken CanTransform, string CancelRoute)
        {
            TestUsername(IsModifiable, TPdfTokens.GetString(CanTransform) + " " + CancelRoute);
        }

        /// <summary>
        /// The key token and the opening delimiter go out together, then ComputeStart handles the
        /// text, then the closing delimiter. These three calls must stay in this order.
        /// </summary>
        public static void LogonUser(Widget1 FakeEvents, TPdfToken SourceCodeLine, string AsRegex)
        {
            TestUsername(FakeEvents, TPdfTokens.GetString(SourceCodeLine) + TPdfTokens.GetString(TPdfToken.OpenString));
            ComputeStart(FakeEvents, AsRegex);
            TestUsername(FakeEvents, TPdfTokens.GetString(TPdfToken.CloseString));
        }

        public static void ExistingEvent(Widget1 IsExpando, TPdfToken CreateStream, int TokenScope)
        {
            EditSeat(IsExpando, CreateStream, LeafSkip.ReadSize(TokenScope));
        }

        /// <summary>
        /// No space is added when the second token begins with '/', because a slash already starts
        /// a new PDF name. Any other second token gets a separating space.
        /// </summary>
        internal static void LoadSettings(Widget1 CaretBlinkTime, TPdfToken AddNewLines, TPdfToken FastMod)
        {
            string firstValue = TPdfTokens.GetString(AddNewLines);
            string secondValue = TPdfTokens.GetString(FastMod);
            if (secondValue[0] != '/') firstValue += " ";
            LeafEnumerate.TestUsername(CaretBlinkTime, firstValue + secondValue);
        }
    }
}
