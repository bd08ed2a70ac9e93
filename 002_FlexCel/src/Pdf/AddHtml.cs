/*
 * Writes XMP metadata packets for PDF output and rewrites Khmer text cluster by cluster. The XMP
 * helpers are called in sequence: GetAtIndex creates the writer, IsText opens the packet and RDF
 * root, DocInfo opens each description block, the property helpers write values, and CreateBranch
 * hands over the packet trailer bytes. RangeVariable keeps attachment entries keyed by file name
 * and lists those names as sorted UTF-16BE byte strings. For text, MyBehavior scans a string, and
 * when it holds characters in the range BehaviorFor accepts, InputTypeIs splits it into clusters
 * with a state table and rebuilds each cluster into one shared StringBuilder.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Text;
using System.IO;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	#region Uncommon
	internal class AddHtml
	{
		/// <summary>
		/// Namespace URIs used by the XMP helpers; TopicClient is the RDF namespace that IsText and
		/// DocInfo write under the rdf prefix.
		/// </summary>
		public const string TopicClient = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        public const string CurrentMembers = "http://ns.adobe.com/pdf/1.3/";
		public const string BindName = "http://purl.org/dc/elements/1.1/";
		public const string ExternalIpCmd = "http://ns.adobe.com/xap/1.0/";
		public const string Keyslots = "http://ns.adobe.com/xap/1.0/mm/";
		public const string StringField3 = "http://www.aiim.org/pdfa/ns/id/";
		public const string LogicalAnd = "http://ns.adobe.com/xap/1.0/rights/";

		/// <summary>
		/// Formats the date as year-month-day, a literal T, hours, minutes, seconds and the UTC
		/// offset. It uses the invariant culture so that local calendar and digit settings can't
		/// change the text.
		/// </summary>
		public static void TraceWindow(System.Xml.XmlWriter ZOrder, string PrivateData, string OuterSelector, DateTime StreetName)
        {
			ZOrder.WriteElementString(PrivateData, OuterSelector, StreetName.ToString("yyyy-MM-dd\"T\"HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture));
        }

		/// <summary>
		/// Writes a language-alternative property: element SpaceAsPlus in namespace DatabaseSchema,
		/// holding an Alt with one li tagged xml:lang x-default and carrying the text. Null or
		/// empty text writes nothing, so callers can pass optional fields without checking them
		/// first.
		/// </summary>
		public static void GetOrientation(string FauxResultPath, string SpaceAsPlus, System.Xml.XmlWriter FullNames, string IsNestedPublic, string DatabaseSchema)
        {
			if (!string.IsNullOrEmpty(FauxResultPath)) { FullNames.WriteStartElement(SpaceAsPlus, DatabaseSchema); FullNames.WriteStartElement("Alt", IsNestedPublic); FullNames.WriteStartElement("li", IsNestedPublic);
				// The three WriteEndElement calls close li, Alt and the property element, in that
				// order.
				FullNames.WriteAttributeString("xml", "lang", null, "x-default"); FullNames.WriteValue(FauxResultPath); FullNames.WriteEndElement(); FullNames.WriteEndElement(); FullNames.WriteEndElement(); }
        }
        
        /// <summary>
        /// Writes the value as an ordered Seq list with a single item.
        /// </summary>
        public static void AbortSession(string ChannelName, string Values1, System.Xml.XmlWriter ListName, string Int16Property, string AddMethod)
        {
			AtomHeadOfWord("Seq", ChannelName, Values1, ListName, Int16Property, AddMethod);
        }


        /// <summary>
        /// Same as AbortSession, but wraps the single item in an unordered Bag container.
        /// </summary>
        public static void SelectTemplate(string ChunkSize, string IndexBounds, System.Xml.XmlWriter IsSerializable, string JumpOrigins, string NotSerialized)
        {
			AtomHeadOfWord("Bag", ChunkSize, IndexBounds, IsSerializable, JumpOrigins, NotSerialized);
        }

		
		/// <summary>
		/// Shared writer for Seq and Bag. The property element uses LuisServiceIds as its
		/// namespace, while the container and its li use ScrolledWindow. Null or empty values write
		/// nothing, which leaves the enclosing element unchanged.
		/// </summary>
		private static void AtomHeadOfWord(string IsConstrained, string NewStartDate, string EventTypes, System.Xml.XmlWriter TestCollection, string ScrolledWindow,string LuisServiceIds)
		{
			if (!string.IsNullOrEmpty(NewStartDate)) { TestCollection.WriteStartElement(EventTypes,LuisServiceIds);
				TestCollection.WriteStartElement(IsConstrained,ScrolledWindow); TestCollection.WriteStartElement("li", ScrolledWindow); TestCollection.WriteValue(NewStartDate);
				TestCollection.WriteEndElement(); TestCollection.WriteEndElement(); TestCollection.WriteEndElement(); }
		}

        /// <summary>
        /// Passes the UTF-8 bytes of the closing xpacket instruction to GetRuleSet.
        /// </summary>
        public static void CreateBranch(SimpleObjectC ProfileName)
        {
			ProfileName.GetRuleSet(Encoding.UTF8.GetBytes("<?xpacket end=\"w\"?>"));
        }

		/// <summary>
		/// Builds the XML writer over the stream returned by ResetMode. CloseOutput false keeps
		/// that stream open when the writer is closed, so trailer bytes can still follow. The UTF-8
		/// encoder emits no byte-order mark, and no XML declaration is written, because the packet
		/// starts with the xpacket instruction instead.
		/// </summary>
		internal static XmlWriter GetAtIndex(SimpleObjectC Venues)
		{
			XmlWriterSettings IsLFPublisher = new XmlWriterSettings(); IsLFPublisher.CloseOutput = false; IsLFPublisher.Encoding = new UTF8Encoding(false);
			IsLFPublisher.OmitXmlDeclaration = true; IsLFPublisher.NewLineChars = TPdfTokens.NewLine; return XmlWriter.Create(Venues.ResetMode(), IsLFPublisher);
		}

		/// <summary>
		/// Opens the packet with the xpacket begin instruction, then x:xmpmeta and rdf:RDF. Both
		/// elements are left open for the caller to close after the description blocks.
		/// </summary>
		internal static void IsText(XmlWriter IsFaulted) { IsFaulted.WriteProcessingInstruction("xpacket", "begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"");
			IsFaulted.WriteStartElement("x", "xmpmeta", "adobe:ns:meta/"); IsFaulted.WriteStartElement("rdf", "RDF", TopicClient); }

		/// <summary>
		/// Opens an rdf:Description with an empty rdf:about and declares prefix Translate for
		/// namespace TildeToken on it. It returns that namespace so the caller can write properties
		/// in it, and the caller must end the element itself.
		/// </summary>
		internal static string DocInfo(XmlWriter EmittedEvents, string Translate, string TildeToken)
		{
			EmittedEvents.WriteStartElement("rdf", "Description", TopicClient); EmittedEvents.WriteAttributeString("about", TopicClient, ""); EmittedEvents.WriteAttributeString("xmlns", Translate, null, TildeToken); return TildeToken;
		}
        
	}

	#endregion


	/// <summary>
	/// Immutable record of one attachment: its data provider, two strings, a date and the
	/// attachment kind. The constructor maps SourceFilePath to UrlSegment and WriteTimeout to
	/// ExtraMembers.
	/// </summary>
	internal struct Model10
	{
		public readonly TPdfAttachmentDataProviderDelegate NewPosition;

		public Model10(string SourceFilePath, string WriteTimeout,DateTime TargetElement, TPdfAttachmentKind RelevantFormat, TPdfAttachmentDataProviderDelegate IndexValue)
		{
			this.NewPosition = IndexValue; this.UrlSegment = SourceFilePath; this.ExtraMembers = WriteTimeout; this.InputQueue = TargetElement; this.KnownTypes = RelevantFormat;
		}
		public readonly string UrlSegment;
		public readonly DateTime InputQueue;
		public readonly string ExtraMembers;
		public readonly TPdfAttachmentKind KnownTypes;
	}

	internal class RangeVariable
	{
		readonly Dictionary<string, Model10> Actions = new Dictionary<string, Model10>();
        /// <summary>
        /// Encodes each key as a PDF text string, a U+FEFF mark followed by the name in UTF-16
        /// big-endian, pairs it with the name, and sorts the array with DestValue. For the name
        /// a.txt the bytes start FE FF 00 61. The array is sized from the entry count before the
        /// keys are walked.
        /// </summary>
        internal DebuggeeState[] PostEvents()
		{
			DebuggeeState[] ContextId = new DebuggeeState[AssemblyNames]; int Index = 0;
			foreach (string MyChild in Actions.Keys)
			{
				ContextId[Index] = new DebuggeeState(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + MyChild), MyChild); Index++;
			}

			Array.Sort(ContextId, new DestValue()); return ContextId;
		}

        #region Public Methods
        public int AssemblyNames { get { return Actions.Count; } }

		/// <summary>
		/// Throws KeyNotFoundException for an unknown name, as any Dictionary indexer does. Keys
		/// are the bare file names stored by Activated.
		/// </summary>
		public Model10 this[string IsMethodOwned] { get { return Actions[IsMethodOwned]; } }

		internal void Activated(string MyChild, string GeneratedCss, string TrackingNumber, DateTime SimpleVersion, TPdfAttachmentKind WriteCount2, TPdfAttachmentDataProviderDelegate LookupIndex)
		{
			// Path.GetFileName strips the directory, so adding C:\a\x.pdf and then D:\x.pdf keeps
			// only the later entry, under x.pdf.
			Actions[Path.GetFileName(MyChild)] = new Model10(GeneratedCss, TrackingNumber, SimpleVersion, WriteCount2, LookupIndex);
		}

		internal void EvaluateAll()
		{
			Actions.Clear();
		}
        #endregion
    }

    /// <summary>
    /// Splits and rewrites Khmer text clusters; all of its members are static.
    /// </summary>
    internal class InputTypeIs
	{
		#region CharClass

		/// <summary>
		/// Character class for each code unit from U+1780 to U+17DF, indexed by its offset from
		/// U+1780. The table has 96 entries, one for each code unit in that range.
		/// </summary>
		private static readonly CronTrigger[] EventC = {
			CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.DefaultLocale,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,
			CronTrigger.DefaultLocale,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.DefaultLocale,CronTrigger.Steps,CronTrigger.Steps,
			CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.DefaultLocale,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,
			CronTrigger.Steps,CronTrigger.DefaultLocale,CronTrigger.Loadsize,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.DefaultLocale,CronTrigger.DefaultLocale,
			CronTrigger.Steps,CronTrigger.DefaultLocale,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,
			CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,
			CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.Steps,CronTrigger.IsTraceEnabled,CronTrigger.IsTraceEnabled,CronTrigger.IsTraceEnabled,
			CronTrigger.PrepareCount,CronTrigger.PrepareCount,CronTrigger.PrepareCount,CronTrigger.PrepareCount,CronTrigger.Intrinsic,CronTrigger.Intrinsic,CronTrigger.Intrinsic,CronTrigger.CallConvWinapi,
			CronTrigger.NotEnoughQuota,CronTrigger.NotEnoughQuota,CronTrigger.EqualTo,CronTrigger.EqualTo,CronTrigger.EqualTo,CronTrigger.NotEnoughQuota,CronTrigger.NotEnoughQuota,CronTrigger.TypeArguments,
			CronTrigger.EndOfInput,CronTrigger.EndOfInput,CronTrigger.PerTrial,CronTrigger.PerTrial,CronTrigger.TypeArguments,CronTrigger.Int64Null,CronTrigger.TypeArguments,CronTrigger.TypeArguments,
			CronTrigger.TypeArguments,CronTrigger.TypeArguments,CronTrigger.TypeArguments,CronTrigger.JsPersistent,CronTrigger.TypeArguments,CronTrigger.StreamSettings,CronTrigger.StreamSettings,CronTrigger.StreamSettings,
			CronTrigger.StreamSettings,CronTrigger.StreamSettings,CronTrigger.StreamSettings,CronTrigger.StreamSettings,CronTrigger.StreamSettings,CronTrigger.TypeArguments,CronTrigger.StreamSettings,CronTrigger.StreamSettings
		};

		/// <summary>
		/// Two specific code units get classes of their own, and any other code unit outside
		/// U+1780..U+17DF gets StreamSettings. The rest are read from EventC, and the range check
		/// keeps that index within its 96 entries.
		/// </summary>
		private static CronTrigger RegisterAsync(char Nester)
		{			
			if (Nester == 8205) return CronTrigger.ConnectedEntry;
			if (Nester == 8204) return CronTrigger.ClientSpecified;
			if (Nester < 6016 || Nester > 6111) return CronTrigger.StreamSettings;
			return EventC[Nester - 0x1780];
		}

		#endregion


		#region TfPos3
		/// <summary>
		/// Cluster state machine: rows are states, columns are the class codes held in the low 16
		/// bits of a CronTrigger, and each cell is the next state. A value of -1 means the
		/// character can't extend the current cluster. State 0 has no -1, so every cluster takes at
		/// least one character, while state 1 accepts nothing further.
		/// </summary>
		private static readonly sbyte[][] TfPos3 = new sbyte[][] {
			//       C   Co  F   S   R1  R2  V   R   IV  DV  D   
			/*0  S*/    new sbyte[] {1,  2,  2,  2,  1,  1,  1,  6,  1,  1,  1, 2},
			/*1  ST*/   new sbyte[] {-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,-1},
			/*2  CF*/   new sbyte[] {-1, -1, -1, -1,  3,  4,  5,  6, 16, 17,  1,-1},
			/*3  CFr*/  new sbyte[] {-1, -1, -1, -1, -1,  4, -1, -1, 16, -1, -1,-1},
			/*4  ReF*/  new sbyte[] {-1, -1, -1, -1, 15, -1, -1,  6, 16, 17,  1,14},
			/*5  VFr*/  new sbyte[] {-1, -1, -1, -1, -1, -1, -1, -1, 20, -1,  1,-1},
			/*6  ZFr*/  new sbyte[] {-1,  7,  8,  9, -1, -1, -1, -1, -1, -1, -1,-1},
			/*7  ZF1*/  new sbyte[] {-1, -1, -1, -1, 12, 13, -1, 10, 16, 17,  1,14},
			/*8  ZF2*/  new sbyte[] {-1, -1, -1, -1, 12, 13, -1, 10, 16, 17,  1,14},
			/*9  ZF3*/  new sbyte[] {-1, -1, -1, -1, 12, 13, -1, 10, 16, 17,  1,14},
			/*10 Z1r*/  new sbyte[] {-1, 11, 11, 11, -1, -1, -1, -1, -1, -1, -1,-1},
			/*11 Z1C*/  new sbyte[] {-1, -1, -1, -1, 15, -1, -1, -1, 16, 17,  1,14},
			/*12 Z1D*/  new sbyte[] {-1, -1, -1, -1, -1, 13, -1, -1, 16, -1, -1,-1},
			/*13 Z1d*/  new sbyte[] {-1, -1, -1, -1, 15, -1, -1, -1, 16, 17,  1,14},
			/*14 DC */  new sbyte[] {-1, -1, -1, -1, -1, -1, -1, -1, 16, -1, -1,-1},
			/*15 DC'*/  new sbyte[] {-1, -1, -1, -1, -1, -1, -1, -1, 16, -1, -1,-1},
			/*16 D;*/   new sbyte[] {-1, -1, -1, -1, -1, -1, -1, -1, -1, 17,  1,18},
			/*17 Dk*/   new sbyte[] {-1, -1, -1, -1, -1, -1, -1, -1, -1, -1,  1,18},
			/*18 DCr*/  new sbyte[] {-1, -1, -1, -1, -1, -1, -1, 19, -1, -1, -1,-1},
			/*19 DZr*/  new sbyte[] {-1, 1,  -1, 1 , -1, -1, -1, -1, -1, -1, -1,-1},
			/*20 DVr*/  new sbyte[] {-1, -1, -1, -1, -1, -1, -1, -1, -1, -1,  1,-1} };

		/// <summary>
		/// Returns the end index of the cluster that starts at ArrayProperty, scanning no further
		/// than Stacktrace. It starts in state 0 and stops at the first character whose transition
		/// is -1, leaving that character for the next cluster. For example, a first character in
		/// column 7 moves to state 6, a next one in column 1 moves to state 7, and a following
		/// column 0 character gives -1, so the cluster is two long. StartIndex is true when the
		/// first class is positive and has bit 0x1000000 clear.
		/// </summary>
		private static int GetRequestId(string RichStatus, int ArrayProperty, int Stacktrace, out bool StartIndex)
		{
			// TargetOutput and XLastIndex advance together; the first reads characters and the
			// second is the returned end index.
			int TargetOutput = ArrayProperty; int TransitionIndex = 0; int XLastIndex = ArrayProperty; StartIndex = false;
			for (; XLastIndex < Stacktrace; XLastIndex++)
			{
				CronTrigger WordChar = RegisterAsync(RichStatus[TargetOutput]);
				if (XLastIndex == ArrayProperty) StartIndex = WordChar > 0 && ((ulong)WordChar & 0x1000000) == 0;
				// Only the low 16 bits select the column; the higher bits are flags tested in
				// PerformSearch and CreatePing.
				TransitionIndex = TfPos3[TransitionIndex][(int)((uint)WordChar & 0xFFFF)]; if (TransitionIndex < 0) break;
				TargetOutput++;
			}
			return XLastIndex;
		}
		#endregion

		#region Core
		/// <summary>
		/// True for code units U+1780 through U+17DF; MyBehavior uses it to decide whether a string
		/// is rewritten.
		/// </summary>
		public static bool BehaviorFor(char HasAwait)
		{
			if (HasAwait >= 0x1780 && HasAwait <= 0x17df) return true;
			return false;
		}

		/// <summary>
		/// Rewrites one cluster, the range from MemStream of length StringObj in Cursor, and
		/// appends the result to ProgramEnd. Output is first gathered in TestValue, with TailPos
		/// counting the slots filled so far.
		/// </summary>
		private static bool PerformSearch(ref LockException BundleState)
		{
			int TailPos = 0; int StartPos = BundleState.TypeDefinition.MemStream + BundleState.TypeDefinition.StringObj; ushort[] TestValue = new ushort[16];
			// Clusters longer than 13 characters are rejected with an exception before the 16-slot
			// buffers are filled.
			byte[] IsValue = new byte[16]; if (BundleState.TypeDefinition.StringObj > 13) throw new Exception("Invalid length in Khmer text");
			int IndexToFind = -1; int UpdatesLocationCount = BundleState.TypeDefinition.MemStream; for (; UpdatesLocationCount < StartPos; UpdatesLocationCount++)
			{
				CronTrigger UpdatesLocationLink = RegisterAsync(BundleState.Cursor[UpdatesLocationCount]);
				// The break ends the first pass, so at most one LocalLaunch or SleepTime character
				// is handled here. Pair detection also stops at that point.
				if ((UpdatesLocationLink & CronTrigger.LocalLaunch) != CronTrigger.StreamSettings) { TestValue[TailPos] = 0x17c1; IsValue[TailPos] = 2; TailPos++; break; }
				if ((UpdatesLocationLink & CronTrigger.SleepTime) != CronTrigger.StreamSettings) { TestValue[TailPos] = BundleState.Cursor[UpdatesLocationCount]; IsValue[TailPos] = 2; TailPos++; break; }
				// Remembers the last InOrderExecution character whose follower has ItemCountNull
				// bits equal to 2; that pair is replaced by two fixed code units.
				if ((UpdatesLocationLink & CronTrigger.InOrderExecution) != CronTrigger.StreamSettings && (UpdatesLocationCount + 1 < StartPos) &&
					(RegisterAsync(BundleState.Cursor[UpdatesLocationCount + 1]) & CronTrigger.ItemCountNull) == (CronTrigger)0x0002) IndexToFind = UpdatesLocationCount;
			}
			if (IndexToFind > -1) { TestValue[TailPos] = 0x17d2; IsValue[TailPos] = (byte)2; TailPos++; TestValue[TailPos] = 6042; IsValue[TailPos] = 2; TailPos++; }
			// A fixed code unit is added when the cluster's first character carries StreamOfData
			// bits.
			if ((RegisterAsync(BundleState.Cursor[BundleState.TypeDefinition.MemStream]) & CronTrigger.StreamOfData) != CronTrigger.StreamSettings)
			{
				ushort InputStream = 9676; TestValue[TailPos] = InputStream; TailPos++;
			}
			UpdatesLocationCount = BundleState.TypeDefinition.MemStream; for (; UpdatesLocationCount < StartPos; UpdatesLocationCount++)
			{
				char IfTarget = BundleState.Cursor[UpdatesLocationCount]; CronTrigger IfTrace = RegisterAsync(IfTarget);
				// SleepTime characters were already copied in the first pass, so they are skipped
				// here and appear only once.
				if ((IfTrace & CronTrigger.SleepTime) != CronTrigger.StreamSettings) continue;
				// The remembered pair was replaced earlier. This extra increment, together with
				// the loop's own, skips both of its characters.
				if (UpdatesLocationCount == IndexToFind) { UpdatesLocationCount++; continue; }
				// Characters whose ConnectedLaunch bits match one of the three values are copied
				// with their own weight; all others go to CreatePing.
				switch ((ulong)(IfTrace & CronTrigger.ConnectedLaunch))
				{
					case 0x10000: TestValue[TailPos] = IfTarget; IsValue[TailPos] = 4; TailPos++; continue;
					case 0x20000: TestValue[TailPos] = IfTarget; IsValue[TailPos] = 1; TailPos++; continue;
					case 0x40000: TestValue[TailPos] = IfTarget; IsValue[TailPos] = 8; TailPos++; continue;
				}
				CreatePing(BundleState, ref TailPos, StartPos, TestValue, IsValue, 4, 8, ref UpdatesLocationCount, IfTarget, IfTrace);
			}
			// Copies the filled slots into ProgramEnd, the only place this method writes output.
			// The method returns true whenever it does not throw.
			UpdatesLocationCount = 0; for (; UpdatesLocationCount < TailPos; UpdatesLocationCount++) BundleState.ProgramEnd.Append((char)TestValue[UpdatesLocationCount]); return true;
		}

		/// <summary>
		/// Copies one character, and in some cases its follower, into the slot arrays at
		/// TheTextBox. It advances TheTextBox, and also UploadScript when it consumes the follower.
		/// An InOrderExecution character with a follower is copied together with it; both get
		/// weight IsPointer when the follower's ItemCountNull bits equal Closebrakes, and
		/// RegisterUrl otherwise. An Opcode4 character gets weight RegisterUrl when a StillRunning
		/// character or a fixed pair of code units appears right after it or three places on. Any
		/// other character is copied with no weight set.
		/// </summary>
		private static void CreatePing(LockException TriggerFlags, ref int TheTextBox, int ConverterType, ushort[] IsWriteable, byte[] Libexec, byte IsPointer, byte RegisterUrl, ref int UploadScript, char Frontbrakes, CronTrigger PreRequest)
		{ if ((PreRequest & CronTrigger.InOrderExecution) != CronTrigger.StreamSettings && UploadScript + 1 < ConverterType)
			{ byte YRawColData = (RegisterAsync(TriggerFlags.Cursor[UploadScript + 1]) & CronTrigger.ItemCountNull) == CronTrigger.Closebrakes ? IsPointer : RegisterUrl; IsWriteable[TheTextBox] = Frontbrakes;
				Libexec[TheTextBox] = YRawColData; TheTextBox++; UploadScript++; IsWriteable[TheTextBox] = TriggerFlags.Cursor[UploadScript]; Libexec[TheTextBox] = YRawColData; TheTextBox++; return; }
			if ((PreRequest & CronTrigger.Opcode4) != CronTrigger.StreamSettings && UploadScript + 1 < ConverterType)
			{ if ((RegisterAsync(TriggerFlags.Cursor[UploadScript + 1]) & CronTrigger.StillRunning) != CronTrigger.StreamSettings) { IsWriteable[TheTextBox] = Frontbrakes; Libexec[TheTextBox] = RegisterUrl; TheTextBox++; return; }
				else { if (UploadScript + 2 < ConverterType && TriggerFlags.Cursor[UploadScript + 1] == 6070 && TriggerFlags.Cursor[UploadScript + 2] == 6086) { IsWriteable[TheTextBox] = Frontbrakes; Libexec[TheTextBox] = RegisterUrl; TheTextBox++; return; }
					else if (UploadScript + 3 < ConverterType && (RegisterAsync(TriggerFlags.Cursor[UploadScript + 3]) & CronTrigger.StillRunning) != CronTrigger.StreamSettings) { IsWriteable[TheTextBox] = Frontbrakes; Libexec[TheTextBox] = RegisterUrl; TheTextBox++; return; }
					else if (UploadScript + 4 < ConverterType && TriggerFlags.Cursor[UploadScript + 3] == 6070 && TriggerFlags.Cursor[UploadScript + 4] == 6086) { IsWriteable[TheTextBox] = Frontbrakes; Libexec[TheTextBox] = RegisterUrl; TheTextBox++; return; }
				}
			} IsWriteable[TheTextBox] = Frontbrakes; TheTextBox++; }

		/// <summary>
		/// Splits the whole range of Cursor into clusters with GetRequestId and rewrites each one
		/// with PerformSearch. TelemetryContext refers to the same object as GlobalLock, so setting
		/// its range moves the window that PerformSearch reads. Each cluster is at least one
		/// character long, so State always advances and the loop ends.
		/// </summary>
		private static bool GoToDefinition(LockException GlobalLock)
		{
			LockException TelemetryContext = GlobalLock; int State = GlobalLock.TypeDefinition.MemStream; int Finish = State + GlobalLock.TypeDefinition.StringObj;
			for (; State < Finish;)
			{
				bool MatchPos;
				int ReplayManager = GetRequestId(GlobalLock.Cursor, State, Finish, out MatchPos); TelemetryContext.TypeDefinition.MemStream = State; TelemetryContext.TypeDefinition.StringObj = ReplayManager - State;
				if (!PerformSearch(ref TelemetryContext)) return false; else State = ReplayManager;
			} return true;
		}

		/// <summary>
		/// Returns the rewritten text together with the two CookieParser arrays. If GoToDefinition
		/// reports failure, it returns the input unchanged with both arrays null. The output
		/// builder is presized to the input length and grows when inserted code units make the
		/// result longer.
		/// </summary>
		internal static string GetAccessor(string Canvas, out CookieParser[] NavPage2, out CookieParser[] FieldsToSend)
		{
			NavPage2 = null; FieldsToSend = null; LockException CompletionId = new LockException(Canvas, new StringBuilder(Canvas.Length)); CompletionId.TypeDefinition.StringObj = Canvas.Length;
			if (!GoToDefinition(CompletionId)) return Canvas; FieldsToSend = GetLog(); NavPage2 = AddAssignment(); return CompletionId.ProgramEnd.ToString();
		}

		/// <summary>
		/// Builds a new 16-element array on every call; GetAccessor assigns it to FieldsToSend.
		/// </summary>
		static CookieParser[] GetLog()
		{
			return new CookieParser[] { CookieParser.IlKeywords, CookieParser.SeeOther, CookieParser.FdPrivate, CookieParser.XmlEndInlineVB, CookieParser.UsedBytes,
				CookieParser.BookRestaurant,CookieParser.RepoPublic, CookieParser.VerBuild, CookieParser.Int32N, CookieParser.AvailablePorts, CookieParser.OriginalValue,
				CookieParser.PendingWrites, CookieParser.HZZTerms, CookieParser.ObjectName, CookieParser.SnSectionHdr, CookieParser.EventsRateName}; }

		/// <summary>
		/// Builds a new 7-element array on every call; GetAccessor assigns it to NavPage2.
		/// </summary>
		static CookieParser[] AddAssignment()
		{ return new CookieParser[] { CookieParser.MemberFinder, CookieParser.Variables, CookieParser.Serializers, CookieParser.Wheres, CookieParser.ParentItem, CookieParser.PullRequest, CookieParser.Outgoing }; }
		#endregion
    }

	#region LockException
	/// <summary>
	/// Working state for one rewrite: the source text, the current cluster range (MemStream start,
	/// StringObj length) and the output builder shared by all clusters.
	/// </summary>
	internal class LockException
	{
		public string Cursor; internal SQLite3 TypeDefinition; internal StringBuilder ProgramEnd;

		public LockException(string DummyDataTable, StringBuilder TokenValidator)
		{ this.Cursor = DummyDataTable; this.ProgramEnd = TokenValidator; }
	}
	#endregion

	#region SimpleSegment
	/// <summary>
	/// Pairs a ushort with an ActivityEx; the int constructor builds the ActivityEx from that int.
	/// </summary>
	internal struct SimpleSegment
	{
		public ushort ReqArity; public ActivityEx InequalityRole;

		public SimpleSegment(ushort ParameterName, int CallConcierge)
		{ this.ReqArity = ParameterName; this.InequalityRole = new ActivityEx(CallConcierge); }

		public SimpleSegment(ushort CurrentPage, ActivityEx CurrentTokens)
		{ this.ReqArity = CurrentPage; this.InequalityRole = CurrentTokens; }		
	}
	#endregion

	/// <summary>
	/// Holds a string and its scan result. The rewrite runs once, in the constructor, so
	/// ExecuteImpl and both arrays are ready as soon as the value is created.
	/// </summary>
	internal struct MyBehavior
	{
		#region Variables
		public readonly string StatusUtil;
		public string ExecuteImpl;
		
		public CookieParser[] Preprompting;
		public CookieParser[] MetricsName;
		public NotAService NodeStatus;
		#endregion

		public MyBehavior(string SeatInfoId)
		{
			this.StatusUtil = SeatInfoId;
			this.NodeStatus = EndRemoval(SeatInfoId);
			// Only strings containing a character accepted by BehaviorFor are rewritten; all
			// others keep the original text and get null arrays.
			if ((NodeStatus & NotAService.MaxAgeToken) != 0) ExecuteImpl = InputTypeIs.GetAccessor(SeatInfoId, out Preprompting, out MetricsName);
			else {ExecuteImpl = StatusUtil; Preprompting = null; MetricsName = null; }
		}


		/// <summary>
		/// True when at least one character fails FakePolicy2.ProcessOrder.
		/// </summary>
		public bool NameSuffix
		{ get { return (NodeStatus & NotAService.BannerStyle) != 0; } }

		public bool Numerator { get { return (NodeStatus & NotAService.MaxAgeToken) != 0; } }		

		/// <summary>
		/// Starts from String1 and ORs in flags for each character, stopping early once the flags
		/// equal YieldBlock. An empty string returns String1.
		/// </summary>
		private static NotAService EndRemoval(string ReturnLabel)
		{
			NotAService SuppressRole = NotAService.String1;
			for (int IsType = 0; IsType < ReturnLabel.Length; IsType++) { if (!FakePolicy2.ProcessOrder(ReturnLabel[IsType])) SuppressRole |= NotAService.BannerStyle;
				if (InputTypeIs.BehaviorFor(ReturnLabel[IsType])) SuppressRole |= NotAService.MaxAgeToken; if (SuppressRole == NotAService.YieldBlock) return SuppressRole; } return SuppressRole;
		}
	}
}
