/*
 * Writes the parts of an XML package through a part store built from a stream. It hands out
 * numbered, unique part names, opens one part at a time under an XmlWriter, and keeps one
 * relationship collection per source part. Raw parts queued with TestLimit are written just before
 * FillCollection opens the next part, and on Dispose. Element writing is lazy: start tags pushed
 * on a stack are emitted only when an attribute, text or child is written beneath them, so an
 * element closed with ElemMatch before that leaves no trace. A typical sequence is KillProcess to
 * open a part, OnMouseUp for its root, nested pushes and writes, ToJsonString, then the next
 * KillProcess or Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds one package writer's state: the used part names, the current part and its XmlWriter,
	/// the pending-element stack, the queued raw parts and the relationship collections.
	/// </summary>
	internal sealed class ViewRenderer : TextMap, IDisposable
	{
		#region Private Members
		/// <summary>
		/// Prefers prepends this to the strings it passes as lookup keys to DoCompare and
		/// TestSetAliases.
		/// </summary>
		internal const string ExtraHigh = "\0\x03";
		/// <summary>
		/// Every part name created so far; ThenIdIs rejects a repeat, and GetTypeId searches this
		/// set for a free name.
		/// </summary>
		private readonly HashSet<string> IsStatic = new HashSet<string>();

		/// <summary>
		/// Id prefix passed to every UnwrapCall lookup, set once in the constructor.
		/// </summary>
		private readonly string RadiusInt;
		/// <summary>
		/// Writer over the part being written; it is closed and set to null whenever another part
		/// is opened, so helpers must not be called between parts.
		/// </summary>
		private XmlWriter Plurals;
		private readonly Authentication PTable;
		/// <summary>
		/// Part opened by FillCollection; IsArbiterOnly and GenProtoFull read its name, and
		/// WithNode clears it.
		/// </summary>
		private CtorDelegate? FOrdinal;

		/// <summary>
		/// Stack of open elements: a non-null entry is a start tag not yet written, null marks one
		/// already written. If the top is null, every entry below is null too, because a flush
		/// writes all entries at once and pushes only add non-null entries on top.
		/// </summary>
		private readonly List<ServiceGraph?> MidpointsDepth;
		/// <summary>
		/// Raw parts queued by TestLimit, written and cleared by AddMessageImpl.
		/// </summary>
		private readonly List<OutliningData?> Chain;
		/// <summary>
		/// Next number to hand out for each part-name prefix, read and bumped by MakeCamelCase.
		/// </summary>
		private readonly Dictionary<string, int> AskForAction;
		/// <summary>
		/// One relationship collection per source part name, created on first use by GetKeyInput or
		/// TestQtz259.
		/// </summary>
		private readonly Dictionary<string, UnwrapCall> SizeOfData = new Dictionary<string, UnwrapCall>();
		/// <summary>
		/// UTF-8 without a byte order mark; CloseOutput false leaves the part stream open when the
		/// writer is closed.
		/// </summary>
		readonly XmlWriterSettings OtherEntries;

		#endregion

        #region Public Members
		/// <summary>
		/// Namespace prefix used by the single-name helpers (IsStale, SetDisplayName,
		/// SetTextEffects and the like) and checked by GetVariables.
		/// </summary>
		internal string? AddedReturns;

        public ViewRenderer(Stream? IsDeferred, bool IsDocumentType, bool LinesRenderer, CapturedKind BagType):base(BagType)
		{
			// A stream that cannot be read is rejected before the store is built; with a null
			// stream no store is created.
			if (IsDeferred != null){if (!IsDeferred.CanRead) XlsMessages.ThrowException(XlsErr.ErrStreamNeedsReadAccess); PTable = new Authentication(IsDeferred);}

            AskForAction = new Dictionary<string, int>();
            MidpointsDepth = new List<ServiceGraph?>();
            Chain = new List<OutliningData?>();
            OtherEntries = new XmlWriterSettings {Encoding = new UTF8Encoding(false), CloseOutput=false};

			if (LinesRenderer) RadiusInt = "rId";
			else RadiusInt = "flId";
		}

		/// <summary>
		/// Returns a newly numbered part name with its content type, a relationship type (an
		/// ElementStart constant or, for macro sheets, a literal URI) and the root element name.
		/// Each call uses up a number, so two worksheet calls give sheet1.xml and then sheet2.xml.
		/// KeepDragging picks the intlsheet variant, which has its own counter.
		/// </summary>
		internal TimeAuto UnsafePeek(TSheetType TvType, bool KeepDragging)
		{
			switch (TvType)
			{
				case TSheetType.Worksheet:
				    return new TimeAuto(MakeCamelCase("/xl/worksheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml", ElementStart.GroupExpansion, "worksheet");

				case TSheetType.Chart:
				    return new TimeAuto(MakeCamelCase("/xl/chartsheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml", ElementStart.Deactivated, "chartsheet");

				case TSheetType.Dialog:
				    return new TimeAuto(MakeCamelCase("/xl/dialogsheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml", ElementStart.DefaultConfig, "dialogsheet");

				case TSheetType.Macro:
					if (KeepDragging) return new TimeAuto(MakeCamelCase("/xl/macrosheets/intlsheet"), "application/vnd.ms-excel.intlmacrosheet+xml", "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet", "macrosheet");
				    return new TimeAuto(MakeCamelCase("/xl/macrosheets/sheet"), "application/vnd.ms-excel.macrosheet+xml", "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet", "macrosheet");

				// Other and any unlisted sheet kind raise an internal error.
				case TSheetType.Other:
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
            }
		}
        /// <summary>
        /// First call for a prefix finds no entry, returns 1 and stores 2. The next call reads 2,
        /// bumps the stored value to 3 and returns 2. So "/xl/worksheets/sheet" gives
        /// ".../sheet1.xml", then ".../sheet2.xml".
        /// </summary>
        private string MakeCamelCase(string MaxLevel)
        {
            int Count;
            if (AskForAction.TryGetValue(MaxLevel!, out Count)) AskForAction[MaxLevel!]++;
            else
            {
                Count = 1;
                AskForAction[MaxLevel!] = 2;
            }
            return SetConstructor(MaxLevel!, Count);
        }

		/// <summary>
		/// Culture-invariant, so the number has no locale digits or separators:
		/// ("/xl/charts/chart", 3) gives "/xl/charts/chart3.xml".
		/// </summary>
		internal static string SetConstructor(string OPIdentifier, int LastRecord)
		{
			return OPIdentifier + LastRecord.ToString(CultureInfo.InvariantCulture) + ".xml";
		}

		#region Writer
		/// <summary>
		/// Opens a new part and points the writer at its stream; FillCollection closes any earlier
		/// writer first.
		/// </summary>
		internal void KillProcess(string PrimaryAddress, string DirectlyToMe)
		{
			var m = FillCollection(PrimaryAddress, DirectlyToMe);
			Plurals = XmlWriter.Create(m, OtherEntries);
		}

		/// <summary>
		/// Points the writer at any stream, with no XML declaration and the given encoding; the
		/// stream stays open when the writer closes. No part name is registered.
		/// </summary>
		internal void OpenRead(Stream CancelProcessCommand, Encoding Minimum)
		{
            XmlWriterSettings writerSettings = new XmlWriterSettings {OmitXmlDeclaration = true, CloseOutput=false, Encoding=Minimum};
            Plurals = XmlWriter.Create(CancelProcessCommand, writerSettings);
		}
		/// <summary>
		/// Order of steps: close the current writer, write the queued raw parts, register the name,
		/// then open the part. ThenIdIs raises an internal error if the name was used before. The
		/// returned stream belongs to the new current part.
		/// </summary>
		internal Stream FillCollection(string AmountChanged, string FontFamily)
		{
			if (Plurals != null)
			{
				Plurals.Close();
				Plurals = null;
			}

			AddMessageImpl();

			ThenIdIs(AmountChanged);
			FOrdinal = PTable.GetLogoutUrl(AmountChanged, FontFamily);
			return FOrdinal.NameForType();
		}

		/// <summary>
		/// Registers a part name; a second use of the same name raises an internal error.
		/// </summary>
		private void ThenIdIs(string Concierge)
		{
			if (IsStatic.Contains(Concierge)) FlxMessages.ThrowException(FlxErr.ErrInternal);
			IsStatic.Add(Concierge);
		}
		/// <summary>
		/// Returns the name unchanged if unused; otherwise it bumps the number before the extension
		/// until a free name is found. Trace: with "sheet1.xml" used, the extension is ".xml", the
		/// digit scan stops at 't', the prefix is "sheet", num is 1, and the first try is
		/// "sheet2.xml". "image.png" starts at 0 and tries "image1.png"; a name without a dot has
		/// an empty extension.
		/// </summary>
		internal string GetTypeId(string ParentSpaceId)
		{
			if (!IsStatic.Contains(ParentSpaceId)) return ParentSpaceId;

			string Suffix = ParentSpaceId;
			int ExtensionPos = Suffix.LastIndexOf('.');
			if (ExtensionPos < 0) ExtensionPos = Suffix.Length;
			string Extension = ExtensionPos < Suffix.Length ? Suffix.Substring(ExtensionPos) : "";

			int NumberStart = ExtensionPos - 1;
			// Scans back over at most five digits, so "a123456.xml" keeps "a1" as prefix and
			// parses 23456, and int.Parse stays in range.
			for (;NumberStart >= 0 && Suffix[NumberStart] >='0' && Suffix[NumberStart] <= '9' && ExtensionPos - NumberStart < 6; NumberStart--){}
			string Preffix = Suffix.Substring(0, NumberStart + 1);

			int num = 0;
			if (NumberStart + 1 < ExtensionPos) num = int.Parse(Suffix.Substring(NumberStart + 1, ExtensionPos - (NumberStart + 1)), NumberStyles.Integer);
			do
			{
				// Past this count an "a" goes in front of the extension and numbering restarts at
				// 1, so the name still ends in the same extension.
				if (num > 1073741823) //2^32/4
				{
					Extension = "a" + Extension; //we don't want to mess with Content Types.
					num = 0;
				}

				num++;
				Suffix = Preffix + num.ToString(CultureInfo.InvariantCulture) + Extension;
			}
			while (IsStatic.Contains(Suffix));

			return Suffix;
		}


		/// <summary>
		/// Writes every queued raw part in queue order, then empties the queue. Each one goes
		/// through WithNode, which closes the writer and clears the current part.
		/// </summary>
		private void AddMessageImpl()
		{
            foreach (var ez in Chain)
					SetPinvokeMap(ez.TimeSpanField, ez.FallbackBinder, ez.Resource);
			Chain.Clear();
		}

		/// <summary>
		/// Writes the whole byte array, from offset 0, as a new part.
		/// </summary>
		internal void SetPinvokeMap(string ItemsAdded, string FillText, byte[] InnerValidator)
		{
			WithNode(ItemsAdded, FillText, InnerValidator, 0);
		}

		/// <summary>
		/// Defers the part until the next FillCollection or Dispose, so it can be queued while
		/// another part's writer is still open.
		/// </summary>
		internal void TestLimit(string Quoting, string Supported, byte[] OptionOne)
		{
			Chain.Add(new OutliningData(Quoting, Supported, OptionOne));
		}

		/// <summary>
		/// Creates a finished part in one step: it closes any open writer, clears the current part,
		/// registers the name, writes the bytes from offset TryToken to the end and disposes the
		/// part stream. A null array gives an empty part. Afterwards no part is current, so a new
		/// KillProcess or FillCollection is needed before writing.
		/// </summary>
		internal void WithNode(string CreatedOnUtc, string SampleSize, byte[] PressAnyKey, int TryToken)
		{
			if (Plurals != null)
			{
				Plurals.Close();
				Plurals = null;
			}
			FOrdinal = null;
			ThenIdIs(CreatedOnUtc);
			using (Stream s = PTable.GetLogoutUrl(CreatedOnUtc, SampleSize).NameForType())
				if (PressAnyKey != null)
				s.Write(PressAnyKey, TryToken, PressAnyKey.Length - TryToken);

		}

		#endregion

		/// <summary>
		/// Finds or creates the collection for source part IndexSizes and asks it for the id of
		/// target UserStateId, passing the RadiusInt prefix.
		/// </summary>
		public string GetKeyInput(string IndexSizes, string UserStateId, bool SpaRoom6)
		{
			if (!SizeOfData.TryGetValue(IndexSizes, out var To)) {To = new UnwrapCall(); SizeOfData.Add(IndexSizes, To);}
			return To.LookupSubject(RadiusInt, UserStateId, SpaRoom6);
		}

		/// <summary>
		/// Uses the same lazily created collection as GetKeyInput, but asks it through RequestRead
		/// with two strings.
		/// </summary>
		public string TestQtz259(string KeyNonceStore, string Reject, string CompletionTime, bool BlogDate)
		{
			if (!SizeOfData.TryGetValue(KeyNonceStore, out var To)) {To = new UnwrapCall(); SizeOfData.Add(KeyNonceStore, To);}
			return To.RequestRead(RadiusInt, Reject, CompletionTime, BlogDate);
		}

		#region Encrypting

		/// <summary>
		/// Adds a relationship from NewImageHeight (null means the package root, key "") to the
		/// current part. The target is written relative to the source: "/xl/workbook.xml" to
		/// "/xl/worksheets/sheet1.xml" gives "worksheets/sheet1.xml", and from the root it gives
		/// "xl/worksheets/sheet1.xml".
		/// </summary>
		internal void GenProtoFull(string NewImageHeight, string CurrentProcess)
		{
			string Part3;
			if (NewImageHeight == null)
				Part3 = AddPolygon(string.Empty, FOrdinal!.NewItems);
			    else
				Part3 = AddPolygon(NewImageHeight, FOrdinal!.NewItems);
            PTable.ReadInternal(NewImageHeight ?? "", Part3, WritePrepares.CommentsStack, CurrentProcess, GetKeyInput(NewImageHeight ?? "", FOrdinal!.NewItems, true));
		}

		/// <summary>
		/// True only when a collection exists for the source and it reports the target through
		/// NoTasksPrompt; the callers below then skip adding the relationship again.
		/// </summary>
		private bool LoadCljScript(string LoginLabel, string RemoteUsername)
		{
			if (SizeOfData.TryGetValue(LoginLabel, out var To) && To.NoTasksPrompt(RemoteUsername)) return true;
			return false;
		}

		/// <summary>
		/// Relationship from the current part to Restaurants, skipped when it is already known.
		/// </summary>
		internal void MergeChild(string Restaurants, WritePrepares FilteredItems, string Boolean1)
		{
			if (LoadCljScript(IsArbiterOnly, Restaurants)) return;
			PTable.ReadInternal(IsArbiterOnly, Restaurants, FilteredItems, Boolean1, GetKeyInput(IsArbiterOnly, Restaurants, true));
		}

		internal void IdsAreNamed(string MoveLayerDown, string FaultedMessage, WritePrepares MasterKey, string CurrentPath)
		{
			if (LoadCljScript(MoveLayerDown, FaultedMessage)) return;
			PTable.ReadInternal(MoveLayerDown, FaultedMessage, MasterKey, CurrentPath, GetKeyInput(MoveLayerDown, FaultedMessage, true));
		}

		/// <summary>
		/// The check and the id lookup use GotDefault as key, but AddressLine1 is stored as target.
		/// Prefers uses this to key by ExtraHigh plus a stored name.
		/// </summary>
		internal void DoCompare(string MaxHistory, string AddressLine1, WritePrepares TypeProperty, string BestFriend, string GotDefault)
		{
			if (LoadCljScript(MaxHistory, GotDefault)) return;
			PTable.ReadInternal(MaxHistory, AddressLine1, TypeProperty, BestFriend, GetKeyInput(MaxHistory, GotDefault, true));
		}

		/// <summary>
		/// Records the relationship unconditionally and returns the id from TestQtz259, which
		/// Prefers compares with an expected id.
		/// </summary>
		internal string TestSetAliases(string ParsedFile, string BirthdayDate, WritePrepares SettingName, string Bodies, string DefaultCreator, string IsAllDay)
		{
			string Substring = TestQtz259(ParsedFile, DefaultCreator, IsAllDay, true);
			PTable.ReadInternal(ParsedFile, BirthdayDate, SettingName, Bodies, Substring);
			return Substring;
		}

		/// <summary>
		/// Valid only while a part is current, that is between FillCollection and the next
		/// WithNode.
		/// </summary>
		internal string IsArbiterOnly => FOrdinal!.NewItems;


		#endregion

		/// <summary>
		/// Requires an open writer.
		/// </summary>
		public Encoding AvatarUrl => Plurals.Settings!.Encoding;


		internal static string AddPolygon(string CONFUSED, string StockCount)
		{
			Uri u1 = new Uri("http://root" + CONFUSED);
			Uri u2 = new Uri("http://root" + StockCount);
			return u1.MakeRelativeUri(u2).ToString();
		}

		/// <summary>
		/// Escapes text for an element (PropertyNotSet false) or an attribute (true). IsThis
		/// reports a leading or trailing space or tab, or two in a row; in element mode a newline
		/// counts too. Callers use this flag to add xml:space. The same string is returned when
		/// nothing needs escaping, and the StringBuilder is created only at the first escape.
		/// </summary>
		private static string AddVariable(string MinimumLength, bool PropertyNotSet, out bool IsThis)
		{
			IsThis = false;
			if (string.IsNullOrEmpty(MinimumLength)) return MinimumLength;

			StringBuilder? sb = null;
			int LastPos = 0;
			// Starts true so that a leading space or tab counts as a repeat and sets IsThis.
			bool prevIsSpace = true;

			for (int i = 0; i < MinimumLength.Length; i++)
			{
				// Characters up to 32 plus U+FFFE and U+FFFF land here. Space and tab (and newline
				// in element mode) are kept literally, and the rest are escaped below. A newline
				// in attribute mode reaches the switch and is copied unchanged.
				if (MinimumLength[i] > 0xfffd || MinimumLength[i] <= 32)
				{
                    if (MinimumLength[i] == ' ' || MinimumLength[i] == '\t' || !PropertyNotSet && MinimumLength[i] == '\n')
					{
						//Space
						if (prevIsSpace)
						{
							IsThis = true;
							continue;
						}
						prevIsSpace = true;
						continue;
					}
					else prevIsSpace = false;


					//Escape all characters except \t \n plus line and paragraph separators (2028, 2029).
					//We escape \x and only on segments of 4 characters (FFFF will be encoded but not FFFFFFFF)
					//or we'll fail roundtrip if we have "a\x02_xFFFF_"
				}
				else
				{
					prevIsSpace = false;
					// A literal "_xHHHH_" with four hex digits already in the text gets its
					// underscore escaped, so "_x0041_" becomes "_x005F_x0041_" and reads back as
					// typed. Other characters are copied as they are.
					if (MinimumLength[i] != '_' || i + 6 >= MinimumLength.Length || MinimumLength[i + 1] != 'x' || MinimumLength[i + 6] != '_') continue;
					bool IsMatch = true;
					for (int k = i + 2; k < i + 6; k++)
						if (!(MinimumLength[k] >= '0' && MinimumLength[k] <= '9' || MinimumLength[k] >= 'a' && MinimumLength[k] <= 'f' || MinimumLength[k] >= 'A' && MinimumLength[k] <= 'F'))
						{
							IsMatch = false;
							break;
						}

					if (!IsMatch) continue;
				}

				sb ??= new StringBuilder(MinimumLength.Length + 30);

				sb.Append(MinimumLength, LastPos, i - LastPos);
				switch (MinimumLength[i])
				{
					case '\t': sb.Append('\t'); break;
					case '\n': sb.Append('\n'); break;
					default:
						sb.Append("_x");
						// Four uppercase hex digits, so a carriage return becomes "_x000D_".
						sb.Append(((int) MinimumLength[i]).ToString("X4", CultureInfo.InvariantCulture));
						sb.Append('_');
						break;
				}
				LastPos = i + 1;
			}
			// Trailing whitespace also sets the flag.
			if (prevIsSpace) IsThis = true;

			if (sb == null) return MinimumLength;
			sb.Append(MinimumLength, LastPos, MinimumLength.Length - LastPos);

			return sb.ToString();
		}

		/// <summary>
		/// Goes on the element just opened, so it must come before that element's text or children.
		/// </summary>
		private void BuildDoc()
		{
			Plurals.WriteAttributeString("xml", "space", null!, "preserve");
		}

		#region XmlBasic

		/// <summary>
		/// Writes a standalone XML declaration and the root element in the ElementStart.Locals
		/// namespace, optionally declaring the "r" prefix.
		/// </summary>
		internal void OnMouseUp(string FaqBlank, bool LocalInstance)
		{
			Plurals.WriteStartDocument(true);
			Plurals.WriteStartElement(FaqBlank, ElementStart.Locals);
			if (LocalInstance) Plurals.WriteAttributeString("xmlns", "r", null!, ElementStart.ShardRouter);
		}

		/// <summary>
		/// ShowIcon is the local name, SourceBarValue the prefix and Highlight the namespace.
		/// </summary>
		internal void NoSecret(string ShowIcon, string SourceBarValue, string Highlight)
		{
			Plurals.WriteStartDocument(true);
			Plurals.WriteStartElement(SourceBarValue, ShowIcon, Highlight);
		}

		/// <summary>
		/// XmlWriter.WriteEndDocument also closes any elements still open.
		/// </summary>
		internal void ToJsonString()
		{
			Plurals.WriteEndElement();
			Plurals.WriteEndDocument();
		}

		/// <summary>
		/// Pushes a pending element with the default prefix; nothing is written until content, an
		/// attribute or a child follows.
		/// </summary>
		internal void GetLines1(string OptionName)
		{
			IsStale(OptionName, true);
		}

		internal void IsStale(string LinkedId, bool OnErrorHook)
		{
			Casting(LinkedId, AddedReturns, OnErrorHook);
		}

		internal void Casting(string Aggregator, string CustomProperty, bool MaxMessageSize)
		{
			ApplyMisfire(Aggregator, CustomProperty, MaxMessageSize, null);
		}
		/// <summary>
		/// Each push must be matched by one ElemMatch. Unless AddComments defers it, the new
		/// element and every pending ancestor are written at once.
		/// </summary>
		internal void ApplyMisfire(string DepartureTime, string TypeIsArray, bool AddComments, string Selected)
		{
			MidpointsDepth.Add(new ServiceGraph(DepartureTime, TypeIsArray, Selected));
			if (AddComments) return;

			ContainsDate();
		}

		/// <summary>
		/// Writes every pending start tag from outermost to innermost and marks each as written
		/// with null; the prefixed overload is used when a prefix or namespace is set.
		/// </summary>
		private void ContainsDate()
		{
			for (int i = 0; i < MidpointsDepth.Count; i++)
				if (MidpointsDepth[i] != null)
				{
					if (MidpointsDepth[i].ObjectArray != null || MidpointsDepth[i].QueueDisabled != null)
						Plurals.WriteStartElement(MidpointsDepth[i].ObjectArray!, MidpointsDepth[i].NextLocalIndex, MidpointsDepth[i].QueueDisabled);
					else
						Plurals.WriteStartElement(MidpointsDepth[i].NextLocalIndex);
					MidpointsDepth[i] = null;
				}
		}

		/// <summary>
		/// Pops the innermost element. If it was never written, nothing is output for it at all, so
		/// IsStale("x", true) followed by ElemMatch writes nothing; otherwise the element is
		/// closed.
		/// </summary>
		internal void ElemMatch()
		{
			ServiceGraph En = MidpointsDepth[MidpointsDepth.Count - 1];
			MidpointsDepth.RemoveAt(MidpointsDepth.Count - 1);

			if (En == null)
				Plurals.WriteEndElement();
		}

		/// <summary>
		/// Called before every write. It flushes only when the top entry is pending, relying on the
		/// stack rule noted at MidpointsDepth.
		/// </summary>
		private void EmbedResources()
		{
			if (MidpointsDepth.Count == 0) return;
			int Pos = MidpointsDepth.Count - 1;
			if (MidpointsDepth[Pos] == null) return;

			ContainsDate();
		}

		internal void GenTypedArg(string LastCallToGo, string ILStart)
		{
			SetDisplayName(LastCallToGo, ILStart, true);
		}

		/// <summary>
		/// Writes nothing when both flags are false, an empty element when Neighborhood is true,
		/// and an element with val="0" when only OptionalValue is true.
		/// </summary>
		internal void TestPing(string Repeatcount, bool OptionalValue, bool Neighborhood)
		{
			if (!OptionalValue && !Neighborhood) return;

			EmbedResources();
			Plurals.WriteStartElement(AddedReturns!, Repeatcount, null!);
			if (OptionalValue && !Neighborhood) CreateLines("val", Neighborhood);
			Plurals.WriteEndElement();
		}
		internal void SetDisplayName(string FormatProvider, string ConcreteType, bool RetryToolTip)
		{
			ApplyBindings(FormatProvider, ConcreteType, RetryToolTip, AddedReturns!, null);
		}

		/// <summary>
		/// With CanRead set and whitespace flagged by AddVariable, it writes the start tag,
		/// xml:space="preserve", the text and the end tag; otherwise it writes a plain element.
		/// ByteProperty is the prefix, LocalEndPoint the local name and RoutePattern the namespace.
		/// </summary>
		internal void ApplyBindings(string LocalEndPoint, string UseDBLocks, bool CanRead, string ByteProperty, string RoutePattern)
		{
			EmbedResources();
			string Contents = AddVariable(UseDBLocks, false, out bool HasSpacesOrEntities);
			if (HasSpacesOrEntities && CanRead)
			{
				Plurals.WriteStartElement(ByteProperty, LocalEndPoint, RoutePattern);
				BuildDoc();
				Plurals.WriteString(Contents);
				Plurals.WriteEndElement();
				return;
			}

			Plurals.WriteElementString(ByteProperty, LocalEndPoint, RoutePattern, Contents);
		}

		internal void FindFieldProps(string SkipLockedRows)
		{
			GetGraphAsync(SkipLockedRows, true);
		}

		/// <summary>
		/// xml:space goes on the current element, so this must be that element's first content.
		/// </summary>
		internal void GetGraphAsync(string UrlPath, bool ForeignKeysSql)
		{
			EmbedResources();
			string Contents = AddVariable(UrlPath, false, out bool HasSpacesOrEnts);
			if (HasSpacesOrEnts && ForeignKeysSql) BuildDoc();
			Plurals.WriteString(Contents);
		}

		/// <summary>
		/// Each helper from here to FromName writes one child element with the default prefix
		/// holding a culture-invariant value: unsigned int, "1"/"0", a double in round-trip "R"
		/// form, or an int.
		/// </summary>
		internal void SetTextEffects(string TaskQueue, uint MidName)
		{
			EmbedResources();
			Plurals.WriteElementString(AddedReturns!, TaskQueue, null!, MidName.ToString(CultureInfo.InvariantCulture));
		}

		internal void WhenTransform(string Postfixes, bool ModelBinders)
		{
			EmbedResources();
			string Contents = ModelBinders? "1" : "0";
			Plurals.WriteElementString(AddedReturns!, Postfixes, null!, Contents);
		}

		internal void TestEnumName(string SkipReason, double InputFile)
		{
			EmbedResources();
			Plurals.WriteElementString(AddedReturns!, SkipReason, null!, InputFile.ToString("R", CultureInfo.InvariantCulture));
		}

		internal void FromName(string Protection, int Expired)
		{
			EmbedResources();
			Plurals.WriteElementString(AddedReturns!, Protection, null!, Expired.ToString(CultureInfo.InvariantCulture));
		}

		#endregion

		/// <summary>
		/// Passes this writer to CrazyEncoder, with the workbook given twice.
		/// </summary>
		internal void NthFrom(BatchSample HasPInvokeInfo, ExcelFile DateTime3, bool OAuthConsumers)
		{
			CrazyEncoder.AddLayoutInfo(DateTime3, this, DateTime3, HasPInvokeInfo, OAuthConsumers);
		}

		internal void IEnumToArray(TRichString RequestedSeats, ExcelFile IsLcid, bool IDoWork)
		{
			CrazyEncoder.EmitThis(IsLcid, this, IsLcid, RequestedSeats, IDoWork);
		}

		/// <summary>
		/// Writes the "1"/"0" attribute only when the value differs from its default.
		/// </summary>
		internal void AddRenderer(string HoistedVariant, bool YesterdayLower, bool HasPublicKey)
		{
			if (YesterdayLower == HasPublicKey)	return;
			CreateLines(HoistedVariant, YesterdayLower);
		}

		/// <summary>
		/// MoveTimeSpan forces the attribute even when the value equals its default.
		/// </summary>
		internal void AddOverrides(string ObjectsLoaded, bool Relation, bool NoEncryption, bool MoveTimeSpan)
		{
			if (Relation == NoEncryption && !MoveTimeSpan) return;
			CreateLines(ObjectsLoaded, Relation);
		}
		internal void CreateLines(string SelectKeyword, bool SourceFilePath)
		{
			string Contents = SourceFilePath? "1" : "0";
			EmbedResources();
			Plurals.WriteAttributeString(SelectKeyword, Contents);
		}


		/// <summary>
		/// Writes "true"/"false" rather than "1"/"0".
		/// </summary>
		internal void Manage(string MessageBuilder, bool ServiceType)
		{
			string Contents = ServiceType? "true" : "false";
			EmbedResources();
			Plurals.WriteAttributeString(MessageBuilder, Contents);
		}

		internal void UpperBound(string ExtraElements, int AtLineStart)
		{
			string Contents = Convert.ToString(AtLineStart, CultureInfo.InvariantCulture);
			EmbedResources();
			Plurals.WriteAttributeString(ExtraElements, Contents);
		}

		internal void TestTearDown(string ContentMD5, int MaxValueCount, int SpaDeepTissue)
		{
			if (MaxValueCount == SpaDeepTissue) return;
			UpperBound(ContentMD5, MaxValueCount);
		}


		internal void Subscribed(string TheGuid1, long AsBsonNull)
		{
			string Contents = Convert.ToString(AsBsonNull, CultureInfo.InvariantCulture);
			EmbedResources();
			Plurals.WriteAttributeString(TheGuid1, Contents);
		}


		internal void FromRgba(string SelectedItem, long ShowAsPopup, long Dependency)
		{
			if (ShowAsPopup == Dependency) return;
			Subscribed(SelectedItem, ShowAsPopup);
		}

		internal void ArrayFields(string KeyRemapMode, double MatcherNames, double StringValue)
		{
			if (MatcherNames == StringValue) return;
			TestBool(KeyRemapMode, MatcherNames);
		}

		/// <summary>
		/// G15 keeps at most 15 significant digits, so 0.1 + 0.2 is written as "0.3".
		/// </summary>
		internal void TestBool(string IsPublished, double UriToNameData)
		{
			string Contents = UriToNameData.ToString("G15", CultureInfo.InvariantCulture);
			EmbedResources();
			Plurals.WriteAttributeString(IsPublished, Contents);
		}

		/// <summary>
		/// Null or empty values write nothing (GdkColorAlpha writes an explicit empty attribute).
		/// Text is escaped in attribute mode, so newlines stay literal.
		/// </summary>
		internal void RewindStream(string Standalone, string BindingParser)
		{
			if (string.IsNullOrEmpty(BindingParser)) return;

			string Contents = AddVariable(BindingParser, true, out bool HasSpacesOrEnts);

			EmbedResources();
			Plurals.WriteAttributeString(Standalone, Contents);

		}

		/// <summary>
		/// Argument order for WriteAttributeString: IntProperty2 is the prefix, OAuthConsumer the
		/// local name, HasFixedSize the namespace and LChevron the value.
		/// </summary>
		internal void FixHoleLinkage(string IntProperty2, string HasFixedSize, string OAuthConsumer, string LChevron)
		{
			EmbedResources();
			Plurals.WriteAttributeString(IntProperty2, OAuthConsumer, HasFixedSize, LChevron);
		}

		/// <summary>
		/// An empty value writes attr="" unless SpaRoom9 is set, in which case RewindStream writes
		/// nothing.
		/// </summary>
		internal void AppendTypeName(string HandlerDef, string WriteLineImpl, bool SpaRoom9)
		{
			if (!SpaRoom9 && string.IsNullOrEmpty(WriteLineImpl)) {GdkColorAlpha(HandlerDef);return;}

			RewindStream(HandlerDef, WriteLineImpl);
		}

		internal void GdkColorAlpha(string LeftMost)
		{
			EmbedResources();
			Plurals.WriteAttributeString(LeftMost, string.Empty);
		}
		/// <summary>
		/// FireInstanceId is the local name and IsInUpdate the namespace; empty values are skipped.
		/// </summary>
		internal void GetErrors(string FireInstanceId, string IsInUpdate, string NumMessages)
		{
			if (string.IsNullOrEmpty(NumMessages)) return;

			string Contents = AddVariable(NumMessages, true, out bool HasSpacesOrEnts);

			EmbedResources();
			Plurals.WriteAttributeString(FireInstanceId, IsInUpdate, Contents);
		}

		/// <summary>
		/// CheckIndex calls this with prefix "xmlns" and an empty namespace to declare a namespace.
		/// </summary>
		internal void CollapseLines(string AfterMap, string CommitID, string BasisSet, string LastMember)
		{
			if (string.IsNullOrEmpty(LastMember)) return;

			string Contents = AddVariable(LastMember, true, out bool HasSpacesOrEnts);

			EmbedResources();
			Plurals.WriteAttributeString(AfterMap, CommitID, BasisSet, Contents);
		}

		/// <summary>
		/// Uppercase hex left-padded with zeros to at least ScopeVariables digits: 255 with width 4
		/// gives "00FF". A negative value gives the 16-digit two's-complement form.
		/// </summary>
		internal void Intern(string Centimeters, long IsInProgress, int ScopeVariables)
		{
			string Contents = Convert.ToString(IsInProgress, 16).ToUpperInvariant();
			if (Contents.Length < ScopeVariables) Contents = Contents.PadLeft(ScopeVariables, '0');
			EmbedResources();

			Plurals.WriteAttributeString(Centimeters, Contents);
		}

		/// <summary>
		/// At least six hex digits. With TargetObject, six digits get "FF" in front (0x123456 gives
		/// "FF123456") and seven are padded with "0" to eight; longer values are written as they
		/// are.
		/// </summary>
		internal void AddRef(string IconSize, long EndCharacters, bool TargetObject)
		{
			string Contents = Convert.ToString(EndCharacters, 16).ToUpperInvariant();

			if (Contents.Length < 6)
				Contents = Contents.PadLeft(6, '0');

			if (TargetObject)
			{
				if (Contents.Length == 6)
					Contents = "FF" + Contents;
				else
					Contents = Contents.PadLeft(8, '0');
			}

			EmbedResources();

			Plurals.WriteAttributeString(IconSize, Contents);
		}

		internal void RecordEvents(string TimeFormatHour, double IconFile, double Friends)
		{
			if (IconFile == Friends) return;
			BoxedArguments(TimeFormatHour, IconFile);
		}

		/// <summary>
		/// Writes the value times 100000, rounded, so 0.5 gives "50000". In the
		/// ElementStart.IsPersistLogs mode it writes thousandths of that number with a percent sign
		/// instead, so 0.5 gives "50%".
		/// </summary>
		internal void BoxedArguments(string SourceFooValue, double ImportFromFile)
		{
			string Contents = ElementStart.IsPersistLogs ?
                Convert.ToString(((int)Math.Round(ImportFromFile * 100000)) / 1000.0, CultureInfo.InvariantCulture) + "%" :
                Convert.ToString((int)Math.Round(ImportFromFile * 100000), CultureInfo.InvariantCulture);

			EmbedResources();
			Plurals.WriteAttributeString(SourceFooValue, Contents);
		}


		/// <summary>
		/// Wraps the angle into 0..360 before writing: -30 becomes 330 and 725 becomes 5, while
		/// exactly 360 stays 360.
		/// </summary>
		internal void TryInvoke(string CreatedType, double Posted, double FirstRun)
		{
			double Value = Posted;
			while (Value < 0)
			{
				Value += 360;
			}
			while (Value > 360)
			{
				Value -= 360;
			}
			MoveTo(CreatedType, Value, FirstRun);
		}

		/// <summary>
		/// Clamps to 0..360 instead of wrapping.
		/// </summary>
		internal void OnDragEnter(string Authorization, double QuitMenuItem, double PreProperty)
		{
			double Value = QuitMenuItem;
			if (Value < 0) Value = 0;
			if (Value > 360) Value = 360;
			MoveTo(Authorization, Value, PreProperty);
		}

		/// <summary>
		/// Clamps to -90..90.
		/// </summary>
		internal void SpawnMethod(string BlobContext, double LocalName, double Department)
		{
			double Value = LocalName;
			if (Value < -90) Value = -90;
			if (Value > 90) Value = 90;
			MoveTo(BlobContext, Value, Department);
		}

		/// <summary>
		/// The default is compared with the scaled value, so WaitingForLock is in 60000ths: 45
		/// against a default of 2700000 writes nothing.
		/// </summary>
		internal void MoveTo(string RealInput, double ImExplicit, double WaitingForLock)
		{
			if (WaitingForLock == (int)Math.Round(ImExplicit * 60000)) return;
			MixinWithArgs(RealInput, ImExplicit);

		}


		/// <summary>
		/// 60000 units per degree, so 1.5 becomes 90000.
		/// </summary>
		internal void MixinWithArgs(string WhitelistHosts, double PrefixText)
		{
			UpperBound(WhitelistHosts, (int)Math.Round(PrefixText * 60000));
		}


		internal void PreserveTag(string DateRangeType, TCellAddress SubValue)
		{
            if (SubValue == null) return;
                RewindStream(DateRangeType, SubValue.CellRef);
		}
		internal void Test0x0x0(string NotIgnored, TXlsCellRange Placement, bool Fullscreen)
		{
			if (Placement == null) return;
			RewindStream(NotIgnored, CanProcess1(Placement, Fullscreen));
		}


		/// <summary>
		/// With SensorId false the range is taken as zero-based and shifted up by one. A
		/// single-cell range yields one reference; otherwise the two corners are joined by the
		/// formula range separator.
		/// </summary>
		private static string CanProcess1(TXlsCellRange ResponseText, bool SensorId)
		{
			int Inc = SensorId? 0 : 1;
            TCellAddress TopLeft = new TCellAddress(ResponseText.Top + Inc, ResponseText.Left + Inc);
			TCellAddress BottomRight = new TCellAddress(ResponseText.Bottom + Inc, ResponseText.Right + Inc);
			string Left = TopLeft.CellRef;
			string Right = BottomRight.CellRef;
			return Left == Right ? Left : Left + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + Right;
		}
		internal void FindBundle(string KeyString, TXlsCellRange[]? EscChar, bool SecondsRunning)
		{
			if (EscChar == null) return;
			string Sref = Reposition(EscChar, SecondsRunning);
			RewindStream(KeyString, Sref);
		}

		/// <summary>
		/// References of all non-null ranges, separated by single spaces; a null array gives "".
		/// </summary>
		internal static string Reposition(TXlsCellRange[]? ActiveText, bool Touched)
		{
			if (ActiveText == null) return "";
			StringBuilder Result = new StringBuilder();
			foreach (var Ranges in ActiveText)
				if (Ranges != null)
				{
					if (Result.Length > 0) Result.Append(' ');
					Result.Append(CanProcess1(Ranges, Touched));
				}

			return Result.ToString();
		}

		internal static string GetRecipients(TDrawingCoordinate QueryOperators)
		{
			return QueryOperators.Emu.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Skipped when there is no value or when it equals the default in EMU.
		/// </summary>
		public void GenericEnum(string BodyExpression, TDrawingCoordinate? ByExpressions, int IsBuffering)
		{
			if (!ByExpressions.HasValue) return;
			if (ByExpressions.Value.Emu == IsBuffering) return;
			RewindStream(BodyExpression, GetRecipients(ByExpressions.Value));
		}
		/// <summary>
		/// Writes r:name in the ElementStart.ShardRouter namespace, with the relationship id from
		/// source TravelMode to target ArgumentTypes.
		/// </summary>
		internal void SearchForTab(string ExpiresColumn, string TravelMode, string ArgumentTypes)
		{
			string relId = GetKeyInput(TravelMode, ArgumentTypes, false);
			EmbedResources();
			Plurals.WriteAttributeString("r", ExpiresColumn, ElementStart.ShardRouter, relId);
		}

		/// <summary>
		/// Writes a raw fragment. If the fragment declares the default prefix for a namespace that
		/// the writer already binds to that prefix (directly or after CheckIsFaulted's conversion),
		/// that declaration is cut out. With prefix "x" bound to "U", ` xmlns:x="U"` is removed.
		/// Only the first such declaration is examined.
		/// </summary>
		internal void GetVariables(string HasWarnings)
		{
			EmbedResources();

			if (!string.IsNullOrEmpty(AddedReturns))
			{
				string tofind = " xmlns:" + AddedReturns + "=\"";
				int pos = HasWarnings.IndexOf(tofind, StringComparison.Ordinal);
				if (pos > 0)
				{
					var sub = HasWarnings.Substring(pos + tofind.Length);
					int epos = sub.IndexOf("\"", StringComparison.Ordinal);
					if (epos > 0)
					{
						sub = sub.Substring(0, epos);
						string? Exists = Plurals.LookupPrefix(sub);
                        if (string.IsNullOrEmpty(Exists)) Exists = Plurals.LookupPrefix(CheckIsFaulted(sub));

						if (AddedReturns == Exists)
							HasWarnings = HasWarnings.Remove(pos, tofind.Length + sub.Length + 1);
					}
				}
			}
			Plurals.WriteRaw(HasWarnings);
		}

		/// <summary>
		/// Converts the namespace URI with one of two CapturedKind methods, chosen by
		/// ElementStart.IsPersistLogs.
		/// </summary>
		private string CheckIsFaulted(string ResultUrl)
		{
			if (ElementStart.IsPersistLogs) return CapturedKind.ReadXmlIdent(ResultUrl);
			return CapturedKind.NoEndComment(ResultUrl);
		}

		internal void ConvertBlock(LeafChar AllHidden)
		{
			FileUpdated(AllHidden, null, null);
		}
		/// <summary>
		/// Goes through the entries of HostName, or only up to the first written match of TryEnd
		/// (case-insensitive), and skips names listed in SetupState. An entry with a wrapper gets
		/// it opened with its attributes, writes itself through SkipEOL, and then the wrapper is
		/// closed.
		/// </summary>
		internal void FileUpdated(LeafChar HostName, string? TryEnd, string[]? SetupState)
		{
			if (HostName == null) return;
			EmbedResources();

			for (int i = 0; i < HostName.RBraceToken; i++)
				if (TryEnd == null || string.Equals(HostName[i].TestAddressOf(), TryEnd, StringComparison.OrdinalIgnoreCase))
				{
					if (AppendCount(SetupState, HostName[i].TestAddressOf())) continue;
					SourceWithList? Bi = HostName[i].AtLeastOne();
					bool HasEncodingData = Bi.GetByOID != null;
					if (HasEncodingData)
					{
						// Written at once, so the FixHoleLinkage attributes that follow land on
						// this wrapper.
						ApplyMisfire(Bi.GetByOID!, Bi.DeclSecurity, false, Bi.BuildContent);

						foreach (var el in Bi.FOREACH)
							FixHoleLinkage(el.BaseTp, el.ReceivingSpeed, el.ParentVisitor, el.Collection);
					}

					HostName[i].SkipEOL(this);

					if (HasEncodingData) ElemMatch();
					// A match skipped through SetupState does not end the search; only a written
					// one does.
					if (TryEnd != null) break;
				}
		}
		/// <summary>
		/// Case-insensitive membership test; a null list excludes nothing.
		/// </summary>
		private bool AppendCount(string []? BaseDirectory, string ShowTitleBar)
		{
           if (BaseDirectory == null) return false;
            foreach (var el in BaseDirectory)
                if (string.Equals(el, ShowTitleBar, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
		}

		/// <summary>
		/// Opens mc:AlternateContent at once; the caller closes it with ElemMatch.
		/// </summary>
		internal void TrueReturnsT()
		{
			ApplyMisfire("AlternateContent", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
		}

		/// <summary>
		/// Opens mc:Fallback for 2003 and 2007, or mc:Choice for 2010 with a namespace declaration
		/// and a Requires attribute naming it (a14 when RParToken is set, otherwise x14). Any other
		/// format raises an internal error. The caller closes the element with ElemMatch.
		/// </summary>
		internal void CheckIndex(TExcelFileFormat SendQueueSize, bool RParToken)
		{
			switch (SendQueueSize)
			{
				case TExcelFileFormat.v2003:
				case TExcelFileFormat.v2007:
					ApplyMisfire("Fallback", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
					break;

				case TExcelFileFormat.v2010:
					ApplyMisfire("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
					if (RParToken)
					{
						CollapseLines("xmlns", "a14", string.Empty, "http://schemas.microsoft.com/office/drawing/2010/main");
						RewindStream("Requires", "a14");
					}
					else
					{
						CollapseLines("xmlns", "x14", string.Empty, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
						RewindStream("Requires", "x14");
					}
					break;

					case TExcelFileFormat.v2013:
					case TExcelFileFormat.v2019:
					case TExcelFileFormat.v2021:
					case TExcelFileFormat.v2023:
					default:
					XlsMessages.ThrowException(XlsErr.ErrInternal);
					break;
			}
		}
		/// <summary>
		/// Same as the 2010 branch of CheckIndex, with a caller-given prefix and namespace.
		/// </summary>
		internal void MissingMemeber(string ClosingBracket, string ExceptionInfo)
		{
			ApplyMisfire("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
			CollapseLines("xmlns", ClosingBracket, string.Empty, ExceptionInfo);
			RewindStream("Requires", ClosingBracket);
		}


		#region IDisposable Members

		/// <summary>
		/// Writes the queued raw parts, closes the writer, then calls the part store's
		/// ForwardRequest. Parts queued by TestLimit are written only here or in FillCollection.
		/// </summary>
		public void Dispose()
		{
			AddMessageImpl();

			if (Plurals != null) Plurals.Close();
			PTable?.ForwardRequest();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Copies a part and then, recursively, its child parts. The new name comes from
		/// CallMoveNext and is made unique by GetTypeId. At the top level (IsPreserveSig) the
		/// relationship is added through DoCompare, keyed by ExtraHigh plus CheckpointBuf. For
		/// children, the id from TestSetAliases must equal the stored Encoders value, or an
		/// internal error is raised.
		/// </summary>
		internal void Prefers(string NotMapped2, AadGroupMember IndentLevel, bool IsPreserveSig)
		{
			string oldId = CallMoveNext(NotMapped2, IndentLevel.Tokenizer.CheckpointBuf);
            oldId = GetTypeId(oldId);
			if (IsPreserveSig)
			{
				DoCompare(NotMapped2, oldId, IndentLevel.Tokenizer.AddRole, IndentLevel.Tokenizer.GroupCommon, ExtraHigh + IndentLevel.Tokenizer.CheckpointBuf);
			}
			else
			{
				string? newRelId = TestSetAliases(NotMapped2, oldId, IndentLevel.Tokenizer.AddRole, IndentLevel.Tokenizer.GroupCommon, ExtraHigh + oldId, IndentLevel.Tokenizer.Encoders);
				if (newRelId != IndentLevel.Tokenizer.Encoders)
					FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			// GetTypeId has already picked a name outside the used set, so registering it here
			// succeeds; queued raw parts are written first.
			Stream s = FillCollection(oldId, IndentLevel.DivInteger);
			if (IndentLevel.WowBuffer != null)
				s.Write(IndentLevel.WowBuffer, 0, IndentLevel.WowBuffer.Length);
            // Each child is copied with the new part as its source.
            foreach (var el in IndentLevel.ResetPassword)
				Prefers(oldId, el, false);
		}

		#endregion

		/// <summary>
		/// Flushes the writer without closing the part.
		/// </summary>
		internal void AssetPaths()
		{
			Plurals.Flush();
		}
    }
    #endregion

}
