/*
 * Reads the XML parts of a zip-based package through the InsideBehavior container cfb, and
 * decrypts the input first when UninstallHost reports it needs a password. One part is current at
 * a time: fileReader holds the part handle, xlReader is the XmlReader over it, and YubicoButton
 * names the namespace whose elements are reported by bare local name. Open methods replace all
 * three, while OneWayBind saves them on readerStack until DoAsPostAsync brings them back. Cursor
 * methods such as CreateFrom step from tag to tag. They resolve markup-compatibility
 * AlternateContent by entering a Choice whose required namespaces suit currentVersion, or else a
 * Fallback. Attribute helpers parse typed values, and byte helpers load whole parts together with
 * their related parts.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using FlexCel.Core;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Reads the xml parts of an xlsx package.
	/// </summary>
	internal class TOpenXmlReader : BaseToken, IDisposable
	{
	    /// <summary>
	    /// Backing field of fileReader. Assigning through the property disposes the previous
	    /// handle, but CountIs2 writes this field directly, so the handle it saves on readerStack
	    /// stays open.
	    /// </summary>
	    private EndsWithSlash fReader;

		/// <summary>
		/// Package container used to resolve relationships and open parts. It stays null when the
		/// header check fails or the private constructor is used, which is why FindPartNameOf and
		/// Dispose test it.
		/// </summary>
		private readonly InsideBehavior cfb;
		/// <summary>
		/// Part name passed to every missing-part error; the public constructor turns null into an
		/// empty string.
		/// </summary>
		private readonly string errorString;
		private readonly TExcelFileErrorActions saveErrorActions;
		private readonly bool allowIgnoringErrors = false;
		private readonly string mainPartPath;
		/// <summary>
		/// XML cursor over the current part. Null means nothing is open, so AtEnd reports true and
		/// CreateFrom and BasicAuth return false.
		/// </summary>
		[Keep]
		private XmlReader xlReader = null;
		/// <summary>
		/// Reader states pushed by CountIs2 and restored last-in, first-out by DoAsPostAsync, so
		/// nested part redirections unwind in order.
		/// </summary>
		private readonly Stack<RedirectReport> readerStack;
		internal bool InsertOrMerge;
		private readonly XmlReaderSettings settings;
		/// <summary>
		/// Namespace URI whose elements OpenIdSelector reports by local name alone; each open
		/// method sets it to its objectType argument.
		/// </summary>
		internal string YubicoButton;
		private Stream decryptedStream;
		internal TEncryptionData NextLocalIndex;
		/// <summary>
		/// Action to call when skipping an element inside alternate content.
		/// </summary>
		/// <remarks>This action accept the call with the name of the element to skip.</remarks>
		internal Action<string> AssemblyInfo;
		/// <summary>
		/// Number of Choice or Fallback branches currently entered. MaybeReadFullyForTag decrements
		/// it when a branch closes, and CreateFrom throws on AlternateContent once it passes 100.
		/// </summary>
		private int alternateLevel;
        /// <summary>
        /// Versions saved by LogException and restored by CreatePlugin; AllowedToRead checks
        /// against currentVersion.
        /// </summary>
        private readonly Stack<TExcelFileFormat> previousVersions = new Stack<TExcelFileFormat>();
        private TExcelFileFormat currentVersion = TExcelFileFormat.v2007;
		/// <summary>
		/// One entry per entered branch: the URI looked up from a Choice's Requires, or an empty
		/// string for a Fallback.
		/// </summary>
		private readonly Stack<string> requiredNamespaces = new Stack<string>();
		/// <summary>
		/// Expected leading bytes of the package stream, compared by the public constructor when
		/// checkHeader is set.
		/// </summary>
		private static readonly byte[] StreamHeader = new byte[] { 80, 75, 3, 4 };

		#region Create/Dispose

		/// <summary>
		/// Reads a single XML stream with no package behind it, so cfb, readerStack and
		/// mainPartPath stay null and only the cursor and attribute methods apply. CloseInput is
		/// false, so closing xlReader leaves the caller's stream open.
		/// </summary>
		private TOpenXmlReader(Stream input, bool onlyEncrypted)
			: base(TXlsxNamespaces.ThenOutputIs(onlyEncrypted))
		{
			settings = FlexCel.Core.MapReduce.SetOwnerThread(false);
			settings.CloseInput = false;

			xlReader = XmlReader.Create(input, settings);
		}

		internal static TOpenXmlReader OperatorIs(Stream input, bool onlyEncrypted)
		{
			return new TOpenXmlReader(input, onlyEncrypted);
		}

		internal TOpenXmlReader(Stream input, bool checkHeader, TEncryptionData passwordData, string partName, TExcelFileErrorActions errorActions, bool allowIgnoringErrors, bool throwOnInvalidPassword, ref bool partNameInTransitionalForm)
			: base(TXlsxNamespaces.ThenOutputIs(false))
		{
			this.saveErrorActions = errorActions;
			this.allowIgnoringErrors = allowIgnoringErrors;
			this.errorString = partName;
			if (this.errorString == null) this.errorString = string.Empty;
			
			NextLocalIndex = passwordData;
			Stream ss = input;
			// Where the package starts, so the stream can be rewound after probing and after
			// decryption.
			long startPos = input.Position;

			// When Unregister returns true, the input is replaced by the stream Substitute7 builds
			// from passwordData; a null passwordData throws ErrInvalidPassword first. The input is
			// rewound before and after, and startPos becomes 0 because the new stream is read from
			// its own beginning.
			if (UninstallHost.Unregister(input))
			{
				input.Position = startPos;
				if (passwordData == null) XlsMessages.ThrowException(XlsErr.ErrInvalidPassword);

				ss = UninstallHost.Substitute7(input, passwordData);

				// Kept so Dispose can release the stream this constructor created.
				decryptedStream = ss;

				input.Position = startPos;
				startPos = 0;
			}
	
			// Reads as many bytes as StreamHeader holds, then rewinds. On a mismatch InsertOrMerge
			// is set and construction stops, leaving cfb, settings and readerStack null, so
			// callers must check InsertOrMerge before opening any part.
			if (checkHeader)
			{
				byte[] head = new byte[StreamHeader.Length];
                Sh.Read(ss, head, 0, head.Length);
                ss.Position = startPos;

				if (!FlexCel.Core.ByteArrayConverter.SameBytes(head, StreamHeader)) 
				{
					InsertOrMerge = true;
					return;
				}			
			}
			cfb = new InsideBehavior(ss);

			// The first relationship type is tried first. Only when it is absent is the second
			// tried; finding the main part there sets the flag true and rebuilds QueryClause with
			// ThenOutputIs(true). When neither is found, the ref flag keeps its incoming value.
			mainPartPath = FindRelationTarget("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument");
			if (mainPartPath == null)
			{
				mainPartPath = FindRelationTarget("http://purl.oclc.org/ooxml/officeDocument/relationships/officeDocument");
				if (mainPartPath != null)
				{
					partNameInTransitionalForm = true;
                    QueryClause = TXlsxNamespaces.ThenOutputIs(true);
				}
			}
			else
			{
				partNameInTransitionalForm = false;
			}

			// Without a main part, construction only succeeds when throwOnInvalidPassword is
			// false, and mainPartPath then stays null.
			if (mainPartPath == null && throwOnInvalidPassword) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			// settings is created last, so an early return from the header check leaves it null.
			settings = FlexCel.Core.MapReduce.SetOwnerThread(false);
			readerStack = new Stack<RedirectReport>();
		}

		/// <summary>
		/// Setting a new handle disposes the previous one; assigning null releases the current
		/// part.
		/// </summary>
		private EndsWithSlash fileReader
		{
			get { return fReader;}
			set
			{
				if (fReader != null)
				{
					fReader.Dispose();
				}
				fReader = value;
			}
		}

		/// <summary>
		/// Resolves part against the current part's Statements, the same base OneWayBind and
		/// TestSetByIndex use for relationship targets.
		/// </summary>
		internal string GetDataForSpan(string part)
		{
			return BaseToken.OnBuildToolBar(fileReader.Statements, part);
		}

		#endregion

		/// <summary>
		/// Package-level target for relationType, or null when the package declares none.
		/// </summary>
		private string FindRelationTarget(string relationType)
		{
			string target = cfb.IllegalAsync(relationType);
		    if (target == null)
			{
				return null;
			}

            return target;
		}

        /// <summary>
        /// Every relationship TestCount returns for partName, each resolved against the current
        /// part's Statements; empty when there are none.
        /// </summary>
        internal List<string> TestAddressOf(string partName)
        {
            List<string> ret = new List<string>();
			foreach (FlexCel.Core.LeafVFTPath info in fileReader.TestCount(partName))
            {
                ret.Add(BaseToken.OnBuildToolBar(fileReader.Statements, info.FnDo2));
            }

            return ret;
        }

		/// <summary>
		/// Opens the main part and classifies it by its IsFatalEnabled value. The macro-enabled
		/// template type sets both flags, the plain template type only isTemplate, and the
		/// macro-enabled main type only isMacroEnabledDocument.
		/// </summary>
		internal void AskToCancel(out bool isMacroEnabledDocument, out bool isTemplate)
		{
            fileReader = cfb.GetMeanColor(mainPartPath);
			    
			if (fileReader == null) 
			{
                XlsMessages.ThrowException(XlsErr.ErrMissingPart, errorString, mainPartPath);
			}
			isMacroEnabledDocument = fileReader.IsFatalEnabled == "application/vnd.ms-excel.sheet.macroEnabled.main+xml" || fileReader.IsFatalEnabled == "application/vnd.ms-excel.template.macroEnabled.main+xml";
			isTemplate = fileReader.IsFatalEnabled == "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml" || fileReader.IsFatalEnabled == "application/vnd.ms-excel.template.macroEnabled.main+xml";

			if (xlReader != null) xlReader.Close();
			xlReader = XmlReader.Create(fileReader.MarkTaskTest(), settings);
            YubicoButton = QueryClause.TestModelJson;
        }

		/// <summary>
		/// Opens the part related to the main part by relsNs, using only the first relation
		/// FilterMaxStack returns. With no relation, or an unopenable part, both readers stay null
		/// and AtEnd is true, with no error, unlike InitPorts.
		/// </summary>
		private void OpenMainRelation(string relsNs, string objectType)
		{
            if (xlReader != null) xlReader.Close();
			xlReader = null;
			fileReader = null;

			FlexCel.Core.LeafVFTPath[] rels = cfb.FilterMaxStack(mainPartPath, relsNs);
			foreach(FlexCel.Core.LeafVFTPath zis in rels)
			{
				string xmlPath = BaseToken.OnBuildToolBar(mainPartPath, zis.FnDo2);
				fileReader = cfb.GetMeanColor(xmlPath);
				if (fileReader == null) 
				{
					return;
				}
				else
				{
					xlReader = XmlReader.Create(fileReader.MarkTaskTest(), settings);
					this.YubicoButton = objectType;
					return;
				}
			}
		}

		/// <summary>
		/// ReadOid's result for the first part related to the main part by nameSpace. False when
		/// there is no relation or no container; later relations are not looked at.
		/// </summary>
		private bool FindPartNameOf(string nameSpace)
		{
            if (cfb == null) return false;
			FlexCel.Core.LeafVFTPath[] rels = cfb.FilterMaxStack(mainPartPath, nameSpace);
			foreach(FlexCel.Core.LeafVFTPath info in rels)
			{
                string xmlPath = BaseToken.OnBuildToolBar(mainPartPath, info.FnDo2);
                return cfb.ReadOid(xmlPath);
			}

			return false;
		}

		internal void MarshalParamTo(string relationType)
		{
			InitPorts(relationType, QueryClause.TestModelJson);
		}

		/// <summary>
		/// Like OpenMainRelation, except the relation comes from SetBehaviors and an unopenable
		/// target throws ErrMissingPart.
		/// </summary>
		internal void InitPorts(string relationType, string objectType)
		{
			FlexCel.Core.LeafVFTPath rel = cfb.SetBehaviors(mainPartPath, relationType);
			string xmlPath = BaseToken.OnBuildToolBar(mainPartPath, rel.FnDo2);
			fileReader = cfb.GetMeanColor(xmlPath);
			if (fileReader == null) 
			{
				XlsMessages.ThrowException(XlsErr.ErrMissingPart, errorString, xmlPath);
			}

			if (xlReader != null) xlReader.Close();
			xlReader = XmlReader.Create(fileReader.MarkTaskTest(), settings);
			YubicoButton = objectType;
		}

		/// <summary>
		/// Opens a part related to the whole package rather than to the main part. A missing
		/// relationship leaves both readers null without error; a relationship whose part cannot be
		/// opened throws.
		/// </summary>
		private void AddToStream(string relationType, string nameSpace)
		{
			if (xlReader != null) xlReader.Close();
			xlReader = null;
			fileReader = null;

			string xmlPath = FindRelationTarget(relationType);
			if (xmlPath == null) return;

            fileReader = cfb.GetMeanColor(xmlPath);
			if (fileReader == null) 
			{
				XlsMessages.ThrowException(XlsErr.ErrMissingPart, errorString, xmlPath);
			}

			xlReader = XmlReader.Create(fileReader.MarkTaskTest(), settings);
			YubicoButton = nameSpace;
		}

		/// <summary>
		/// Opens a part by its package path; a null path only closes the current part, so AtEnd
		/// becomes true.
		/// </summary>
		internal void ReadInto(string localPath, string objectType)
		{
            if (xlReader != null) xlReader.Close();
			xlReader = null;
			fileReader = null;

			if (localPath == null) return;

            fileReader = cfb.GetMeanColor(localPath);
			if (fileReader == null) 
			{
				XlsMessages.ThrowException(XlsErr.ErrMissingPart, errorString, localPath);
			}

			xlReader = XmlReader.Create(fileReader.MarkTaskTest(), settings);
			this.YubicoButton = objectType;
		}

		/// <summary>
		/// Opens the target of relationId, resolved against the current part, as a nested reader;
		/// the current state waits on readerStack until DoAsPostAsync. The path must be built
		/// before CountIs2, because CountIs2 clears fReader.
		/// </summary>
		internal void OneWayBind(string relationId, string objectType, bool useTextReader)
		{
			string target = fileReader.ElementMatch(relationId).FnDo2;
			string xmlPath = BaseToken.OnBuildToolBar(fileReader.Statements, target);
            CountIs2();

            fileReader = cfb.GetMeanColor(xmlPath);
            if (fileReader == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrMissingPart, errorString, xmlPath);
            }

			// OnDisconnected needs this XmlTextReader path because it casts xlReader to that type.
			// DTDs are prohibited, no resolver is used, and only significant whitespace is
			// reported.
			if (useTextReader)
			{
				XmlTextReader textReader = new XmlTextReader(fileReader.MarkTaskTest());
				textReader.DtdProcessing = DtdProcessing.Prohibit;
				textReader.XmlResolver = null;
				textReader.WhitespaceHandling = WhitespaceHandling.Significant;
				xlReader = textReader;
			}
			else
			{
				xlReader = XmlReader.Create(fileReader.MarkTaskTest(), settings);
			}
			YubicoButton = objectType;
		}

		/// <summary>
		/// Saves the current reader, part and namespace, then clears them without disposal, so the
		/// next open method does not close the saved part.
		/// </summary>
		internal void CountIs2()
		{
            readerStack.Push(new RedirectReport(xlReader, fileReader, YubicoButton));
			xlReader = null;
			fReader = null;
			YubicoButton = "";
		}

		/// <summary>
		/// Closes the nested reader and restores the state the last CountIs2 saved; an empty
		/// readerStack makes Stack.Pop throw InvalidOperationException.
		/// </summary>
		internal void DoAsPostAsync()
		{
			if (xlReader != null) xlReader.Close();
			RedirectReport n = readerStack.Pop();
			xlReader = n.XmlMetadata;
			if (fReader != null) fReader.Dispose();
			fileReader = n.GroupHasItems;
			YubicoButton = n.DockBarItem;
		}

		internal void CreateArea()
		{
			OpenMainRelation(QueryClause.Watch, QueryClause.TestModelJson);
		}

		/// <summary>
		/// Target of relationId as stored in the current part's relationships, not resolved to a
		/// package path.
		/// </summary>
		internal string TransSt(string relationId)
		{
			return fileReader.ElementMatch(relationId).FnDo2;
		}

		/// <summary>
		/// Type of relationship relationId in the current part.
		/// </summary>
		internal string ApplyStatic(string relationId)
		{
			return fileReader.ElementMatch(relationId).CmapEntrySize;
		}

		internal void CreateServer()
		{
			OpenMainRelation(QueryClause.Sequences, QueryClause.TestModelJson);
		}

		internal void EditableRoot()
		{
			OpenMainRelation(QueryClause.DarkYellow, QueryClause.TestModelJson);
		}

		internal void ErrorMessage3()
		{
			OpenMainRelation(QueryClause.Calendars, QueryClause.TestModelJson);
		}

		internal void GetSafeModel()
		{
			OpenMainRelation(QueryClause.Cres2, QueryClause.TestModelJson);
		}

		internal void WriteKeyword()
		{
			OpenMainRelation(QueryClause.EnumScope, QueryClause.PingByte);
		}

		/// <summary>
		/// Whether the part WriteKeyword would open exists, checked without opening it.
		/// </summary>
		internal bool HasModifier()
		{
			return FindPartNameOf(QueryClause.EnumScope);
		}

		/// <summary>
		/// The part is looked up under shapeXml first; pictureXml is tried only when that left
		/// nothing open.
		/// </summary>
		internal void ToList()
		{
			AddToStream("http://schemas.microsoft.com/office/2006/relationships/shapeXml", QueryClause.HeightTree);
			if (fileReader == null) 
			{
				AddToStream("http://schemas.microsoft.com/office/2006/relationships/pictureXml", QueryClause.HeightTree);
			}
		}

		internal void SetFileSize()
		{
			AddToStream("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
		}

		internal void ResetLastError()
		{
			AddToStream(QueryClause.StdErr, QueryClause.Written2);
		}

		internal void Decorated()
		{
			AddToStream(QueryClause.SwitchProxy, QueryClause.UsersColumns);
		}

		/// <summary>
		/// True when no part is open or the cursor has passed the last node.
		/// </summary>
		internal bool AtEnd
		{
			get
			{
				return xlReader == null || xlReader.EOF;
			}
		}

        internal byte[] CanInlineInto()
		{
			return null;
		}

		/// <summary>
		/// Value IsFatalEnabled gives for the current part, the same value AskToCancel compares
		/// with content types.
		/// </summary>
		internal string FirstObjectType => fileReader.IsFatalEnabled;

	    /// <summary>
	    /// Replaces each _xHHHH_ escape, with four hex digits of either case, by the char of that
	    /// code; malformed escapes stay as written. For "a_x0041_b", the test at i = 1 finds 'x' at
	    /// 2 and '_' at 7, the digits give 65, and the result is "aAb". With no replacement the
	    /// input is returned and no builder is allocated.
	    /// </summary>
	    private static string DecodeEscapedChars(string st)
		{
			if (string.IsNullOrEmpty(st)) return st;

			int lastPart = 0;
			StringBuilder sb = null;
			for (int i = 0; i < st.Length; i++)
			{
				// i + 6 < st.Length keeps the closing underscore inside the string; "_x0041_" has
				// length 7, so its match at i = 0 passes.
				if (st[i] == '_' && i + 6 < st.Length && st[i+1] == 'x' && st[i+6] == '_')
				{
					bool validHexa = true;
					int v = 0;
					// Digits are weighted 12, 8, 4 and 0 bits from the left, so "0041" gives 4·16
					// + 1 = 65.
					int shift = 12;
					for (int k = i + 2; k < i + 6; k++)
					{
						if (st[k] >= '0' && st[k] <= '9')
						{
							v += (st[k] - '0') << shift;
							shift -= 4;
						}
						else if (st[k] >= 'a' && st[k] <= 'f')
						{
							v += (st[k] - 'a' + 10) << shift;
							shift -= 4;
						}
						else if (st[k] >= 'A' && st[k] <= 'F')
						{
							v += (st[k] - 'A' + 10) << shift;
							shift -= 4;
						}
						else
						{
							validHexa = false;
							break;
						}
					}
					if (validHexa)
					{
						if (sb == null) sb = new StringBuilder(st.Length + 30);

						sb.Append(st, lastPart, i - lastPart);
						sb.Append((char)v);
						// Jumps to the closing underscore; the loop's i++ resumes after it, and
						// lastPart marks where plain text starts again.
						i = i + 6;
						lastPart = i + 1;
					}
				}
			}
			if (sb == null) return st;

			sb.Append(st, lastPart, st.Length - lastPart);
			return sb.ToString();
		}

		/// <summary>
		/// Advances to the next element start or end, skipping text, comments and whitespace; false
		/// at the end of the part or when nothing is open. An AlternateContent start is never
		/// returned; AlternateReadNext replaces it with the content of the branch it enters.
		/// </summary>
		internal bool CreateFrom()
		{
            if (xlReader == null) return false;

            bool ret = xlReader.Read();
			while (ret)
			{
				if (xlReader.NodeType == XmlNodeType.Element || xlReader.NodeType == XmlNodeType.EndElement)
				{
					break;
				}
				ret = xlReader.Read();
			}

			if (!ret) return ret;
            
            if (xlReader.LocalName == "AlternateContent" && xlReader.NodeType == XmlNodeType.Element)
			{
				if (alternateLevel > 100)
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
				return AlternateReadNext();
			}

            return MaybeReadFullyForTag(ret);
		}

		/// <summary>
		/// Inside an entered branch, reaching the end of Choice, Fallback or AlternateContent
		/// leaves the branch. The level and namespace stack are popped, and the reader runs on to
		/// the AlternateContent end, passing each skipped node's local name to AssemblyInfo, so
		/// other branches are never read. These full-name comparisons hold while YubicoButton
		/// differs from the markup-compatibility namespace.
		/// </summary>
		private bool MaybeReadFullyForTag(bool localRead)
		{
			if (alternateLevel > 0 && xlReader.NodeType == XmlNodeType.EndElement)
			{
				if (OpenIdSelector() == "http://schemas.openxmlformats.org/markup-compatibility/2006:Fallback"
					|| OpenIdSelector() == "http://schemas.openxmlformats.org/markup-compatibility/2006:Choice"
					 || OpenIdSelector() == "http://schemas.openxmlformats.org/markup-compatibility/2006:AlternateContent")
				{
					--alternateLevel;
					requiredNamespaces.Pop();

					while (xlReader.LocalName != "AlternateContent" || xlReader.NodeType != XmlNodeType.EndElement)
					{
                        AssemblyInfo?.Invoke(xlReader.LocalName);

                        // A part that ends before the AlternateContent closes is rejected.
                        if (!xlReader.Read()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					}
					
					return CreateFrom();
				}
			}

			return localRead;
		}
		
		/// <summary>
		/// An empty AlternateContent, or an end tag, is stepped over. Otherwise children are
		/// examined in order: the first Fallback, or the first Choice whose Requires passes, is
		/// entered and reading continues inside it, while rejected Choices and other children are
		/// skipped whole. With no branch entered, UpdateTab consumes the AlternateContent end and
		/// true is returned.
		/// </summary>
		private bool AlternateReadNext()
		{
			if (xlReader.NodeType == XmlNodeType.EndElement)
			{
				return CreateFrom();
			}
            
            if (IsEmptyElement) return CreateFrom();

			string currentNode = PopToken();
			if (CreateFrom())
			{
				while (!UpdateTab(currentNode))
				{
					switch (OpenIdSelector())
					{
						case "http://schemas.openxmlformats.org/markup-compatibility/2006:Fallback":
							//each fallback branch adds a new empty node, so we will always be able to close all the elements.
							++alternateLevel;
							requiredNamespaces.Push(string.Empty);
							return CreateFrom();

						case "http://schemas.openxmlformats.org/markup-compatibility/2006:Choice":
                            string requires = GetAttribute("Requires");
                            if (AllowedToRead(requires))
							{
								++alternateLevel;
								requiredNamespaces.Push(xlReader.LookupNamespace(requires));
								return CreateFrom();
							}
							else //Skip branch if we can't apply it.
							{
								xlReader.Skip();
							}
							break;

						default: //This can only happen on invalid files.
							xlReader.Skip();
							break;
					}
				}
                return true;
			}

			return false;
		}

		/// <summary>
		/// Requires is split on whitespace, since String.Split treats an empty separator array that
		/// way, and each prefix is mapped to its in-scope URI. At v2003 or v2007 any listed prefix
		/// rejects the branch. For v2013, prefixes bound to the spreadsheetml 2009/9 and 2010/11
		/// main namespaces both pass. An empty list returns true.
		/// </summary>
		private bool AllowedToRead(string requires) //returns if we support all the namespaces in the required string.
		{
			string[] reqs = requires.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
			foreach (string pr in reqs)
			{
				string ns = xlReader.LookupNamespace(pr);
				switch (currentVersion)
				{
					case TExcelFileFormat.v2003:
						return false; //No luck here.
					case TExcelFileFormat.v2007:
						return false; //No luck here.
					case TExcelFileFormat.v2010:
                        if (!IsSupported2010Ns(ns)) return false;
			            break;
					case TExcelFileFormat.v2013:
                        if (!IsSupported2010Ns(ns) && !IsSupported2013Ns(ns)) return false;
						break;
					case TExcelFileFormat.v2016:
                        if (!IsSupported2010Ns(ns) && !IsSupported2013Ns(ns) && !IsSupported2016Ns(ns)) return false;
						break;
					case TExcelFileFormat.v2019:
                        if (!IsSupported2010Ns(ns) && !IsSupported2013Ns(ns) && !IsSupported2016Ns(ns) && !IsSupported2019Ns(ns)) return false;
						break;
					case TExcelFileFormat.v2021:
                        if (!IsSupported2010Ns(ns) && !IsSupported2013Ns(ns) && !IsSupported2016Ns(ns) && !IsSupported2019Ns(ns) && !IsSupported2021Ns(ns)) return false;
						break;
					case TExcelFileFormat.v2023:
                        if (!IsSupported2010Ns(ns) && !IsSupported2013Ns(ns) && !IsSupported2016Ns(ns) && !IsSupported2019Ns(ns) && !IsSupported2021Ns(ns) && !IsSupported2023Ns(ns)) return false;
						break;
				}
			}

			return true;
		}

		private bool IsSupported2016Ns(string ns)
		{
			return false;
		}

		private bool IsSupported2019Ns(string ns)
		{
			return false;
		}

		private bool IsSupported2021Ns(string ns)
		{
			return false;
		}

		private bool IsSupported2023Ns(string ns)
		{
			return false;
		}

		/// <summary>
		/// URIs accepted from v2013 on, alongside those of IsSupported2010Ns.
		/// </summary>
		private bool IsSupported2013Ns(string ns)
		{
            return ns == "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main" || ns == "http://schemas.microsoft.com/office/drawing/2012/timeslicer" || ns == "http://schemas.microsoft.com/office/webextensions/webextension/2010/11" || ns == "http://schemas.microsoft.com/office/drawing/2012/slicer";
        }

		/// <summary>
		/// URIs accepted for every version from v2010 on.
		/// </summary>
		private bool IsSupported2010Ns(string ns)
		{		
            return ns == "http://schemas.microsoft.com/office/drawing/2010/main" || ns == "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main" || ns == "http://schemas.microsoft.com/office/drawing/2007/8/2/chart";
        }

        /// <summary>
        /// Reads one node and keeps its value when it has one, such as element text, then moves on
        /// like CreateFrom but without AlternateContent handling.
        /// </summary>
        internal bool BasicAuth(out string readText)
		{
			readText = null;
            if (xlReader == null) return false;

            bool ret = xlReader.Read();
			
            if (ret && xlReader.HasValue)
			{
				readText = xlReader.Value;
			}
			
            while (ret)
			{
				if (xlReader.NodeType == XmlNodeType.Element || xlReader.NodeType == XmlNodeType.EndElement)
				{
					break;
				}
				ret = xlReader.Read();
			}
			return ret;
		}

		/// <summary>
		/// Takes the current element's name and moves to the next tag. If that tag is the end of an
		/// element with the same qualified name, it steps once more; running out of tags throws.
		/// </summary>
		internal void AsJEnumerable()
		{
		    string originalElement = xlReader.Name;
			if (!CreateFrom())
			{
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			}

            if (GetGuidValue() && xlReader.Name == originalElement && !CreateFrom())
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }
		}

		/// <summary>
		/// Skips the current element and its content: a non-empty element is read until an end tag
		/// with the same qualified name, then one more step. If the part ends first,
		/// ErrExcelInvalid is thrown.
		/// </summary>
		internal void ClearSelection()
		{
			string originalElement = xlReader.Name;
            if (!IsEmptyElement)
            {
                while (!GetGuidValue() || xlReader.Name != originalElement)
                {
                    if (!CreateFrom())
                    {
                        XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    }
                }
            }

            if (!CreateFrom())
			{
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			}
		}

		/// <summary>
		/// Whole current element as markup, with the cursor left on the next content node; an empty
		/// result means the cursor was not on an element and is treated as invalid.
		/// </summary>
		internal string XmlAndJson()
		{
			string outerXml = xlReader.ReadOuterXml();
			if (string.IsNullOrEmpty(outerXml)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			xlReader.MoveToContent();
			return outerXml;
		}

		/// <summary>
		/// Markup inside the current element, after which the cursor is past it; unlike XmlAndJson,
		/// empty content is accepted.
		/// </summary>
		internal string Forward5()
		{
			string outerXml = xlReader.ReadInnerXml();
			xlReader.MoveToContent();

			return outerXml;
		}

		/// <summary>
		/// An element in the YubicoButton namespace comes back as its local name, such as "c";
		/// elsewhere as the namespace URI, a colon and the local name.
		/// </summary>
		internal string OpenIdSelector()
		{
			if (xlReader.NamespaceURI == YubicoButton)
			{
				return xlReader.LocalName;
			}

			return xlReader.NamespaceURI + ":" + xlReader.LocalName;
		}

		internal string ReadEntryPoint()
		{
            return xlReader.LocalName;
		}

		/// <summary>
		/// Qualified name as written, with any prefix; UpdateTab and VerifyEndElement compare end
		/// tags in this form.
		/// </summary>
		internal string PopToken()
		{
			return xlReader.Name;
		}

        internal string DeleteMin()
        {
            return xlReader.LocalName;
        }

        internal string FixObjectType()
        {
            return xlReader.NamespaceURI;
        }

        internal string BlockCopyChars()
        {
			return xlReader.Prefix;
        }

		/// <summary>
		/// Element text with _xHHHH_ escapes decoded; the cursor ends on the next content node.
		/// </summary>
		internal string ListFiles()
		{
			string val = DecodeEscapedChars(xlReader.ReadElementContentAsString());
			xlReader.MoveToContent();
			return val;
		}

        /// <summary>
        /// Works only when xlReader is an XmlTextReader, as OneWayBind creates with useTextReader;
        /// otherwise the cast throws InvalidCastException. Content is read in 256-char blocks until
        /// ReadChars moves off the starting element.
        /// </summary>
        internal string OnDisconnected()
        {
            string xr = xlReader.Name;
            char[] buff = new char[256];
            int chars;
            StringBuilder sb = new StringBuilder();
            while ((chars = ((XmlTextReader)xlReader).ReadChars(buff, 0, buff.Length)) > 0)
            {

                sb.Append(buff, 0, chars);
                if (xlReader.Name != xr)
                    break;
            }

            return sb.ToString(); 
        }

	    /// <summary>
	    /// Throws when the element text is not a valid number.
	    /// </summary>
	    internal double TestSetAliases()
		{
			double val = xlReader.ReadElementContentAsDouble();
			xlReader.MoveToContent();

			return val;
		}

		/// <summary>
		/// Text that parses as an invariant-culture number is returned as a double, so "3.5" gives
		/// 3.5; other text goes to TFormulaMessages.LookupPrefix.
		/// </summary>
		internal object ClearValues()
		{
			string val = xlReader.ReadElementContentAsString();
			double res;
			if (double.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out res))
			{
				xlReader.MoveToContent();
				return res;
			}

			xlReader.MoveToContent();
            return TFormulaMessages.LookupPrefix(val, true);
		}

		internal int Absolute()
		{
			int val = xlReader.ReadElementContentAsInt();
			xlReader.MoveToContent();

			return val;
		}

		internal long BogusReturn()
		{
			long val = xlReader.ReadElementContentAsLong();
			xlReader.MoveToContent();

			return val;
		}

		internal TRichString GetLines1(IFlexCelFontList fontList)
		{
			return TXlsxRichStringReader.AsLinked(this, fontList);
		}

		/// <summary>
		/// True on an end tag, and also when nothing is open, so loops waiting for an end stop on a
		/// closed reader.
		/// </summary>
		internal bool GetGuidValue()
		{
            if (xlReader == null) return true;
			return xlReader.NodeType == XmlNodeType.EndElement;
		}

		/// <summary>
		/// Closes any pending AlternateContent branch first. On an end tag, its qualified name must
		/// equal endElementName, otherwise ErrExcelInvalid is thrown, and the cursor steps past it.
		/// Any other node gives false with the cursor unmoved.
		/// </summary>
		internal bool UpdateTab(string endElementName)
		{
			if (xlReader == null) return true;

            if (!MaybeReadFullyForTag(true)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

            bool ret = xlReader.NodeType == XmlNodeType.EndElement;
            if (ret) VerifyEndElement(endElementName);
            return ret;
		}

		/// <summary>
		/// Same as UpdateTab, but on reaching the end it also restores the version saved by
		/// LogException. Each LogException therefore needs a LoadEditText that returns true.
		/// </summary>
		internal bool LoadEditText(string endElementName)
		{
			if (xlReader == null) return true;
			if (!MaybeReadFullyForTag(true)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			
            bool ret = xlReader.NodeType == XmlNodeType.EndElement;
			if (ret)
			{
                CreatePlugin();
				VerifyEndElement(endElementName);
			}
			return ret;
		}

		private void VerifyEndElement(string endElementName)
		{
			if (PopToken() != endElementName) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			CreateFrom();
		}

        internal bool IsEmptyElement => xlReader.IsEmptyElement;

		internal bool HasAttribute(string attribute)
		{
			return xlReader.GetAttribute(attribute) != null;
		}

		/// <summary>
		/// Collects every attribute in document order, then moves back to the owning element so
		/// element reads keep working; unlike GetAttribute, values are not unescaped.
		/// </summary>
		internal TXlsxAttribute[] GetResults()
		{
			TXlsxAttribute[] attributes = new TXlsxAttribute[xlReader.AttributeCount];
			int i = 0;

			if (xlReader.HasAttributes)
			{
				while (xlReader.MoveToNextAttribute())
				{
					attributes[i] = new TXlsxAttribute(xlReader.NamespaceURI, xlReader.LocalName, xlReader.Value, xlReader.Prefix);
					++i;
				}
			}

			xlReader.MoveToElement();

			return attributes;
		}

		/// <summary>
		/// Null when the attribute is absent.
		/// </summary>
		internal string GetAttribute(string attr)
		{
			return DecodeEscapedChars(xlReader.GetAttribute(attr));
		}

		internal string GetAttribute(string attr, string nsArticle)
		{
			return DecodeEscapedChars(xlReader.GetAttribute(attr, nsArticle));
		}

		internal string GetNextElement(string attr)
		{
			return DecodeEscapedChars(xlReader.GetAttribute(attr, QueryClause.ObjectDef));
		}

		/// <summary>
		/// Bytes of the first part related to nsPath by prefix; null when there is no such relation
		/// or the part is missing.
		/// </summary>
		internal byte[] OnSuspending(string nsPath, string prefix, int dataOffset, int extraBytes)
		{
			FlexCel.Core.LeafVFTPath[] rels = cfb.FilterMaxStack(nsPath, prefix);
			foreach(FlexCel.Core.LeafVFTPath info in rels)
			{
			    string contentType;
                return ReadPartBytes(extraBytes, dataOffset, nsPath, info.FnDo2, out contentType);
			}

			return null;
		}

		internal string WorkbookSheet
		{
			get {return mainPartPath;}
		}

		/// <summary>
		/// One entry for each relationship of nsPath whose type equals relationType, read together
		/// with its related parts; null rather than an empty array when none matches.
		/// </summary>
		internal HttpCompleted[] EndResize(string nsPath, string relationType)
		{
			List<HttpCompleted> ret = null;
			foreach (FlexCel.Core.LeafVFTPath info in cfb.FromHex(nsPath).Values)
			{			
				if (info.CmapEntrySize != relationType) continue;

				HttpCompleted part = ReadPartData(nsPath, info); 

				if (part != null)
				{
					if (ret == null) ret = new List<HttpCompleted>();
					ret.Add(part);
				}
			}

			if (ret == null) return null;
			return ret.ToArray();
		}

        /// <summary>
        /// Complement of EndResize: relationships whose type is in nss are skipped and all others
        /// are read.
        /// </summary>
        internal HttpCompleted[] WriteEndArray(string nsPath, params string[] nss)
		{
			List<HttpCompleted> ret = null;
			foreach (FlexCel.Core.LeafVFTPath info in cfb.FromHex(nsPath).Values)
			{			
				if (IsInList(info.CmapEntrySize, nss)) continue;

				HttpCompleted part = ReadPartData(nsPath, info);

				if (part != null)
				{
					if (ret == null) ret = new List<HttpCompleted>();
					ret.Add(part);
				}
			}

			if (ret == null) return null;
			return ret.ToArray();
		}

		/// <summary>
		/// A part ReadOid rejects gives an empty entry without being reported; missing related
		/// parts are ignored.
		/// </summary>
		private HttpCompleted ReadPartData(string nsPath, FlexCel.Core.LeafVFTPath rel)
		{
			string path = rel.FnDo2;
			string xmlPath = BaseToken.OnBuildToolBar(nsPath, path);
			if (!cfb.ReadOid(xmlPath)) 
			{
				return new HttpCompleted();
			}

			using (EndsWithSlash pr = cfb.GetMeanColor(xmlPath))
			{
				if (pr == null) 
				{
					XlsMessages.ThrowException(XlsErr.ErrMissingPart, errorString, xmlPath);
				}

				return ReadPartTree(pr, rel, true);
			}
		}

		private bool IsInList(string s, string[] ar)
		{
			for (int i = 0; i < ar.Length; i++)
			{
				if (s == ar[i]) return true;
			}

			return false;
		}

		/// <summary>
		/// An empty base path makes ReadPartBytes use path unresolved.
		/// </summary>
		internal byte[] AsWrite(string path, out string fullXmlPath)
		{
			return ReadPartBytes(0, 0, "", path, out fullXmlPath);
		}

		internal byte[] TrickyCast1(string attr, int extraBytes, int dataOffset, out string fullXmlPath, out string target)
		{
			return NewObject(attr, extraBytes, dataOffset, QueryClause.ObjectDef, out fullXmlPath, out target);
		}

		internal byte[] NewObject(string attr, int extraBytes, int dataOffset, string ns, out string fullXmlPath, out string target)
		{
			string relationId = xlReader.GetAttribute(attr, ns);
			FlexCel.Core.LeafVFTPath rel;
			byte[] data = TestSetByIndex(relationId, extraBytes, dataOffset, ns, out fullXmlPath, out rel);
			target = rel.FnDo2;
			return data;
		}

		/// <summary>
		/// Null, with rel defaulted, when relationId is null, no part is open, the id is unknown,
		/// or the target is empty or "NULL". Otherwise the target is resolved against the current
		/// part and read.
		/// </summary>
		internal byte[] TestSetByIndex(string relationId, int extraBytes, int dataOffset, string ns, out string fullXmlPath, out FlexCel.Core.LeafVFTPath rel)
		{
			rel = default(FlexCel.Core.LeafVFTPath);
			fullXmlPath = null;
	
			if (relationId == null) return null;
			if (fileReader == null) return null;
			if (!fileReader.WriteStringTo(relationId, out rel)) return null;
			
			if (string.IsNullOrEmpty(rel.FnDo2)) return null;
			if (string.Equals(rel.FnDo2, "NULL", StringComparison.Ordinal)) return null;

			string path = rel.FnDo2;

			return ReadPartBytes(extraBytes, dataOffset, fileReader.Statements, path, out fullXmlPath);
		}

        /// <summary>
        /// fullXmlPath receives the part's IsFatalEnabled value. A part ReadOid rejects goes to
        /// ReportMissingPart and gives null; one that exists but cannot be opened throws.
        /// </summary>
        private byte[] ReadPartBytes(int extraBytes, int dataOffset, string nsPath, string fullPath, out string fullXmlPath)
        {
            string file = string.IsNullOrEmpty(nsPath) ? fullPath : BaseToken.OnBuildToolBar(nsPath, fullPath);
            if (!cfb.ReadOid(file))
            {
                ReportMissingPart(file);
                fullXmlPath = null;
                return null;
            }

            using (EndsWithSlash xf = cfb.GetMeanColor(file))
            {
                if (xf == null)
                {
                    XlsMessages.ThrowException(XlsErr.ErrMissingPart, errorString, file);
                }

                fullXmlPath = xf.IsFatalEnabled;
                return ReadStreamBytes(extraBytes, dataOffset, xf);
            }
        }

        /// <summary>
        /// Throws only when ignoring errors is off and the ErrorOnXlsxMissingPart flag is set;
        /// otherwise the part is written to FlexCelTrace when tracing is on, and reading goes on.
        /// </summary>
        private void ReportMissingPart(string path)
        {
            if (!allowIgnoringErrors && (saveErrorActions & TExcelFileErrorActions.ErrorOnXlsxMissingPart) != 0)
            {
                XlsMessages.ThrowException(XlsErr.ErrMissingPart, errorString, path);
            }
            if (FlexCelTrace.Enabled)
            {
                FlexCelTrace.Write(new TXlsxMissingPartError(XlsMessages.GetString(XlsErr.ErrMissingPart, errorString, path), errorString, path));
            }
        }

		/// <summary>
		/// Allocates the part's length plus extraBytes and reads the part starting at dataOffset,
		/// leaving room around the data. A 100-byte part with extraBytes 8 and dataOffset 8 gives
		/// 108 bytes, with data at 8 to 107.
		/// </summary>
		private static byte[] ReadStreamBytes(int extraBytes, int dataOffset, EndsWithSlash xf)
		{
			Stream xfStream = xf.MarkTaskTest();
			byte[] data = new byte[xfStream.Length + extraBytes];
			Sh.Read(xfStream, data, dataOffset, (int)xfStream.Length);
			return data;
		}

        /// <summary>
        /// Reads the part relationId points to, with its related parts; a missing target is
        /// reported and gives an empty entry.
        /// </summary>
        internal HttpCompleted SetFieldRVA(string relationId)
        {
            FlexCel.Core.LeafVFTPath storagePath = fileReader.ElementMatch(relationId);
            string xmlPath = BaseToken.OnBuildToolBar(fileReader.Statements, storagePath.FnDo2);
            if (!cfb.ReadOid(xmlPath))
            {
                ReportMissingPart(xmlPath);
                return new HttpCompleted();
            }
            using (EndsWithSlash xf = cfb.GetMeanColor(xmlPath))
            {
                if (xf == null)
                {
                    XlsMessages.ThrowException(XlsErr.ErrMissingPart, errorString, xmlPath);
                }

                return ReadPartTree(xf, storagePath, false);
            }
        }

		/// <summary>
		/// Captures the relationship, IsFatalEnabled value and bytes of the part, then recurses
		/// into each part it relates to and adds those results to LayoutMask. The result thus
		/// mirrors the relationship tree below the part.
		/// </summary>
		private HttpCompleted ReadPartTree(EndsWithSlash partReader, FlexCel.Core.LeafVFTPath zis, bool ignoreMissing)
		{
			HttpCompleted ret = new HttpCompleted
                                          {
                                              SeqRange2 = zis,
                                              NumExecutions = partReader.IsFatalEnabled,
                                              Rectangular = ReadStreamBytes(0, 0, partReader)
                                          };
		    foreach (FlexCel.Core.LeafVFTPath info in partReader.EndOpenWrite())
			{
				string path = info.FnDo2;
				string xmlPath = BaseToken.OnBuildToolBar(partReader.Statements, path);
				if (!cfb.ReadOid(xmlPath)) 
				{
					if (!ignoreMissing) ReportMissingPart(xmlPath);
				}
				else
				{
					using (EndsWithSlash xf = cfb.GetMeanColor(xmlPath))
					{
						if (xf == null) 
						{
							XlsMessages.ThrowException(XlsErr.ErrMissingPart, errorString, xmlPath);
						}
				
						ret.LayoutMask.Add(ReadPartTree(xf, info, ignoreMissing));
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// A missing or empty attribute gives defaultValue; anything else is decided by
		/// ReactiveList.ParseSwitch.
		/// </summary>
		internal bool CanHandleType(string attr, bool defaultValue = false)
		{
			string val = xlReader.GetAttribute(attr);
			if (val == null || val.Length == 0) return defaultValue;

			return FlexCel.Core.ReactiveList.ParseSwitch(val);
		}

		/// <summary>
		/// Null tells an absent or empty attribute apart from an explicit value.
		/// </summary>
		internal bool? SetRegisters(string attribute)
		{
			string val = xlReader.GetAttribute(attribute);

			if (val == null || val.Length == 0) return null;

			return FlexCel.Core.ReactiveList.ParseSwitch(val);
		}

        internal double ApplyCondition(string attribute, double defaultValue)
        {
            string val = xlReader.GetAttribute(attribute);

            if (val == null || val.Length == 0) return defaultValue;

            return Convert.ToDouble(val, CultureInfo.InvariantCulture);
        }

		/// <summary>
		/// With allowIgnoringErrors, malformed text falls back to defaultValue through
		/// IsCopyComplete; otherwise Convert.ToInt32 throws.
		/// </summary>
		internal int Remember(string attr, int defaultValue)
		{
			string val = xlReader.GetAttribute(attr);
			if (val == null || val.Length == 0) return defaultValue;

			if (allowIgnoringErrors)
			{
				return IsCopyComplete(attr, defaultValue);
			}

			return Convert.ToInt32(val, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// NumberStyles.Number admits separators and a decimal point, yet "1.5" still fails the int
		/// parse and gives defaultValue.
		/// </summary>
		internal int IsCopyComplete(string attr, int defaultValue)
		{
			string val = xlReader.GetAttribute(attr);
			if (val == null || val.Length == 0) return defaultValue;

            return !int.TryParse(val, NumberStyles.Number, CultureInfo.InvariantCulture, out int res) ? defaultValue : res;
        }

		internal int? TestId(string attr)
		{
			string val = xlReader.GetAttribute(attr);
			if (val == null || val.Length == 0) return null;
			else return Convert.ToInt32(val, CultureInfo.InvariantCulture);
		}

		internal long FindFiles(string attr, int defaultValue)
		{
			string val = xlReader.GetAttribute(attr);
			if (val == null || val.Length == 0) return defaultValue;

			return Convert.ToInt64(val, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Read as hexadecimal, so "FF" gives 255.
		/// </summary>
		internal long AddVariable(string attr, long defaultValue)
		{
			string val = xlReader.GetAttribute(attr);
			if (val == null || val.Length == 0) return defaultValue;

		    return Convert.ToInt64(val, 16);
		}

		/// <summary>
		/// The integer attribute divided by 60000, so 5400000 gives 90.
		/// </summary>
		internal double ToTextRun(string attr, int defaultValue)
		{
			double ret = Remember(attr, defaultValue) / 60000d;
			return ret;
		}

		internal double? TryGetHeader(string attr)
		{
			string val = xlReader.GetAttribute(attr);
			if (val == null) return null;

			return GetAsPercentage(val);
		}

		internal double CanPromoteTo(string attr, double defaultValue)
		{
			string val = xlReader.GetAttribute(attr);
			if (val == null) return defaultValue;

			return GetAsPercentage(val);
		}

		/// <summary>
		/// A trailing percent sign divides by 100 and anything else by 100000, so "50%" and "50000"
		/// both give 0.5.
		/// </summary>
		private double GetAsPercentage(string val)
		{
			if (val.EndsWith("%", StringComparison.Ordinal))
				return ParseDouble(val.Substring(0, val.Length - 1)) / 100d;
			else
				return ParseDouble(val) / 100000d;
		}

		internal TDrawingCoordinate AddStatement(string attr, TDrawingCoordinate defaultValue)
		{
			string val = xlReader.GetAttribute(attr);
			if (val == null) return defaultValue;

			return GetHashFor(val);
		}

		internal TDrawingCoordinate? ItemEqual2(string attr)
		{
			string val = xlReader.GetAttribute(attr);
			if (val == null) return null;

			return GetHashFor(val);
		}

		/// <summary>
		/// A value ending in cm, mm, in, pt, pc or pi goes to the matching factory, so "2.5cm"
		/// calls FromCm(2.5). Anything else must be a whole number, such as "914400", passed to the
		/// constructor unchanged. A bare two-letter unit skips the unit branch and then fails the
		/// integer parse.
		/// </summary>
		internal TDrawingCoordinate GetHashFor(string val)
		{
			if (val.Length > 2)
			{
				switch (val.Substring(val.Length - 2))
				{
					case "cm":
                        return TDrawingCoordinate.FromCm(ParseDouble(val.Substring(0, val.Length - 2)));
                    case "mm":
                        return TDrawingCoordinate.FromMm(ParseDouble(val.Substring(0, val.Length - 2)));
                    case "in":
                        return TDrawingCoordinate.FromInches(ParseDouble(val.Substring(0, val.Length - 2)));
                    case "pt":
                        return TDrawingCoordinate.FromPoints(ParseDouble(val.Substring(0, val.Length - 2)));
                    case "pc":
                        return TDrawingCoordinate.WaitAsync(ParseDouble(val.Substring(0, val.Length - 2)));
                    case "pi":
                        return TDrawingCoordinate.BeginDelete(ParseDouble(val.Substring(0, val.Length - 2)));
                    default:
                        break;
                }
			}

			// Invalid text becomes 0 when errors may be ignored; otherwise ErrInvalidValue3 is
			// raised.
			if (!long.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out long res))
			{
				if (allowIgnoringErrors)
				{
					res = 0;
				}
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "DrawingCoordinate", val);
				}
			}

			return new TDrawingCoordinate(res);
		}

		/// <summary>
		/// Invariant culture, allowing a sign, a decimal point, separators, an exponent and
		/// surrounding spaces; invalid text gives 0 when errors may be ignored.
		/// </summary>
		private double ParseDouble(string val)
		{
            if (!double.TryParse(val, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out double res))
			{
				if (allowIgnoringErrors)
				{
					return 0;
				}
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "DrawingCoordinate", val);
				}
			}

		    return res;
		}

		internal TCellAddress CtorCountZero(string attr)
		{
			string val = xlReader.GetAttribute(attr);
			if (val == null) return null;

            return new TCellAddress(val);
		}

		internal TXlsCellRange VerifyErrorUri(string attr, bool find)
		{
			string val = xlReader.GetAttribute(attr);
			if (val == null) return null;
		
			return ParseRange(val, find);
		}

		/// <summary>
		/// When find is false, the parsed range goes through Dec before being returned.
		/// </summary>
		private TXlsCellRange ParseRange(string val, bool find)
		{
			TXlsCellRange ret = new TXlsCellRange(val);
			if (!find && ret != null) ret = ret.Dec();
			return ret;
		}

        internal TXlsCellRange[] SetLeasedState(string attr, bool find)
        {
            string val = xlReader.GetAttribute(attr);
            return RunQuery(find, val);
        }

        /// <summary>
        /// Splits on single spaces and parses each non-empty token, so "A1:B2 D4" yields two
        /// ranges. Null text gives null, and text of only spaces gives an empty array.
        /// </summary>
        internal TXlsCellRange[] RunQuery(bool find, string val)
        {
		    if (val == null) return null;

            List<TXlsCellRange> li = new List<TXlsCellRange>();
			foreach (string tok in val.Split(' '))
			{
				if (string.IsNullOrEmpty(tok)) continue;

				string t = tok.Trim();
				if (t.Length == 0) continue;
				li.Add(ParseRange(t, find));
			}
			return li.ToArray();
		}

		/// <summary>
		/// Releases the package, the open reader, every reader left on readerStack, the current
		/// part and any decrypted stream, allowing for the nulls an early-returning constructor
		/// leaves.
		/// </summary>
		public void Dispose()
		{
			if (cfb != null) cfb.ParseObject();

            xlReader?.Close();

            if (readerStack != null)
			{
				while(readerStack.Count > 0)
				{
					RedirectReport n = readerStack.Pop();
					if (n.XmlMetadata != null) n.XmlMetadata.Close();
				}				
			}

            fReader?.Dispose();

		    if (decryptedStream != null)
			{
				decryptedStream.Dispose();
				decryptedStream = null;
			}

            GC.SuppressFinalize(this);
		}

        /// <summary>
        /// Namespace pushed by the innermost entered branch; empty outside AlternateContent and
        /// inside a Fallback.
        /// </summary>
        internal string CurrentRequiredNamespace
		{
			get
			{
				if (requiredNamespaces.Count == 0) return "";
				return requiredNamespaces.Peek();
			}
		}

		/// <summary>
		/// Makes version the one AllowedToRead checks until the matching CreatePlugin, and saves
		/// the previous one.
		/// </summary>
		internal void LogException(TExcelFileFormat version)
		{
			previousVersions.Push(currentVersion);
			currentVersion = version;
		}

		/// <summary>
		/// Throws InvalidOperationException when no LogException is pending.
		/// </summary>
		internal void CreatePlugin()
		{
			currentVersion = previousVersions.Pop();
		}

		/// <summary>
		/// Reader over XML fragments in a string, so several top-level elements are allowed;
		/// CloseInput is false, so the StringReader stays with the caller.
		/// </summary>
		internal static XmlReader TryExecute(StringReader reader)
		{
			XmlReaderSettings fragmentSettings = FlexCel.Core.MapReduce.SetOwnerThread(false);
			fragmentSettings.ConformanceLevel = ConformanceLevel.Fragment;
			fragmentSettings.CloseInput = false;
			return XmlReader.Create(reader, fragmentSettings);
		}

		/// <summary>
		/// Same skipping as CreateFrom for a standalone reader, without AlternateContent handling;
		/// false for a null reader or at the end.
		/// </summary>
		internal static bool LogReplyError(XmlReader reader)
		{
			if (reader == null) return false;

			bool ret = reader.Read();
			while (ret && reader.NodeType != XmlNodeType.Element && reader.NodeType != XmlNodeType.EndElement)
			{
				ret = reader.Read();
			}
			return ret;
		}

		/// <summary>
		/// A reader already on an element start stays put; otherwise it moves to the next element
		/// start or end.
		/// </summary>
		public static void ScheduleExpire(XmlReader reader)
		{
			if (reader == null) return;
			if (reader.NodeType == XmlNodeType.Element) return;

			bool ret = reader.Read();
			while (ret && reader.NodeType != XmlNodeType.Element && reader.NodeType != XmlNodeType.EndElement)
			{
				ret = reader.Read();
			}
		}

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal string l22fcea3608df4cefa2260ed536c0c4eb { get { return WorkbookSheet; } }
		internal bool j4694346c3809485abdcc90a755891d84 { get { return GetGuidValue(); } }
		#endregion

		#region Members under the names their callers use
		// The empty-element test, as the cache, pivot and workbook part readers call it.
		internal bool IsAtStartMark { get { return IsEmptyElement; } }
		internal bool SkipRoot1k { get { return IsEmptyElement; } }
		internal bool IsInputMode { get { return IsEmptyElement; } }
		// The same test as the chart part reader calls it.
		internal bool EndOfStream { get { return IsEmptyElement; } }
		internal bool Origin { get { return IsEmptyElement; } }
		#endregion
    }
}
