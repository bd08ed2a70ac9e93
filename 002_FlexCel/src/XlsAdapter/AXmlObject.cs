/*
 * Writes an .xlsx-style package one part at a time, through one package object (NFileSizeLow) and
 * one XmlWriter that belongs to the part opened last. IdForType or OnInlineField opens a part: it
 * closes the previous writer, writes any raw files queued by SetArguments, and rejects a name
 * already used. TryStart or OpenStreamCore then writes the root, the element and attribute helpers
 * fill it in, and ParseValue closes it. Elements can be pushed as delayed start tags, which
 * TypesCompatible writes only once something goes inside them, so empty optional elements never
 * appear. Links between parts get ids from a ProfileLevel kept for each source part, and Dispose
 * writes the queue and finishes the package.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FlexCel.Core;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Xml.Serialization;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This class writes the xml parts of .xlsx files.
    /// </summary>
    internal sealed class AXmlObject: SqlCeColumn, IDisposable
    {

        #region Variables
        /// <summary>
        /// Prefixed to the keys ParseScopeSet passes when it de-duplicates a link or asks for an
        /// id; each such key is this constant plus a part name.
        /// </summary>
        internal const string STXBUFFER = "\x0000\x0003";

        /// <summary>
        /// Package object that creates every part stream (TranslateFlag), records links
        /// (SetVerbose) and has ToMongoUrl called on it in Dispose; it stays null when the
        /// constructor gets a null stream.
        /// </summary>
        private JobDetailImpl NFileSizeLow;
        /// <summary>
        /// XmlWriter of the part being written; it is closed and replaced whenever another part is
        /// opened, so only one part is open at a time.
        /// </summary>
        private XmlWriter DateTimePrompt;
        /// <summary>
        /// Prefix handed to every ProfileLevel when it makes an id: "rId" when aUsePersistID is
        /// set, "flId" otherwise.
        /// </summary>
        private readonly string ListenPrefixes;
        
        /// <summary>
        /// Names of all files already written to the package. ReadNumber adds to it and throws on a
        /// repeat, and VarWrapsVar checks it to pick a free name.
        /// </summary>
        private HashSet<string> EntityId = new HashSet<string>();
        /// <summary>
        /// One ProfileLevel per source name, created on first use, so ids and duplicate checks are
        /// kept apart for each source part; the empty string is the key for the package root.
        /// </summary>
        private Dictionary<string, ProfileLevel> DebugSave = new Dictionary<string, ProfileLevel>();
        
        /// <summary>
        /// Stack of open elements, outermost first. A non-null entry is an element whose start tag
        /// is not written yet, and null marks one already written. Every write nulls all entries,
        /// so non-null entries only ever sit at the end of the list.
        /// </summary>
        List<AFunction> Doctype;
        
        /// <summary>
        /// The part opened by OnInlineField; its Outputs path is the source of links added by
        /// ForMember and GetDocumentId. GenericMethod sets it to null, so those calls need a fresh
        /// OnInlineField after any raw write.
        /// </summary>
        private ExceptionType UsedTypes;
        
        /// <summary>
        /// Raw files queued by SetArguments. SetConstructor writes them when the next part is
        /// opened or on Dispose, so they never go out while an XmlWriter is writing a part.
        /// </summary>
        List<ValueSource> ActualName;
        /// <summary>
        /// Prefix of the elements written by the short helpers (RoundTrip, ForOutput, TestClear and
        /// the like), also looked for by ProcessEnum.
        /// </summary>
        internal string ShiftLeftRole;
        
        /// <summary>
        /// Next number for each sheet path base, kept by SmartFormat.
        /// </summary>
        readonly Dictionary<string, int> OnlyChild;

        /// <summary>
        /// Settings for part writers made by IdForType. CloseOutput is false, so closing a writer
        /// leaves the part stream to the package object.
        /// </summary>
        XmlWriterSettings EachCommitHas;
        #endregion


        #region Constructor
        /// <summary>
        /// Creates a writer for the package in aStream.
        /// </summary>
        /// <param name="aStream">Stream where the package is written.</param>
        /// <param name="aLibrary">The library to use to create and read objects.</param>
        public AXmlObject(Stream aStream, bool aCanRemove, bool aUsePersistID, ObjectWriter aLibrary)
            : base(aLibrary)
        {
            // A null stream is accepted; NFileSizeLow then stays null and no part can be opened.
            if (aStream != null)
            {
                // The target stream must be readable, or an error is thrown before anything is
                // created.
                if (!aStream.CanRead) XlsMessages.ThrowException(XlsErr.ErrStreamNeedsReadAccess);
                NFileSizeLow = new JobDetailImpl(aStream);
            }
            
            OnlyChild = new Dictionary<string, int>();

            Doctype = new List<AFunction>();
            ActualName = new List<ValueSource>();
            EachCommitHas = new XmlWriterSettings();
            // false turns off the UTF-8 byte order mark.
            EachCommitHas.Encoding = new UTF8Encoding(false); 
            EachCommitHas.CloseOutput = false;

            if (aUsePersistID) ListenPrefixes = "rId"; else ListenPrefixes = "flId";
        }
        #endregion

        #region Getters
        /// <summary>
        /// Returns a full path for a sheet.
        /// </summary>
        internal FlexCel.Core.SearchSym OnStateChanged(TSheetType aSheetType, bool cs)
        {
            // Builds the path, content type, relationship type and root name for a new sheet. Each
            // call takes the next number for its path, so the first worksheet is
            // /xl/worksheets/sheet1.xml and the next sheet2.xml; every folder counts from 1 on its
            // own.
            switch (aSheetType)
            {
                case TSheetType.Worksheet:
                    return new FlexCel.Core.SearchSym(SmartFormat("/xl/worksheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml", RotationsCount.NetModule, "worksheet");
                    
                case TSheetType.Chart:
                    return new FlexCel.Core.SearchSym(SmartFormat("/xl/chartsheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml", RotationsCount.Variables, "chartsheet");
                    
                case TSheetType.Dialog:
                    return new FlexCel.Core.SearchSym(SmartFormat("/xl/dialogsheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml", RotationsCount.AllBundles, "dialogsheet");
                    
                case TSheetType.Macro:
                    // With cs set, a macro sheet gets the intlsheet path and the international
                    // macro content and relationship types; its number comes from the intlsheet
                    // counter. Both variants use the "macrosheet" root name.
                    if (cs)
                    {
                        return new FlexCel.Core.SearchSym(SmartFormat("/xl/macrosheets/intlsheet"), "application/vnd.ms-excel.intlmacrosheet+xml", "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet", "macrosheet");
                    }
                    return new FlexCel.Core.SearchSym(SmartFormat("/xl/macrosheets/sheet"), "application/vnd.ms-excel.macrosheet+xml", "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet", "macrosheet");
                
                // Any other sheet type raises an internal error.
                default: FlxMessages.ThrowException(FlxErr.ErrInternal); break;
            }
            return null;
        }

        /// <summary>
        /// Returns the next file name for aName and moves its counter on. The first call uses 1 and
        /// stores 2; later calls use the stored value and then increment it. Three calls for
        /// "/xl/worksheets/sheet" give sheet1.xml, sheet2.xml and sheet3.xml.
        /// </summary>
        private string SmartFormat(string aName)
        {
            int val;
            if (OnlyChild.TryGetValue(aName, out val))
            {
                OnlyChild[aName]++;
            }
            else
            {
                val = 1;
                OnlyChild[aName] = 2;
            }
            return RunQuery(aName, val);
        }

        /// <summary>
        /// Adds the number in invariant culture and the ".xml" extension, e.g.
        /// ("/xl/worksheets/sheet", 3) gives "/xl/worksheets/sheet3.xml".
        /// </summary>
        internal static string RunQuery(string complete, int val)
        {
            return complete + val.ToString(CultureInfo.InvariantCulture) + ".xml";
        }

        #endregion

        #region API
        /// <summary>
        /// Opens a new part and attaches a fresh XmlWriter to its stream with the shared settings,
        /// which write an XML declaration; call this before TryStart or OpenStreamCore.
        /// </summary>
        internal void IdForType(string aFilename, string aPartName)
        {
            Stream aStream = OnInlineField(aFilename, aPartName);
            DateTimePrompt = XmlWriter.Create(aStream, EachCommitHas);
        }

        /// <summary>
        /// Called to specify the stream where to write the next file.
        /// </summary>
        internal void RemoveLink(Stream aFile, Encoding aEncoding)
        {
            // Points the writer at an outside stream instead of a package part, with no XML
            // declaration and the caller's encoding. CloseOutput false leaves aFile open when the
            // writer closes.
            XmlWriterSettings aSettings = new XmlWriterSettings();
            aSettings.OmitXmlDeclaration = true;
            aSettings.CloseOutput = false;
            aSettings.Encoding = aEncoding;

            DateTimePrompt = XmlWriter.Create(aFile, aSettings);
        }

        /// <summary>
        /// Called to specify what file to write.
        /// </summary>
        internal Stream OnInlineField(string aFileName, string aPartName)
        {
            // The previous part's writer is closed first, so that part's content is complete
            // before the package starts another part.
            if (DateTimePrompt != null)
            {
                DateTimePrompt.Close();
                DateTimePrompt = null;
            }
            // Queued raw files go out between two XML parts. This must come before UsedTypes is
            // set below, because each raw write clears UsedTypes.
            SetConstructor();
            // Registers the name; writing the same name twice raises an internal error.
            ReadNumber(aFileName);

            // The part created here becomes the current one and the source of links added by
            // ForMember and GetDocumentId.
            UsedTypes = NFileSizeLow.TranslateFlag(aFileName, aPartName);
            return UsedTypes.IsKeyDown1();
        }

        /// <summary>
        /// Marks a file name as used. The HashSet uses its default case-sensitive comparison, so
        /// names that differ only in case count as different.
        /// </summary>
        private void ReadNumber(string NewEndDate)
        {
            if (EntityId.Contains(NewEndDate))
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            EntityId.Add(NewEndDate);
        }

        /// <summary>
        /// Returns LoadedScripts unchanged when no written file has that name. Otherwise it returns
        /// the first free name made by raising the number just before the extension. For example,
        /// if "chart12.xml" is taken, the base is "chart", the counter is 12 and the extension is
        /// ".xml", so it tries "chart13.xml", then "chart14.xml". "logo.png" tries "logo1.png"
        /// first. The returned name is not registered here.
        /// </summary>
        internal string VarWrapsVar(string LoadedScripts)
        {
            if (!EntityId.Contains(LoadedScripts)) return LoadedScripts;

            string name = LoadedScripts;
            // A name with no dot has an empty extension, and the number is looked for at the very
            // end.
            int dotPos = name.LastIndexOf('.');
            if (dotPos < 0) dotPos = name.Length;
            string ext = dotPos < name.Length ? name.Substring(dotPos) : "";
            int pos = dotPos - 1;

            // Walks back over at most five trailing digits. With a longer run the rest stays in
            // the base: "a1234567.xml" splits into base "a12" and counter 34567.
            for (; pos >= 0 && (name[pos] >= '0' && name[pos] <= '9' && dotPos - pos < 6); pos--) ;
            string baseName = name.Substring(0, pos + 1);

            int counter = 0;
            if (pos + 1 < dotPos)
            {
                // At most five digits are parsed, so the parse cannot overflow.
                counter = int.Parse(name.Substring(pos + 1, dotPos - (pos + 1)), NumberStyles.Integer);
            }

            do
            {
                // When the counter has reached 1073741823, an "a" goes in front of the extension
                // and counting starts again at 1, which gives a new family of names.
                if (counter > 1073741823)
                {
                    ext = "a" + ext;
                    counter = 0;
                }
                counter++;
                name = baseName + counter.ToString(CultureInfo.InvariantCulture) + ext;
            }
            while (EntityId.Contains(name));
            return name;
        }

        #endregion

        /// <summary>
        /// Writes every queued raw file through ProcessObject and empties the queue. Each write
        /// also closes the current XmlWriter and clears UsedTypes.
        /// </summary>
        private void SetConstructor()
        {
            foreach (ValueSource item in ActualName)
            {
                string val = item.DefTag;
                ProcessObject(val, item.IsDebugEnabled, item.CbBlock);
            }
            ActualName.Clear();
        }



        /// <summary>
        /// Writes a file in the package without any processing.
        /// </summary>
        internal void ProcessObject(string aFileName, string aContentType, byte[] aContents)
        {
            // The whole array is written, from offset 0.
            GenericMethod(aFileName, aContentType, aContents, 0);
        }

        /// <summary>
        /// Nothing is written yet. The file is queued and written on the next OnInlineField or on
        /// Dispose, so this can be called while an XML part is still open.
        /// </summary>
        internal void SetArguments(string aFileName, string provider, byte[] returns)
        {
            ActualName.Add(new ValueSource(aFileName, provider, returns));
        }

        /// <summary>
        /// Writes a part straight from bytes. The XML writer is closed first, which ends the
        /// current XML part.
        /// </summary>
        internal void GenericMethod(string aFileName, string aContentType, byte[] aData, int aOffset)
        {
            if (DateTimePrompt != null)
            {
                DateTimePrompt.Close();
                DateTimePrompt = null;
            }
            // UsedTypes is cleared as well, so a raw part never becomes the source of links.
            UsedTypes = null;
            ReadNumber(aFileName);
            // The part stream is disposed when the using block ends, so the bytes are complete
            // once this returns. Null data gives an empty part; otherwise the bytes from aOffset
            // to the end are written, e.g. 92 bytes for a 100-byte array with aOffset 8.
            using (var aStream = NFileSizeLow.TranslateFlag(aFileName, aContentType).IsKeyDown1())
            {
                if (aData != null) aStream.Write(aData, aOffset, aData.Length - aOffset);
            }
        }

        /// <summary>
        /// Gets or creates the ProfileLevel for aSource and returns what its FindBaseMember gives
        /// for currentRow, passing the ListenPrefixes prefix. The result becomes the id argument of
        /// SetVerbose, or the value of an r attribute in CloneIfShared.
        /// </summary>
        public string WindowClosed(string aSource, string currentRow, bool NewSel)
        {
            ProfileLevel IndexedNo;
            if (!DebugSave.TryGetValue(aSource, out IndexedNo))
            {
                IndexedNo = new ProfileLevel();
                DebugSave.Add(aSource, IndexedNo);
            }
            return IndexedNo.FindBaseMember(ListenPrefixes, currentRow, NewSel);
        }

        /// <summary>
        /// Same lookup as WindowClosed, but goes through GetActiveFrame, which also gets a wanted
        /// value (NewComment). ChannelGetter uses it to ask for a particular id.
        /// </summary>
        public string ConvertCharset(string aSource, string ChildProperty, string NewComment, bool HasFileName)
        {
            ProfileLevel AtomicReference;
            if (!DebugSave.TryGetValue(aSource, out AtomicReference))
            {
                AtomicReference = new ProfileLevel();
                DebugSave.Add(aSource, AtomicReference);
            }
            return AtomicReference.GetActiveFrame(ListenPrefixes, ChildProperty, NewComment, HasFileName);
        }

        /// <summary>
        /// Adds a link whose target is the current part, so a part from OnInlineField must be open.
        /// </summary>
        internal void ForMember(string aSource, string TestCase)
        {
            // With a null source the link comes from the package root, keyed by the empty string.
            // The target is then the current path relative to the root, e.g. "/xl/workbook.xml"
            // becomes "xl/workbook.xml".
            if (aSource == null)
            {
                string rootTarget = Throws(string.Empty, UsedTypes.Outputs);
                NFileSizeLow.SetVerbose("", rootTarget, SparkleFolder.Enabled, TestCase, WindowClosed("", UsedTypes.Outputs, true));
                return;
            }
            
            // Otherwise the target is made relative to aSource; from "/xl/workbook.xml" to
            // "/xl/worksheets/sheet1.xml" it is "worksheets/sheet1.xml". The link kind is
            // SparkleFolder.Enabled in both branches.
            string target = Throws(aSource, UsedTypes.Outputs);
            NFileSizeLow.SetVerbose(aSource, target, SparkleFolder.Enabled, TestCase, WindowClosed(aSource, UsedTypes.Outputs, true));
        }

        /// <summary>
        /// True when aSource already has a ProfileLevel whose GetNextBatch reports UniqueKey; the
        /// link-adding methods below then return without adding anything. A source with no
        /// ProfileLevel yet always gives false.
        /// </summary>
        private bool Sibling(string BuildLogger, string UniqueKey)
        {
            ProfileLevel props;
            if (DebugSave.TryGetValue(BuildLogger, out props))
            {
                if (props.GetNextBatch(UniqueKey)) return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a link from the current part to IsUnique unless one with that key is already
        /// recorded. The target is passed as given, not made relative.
        /// </summary>
        internal void GetDocumentId(string IsUnique, SparkleFolder ArmHome, string shouldstrip)
        {
            if (Sibling(CompareTo, IsUnique)) return;

            NFileSizeLow.SetVerbose(CompareTo, IsUnique, ArmHome, shouldstrip, WindowClosed(CompareTo, IsUnique, true));
        }

        /// <summary>
        /// Same as GetDocumentId, but with the source part named by the caller.
        /// </summary>
        internal void RunElevated(string shortcode, string ParClsEnd, SparkleFolder RightStyles, string relentity)
        {
            if (Sibling(shortcode, ParClsEnd)) return;

            NFileSizeLow.SetVerbose(shortcode, ParClsEnd, RightStyles, relentity, WindowClosed(shortcode, ParClsEnd, true));
        }

        /// <summary>
        /// Checks for duplicates and asks for the id with the separate key seperate, while ok is
        /// the target actually recorded. This lets ParseScopeSet key the link on a part's original
        /// name while recording the name returned by VarWrapsVar.
        /// </summary>
        internal void WrappingSearch(string flpath, string ok, SparkleFolder cuisine, string snapDistance, string seperate)
        {
            if (Sibling(flpath, seperate)) return;

            NFileSizeLow.SetVerbose(flpath, ok, cuisine, snapDistance, WindowClosed(flpath, seperate, true));
        }

        /// <summary>
        /// Skips the duplicate check. It asks the source's ProfileLevel for the id keyed by
        /// filepath2, with aRelId as the wanted id, adds the link with that id and returns it, so
        /// the caller can see whether it got the id it asked for.
        /// </summary>
        internal string ChannelGetter(string targetDate, string filepath1, SparkleFolder modes, string filepath, string filepath2, string aRelId)
        {
            string relId = ConvertCharset(targetDate, filepath2, aRelId, true);
            NFileSizeLow.SetVerbose(targetDate, filepath1, modes, filepath, relId);
            return relId;
        }

        /// <summary>
        /// Path of the current part, read from UsedTypes. A part from OnInlineField must be open,
        /// with no raw write after it.
        /// </summary>
        internal string CompareTo
        {
            get { return UsedTypes.Outputs; }
        }

        /// <summary>
        /// Returns the Encoding used for the xml files.
        /// </summary>
        public Encoding AuthorCountry
        {
            get
            {
                // Reads the encoding from the current writer, so IdForType or RemoveLink must have
                // made one. Writers from IdForType use UTF-8 without a byte order mark.
                return DateTimePrompt.Settings.Encoding;
            }
        }



        internal static string Throws(string methodReturn, string args)
        {
            var fullPath2 = new Uri("http://root" + methodReturn);
            var fullPath1 = new Uri("http://root" + args);
            return fullPath2.MakeRelativeUri(fullPath1).ToString();
        }


        private static string handleRequest(string TextLines, bool SkipComments, out bool aNeedsPreserve)
        {
            aNeedsPreserve = false;
            // Null and empty text come back unchanged, with aNeedsPreserve false.
            if (string.IsNullOrEmpty(TextLines)) return TextLines;

            StringBuilder val = null;
            int lastPos = 0;

            // Starting as true makes leading whitespace count as a repeat, so " a" needs preserve.
            bool lastWasSpace = true;
            for (int i = 0; i < TextLines.Length; i++)
            {
                // Only characters up to space, and above U+FFFD, can need escaping on this branch.
                if (TextLines[i] > 65533 || TextLines[i] <= ' ')
                {
                    // Space and tab, and newline when SkipComments is false (element text), are
                    // kept as they are; two in a row set aNeedsPreserve, e.g. "a  b". With
                    // SkipComments true (attributes) a newline falls through, is copied unchanged
                    // by the switch below, and does not count as whitespace.
                    if (TextLines[i] == ' ' || TextLines[i] == '\t' ||
                        (!SkipComments && TextLines[i] == '\n'))
                    {
                        if (lastWasSpace)
                        {
                            aNeedsPreserve = true;
                            continue;
                        }

                        lastWasSpace = true;
                        continue;
                    }

                    lastWasSpace = false;
                }
                else
                {
                    lastWasSpace = false;

                    // Only an underscore that opens "_x", four characters and a closing "_" is
                    // examined. The length check keeps i + 6 inside the string.
                    if (TextLines[i] != '_' || i + 6 >= TextLines.Length || TextLines[i + 1] != 'x' || TextLines[i + 6] != '_')
                        continue;

                    bool isHex = true;
                    for (int k = i + 2; k < i + 6; k++)
                    {
                        if ((TextLines[k] < '0' || TextLines[k] > '9') &&
                            (TextLines[k] < 'a' || TextLines[k] > 'f') &&
                            (TextLines[k] < 'A' || TextLines[k] > 'F'))
                        {
                            isHex = false;
                            break;
                        }
                    }
                    if (!isHex)
                        continue;
                }

                // The builder is created at the first change only, so unchanged text allocates
                // nothing.
                if (val == null)
                {
                    val = new StringBuilder(TextLines.Length + 30);
                }
                // Copies the untouched run since the last change, up to the character being
                // escaped.
                val.Append(TextLines, lastPos, i - lastPos);

                switch (TextLines[i])
                {
                    case '\t':
                        val.Append('\t');
                        break;
                    case '\n':
                        val.Append('\n');
                        break;
                    default:
                        val.Append("_x");
                        // Four upper-case hex digits, e.g. an underscore (0x5F) gives "_x005F_".
                        val.Append(((int)TextLines[i]).ToString("X4", CultureInfo.InvariantCulture));
                        val.Append('_');
                        break;
                }
                lastPos = i + 1;
            }

            // Trailing whitespace also needs preserve, e.g. "a ".
            if (lastWasSpace) aNeedsPreserve = true;

            if (val == null)
            {
                return TextLines;
            }

            // Copies what follows the last escaped character.
            val.Append(TextLines, lastPos, TextLines.Length - lastPos);
            return val.ToString();
        }


        /// <summary>
        /// Writes xml:space="preserve" on the element currently open. As an attribute, it must come
        /// before any content of that element, or the XmlWriter throws.
        /// </summary>
        private void StrToShort()
        {
            DateTimePrompt.WriteAttributeString("xml", "space", null, "preserve");
        }

        /// <summary>
        /// Writes the declaration with standalone="yes" and opens root element aBaseName with
        /// RotationsCount.ReturnVariable as its default namespace. aRelNs also declares the r
        /// prefix for RotationsCount.ShowAllMembers, which CloneIfShared writes into.
        /// </summary>
        internal void TryStart(string aBaseName, bool aRelNs)
        {
            DateTimePrompt.WriteStartDocument(true);
            DateTimePrompt.WriteStartElement(aBaseName, RotationsCount.ReturnVariable);
            if (aRelNs)
                DateTimePrompt.WriteAttributeString("xmlns", "r", null, RotationsCount.ShowAllMembers);
        }

        /// <summary>
        /// Same as TryStart, but the caller picks the root's prefix and namespace.
        /// </summary>
        internal void OpenStreamCore(string aLocalName, string aPrefix, string aNamespace)
        {
            DateTimePrompt.WriteStartDocument(true);
            DateTimePrompt.WriteStartElement(aPrefix, aLocalName, aNamespace);
        }

        /// <summary>
        /// This must be called at the end of each part to write.
        /// </summary>
        internal void ParseValue()
        {
            // Closes the root from TryStart or OpenStreamCore; WriteEndDocument also closes any
            // element still open.
            DateTimePrompt.WriteEndElement();
            DateTimePrompt.WriteEndDocument();
        }

        #region Read & Write Simple Values
        /// <summary>
        /// Starts an element with the default prefix. The element is written only when something is written inside it.
        /// </summary>
        internal void RoundTrip(string aValue)
        {
            // true means the start tag is held back until content arrives.
            UnmapField(aValue, true);
        }

        /// <summary>
        /// Starts an element with the default prefix, optionally delaying the write until something is written inside it.
        /// </summary>
        internal void UnmapField(string aValue, bool aIncludeSpace)
        {
            // Uses ShiftLeftRole as the prefix and gives no namespace URI.
            StructComplex(aValue, ShiftLeftRole, aIncludeSpace);
        }

        /// <summary>
        /// Here aValue2 is the prefix, with no namespace URI.
        /// </summary>
        internal void StructComplex(string gameValue, string aValue2, bool aIncludeSpace)
        {
            Parenthesize(gameValue, aValue2, aIncludeSpace, null);
        }

        /// <summary>
        /// Pushes an element given as local name, prefix and namespace. With aIncludeSpace true its
        /// start tag waits until TypesCompatible finds content; with false it is written at once,
        /// together with any parents still waiting. Each push must be matched by one SwitchMode6.
        /// </summary>
        internal void Parenthesize(string aName, string aValue1, bool aIncludeSpace, string aValue2)
        {
            Doctype.Add(new AFunction(aName, aValue1, aValue2));
            if (!aIncludeSpace) NFileSegment();
        }

        /// <summary>
        /// Writes the start tags of all waiting elements, outermost first so parents come before
        /// children, and marks each as written with null.
        /// </summary>
        private void NFileSegment()
        {
            for (int i = 0; i < Doctype.Count; i++)
            {
                if (Doctype[i] != null)
                {
                    // A prefix or namespace selects the qualified overload; otherwise the element
                    // goes into the current default namespace.
                    if (Doctype[i].TokenComparer != null || Doctype[i].OrgAdmin != null)
                        DateTimePrompt.WriteStartElement(Doctype[i].TokenComparer,
                            Doctype[i].BadPipe, Doctype[i].OrgAdmin);
                    else
                        DateTimePrompt.WriteStartElement(Doctype[i].BadPipe);

                    Doctype[i] = null;
                }
            }
        }

        /// <summary>
        /// Pops the innermost element. If its start tag was written it is closed; if it is still
        /// waiting, nothing went inside it and it is simply dropped. RoundTrip("x") then
        /// SwitchMode6() writes nothing, while RoundTrip("x"), ArrayUInt("b", true), SwitchMode6()
        /// writes x containing b with text 1.
        /// </summary>
        internal void SwitchMode6()
        {
            var pending = Doctype[Doctype.Count - 1];
            Doctype.RemoveAt(Doctype.Count - 1);
            if (pending == null) DateTimePrompt.WriteEndElement();
        }

        /// <summary>
        /// Runs before every write. Waiting elements only sit at the end of Doctype, so a written
        /// last entry means all are written and nothing is done; otherwise all waiting start tags
        /// are written.
        /// </summary>
        private void TypesCompatible()
        {
            if (Doctype.Count == 0) return;
            if (Doctype[Doctype.Count - 1] == null) return;
            NFileSegment();
        }

        /// <summary>
        /// Writes a string element that may get xml:space when its whitespace needs it.
        /// </summary>
        internal void ParseGateCall(string returnNull, string selection)
        {
            ForOutput(returnNull, selection, true);
        }

        /// <summary>
        /// Writes nothing when both flags are false. Otherwise it writes an element secretKey that
        /// is empty when token is true, and carries val="0" when only changingValue is true.
        /// </summary>
        internal void AddCondition(string secretKey, bool changingValue, bool token)
        {
            if (!changingValue && !token) return;
            TypesCompatible();
            DateTimePrompt.WriteStartElement(ShiftLeftRole, secretKey, null);
            if (changingValue && !token) SaveAsXml("val", token);
            DateTimePrompt.WriteEndElement();
        }

        /// <summary>
        /// Writes an element with a string value. The space attribute is added to the element when needed.
        /// </summary>
        internal void ForOutput(string aValue, string through, bool CallPeriods)
        {
            // Element in the ShiftLeftRole prefix with no namespace; CallPeriods allows xml:space.
            GetSearchPath(aValue, through, CallPeriods, ShiftLeftRole, null);
        }


        /// <summary>
        /// Opens waiting parents, then escapes the text. Only when escaping reports leading,
        /// trailing or doubled whitespace and aPreserveSpace is set is the element written in steps
        /// with xml:space="preserve"; otherwise one WriteElementString does it. The XmlWriter still
        /// escapes markup characters such as "&lt;" and "&amp;".
        /// </summary>
        internal void GetSearchPath(string preEventName, string GraphicsDraw, bool aPreserveSpace, string mihr, string targetInfo)
        {
            TypesCompatible();
            bool aChange;
            string escaped = handleRequest(GraphicsDraw, false, out aChange);
            if (aChange && aPreserveSpace)
            {
                DateTimePrompt.WriteStartElement(mihr, preEventName, targetInfo);
                StrToShort();
                DateTimePrompt.WriteString(escaped);
                DateTimePrompt.WriteEndElement();
                return;
            }
            DateTimePrompt.WriteElementString(mihr, preEventName, targetInfo, escaped);
        }

        /// <summary>
        /// Text with xml:space allowed.
        /// </summary>
        internal void GenResult(string CurGemImp)
        {
            GetBoundaries(CurGemImp, true);
        }

        /// <summary>
        /// Writes text into the element already open. Any xml:space attribute goes out first, so
        /// this must be the first content written in that element.
        /// </summary>
        internal void GetBoundaries(string oldResult, bool aPreserveSpace)
        {
            TypesCompatible();
            bool aChange;
            string bturn = handleRequest(oldResult, false, out aChange);
            if (aChange && aPreserveSpace)
            {
                StrToShort();
            }
            DateTimePrompt.WriteString(bturn);
        }

        /// <summary>
        /// Writes an element with an UInt value.
        /// </summary>
        internal void TestClear(string selection, uint value)
        {
            // Invariant culture, plain digits.
            TypesCompatible();
            DateTimePrompt.WriteElementString(ShiftLeftRole, selection, null, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes an element with a boolean value.
        /// </summary>
        internal void ArrayUInt(string selection, bool value)
        {
            TypesCompatible();
            // Booleans are written as "1" and "0".
            string bcake = value ? "1" : "0";
            DateTimePrompt.WriteElementString(ShiftLeftRole, selection, null, bcake);
        }

        /// <summary>
        /// Writes an element with a double value.
        /// </summary>
        internal void DropsDatabase(string selection, double value)
        {
            TypesCompatible();
            // "R" keeps enough digits for the double to read back to the same value, so 0.1 + 0.2
            // is written as 0.30000000000000004.
            DateTimePrompt.WriteElementString(ShiftLeftRole, selection, null, value.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes an element with an int value.
        /// </summary>
        internal void GetTables(string selection, int value)
        {
            TypesCompatible();
            // Invariant culture, so the digits and sign do not depend on the current culture.
            DateTimePrompt.WriteElementString(ShiftLeftRole, selection, null, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Hands the work to MemberIcon.PauseAll, passing this writer so the output lands in the
        /// current part; XSSUtils2 is passed twice.
        /// </summary>
        internal void ToStartup(ThreadSafeList QatMenu1, ExcelFile XSSUtils2, bool XSSUtils3)
        {
            MemberIcon.PauseAll(XSSUtils2, this, XSSUtils2, QatMenu1, XSSUtils3);
        }

        /// <summary>
        /// Likewise hands a rich string to MemberIcon.MarkType, together with this writer.
        /// </summary>
        internal void CreatePartial(TRichString ttValue, ExcelFile MatchY, bool iModifierType)
        {
            MemberIcon.MarkType(MatchY, this, MatchY, ttValue, iModifierType);
        }

        #endregion


        #region Write Attributes

        /// <summary>
        /// Writes a boolean attribute only if it is different from a default value.
        /// </summary>
        internal void SetIsUsed(string aLocalName, bool moreTeam, bool aAllowNull)
        {
            // aAllowNull is the default here, and the attribute is written only when moreTeam
            // differs from it: (x, false, false) writes nothing, and (x, true, false) writes
            // x="1".
            if (moreTeam == aAllowNull)
                return;
            SaveAsXml(aLocalName, moreTeam);
        }

        /// <summary>
        /// Here arizonaNames is the default, and aAllowNull forces the write even when the value
        /// equals it.
        /// </summary>
        internal void DrawHistogram(string aLocalName, bool teaParty, bool arizonaNames, bool aAllowNull)
        {
            if (teaParty == arizonaNames && !aAllowNull)
                return;
            SaveAsXml(aLocalName, teaParty);
        }

        /// <summary>
        /// TypesCompatible runs first, so a waiting element gets its start tag and the attribute
        /// lands on that element rather than on its parent.
        /// </summary>
        internal void SaveAsXml(string value, bool aBoolValue)
        {
            string aValue = aBoolValue ? "1" : "0";
            TypesCompatible();
            DateTimePrompt.WriteAttributeString(value, aValue);
        }

        /// <summary>
        /// Same as SaveAsXml, but spelled "true" and "false".
        /// </summary>
        internal void GetQueryByName(string temp, bool returnNull)
        {
            string aValue = returnNull ? "true" : "false";
            TypesCompatible();
            DateTimePrompt.WriteAttributeString(temp, aValue);
        }

        /// <summary>
        /// Writes an int attribute.
        /// </summary>
        /// <param name="aLocalName"></param>
        /// <param name="aValue"></param>
        internal void OnStatusLong(string aLocalName, int aValue)
        {
            // Invariant culture, plain digits.
            string aStrValue = Convert.ToString(aValue, CultureInfo.InvariantCulture);
            TypesCompatible();
            DateTimePrompt.WriteAttributeString(aLocalName, aStrValue);
        }

        /// <summary>
        /// Writes an int attribute only if it is different from a default value.
        /// </summary>
        internal void AnyCpuModule(string aLocalName, int aValue, int aAllowNull)
        {
            if (aValue == aAllowNull) return;
            OnStatusLong(aLocalName, aValue);
        }

        /// <summary>
        /// Writes a long attribute.
        /// </summary>
        internal void GetSpans6(string aLocalName, long aValue)
        {
            // Invariant culture, plain digits.
            string aStrValue = Convert.ToString(aValue, CultureInfo.InvariantCulture);
            TypesCompatible();
            DateTimePrompt.WriteAttributeString(aLocalName, aStrValue);
        }

        /// <summary>
        /// Writes a long attribute only if it is different from a default value.
        /// </summary>
        internal void SetIsRootClass(string aLocalName, long aValue, long aAllowNull)
        {
            if (aValue == aAllowNull) return;
            GetSpans6(aLocalName, aValue);
        }
        /// <summary>
        /// Skipped on exact equality with the default.
        /// </summary>
        internal void CanDelete(string aLocalName, double aValue, double aAllowNull)
        {
            if (aValue == aAllowNull) return;
            PutBlockList(aLocalName, aValue);
        }

        /// <summary>
        /// "G15" rounds to 15 significant digits, so 0.1 + 0.2 is written as "0.3", unlike
        /// DropsDatabase.
        /// </summary>
        internal void PutBlockList(string aLocalName, double downCount)
        {
            string aValue = downCount.ToString("G15", CultureInfo.InvariantCulture);
            TypesCompatible();
            DateTimePrompt.WriteAttributeString(aLocalName, aValue);
        }

        /// <summary>
        /// A null or empty value writes no attribute at all.
        /// </summary>
        internal void GetFieldType(string aLocalName, string aValue)
        {
            if (string.IsNullOrEmpty(aValue)) return;

            bool aChange;
            // Escaped in attribute mode, where newlines are not counted as whitespace; the
            // preserve flag plays no part for attributes.
            string aNewValue = handleRequest(aValue, true, out aChange);


            TypesCompatible();
            DateTimePrompt.WriteAttributeString(aLocalName, aNewValue);
        }

        /// <summary>
        /// Writes an arbitrary string attribute with a prefix and a NamespaceURI.
        /// </summary>
        internal void UpdateWiki(string aPrefix, string aNamespaceURI, string aLocalName, string aValue)
        {
            // The value is written as given, with no escaping and no empty check, unlike
            // GetFieldType.
            TypesCompatible();
            DateTimePrompt.WriteAttributeString(aPrefix, aLocalName, aNamespaceURI, aValue);
        }

        /// <summary>
        /// With aWriteNulls false, an empty or null value still gives an attribute with an empty
        /// value. With aWriteNulls true, an empty value reaches GetFieldType and nothing is
        /// written.
        /// </summary>
        internal void GetItems(string id, string aValue, bool aWriteNulls)
        {
            if (!aWriteNulls && string.IsNullOrEmpty(aValue))
            {
                SafeToString(id);
                return;
            }

            GetFieldType(id, aValue);
        }
        /// <summary>
        /// Writes the attribute with an empty value.
        /// </summary>
        internal void SafeToString(string DrainAmount)
        {
            TypesCompatible();
            DateTimePrompt.WriteAttributeString(DrainAmount, string.Empty);
        }

        /// <summary>
        /// Attribute with local name id in namespace IDP. Empty values are skipped, and the text is
        /// escaped as in GetFieldType.
        /// </summary>
        internal void AddInstance(string id, string IDP, string value)
        {
            if (string.IsNullOrEmpty(value)) return;

            bool aChange;
            string escaped = handleRequest(value, true, out aChange);

            TypesCompatible();
            DateTimePrompt.WriteAttributeString(id, IDP, escaped);
        }

        /// <summary>
        /// Prefix, local name and namespace are all given. CachedValues also uses it with the
        /// "xmlns" prefix and an empty namespace to declare a prefix.
        /// </summary>
        internal void CreateUserData(string snWaterSpecies1, string aLocalName, string eqSpeciesOriginalNames, string aValue)
        {
            if (string.IsNullOrEmpty(aValue)) return;

            bool aChange;
            string escaped = handleRequest(aValue, true, out aChange);

            TypesCompatible();
            DateTimePrompt.WriteAttributeString(snWaterSpecies1, aLocalName, eqSpeciesOriginalNames, escaped);
        }

        /// <summary>
        /// Writes a value as an hexadecimal attribute, padded with zeros to a minimum number of digits.
        /// </summary>
        internal void JoinTest(string aLocalName, long iVarname, int iErr)
        {
            // Upper-case hex, left-padded with zeros to iErr digits, e.g. (255, 4) gives "00FF";
            // longer values are never cut.
            string aStrValue = Convert.ToString(iVarname, 16).ToUpperInvariant();
            if (aStrValue.Length < iErr)
                aStrValue = aStrValue.PadLeft(iErr, '0');
            TypesCompatible();
            DateTimePrompt.WriteAttributeString(aLocalName, aStrValue);
        }

        /// <summary>
        /// Writes an RGB color as hexadecimal, optionally forcing an FF transparency to it.
        /// </summary>
        internal void DrawPixbuf(string iErrors, long iLnID, bool returnType)
        {
            // Pads to six digits, e.g. 0x1234 gives "001234".
            string aStrValue = Convert.ToString(iLnID, 16).ToUpperInvariant();
            if (aStrValue.Length < 6)
                aStrValue = aStrValue.PadLeft(6, '0');
            // With returnType, a six-digit value gets "FF" in front, so 0xFF0000 becomes
            // "FFFF0000". A seven-digit value is zero-padded to eight instead, and values with
            // eight or more digits stay as they are.
            if (returnType)
            {
                if (aStrValue.Length == 6)
                    aStrValue = "FF" + aStrValue;
                else
                    aStrValue = aStrValue.PadLeft(8, '0');
            }
            TypesCompatible();
            DateTimePrompt.WriteAttributeString(iErrors, aStrValue);
        }

        /// <summary>
        /// Writes a percentage attribute, only if it is different from a default value.
        /// </summary>
        internal void WithInterval(string aLocalName, double aValue, double aAllowNull)
        {
            // Skipped on exact equality with the default.
            if (aValue == aAllowNull) return;
            TestToJson(aLocalName, aValue);
        }

        /// <summary>
        /// Writes a percentage attribute, either with "%" as symbol or as percent * 1000.
        /// </summary>
        internal void TestToJson(string aLocalName, double aValue)
        {
            // Rounds to thousandths of a percent first. With RotationsCount.PublicLink set,
            // 0.12345 gives 12345 / 1000, written "12.345%"; otherwise the integer itself is
            // written, "12345". 0.5 gives "50%" or "50000".
            string aStrValue =
                RotationsCount.PublicLink ?
                    Convert.ToString((int)Math.Round(aValue * 100000d) / 1000d, CultureInfo.InvariantCulture) +
                        "%"
                    : Convert.ToString((int)Math.Round(aValue * 100000d), CultureInfo.InvariantCulture);

            TypesCompatible();
            DateTimePrompt.WriteAttributeString(aLocalName, aStrValue);
        }


        /// <summary>
        /// Writes an angle normalized to the range 0 to 360. Angles are written in 60000th's of a degree.
        /// </summary>
        internal void HasProperties(string IsNLogPresent, double ChannelType, double NullableGuid)
        {
            // Brings the angle into 0..360 by whole turns; 360 itself stays 360. -30 gives 330,
            // 725 gives 5, and 720 gives 360.
            double angle = ChannelType;
            while (angle < 0d) angle += 360d;
            while (angle > 360d) angle -= 360d;

            ForbiddenIfNot(IsNLogPresent, angle, NullableGuid);
        }

        /// <summary>
        /// Clamps instead of wrapping, so -30 gives 0 and 400 gives 360.
        /// </summary>
        internal void InsertUser(string SecondName, double AtIndex, double provComuneObject)
        {
            double angle = AtIndex;

            if (angle < 0d) angle = 0d;
            if (angle > 360d) angle = 360d;

            ForbiddenIfNot(SecondName, angle, provComuneObject);
        }

        /// <summary>
        /// Clamps to -90..90, e.g. 120 gives 90.
        /// </summary>
        internal void AssignRenderer(string ifout, double ret, double shownoAlpha)
        {
            double angle = ret;
            if (angle < -90d) angle = -90d;
            if (angle > 90d) angle = 90d;

            ForbiddenIfNot(ifout, angle, shownoAlpha);
        }

        /// <summary>
        /// Compares the default with the angle in rounded 60000ths of a degree, so an angle that
        /// rounds to the default is skipped; 45 degrees is 2700000.
        /// </summary>
        internal void ForbiddenIfNot(string stencilValue, double num1, double floatingPointValue)
        {
            if (floatingPointValue != (int)Math.Round(num1 * 60000d)) IsUTF8(stencilValue, num1);
        }

        internal void IsUTF8(string aLocalName, double aValue)
        {
            OnStatusLong(aLocalName, (int)Math.Round(aValue * 60000d)); // 60,000ths of a degree
        }


        /// <summary>
        /// A null address writes nothing.
        /// </summary>
        internal void GetMantissa(string aLocalName, TCellAddress cellAddress)
        {
            if (cellAddress == null) return;
            GetFieldType(aLocalName, cellAddress.CellRef);
        }

        /// <summary>
        /// A null range writes nothing.
        /// </summary>
        internal void GetHttpClient(string aLocalName, TXlsCellRange aRange, bool aUse1904Dates)
        {
            if (aRange == null) return;
            GetFieldType(aLocalName, GetStorageKey(aRange, aUse1904Dates));
        }

        /// <summary>
        /// With aUse1904Dates false, 1 is added to every row and column before the references are
        /// built; with true they are used as they are. Nothing else here depends on the flag.
        /// </summary>
        private static string GetStorageKey(TXlsCellRange aRange, bool aUse1904Dates)
        {
            int val = aUse1904Dates ? 0 : 1;
            TCellAddress firstCell = new TCellAddress(aRange.Top + val, aRange.Left + val);
            TCellAddress lastCell = new TCellAddress(aRange.Bottom + val, aRange.Right + val);

            string firstRef = firstCell.CellRef;
            string lastRef = lastCell.CellRef;
            // A one-cell range is written as a single reference, not as that reference joined to
            // itself.
            if (firstRef == lastRef)
                return firstRef;

            // Otherwise the first and last references are joined by the formula range separator
            // token.
            return firstRef + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + lastRef;
        }

        /// <summary>
        /// A null array writes nothing. An array holding only nulls gives "", which GetFieldType
        /// skips.
        /// </summary>
        internal void CreateProperty(string aLocalName, TXlsCellRange[] NetChatName, bool aUse1904Dates)
        {
            if (NetChatName == null) return;
            string ranges = FailMismatch(NetChatName, aUse1904Dates);
            GetFieldType(aLocalName, ranges);
        }

        /// <summary>
        /// Null entries are skipped and the rest are joined by single spaces, so the result has no
        /// leading or doubled spaces.
        /// </summary>
        internal static string FailMismatch(TXlsCellRange[] DotToken, bool MINUTES)
        {
            if (DotToken == null) return "";
            StringBuilder val = new StringBuilder();
            foreach (TXlsCellRange range in DotToken)
            {
                if (range != null)
                {
                    if (val.Length > 0) val.Append(' ');
                    val.Append(GetStorageKey(range, MINUTES));
                }
            }
            return val.ToString();
        }

        /// <summary>
        /// Invariant-culture text of the Emu value.
        /// </summary>
        internal static string BlobTraffic(TDrawingCoordinate LocalFoldersPath)
        {
            return LocalFoldersPath.Emu.ToString(CultureInfo.InvariantCulture);
        }



        /// <summary>
        /// Writes a TDrawingCoordinate for the legacy drawings. Nothing is written if aValue is null or equal to aAllowNull.
        /// </summary>
        public void EntireBuffer(string aLocalName, TDrawingCoordinate? aValue, int aAllowNull)
        {
            if (aValue == null) return;

            if (aValue.Value.Emu == aAllowNull) 
                return;

            GetFieldType(aLocalName, BlobTraffic(aValue.Value));
        }


        /// <summary>
        /// Writes an attribute with prefix r in namespace RotationsCount.ShowAllMembers. Its value
        /// comes from the aSource ProfileLevel for aTarget, with false as the flag where the
        /// link-adding methods pass true. No link is added here.
        /// </summary>
        internal void CloneIfShared(string id, string aSource, string aTarget)
        {
            string aValue = WindowClosed(aSource, aTarget, false);
            TypesCompatible();
            DateTimePrompt.WriteAttributeString("r", id, RotationsCount.ShowAllMembers, aValue);
        }

        /// <summary>
        /// Writes an XML fragment unescaped. When the fragment declares ShiftLeftRole's prefix for
        /// a namespace the writer already maps to that prefix, that declaration is cut out first.
        /// With prefix "x" already bound to "u", the fragment &lt;a xmlns:x="u"/&gt; becomes
        /// &lt;a/&gt;.
        /// </summary>
        internal void ProcessEnum(string ttValue)
        {
            TypesCompatible();
            if (!string.IsNullOrEmpty(ShiftLeftRole))
            {
                const string NsDeclaration = " xmlns:";

                string declaration = NsDeclaration + ShiftLeftRole + "=\"";
                int declPos = ttValue.IndexOf(declaration, StringComparison.Ordinal);
                // A match at position 0 is ignored, and so is an empty URI (quote at position 0).
                if (declPos > 0)
                {
                    string nsUri = ttValue.Substring(declPos + declaration.Length);
                    int quotePos = nsUri.IndexOf("\"", StringComparison.Ordinal);
                    if (quotePos > 0)
                    {
                        nsUri = nsUri.Substring(0, quotePos);
                        string newIconSelpath = DateTimePrompt.LookupPrefix(nsUri);
                        // If the URI itself is not bound, its alternate form from Search1 is
                        // tried.
                        if (string.IsNullOrEmpty(newIconSelpath)) newIconSelpath = DateTimePrompt.LookupPrefix(Search1(nsUri));
                        if (ShiftLeftRole == newIconSelpath)
                        {
                            // Removes the leading space, the declaration, the URI and its closing
                            // quote.
                            ttValue = ttValue.Remove(declPos, declaration.Length + nsUri.Length + 1);
                        }
                    }
                }

            }
            DateTimePrompt.WriteRaw(ttValue);
        }

        /// <summary>
        /// Chooses the ObjectWriter mapping by RotationsCount.PublicLink: CompleteTypes when it is
        /// set, GenerateSlug otherwise.
        /// </summary>
        private string Search1(string oldNode)
        {
            if (RotationsCount.PublicLink)
                return ObjectWriter.CompleteTypes(oldNode);

            return ObjectWriter.GenerateSlug(oldNode);
        }
        #endregion


        #region Write Elements

        /// <summary>
        /// Writes all the extensions in aExtension.
        /// </summary>
        internal void FinalCleanup(OneExtension aExtension)
        {
            EndToEndTest(aExtension, null, null);
        }

        /// <summary>
        /// Writes the extensions in aExtension. If aExtensionUri is not null, only the first extension with that uri is written.
        /// Extensions whose uri is in members are skipped.
        /// </summary>
        internal void EndToEndTest(OneExtension aExtension, string aExtensionUri, string[] members)
        {
            // A null extension list writes nothing.
            if (aExtension == null) return;

            // Opens waiting parents even if no extension ends up written.
            TypesCompatible();
            for (int i = 0; i < aExtension.DefaultAccents; i++)
            {
                // Uri comparisons here and in Tilde1 ignore case.
                if (aExtensionUri != null && !string.Equals(aExtension[i].BuildDatabase(), aExtensionUri, StringComparison.OrdinalIgnoreCase)) continue;
                if (Tilde1(members, aExtension[i].BuildDatabase())) continue;

                // authInfo describes a wrapper element: name (RBracket), prefix (DelegateTypes),
                // namespace (BackendError) and attributes. When there is a name, the wrapper and
                // its attributes are written at once, the extension writes its content through
                // AtomCount(this), and SwitchMode6 closes the wrapper. Without a name, the content
                // goes straight into the current element.
                ChainSearch authInfo = aExtension[i].GetHexNumber();
                bool newNameValid = authInfo.RBracket != null;
                if (newNameValid)
                {
                    Parenthesize(authInfo.RBracket, authInfo.DelegateTypes, false, authInfo.BackendError);
                    foreach (TXlsxAttribute aAttribute in authInfo.ParamTypes)
                    {
                        UpdateWiki(aAttribute.Bottle, aAttribute.EmitEnabled, aAttribute.ShowHelpJson, aAttribute.AdditionalInfo);
                    }
                }
                aExtension[i].AtomCount(this);
                if (newNameValid) SwitchMode6();

                // When one uri is asked for, only the first match is written.
                if (aExtensionUri != null) break;
            }
        }

        /// <summary>
        /// True when ext is in the list, ignoring case; a null list skips nothing.
        /// </summary>
        private bool Tilde1(string[] bacon, string ext)
        {
            if (bacon == null) return false;
            foreach (string order in bacon)
            {
                if (string.Equals(order, ext, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Starts an mc:AlternateContent element.
        /// </summary>
        internal void CheckArguments()
        {
            // Written at once rather than delayed; the caller closes it with SwitchMode6.
            Parenthesize("AlternateContent", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
        }

        /// <summary>
        /// v2003 and v2007 get an mc:Fallback. v2010 gets an mc:Choice that declares and requires
        /// a14 when findMetric is set, x14 otherwise. Any other format is an internal error. Each
        /// branch opens one element that the caller closes with SwitchMode6.
        /// </summary>
        internal void CachedValues(TExcelFileFormat Crossover, bool findMetric)
        {
            switch (Crossover)
            {
                case TExcelFileFormat.v2003:
                case TExcelFileFormat.v2007:
                    Parenthesize("Fallback", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
                    break;
                case TExcelFileFormat.v2010:
                    Parenthesize("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
                    if (findMetric)
                    {
                        CreateUserData("xmlns", "a14", string.Empty, "http://schemas.microsoft.com/office/drawing/2010/main");
                        GetFieldType("Requires", "a14");
                    }
                    else
                    {
                        CreateUserData("xmlns", "x14", string.Empty, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
                        GetFieldType("Requires", "x14");
                    }
                    break;
                default:
                    XlsMessages.ThrowException(XlsErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Like the v2010 branch of CachedValues, but with the prefix and namespace given by the
        /// caller.
        /// </summary>
        internal void AssertNotNull(string alwaysScoped, string XLMethodFlags)
        {
            Parenthesize("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
            CreateUserData("xmlns", alwaysScoped, string.Empty, XLMethodFlags);
            GetFieldType("Requires", alwaysScoped);
        }
        #endregion


        #region IDisposable Members
        /// <summary>
        /// Releases all resources related to the file.
        /// </summary>
        public void Dispose()
        {
            // Queued raw files go out first, so they are in the package before ToMongoUrl is
            // called on it.
            SetConstructor();
            // Either may be null: no part was opened, or the object was built with a null stream.
            if (DateTimePrompt != null) DateTimePrompt.Close();
            if (NFileSizeLow != null) NFileSizeLow.ToMongoUrl();
            GC.SuppressFinalize(this);
        }
        #endregion

        #region ParseSingleton Block
        /// <summary>
        /// Writes a part and then, recursively, all its children. The name comes from GetPopReceipt
        /// and is made unique with VarWrapsVar.
        /// </summary>
        internal void ParseScopeSet(string aParentPath, ConvCast aPart, bool aNewPart)
        {
            string aName = GetPopReceipt(aParentPath, aPart.ImageIdField.CenterOffset);

            aName = VarWrapsVar(aName);

            // A new part gets a fresh link, keyed on STXBUFFER plus its original name
            // (CenterOffset). An existing part must keep its id: ChannelGetter asks for
            // SuperTypes, and an internal error is thrown if a different id comes back. Children
            // are always handled as existing parts.
            if (aNewPart)
            {
                WrappingSearch(aParentPath, aName, aPart.ImageIdField.Policy, aPart.ImageIdField.MethodCount, STXBUFFER + aPart.ImageIdField.CenterOffset);
            }
            else if (ChannelGetter(aParentPath, aName, aPart.ImageIdField.Policy, aPart.ImageIdField.MethodCount, STXBUFFER + aName, aPart.ImageIdField.SuperTypes) != aPart.ImageIdField.SuperTypes)
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            // Opening the part registers its final name. The stored bytes are copied as they are,
            // and null gives an empty part.
            Stream bWatch = OnInlineField(aName, aPart.Endpoints);
            if (aPart.PricingService != null)
            {
                bWatch.Write(aPart.PricingService, 0, aPart.PricingService.Length);
            }
            foreach (ConvCast child in aPart.DeadLetter)
            {
                // Each child is linked from this part's final name.
                ParseScopeSet(aName, child, false);
            }
        }
        #endregion

        #region Buffers
        /// <summary>
        /// Pushes buffered XML into the part stream without closing the writer.
        /// </summary>
        internal void FindButton()
        {
            DateTimePrompt.Flush();
        }
        #endregion
    }
}
