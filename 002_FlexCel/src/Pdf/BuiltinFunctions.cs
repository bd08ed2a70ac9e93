/*
 * Writes pieces of PDF syntax to a SpinLock2 output: escaped literal strings, escaped names,
 * stream dictionaries and stream markers, indirect object headers and references, resource
 * dictionaries and the file header. Most helpers turn a TPdfToken into text with
 * IsExpression.EmitArrayNew and pass it to a SimpleProperty write method, so the token text and
 * the order of calls decide the output. MD5Hash.StopFetcher combines several helpers into one
 * stream header. CurvesData keeps sorted, duplicate-free lists of used resources and gives them to
 * MvxContentType when the resource dictionary is written. Primitives2 splits text into runs by the
 * font map each character resolves to.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FlexCel.Core;
#pragma warning disable 1591
namespace FlexCel.Pdf
{
	/// <summary>
	/// The baseDoman shares method implementations and deal with encoding/decoding strings stored in PDF's.
	/// </summary>
	internal static class BaseDomain
	{
		#region Public Static Methods
		/// <summary>
		/// Escapes the bytes for a literal string but does not add the opening and closing
		/// delimiters.
		/// </summary>
		public static byte[] TestAndInNotIn(byte[] Artists)
		{

			return GreaterOrEqual(Artists, false);
		}

		/// <summary>
		/// When Accepts is true the result is wrapped in the open and close string tokens. For
		/// input bytes 0x41 0x0A the loop writes 'A', then the escape byte and 'n'.
		/// </summary>
		public static byte[] GreaterOrEqual(byte[] CaretBlinkTime, bool Accepts)
		{
			// The capacity is only an estimate of 1.2 times the input length; the stream grows
			// when escapes need more room.
			using (MemoryStream Ms = new MemoryStream((int)(CaretBlinkTime.Length * 1.2)))
			{
				// Only the first character of each token's text is used, so each of these tokens
				// is treated as a single-byte delimiter.
				byte OpenString = (byte)IsExpression.EmitArrayNew(TPdfToken.OpenString)[0];
				byte AcceptsTree = (byte)IsExpression.EmitArrayNew(TPdfToken.CloseString)[0];
				byte EscapeString = (byte)IsExpression.EmitArrayNew(TPdfToken.EscapeString)[0];

				if (Accepts) Ms.WriteByte(OpenString);

				for (int i = 0; i < CaretBlinkTime.Length; i++)
				{
					byte c = CaretBlinkTime[i];
					// Tab, line feed, form feed and carriage return become the escape byte plus a
					// letter; continue skips the raw write below.
					switch(c)
					{
						case 10:
							Ms.WriteByte(EscapeString);
							Ms.WriteByte((byte)'n');
							continue;
						case 12:
							Ms.WriteByte(EscapeString);
							Ms.WriteByte((byte)'f');
							continue;
						case 13:
							Ms.WriteByte(EscapeString);
							Ms.WriteByte((byte)'r');
							continue;
						case 9:
							Ms.WriteByte(EscapeString);
							Ms.WriteByte((byte)'t');
							continue;
					}
					// The delimiters and the escape byte itself get an escape prefix, so a
					// parenthesis inside the text cannot end the string early.
					if (c == OpenString || c == AcceptsTree ||c == EscapeString) Ms.WriteByte(EscapeString);
					Ms.WriteByte(c);
				}
				if (Accepts) Ms.WriteByte(AcceptsTree);

				return Ms.ToArray();
			}
		}

		/// <summary>
		/// Writes one run: open string token, the text encoded through the run's map, close string
		/// token, then the operator in TheGuid2. Null or empty text writes nothing, which matters
		/// because Primitives2 flushes an empty run at its first character.
		/// </summary>
		private static void GetPayload(SpinLock2 TextMarkers, string IsProbingOnly, PosMap KeyContainer, string TheGuid2)
		{
			if (IsProbingOnly == null || IsProbingOnly.Length == 0) return;
				SimpleProperty.GenTestForInts(TextMarkers, IsExpression.EmitArrayNew(TPdfToken.OpenString));
				SimpleProperty.Invalidate(TextMarkers, IsProbingOnly, KeyContainer);
				SimpleProperty.GenTestForInts(TextMarkers, IsExpression.EmitArrayNew(TPdfToken.CloseString));
				SimpleProperty.IsString(TextMarkers, TheGuid2);
		}

		/// <summary>
		/// The loop runs one step past the end (i == l). On that step NewMap stays null, so it
		/// differs from CurrMap and the last run is flushed without a map switch. Example: "ab c"
		/// where only 'c' resolves to a fallback map F: at i=3 the run "ab " is flushed with
		/// InputType, then NewLineType, F's selection and StartsWithAny are written; at i=4 the run
		/// "c" is flushed with F.
		/// </summary>
		public static void Primitives2(SpinLock2 KeyMap, string SyncingFolder, double TypeResolver, PosMap InputType, ref string NullableDouble, string Matching, string StartsWithAny, string NewLineType, ComHelper TypeSystem)
		{
			int StartPos = 0;
			PosMap CurrMap = InputType;

			int l = SyncingFolder.Length;
			for (int i = 0; i <= l; i++)
			{
				PosMap NewMap = null;
				if (i < l)
				{
					// Characters flagged by GetViewFolder keep the current map, so a space between
					// two runs in the same map does not split them.
					if (FlexCel.Core.LeafProc.GetViewFolder(SyncingFolder, i))
					{
						NewMap = CurrMap; //don't try to get mapping for spaces. Same mapping change will add a call to tm.
					}
					else
					{
						// A lookup that returns null falls back to InputType just below.
						NewMap = InputType.MD5BigDataTest(FlexCel.Core.LeafProc.WithCookies(SyncingFolder, i), 0);
					}

					if (NewMap == null) NewMap = InputType;
				}

				if (NewMap != CurrMap) 
				{
					// Flushes the text from StartPos up to, but not including, i with the map that
					// was in effect for it.
					GetPayload(KeyMap, SyncingFolder.Substring(StartPos, i - StartPos), CurrMap, Matching);
					StartPos = i;
					if (NewMap != null)
					{
						SimpleProperty.GenTestForInts(KeyMap, NewLineType);
						NewMap.AddUrlSegment(KeyMap, TypeResolver, ref NullableDouble);
						// With tracing on, each base and fallback pair is reported once per
						// TypeSystem: the key "base;fallback" is stored with an empty value, and
						// later runs with the same pair skip the report.
						if (FlexCel.Core.FlexCelTrace.NoConflicts && NewMap != InputType && !TypeSystem.ContainsKey(InputType.DefaultLayout + ";" + NewMap.DefaultLayout))
						{
							TypeSystem.Add(InputType.DefaultLayout + ";" + NewMap.DefaultLayout, string.Empty);
							FlexCel.Core.FlexCelTrace.NodeStart(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, InputType.DefaultLayout, NewMap.DefaultLayout), InputType.DefaultLayout, NewMap.DefaultLayout));
						}
						SimpleProperty.GenTestForInts(KeyMap, StartsWithAny);
						CurrMap = NewMap;
					}
				}
			}
		}
		#endregion

		#region Acrobat Names and Encodings
		/// <summary>
		/// Printable ASCII from 0x21 to 0x7E is kept unless it is a delimiter, '%' or '#'. Other
		/// characters up to 0xFF become '#' plus two hex digits, so "A B" gives "A#20B". Characters
		/// above 0xFF are dropped. Null or empty input returns "".
		/// </summary>
		internal static string AddSemantic(string SmtpServer)
		{
			if (string.IsNullOrEmpty(SmtpServer)) return "";
			StringBuilder sb = new StringBuilder(SmtpServer.Length);
			for (int i = 0; i < SmtpServer.Length; i++)
			{
				if (SmtpServer[i] >= 0x21 &&  SmtpServer[i] <= 0x7E && SmtpServer[i] != '/' && SmtpServer[i] != '(' && SmtpServer[i] != ')' && SmtpServer[i] != '<' &&
					SmtpServer[i] != '>' && SmtpServer[i] != '[' && SmtpServer[i] != ']' && SmtpServer[i] != '{' && SmtpServer[i] != '}' && SmtpServer[i] != '/' && SmtpServer[i] != '%' && SmtpServer[i] != '#')
				{
					sb.Append(SmtpServer[i]);
				}
				else if (SmtpServer[i] <= 0xFF)
				{
					sb.Append('#' + ((int)SmtpServer[i]).ToString("X2"));
				}
			}
			return sb.ToString();
		}
		#endregion
	}

	
	/// <summary>
	/// Help add command with a string and a TPdfToken prefix.
	/// </summary>
	internal class Printf : SimpleProperty
	{
		public static void AsText(SpinLock2 IsCustom)
		{
			SimpleProperty.GenTestForInts(IsCustom, IsExpression.EmitArrayNew(TPdfToken.StartDictionary));
		}

		public static void TestSkip(SpinLock2 TestStreamName)
		{
			SimpleProperty.IsString(TestStreamName, IsExpression.EmitArrayNew(TPdfToken.EndDictionary));
		}

		/// <summary>
		/// Writes the token, one space, then the value as given.
		/// </summary>
		public static void MakeShared(SpinLock2 Enabled, TPdfToken NextInChain, string PublicKeyToken)
		{
			SimpleProperty.GenTestForInts(Enabled, IsExpression.EmitArrayNew(NextInChain) + " " + PublicKeyToken);
		}
		/// <summary>
		/// Writes the token directly followed by an open string, then the value through
		/// AddAsDetail, then the close string token.
		/// </summary>
		public static void MatchNumber(SpinLock2 Summary, TPdfToken OldPlan, string ReadSymbols)
		{
			SimpleProperty.GenTestForInts(Summary, IsExpression.EmitArrayNew(OldPlan) + IsExpression.EmitArrayNew(TPdfToken.OpenString));
			SimpleProperty.AddAsDetail(Summary, ReadSymbols);
			SimpleProperty.GenTestForInts(Summary, IsExpression.EmitArrayNew(TPdfToken.CloseString));
		}

        /// <summary>
        /// The integer is turned into text by Direction.SpecAbsTests before it is written after the
        /// token.
        /// </summary>
        public static void TestCase(SpinLock2 FooValue, TPdfToken StartTags, int OfType)
        {
            MakeShared(FooValue, StartTags, Direction.SpecAbsTests(OfType));
        }
  
		/// <summary>
		/// A space separates the two tokens unless the second one begins with '/', because a name
		/// already starts with its own delimiter.
		/// </summary>
		internal static void SetUiManager(SpinLock2 PreviousLine, TPdfToken ByKeyword, TPdfToken DateTimeValue)
		{
			string Cmd = IsExpression.EmitArrayNew(ByKeyword);
			string Token = IsExpression.EmitArrayNew(DateTimeValue);
			if (Token[0] != '/') Cmd += " ";
			SimpleProperty.GenTestForInts(PreviousLine, Cmd + Token);
		}
	}


	/// <summary>
	/// Help add stream dictionaries and stream markers.
	/// </summary>
	internal static class MD5Hash
	{
		#region Public Static Methods
		/// <summary>
		/// Writes a stream header that has only the Length entry and, if requested, the filter.
		/// </summary>
		public static void TestMinKey(SpinLock2 HasSecurity, int ModelResult, bool InlineResults)
		{
			MD5Hash.WriteTraceLog(HasSecurity, ModelResult, InlineResults, null, null);
		}

		public static void WriteTraceLog(SpinLock2 IsEmail, int StaticProperty, bool CellEditor, TPdfToken[] CommentUri, string[] BindByName)
		{
			MD5Hash.StopFetcher(IsEmail, StaticProperty, CellEditor, CommentUri, BindByName, null);
		}

		/// <summary>
		/// DocumentHeight, ShowTitleBar and Forename are parallel arrays; the last two must hold at
		/// least as many entries as DocumentHeight. When Forename is null every value is written
		/// raw; a true entry writes its value as a literal string instead.
		/// </summary>
		public static void StopFetcher(SpinLock2 PageCount, int CopyMerged, bool AccessorSecond, TPdfToken[] DocumentHeight, string[] ShowTitleBar, bool[] Forename)
		{
			Printf.AsText(PageCount);
			// The Length entry refers to object CopyMerged, so the stream length can be written
			// later as a separate object.
			SimpleProperty.GenTestForInts(PageCount, IsExpression.EmitArrayNew(TPdfToken.LengthName) + " ");
			PdbLine.Configured(PageCount, CopyMerged);
			if (DocumentHeight != null)
			{
				for (int i = 0; i < DocumentHeight.Length; i++)
				{
					if (Forename == null || Forename[i] == false)
					{
						Printf.MakeShared(PageCount, DocumentHeight[i], ShowTitleBar[i]);
					}
					else
					{
						Printf.MatchNumber(PageCount, DocumentHeight[i], ShowTitleBar[i]);
					}
				}
			}

			// The filter entry is added only when AccessorSecond is true.
			if (AccessorSecond) AsFailed(PageCount);


			Printf.TestSkip(PageCount);

			// The stream keyword must follow the closed dictionary; EnumLiftUp later ends the
			// stream.
			MD5Hash.IsUpperCase(PageCount);
		}

		public static void AsFailed(SpinLock2 ResetPalette)
		{
			Printf.SetUiManager(ResetPalette, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
		}
		#endregion

		#region Internal Methods
		public static void IsUpperCase(SpinLock2 OriginalName)
		{
			SimpleProperty.IsString(OriginalName, IsExpression.EmitArrayNew(TPdfToken.Stream));
		}

		/// <summary>
		/// Writes IsExpression.Reserved before the endstream token.
		/// </summary>
		public static void EnumLiftUp(SpinLock2 PreRequest)
		{
			SimpleProperty.GenTestForInts(PreRequest, IsExpression.Reserved);
			SimpleProperty.IsString(PreRequest, IsExpression.EmitArrayNew(TPdfToken.EndStream));
		}
		#endregion
	}

	/// <summary>
	/// Obj and Call commands
	/// </summary>
	internal static class PdbLine
	{
		#region Public Static Methods
		/// <summary>
		/// When InputLength is set, the object goes through HandleKey and MultiFileWrite and no obj
		/// header is written here. Otherwise EmbedImages receives the object number and the header
		/// is written from the Obj format token.
		/// </summary>
		public static void Exception2(BlackBranchVal ShowExpander, SpinLock2 SessionType, int SourceBarValue)
		{
			if (SessionType.InputLength)
			{
				SessionType.HandleKey(ShowExpander, SourceBarValue);
				ShowExpander.MultiFileWrite(SourceBarValue, SessionType.GetMetaData(ShowExpander), SessionType.AsNullableGuid);
			}
			else
			{
				ShowExpander.EmbedImages(SourceBarValue, SessionType);
				SimpleProperty.IsString(SessionType,  String.Format(System.Globalization.CultureInfo.InvariantCulture, IsExpression.EmitArrayNew(TPdfToken.Obj), SourceBarValue));
			}
		}

		/// <summary>
		/// Writes endobj only in the same mode in which Exception2 wrote an obj header, so the two
		/// calls must be paired.
		/// </summary>
		public static void SetShouldRaise(SpinLock2 SkipFrames)
		{
			if (!SkipFrames.InputLength) SimpleProperty.IsString(SkipFrames, IsExpression.EmitArrayNew(TPdfToken.EndObj));
		}

		/// <summary>
		/// The CallObj token text is a format string that takes the object number, formatted with
		/// the invariant culture.
		/// </summary>
		public static void Configured(SpinLock2 IsPublic, int WhileToken)
		{
			SimpleProperty.IsString(IsPublic, String.Format(System.Globalization.CultureInfo.InvariantCulture, IsExpression.EmitArrayNew(TPdfToken.CallObj), WhileToken));
		}

		public static string AcquireLease(int NIndexesWas)
		{ return String.Format(System.Globalization.CultureInfo.InvariantCulture, IsExpression.EmitArrayNew(TPdfToken.CallObj), NIndexesWas); }

		#endregion
	}

	/// <summary>
	/// Tracks fonts, xobjects and graphic states.
	/// </summary>
	internal class CurvesData
	{
		#region Variables
		/// <summary>
		/// Maps a key to a PosMap; GetPlugins stores a map under its key through the indexer.
		/// </summary>
		private OrMatcher DefaultResult = new OrMatcher();

		#region Lists
		private List<NodeOutput> FixedVariable = new List<NodeOutput>();
		private List<UsingStatement> LessThanRole = new List<UsingStatement>();
		private List<TextMessage> FileExtension = new List<TextMessage>();
		private List<ProxyGenerator> WindCnt = new List<ProxyGenerator>();
		private List<ConverterBase> Discard = new List<ConverterBase>();
		private List<LoggingRule> PaymentId = new List<LoggingRule>();
		#endregion

		#endregion

		#region Public Methods
		public void GetPlugins(string SetupState, PosMap CountChanging)
		{
			DefaultResult[SetupState] = CountChanging;
		}

		#region Internal Methods
		/// <summary>
		/// Each add method does a sorted insert with the default comparer (a null comparer), so an
		/// item that compares equal to one already stored is not added twice and the list stays
		/// sorted.
		/// </summary>
		internal void CreateLayer(NodeOutput IsGetter)
		{
			int i = FixedVariable.BinarySearch(0, FixedVariable.Count, IsGetter, null);
			if (i < 0) FixedVariable.Insert(~i, IsGetter);
		}
		internal void TryCreate(UsingStatement NonceLength)
		{
			int i = LessThanRole.BinarySearch(0, LessThanRole.Count, NonceLength, null);
			if (i < 0) LessThanRole.Insert(~i, NonceLength);
		}
		internal void CountSnapshot(TextMessage Extent)
		{
			int i = FileExtension.BinarySearch(0, FileExtension.Count, Extent, null);
			if (i < 0) FileExtension.Insert(~i, Extent);
		}
		internal void TestGreen(ProxyGenerator NoDefaultValue)
		{
			int i = WindCnt.BinarySearch(0, WindCnt.Count, NoDefaultValue, null);
			if (i < 0) WindCnt.Insert(~i, NoDefaultValue);
		}
		internal void SetSelected(LoggingRule TextForeground)
		{
			int i = PaymentId.BinarySearch(0, PaymentId.Count, TextForeground, null);
			if (i < 0) PaymentId.Insert(~i, TextForeground);
		}
		internal void AddAction(ConverterBase Configs)
		{
			int i = Discard.BinarySearch(0, Discard.Count, Configs, null);
			if (i < 0) Discard.Insert(~i, Configs);
		}
		/// <summary>
		/// Writes the resources key, then a dictionary whose entries MvxContentType builds from
		/// each list in a fixed order; Expando is passed by reference to TestExclude.
		/// </summary>
		internal void TestReconnect(SpinLock2 ParsedOperator, BlackBranchVal CategoryName, ref int Expando)
		{
			SimpleProperty.IsString(ParsedOperator, IsExpression.EmitArrayNew(TPdfToken.ResourcesName)); 

			Printf.AsText(ParsedOperator);
			MvxContentType.AsUseSetting(ParsedOperator, CategoryName, this.DefaultResult);
			MvxContentType.MarkType(ParsedOperator, CategoryName, this.FixedVariable);
			MvxContentType.TestExclude(ParsedOperator, CategoryName, this.LessThanRole, this.FileExtension, this.WindCnt, ref Expando);
			MvxContentType.RequiresHttps(ParsedOperator, CategoryName, this.PaymentId);
			Printf.TestSkip(ParsedOperator);
		}
		#endregion

		#endregion
	}
	internal class Charge
	{
	}

	internal static class EntityDTO
	{
		/// <summary>
		/// The 1.7 header is used when EmitEnabled is set or the version is v17; v16 uses its own
		/// header, and every other version falls back to the 1.4 header.
		/// </summary>
		internal static void GetSpanSafe(SpinLock2 Artist, TPdfVersion Downloadurl)
		{
			if (Artist.EmitEnabled || Downloadurl == TPdfVersion.v17) MouseLLHook.BogusOneInput(Artist, IsExpression.EmitArrayNew(TPdfToken.Header17));
			else if (Downloadurl == TPdfVersion.v16) MouseLLHook.BogusOneInput(Artist, IsExpression.EmitArrayNew(TPdfToken.Header16));
			else MouseLLHook.BogusOneInput(Artist, IsExpression.EmitArrayNew(TPdfToken.Header14));

            byte[] binary_comments = new byte[] { (byte)'%', 0xE0, 0xE1, 0xE8, 0xE9, (byte)'\n', (byte)'%' }; //indicates pdf should be treated as binary file. EmitArrayNew returns a string with an utf-8 encoding, so we better make it here.
            Artist.GetRecipient(binary_comments);
			// The header comment token follows the binary marker bytes.
			SimpleProperty.IsString(Artist, IsExpression.EmitArrayNew(TPdfToken.HeaderComment));
		}

	}
}
