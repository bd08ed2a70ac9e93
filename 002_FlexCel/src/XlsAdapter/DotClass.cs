/*
 * Reads the XML parts of a zipped Office package through one forward-only XmlReader that is
 * re-pointed from part to part. The constructor can decrypt the stream, checks the ZIP signature,
 * opens the package and finds the main document part through either the transitional or the strict
 * officeDocument relationship. Later calls open the main part, a related part or a package-level
 * part, each one closing the current reader and replacing the current part, and a stack lets a
 * caller suspend a part, read a referenced one and then resume. Element navigation hides
 * mc:AlternateContent by entering the first Fallback, or Choice the current Excel version
 * understands, that it meets. Attribute helpers turn values into numbers, percentages, drawing
 * coordinates and cell ranges, and other methods copy whole parts and their relationship trees as
 * bytes.
 */
namespace FlexCel.XlsAdapter
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Xml;

    using System.Collections;
    using FlexCel.Core;

    #endregion

    /// <summary>
    /// A reader for input Xml files.
    /// </summary>
    internal class DotClass: MailSource, IDisposable
    {
        /// <summary>
        /// Backing field of xlPart; code that must not dispose the old part (OnOrderExpired) writes
        /// here directly instead of going through the setter.
        /// </summary>
        private GeoJsonPoint PackageReader = null;
        
        /// <summary>
        /// Null when the instance came from the private constructor or when the signature check in
        /// the public constructor failed; HasRelatedPart and Dispose check for that.
        /// </summary>
        private readonly CallStackPanel Package;
        private readonly string PackageName;
        /// <summary>
        /// Only the ErrorOnXlsxMissingPart flag is read, in ReportMissingPart.
        /// </summary>
        private readonly TExcelFileErrorActions ErrorActions;
        /// <summary>
        /// Set from gettingXmlparts; when true ReportMissingPart never throws, whatever
        /// ErrorActions says.
        /// </summary>
        private readonly bool MissingFilesOK;

        /// <summary>
        /// Saved versions for InitializeTest; each push must be matched by one PageLeft, which
        /// GetBehaviors makes when the element ends.
        /// </summary>
        private Stack<TExcelFileFormat> ExcelVersionStack = new Stack<TExcelFileFormat>();
        /// <summary>
        /// Version that IsChoiceSupported tests Requires namespaces against; with the starting
        /// v2007 value every Choice that lists a prefix is rejected and only Fallback branches are
        /// taken.
        /// </summary>
        private TExcelFileFormat CurrentExcelVersion = TExcelFileFormat.v2007;

        /// <summary>
        /// Package path of the main document part, the base against which relationship targets of
        /// the main part are resolved.
        /// </summary>
        private readonly string MainPartName;

        [Keep]
        private XmlReader xlReader;
        /// <summary>
        /// Saved reader, part and namespace triples pushed by OnOrderExpired and popped by
        /// AsNumber.
        /// </summary>
        private readonly Stack<AtomicLong> PartDetectorStack;
        /// <summary>
        /// Set to true when the stream does not start with the ZIP signature; the constructor then
        /// returns before opening the package, so callers read this flag before using any part.
        /// </summary>
        internal bool JsonSettings;
        private readonly XmlReaderSettings Settings;

        /// <summary>
        /// One entry per AlternateContent branch being read: the namespace the chosen Choice
        /// required, or an empty string for a Fallback; Layers exposes the top entry.
        /// </summary>
        private Stack<string> ExcusedAlternateContent = new Stack<string>();
        /// <summary>
        /// Namespace whose elements WriteObjectId reports by local name only; every method that
        /// opens a part sets it.
        /// </summary>
        internal string DoNotWrap = null;

        /// <summary>
        /// Decrypted copy of the input, owned here and disposed in Dispose.
        /// </summary>
        private Stream _decytStream = null;

        internal MyThing ConfirmNo = null;
        /// <summary>
        /// Depth of AlternateContent branches currently entered; BindSingle rejects the file once
        /// it passes 100.
        /// </summary>
        private int AlternateCount;

        /// <summary>
        /// When set, receives the local name of each node skipped while leaving an AlternateContent
        /// block.
        /// </summary>
        internal Action<string> Chunks = null;

        /// <summary>
        /// Builds a reader straight over an XML stream with no package, so Package and
        /// PartDetectorStack stay null and only the reader-level methods can be used; CloseInput
        /// false leaves the caller's stream open when the reader closes.
        /// </summary>
        private DotClass(Stream stream, bool hasalternatecontent):
            base(ControllerBase.MartAsReadTest(hasalternatecontent))
        {
            Settings = new XmlReaderSettings();
            Settings.IgnoreWhitespace = false;
            Settings.CloseInput = false;
            xlReader = XmlReader.Create(stream, Settings);
        }

        internal static DotClass ColumnInt64(Stream stream, bool hasalternatecontent)
        {
            // Only way to reach the private constructor from other code.
            return new DotClass(stream, hasalternatecontent);
        }

        internal DotClass(Stream stream, bool decryptIfEncrypted, MyThing encryptPasswordEvent,
            string catalogName, TExcelFileErrorActions errorActions,
            bool gettingXmlparts, bool mustFindDocumentRelsInXml,
            ref bool usesStrictOoxml)
            : base(ControllerBase.MartAsReadTest(false))
        {
            // Sets up the package from a possibly encrypted ZIP stream and locates the main part.
            // usesStrictOoxml reports which relationship namespace found it and is left untouched
            // when neither one does.
            ErrorActions = errorActions;
            MissingFilesOK = gettingXmlparts;
            PackageName = catalogName;
            // An empty name keeps the missing-part messages from getting a null package name.
            if (PackageName == null) PackageName = string.Empty;

            ConfirmNo = encryptPasswordEvent;

            // Remembered so the stream can be rewound after each probe below.
            long initialPos = stream.Position;
            Stream desEncryptedStream = stream;
            // If the probe returns true the package is read from the stream CreateTopic builds,
            // which requires a password event; without one the load fails as an invalid password.
            if (MyCustomDate.ToRavenCommit(stream))
            {
                stream.Position = initialPos;
                if (ConfirmNo == null) XlsMessages.ThrowException(XlsErr.ErrInvalidPassword);
                desEncryptedStream = MyCustomDate.CreateTopic(stream, ConfirmNo);
                // Kept so Dispose can release the decrypted stream, which this class owns.
                _decytStream = desEncryptedStream;
                stream.Position = initialPos;
                // Later rewinds act on the decrypted stream, so they go back to 0 instead of to
                // the caller's offset.
                initialPos = 0;
            }

            // With the flag set, the first four bytes are compared to TargetChain; a mismatch
            // marks the input as not a package and stops here, leaving Package, MainPartName,
            // Settings and PartDetectorStack null.
            if (decryptIfEncrypted)
            {
                byte[] cmp = new byte[TargetChain.Length];
                Sh.Read(desEncryptedStream, cmp, 0, cmp.Length);
                desEncryptedStream.Position = initialPos;
                if (!FlexCel.Core.Preferences.Stopping(cmp, TargetChain))
                {
                    JsonSettings = true;
                    return;
                }
            }

            Package = new CallStackPanel(desEncryptedStream);
            // Transitional OOXML is tried first; a match sets usesStrictOoxml to false.
            MainPartName = GetRelationshipTarget("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument");

            if (MainPartName == null)
            {
                // Strict OOXML uses a different relationship namespace; finding the part there
                // switches MetaRead to the strict set of names for all later lookups.
                MainPartName = GetRelationshipTarget("http://purl.oclc.org/ooxml/officeDocument/relationships/officeDocument");
                if (MainPartName != null)
                {
                    usesStrictOoxml = true;
                    MetaRead = ControllerBase.MartAsReadTest(true);
                }
            }
            else usesStrictOoxml = false;

            // A package without a main document part is accepted only when the caller does not
            // require one.
            if (MainPartName == null & mustFindDocumentRelsInXml == true)
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

            // Whitespace is kept so text nodes reach callers unchanged; every part reader opened
            // after this uses these settings.
            Settings = new XmlReaderSettings();
            Settings.IgnoreWhitespace = false;
            PartDetectorStack = new Stack<AtomicLong>();
        }

        #region Properties
        /// <summary>
        /// Current part; assigning a new value disposes the previous one, so a part must not be
        /// kept elsewhere after it is replaced.
        /// </summary>
        private GeoJsonPoint xlPart 
        {
            get {return PackageReader;}
            set 
            {
                if (PackageReader != null) PackageReader.Dispose();
                PackageReader = value;
            }
        }

        /// <summary>
        /// Resolves pathRef against the current part's name, so it needs an open part.
        /// </summary>
        internal string CreateMethod(string pathRef)
        {
            return MailSource.EmptyBlob(xlPart.NameSpecified, pathRef);
        }

        private string GetRelationshipTarget(string relNameSpace)
        {
            string ret = Package.NotJson(relNameSpace);
            if (ret == null) return null;
            return ret;
        }

        /// <summary>
        /// Returns the resolved path of every relationship of the current part that IsReachable
        /// yields for id; the list is empty when there are none.
        /// </summary>
        internal List<string> ZipItem1(string id)
        {
            List<string> ret = new List<string>();

            foreach (ConsoleRunHost r in xlPart.IsReachable(id))
            {
                ret.Add(MailSource.EmptyBlob(xlPart.NameSpecified, r.InvalidBlockId));
            }
            return ret;
        }

        /// <summary>
        /// Must run before reading the workbook part: it opens the main part, replaces any open
        /// reader and sets DoNotWrap to the main namespace. The flags come from the content type,
        /// e.g. the macro-enabled template type sets both to true.
        /// </summary>
        internal void UpgradeModes(out bool isMacroEnabled, out bool isTemplate)
        {
            xlPart = Package.SelectOverload(MainPartName);
            if (xlPart == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, PackageName, MainPartName);

            isMacroEnabled = xlPart.KeyNonceStore == "application/vnd.ms-excel.sheet.macroEnabled.main+xml" || xlPart.KeyNonceStore == "application/vnd.ms-excel.template.macroEnabled.main+xml";
            isTemplate = xlPart.KeyNonceStore == "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml" || xlPart.KeyNonceStore == "application/vnd.ms-excel.template.macroEnabled.main+xml";
            
            if (xlReader != null) xlReader.Close();
            xlReader = XmlReader.Create(xlPart.DisplayModal(), Settings);
            DoNotWrap = MetaRead.SignInButton;
        }

        /// <summary>
        /// Opens the target of the first relationship of relType from the main part. When there is
        /// no such relationship, or its target is not in the package, the reader and part stay
        /// null, so ReleaseNotes is true and BindSingle returns false.
        /// </summary>
        private void OpenRelatedPart(string relType, string nameSpace)
        {
            if (xlReader != null) xlReader.Close();
            xlReader = null;
            xlPart = null;

            ConsoleRunHost[] rel = Package.SqlDecl(MainPartName.ToString(), relType);
            foreach (ConsoleRunHost r in rel)
            {
                string path = MailSource.EmptyBlob(MainPartName.ToString(), r.InvalidBlockId);
                xlPart = Package.SelectOverload(path);
                if (xlPart == null) return;

                xlReader = XmlReader.Create(xlPart.DisplayModal(), Settings);
                DoNotWrap = nameSpace;
                return;
            }
            return;
        }
        #endregion properties

        /// <summary>
        /// True only when the main part has a relationship of relName and the first one's target
        /// exists in the package; no part is opened.
        /// </summary>
        private bool HasRelatedPart(string relName)
        {
            if (Package == null) return false;
            ConsoleRunHost[] rel = Package.SqlDecl(MainPartName.ToString(), relName);

            foreach (ConsoleRunHost r in rel)
            {
                string path = MailSource.EmptyBlob(MainPartName.ToString(), r.InvalidBlockId);
                return Package.TestMapUInt64(path);
            }
            return false;
        }

        /// <summary>
        /// Same as EnqueueEvents with the main SpreadsheetML namespace.
        /// </summary>
        internal void MediaFeature(string rId)
        {
            EnqueueEvents(rId, MetaRead.SignInButton);
        }

        /// <summary>
        /// Opens the part that relationship rId of the main part points to; unlike OpenRelatedPart
        /// a missing target throws ErrMissingPart.
        /// </summary>
        internal void EnqueueEvents(string rId, string nameSpace)
        {
            ConsoleRunHost rel = Package.TestListOfT(MainPartName, rId);
            string path = MailSource.EmptyBlob(MainPartName, rel.InvalidBlockId);
            xlPart = Package.SelectOverload(path);
            if (xlPart == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, PackageName, path);
            if (xlReader != null) xlReader.Close();
            xlReader = XmlReader.Create(xlPart.DisplayModal(), Settings);
            DoNotWrap = nameSpace;
        }

        /// <summary>
        /// Opens a part reached by a package-level relationship. A missing relationship leaves no
        /// reader open, while a relationship whose target is absent throws.
        /// </summary>
        private void OpenPackagePart(string relType, string nameSpace)
        {
            if (xlReader != null) xlReader.Close();
            xlReader = null;
            xlPart = null;

            string path = GetRelationshipTarget(relType);
            if (path == null) return;
            
            xlPart = Package.SelectOverload(path);
            if (xlPart == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, PackageName, path);
            xlReader = XmlReader.Create(xlPart.DisplayModal(), Settings);
            DoNotWrap = nameSpace;
        }

        /// <summary>
        /// Opens a part by its package path rather than through a relationship; a null path leaves
        /// no reader open.
        /// </summary>
        internal void AddAnnotation(string relType, string nameSpaceUri)
        {
            if (xlReader != null) xlReader.Close();
            xlReader = null;
            xlPart = null;

            if (relType == null) return;
            xlPart = Package.SelectOverload(relType.ToString());
            if (xlPart == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, PackageName, relType);
            xlReader = XmlReader.Create(xlPart.DisplayModal(), Settings);
            DoNotWrap = nameSpaceUri;
        }

        /// <summary>
        /// Opens the part that relationship id of the current part points to while saving the
        /// current part on the stack, so AsNumber later returns to the exact reader position. The
        /// path is resolved before OnOrderExpired clears xlPart.
        /// </summary>
        internal void OnPostScavenge(string id, string nameSpace, bool ws)
        {
            string rp = xlPart.ConvertMethod(id).InvalidBlockId;
            string path = MailSource.EmptyBlob(xlPart.NameSpecified, rp);

            // Must come after the path is resolved and before xlPart is assigned, since the setter
            // would otherwise dispose the part being saved.
            OnOrderExpired();

            xlPart = Package.SelectOverload(path);
            if (xlPart == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, PackageName, path);
            // The XmlTextReader branch is the only place this class creates an XmlTextReader,
            // which CtorBlank needs; it keeps significant whitespace and refuses DTDs.
            if (ws)
            {
                xlReader = new XmlTextReader(xlPart.DisplayModal());
                ((XmlTextReader)xlReader).WhitespaceHandling = WhitespaceHandling.Significant;
                ((XmlTextReader)xlReader).DtdProcessing = DtdProcessing.Prohibit;
            }
            else xlReader = XmlReader.Create(xlPart.DisplayModal(), Settings);

            DoNotWrap = nameSpace;
        }

        internal void OnOrderExpired()
        {
            // Saves the live reader and part; they stay open on the stack until AsNumber or
            // Dispose.
            PartDetectorStack.Push(new AtomicLong(xlReader, xlPart, DoNotWrap));
            xlReader = null;
            // Writes the backing field, not xlPart, so the saved part is not disposed.
            PackageReader = null;
            // Empty rather than null, so WriteObjectId reports a full name for every element until
            // a new part sets it.
            DoNotWrap = "";
        }

        /// <summary>
        /// Undoes one OnOrderExpired: closes the reader of the nested part, disposes its part and
        /// restores the saved reader, part and namespace. Each call must pair with an earlier push
        /// or Pop throws on an empty stack.
        /// </summary>
        internal void AsNumber()
        {
            if (xlReader != null) xlReader.Close();
            AtomicLong x = PartDetectorStack.Pop();
            xlReader = x.MainBus;
            if (PackageReader != null) PackageReader.Dispose(); //each partdetector has its own xlpart.
            xlPart = x.TimeProvider;
            DoNotWrap = x.UncheckedState;
        }

        /// <summary>
        /// Each of the following opens the first relationship of one MetaRead type from the main
        /// part, with the main namespace as DoNotWrap; FromCategory uses a different namespace.
        /// </summary>
        internal void IsCompatible()
        {
            OpenRelatedPart(MetaRead.HoverLogic, MetaRead.SignInButton);
        }

        /// <summary>
        /// Returns the InvalidBlockId of relationship rId of the current part without resolving it
        /// to a package path.
        /// </summary>
        internal string ReferenceLocal(string rId)
        {
            return xlPart.ConvertMethod(rId).InvalidBlockId;
        }

        /// <summary>
        /// Returns the ConferenceCode of relationship rId of the current part; CharArray and
        /// DeleteBlob filter relationships by the same field.
        /// </summary>
        internal string SortProperties(string rId)
        {
            return xlPart.ConvertMethod(rId).ConferenceCode;
        }

        internal void TestOneInt64()
        {
            OpenRelatedPart(MetaRead.Latest, MetaRead.SignInButton);
        }

        internal void ResetDbType()
        {
            OpenRelatedPart(MetaRead.UsernameRegex, MetaRead.SignInButton);
        }

        internal void ParseStub()
        {
            OpenRelatedPart(MetaRead.NativeMD5Hash, MetaRead.SignInButton);
        }

        internal void Commands3()
        {
            OpenRelatedPart(MetaRead.MouseHovering, MetaRead.SignInButton);
        }

        internal void FromCategory()
        {
            OpenRelatedPart(MetaRead.YOffset, MetaRead.Trashcan);
        }

        /// <summary>
        /// Reports whether FromCategory would find a part, without opening it.
        /// </summary>
        internal bool GetCurrentDate()
        {
            return HasRelatedPart(MetaRead.YOffset);
        }
        #region WellKnownParts
        /// <summary>
        /// Tries the shapeXml relationship first and falls back to pictureXml only when the first
        /// opened nothing.
        /// </summary>
        internal void GetExpectedSet()
        {
            OpenPackagePart("http://schemas.microsoft.com/office/2006/relationships/shapeXml", MetaRead.FMisfireCount);
            if (xlPart == null)
                OpenPackagePart("http://schemas.microsoft.com/office/2006/relationships/pictureXml", MetaRead.FMisfireCount);
        }

        internal void SeekRandomly()
        {
            OpenPackagePart("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
        }

        internal void CompileSource()
        {
            OpenPackagePart(MetaRead.OnCommitted, MetaRead.BufferPtr);
        }

        internal void AssertLess()
        {
            OpenPackagePart(MetaRead.OpenId11, MetaRead.SourceSpanVar);
        }

        /// <summary>
        /// True when no part is open or the reader has reached the end of the current part.
        /// </summary>
        internal bool ReleaseNotes
        {
            get
            {
                return xlReader == null || xlReader.EOF;
            }
        }
        #endregion

        internal byte[] TestSaveD()
        {
            return null;
        }

        /// <summary>
        /// Content type of the current part; needs an open part.
        /// </summary>
        internal string ServerInstance
        {
            get
            {
                return xlPart.KeyNonceStore;
            }
        }
        #region XmlReader_hooks

        /// <summary>
        /// Turns each _xHHHH_ escape into the character with that UTF-16 code, e.g. "a_x0041_b":
        /// hex digits 0,0,4,1 shifted by 12, 8, 4 and 0 give 65, so the result is "aAb". A
        /// candidate with a non-hex digit is left as text, and when no escape is found the original
        /// string is returned without copying.
        /// </summary>
        private static string DecodeXmlEscapes(string str)
        {
            if (string.IsNullOrEmpty(str)) return str;

            int startIndex = 0;
            StringBuilder sb = null;
            int lastCopied = 0;

            for (int i = startIndex; i < str.Length; i++)
            {
                if (str[i] != '_') continue;
                // The escape needs seven characters from i, so a '_' too close to the end cannot
                // start one.
                if (i + 6 >= str.Length) continue;
                if (str[i + 1] != 'x') continue;
                if (str[i + 6] != '_') continue;

                bool okx = true;
                int hexCode = 0;
                // The first hex digit lands in the top four bits of the 16-bit code and each later
                // digit four bits lower.
                int bits = 12;
                for (int j = i + 2; j < i + 6; j++)
                {
                    if (str[j] >= '0' && str[j] <= '9') { hexCode += ((int)str[j] - '0') << bits; bits -= 4; continue; }
                    if (str[j] >= 'a' && str[j] <= 'f') { hexCode += ((int)str[j] - 'a' + 10) << bits; bits -= 4; continue; }
                    if (str[j] >= 'A' && str[j] <= 'F') { hexCode += ((int)str[j] - 'A' + 10) << bits; bits -= 4; continue; }

                    okx = false;
                    break;
                }
                if (!okx) continue;

                if (sb == null) sb = new StringBuilder(str.Length + 30);
                sb.Append(str, lastCopied, i - lastCopied);
                sb.Append((char)hexCode);
                // Continues after the closing '_' so its characters are not scanned again.
                i = i + 6;
                lastCopied = i + 1;
            }

            if (sb == null) return str;
            
            sb.Append(str, lastCopied, str.Length - lastCopied);
            return sb.ToString();
        }

        /// <summary>
        /// Moves to the next element start or element end.
        /// </summary>
        /// <returns>False if no more elements are available.</returns>
        internal bool BindSingle()
        {
            // Text, whitespace, comments and other non-element nodes are passed over, so callers
            // only see start and end tags.
            if (xlReader == null) return false;
            bool found = xlReader.Read();

            while (found && (xlReader.NodeType != XmlNodeType.Element && xlReader.NodeType != XmlNodeType.EndElement)) 
                found = xlReader.Read(); 

            if (!found) return found;
            
            // An AlternateContent start is never returned; the reader moves into the chosen
            // branch, and the caller receives that branch's first element as if the wrapper were
            // not there.
            if (xlReader.LocalName == "AlternateContent" && xlReader.NodeType == XmlNodeType.Element)
            {
                if (AlternateCount > 100) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); //Avoid infinite recursion. 100, just to be safe.
                return ReadAlternateContent();
            }

            // An end tag may close a chosen Choice or Fallback, which is handled there.
            return CheckAlternateContentEnd(found);
        }

        /// <summary>
        /// When the reader is on the end tag of a branch or of the AlternateContent itself while
        /// inside one, it pops that branch, reads forward past the remaining sibling branches to
        /// the AlternateContent end tag, and moves to the next element. The found argument is
        /// returned when there is nothing to do.
        /// </summary>
        private bool CheckAlternateContentEnd(bool found)
        {
            if (AlternateCount > 0 && xlReader.NodeType == XmlNodeType.EndElement)
            {
                // Names here are full because the markup-compatibility namespace never matches
                // DoNotWrap for these parts.
                if (WriteObjectId() == "http://schemas.openxmlformats.org/markup-compatibility/2006:Fallback" ||
                    WriteObjectId() == "http://schemas.openxmlformats.org/markup-compatibility/2006:Choice" ||
                    WriteObjectId() == "http://schemas.openxmlformats.org/markup-compatibility/2006:AlternateContent")
                {
                    AlternateCount--;
                    ExcusedAlternateContent.Pop();
                    while (xlReader.LocalName != "AlternateContent" || xlReader.NodeType != XmlNodeType.EndElement)
                    {
                        if (Chunks != null) Chunks(xlReader.LocalName);
                        // Running out of input before the AlternateContent end tag means the file
                        // is damaged.
                        if (!xlReader.Read())
                            XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); //alternateContent is there, but I do not know what to ignore and what not.
                    }
                    return BindSingle();
                }
            }
            return found;
        }

        /// <summary>
        /// Called on an AlternateContent start; walks its children and enters the first Fallback,
        /// or the first Choice that IsChoiceSupported accepts, whichever comes first; other
        /// children are skipped whole. If none is entered, the loop ends on the AlternateContent
        /// end tag, which TestTwoClauses checks and passes, and true is returned.
        /// </summary>
        private bool ReadAlternateContent()
        {
            // An end tag or a self-closing AlternateContent has no branches, so reading just moves
            // on.
            if (xlReader.NodeType == XmlNodeType.EndElement) return BindSingle(); //closing tag is empty.
            if (Values3) return BindSingle(); //Empty alternate content.

            // Name saved so the loop can stop at the matching end tag.
            string name = JoinKeywordFor();
            if (!BindSingle()) return false;

            while (!TestTwoClauses(name))
            {
                switch (WriteObjectId())
                {
                    case "http://schemas.openxmlformats.org/markup-compatibility/2006:Fallback":
                        AlternateCount++;
                        ExcusedAlternateContent.Push(string.Empty);
                        return BindSingle();

                    case "http://schemas.openxmlformats.org/markup-compatibility/2006:Choice":
                        string requires = GetAttribute("Requires");
                        if (IsChoiceSupported(requires))
                        {
                            AlternateCount++;
                            // The namespace of the Requires value is recorded so Layers can report
                            // which extension the content came from.
                            ExcusedAlternateContent.Push(xlReader.LookupNamespace(requires)); 
                            return BindSingle();
                        }
                        // Skip jumps past the whole rejected Choice to its next sibling.
                        xlReader.Skip();
                        break;

                    default:
                        xlReader.Skip();
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Requires holds whitespace-separated prefixes; Split with an empty separator array splits
        /// on whitespace. Every prefix must map, through LookupNamespace, to a namespace the
        /// current version knows, e.g. under v2013 a prefix bound to the 2010 drawing namespace
        /// passes while one bound to an unknown namespace fails. A Requires value with no prefixes
        /// is accepted.
        /// </summary>
        private bool IsChoiceSupported(string requires)
        {
            string[] reqList = requires.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
            foreach (string req in reqList)
            {
                string ns = xlReader.LookupNamespace(req);
                // Each version accepts the namespaces of the versions before it; v2003 and v2007
                // accept none.
                switch (CurrentExcelVersion)
                {
                    case TExcelFileFormat.v2003:
                        return false; //Do not use up-level alternate content.
                    case TExcelFileFormat.v2007:
                        return false; //Do not use up-level alternate content.

                    case TExcelFileFormat.v2010:
                        if (!IsExcel2010Namespace(ns)) return false; //Do not use up-level alternate content.
                        break;

                    case TExcelFileFormat.v2013:
                        if (!IsExcel2010Namespace(ns) && !IsExcel2013Namespace(ns))
                            return false; //Do not use up-level alternate content.
                        break;


                    case TExcelFileFormat.v2016:
                        if (!IsExcel2010Namespace(ns) && !IsExcel2013Namespace(ns) && !IsExcel2016Namespace(ns)) return false; //Do not use up-level alternate content.
                        break;

                    case TExcelFileFormat.v2019:
                        if (!IsExcel2010Namespace(ns) && !IsExcel2013Namespace(ns) && !IsExcel2016Namespace(ns) && !IsExcel2019Namespace(ns)) return false; //Do not use up-level alternate content.
                        break;

                    case TExcelFileFormat.v2021:
                        if (!IsExcel2010Namespace(ns) && !IsExcel2013Namespace(ns) && !IsExcel2016Namespace(ns) && !IsExcel2019Namespace(ns) && !IsExcel2021Namespace(ns)) return false; //Do not use up-level alternate content.
                        break;

                    case TExcelFileFormat.v2023:
                        if (!IsExcel2010Namespace(ns) && !IsExcel2013Namespace(ns) && !IsExcel2016Namespace(ns) && !IsExcel2019Namespace(ns) && !IsExcel2021Namespace(ns) && !IsExcel2023Namespace(ns)) return false; //Do not use up-level alternate content.
                        break;

                }
            }
            return true;
        }

        private bool IsExcel2016Namespace(string ns)
        {
            return false;
        }
        private bool IsExcel2019Namespace(string ns)
        {
            return false;
        }
        private bool IsExcel2021Namespace(string ns)
        {
            return false;
        }
        private bool IsExcel2023Namespace(string ns)
        {
            return false;
        }

        /// <summary>
        /// Namespaces treated as understood from v2013 on, in addition to those of
        /// IsExcel2010Namespace.
        /// </summary>
        private bool IsExcel2013Namespace(string ns)
        {
            return ns == "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main" ||   //Slicers and timeline slicers
                   ns == "http://schemas.microsoft.com/office/drawing/2012/timeslicer" ||   //timeline slicers
                   ns == "http://schemas.microsoft.com/office/webextensions/webextension/2010/11" || //webextensions
                   ns == "http://schemas.microsoft.com/office/drawing/2012/slicer";
        }

        /// <summary>
        /// Namespaces treated as understood from v2010 on.
        /// </summary>
        private bool IsExcel2010Namespace(string ns)
        {
            return ns == "http://schemas.microsoft.com/office/drawing/2010/main" ||
                   ns == "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main" ||
                   ns == "http://schemas.microsoft.com/office/drawing/2007/8/2/chart";
        }
        


        /// <summary>
        /// Reads the value of the next node if it has one, and then moves to the next element start or element end.
        /// </summary>
        /// <returns>False if no more elements are available.</returns>
        internal bool RescheduleJob(out string retValue)
        {
            // Unlike BindSingle this neither hides AlternateContent nor skips anything before
            // taking the value. E.g. on the start of an element holding "42", the next node is the
            // text, so retValue is "42" and the reader then stops on the end tag.
            retValue = null;
            if (xlReader == null) return false;
  
            bool found = xlReader.Read();
            if (found && xlReader.HasValue)
            {
                retValue = xlReader.Value;
            }

            while (found && (xlReader.NodeType != XmlNodeType.Element && xlReader.NodeType != XmlNodeType.EndElement))
                found = xlReader.Read();

            return found;
        }

        /// <summary>
        /// Moves to the next element, and past it if it is the end of the current element.
        /// </summary>
        internal void PassThruArray()
        {
            // With the reader on a start tag, moves to the next element; when that is the end tag
            // of the same name, as for an element with no child elements, it steps once more so
            // the caller is past the element. A self-closing element gives no end tag, so one step
            // is enough there.
            string name = xlReader.Name;
            if (!BindSingle()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); //We expect the next element to be read.

            if (HandleSelect() && xlReader.Name == name)
                if (!BindSingle()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
        }

        /// <summary>
        /// Skips the current element with all its content and leaves the reader on the next start
        /// or end tag after it. Running out of input before that throws ErrExcelInvalid.
        /// </summary>
        internal void NDCTest2()
        {
            string name = xlReader.Name;
            // A self-closing element has no end tag to look for, so only the final step is needed.
            if (!Values3)
            {
                while (!(HandleSelect() && xlReader.Name == name))
                    if (!BindSingle()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }
            if (!BindSingle()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
        }

        /// <summary>
        /// Returns the current node and its content as markup and leaves the reader on the
        /// following content node; empty markup is treated as an invalid file.
        /// </summary>
        internal string KeyToKeyInput()
        {
            string ret = xlReader.ReadOuterXml();
            if (string.IsNullOrEmpty(ret)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            xlReader.MoveToContent();
            return ret;
        }

        internal string PrintIntOctHex()
        {
            string ret = xlReader.ReadInnerXml();
            xlReader.MoveToContent();
            return ret;
        }

        internal string WriteObjectId()
        {
            if (xlReader.NamespaceURI == DoNotWrap) return xlReader.LocalName; return
            xlReader.NamespaceURI + ":" + xlReader.LocalName;
        }

        internal string GetLines1()
        {
            return xlReader.LocalName;
        }

        /// <summary>
        /// Current Element name.
        /// </summary>
        internal string JoinKeywordFor()
        {
            return xlReader.Name;
        }

        /// <summary>
        /// Current Element local name.
        /// </summary>
        internal string CloseInput()
        {
            return xlReader.LocalName;
        }

        /// <summary>
        /// Current Element NameSpaceUri
        /// </summary>
        internal string PutConvention()
        {
            return xlReader.NamespaceURI;
        }

        internal string ChildRulesTest()
        {
            return xlReader.Prefix;
        }

        /// <summary>
        /// Reads text-only element content, decodes _xHHHH_ escapes and moves to the next content
        /// node.
        /// </summary>
        internal string VerifyState()
        {
            string verify = DecodeXmlEscapes(xlReader.ReadElementContentAsString());
            xlReader.MoveToContent();
            return verify;
        }

        /// <summary>
        /// The cast needs a reader made by OnPostScavenge with ws true. Reads the content in
        /// 256-character chunks and stops once ReadChars leaves the element, which is noticed by
        /// its name changing.
        /// </summary>
        internal string CtorBlank()
        {
            string name = xlReader.Name;
            char[] chars = new char[256];
            int len;
            StringBuilder sb = new StringBuilder();
            while ((len = ((XmlTextReader)xlReader).ReadChars(chars, 0, chars.Length)) > 0)
            {
                sb.Append(chars, 0, len);
                if (xlReader.Name != name) break;
            }
            return sb.ToString();
        }

        internal double GetTestCase()
        {
            double ret = xlReader.ReadElementContentAsDouble();
            xlReader.MoveToContent();
            return ret;
        }

        /// <summary>
        /// Text that parses as an invariant-culture number comes back as a double; any other text
        /// is handed to TFormulaMessages.BlogCodeSample.
        /// </summary>
        internal object Confirm()
        {
            string val = xlReader.ReadElementContentAsString();
            double ret;
            if (double.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out ret))
            {
                xlReader.MoveToContent();
                return ret;
            }
            else
            {
                xlReader.MoveToContent();
                return TFormulaMessages.BlogCodeSample(val, true);
            }
        }

        internal int GetColor()
        {
            int ret = xlReader.ReadElementContentAsInt();
            xlReader.MoveToContent();
            return ret;
        }

        internal long PromptForAuth()
        {
            long ret = xlReader.ReadElementContentAsLong();
            xlReader.MoveToContent();
            return ret;
        }

        internal TRichString CoalesceTest(IFlexCelFontList flxs)
        {
            return LetExpr.SetFileSize(this, flxs);
        }

        /// <summary>
        /// A missing reader counts as being at an end, so loops waiting for an end tag stop.
        /// </summary>
        internal bool HandleSelect()
        {
            if (xlReader == null) return true;
            return xlReader.NodeType == XmlNodeType.EndElement;
        }

        /// <summary>
        /// Used as a loop condition while reading an element's children: handles a pending
        /// AlternateContent end first, and on an end tag checks it has the expected name, throwing
        /// ErrExcelInvalid otherwise, and moves past it.
        /// </summary>
        internal bool TestTwoClauses(string currentElementName)
        {
            if (xlReader == null) return true;
            if (!CheckAlternateContentEnd(true)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            bool retVal = (xlReader.NodeType == XmlNodeType.EndElement);
            if (retVal) ConfirmEndOfElement(currentElementName);
            return retVal;
        }

        /// <summary>
        /// Same as TestTwoClauses, but also restores the Excel version saved by InitializeTest when
        /// the element ends, so the version pushed at its start applies only to its content.
        /// </summary>
        internal bool GetBehaviors(string configTable)
        {
            if (xlReader == null) return true;
            if (!CheckAlternateContentEnd(true)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            bool retVal = (xlReader.NodeType == XmlNodeType.EndElement);
            if (retVal)
            {
                PageLeft();
                ConfirmEndOfElement(configTable);
            }
            return retVal;
        }

        /// <summary>
        /// The name compared is the qualified name with prefix, as JoinKeywordFor returns it.
        /// </summary>
        private void ConfirmEndOfElement(string ElementName)
        {
            if (JoinKeywordFor() != ElementName)
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            BindSingle();
        }

        /// <summary>
        /// True for a self-closing element, which produces no separate end tag.
        /// </summary>
        internal bool Values3
        {
            get
            {
                return xlReader.IsEmptyElement;
            }
        }

        internal bool HasAttribute(string name)
        {
            return xlReader.GetAttribute(name) != null;
        }

        /// <summary>
        /// Returns every attribute, including namespace declarations that XmlReader reports as
        /// attributes; MoveToElement puts the reader back on the element so later reads start from
        /// there.
        /// </summary>
        internal TXlsxAttribute[] FixIndentation()
        {
            TXlsxAttribute[] atts = new TXlsxAttribute[xlReader.AttributeCount];
            int i = 0;
            if (xlReader.HasAttributes)
            {
                while (xlReader.MoveToNextAttribute())
                {
                    atts[i] = new TXlsxAttribute(xlReader.NamespaceURI, xlReader.LocalName, xlReader.Value, xlReader.Prefix);
                    i++;
                }
            }
            xlReader.MoveToElement();

            return atts;
        }

        /// <summary>
        /// Retrieves the attribute value of the namespace "".
        /// </summary>
        internal string GetAttribute(string name)
        {
            // Null when the attribute is absent; DecodeXmlEscapes passes null through.
            return DecodeXmlEscapes(xlReader.GetAttribute(name));
        }

        /// <summary>
        /// Retrieves the attribute value of the name and in the indicated namespace.
        /// </summary>
        internal string GetAttribute(string name, string ns)
        {
            return DecodeXmlEscapes(xlReader.GetAttribute(name, ns));
        }

        /// <summary>
        /// Retrieves the attribute value of the indicated name in the "r" namespace.
        /// </summary>
        internal string TestMapSingle(string name)
        {
            return DecodeXmlEscapes(xlReader.GetAttribute(name, MetaRead.EolMarker));
        }
        #endregion

        /// <summary>
        /// Reads the first relationship of type nameSpace from part rId. Note the order: y becomes
        /// the extra length and x the offset inside the returned array. Null when there is no such
        /// relationship.
        /// </summary>
        internal byte[] SetMainQueue(string rId, string nameSpace, int x, int y)
        {
            ConsoleRunHost[] rel = Package.SqlDecl(rId, nameSpace);
            foreach (ConsoleRunHost r in rel)
            {
                string rp;
                return ReadPartBytes(y, x, rId, r.InvalidBlockId, out rp);
            }
            return null;
        }

        internal string NotAvailable
        {
            get
            {
                return MainPartName;
            }
        }

        /// <summary>
        /// Collects the parts reached from part category through relationships whose ConferenceCode
        /// equals Name, each with its own relationship tree; null rather than an empty array when
        /// none match.
        /// </summary>
        internal CodeValueDto[] CharArray(string category, string Name)
        {
            List<CodeValueDto> ret = null;
            foreach (ConsoleRunHost r in Package.ShowUsage(category).Values)
            {
                if (r.ConferenceCode != Name) continue;

                CodeValueDto item = ReadRelatedPart(category, r);
                if (item != null)
                {
                    if (ret == null) ret = new List<CodeValueDto>();
                    ret.Add(item);
                }
            }

            if (ret == null) return null;
            return ret.ToArray();
        }

        /// <summary>
        /// Like CharArray but keeps every relationship except those whose ConferenceCode is in
        /// rightType; with no exclusions every relationship is read.
        /// </summary>
        internal CodeValueDto[] DeleteBlob(string leftType, params string[] rightType)
        {
            List<CodeValueDto> ret = null;
            foreach (ConsoleRunHost r in Package.ShowUsage(leftType).Values)
            {
                if (IsExcludedRelType(r.ConferenceCode, rightType)) continue;

                CodeValueDto item = ReadRelatedPart(leftType, r);
                if (item != null)
                {
                    if (ret == null) ret = new List<CodeValueDto>();
                    ret.Add(item);
                }
            }

            if (ret == null) return null;
            return ret.ToArray();
        }

        /// <summary>
        /// Absent targets give an empty CodeValueDto instead of being skipped, so the result keeps
        /// one entry per relationship.
        /// </summary>
        private CodeValueDto ReadRelatedPart(string leftType, ConsoleRunHost r)
        {
            string rp = r.InvalidBlockId;
            string path = MailSource.EmptyBlob(leftType, rp);

            if (!Package.TestMapUInt64(path))
                return new CodeValueDto();

            using (GeoJsonPoint p = Package.SelectOverload(path))
            {
                if (p == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, PackageName, path);
                
                // With true, missing parts further down the tree are skipped without a report.
                return ReadPartTree(p, r, true);
            }
        }

        private bool IsExcludedRelType(string rt, string[] excludeRelTypes)
        {
            for (int i = 0; i < excludeRelTypes.Length; i++)
            {
                if (rt == excludeRelTypes[i]) return true;
            }
            return false;
        }

        /// <summary>
        /// Reads a part by its package path alone, with no extra bytes and no offset; the content
        /// type comes back in newBaseDir.
        /// </summary>
        internal byte[] GetEvenNumbers(string documentPart, out string newBaseDir)
        {
            return ReadPartBytes(0, 0, "", documentPart, out newBaseDir);
        }

        /// <summary>
        /// Reads the part named by attribute rId in the MetaRead.EolMarker namespace of the current
        /// element.
        /// </summary>
        internal byte[] TryGetPairFrom(string rId, int right, int bottom, out string partOrigRelType, out string relId)
        {
            return BuildRoute(rId, right, bottom, MetaRead.EolMarker, out partOrigRelType, out relId);
        }

        internal byte[] BuildRoute(string rId, int right, int bottom, string nameSpace, out string partOrigRelType, out string relId)
        {
            // When the attribute is absent TestSetByName returns null and r keeps its default, so
            // relId holds that default value.
            string f = xlReader.GetAttribute(rId, nameSpace);

            ConsoleRunHost r;
            byte[] bytes = TestSetByName(f, right, bottom, nameSpace, out partOrigRelType, out r);
            relId = r.InvalidBlockId;
            return bytes;
        }

        /// <summary>
        /// Resolves relationship rId of the current part and reads its target. Null comes back for
        /// a null id, no open part, an unknown id, or a target that is empty or the literal "NULL".
        /// </summary>
        internal byte[] TestSetByName(string rId, int right, int bottom, string nameSpace, out string partOrigRelType, out ConsoleRunHost r)
        {
            r = new ConsoleRunHost();
            partOrigRelType = null;

            if (rId == null) return null;
            if (xlPart == null) return null;
            if (!xlPart.SetElement(rId, out r)) return null;

            if (string.IsNullOrEmpty(r.InvalidBlockId)) return null; //Some product failed with this.
            if (string.Equals(r.InvalidBlockId, "NULL", StringComparison.Ordinal)) return null; //Some product failed with this.

            string rp = r.InvalidBlockId;
            return ReadPartBytes(right, bottom, xlPart.NameSpecified, rp, out partOrigRelType);
        }

        /// <summary>
        /// An empty documentPartName means relId is already a package path; otherwise it is
        /// resolved against that part. A missing part goes to ReportMissingPart and, if that does
        /// not throw, gives null.
        /// </summary>
        private byte[] ReadPartBytes(int extraBytes, int offset, string documentPartName, string relId, out string partOrigRelType)
        {
            string rp = string.IsNullOrEmpty(documentPartName) ? relId : MailSource.EmptyBlob(documentPartName, relId);

            if (!Package.TestMapUInt64(rp))
            {
                ReportMissingPart(rp);
                partOrigRelType = null;
                return null;
            }

            using (GeoJsonPoint p = Package.SelectOverload(rp))
            {
                if (p == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, PackageName, rp);
                
                partOrigRelType = p.KeyNonceStore;
                return ReadAllBytes(extraBytes, offset, p);
            }
        }       

        private void ReportMissingPart(string rp)
        {
            // Throws only when missing parts were not declared acceptable and the caller asked for
            // this error; otherwise the problem is at most written to the trace.
            if (!MissingFilesOK && (ErrorActions & TExcelFileErrorActions.ErrorOnXlsxMissingPart) != 0)
                XlsMessages.ThrowException(XlsErr.ErrMissingPart, PackageName, rp);

            if (FlexCelTrace.Enabled)
                FlexCelTrace.Write(new TXlsxMissingPartError(XlsMessages.GetString(XlsErr.ErrMissingPart, PackageName, rp), PackageName, rp));
        }

        /// <summary>
        /// Returns an array extraBytes longer than the part, with its bytes starting at offset.
        /// E.g. a 100-byte part with extraBytes 8 and offset 8 gives 108 bytes with the content at
        /// 8..107 and zeros in front.
        /// </summary>
        private static byte[] ReadAllBytes(int extraBytes, int offset, GeoJsonPoint part)
        {
            Stream st = part.DisplayModal();
            byte[] b = new byte[st.Length + extraBytes];
            Sh.Read(st, b, offset, (int)st.Length);
            return b;
        }

        /// <summary>
        /// Reads the target of relationship uri of the current part together with its relationship
        /// tree, reporting every missing part on the way.
        /// </summary>
        internal CodeValueDto GetConverter(string uri)
        {
            ConsoleRunHost r = xlPart.ConvertMethod(uri);
            string rp = MailSource.EmptyBlob(xlPart.NameSpecified, r.InvalidBlockId);

            if (!Package.TestMapUInt64(rp))
            {
                ReportMissingPart(rp);
                return new CodeValueDto(); //We return something, because it can be an external part.
            }

            using (GeoJsonPoint p = Package.SelectOverload(rp))
            {
                if (p == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, PackageName, rp);
                
                return ReadPartTree(p, r, false);
            }
        }

        /// <summary>
        /// Captures the part's relationship, content type and bytes, then recurses into each of the
        /// part's relationships and adds the child trees to CancelledLock. Missing children are
        /// never added; they are reported only when throwOnMissingPart is false.
        /// </summary>
        private CodeValueDto ReadPartTree(GeoJsonPoint part, ConsoleRunHost r, bool throwOnMissingPart)
        {
            CodeValueDto ret = new CodeValueDto();
            ret.MaxValue = r;
            ret.LeftParen = part.KeyNonceStore;
            ret.AzureAccess = ReadAllBytes(0, 0, part);
            
            foreach (ConsoleRunHost r1 in part.EnterRunning())
            {
                string rp = MailSource.EmptyBlob(part.NameSpecified, r1.InvalidBlockId);
                
                if (!Package.TestMapUInt64(rp))
                {
                    if (!throwOnMissingPart) ReportMissingPart(rp);
                    continue;
                }

                using (GeoJsonPoint p = Package.SelectOverload(rp))
                {
                    if (p == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, PackageName, rp);

                    ret.CancelledLock.Add(ReadPartTree(p, r1, throwOnMissingPart));
                }                
            }

            return ret;
        }

        /// <summary>
        /// Missing and empty attributes both give defaultValue; otherwise the text goes to
        /// PartitionKind.ListTables.
        /// </summary>
        internal bool ToHashSet(string attributeName, bool defaultValue)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null || v.Length == 0) return defaultValue;
            return PartitionKind.ListTables(v);
        }

        /// <summary>
        /// Null for a missing or empty attribute, so callers can tell it apart from an explicit
        /// value.
        /// </summary>
        internal bool? RemoveParent(string attributeName)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null || v.Length == 0) return null;
            return PartitionKind.ListTables(v);
        }

        internal double GetLoggerTest(string attributeName, double defaultValue)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null || v.Length == 0) return defaultValue;
            // Invariant culture, so "1.5" parses the same under every locale; text that is not a
            // number throws.
            return Convert.ToDouble(v, CultureInfo.InvariantCulture);
        }

        internal int AllSettings1(string attributeName, int defaultValue)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null || v.Length == 0) return defaultValue;
            return Convert.ToInt32(v, CultureInfo.InvariantCulture);
        }

        internal int? BoolConst(string attributeName)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null || v.Length == 0) return null;
            return Convert.ToInt32(v, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a 64-bit value even though the default is an int.
        /// </summary>
        internal long ComputeIndex(string attributeName, int defaultValue)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null || v.Length == 0) return defaultValue;
            return Convert.ToInt64(v, CultureInfo.InvariantCulture);
        }

        internal long WriteDOSHeader(string attributeName, long defaultValue)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null || v.Length == 0) return defaultValue;
            // Parses hexadecimal, e.g. "FF00" gives 65280.
            return Convert.ToInt64(v, 16);
        }

        /// <summary>
        /// Divides the integer attribute by 60000, e.g. 5400000 becomes 90.
        /// </summary>
        internal double FormatCommas(string attributeName, int defaultOptNfcDigits)
        {
            return (AllSettings1(attributeName, defaultOptNfcDigits) / 60000.0);
        }

        /// <summary>
        /// Only a missing attribute gives null; an empty value reaches ParsePercentage.
        /// </summary>
        internal double? SetTables(string attributeName)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null) return null;
            return ParsePercentage(v);
        }
        
        internal double EndOfWord8(string attributeName, double defaultValue)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null) return defaultValue;
            return ParsePercentage(v);
        }

        /// <summary>
        /// Two forms: "50%" gives 0.5, and a plain number is taken in thousandths of a percent, so
        /// "50000" also gives 0.5.
        /// </summary>
        private static double ParsePercentage(string s)
        {
            if (s.EndsWith("%", StringComparison.Ordinal))
            {
                return double.Parse(s.Substring(0, s.Length - 1), CultureInfo.InvariantCulture) / 100.0;
            }
            return double.Parse(s, CultureInfo.InvariantCulture) / 100000.0;
        }

        internal TDrawingCoordinate OnSelectAll(string attributeName, TDrawingCoordinate defaultValue)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null) return defaultValue;
            return VerifyMembers(v);
        }

        internal TDrawingCoordinate? FindToken(string attributeName)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null) return null;
            return VerifyMembers(v);
        }

        /// <summary>
        /// A value longer than two characters ending in a known unit is parsed as a number in that
        /// unit, e.g. "2.5cm" goes to FromCm(2.5). Anything else, including a two-character value,
        /// must be an integer and is used as-is, e.g. "914400".
        /// </summary>
        internal static TDrawingCoordinate VerifyMembers(string s)
        {

            if (s.Length > 2)
            {
                switch (s.Substring(s.Length - 2))
                {
                    case "cm": return TDrawingCoordinate.FromCm(double.Parse(s.Substring(0, s.Length - 2), CultureInfo.InvariantCulture)); 
                    case "mm": return TDrawingCoordinate.FromMm(double.Parse(s.Substring(0, s.Length - 2), CultureInfo.InvariantCulture)); 
                    case "in": return TDrawingCoordinate.FromInches(double.Parse(s.Substring(0, s.Length - 2), CultureInfo.InvariantCulture)); 
                    case "pt": return TDrawingCoordinate.FromPoints(double.Parse(s.Substring(0, s.Length - 2), CultureInfo.InvariantCulture));
                    case "pc": return TDrawingCoordinate.GetMethodImpl(double.Parse(s.Substring(0, s.Length - 2), CultureInfo.InvariantCulture));
                    case "pi": return TDrawingCoordinate.GetBitmap(double.Parse(s.Substring(0, s.Length - 2), CultureInfo.InvariantCulture));
                }
            }
            return new TDrawingCoordinate(long.Parse(s, CultureInfo.InvariantCulture));
        }

        internal TCellAddress CopyItemsTo(string attributeName)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null) return null;
            return new TCellAddress(v);
        }

        /// <summary>
        /// Null for a missing attribute; otherwise the range is parsed as ParseRange describes.
        /// </summary>
        internal TXlsCellRange DestroyCore(string attributeName, bool SupportNestedRange)
        {
            string v = xlReader.GetAttribute(attributeName);
            if (v == null) return null;
            return ParseRange(v, SupportNestedRange);
        }

        /// <summary>
        /// With supportNestedRanges false the range is returned through Dec() instead of as parsed.
        /// </summary>
        private TXlsCellRange ParseRange(string v, bool supportNestedRanges)
        {
            TXlsCellRange ret = new TXlsCellRange(v);
            if (supportNestedRanges || ret == null) return ret;

            return ret.Dec();
        }

        internal TXlsCellRange[] OnSizeChanged(string attributeName, bool supportNestedRange)
        {
            string v = xlReader.GetAttribute(attributeName);
            return AddChunk(supportNestedRange, v);
        }

        /// <summary>
        /// Parses a space-separated list such as "A1:B2 D4" into two ranges; empty pieces from
        /// repeated spaces are dropped. A null list gives null, an empty one an empty array.
        /// </summary>
        internal TXlsCellRange[] AddChunk(bool supportNestedRange, string v)
        {
            List<TXlsCellRange> ret = new List<TXlsCellRange>();
            if (v == null) return null;
            foreach (string s in v.Split(' '))
            {
                if (!string.IsNullOrEmpty(s))
                {
                    string f = s.Trim();
                    if (f.Length > 0)
                    {
                        ret.Add(ParseRange(f, supportNestedRange));
                    }
                }
            }

            return ret.ToArray();
        }
        #region IDisposable Members

        /// <summary>
        /// Closes the package, the current reader and every reader still on the part stack, then
        /// releases the current part and the decrypted stream; the null checks cover instances
        /// whose constructor stopped early.
        /// </summary>
        public void Dispose()
        {
            if (Package != null) Package.AddUsageVector();
            if (xlReader != null) xlReader.Close();
            if (PartDetectorStack != null)
            {
                while (PartDetectorStack.Count > 0)
                {
                    AtomicLong p = PartDetectorStack.Pop();
                    if (p.MainBus != null) p.MainBus.Close();
                }
            }
            if (PackageReader != null) PackageReader.Dispose();
            if (_decytStream != null)
            {
                _decytStream.Dispose();
                _decytStream = null;
            }

            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Empty when no AlternateContent branch is being read; otherwise the entry of the
        /// innermost one, empty for a Fallback.
        /// </summary>
        internal string Layers
        {
            get
            {
                if (ExcusedAlternateContent.Count == 0) return string.Empty;
                return ExcusedAlternateContent.Peek();
            }
        }

        /// <summary>
        /// Changes which Choice branches are accepted until the matching PageLeft; calls nest.
        /// </summary>
        internal void InitializeTest(TExcelFileFormat excelVersionToGo)
        {
            ExcelVersionStack.Push(CurrentExcelVersion);
            CurrentExcelVersion = excelVersionToGo;
        }

        internal void PageLeft()
        {
            CurrentExcelVersion = ExcelVersionStack.Pop();
        }

        /// <summary>
        /// The four bytes every ZIP local file header starts with, compared against the start of
        /// the stream in the constructor.
        /// </summary>
        private static readonly byte[] TargetChain = { (byte)'P', (byte)'K', 0x03, 0x04 };

        internal static XmlReader GetTypeCode(StringReader stringReader)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CloseInput = false;
            return XmlReader.Create(stringReader);
        }
    }
}
