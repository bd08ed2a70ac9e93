/*
 * Builds the PDF objects for page annotations, keeps a list of file attachments, formats numbers,
 * rectangles, arrays and bytes as PDF text, and finds font files on disk or through events.
 * UpdateBuilder holds the shared annotation fields. DebuggerPopup and MongoUtils add link targets
 * to them, and Emitter gathers these per page. Emitter.SetFields must run before ReadAllForward,
 * because the numbers reserved in BuildRoute are read later when CreateQuery writes the objects.
 * RepeatStyle maps a font name and style to a file by scanning folders, with a cache. ScriptBundle
 * caches font objects and works out which font folders to search.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using FlexCel.Core;
using System.Text;
using FlexCel.Pdf;
using System.Data.Common;

namespace FlexCel.Pdf
{
	#region Annotations

#pragma warning disable

	/// <summary>
	/// Base for one annotation, holding its rectangle (left, top, right, bottom) and two reserved
	/// numbers. CheckedContext is set by BuildRoute and StepSize by GetCachePath, so BuildRoute
	/// must run before CreateQuery, and GetTypeIcon must run before EnsureChars.
	/// </summary>
	internal abstract class UpdateBuilder : HttpBootstrap
	{
		internal int CheckedContext;
		internal int StepSize;
		internal double SaveId;
		internal double RotationsCount;
		internal double Ldsflda;
		internal double BsonValueList;

		/// <summary>
		/// Writes the full annotation. Each override calls GetTypeIcon first and EnsureChars after
		/// it, so that StepSize is set before the appearance object uses it.
		/// </summary>
		internal abstract void CreateQuery(MD5Wrapper PluralName, NilExpr WarningsCount, GetMoreMessage IsOnlyOneWord);

		protected UpdateBuilder(double IsBsonNull, double ServiceClient, double ActualPolicies, double SuperProp)
		{
			SaveId = IsBsonNull;
			RotationsCount = ServiceClient;
			Ldsflda = ActualPolicies;
			BsonValueList = SuperProp;
		}

		/// <summary>
		/// Reserves a number through ToHtmlString and returns it. Emitter.SetFields lists the
		/// returned values, and GetTypeIcon later writes the annotation under the same
		/// CheckedContext.
		/// </summary>
		internal virtual int BuildRoute(NilExpr ErrorOutput)
		{
			CheckedContext = ErrorOutput.ToHtmlString();
			return CheckedContext;
		}

		/// <summary>
		/// Writes the entries shared by every annotation kind: Type Annot, the Rect built from the
		/// four constructor values, M with the current time, F set to 4, and Border. It ends in
		/// GetCachePath, which reserves StepSize.
		/// </summary>
		protected void GetTypeIcon(MD5Wrapper Locality, NilExpr DownVotes)
		{
			ConstantFold.AddKeyword(DownVotes, Locality, CheckedContext);

			HttpBootstrap.TryGetByFirst(Locality);
			HttpBootstrap.GetStream(Locality, TPdfToken.TypeName, TPdfToken.AnnotName);
			HttpBootstrap.AsInLastLine(Locality, TPdfToken.RectName, AddWriter.Projected(new TUIRectangle(SaveId, RotationsCount, Ldsflda, BsonValueList), true));

			DateTime Hours = BaseAuto.IsSendBlocked();
			HttpBootstrap.AsInLastLine(Locality, TPdfToken.MName, BaseAuto.TestIndexer(Hours));
			HttpBootstrap.ReadInternal(Locality, TPdfToken.FName, 4);

			HttpBootstrap.GetStream(Locality, TPdfToken.BorderName, TPdfToken.Border0);
			GetCachePath(Locality, DownVotes);
		}

		/// <summary>
		/// Reserves StepSize for the appearance object and passes it under the N token inside the
		/// AP entry. ToArraySegment later writes an object with that same number.
		/// </summary>
		private void GetCachePath(MD5Wrapper IsDesktopWin32, NilExpr MenuCategory)
		{
			StepSize = MenuCategory.ToHtmlString();

			IsDesktopWin32.PersistCommit(TPdfTokens.GetString(TPdfToken.APName));
			HttpBootstrap.TryGetByFirst(IsDesktopWin32);

			HttpBootstrap.AsInLastLine(IsDesktopWin32, TPdfToken.NName, ConstantFold.WithSerializer(StepSize));
			HttpBootstrap.RollbackTo(IsDesktopWin32);
		}

		/// <summary>
		/// Finishes the annotation started by GetTypeIcon, then writes the appearance object. This
		/// depends on StepSize, which GetCachePath has already set.
		/// </summary>
		protected void EnsureChars(MD5Wrapper OpenFileImpl, NilExpr NOrbitals)
		{
			HttpBootstrap.RollbackTo(OpenFileImpl);
			ConstantFold.UndoLast(OpenFileImpl);
			ToArraySegment(OpenFileImpl, NOrbitals);
		}

		/// <summary>
		/// Writes the appearance as a Form XObject. Its BBox starts at 0,0 and uses the width and
		/// height values (Ldsflda, BsonValueList) through GetLambda, not the right and bottom edges
		/// that Projected writes for Rect.
		/// </summary>
		private void ToArraySegment(MD5Wrapper CreditText, NilExpr FixedLength)
		{
			ConstantFold.AddKeyword(FixedLength, CreditText, StepSize);

			HttpBootstrap.TryGetByFirst(CreditText);
			HttpBootstrap.ReadInternal(CreditText, TPdfToken.LengthName, 0);
			HttpBootstrap.GetStream(CreditText, TPdfToken.TypeName, TPdfToken.XObjectName);
			HttpBootstrap.GetStream(CreditText, TPdfToken.SubtypeName, TPdfToken.FormName);

			HttpBootstrap.AsInLastLine(CreditText, TPdfToken.BBoxName, AddWriter.GetLambda(new TUIRectangle(0, 0, Ldsflda, BsonValueList), true));
			HttpBootstrap.RollbackTo(CreditText);
			DestValue.FuncForWrapper(CreditText);
			DestValue.LogLevelTest(CreditText);
			ConstantFold.UndoLast(CreditText);
		}
	}

	/// <summary>
	/// Link annotation that carries a string. It reserves one extra number (LastCookie) for a
	/// separate object that holds the link data.
	/// </summary>
	internal class DebuggerPopup : UpdateBuilder
	{
		private readonly string Running;
		private readonly string BeginButton;
		private int LastCookie;

		internal DebuggerPopup(double ReplicaSetName, double Artists, double RouteLength, double Predecessors, string ParentProperty):
			base(ReplicaSetName, Artists, RouteLength, Predecessors)
		{
			// The text is turned into bytes with KbQuestion, passed through EndOfWord7, turned
			// back into a string, and wrapped in the open and close string tokens. BeginButton
			// keeps the raw text for the Contents entry.
			byte[] b = ConsoleRunner.EndOfWord7(ArgModel.KbQuestion.GetBytes(ParentProperty));
			Running = TPdfTokens.GetString(TPdfToken.OpenString) + ArgModel.KbQuestion.GetString(b, 0, b.Length) + TPdfTokens.GetString(TPdfToken.CloseString);
			BeginButton = ParentProperty;
		}

		/// <summary>
		/// Asks ToHtmlString twice. The base call sets CheckedContext, which is what this method
		/// returns, and the second call fills LastCookie, which the A entry points to and BuildList
		/// writes.
		/// </summary>
		internal override int BuildRoute(NilExpr HasMarshalInfo)
		{
			base.BuildRoute(HasMarshalInfo);
			LastCookie = HasMarshalInfo.ToHtmlString();
			return CheckedContext;
		}

		internal override void CreateQuery(MD5Wrapper Manufacture, NilExpr PersistNull, GetMoreMessage TryEnd)
		{
			GetTypeIcon(Manufacture, PersistNull);

			HttpBootstrap.GetStream(Manufacture, TPdfToken.SubtypeName, TPdfToken.LinkName);
			HttpBootstrap.AsInLastLine(Manufacture, TPdfToken.AName, ConstantFold.WithSerializer(LastCookie));
			HttpBootstrap.ExistsImpl(Manufacture, TPdfToken.ContentsName, BeginButton);
			
			EnsureChars(Manufacture, PersistNull);
			BuildList(Manufacture, PersistNull);
		}
		
		/// <summary>
		/// Writes the object numbered LastCookie. Its body is the LinkData format with the wrapped
		/// text put in through InvariantCulture.
		/// </summary>
		private void BuildList(MD5Wrapper ProactiveState, NilExpr Octoface)
		{
			ConstantFold.AddKeyword(Octoface, ProactiveState, LastCookie);

			HttpBootstrap.TryGetByFirst(ProactiveState);
			
			ProactiveState.PersistCommit(string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.LinkData), Running));
			HttpBootstrap.RollbackTo(ProactiveState);
			ConstantFold.UndoLast(ProactiveState);
		}
	}

	/// <summary>
	/// Annotation that links to a page. Tolerence is the page value, and TheEncoding and IsLocal
	/// are the x and y for the XYZ destination.
	/// </summary>
	internal class MongoUtils : UpdateBuilder
	{
		private readonly int Tolerence;
		private readonly double TheEncoding;
		private readonly double IsLocal;

		internal MongoUtils(double IsVariadic, double ShowExpander, double HasWarnings, double NullTwo, int Immortal, double CopyId, double ServerHi):
			base(IsVariadic, ShowExpander, HasWarnings, NullTwo)
		{
			Tolerence = Immortal;
			TheEncoding = CopyId;
			IsLocal = ServerHi;
		}

		internal override void CreateQuery(MD5Wrapper NumberOfHits, NilExpr SpecificName, GetMoreMessage OptionalValue)
		{
			GetTypeIcon(NumberOfHits, SpecificName);

			// The Link subtype, Dest and Contents entries are written only when TestInt32 fails
			// for this page. In the other case the annotation keeps only the shared entries and
			// its appearance.
			if (!OptionalValue.TestInt32(Tolerence))
			{
				HttpBootstrap.GetStream(NumberOfHits, TPdfToken.SubtypeName, TPdfToken.LinkName);
				HttpBootstrap.AsInLastLine(NumberOfHits, TPdfToken.DestName, RuleSet(OptionalValue));
				HttpBootstrap.ExistsImpl(NumberOfHits, TPdfToken.ContentsName, "Page " + Tolerence.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}

			EnsureChars(NumberOfHits, SpecificName);
		}

		/// <summary>
		/// Builds an XYZ destination array: the page reference from AddDefines, then the XYZ token,
		/// x, y and null (the zoom is left unchanged). For example, x 72.5 and y 700 give "… 72.5
		/// 700 null" inside the array tokens.
		/// </summary>
		private string RuleSet(GetMoreMessage ModifierToken)
		{
			string Index = ConstantFold.WithSerializer(ModifierToken.AddDefines(Tolerence));

			return TPdfTokens.GetString(TPdfToken.OpenArray) + Index + TPdfTokens.GetString(TPdfToken.XYZName) + " " + AddWriter.AtomHat1(TheEncoding) + " " + AddWriter.AtomHat1(IsLocal) + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
		}
	}

	/// <summary>
	/// Collects the annotations for one page, kept in the order they were added. RouteIterator is
	/// the count.
	/// </summary>
	internal class Emitter
	{
		private readonly List<UpdateBuilder> DaysOfWeek;

		internal Emitter()
		{
			DaysOfWeek = new List<UpdateBuilder>();
		}

		private int RouteIterator
		{
			get { return DaysOfWeek.Count; }
		}

		/// <summary>
		/// Reports true as soon as any annotation has been added. Only with an empty list does it
		/// ask GetAdapters on the MessageSender.
		/// </summary>
		internal bool VisitRuleSet(MessageSender DatabaseSchema, int BookingPlace, int SpaRoom10)
		{
			if (RouteIterator > 0) return true;

			return DatabaseSchema.GetAdapters(BookingPlace, SpaRoom10);
		}

		/// <summary>
		/// Builds the page's Annots array. It calls BuildRoute on each annotation, so numbers are
		/// reserved here, and joins the results with single spaces. Any text from AsNormal is then
		/// appended. For example, two annotations and an empty AsNormal result give the open token,
		/// two numbers separated by a space, and the close token. With nothing to list it returns
		/// an empty string, not an empty array.
		/// </summary>
		internal string SetFields(MD5Wrapper FolderSize, NilExpr CountyName, MessageSender StartTags, int NotAvailable, int UsingToken)
		{
			StringBuilder ListItem = new StringBuilder();
			int Total;
			string Tags;

			Total = RouteIterator;
			for (int j = 0; j < Total; j++)
			{
				int Route = DaysOfWeek[j].BuildRoute(CountyName);
				if (j > 0) ListItem.Append(" ");
				ListItem.Append(ConstantFold.WithSerializer(Route));
			}

			Tags = StartTags.AsNormal(FolderSize, CountyName, NotAvailable, UsingToken);
			if (Tags.Length > 0)
			{
				ListItem.Append(" ");
				ListItem.Append(Tags);
			}

			if (ListItem.Length == 0) return string.Empty;

			return TPdfTokens.GetString(TPdfToken.OpenArray) + ListItem.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
		}


		/// <summary>
		/// Writes every annotation object. SetFields must already have run for the same page,
		/// because CreateQuery uses the numbers that BuildRoute stored.
		/// </summary>
		internal void ReadAllForward(MD5Wrapper EndCount, NilExpr BookMeeting, GetMoreMessage AllAfter)
		{
			int Total = RouteIterator;
			for (int i = 0; i < Total; i++)
			{
				DaysOfWeek[i].CreateQuery(EndCount, BookMeeting, AllAfter);
			}
		}


		internal void MatchLdloca(UpdateBuilder PaddingRight)
		{
			DaysOfWeek.Add(PaddingRight);
		}
	}

	/// <summary>
	/// File attachments keyed by file name only, so a second file with the same name in another
	/// folder replaces the first.
	/// </summary>
	internal class WebPair
	{
		private readonly Dictionary<string, DummyTypes> Normal = new Dictionary<string, DummyTypes>();

		/// <summary>
		/// Returns one CaptureGui per attachment. Each name is encoded as UTF-16 big-endian behind
		/// a U+FEFF byte order mark, so "a" becomes FE FF 00 61. The array is then sorted with
		/// FrameData, which makes the order independent of dictionary order.
		/// </summary>
		internal CaptureGui[] AddRoute()
		{
			CaptureGui[] SetUp = new CaptureGui[SerializerType];

			int StackSize = 0;
			foreach (string n in Normal.Keys)
			{
				SetUp[StackSize] = new CaptureGui(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + n), n);
				StackSize++;
			}
			Array.Sort(SetUp, new FrameData());

			return SetUp;
		}

		public int SerializerType { get => Normal.Count; }

		/// <summary>
		/// A missing key raises KeyNotFoundException, because this uses the plain dictionary
		/// indexer.
		/// </summary>
		public DummyTypes this[string ValueIndex]
		{
			get
			{
				return Normal[ValueIndex];
			}
		}

		/// <summary>
		/// Path.GetFileName removes any folder part from the key. For example, "C:\docs\a.pdf" is
		/// stored as "a.pdf", and a later call with the same name overwrites the earlier entry.
		/// </summary>
		internal void InitVars(string LastIntent, string PropertyMaps, string ByteValue, DateTime MyAddress, TPdfAttachmentKind Deletejob, TPdfAttachmentDataProviderDelegate UnderlyingType)
		{
			Normal[Path.GetFileName(LastIntent)] = new DummyTypes(PropertyMaps, ByteValue, MyAddress, Deletejob, UnderlyingType);
		}
		internal void TrySend()
		{
			Normal.Clear();
		}
	}
	#endregion

	#region Helpers

	/// <summary>
	/// Holds what to do about an unlicensed font, plus a font name.
	/// </summary>
	internal struct TailWriter
	{
		public TUnlicensedFontAction Customer;
		public string Linsiz;

		internal string GetEpoch()
		{
			if (!string.IsNullOrEmpty(Linsiz)) return Linsiz;
			return "Arial"; //This is the last chance, if the font did not go to the backup font for some reason, use Arial.
		}

		/// <summary>
		/// The default uses the Error action and no name, so GetEpoch returns "Arial" for it.
		/// </summary>
		internal static TailWriter Rotl32()
		{
			return new TailWriter() { Customer = TUnlicensedFontAction.Error, Linsiz = null };
		}

	}

	internal static class AddWriter
	{
		/// <summary>
		/// Clamps the value to ±4,000,000 and then writes at most four decimals with invariant
		/// culture. For example, 3.14159 gives "3.1416", 2.0 gives "2" and 5,000,000 gives
		/// "4000000".
		/// </summary>
		public static string AtomHat1(double OperationType)
		{
			if (OperationType > 4000000) OperationType = 4000000;
			if (OperationType < -4000000) OperationType = -4000000;

			return OperationType.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Same four-decimal format as AtomHat1, but with no clamping.
		/// </summary>
		public static string TestHours(double CurrentSchemas)
		{
			return CurrentSchemas.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string OnRowDeleting(long TypeHandle)
		{
			return TypeHandle.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Scales each 0 to 255 channel to the range 0 to 1. For example, R 255, G 128, B 0 gives
		/// "1 0.502 0".
		/// </summary>
		public static string AddCollection(TUIColor RunningSince)
		{
			return AtomHat1(RunningSince.R / 255.0) + " " + AtomHat1(RunningSince.G / 255.0) + " " + AtomHat1(RunningSince.B / 255.0);
		}

		/// <summary>
		/// Writes the four edges in the order left, top, right, bottom. The flag controls whether
		/// the array tokens surround them.
		/// </summary>
		public static string Projected(TUIRectangle MapFunction, bool JoinType)
		{
			StringBuilder s = new StringBuilder();
			if (JoinType) s.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			s.Append(AtomHat1(MapFunction.Left));
			s.Append(" ");
			s.Append(AtomHat1(MapFunction.Top));
			s.Append(" ");
			s.Append(AtomHat1(MapFunction.Right));
			s.Append(" ");
			s.Append(AtomHat1(MapFunction.Bottom));
			if (JoinType) s.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return s.ToString();
		}

		/// <summary>
		/// Same as Projected, except the last two numbers are width and height, not the right and
		/// bottom edges.
		/// </summary>
		public static string GetLambda(TUIRectangle IsDefined, bool SpaSwedish)
		{
			StringBuilder s = new StringBuilder();
			if (SpaSwedish) s.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			s.Append(AtomHat1(IsDefined.Left));
			s.Append(" ");
			s.Append(AtomHat1(IsDefined.Top));
			s.Append(" ");
			s.Append(AtomHat1(IsDefined.Width));
			s.Append(" ");
			s.Append(AtomHat1(IsDefined.Height));
			if (SpaSwedish) s.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return s.ToString();
		}

		/// <summary>
		/// Joins the values with single spaces and no trailing space. An empty array gives "" or
		/// just the two array tokens.
		/// </summary>
		public static string WithPriority(double[] CodeValue1, bool Products)
		{
			StringBuilder s = new StringBuilder();
			if (Products) s.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < CodeValue1.Length; i++)
			{
				s.Append(AtomHat1(CodeValue1[i]));
				if (i < CodeValue1.Length - 1) s.Append(" ");
			}
			if (Products) s.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return s.ToString();
		}

		public static string HandleJoins(int[] RuntimeValue, bool IsDefaultPort)
		{
			StringBuilder s = new StringBuilder();
			if (IsDefaultPort) s.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < RuntimeValue.Length; i++)
			{
				s.Append(OnRowDeleting(RuntimeValue[i]));
				if (i < RuntimeValue.Length - 1) s.Append(" ");
			}
			if (IsDefaultPort) s.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return s.ToString();
		}

		/// <summary>
		/// Writes each byte as two uppercase hex digits, optionally inside angle brackets. For
		/// example, {0x0A, 0xFF} gives "&lt;0AFF&gt;". The capacity covers two characters per byte
		/// plus the brackets.
		/// </summary>
		public static string OnSeatAssigned(byte[] IsDefType, bool EndColor)
		{
			StringBuilder s = new StringBuilder(IsDefType.Length * 2 + 4);
			if (EndColor) s.Append("<");
			for (int i = 0; i < IsDefType.Length; i++)
			{
				s.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X2}", IsDefType[i]);
			}
			if (EndColor) s.Append(">");
			return s.ToString();
		}

	}
	#endregion

	#region Native Font Helpers


	/// <summary>
	/// The flag picks ordinal comparison that ignores case or keeps it.
	/// </summary>
	internal class FormatGroup: Dictionary<string, string>
	{
		internal FormatGroup(bool NumberOfFiles):
			base(NumberOfFiles ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
		{
		}
		/// <summary>
		/// Returns null for a missing key instead of throwing. Because it is declared new, this
		/// happens only when the object is used through a FormatGroup reference.
		/// </summary>
		internal new string this[string HoldItemPrompt]
		{
			get
			{
				if (TryGetValue(HoldItemPrompt, out string Value)) return Value; return null;
			}
			set { base[HoldItemPrompt] = value; }
		}
	}

	/// <summary>
	/// Font lookup cache. Methodk maps a name-plus-style key to a file path and ignores case.
	/// XamlCodeBehind records file names already parsed and is case-sensitive, so each file name is
	/// read at most once per instance.
	/// </summary>
	internal class RepeatStyle
	{
		private DateTime Resolvers = DateTime.MinValue;
		private string ResolveLinkTo = null;
		/// <summary>
		/// These fallback orders are chosen in PostDefault by the requested style. UsingAliases is
		/// for regular, FavoriteSites for bold, EqualityRole for italic and CanonicalXri for bold
		/// italic.
		/// </summary>
		private static readonly TUIFontStyle[] UsingAliases = new TUIFontStyle[]{TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold|TUIFontStyle.Italic};
		private static readonly TUIFontStyle[] FavoriteSites = new TUIFontStyle[]{TUIFontStyle.Bold|TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic};
		private static readonly TUIFontStyle[] EqualityRole = new TUIFontStyle[]{TUIFontStyle.Bold|TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold};
		private static readonly TUIFontStyle[] CanonicalXri = new TUIFontStyle[]{TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular};
		private readonly FormatGroup Methodk;
		private readonly FormatGroup XamlCodeBehind;


		internal RepeatStyle()
		{
			Methodk = new FormatGroup(true);
			XamlCodeBehind = new FormatGroup(false);
		}

		/// <summary>
		/// Adds one flag character for bold and then one for italic, so "Arial" with Bold gives
		/// "Arial\x01\x00". Names that differ only in style therefore get different keys.
		/// </summary>
		private static string AddProfileArgs(string CorFunction, TUIFontStyle UseProperties)
		{
			string S = CorFunction;
			if ((UseProperties & TUIFontStyle.Bold) != 0)
			{
				S += "\x01";
			}
			else
			{
				S += "\x00";
			}

			if ((UseProperties & TUIFontStyle.Italic) != 0)
			{
				S += "\x01";
			}
			else
			{
				S += "\x00";
			}

			return S;
		}

		/// <summary>
		/// Looks up the exact style first. On a miss it scans the folders once and looks again. If
		/// that still fails, it tries the other styles in a fixed order: for example, Bold tries
		/// bold italic, then regular, then italic. It returns null if no style matches.
		/// </summary>
		internal string PostDefault(string ProgressDialog, string BodyEnd, TUIFontStyle OPIdentifier, TPdfFontFolderNotFoundAction Restarted)
		{
			string Ret = Methodk[AddProfileArgs(BodyEnd, OPIdentifier)];
			if (Ret == null)
			{
				FindFnFor(ProgressDialog, BodyEnd, Restarted);
				Ret = Methodk[AddProfileArgs(BodyEnd, OPIdentifier)];
			}

			if (Ret == null)
			{
				TUIFontStyle[] Tries;
				if ((OPIdentifier & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic))
				{
					Tries = CanonicalXri;
				}
				else if ((OPIdentifier & TUIFontStyle.Italic) != 0)
				{
					Tries = EqualityRole;
				}
				else if ((OPIdentifier & TUIFontStyle.Bold) != 0)
				{
					Tries = FavoriteSites;
				}
				else
				{
					Tries = UsingAliases;
				}

				foreach (TUIFontStyle n in Tries)
				{
					Ret = Methodk[AddProfileArgs(BodyEnd, n)];
					if (Ret != null) return Ret;
				}
			}
			return Ret;
		}

		private void FindFnFor(string CreationDate, string NumMessages, TPdfFontFolderNotFoundAction CorObjectValue)
		{
			// The folder scan is skipped when the same folder list was scanned less than 1500
			// seconds ago; the comparison ignores case, and the time and list are kept per instance.
			if (DateTime.Now - Resolvers < TimeSpan.FromSeconds(1500) && string.Equals(CreationDate, ResolveLinkTo, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			ShowNodeTree(CreationDate, "*.?t?", CorObjectValue);
			Resolvers = DateTime.Now;
			ResolveLinkTo = CreationDate;
		}

		/// <summary>
		/// The folder list is separated by semicolons. Empty entries and an entry that is only the
		/// directory separator are skipped. A missing folder throws only under the Error action and
		/// is otherwise ignored.
		/// </summary>
		private void ShowNodeTree(string RogueProperty, string NewEventStatus, TPdfFontFolderNotFoundAction IsUnmanaged)
		{

			string[] Paths = RogueProperty.Split(';');
			bool Found = false;
			foreach (string Path in Paths)
			{
				if (string.IsNullOrEmpty(Path) || Path == System.IO.Path.DirectorySeparatorChar.ToString())
				{
					continue;
				}

				if (!Directory.Exists(Path))
				{
					if (IsUnmanaged != TPdfFontFolderNotFoundAction.Error) continue;
					FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, new object[]{Path});
				}

				Found = true;

				string PreferredPath = Path;
				DirectoryInfo Dir = new DirectoryInfo(PreferredPath);
				// The pattern "*.?t?" is searched in every subfolder. The extension check below
				// then keeps only .ttf, .otf and .ttc files.
				FileInfo[] Files = Dir.GetFiles(NewEventStatus, SearchOption.AllDirectories);
				if (Files.Length == 0 && IsUnmanaged == TPdfFontFolderNotFoundAction.Error)
				{
					FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, Path, NewEventStatus);
				}

				// One LayoutRenderer is reused for every file in this folder.
				LayoutRenderer SetType = new LayoutRenderer();
				foreach (FileInfo File in Files)
				{
					string Extension = File.Extension.ToLowerInvariant();

					if (Extension == ".ttc" || Extension == ".otf" || Extension == ".ttf")
					{
						if (!XamlCodeBehind.ContainsKey(File.Name))
						{
							// The name is recorded before parsing, so a file that fails to parse
							// is not retried on a later scan. Its error is only traced when
							// tracing is on.
							XamlCodeBehind.Add(File.Name, null);
							try
							{
								ShowBalloonTip(File.FullName, SetType);
							}
							catch (Exception ex)
							{
								if (FlexCelTrace.RankCodeKey) FlexCelTrace.ComputeSum(new TPdfCorruptFontInFontFolderError(ex.Message, File.FullName));
							}
						}
					}
				}
			}

			// This is reached when no listed folder existed. A single entry gets the
			// folder-does-not-exist error, and a list of several gets the error saying none
			// exists.
			if (!Found)
			{
				if (Paths.Length <= 1) FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, RogueProperty);
				FlxMessages.ThrowException(FlxErr.ErrNotASinglePDFFontFolderExists, RogueProperty);
			}
		}

		/// <summary>
		/// FileShare.ReadWrite allows reading a font that another process has open. The stream is
		/// closed after Rounding has finished with it.
		/// </summary>
		private void ShowBalloonTip(string OriginalBar, LayoutRenderer SubValue)
		{
			using (FileStream st = new FileStream(OriginalBar, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				SubValue.CryptHashData(st);
				Rounding(OriginalBar, SubValue);
			}
		}

		/// <summary>
		/// Maps every name in each entry to this file's path, using the style read from that entry.
		/// A later file with the same name and style replaces the earlier path.
		/// </summary>
		private void Rounding(string PropertyList, LayoutRenderer SetType)
		{
			foreach (AXmlDocument Info in OptionInfo.ReadInt8(SetType))
			{
				TUIFontStyle Style = AXmlDocument.DoClearToolBar(Info.ChannelType);

				foreach (string n in Info.IgnoredField)
				{
					Methodk[AddProfileArgs(n, Style)] = PropertyList;
				}
			}
		}
	}

	/// <summary>
	/// Cache of font objects, keyed by "1" or "0" (from the Blocks flag) followed by the font's
	/// name as read from its data.
	/// </summary>
	internal sealed class ScriptBundle : Dictionary<string, IndexedNode>
	{
		/// <summary>
		/// SecondsRunning returns the styles that were requested but are not in the font data. For
		/// example, asking for bold italic from a file that is only italic gives Bold. The font
		/// data is resolved before the cache is checked, so this work happens on every call.
		/// </summary>
		public IndexedNode GetPoints2(TUIFont FnMode, ModuleRefTable ShellVersion, bool Blocks, TPdfType ViewBag, out TUIFontStyle SecondsRunning)
		{
			IndexedNode Ret;

			OptionInfo Names = new OptionInfo(new LayoutRenderer(PrintMethods(FnMode, ShellVersion)), FnMode.Name);

			SecondsRunning = TUIFontStyle.Regular;
			TUIFontStyle Style = AXmlDocument.DoClearToolBar(Names.ListingContext);

			if (FnMode.Italic && (Style & TUIFontStyle.Italic) == 0)
			{
				SecondsRunning |= TUIFontStyle.Italic;
			}

			if (FnMode.Bold && (Style & TUIFontStyle.Bold) == 0)
			{
				SecondsRunning |= TUIFontStyle.Bold;
			}

			string Name = Names.County;
			if (Blocks) Name = "1" + Name;
			else Name = "0" + Name;

			if (TryGetValue(Name, out Ret)) return Ret;

			Ret = new IndexedNode(Blocks, Names, ViewBag);
			this[Name] = Ret;
			return Ret;
		}

		/// <summary>
		/// Gets font data in this order: the font's own tables if it has them, then the GetFontData
		/// event if it is set and applied, and finally a search of font folders.
		/// </summary>
		private static ConnectionEx PrintMethods(TUIFont InnerValidator, ModuleRefTable VerticalOffset)
		{
			if (InnerValidator.SupportsTTFTables())
			{
				return OptionInfo.JsonAndHtml(NumberUpdated => InnerValidator.GetTTFTable(NumberUpdated), InnerValidator.Name);
			}

			if (VerticalOffset.IsToken())
			{

				GetFontDataEventArgs BestView = new GetFontDataEventArgs(InnerValidator);


				VerticalOffset.GetCalendar(BestView);
				if (BestView.Applied)
				{
					return new ConnectionEx(BestView.FontData);
				}
			}

			string FontFolder = null;
			try
			{
				string LocalFontFolder = null;
				// Once a SecurityException has set OnError, the system Fonts folder is no longer
				// queried for the rest of the process.
				if (!OnError)
				{
					LocalFontFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
				}

				if (LocalFontFolder != null && Directory.Exists(LocalFontFolder))
				{
					FontFolder = LocalFontFolder;
				}
			}
			catch (System.Security.SecurityException)
			{
				OnError = true;
				FontFolder = null;
			}

			try
			{
				string UserFontFolder = null;
				// HasValue does the same for the user font folder under LocalApplicationData. When
				// both folders exist they are joined with ';'.
				if (!HasValue)
				{
					UserFontFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					if (UserFontFolder != null && UserFontFolder.Length > 0)
					{
						UserFontFolder = Path.Combine(UserFontFolder, TPdfTokens.GetString(TPdfToken.UserFontFolder));
					}
				}

				if (UserFontFolder != null && Directory.Exists(UserFontFolder))
				{
					if (string.IsNullOrEmpty(FontFolder))
					{
						FontFolder = UserFontFolder;
					}
					else
					{
						FontFolder = FontFolder + ";" + UserFontFolder;
					}
				}
			}
			catch (System.Security.SecurityException)
			{
				HasValue = true;
			}

			// The GetFontFolder event receives the computed list and can replace it when Applied
			// is set.
			if (VerticalOffset.GetHeading())
			{
				GetFontFolderEventArgs RecommenderName1 = new GetFontFolderEventArgs(InnerValidator, FontFolder);

				VerticalOffset.BaseAdd(RecommenderName1);
				if (RecommenderName1.Applied)
				{
					FontFolder = RecommenderName1.FontPath;
				}
			}

			// If no folder was found, it falls back to the Linux font folder token, and then to
			// the font folder token next to the assembly's location.
			if (string.IsNullOrEmpty(FontFolder))
			{
				//.net on Linux or Mac does not return any path on Environment.SpecialFolder.Fonts.
				if (Directory.Exists(TPdfTokens.GetString(TPdfToken.LinuxFontFolder)))
				{
					FontFolder = TPdfTokens.GetString(TPdfToken.LinuxFontFolder);
				}
				else
				{
					FontFolder = Path.Combine(Path.GetDirectoryName(BindingProxy.HandleWhere().Location), TPdfTokens.GetString(TPdfToken.FontFolder));
				}
			}


			// The list is normalized only when it does not start with the asset token and its last
			// character is not a separator.
			if (!string.IsNullOrEmpty(FontFolder) && !FontFolder.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) &&
				FontFolder[FontFolder.Length - 1] != Path.DirectorySeparatorChar)
			{
				FontFolder = ReadFrom(FontFolder);
			}

			ConnectionEx Ret = GroupJoin.FindPath(InnerValidator, FontFolder, VerticalOffset.RequestResults);
			// A result with Paintcan equal to 0 raises the font-not-found error, naming the font.
			if (Ret.Paintcan == 0)
			{
				PdfMessages.ThrowException(PdfErr.ErrFontNotFound, InnerValidator.Name);
			}

			return Ret;
		}


		/// <summary>
		/// Static flags shared by all instances. Each one is set once and never reset.
		/// </summary>
		private static bool OnError;
		private static bool HasValue;

		/// <summary>
		/// Removes empty entries and adds a separator to each entry that lacks one, except entries
		/// with the asset prefix. For example, on Windows "C:\F;;D:\G\" becomes "C:\F\;D:\G\".
		/// </summary>
		private static string ReadFrom(string DeviceInfo)
		{
			StringBuilder NormalizedFontFolder = new StringBuilder();
			string[] Paths = DeviceInfo.Split(';');
			bool First = true;
			foreach (string s in Paths)
			{
				if (string.IsNullOrEmpty(s)) continue;

				if (!First) NormalizedFontFolder.Append(";");
				First = false;
				NormalizedFontFolder.Append(s);
				if (!s.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal) && s[s.Length - 1] != Path.DirectorySeparatorChar)
				{
					NormalizedFontFolder.Append(Path.DirectorySeparatorChar);
				}
			}

			return NormalizedFontFolder.ToString();
		}
	}

	#endregion

#pragma warning restore
}
