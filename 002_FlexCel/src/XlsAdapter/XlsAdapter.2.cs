/*
 * Wraps two kinds of key, a pair of ints or a triple of strings, behind one abstract base, so each
 * key can test itself for a match and pass its stored values to a UserCast method. A string-backed
 * entry classifies its text by a leading control character. A List subclass exposes those tests by
 * index.
 */
using System;
using System.Collections.Generic;
namespace FlexCel.XlsAdapter {
	internal class ActionCall { internal int HtmlAttributes; internal ActionCall(int DialogName) { HtmlAttributes = DialogName; } }
	/// <summary>
	/// Each subclass returns true only from the match method for its own kind of key, and always
	/// false from the other one.
	/// </summary>
	internal abstract class ConventionPack { internal abstract bool RunGateCount(int OsVersion, int FireCount); internal abstract bool AttachTokens(string NextRowKey, string InlineCssFiles, string NotNullOne); internal abstract int TestMethodName(int OPIdentifier, UserCast IsDestructor); }
	internal class UserBlendOps : ConventionPack {
		internal int Reader2;
		internal int FirstOne;
		internal UserBlendOps(int FontStyle, int EmailHash) { Reader2 = FontStyle; FirstOne = EmailHash; }
		internal override bool RunGateCount(int ShowError, int DefaultClosed) { return Reader2 == ShowError && FirstOne == DefaultClosed; }
		internal override bool AttachTokens(string NamedProperty, string BytesSent, string Warning) { return false; }
		internal override int TestMethodName(int DateTime1, UserCast NLogDir) { return NLogDir.GetTypeIcon(DateTime1, Reader2, FirstOne); }
	}
	internal class HttpSendPart : ConventionPack {
		internal string Author;
		internal string AssetPath;
		internal string EmailPlatform;
		internal HttpSendPart(string TextBackground, string LayoutName, string Participant) { Author = TextBackground; AssetPath = LayoutName; EmailPlatform = Participant; }
		internal override bool RunGateCount(int ServerCount, int Pooled) { return false; }
		internal override bool AttachTokens(string UserStateId, string RequiredText, string ArrayRank) {
			// All three parts must match, compared ordinally and ignoring case, so ("A","b","c")
			// matches ("a","B","C").
			return string.Equals(Author, UserStateId, StringComparison.OrdinalIgnoreCase) && string.Equals(AssetPath, RequiredText, StringComparison.OrdinalIgnoreCase) && string.Equals(EmailPlatform, ArrayRank, StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// The int argument is ignored, and only the three stored strings are passed on.
		/// </summary>
		internal override int TestMethodName(int SerializedType, UserCast MonthlyToken) { return MonthlyToken.ProcessValue(Author, AssetPath, EmailPlatform); }
	}
	internal class ConsoleRunner {
		private readonly string Attachment;
		internal ConsoleRunner(string DirectionToken) { Attachment = DirectionToken; }
		internal bool CreatePerson() { return Attachment != null && Attachment.Length == 1 && (Attachment[0] == 2 || Attachment[0] == 0); }
		internal bool WaitForTimer() { return Attachment != null && Attachment.Length >= 2 && Attachment[0] == 1 && Attachment[1]== ':' ; }
		internal string GetTimestamp() {
			if (string.IsNullOrEmpty(Attachment)) return "";
			// A first character with a code below 10 is treated as a marker and removed.
			// "Book1.xlsx" starts with code 66, so it is returned whole.
			if (Attachment[0] < 10) return Attachment.Substring(1);
			return Attachment;
		}
		internal string BatchInsertAPM() {
			// A string of length one or less gives "", so a lone marker character never reaches
			// Path. "Book1.xlsx" gives "Book1".
			if (Attachment == null || Attachment.Length <= 1) return "";
			return System.IO.Path.GetFileNameWithoutExtension(GetTimestamp());
		}
	}
	internal class ParentPrivate : System.Collections.Generic.List<ConsoleRunner> {
		/// <summary>
		/// Each accessor below uses this bounds check, so an index out of range returns false or ""
		/// instead of throwing.
		/// </summary>
		private bool ToBigDecimal(int KnownKeys) { return KnownKeys >= 0 && KnownKeys < Count; }
		internal bool EmitArrayLoad(int ObjectCount) { return ToBigDecimal(ObjectCount) && this[ObjectCount].WaitForTimer(); }
		internal bool GetFilledData(int IsLinkMetaData) { return ToBigDecimal(IsLinkMetaData) && this[IsLinkMetaData].CreatePerson(); }
		internal string ReadFields(int IsProcessing) { return ToBigDecimal(IsProcessing)? this[IsProcessing].GetTimestamp() : ""; }
		internal string WriteValues(int DefaultToken) { return ToBigDecimal(DefaultToken)? this[DefaultToken].BatchInsertAPM() : ""; }
	}
	internal class LightenBlendOp {  public int HttpOnlyToken; public int PriorityField; public int UsingScopes; }
}
