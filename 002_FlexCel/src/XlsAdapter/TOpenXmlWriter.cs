/*
 * Writes the parts of an Open XML package. It opens parts on a package built from the given
 * stream, refuses duplicate part names, records relationships between parts, and streams XML or
 * raw bytes into each part. Binary parts are either written at once (UnRead) or queued, and the
 * queue is written before the next XML part opens or on Dispose. XML goes through one XmlWriter at
 * a time, and opening another part closes the current one. Elements pushed through Bootstrap with
 * empty set are held back until content reaches them, so an element that gets nothing is never
 * written. The text and attribute helpers escape characters as _xHHHH_ and skip values equal to a
 * given default.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal sealed partial class TOpenXmlWriter : BaseToken, IDisposable
	{
		#region Variables
		/// <summary>
		/// Prefix handed to every OpenIdHelper when it builds relationship ids: "rId" or "flId",
		/// chosen in the constructor.
		/// </summary>
		private readonly string HttpStreamFactory;
		/// <summary>
		/// The XmlWriter for the part being written; null between parts. ReadByName and UnRead
		/// close it before opening anything else.
		/// </summary>
		private XmlWriter NodesChanged;
		/// <summary>
		/// Package wrapper built over the constructor's stream; stays null when that stream is
		/// null.
		/// </summary>
		private readonly FieldDirection NamespaceContext1;

		/// <summary>
		/// The part most recently opened by ReadByName. ValueProvider and Keypad2 read it, so they
		/// need such a part, and UnRead sets it back to null.
		/// </summary>
		private DummyLogger BindingAttribute;
		/// <summary>
		/// Stack of open elements. A non-null entry has been pushed but not written yet. Once
		/// RenderLink writes it, the entry becomes null.
		/// </summary>
		private readonly List<BraceForcement> HttpDataParams;
		/// <summary>
		/// Binary parts queued by EscapingQuotes until ToBufferPool writes them.
		/// </summary>
		private readonly List<VBDemo> OnLoad;
		/// <summary>
		/// Next number for each part-name stem used by ReplaceNumber.
		/// </summary>
		private readonly Dictionary<string, int> ExportNames;
		/// <summary>
		/// Every part name created so far. SetCreated uses it to reject duplicates, and
		/// TrackTraceEx uses it to find a free name.
		/// </summary>
		private readonly HashSet<string> AnotherXBar = new HashSet<string>();
		/// <summary>
		/// One id helper per source part, keyed by that part's name, so ids are unique within each
		/// source.
		/// </summary>
		private readonly Dictionary<string, OpenIdHelper> DataStream = new Dictionary<string, OpenIdHelper>();
		/// <summary>
		/// Prefix passed to XmlWriter for elements written by the helpers that don't take one.
		/// </summary>
		internal string Distribution;
		private readonly XmlWriterSettings EndButton;
		/// <summary>
		/// Constant prefix placed before relationship keys in PushWrapped. It keeps these keys
		/// apart from plain target names.
		/// </summary>
		internal const string ReturnToArgs = "\u0000\u0003";
		#endregion

		#region Constructor
		public TOpenXmlWriter(Stream st, bool forWriting, bool relationshipPrefix, TXlsxNamespaces plugins): base(plugins)
		{
			if (st != null)
			{
				// The stream must be readable even though this class writes, because the package
				// wrapper is built over it.
				if (!st.CanRead)
					XlsMessages.ThrowException(XlsErr.ErrStreamNeedsReadAccess);
                NamespaceContext1 = new FieldDirection(st);
			}
			ExportNames = new Dictionary<string,int>();
			HttpDataParams = new List<BraceForcement>();
            OnLoad = new List<VBDemo>();
			EndButton = new XmlWriterSettings();
			// Output is UTF-8 without a byte order mark. CloseOutput is false, so closing a writer
			// leaves the part stream open.
			EndButton.Encoding = new UTF8Encoding(false);
			EndButton.CloseOutput = false;
			if (relationshipPrefix) HttpStreamFactory = "rId"; else HttpStreamFactory = "flId";
		}
		#endregion

		#region Read
		/// <summary>
		/// Describes the next sheet part of the given kind: its numbered path, content type,
		/// relationship type and root element name. For example, two worksheet calls give
		/// /xl/worksheets/sheet1.xml and then sheet2.xml. When xlm is set, a macro sheet becomes an
		/// international macro sheet. Other kinds raise an internal error.
		/// </summary>
		internal ComponentDTO TryMoveToAnyOf(TSheetType sheetType, bool xlm)
		{
			switch (sheetType)
			{
				case TSheetType.Worksheet:
					return new ComponentDTO(ReplaceNumber("/xl/worksheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml", QueryClause.V10aVersion, "worksheet");
				case TSheetType.Chart:
					return new ComponentDTO(ReplaceNumber("/xl/chartsheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml", QueryClause.PQQPTermType, "chartsheet");
				case TSheetType.Dialog:
					return new ComponentDTO(ReplaceNumber("/xl/dialogsheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml", QueryClause.EventsXml, "dialogsheet");
				case TSheetType.Macro:
					if (xlm)
					{
						return new ComponentDTO(ReplaceNumber("/xl/macrosheets/intlsheet"), "application/vnd.ms-excel.intlmacrosheet+xml", "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet", "macrosheet");
					}
					else
					{
						return new ComponentDTO(ReplaceNumber("/xl/macrosheets/sheet"), "application/vnd.ms-excel.macrosheet+xml", "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet", "macrosheet");
					}
				case TSheetType.Other:
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
			}
		}

		/// <summary>
		/// Numbers parts per stem. The first call for a stem uses 1 and stores 2. Each later call
		/// uses the stored value and then increments it, giving 1, 2, 3 and so on.
		/// </summary>
		private string ReplaceNumber(string name)
		{
			int count;
			if (!ExportNames.TryGetValue(name, out count)) 
			{
				count = 1;
				ExportNames[name] = 2;
			}
			else
				ExportNames[name]++;

			return TestOfTypeC(name, count);
		}

		internal static string TestOfTypeC(string name, int count)
		{
			return name + count.ToString(CultureInfo.InvariantCulture) + ".xml";
		}

		/// <summary>
		/// Opens the named part and points the current writer at its stream, using the UTF-8
		/// settings built in the constructor.
		/// </summary>
		internal void ExistsAsync(string component, string s)
		{
			Stream substStm = ReadByName(component, s);

			NodesChanged = XmlWriter.Create(substStm, EndButton);
		}

		/// <summary>
		/// Points the current writer at a caller's stream, with no XML declaration and the caller's
		/// encoding. The stream stays open when the writer closes.
		/// </summary>
		internal void CompileModule(Stream output, Encoding encoding)
		{
			var settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			settings.CloseOutput = false;
			settings.Encoding = encoding;
			NodesChanged = XmlWriter.Create(output, settings);
		}

		/// <summary>
		/// The order matters here. First the current writer is closed. Then queued binary parts are
		/// written. Only after that is the new name registered and the part created. A name that
		/// was already used raises an internal error before any part is created.
		/// </summary>
		internal Stream ReadByName(string name, string type)
		{
			if (NodesChanged != null)
			{
				NodesChanged.Close();
				NodesChanged = null;
			}
			ToBufferPool();

			SetCreated(name);
			BindingAttribute = NamespaceContext1.WindowsToIana(name, type);

			return BindingAttribute.EmitExit();
		}

		private void SetCreated(string name)
		{
			if (AnotherXBar.Contains(name)) FlxMessages.ThrowException(FlxErr.ErrInternal);

			AnotherXBar.Add(name);
		}

		/// <summary>
		/// Returns the name unchanged if it is free. Otherwise it splits off the extension and up
		/// to five trailing digits, then counts upward until the name is unused. For example, with
		/// sheet1.xml and sheet2.xml taken, sheet1.xml gives sheet3.xml and chart.xml gives
		/// chart1.xml.
		/// </summary>
		internal string TrackTraceEx(string name)
		{
			if (!AnotherXBar.Contains(name)) return name;

			string toTest = name;
			int posDot = toTest.LastIndexOf('.');
			if (posDot < 0) posDot = toTest.Length;

			string ext = posDot < toTest.Length ? toTest.Substring(posDot) : "";

			int posStart = posDot - 1;
			// posDot - posStart < 6 limits the digit run to five characters, so int.Parse below
			// cannot overflow.
			while (posStart >= 0 && toTest[posStart] >= '0' && toTest[posStart] <= '9' && posDot - posStart < 6)
				posStart--;

			string fileName = toTest.Substring(0, posStart + 1);
			int number = 0;

			if (posStart + 1 < posDot)
				number = int.Parse(toTest.Substring(posStart + 1, posDot - (posStart + 1)), NumberStyles.Integer);

			do
			{
				//To prevent an infinite loop creating a very long extension.
				if (number > 1073741823)
				{
					ext = "a" + ext;
					number = 0;
				}

				number++;
				toTest = fileName + number.ToString(CultureInfo.InvariantCulture) + ext;
			}
			while (AnotherXBar.Contains(toTest));

			return toTest;
		}

		/// <summary>
		/// Writes every queued binary part in queue order, then empties the queue.
		/// </summary>
		private void ToBufferPool()
		{
			foreach (VBDemo vb in OnLoad)
			{
				string st = vb.TypeElement;
                AddRow(st, vb.VOLATILE, vb.SubStructInfo);
			}
			OnLoad.Clear();
		}


        internal void AddRow(string name, string shadow, byte[] buffer)
		{
            UnRead(name, shadow, buffer, 0);
		}
		#endregion

		#region Write
		internal void EscapingQuotes(string name, string type, byte[] buffer)
		{
			OnLoad.Add(new VBDemo(name, type, buffer));
		}

		/// <summary>
		/// Writes a whole binary part at once, using buffer bytes from index to the end; a null
		/// buffer gives an empty part. The part stream is disposed here. After this call no XML
		/// part is current, so ValueProvider cannot be used until ReadByName runs again.
		/// </summary>
		internal void UnRead(string name, string type, byte[] buffer, int index)
		{
			if (NodesChanged != null)
			{
				NodesChanged.Close();
				NodesChanged = null;
			}
			BindingAttribute = null;

			SetCreated(name);

			using (Stream st = NamespaceContext1.WindowsToIana(name, type).EmitExit())
			{
				if (buffer != null) st.Write(buffer, index, buffer.Length - index);
			}
		}

		/// <summary>
		/// Gets a relationship id for localName from the helper of the source part named nameSpace.
		/// The helper is created on first use.
		/// </summary>
		public string TransformBlock(string nameSpace, string localName, bool reuse)
		{
            OpenIdHelper x;
            if (!DataStream.TryGetValue(nameSpace, out x))
            {
                x = new OpenIdHelper();
                DataStream.Add(nameSpace, x);
            }

            return x.GetFloat(HttpStreamFactory, localName, reuse);
		}

        public string GetUsedMethods(string nameSpace, string prefix, string namespaceName, bool writeNamespaceAttribute)
        {
            OpenIdHelper x;
            if (!DataStream.TryGetValue(nameSpace, out x))
            {
                x = new OpenIdHelper();
                DataStream.Add(nameSpace, x);
            }

            return x.EndPeekMessage(HttpStreamFactory, prefix, namespaceName, writeNamespaceAttribute);
        }

		/// <summary>
		/// Adds a relationship from a source to the current part, with the target given as a path
		/// relative to the source. A null nameSpace makes the package root ("") the source. This
		/// needs a current part from ReadByName.
		/// </summary>
		internal void Keypad2(string nameSpace, string prefix)
		{
			string curAssembly;
			if (nameSpace == null)
			{
				curAssembly = GetAssembly(String.Empty, BindingAttribute.ValueProvider);
                NamespaceContext1.InitializeAll("", curAssembly, Person.UriRouter, prefix, TransformBlock("", BindingAttribute.ValueProvider, true));
				return;
			}

			curAssembly = GetAssembly(nameSpace, BindingAttribute.ValueProvider);
            NamespaceContext1.InitializeAll(nameSpace, curAssembly, Person.UriRouter, prefix, TransformBlock(nameSpace, BindingAttribute.ValueProvider, true));
		}

        /// <summary>
        /// True only when a helper already exists for origTml and its OpenStream reports targetTml.
        /// The callers below use this to skip a relationship that is already recorded.
        /// </summary>
        private bool TestIncDouble(string origTml, string targetTml)
        {
            OpenIdHelper x;
            if (DataStream.TryGetValue(origTml, out x) && x.OpenStream(targetTml)) return true;

            return false;
        }

        internal void GetSpanSafe(string origTml, Person fp, string prefix)
        {
            if (TestIncDouble(ValueProvider, origTml)) return;
            NamespaceContext1.InitializeAll(ValueProvider, origTml, fp, prefix, TransformBlock(ValueProvider, origTml, true));
        }

        internal void FindFnFor(string origTml, string fm, Person targetNsUri, string targetNsName)
        {
            if (TestIncDouble(origTml, fm)) return;

            NamespaceContext1.InitializeAll(origTml, fm, targetNsUri, targetNsName, TransformBlock(origTml, fm, true));
        }

        internal void GdkColorAlpha(string origTml, string oiDoz9, Person np, string nao9DoS, string tones)
        {
            if (TestIncDouble(origTml, tones)) return;

            NamespaceContext1.InitializeAll(origTml, oiDoz9, np, nao9DoS, TransformBlock(origTml, tones, true));
        }

        /// <summary>
        /// Unlike the methods above, this always records the relationship and returns the id it
        /// used, so the caller can check it.
        /// </summary>
        internal string AddPageData(string origTml, string oiDoz9, Person np, string nao9DoS, string endElementName, string endElementTml)
        {
            string tones = GetUsedMethods(origTml, endElementName, endElementTml, true);

            NamespaceContext1.InitializeAll(origTml, oiDoz9, np, nao9DoS, tones);
            return tones;
        }


        internal string ValueProvider
        {
            get { return BindingAttribute.ValueProvider; }
        }

		public Encoding Encoding
		{
			get
			{
				return NodesChanged.Settings.Encoding;
			}
		}

		internal static string GetAssembly(string nameSpace, string tml)
		{
			Uri ans = new Uri("http://root" + nameSpace);
			Uri testNS = new Uri("http://root" + tml);

			return ans.MakeRelativeUri(testNS).ToString();
		}

		private static string CheckState(string s, bool allowQuotes, out bool space)
		{
			space = false;
			if (String.IsNullOrEmpty(s)) return s;
			StringBuilder sb = null;
			int lastPos = 0;
			// Starts as true so that whitespace at the very start sets space.
			bool isSpace = true;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] > '\uFFFD' || s[i] <= ' ')
				{
					// When allowQuotes is true, a newline is not counted as whitespace. It falls
					// through to the switch, which copies it unchanged.
					if (s[i] == ' ' || s[i] == '\t' || (!allowQuotes && s[i] == '\n'))
					{
						if (isSpace) space = true;
						else isSpace = true;
						continue;
					}
					isSpace = false;
				}
				else
				{
					isSpace = false;
					if (s[i] != '_' || i + 6 >= s.Length || s[i + 1] != 'x' || s[i + 6] != '_') continue;

					bool isHex = true;
					for (int j = i + 2; j < i + 6; j++)
					{
						if (s[j] < '0' || s[j] > '9') 
						{
							if (s[j] < 'a' || s[j] > 'f')
							{
								if (s[j] < 'A' || s[j] > 'F')
								{
									isHex = false;
									break;
								}
							}
						}
					}
					if (!isHex) continue;
				}

				// The builder is only created once something needs escaping, so text with nothing
				// to escape is returned as the same instance.
				if (sb == null) sb = new StringBuilder(s.Length + 30);
				sb.Append(s, lastPos, i - lastPos);

				switch (s[i])
				{
					case '\t':
						sb.Append('\t');
						break;
					case '\n':
						sb.Append('\n');
						break;
					default:
						sb.Append("_x");
						sb.Append(((int)s[i]).ToString("X4", CultureInfo.InvariantCulture));
						sb.Append('_');
						break;
				}
				lastPos = i + 1;
			}
			if (isSpace) space = true;

			if (sb == null) return s;
			sb.Append(s, lastPos, s.Length - lastPos);
			return sb.ToString();
		}
		
		/// <summary>
		/// Writes xml:space="preserve" on the element currently open. It must run before any text
		/// is written into that element.
		/// </summary>
		private void ReturnBuffer()
		{
			NodesChanged.WriteAttributeString("xml", "space", null, "preserve");
		}

		/// <summary>
		/// Opens the document as standalone, with a root element in the main spreadsheet namespace.
		/// It can also declare the r prefix used by HasIdentifier. GetLocals closes what this
		/// opens.
		/// </summary>
		internal void UnboundType(string rootElem, bool writeNamespace)
		{
			NodesChanged.WriteStartDocument(true);
			NodesChanged.WriteStartElement(rootElem, QueryClause.TestModelJson);
			if (writeNamespace) NodesChanged.WriteAttributeString("xmlns", "r", null, QueryClause.ObjectDef);
		}

		internal void AsDirectInsert(string nodeName, string nsref, string nsuri)
		{
			NodesChanged.WriteStartDocument(true);
			NodesChanged.WriteStartElement(nsref, nodeName, nsuri);
		}

		internal void GetLocals()
		{
			NodesChanged.WriteEndElement();
			NodesChanged.WriteEndDocument();
		}
		
		internal void Test1747(string nodeName)
		{
			FindNextTool(nodeName, true);
		}

		internal void FindNextTool(string nodeName, bool addComment = true)
		{
			CachedValues(nodeName, Distribution, addComment);
		}

		internal void CachedValues(string nodeName, string ns, bool addComment)
		{
			Bootstrap(nodeName, ns, addComment, null);
		}

		/// <summary>
		/// Pushes an element onto the stack. With empty false, it and any pending ancestors are
		/// written at once. With empty true, it waits until WriteValue finds content for it, or is
		/// dropped by BothWays.
		/// </summary>
		internal void Bootstrap(string nodeName, string ns, bool empty, string value)
		{
			HttpDataParams.Add(new BraceForcement(nodeName, ns, value));
			if (!empty) RenderLink();
		}


        /// <summary>
        /// Writes pending entries from the bottom of the stack up, so parents are opened before
        /// children, and marks each as written. Because of this, written entries always form the
        /// lower part of the stack.
        /// </summary>
        private void RenderLink()
        {
            for (int i = 0; i < HttpDataParams.Count; i++)
            {
                if (HttpDataParams[i] != null)
                {
                    // The three-argument overload is used when either of these two values is set.
                    // Otherwise only the name is written.
                    if (HttpDataParams[i].FreeDelivery != null || HttpDataParams[i].DataSorted != null)
                        NodesChanged.WriteStartElement(HttpDataParams[i].FreeDelivery, HttpDataParams[i].Nanoseconds, HttpDataParams[i].DataSorted);
                    else
                        NodesChanged.WriteStartElement(HttpDataParams[i].Nanoseconds);
                    HttpDataParams[i] = null;
                }
            }
        }

        /// <summary>
        /// Pops the top element. Only an element that was written gets an end tag; a pending one
        /// vanishes with no trace in the output.
        /// </summary>
        internal void BothWays()
		{
			BraceForcement bn = HttpDataParams[HttpDataParams.Count - 1];
			HttpDataParams.RemoveAt(HttpDataParams.Count - 1);
			if (bn == null) NodesChanged.WriteEndElement();
		}

		/// <summary>
		/// Checks only the top entry. If it has been written, everything below has been written
		/// too, because RenderLink writes from the bottom.
		/// </summary>
		private void WriteValue()
		{
			if (HttpDataParams.Count == 0 || HttpDataParams[HttpDataParams.Count - 1] == null) 
			{
				return;
			}
			else RenderLink();
		}

		internal void RemoveFor(string attributeName, string value)
		{
			GenResult(attributeName, value, true);
		}

		/// <summary>
		/// Writes nothing when both flags are false. Otherwise it writes an element using the
		/// Distribution prefix, with val="0" only when value is true and not forced.
		/// </summary>
		internal void JoinStrings(string name, bool value, bool forceWriteValue)
		{
			if (!value && !forceWriteValue) return;

			WriteValue();
			NodesChanged.WriteStartElement(Distribution, name, null);

			if (value && !forceWriteValue) ClassStart("val", forceWriteValue);

			NodesChanged.WriteEndElement();
		}


		internal void GenResult(string name, string value, bool writeAttribute)
		{
			SetSave(name, value, writeAttribute, Distribution, null);
		}

		/// <summary>
		/// The ns argument goes in XmlWriter's prefix position. When the escaped value needs its
		/// spacing kept and writeAttribute is set, the element also gets xml:space="preserve";
		/// otherwise a plain element string is written.
		/// </summary>
		internal void SetSave(string name, string value, bool writeAttribute, string ns, string prefix)
		{
			WriteValue();
			bool space;
			string newValue = CheckState(value, false, out space);
			if (space && writeAttribute) 
			{
				NodesChanged.WriteStartElement(ns, name, prefix);
				ReturnBuffer();
				NodesChanged.WriteString(newValue);
				NodesChanged.WriteEndElement();
			}
			else NodesChanged.WriteElementString(ns, name, prefix, newValue);
		}

		internal void MockIBots(string val)
		{
			MapIdMember(val, true);
		}

		/// <summary>
		/// Writes escaped text into the open element. The preserve attribute has to come first,
		/// because XML attributes cannot follow content.
		/// </summary>
		internal void MapIdMember(string val, bool preserveSpace)
		{
			WriteValue();
			bool space;
			string newVal = CheckState(val, false, out space);
			if (space && preserveSpace)
			{
				ReturnBuffer();
			}
			NodesChanged.WriteString(newVal);
		}

		internal void ReadAttribute(string attributeName, uint value)
		{
			WriteValue();
			NodesChanged.WriteElementString(Distribution, attributeName, null, value.ToString(CultureInfo.InvariantCulture));
		}

		internal void GoSomewhere(string attributeName, bool value)
		{
			WriteValue();
			string val = value ? "1" : "0";
			NodesChanged.WriteElementString(Distribution, attributeName, null, val);
		}

		/// <summary>
		/// "R" gives a string that parses back to the same double.
		/// </summary>
		internal void ConvertToShort(string attributeName, double value)
		{
			WriteValue();
			NodesChanged.WriteElementString(Distribution, attributeName, null, value.ToString("R", CultureInfo.InvariantCulture));
		}

		internal void OpenQueryScope(string attributeName, int value)
		{
			WriteValue();
			NodesChanged.WriteElementString(Distribution, attributeName, null, value.ToString(CultureInfo.InvariantCulture));
		}

        /// <summary>
        /// With the default removeIfFalse, only true is written, as "1". Passing true instead
        /// writes only false, as "0".
        /// </summary>
        internal void RemoveByName(string attributeName, bool value, bool removeIfFalse = false)
        {
            if (value == removeIfFalse) return;
            ClassStart(attributeName, value);
        }

		/// <summary>
		/// Skips values equal to noOutputValue, unless forceWriteValue is set.
		/// </summary>
		internal void ReadFromFile(string attributeName, bool value, bool noOutputValue, bool forceWriteValue)
		{
			if (value == noOutputValue && !forceWriteValue) return;
			ClassStart(attributeName, value);
		}

		internal void ClassStart(string attributeName, bool omitClose)
		{
			WriteValue();
			string val = omitClose ? "1" : "0";
			NodesChanged.WriteAttributeString(attributeName, val);
		}

		internal void GetLength(string attributeName, bool value)
		{
			WriteValue();
			string val = value ? "true" : "false";
			NodesChanged.WriteAttributeString(attributeName, val);
		}

		internal void WhatIWantToDo(string attributeName, int value)
		{
			WriteValue();
			string val =  Convert.ToString(value, CultureInfo.InvariantCulture);
			NodesChanged.WriteAttributeString(attributeName, val);
		}

		internal void FormatList(string attributeName, int value, int noOutputValue)
		{
			if (value != noOutputValue) WhatIWantToDo(attributeName, value);
		}

		internal void CreateForm(string attributeName, long value)
		{
			WriteValue();
			string val = Convert.ToString(value, CultureInfo.InvariantCulture);
			NodesChanged.WriteAttributeString(attributeName, val);
		}
		
		internal void PeekTriggers(string attributeName, long value, long noOutputValue)
		{
			if (value != noOutputValue) CreateForm(attributeName, value);
		}

		internal void SetLimit(string attributeName, double value, double noOutputValue)
		{
			if (value != noOutputValue) FindKey(attributeName, value);
		}

		/// <summary>
		/// "G15" keeps 15 significant digits, so 0.1 + 0.2 is written as "0.3".
		/// </summary>
		internal void FindKey(string attributeName, double value)
		{
			WriteValue();
			string val = value.ToString("G15", CultureInfo.InvariantCulture);
			NodesChanged.WriteAttributeString(attributeName, val);
		}

		/// <summary>
		/// A null or empty value writes no attribute. Newlines are treated as ordinary characters
		/// here, and the spacing flag has no effect on attributes.
		/// </summary>
		internal void LoadBindings(string attributeName, string value)
		{
			if (String.IsNullOrEmpty(value)) return;

			bool space;
			WriteValue();
			string newValue = CheckState(value, true, out space);
			NodesChanged.WriteAttributeString(attributeName, newValue);
		}

		/// <summary>
		/// The value is written as given, with no escaping.
		/// </summary>
		internal void ODataStyleUrl(string prefix, string localName, string ns, string value)
		{
			WriteValue();
			NodesChanged.WriteAttributeString(prefix, ns, localName, value);
		}

		/// <summary>
		/// When not forced, an empty value gives name="". When forced, the value goes to
		/// LoadBindings, which still writes nothing for an empty value.
		/// </summary>
		internal void XMLBody(string attributeName, string value, bool force)
		{
			if (!force && String.IsNullOrEmpty(value)) 
				ToArray(attributeName);
			else 
				LoadBindings(attributeName, value);
		}		

		internal void ToArray(string attributeName)
		{
			WriteValue();
			NodesChanged.WriteAttributeString(attributeName, String.Empty);
		}

		internal void ToHttpUrl(string prefix, string localName, string value)
		{
			if (String.IsNullOrEmpty(value)) return;

			bool space;
			WriteValue();
			string newValue = CheckState(value, true, out space);
			NodesChanged.WriteAttributeString(prefix, localName, newValue);
		}

		internal void CreateProperty(string prefix, string localName, string ns, string value)
		{
			if (String.IsNullOrEmpty(value)) return;

			bool space;
			WriteValue();
			string newValue = CheckState(value, true, out space);
			NodesChanged.WriteAttributeString(prefix, localName, ns, newValue);
		}

		/// <summary>
		/// Writes a hex value padded to size digits. For example, 255 with size 4 gives "00FF".
		/// </summary>
		internal void ComputeAlign(string v, long length, int size)
		{
			string s = Convert.ToString(length, 16).ToUpperInvariant();
			if (s.Length < size) s = s.PadLeft(size, '0');
			WriteValue();
			NodesChanged.WriteAttributeString(v, s);
		}

		/// <summary>
		/// Formats a color as six hex digits. With useAlpha, six digits get "FF" in front, so
		/// 0x1234 gives "FF001234", while a longer value is padded to eight digits.
		/// </summary>
		internal void Whitespace2(string v, long value, bool useAlpha)
		{
			string s = Convert.ToString(value, 16).ToUpperInvariant();
			if (s.Length < 6) s = s.PadLeft(6, '0');
			if (useAlpha) 
			{
				if (s.Length == 6) s = "FF" + s;
				else s = s.PadLeft(8, '0');
			}

			WriteValue();
			NodesChanged.WriteAttributeString(v, s);
		}

		internal void AllLogs(string v, double percent, double value)
		{
			if (percent != value) TestOkTrue(v, percent);
		}

		/// <summary>
		/// Scales value by 100000 and rounds. When QueryClause.ReferenceRef is set, the result is
		/// divided by 1000 and gets "%": 0.5 gives "50%" and 0.12345 gives "12.345%". Otherwise 0.5
		/// gives "50000".
		/// </summary>
		internal void TestOkTrue(string v, double value)
		{
			string toWrite = QueryClause.ReferenceRef
				? Convert.ToString(((int)Math.Round(value * 100000)) / 1000.0, CultureInfo.InvariantCulture) + "%"
				: Convert.ToString((int)Math.Round(value * 100000), CultureInfo.InvariantCulture);

			WriteValue();
			NodesChanged.WriteAttributeString(v, toWrite);
		}

		/// <summary>
		/// Wraps the angle into 0..360, so -90 becomes 270. RestoreFile instead clamps to 0..360,
		/// and TestRegex clamps to -90..90.
		/// </summary>
		internal void GroupEquals(string v, double angle, double angleOut)
		{
			double quote = angle;
			while (quote < 0) quote += 360;
			while (quote > 360) quote -= 360;

			CommitSingle(v, quote, angleOut);
		}

		internal void RestoreFile(string v, double angle, double angleOut)
		{
			double quote = angle;
			if (quote < 0) quote = 0;
			if (quote > 360) quote = 360;

			CommitSingle(v, quote, angleOut);
		}

		internal void TestRegex(string v, double angle, double angleOut)
		{
			double quote = angle;
			if (quote < -90) quote = -90;
			if (quote > 90) quote = 90;

			CommitSingle(v, quote, angleOut);
		}

		/// <summary>
		/// The angle is written in 60000ths of a degree, so 45 becomes 2700000. It is skipped when
		/// that scaled value equals angleOut.
		/// </summary>
		internal void CommitSingle(string v, double quote, double angleOut)
		{
			if (angleOut != (int)Math.Round(quote * 60000)) ProcessCore(v, quote);
		}

		internal void ProcessCore(string v, double query)
		{
			WhatIWantToDo(v, ((int)Math.Round(query * 60000)));
		}

		internal void CheckBadFlags(string attributeName, TCellAddress value)
		{
			if (value == null) return;
			LoadBindings(attributeName, value.CellRef);
		}

		internal void NotifyPaused(string attributeName, TXlsCellRange value, bool isFormula = false)
		{
			if (value == (TXlsCellRange)null) return;
			LoadBindings(attributeName, AddDelegate(value, isFormula));
		}

		/// <summary>
		/// Gives A1-style text for a range. One is added to each coordinate unless isFormula is
		/// set. A one-cell range gives just that cell. Otherwise the two corners are joined by the
		/// range-separator token text.
		/// </summary>
		private static string AddDelegate(TXlsCellRange value, bool isFormula)
		{
			int off = isFormula ? 0 : 1;
			TCellAddress upLeft = new TCellAddress(value.Top + off, value.Left + off);
			TCellAddress bottomRight = new TCellAddress(value.Bottom + off, value.Right + off);


			string s1 = upLeft.CellRef; 
			string s2 = bottomRight.CellRef;
			if (s1 == s2) 
				return s1;

			return s1 + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + s2;
		}

		internal void GetSpans6(string attributeName, TXlsCellRange[] value, bool isFormula = false)
		{
			if (value == null) return;
			var s = AddImage(value, isFormula);
			LoadBindings(attributeName, s);
		}

		/// <summary>
		/// Joins the ranges with spaces and skips null entries. A null array gives "".
		/// </summary>
		internal static string AddImage(TXlsCellRange[] value, bool isFormula = false)
		{
			if (value == null) return "";

			var sb = new StringBuilder();
			foreach (TXlsCellRange r in value)
			{
				if (r != (TXlsCellRange)null)
				{
					if (sb.Length > 0) sb.Append(' ');
					sb.Append(AddDelegate(r, isFormula));
				}
			}
			return sb.ToString(); ;
		}

		internal static string PopComments(TDrawingCoordinate value)
		{
			return value.Emu.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes nothing for a missing coordinate, or for one whose Emu equals noOutputValue.
		/// </summary>
		public void TestMapBoolean(string attributeName, TDrawingCoordinate? value, int noOutputValue)
		{
			if (!value.HasValue) return;

			if (value.Value.Emu != noOutputValue)
				LoadBindings(attributeName, PopComments(value.Value));
		}

		/// <summary>
		/// Writes r:name in the relationship namespace. reuse is false when the id is requested.
		/// </summary>
		internal void HasIdentifier(string v, string nameSpace, string localName)
		{
			string qName = TransformBlock(nameSpace, localName, false);
			WriteValue();
			NodesChanged.WriteAttributeString("r", v, QueryClause.ObjectDef, qName);
		}

		/// <summary>
		/// Writes a raw XML fragment. If the fragment declares the namespace that the writer
		/// already binds to Distribution, that declaration is cut out. For example, with prefix x
		/// and x already bound to N, &lt;x:a xmlns:x="N"/&gt; becomes &lt;x:a/&gt;.
		/// </summary>
		internal void ParseString(string toWrite)
		{
			WriteValue();

			{
				// With no prefix, the writer's namespace is the default one: a fragment's xmlns="..." for it
				// (or for its strict/transitional twin, as a strict file read and saved transitional has) goes.
				string rPrefix = String.IsNullOrEmpty(Distribution) ? " xmlns=\"" : " xmlns:" + Distribution + "=\"";
				int pos = toWrite.IndexOf(rPrefix, StringComparison.Ordinal);
				// pos > 0 relies on the search text starting with a space, so a match is never at
				// index 0.
				if (pos > 0)
				{
					string testNs = toWrite.Substring(pos + rPrefix.Length);
					int endPos = testNs.IndexOf("\"", StringComparison.Ordinal);
					if (endPos > 0)
					{
						testNs = testNs.Substring(0, endPos);
						string prefix = NodesChanged.LookupPrefix(testNs);
						// A namespace without a twin translates to "", which LookupPrefix maps to the empty prefix.
						string twin = TextView1(testNs);
						if ((prefix == null || (prefix.Length == 0 && !String.IsNullOrEmpty(Distribution))) && !String.IsNullOrEmpty(twin))
							prefix = NodesChanged.LookupPrefix(twin);

						if ((Distribution ?? "") == prefix)
							toWrite = toWrite.Remove(pos, rPrefix.Length + testNs.Length + 1);
					}
				}
			}
			NodesChanged.WriteRaw(toWrite);
		}

		private string TextView1(string m)
		{
			if (QueryClause.ReferenceRef)
				return TXlsxNamespaces.AddMany(m);

			return TXlsxNamespaces.ParseKeywords(m);
		}

		/// <summary>
		/// Case-insensitive check that p is in the list. A null list gives false.
		/// </summary>
		private bool GetDouble(string[] extraNamespaces, string p)
		{
			if (extraNamespaces == null) return false;

			foreach (string s in extraNamespaces)
			{
				if (string.Equals(s, p, StringComparison.OrdinalIgnoreCase)) return true;
			}

			return false;
		}

		/// <summary>
		/// Opens mc:AlternateContent right away, together with any pending ancestors.
		/// </summary>
		internal void LineDown1()
		{
			Bootstrap("AlternateContent", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
		}

		/// <summary>
		/// Opens the branch for the file format. 2003 and 2007 get mc:Fallback. 2010 gets
		/// mc:Choice, which declares a14 when gdiIcm is set and x14 otherwise, and lists that
		/// prefix in Requires. Other formats raise an internal error.
		/// </summary>
		internal void ReadValue(TExcelFileFormat fileFormat, bool gdiIcm)
		{
			switch (fileFormat)
			{
				case TExcelFileFormat.v2003:
				case TExcelFileFormat.v2007:
					Bootstrap("Fallback", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
					break;
				case TExcelFileFormat.v2010:
					Bootstrap("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
					if (gdiIcm)
					{
						CreateProperty("xmlns", "a14", string.Empty, "http://schemas.microsoft.com/office/drawing/2010/main");
						LoadBindings("Requires", "a14");
					}
					else
					{
						CreateProperty("xmlns", "x14", string.Empty, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
						LoadBindings("Requires", "x14");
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
		/// Same as the 2010 branch of ReadValue, but for any prefix and namespace.
		/// </summary>
		internal void ParseScopeSet(string prefix, string ns)
		{
			Bootstrap("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
			CreateProperty("xmlns", prefix, string.Empty, ns);
			LoadBindings("Requires", prefix);
		}

		/// <summary>
		/// Queued binary parts are written before the current writer closes and before the package
		/// wrapper's Magnitude runs.
		/// </summary>
		public void Dispose()
		{
			ToBufferPool();
			if (NodesChanged != null) NodesChanged.Close();
            if (NamespaceContext1 != null) NamespaceContext1.Magnitude();
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Auxiliar methods
		/// <summary>
		/// Writes a part and, recursively, its children. The part's name comes from the parent name
		/// and FnDo2, made unique with TrackTraceEx. Next, the relationship from the parent is
		/// recorded, the bytes are written, and each child is written under this part's name.
		/// </summary>
		internal void PushWrapped(string cellRef, HttpCompleted v, bool noSharedFormulas)
		{
			string valueProvider1 = BaseToken.OnBuildToolBar(cellRef, v.SeqRange2.FnDo2);
			valueProvider1 = TrackTraceEx(valueProvider1);
			// At the top level, a relationship that is already recorded is skipped. Children
			// always record a new one, and an id other than VimBufferRaw raises an internal error.
			if (noSharedFormulas)
			{
				GdkColorAlpha(cellRef, valueProvider1, v.SeqRange2.Synchronizer, v.SeqRange2.CmapEntrySize, ReturnToArgs + v.SeqRange2.FnDo2);
			}
			else
			{
				if (AddPageData(cellRef, valueProvider1, v.SeqRange2.Synchronizer, v.SeqRange2.CmapEntrySize, ReturnToArgs + valueProvider1, v.SeqRange2.VimBufferRaw) != v.SeqRange2.VimBufferRaw) 
					FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			// The stream stays with the current part. Its lifetime ends when the next part opens
			// or on Dispose.
			Stream cf = ReadByName(valueProvider1, v.NumExecutions);
			if (v.Rectangular != null) cf.Write(v.Rectangular, 0, v.Rectangular.Length);

			foreach (HttpCompleted l in v.LayoutMask)
			{
				PushWrapped(valueProvider1, l, false);
			}
		}

        /// <summary>
        /// Pushes buffered XML to the part stream without closing the writer.
        /// </summary>
        internal void CheckModifiers()
        {
            NodesChanged.Flush();
        }

		#endregion

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal System.Text.Encoding a61dc9b3fd8284a6388045e758c819638 { get { return EndButton.Encoding; } }
		/// <summary>
		/// Reads the current part, so it needs one opened by ReadByName.
		/// </summary>
		internal string q53a53fe1faab494c9548fd41dde614f5 { get { return ValueProvider; } }
		#endregion
	}
}
