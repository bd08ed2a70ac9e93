/*
 * Writes the parts of an Office Open XML package and the relationships between them. Callers open
 * a part with FindPlugin or PortInUse, stream elements, attributes and text through the shared
 * XmlWriter, and finish with SetChildByRole. The next part opened closes the previous writer.
 * Elements can be pushed as pending and are only written once content or an attribute reaches
 * them, so empty optional elements are never emitted. Binary parts are either written at once or
 * queued until the current XML part is closed. Relationship ids come from per-source tables that
 * are created on demand, and part names are tracked so that none is written twice.
 */
namespace FlexCel.XlsAdapter
{
	#region Using Directives
	using System;
	using System.IO;
	using System.Text;
	using FlexCel.Core;
	using System.Xml;
	using System.Collections.Generic;
	using System.Globalization;

	#endregion //Using Directives

	/// <summary>
	/// Allows to write into Xlsx parts.
	/// In Office Open XML, reader systems are required to ignore unrecognised XML.
	/// This can be used to allow other applications to
	/// store extra reserved XML that is ignored by FlexCel.
	/// An API user doesnt normally need to use this class, it is used by FlexCel to save the files.
	/// Misuse this class could result in corrupted files.
	/// </summary>
	internal sealed class StatController: TextType, IDisposable
	{
		/// <summary>
		/// Prepended to the ids passed to ToColor and AlterUrl when AllTaskGroups copies a tree of
		/// parts.
		/// </summary>
		internal const string Pinned = "\0\u0003";

		/// <summary>
		/// Prefix handed to the relationship tables when they build ids; the constructor sets it to
		/// "rId" or "flId".
		/// </summary>
		readonly string CallCache;
		/// <summary>
		/// XML writer for the current part. It is null between parts, and every write method
		/// assumes it is open.
		/// </summary>
		XmlWriter BigInt;
		/// <summary>
		/// Package the parts and relationships go into. It stays null when the constructor receives
		/// a null stream.
		/// </summary>
		readonly NotHandled Varpop;
		/// <summary>
		/// Part most recently opened by FindPlugin; Brands and AddReader read its name.
		/// </summary>
		FileSystemFile RemovedText;
		/// <summary>
		/// Stack of open elements, pushed by NDCBottomTest and popped by CreateJson. A null entry
		/// has already been written to the writer; a non-null entry is still pending.
		/// </summary>
		readonly List<BusRun> TheJson;
		/// <summary>
		/// Binary parts queued by ParseBarrier. WriteUtf8Bytes writes them out when the next part
		/// is opened or on Dispose.
		/// </summary>
		readonly List<RgbFixture> CodeRVA;
		/// <summary>
		/// Next number to hand out for each numbered part base name, used by StopReaders.
		/// </summary>
		readonly Dictionary<string, int> ObjectStart;
		/// <summary>
		/// Namespace prefix used for most elements this class writes; ImportMethod also uses it to
		/// drop repeated namespace declarations.
		/// </summary>
		internal string ProfilingOff;
		readonly XmlWriterSettings NameTerminator;
		/// <summary>
		/// Every part name written so far. SetupDocuments rejects duplicates, and ParseOnes picks
		/// names outside this set.
		/// </summary>
		readonly HashSet<string> VstsScope = new HashSet<string>();
		/// <summary>
		/// Relationship tables keyed by source name; GetBase and ShowBalloonTip create them on
		/// first use.
		/// </summary>
		readonly Dictionary<string, TrieNode> DevFabric = new Dictionary<string, TrieNode>();

		#region Constructors

		/// <summary>
		/// Creates a new writer.
		/// </summary>
		/// <param name="consumerInterface">The stream with the zip file where the parts are written.</param>
		/// <param name="reserved">Not used.</param>
		/// <param name="needDetail">True if relationship ids start with rId. False if they start with flId.</param>
		/// <param name="idCache">Passed to the base class.</param>
		public StatController(Stream consumerInterface, bool reserved, bool needDetail, DMDSLBase idCache)
			: base(idCache)
		{
			// A null stream is accepted; no package is created in that case, so methods that write
			// parts cannot be used.
			if (consumerInterface != null)
			{
				if (!consumerInterface.CanRead) XlsMessages.ThrowException(XlsErr.ErrStreamNeedsReadAccess);
				Varpop = new NotHandled(consumerInterface);
			}
			ObjectStart = new Dictionary<string, int>();
			TheJson = new List<BusRun>();
			CodeRVA = new List<RgbFixture>();

			NameTerminator = new XmlWriterSettings();
			// UTF-8 without a byte order mark. CloseOutput is false, so closing the XmlWriter
			// leaves the part stream open for the package to handle.
			NameTerminator.Encoding = new UTF8Encoding(false);
			NameTerminator.CloseOutput = false;

			if (needDetail)
			{
				CallCache = "rId";
				return;
			}

			CallCache = "flId";
		}
		#endregion //Constructors

		/// <summary>
		/// Builds the descriptor for a new sheet part: a freshly numbered part name, its content
		/// type, relationship type and root element name. Each call uses up one number for that
		/// sheet kind. Unhandled sheet types raise an internal error.
		/// </summary>
		internal FlexCel.Core.QueryLetClause RequestStartup(TSheetType sheetType, bool isUnknownBang)
		{
			switch (sheetType)
			{
				case TSheetType.Worksheet:
					return new FlexCel.Core.QueryLetClause(StopReaders("/xl/worksheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml", Asset2.HtmlFeedCodec, "worksheet");

				case TSheetType.Chart:
					return new FlexCel.Core.QueryLetClause(StopReaders("/xl/chartsheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml", Asset2.PostIncrement, "chartsheet");

				case TSheetType.Dialog:
					return new FlexCel.Core.QueryLetClause(StopReaders("/xl/dialogsheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml", Asset2.NullObject, "dialogsheet");

				case TSheetType.Macro:
                    // A macro sheet flagged by isUnknownBang gets the "intlsheet" naming, with its
                    // own counter and its own content and relationship types.
                    if (isUnknownBang) return new FlexCel.Core.QueryLetClause(StopReaders("/xl/macrosheets/intlsheet"), "application/vnd.ms-excel.intlmacrosheet+xml", "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet", "macrosheet");
                    return new FlexCel.Core.QueryLetClause(StopReaders("/xl/macrosheets/sheet"), "application/vnd.ms-excel.macrosheet+xml", "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet", "macrosheet");

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
			}
		}

		/// <summary>
		/// Returns the next numbered file name for a base path. Example: the first call with
		/// "/xl/worksheets/sheet" gives "/xl/worksheets/sheet1.xml" and stores 2; the second reads
		/// 2, stores 3, and gives "sheet2.xml".
		/// </summary>
		private string StopReaders(string listName)
		{
			int ix;
			if (ObjectStart.TryGetValue(listName, out ix))
			{
				ObjectStart[listName]++;
			}
			else
			{
				ix = 1;
				ObjectStart[listName] = 2;
			}

			return GetLeaseStatus(listName, ix);
		}

        /// <summary>
        /// Builds the name as base + number + ".xml", with the number formatted in the invariant
        /// culture so that locale digit settings never change a part name.
        /// </summary>
        static internal string GetLeaseStatus(string commandName, int requestId)
		{
            return commandName + requestId.ToString(CultureInfo.InvariantCulture) + ".xml";
		}

		/// <summary>
		/// Opens a new part and attaches the XML writer to it, using the shared UTF-8 settings with
		/// a declaration.
		/// </summary>
		internal void PortInUse(string fileName, string encoding)
		{
			Stream s = FindPlugin(fileName, encoding);
			BigInt = XmlWriter.Create(s, NameTerminator);
		}

        /// <summary>
        /// Points the writer at a caller-supplied stream instead of a package part. No XML
        /// declaration is written and the stream stays open, so this suits writing fragments.
        /// </summary>
        internal void DwordDivMod(Stream stream, Encoding encoding)
		{
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
			xmlWriterSettings.OmitXmlDeclaration = true;
			xmlWriterSettings.CloseOutput = false;
			xmlWriterSettings.Encoding = encoding;

			BigInt = XmlWriter.Create(stream, xmlWriterSettings);
		}

        /// <summary>
        /// Closes any open XML writer before anything else. It then writes the queued binary parts,
        /// registers the name and creates the part, whose stream is returned. A name already used
        /// raises an internal error from SetupDocuments.
        /// </summary>
        internal Stream FindPlugin(string fileName, string contentType)
		{
			if (BigInt != null)
			{
				BigInt.Close();
				BigInt = null;
			}
			WriteUtf8Bytes();
			SetupDocuments(fileName);
            RemovedText = Varpop.AsByteArray(fileName, contentType);
			return RemovedText.GetTfPos();
		}

		private void SetupDocuments(string fileName)
		{
			if (VstsScope.Contains(fileName))
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			VstsScope.Add(fileName);
		}


		/// <summary>
		/// Returns suggestedName if unused. Otherwise it splits off the extension and at most five
		/// trailing digits, then counts up from those digits until it finds a free name. Example:
		/// with "image1.png" and "image2.png" taken, "image1.png" gives prefix "image", n = 1, then
		/// tries "image2.png" and returns "image3.png". A name with no dot has an empty extension.
		/// </summary>
		internal string ParseOnes(string suggestedName)
		{
			if (!VstsScope.Contains(suggestedName)) return suggestedName;

			string r = suggestedName;
			int dotIx = r.LastIndexOf('.');
			if (dotIx < 0) dotIx = r.Length;

			string ext = dotIx < r.Length ? r.Substring(dotIx) : "";

			int ix = dotIx - 1;
			while (ix >= 0 && r[ix] >= '0' && r[ix] <= '9' && (dotIx - ix) < 6) ix--;
			string pref = r.Substring(0, ix + 1);

			int n = 0;
			if (ix + 1 < dotIx)
			{
				n = int.Parse(r.Substring(ix + 1, dotIx - (ix + 1)), NumberStyles.Integer);
			}

			do
			{
				// Once the counter passes 2^30 - 1, an "a" is put in front of the extension and
				// counting restarts at 1, which keeps n from overflowing.
				if (n > 1073741823)
				{
					ext = "a" + ext;
					n = 0;
				}
				n++;
				r = pref + n.ToString(CultureInfo.InvariantCulture) + ext;
			} while (VstsScope.Contains(r));

			return r;
		}

		/// <summary>
		/// Writes every queued binary part through SetStaticType and then empties the queue.
		/// SetLifetime closes any open XML writer first, so the current XML part is finished before
		/// the queued parts are written.
		/// </summary>
		private void WriteUtf8Bytes()
		{
			foreach (RgbFixture io in CodeRVA)
			{
				string s = io.SentBytesTotal;
				SetStaticType(s, io.Cnested, io.MessageElement);
			}
			CodeRVA.Clear();
		}

        internal void SetStaticType(string fileName, string contentType, byte[] data)
		{
			SetLifetime(fileName, contentType, data, 0);
		}

        /// <summary>
        /// Queues a part instead of writing it, so it can be registered while an XML part is still
        /// open. The queued items are passed on to SetStaticType when flushed.
        /// </summary>
        internal void ParseBarrier(string addedFile, string fileName, byte[] data)
		{
			CodeRVA.Add(new RgbFixture(addedFile, fileName, data));
		}

        /// <summary>
        /// Closes the current XML writer and clears the current part, then writes data from offset
        /// to its end as a whole new part. Null data produces an empty part. The stream is disposed
        /// right away because nothing more is written to it.
        /// </summary>
        internal void SetLifetime(string fileName, string contentType, byte[] data, int offset)
		{
			if (BigInt != null)
			{
				BigInt.Close();
				BigInt = null;
			}
			RemovedText = null;
			SetupDocuments(fileName);

			using (Stream s = Varpop.AsByteArray(fileName, contentType).GetTfPos())
			{
				if (data != null)
				{
					s.Write(data, offset, data.Length - offset);
				}
			}
		}

		/// <summary>
		/// Looks up, or creates, the relationship table for sheetName and gets from it the id for
		/// fileName, built with the prefix chosen in the constructor.
		/// </summary>
		public string GetBase(string sheetName, string fileName, bool editing)
		{
			TrieNode s;
			if (!DevFabric.TryGetValue(sheetName, out s))
			{
				s = new TrieNode();
				DevFabric.Add(sheetName, s);
			}
			return s.SetModel(CallCache, fileName, editing);
		}

		/// <summary>
		/// Same lookup-or-create as GetBase, but asks the table through ResolveUrl, passing both
		/// the original and the new file name.
		/// </summary>
		public string ShowBalloonTip(string sheetName, string origFileName, string fileName, bool includeInZip)
		{
			TrieNode s;
			if (!DevFabric.TryGetValue(sheetName, out s))
			{
				s = new TrieNode();
				DevFabric.Add(sheetName, s);
			}
			return s.ResolveUrl(CallCache, origFileName, fileName, includeInZip);
		}

		/// <summary>
		/// Records a relationship whose target is the current part. With a null sheetName the
		/// source is the package root, so the target path is made relative to the root; otherwise
		/// it is made relative to sheetName.
		/// </summary>
		internal void AddReader(string sheetName, string fileName)
		{
			string relPath;
			if (sheetName == null)
			{
				relPath = TearDown(String.Empty, RemovedText.GeneratedCss);
				Varpop.ReadSection("", relPath, MvxViewModel.RefCount, fileName, GetBase("", RemovedText.GeneratedCss, true));
			}
			else
			{
				string relPath2 = TearDown(sheetName, RemovedText.GeneratedCss);
				Varpop.ReadSection(sheetName, relPath2, MvxViewModel.RefCount, fileName, GetBase(sheetName, RemovedText.GeneratedCss, true));
			}
		}

		/// <summary>
		/// Returns true only when a table already exists for sheetName and its RemoveMappings
		/// reports id. Callers then skip writing the relationship.
		/// </summary>
		private bool AddAll(string sheetName, string id)
		{
			TrieNode t;
			if (DevFabric.TryGetValue(sheetName, out t) && t.RemoveMappings(id))
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// Adds a relationship from the current part to fileName, unless the current part's table
        /// reports it through AddAll.
        /// </summary>
        internal void AssignSetting(string fileName, MvxViewModel commandType, string id)
		{
			if (AddAll(Brands, fileName)) return;
			Varpop.ReadSection(Brands, fileName, commandType, id, GetBase(Brands, fileName, true));
		}

		internal void Aggregate(string parentFileName, string fileName, MvxViewModel commandType, string id)
		{
			if (AddAll(parentFileName, fileName)) return;
			Varpop.ReadSection(parentFileName, fileName, commandType, id, GetBase(parentFileName, fileName, true));
		}

		/// <summary>
		/// Registers the relationship under idxFileName but writes xmlFileName as its target, so
		/// the lookup key and the stored path can differ.
		/// </summary>
		internal void ToColor(string parentFileName, string xmlFileName, MvxViewModel commandType, string anchorId, string idxFileName)
        {
            if (AddAll(parentFileName, idxFileName)) return;
            Varpop.ReadSection(parentFileName, xmlFileName, commandType, anchorId, GetBase(parentFileName, idxFileName, true));
        }

		/// <summary>
		/// Always writes the relationship and returns the id chosen by ShowBalloonTip.
		/// AllTaskGroups compares this id with the one it expects.
		/// </summary>
		internal string AlterUrl(string fileName, string xmlFileName, MvxViewModel commandType, string anchorId, string relFileName, string thisFileName)
		{
            string relId = ShowBalloonTip(fileName, relFileName, thisFileName, true);
            Varpop.ReadSection(fileName, xmlFileName, commandType, anchorId, relId);
			return relId;
		}

		/// <summary>
		/// Name of the current part; a part must have been opened through FindPlugin.
		/// </summary>
		internal string Brands
		{
            get { return RemovedText.GeneratedCss; }
		}

        /// <summary>
        /// Character encoding used by the current XML writer.
        /// </summary>
        public Encoding LastEvent
		{
            // Requires an open writer; throws when no part is open.
            get
            {
                return BigInt.Settings.Encoding;
            }
        }
		#region Public Static Methods

		/// <summary>
		/// Creates a relative path from an uri.
		/// </summary>
		/// <param name="absolutePath">The uri where the relative path will be based on.</param>
		/// <param name="relToThisPath">The uri where the relative path is computed from.</param>
		/// <returns>A relative path from absolutePath to relToThisPath.</returns>
		internal static string TearDown(string absolutePath, string relToThisPath)
		{
			// Both paths are appended to a fake absolute host so that Uri can compute the relative
			// form. Example: ("/xl/workbook.xml", "/xl/worksheets/sheet1.xml") gives
			// "worksheets/sheet1.xml", and an empty base gives the target without its leading
			// slash.
			Uri relToUri = new Uri("http://root" + absolutePath);
			Uri uri = new Uri("http://root" + relToThisPath);
			return relToUri.MakeRelativeUri(uri).ToString();
		}

		#endregion

		/// <summary>
		/// Escapes characters that cannot appear literally as _xHHHH_. These are controls up to
		/// 0x20 other than tab and space (and other than newline when fix3 is false), plus 0xFFFE
		/// and 0xFFFF. An underscore that starts a literal "_xHHHH_" is escaped as well, so readers
		/// do not decode it. isBadChar is set when whitespace leads, trails or repeats, which means
		/// the text needs xml:space="preserve". Example: "a\rb" becomes "a_x000D_b", and "_x0041_"
		/// becomes "_x005F_x0041_".
		/// </summary>
		static private string Test2x2(string s, bool fix3, out bool isBadChar)
		{
			isBadChar = false;

			// Null or empty input comes back unchanged, with isBadChar false.
			if (string.IsNullOrEmpty(s)) return s;
			StringBuilder sb = null;
			int ix = 0;

			// Starts true so that whitespace at the very start counts as bad, just like whitespace
			// after whitespace.
			bool whites = true;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] <= 0x20 || s[i] >= 0xFFFE)
                {
                    if (s[i] == '\t' || s[i] == ' ' || (!fix3 && s[i] == '\n'))
                    {
                        if (whites)
                        {
                            isBadChar = true;
                        }
                        else
                        {
                            whites = true;
                        }
                        continue;
                    }
                    else
                    {
                        whites = false;
                    }
                }
                else
                {
                    whites = false;
                    if (s[i] == '_' && i + 6 < s.Length && s[i + 1] == 'x' && s[i + 6] == '_')
                    {
                        bool isHex = true;
                        for (int j = i + 2; j < i + 6; j++)
                        {
                            if ((s[j] < '0' || s[j] > '9') && (s[j] < 'a' || s[j] > 'f') && (s[j] < 'A' || s[j] > 'F'))
                            {
                                isHex = false;
                                break;
                            }
                        }
                        if (!isHex) continue;
                    }
                    else
                    {
                        continue;
                    }
                }

                // The builder is only allocated on the first character that needs changing;
                // strings that need nothing come back as the same instance.
                if (sb == null) sb = new StringBuilder(s.Length + 30);
                sb.Append(s, ix, i - ix);
                switch (s[i])
                {
                    case '\t':
                        sb.Append('\t');
                        break;

                    case '\n':
                        sb.Append('\n');
                        break;

                    // Writes the UTF-16 code as four uppercase hex digits, e.g. '_' becomes
                    // "_x005F_".
                    default:
                        sb.Append("_x");
                        sb.Append(((int)s[i]).ToString("X4", CultureInfo.InvariantCulture));
                        sb.Append('_');
                        break;
                }

                ix = i + 1;
            }

			// Whitespace at the end also requires preservation.
			if (whites)
			{
				isBadChar = true;
			}

			if (sb == null) return s;
			sb.Append(s, ix, s.Length - ix);
			return sb.ToString();

		}


		/// <summary>
		/// Must be called while the element's start tag is still open, before any text is written
		/// into it.
		/// </summary>
		private void FilteredFilter()
		{
			BigInt.WriteAttributeString("xml", "space", null, "preserve");
		}

		/// <summary>
		/// Starts a part with a standalone declaration. XmlWriter treats the two-argument form as
		/// (local name, namespace), so prefix is used as the root element's local name. The r
		/// namespace is declared on the root only when asked.
		/// </summary>
		internal void ReadAndResolve(string prefix, bool interceptorAdded)
		{
			BigInt.WriteStartDocument(true);
			BigInt.WriteStartElement(prefix, Asset2.MasTable);
			if (interceptorAdded)
			{
				BigInt.WriteAttributeString("xmlns", "r", null, Asset2.GraphBaseUrl);
			}

		}

		/// <summary>
		/// Arguments go to the writer in the order prefix, local name, namespace URI.
		/// </summary>
		internal void SimpleEdit2(string result, string prefix, string contentType)
		{
			BigInt.WriteStartDocument(true);
			BigInt.WriteStartElement(prefix, result, contentType);
		}

		/// <summary>
		/// Closes the root element and ends the document. This pairs with ReadAndResolve or
		/// SimpleEdit2.
		/// </summary>
		internal void SetChildByRole()
		{
			BigInt.WriteEndElement();
			BigInt.WriteEndDocument();
		}

		/// <summary>
		/// Pushes a pending element in the ProfilingOff namespace. It appears in the output only if
		/// something is later written inside it.
		/// </summary>
		internal void GetModuleName(string prefix)
		{
			ResetColor(prefix, true);
		}

        internal void ResetColor(string prefix, bool ignoreDelegates)
		{
			FindVariable(prefix, ProfilingOff, ignoreDelegates);
		}

        internal void FindVariable(string prefix, string p, bool current)
        {
            NDCBottomTest(prefix, p, current, null);
        }

        /// <summary>
        /// Pushes an element. With preserveWS false, it and every pending ancestor are written
        /// immediately; with true, it waits until RedirectTo is triggered by content.
        /// </summary>
        internal void NDCBottomTest(string name, string prefix, bool preserveWS, string namespaceURI)
        {
            TheJson.Add(new BusRun(name, prefix, namespaceURI));

            if (!preserveWS) Reduce();
		}

		/// <summary>
		/// Writes every pending element in stack order and marks each one written by nulling it.
		/// Non-null entries are always a suffix of the stack, because new entries go on the end and
		/// this loop writes them all.
		/// </summary>
		private void Reduce()
		{
			for (int i = 0; i < TheJson.Count; i++)
			{
				if (TheJson[i] != null)
				{
					if (TheJson[i].BasePriority != null || TheJson[i].CapturedName != null)
					{
						BigInt.WriteStartElement(TheJson[i].BasePriority, TheJson[i].SpanMap, TheJson[i].CapturedName);
					}
					else
					{
						BigInt.WriteStartElement(TheJson[i].SpanMap);
					}
					TheJson[i] = null;
				}
			}
		}

        /// <summary>
        /// Pops the innermost element. An end tag is only written if its start tag was written; a
        /// pending element that never got content is dropped without a trace.
        /// </summary>
        internal void CreateJson()
        {
            BusRun n = TheJson[TheJson.Count - 1];
            TheJson.RemoveAt(TheJson.Count - 1);

            if (n == null) BigInt.WriteEndElement();
        }

		/// <summary>
		/// Checking only the last entry is enough, because pending entries always form the tail of
		/// the stack. Every write method calls this first, so attributes and text land on the
		/// correct, now open, element.
		/// </summary>
		private void RedirectTo()
		{
			if (TheJson.Count == 0 || TheJson[TheJson.Count - 1] == null) return;
			Reduce();
		}

		internal void GetTextLine(string roomId, string value)
		{
			LookupVar(roomId, value, true);
		}

		/// <summary>
		/// Writes an empty element only if one of the flags is set. Traced: th true gives
		/// &lt;name/&gt;, while interceptorAdded alone gives &lt;name val="0"/&gt;, since th is
		/// false in that branch.
		/// </summary>
		internal void ParseEquals(string prefix, bool interceptorAdded, bool th)
		{
			if (interceptorAdded || th)
			{
				RedirectTo();
				BigInt.WriteStartElement(ProfilingOff, prefix, null);
				if (interceptorAdded && !th)
				{
					GetSection("val", th);
				}
				BigInt.WriteEndElement();
			}
		}

		internal void LookupVar(string roomId, string value, bool preserveWS)
		{
			TryAction(roomId, value, preserveWS, ProfilingOff, null);
		}

		/// <summary>
		/// Writes a complete text element. Text that needs preservation gets xml:space="preserve"
		/// only if preserveWS is set; otherwise it is written as-is with WriteElementString. The
		/// arguments map to prefix, local name and namespace.
		/// </summary>
		internal void TryAction(string prefix, string data, bool preserveWS, string namespaceId, string result)
		{
			RedirectTo();
			bool isSpace;
			string toWrite = Test2x2(data, false, out isSpace);
			if (isSpace && preserveWS)
			{
				BigInt.WriteStartElement(namespaceId, prefix, result);
				FilteredFilter();
				BigInt.WriteString(toWrite);
				BigInt.WriteEndElement();
			}
			else
			{
				BigInt.WriteElementString(namespaceId, prefix, result, toWrite);
			}
		}

        internal void PopulateForm(string data)
        {
            WriteBySize(data, true);
        }

		/// <summary>
		/// Writes text into the current element. The xml:space attribute has to come before the
		/// text, while the start tag is still open.
		/// </summary>
		internal void WriteBySize(string data, bool preserveWS)
		{
			RedirectTo();
			bool isSpace;
			string toWrite = Test2x2(data, false, out isSpace);
			if (isSpace && preserveWS)
			{
				FilteredFilter();
			}
			BigInt.WriteString(toWrite);
		}

		internal void CreateGeometry(string prefix, uint data)
		{
			RedirectTo();
            BigInt.WriteElementString(ProfilingOff, prefix, null, data.ToString(CultureInfo.InvariantCulture));
		}


		/// <summary>
		/// Writes booleans as "1" and "0".
		/// </summary>
		internal void SetMetadata(string prefix, bool data)
		{
			RedirectTo();
			string newVal = data ? "1" : "0";
			BigInt.WriteElementString(ProfilingOff, prefix, null, newVal);
		}

		internal void VerifyFileHash(string prefix, double data)
		{
			RedirectTo();
			// The "R" format round-trips the double, so the exact value is kept in element
			// content.
			BigInt.WriteElementString(ProfilingOff, prefix, null, data.ToString("R", CultureInfo.InvariantCulture));
		}

		internal void LoadMembers(string prefix, int data)
		{
			RedirectTo();
			BigInt.WriteElementString(ProfilingOff, prefix, null, data.ToString(CultureInfo.InvariantCulture));
		}

        internal void CheckText(StopBuilder conductor, ExcelFile xls, bool visible)
        {
            ReplayNetwork.VerifyHost(xls, this, xls, conductor, visible);
        }

        internal void GenerateDigest(TRichString data, ExcelFile xls, bool preserveWS)
        {
            ReplayNetwork.OnLaunched(xls, this, xls, data, preserveWS);
        }

		/// <summary>
		/// Writes the attribute only when the value differs from the default in data2.
		/// </summary>
		internal void RemoveNodes(string prefix, bool data1, bool data2)
		{
			if (data1 == data2) return;
			GetSection(prefix, data1);
		}

		internal void TestMonth(string prefix, bool data1, bool data2, bool data3)
		{
			// As RemoveNodes, but data3 forces the attribute out even when it equals the default.
			if (data1 == data2 && !data3) return;
			GetSection(prefix, data1);
		}

		internal void GetSection(string prefix, bool data)
		{
			string newVal = data ? "1" : "0";
			RedirectTo();
			BigInt.WriteAttributeString(prefix, newVal);
		}

		/// <summary>
		/// Writes booleans as "true" and "false", unlike GetSection.
		/// </summary>
		internal void Split2(string prefix, bool data)
		{
			string newVal = data ? "true" : "false";

			RedirectTo();
			BigInt.WriteAttributeString(prefix, newVal);
		}

		internal void GetCref(string subject, int number)
		{
			string converted = Convert.ToString(number, CultureInfo.InvariantCulture);
			RedirectTo();
			BigInt.WriteAttributeString(subject, converted);
		}

		/// <summary>
		/// Writes value1 only when it differs from the default value2; the same default-skipping
		/// pattern is used by EndOfWord2, TryGetViewData and TestClone.
		/// </summary>
		internal void Repeat2(string subject, int value1, int value2)
		{
			if (value1 != value2) GetCref(subject, value1);
		}

		internal void BodyAsXml(string subject, long number)
		{
			string converted = Convert.ToString(number, CultureInfo.InvariantCulture);
			RedirectTo();
			BigInt.WriteAttributeString(subject, converted);
		}

		internal void EndOfWord2(string subject, long number1, long number2)
		{
            if (number1 != number2) BodyAsXml(subject, number1);
		}

		internal void TryGetViewData(string prefix, double data1, double data2)
		{
			if (data1 != data2) Compress(prefix, data1);
		}

		internal void Compress(string subject, double data)
		{
			// Attributes use "G15", limited to 15 significant digits, unlike the round-trip format
			// used for element content.
			string converted = data.ToString("G15", CultureInfo.InvariantCulture);
            RedirectTo();
			BigInt.WriteAttributeString(subject, converted);
		}

		/// <summary>
		/// Null or empty values are skipped. fix3 is true here, so newlines are not treated as
		/// collapsible whitespace, and the whitespace flag is not acted on for attributes.
		/// </summary>
		internal void AsyncGet(string prefix, string data)
		{
			if (string.IsNullOrEmpty(data)) return;

			bool isSpace;
			string sData = Test2x2(data, true, out isSpace);
			RedirectTo();
			BigInt.WriteAttributeString(prefix, sData);
		}

		internal void DelayedRaise(string prefix, string nameSpace, string localName, string value)
		{
			RedirectTo();
			BigInt.WriteAttributeString(prefix, localName, nameSpace, value);
		}

        /// <summary>
        /// For non-attribute nodes an empty value is still written as p=""; for attribute nodes an
        /// empty value is omitted by AsyncGet.
        /// </summary>
        internal void OnSizeChanged(string p, string v, bool isAttNode)
        {
            if (!isAttNode && string.IsNullOrEmpty(v))
            {
                GetItemById(p);
            }
            else
            {
                AsyncGet(p, v);
            }
        }

        internal void GetItemById(string p)
		{
			RedirectTo();
			BigInt.WriteAttributeString(p, string.Empty);
		}

		internal void GetMock(string prefix, string subject, string data)
		{
			if (string.IsNullOrEmpty(data)) return;

			bool isSpace;
			string sData = Test2x2(data, true, out isSpace);
			RedirectTo();
			BigInt.WriteAttributeString(prefix, subject, sData);
		}

        internal void FirstOrDefault(string prefix, string subject, string nameSpace, string data)
		{
			if (string.IsNullOrEmpty(data)) return;

			bool isSpace;
			string sData = Test2x2(data, true, out isSpace);
			RedirectTo();
            BigInt.WriteAttributeString(prefix, subject, nameSpace, sData);
		}

		/// <summary>
		/// Uppercase hex, zero-padded to at least d digits. Example: 255 with d = 4 gives "00FF".
		/// </summary>
		internal void BitXor(string subject, long number, int d)
		{
			string converted = Convert.ToString(number, 16).ToUpperInvariant();
			if (converted.Length < d) converted = converted.PadLeft(d, '0');

			RedirectTo();
			BigInt.WriteAttributeString(subject, converted);
		}

		/// <summary>
		/// Uppercase hex padded to at least six digits. With e set, a six-digit value gets "FF" in
		/// front and a longer one is padded to eight. Example: 0x00FF00 with e gives "FF00FF00".
		/// </summary>
		internal void OnRemoved(string prefix, long data, bool e)
		{
			string val = Convert.ToString(data, 16).ToUpperInvariant();

			if (val.Length < 6)  val = val.PadLeft(6, '0');
			if (e)
			{
				if (val.Length == 6)
				{
					val = "FF" + val;
				}
				else
				{
					val = val.PadLeft(8, '0');
				}
			}

			RedirectTo();
		    BigInt.WriteAttributeString(prefix, val);
		}

		internal void TestClone(string prefix, double data1, double data2)
		{
			if (data1 != data2) MapIdProperty(prefix, data1);
		}

		/// <summary>
		/// Scales by 100000, rounds, and converts with a checked cast, so values beyond int range
		/// throw OverflowException. When Asset2.AddToDo is set, the result is divided by 1000 and
		/// written with "%". Example: 0.5 gives "50000", or "50%".
		/// </summary>
		internal void MapIdProperty(string prefix, double data)
		{
			string converted = Asset2.AddToDo ?
				Convert.ToString(checked((int)Math.Round(data * 100000)) / 1000d, CultureInfo.InvariantCulture) + "%" :
				Convert.ToString(checked((int)Math.Round(data * 100000)), CultureInfo.InvariantCulture);
			RedirectTo();
			BigInt.WriteAttributeString(prefix, converted);
		}

		/// <summary>
		/// Wraps the angle into 0..360 before writing, e.g. -30 becomes 330 and 370 becomes 10;
		/// exactly 360 stays 360.
		/// </summary>
		internal void CreateArea(string data, double v, double ofs)
		{
            while (v < 0) v += 360;
            while (v > 360) v -= 360;

			GetHeight(data, v, ofs);
		}

		/// <summary>
		/// Clamps the angle to 0..360, unlike CreateArea, which wraps it.
		/// </summary>
		internal void NameParameter(string data, double v, double ofs)
		{
            double vIn = v;
            if (vIn < 0) vIn = 0;
            if (vIn > 360) vIn = 360;

			GetHeight(data, vIn, ofs);
		}

		/// <summary>
		/// Clamps the angle to -90..90.
		/// </summary>
		internal void DoEvents(string data, double v, double defaultValue)
		{
            double vIn = v;
            if (vIn < -90) vIn = -90;
            if (vIn > 90) vIn = 90;

            GetHeight(data, vIn, defaultValue);
		}

		/// <summary>
		/// The default is compared with the already scaled integer. Example: 45 becomes 2,700,000,
		/// and nothing is written if defaultValue equals that.
		/// </summary>
		internal void GetHeight(string data, double val, double defaultValue)
		{
            if (defaultValue != (int)Math.Round(val * 60000)) GetBuffer(data, val);
		}

		internal void GetBuffer(string result, double data)
		{
			GetCref(result, (int)Math.Round(data * 60000));
		}

		internal void ResetValues(string data, TCellAddress addr)
		{
			if (addr == null) return;
			AsyncGet(data, addr.CellRef);
		}

		internal void ToObservable(string data, TXlsCellRange range, bool preserveVariableLinks)
		{
			if (range == null) return;			
			AsyncGet(data, GetTextArea(range, preserveVariableLinks));			
		}

		/// <summary>
		/// Adds 1 to every coordinate unless preserveVariableLinks is set, with checked addition
		/// that throws on int overflow. A one-cell range gives a single reference; otherwise both
		/// corners are joined by the formula range separator token.
		/// </summary>
		private static string GetTextArea(TXlsCellRange range, bool preserveVariableLinks)
		{
			int ofs = preserveVariableLinks ? 0 : 1;

			TCellAddress a1 = new TCellAddress(checked(range.Top + ofs), checked(range.Left + ofs));
			TCellAddress a2 = new TCellAddress(checked(range.Bottom + ofs), checked(range.Right + ofs));


			string a1Ref = a1.CellRef;
			string a2Ref = a2.CellRef;
			if (a1Ref == a2Ref)
			{
				return a1Ref;
			}
			else
			{
				return a1Ref + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + a2Ref;
			}
		}

		internal void HandleKeyPress(string data, TXlsCellRange[] xlsRange, bool preserveVariableLinks)
		{
			if (xlsRange == null) return;
			string val = Macroexpand(xlsRange, preserveVariableLinks);
            AsyncGet(data, val);
		}

		/// <summary>
		/// Joins the non-null ranges with single spaces. A null or all-null array gives an empty
		/// string, which AsyncGet then skips.
		/// </summary>
		internal static string Macroexpand(TXlsCellRange[] range, bool preserveVariableLinks)
		{
			if (range == null) return "";

			StringBuilder sb = new StringBuilder();
			foreach (TXlsCellRange r in range)
			{
				if (r != null)
				{
					if (sb.Length > 0)
					{
						sb.Append(' ');
					}

					sb.Append(GetTextArea(r, preserveVariableLinks));
				}
			}
			return sb.ToString();
		}

        internal static string HasPrimDecls(TDrawingCoordinate drawingOffset)
        {
            return drawingOffset.Emu.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes an attribute for drawings. Will ignore emptyOffset.
        /// </summary>
        /// <param name="name">Attribute name to write.</param>
        /// <param name="drawingOffset">Offset from 0,0.</param>
        /// <param name="emptyOffset">Default value, or offset to ignore.</param>
        public void RedirectToUrl(string name, TDrawingCoordinate? drawingOffset, int emptyOffset)
        {
            // A missing offset, or one equal to emptyOffset in EMUs, writes nothing.
            if (drawingOffset == null) return;
            if (drawingOffset.Value.Emu == emptyOffset) return;

            AsyncGet(name, HasPrimDecls(drawingOffset.Value));
        }


		/// <summary>
		/// Writes an attribute in the r namespace. Its local name comes from ns, and its value is
		/// the relationship id looked up in localName's table.
		/// </summary>
		internal void TraceException(string ns, string localName, string sourceIdToReplace)
		{
            string val = GetBase(localName, sourceIdToReplace, false);
            RedirectTo();
            BigInt.WriteAttributeString("r", ns, Asset2.GraphBaseUrl, val);
		}

		/// <summary>
		/// Writes a raw XML fragment. If the fragment redeclares the ProfilingOff prefix for a URI
		/// the writer already binds to that prefix (directly or in its EvaluateNode form), the
		/// declaration is cut out first. Example: with prefix "x", "&lt;x:a xmlns:x=\"U\"&gt;"
		/// becomes "&lt;x:a&gt;". A declaration at index 0 is not considered, since ix must be
		/// positive.
		/// </summary>
		internal void ImportMethod(string data)
		{
            RedirectTo();
			if (!string.IsNullOrEmpty(ProfilingOff))
			{
				string ns = " xmlns:" + ProfilingOff + "=\"";
				int ix = data.IndexOf(ns, StringComparison.Ordinal);
				if (ix > 0)
				{
					string sUri = data.Substring(ix + ns.Length);
					int endQuote = sUri.IndexOf("\"", StringComparison.Ordinal);
					if (endQuote > 0)
					{
						sUri = sUri.Substring(0, endQuote);
						string prefix = BigInt.LookupPrefix(sUri);
						if (string.IsNullOrEmpty(prefix))
						{
							prefix = BigInt.LookupPrefix(EvaluateNode(sUri));
						}

						if (ProfilingOff == prefix)
						{
							data = data.Remove(ix, ns.Length + sUri.Length + 1);
						}
					}
				}
			}
			BigInt.WriteRaw(data);
		}

		private string EvaluateNode(string uri)
		{
			if (Asset2.AddToDo)
			{
				return DMDSLBase.SetMaxDistance(uri);
			}
			else
			{
				return DMDSLBase.DoCommute(uri);
			}
		}

		/// <summary>
		/// Writes every element in the collection, with no file filter and no exclusions.
		/// </summary>
		internal void GetMotion(AudienceScope elementsToWrite)
		{
            ResetNotebook(elementsToWrite, null, null);
		}

        /// <summary>
        /// For each element whose SourceFor matches fileFilter (case-insensitive) and is not in
        /// includeMinors, which acts as an exclusion list, this writes an optional wrapper element
        /// with its attributes, then the element's own content, then closes the wrapper. With a
        /// filter, it stops after the first element written.
        /// </summary>
        internal void ResetNotebook(AudienceScope elementsToWrite, string fileFilter, string[] includeMinors)
        {
            if (elementsToWrite == null) return;

			RedirectTo();
            for (int i = 0; i < elementsToWrite.Bodychassis; i++)
            {
                if (fileFilter == null || string.Equals(elementsToWrite[i].SourceFor(), fileFilter, StringComparison.OrdinalIgnoreCase))
                {
                    if (!GetIsEnabled(includeMinors, elementsToWrite[i].SourceFor()))
                    {
                        TreeHelper n = elementsToWrite[i].TestStrictRead();
                        bool printWrapper = n.Transparency != null;
                        if (printWrapper)
                        {
                            // Passing false writes the wrapper immediately, so CreateJson later
                            // pops a written entry and emits its end tag.
                            NDCBottomTest(n.Transparency, n.CheckBlue, false, n.NextPos);
                            foreach (TXlsxAttribute a in n.KnownOpCodes)
                            {
                                DelayedRaise(a.StatementStart, a.Label1, a.Variance, a.Steppers);
                            }
                        }
                        elementsToWrite[i].PagedQuery(this);
                        if (printWrapper)
                        {
                            CreateJson();
                        }
                        if (fileFilter != null) break;
                    }
                }
            }
        }

        private bool GetIsEnabled(string[] includeMinors, string ns)
        {
            if (includeMinors == null) return false;
            foreach (string s in includeMinors)
            {
                if (string.Equals(s, ns, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

		internal void AppendCookie()
		{
			// Opens an mc:AlternateContent element immediately; callers close it with CreateJson.
			NDCBottomTest("AlternateContent", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
		}

		/// <summary>
		/// Opens the markup-compatibility branch for a target format: Fallback for 2003 and 2007,
		/// Choice with a namespace declaration and Requires for 2010. Other formats raise an
		/// internal error.
		/// </summary>
		internal void Duplicate(TExcelFileFormat downlevel, bool ShouldBeSaved2007)
		{
			switch (downlevel)
			{
				case TExcelFileFormat.v2003:
                case TExcelFileFormat.v2007:
                    NDCBottomTest("Fallback", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
					return;

				case TExcelFileFormat.v2010:
					NDCBottomTest("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
					if (ShouldBeSaved2007)
					{
						FirstOrDefault("xmlns", "a14", string.Empty, "http://schemas.microsoft.com/office/drawing/2010/main");
						AsyncGet("Requires", "a14");
					}
					else
					{
						FirstOrDefault("xmlns", "x14", string.Empty, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
						AsyncGet("Requires", "x14");
					}
					return;

				default:
					XlsMessages.ThrowException(XlsErr.ErrInternal);
					return;
			}
		}

		/// <summary>
		/// Like the 2010 case of Duplicate, but the namespace prefix and URI are supplied by the
		/// caller.
		/// </summary>
		internal void DuplicateToken(string name, string uri)
		{
			NDCBottomTest("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
			FirstOrDefault("xmlns", name, string.Empty, uri);
			AsyncGet("Requires", name);
		}


		#region IDisposable Members

		/// <summary>
		/// Queued binary parts are written first; SetLifetime closes the open writer while doing
		/// so. The package's VisitSubquery then runs last, after every part has been written.
		/// </summary>
		public void Dispose()
		{
            WriteUtf8Bytes();
			if (BigInt != null)
			{
				BigInt.Close();
			}
            if (Varpop != null)
            {
                Varpop.VisitSubquery();
            }
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// Copies a part and, recursively, its child parts. Each copy gets a unique name from
		/// ParseOnes and a relationship from the parent, and its raw bytes are written into a new
		/// part. The top-level call registers through ToColor. Nested calls go through AlterUrl,
		/// which must return the id already recorded in the source, or an internal error is raised.
		/// </summary>
		internal void AllTaskGroups(string copiedFileName, HtmlParser zip, bool lastPart)
        {

            string oldName = TextType.OnClick(copiedFileName, zip.NonExactMatch.WasDoubleClick);

			oldName = ParseOnes(oldName);
			
			if (lastPart)
            {
                ToColor(copiedFileName, oldName, zip.NonExactMatch.AclRead, zip.NonExactMatch.InputModelOnly, Pinned + zip.NonExactMatch.WasDoubleClick);
            }
            else if (AlterUrl(copiedFileName, oldName, zip.NonExactMatch.AclRead, zip.NonExactMatch.InputModelOnly, Pinned + oldName, zip.NonExactMatch.ExpiresUtc) != zip.NonExactMatch.ExpiresUtc)
            {
                //This should never happen, we've just added an entry.
                FlxMessages.ThrowException(FlxErr.ErrInternal); 
            }

            // Opening this part closes any previous XML writer and writes queued binary parts
            // before the bytes are copied.
            Stream f = FindPlugin(oldName, zip.PrintMetaVar);

            if (zip.Evaluator != null) f.Write(zip.Evaluator, 0, zip.Evaluator.Length);

            // Children are copied after this part's data, with this part's new name as their
            // parent.
            foreach (HtmlParser f1 in zip.LinqKeywords)
            {
                AllTaskGroups(oldName, f1, false);
            }
        }

        /// <summary>
        /// Ensures that all bytes written to the Writer are flushed and written to the undelying stream.
        /// </summary>
        internal void ResolveMember()
        {
            // Requires an open writer; throws when no part has been opened.
            BigInt.Flush();
        }
	}
}
