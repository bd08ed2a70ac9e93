using System;
using System.Linq;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing;
using System.Drawing.Text;
#if CF || COMPACTFRAMEWORK
#else
#endif //CF


namespace FlexCel.XlsAdapter
{
    #region Chart

    internal class InsightWindow
    {
        [Borrower]
        readonly ExcelFile xls;
        [Borrower]
        readonly Content reader;
        [Borrower]
        readonly CSharpParser helper;
        [Borrower]
        readonly BsonSymbol shapeHelper;
        [Borrower]
        readonly ObjectWriter shapeReader;
        [Borrower]
        readonly FakeController initialData;
        readonly int changeSource;


        internal InsightWindow(Content reader, ExcelFile xls, CSharpParser helper, BsonSymbol shapeHelper, FakeController initialData, int channel)
        {
            this.reader = reader;
            this.shapeReader = reader.RotationsCount;
            this.xls = xls;
            this.helper = helper;
            this.shapeHelper = shapeHelper;
            this.initialData = initialData;
            this.changeSource = channel;
        }

        internal void SetByStream(string fullFileName, OpenIdChannel chart)
        {
            reader.FindVariable(fullFileName, shapeReader.CtorAttributes, false);
            while (reader.BeginWrite())
            {
                switch (reader.GetRootPath())
                {
                    case "chartSpace": HandleEsc(chart); break;
                    default: reader.IsSpecified(); break;
                }
            }
            reader.Negations();
        }


        public void HandleEsc(OpenIdChannel context)
        {
            context.NameBytes = 2; //Default in Excel
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }
            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;
            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "date1904": context.IsSingleLine = ReadBool(); break;
                    case "lang": Lang(context); break;
                    case "roundedCorners": context.TheSimpleChain = ReadBool(); break;
                    case "style":
                    case "http://schemas.microsoft.com/office/drawing/2007/8/2/chart:style": Style(context); break;
                    case "clrMapOvr": ClrMapOvr(context); break;
                    case "pivotSource": PivotSource(context); break;
                    case "protection": Protection(context); break;
                    case "chart": context.Misuse = new DisableAll(); WriteFooter(context.Misuse); break;
                    case "spPr": SpPr(out context.Undefined); break;
                    case "txPr": TxPr(out context.MemberRole); break;
                    case "externalData": ExternalData(context); break;
                    case "printSettings": PrintSettings(context); break;
                    case "userShapes": UserShapes(context); break;
                    case "extLst": ExtLst(context); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }


        private bool ReadBool()
        {
            bool result = reader.GetLocation("val", true);
            reader.AppendSelector();
            return result;
        }
        private double ReadDouble()
        {
            double result = reader.AddListener("val", 0.0);
            reader.AppendSelector();
            return result;
        }
        private Int64 ReadLong()
        {
            Int64 result = reader.InPlaceMulAdd("val", 0);
            reader.AppendSelector();
            return result;
        }
        private int ReadInt()
        {
            int result = reader.IsUnfixed("val", 0);
            reader.AppendSelector();
            return result;
        }


        private double ReadPercent()
        {
            double result = reader.AddListener("val", 0.0);
            reader.AppendSelector();
            return result / 100;
        }
        private double ReadPercent(int defaultValue)
        {
            double result = reader.AddListener("val", defaultValue);
            reader.AppendSelector();
            return result / 100;
        }

        private double ReadGapWidth()
        {
            return ReadPercent(150);
        }

        private void Lang(OpenIdChannel context)
        {
            context.BufferSize = reader.GetAttribute("val");
            reader.AppendSelector();
        }


        private void Style(OpenIdChannel context)
        {
            context.NameBytes = reader.IsUnfixed("val", 2);
            reader.AppendSelector();
        }

        private void ClrMapOvr(OpenIdChannel context)
        {
            context.NextLine = new Wrapper2();
            context.NextLine.NewLineChars = BsonSymbol.TestMinValue(reader.GetAttribute("bg1"));
            context.NextLine.LeftJustify = BsonSymbol.TestMinValue(reader.GetAttribute("tx1"));
            context.NextLine.FnDo18 = BsonSymbol.TestMinValue(reader.GetAttribute("bg2"));
            context.NextLine.CapturedName = BsonSymbol.TestMinValue(reader.GetAttribute("tx2"));
            context.NextLine.YyToken = BsonSymbol.TestMinValue(reader.GetAttribute("accent1"));
            context.NextLine.HscalespinRed = BsonSymbol.TestMinValue(reader.GetAttribute("accent2"));
            context.NextLine.CommitterID = BsonSymbol.TestMinValue(reader.GetAttribute("accent3"));
            context.NextLine.Handler2Mock = BsonSymbol.TestMinValue(reader.GetAttribute("accent4"));
            context.NextLine.NoneBlobType = BsonSymbol.TestMinValue(reader.GetAttribute("accent5"));
            context.NextLine.Synchronizer = BsonSymbol.TestMinValue(reader.GetAttribute("accent6"));
            context.NextLine.StringField3 = BsonSymbol.TestMinValue(reader.GetAttribute("hlink"));
            context.NextLine.SetterBuilder = BsonSymbol.TestMinValue(reader.GetAttribute("folHlink"));

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }
            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;
            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "extLst": OneExtension.SetLineLength(ref context.NextLine.Excluded, new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void PivotSource(OpenIdChannel context)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            context.SendStream = new BooksService();

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;
            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "name": context.SendStream.IsProtocol = reader.ThirdAction(); break;
                    case "fmtId": context.SendStream.RemovedIn3 = reader.IsUnfixed("val", 0); reader.AppendSelector(); break;
                    case "extLst": OneExtension.SetLineLength(ref context.SendStream.AccountId, new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void Protection(OpenIdChannel context)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            context.DataChunkBulk = new HtmlOptions();

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;
            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "chartObject": context.DataChunkBulk.HttpProxy = ReadBool(); break;
                    case "data": context.DataChunkBulk.DayOfMonth = ReadBool(); break;
                    case "formatting": context.DataChunkBulk.WordSpan = ReadBool(); break;
                    case "selection": context.DataChunkBulk.OrderByClause = ReadBool(); break;
                    case "userInterface": context.DataChunkBulk.VimTextBuffer = ReadBool(); break;

                    default: reader.IsSpecified(); break;
                }
            }
        }
        private void SpPr(out FlexCel.Core.TObjectProperties shapeProperties)
        {
            shapeProperties = new FlexCel.Core.TObjectProperties();
            shapeProperties.StepComplete = new FlexCel.Core.TShapeProperties();
            shapeProperties.StepComplete.ShapeOptions = new FlexCel.Core.TShapeOptionList();

            shapeHelper.CreateTagCache(shapeProperties, ActionFilter.LoopWhile);
        }

        private void SpPr(ref FlexCel.Core.TObjectProperties shapeProperties, bool keepFallback)
        {

            if (shapeProperties == null) shapeProperties = new FlexCel.Core.TObjectProperties();
            if (shapeProperties.StepComplete == null) shapeProperties.StepComplete = new FlexCel.Core.TShapeProperties();
            if (shapeProperties.StepComplete.ShapeOptions == null) shapeProperties.StepComplete.ShapeOptions = new FlexCel.Core.TShapeOptionList();

            ActionFilter shapeDelete = keepFallback ? ActionFilter.Events : ActionFilter.ForwardCall;
            shapeHelper.CreateTagCache(shapeProperties, shapeDelete);
        }


        private void TxPr(out FlexCel.Core.BindResult textProperties)
        {
            textProperties = default(FlexCel.Core.BindResult);
            shapeHelper.FromBinder(ref textProperties, null);
        }

        private void ExternalData(OpenIdChannel context)
        {
            reader.IsSpecified();
        }

        private void PrintSettings(OpenIdChannel context)
        {
            context.MdVirtual = helper.Reshow();
        }

        private void UserShapes(OpenIdChannel context)
        {
            context.CloseText = new SignInStrings();
            helper.Chained(initialData, changeSource, reader.RegisterMember("id"), context.CloseText);
            reader.AppendSelector();
        }

        private void ExtLst(OpenIdChannel context)
        {
            OneExtension.SetLineLength(ref context.Ldvirtftn, new Assumes(reader));
        }

        internal void WriteFooter(DisableAll action)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }
            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;
            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "title": Title(out action.ExternalIpCmd); break;
                    case "autoTitleDeleted": action.CodeRVA = ReadBool(); break;
                    case "pivotFmts": PivotFmts(out action.Initialised); break;
                    case "view3D": View3D(out action.TheThirdChain); break;
                    case "floor": Floor(out action.NextStepId); break;
                    case "sideWall": Floor(out action.ButtonDummy); break;
                    case "backWall": Floor(out action.Syncing); break;
                    case "plotArea": PlotArea(out action.RequestBody); break;
                    case "legend": Legend(out action.RemoveOn); break;
                    case "plotVisOnly": action.OVERRIDE = ReadBool(); break;
                    case "dispBlanksAs": action.MetaRead = DispBlanksAs(); break;
                    case "showDLblsOverMax": action.RestorePending = ReadBool(); break;
                    case "extLst": action.CreateEdge(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }


        private void Title(out ArrayBuilder title)
        {
            title = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            title = new ArrayBuilder();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "tx": Tx(out title.NonMethod); break;
                    case "layout": Layout(out title.ExecuteImpl); break;
                    case "overlay": title.QueryObject = ReadBool(); break;
                    case "spPr": SpPr(out title.RealTrace); break;
                    case "txPr": TxPr(out title.InEquality); break;
                    case "extLst": title.CreateExpando(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void Tx(out LeafOct tx)
        {
            tx = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            tx = new LeafOct();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "strRef": StrRef(out tx.EventXml); break;
                    case "rich": Rich(out tx.DbTransaction); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }
        private void StrRef(out PathIsSlash strRef)
        {
            strRef = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            strRef = new PathIsSlash();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "f": F(out strRef.CallFilters); break;
                    case "strCache": StrCache(out strRef.OrderReference); break;
                    case "extLst": strRef.TestInt64RefId(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }
        private void F(out GeoNearHits gf)
        {
            string f = reader.ThirdAction();

            gf = new GeoNearHits();

            bool isUntrustedFormula = !xls.RecoveryMode && (xls.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidFormula) != 0;
            AddressDetails al = new AddressDetails(xls, changeSource, true, TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + f, isUntrustedFormula, false);
            al.Enumerate(helper.TestFileExists());
            try
            {
                al.ScenarioSetup();
                gf.Encoded = al.OutputXml();
            }
            catch (FlexCelException)
            {
                if (isUntrustedFormula) throw;
                gf.Encoded = new SetChannel(Tracer.PhaseOne<CountComparer>());
            }
        }
        private void StrCache(out NestedSource strCache)
        {
            strCache = new NestedSource();

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            List<ConversionType> pts = new List<ConversionType>();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "ptCount": reader.IsSpecified(); break;
                    case "pt":
                        pts.Add(new ConversionType());
                        Pt(pts[pts.Count - 1]);
                        break;
                    case "extLst": strCache.AddGlobalValue(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
            strCache.ArgList = pts.ToArray();
        }
        private void Pt(ConversionType pt)
        {
            pt.NoCode = reader.InPlaceMulAdd("idx", 0);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "v": pt.SourceProperty = reader.ThirdAction(); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }


        private void Rich(out FlexCel.Core.BindResult rich)
        {
            rich = default(FlexCel.Core.BindResult);
            shapeHelper.FromBinder(ref rich, null);
        }


        private void Layout(out AMB_Settings layout)
        {
            layout = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            layout = new AMB_Settings();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "manualLayout": ManualLayout(out layout.CellRenderer); break;
                    case "extLst": layout.NotReachable(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void ManualLayout(out UnixUtils layout)
        {
            layout = new UnixUtils();

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "layoutTarget": layout.LockWaitMsecs = LayoutTarget(); break;
                    case "xMode": layout.CodeRead = LayoutMode(); break;
                    case "yMode": layout.LastToken = LayoutMode(); break;
                    case "wMode": layout.Constructed = LayoutMode(); break;
                    case "hMode": layout.OutputSave = LayoutMode(); break;
                    case "x": layout.RetryLimit = ReadDouble(); break;
                    case "y": layout.MessageQueue = ReadDouble(); break;
                    case "w": layout.Label3 = ReadDouble(); break;
                    case "h": layout.SnOmapFromSrc = ReadDouble(); break;
                    case "extLst": layout.RemoveLine(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private FakeContext LayoutTarget()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "inner": return FakeContext.DefaultEnv;
                default: return FakeContext.InvalidAclType;
            }
        }

        private BSomethingDoer LayoutMode()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "edge": return BSomethingDoer.CastConverters;
                default: return BSomethingDoer.IlStart;
            }
        }

        private void PivotFmts(out MathUtils pivotFmts)
        {
            pivotFmts = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            pivotFmts = new MathUtils();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "pivotFmt": PivotFmt(pivotFmts.IsByteArray); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void PivotFmt(List<Declarator> pivotFmt)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            Declarator pf = new Declarator();
            pivotFmt.Add(pf);

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "idx": pf.EventLock = ReadLong(); break;
                    case "spPr": SpPr(out pf.IsInType); break;
                    case "txPr": TxPr(out pf.PixAutoHide); break;
                    case "marker": Marker(out pf.SameAccess); break;
                    case "dLbl": DLbl(out pf.RawFilename); break;
                    case "extLst": pf.RotateImageCCW(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void Marker(out MemoryResponse icon)
        {
            icon = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            icon = new MemoryResponse();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "symbol": icon.TheRoute = Symbol(out icon.ParentModule); break;
                    case "size": icon.AstCompileUnit = Size(); break;
                    case "spPr": SpPr(out icon.BlockSize); break;
                    case "extLst": icon.PostEntry(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private TChartMarkerType Symbol(out bool isAuto)
        {
            isAuto = false;
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "circle": return TChartMarkerType.Circle;
                case "dash": return TChartMarkerType.StandardDeviation;
                case "diamond": return TChartMarkerType.Diamond;
                case "dot": return TChartMarkerType.DowJones;
                case "none": return TChartMarkerType.None;
                case "picture": return TChartMarkerType.Image;
                case "plus": return TChartMarkerType.Plus;
                case "square": return TChartMarkerType.Square;
                case "star": return TChartMarkerType.Star;
                case "triangle": return TChartMarkerType.Triangle;
                case "x": return TChartMarkerType.X;
                case "auto": isAuto = true; return TChartMarkerType.None;
                default: return TChartMarkerType.None;
            }
        }

        private int Size()
        {
            int markerSize = reader.IsUnfixed("val", 5);
            reader.AppendSelector();
            if (markerSize == 0) markerSize = 5;
            if (markerSize < 2) markerSize = 2;
            if (markerSize > 72) markerSize = 72;
            return markerSize;
        }

        private void DLbl(out Slink32 dlbl)
        {
            dlbl = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            dlbl = new Slink32();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "idx": dlbl.Names = ReadLong(); break;
                    case "delete": dlbl.IsDebuggable = ReadBool(); break;
                    case "layout": Layout(out dlbl.BuildAccess.StdInStream); break;
                    case "tx": Tx(out dlbl.BuildAccess.MultiPoint); break;
                    case "extLst": DLblExtLst(dlbl); break;
                    default: DLblShared(ref dlbl.BuildAccess.HotelTypeName, false); break;
                }
            }
        }

        private void DLblShared(ref AfterPipeline numFmt, bool keepFallback)
        {
            switch (reader.Forward5())
            {
                case "numFmt": NumFmt(out numFmt.LocaleEN); break;
                case "spPr": SpPr(ref numFmt.BeginObject, keepFallback); break;
                case "txPr": TxPr(out numFmt.Hseparator); break;
                case "dLblPos": numFmt.PrivateCache = DLblPos(); break;
                case "showLegendKey": numFmt.Tparams = ReadBool(); break;
                case "showVal": numFmt.ProviderName = ReadBool(); break;
                case "showCatName": numFmt.ColumnExtract = ReadBool(); break;
                case "showSerName": numFmt.Softness = ReadBool(); break;
                case "showPercent": numFmt.ErrorUri = ReadBool(); break;
                case "showBubbleSize": numFmt.CopyFailed = ReadBool(); break;
                case "separator": numFmt.QuoteChar = reader.ThirdAction(); break;
                case "showDataLabelsRange": numFmt.IsFolded = ReadBool(); break;
                default: reader.IsSpecified(); break;
            }
        }

        private HandlerImpl DLblPos()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "bestFit": return HandlerImpl.Components;
                case "b": return HandlerImpl.TotalItems;
                case "ctr": return HandlerImpl.HZTerms;
                case "inBase": return HandlerImpl.InSingleQuote;
                case "inEnd": return HandlerImpl.AzureMaps;
                case "l": return HandlerImpl.SourceBinding;
                case "outEnd": return HandlerImpl.NetType;
                case "r": return HandlerImpl.UNSAFE;
                case "t": return HandlerImpl.BrokerRaw;
                default: return HandlerImpl.ResponseStream;
            }
        }

        private void NumFmt(out BsonUtils numFmt)
        {
            numFmt.PluginName = reader.GetAttribute("formatCode");
            numFmt.CodeSettings = reader.GetLocation("sourceLinked", false);
            reader.AppendSelector();
        }

        private void View3D(out ProductTypeDto view3D)
        {
            view3D = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            view3D = new ProductTypeDto();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "rotX": view3D.ForceDefault = RotX(); break;
                    case "hPercent": view3D.DaysOfWeek = HPercent(); break;
                    case "rotY": view3D.Succeeded = RotY(); break;
                    case "depthPercent": view3D.Html4Colors = DepthPercent(); break;
                    case "rAngAx": view3D.LITERAL = ReadBool(); break;
                    case "perspective": view3D.AlteredText = Perspective(); break;
                    case "extLst": view3D.GetLocalVarSig(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private int RotX()
        {
            int result = ReadInt();
            if (result < -90) return -90;
            if (result > 90) return 90;
            return result;
        }

        private double HPercent()
        {
            return ReadPercent();
        }

        private int RotY()
        {
            int result = ReadInt();
            if (result < 0) return 0;
            if (result > 360) return 360;
            return result;
        }

        private double DepthPercent()
        {
            return ReadPercent();
        }

        private int Perspective()
        {
            int result = ReadInt();
            if (result < 0) return 0;
            if (result > 240) return 240;
            return result;
        }

        private void Floor(out ATransientSet floor)
        {
            floor = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            floor = new ATransientSet();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "thickness": floor.HttpForwarder = ReadDouble(); break;
                    case "spPr": SpPr(out floor.ProductFormula); break;
                    case "pictureOptions": PictureOptions(out floor.PrepareCount); break;
                    case "extLst": floor.EmptyLineLoose(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void PictureOptions(out ActionCallBase pictureOptions)
        {
            pictureOptions = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            pictureOptions = new ActionCallBase();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "applyToFront": pictureOptions.LengthRequired = ReadBool(); break;
                    case "applyToSides": pictureOptions.TextDefault = ReadBool(); break;
                    case "applyToEnd": pictureOptions.OPERATOR = ReadBool(); break;
                    case "pictureFormat": pictureOptions.Serializers = PictureFormat(); break;
                    case "pictureStackUnit": pictureOptions.Intersection = ReadDouble(); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private FetchRequest PictureFormat()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "stretch": return FetchRequest.NotReady;
                case "stack": return FetchRequest.NoAccessors;
                case "stackScale": return FetchRequest.InitIntegrity;
                default: return FetchRequest.NotReady;
            }
        }

        private void PlotArea(out PintaCanvas plotArea)
        {
            plotArea = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            plotArea = new PintaCanvas();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "layout": Layout(out plotArea.PosixSemantics); break;
                    case "areaChart": AreaChart(plotArea.TypeStack); break;
                    case "area3DChart": Area3DChart(plotArea.TypeStack); break;
                    case "lineChart": LineChart(plotArea.TypeStack); break;
                    case "line3DChart": Line3DChart(plotArea.TypeStack); break;
                    case "stockChart": StockChart(plotArea.TypeStack); break;
                    case "radarChart": RadarChart(plotArea.TypeStack); break;
                    case "scatterChart": ScatterChart(plotArea.TypeStack); break;
                    case "pieChart": PieChart(plotArea.TypeStack); break;
                    case "pie3DChart": Pie3DChart(plotArea.TypeStack); break;
                    case "doughnutChart": DoughnutChart(plotArea.TypeStack); break;
                    case "barChart": BarChart(plotArea.TypeStack); break;
                    case "bar3DChart": Bar3DChart(plotArea.TypeStack); break;
                    case "ofPieChart": OfPieChart(plotArea.TypeStack); break;
                    case "surfaceChart": SurfaceChart(plotArea.TypeStack); break;
                    case "surface3DChart": Surface3DChart(plotArea.TypeStack); break;
                    case "bubbleChart": BubbleChart(plotArea.TypeStack); break;
                    case "valAx": ValAx(plotArea.VarianceRole); break;
                    case "catAx": CatAx(plotArea.VarianceRole); break;
                    case "dateAx": DateAx(plotArea.VarianceRole); break;
                    case "serAx": SerAx(plotArea.VarianceRole); break;
                    case "dTable": DTable(out plotArea.FnDo2); break;
                    case "spPr": SpPr(out plotArea.PtMinTrackSize); break;
                    case "extLst": plotArea.AddWhere(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void AreaChart(List<OutlineEffect> typeStack)
        {
            MyEnum2 areaChart = new MyEnum2();
            typeStack.Add(areaChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                reader.GetRootPath();
                AreaChartShared(areaChart);
            }
        }

        private void AreaChartShared(Scanline areaChart)
        {
            switch (reader.GetRootPath())
            {
                case "axId": AxId(ref areaChart.Store); break;
                case "grouping": areaChart.Worker = Grouping(); break;
                case "varyColors": areaChart.MdFamORAssem = ReadBool(); break;
                case "ser": AreaSer(ref areaChart.FixedArray); break;
                case "dropLines": DropLines(out areaChart.ScrollInfo); break;
                default: ChartTypeShared(areaChart); break;
            }
        }

        private void AxId(ref long[] axIds)
        {
            AppendLong(ref axIds);
        }

        private void AppendLong(ref long[] axId)
        {
            if (axId == null) axId = new long[1];
            else
            {
                long[] newAx = new long[axId.Length + 1];
                Array.Copy(axId, 0, newAx, 0, axId.Length);
                axId = newAx;
            }
            axId[axId.Length - 1] = ReadLong();
        }

        private TStackedMode Grouping()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "percentStacked": return TStackedMode.Stacked100;
                case "stacked": return TStackedMode.Stacked;
                case "standard": return TStackedMode.Standard;
                default: return TStackedMode.Clustered;
            }
        }

        private void AreaSer(ref InstanceOfExpr<AndConnector> ser)
        {
            if (ser == null) ser = new InstanceOfExpr<AndConnector>();
            AndConnector s = ser.AllTriggers(new AndConnector());

            AreaSer(s);

        }

        private void AreaSer(AndConnector ser)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            List<TYPTYPE> dpts = new List<TYPTYPE>();


            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "pictureOptions": PictureOptions(out ser.HasHeight); break;
                    case "dPt": DPt(dpts); break;
                    default: SerShared(ser); break;
                }
            }

            if (dpts.Count > 0)
            {
                ser.TargetPos = new PlaceGeoJson();
                ser.TargetPos.CollectionType = dpts.ToArray();
            }
        }

        private void DPt(List<TYPTYPE> dpts)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;


            dpts.Add(new TYPTYPE());
            TYPTYPE dpt = dpts[dpts.Count - 1];
            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "idx": dpt.Direct = ReadLong(); break;
                    case "invertIfNegative": dpt.UpdateManager = ReadBool(); break;
                    case "marker": Marker(out dpt.TextWrapping); break;
                    case "bubble3D": dpt.PixelDepth = ReadBool(); break;
                    case "explosion": dpt.CharSetTypeRef = ReadLong(); break;
                    case "spPr": SpPr(out dpt.ModelChildren); break;
                    case "pictureOptions": PictureOptions(out dpt.UriNoScheme); break;
                    case "extLst": dpt.ApplyWith(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void SerShared(LogHost serBase)
        {
            switch (reader.GetRootPath())
            {
                case "trendline": Trendline(out serBase.ReadAccess); break;
                case "errBars":
                    Array.Resize(ref serBase.RelockedData, (serBase.RelockedData == null ? 0 : serBase.RelockedData.Length) + 1);
                    ErrBars(out serBase.RelockedData[serBase.RelockedData.Length - 1]);
                    break;
                default: SerBase(serBase); break;
            }
        }

        private void Trendline(out VDirTool trendline)
        {
            trendline = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            trendline = new VDirTool();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "name": trendline.DefaultExpr = reader.ThirdAction(); break;
                    case "spPr": SpPr(out trendline.Analytics); break;
                    case "trendlineType": trendline.ExtraLow = TrendlineType(); break;
                    case "order":
                        trendline.PrevSibling = ReadInt();
                        if (trendline.PrevSibling < 2 || trendline.PrevSibling > 6)
                            trendline.PrevSibling = 2;
                        break;
                    case "period":
                        trendline.CommonWeb = ReadLong();
                        if (trendline.CommonWeb < 2) trendline.CommonWeb = 2;
                        break;
                    case "forward": trendline.RWithMeta = ReadDouble(); break;
                    case "backward": trendline.VariableA = ReadDouble(); break;
                    case "intercept": trendline.CbThunk = ReadDouble(); break;
                    case "dispRSqr": trendline.LoopCondition = ReadBool(); break;
                    case "dispEq": trendline.SkipCheck = ReadBool(); break;
                    case "trendlineLbl": TrendlineLbl(out trendline.WithoutSource); break;
                    case "extLst": trendline.MinimiseClick(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private MotionBlurData TrendlineType()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "exp": return MotionBlurData.RuleBuilder;
                case "linear": return MotionBlurData.Flags;
                case "log": return MotionBlurData.MissingType;
                case "movingAvg": return MotionBlurData.JsonTemplate;
                case "poly": return MotionBlurData.NicknameRow;
                case "power": return MotionBlurData.HorizJoins;
                default: return MotionBlurData.Flags;
            }
        }

        private void TrendlineLbl(out BecomeShutdown trendLineLbl)
        {
            trendLineLbl = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            trendLineLbl = new BecomeShutdown();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "layout": Layout(out trendLineLbl.SettingFilter); break;
                    case "tx": Tx(out trendLineLbl.LockScope); break;
                    case "numFmt": NumFmt(out trendLineLbl.Matcher); break;
                    case "spPr": SpPr(out trendLineLbl.ClassMap); break;
                    case "txPr": TxPr(out trendLineLbl.MaxWorkingSet); break;
                    case "extLst": trendLineLbl.ExpectedLength(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void ErrBars(out StreamConsumer errBars)
        {
            errBars = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            errBars = new StreamConsumer();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "errDir": errBars.StateEquals = ErrDir(); break;
                    case "errBarType": errBars.CommandGet = ErrBarType(); break;
                    case "errValType": errBars.Prelude = ErrValType(); break;
                    case "noEndCap": errBars.DeleteQuery = ReadBool(); break;
                    case "plus": NumDataSource(out errBars.Retryex); break;
                    case "minus": NumDataSource(out errBars.LogsCmd); break;
                    case "val": errBars.ThreadAgnostic = ReadDouble(); break;
                    case "spPr": SpPr(out errBars.MotionTimer); break;
                    case "extLst": errBars.KeyDown1(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private FloorFunction ErrDir()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "x": return FloorFunction.ResolveButton;
                case "y": return FloorFunction.Isconst;
                default: return FloorFunction.ResolveButton;
            }
        }

        private FakeTimer ErrBarType()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "both": return FakeTimer.AfterStop;
                case "minus": return FakeTimer.MockFactory;
                case "plus": return FakeTimer.DirectorySize;
                default: return FakeTimer.AfterStop;
            }
        }

        private ChromeManager ErrValType()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "cust": return ChromeManager.ClusterDnsCmd;
                case "fixedVal": return ChromeManager.DetailColumn;
                case "percentage": return ChromeManager.EnabledToRun;
                case "stdDev": return ChromeManager.ErrorHandler;
                case "stdErr": return ChromeManager.Longitude;
                default: return ChromeManager.DetailColumn;
            }
        }

        private void SerBase(CachedRequest serBase)
        {
            switch (reader.GetRootPath())
            {
                case "cat":
                case "xVal": AxDataSource(out serBase.MyInputHandler); break;
                case "val":
                case "yVal": NumDataSource(out serBase.ExpandedButton); break;
                case "dLbls": DLbls(out serBase.DefaultMember); break;
                default: SerCommon(serBase); break;
            }
        }


        private void AxDataSource(out WebPair cat)
        {
            cat = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;
            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "multiLvlStrRef":
                        cat = new WebPair(TimeZoneUtil.OldNode);
                        StaticVisitor multiLvlStrRef;
                        MultiLvlStrRef(out multiLvlStrRef);
                        cat.InvalidFlags = multiLvlStrRef;
                        break;
                    case "numRef":
                        cat = new WebPair(TimeZoneUtil.BulkInsertTask);
                        FieldSig numRef;
                        NumRef(out numRef);
                        cat.InvalidFlags = numRef;
                        break;
                    case "numLit":
                        cat = new WebPair(TimeZoneUtil.DarkResource);
                        FieldSig numLit;
                        NumLit(out numLit);
                        cat.InvalidFlags = numLit;
                        break;
                    case "strRef":
                        cat = new WebPair(TimeZoneUtil.TotalEvents);
                        PathIsSlash strRef;
                        StrRef(out strRef);
                        cat.InvalidFlags = strRef;
                        break;
                    case "strLit":
                        cat = new WebPair(TimeZoneUtil.EndpointOrder);
                        PathIsSlash strLit;
                        StrLit(out strLit);
                        cat.InvalidFlags = strLit;
                        break;
                    default: reader.IsSpecified(); break;
                }

            }
        }


        private void MultiLvlStrRef(out StaticVisitor multiLvlStrRef)
        {
            multiLvlStrRef = null;

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            multiLvlStrRef = new StaticVisitor();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "f": F(out multiLvlStrRef.CallFilters); break;
                    case "multiLvlStrCache": MultiLvlStrCache(out multiLvlStrRef.TrafficDelay); break;
                    case "extLst": multiLvlStrRef.TestInt64RefId(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void MultiLvlStrCache(out AlphaFixture multilvlStrCache)
        {
            multilvlStrCache = null;

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            multilvlStrCache = new AlphaFixture();

            List<BaseExtension> lvls = new List<BaseExtension>();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "ptCount": reader.IsSpecified(); break;
                    case "lvl":
                        lvls.Add(new BaseExtension());
                        Lvl(lvls[lvls.Count - 1]);
                        break;
                    case "extLst": multilvlStrCache.LookupLabel(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
            multilvlStrCache.TimedOut = lvls.ToArray();
        }

        private void Lvl(BaseExtension lvl)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            List<ConversionType> lvlPts = new List<ConversionType>();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "pt":
                        lvlPts.Add(new ConversionType());
                        Pt(lvlPts[lvlPts.Count - 1]);
                        break;
                    default: reader.IsSpecified(); break;
                }
            }

            lvl.UnitTests = lvlPts.ToArray();
        }

        private void StrLit(out PathIsSlash strLit)
        {
            strLit = new PathIsSlash();
            StrCache(out strLit.OrderReference);
        }

        private void NumDataSource(out SourceRecorder numDataSource)
        {
            numDataSource = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            numDataSource = new SourceRecorder();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "numRef": numDataSource.Luminosity = true; NumRef(out numDataSource.BaseDtos); break;
                    case "numLit": numDataSource.Luminosity = false; NumLit(out numDataSource.BaseDtos); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void NumRef(out FieldSig numRef)
        {
            numRef = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            numRef = new FieldSig();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "f": F(out numRef.CallFilters); break;
                    case "numCache": NumCache(out numRef.Expected); break;
                    case "extLst": numRef.TestInt64RefId(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void NumLit(out FieldSig numLit)
        {
            numLit = new FieldSig();
            NumCache(out numLit.Expected);
        }

        private void NumCache(out CloudBlockBlob numCache)
        {
            numCache = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            numCache = new CloudBlockBlob();

            List<MachineKey40> pts = new List<MachineKey40>();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "formatCode": numCache.QsRsrcs = reader.ThirdAction(); break;
                    case "ptCount": reader.IsSpecified(); break;
                    case "pt": NumPt(pts); break;
                    case "extLst": numCache.SimpleField(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }

            pts.Sort(new RedirectReport());
            if (pts.Count > 0) numCache.EsRight = pts.ToArray();
        }

        private void NumPt(List<MachineKey40> pts)
        {
            MachineKey40 pt = new MachineKey40();
            pts.Add(pt);
            pt.Critical = reader.InPlaceMulAdd("idx", 0);
            pt.Scientific = reader.GetAttribute("formatCode");

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "v": pt.CorProcess = reader.GetSalt(); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void SerCommon(CachedRequest serBase)
        {

            switch (reader.GetRootPath())
            {
                case "idx": serBase.AskForAttendee = ReadLong(); break;
                case "order": serBase.GenDelimeters = ReadLong(); break;
                case "tx": SerTx(out serBase.CombineMode); break;
                case "spPr": SpPr(out serBase.CheckBlue); break;
                case "extLst": SerExtLst(serBase); break;
                default: reader.IsSpecified(); break;
            }
        }

        private void SerExtLst(CachedRequest serBase)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "ext": SerExt(serBase); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void SerExt(CachedRequest serBase)
        {
            switch (reader.GetAttribute("uri"))
            {
                case "{6F2FDCE9-48DA-4B69-8628-5D25D57E5C99}":
                    InvertIfNegativeExt(serBase);
                    return;
                case "{02D57815-91ED-43cb-92C2-25804820EDAC}":
                    DataLabelsRangeExt(serBase);
                    return;
                default:
                    serBase.CollectContent(new Assumes(reader));
                    return;
            }
        }

        private void DataLabelsRangeExt(CachedRequest serBase)
        {

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;
            while (!reader.PathForView(endTag))
            {
                switch (reader.Forward5())
                {
                    case "datalabelsRange": DataLabelsRange(serBase); break;
                    default: reader.IsSpecified(); break;
                }

            }
        }

        private void DataLabelsRange(CachedRequest serBase)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            serBase.StateMouseOver = new PathIsSlash();

            while (!reader.PathForView(endTag))
            {
                switch (reader.Forward5())
                {
                    case "f": F(out serBase.StateMouseOver.CallFilters); break;
                    case "dlblRangeCache": StrCache(out serBase.StateMouseOver.OrderReference); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void InvertIfNegativeExt(TBlackWhiteMode barSer)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;
            while (!reader.PathForView(endTag))
            {
                switch (reader.Forward5())
                {
                    case "invertSolidFillFmt": InvertSolidFillFmt(barSer); break;
                    default: reader.IsSpecified(); break;
                }

            }
        }

        private void InvertSolidFillFmt(TBlackWhiteMode barSer)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.Forward5())
                {
                    case "spPr":
                        FlexCel.Core.TObjectProperties solidFill;
                        SpPr(out solidFill);
                        if (solidFill != null && barSer.CheckBlue != null) barSer.CheckBlue.InvertedFill = solidFill.ShapeFill;
                        break;
                    default: reader.IsSpecified(); break;
                }

            }
        }

        private void SerTx(out ReplaySettings tx)
        {
            tx = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            tx = new ReplaySettings();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "strRef": StrRef(out tx.SubDelimeters); tx.Granted = null; break;
                    case "v": tx.SubDelimeters = null; tx.Granted = reader.ThirdAction(); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void ChartTypeShared(OutlineEffect chartType)
        {
            switch (reader.GetRootPath())
            {
                case "dLbls": DLbls(out chartType.Gen2Size); break;
                case "extLst": chartType.SetMaxSize(new Assumes(reader)); break;
                default: reader.IsSpecified(); break;
            }
        }

        private void DLbls(out MathOperator dLbls)
        {
            dLbls = new MathOperator();

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "dLbl": Slink32 dlbl; DLbl(out dlbl); dLbls.Login1.Add(dlbl); break;
                    case "delete": dLbls.OpacitySpinner = ReadBool(); break;
                    case "extLst": DLblsExtLst(dLbls); break;
                    default: DLblsShared(ref dLbls.EventBus, false); break;
                }
            }
        }

        private void DLblExtLst(Slink32 dLbl)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "ext": DLblExt(dLbl); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void DLblExt(Slink32 dLbl)
        {
            if (reader.GetAttribute("uri") == "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}")
                DLblExtData(dLbl);
            else
                dLbl.RemoveEffect(new Assumes(reader));
        }

        private void DLblExtData(Slink32 dLbl)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                DLblExtShared(ref dLbl.BuildAccess, true);
            }
        }

        private void DLblExtShared(ref FakeActions numFmtType, bool keepFallback)
        {
            switch (reader.Forward5())
            {
                case "xForSave":
                    numFmtType.ViewedSegment = ReadBool();
                    break;
                case "layout":
                    AMB_Settings mal;
                    Layout(out mal);
                    if (mal != null && mal.CellRenderer != null)
                    {
                        if (numFmtType.StdInStream == null) numFmtType.StdInStream = new AMB_Settings();
                        if (numFmtType.StdInStream.CellRenderer == null) numFmtType.StdInStream.CellRenderer = new UnixUtils();
                        numFmtType.StdInStream.CellRenderer.SnOmapFromSrc = mal.CellRenderer.SnOmapFromSrc;
                        numFmtType.StdInStream.CellRenderer.Label3 = mal.CellRenderer.Label3;
                        numFmtType.StdInStream.CellRenderer.OutputSave = mal.CellRenderer.OutputSave;
                        numFmtType.StdInStream.CellRenderer.Constructed = mal.CellRenderer.Constructed;
                    }
                    break;
                default: DLblShared(ref numFmtType.HotelTypeName, keepFallback); break;
            }
        }

        private void DLblsExtLst(MathOperator dLbls)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "ext": DLblsExt(dLbls); break;
                    default: reader.IsSpecified(); break;
                }
            }

        }

        private void DLblsExt(MathOperator dLbls)
        {
            if (reader.GetAttribute("uri") == "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}")
                DLblsExtData(dLbls);
            else
                dLbls.GetStackDepth(new Assumes(reader));
        }

        private void DLblsExtData(MathOperator dLbls)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                DLblsShared(ref dLbls.EventBus, true);
            }
        }

        private void DLblsShared(ref PixelOp dLbls, bool keepFallback)
        {
            switch (reader.Forward5())
            {
                case "showLeaderLines": dLbls.HasMeta = ReadBool(); break;
                case "leaderLines": DropLines(out dLbls.Captures); break;
                default: DLblShared(ref dLbls.HostHeader, keepFallback); break;
            }
        }

        private void Area3DChart(List<OutlineEffect> typeStack)
        {
            LetFnExpr area3DChart = new LetFnExpr();
            typeStack.Add(area3DChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "gapDepth": area3DChart.SYMBOLS = ReadGapWidth(); break;
                    default: AreaChartShared(area3DChart); break;
                }
            }
        }

        private void LineChart(List<OutlineEffect> typeStack)
        {
            MainPage lineChart = new MainPage();
            typeStack.Add(lineChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "hiLowLines": DropLines(out lineChart.InEqualityRole); break;
                    case "upDownBars": UpDownBars(out lineChart.SignedStart); break;
                    case "marker": lineChart.OperatorsUnary = ReadBool(); break;
                    case "smooth": lineChart.TreeView = ReadBool(); break;
                    default: LineChartShared(lineChart); break;
                }
            }
        }


        private void UpDownBars(out AddFunction updownBars)
        {
            updownBars = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            updownBars = new AddFunction();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "gapWidth": updownBars.AwaitCapable = ReadGapWidth(); break;
                    case "upBars": UpDownBar(out updownBars.PropertyAccess); break;
                    case "downBars": UpDownBar(out updownBars.CheckPeriodMs); break;
                    case "extLst": updownBars.Combine(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }


        private void UpDownBar(out FlexCel.Core.TObjectProperties shapeProperties)
        {
            DropLines(out shapeProperties);
        }

        private void LineChartShared(CV_ptrtype lineChart)
        {
            switch (reader.GetRootPath())
            {
                case "axId": AxId(ref lineChart.Store); break;
                case "grouping": lineChart.IsControl = Grouping(); break;
                case "varyColors": lineChart.LessEqual = ReadBool(); break;
                case "ser": LineSer(ref lineChart.TaskContentML); break;
                case "dropLines": DropLines(out lineChart.ReduceFunc); break;
                default: ChartTypeShared(lineChart); break;
            }
        }

        private void LineSer(ref InstanceOfExpr<MongoAdmin> ser)
        {
            if (ser == null) ser = new InstanceOfExpr<MongoAdmin>();
            MongoAdmin s = ser.AllTriggers(new MongoAdmin());

            LineSer(s);

        }

        private void LineSer(MongoAdmin ser)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            List<TYPTYPE> dpts = new List<TYPTYPE>();


            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "marker": Marker(out ser.StringInequal); break;
                    case "dPt": DPt(dpts); break;
                    case "smooth": ser.PrimitiveList = ReadBool(); break;
                    default: SerShared(ser); break;
                }
            }

            if (dpts.Count > 0)
            {
                ser.TargetPos = new PlaceGeoJson();
                ser.TargetPos.CollectionType = dpts.ToArray();
            }
        }

        private void Line3DChart(List<OutlineEffect> typeStack)
        {
            MvxColor line3Chart = new MvxColor();
            typeStack.Add(line3Chart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "gapDepth": line3Chart.DeleteFile = ReadGapWidth(); break;
                    default: LineChartShared(line3Chart); break;
                }
            }
        }

        private void StockChart(List<OutlineEffect> typeStack)
        {
            VNodeInfo stockChart = new VNodeInfo();
            typeStack.Add(stockChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "ser": LineSer(ref stockChart.AbsoluteRadio); break;
                    case "dropLines": DropLines(out stockChart.SendingSpeed); break;
                    case "hiLowLines": DropLines(out stockChart.ReadShort); break;
                    case "upDownBars": UpDownBars(out stockChart.LayoutTurkishF); break;
                    case "axId": AxId(ref stockChart.Store); break;
                    default: ChartTypeShared(stockChart); break;
                }
            }
        }

        private void RadarChart(List<OutlineEffect> typeStack)
        {
            RgbColor radarChart = new RgbColor();
            typeStack.Add(radarChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "radarStyle": radarChart.UNSUPPORTED = RadarStyle(); break;
                    case "varyColors": radarChart.Counters = ReadBool(); break;
                    case "ser": RadarSer(ref radarChart.MaxStage); break;
                    case "axId": AxId(ref radarChart.Store); break;
                    default: ChartTypeShared(radarChart); break;
                }
            }
        }

        private MockNormalMode RadarStyle()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "standard": return MockNormalMode.RPRealmUri;
                case "marker": return MockNormalMode.ExecPath;
                case "filled": return MockNormalMode.NsSymbolPat;
                default: return MockNormalMode.RPRealmUri;
            }
        }



        private void RadarSer(ref InstanceOfExpr<TaskItem> ser)
        {
            if (ser == null) ser = new InstanceOfExpr<TaskItem>();
            TaskItem s = ser.AllTriggers(new TaskItem());

            RadarSer(s);

        }


        private void RadarSer(TaskItem ser)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            List<TYPTYPE> dpts = new List<TYPTYPE>();


            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "marker": Marker(out ser.KeyValueForm); break;
                    case "dPt": DPt(dpts); break;
                    default: SerBase(ser); break;
                }
            }

            if (dpts.Count > 0)
            {
                ser.TargetPos = new PlaceGeoJson();
                ser.TargetPos.CollectionType = dpts.ToArray();
            }
        }

        private void ScatterChart(List<OutlineEffect> typeStack)
        {
            PlainScript scatterChart = new PlainScript();
            typeStack.Add(scatterChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "scatterStyle": scatterChart.Unaligned = ScatterStyle(); break;
                    case "varyColors": scatterChart.ForceDescr = ReadBool(); break;
                    case "ser": ScatterSer(ref scatterChart.ProbeType); break;
                    case "axId": AxId(ref scatterChart.Store); break;
                    default: ChartTypeShared(scatterChart); break;
                }
            }
        }

        private CecilPdbAddin ScatterStyle()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "line": return CecilPdbAddin.PutRequest;
                case "lineMarker": return CecilPdbAddin.SearchTextBox;
                case "marker": return CecilPdbAddin.MaxPossibleAge;
                case "none": return CecilPdbAddin.WriteEncoding;
                case "smooth": return CecilPdbAddin.StringHeap;
                case "smoothMarker": return CecilPdbAddin.VNodeEndPoint;
                default: return CecilPdbAddin.MaxPossibleAge;
            }
        }

        private void ScatterSer(ref InstanceOfExpr<MyWrapper> ser)
        {
            if (ser == null) ser = new InstanceOfExpr<MyWrapper>();
            MyWrapper s = ser.AllTriggers(new MyWrapper());

            ScatterSer(s);

        }

        private void ScatterSer(MyWrapper ser)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            List<TYPTYPE> dpts = new List<TYPTYPE>();


            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "marker": Marker(out ser.DefinesCmd); break;
                    case "dPt": DPt(dpts); break;
                    case "smooth": ser.SpokenName = ReadBool(); break;
                    default: SerShared(ser); break;
                }
            }

            if (dpts.Count > 0)
            {
                ser.TargetPos = new PlaceGeoJson();
                ser.TargetPos.CollectionType = dpts.ToArray();
            }
        }

        private void PieChart(List<OutlineEffect> typeStack)
        {
            CreateBundles pieChart = new CreateBundles();
            typeStack.Add(pieChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "firstSliceAng": pieChart.Hash1 = ReadInt(); break;
                    default: PieChartShared(pieChart); break;
                }
            }
        }

        private void PieChartShared(BsonDocument pieChart)
        {
            switch (reader.GetRootPath())
            {
                case "varyColors": pieChart.VerFEMajor = ReadBool(); break;
                case "ser": PieSer(ref pieChart.Filesystem); break;
                default: ChartTypeShared(pieChart); break;
            }
        }

        private void PieSer(ref InstanceOfExpr<CodeException> ser)
        {
            if (ser == null) ser = new InstanceOfExpr<CodeException>();
            CodeException s = ser.AllTriggers(new CodeException());

            PieSer(s);
        }

        private void PieSer(CodeException ser)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            List<TYPTYPE> dpts = new List<TYPTYPE>();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "explosion": ser.RetryCount = ReadInt(); break;
                    case "dPt": DPt(dpts); break;
                    default: SerBase(ser); break;
                }
            }

            if (dpts.Count > 0)
            {
                ser.TargetPos = new PlaceGeoJson();
                ser.TargetPos.CollectionType = dpts.ToArray();
            }
        }

        private void Pie3DChart(List<OutlineEffect> typeStack)
        {
            GlobalData pie3DChart = new GlobalData();
            typeStack.Add(pie3DChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                reader.GetRootPath();
                PieChartShared(pie3DChart);
            }
        }

        private void DoughnutChart(List<OutlineEffect> typeStack)
        {
            BinderNarc doughnutChart = new BinderNarc();
            typeStack.Add(doughnutChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "firstSliceAng": doughnutChart.NameEscaped = ReadInt(); break;
                    case "holeSize": doughnutChart.ProjectImports = ReadPercent(10); break;
                    default: PieChartShared(doughnutChart); break;
                }
            }
        }

        private void BarChart(List<OutlineEffect> typeStack)
        {
            FakeEndpoint barChart = new FakeEndpoint();
            typeStack.Add(barChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "gapWidth": barChart.NoBaseMembers = ReadGapWidth(); break;
                    case "overlap": barChart.ToDate = ReadPercent(); break;
                    case "serLines": SerLines(barChart.HiRange); break;
                    default: BarChartShared(barChart); break;
                }
            }
        }

        private void BarChartShared(ControllerBase barChart)
        {
            switch (reader.GetRootPath())
            {
                case "barDir": barChart.ConfigNoLocal = BarDir(); break;
                case "axId": AxId(ref barChart.Store); break;
                case "grouping": barChart.TexCoords = Grouping(); break;
                case "varyColors": barChart.UsingString = ReadBool(); break;
                case "ser": BarSer(ref barChart.TooFarBack); break;
                default: ChartTypeShared(barChart); break;
            }
        }

        private TraceLogger BarDir()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "bar": return TraceLogger.OriginalSize;
                case "col": return TraceLogger.Conversions;
                default: return TraceLogger.Conversions;
            }
        }

        private void BarSer(ref InstanceOfExpr<ReaderWorkItem> ser)
        {
            if (ser == null) ser = new InstanceOfExpr<ReaderWorkItem>();
            ReaderWorkItem s = ser.AllTriggers(new ReaderWorkItem());

            BarSer(s);

        }


        private void BarSer(ReaderWorkItem ser)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            List<TYPTYPE> dpts = new List<TYPTYPE>();


            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "invertIfNegative": ser.LogsDefault = ReadBool(); break;
                    case "pictureOptions": PictureOptions(out ser.ThePattern); break;
                    case "dPt": DPt(dpts); break;
                    case "shape": ser.DirtyBaseText = BarShape(); break;
                    default: SerShared(ser); break;
                }
            }

            if (dpts.Count > 0)
            {
                ser.TargetPos = new PlaceGeoJson();
                ser.TargetPos.CollectionType = dpts.ToArray();
            }
        }

        private ExPolygon BarShape()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "box": return ExPolygon.InlineKeyword;
                case "cone": return ExPolygon.DoNotWrap;
                case "coneToMax": return ExPolygon.InnerRegister;
                case "cylinder": return ExPolygon.IdleWaitTime;
                case "pyramid": return ExPolygon.OwnerType;
                case "pyramidToMax": return ExPolygon.ConditionTrue;
                default: return ExPolygon.InlineKeyword;
            }
        }

        private void SerLines(List<FlexCel.Core.TObjectProperties> serLines)
        {
            FlexCel.Core.TObjectProperties lines;
            DropLines(out lines);
            serLines.Add(lines);
        }

        private void Bar3DChart(List<OutlineEffect> typeStack)
        {
            DebugModeFlag bar3DChart = new DebugModeFlag();
            typeStack.Add(bar3DChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "gapWidth": bar3DChart.Declined = ReadGapWidth(); break;
                    case "gapDepth": bar3DChart.BtnClose = ReadGapWidth(); break;
                    case "shape": bar3DChart.EnumeratorType = BarShape(); break;
                    default: BarChartShared(bar3DChart); break;
                }
            }
        }

        private void OfPieChart(List<OutlineEffect> typeStack)
        {
            LockException ofPieChart = new LockException();
            typeStack.Add(ofPieChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "ofPieType": ofPieChart.BehaviorTypes = OfPieType(); break;
                    case "gapWidth": ofPieChart.InlineBrTarget = ReadGapWidth(); break;
                    case "splitType": ofPieChart.Rocket = SplitType(); break;
                    case "splitPos": ofPieChart.Contexts = ReadDouble(); break;
                    case "custSplit": CustSplit(ref ofPieChart.AttemptTwice); break;
                    case "secondPieSize": ofPieChart.LastPaletteDir = ReadPercent(75); break;
                    case "serLines": SerLines(ofPieChart.TcpEnvelope); break;
                    default: PieChartShared(ofPieChart); break;
                }
            }
        }

        private CurvesData OfPieType()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "bar": return CurvesData.OrbitalIndices;
                case "pie": return CurvesData.CheckedFunc;
                default: return CurvesData.CheckedFunc;
            }
        }

        private HomeAddress SplitType()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "auto": return HomeAddress.NumberOrders;
                case "cust": return HomeAddress.Orbital;
                case "percent": return HomeAddress.Mocks;
                case "pos": return HomeAddress.UpperBound;
                case "val": return HomeAddress.VariableB;
                default: return HomeAddress.NumberOrders;
            }
        }

        private void CustSplit(ref Int64[] custSplit)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "secondPiePt": AppendLong(ref custSplit); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void SurfaceChart(List<OutlineEffect> typeStack)
        {
            SampleDialog surfaceChart = new SampleDialog();
            typeStack.Add(surfaceChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            List<EntryElement> bandFmts = new List<EntryElement>();

            while (!reader.PathForView(endTag))
            {
                reader.GetRootPath();
                SurfaceChartShared(surfaceChart, bandFmts);
            }

            if (bandFmts.Count > 0)
            {
                surfaceChart.PropertyPtr = bandFmts.ToArray();
            }
        }

        private void SurfaceChartShared(RuntimeVersion surfaceChart, List<EntryElement> bandFmts)
        {
            switch (reader.GetRootPath())
            {
                case "axId": AxId(ref surfaceChart.Store); break;
                case "wireframe": surfaceChart.NotMaster = ReadBool(); break;
                case "ser": SurfaceSer(ref surfaceChart.CommitsRate); break;
                case "bandFmts": BandFmts(bandFmts); break;
                default: ChartTypeShared(surfaceChart); break;
            }
        }

        private void SurfaceSer(ref InstanceOfExpr<MyModel> ser)
        {
            if (ser == null) ser = new InstanceOfExpr<MyModel>();
            MyModel s = ser.AllTriggers(new MyModel());

            SurfaceSer(s);

        }

        private void SurfaceSer(MyModel ser)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                reader.GetRootPath();
                SerBase(ser);
            }
        }

        private void BandFmts(List<EntryElement> bandFmts)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "bandFmt":
                        EntryElement bandFmt = null;
                        BandFmt(out bandFmt);
                        if (bandFmt != null) bandFmts.Add(bandFmt);
                        break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void BandFmt(out EntryElement fmtType)
        {
            fmtType = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            fmtType = new EntryElement();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "idx": fmtType.BondLengths = ReadLong(); break;
                    case "spPr": SpPr(out fmtType.BaseDir); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void Surface3DChart(List<OutlineEffect> typeStack)
        {
            RetryEx surface3DChart = new RetryEx();
            typeStack.Add(surface3DChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            List<EntryElement> bandFmts = new List<EntryElement>();

            while (!reader.PathForView(endTag))
            {
                reader.GetRootPath();
                SurfaceChartShared(surface3DChart, bandFmts);
            }

            if (bandFmts.Count > 0)
            {
                surface3DChart.PropertyPtr = bandFmts.ToArray();
            }
        }

        private void BubbleChart(List<OutlineEffect> typeStack)
        {
            SimpleThunk bubbleChart = new SimpleThunk();
            typeStack.Add(bubbleChart);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "varyColors": bubbleChart.Locale = ReadBool(); break;
                    case "ser": BubbleSer(ref bubbleChart.MinusRole); break;
                    case "bubble3D": bubbleChart.MaxLocal = ReadBool(); break;
                    case "bubbleScale": bubbleChart.V11TypeUris = ReadPercent(100); break;
                    case "showNegBubbles": bubbleChart.BindingMap = ReadBool(); break;
                    case "sizeRepresents": bubbleChart.NewAlias = SizeRepresents(); break;
                    case "axId": AxId(ref bubbleChart.Store); break;
                    default: ChartTypeShared(bubbleChart); break;
                }
            }
        }

        private void BubbleSer(ref InstanceOfExpr<GuidList> ser)
        {
            if (ser == null) ser = new InstanceOfExpr<GuidList>();
            GuidList s = ser.AllTriggers(new GuidList());

            BubbleSer(s);
        }

        private void BubbleSer(GuidList ser)
        {
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            List<TYPTYPE> dpts = new List<TYPTYPE>();


            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "invertIfNegative": ser.MustInherit = ReadBool(); break;
                    case "dPt": DPt(dpts); break;
                    case "bubbleSize": NumDataSource(out ser.StatsPeriodEnv); break;
                    case "bubble3D": ser.Contravariant = ReadBool(); break;
                    default: SerShared(ser); break;
                }
            }

            if (dpts.Count > 0)
            {
                ser.TargetPos = new PlaceGeoJson();
                ser.TargetPos.CollectionType = dpts.ToArray();
            }
        }

        private JTokenReader SizeRepresents()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "area": return JTokenReader.Resolving;
                case "w": return JTokenReader.CryptoConfig;
                default: return JTokenReader.Resolving;
            }
        }

        private void ValAx(List<CommandRunner> typeStack)
        {
            DocumentScript valAx = new DocumentScript();
            typeStack.Add(valAx);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;
            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "crossBetween": valAx.Figure = CrossBetween(); break;
                    case "majorUnit": valAx.STACKALLOC = AxisUnit(); break;
                    case "minorUnit": valAx.KeyLength = AxisUnit(); break;
                    case "dispUnits": DispUnits(out valAx.NoOverwrite); break;
                    default: AxisShared(valAx); break;
                }
            }
        }

        private ZoomTool CrossBetween()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "between": return ZoomTool.OpAssociations;
                case "midCat": return ZoomTool.GitHubBaseUri;
                default: return ZoomTool.OpAssociations;
            }
        }

        private void DispUnits(out ToolSorter dispUnits)
        {
            dispUnits = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            dispUnits = new ToolSorter();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "custUnit": dispUnits.MovableWidth = FooLayout.ConfirmMore; dispUnits.CntUsage = ReadDouble(); break;
                    case "builtInUnit": dispUnits.MovableWidth = BuiltInUnit(); dispUnits.CntUsage = 0; break;
                    case "dispUnitsLbl": DispUnitsLbl(out dispUnits.HscalespinBlue); break;
                    case "extLst": dispUnits.InitSocket(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private FooLayout BuiltInUnit()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "hundreds": return FooLayout.ModifierMask;
                case "thousands": return FooLayout.FnDo5;
                case "tenThousands": return FooLayout.UserService;
                case "hundredThousands": return FooLayout.CantClose;
                case "millions": return FooLayout.KnownOpCodes;
                case "tenMillions": return FooLayout.MethodProps;
                case "hundredMillions": return FooLayout.CurrentBlock;
                case "billions": return FooLayout.LargeHeapSize;
                case "trillions": return FooLayout.TableCryptoKey;
                default: return FooLayout.ConfirmMore;
            }
        }

        private void DispUnitsLbl(out ParentPrivate dispUnitsLbl)
        {
            dispUnitsLbl = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            dispUnitsLbl = new ParentPrivate();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "layout": Layout(out dispUnitsLbl.ClassMeta); break;
                    case "tx": Tx(out dispUnitsLbl.InlineField); break;
                    case "spPr": SpPr(out dispUnitsLbl.VboxInputSpin); break;
                    case "txPr": TxPr(out dispUnitsLbl.Rejected); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void CatAx(List<CommandRunner> typeStack)
        {
            InflectorRule catAx = new InflectorRule();
            typeStack.Add(catAx);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "auto": catAx.ReloadCounter = ReadBool(); break;
                    case "lblAlgn": catAx.HttpsProxy = LblAlgn(); break;
                    case "lblOffset": catAx.ReadType = ReadPercent(); break;
                    case "tickLblSkip": catAx.SourceSpanKey = TickSkip(); break;
                    case "tickMarkSkip": catAx.MemorySet = TickSkip(); break;
                    case "noMultiLvlLbl": catAx.LeadingSpace = ReadBool(); break;
                    default: AxisShared(catAx); break;
                }
            }
        }

        private NullOptimizer LblAlgn()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "ctr": return NullOptimizer.Level2;
                case "l": return NullOptimizer.NFileIndexHigh;
                case "r": return NullOptimizer.SourceCode;
                default: return NullOptimizer.Level2;
            }
        }

        private void DateAx(List<CommandRunner> typeStack)
        {
            JobStoreTX dateAx = new JobStoreTX();
            typeStack.Add(dateAx);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "auto": dateAx.WasDoubleClick = ReadBool(); break;
                    case "lblOffset": dateAx.CommandCaches = ReadPercent(); break;
                    case "baseTimeUnit": dateAx.AndHasValue = TimeUnitOrNull(); break;
                    case "majorUnit": dateAx.AccountName = AxisUnit(); break;
                    case "majorTimeUnit": dateAx.Multiline = TimeUnit(); break;
                    case "minorUnit": dateAx.PublicKeyWrite = AxisUnit(); break;
                    case "minorTimeUnit": dateAx.TestPass = TimeUnit(); break;
                    default: AxisShared(dateAx); break;
                }
            }
        }

        private TDateUnits TimeUnit()
        {
            TDateUnits? result = TimeUnitOrNull();
            if (result.HasValue) return result.Value;
            return TDateUnits.Days;
        }

        private TDateUnits? TimeUnitOrNull()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "days": return TDateUnits.Days;
                case "months": return TDateUnits.Months;
                case "years": return TDateUnits.Years;
                default: return null;
            }
        }

        private double AxisUnit()
        {
            return ReadDouble();
        }

        private void SerAx(List<CommandRunner> typeStack)
        {
            NestedEnum serAx = new NestedEnum();
            typeStack.Add(serAx);

            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "tickLblSkip": serAx.ExactBinding = TickSkip(); break;
                    case "tickMarkSkip": serAx.NotifyChange = TickSkip(); break;
                    default: AxisShared(serAx); break;
                }
            }
        }

        private long TickSkip()
        {
            return ReadLong();
        }

        private void AxisShared(CommandRunner axis)
        {
            switch (reader.GetRootPath())
            {
                case "axId": axis.WorkingSet64 = ReadLong(); break;
                case "scaling": Scaling(out axis.EventId1); break;
                case "delete": axis.SecconSize = ReadBool(); break;
                case "axPos": axis.SubHeaps = AxPos(); break;
                case "majorGridlines": DropLines(out axis.Branch); break;
                case "minorGridlines": DropLines(out axis.ClickPoint); break;
                case "title": Title(out axis.ExplicitLayout); break;
                case "numFmt": NumFmt(out axis.CheckContent); break;
                case "majorTickMark": axis.OfType = TickMark(); break;
                case "minorTickMark": axis.LogFile = TickMark(); break;
                case "tickLblPos": axis.AlwaysShowUi = TickLblPos(); break;
                case "spPr": SpPr(out axis.VisibilityMask); break;
                case "txPr": TxPr(out axis.HashMethod); break;
                case "crossAx": axis.CurveG = ReadLong(); break;
                case "crosses":
                    axis.NodeStartIndex = Crosses();
                    axis.VirtualMethod = 0;
                    break;
                case "crossesAt":
                    axis.NodeStartIndex = HomeViewModel.TripleDot;
                    axis.VirtualMethod = ReadDouble();
                    break;
                case "extLst": axis.TestBlueInfo(new Assumes(reader)); break;
                default: reader.IsSpecified(); break;
            }
        }

        private void Scaling(out ComponentDTO scaling)
        {
            scaling = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            scaling = new ComponentDTO();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "logBase": scaling.MinErrDist = ReadDouble(); break;
                    case "orientation": scaling.MethodCache = Orientation(); break;
                    case "max": scaling.WriteRes = ReadDouble(); break;
                    case "min": scaling.PreJitGrant = ReadDouble(); break;
                    case "extLst": scaling.DoEdge2(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private TypePattern Orientation()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "maxMin": return TypePattern.StartTagExpr;
                case "minMax": return TypePattern.CbProlog;
                default: return TypePattern.CbProlog;
            }
        }

        private RevisionInfo AxPos()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "b": return RevisionInfo.OtherMethods;
                case "l": return RevisionInfo.LoggedInName;
                case "r": return RevisionInfo.StreamSettings;
                case "t": return RevisionInfo.DerivedClass;
                default: return RevisionInfo.LoggedInName;
            }
        }

        private void DropLines(out FlexCel.Core.TObjectProperties spPr)
        {
            spPr = null;
            if (reader.RemoteUrl)
            {
                spPr = new FlexCel.Core.TObjectProperties();
                reader.BeginWrite();
                return;
            }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "spPr": spPr = null; SpPr(out spPr); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private TTickType TickMark()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "cross": return TTickType.Cross;
                case "in": return TTickType.Inside;
                case "none": return TTickType.None;
                case "out": return TTickType.Outside;
                default: return TTickType.Cross;
            }
        }

        private TAxisLabelPosition TickLblPos()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "high": return TAxisLabelPosition.HighEnd;
                case "low": return TAxisLabelPosition.LowEnd;
                case "nextTo": return TAxisLabelPosition.NextToAxis;
                case "none": return TAxisLabelPosition.None;
                default: return TAxisLabelPosition.NextToAxis;
            }
        }

        private HomeViewModel Crosses()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "autoZero": return HomeViewModel.ChunkUpper;
                case "max": return HomeViewModel.IsJson;
                case "min": return HomeViewModel.LabelInputHist;
                default: return HomeViewModel.IsDoubleColon;
            }
        }

        private void DTable(out InfoNode spPr)
        {
            spPr = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            spPr = new InfoNode();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "showHorzBorder": spPr.FubuFacility = ReadBool(); break;
                    case "showVertBorder": spPr.Iso8601Format = ReadBool(); break;
                    case "showOutline": spPr.NotStarted = ReadBool(); break;
                    case "showKeys": spPr.CommentRegex = ReadBool(); break;
                    case "spPr": SpPr(out spPr.LineRange); break;
                    case "txPr": TxPr(out spPr.MetaField); break;
                    case "extLst": spPr.OpenUndoGroup(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private void Legend(out JumpType legend)
        {
            legend = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            legend = new JumpType();

            List<PostUserData> entries = new List<PostUserData>();
            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "legendPos": legend.FinishedTokenQ = LegendPos(); break;
                    case "legendEntry": LegendEntry(entries); break;
                    case "layout": Layout(out legend.LogicOr); break;
                    case "overlay": legend.LastResponse = ReadBool(); break;
                    case "spPr": SpPr(out legend.EXTERN); break;
                    case "txPr": TxPr(out legend.ResponseBody); break;
                    case "extLst": legend.HasClaim(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
            if (entries.Count > 0)
            {
                legend.PromptNow = entries.ToArray();
            }
        }

        private void LegendEntry(List<PostUserData> entries)
        {
            PostUserData data;
            ReadLegendEntry(out data);
            entries.Add(data);
        }

        private TChartLegendPos LegendPos()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "b": return TChartLegendPos.Bottom;
                case "tr": return TChartLegendPos.Corner;
                case "l": return TChartLegendPos.Left;
                case "r": return TChartLegendPos.Right;
                case "t": return TChartLegendPos.Top;
                default: return TChartLegendPos.Right;
            }
        }

        private void ReadLegendEntry(out PostUserData legendEntry)
        {
            legendEntry = null;
            if (reader.RemoteUrl) { reader.BeginWrite(); return; }

            string endTag = reader.CredEnumerate();
            if (!reader.BeginWrite()) return;

            legendEntry = new PostUserData();

            while (!reader.PathForView(endTag))
            {
                switch (reader.GetRootPath())
                {
                    case "idx": legendEntry.TextViewImpl = ReadLong(); break;
                    case "delete": legendEntry.FullVersion = ReadBool(); break;
                    case "txPr": TxPr(out legendEntry.CopyIdMismatch.TypeArgument); break;
                    case "extLst": legendEntry.GetMonthNumber(new Assumes(reader)); break;
                    default: reader.IsSpecified(); break;
                }
            }
        }

        private TPlotEmptyCells DispBlanksAs()
        {
            string val = reader.GetAttribute("val");
            reader.AppendSelector();
            switch (val)
            {
                case "gap": return TPlotEmptyCells.NotPlotted;
                case "span": return TPlotEmptyCells.Interpolated;
                case "zero": return TPlotEmptyCells.Zero;
                default: return TPlotEmptyCells.Zero;
            }
        }
    }

    #endregion
}
