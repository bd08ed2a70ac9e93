/*
 * Writes spreadsheet XML and holds custom XML parts. Rich text is split into r elements, each with
 * an rPr taken from the font list and a t element with its slice of the text. Row elements carry
 * their attributes, followed by one c element per cell. BlobContext keeps FakeSettings parts in
 * order and finds the highest numbered item or itemProps name already in use. Each FakeSettings
 * can build its property XML from a GUID and schema URIs, and can read those values back from its
 * first property part. Every OpenScope on the MethodInput is matched by a Diagnostics call before
 * the method returns.
 */
using System.Collections;
using System.Xml;
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.IO;


namespace FlexCel.XlsAdapter
{
    internal static class SensorData
    {
        /// <summary>
        /// Turns the stored run data into a run array and hands it to SendAsync with the stored
        /// text, so these values follow the same splitting path as TDivIEx.
        /// </summary>
        internal static void KillCursor(IFlexCelPalette PhaseError, MethodInput AppendElementString, IFlexCelFontList SourceHoverEvent, ESConsts JobAdd, bool BracketOpen)
        {
            TRTFRun[] runs = TRTFRun.ToRTFRunArray(JobAdd.HeadRe);
            string text = JobAdd.AssemblyNameID;
            SendAsync(PhaseError, AppendElementString, SourceHoverEvent, runs, text, BracketOpen);
        }
        /// <summary>
        /// Splits MakeError at each run's FirstChar, and each run lasts until the next run starts.
        /// For "Hello World" with runs at 0 and 6, "Hello " gets run 0's font and "World" gets run
        /// 1's font. The runs are expected in ascending FirstChar order.
        /// </summary>
        internal static void SendAsync(IFlexCelPalette RemoteAccountResult, MethodInput ToDeviceFeatures, IFlexCelFontList SourceOfTruth, TRTFRun[] OnPress1, string MakeError, bool ShouldCancel)
        {
            // With no runs, the whole text is written as a single t element with no r wrapper.
            if (OnPress1.Length == 0)
            {
                ToInt32LE(ToDeviceFeatures, MakeError);
                return;
            }

            // Text before the first run has no font entry, so it gets an r element with only a t
            // element and no rPr.
            if (OnPress1[0].FirstChar > 0)
            {
                ToDeviceFeatures.OpenScope("r");
                ToInt32LE(ToDeviceFeatures, MakeError.Substring(0, OnPress1[0].FirstChar));
                ToDeviceFeatures.Diagnostics();
            }
            for (int i = 0; i < OnPress1.Length; i++)
            {
                int start = OnPress1[i].FirstChar;
                // The last run extends to the end of the text.
                int end = i < OnPress1.Length - 1 ? OnPress1[i + 1].FirstChar : MakeError.Length;

                // Empty or backward segments are skipped, so two runs at the same position produce
                // only one r element.
                if (end > start)
                {
                    ToDeviceFeatures.OpenScope("r");
                    // The rPr must come before t inside the run, so the font is written between
                    // OpenScope and the text.
                    OneWayBind(RemoteAccountResult, ToDeviceFeatures, SourceOfTruth, OnPress1[i].FontIndex, ShouldCancel);
                    ToInt32LE(ToDeviceFeatures, MakeError.Substring(start, end - start));
                    ToDeviceFeatures.Diagnostics();
                }
            }
        }
        /// <summary>
        /// Every text segment, plain or formatted, is written through this single call as element
        /// t.
        /// </summary>
        internal static void ToInt32LE(MethodInput IndeviceDataValue, string PostTarget)
        {
            IndeviceDataValue.NaturalPaging("t", PostTarget);
        }
        /// <summary>
        /// Looks the font up by index in the font list and writes its properties inside rPr. It
        /// passes false and null for two AppendToMember options and forwards NoSnap.
        /// </summary>
        static void OneWayBind(IFlexCelPalette RemoteConfigOptions, MethodInput HasDimensions, IFlexCelFontList StartsSensors, int MinusWarmupHint, bool NoSnap)
        {
            TFlxFont font = StartsSensors.GetFont(MinusWarmupHint);

            HasDimensions.OpenScope("rPr");
            HomogenizeEx.AppendToMember(RemoteConfigOptions, HasDimensions, font, false, null, NoSnap);
            HasDimensions.Diagnostics();
        }
        /// <summary>
        /// When CorEval2 is false, only AssemblyNameID is written and the run formatting is
        /// ignored.
        /// </summary>
        internal static void BuildBsonTrie(IFlexCelPalette NamedArguments, MethodInput ReadInt16LEValue, IFlexCelFontList CanHasRoom, ESConsts BackplaneSupport, bool HasServices)
        {
            if (BackplaneSupport.CorEval2)
            {
                KillCursor(NamedArguments, ReadInt16LEValue, CanHasRoom, BackplaneSupport, HasServices);
            }
            else
            {
                ToInt32LE(ReadInt16LEValue, BackplaneSupport.AssemblyNameID);
            }
        }
        /// <summary>
        /// Same path as KillCursor, but for a TRichString: the runs come from DeleteById and the
        /// text from Value.
        /// </summary>
        internal static void TDivIEx(IFlexCelPalette HierarchyIEnumerableStringFromJToken, MethodInput DBContainDBNull1, IFlexCelFontList NullableDoubleF, TRichString ArgumentNullException, bool SyntaxElementDescendantOf)
        {
            SendAsync(HierarchyIEnumerableStringFromJToken, DBContainDBNull1, NullableDoubleF, ArgumentNullException.DeleteById(), ArgumentNullException.Value, SyntaxElementDescendantOf);
        }
    }

    internal static class DraftOrderItem
    {
        /// <summary>
        /// Writes nothing when StaticProperty reports no row at this index. The r attribute is
        /// 1-based, so index 0 becomes r="1".
        /// </summary>
        internal static void FindLink(MethodInput TargetAsString, NewImageDialog Analyzer, MasterWithList LocalSalesKey, int InternalDataIdRow, bool HideInEditLxfEditor, bool[] DecimalIEval126, bool TableColumnsUsed)
        {
            if (!LocalSalesKey.StaticProperty(InternalDataIdRow))
                return;

            TargetAsString.OpenScope("row");
            TargetAsString.ClassStart("r", InternalDataIdRow + 1);
            // Row-level settings come from the NextInLML of the row record. Later, the cells are
            // read from the same record.
            StreamHelpers info = LocalSalesKey.TestExclude(InternalDataIdRow).NextInLML;
            if (info.LogOnToolTip != 0)
                TargetAsString.ClassStart("s", info.LogOnToolTip);

            TargetAsString.PeekReturnsVal("customFormat", info.GetStartOfRun(), false);

            bool hasAnyClaim2 = info.HasAnyClaim();
            // Height is written when it differs from Analyzer.IsDouble or when HasAnyClaim is
            // false.
            if (Analyzer.IsDouble != info.AsBoolean || !hasAnyClaim2)
            {
                int val2 = info.AsBoolean;
                // The cap is applied before dividing, so ht never exceeds OtherGuid / 20.
                if (val2 > StaticVisitor.OtherGuid)
                    val2 = StaticVisitor.OtherGuid;

                // Stored in twentieths: 300 is written as 15.
                TargetAsString.DoCommute("ht", val2 / 20.0);
            }
            // customHeight is true exactly when HasAnyClaim is false, which is also one of the
            // cases that forces ht above.
            TargetAsString.PeekReturnsVal("customHeight", !hasAnyClaim2, false);
            TargetAsString.PeekReturnsVal("collapsed", info.TakeStart(), false);
            TargetAsString.PeekReturnsVal("hidden", info.SetNormalColor(), false);

            int level = info.EmitNull();
            // outlineLevel is written only when it is positive.
            if (level > 0)
                TargetAsString.ClassStart("outlineLevel", level);

            TargetAsString.PeekReturnsVal("ph", info.QBitCount, false);
            TargetAsString.PeekReturnsVal("thickTop", info.CorFunction, false);
            TargetAsString.PeekReturnsVal("thickBot", info.ResourceFiles, false);

            // Only rows below BoundType get cells. Rows at or above it still get their attributes.
            if (InternalDataIdRow < LocalSalesKey.BoundType)
                HasTable(TargetAsString, InternalDataIdRow, LocalSalesKey.TestExclude(InternalDataIdRow), LocalSalesKey, HideInEditLxfEditor, DecimalIEval126, TableColumnsUsed);

            // Called after the cells and before the row closes, so whatever it writes lands inside
            // the row after the c elements.
            TargetAsString.ScrollIntoView(info.ActiveTypes);

            TargetAsString.Diagnostics();
        }

        /// <summary>
        /// Writes every cell of the record in its stored order, without skipping any.
        /// </summary>
        static void HasTable(MethodInput TargetAsProcess, int AbortCorEvalSourceUnknown, NativeMethods BoolOps, MasterWithList Diagnostics, bool BoolIncRoot, bool[] IExecuteTasks, bool BoolRoadVisualization)
        {
            for (int col = 0; col < BoolOps.Count; col++)
            {
                DrawSeparators(TargetAsProcess, AbortCorEvalSourceUnknown, BoolOps[col], Diagnostics, BoolIncRoot, IExecuteTasks, BoolRoadVisualization);
            }
        }

        /// <summary>
        /// The address joins the column letters for SecondaryColor + 1 with the 1-based row. Column
        /// index 2 on row index 4 gives "C5".
        /// </summary>
        static void DrawSeparators(MethodInput TargetAsValue, int IndexFromZero, NancyContext ActiveSentence, MasterWithList ReportProgress, bool HorizontalSplit, bool[] IEval1, bool HasIEval)
        {
            TargetAsValue.OpenScope("c");
            string address = TCellAddress.EncodeColumn(ActiveSentence.SecondaryColor + 1) + Convert.ToString(IndexFromZero + 1, System.Globalization.CultureInfo.InvariantCulture);
            TargetAsValue.CopyTo("r", address);

            if (ActiveSentence.LookupIndex != 0)
                TargetAsValue.ClassStart("s", ActiveSentence.LookupIndex);

            bool copyStyle = false;
            // copyStyle is true only when the style index is greater than 0 and less than the
            // array length. A null array, index 0 or an index out of range leaves it false.
            if (IEval1 != null && ActiveSentence.LookupIndex > 0 && ActiveSentence.LookupIndex < IEval1.Length)
                copyStyle = IEval1[ActiveSentence.LookupIndex];

            // The cell writes its own content, receiving the three flags bundled in one
            // ArrayWrapper.
            ActiveSentence.InferredType2D(TargetAsValue, IndexFromZero, ReportProgress, new FlexCel.Core.ArrayWrapper(HorizontalSplit, copyStyle, HasIEval));

            TargetAsValue.Diagnostics();
        }
    }

    /// <summary>
    /// Ordered list of custom XML parts. ViewType reports the highest number already used in their
    /// part names.
    /// </summary>
    internal class BlobContext : IEnumerable<FakeSettings>
    {
        readonly List<FakeSettings> configMonitor;
        public BlobContext()
        {
            this.configMonitor = new List<FakeSettings>();
        }
        public void UrlEscape()
        {
            this.configMonitor.Clear();
        }
        public FakeSettings AssertInstance(FakeSettings activitiesExpand)
        {
            this.configMonitor.Add(activitiesExpand);
            return activitiesExpand;
        }
        public int OnLabel
        {
            get { return this.configMonitor.Count; }
        }
        public FakeSettings this[int fileDirPath]
        {
            get { return this.configMonitor[fileDirPath]; }
        }
        public IEnumerator<FakeSettings> GetEnumerator()
        {
            return this.configMonitor.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.configMonitor.GetEnumerator();
        }
        internal void ToUInt16(int index)
        {
            this.configMonitor.RemoveAt(index);
        }
        /// <summary>
        /// Data part names are checked against "item" and property part names against "itemProps",
        /// and the largest trailing number wins. The result is 0 when nothing matches. "item3"
        /// yields 3, while "itemProps2" checked against "item" leaves "Props2", which does not
        /// parse.
        /// </summary>
        public int ViewType
        {
            get
            {
                int result = 0;
                for (int i = 0; i < this.configMonitor.Count; i++)
                {
                    // Parts built from text have a null name here, so they count only through
                    // their property parts, and those have null names too.
                    if (this.configMonitor[i].UsersStream != null)
                    {
                        string path = System.IO.Path.GetFileNameWithoutExtension(this.configMonitor[i].UsersStream);
                        result = CanDelete("item", result, path);
                    }
                    for (int j = 0; j < this.configMonitor[i].Hypothesis.Count; j++)
                    {
                        if (this.configMonitor[i].Hypothesis[j].Ambdata != null)
                        {
                            string path2 = System.IO.Path.GetFileNameWithoutExtension(this.configMonitor[i].Hypothesis[j].Ambdata);
                            result = CanDelete("itemProps", result, path2);
                        }
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Returns the larger of current and the number after prefix. The prefix match ignores
        /// case. A remainder that is not numeric leaves current unchanged, and negative numbers
        /// never beat the starting 0 in ViewType.
        /// </summary>
        static int CanDelete(string prefix, int current, string name)
        {
            int index;
            if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                && int.TryParse(name.Substring(prefix.Length), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out index)
                && index > current)
            {
                return index;
            }
            return current;
        }
    }

    /// <summary>
    /// One custom XML part: its name, its encoded data bytes and its property parts.
    /// </summary>
    internal class FakeSettings
    {
        internal string UsersStream;
        internal byte[] RequestPath;
        internal List<BsonObjectId> Hypothesis;
        /// <summary>
        /// For parts that already have a name and encoded bytes. It starts with no property parts.
        /// </summary>
        internal FakeSettings(string JobRun, byte[] serviceRemotePathMonitor)
        {
            this.UsersStream = JobRun;
            this.RequestPath = serviceRemotePathMonitor;
            this.Hypothesis = new List<BsonObjectId>();
        }
        /// <summary>
        /// Builds a part from text: the data is encoded, the name stays null, and one unnamed
        /// property part holds the generated datastoreItem XML.
        /// </summary>
        public FakeSettings(System.Guid rel, string data, string[] schemaUris, MockPipelines dFuncPath)
        {
            this.RequestPath = Mixin(data);
            this.UsersStream = null;
            this.Hypothesis = new List<BsonObjectId>();
            BsonObjectId itemProps = new BsonObjectId(null, this.RequestNoProxy(rel, schemaUris, dFuncPath));
            this.Hypothesis.Add(itemProps);
        }
        /// <summary>
        /// Produces a datastoreItem element whose itemID is the GUID in braced "B" form, plus a
        /// schemaRefs element with one schemaRef per URI. A null URI array leaves schemaRefs empty,
        /// and every element and attribute uses prefix ds in namespace op.TheUrl.
        /// </summary>
        string RequestNoProxy(System.Guid rel, string[] schemaUris, MockPipelines op)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            System.Xml.XmlWriterSettings ws = new System.Xml.XmlWriterSettings();
            ws.Encoding = new System.Text.UTF8Encoding(false);
            // No declaration is written, so the string starts directly with the root element.
            ws.OmitXmlDeclaration = true;

            using (System.Xml.XmlWriter xWriter = System.Xml.XmlWriter.Create(sb, ws))
            {
                xWriter.WriteStartDocument(false);
                xWriter.WriteStartElement("ds", "datastoreItem", op.TheUrl);
                xWriter.WriteAttributeString("ds", "itemID", op.TheUrl, rel.ToString("B"));
                xWriter.WriteStartElement("ds", "schemaRefs", op.TheUrl);
                if (schemaUris != null)
                {
                    for (int i = 0; i < schemaUris.Length; i++)
                    {
                        xWriter.WriteStartElement("ds", "schemaRef", op.TheUrl);
                        xWriter.WriteAttributeString("ds", "uri", op.TheUrl, schemaUris[i]);
                        xWriter.WriteEndElement();
                    }
                }
                xWriter.WriteEndElement();
                xWriter.WriteEndElement();
                xWriter.WriteEndDocument();
            }

            return sb.ToString();
        }
        /// <summary>
        /// Decodes RequestPath with the encoding chosen by NewLines, starting at the offset it
        /// returns, so the leading bytes it reports are left out of the text.
        /// </summary>
        internal string ExplicitType()
        {
            int offset;
            return EncodeMethod.NewLines(this.RequestPath, new System.Text.UTF8Encoding(false), out offset).GetString(this.RequestPath, offset, this.RequestPath.Length - offset);
        }
        /// <summary>
        /// HasValidRule picks the encoding and may rewrite str through ref before it is encoded.
        /// </summary>
        static byte[] Mixin(string str)
        {
            return EncodeMethod.HasValidRule(ref str, new System.Text.UTF8Encoding(false)).GetBytes(str);
        }
        /// <summary>
        /// Reverses the public constructor: the GUID and URIs are read from the first property
        /// part, and the text is decoded from the stored bytes.
        /// </summary>
        internal TCustomXmlPart EnumLiftUp()
        {
            System.Guid rel;
            string[] schemaUris;
            this.SchemaAttribute(out rel, out schemaUris);
            string data = this.ExplicitType();
            return new TCustomXmlPart(rel, data, schemaUris);
        }
        /// <summary>
        /// The defaults are a fresh GUID and null URIs. They stay that way when there is no
        /// property part or the root is not datastoreItem. Only the first property part is read.
        /// </summary>
        void SchemaAttribute(out System.Guid rel, out string[] csSecondActiveWire)
        {
            rel = System.Guid.NewGuid();
            csSecondActiveWire = null;
            if (this.Hypothesis.Count == 0)
                return;
            string text = this.Hypothesis[0].ForceDescr;

            List<string> uris = new List<string>();

            using (TextReader reader = new StringReader(text))
            {
                using (XmlReader xReader = NodeData.AddResumePoint(reader))
                {
                    NodeData.Unprocessed(xReader);
                    if (xReader.LocalName != "datastoreItem")
                        return;
                    // The strict namespace is tried before the transitional one. A malformed
                    // itemID makes the Guid constructor throw.
                    string itemId = xReader.GetAttribute("itemID", "http://purl.oclc.org/ooxml/officeDocument/customXml");
                    if (itemId == null)
                        itemId = xReader.GetAttribute("itemID", "http://schemas.openxmlformats.org/officeDocument/2006/customXml");
                    if (itemId != null)
                        rel = new System.Guid(itemId);
                    NodeData.Unprocessed(xReader);

                    // Elements other than schemaRefs are skipped whole with ReadOuterXml.
                    while (!xReader.EOF)
                    {
                        if (xReader.LocalName == "schemaRefs")
                        {
                            EventCallTest(xReader, uris);
                        }
                        else
                            xReader.ReadOuterXml();
                    }
                }
            }
            csSecondActiveWire = uris.ToArray();
        }
        /// <summary>
        /// Expects the reader on a schemaRefs start tag, and consumes it entirely if the element is
        /// empty. Otherwise it walks the children up to the closing schemaRefs, keeping non-empty
        /// uri values (strict namespace first). The final Read moves past the end tag so the
        /// caller's loop resumes at the next sibling.
        /// </summary>
        void EventCallTest(XmlReader sReader, List<string> typeParamReference)
        {
            if (sReader.IsEmptyElement)
            {
                sReader.ReadOuterXml();
                return;
            }
            sReader.Read();
            while (!sReader.EOF && sReader.LocalName != "schemaRefs")
            {
                if (sReader.LocalName == "schemaRef")
                {
                    string uri = sReader.GetAttribute("uri", "http://purl.oclc.org/ooxml/officeDocument/customXml");
                    if (uri == null) uri = sReader.GetAttribute("uri", "http://schemas.openxmlformats.org/officeDocument/2006/customXml");
                    if (!string.IsNullOrEmpty(uri)) typeParamReference.Add(uri);
                    sReader.ReadOuterXml();
                }
                else
                    sReader.ReadOuterXml();
            }
            sReader.Read();
        }
    }

    /// <summary>
    /// A related part with a name plus either XML text or binary content with a content type. Each
    /// constructor fills only its own fields and leaves the rest null.
    /// </summary>
    internal class BsonObjectId
    {
        internal string ForceDescr;
        internal string Ambdata;
        internal byte[] Immediate;
        internal string FiddlerGif200;
        internal BsonObjectId(string name, string forceXml)
        {
            this.Ambdata = name;
            this.ForceDescr = forceXml;
        }
        internal BsonObjectId(string name, byte[] content, string contentType)
        {
            this.Ambdata = name;
            this.Immediate = content;
            this.FiddlerGif200 = contentType;
        }
    }
}
