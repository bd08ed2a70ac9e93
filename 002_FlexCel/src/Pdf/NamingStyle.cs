/*
 * Writes PDF dictionary syntax through ChaserCaughtUp: opening and closing dictionary tokens, and
 * key entries that pair a token from CommandBinder with a name, an integer, a delimited string or
 * a second token.
 */
namespace FlexCel.Pdf
{
	internal class NamingStyle: ChaserCaughtUp
	{
		public static void GetPort(AbstractParser Contacts)
		{
			ChaserCaughtUp.CreateKeyInput(Contacts, CommandBinder.GetAccessToken(TPdfToken.StartDictionary));
		}

		public static void AddParameter(AbstractParser ScriptEngine)
		{
			ChaserCaughtUp.EmitDispose(ScriptEngine, CommandBinder.GetAccessToken(TPdfToken.EndDictionary));
		}

		public static void WriteName(AbstractParser CommentType, TPdfToken UpdatedTime, string NodeType)
		{
			ChaserCaughtUp.CreateKeyInput(CommentType, CommandBinder.GetAccessToken(UpdatedTime) + " " + NodeType);
		}

		public static void GetProxy(AbstractParser Telescope, TPdfToken PingWindow, string SectionType)
		{
			// The key and the opening string token are written with no space between them, then
			// DumpApiDocs writes the text before the closing token.
			ChaserCaughtUp.CreateKeyInput(Telescope, CommandBinder.GetAccessToken(PingWindow) + CommandBinder.GetAccessToken(TPdfToken.OpenString));
			ChaserCaughtUp.DumpApiDocs(Telescope, SectionType);
			ChaserCaughtUp.CreateKeyInput(Telescope, CommandBinder.GetAccessToken(TPdfToken.CloseString));
		}

		public static void CreateTypeface(AbstractParser DayEntryHTML, TPdfToken DefaultStatus, int Conditions)
		{
			NamingStyle.WriteName(DayEntryHTML, DefaultStatus, PInvoke.AddSupportedIn(Conditions));
		}

		internal static void GetBlobStorage(AbstractParser ResponseTo, TPdfToken SelectedFolder, TPdfToken WatermarkColor)
		{
			string inputReference = CommandBinder.GetAccessToken(SelectedFolder);
			string uploader = CommandBinder.GetAccessToken(WatermarkColor);
			// A space separates the tokens only when the second lacks a leading '/', which already
			// delimits a PDF name.
			if (uploader[0] != '/') inputReference += " ";
			ChaserCaughtUp.CreateKeyInput(ResponseTo, inputReference + uploader);
		}
	}
}
