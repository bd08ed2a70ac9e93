using System;
using System.Text;

#if (WPF)
using System.Windows.Media;
#if (MONOMAC)
using Color = MonoMac.AppKit.NSColor;
#elif (MONOTOUCH)
using UIKit;
using Color = UIKit.UIColor;
#elif (COCOA)
using Color = AppKit.NSColor;
#else //WPF
using System.Windows;
#endif //WPF
#elif (COMPACTFRAMEWORK)
using Color = System.Drawing.Color;
#else //COMPACTFRAMEWORK
using System.Drawing;
#endif //COMPACTFRAMEWORK

using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

#if (NETCOREAPP1_0)
using FlexCel.Compatibility;
#endif //NETCOREAPP1_0

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Reads records from a stream and parses them.
	/// </summary>
	internal sealed class ExplainPlan: THorizontalPageBreakList
	{
		private Encoding InsertionPoint;
		private GoodSource Fileid;
		private HintAttribute AttributeInfo;
		private TimeZoneUtil BottomHeight;
		internal FixtureData ShouldRecover;
		internal MvxColor SchedType;
		internal AtomController ErrorCount;
		private ExcelFile SourceProperty;
		private bool FIsAlias;
        private Dictionary<int, List<JsonArray>> RawContent = new Dictionary<int, List<JsonArray>>();

		internal ExplainPlan(FixtureData reader, TUnaryNumberFunction context, KeyUtil protection, ExcelFile xls, MvxColor Gridline, AtomController newSourcePath, VBLexer reportBuilder, TXlsBiffVersion maskManagedAssembliesAs, ModelObject3 missingType, WithMode embeddedMode, Encoding embeddedEncoding, RangeVariable embeddedHeaderEscaped)
			:base(protection, xls, reportBuilder, maskManagedAssembliesAs, context, missingType, embeddedMode, xls.ByNameLookup, embeddedHeaderEscaped)
		{
			this.ShouldRecover = reader;
			this.SchedType = Gridline;
			this.ErrorCount = newSourcePath;

            if (embeddedEncoding != null)
            {
                this.InsertionPoint = embeddedEncoding;
                FIsAlias = true;
            }
            else
            {
                this.InsertionPoint = TextSourceView.OnInlineSwitch(1252);
            }

			this.AttributeInfo = new HintAttribute();
			this.SourceProperty = xls;
			
			this.Fileid = new GoodSource(ModeImpl);
		}

		internal override void DeleteLayout()
		{
            ShouldRecover.SeekRandomly(Detailed.InXmlMode, Detailed.FriendlyDate);
		}

		internal override void WriteTableHeap(int col, RangeVariable pc)
		{
			long skip = pc.NewListName.TextWrapping[col].EmbedImages() ;
			ShouldRecover.AddReader(skip);
		}

		#region Properties
		/// <summary>
		/// Returns the Id of a record.
		/// </summary>
		public override PrimitiveType BrokerID
		{
			get {return PrimitiveType.Renderer;}
		}

		internal override bool PathInfo
		{
			get { return ShouldRecover.OpenRead(3);}
		}

		#endregion


		#region Properties
		/// <summary>
		/// Finalizes the last fragment and write it in the writer.
		/// </summary>
		internal override void SortAscending(RangeVariable sw)
		{
			for (int i = 0; i < AttributeInfo.Count; i++)
			{
				AttributeInfo[i].IgnoreMethods(sw.WindowTitle, sw.TimedOut);
			}
		}

        internal YieldStatement SelectTrigger()
        {

            YieldStatement start = null;
            YieldStatement cur = null;


            do
            {

                int opCode = Detailed.AccountKey;
                byte[] data = new byte[Detailed.SomeOtherValue];
                ShouldRecover.SeekRandomly(data, data.Length);

                if (CHECKED.ProcedureName != null && opCode != (int)PrimitiveType.Object && opCode != (int)PrimitiveType.ObjFtr)
                {
                    data = CHECKED.ProcedureName.ResolveMember(data, ShouldRecover.ShippingCode - data.Length, 0, data.Length, data.Length);
                }

                YieldStatement cont = new YieldStatement(opCode, data, null);

                if (start == null)
                {
                    start = cont;
                    cur = cont;
                }
                else
                {
                    cur.EmitDispose(cont);
                    cur = cont;
                }

                if (!PathInfo)
                {
                    ShouldRecover.SeekRandomly(Detailed.InXmlMode, Detailed.FriendlyDate);
                }
                else
                {
                    Detailed.AccountKey = (int)PrimitiveType.Eof;
                    Detailed.SomeOtherValue = 0;
                }
            } while (Detailed.AccountKey == (int)PrimitiveType.Continue ||
              Detailed.AccountKey == (int)PrimitiveType.ContinueFrt ||
              Detailed.AccountKey == (int)PrimitiveType.ContinueFrt11 ||
              Detailed.AccountKey == (int)PrimitiveType.ContinueFrt12 ||
              Detailed.AccountKey == (int)PrimitiveType.ContinueBigName ||
              Detailed.AccountKey == (int)PrimitiveType.HyperlinkTooltip); //Chart uses continue for hyperlink.

            return start;
        }

        internal override void ValidatePath(ConfirmOrder roFile, ref int targetSheet)
        {
            int opCode = Detailed.AccountKey;
            byte[] data = new byte[Detailed.SomeOtherValue];
            ShouldRecover.SeekRandomly(data, data.Length);

            if (CHECKED.ProcedureName != null && opCode != (int)PrimitiveType.Object && opCode != (int)PrimitiveType.ObjFtr)
            {
                data = CHECKED.ProcedureName.ResolveMember(data, ShouldRecover.ShippingCode - data.Length, 0, data.Length, data.Length);
            }

            if (opCode == (int)PrimitiveType.Eof)
            {
                roFile.LineString(new WarpData(opCode, data, null));
                targetSheet--;
            }
            else if (opCode == (int)PrimitiveType.Object)
            {
                roFile.LineString(SnToolTask.NumberBasic(data));
                targetSheet++;
            }

            if (!PathInfo)
            {
                ShouldRecover.SeekRandomly(Detailed.InXmlMode, Detailed.FriendlyDate);
            }
            else
            {
                Detailed.AccountKey = (int)PrimitiveType.Eof;
                Detailed.SomeOtherValue = 0;
            }
        }

        internal override Shortie TestFindType()
        {
            ReduceProduct.DoClose(XlsErr.ErrInternal);
            return null; //just keep compiler happy.
        }

        internal override SnToolTask OnInvertCase()
        {
            int opCode;
            byte[] data;
            YieldStatement cont;
            TicksPerUnit(null, out opCode, out data, out cont);

            SnToolTask obj = null;
            if (opCode == (int)PrimitiveType.Object)
            {
                obj = SnToolTask.NumberBasic(data);
                if (TraceLogWriter.OnPreRender(data, 0) == 0x600 && TraceLogWriter.OnPreRender(data, 2) == 5)
                {
                    if (!FIsAlias) InsertionPoint = null; //so later will try to detect unicode strings.
                }
            }

            Blogger.GetBody(opCode);

            return obj;
        }

        internal override BigInteger GetAncestors()
        {
            ReduceProduct.DoClose(XlsErr.ErrInternal);
            return null; //just keep compiler happy.
        }

        internal override void StoreValue(MONITORINFO v, bool realTime)
        {

            int opCode;
            byte[] data;
            YieldStatement cont;
            TicksPerUnit(v, out opCode, out data, out cont);

            switch (opCode)
            {
                case (int)PrimitiveType.Eof:
                    {
                        WarpData final = new WarpData(opCode, data, null);
                        if (realTime) Blogger.SplitName(final);
                        else Blogger.StartAttaching(final);
                    }
                    break;

                case (int)PrimitiveType.CodePage: //(CodePage)
                    AddMap(data);
                    break;

                case (int)PrimitiveType.Protect:
                    Blogger.AcceptVisitor();
                    break;

                case (int)PrimitiveType.Label:
                    Nonnegative(v, data);
                    Blogger.AsText(v, JsonToken.TimerElapsed(Metadata, IsInternalCall(data, 20, TranslateTake(data, 4)), NameElement));
                    break;

                case (int)PrimitiveType.RString:
                    Nonnegative(v, data);
                    Blogger.AsText(v, JsonToken.TestPushTwice(Metadata, IsInternalCall(data, 20, TranslateTake(data, 4)), NameElement));
                    break;
                case (int)PrimitiveType.Label16:
                    Blogger.MakeVariable(v, IsInternalCall(data, 8, TranslateTake(data, 4)));
                    break;

                case (int)PrimitiveType.Header:
                    if (this.CSharp >= 0)
                    {
                        List<JsonArray> lst;
                        int row = this.CSharp;
                        if (!RawContent.TryGetValue(row, out lst))
                        {
                            lst = new List<JsonArray>();
                            RawContent.Add(row, lst);
                        }
                        lst.Add(new JsonArray(data, InsertionPoint));
                    }
                    break;

                case (int)PrimitiveType.FrtWrapper:
                    Blogger.AssignNewAlias(new FormatterBase(TraceLogWriter.OrderBy(data, 0), TraceLogWriter.OnPreRender(data, 4), ResourceAsset.TestAddNull(false, data, 6, InsertionPoint)));
                    break;

                case (int)PrimitiveType.Blank:
                case (int)PrimitiveType.Blank8:
                    Blogger.ValidateCopier(FieldsBuilder.GetActionName(Metadata, opCode, IsInternalCall(data, 12, InsertionPoint), NameElement));
                    break;

                case (int)PrimitiveType.Mulblank:
                    Nonnegative(v, data);
                    Blogger.JoinScopes(v, NullIdChecker.RepeatPattern);
                    break;

                case (int)PrimitiveType.Uint16:
                    {
                        FlexCel.Core.UpdateHelper u = new FlexCel.Core.UpdateHelper(data);
                        Nonnegative(v, data);
                        Blogger.JoinScopes(v, u);
                        break;
                    }
                case (int)PrimitiveType.MulkDouble:
                    {
                        FlexCel.Core.FieldsWrapper d = new FlexCel.Core.FieldsWrapper(data);
                        Nonnegative(v, data);
                        Blogger.JoinScopes(v, d);
                        break;
                    }
                case (int)PrimitiveType.Formula:
                    Blogger.GetVariable(v, new NodeSeq(opCode, data, ModeImpl, cont));
                    break;
                case (int)PrimitiveType.Formula4:
                    Blogger.GetVariable(v, new TBoolConstToken(opCode, data, ModeImpl, cont));
                    break;
                case (int)PrimitiveType.Mulk:
                    {
                        FlexCel.Core.LinqTypeHelper m = new FlexCel.Core.LinqTypeHelper(data);
                        Nonnegative(v, data);
                        Blogger.JoinScopes(v, m);
                        break;
                    }
                case (int)PrimitiveType.ArrayFlt:
                    Blogger.EvenModTwoPow(v, new DebugFieldInfo(WaitAsync(true, data, 0, InsertionPoint)));
                    break;
                case (int)PrimitiveType.ArrayRef:
                    Blogger.ReadUInt8(new ReaderWorkItem(opCode, data, SchedType, ErrorCount, ModeImpl, InsertionPoint));
                    TPaneSelection.TestBlue(data, ref JobsByKey);
                    Initialised++;
                    break;
                case (int)PrimitiveType.PlvRawData:
                    {
                        Blogger.TryGetHistory(new LeafShort(data, cont));
                        break;
                    }
                case (int)PrimitiveType.Feat11:
                    Blogger.WithCookies(new TPaneSelection(data));
                    break;
                case (int)PrimitiveType.Bof:
                    Blogger.FindTypeMap(new MySource(opCode, data, InsertionPoint));
                    break;

                case (int)PrimitiveType.MMS:
                    if (InsertionPoint == null)
                    {
                        Blogger.GetInnermost(new FlexCel.Core.BulkUpdater(opCode, data));
                    }
                    else
                    {
                        Blogger.GetInnermost(new FlexCel.Core.BulkUpdater(WaitAsync(false, data, 2, InsertionPoint), TraceLogWriter.OnPreRender(data, 0), SourceProperty.RecoveryMode, SourceProperty.ActiveFileName));
                    }
                    break;

                case (int)PrimitiveType.Style:
                    if (realTime) Blogger.VisitLambda(new PropertySig(opCode, data, cont));
                    else Blogger.GenerateDigest(new PropertySig(opCode, data, cont));
                    break;

                case (int)PrimitiveType.HLink:
                    Blogger.EnableReadAll(new FlexCel.Core.LoggingLevel(opCode, data, ModeImpl, InsertionPoint));
                    break;

                case (int)PrimitiveType.CodeName:
                    Blogger.WriteCodedRID(new Connection(opCode, data, cont));
                    break;

				case (int)PrimitiveType.BigName:
                    Nonnegative(v, data);
                    Blogger.EnumTypeRefs(v, new ModuleRefProps(ResourceAsset.AnchorDeleted(true, data, 6, TranslateTake(data, 4)))); 
		             break;
                    
                    
                case (int)PrimitiveType.Number:
                    Nonnegative(v, data);
                    Blogger.IsBaseProperty(v, new FakeInputNode(TrySetIndex(data))); 
		            break;

                case (int)PrimitiveType.MergeCells:
                    Blogger.ResetTimer(v, new MessageHeader(data, ModeImpl));
                    break;

                case (int)PrimitiveType.Sclm:
                    Blogger.DisableLogging(GeoNear(opCode, data));
                    break;

                case (int)PrimitiveType.Codepage12:
                    Blogger.ActivateItem(TypedValue.OnOrderExpired(opCode, data));
		            break;

			   case (int)PrimitiveType.Continue:
					ReduceProduct.DoClose(XlsErr.ErrExcelInvalid);
					break;
               
				case (int)PrimitiveType.Prot4Rev:
					Blogger.HasHeader(ResourceAsset.AnchorDeleted(false, data, 0, InsertionPoint));
					break;

               case (int)PrimitiveType.Prot4RevPass:
					Blogger.ParsePrototype(ResourceAsset.AnchorDeleted(false, data, 0, InsertionPoint));
					break;

				case (int)PrimitiveType.Font:
					Blogger.MD5BigDataTest(data);
					break;

				case (int)PrimitiveType.Name:
					Blogger.InitCollection(data);
					break;

				case (int)PrimitiveType.WindowProtect:
					Blogger.SpecTestDivInt(data);
					break;

				case (int)PrimitiveType.Format:
					Blogger.Contains(data);
					break;

				case (int)PrimitiveType.ExternCount:
					Blogger.CreateScanner(data);
					break;

                case (int)PrimitiveType.ColInfo:
                    Blogger.LookAhead(new GenericContext(opCode, data, cont));
					break;

				case (int)PrimitiveType.Wndw1:
					Blogger.OnTextChanged(data);
					break;

				case (int)PrimitiveType.Backup:
					Blogger.GetRequestNull(data);
					break;

				case (int)PrimitiveType.Pane:
					Blogger.Sibling(data);
					break;

				case (int)PrimitiveType.CodePage2:
					Blogger.InMonthOnDay(data);
					break;

				case (int)PrimitiveType.Pls:
					Blogger.OutlineType(new StackAlloc(opCode, data, cont));
					break;

				case (int)PrimitiveType.DxF:
					DocInfo(data);
					break;

				case (int)PrimitiveType.TempName:
					Blogger.EditHsl(new IsExpression(opCode, data, cont));
					break;

				case (int)PrimitiveType.Sort:
					if (realTime) Blogger.ModifyWith(new UpdateResult(opCode, data, cont));
					else Blogger.EmitArrayStore(new UpdateResult(opCode, data, cont));
					break;

				case (int)PrimitiveType.Shuint16:
					Blogger.ApplyTransform(TestSetByName(data));
					break;

				case (int)PrimitiveType.Dx:
					Blogger.ToSubdomain(new XmlProcessor(opCode, data));
					break;

				case (int)PrimitiveType.Sxstring:
					Blogger.IsArrayImpl(new SingleVNode(opCode, data, cont));
					break;

				case (int)PrimitiveType.Sxtbl:
					Blogger.TranslateLast(new QueryBinder(opCode, data, cont));
					break;

				case (int)PrimitiveType.Pltte:
					Blogger.LoadNameStream(new FlexCel.Core.DockedPane(opCode, data, cont));
					break;

                case (int)PrimitiveType.DxFn12:
                    Blogger.DeleteIndex(data);
					break;

				case (int)PrimitiveType.ObjProtect:
					Blogger.SearchMulti(new FlexCel.Core.ScriptConsole(opCode, PushBack(data), cont));
					break;

                case (int)PrimitiveType.FilterMode:
                    Blogger.DetachEvents(new BigDecimal(opCode, PushBack(data), cont));
					break;

				case (int)PrimitiveType.BigNameUInt16:
					NullCheck(ref data);
					Blogger.AtomCount(new OrderStatus(opCode, data, ModeImpl, cont));
					break;

                case (int)PrimitiveType.HideObj:
                    Blogger.VisitChildren(data);
					break;

				case (int)PrimitiveType.Uses1904:
					Blogger.GetAdapter(data);
					break;

				case (int)PrimitiveType.RefreshAll:
					Blogger.CalculateJDate(new VisualLineText(opCode, data, cont));
					break;

				case (int)PrimitiveType.UseSelFs:
					Blogger.WarningDisable(data);
					break;

				case (int)PrimitiveType.WriteProt:
                    ReduceProduct.DoClose(XlsErr.ErrNotSupportedEncryption);
					break;

				case (int)PrimitiveType.Filepass:
                    if (realTime) Blogger.IsCharacter(new BinderKiller(opCode, data, cont));
                    else Blogger.IsDirty(new BinderKiller(opCode, data, cont));
					break;

				case (int)PrimitiveType.DefaultRowHeight:
					Blogger.IsKnownPath(new FlexCel.Core.MvxImage(opCode, data, cont));
					break;

				case (int)PrimitiveType.PlvViewLoc:
					Blogger.ReadTag(new FlexCel.Core.ArraySeq_short(opCode, data, cont));
					break;

				case (int)PrimitiveType.Frame:
                    Blogger.GetEventsImpl(new FlexCel.Core.MixinsFixture(opCode, data, cont));
					break;

				case (int)PrimitiveType.Obj:
					if (realTime) Blogger.AddBoundsToLML(new BaseClass(opCode, data, cont));
					else Blogger.OnErrorMessage(new BaseClass(opCode, data, cont));
					break;

				case (int)PrimitiveType.Addin:
                    Blogger.FieldTests(new FlexCel.Core.AppBarButton(opCode, data, cont));
					break;

                case (int)PrimitiveType.Scenman:
                    MemberMapBase rw = new MemberMapBase(opCode, new byte[112], null);
					rw.CategoryName = WaitAsync(false, data, 0, InsertionPoint);
					if (realTime) Blogger.BehaviorToEnd(rw);
					else Blogger.TraceTransfer(rw);
					break;

				case (int)PrimitiveType.Scenario:
                    Blogger.CheckMinSizes(new MinifyAssets(opCode, ResourceAsset.AnchorDeleted(false, data, 4, InsertionPoint), cont));
					break;

				case (int)PrimitiveType.Continue12: 
					Blogger.CreateTagCache(new FlexCel.Core.PartialInput(opCode, data, cont));
					break;

				case (int)PrimitiveType.ColInfo12:
					Blogger.GetRawPosition(new ImageService(opCode, data, cont));
					break;

				case (int)PrimitiveType.Sheetext:
					Blogger.ForwardChar4(data);
					break;

				case (int)PrimitiveType.CrErr:
					Blogger.BuildResultEx(data);
					break;

				case (int)PrimitiveType.SnExt:
					Blogger.RemoveUser(data);
					break;

				case (int)PrimitiveType.LList:
					Blogger.ParsePaths(data);
					break;

				case (int)PrimitiveType.Bitmap:
					Blogger.SetToolTip(data);
					break;

				case (int)PrimitiveType.HeaderFooter:
                    Blogger.HasErrors(new FlexCel.Core.ArraySeq_float(opCode, data, cont));
					break;

                case (int)PrimitiveType.SoundRef:
					Blogger.MapWithRemap3(data);
					break;

				case (int)PrimitiveType.Password:
					Blogger.SetContent(data);
					break;

				case (int)PrimitiveType.DCon:
					Blogger.ToArraySegment(data);
					break;

				case (int)PrimitiveType.ExcelXcbi:
					Blogger.ConstantName(data);
					break;

				case (int)PrimitiveType.CfRule:
					Blogger.GetRegisters(data);
					break;

				case (int)PrimitiveType.Expstrminobj:
					Blogger.MakeResult(data);
					break;

				case (int)PrimitiveType.Eg1:
					Blogger.ReadFieldType(data);
					break;

				case (int)PrimitiveType.TxO:
				{
					TimeZoneUtil obj = new TimeZoneUtil(data, SourceProperty, cont);
                    if (obj.TestListOfT() == TObjectType.Picture)
					{
						BottomHeight = obj;
					}
					Blogger.PopulateStream(obj);
					break;
				}

				case (int)PrimitiveType.ImData:
					Blogger.BuildResult(new DatabaseTarget(data, BottomHeight, cont));
					BottomHeight = null;
					break;

				case (int)PrimitiveType.Continue11:
					Blogger.ToTuplePairs(data);
					break;
			}

			Blogger.GetBody(opCode);
		}

		internal override BigInteger IsSize(MONITORINFO AddDoc)
		{
			int opCode;
			byte[] data;
			YieldStatement cont;
			TicksPerUnit(AddDoc, out opCode, out data, out cont);
			Blogger.GetBody(opCode);
			return null; //just keep compiler happy.
		}

        private void TicksPerUnit(MONITORINFO v, out int opCode, out byte[] data, out YieldStatement cont)
        {
            opCode = Detailed.AccountKey;
            data = new byte[Detailed.SomeOtherValue];
            ShouldRecover.SeekRandomly(data, data.Length);
            cont = null;

            if (CHECKED.ProcedureName != null && opCode != (int)PrimitiveType.Object && opCode != (int)PrimitiveType.ObjFtr)
            {
                data = CHECKED.ProcedureName.ResolveMember(data, ShouldRecover.ShippingCode - data.Length, 0, data.Length, data.Length);
            }

            if (v != null)
            {
                if (data.Length > 2)
                {
                    v.NotSpecified = BitConverter.ToUInt16(data, 0);
                }
                else
                {
                    v.NotSpecified = 0;
                }
                v.OffColumnEnd = 0;
                v.CharSetMask = 0;
            }

            if (!PathInfo)
            {
                ShouldRecover.SeekRandomly(Detailed.InXmlMode, Detailed.FriendlyDate);
                switch (Detailed.AccountKey)
                {
                    case (int)PrimitiveType.Continue:
                    case (int)PrimitiveType.ContinueBigName:
                    case (int)PrimitiveType.ContinueFrt:
                    case (int)PrimitiveType.ContinueFrt11:
                    case (int)PrimitiveType.ContinueFrt12:
                    case (int)PrimitiveType.HyperlinkTooltip:
                        cont = SelectTrigger();
                        break;

                }
            }
            else
            {
                Detailed.AccountKey = (int)PrimitiveType.Eof;
                Detailed.SomeOtherValue = 0;
            }

            if (opCode != (int)PrimitiveType.ImData)
            {
                BottomHeight = null;
            }
        }

		internal override void TestToArray()
		{
			base.TestToArray ();
            int sheet = SourceProperty.ActiveSheet;
            foreach (int s in RawContent.Keys)
            {
                List<JsonArray> lst;
                if (RawContent.TryGetValue(s, out lst))
                {
                    SourceProperty.ActiveSheet = s + 1;
                    foreach (JsonArray cp in lst)
                    {
                        TCommentProperties cpp = TCommentProperties.CreateStandard(cp.MdFamANDAssem, cp.PromptTags, SourceProperty);
                        cpp.Anchor = SourceProperty.AutofitComment((TRichString)cp.MapDefined, 1.6, false, 1.2, 0, cpp.Anchor);
                        SourceProperty.SetComment(cp.MdFamANDAssem, cp.PromptTags, cp.MapDefined, "", cpp);
                    }
                }
            }
            RawContent.Clear();
            if (SourceProperty.ActiveSheet != sheet) SourceProperty.ActiveSheet = sheet;
		}

		#endregion

		#region Private Helper Methods

        private void NullCheck(ref byte[] data)
        {
            TraceLogWriter.WithinPolygon(data, 8, TraceLogWriter.OnPreRender(data, 8) | 0x02);
        }

		private void Nonnegative(MONITORINFO mulblank, byte[] data)
		{
			if (mulblank == null) return;
            mulblank.OffColumnEnd = TraceLogWriter.OnPreRender(data, 2);
            mulblank.CharSetMask = TraceLogWriter.OnPreRender(data, 4);

            if (ModeImpl != null)
            {
                mulblank.CharSetMask = ModeImpl.WriteAcl(mulblank.CharSetMask);
            }
		}


		private void DocInfo(byte[] data)
		{			
			//unimportant record.
		}

        private OrderDtoString GeoNear(int opCode, byte[] data)
        {
            int cf = TraceLogWriter.OnPreRender(data, 0);
            string tr = null;
            if (data[2] != 0) tr = Convert.ToString((char)data[2], CultureInfo.InvariantCulture);
            int offset = 0;
            string min = null;
            if (data[3] > 0)
            {
                min = ResourceAsset.GetExtension(false, data, 14, data[3], InsertionPoint);
            }
            offset += data[3];
            AllQualifier max;
            if (14 + offset >= data.Length)
            {
                max = new AllQualifier(null);
            }
            else
            {
                bool vuint16;
                bool ustr;
                int lenc;
                byte[] indclenc = ScrollUp(data, 14 + offset, TraceLogWriter.OnPreRender(data, 4), out lenc, InsertionPoint);
                max = FieldExpr.TransformToCss(Metadata, -1, -1, indclenc, 14 + offset, lenc, true, NameElement, out vuint16, out ustr);
                offset += TraceLogWriter.OnPreRender(data, 4);

            }

            int rowLevelStyleIdx = TraceLogWriter.OnPreRender(data, (int)8) - 1;
            string lft = null;
            if (14 + offset < data.Length && data[10] > 0)
            {
                lft = ResourceAsset.GetExtension(false, data, 14 + offset, data[10], InsertionPoint);
                offset += data[10];
            }

            string rgt = null;
            if (14 + offset < data.Length && data[11] > 0)
            {
                rgt = ResourceAsset.GetExtension(false, data, 14 + offset, data[11], InsertionPoint);
                offset += data[11];
            }

            string top = null;
            if (14 + offset < data.Length && data[12] > 0)
            {
                top = ResourceAsset.GetExtension(false, data, 14 + offset, data[12], InsertionPoint);
                offset += data[12];
            }

            string btm = null;
            if (14 + offset < data.Length && data[13] > 0)
            {
                btm = ResourceAsset.GetExtension(false, data, 14 + offset, data[13], InsertionPoint);
                offset += data[13];
            }

            return new OrderDtoString(opCode, max, cf, min, tr, rowLevelStyleIdx, lft, rgt, top, btm, null);
        }


        private SystemAccount TestSetByName(byte[] data)
        {
            SystemAccount shuint16 = new SystemAccount(false);

            shuint16.Capabilities = TraceLogWriter.OnPreRender(data, 0);
            shuint16.McNamespace = TraceLogWriter.OnPreRender(data, 2);
            shuint16.BlockElement = TraceLogWriter.OnPreRender(data, 4);

            return shuint16;
        }

		private byte[] IsInternalCall(byte[] data, int offset, Encoding enc)
		{
			int lenc;
			byte[] indclenc = ScrollUp(data, offset + 2, TraceLogWriter.OnPreRender(data, offset), out lenc, enc);
			TraceLogWriter.WithinPolygon(indclenc, offset, lenc);
			return indclenc;
		}


		private byte[] ScrollUp(byte[] data, int offsetData, int offsetText, out int acell, Encoding enc)
		{
			SByteConstant ro = new SByteConstant();

			ro.RunAnimateShow(data, offsetData, offsetData + offsetText, AttributeInfo, null, MongoIdentity.IsPressed, enc, 5, false);

			int lenNewBuf = ro.ExpectedUser;

			byte[] dop = new byte[offsetData + lenNewBuf];
			Array.Copy(data, 0, dop, 0, offsetData);

			ro.GetKeyMapping(dop, offsetData);
			acell = dop.Length  - offsetData - ro.HasLoadError;
			return dop;
		}

		private Encoding TranslateTake(byte[] data, int pos)
		{
			if (data == null || data.Length < pos + 2) return InsertionPoint; //really short record (rstring)

			byte obs = this.Fileid.CreateThunk(this.SourceProperty, TraceLogWriter.OnPreRender(data, pos));
			
			Encoding enc;
			if (this.Fileid.Test1x1x2(obs, out enc)) return enc;

			enc = WritePages(obs);

			this.Fileid.IsPrivate(obs, enc);

			return enc;
		}

		private Encoding WritePages(byte ErrCode)
		{
			switch (ErrCode)
			{
				case 0:
					return InsertionPoint;
				case 128:
					return TextSourceView.OnInlineSwitch(932);
				case 129:
					return TextSourceView.OnInlineSwitch(949);
				case 134:
					return TextSourceView.OnInlineSwitch(936);
				case 136:
					return TextSourceView.OnInlineSwitch(950);
				case 161:
					return TextSourceView.OnInlineSwitch(1253);
				case 162:
					return TextSourceView.OnInlineSwitch(1254);
				case 177:
					return TextSourceView.OnInlineSwitch(1255);
				case 178:
					return TextSourceView.OnInlineSwitch(1256);
				case 186:
					return TextSourceView.OnInlineSwitch(1257);
				case 204:
					return TextSourceView.OnInlineSwitch(1251);
				case 238:
					return TextSourceView.OnInlineSwitch(1250);
			}
			return InsertionPoint;
		}

		private byte[] TrySetIndex(byte[] data)
		{
			string strValue = ResourceAsset.TestAddNull(true, data, 6, TranslateTake(data, 4));
			SpecBaseBase fc = new SpecBaseBase(DefaultMaker.DerivedClass, strValue, null, false);
			int mulblankSize = TraceLogWriter.OnPreRender(data, (int)6);
			int cRun = data[8 + mulblankSize];

			int wrsstLen = fc.ResolveView();

			byte[] cbuf = new byte[6 + wrsstLen + 2 + 4 * cRun];

			Array.Copy(data, 0, cbuf, 0, 6);
			fc.SetNewTime(cbuf, 6);

			TraceLogWriter.WithinPolygon(cbuf, 6 + wrsstLen, cRun);

			for (int i = 0; i < cRun; i++)
			{
				TraceLogWriter.WithinPolygon(cbuf, 6 + wrsstLen + 2 + i * 4, data[8 + mulblankSize + 1 + i * 2]);
				TraceLogWriter.WithinPolygon(cbuf, 6 + wrsstLen + 2 + i * 4 + 2, data[8 + mulblankSize + 1 + i * 2 + 1]);
			}

			return cbuf;
		}

        private byte[] PushBack(byte[] data)
        {
            int cFmt = ((int)(data.Length - 2) / 2);
            byte[] cbuf = new byte[2 + 6 * cFmt];

            TraceLogWriter.WithinPolygon(cbuf, 0, cFmt);
            for (int i = 0; i < cFmt; i++)
            {
                TraceLogWriter.WithinPolygon(cbuf, 2 + i * 6, TraceLogWriter.OnPreRender(data, 2 + i * 2));
                TraceLogWriter.WithinPolygon(cbuf, 6 + i * 6, 0xff);
            }
            return cbuf;
        }

        private string WaitAsync(bool check4, byte[] wch, int index, Encoding enc)
		{
			return ResourceAsset.TestAddNull(check4, wch, index, enc);
		}

		private void AddMap(byte[] rgb)
		{
			if (FIsAlias) return;

            int cp = TraceLogWriter.OnPreRender(rgb, 0);

			if (cp == 1200) //Verifies 1200 since ASCII files may be have been saved in 1200...
			{
				InsertionPoint = Encoding.Unicode;
				return;
			}

			InsertionPoint = TextSourceView.OnInlineSwitch(cp);
		}

		#endregion
	}
}
