/*
 * Writes the parts of an Open XML spreadsheet package. It names and numbers parts, creates each
 * one through the package wrapper held in Diagnostic, and streams its XML through one XmlWriter
 * that is replaced when the next part starts. WordBoundary4 and MarkFoldEnd close the current
 * writer before creating a part, and binary parts queued with GetEnvVarName are written just
 * before WordBoundary4 opens the next part, or on Dispose. Element helpers keep a stack in
 * FOrdinal, so an element can be deferred and is emitted only once content is written inside it.
 * Attribute and text helpers escape values in the _xHHHH_ form, several of them skip values equal
 * to a default, and relationship targets are stored relative to their source part.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	
	internal sealed class PullOperation: TextAnchorTree, IDisposable
	{
		#region Members
		/// <summary>
		/// Prefix for relationship ids; ParseCode and ArrayString append a number to it, so with
		/// "rId" the id for 3 is "rId3".
		/// </summary>
		internal string SelfId;
		/// <summary>
		/// Names of every part created so far; SetupPut rejects a repeat and Trivial picks an
		/// unused variant.
		/// </summary>
		HashSet<string> InternalSet = new HashSet<string>();
		/// <summary>
		/// Writer for the part being written; replaced by QueryFormatter and PrintMethod, and
		/// closed before a new part is created.
		/// </summary>
		XmlWriter IdStrategy = null;
		Sentinel Diagnostic = null;
		/// <summary>
		/// Part most recently opened by WordBoundary4; its RotateCW path is the source for
		/// relationships and for FirstExtent. MarkFoldEnd sets it back to null.
		/// </summary>
		MethodImpl ComparisonMask = null;
		/// <summary>
		/// Stack of elements pushed by Dequeue. A non-null entry is an element still waiting to be
		/// written; once written its slot becomes null, which ReOpenDb reads as needing a closing
		/// tag.
		/// </summary>
		List<AsyncSemaphore> FOrdinal = null;
		/// <summary>
		/// Binary parts queued by GetEnvVarName, held until BatchInsertAPM writes them.
		/// </summary>
		List<MultiIndexBase> SubTypes = null;
		/// <summary>
		/// For each base path, the next number GetBaseMembers will hand out.
		/// </summary>
		Dictionary<string, int> Messaging = null;
		/// <summary>
		/// Namespace prefix used by the element helpers that take no explicit prefix.
		/// </summary>
		internal string Unnecessary = null;
		/// <summary>
		/// Used by QueryFormatter; CloseOutput is false, so closing the writer does not close the
		/// part stream beneath it.
		/// </summary>
		XmlWriterSettings ElementStart = null;

		#endregion

		#region Constructors
		/// <summary>
		/// With a null stream Diagnostic stays null; PrintMethod with a caller's stream and the
		/// element helpers do not touch it, while part and relationship methods call into it.
		/// </summary>
		public PullOperation(Stream CorArrayValue, bool HttpSource, bool CurrentPalette, CV_prop AddAnnotations): base(AddAnnotations)
		{
			if (CorArrayValue != null)
			{
				// A stream without read access is reported as an error before it is wrapped.
				if (!CorArrayValue.CanRead) WebApiConfig.BatchImpl(XlsErr.ErrStreamNeedsReadAccess);
				Diagnostic = new Sentinel(CorArrayValue);
			}
			Messaging = new Dictionary<string, int>();
			FOrdinal = new List<AsyncSemaphore>();
			SubTypes = new List<MultiIndexBase>();
			ElementStart = new XmlWriterSettings();
			ElementStart.CloseOutput = false;
			if (CurrentPalette) SelfId = "rId"; else SelfId = "flId";
		}
		#endregion

		#region Methods

		/// <summary>
		/// Describes the next part for a sheet of the given type: a numbered path from
		/// GetBaseMembers, its content type, its relationship type and its root element name. Each
		/// call consumes a number, so the first two worksheets get /xl/worksheets/sheet1.xml and
		/// sheet2.xml. Macro sheets use a separate intlsheet path, with its own counter, when
		/// IsAggregate is set.
		/// </summary>
		internal AssemblyEx SetSpherical(TSheetType EventLog, bool IsAggregate)
		{
			switch (EventLog)
			{
				case TSheetType.Worksheet:
					return new AssemblyEx(GetBaseMembers("/xl/worksheets/sheet"), 
						"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml",
						Nodes.RESERVERD, "worksheet");

				case TSheetType.Chart:
					return new AssemblyEx(GetBaseMembers("/xl/chartsheets/sheet"),
						"application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml",
						Nodes.ClusterDnsJson, "chartsheet");

				case TSheetType.Dialog:
					return new AssemblyEx(GetBaseMembers("/xl/dialogsheets/sheet"),
						"application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml",
						Nodes.MinRadix, "dialogsheet");

				case TSheetType.Macro:
					if (IsAggregate)
					{
						return new AssemblyEx(GetBaseMembers("/xl/macrosheets/intlsheet"),
							"application/vnd.ms-excel.intlmacrosheet+xml",
							"http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet", "macrosheet");
					}
					else
					{
						return new AssemblyEx(GetBaseMembers("/xl/macrosheets/sheet"),
						"application/vnd.ms-excel.macrosheet+xml",
						"http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet", "macrosheet");
					}

				case TSheetType.Other:
				// Other and unknown types raise an internal error; the return statement is there
				// only for the compiler.
				default:                    
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
			}
		}
		/// <summary>
		/// Returns the base path plus the next free number for it. The dictionary holds the number
		/// to hand out next: the first call for a path returns 1 and stores 2, the next call
		/// returns 2 and stores 3.
		/// </summary>
		private string GetBaseMembers(string HasFixedSize)
		{
			int IsNLogPresent;
			if (Messaging.TryGetValue(HasFixedSize, out IsNLogPresent))
			{
				Messaging[HasFixedSize]++;
			}
			else
			{
				IsNLogPresent = 1;
				Messaging[HasFixedSize] = 1 + 1;
			}
			return TestQRTZNET152(HasFixedSize, IsNLogPresent);
		}

		/// <summary>
		/// Joins base, number and ".xml", so "/xl/worksheets/sheet" and 4 give
		/// "/xl/worksheets/sheet4.xml"; invariant digits keep the current culture out of part
		/// names.
		/// </summary>
		internal static string TestQRTZNET152(string HasStackTrace, int IsNLogPresent)
		{
			return HasStackTrace + IsNLogPresent.ToString(CultureInfo.InvariantCulture) + ".xml";
		}

        /// <summary>
        /// Creates a new part through WordBoundary4 and points the shared writer at its stream.
        /// </summary>
        internal void QueryFormatter(string Wanted, string SelectedItem)
        {
            Stream AnteNames = WordBoundary4(Wanted, SelectedItem);
            IdStrategy = XmlWriter.Create(AnteNames, ElementStart);
        }

        /// <summary>
        /// Writes XML to a stream supplied by the caller rather than to a package part, with no XML
        /// declaration and the given encoding; the stream is left open when the writer closes.
        /// </summary>
        internal void PrintMethod(Stream PreRequest, Encoding CurrentRuleSet)
		{
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
			xmlWriterSettings.OmitXmlDeclaration = true;
			xmlWriterSettings.CloseOutput = false;
			xmlWriterSettings.Encoding = CurrentRuleSet;
			IdStrategy = XmlWriter.Create(PreRequest, xmlWriterSettings);
		}

		/// <summary>
		/// Creates a part and returns its stream. The order matters: the previous writer is closed
		/// first, queued binary parts are flushed while no XML part is current, and the name is
		/// registered so a duplicate raises an internal error before the package is touched.
		/// </summary>
		internal Stream WordBoundary4(string IsDebugging, string IsEverAssigned)
		{
			if (IdStrategy != null)
			{
                IdStrategy.Close();
				IdStrategy = null;
			}
			BatchInsertAPM();

			SetupPut(IsDebugging);
			ComparisonMask = Diagnostic.AddMessage(IsDebugging, IsEverAssigned);
			return ComparisonMask.GetDirectory();
		}

		/// <summary>
		/// Registers a part name; registering the same name twice raises an internal error.
		/// </summary>
		private void SetupPut(string MasterStatus)
		{
			if (InternalSet.Contains(MasterStatus)) FlxMessages.ThrowException(FlxErr.ErrInternal);
			InternalSet.Add(MasterStatus);
		}

	    /// <summary>
	    /// Returns the name unchanged if it is unused; otherwise raises the number before the
	    /// extension until no registered name matches. If "/xl/media/image1.png" is taken, prefix
	    /// "/xl/media/image", number 1 and extension ".png" give "/xl/media/image2.png". The result
	    /// is not registered here; WordBoundary4 registers it when the part is created.
	    /// </summary>
	    private string Trivial(string CacheManager)
		{
			if(!InternalSet.Contains(CacheManager)) return CacheManager;

			string BaseType = CacheManager;

			int Sentinel = BaseType.LastIndexOf('.');
			// A name without a dot has no extension, so the number is read from the end of the
			// string.
			if (Sentinel < 0) Sentinel = BaseType.Length;

			string HttpFactory = Sentinel < BaseType.Length? BaseType.Substring(Sentinel): "";

			int BatchFolder;
			// Scans back over at most five digits, leaving earlier digits in the prefix:
			// "file1234567.xml" keeps "file12" and counts on from 34567.
			for (BatchFolder = Sentinel-1; BatchFolder >= 0 && BaseType[BatchFolder] >= '0' && BaseType[BatchFolder] <= '9' && Sentinel - BatchFolder < 6; BatchFolder--) ; //find the number of digits.

			string UserMetadataAdapter = BaseType.Substring(0, BatchFolder + 1);
			int MaxRow = 0;
			// With no digits MaxRow stays 0 and the first candidate gets 1, so "data.bin" becomes
			// "data1.bin".
			if (BatchFolder + 1 < Sentinel) MaxRow = int.Parse(BaseType.Substring(BatchFolder + 1, Sentinel - (BatchFolder + 1)), NumberStyles.Integer);

			do
			{
				// Before the counter can overflow, an "a" goes in front of the extension and
				// counting restarts from 1, opening a fresh set of names.
				if (MaxRow > 1073741823) //Enough to insert 3 zeros at the end.
				{
					HttpFactory = "a" + HttpFactory; MaxRow = 0;
				}
				MaxRow++;
				BaseType = UserMetadataAdapter + MaxRow.ToString(CultureInfo.InvariantCulture) + HttpFactory;
			}
			while (InternalSet.Contains(BaseType));
			return BaseType;
			
		}

		/// <summary>
		/// Writes each binary part queued by GetEnvVarName through ClearBundles, then empties the
		/// queue. WordBoundary4 and Dispose call it, so queued data is written before the next part
		/// opens there.
		/// </summary>
		private void BatchInsertAPM()
		{
			//insert deferred drawings on the last sheet.
			foreach (MultiIndexBase FunctorTest in SubTypes)
			{
				string IsMacro = FunctorTest.MaxMsgTypeId;
				ClearBundles(IsMacro, FunctorTest.DocumentsList, FunctorTest.ProjectImports);
			}
			SubTypes.Clear();
		}

		/// <summary>
		/// This version of WriteImage should not allocate memory, as everything is pushed into the containing streams.
		/// </summary>
		internal void ClearBundles(string CallCount, string LivePreview, byte[] CapturedScopes)
		{
			// Writes the whole array, starting at offset zero.
			MarkFoldEnd(CallCount, LivePreview, CapturedScopes, 0);
		}

		/// <summary>
		/// This Method should be only used by files that are small enough to keep in RAM.
		/// </summary>
		internal void GetEnvVarName(string ExceptionText, string IsMacro, byte[] String3)
		{
			// Only queues the name, content type and bytes; BatchInsertAPM creates the part later.
			SubTypes.Add(new MultiIndexBase(ExceptionText, IsMacro, String3));
		}

		/// <summary>
		/// Creates a binary part in one step: closes the current writer, clears the current part,
		/// registers the name and copies bytes from RemoteUrl to the end of the array, so offset 4
		/// on a 10-byte array writes 6 bytes. A null array leaves the part empty, and the part
		/// stream is disposed when the copy ends.
		/// </summary>
		internal void MarkFoldEnd(string Slider, string ExtentCount, byte[] IsFreeOfCharge, int RemoteUrl)
		{
			if (IdStrategy != null)
			{
                IdStrategy.Close();
				IdStrategy = null;
			}
			// Relationships that need a current part have no source after this until WordBoundary4
			// opens another part.
			ComparisonMask = null;
			SetupPut(Slider);
			using (Stream RequiredKeys = Diagnostic.AddMessage(Slider, ExtentCount).GetDirectory())
			{
				if (IsFreeOfCharge != null) RequiredKeys.Write(IsFreeOfCharge, RemoteUrl, IsFreeOfCharge.Length - RemoteUrl);
			}
		}

		/// <summary>
		/// Adds a relationship whose id is SelfId plus the given number.
		/// </summary>
		internal void CreateManifest(string CommandText, string UseExplict, int ExternAlias)
		{
			CreateWindow(CommandText, UseExplict, ParseCode(ExternAlias));
		}

		public string ParseCode(int RenderContext)
		{
			return SelfId + RenderContext.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Registers a relationship that points at the current part, from TenantName or from the
		/// package root when TenantName is null, with the target stored relative to the source. For
		/// source "/xl/workbook.xml" and current part "/xl/worksheets/sheet1.xml" the stored target
		/// is "worksheets/sheet1.xml".
		/// </summary>
		internal void CreateWindow(string TenantName, string TokenIssuer, string NotIncluded)
        {
			string AjaxResult;
			if(TenantName == null )
			{
				AjaxResult = 
					AjaxRequest(String.Empty, ComparisonMask.RotateCW);
				Diagnostic.VisualMode3("", AjaxResult.ToString(), JsonBuffer.ILOnly, TokenIssuer, NotIncluded);
			}
			else
			{
				AjaxResult = AjaxRequest(TenantName, ComparisonMask.RotateCW);
				Diagnostic.VisualMode3(TenantName, AjaxResult, JsonBuffer.ILOnly, TokenIssuer, NotIncluded);
			}
        }


		/// <summary>
		/// Relationship from the current part to LineContent, of type ButtonToolTip.
		/// </summary>
		internal void AsInt32(string LineContent, JsonBuffer ButtonToolTip, string IsNegative, string  Succeeded)
		{
			Diagnostic.VisualMode3(FirstExtent, LineContent, ButtonToolTip, IsNegative, Succeeded);
		}

		/// <summary>
		/// Relationship with an explicit source part, for a source that is not the open part.
		/// </summary>
		internal void GetSystemDir(string LastAccessDate, string MainWindowBusy, JsonBuffer WTimeout, string InnerSelector, string Selectors)
		{
			Diagnostic.VisualMode3(LastAccessDate, MainWindowBusy, WTimeout, InnerSelector, Selectors);
		}

    #endregion
		#region Properties

		/// <summary>
		/// Requires a part opened through WordBoundary4 and not since cleared by MarkFoldEnd.
		/// </summary>
		internal string FirstExtent
		{
			get
			{
				return ComparisonMask.RotateCW;
			}
		}

		/// <summary>
		/// Needs a writer created by QueryFormatter or PrintMethod.
		/// </summary>
		public  Encoding IsStartTag
		{
			get
			{
				return IdStrategy.Settings.Encoding;
			}
		}
		#endregion

		#region Private

		private static string AjaxRequest(string LastResult, string Subject)
		{
			Uri BaseUri = new Uri("http://root" + LastResult);
			Uri TargetUri = new Uri("http://root" + Subject);

			return BaseUri.MakeRelativeUri(TargetUri).ToString();
		}

		static private string MediaBubbling5(string Counter2, bool UseProperties, out bool Attendee)
		{
			Attendee = false;
			if (string.IsNullOrEmpty(Counter2)) return Counter2;

			StringBuilder Timeouts = null;
			int LastPos = 0;

			// True while the previous character was whitespace; it starts true so that leading
			// whitespace counts.
			bool IntentDoc = true;
			for (int Pos = 0; Pos < Counter2.Length; Pos++)
			{
				if (Counter2[Pos] > '\uFFFD' || Counter2[Pos] <= ' ')	//Escape
				{
					// Space and tab, and newline when UseProperties is false, are copied
					// unchanged. Whitespace at the start or right after other whitespace sets
					// Attendee, so " a" and "a  b" are both flagged.
					if (Counter2[Pos] == ' ' || Counter2[Pos] == '\t' || (!UseProperties && Counter2[Pos] == '\n'))
					{
						if (IntentDoc) Attendee = true;
						IntentDoc = true;
							continue;
					}
					IntentDoc = false;
				}
				else
				{
					IntentDoc = false;
					// An underscore needs escaping only when followed by x, four hex digits and
					// another underscore; other characters in this branch are copied as they are.
					if (Counter2[Pos] == '_' && Pos + 6 < Counter2.Length && Counter2[Pos + 1] == 'x' && Counter2[Pos + 6] == '_')
					{
						bool IndicesFrom12 = true;
						for (int BashProfile = Pos + 2; BashProfile < Pos + 6; BashProfile++)
						{
							if (Counter2[BashProfile] >= '0' && Counter2[BashProfile] <= '9') { }
							else if (Counter2[BashProfile] >= 'a' && Counter2[BashProfile] <= 'f') { }
							else if (Counter2[BashProfile] >= 'A' && Counter2[BashProfile] <= 'F') { }
							else
							{
								IndicesFrom12 = false;
								break;
							}
						}
						if (!IndicesFrom12) continue;
					}
					else continue;
				}

				// The builder is created lazily, so a string that needs no escaping allocates
				// nothing.
				if (Timeouts == null) Timeouts = new StringBuilder(Counter2.Length+30);

				Timeouts.Append(Counter2, LastPos, Pos - LastPos);
				switch (Counter2[Pos])
				{
					case '\t':
						Timeouts.Append("\t");
						break;
					// Reached only when UseProperties is true: the newline is copied literally,
					// but it does not count as whitespace for Attendee.
					case '\n':
						Timeouts.Append("\n");
						break;
					default:
						Timeouts.Append("_x");
						Timeouts.Append(((int)Counter2[Pos]).ToString("X4", CultureInfo.InvariantCulture));
						Timeouts.Append("_");
						break;
				}
				
				LastPos = Pos + 1;
			}
			// Trailing whitespace, as in "a ", also needs preserving.
			if (IntentDoc) Attendee = true;

			if (Timeouts == null) return Counter2;
			Timeouts.Append(Counter2, LastPos, Counter2.Length - LastPos);

			return Timeouts.ToString();
		}
		#endregion


		#region Emit Code

		/// <summary>
		/// Adds xml:space="preserve" to the element currently open on the writer.
		/// </summary>
		private void AddBaseTypes()
		{
			IdStrategy.WriteAttributeString("xml", "space", null, "preserve");
		}

		
		/// <summary>
		/// Starts a standalone document whose root element is in the main namespace, optionally
		/// declaring the r prefix for relationship attributes.
		/// </summary>
		internal void GetEventProps(string OpenImpl, bool UnixEpoch)
		{
			IdStrategy.WriteStartDocument(true);
			IdStrategy.WriteStartElement(OpenImpl, Nodes.CompactKey);
			if (UnixEpoch) IdStrategy.WriteAttributeString("xmlns", "r", null, Nodes.Creating);
		}

		internal void ObjectEvents(string NewToken, string TimedOut, string RequestedSeats)
		{
			IdStrategy.WriteStartDocument(true);
			IdStrategy.WriteStartElement(TimedOut, NewToken, RequestedSeats);
		}

		/// <summary>
		/// Closes the root element and the document begun by GetEventProps or ObjectEvents.
		/// </summary>
		internal void Rename()
		{
            IdStrategy.WriteEndElement();
            IdStrategy.WriteEndDocument();
		}

		/// <summary>
		/// Pushes a deferred element in the default prefix; it appears only if content is later
		/// written inside it.
		/// </summary>
		internal void GetJobBuilder(string Values1)
		{
			MemberLookup(Values1, true);
		}

		/// <summary>
		/// MaxLines true defers the element; false writes it and every pending ancestor at once.
		/// </summary>
		internal void MemberLookup(string HttpForbidden, bool MaxLines)
		{
			SetCausedBy(HttpForbidden, Unnecessary, MaxLines);
		}

		internal void SetCausedBy(string BestFriend, string ReceiveCalls, bool TabCount)
		{
			Dequeue(BestFriend, ReceiveCalls, TabCount, null);
		}

		/// <summary>
		/// Pushes an element onto FOrdinal. When MatchCase is false every pending element,
		/// outermost first, is written now; otherwise the element waits until EditableRoot sees
		/// content being added. A deferred element that never gets content is dropped by ReOpenDb
		/// without output.
		/// </summary>
		internal void Dequeue(string PostComments, string IsNonUserCode, bool MatchCase, string ExtentWidth)
		{
			FOrdinal.Add(new AsyncSemaphore(PostComments, IsNonUserCode, ExtentWidth));
			if (!MatchCase) ConfigureHttp();
		}

		/// <summary>
		/// Writes pending elements from the bottom of the stack up, so parents open before
		/// children, and nulls each slot once written; a prefix or namespace selects the qualified
		/// overload.
		/// </summary>
		private void ConfigureHttp()
		{
			for (int WindowString = 0; WindowString < FOrdinal.Count; WindowString++)
				if (FOrdinal[WindowString] != null)
				{
					if (FOrdinal[WindowString].TablePrefix != null || FOrdinal[WindowString].BatchSize != null)
						IdStrategy.WriteStartElement(FOrdinal[WindowString].TablePrefix, FOrdinal[WindowString].TestPass, FOrdinal[WindowString].BatchSize);
					else
						IdStrategy.WriteStartElement(FOrdinal[WindowString].TestPass);
					FOrdinal[WindowString] = null;
				}
		}

		/// <summary>
		/// Pops the innermost element. Only a null slot was actually written, so only then is an
		/// end tag emitted; GetJobBuilder followed straight by ReOpenDb therefore writes nothing.
		/// </summary>
		internal void ReOpenDb()
		{
			AsyncSemaphore Reorder = FOrdinal[FOrdinal.Count-1];
			FOrdinal.RemoveAt(FOrdinal.Count - 1);
			if (Reorder == null) IdStrategy.WriteEndElement();
		}

		/// <summary>
		/// Called before any content is written, so pending ancestors are emitted just in time; it
		/// does nothing when the stack is empty or its top is already written.
		/// </summary>
		private void EditableRoot()
		{
			if (FOrdinal.Count == 0 || FOrdinal[FOrdinal.Count - 1] == null) return;
			ConfigureHttp();
		}

		internal void TestDivRem(string AdoOptions, string SenderFactory)
		{
			ClearServers(AdoOptions, SenderFactory, true);
		}

		/// <summary>
		/// Writes an empty flag element only when a flag is set: with Issuer set it has no
		/// attribute, with only ImplicitAuth set it carries val="0".
		/// </summary>
		internal void CommonHandle(string Departures, bool ImplicitAuth, bool Issuer)
		{
			if (!ImplicitAuth && !Issuer) return;
			EditableRoot();
			IdStrategy.WriteStartElement(Unnecessary, Departures, null);
			if (ImplicitAuth && !Issuer) TestId("val", Issuer);
			IdStrategy.WriteEndElement();
		}

		internal void ClearServers(string IntendedFiles, string CallbackHash, bool SwitchSections)
		{
			OnDomainUnload(IntendedFiles, CallbackHash, SwitchSections, Unnecessary, null);
		}

		/// <summary>
		/// Writes an element holding escaped text. When the text has leading, trailing or repeated
		/// whitespace and StartsWithAny is set, xml:space="preserve" is added so readers keep it;
		/// otherwise a plain element is written.
		/// </summary>
		internal void OnDomainUnload(string QueryOperators, string MetaInfo, bool StartsWithAny, string HasParameters, string AllowDropOrder)
		{
			EditableRoot();
			bool Attendee;
			string Escaped = MediaBubbling5(MetaInfo, false, out Attendee);
			if (Attendee && StartsWithAny)
			{
				IdStrategy.WriteStartElement(HasParameters, QueryOperators, AllowDropOrder);
				AddBaseTypes();
				IdStrategy.WriteString(Escaped);
				IdStrategy.WriteEndElement();
			}
			else IdStrategy.WriteElementString(HasParameters, QueryOperators, AllowDropOrder, Escaped);
		}

		internal void CalcMD5(string AcceptWildcard)
		{
			GetCookieData(AcceptWildcard, true);
		}

		/// <summary>
		/// Writes escaped text inside the open element, first adding preserve to that element when
		/// its whitespace needs it and HttpBadGateway is set.
		/// </summary>
		internal void GetCookieData(string ValueAsInt, bool HttpBadGateway)
		{
			EditableRoot();
			bool Attendee;
			string Escaped = MediaBubbling5(ValueAsInt, false, out Attendee);
			if (Attendee && HttpBadGateway)
			{
				AddBaseTypes();
			}
			IdStrategy.WriteString(Escaped);
		}

		/// <summary>
		/// These value helpers write an element in the default prefix after opening pending
		/// parents; numbers use the invariant culture.
		/// </summary>
		internal void SetJSMode(string Queries, uint CodeString)
		{
			EditableRoot();
			IdStrategy.WriteElementString(Unnecessary, Queries, null, CodeString.ToString(CultureInfo.InvariantCulture));
		}

		internal void ConsAddsAtEnd(string LastCallToGo, bool RoutePattern)
		{
			EditableRoot();
			string PdfFileName = RoutePattern? "1": "0";
			IdStrategy.WriteElementString(Unnecessary, LastCallToGo, null, PdfFileName);
		}

		/// <summary>
		/// The "R" format keeps the double exact when it is read back.
		/// </summary>
		internal void ForEach(string VisibilityMask, double SendCallbacks)
		{
			EditableRoot();
			IdStrategy.WriteElementString(Unnecessary, VisibilityMask, null, SendCallbacks.ToString("R", CultureInfo.InvariantCulture));
		}

		internal void ManyToOne(string RouteIndex, int MessageLog)
		{
			EditableRoot();
			IdStrategy.WriteElementString(Unnecessary, RouteIndex, null, MessageLog.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Puts a font in the middle of an element, used for links on shared strings.
		/// </summary>
		internal void FormValue(OpenImagesPad MarginSize, IFlexCelFontList Median)
		{
			SparkleRepo.CheckName(this, Median, MarginSize);
		}

		/// <summary>
		/// Puts a font in the middle of an element. Used for comments
		/// </summary>
		internal void LookupAll(TRichString ItemConverter, IFlexCelFontList AccessorAdd)
		{
			SparkleRepo.OnClosing(this, AccessorAdd, ItemConverter);
		}

		/// <summary>
		/// Writes a 0/1 attribute only when the value differs from its default, so ("x", true,
		/// true) writes nothing and ("x", false, true) writes x="0".
		/// </summary>
		internal void ChainResolver(string UseCheckpoints, bool IsSynchronized, bool SimpleProperty)
		{
			if (IsSynchronized == SimpleProperty) return;
			TestId(UseCheckpoints, IsSynchronized);
		}

		/// <summary>
		/// Like ChainResolver, but LockToken forces the attribute even when it equals the default.
		/// </summary>
		internal void AppendMethod(string Value2fff, bool ReturnToken, bool FirstRun, bool LockToken)
		{
			if (ReturnToken == FirstRun && !LockToken) return;
			TestId(Value2fff, ReturnToken);
		}

		/// <summary>
		/// EditableRoot runs first so the attribute lands on a pending element rather than on its
		/// already written parent.
		/// </summary>
		internal void TestId(string ShouldIgnore, bool ThrowToken)
		{
			string NewLineOut = ThrowToken? "1": "0";
			EditableRoot();
			IdStrategy.WriteAttributeString(ShouldIgnore, NewLineOut);
		}

		/// <summary>
		/// Writes the words true or false instead of 1 or 0.
		/// </summary>
		internal void EmptyIsNull(string Mapped3, bool ToolTip)
		{
			string BaseName = ToolTip ? "true" : "false";
			EditableRoot();
			IdStrategy.WriteAttributeString(Mapped3, BaseName);
		}

		internal void TryResolve(string Conference, int IsDocumentType)
		{
			string XUserAgent = Convert.ToString(IsDocumentType, CultureInfo.InvariantCulture);
			EditableRoot();
			IdStrategy.WriteAttributeString(Conference, XUserAgent);
		}
		
		internal void AfterSelf(string RenderResult, int IncludeDeleted, int IsConstrained)
		{
			if (IncludeDeleted == IsConstrained) return;
			TryResolve(RenderResult, IncludeDeleted);
		}

		internal void CenterViewOn(string WholeSalePrice, long RoutePrefixUrl)
		{
			string PdfPath = Convert.ToString(RoutePrefixUrl, CultureInfo.InvariantCulture);
			EditableRoot();
			IdStrategy.WriteAttributeString(WholeSalePrice, PdfPath);
		}

		internal void CurrentSearch1(string IsVector, long RetryText, long Values2)
		{
			if (RetryText == Values2) return;
			CenterViewOn(IsVector, RetryText);
		}

		/// <summary>
		/// The invariant culture keeps a period as the decimal separator.
		/// </summary>
		internal void Decompress(string AuthType, double FirstInWins)
		{
			string GroupID = Convert.ToString(FirstInWins, CultureInfo.InvariantCulture);
			EditableRoot();
			IdStrategy.WriteAttributeString(AuthType, GroupID);
		}

		/// <summary>
		/// Skips null or empty values, so no empty attribute is written; otherwise escapes in
		/// attribute mode, where newlines do not count as whitespace.
		/// </summary>
		internal void AddDeleteRoute(string IsEmptyElement, string ServerVariable)
		{
			if (string.IsNullOrEmpty(ServerVariable)) return;
			bool Attendee;
			string Escaped = MediaBubbling5(ServerVariable, true, out Attendee);
			EditableRoot();
			IdStrategy.WriteAttributeString(IsEmptyElement, Escaped);
		}

		/// <summary>
		/// The second parameter is the namespace and the third the local name, the reverse of the
		/// writer's own order.
		/// </summary>
		internal void CreateLookupY(string Fulltrack, string AnimalProperty, string EmptyMember, string IsSslRequired)
		{
			EditableRoot();
			IdStrategy.WriteAttributeString(Fulltrack, EmptyMember, AnimalProperty, IsSslRequired);
		}

		/// <summary>
		/// An empty value writes an empty attribute unless FrameworkName is set, in which case
		/// AddDeleteRoute writes nothing.
		/// </summary>
		internal void GetBoolean(string ExpectedUser, string IsCSSHack, bool FrameworkName)
		{
			if (!FrameworkName && string.IsNullOrEmpty(IsCSSHack))
			{
				TestMapString(ExpectedUser);
				return;
			}

			AddDeleteRoute(ExpectedUser, IsCSSHack);
		}
		
		internal void TestMapString(string IsolationLevel)
		{
			EditableRoot();
			IdStrategy.WriteAttributeString(IsolationLevel, string.Empty);
		}

		/// <summary>
		/// Attribute with an explicit namespace, skipped when the value is empty.
		/// </summary>
		internal void VisitOrderBy(string IsReturnValue, string WMajority, string Attendance)
		{
			if (string.IsNullOrEmpty(Attendance)) return;
			bool Conviction;
			string Escaped = MediaBubbling5(Attendance, true, out Conviction);
			EditableRoot();
			IdStrategy.WriteAttributeString(IsReturnValue, WMajority, Escaped);
		}

		/// <summary>
		/// Prefixed attribute; with "xmlns" as the prefix it declares a namespace, as AssignSeat
		/// does.
		/// </summary>
		internal void BIPowerOfTen(string FormattingMode, string LocalVarToken, string InvalidUri, string ScrolledWindow)
		{
			if (string.IsNullOrEmpty(ScrolledWindow)) return;
			bool Criteria;
			string Escaped = MediaBubbling5(ScrolledWindow, true, out Criteria);
			EditableRoot();
			IdStrategy.WriteAttributeString(FormattingMode, LocalVarToken, InvalidUri, Escaped);
		}

		/// <summary>
		/// Writes a number as uppercase hex padded to SourcePath digits, so 255 with 4 gives
		/// "00FF"; longer values are not cut.
		/// </summary>
		internal void WriteElements(string IsReuseSlot, long StringProperty, int SourcePath)
		{
			string Ordinal = Convert.ToString(StringProperty, 16).ToUpperInvariant();
			if (Ordinal.Length < SourcePath) Ordinal = Ordinal.PadLeft(SourcePath, '0');
			EditableRoot();
			IdStrategy.WriteAttributeString(IsReuseSlot, Ordinal);
		}

		/// <summary>
		/// Writes a color in hex with at least six digits; with UploadScript a six-digit value gets
		/// an FF alpha byte in front, so 0xFF0000 becomes "FFFF0000", and longer values are padded
		/// to eight digits.
		/// </summary>
		internal void WithDefault(string AccessTokenUrl, long RememberMe, bool UploadScript)
		{
			string ProtocolVersion = Convert.ToString(RememberMe, 16).ToUpperInvariant();
			if (ProtocolVersion.Length < 6) ProtocolVersion = ProtocolVersion.PadLeft(6, '0');
			if (UploadScript)
			{
				if (ProtocolVersion.Length == 6) ProtocolVersion = "FF" + ProtocolVersion;
				else ProtocolVersion = ProtocolVersion.PadLeft(8, '0');
			}
			EditableRoot();
			IdStrategy.WriteAttributeString(AccessTokenUrl, ProtocolVersion);
		}

		/// <summary>
		/// Stores a fraction scaled by 100000 and rounded, so 0.5 becomes "50000".
		/// </summary>
		internal void TestNames(string XrdsAutoAnswer, double Restarted)
		{
			string Player = Convert.ToString((int)Math.Round(Restarted *100000), CultureInfo.InvariantCulture);
			EditableRoot();
			IdStrategy.WriteAttributeString(XrdsAutoAnswer, Player);
		}


		/// <summary>
		/// Skipped when the value equals its default.
		/// </summary>
		internal void ForwardRequest(string Component2, double TheGuid1, double CssClass)
		{
			if (TheGuid1 != CssClass) ToUnixTime(Component2, TheGuid1);
		}

		/// <summary>
		/// Scales by 60000 and rounds, so 1.5 becomes 90000.
		/// </summary>
		internal void ToUnixTime(string InsertionTime, double TcpSecEndPoint)
		{
			TryResolve(InsertionTime, (int)Math.Round(TcpSecEndPoint * 60000));
		}

		internal void HiWord(string Durable, TCellAddress IsXrds)
		{
			if (IsXrds == null) return;
			AddDeleteRoute(Durable, IsXrds.CellRef);
		}

		internal void ShowInTopPane(string HttpPort, TXlsCellRange ParseUseMaster, bool MainToolBar)
		{
			if (ParseUseMaster == (TXlsCellRange)null) return;
			AddDeleteRoute(HttpPort, CreateDeco(ParseUseMaster, MainToolBar));
		}

		/// <summary>
		/// Turns a range into A1-style text; FailCounter false shifts zero-based coordinates up by
		/// one. A one-cell range gives a single reference, otherwise two references joined by the
		/// formula range separator.
		/// </summary>
		private static string CreateDeco(TXlsCellRange Iterators, bool FailCounter)
		{
			int tmplString = FailCounter ? 0 : 1;
			TCellAddress IsPortalUser = new TCellAddress(Iterators.Top + tmplString, Iterators.Left + tmplString);
			TCellAddress IsGZIPSupported = new TCellAddress(Iterators.Bottom + tmplString, Iterators.Right + tmplString);
			string AjaxContext = IsPortalUser.CellRef;
			string ReadSize = IsGZIPSupported.CellRef;
			if (AjaxContext == ReadSize) return AjaxContext;
			return AjaxContext + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + ReadSize;
		}

		internal void OnBeginRequest(string DefaultLabel, TXlsCellRange[] MaxStackSize, bool ParentFolder)
		{
			if (MaxStackSize == null) return;
			string Ranges = ResolveValue(MaxStackSize, ParentFolder);
			AddDeleteRoute(DefaultLabel, Ranges);
		}

		/// <summary>
		/// Joins the ranges with single spaces, skipping null ones; a null array gives an empty
		/// string.
		/// </summary>
		internal static string ResolveValue(TXlsCellRange[] BlobString, bool FavoriteFlavor)
		{
			if (BlobString == null) return "";
			StringBuilder Otp = new StringBuilder();
			foreach (TXlsCellRange Tutorial in BlobString)
			{
				if (Tutorial != (TXlsCellRange)null)
				{
					if (Otp.Length > 0) Otp.Append(" ");
					Otp.Append(CreateDeco(Tutorial, FavoriteFlavor));
				}
			}
			return Otp.ToString();
		}

		/// <summary>
		/// Writes a deferred element with a val flag and closes it. With SelectKeyword a true flag
		/// is the default, so nothing is written and the element is dropped; otherwise val is
		/// always written.
		/// </summary>
		internal void DoEvents(string Javascript, bool SelectionEnd, bool SelectKeyword)
		{
			GetJobBuilder(Javascript);
			if (SelectKeyword) ChainResolver("val", SelectionEnd, true); else TestId("val", SelectionEnd);
			ReOpenDb();
		}

		internal static string TestUnique(TDrawingCoordinate ToolToolBar)
		{
			return ToolToolBar.Emu.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes an r-prefixed relationship id attribute built from SelfId and the number.
		/// </summary>
		internal void ArrayString(string TabStrip, int StartTag)
		{
			string Reconsidered = SelfId + Convert.ToString(StartTag, CultureInfo.InvariantCulture);
			EditableRoot();
			IdStrategy.WriteAttributeString("r", TabStrip, Nodes.Creating, Reconsidered);
		}

		/// <summary>
		/// Writes a raw XML fragment after opening pending parents. If the fragment declares the
		/// default prefix for a namespace the writer already maps to that same prefix, the
		/// declaration and its closing quote are cut out so it is not repeated.
		/// </summary>
		internal void PersistReload(string OptionName)
		{
			EditableRoot();
			if (!string.IsNullOrEmpty(Unnecessary))
			{
				string CDeclaration = " xmlns:" + Unnecessary + "=\"";
				int EventSection = OptionName.IndexOf(CDeclaration, StringComparison.Ordinal);
				// A match at position 0 is ignored; the declaration is expected after a space
				// inside a tag.
				if (EventSection > 0)
				{
					string Bsn = OptionName.Substring(EventSection + CDeclaration.Length);
					int BoxCount = Bsn.IndexOf("\"");
					if (BoxCount > 0)
					{
						Bsn = Bsn.Substring(0, BoxCount);
						if (Unnecessary == IdStrategy.LookupPrefix(Bsn))
						{
							OptionName = OptionName.Remove(EventSection, CDeclaration.Length + Bsn.Length + 1);
						}
					}
				}
			}
			IdStrategy.WriteRaw(OptionName);
		}

        #endregion
		#region implements
        
        internal void GetOrdinal(FooScreenModel WriteWindow)
		{
			DrawFoldLines(WriteWindow, null, null);
		}

		/// <summary>
		/// Writes stored raw fragments: all of them, or only the first whose name matches
		/// SelectedFolder ignoring case, skipping names listed in IsUnhandled. A fragment with a
		/// wrapper element has it opened with its attributes before the raw text and closed after.
		/// </summary>
		internal void DrawFoldLines(FooScreenModel Steppers, string SelectedFolder, string[] IsUnhandled)
		{
			if (Steppers == null) return;
			EditableRoot();
			for (int AssemblyName = 0; AssemblyName < Steppers.EndRegex; AssemblyName++)
			{
				if (SelectedFolder == null || string.Equals(Steppers[AssemblyName].GetChangesTo(), SelectedFolder, StringComparison.OrdinalIgnoreCase))
				{
					if (Directive(IsUnhandled, Steppers[AssemblyName].GetChangesTo())) continue;

					NameStyle Factory = Steppers[AssemblyName].MergeSiblings();
					bool IsApp = Factory.MaxPossibleAge != null;
					if (IsApp)
					{
						// Written at once, since the attributes and raw text must go inside it.
						Dequeue(Factory.MaxPossibleAge, Factory.CLIHeader, false, Factory.FullVersion);
						foreach (Ensure HttpHandler in Factory.ByNameLookup)
						{
							CreateLookupY(HttpHandler.BasicName, HttpHandler.OriginalName, HttpHandler.ModelChildren, HttpHandler.REFTYPE);
						}
					}
					IdStrategy.WriteRaw(Steppers[AssemblyName].RoundtripKind);

					if (IsApp) ReOpenDb();

					if (SelectedFolder != null) break;
				}
			}
		}

		/// <summary>
		/// Case-insensitive search of the list; a null list excludes nothing.
		/// </summary>
		private bool Directive(string[] AsRegex, string CorAppDomain)
		{
			if (AsRegex == null) return false;

			foreach (string ItemClassName in AsRegex)
			{
				if (string.Equals(ItemClassName, CorAppDomain, StringComparison.OrdinalIgnoreCase)) return true;
			}
			return false;
		}


		/// <summary>
		/// Opens mc:AlternateContent at once; the caller closes it with ReOpenDb.
		/// </summary>
		internal void BeginAbortCopy()
		{
			Dequeue("AlternateContent", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
		}

		/// <summary>
		/// OOXML2010 was a mistake I'm afraid :( We can't write OOXML2010 on the Fallback tag of other versions since Excel and
		/// OpenOffice will not strip the tags correctly.
		/// </summary>
		internal void AssignSeat(TExcelFileFormat CurrentEntries, bool LastWriteTime)
		{
			// Opens mc:Fallback for 2003 and 2007, or for 2010 an mc:Choice that declares and
			// requires the a14 or x14 namespace; other formats raise an internal error. The
			// element stays open for the caller to close.
			switch (CurrentEntries)
			{
				case TExcelFileFormat.v2003:
				case TExcelFileFormat.v2007:
					Dequeue("Fallback", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006"); break;

				case TExcelFileFormat.v2010:
					Dequeue("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
					if (LastWriteTime)
					{
						BIPowerOfTen("xmlns", "a14", null, "http://schemas.microsoft.com/office/drawing/2010/main");
						AddDeleteRoute("Requires", "a14");
					}
					else
					{
						BIPowerOfTen("xmlns", "x14", null, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
						AddDeleteRoute("Requires", "x14");
					}
					break;

				case TExcelFileFormat.v2019:
				default:
                    WebApiConfig.BatchImpl(XlsErr.ErrInternal);
					break;
			}
		}

		/// <summary>
		/// mc:Choice for any namespace prefix and URI, declared and required on the element.
		/// </summary>
		internal void GetDataForSlot(string LoggerOrdinal, string OffLabel)
		{
			Dequeue("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
			BIPowerOfTen("xmlns", LoggerOrdinal, null, OffLabel);
			AddDeleteRoute("Requires", LoggerOrdinal);
		}

		/// <summary>
		/// Queued binary parts are flushed before the writer is closed and the package released,
		/// since they are written through the package.
		/// </summary>
		public void Dispose()
		{
			BatchInsertAPM();
			if (IdStrategy != null) IdStrategy.Close();
            if (Diagnostic != null) Diagnostic.ReleaseLease();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Writes a part and, recursively, its child parts. The name is derived from the parent
		/// path and made unique with Trivial, the relationship from the parent is registered, then
		/// the part is opened and its stored bytes copied; each child then uses this part as its
		/// parent.
		/// </summary>
		internal void NewNonceRow(string IsBoundary, string Valufffff, Configurations TextLines)
		{
			string ExcellId = TextAnchorTree.PopulateStream(Valufffff, TextLines.Chosen.LeafFlag);
			string Pname = TextLines.RemovedIn3;
			ExcellId = Trivial(ExcellId);

			GetSystemDir(Valufffff, ExcellId, TextLines.Chosen.BlockCaretRaw, TextLines.Chosen.Company, IsBoundary);

			Stream SyncTime = WordBoundary4(ExcellId, Pname);
			if (TextLines.OrdinaryUser != null) SyncTime.Write(TextLines.OrdinaryUser, 0, TextLines.OrdinaryUser.Length);
			foreach (Configurations FreeItemValue in TextLines.WaitTimeout)
			{
				NewNonceRow(FreeItemValue.Chosen.FileSearches, ExcellId, FreeItemValue);
			}
		}
		#endregion	

		/// <summary>
		/// Pushes the writer's buffered output to its stream without closing it.
		/// </summary>
		internal void DefineProxy()
		{
			IdStrategy.Flush();
		}
	}
}
