using System;
using FlexCel.Core;
using System.Text;
#if (WPF)
using Color = System.Windows.Media.Color;
#else
using Color = System.Drawing.Color;
#endif
namespace FlexCel.XlsAdapter
{
	internal sealed class ResponseStatus: FlexCel.Core.VenueResponse
	{
		[Borrower]
		private readonly CircleBrush TimesAssign;
		[Borrower]
		private readonly QuitValue GlobalIgnore;
		[Borrower]
		private readonly NotInQualifier JsClustered;

		internal ResponseStatus(CircleBrush TimeHours, CSharp718 CreatedOn, CookieState Sparkplugs, IFlexCelFontList DefaultClosed, QuitValue MobileUrl, NotInQualifier NamespaceCount, GROUP_AFFINITY IoTHubDeviceId, TXlsBiffVersion DBUserName, DateAuto RequestCountry, ForeignKey CapturedScopes, TextMap IsAddOn, IsNotPartial SignUpLinkText):
			base(Sparkplugs, DefaultClosed, IoTHubDeviceId, DBUserName, CreatedOn, RequestCountry, CapturedScopes, IsAddOn, SignUpLinkText)
		{
			TimesAssign = TimeHours;
			GlobalIgnore = MobileUrl;
			JsClustered = NamespaceCount;
		}

		internal override void FindDraftOrder()
		{
			TimesAssign.ToAction(EmptySelection.ProgressSpeed, EmptySelection.OperationType);
		}

		public override ExitDelegate IsOptional { get { return ExitDelegate.DeftypeSym; } }

		internal override void SetMargins(int Cusine, IsNotPartial ShowEventIndex)
		{
			long position = ShowEventIndex.MethodGroup.IsSprite[Cusine].TryGetHeader();
			TimesAssign.FindKey(position);
		}

		internal override bool AfterRequest { get { return TimesAssign.AlterRoute(3); } }

		internal OptionValue Licensing()
		{
			OptionValue Immud = null;
			OptionValue tsId = null;


			do
			{
				int bt16Right = EmptySelection.Combine;
				byte[] BT16Undef = new byte[EmptySelection.OnFirstWrite];
				TimesAssign.ToAction(BT16Undef, BT16Undef.Length);

				if (UnknownOption.Minimized != null && bt16Right != (int)TBiffRecord.BoundSheet && bt16Right != (int)TBiffRecord.RK)
				{
					BT16Undef = UnknownOption.Minimized.PrintModifiers(BT16Undef, TimesAssign.SampleSize - BT16Undef.Length, 0, BT16Undef.Length, BT16Undef.Length);
				}

				OptionValue Bt16 = new OptionValue(bt16Right, BT16Undef, null);

				if (Immud == null)
				{
					Immud = Bt16;
				}
				else
				{
					tsId.MergeTo(Bt16);
				}
				tsId = Bt16;

				if (!AfterRequest)
				{
					TimesAssign.ToAction(EmptySelection.ProgressSpeed, EmptySelection.OperationType);
				}
				else
				{
					EmptySelection.Combine = (int)TBiffRecord.UNKNOWN;
					EmptySelection.OnFirstWrite = 0;
				}

			}
			while (EmptySelection.Combine == (int)TBiffRecord.Continue_Msg || EmptySelection.Combine == (int)TBiffRecord.Obj || EmptySelection.Combine == (int)TBiffRecord.TxO || EmptySelection.Combine == (int)TBiffRecord.ContinueBig || EmptySelection.Combine == (int)TBiffRecord.MSODRAWING || EmptySelection.Combine == (int)TBiffRecord.Blank);

			return Immud;
		}

		internal override void SetPadding()
		{
			TimesAssign.FindKey(TimesAssign.SampleSize + EmptySelection.OnFirstWrite);
		}

		internal override void SetupContent(LeafBitfield SummaryEvents, ref int Caching)
		{
			int bt16Right = EmptySelection.Combine;
			byte[] BT16Undef = new byte[EmptySelection.OnFirstWrite];
			TimesAssign.ToAction(BT16Undef, BT16Undef.Length);

			if (UnknownOption.Minimized != null && bt16Right != (int)TBiffRecord.BoundSheet && bt16Right != (int)TBiffRecord.RK)
			{
				BT16Undef = UnknownOption.Minimized.PrintModifiers(BT16Undef, TimesAssign.SampleSize - BT16Undef.Length, 0, BT16Undef.Length, BT16Undef.Length);
			}

			if (bt16Right == (int)TBiffRecord.UNKNOWN)
			{
				SummaryEvents.TestMapByte(new AzureAdOptions(bt16Right, BT16Undef, (OptionValue)null));
				Caching--;
			}
			else if (bt16Right == (int)TBiffRecord.BoundSheet)
			{
				SummaryEvents.TestMapByte(new HostLogger(bt16Right, BT16Undef, null));
				Caching++;
			}
			else
			{
				SummaryEvents.TestMapByte(new ComboBoxWidget(bt16Right, BT16Undef, null));
			}

			if (!AfterRequest)
			{
				TimesAssign.ToAction(EmptySelection.ProgressSpeed, EmptySelection.OperationType);
			}
			else
			{
				EmptySelection.Combine = (int)TBiffRecord.UNKNOWN;
				EmptySelection.OnFirstWrite = 0;
			}
		}

		internal override void ClearCache(ConditionType CurrentChunk, bool AddressExample)
		{
			int bt16Right;
			byte[] BT16Undef;
			OptionValue Bt16;

			CreateMarker(CurrentChunk, out bt16Right, out BT16Undef, out Bt16);

			switch (bt16Right)
			{
				case (int)TBiffRecord.UNKNOWN:
					AzureAdOptions ArrayPrg = new AzureAdOptions(bt16Right, BT16Undef, Bt16);
					if (AddressExample)
					{
						HourOfDay0.WordBoundary3(ArrayPrg);
					}
					else
					{
						HourOfDay0.Comeback(ArrayPrg);
					}
					break;

				case (int)TBiffRecord.EndObj:
					HourOfDay0.EmitWriteField();
					break;

				case (int)TBiffRecord.Boolerr:
					ToTitleCase(CurrentChunk, BT16Undef);
					HourOfDay0.HasReaders(CurrentChunk, TextEngine.GetFolderValue(NumWritesBits, BT16Undef, ReceivedTotal));
					break;

				case (int)TBiffRecord.FormulaValue:
					ToTitleCase(CurrentChunk, BT16Undef);
					HourOfDay0.HasReaders(CurrentChunk, TextEngine.CompareType(NumWritesBits, BT16Undef, ReceivedTotal));
					break;

				case (int)TBiffRecord.Note:
					HourOfDay0.TestAddSet(CurrentChunk, BT16Undef);
					break;

				case (int)TBiffRecord.OfficeDrawing:
					HourOfDay0.GetScheduler(new BindResult(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.MsoDrawingGroup:
					HourOfDay0.RedrawAll(new FlexCel.Core.SQLiteDelegate(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.BoundSheet8:
					if (AddressExample)
					{
						HourOfDay0.ReadFlyweight(new MouseHover(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.FileHandler(new StagedTask(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.EScenMan33:
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					break;

				case (int)TBiffRecord.PageItem:
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					break;

				case (int)TBiffRecord.Window1:
					CurrentChunk.AllUpper = FlexCel.Core.LittleEndian.GetUInt16(BT16Undef, sizeof(UInt16));
					HourOfDay0.Extract(CurrentChunk, new FilterInput(BT16Undef));
					break;

				case (int)TBiffRecord.Backup:
					HourOfDay0.DeclareLocal(new IntPoint(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.UsesELFs:
					HourOfDay0.MiLightPurple(new TaggerUtil(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Index34:
					HourOfDay0.LoadVimRc2(new TypeIcon(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.ObjProtect:
					if (AddressExample)
					{
						HourOfDay0.SetChecksum(new OpenInput(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.LogFormat(new OpenInput(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.Dv:
					HourOfDay0.AssociateDH(new WritePrepares(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Protected:
					HourOfDay0.DerefWraps(new OidExtensions(bt16Right, BT16Undef));
					break;

				case (int)TBiffRecord.RString:
				case (int)TBiffRecord.String:
					HourOfDay0.Expire(RequestStream.HandleKey(NumWritesBits, bt16Right, BT16Undef, ReceivedTotal));
					break;

				case (int)TBiffRecord.Drawing:
					ToTitleCase(CurrentChunk, BT16Undef);
					HourOfDay0.WriteImage(CurrentChunk, RouteAttribute.ModuleName);
					break;

				case (int)TBiffRecord.Drawing8:
					ToTitleCase(CurrentChunk, BT16Undef);
					HourOfDay0.WriteImage(CurrentChunk, new SparkleKeys(BT16Undef));
					break;

				case (int)TBiffRecord.Drawing12:
					ToTitleCase(CurrentChunk, BT16Undef);
					HourOfDay0.WriteImage(CurrentChunk, new MongoCursor(BT16Undef));
					break;

				case (int)TBiffRecord.NumberValue:
					HourOfDay0.TryHandleCut(CurrentChunk, new ReadOperation(bt16Right, BT16Undef, CurIndent, Bt16));
					break;

				case (int)TBiffRecord.FormatValue:
					HourOfDay0.TryHandleCut(CurrentChunk, new MvxVisibility(bt16Right, BT16Undef, CurIndent, Bt16));
					break;

				case (int)TBiffRecord.FormatValue12:
					ToTitleCase(CurrentChunk, BT16Undef);
					HourOfDay0.WriteImage(CurrentChunk, new ObjectCreator(BT16Undef));
					break;

				case (int)TBiffRecord.Rk:
					HourOfDay0.ToGuid(CurrentChunk, new GeneralItemDto(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.RK:
					HourOfDay0.ToValue(new FileTarget(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.LabelValue:
					HourOfDay0.BuildMap(new FlexCel.Core.CV_prmode(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.BoolErr:
					HourOfDay0.PutPageImpl(new EnumSpec(bt16Right, BT16Undef, GlobalIgnore, JsClustered, CurIndent));
					ETagRequest.ShortAndInt(BT16Undef, ref RemovedRe);
					StatusUtil++;
					break;

				case (int)TBiffRecord.Index12_1906:
					HourOfDay0.StylesheetData(new OptionInfo(BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.IFmtRecord:
					HourOfDay0.WriteRaw(new ETagRequest(BT16Undef));
					break;

				case (int)TBiffRecord.ODraw:
					HourOfDay0.GetReference(TypeInfoSpecs.RemoveChunks(BT16Undef, Bt16, ArgbFixture.DecodeOnceOnly));
					break;

				case (int)TBiffRecord.FORMULA:
					HourOfDay0.OpenMethod(new OsFlavor(bt16Right, BT16Undef));
					break;

				case (int)TBiffRecord.NAME:
					HourOfDay0.WriteReference(new ValueResolver(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.ExternName:
					HourOfDay0.FindElement(new FieldBase(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.CRN:
					HourOfDay0.TrueAndFalse(new ModuleReader(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.MulRk:
					HourOfDay0.CtorFull(new CommandBuilder(bt16Right, BT16Undef, (Encoding)null));
					break;

				case (int)TBiffRecord.Protect:
					HourOfDay0.TestTwoSymbols(new DataBuffer(bt16Right, BT16Undef));
					break;

				case (int)TBiffRecord.Row:
					if (AddressExample)
					{
						HourOfDay0.DivMod(new JobKey(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.UpdateState(new JobKey(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.Lrng:
					if (AddressExample)
					{
						HourOfDay0.PutTimeout(new TcpType(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.DoCreate(new TcpType(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.PageSetup:
					HourOfDay0.OnSave(new LeafVarString(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Selection:
					HourOfDay0.HistCount(new UsingNamespace(bt16Right, BT16Undef, CurIndent, (Encoding)null));
					break;

				case (int)TBiffRecord.SXStreamId:
					HourOfDay0.EvalOrExpr(new AddressType(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.CFRule12:
					ToTitleCase(CurrentChunk, BT16Undef);
					HourOfDay0.WriteImage(CurrentChunk, Iteration.GetNext(FlexCel.Core.LittleEndian.GetUInt32(BT16Undef, 6)));
					break;

				case (int)TBiffRecord.CondFmt12:
					ToTitleCase(CurrentChunk, BT16Undef);
					HourOfDay0.ToCairoColor(CurrentChunk, new LogOnModel(BT16Undef));
					break;

				case (int)TBiffRecord.CF12:
					ToTitleCase(CurrentChunk, BT16Undef);
					HourOfDay0.TriggerPaused(CurrentChunk, new FileParameter(BT16Undef));
					break;

				case (int)TBiffRecord.ODrawingGroup:
					HourOfDay0.TryCommitAsync(CurrentChunk, new StreamHelpers(BT16Undef, CurIndent));
					break;

				case (int)TBiffRecord.Lbl:
					HourOfDay0.WriteGuidHeap(FakeProducer.GetPositionFor(NumWritesBits, bt16Right, BT16Undef, ReceivedTotal));
					break;

				case (int)TBiffRecord.NameCmt:
					HourOfDay0.ToClrType(new PropertySpec(bt16Right, BT16Undef));
					break;

				case (int)TBiffRecord.DataTable:
					HourOfDay0.DetachEvents(OuterDest.SetFullName(bt16Right, BT16Undef));
					break;

				case (int)TBiffRecord.MergeCells:
					HourOfDay0.ReadNDigits(new NativeJob(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.CondFmt:
					HourOfDay0.InflateTypes(new SurfaceDiff(bt16Right, BT16Undef, 0, Bt16));
					break;

				case (int)TBiffRecord.CF:
					HourOfDay0.Install(new BlackVal(bt16Right, BT16Undef, Bt16), NumWritesBits, ReceivedTotal, TypeKW);
					break;

				case (int)TBiffRecord.CondFmtEx12:
					HourOfDay0.InflateTypes(new SurfaceDiff(bt16Right, BT16Undef, 12, Bt16));
					break;

				case (int)TBiffRecord.CFRecord12:
					HourOfDay0.FormatLocation(new QualifiedType(bt16Right, BT16Undef, Bt16), NumWritesBits, ReceivedTotal, TypeKW);
					break;

				case (int)TBiffRecord.CFEx:
					HourOfDay0.TruncateDb(new DiscardReader(bt16Right, BT16Undef, Bt16), TypeKW);
					break;

				case (int)TBiffRecord.DValList:
					HourOfDay0.FromRgba(new QSimMeasure(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.DValItem:
					HourOfDay0.OnLoggingIn(new MetadataReader(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.HLink:
					HourOfDay0.ExpandGitAcl(PackageObject.IsLink(bt16Right, BT16Undef));
					break;

				case (int)TBiffRecord.HLinkTooltip:
					HourOfDay0.SetElementName(UshortParser.ContainsValue(bt16Right, BT16Undef));
					break;

				case (int)TBiffRecord.Continue_Msg:
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					break;

				case (int)TBiffRecord.Footer:
					HourOfDay0.ShowErrorImage(BT16Undef);
					break;

				case (int)TBiffRecord.Header:
					HourOfDay0.EndGetMessage(BT16Undef);
					break;

				case (int)TBiffRecord.HeaderFooter:
					HourOfDay0.XmlAndJson(BT16Undef);
					break;

				case (int)TBiffRecord.PrintGridLines:
					HourOfDay0.Asymmetric(BT16Undef);
					break;

				case (int)TBiffRecord.LeftMargin:
					HourOfDay0.MapToBsonValue(BT16Undef);
					break;

				case (int)TBiffRecord.RightMargin:
					HourOfDay0.EnsurePositive(BT16Undef);
					break;

				case (int)TBiffRecord.TopMargin:
					HourOfDay0.ParsePaths(BT16Undef);
					break;

				case (int)TBiffRecord.BottomMargin:
					HourOfDay0.LastSearch1(BT16Undef);
					break;

				case (int)TBiffRecord.Setup:
					HourOfDay0.LookupIndexers(new GenericContext(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Pls:
					HourOfDay0.ETagHeader(new Quoted(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.PrintHeaders:
					HourOfDay0.GetGraphAsync(BT16Undef);
					break;

				case (int)TBiffRecord.VCenter:
					HourOfDay0.DefaultProfile(BT16Undef);
					break;

				case (int)TBiffRecord.HCenter:
					HourOfDay0.BlobSizeHeader(BT16Undef);
					break;

				case (int)TBiffRecord.WsBool:
					HourOfDay0.ForChild(BT16Undef);
					break;

				case (int)TBiffRecord.FilterInfo:
					HourOfDay0.NormalizeUri(BT16Undef);
					break;

				case (int)TBiffRecord.AutoFilter:
					HourOfDay0.DoReads(new FocusHelper(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.AutoFilter12:
					HourOfDay0.GetFFuncType(new RestfulService(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.SupBook:
					HourOfDay0.SetKeyColumns(new FlexCel.Core.BsonDouble(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.ExternSheet:
					HourOfDay0.HomogenizeEol(new MyService(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.ExternalName:
				case (int)TBiffRecord.ExternalNameV3:
					HourOfDay0.PrettyPrint(new HelpActions(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Country:
					HourOfDay0.TestTDelegate(new HttpBootstrap(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.CodePage:
					HourOfDay0.GetTimeBefore(new NLogEvents(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Excel9File:
					HourOfDay0.AddText(new MyAsyncTarget(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Dsf:
					HourOfDay0.PauseTrigger(new LeafBClass(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.OleSize:
					HourOfDay0.CommandMode1(new FlexCel.Core.ChildWindow(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.WindowInfo:
					if (AddressExample)
					{
						HourOfDay0.TestIndexOf(new RuntimeOS(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.ReleaseMessage(new RuntimeOS(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.Window2:
					HourOfDay0.GetFileStream(new Richstatus(bt16Right, BT16Undef));
					break;

				case (int)TBiffRecord.Pane:
					HourOfDay0.GetSymReader(new AFnImpl(bt16Right, BT16Undef));
					break;

				case (int)TBiffRecord.SheetSelection:
					HourOfDay0.GetSpans6(new MvxSourceStep(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Scl:
					HourOfDay0.Compile1(new DispatchReader(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Guts:
					HourOfDay0.WriteRegex(new BooleanAuto(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.SxView:
					HourOfDay0.DoFind(new CustomLock(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.SxTblData:
				case (int)TBiffRecord.SxTbRgItem:
				case (int)TBiffRecord.SxTbPg:
				case (int)TBiffRecord.SxIdStm:
				case (int)TBiffRecord.SxVs:
					if (AddressExample)
					{
						HourOfDay0.Example2(new LeafLong(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.ToSByte(new LeafLong(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.SxStr:
				case (int)TBiffRecord.ParamQry:
				case (int)TBiffRecord.SxAddl:
				case (int)TBiffRecord.SxViewLink:
					if (AddressExample)
					{
						HourOfDay0.Example2(new LeafLong(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.TriggersPaused(new LeafLong(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.QsiSxTag:
				case (int)TBiffRecord.DbQueryExt:
				case (int)TBiffRecord.ExtString:
				case (int)TBiffRecord.TxtQry:
				case (int)TBiffRecord.Qsir:
				case (int)TBiffRecord.Qsif:
				case (int)TBiffRecord.OleDbConn:
					if (AddressExample)
					{
						HourOfDay0.GetSystemMenu(new HsvColor(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.TriggersPaused(new HsvColor(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.Sxvd:
				case (int)TBiffRecord.Sxvi:
				case (int)TBiffRecord.Sxivd:
				case (int)TBiffRecord.Sxli:
				case (int)TBiffRecord.Sxpi:
				case (int)TBiffRecord.Sxdi:
				case (int)TBiffRecord.SxRuleItem:
				case (int)TBiffRecord.SxEx:
				case (int)TBiffRecord.SxFilt:
				case (int)TBiffRecord.SxDxf:
				case (int)TBiffRecord.SxItm:
				case (int)TBiffRecord.SxSelect:
				case (int)TBiffRecord.SxFormat:
				case (int)TBiffRecord.SxVdEx:
				case (int)TBiffRecord.SxViewExt:
				case (int)TBiffRecord.SxThData:
				case (int)TBiffRecord.SxPiEx:
				case (int)TBiffRecord.SxVdtEx:
				case (int)TBiffRecord.SxViewEx9:
					if (AddressExample)
					{
						HourOfDay0.GetSystemMenu(new HsvColor(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.ToSByte(new HsvColor(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.WebQuery:
					HourOfDay0.ConvertText(new MemberMapping(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.WebQueryEx:
					HourOfDay0.CreateFrom(new HttpService(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.ChartLinkData:
					HourOfDay0.AddBinding(new TCustomTableStyleList(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.PageBkgnd:
					HourOfDay0.AddTagSet(BT16Undef);
					break;

				case (int)TBiffRecord.HorizontalPageBreaks:
					HourOfDay0.ReadTypeName(new ConfigB(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.VerticalPageBreaks:
					HourOfDay0.RemoveLink(new CharacterInput(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.ColInfo:
					HourOfDay0.IdentityTest1(new InMemoryBus2(bt16Right, BT16Undef, CurIndent, Bt16));
					break;

				case (int)TBiffRecord.DefColWidth:
					HourOfDay0.TestDate(BT16Undef);
					break;

				case (int)TBiffRecord.StandardWidth:
					HourOfDay0.Explain(BT16Undef);
					break;

				case (int)TBiffRecord.DefaultRowHeight:
					HourOfDay0.NextInternal(new WriterNode(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.DocRoute:
					HourOfDay0.InputTypes(new MutableClass(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.RecipName:
					HourOfDay0.AddPart(new PropertySig(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.UserBView:
					HourOfDay0.Initialise(new MetaReader(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.UserSViewBegin:
					HourOfDay0.Relocate(new DissocFn(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.UserSViewEnd:
					HourOfDay0.SelectCalendar(new SomeInput(bt16Right, BT16Undef));
					break;

				case (int)TBiffRecord.Chart_FBI:
					HourOfDay0.MakeByteBlob(BT16Undef);
					break;

				case (int)TBiffRecord.TypeInfo:
					HourOfDay0.ProcessMessage(new UrlCategory(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.FRTINFO:
					HourOfDay0.TestVersion(new InNamespaceFn(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.FloatingCon:
					HourOfDay0.ParseFontStyle(new FuncBuilder(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.FilePass:
					SqlDataContext PassRecord = new SqlDataContext(bt16Right, BT16Undef, false, Bt16);
					UnknownOption.Minimized = PassRecord.InsertItemsAt(UnknownOption.TwoFactorSms);
					if (!UnknownOption.Minimized.CommitSingle(UnknownOption.TwoFactorSms) && UnknownOption.AsNamespaced())
					{
						OnPasswordEventArgs PasswordArgs = new OnPasswordEventArgs(UnknownOption.StringProperty);
						UnknownOption.NullAndString(PasswordArgs);
						UnknownOption.TwoFactorSms = PasswordArgs.Password;
						UnknownOption.Minimized = PassRecord.InsertItemsAt(UnknownOption.TwoFactorSms);
					}
					if (!UnknownOption.Minimized.CommitSingle(UnknownOption.TwoFactorSms))
					{
						XlsMessages.ThrowException(XlsErr.ErrInvalidPassword);
					}
					break;

				case (int)TBiffRecord.SheetProtect:
					if (AddressExample)
					{
						HourOfDay0.ArrayByte(new ExplicitBlock(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.IsChangeIntent(new ExplicitBlock(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.WinProtect:
					HourOfDay0.IsClsCompliant(new UpdateResult(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.ObjectProtect:
					HourOfDay0.StopTotal(new CommandC(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.ScenProtect:
					HourOfDay0.GetBySubject(new BufferPage(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Password:
					if (AddressExample)
					{
						HourOfDay0.SetRequest(new ObjectScanner(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.ByteArrays(new ObjectScanner(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.FeatHdr:
					if (AddressExample)
					{
						HourOfDay0.QnATests(SettingsEvents.CompareSelect(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.TestQtz259(SettingsEvents.CompareSelect(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.WriteProt:
					if (AddressExample)
					{
						HourOfDay0.EndBreakLease(new RestClient(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.ParseFontStyle(new RestClient(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.WriteAccess:
					if (AddressExample)
					{
						HourOfDay0.ToScalarList(new TDefaultRowHeightRecord(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.CastNegation(new TDefaultRowHeightRecord(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.FileSharing:
					HourOfDay0.ExpandCapacity(new SomeEndpoint(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Prot4Rev:
					HourOfDay0.ParseAliasList(new TXlsxRadarSeries(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Prot4RevPass:
					HourOfDay0.FormatLong(new BaseTool(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.HideObj:
					HourOfDay0.MultipleItems(BT16Undef);
					break;

				case (int)TBiffRecord.Date1904:
					HourOfDay0.Disassemble(BT16Undef);
					break;

				case (int)TBiffRecord.BackupFlag:
					HourOfDay0.TestDouble(BT16Undef);
					break;

				case (int)TBiffRecord.RefreshAll:
					HourOfDay0.GetBoolValue(BT16Undef);
					break;

				case (int)TBiffRecord.Precision:
					HourOfDay0.MediaFeature(BT16Undef);
					break;

				case (int)TBiffRecord.BookBool:
					HourOfDay0.ElementSizeOf(new DerivedNew(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.MultiThreadCalc:
					HourOfDay0.NoOtherStreams(new HoganPipeline(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.ForceFullCalculation:
					HourOfDay0.GetJsonPadding(new OpenListDialog(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.CalcMode:
					HourOfDay0.DockTarget(BT16Undef);
					break;

				case (int)TBiffRecord.CalcCount:
					HourOfDay0.TestRedInfo(BT16Undef);
					break;

				case (int)TBiffRecord.ElfsFlag:
					HourOfDay0.FindNestedType(BT16Undef);
					break;

				case (int)TBiffRecord.RecalcId:
					HourOfDay0.GetIdGenerator(new FlexCel.Core.NLogApiMerger(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.WebPub:
					if (AddressExample)
					{
						HourOfDay0.CheckAll(new FlexCel.Core.LeafOneMethod(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.TestNameUnique(new FlexCel.Core.LeafOneMethod(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.FrtWrapper:
					HourOfDay0.NestedType(new JContainer(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.RangeProtect:
					HourOfDay0.SkipWhitespace(new FlexCel.Core.LeafDimArray(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.DConName:
					HourOfDay0.PerformTest(new GenericArg(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.FnGroupName:
				case (int)TBiffRecord.FnGroupCount:
				case (int)TBiffRecord.FnGroup12:
					HourOfDay0.ToBigInt(new BoundedCache(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.DxfTable:
				case (int)TBiffRecord.TableStyleExt:
				case (int)TBiffRecord.NamePublish:
				case (int)TBiffRecord.SortData:
				case (int)TBiffRecord.Theme12:
				case (int)TBiffRecord.GuidTypeLib:
				case (int)TBiffRecord.FnGrp12b:
					HourOfDay0.OnDragEnter(new TChartRefCache(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.RealTimeData:
					HourOfDay0.StartDrag(new FlexCel.Core.InstanceOption(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.DConNameEx:
					HourOfDay0.ForwardEmail(new DestValue(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.TabOrder:
					HourOfDay0.DeleteMin(new Analytics(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.CompressPictures:
					HourOfDay0.BeginLoad(new LeafArgList(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Compat12:
					HourOfDay0.GenBoxReturn(new APersistentSet(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.ThemeData:
					HourOfDay0.GetElementKey(new EquatableModel(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.RefMode:
					HourOfDay0.ListContainers(BT16Undef);
					break;

				case (int)TBiffRecord.IterationFlag:
					HourOfDay0.EndRemoval(BT16Undef);
					break;

				case (int)TBiffRecord.Delta:
					HourOfDay0.TestInsert(BT16Undef);
					break;

				case (int)TBiffRecord.SaveRecalc:
					HourOfDay0.GetSafeModel(BT16Undef);
					break;

				case (int)TBiffRecord.GridSet:
					HourOfDay0.FontLoader(BT16Undef);
					break;

				case (int)TBiffRecord.SyncRecord:
					HourOfDay0.QueueTask(new MetadataTable(bt16Right, BT16Undef));
					break;

				case (int)TBiffRecord.LprData:
					HourOfDay0.SetDayExcluded(new BsonToken(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.PLV:
					HourOfDay0.DeleteFold1(new HashSet(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.BkgPic:
					HourOfDay0.PushWrapped(new RouteParameter(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.BigName:
				case (int)TBiffRecord.MSODRAWING:
					HourOfDay0.TestMapBoolean(new ByteSerializer(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.ScenMan:
					HourOfDay0.VisitTag(new ArraySeq(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Scenario:
					HourOfDay0.AreAssignable(new TransformToSsa(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Sort:
					HourOfDay0.UrlPolicy(new HintAttribute(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.SortData12:
					HourOfDay0.HasType(new LuisEntities(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.DropDownObjIdList:
					HourOfDay0.CanSetOptions(new WCount(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.LinkFlags:
					HourOfDay0.ReadTableHeap(new FlexCel.Core.ProcessHelper(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.LabelRanges:
					HourOfDay0.LogicalOrTest(new ArrayRangeNode(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.FilterMode:
					HourOfDay0.TestTake(BT16Undef);
					break;

				case (int)TBiffRecord.PrintSize:
					HourOfDay0.OnTabPress(BT16Undef);
					break;

				case (int)TBiffRecord.DataConsolidation:
					HourOfDay0.SendMail(new MapEntry(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.DConArea:
					if (AddressExample)
					{
						HourOfDay0.ReadCache(new FileMatch(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.ApplyWith(new FileMatch(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.DConBinRef:
					if (AddressExample)
					{
						HourOfDay0.IsNextToMargin(new MemberProps(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.TestAllNulls(new MemberProps(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.DConReference:
					if (AddressExample)
					{
						HourOfDay0.TestTwoCs(new SparkleFetcher(bt16Right, BT16Undef, Bt16));
					}
					else
					{
						HourOfDay0.EventProcessed(new SparkleFetcher(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.Qsi:
					HourOfDay0.GetOptions(new SqlCeDialect(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Feat:
					if (AffectedEntity.PerformRight(BT16Undef))
					{
						HourOfDay0.CheckNotNull(BT16Undef, Bt16);
					}
					else
					{
						HourOfDay0.ReadModules(new BirthDate(bt16Right, BT16Undef, Bt16));
					}
					break;

				case (int)TBiffRecord.FeatHdr11:
				case (int)TBiffRecord.Feat11:
					HourOfDay0.ReadSignature(new SessionMock(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Feat12:
					HourOfDay0.RemoveFolding(new HttpEntity(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.TableList:
					HourOfDay0.Askpass(new AnyNode(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Chart_Header:
					HourOfDay0.TryGetBySecond(new JaggedArray(bt16Right, BT16Undef, Bt16));
					break;

				case (int)TBiffRecord.Chart_SIIndex:
					HourOfDay0.ShowMember(CurrentChunk, new RefSym2(bt16Right, BT16Undef));
					break;

				default:
					Shortie Prg = ReadConstant(AddressExample, bt16Right, BT16Undef, Bt16);
					if (AddressExample)
					{
						HourOfDay0.TryGetByFirst(Prg);
					}
					else
					{
						HourOfDay0.ParseFontStyle(Prg);
					}
					break;

				case (int)TBiffRecord.Unknown1:
				case (int)TBiffRecord.Unknown2:
				case (int)TBiffRecord.Unknown3:
				case (int)TBiffRecord.Unknown4:
				case (int)TBiffRecord.Unknown6:
				case (int)TBiffRecord.PageBreakList:
				case (int)TBiffRecord.Chart_Unit:
				case (int)TBiffRecord.Chart_DataFormat:
				case (int)TBiffRecord.Chart_ChartFormat:
				case (int)TBiffRecord.Chart_SBaseRef:
				case (int)TBiffRecord.Chart_Chart3d:
					break;
			}
			HourOfDay0.GetUserString(bt16Right);
		}

		private Shortie ReadConstant(bool RawDocument, int AsRegex, byte[] RequiredArity, OptionValue PolicyUrl)
		{
			if (AsRegex >= (int)TBiffRecord.Chart_FBI)
			{
				return new AccountStrings(AsRegex, RequiredArity, PolicyUrl);
			}
			else
			{
				return new ComboBoxWidget(AsRegex, RequiredArity, PolicyUrl);
			}
		}

		private void CreateMarker(ConditionType ErrorsCount, out int IsFlaged, out byte[] DateWithAllDay, out OptionValue ContextColumn)
		{
			IsFlaged = EmptySelection.Combine;
			DateWithAllDay = new byte[EmptySelection.OnFirstWrite];
			TimesAssign.ToAction(DateWithAllDay, DateWithAllDay.Length);

			ContextColumn = null;

			if (UnknownOption.Minimized != null && IsFlaged != (int)TBiffRecord.BoundSheet && IsFlaged != (int)TBiffRecord.RK)
			{
				long pos = 0;

				if (IsFlaged == (int)TBiffRecord.Index34)
				{
					pos = FlexCel.Core.LittleEndian.GetUInt32(DateWithAllDay, 0);
				}

				DateWithAllDay = UnknownOption.Minimized.PrintModifiers(DateWithAllDay, TimesAssign.SampleSize - DateWithAllDay.Length, 0, DateWithAllDay.Length, DateWithAllDay.Length);

				if (IsFlaged == (int)TBiffRecord.Index34)
				{
					FlexCel.Core.LittleEndian.SetUInt32(DateWithAllDay, 0, pos);
				}
			}

			if (ErrorsCount != null)
			{
				if (DateWithAllDay.Length > 2) ErrorsCount.AbStreams = BitConverter.ToUInt16(DateWithAllDay, 0);
				else ErrorsCount.AbStreams = 0;
				ErrorsCount.AllUpper = 0;
				ErrorsCount.InitObj = 0;
			}


			if (!AfterRequest)
			{
				TimesAssign.ToAction(EmptySelection.ProgressSpeed, EmptySelection.OperationType);
				if (EmptySelection.Combine == (int)TBiffRecord.Continue_Msg || EmptySelection.Combine == (int)TBiffRecord.MSODRAWING ||
					EmptySelection.Combine == (int)TBiffRecord.Obj || EmptySelection.Combine == (int)TBiffRecord.TxO || EmptySelection.Combine == (int)TBiffRecord.ContinueBig ||
					EmptySelection.Combine == (int)TBiffRecord.Blank)
				{
					ContextColumn = Licensing();
				}
			}
			else
			{
				EmptySelection.Combine = (int)TBiffRecord.UNKNOWN;
				EmptySelection.OnFirstWrite = 0;
			}
		}


		internal override Shortie TriggerInvoke(ConditionType IsNestedPublic)
		{
			int bt16Right;
			byte[] BT16Undef;
			Shortie Prg = null;
			OptionValue Bt16;

			CreateMarker(IsNestedPublic, out bt16Right, out BT16Undef, out Bt16);

			switch (bt16Right)
			{
				case (int)TBiffRecord.SharedFmla:
					Prg = new UintParser(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.TableStyles:
					Prg = new SubItemDto(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.TabID:
					Prg = new HavingClause(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.List12:
					Prg = new HttpHelper(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.PROTECTEDRANGE:
					Prg = CompatMixins.MapReduceMax(NumWritesBits, bt16Right, BT16Undef, ReceivedTotal);
					break;
				case (int)TBiffRecord.OleObject:
					Prg = new PosMap(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.SXViewEX:
					Prg = new IndexHelper(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.TXO:
					Prg = new BarEvent(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.ALLTABLEFORMULAS:
					Prg = new DetachCommand(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.ECHOVIDEO:
					Prg = new CV_cookietype(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.ClientTextBox:
					Prg = new QueryScript(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.PHONETIC:
					Prg = new TriggerStatus(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.MTRsettings:
					Prg = new ByteEnum(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.AUTOFILTERINFO:
					Prg = new FlexCel.Core.SparkleBubbles(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.SXSTRING:
					Prg = new CompileContext(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.SXRULE:
					Prg = new BreakOrigin(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.TABLE:
					Prg = new RouteBuilder(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.DCon:
					Prg = new AjaxController(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.XcT:
					Prg = new PageHandler(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.ExcelBodyContents:
					Prg = new CatchClause(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.COLORTHEMEINDEXED:
					Prg = new ETagTuple(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.Chart_AI:
					Prg = new ConfigData(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.DVAL:
					Prg = new FlexCel.Core.ReplayProxy(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.PasswordRev4:
					Prg = new FlexCel.Core.OtherDest(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.EXTERNROW:
					Prg = new ResolveContext(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.MTRsetvars:
					Prg = new FakeUser(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.Selection12:
					Prg = new XmlExtensions(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.RefRecord:
					Prg = new NullOptimizer(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.ACFill:
					Prg = new AttachCommand(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.TabIdConf:
					Prg = new DerivedPerson(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.ExceptionsUserData11:
					Prg = new InvalidFilter2(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.DCONREF:
					Prg = new FlexCel.Core.GraphVizEdge(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.SerRowColSaved:
					Prg = new PrepareResult(bt16Right, BT16Undef, Bt16);
					break;
				default:
					Prg = ReadConstant(false, bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.COMPAT14:
					Prg = new InternalLogger(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.SelData:
					Prg = new UpdateCommand(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.TxOStrings:
					Prg = new WebPair(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.SXTH:
					Prg = new FakeTimer(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.SXTBL:
					Prg = new Concrete(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.EXTERNCOUNT:
					Prg = new ProcSymIa64(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.UseSelFS:
					Prg = new MarkerBookmark(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.Font12:
					Prg = new FlexCel.Core.IconLoader(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.STYLEEXT:
					Prg = new RangeSlider(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.List12Numeric:
					Prg = new StringCrypto(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.ALLPMV:
					Prg = new TcpService(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.SheetExtOptions:
					Prg = new SendOverHttp(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.SXPIVOTLINK:
					Prg = new SampleService(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.SXSC:
					Prg = new LeafDefArg(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.ChartMTI:
					Prg = new LinearDiamond(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.DropDownObjIds:
					Prg = new TextSegment(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.ChartBPOneCell:
					Prg = new Updated(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.TypeInfo:
					Prg = new UrlCategory(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.FRTINFO:
					Prg = new InNamespaceFn(bt16Right, BT16Undef, Bt16);
					break;
				case (int)TBiffRecord.FloatingCon:
					Prg = new FuncBuilder(bt16Right, BT16Undef, Bt16);
					break;
			}
			HourOfDay0.GetUserString(bt16Right);
			return Prg;
		}

		internal override ComboBoxWidget InactiveIf()
		{
			int bt16Right;
			byte[] BT16Undef;
			OptionValue Bt16;

			CreateMarker(null, out bt16Right, out BT16Undef, out Bt16);
			HourOfDay0.GetUserString(bt16Right);
			return new ComboBoxWidget(bt16Right, BT16Undef, Bt16);
		}

		/// <summary>
		/// Returns the record when it is one of the drawing records. Otherwise it returns null.
		/// </summary>
		internal override StopHost HasLineInfo(ConditionType RegisterUrl)
		{
			int bt16Right;
			byte[] BT16Undef;
			OptionValue Bt16;

			CreateMarker(RegisterUrl, out bt16Right, out BT16Undef, out Bt16);
			HourOfDay0.GetUserString(bt16Right);

			switch (bt16Right)
			{
				case (int)TBiffRecord.Drawing:
					ToTitleCase(RegisterUrl, BT16Undef);
					return RouteAttribute.ModuleName;
				case (int)TBiffRecord.Drawing8:
					ToTitleCase(RegisterUrl, BT16Undef);
					return new SparkleKeys(BT16Undef);
				case (int)TBiffRecord.Drawing12:
					ToTitleCase(RegisterUrl, BT16Undef);
					return new MongoCursor(BT16Undef);
				case (int)TBiffRecord.CondFmt12:
					ToTitleCase(RegisterUrl, BT16Undef);
					return new LogOnModel(BT16Undef);
			}
			return null;
		}

		internal override HostLogger NodeAt()
		{
			int bt16Right;
			byte[] BT16Undef;
			OptionValue Bt16;

			CreateMarker(null, out bt16Right, out BT16Undef, out Bt16);
			HourOfDay0.GetUserString(bt16Right);
			if (bt16Right == (int)TBiffRecord.BoundSheet)
			{
				return new HostLogger(bt16Right, BT16Undef, Bt16);
			}
			return null;
		}

		internal override Shortie ParseOn()
		{
			int bt16Right;
			byte[] BT16Undef;
			OptionValue Bt16;

			CreateMarker(null, out bt16Right, out BT16Undef, out Bt16);
			Shortie Prg = null;

			switch (bt16Right)
			{
				case (int)TBiffRecord.PageItem:
					Prg = new SpecialInput(bt16Right, BT16Undef, NumWritesBits, ReceivedTotal, Bt16);
					break;
				case (int)TBiffRecord.EScenMan33:
					Prg = new ByteCode(bt16Right, BT16Undef, Bt16);
					break;
			}

			HourOfDay0.GetUserString(bt16Right);

			return Prg;
		}

		private void ToTitleCase(ConditionType Underscores, byte[] FollowUpDays)
		{
			if (Underscores == null) return;
			Underscores.AllUpper = FlexCel.Core.LittleEndian.GetUInt16(FollowUpDays, sizeof(UInt16));
			Underscores.InitObj = FlexCel.Core.LittleEndian.GetUInt16(FollowUpDays, sizeof(UInt16) * 2);

			if (CurIndent != null) Underscores.InitObj = CurIndent.TestReturn(Underscores.InitObj);

		}

	}
}
