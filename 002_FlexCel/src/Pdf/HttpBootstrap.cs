/*
 * Static helpers that write small pieces of PDF syntax through the writer: dictionary start and
 * end, a token followed by a value, a token followed by a delimited string, and two tokens joined.
 * They rely on PersistCommit, ToTimeSpan and CharTest1 to put the text out.
 */
#region Using Directives

using FlexCel.Core;

#endregion

namespace FlexCel.Pdf
{
	internal class HttpBootstrap : MdbReader
	{
		#region Static Methods
		public static void TryGetByFirst(MD5Wrapper BottomPadding)
		{
			HttpBootstrap.PersistCommit(BottomPadding, TPdfToken.StartDictionary.ParseUnicode());
		}

		public static void RollbackTo(MD5Wrapper ClassMap)
		{
			HttpBootstrap.ToTimeSpan(ClassMap, TPdfToken.EndDictionary.ParseUnicode());
		}

		public static void AsInLastLine(MD5Wrapper IconFile, TPdfToken DebuggerCore, string TestStreamName)
		{
			HttpBootstrap.PersistCommit(IconFile, DebuggerCore.ParseUnicode() + " " + TestStreamName);
		}

		public static void ExistsImpl(MD5Wrapper ControllerName, TPdfToken Standalone, string ViewDispatcher)
		{
			// The token and the opening delimiter go out together, CharTest1 writes the content,
			// and the closing delimiter ends the string.
			HttpBootstrap.PersistCommit(ControllerName, Standalone.ParseUnicode() + TPdfToken.OpenString.ParseUnicode());
			HttpBootstrap.CharTest1(ControllerName, ViewDispatcher);
			HttpBootstrap.PersistCommit(ControllerName, TPdfToken.CloseString.ParseUnicode());
		}

		public static void ReadInternal(MD5Wrapper KeyMap, TPdfToken TopFrames, int FieldHandle)
		{
			// The integer is converted with OnRowDeleting and written after the token with a space
			// between them.
			AsInLastLine(KeyMap, TopFrames, FieldHandle.OnRowDeleting());
		}

		internal static void GetStream(MD5Wrapper HttpsRequired, TPdfToken KeyRemapMode, TPdfToken SpaRoom13)
		{
			string xStr = KeyRemapMode.ParseUnicode();
			string d = SpaRoom13.ParseUnicode();

			// A value starting with '/' is a name, and the slash already separates it from the
			// token, so no space is added.
			if (d[0] != '/') xStr += " "; //for obj, endobj, stream, etc.
			HttpBootstrap.PersistCommit(HttpsRequired, xStr + d);
		}
		#endregion
	}
}
