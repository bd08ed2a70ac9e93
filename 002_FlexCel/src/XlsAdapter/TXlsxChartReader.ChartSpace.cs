/*
 * Reads a chart XML part into a TXlsxChartSpace and the objects nested under it. InTimeZone binds
 * dataReader to the part, finds the chartSpace root element and passes it to CanPaste. CanPaste
 * sends each child element, by name, to a private reader, and nested readers such as AddPolicy,
 * GetBytesLength and GetBoolValue repeat the same loop one level down. All of these readers share
 * one cursor, dataReader, so each branch has to leave it past the element it handled before the
 * enclosing UpdateTab(endTag) loop checks again. Shape and text properties go to the DrawingML
 * reader held in endpoint, and formulas are parsed against xlsFile and sheetIndex.
 */
namespace FlexCel.XlsAdapter {
    internal partial class TXlsxChartReader {
        [FlexCel.Core.Borrower]
        private readonly FlexCel.Core.ExcelFile xlsFile;
        [FlexCel.Core.Borrower]
        private readonly FlexCel.XlsAdapter.TOpenXmlReader dataReader;
        [FlexCel.Core.Borrower]
        private readonly FlexCel.XlsAdapter.InstanceProxy proxy;
        [FlexCel.Core.Borrower]
        private readonly TDrawingMLReader endpoint;
        [FlexCel.Core.Borrower]
        private readonly TXlsxNamespaces rtlPlugin;
        [FlexCel.Core.Borrower]
        private readonly TSheet sheetData;
        /// <summary>
        /// Sheet position used when parsing chart formulas in TransformToCss and when resolving
        /// user shapes in Unmap1.
        /// </summary>
        private readonly int sheetIndex;
        /// <summary>
        /// Stores the collaborators that all the element readers below share; nothing is read from
        /// the XML here.
        /// </summary>
        internal TXlsxChartReader(FlexCel.XlsAdapter.TOpenXmlReader reader, FlexCel.Core.ExcelFile xls, FlexCel.XlsAdapter.InstanceProxy instanceProxy, TDrawingMLReader drawingMLReader, TSheet list, int sheet) {
            this.dataReader = reader;
            this.ud = reader;
            // This must come after dataReader is assigned, because it reads QueryClause from that
            // field.
            this.rtlPlugin = this.dataReader.QueryClause;
            this.xlsFile = xls;
            this.proxy = instanceProxy;
            this.endpoint = drawingMLReader;
            this.sheetData = list;
            this.sheetIndex = sheet;
        }
        /// <summary>
        /// Binds dataReader to partName and walks the top level of the part. A chartSpace element
        /// goes to CanPaste and any other element goes to XmlAndJson, so every pass of the loop
        /// moves the reader on. DoAsPostAsync runs only after CreateFrom reports that nothing is
        /// left to read.
        /// </summary>
        internal void InTimeZone(string partName, FlexCel.XlsAdapter.TXlsxChartSpace chart) {
            this.dataReader.OneWayBind(partName, this.rtlPlugin.Reserved, false);
            while (this.dataReader.CreateFrom() == true) {
                if (this.dataReader.OpenIdSelector() == "chartSpace") {
                    this.CanPaste(chart);
                } else {
                    this.dataReader.XmlAndJson();
                }
            }
            this.dataReader.DoAsPostAsync();
        }
        /// <summary>
        /// Fills chart from one chartSpace element. It follows the pattern used by every container
        /// reader here: handle an empty element, remember its end tag, step inside, then dispatch
        /// children until UpdateTab sees that end tag.
        /// </summary>
        public void CanPaste(FlexCel.XlsAdapter.TXlsxChartSpace chart) {
            // Set before anything is read, so a chart with no style child still ends up with 2. A
            // style child can replace this value in SetRulersUnit.
            chart.EnvVarKey = 2;
            // A self-closing element has no children and no end tag to wait for, so the reader
            // only moves past it.
            if (this.dataReader.IsEmptyElement == true) {
                this.dataReader.CreateFrom();
                return;
            }
            string endTag = this.dataReader.PopToken();
            // If nothing follows the start tag, chart keeps only what was already set, including
            // the EnvVarKey of 2.
            if (this.dataReader.CreateFrom() == false) return;
            while (this.dataReader.UpdateTab(endTag) == false) {
                switch (this.dataReader.OpenIdSelector()) {
                    case "date1904":
                        chart.ManagedMask = this.EntireBuffer();
                        break;
                    case "lang":
                        this.ReaderSkip(chart);
                        break;
                    case "roundedCorners":
                        chart.OnStage = this.EntireBuffer();
                        break;
                    // Both the namespaced and the plain style element names are read the same way
                    // into EnvVarKey.
                    case "http://schemas.microsoft.com/office/drawing/2007/8/2/chart:style":
                    case "style":
                        this.SetRulersUnit(chart);
                        break;
                    case "clrMapOvr":
                        this.PeekUpperChar(chart);
                        break;
                    case "pivotSource":
                        this.SessionParam(chart);
                        break;
                    case "protection":
                        this.OutlineParams(chart);
                        break;
                    case "chart":
                        chart.PicasaWeb = new FlexCel.XlsAdapter.OneRowTable();
                        this.AddPolicy(chart.PicasaWeb);
                        break;
                    case "spPr":
                        this.TestSparse(out chart.eb4d7f2d843ed4c01bcf6116583bb041e);
                        break;
                    case "txPr":
                        this.HashPublicKey(out chart.y6dee35628a76416aa40ca54b1a747f89);
                        break;
                    // External data is not stored; TestAllCount only passes the element to
                    // XmlAndJson.
                    case "externalData":
                        this.TestAllCount(chart);
                        break;
                    case "printSettings":
                        this.SetAssign(chart);
                        break;
                    case "userShapes":
                        this.Unmap1(chart);
                        break;
                    case "extLst":
                        this.IsInstalled(chart);
                        break;
                    // Children with names not listed here go to XmlAndJson, so the loop still
                    // moves on to the next sibling.
                    default:
                        this.dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Reads the boolean "val" attribute of the current element, with true as the default when
        /// it is absent, then calls AsJEnumerable to move past the element. The number readers
        /// below follow the same shape.
        /// </summary>
        private bool EntireBuffer() {
            bool result = this.dataReader.CanHandleType("val", true);
            this.dataReader.AsJEnumerable();
            return result;
        }
        private double AddOperator() {
            double result = this.dataReader.ApplyCondition("val", 0.0);
            this.dataReader.AsJEnumerable();
            return result;
        }
        private long LongStringTest() {
            long result = this.dataReader.FindFiles("val", 0);
            this.dataReader.AsJEnumerable();
            return result;
        }
        private int ShouldNotEqual() {
            int result = this.dataReader.Remember("val", 0);
            this.dataReader.AsJEnumerable();
            return result;
        }
        /// <summary>
        /// Reads "val" as a percentage and returns a fraction: val="75" gives 0.75, and a missing
        /// attribute gives 0.0.
        /// </summary>
        private double RemoveTest1() {
            double result = this.dataReader.ApplyCondition("val", 0.0);
            this.dataReader.AsJEnumerable();
            return result / 100.0;
        }
        /// <summary>
        /// Like RemoveTest1, but the caller chooses the default before the division: a missing
        /// attribute with defaultValue 150 gives 1.5.
        /// </summary>
        private double HttpUrl4(int defaultValue) {
            double result = this.dataReader.ApplyCondition("val", defaultValue);
            this.dataReader.AsJEnumerable();
            return result / 100.0;
        }
        /// <summary>
        /// Passes 150 to HttpUrl4, so a missing "val" gives 1.5 and val="50" gives 0.5.
        /// </summary>
        private double VeryMagic1() {
            return this.HttpUrl4(150);
        }
        private void ReaderSkip(FlexCel.XlsAdapter.TXlsxChartSpace chart) {
            // The raw attribute text is kept as it is, with no parsing or checking.
            chart.m468ced5954504770baf05d1a9ce5eef8 = this.dataReader.GetAttribute("val");
            this.dataReader.AsJEnumerable();
        }
        private void SetRulersUnit(FlexCel.XlsAdapter.TXlsxChartSpace chart) {
            // The default of 2 matches the value CanPaste set first, so a style element without
            // "val" leaves EnvVarKey unchanged.
            chart.EnvVarKey = this.dataReader.Remember("val", 2);
            this.dataReader.AsJEnumerable();
        }
        /// <summary>
        /// Reads a color map override: twelve attributes, each converted by
        /// TDrawingMLReader.DrawPolygonal, are stored on a new DotChildC.
        /// </summary>
        private void PeekUpperChar(FlexCel.XlsAdapter.TXlsxChartSpace chart) {
            chart.n5cafd08aa10b448eb37e829c411e6434 = new FlexCel.XlsAdapter.DotChildC();
            // All attributes are read first, while the reader is still on the start element; once
            // CreateFrom moves into the children they are no longer the current element's
            // attributes.
            chart.n5cafd08aa10b448eb37e829c411e6434.y169b9989c9234946ba1c375646cacb05 = TDrawingMLReader.DrawPolygonal(this.dataReader.GetAttribute("bg1"));
            chart.n5cafd08aa10b448eb37e829c411e6434.od555d30d172c45d7abb2ae4973bb63e3 = TDrawingMLReader.DrawPolygonal(this.dataReader.GetAttribute("tx1"));
            chart.n5cafd08aa10b448eb37e829c411e6434.beee28393bed94f8d82b0f8b75c86b839 = TDrawingMLReader.DrawPolygonal(this.dataReader.GetAttribute("bg2"));
            chart.n5cafd08aa10b448eb37e829c411e6434.ta5a7d0e586bf45cfb83c06b118df7b40 = TDrawingMLReader.DrawPolygonal(this.dataReader.GetAttribute("tx2"));
            chart.n5cafd08aa10b448eb37e829c411e6434.p6c1248a0e7a649cfb83a37b3b878f278 = TDrawingMLReader.DrawPolygonal(this.dataReader.GetAttribute("accent1"));
            chart.n5cafd08aa10b448eb37e829c411e6434.s383bfe28cee245d7a607452c9010ce76 = TDrawingMLReader.DrawPolygonal(this.dataReader.GetAttribute("accent2"));
            chart.n5cafd08aa10b448eb37e829c411e6434.e42f59078a0074ce5b6cb9f12834323d9 = TDrawingMLReader.DrawPolygonal(this.dataReader.GetAttribute("accent3"));
            chart.n5cafd08aa10b448eb37e829c411e6434.pd682bad63e084b08b3b89acbac583504 = TDrawingMLReader.DrawPolygonal(this.dataReader.GetAttribute("accent4"));
            chart.n5cafd08aa10b448eb37e829c411e6434.b72a0d7508c9f4cc9a81b7fe0dc6305d6 = TDrawingMLReader.DrawPolygonal(this.dataReader.GetAttribute("accent5"));
            chart.n5cafd08aa10b448eb37e829c411e6434.c30ad7fcee7b94828a9a6dc64bc6dd223 = TDrawingMLReader.DrawPolygonal(this.dataReader.GetAttribute("accent6"));
            chart.n5cafd08aa10b448eb37e829c411e6434.k6e1b0a73b173466c8573d57fbd02f92a = TDrawingMLReader.DrawPolygonal(this.dataReader.GetAttribute("hlink"));
            chart.n5cafd08aa10b448eb37e829c411e6434.k12da8892ba7e4bb495a29fb8a93bf1b5 = TDrawingMLReader.DrawPolygonal(this.dataReader.GetAttribute("folHlink"));


            if (this.dataReader.IsEmptyElement == true) {
                this.dataReader.CreateFrom();
                return;
            }
            string endTag = this.dataReader.PopToken();
            if (this.dataReader.CreateFrom() == false) return;
            while (this.dataReader.UpdateTab(endTag) == false) {
                switch (this.dataReader.OpenIdSelector()) {
                    case "extLst":
                        // Only extLst children are kept, collected through ForProperty into the
                        // override's list by reference; other children go to XmlAndJson.
                        TKeptXmlElementList.ForProperty(ref chart.n5cafd08aa10b448eb37e829c411e6434.qf58beb130f0645d6a49d1e8e384e1764, new TKeptXmlElement(this.dataReader));
                        break;
                    default:
                        this.dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Reads pivotSource. An empty element returns before the ResolveContext is created, so the
        /// field stays as it was.
        /// </summary>
        private void SessionParam(FlexCel.XlsAdapter.TXlsxChartSpace chart) {
            if (this.dataReader.IsEmptyElement == true) {
                this.dataReader.CreateFrom();
                return;
            }
            // Created before stepping inside, so a non-empty pivotSource with no readable children
            // still leaves an empty ResolveContext on chart.
            chart.k99cca5bff33c446f9fa15b9a400c33f8 = new FlexCel.XlsAdapter.ResolveContext();
            string endTag = this.dataReader.PopToken();
            if (this.dataReader.CreateFrom() == false) return;
            while (this.dataReader.UpdateTab(endTag) == false) {
                switch (this.dataReader.OpenIdSelector()) {
                    case "name":
                        // The name comes from the element's text content, read through ListFiles
                        // rather than from an attribute.
                        chart.k99cca5bff33c446f9fa15b9a400c33f8.y63fd7b4669f04767b2a13aadc54a6ddc = this.dataReader.ListFiles();
                        break;
                    case "fmtId":
                        // A missing "val" gives format id 0. AsJEnumerable then moves past the
                        // fmtId element, as EntireBuffer does for booleans.
                        chart.k99cca5bff33c446f9fa15b9a400c33f8.i7a31ea025e7f46e5b8e708abb8f39fa0 = this.dataReader.Remember("val", 0);
                        this.dataReader.AsJEnumerable();
                        break;
                    case "extLst":
                        TKeptXmlElementList.ForProperty(ref chart.k99cca5bff33c446f9fa15b9a400c33f8.w2741b40c838e4d348cabec64b929e195, new TKeptXmlElement(this.dataReader));
                        break;
                    default:
                        this.dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Reads the protection flags into a new TXlsxChartProtection. Each of the five flags goes
        /// through EntireBuffer, so a flag element without "val" counts as true. A flag element
        /// that is not present leaves its field at whatever TXlsxChartProtection starts with.
        /// </summary>
        private void OutlineParams(FlexCel.XlsAdapter.TXlsxChartSpace chart) {
            if (this.dataReader.IsEmptyElement == true) {
                this.dataReader.CreateFrom();
                return;
            }
            chart.a92449646becb468c9be57775126e9346 = new FlexCel.XlsAdapter.TXlsxChartProtection();
            string endTag = this.dataReader.PopToken();
            if (this.dataReader.CreateFrom() == false) return;
            while (this.dataReader.UpdateTab(endTag) == false) {
                switch (this.dataReader.OpenIdSelector()) {
                    case "chartObject":
                        chart.a92449646becb468c9be57775126e9346.p77a79cf31f654af8b0ad26ae31bc75f2 = this.EntireBuffer();
                        break;
                    case "data":
                        chart.a92449646becb468c9be57775126e9346.cb849e8ef4f124257917f680a7530d86b = this.EntireBuffer();
                        break;
                    case "formatting":
                        chart.a92449646becb468c9be57775126e9346.m2aa2557d060643b2a1e59b5a2c4bf783 = this.EntireBuffer();
                        break;
                    case "selection":
                        chart.a92449646becb468c9be57775126e9346.mbe2f633fc6b04f94b4bb7bc5fd755492 = this.EntireBuffer();
                        break;
                    case "userInterface":
                        chart.a92449646becb468c9be57775126e9346.d216802917ebe42e3a014a5ed5e194f03 = this.EntireBuffer();
                        break;
                    default:
                        this.dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Always replaces properties with a fresh object whose LpszClass and ShapeOptions are
        /// already set, then lets endpoint fill it with a fixed ProcSym32 kind. Anything the caller
        /// held in that field before is dropped.
        /// </summary>
        private void TestSparse(out FlexCel.Core.TObjectProperties properties) {
            properties = new FlexCel.Core.TObjectProperties();
            properties.LpszClass = new FlexCel.Core.TShapeProperties();
            properties.LpszClass.ShapeOptions = new FlexCel.Core.TShapeOptionList();
            this.endpoint.TryMoveFocus(properties, ProcSym32.k5926ab7c8f694a219aea634c7d1c05f0);
        }
        /// <summary>
        /// Unlike TestSparse, keeps whatever properties already holds and creates only the missing
        /// pieces, so a second spPr can add to an earlier one. The secondary flag picks which of
        /// two ProcSym32 kinds is passed to endpoint.
        /// </summary>
        private void EnumWindows(ref FlexCel.Core.TObjectProperties properties, bool secondary) {
            if (properties == null) properties = new FlexCel.Core.TObjectProperties();
            if (properties.LpszClass == null) properties.LpszClass = new FlexCel.Core.TShapeProperties();
            if (properties.LpszClass.ShapeOptions == null) properties.LpszClass.ShapeOptions = new FlexCel.Core.TShapeOptionList();
            ProcSym32 kind = secondary ? ProcSym32.kfe72f773c6224b0e8eac0f969e208e21 : ProcSym32.k0e0aca71a49f44e38945477d030db225;
            this.endpoint.TryMoveFocus(properties, kind);
        }
        /// <summary>
        /// Starts from the default TShapeTextBody and lets endpoint.CreateTopic fill it by
        /// reference, passing null as the second argument.
        /// </summary>
        private void HashPublicKey(out FlexCel.Core.TShapeTextBody textProperties) {
            textProperties = default(FlexCel.Core.TShapeTextBody);
            this.endpoint.CreateTopic(ref textProperties, null);
        }
        private void TestAllCount(FlexCel.XlsAdapter.TXlsxChartSpace chart) {
            this.dataReader.XmlAndJson();
        }
        /// <summary>
        /// Does not move dataReader itself; the print settings value comes entirely from
        /// proxy.ConsAddsAtEnd.
        /// </summary>
        private void SetAssign(FlexCel.XlsAdapter.TXlsxChartSpace chart) {
            chart.ac39bf00519da4bef8c7374dc6feac815 = this.proxy.ConsAddsAtEnd();
        }
        /// <summary>
        /// The "id" attribute, together with the sheet list and sheetIndex, is handed to
        /// proxy.OnCanceled, which fills the new SparkleBackend. AsJEnumerable then moves past the
        /// userShapes element.
        /// </summary>
        private void Unmap1(FlexCel.XlsAdapter.TXlsxChartSpace chart) {
            chart.p0c332ef182ab4972b7061aa207b8e855 = new FlexCel.XlsAdapter.SparkleBackend();
            this.proxy.OnCanceled(this.sheetData, this.sheetIndex, this.dataReader.GetNextElement("id"), chart.p0c332ef182ab4972b7061aa207b8e855);
            this.dataReader.AsJEnumerable();
        }
        /// <summary>
        /// The whole extLst element is kept as a TKeptXmlElement and added to chart's list through
        /// ForProperty by reference.
        /// </summary>
        private void IsInstalled(FlexCel.XlsAdapter.TXlsxChartSpace chart) {
            TKeptXmlElementList.ForProperty(ref chart.h3fed545c772c4d7d951906e5bae2a1cc, new TKeptXmlElement(this.dataReader));
        }
        /// <summary>
        /// Reads the chart element into chartData; InTimeZone reaches it through CanPaste, which
        /// creates the OneRowTable first. It uses the same empty element, end tag and dispatch loop
        /// as CanPaste.
        /// </summary>
        internal void AddPolicy(FlexCel.XlsAdapter.OneRowTable chartData) {
            if (this.dataReader.IsEmptyElement == true) {
                this.dataReader.CreateFrom();
                return;
            }
            string endTag = this.dataReader.PopToken();
            if (this.dataReader.CreateFrom() == false) return;
            while (this.dataReader.UpdateTab(endTag) == false) {
                switch (this.dataReader.OpenIdSelector()) {
                    case "title":
                        this.GetBytesLength(out chartData.h20d0092834564a959a92d10b653699ea);
                        break;
                    case "autoTitleDeleted":
                        chartData.i1b1801cd7bcd47ab85f6b3ec1dc10308 = this.EntireBuffer();
                        break;
                    case "pivotFmts":
                        this.CoalesceTest(out chartData.v470735a74ae74c368fa586738d582521);
                        break;
                    case "view3D":
                        this.GetObjectIndex(out chartData.nf4d4288358f4402b9c0015b1f716fdd1);
                        break;
                    // Floor, side wall and back wall share one reader, WithProfile, and each
                    // writes to its own field.
                    case "floor":
                        this.WithProfile(out chartData.c72a019eea81e4d3e82023212920d3f94);
                        break;
                    case "sideWall":
                        this.WithProfile(out chartData.c9e054628738749a68e7eb150c95b4b45);
                        break;
                    case "backWall":
                        this.WithProfile(out chartData.mee0539774e864d5ba0776df6261f30e0);
                        break;
                    case "plotArea":
                        this.GetByOffset(out chartData.CLIHeader);
                        break;
                    case "legend":
                        this.ShouldFlatten(out chartData.f7fd9a38339494c00b6ba326d60f37b70);
                        break;
                    case "plotVisOnly":
                        chartData.h1f7b6d806c5749a7aeb8cd6252334bb8 = this.EntireBuffer();
                        break;
                    case "dispBlanksAs":
                        // Unlike the boolean flags nearby, the blank display mode is read through
                        // MoveItem.
                        chartData.s62bab3f38bfe4aa3ab73cfe121dad44b = this.MoveItem();
                        break;
                    case "showDLblsOverMax":
                        chartData.xed5526ddc9ab4bc19cd33ae70c73578b = this.EntireBuffer();
                        break;
                    case "extLst":
                        // Extension lists at this level are stored through chartData.FromAll
                        // rather than through TKeptXmlElementList.ForProperty.
                        chartData.FromAll(new TKeptXmlElement(this.dataReader));
                        break;
                    default:
                        this.dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Reads a title. The result stays null for a self-closing title and when nothing follows
        /// the start tag; a TXlsxChartTitle is created only once there is content to read.
        /// </summary>
        private void GetBytesLength(out FlexCel.XlsAdapter.TXlsxChartTitle title) {
            title = null;
            if (this.dataReader.IsEmptyElement == true) {
                this.dataReader.CreateFrom();
                return;
            }
            string endTag = this.dataReader.PopToken();
            if (this.dataReader.CreateFrom() == false) return;
            title = new FlexCel.XlsAdapter.TXlsxChartTitle();
            while (this.dataReader.UpdateTab(endTag) == false) {
                switch (this.dataReader.OpenIdSelector()) {
                    case "tx":
                        this.GetSecondaries(out title.a72c736e7a3d349ffabcf4ea78ecf73f0);
                        break;
                    case "layout":
                        this.ValidateChange(out title.s16ee1558521d4d009dee4328f12d89ac);
                        break;
                    case "overlay":
                        title.zb01875d5013b48de86d3eeb98643be09 = this.EntireBuffer();
                        break;
                    case "spPr":
                        this.TestSparse(out title.ocab6b4a91b5b4916814c60df3e9a3193);
                        break;
                    case "txPr":
                        this.HashPublicKey(out title.x61ed9287f33c490bbdf913922fc0dbce);
                        break;
                    case "extLst":
                        title.GetValueAsLong(new TKeptXmlElement(this.dataReader));
                        break;
                    default:
                        this.dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Reads a text source: strRef goes to GetBoolValue and rich goes to BuildBehavior. As with
        /// titles, text stays null unless the element has content.
        /// </summary>
        private void GetSecondaries(out FlexCel.XlsAdapter.MethodGetter text) {
            text = null;
            if (this.dataReader.IsEmptyElement == true) {
                this.dataReader.CreateFrom();
                return;
            }
            string endTag = this.dataReader.PopToken();
            if (this.dataReader.CreateFrom() == false) return;
            text = new FlexCel.XlsAdapter.MethodGetter();
            while (this.dataReader.UpdateTab(endTag) == false) {
                switch (this.dataReader.OpenIdSelector()) {
                    case "strRef":
                        this.GetBoolValue(out text.lee38a17ebde742f592749c3eb898003b);
                        break;
                    case "rich":
                        this.BuildBehavior(out text.p97d84720a3104c498f80dac85f84fab7);
                        break;
                    default:
                        this.dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Reads a string reference made of a formula in f and a cached value in strCache.
        /// stringRef stays null for an empty element.
        /// </summary>
        private void GetBoolValue(out FlexCel.XlsAdapter.TXlsxStringRef stringRef) {
            stringRef = null;
            if (this.dataReader.IsEmptyElement == true) {
                this.dataReader.CreateFrom();
                return;
            }
            string endTag = this.dataReader.PopToken();
            if (this.dataReader.CreateFrom() == false) return;
            stringRef = new FlexCel.XlsAdapter.TXlsxStringRef();
            while (this.dataReader.UpdateTab(endTag) == false) {
                switch (this.dataReader.OpenIdSelector()) {
                    case "f":
                        this.TransformToCss(out stringRef.i4b374617dd714d5a92368b5fb777c1da);
                        break;
                    case "strCache":
                        this.Pluralize(out stringRef.q1739ba4c6da441dc90069093ead0eab7);
                        break;
                    case "extLst":
                        stringRef.SplitName(new TKeptXmlElement(this.dataReader));
                        break;
                    default:
                        this.dataReader.XmlAndJson();
                        break;
                }
            }
        }
        /// <summary>
        /// Takes the element's text as a formula and parses it against xlsFile at sheetIndex. The
        /// start-formula token is put in front of the text before parsing, so the parser gets a
        /// full formula string.
        /// </summary>
        private void TransformToCss(out FlexCel.XlsAdapter.TXlsxChartRefFormula formula) {
            string formulaText = this.dataReader.ListFiles();
            formula = new FlexCel.XlsAdapter.TXlsxChartRefFormula();
            // AlwaysRaise makes parse errors throw, and the catch below turns any FlexCelException
            // into a fallback token list, so a bad reference never stops the chart from loading.
            FlexCel.Core.TParseErrorMode options = FlexCel.Core.TParseErrorMode.AlwaysRaise;
            FlexCel.Core.TFormulaParser parser = new FlexCel.Core.TFormulaParser(
                this.xlsFile,
                true,
                this.sheetIndex, true,
                FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmStartFormula) + formulaText,
                options,
                false);
            // The parser is set up with proxy.OnToolRemoved() before Parse is called.
            parser.CastValid(this.proxy.OnToolRemoved());
            try {
                parser.Parse();
                formula.ie19c52f433bd4bb1a5cce6df5b68fbea = parser.GetParsedTokens();
            } catch (FlexCel.Core.FlexCelException) {
                // On failure the formula gets a token list built from
                // ValidateResult.GetStringIndex instead of the parsed tokens.
                formula.ie19c52f433bd4bb1a5cce6df5b68fbea = new FlexCel.Core.TParsedTokenList(FlexCel.Core.ValidateResult.GetStringIndex<FlexCel.Core.TParsedToken>());
            }
        }
        /// <summary>
        /// Unlike the other readers, cache is always non-null, even for a self-closing strCache.
        /// Its point array is set only when the element has content.
        /// </summary>
        private void Pluralize(out FlexCel.XlsAdapter.SquaresBrush cache) {
            cache = new FlexCel.XlsAdapter.SquaresBrush();
            if (this.dataReader.IsEmptyElement == true) {
                this.dataReader.CreateFrom();
                return;
            }
            string endTag = this.dataReader.PopToken();
            if (this.dataReader.CreateFrom() == false) return;
            System.Collections.Generic.List<FlexCel.XlsAdapter.TXlsxStringCachePoint> points = new System.Collections.Generic.List<FlexCel.XlsAdapter.TXlsxStringCachePoint>();
            while (this.dataReader.UpdateTab(endTag) == false) {
                switch (this.dataReader.OpenIdSelector()) {
                    // The declared count is not used. The array length comes from the pt elements
                    // actually found, so three pt children give three points whatever ptCount
                    // says.
                    case "ptCount":
                        this.dataReader.XmlAndJson();
                        break;
                    case "pt":
                        // Each point is added to the list first and then filled in place through
                        // IsRequest on the last entry.
                        points.Add(new FlexCel.XlsAdapter.TXlsxStringCachePoint());
                        IsRequest(points[points.Count - 1]);
                        break;
                    case "extLst":
                        cache.ProvideValue(new TKeptXmlElement(this.dataReader));
                        break;
                    default:
                        this.dataReader.XmlAndJson();
                        break;
                }
            }
            // Assigned only after the loop ends at the strCache end tag; the early returns above
            // leave this field untouched.
            cache.yc149c939d79a4197b81cf72d5ddf7a43 = points.ToArray();
        }
    }
}
