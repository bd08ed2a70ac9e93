/*
 * Writes an XML package one part at a time, and also builds each part's XML content and the
 * relationships between parts. GroupContains or AsNormal opens a part with a unique name and makes
 * it the current part. The XmlWriter in Corner then writes that part's content until the next part
 * is opened, which closes the writer. Elements are pushed onto a pending stack and may be written
 * lazily, so an empty lazy element never appears. Relationship ids are kept per source part in
 * ReorderInput and recorded in the package. Dispose writes any queued byte parts, closes the
 * writer and finishes the package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Wraps the most common operations when writing an xml package.
    /// </summary>
    internal sealed class Repeat : MailSource, IDisposable
    {
        #region Variables
        private Stream Observer;
        /// <summary>
        /// Writer for the current part. It is null before the first part is opened and after
        /// OnPostShutdown; every write helper below assumes it is set.
        /// </summary>
        private XmlWriter Corner;
        /// <summary>
        /// Default prefix for elements and attributes written by the value helpers (ZipCompare,
        /// ResetContents, NameForType and similar); it is null when no prefix is wanted.
        /// </summary>
        internal string Shadows;
        /// <summary>
        /// Prefix for generated relationship ids, chosen once in the constructor: "rId" or "flId".
        /// </summary>
        private readonly string AdjustIndent;
        /// <summary>
        /// Next number to use for each part-name prefix, so repeated sheets of one kind get
        /// consecutive numbers.
        /// </summary>
        private Dictionary<string, int> AttributeSquare;

        /// <summary>
        /// The package being written. It is null when the constructor got a null stream, and then
        /// no part can be opened.
        /// </summary>
        private readonly FlexCel.Core.CV_CFL_FPKG Iteration;
        /// <summary>
        /// Part currently being written. CommandSuffix and ReadTimePrompt read its path, so they
        /// need a part to be open.
        /// </summary>
        private FlexCel.Core.BaseContext AtRightMargin;
        /// <summary>
        /// Stack of open elements. A non-null entry is pushed but not yet written to Corner; null
        /// means its start tag is already written. Pending entries always sit above all written
        /// ones, because a flush writes them all at once.
        /// </summary>
        private readonly List<CV_EXPROCFLAGS> Tolerance;
        /// <summary>
        /// Byte parts queued by ScrollToLine; they are written only when the next part is opened or
        /// on Dispose.
        /// </summary>
        private readonly List<ClassOrStruct> Filters;

        /// <summary>
        /// Relationship sets keyed by the path of the source part; the empty string stands for the
        /// package root.
        /// </summary>
        private Dictionary<string, NetworkTarget> ReorderInput = new Dictionary<string, NetworkTarget>();

        /// <summary>
        /// We need to keep track of all the ids we have already used in this package.
        /// </summary>
        private HashSet<string> InvariantGlobalize = new HashSet<string>();
        /// <summary>
        /// Settings shared by every writer made in AsNormal. CloseOutput is false, so closing the
        /// writer does not close the part stream.
        /// </summary>
        private readonly XmlWriterSettings WatcherDescription;
        /// <summary>
        /// Prefix joined to ids to build relationship keys (see WhenStarted) that cannot clash with
        /// ordinary part paths.
        /// </summary>
        internal const string AllLanguages = "\0\u0003";
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new Repeat class.
        /// </summary>
        public Repeat(Stream stream, bool Base1, bool base0, ControllerBase SafeSubSubstance)
            : base(SafeSubSubstance)
        {
            // A null stream is accepted, but then Iteration stays null and no part can be created.
            if (stream != null)
            {
                if (!stream.CanRead) XlsMessages.ThrowException(XlsErr.ErrStreamNeedsReadAccess);
                Iteration = new FlexCel.Core.CV_CFL_FPKG(stream);
            }

            AttributeSquare = new Dictionary<string, int>();
            Tolerance = new List<CV_EXPROCFLAGS>();
            Filters = new List<ClassOrStruct>();

            WatcherDescription = new XmlWriterSettings();
            WatcherDescription.CloseOutput = false;
            // The id prefix is fixed here for the whole package; every id from AddBorder and
            // CheckRead starts with it.
            if (base0) AdjustIndent = "rId"; else AdjustIndent = "flId";

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the part description for a new sheet of the given type: a numbered part name,
        /// content type, relationship type and root element name. Each call takes the next number
        /// for that folder, so two worksheets get sheet1.xml and sheet2.xml.
        /// </summary>
        internal UpdateDocument GetMax(FlexCel.Core.TSheetType BaseHandle, bool NullableDate)
        {
            switch (BaseHandle)
            {
                case FlexCel.Core.TSheetType.Worksheet:
                    return new UpdateDocument(TestWhereBIsC("/xl/worksheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml", MetaRead.ReadAsDecimal, "worksheet");

                case FlexCel.Core.TSheetType.Chart:
                    return new UpdateDocument(TestWhereBIsC("/xl/chartsheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml", MetaRead.FilterType, "chartsheet");

                case FlexCel.Core.TSheetType.Dialog:
                    return new UpdateDocument(TestWhereBIsC("/xl/dialogsheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml", MetaRead.ClassMeta, "dialogsheet");


                case FlexCel.Core.TSheetType.Macro:
                    // For macro sheets the flag picks the international macro sheet name prefix,
                    // content type and relationship type.
                    if (NullableDate)
                        return new UpdateDocument(TestWhereBIsC("/xl/macrosheets/intlsheet"), "application/vnd.ms-excel.intlmacrosheet+xml", "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet", "macrosheet");
                    return new UpdateDocument(TestWhereBIsC("/xl/macrosheets/sheet"), "application/vnd.ms-excel.macrosheet+xml", "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet", "macrosheet");


                case FlexCel.Core.TSheetType.Other:
                // Other and unknown sheet types have no part layout, so they raise an internal
                // error.
                default: FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal); return null;
            }
        }


        /// <summary>
        /// Hands out numbers per prefix starting at 1. The first call for "/xl/worksheets/sheet"
        /// returns sheet1.xml and stores 2; the next call returns sheet2.xml and stores 3.
        /// </summary>
        private string TestWhereBIsC(string imageNamePrefix)
        {
            int Index;
            // Index receives the stored number to use now, and the stored number moves one ahead.
            if (AttributeSquare.TryGetValue(imageNamePrefix, out Index))
            {
                AttributeSquare[imageNamePrefix]++;
            }
            else
            {
                Index = 1;
                AttributeSquare[imageNamePrefix] = 2; //2 is the next image.
            }
            return MiLightRed(imageNamePrefix, Index);
        }

        /// <summary>
        /// Joins prefix, number and ".xml" using the invariant culture, so the digits never depend
        /// on the machine's locale: ("/xl/worksheets/sheet", 3) gives "/xl/worksheets/sheet3.xml".
        /// </summary>
        internal static string MiLightRed(string imageName, int index)
        {
            return imageName + index.ToString(CultureInfo.InvariantCulture) + ".xml";
        }

        /// <summary>
        /// Opens a new part and points Corner at a new XmlWriter over its stream; after this the
        /// document helpers (DeployConsole, ChangeValue) can write.
        /// </summary>
        internal void AsNormal(string WayYes, string TimeOfDay)
        {
            Stream ms = GroupContains(WayYes, TimeOfDay);
            Corner = XmlWriter.Create(ms, WatcherDescription);
        }

        /// <summary>
        /// Points Corner at a caller-supplied stream instead of a package part, with no XML
        /// declaration and the given encoding. The stream is left open when the writer closes.
        /// </summary>
        internal void DoDisable(Stream MoreBlarg, Encoding SpaRoom5)
        {
            XmlWriterSettings xws = new XmlWriterSettings();
            xws.OmitXmlDeclaration = true;
            xws.CloseOutput = false;
            xws.Encoding = SpaRoom5;

            Corner = XmlWriter.Create(MoreBlarg, xws);
        }

        /// <summary>
        /// Makes a new part the current one and returns its stream. The name must not have been
        /// used before in this package, or an internal error is raised.
        /// </summary>
        internal Stream GroupContains(string IntegerPart, string SpaIdentifier)
        {
            // Ends the previous part's writer first so its buffered XML reaches its own stream
            // before another part starts.
            if (Corner != null) { Corner.Close(); Corner = null; }

            // Queued byte parts are written here, between parts. OnPostShutdown closes Corner, so
            // writing them in the middle of a part would cut that part short.
            CheckBootMemoryPool();

            // Registers the name before the part is created, so a duplicate fails before anything
            // is added to the package.
            EmitExit(IntegerPart);
            AtRightMargin = Iteration.NoReturnValue(IntegerPart, SpaIdentifier);

            return AtRightMargin.Test3655Case4();
        }

        /// <summary>
        /// Records a part name as used; a second use of the same name raises an internal error
        /// instead of creating two parts with one name.
        /// </summary>
        private void EmitExit(string TableName)
        {
            if (InvariantGlobalize.Contains(TableName)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
            InvariantGlobalize.Add(TableName);
        }

        /// <summary>
        /// Returns a part name not yet used in this package. An unused name comes back unchanged.
        /// Otherwise the trailing digits before the extension are raised until the name is free: if
        /// image3.png and image4.png are taken, "/xl/media/image3.png" becomes
        /// "/xl/media/image5.png".
        /// </summary>
        internal string GetHeaderBytes(string NoYesChecked)
        {
            if (!InvariantGlobalize.Contains(NoYesChecked)) return NoYesChecked;

            string Result = NoYesChecked;
            // With no dot, the whole string is the stem and the extension is empty.
            int ExtensionPos = Result.LastIndexOf('.');
            if (ExtensionPos < 0) ExtensionPos = Result.Length;

            string Extension = ExtensionPos < Result.Length ? Result.Substring(ExtensionPos) : string.Empty;

            // Walks back over at most five digits, so the parsed number always fits in an int.
            // With "sheet12.xml", fn is "sheet" and FnId starts at 12.
            int NumStart = ExtensionPos - 1;
            while (NumStart >= 0 && Result[NumStart] >= '0' && Result[NumStart] <= '9' && ExtensionPos - NumStart < 6) NumStart--;
            string fn = Result.Substring(0, NumStart + 1);
            int FnId = 0;
            // With no trailing digits FnId stays 0, so the first name tried ends in 1: "chart.xml"
            // becomes "chart1.xml".
            if (NumStart + 1 < ExtensionPos) FnId = int.Parse(Result.Substring(NumStart + 1, ExtensionPos - (NumStart + 1)));
            do
            {
                // Near int.MaxValue the counter restarts at 1 and an "a" is put in front of the
                // extension, so the loop cannot overflow and still looks for a free name.
                if (FnId > 1073741823)
                {
                    Extension = "a" + Extension;
                    FnId = 0;
                }
                FnId++;
                Result = fn + FnId.ToString(CultureInfo.InvariantCulture) + Extension;
            } while (InvariantGlobalize.Contains(Result));
            return Result;
        }


        /// <summary>
        /// Writes every queued byte part as its own package part and empties the queue.
        /// </summary>
        private void CheckBootMemoryPool()
        {
            foreach (ClassOrStruct Filter in Filters)
            {
                string CharId = Filter.NominalType;
                SetQuery(CharId, Filter.LessThanRole, Filter.GetPointer);
            }
            Filters.Clear();
        }

        /// <summary>
        /// Writes a whole byte array as a new part at once; a null array gives an empty part.
        /// </summary>
        internal void SetQuery(string TokenType, string objectStartIndex, byte[] value)
        {
            OnPostShutdown(TokenType, objectStartIndex, value, 0);
        }

        /// <summary>
        /// Queues a byte part instead of writing it now, so the part being written stays open; it
        /// is written when the next part opens or on Dispose.
        /// </summary>
        internal void ScrollToLine(string toFind, string MismatchedTextElement, byte[] RangeSignature)
        {
            Filters.Add(new ClassOrStruct(toFind, MismatchedTextElement, RangeSignature));
        }


        /// <summary>
        /// Writes bytes from the given offset to the end as a complete part. It closes the current
        /// writer and clears the current part, so a new part must be opened before more XML is
        /// written.
        /// </summary>
        internal void OnPostShutdown(string SortableFamily, string SilentHandler, byte[] FavouriteThings, int StackFramesToSkip)
        {
            if (Corner != null) { Corner.Close(); Corner = null; }
            AtRightMargin = null;

            EmitExit(SortableFamily);
            // The part stream is disposed once the bytes are written, so this part cannot be added
            // to later.
            using (Stream MainStream = Iteration.NoReturnValue(SortableFamily, SilentHandler).Test3655Case4())
            {
                if (FavouriteThings != null) MainStream.Write(FavouriteThings, StackFramesToSkip, FavouriteThings.Length - StackFramesToSkip);
            }
        }

        #region Relationships
        /// <summary>
        /// Returns the relationship id from the source part Param1 to ForeignKeyName. The source's
        /// relationship set is created on first use, and the id is produced by that set with this
        /// package's id prefix.
        /// </summary>
        public string AddBorder(string Param1, string ForeignKeyName, bool Value3)
        {
            NetworkTarget Rel; if (!ReorderInput.TryGetValue(Param1, out Rel)) { Rel = new NetworkTarget(); ReorderInput.Add(Param1, Rel); }
            return Rel.IfUrlEquals(AdjustIndent, ForeignKeyName, Value3);
        }

        /// <summary>
        /// Like AddBorder, but the id is requested from the source's set with a prefix, a suffix
        /// and the Required flag; BuildWebHost relies on this to get back a stored id.
        /// </summary>
        public string CheckRead(string TableName, string Prefix, string Suffix, bool Required)
        {
            NetworkTarget Rel; if (!ReorderInput.TryGetValue(TableName, out Rel)) { Rel = new NetworkTarget(); ReorderInput.Add(TableName, Rel); }
            return Rel.SetColumns(AdjustIndent, Prefix, Suffix, Required);
        }

        /// <summary>
        /// Records a relationship from a source part to the part currently open, with a target path
        /// relative to the source. A null source means the package root, stored under the empty
        /// string key.
        /// </summary>
        internal void ReadTimePrompt(string LogEvent, string Valuefff)
        {
            if (LogEvent == null)
            {
                string Target = GetHeight(string.Empty, AtRightMargin.TotalAmount);
                Iteration.CheckRecords(string.Empty, Target, FlexCel.Core.Accessor.AsyncState, Valuefff, AddBorder(string.Empty, AtRightMargin.TotalAmount, true));
                return;
            }

            string d = GetHeight(LogEvent, AtRightMargin.TotalAmount);
            Iteration.CheckRecords(LogEvent, d, FlexCel.Core.Accessor.AsyncState, Valuefff, AddBorder(LogEvent, AtRightMargin.TotalAmount, true));
        }

        /// <summary>
        /// True when a relationship from the source to this key is already recorded, so callers can
        /// skip adding it twice.
        /// </summary>
        private bool WithPriority(string DefaultPoint, string DaysExcluded)
        {
            NetworkTarget Rel;
            if (ReorderInput.TryGetValue(DefaultPoint, out Rel) && Rel.TestMinKey(DaysExcluded))
            {
                return true; //if already updated relationship exists.
            }
            return false;
        }

        /// <summary>
        /// Adds a relationship from the current part to LCD, once only.
        /// </summary>
        internal void BindTo(string LCD, FlexCel.Core.Accessor IncludedAt, string PrivateFile)
        {
            if (WithPriority(CommandSuffix, LCD)) return;
            Iteration.CheckRecords(CommandSuffix, LCD, IncludedAt, PrivateFile, AddBorder(CommandSuffix, LCD, true));
        }

     

        /// <summary>
        /// Adds a relationship between any two parts, once only; OmitModes is the source part and
        /// Interfaces the target.
        /// </summary>
        internal void GetHeaderSize(string OmitModes, string Interfaces, FlexCel.Core.Accessor AlbumId, string IsX64)
        {
            if (WithPriority(OmitModes, Interfaces)) return;
            Iteration.CheckRecords(OmitModes, Interfaces, AlbumId, IsX64, AddBorder(OmitModes, Interfaces, true));
        }

        /// <summary>
        /// Here the target name and the key used for the duplicate check and the id can differ: the
        /// relationship points to NameUsingRID but is looked up and numbered by MeetingData.
        /// </summary>
        internal void RouteInputFor(string TableName, string NameUsingRID, FlexCel.Core.Accessor ExistingFileIfAny, string ExtraContentType, string MeetingData)
        {
            if (WithPriority(TableName, MeetingData)) return;
            Iteration.CheckRecords(TableName, NameUsingRID, ExistingFileIfAny, ExtraContentType, AddBorder(TableName, MeetingData, true));
        }

        /// <summary>
        /// Records a relationship whose id comes from CheckRead with Required set, and returns that
        /// id so the caller can check it got the one it asked for.
        /// </summary>
        internal string BuildWebHost(string SectionName, string URLName, FlexCel.Core.Accessor UsingRelID, string IsBackward, string ParentFolder, string MyDocs)
        {
            string Res = CheckRead(SectionName, ParentFolder, MyDocs, true);
            Iteration.CheckRecords(SectionName, URLName, UsingRelID, IsBackward, Res);
            return Res;
        }
        #endregion

        /// <summary>
        /// The path of the part currently being written.
        /// </summary>
        internal string CommandSuffix
        {
            get
            {
                // Reading this before a part is opened, or after OnPostShutdown, fails because no
                // part is current.
                return AtRightMargin.TotalAmount;
            }
        }
        #endregion

        /// <summary>
        /// The encoding of the xml that will be generated.
        /// </summary>
        public Encoding AllAfter
        { get { return Corner.Settings.Encoding; } }

        #region Aux Functions
        /// <summary>
        /// Makes a relative path between two absolute part paths by putting both under a dummy
        /// host. From "/xl/workbook.xml" to "/xl/worksheets/sheet1.xml" gives
        /// "worksheets/sheet1.xml"; with an empty source the leading slash goes away, as in
        /// "xl/workbook.xml".
        /// </summary>
        internal static string GetHeight(string RunningSince, string SourceContext)
        {
           
                Uri s1 = new Uri("http://root" + RunningSince);
                Uri s2 = new Uri("http://root" + SourceContext);
                Uri uRel = s1.MakeRelativeUri(s2);

                return uRel.ToString();
        }

        /// <summary>
        /// Escapes a string for XML. Characters at or below 0x20 (other than space, tab and, in
        /// element mode, newline) and 0xFFFE and 0xFFFF become _xHHHH_, and a literal _xHHHH_
        /// sequence has its underscore escaped so it survives a round trip. Rescroll reports
        /// leading, trailing or repeated whitespace that needs xml:space="preserve". The flag marks
        /// attribute mode, where newline does not count as whitespace.
        /// </summary>
        private static string MultiPolygon(string FooValue, bool forgetfullyInForeverSavedValue, out bool Rescroll)
        {
            // Null and empty strings come back as they are and never ask for preserve.
            Rescroll = false;
            if (string.IsNullOrEmpty(FooValue)) return FooValue;

            StringBuilder sb = null;
            int i0 = 0;
            // Starts true so that a whitespace character at the very start sets Rescroll.
            bool HasWhiteSpaceEnding = true;
            for (int i = 0; i < FooValue.Length; i++)
            {
                // Space (0x20) falls in this range but is caught just below, so only control
                // characters and 0xFFFE/0xFFFF reach the escape code from here.
                if (FooValue[i] > 0xfffd || FooValue[i] <= 0x20)
                {
                    // Whitespace is never escaped; it only updates the preserve tracking. Two in a
                    // row, as in "a  b", set Rescroll.
                    if (FooValue[i] == ' ' || FooValue[i] == '\t' || (!forgetfullyInForeverSavedValue && FooValue[i] == '\n'))
                    {
                        if (HasWhiteSpaceEnding) Rescroll = true;
                        HasWhiteSpaceEnding = true;
                        continue;
                    }
                    HasWhiteSpaceEnding = false;
                }
                else
                {
                    HasWhiteSpaceEnding = false;

                    // Only the exact form '_', 'x', four hex digits, '_' is escaped; "_x00G1_" or
                    // a shorter tail is copied unchanged.
                    if (FooValue[i] != '_' || i + 6 >= FooValue.Length || FooValue[i + 1] != 'x' || FooValue[i + 6] != '_') continue;

                    bool Encode = true;
                    for (int k = i + 2; k < i + 6; k++)
                    {
                        if (FooValue[k] >= '0' && FooValue[k] <= '9') continue;
                        if (FooValue[k] >= 'a' && FooValue[k] <= 'f') continue;
                        if (FooValue[k] >= 'A' && FooValue[k] <= 'F') continue;
                        Encode = false;
                        break;
                    }
                    if (!Encode) continue;
                }

                // The builder is made only when the first character needs changing; strings with
                // nothing to escape come back as the same instance.
                if (sb == null) sb = new StringBuilder(FooValue.Length + 30);

                sb.Append(FooValue, i0, i - i0);
                switch (FooValue[i])
                {
                    case '\t':
                        sb.Append('\t');
                        break;
                    case '\n':
                        sb.Append('\n');
                        break;
                    default:
                        // Control character 0x01 becomes "_x0001_", and the underscore of a
                        // literal "_x0041_" becomes "_x005F_", giving "_x005F_x0041_".
                        sb.Append("_x");
                        sb.Append(((int)FooValue[i]).ToString("X4", CultureInfo.InvariantCulture));
                        sb.Append('_');
                        break;
                }
                i0 = i + 1;
            }
            // Whitespace at the end also needs preserve, for example "abc ".
            if (HasWhiteSpaceEnding) Rescroll = true;

            if (sb == null) return FooValue;
            sb.Append(FooValue, i0, FooValue.Length - i0);
            return sb.ToString();
        }

        /// <summary>
        /// Adds xml:space="preserve" to the element now open. It must come before any text of that
        /// element is written.
        /// </summary>
        private void ResolveBuilder()
        {
            Corner.WriteAttributeString("xml", "space", null, "preserve");
        }
        #endregion

        /// <summary>
        ///Write the beginning of the document, after that, you should add the ending when after writing the document.
        /// </summary>
        /// <param name="dicLocalName"></param>
        /// <param name="ResetValues">True to declare the relationships namespace with the "r" prefix.</param>
        internal void DeployConsole(string dicLocalName, bool ResetValues)
        {
            // Starts a standalone document with its root element. IsIgnored must be called at the
            // end to close the root and the document.
            Corner.WriteStartDocument(true);
            Corner.WriteStartElement(dicLocalName, MetaRead.SignInButton);

            // Declares the "r" prefix for the relationships namespace on the root, so r:
            // attributes from SetStatus do not need their own declaration.
            if (ResetValues) Corner.WriteAttributeString("xmlns", "r", null, MetaRead.EolMarker);

        }

        /// <summary>
        ///Write the beginning of the document, after that, you should add the ending when after writing the document.
        /// </summary>
        internal void ChangeValue(string Name, string value, string Start)
        {
            // Same as DeployConsole, but the root element takes an explicit prefix (value), local
            // name (Name) and namespace (Start).
            Corner.WriteStartDocument(true);
            Corner.WriteStartElement(value, Name, Start);
        }

        /// <summary>
        ///Write the ending of a document, after this, the destination stream is no longer valid and it should not be used.
        /// </summary>
        internal void IsIgnored()
        {
            // Closes the root and the document. Any element still open from the pending stack must
            // be popped before this.
            Corner.WriteEndElement();
            Corner.WriteEndDocument();
        }

        /// <summary>
        /// Pushes an element with the default prefix as lazy: its start tag is written only if
        /// something is later written inside it.
        /// </summary>
        internal void ZipCompare(string SkipLocationName)
        {
            AddArguments(SkipLocationName, true);
        }

        /// <summary>
        /// Pushes an element with the default prefix; when question is true it is lazy, otherwise
        /// it and every pending element are written at once.
        /// </summary>
        internal void AddArguments(string RunOwner, bool question)
        {
            CreateIterator(RunOwner, Shadows, question);
        }


        internal void CreateIterator(string OnFocus, string ScanAll, bool DontSaveTimeout)
        {
            CreateFunc(OnFocus, ScanAll, DontSaveTimeout, null);
        }

        /// <summary>
        /// Pushes an element descriptor built from name, prefix and namespace. A non-lazy push
        /// writes all pending elements at once, parents first, so the new element is open in Corner
        /// when this returns. Every push must be matched by HtmlEncode.
        /// </summary>
        internal void CreateFunc(string Row, string MergedCell, bool TrueString, string SheetName)
        {
            Tolerance.Add(new CV_EXPROCFLAGS(Row, MergedCell, SheetName));
            if (!TrueString) FilteredFilter();
        }

        /// <summary>
        /// Writes the start tag of each pending entry from the bottom of the stack up and marks it
        /// written, so nesting in the output follows push order.
        /// </summary>
        private void FilteredFilter()
        {
            // Written entries are null and skipped, so calling this again does not write them
            // twice.
            for (int i = 0; i < Tolerance.Count; i++)
            {
                if (Tolerance[i] != null)
                {
                    var n = Tolerance[i];
                    if (n.FdPinvokeImpl != null || n.CommentRegEx != null) Corner.WriteStartElement(n.FdPinvokeImpl, n.V10aVersion, n.CommentRegEx);
                    else Corner.WriteStartElement(n.V10aVersion);
                    Tolerance[i] = null;
                }
            }
        }

        /// <summary>
        /// Pops the top element. An end tag is written only if its start tag was written; a lazy
        /// element that never got content is dropped with no output at all.
        /// </summary>
        internal void HtmlEncode()
        {
            CV_EXPROCFLAGS ttr = Tolerance[Tolerance.Count - 1];

            Tolerance.RemoveAt(Tolerance.Count - 1);
            if (ttr == null) Corner.WriteEndElement();
        }

        /// <summary>
        /// Called by every write helper before it writes. It opens any pending lazy elements so the
        /// content lands inside them; since pending entries always sit at the top, checking only
        /// the top entry is enough.
        /// </summary>
        private void GetBoolean()
        {
            if (Tolerance.Count == 0 || Tolerance[Tolerance.Count - 1] == null) return;
            FilteredFilter();
        }



        /// <summary>
        /// Writes an element with the default prefix and escaped text, allowing
        /// xml:space="preserve" when the text needs it.
        /// </summary>
        internal void ResetContents(string InfoTip, string Minus)
        {
            Unprotect(InfoTip, Minus, true);
        }

        /// <summary>
        /// Writes an empty flag element. (false, false) writes nothing, (true, false) writes the
        /// element with val="0", and any call with the second flag set writes it with no val
        /// attribute.
        /// </summary>
        internal void GetTeamMembers(string CloseTransformers, bool bSwinging, bool DecodedMime)
        {
            if (!bSwinging && !DecodedMime) return;
            GetBoolean();
            Corner.WriteStartElement(Shadows, CloseTransformers, null);
            if (bSwinging && !DecodedMime) GetStringIndex("val", DecodedMime);
            Corner.WriteEndElement();
        }

        /// <summary>
        /// Writes a text element with the default prefix and no namespace; bottomFrames decides
        /// whether preserve may be added.
        /// </summary>
        internal void Unprotect(string diagnosticConsoleName, string Show, bool bottomFrames)
        {
            WrappingSearch(diagnosticConsoleName, Show, bottomFrames, Shadows, null);
        }

        /// <summary>
        /// Writes one element with escaped text. When whitespace must be kept and that is allowed,
        /// it writes the element by hand so xml:space can be added before the text.
        /// </summary>
        internal void WrappingSearch(string IsWindows, string IsDesktopWin32, bool BottomFrames, string IsMetaData, string AllTasks)
        {
            GetBoolean();
            bool Rescroll;
            string newValue = MultiPolygon(IsDesktopWin32, false, out Rescroll);
            // Without preserve, leading, trailing or repeated whitespace in the text may be
            // normalized away by a reader.
            if (Rescroll && BottomFrames)
            {
                Corner.WriteStartElement(IsMetaData, IsWindows, AllTasks);
                ResolveBuilder();
                Corner.WriteString(newValue);
                Corner.WriteEndElement();
            }
            else Corner.WriteElementString(IsMetaData, IsWindows, AllTasks, newValue);
        }

        internal void ReadByte(string InstructFile)
        {
            ParseOrderBy(InstructFile, true);
        }

        /// <summary>
        /// Writes escaped text into the element now open. Preserve, when asked for, is added as an
        /// attribute of that element, so this must come before any other text of the element.
        /// </summary>
        internal void ParseOrderBy(string WebSiteName, bool SinceICallIt)
        {
            GetBoolean();
            bool Rescroll;
            string newValue = MultiPolygon(WebSiteName, false, out Rescroll);
            if (Rescroll && SinceICallIt) ResolveBuilder();
            Corner.WriteString(newValue);
        }

        /// <summary>
        /// The typed element helpers below all write with the invariant culture, so numbers do not
        /// depend on the machine's locale.
        /// </summary>
        internal void NameForType(string FciEnergy, uint MonetaryString)
        {
            GetBoolean();
            Corner.WriteElementString(Shadows, FciEnergy, null, MonetaryString.ToString(CultureInfo.InvariantCulture));
        }

        internal void ConstructType(string RChevron, bool ThereWere)
        {
            GetBoolean();
            string BoolString = ThereWere ? "1" : "0";
            Corner.WriteElementString(Shadows, RChevron, null, BoolString);
        }

        /// <summary>
        /// Format "R" writes a double that reads back to exactly the same value.
        /// </summary>
        internal void AddNestedTypes(string MethodInfos, double MoreOptions)
        {
            GetBoolean();
            Corner.WriteElementString(Shadows, MethodInfos, null, MoreOptions.ToString("R", CultureInfo.InvariantCulture));
        }

        internal void CopyWholeLine(string JumpList, int BlogDate)
        {
            GetBoolean();
            Corner.WriteElementString(Shadows, JumpList, null, BlogDate.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Passes this writer to GetGuidFunc, which writes the given data through it.
        /// </summary>
        internal void GetModeMessage(TypeSearchMode MappingStore, FlexCel.Core.ExcelFile IsCollapsed, bool HasBeenSeeked)
        {
            GetGuidFunc.EchoEntry(IsCollapsed, this, IsCollapsed, MappingStore, HasBeenSeeked);
        }

        internal void TestIsKeyword(FlexCel.Core.TRichString ProvenancePath, FlexCel.Core.ExcelFile DaysOfWeek, bool Yesterday)
        {
            GetGuidFunc.AddVirtuals(DaysOfWeek, this, DaysOfWeek, ProvenancePath, Yesterday);
        }

        /// <summary>
        /// Writes a boolean attribute only when its value differs from the default given in
        /// BlogTitle.
        /// </summary>
        internal void AddSegment(string NoAttendees, bool WithPepperBotuilinium, bool BlogTitle)
        {
            if (WithPepperBotuilinium == BlogTitle) return;
            GetStringIndex(NoAttendees, WithPepperBotuilinium);
        }
        /// <summary>
        /// Like AddSegment, but BusDelay forces the attribute to be written even when it equals the
        /// default.
        /// </summary>
        internal void MoveCaretTo(string Amounts, bool Immediate, bool SaveIntervalSec, bool BusDelay)
        {
            if (Immediate == SaveIntervalSec && !BusDelay) return;
            GetStringIndex(Amounts, Immediate);
        }

        /// <summary>
        /// Writes "1" or "0". Pending lazy elements are opened first, so the attribute goes on the
        /// element they belong to and not on an outer one.
        /// </summary>
        internal void GetStringIndex(string DateRangeType, bool CurrentCommandUsesMaxLength)
        {

            string boolString = (CurrentCommandUsesMaxLength ? "1" : "0");
            GetBoolean();
            Corner.WriteAttributeString(DateRangeType, boolString);

        }

        /// <summary>
        /// Writes "true" or "false" rather than "1"/"0".
        /// </summary>
        internal void MoveToFront(string RedoStack, bool IsObsolete)
        {
            string boolString = (IsObsolete ? "true" : "false");
            GetBoolean();
            Corner.WriteAttributeString(RedoStack, boolString);
        }

        /// <summary>
        /// Writes an int attribute in the invariant culture.
        /// </summary>
        internal void ResetError(string OAuthChannel, int Easting)
        {
            string intStr = Convert.ToString(Easting, CultureInfo.InvariantCulture);
            GetBoolean();
            Corner.WriteAttributeString(OAuthChannel, intStr);
        }

        /// <summary>
        /// Writes the int attribute only when it differs from the default y1.
        /// </summary>
        internal void X86Module(string IsCharSetAuto, int KeyVals, int y1)
        {
            if (KeyVals != y1)
                ResetError(IsCharSetAuto, KeyVals);
        }

        internal void EndOfLine4(string BuildLogger, long ClientUsername)
        {
            string longStr = Convert.ToString(ClientUsername, CultureInfo.InvariantCulture);
            GetBoolean();
            Corner.WriteAttributeString(BuildLogger, longStr);
        }

        /// <summary>
        /// Writes the long attribute only when it differs from the default i2.
        /// </summary>
        internal void GetDefinition(string MarkerBrush, long OptionalInput, long i2)
        {
            if (OptionalInput != i2)
                EndOfLine4(MarkerBrush, OptionalInput);
        }
        internal void ThisIsHome(string SignUpLinkText, double OpenFailed, double SomeCoolValues)
        {
            if (OpenFailed != SomeCoolValues)
                GetCairoColor(SignUpLinkText, OpenFailed);
        }

        /// <summary>
        /// G15 keeps 15 significant digits, so 0.30000000000000004 is written as "0.3".
        /// </summary>
        internal void GetCairoColor(string TypeToValidate, double ServiceBus)
        {
            string doublestr = ServiceBus.ToString("G15", CultureInfo.InvariantCulture);
            GetBoolean();
            Corner.WriteAttributeString(TypeToValidate, doublestr);
        }

        /// <summary>
        /// Null or empty values write no attribute at all. Other values are escaped in attribute
        /// mode; whitespace never triggers preserve here because attributes cannot take it.
        /// </summary>
        internal void ExitSilent(string IsBsonSymbol, string NumberToReturn)
        {
            if (string.IsNullOrEmpty(NumberToReturn))
                return;

            bool Rescroll;
            string newValue = MultiPolygon(NumberToReturn, true, out Rescroll);

            GetBoolean();
            Corner.WriteAttributeString(IsBsonSymbol, newValue);
        }

        internal void BasicDefault(string SpaRoom2, string ByStream, string HttpHandler, string ErrorMessage)
        {
            GetBoolean();
            Corner.WriteAttributeString(SpaRoom2, HttpHandler, ByStream, ErrorMessage);
        }

        /// <summary>
        /// With Unfold false, an empty value still writes the attribute as ""; with Unfold true an
        /// empty value is left out.
        /// </summary>
        internal void IsNotHidden(string ValueIndex, string ExplicitHeight, bool Unfold)
        {
            if (!Unfold && string.IsNullOrEmpty(ExplicitHeight)) { PasswordPrompt(ValueIndex); return; }
            ExitSilent(ValueIndex, ExplicitHeight);
        }

        internal void PasswordPrompt(string TestServer)
        {
            GetBoolean();
            Corner.WriteAttributeString(TestServer, string.Empty);
        }

        /// <summary>
        /// Writes an attribute with a local name and namespace; null or empty values write nothing.
        /// </summary>
        internal void ShowBalloon(string Rollovers, string ReadPreference, string ContentVisible)
        {
            if (string.IsNullOrEmpty(ContentVisible))
                return;

            bool Rescroll;
            string newValue = MultiPolygon(ContentVisible, true, out Rescroll);

            GetBoolean();
            Corner.WriteAttributeString(Rollovers, ReadPreference, newValue);
        }

        /// <summary>
        /// Writes an attribute with prefix, local name and namespace. Called as ("xmlns", "a14",
        /// "", ns), it declares xmlns:a14 on the element now open.
        /// </summary>
        internal void TodayAt(string ThirdOne, string TopIntentScore, string TokenNotFound, string CountryRegion)
        {
            if (string.IsNullOrEmpty(CountryRegion))
                return;

            bool Rescroll;
            string newValue = MultiPolygon(CountryRegion, true, out Rescroll);

            GetBoolean();
            Corner.WriteAttributeString(ThirdOne, TopIntentScore, TokenNotFound, newValue);
        }

        /// <summary>
        /// Uppercase hex padded on the left to at least MethodCount digits: (255, 4) gives "00FF".
        /// </summary>
        internal void RepeatMagic(string MaxMessageSize, long TaskIndexes, int MethodCount)
        {
            string colorStr = Convert.ToString(TaskIndexes, 16).ToUpperInvariant();
            if (colorStr.Length < MethodCount) colorStr = colorStr.PadLeft(MethodCount, '0');

            GetBoolean();
            Corner.WriteAttributeString(MaxMessageSize, colorStr);
        }

        /// <summary>
        /// Writes a color as at least six hex digits. With HasFields, a six-digit value gets "FF"
        /// in front (0x123 gives "FF000123") and a longer value is padded to eight digits
        /// (0x1234567 gives "01234567").
        /// </summary>
        internal void WriteTimestamp(string NumberOfFiles, long ImageId, bool HasFields)
        {
            string Id = Convert.ToString(ImageId, 16).ToUpperInvariant();
            if (Id.Length < 6) Id = Id.PadLeft(6, '0');
            if (HasFields)
            {
                if (Id.Length == 6) Id = "FF" + Id;
                else Id = Id.PadLeft(8, '0');
            }


            GetBoolean();
            Corner.WriteAttributeString(NumberOfFiles, Id);
        }


        /// <summary>
        /// Skips the attribute when the value equals the default.
        /// </summary>
        internal void MethodSpec(string FolderSize, double Decorator, double NextActionTime)
        {
            if (Decorator == NextActionTime)
                return;
            PeekObject(FolderSize, Decorator);
        }

        internal void PeekObject(string WhenEmpty, double Unlucky)
        {
            // Scales by 100000 and rounds. Depending on MetaRead.SafeBStrArray, 0.5 is written as
            // "50%" (divided by 1000 with a percent sign) or as "50000".
            string stDou = MetaRead.SafeBStrArray ? Convert.ToString((int)System.Math.Round(Unlucky * 100000) / 1000d, CultureInfo.InvariantCulture) + "%" : Convert.ToString((int)System.Math.Round(Unlucky * 100000), CultureInfo.InvariantCulture);
            GetBoolean();
            Corner.WriteAttributeString(WhenEmpty, stDou);

        }

        /// <summary>
        /// Wraps an angle into 0 to 360 by whole turns before writing: -30 becomes 330 and 370
        /// becomes 10; exactly 360 stays 360.
        /// </summary>
        internal void TestLimit(string Variadic, double SQLite, double EventHubName)
        {
            double Sample = SQLite;
            while (Sample < 0) Sample += 360;
            while (Sample > 360) Sample -= 360;
            GetProperties(Variadic, Sample, EventHubName);
        }


        /// <summary>
        /// Clamps to 0 to 360 instead of wrapping: -30 becomes 0.
        /// </summary>
        internal void MoveCaretLeft(string ByStreams, double HomePath, double Association)
        {
            double Sample = HomePath;
            if (Sample < 0) Sample = 0;
            if (Sample > 360) Sample = 360;
            GetProperties(ByStreams, Sample, Association);
        }

        /// <summary>
        /// Clamps to -90 to 90.
        /// </summary>
        internal void WhenEqualTest(string SensorReading, double ExtraElements, double IfMatchETag)
        {
            double Sample = ExtraElements;
            if (Sample < -90) Sample = -90;
            if (Sample > 90) Sample = 90;
            GetProperties(SensorReading, Sample, IfMatchETag);
        }
        /// <summary>
        /// The default is compared in written units, after scaling by 60000 and rounding, so a
        /// default of 2700000 suppresses an angle of 45.
        /// </summary>
        internal void GetProperties(string MsDateLocal, double SpaRoom4, double ReportedError)
        {
            // Math.Round with no mode rounds halves to the even number, both here and in AsInt32.
            if (ReportedError == (int)System.Math.Round(SpaRoom4 * 60000)) return;
            AsInt32(MsDateLocal, SpaRoom4);
        }

        internal void AsInt32(string DepartureTime, double InvalidXri)
        {
            ResetError(DepartureTime, (int)System.Math.Round(InvalidXri * 60000));
        }


        internal void SetForeignKeys(string KeepRule, FlexCel.Core.TCellAddress ParseUseMaster)
        {
            if (ParseUseMaster == null) return;
            ExitSilent(KeepRule, ParseUseMaster.CellRef);
        }


        internal void GetChildren(string LogOnToolTip, FlexCel.Core.TXlsCellRange OneTimeMode, bool Value4)
        {
            if (OneTimeMode == null) return;
            ExitSilent(LogOnToolTip, MoveToElement(OneTimeMode, Value4));
        }

        /// <summary>
        /// Turns a range into a reference string. When the flag is false, rows and columns are
        /// taken as zero-based and raised by one first. A range whose two corners give the same
        /// reference is written as one cell; otherwise the corners are joined by the formula range
        /// separator.
        /// </summary>
        private static string MoveToElement(TXlsCellRange AutoReload, bool StatsPeriodSec)
        {
            // With the flag false, Top 0 and Left 0 become row 1 and column 1.
            TCellAddress Top = new TCellAddress(StatsPeriodSec ? AutoReload.Top : AutoReload.Top + 1, StatsPeriodSec ? AutoReload.Left : AutoReload.Left + 1);
            TCellAddress Bottom = new TCellAddress(StatsPeriodSec ? AutoReload.Bottom : AutoReload.Bottom + 1, StatsPeriodSec ? AutoReload.Right : AutoReload.Right + 1);
            string Expression = Top.CellRef;
            string Expression2 = Bottom.CellRef;
            if (Expression == Expression2) return Expression;
            return Expression + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + Expression2;
        }

        internal void TestCreation(string SingleEntry, TXlsCellRange[] GotoToken, bool BlobString)
        {
            if (GotoToken == null) return;
            string Param2 = RuleFor(GotoToken, BlobString);
            ExitSilent(SingleEntry, Param2);
        }

        /// <summary>
        /// Joins the references of all ranges with single spaces, skipping null entries; a null or
        /// all-null array gives the empty string, which ExitSilent then skips.
        /// </summary>
        internal static string RuleFor(TXlsCellRange[] KeepDragging, bool IsOver9000)
        {
            if (KeepDragging == null) return string.Empty;
            StringBuilder AssertionsEnabled = new StringBuilder();
            foreach (TXlsCellRange r in KeepDragging)
            {
                if (r == null) continue;
                if (AssertionsEnabled.Length > 0) AssertionsEnabled.Append(' ');
                AssertionsEnabled.Append(MoveToElement(r, IsOver9000));
            }
            return AssertionsEnabled.ToString();
        }


        internal static string ReadUInt8(FlexCel.Core.TDrawingCoordinate IsConnecting)
        {
            return IsConnecting.Emu.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes a drawing coordinate in EMUs, unless it is missing or its EMU value equals the
        /// default.
        /// </summary>
        public void Overloaded(string TryEnd, TDrawingCoordinate? Producers, int Comments)
        {
            if (!Producers.HasValue) return;
            if (Producers.Value.Emu == Comments) return;
            ExitSilent(TryEnd, ReadUInt8(Producers.Value));
        }

        /// <summary>
        /// Writes an r: attribute in the relationships namespace whose value is the id of a
        /// relationship from ServerCount to CounterName; the id is created if needed.
        /// </summary>
        internal void SetStatus(string ServerUrl, string ServerCount, string CounterName)
        {
            string RelID = AddBorder(ServerCount, CounterName, false);
            GetBoolean();
            Corner.WriteAttributeString("r", ServerUrl, MetaRead.EolMarker, RelID);
        }

        /// <summary>
        /// Writes a raw XML fragment into the current element. If the fragment declares xmlns for
        /// the default prefix and the writer already binds that prefix to the same namespace, or to
        /// its other form from LShiftInteger, the repeated declaration is cut out first.
        /// </summary>
        internal void GetParentName(string ParentProject)
        {
            GetBoolean();
            if (!string.IsNullOrEmpty(Shadows))
            {
                string Prefix = " xmlns:" + Shadows + "=\"";
                int NamespacePos = ParentProject.IndexOf(Prefix, StringComparison.Ordinal);
                // Fin > 0 skips an empty namespace value.
                if (NamespacePos > 0)
                {
                    string Namespace = ParentProject.Substring(NamespacePos + Prefix.Length);
                    int Fin = Namespace.IndexOf("\"", StringComparison.Ordinal);
                    if (Fin > 0)
                    {
                        Namespace = Namespace.Substring(0, Fin);
                        string LPrefix = Corner.LookupPrefix(Namespace);
                        if (string.IsNullOrEmpty(LPrefix)) LPrefix = Corner.LookupPrefix(LShiftInteger(Namespace));

                        // Example with prefix "x": from `<x:a xmlns:x="ns">` the cut takes `
                        // xmlns:x="ns"` (prefix text, namespace and closing quote), leaving
                        // `<x:a>`.
                        if (Shadows == LPrefix) //If the prefixes are the same, removing one of them won't change the meaning.
                            ParentProject = ParentProject.Remove(NamespacePos, Prefix.Length + Namespace.Length + 1);
                    }
                }
            }

            // WriteRaw adds no escaping or checks, so the fragment must already be well-formed for
            // this place in the document.
            Corner.WriteRaw(ParentProject);
        }

        /// <summary>
        /// Gives the other form of a namespace to look up, chosen by MetaRead.SafeBStrArray.
        /// </summary>
        private string LShiftInteger(string IsApproved)
        {
            if (MetaRead.SafeBStrArray) return ControllerBase.BlobSizeHeader(IsApproved);
            return ControllerBase.AssertEquality(IsApproved);
        }

        internal void GetPinvokeMap(InputMessage Param2)
        {
            EmitOperator(Param2, null, null);
        }
        /// <summary>
        /// Writes the items of KeyValue. With UserValidator set, only the first item whose name
        /// matches it (ignoring case) is written. Names listed in FakeEvents (ignoring case) are
        /// skipped. A null collection writes nothing.
        /// </summary>
        internal void EmitOperator(InputMessage KeyValue, string UserValidator, string[] FakeEvents)
        {
            if (KeyValue == null) return;
            GetBoolean();
            // SocketTimeout is used here as the item count.
            for (int i = 0; i < KeyValue.SocketTimeout; i++)
            {
                // Non-matching items are skipped without breaking, so the search goes on until the
                // first match.
                if (UserValidator != null && !string.Equals(KeyValue[i].RemoveSection(), UserValidator, StringComparison.OrdinalIgnoreCase)) continue;
                if (AddHint(FakeEvents, KeyValue[i].RemoveSection())) continue;
                SubClass Ath = KeyValue[i].MiDarkBlue();
                // Items with a wrapper element get it pushed eagerly with all its attributes, so
                // the item's own content is written inside it.
                bool SomethingAdded = Ath.ChildNode != null;
                if (SomethingAdded)
                {
                    CreateFunc(Ath.ChildNode, Ath.FAccurate, false, Ath.JsonMetadata2);
                    foreach (TXlsxAttribute Attribute in Ath.RootUsingScope)
                    {
                        BasicDefault(Attribute.WarningLevel, Attribute.Continuous, Attribute.MatchIndex, Attribute.Transformers);
                    }
                }
                // Each item writes its own content through this writer; the wrapper is popped
                // afterwards so the nesting stays balanced.
                KeyValue[i].ParsePostValue(this);
                if (SomethingAdded) HtmlEncode();
                // With a filter, processing stops after the first item that matched and was not
                // excluded.
                if (UserValidator != null) break;

            }
        }

        /// <summary>
        /// Case-insensitive check of a name against the exclusion list; a null list excludes
        /// nothing.
        /// </summary>
        private bool AddHint(string[] CanonicalXri, string Descrption)
        {
            if (CanonicalXri == null) return false;
            foreach (string stNS in CanonicalXri)
            {
                if (string.Equals(stNS, Descrption, StringComparison.OrdinalIgnoreCase))

                    return true;
            }
            return false;
        }

        /// <summary>
        /// Opens mc:AlternateContent at once. The caller adds the branches with IsMappedByChar or
        /// AssignNewAlias and closes every element with HtmlEncode.
        /// </summary>
        internal void EndCreate()
        {
            CreateFunc("AlternateContent", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
        }

        /// <summary>
        /// Opens the markup-compatibility branch for a format. 2003 and 2007 get mc:Fallback. 2010
        /// gets mc:Choice with a Requires attribute for the a14 or x14 namespace, chosen by
        /// Tagline, and declares that namespace on the element. Any other format raises an internal
        /// error.
        /// </summary>
        internal void IsMappedByChar(FlexCel.Core.TExcelFileFormat NestedDocument, bool Tagline)
        {
            switch (NestedDocument)
            {
                case FlexCel.Core.TExcelFileFormat.v2003:
                case FlexCel.Core.TExcelFileFormat.v2007:
                    CreateFunc("Fallback", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
                    break;
                case FlexCel.Core.TExcelFileFormat.v2010:
                    CreateFunc("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
                    if (Tagline)
                    {
                        TodayAt("xmlns", "a14", string.Empty, "http://schemas.microsoft.com/office/drawing/2010/main");
                        ExitSilent("Requires", "a14");
                    }
                    else
                    {
                        TodayAt("xmlns", "x14", string.Empty, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
                        ExitSilent("Requires", "x14");
                    }
                    break;

                case FlexCel.Core.TExcelFileFormat.v2013:
                case FlexCel.Core.TExcelFileFormat.v2019:                
                case FlexCel.Core.TExcelFileFormat.v2021:
                case FlexCel.Core.TExcelFileFormat.v2023:
                default:
                    XlsMessages.ThrowException(XlsErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Opens an mc:Choice for any prefix: it declares the prefix for the given namespace on the
        /// element and names that prefix in Requires.
        /// </summary>
        internal void AssignNewAlias(string MyselfConst, string RecordCount)
        {
            CreateFunc("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
            TodayAt("xmlns", MyselfConst, string.Empty, RecordCount);
            ExitSilent("Requires", MyselfConst);
        }

        /// <summary>
        /// Order matters: queued byte parts are written while the package is still open, then the
        /// last writer is closed, then the package is finished.
        /// </summary>
        public void Dispose()
        {
            // Byte parts queued since the last part was opened would be lost if they were not
            // written here.
            CheckBootMemoryPool();
            if (Corner != null) Corner.Close();
            if (Iteration != null)
                Iteration.NewSet();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Writes a stored part and, recursively, the parts under it. Each part gets a fresh unique
        /// name, a relationship from its parent, its content type and its bytes. Children are
        /// written with the new name as their parent.
        /// </summary>
        internal void WhenStarted(string PersonType, FlexCel.Core.CodeValueDto InvalidScheme, bool AmountChanged)
        {
            string Type = MailSource.EmptyBlob(PersonType, InvalidScheme.MaxValue.InvalidBlockId);
            // The name built from the stored id may already be taken in this package, so the next
            // free number is used instead.
            Type = GetHeaderBytes(Type);

            // In this branch the relationship is found and numbered by the stored id under the
            // AllLanguages prefix, but it points to the new name, and it is added only once.
            if (AmountChanged) RouteInputFor(PersonType, Type, InvalidScheme.MaxValue.ChildValidator, InvalidScheme.MaxValue.ConferenceCode, AllLanguages + InvalidScheme.MaxValue.InvalidBlockId);
            else
            {
                // Here the stored relationship id JobField is asked for as required. If a
                // different id comes back, an internal error is raised.
                if (BuildWebHost(PersonType, Type, InvalidScheme.MaxValue.ChildValidator, InvalidScheme.MaxValue.ConferenceCode, AllLanguages + Type, InvalidScheme.MaxValue.JobField) != InvalidScheme.MaxValue.JobField)
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
            }

            // The part stream stays the current part's stream; children write no XML through
            // Corner, so only these bytes go into it.
            Stream st = GroupContains(Type, InvalidScheme.LeftParen);
            if (InvalidScheme.AzureAccess != null) st.Write(InvalidScheme.AzureAccess, 0, InvalidScheme.AzureAccess.Length);

            // Children are written only after the parent's bytes, and each child's relationship
            // uses the parent's new name as its source.
            foreach (FlexCel.Core.CodeValueDto Ps in InvalidScheme.CancelledLock)
            {
                WhenStarted(Type, Ps, false);
            }
        }

        /// <summary>
        /// Pushes buffered XML for the current part into its stream without closing the writer.
        /// </summary>
        internal void IsEvaluator()
        {
            Corner.Flush();
        }
    }
}
