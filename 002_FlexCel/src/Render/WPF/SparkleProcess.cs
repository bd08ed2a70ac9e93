using FlexCel.Core;
using System;
using System.Linq;
using System.Globalization;

#if (WPF)
namespace FlexCel.Render.WPF
#elif (COCOA)
namespace FlexCel.Render.Mac
#elif (AVALONIA)
namespace FlexCel.Render.Avalonia
#else
namespace FlexCel.Render
#endif
{
	#region Public Class
	#pragma warning disable 1591 //No xml comments needed

	internal class SparkleProcess: PointData
	{
		#region Private members

		private const double AChain = 19.2;
		private const double NLogLogger = 25.2;
		private const double HttpTimeout = 2.5;

		private readonly TChartLegend ArrayAccess;
		private readonly ChartSeries[] TypeNames;
		private InsertedNode MaxBackoff;

		private TUIRectangle Child1;
		private bool Something;
		private int QueueElement;

		private readonly bool Layer;

		private TUISize ThingDto;

		[Borrower]
		private KubernetesSpec Breaking;

		#endregion

		internal SparkleProcess(SecureModule SpEntity, ExcelFile FlxConvert, DbiDbgHdr CellAddress, ExcelChart BuffInspect, 
													TUIRectangle Comments18, TUIRectangle Flex4, ChartSeries[] Flight, SubClass ForceSave, double Cuisine, TChartOptions[] Google, 
										bool Goon, bool Inline, bool Interfaces, KubernetesSpec CloudProperties):
			base(SpEntity, FlxConvert, CellAddress, BuffInspect, Comments18, Flex4, Comments18, ForceSave, Cuisine, Google, Inline, Interfaces)
		{
			ArrayAccess = EXTERN.GetChartLegend();
			TypeNames = Flight;
			Layer = Goon;

			Breaking = CloudProperties;
		}

		internal TUIRectangle Askpass()
		{
			return Child1;
		}

		internal void CloseInternal(double BaseText)
		{
			if (ArrayAccess == null)
			{
				Child1 = new TUIRectangle(0,0,0,0);
				return;
			}

			if (Layer && ArrayAccess.CanOverlapWithChart)
			{
				Child1 = new TUIRectangle(0,0,0,0);
				return;
			}

			HasModifier(BaseText, ArrayAccess.Placement);
		}

		internal TChartLegendPos GetOrDefault()
		{
			if (ArrayAccess == null)
				return TChartLegendPos.NotDocked;

			if (ArrayAccess.Placement != TChartLegendPos.NotDocked)
				return ArrayAccess.Placement;

			return TChartLegendPos.NotDocked;
		}

		private void HasModifier(double TextVersion, TChartLegendPos CreatedType)
		{
			if (ArrayAccess == null)
			{
				Child1 = new TUIRectangle(0,0,0,0);
				return;
			}
			MaxBackoff = GetValue(Thumbnail);

			GetArgArray(ReadMethodSpec());

			switch (CreatedType)
			{
				case TChartLegendPos.Bottom:
					TryConvert(false, TextVersion);
					break;

				case TChartLegendPos.Corner:
					GetGuid(ArrayAccess.Placement, TextVersion);
					break;

				case TChartLegendPos.Top:
					TryConvert(true, TextVersion);
					break;

				case TChartLegendPos.Right:
					GetGuid(ArrayAccess.Placement, TextVersion);
					break;

				case TChartLegendPos.Left:
					GetGuid(ArrayAccess.Placement, TextVersion);
					break;

				case TChartLegendPos.NotDocked:
				default:
					GetGuid(ArrayAccess.Placement, TextVersion);
					TPointF pdfJsRes = new TPointF(Child1.Left, Child1.Top);
						if (ArrayAccess.PositionZeroBased.HasValue)
							Child1 = ArrayAccess.PositionZeroBased.Value.CalcRect(pdfJsRes, VerFEBuild);
						else
							Child1 = ArrayAccess.Position.CalcRect(pdfJsRes, StateNumber);
					break;
			}
			CheckIndices();
		}

		private void GetGuid(TChartLegendPos Mappings, double MetadataType)
		{
			double Linktext;
			double DetailKey;
			LastCall(out Linktext, out DetailKey);
			if (Linktext == 0)
			{
				Child1 = VerFEBuild;
				return;
			}


			double HavingExpr;

			if (Linktext > VerFEBuild.Width / 3)
			{
				Linktext = VerFEBuild.Width / 3;
				HavingExpr = DeleteBlobImpl(Linktext);
			}
			else
				HavingExpr = Math.Ceiling(MaxBackoff.Count * 1.0) * (DetailKey + ToDeleteFiles.IsPaused);

			if (HavingExpr > VerFEBuild.Height - ToDeleteFiles.IsLinkMetaData * 2- MetadataType)
				HavingExpr = VerFEBuild.Height - ToDeleteFiles.IsLinkMetaData * 2 - MetadataType;

			double LocalVar = Linktext;

			switch (Mappings)
			{
				case TChartLegendPos.Corner:
					double G26 = 0;
					if (HavingExpr > VerFEBuild.Height / 3)
						G26 += ToDeleteFiles.IsLinkMetaData;
						

					Child1 = new TUIRectangle(VerFEBuild.Right - LocalVar - ToDeleteFiles.IsLinkMetaData - ToDeleteFiles.NaughtyStuff,
						VerFEBuild.Top + ToDeleteFiles.IsLinkMetaData + MetadataType + G26,
						LocalVar + ToDeleteFiles.NaughtyStuff, HavingExpr);
					break;

				case TChartLegendPos.Right:
					Child1 = new TUIRectangle(VerFEBuild.Right - LocalVar - ToDeleteFiles.IsLinkMetaData - ToDeleteFiles.NaughtyStuff,
						(VerFEBuild.Top + MetadataType + VerFEBuild.Bottom - HavingExpr) / 2,
						LocalVar + ToDeleteFiles.NaughtyStuff, HavingExpr);
					break;

				case TChartLegendPos.Left:
					Child1 = new TUIRectangle(VerFEBuild.Left + ToDeleteFiles.IsLinkMetaData,
						(VerFEBuild.Top + MetadataType + VerFEBuild.Bottom - HavingExpr) / 2,
						LocalVar + ToDeleteFiles.NaughtyStuff, HavingExpr);
					break;
			}
		}

		private double DeleteBlobImpl(double CalendarBase)
		{
			TUIFont StringToMatch = OutlineMethod();
			double UseMp3Decoder = 0;
			for (int MinockClientVersion = 0; MinockClientVersion < MaxBackoff.Count; MinockClientVersion++)
			{
				if (MaxBackoff[MinockClientVersion].GreaterEqual != null)
				{
					FileScanJob FileScanJob = new FileScanJob();
					LetExpr WatermarkImage = new LetExpr();
					TUISize ScanMetadata;
					double NegDiffLimit = CalendarBase;
					EventFilter.ToCairoColor(ConnectionName, BoundRoutes, ModifierRole, new ContinueOrigin(new TRichString(MaxBackoff[MinockClientVersion].GreaterEqual), TFlxReadingOrder.Context), StringToMatch, NegDiffLimit, FileScanJob, out ScanMetadata, false, WatermarkImage, null);

					UseMp3Decoder += ScanMetadata.Height + ToDeleteFiles.IsPaused;
				}
			}
			return UseMp3Decoder;
		}

		private void LastCall(out double DirectDelegate, out double NumberToReturn)
		{
			DirectDelegate = 0;
			NumberToReturn = 0;

			for (int MinockClientVersion = 0; MinockClientVersion < MaxBackoff.Count; MinockClientVersion++)
			{
				double AbbreviationKey = MaxBackoff[MinockClientVersion].VnodeProcess.Width;
				if (AbbreviationKey > DirectDelegate)
					DirectDelegate = AbbreviationKey;

				double URLPathComponent = MaxBackoff[MinockClientVersion].VnodeProcess.Height;
				if (URLPathComponent > NumberToReturn)
					NumberToReturn = URLPathComponent;
			}
		}

		private void TryConvert(bool LogOutput, double ResourceLoader)
		{
			double HexInput;
			double UnexpectedNode;
			if (!BeginOpenWrite(out HexInput, out UnexpectedNode))
				TryGetValue(out HexInput, out UnexpectedNode);

			double ActivityMixin = LogOutput ? VerFEBuild.Top + ResourceLoader + ToDeleteFiles.IsLinkMetaData: VerFEBuild.Bottom - UnexpectedNode - ToDeleteFiles.IsPaused - ToDeleteFiles.IsLinkMetaData;

			Child1 = new TUIRectangle((VerFEBuild.Left + VerFEBuild.Right - HexInput) / 2 - ToDeleteFiles.NaughtyStuff,
				ActivityMixin,
				HexInput + 2 * ToDeleteFiles.NaughtyStuff, UnexpectedNode + ToDeleteFiles.IsPaused);
		}

		private bool BeginOpenWrite(out double RogueProperty, out double Int16Property)
		{
			RogueProperty = 0;
			double KEY = 0;
			Int16Property = 0;
			double MAJORVERSIONSTR = 0;

			for (int MinockClientVersion = 0; MinockClientVersion <= MaxBackoff.Count; MinockClientVersion++)
			{
				double ModuleLoadException = 0;
				if (MinockClientVersion < MaxBackoff.Count)
				{
					if (MaxBackoff[MinockClientVersion].VnodeProcess.Height > MAJORVERSIONSTR)
						MAJORVERSIONSTR = MaxBackoff[MinockClientVersion].VnodeProcess.Height;

					ModuleLoadException = MaxBackoff[MinockClientVersion].VnodeProcess.Width;
				}

				if (KEY + ModuleLoadException > VerFEBuild.Width * 0.91 || MinockClientVersion == MaxBackoff.Count)
				{
					if (KEY > RogueProperty)
						RogueProperty = Math.Min(KEY, VerFEBuild.Width * 0.91);

					Int16Property += MAJORVERSIONSTR;
					return MinockClientVersion == MaxBackoff.Count;
				}
				KEY += ModuleLoadException;
			}
			return true;
		}

		private void TryGetValue(out double FacebookName, out double OAuthTokens)
		{
			double MarkdownTOCtext;
			double DetailKey;
			LastCall(out MarkdownTOCtext, out DetailKey);
			if (MarkdownTOCtext == 0)
			{
				FacebookName  = 0; 
				OAuthTokens = 0;
				return;
			}

			double MinockClientVersion = (int)Math.Floor(VerFEBuild.Width * 0.91 / MarkdownTOCtext);
			if (MinockClientVersion < 1)
				MinockClientVersion = 1;

			FacebookName = MinockClientVersion * MarkdownTOCtext;
			OAuthTokens = Math.Ceiling(MaxBackoff.Count / MinockClientVersion) * DetailKey;
		}

		private bool CreateMiniNode(int AllDay, int ConsumerId)
		{
			if (AllDay < 0 || AllDay >= TypeNames.Length || TypeNames[AllDay].DataValues == null)
				return true;

			return TypeNames[AllDay].LegendOptions[ConsumerId] != null && TypeNames[AllDay].LegendOptions[ConsumerId].EntryDeleted;
		}

		private static bool GetVimCatalog(TChartType Antonym)
		{
			switch (Antonym)
			{
				case TChartType.Line:
				case TChartType.Scatter:
				case TChartType.Bubble:
					return true;

				default:
					return false;
			}
		}

		private bool AddAwaiter(TChartOptions MaxForwards, FakeObject IndexCount)
		{
			using (TUIPen LengthMax = GetSystemMenu(IndexCount, MaxForwards, false))
			{
				return LengthMax != null;
			}
		}

		private InsertedNode GetValue(TChartOptions[] HasScopes)
		{
			Something = false;
			if (Breaking.InputModelOnly)
			{
				if (GetVimCatalog(HasScopes[0].ChartType) && !CreateMiniNode(0, -1) && AddAwaiter(HasScopes[0], new FakeObject(0, -1)))
					Something = true;
			}
			else
			{
				for (int MinockClientVersion = 0; MinockClientVersion < TypeNames.Length; MinockClientVersion++)
				{
					int JavaDbCtor = TypeNames[MinockClientVersion].ChartOptionsIndex;
					if (GetVimCatalog(HasScopes[JavaDbCtor].ChartType) && !CreateMiniNode(MinockClientVersion, -1) && AddAwaiter(HasScopes[JavaDbCtor], new FakeObject(MinockClientVersion, -1)))
						Something = true;
				}
			}

			if (Breaking.InputModelOnly)
			{
				InsertedNode BannedKey = new InsertedNode();
				if(TypeNames.Length != 0 && TypeNames[0].DataValues != null)
				{
					for (int ConsumerId = 0; ConsumerId < TypeNames[0].DataValues.Length; ConsumerId++)
					{
						if (!CreateMiniNode(0, ConsumerId))
						{
							if (TypeNames[0].CategoriesValues == null)
								BannedKey.Add(new HomogenizeEx((ConsumerId + 1).ToString(CultureInfo.CurrentCulture), 0, ConsumerId));
							else if (ConsumerId < TypeNames[0].CategoriesValues.Length)
							{
								var MdsFlexVer = TypeNames[0].CategoriesValues[ConsumerId];
								string JavaDbDirToFileScan = TypeNames[0].CategoriesFormats == null ? null : TypeNames[0].CategoriesFormats[ConsumerId];
								string JavaDbMD = TFlxNumberFormat.FormatValue(MdsFlexVer, JavaDbDirToFileScan, EpochId);

								BannedKey.Add(new HomogenizeEx(JavaDbMD, 0, ConsumerId));
							}
						}
					}
				}
				return BannedKey;
			}
			else
			{
				InsertedNode BannedKey = new InsertedNode();
				for (int MinockClientVersion = 0; MinockClientVersion < TypeNames.Length; MinockClientVersion++)
				{
					int MappingSource = MinockClientVersion;
					if (!CreateMiniNode(MappingSource, -1))
						BannedKey.Add(new HomogenizeEx(GetMarshalInfo(TypeNames[MappingSource].TitleValue, TypeNames[MappingSource].SeriesNumber), MinockClientVersion, -1));
				}
				return BannedKey;
			}
		}

		internal static string GetMarshalInfo(object QueryUrl, int CurrentSize)
		{
			if (QueryUrl == null)
				return FlxMessages.GetString(FlxMessage.TxtSeries) + (CurrentSize + 1).ToString(CultureInfo.CurrentCulture);

			return InPlaceControl.TestPlugins(QueryUrl);
		}

		private void GetArgArray(double InpcProperty)
		{
			QueueElement = MaxBackoff.Count;
			TUIFont WideString = OutlineMethod();

			ContinueOrigin Translator = new ContinueOrigin(new TRichString("a"), TFlxReadingOrder.LeftToRight);
			ThingDto = ConnectionName.DoCreate(Translator, WideString, null);

			double LiteDb;
			if (Something)
				LiteDb = ThingDto.Width + (InpcProperty + 2) * ModifierRole;
			else
				LiteDb = ThingDto.Width * HttpTimeout;

			for (int MinockClientVersion = 0; MinockClientVersion < MaxBackoff.Count; MinockClientVersion++)
			{
				ContinueOrigin OnNextRecord = new ContinueOrigin(new TRichString(MaxBackoff[MinockClientVersion].GreaterEqual), TFlxReadingOrder.Context);
				TUISize LegacyMode = ConnectionName.TestIsString(OnNextRecord, WideString, null);
				MaxBackoff[MinockClientVersion].VnodeProcess = new TUISize(LegacyMode.Width + LiteDb, LegacyMode.Height);
			}
		}

		private void CheckIndices()
		{
			QueueElement = MaxBackoff.Count;

			double Pulse = 0;
			double SynchronizeTime = Child1.Width - 2 * ToDeleteFiles.NaughtyStuff + 2;
			for (int MinockClientVersion = 0; MinockClientVersion < MaxBackoff.Count; MinockClientVersion++)
			{
				TUISize CacheDataDependency = MaxBackoff[MinockClientVersion].VnodeProcess;
				if (CacheDataDependency.Width > 0)
				{
					if (Pulse < SynchronizeTime)
						Pulse += CacheDataDependency.Width;
					int GoldenPrediction = (int)(Child1.Width / CacheDataDependency.Width);

					if (GoldenPrediction < 1)
						GoldenPrediction = 1;

					if (GoldenPrediction < QueueElement)
						QueueElement = GoldenPrediction;

				}

				if (QueueElement <= 1 && Pulse > SynchronizeTime)
					break;
			}
			if (Pulse <= SynchronizeTime)
				QueueElement = MaxBackoff.Count;
		}

		internal void OutputTypes(double NOrbitals)
		{
			if (ArrayAccess == null)
				return;

			if (Layer)
			{
				if ((ArrayAccess.Position.XMode != TChartLayoutMode.Auto || ArrayAccess.Position.YMode != TChartLayoutMode.Auto) && !FindColumn())
					HasModifier(NOrbitals, TChartLegendPos.NotDocked);
				else
					HasModifier(NOrbitals, GetOrDefault());
			}
			NestedLambda();

			if (MaxBackoff.Count > 0)
				RegexRange(ReadMethodSpec());
		}

		private double ReadMethodSpec()
		{
			if (MaxBackoff == null)
				return AChain;

			for (int MinockClientVersion = 0; MinockClientVersion < MaxBackoff.Count; MinockClientVersion++)
			{
				FakeObject FnDo1 = MaxBackoff[MinockClientVersion].SchedSignaler;
				int AefsPathEncoding = FnDo1.PssymStream;
				int ExpressionLexer = TypeNames[AefsPathEncoding].ChartOptionsIndex;
				using (TUIPen AOMliveInternalLookupTable = GetSystemMenu(FnDo1, Thumbnail[ExpressionLexer], false))
				{
					if (AOMliveInternalLookupTable != null && AOMliveInternalLookupTable.DashStyle != TUIDashStyle.Solid)
						return NLogLogger;
				}
			}
			return AChain;
		}

		private bool FindColumn()
		{
			if (!ArrayAccess.PositionZeroBased.HasValue)
				return false;

			return ArrayAccess.PositionZeroBased.Value.HeightMode == TChartLayoutMode.Auto || ArrayAccess.PositionZeroBased.Value.WidthMode == TChartLayoutMode.Auto;
		}

		internal void NestedLambda()
		{
			using (TUIPen LengthMax = PopupWidth.ToLines(ArrayAccess.Frame, Colors.Black, EditTextBox.MatchDocument))
			using (TUIBrush GenTab = PopupWidth.TestMySql51(ConnectionName, EpochId, Child1,
								ArrayAccess.Frame, Colors.White, EditTextBox.MatchDocument))
			{
				ConnectionName.IsNullOrBlank(LengthMax, GenTab, Child1.X, Child1.Y, Child1.Width, Child1.Height);
			}
		}

		internal void RegexRange(double LeaseId)
		{
			if (MaxBackoff == null)
				return;
			if (QueueElement < 1 || MaxBackoff.Count <= 0)
				return;

			TUIFont GetData = OutlineMethod();
			TUITextDecoration CreateReadStream = OnBufferClosed();
			TFillStyle DescAe = null;
			if (ArrayAccess.TextOptions != null && ArrayAccess.TextOptions.TextColor != null && ArrayAccess.TextOptions.TextColor.Fill != null)
				DescAe = ArrayAccess.TextOptions.TextColor.Fill.GetFill(EpochId);

			double Flob = Child1.Width / QueueElement;
			int ArrowResult = (MaxBackoff.Count - 1) / QueueElement + 1;
			
			double Biohazard = Something ? ThingDto.Width + (LeaseId + 2) * ModifierRole : ThingDto.Width * HttpTimeout;

			if (Flob <= Biohazard)
				return;

			double[] OlList = new double[ArrowResult];
			double[,] Ol = new double[ArrowResult, QueueElement];
			FileScanJob[,] SearchedProperty = new FileScanJob[ArrowResult, QueueElement];
			double[,] MonthObj = new double[ArrowResult, QueueElement];

			OutputJson2(BoundRoutes, GetData, Flob, Biohazard, OlList, Ol, SearchedProperty, MonthObj);

			double OutputController = 0;
			for (int ConsumerId = 0; ConsumerId < OlList.Length; ConsumerId++)
				OutputController += OlList[ConsumerId];
			if (OutputController <= 0)
				return;

			if (OutputController > Child1.Height)
			{
				OutputController = 0;
				for (int ConsumerId = 0; ConsumerId < OlList.Length; ConsumerId++)
				{
					OlList[ConsumerId] *= 0.7;
					for (int ColIndex = 0; ColIndex < QueueElement; ColIndex++)
					{
						Ol[ConsumerId, ColIndex] *= 0.7;
						if (SearchedProperty[ConsumerId, ColIndex] != null)
						{
							for (int SwitchName = 0; SwitchName < SearchedProperty[ConsumerId, ColIndex].Count; SwitchName++)
								SearchedProperty[ConsumerId, ColIndex][SwitchName].TableTriggers *= 0.7;
						}
					}

					if (OutputController + OlList[ConsumerId] > Child1.Height && ConsumerId > 0)
					{
						ArrowResult = ConsumerId;
						break;
					}

					OutputController += OlList[ConsumerId];
				}
				if (OutputController <= 0 || ArrowResult <= 0)
					return;
			}

			bool JObject = OutputController > Child1.Height;

			if (JObject)
			{
				double MixedParsingRun = SearchedProperty[0, 0].Count == 0 ? 0 : SearchedProperty[0, 0][0].TableTriggers / 2;
				OutputController = Child1.Height - MixedParsingRun;
			}
			double InsertionScope = (Child1.Height - OutputController) / ArrowResult;
			double TokenSelector = CheckIn();
			int ApuType = -1;
			double Oligonucleotides = InsertionScope / 2;
			if (Oligonucleotides < MonthObj[0, 0])
				Oligonucleotides = MonthObj[0, 0];

			for (int QuoteCharacter = 0; QuoteCharacter < ArrowResult; QuoteCharacter++)
			{
				double ExecutionDelay = TokenSelector;
				for (int ColIndex = 0; ColIndex < QueueElement; ColIndex++)
				{

					ApuType++;
					if (ApuType >= MaxBackoff.Count)
						return;

					FileScanJob OptionsForm = SearchedProperty[QuoteCharacter, ColIndex];
					double HelpSpec = OptionsForm == null || OptionsForm.Count == 0 ? 0 : (OptionsForm[0].TableTriggers - ThingDto.Width) / 2;

					HasData(Child1.X + ThingDto.Width / 2 + ExecutionDelay, Child1.Y + Oligonucleotides + HelpSpec, ThingDto.Width, MaxBackoff[ApuType].SchedSignaler, LeaseId);

					if (OptionsForm != null && OptionsForm.Count > 0)
					{
						double OptionProperties = MaxBackoff[ApuType].VnodeProcess.Width + TokenSelector;
						TLegendEntryOptions EncodingProvider = TypeNames[MaxBackoff[ApuType].SchedSignaler.PssymStream].LegendOptions[MaxBackoff[ApuType].SchedSignaler.FnDo2];

						using (TUIBrush TriggerQuery = CreateMainMenu(DescAe, EncodingProvider))
						{
							TUIFont QueueExecution = GetPermissions(GetData, EncodingProvider);
							TUITextDecoration ContainsRowCount = VisitConstant(CreateReadStream, EncodingProvider);

							double ContainsRowCount4UpdateQuery = 0;
							for (int RequiresNameConstraint = 0; RequiresNameConstraint < OptionsForm.Count; RequiresNameConstraint++)
							{
								ContainsRowCount4UpdateQuery += OptionsForm[RequiresNameConstraint].TableTriggers;

								if (ContainsRowCount4UpdateQuery > OlList[QuoteCharacter] || JObject)
								{
									ConnectionName.TrimGenId();
									if (ContainsRowCount4UpdateQuery > OlList[QuoteCharacter])
										ConnectionName.AddCommand(new TUIRectangle(Child1.X + ExecutionDelay, Child1.Y + Oligonucleotides, OptionProperties, OlList[QuoteCharacter]));
									else
										ConnectionName.AddCommand(Child1);
								}

								double SpreadWidth = Child1.X + Biohazard + ExecutionDelay;
								if (Something)
									SpreadWidth += 1 * ModifierRole;

								double HideScopBar = Child1.Y + Oligonucleotides + (OlList[QuoteCharacter] - Ol[QuoteCharacter, ColIndex]) / 2 + ContainsRowCount4UpdateQuery - 0.5 * ModifierRole; 	
								ContinueOrigin MigrateAutoIndex = OptionsForm[RequiresNameConstraint].IsEnumeration;
								TUIColor ProvilegePages = Colors.Black;
								if (TriggerQuery is TUISolidBrush WrapExpr)
									ProvilegePages = WrapExpr.Color;

								ContinueOrigin WholeExpression = LookupTable.CountFrom(MigrateAutoIndex, XrdsPublisher1, EpochId, QueueExecution, ContainsRowCount, ProvilegePages, ModifierRole);

								LookupTable.AddAnnotation(EpochId, ConnectionName, BoundRoutes, ModifierRole, QueueExecution, ContainsRowCount, ProvilegePages, SpreadWidth, OptionsForm[RequiresNameConstraint].Parrot, HideScopBar, 0, WholeExpression, 0, MonthObj[QuoteCharacter, ColIndex], OptionsForm[RequiresNameConstraint].OpenDefault, 1);

								if (ContainsRowCount4UpdateQuery > OlList[QuoteCharacter])
								{
									ConnectionName.TestGet();
									break;
								}
								if (JObject)
									ConnectionName.TestGet();
							}
						}

						ExecutionDelay += OptionProperties;
					}

					if (QueueElement != MaxBackoff.Count)
						ExecutionDelay = Flob * (ColIndex + 1);
				}

				Oligonucleotides += OlList[QuoteCharacter] + InsertionScope;
			}
		}

		private double CheckIn()
		{
			if (QueueElement != MaxBackoff.Count || MaxBackoff.Count <= 1)
				return 0;

			double SolidityFactor = 0;
			for (int MinockClientVersion = 0; MinockClientVersion < MaxBackoff.Count; MinockClientVersion++)
				SolidityFactor += MaxBackoff[MinockClientVersion].VnodeProcess.Width;

			return Math.Max(0, (Child1.Width - ToDeleteFiles.NaughtyStuff - SolidityFactor) / (MaxBackoff.Count + 1));
		}

		private double StartManually(FileScanJob SegmentsCount)
		{
			double GroupResult = 0; 

			for (int MinockClientVersion = 0; MinockClientVersion < SegmentsCount.Count; MinockClientVersion++)
			{
				if (SegmentsCount[MinockClientVersion].Parrot > GroupResult)
					GroupResult = SegmentsCount[MinockClientVersion].Parrot;
			}

			return GroupResult;
		}

		private void OutputJson2(SubClass DesiredWidth, TUIFont Favicon, double LastRecord, double NotEqual, 
			double[] Sensors, double[,] TokenScope, FileScanJob[,] NewReference, double[,] MatcherNames)
		{
			int PortletsAdd = 0;
			int ApplyBtn = 0;
			for (int MinockClientVersion = 0; MinockClientVersion < MaxBackoff.Count; MinockClientVersion++)
			{
				if (MaxBackoff[MinockClientVersion].GreaterEqual != null)
				{
					FileScanJob WorkExpression = new FileScanJob();
					LetExpr RedGreen = new LetExpr();
					TUISize Curl;
					double OperationMap = MaxBackoff.Count == QueueElement && QueueElement > 1 ? MaxBackoff[MinockClientVersion].VnodeProcess.Width : LastRecord - NotEqual;
					EventFilter.ToCairoColor(ConnectionName, DesiredWidth, ModifierRole, new ContinueOrigin(new TRichString(MaxBackoff[MinockClientVersion].GreaterEqual), TFlxReadingOrder.Context), Favicon, OperationMap, WorkExpression, out Curl, false, RedGreen, null);

					if (Sensors[ApplyBtn] < Curl.Height)
						Sensors[ApplyBtn] = Curl.Height;

					TokenScope[ApplyBtn, PortletsAdd] = Curl.Height;
					NewReference[ApplyBtn, PortletsAdd] = WorkExpression;
					MatcherNames[ApplyBtn, PortletsAdd] = PutRecord(RedGreen);
				}

				PortletsAdd++;
				if (PortletsAdd >= QueueElement)
				{
					PortletsAdd = 0;
					ApplyBtn++;
				}
			}
		}

		private double PutRecord(LetExpr MaxHistory)
		{
			if (MaxHistory == null)
				return 0;

			double CharResult = 0;
			for (int MinockClientVersion = 0; MinockClientVersion < MaxHistory.Count; MinockClientVersion++)
			{
				if (MaxHistory[MinockClientVersion] > CharResult)
					CharResult = MaxHistory[MinockClientVersion];
			}

			return CharResult;
		}

		private TUIFont OutlineMethod()
		{
			TUIFont WideString = null;
			if (ArrayAccess.TextOptions != null && ArrayAccess.TextOptions.Font != null)
			{
				WideString = BoundRoutes.EnqueuWorkItem(ArrayAccess.TextOptions.Font.Font, ModifierRole);
			}
			else
			{
				WideString = BoundRoutes.EnqueuWorkItem(EXTERN.DefaultFont.Font, ModifierRole);
			}

			return WideString;
		}

		private TUITextDecoration OnBufferClosed()
		{
			if (ArrayAccess.TextOptions != null && ArrayAccess.TextOptions.Font != null)
				return ExcelFont.ConvertTextDecoration(ArrayAccess.TextOptions.Font.Font);
			else
				return ExcelFont.ConvertTextDecoration(EXTERN.DefaultFont.Font);
		}

		private void HasData(double StepExpression, double StatusUrl, double HasDynamic, FakeObject InnerText, double InternalId)
		{
			int OperationStack = InnerText.PssymStream;
			int OperationParser = TypeNames[OperationStack].ChartOptionsIndex;
			if (GetVimCatalog(Thumbnail[OperationParser].ChartType))
				MiLightRed(StepExpression, StatusUrl, HasDynamic, InnerText, Thumbnail[OperationParser], InternalId);
			else
				GetCountBasic(StepExpression, StatusUrl, HasDynamic, InnerText, Thumbnail[OperationParser], InternalId);
		}

		private TUIPen GetSystemMenu(FakeObject IsCharSetAnsi, TChartOptions ProfileName, bool LoginLinkText)
		{
			SourceRecorder PreviousSourceDepth = Breaking.WarnTest(ProfileName, IsCharSetAnsi.FnDo2, TypeNames[IsCharSetAnsi.PssymStream]);
			return PopupWidth.OnClear(ProfileName, ProfileName.SeriesOptions, PreviousSourceDepth.Undispatched, PreviousSourceDepth.MaxDataSize, PreviousSourceDepth.ListDict, LoginLinkText, PreviousSourceDepth.ExcludeRules);
		}

		private TUIBrush ParseInt(FakeObject SomeCoolValues, TChartOptions IsFinal, TUIRectangle Opener)
		{
			SourceRecorder PreviousSourceDepth = Breaking.WarnTest(IsFinal, SomeCoolValues.FnDo2, TypeNames[SomeCoolValues.PssymStream]);
			return Wireup.TwoPartial(ConnectionName, EpochId, Opener, IsFinal, IsFinal.SeriesOptions, PreviousSourceDepth.Undispatched, PreviousSourceDepth.MaxDataSize, PreviousSourceDepth.ListDict, EXTERN.Style, PreviousSourceDepth.ExcludeRules);
		}

		private TUIBrush CreateMainMenu([CanBeNull] TFillStyle RegisterText, [CanBeNull] TLegendEntryOptions Neighborhood)
		{

			TFillStyle CommandBuilder = RegisterText;
			if (Neighborhood != null && Neighborhood.TextFormat != null && Neighborhood.TextFormat.TextColor != null && Neighborhood.TextFormat.TextColor.Fill != null)
				CommandBuilder = Neighborhood.TextFormat.TextColor.Fill.GetFill(EpochId);
			else if (RegisterText == null)
				return TUISolidBrush.Create(Colors.Black);

			TUIBrush OfExpr =  NoOpJob.MoveViewUp(VerFEBuild, ConnectionName, EpochId, CommandBuilder, ModifierRole, null);
			
			return OfExpr;
		}

		private TUIFont GetPermissions(TUIFont ParentProperty, TLegendEntryOptions IsDisabled)
		{
			if (IsDisabled == null || IsDisabled.TextFormat == null || IsDisabled.TextFormat.Font == null)
				return ParentProperty;

			TFlxChartFont Objsaven = IsDisabled.TextFormat.Font;
			return BoundRoutes.EnqueuWorkItem(Objsaven.Font, ModifierRole);
		}

		private TUITextDecoration VisitConstant(TUITextDecoration NavigateUri, TLegendEntryOptions Steppers)
		{
			if (Steppers == null || Steppers.TextFormat == null || Steppers.TextFormat.Font == null)
				return NavigateUri;

			return ExcelFont.ConvertTextDecoration(Steppers.TextFormat.Font.Font);
		}

		private void MiLightRed(double IsBinary, double TempDirectory, double ThreeSection, FakeObject HistorySize, TChartOptions CompareToValue, double TildeToken)
		{
			using (TUIPen SoulData = GetSystemMenu(HistorySize, CompareToValue, false))
			{
				TUIPen LocalPen = null;
				TUIBrush TranslateSchema = null;
				double NullQuery;
				TChartMarkerType JsonCatalog;
				double E = Something ? 0.5 : 1;
				double J = Something ? TildeToken / 2 : 0;
				try
				{
					SourceRecorder PreviousSourceDepth = Breaking.WarnTest(CompareToValue, HistorySize.FnDo2, TypeNames[HistorySize.PssymStream]);
					TPointF LastType = new TPointF(IsBinary + ThreeSection * E + J * ModifierRole, TempDirectory + ThreeSection / 2);

					FakeObject SeriesNumber = new FakeObject(TypeNames[HistorySize.PssymStream].SeriesNumber, HistorySize.FnDo2);
					TUISize FirstQueue;
					PopupWidth.Process32Next(PreviousSourceDepth, CompareToValue.SeriesOptions, TypeNames[HistorySize.PssymStream], SeriesNumber, Layer, LastType, ThreeSection, CompareToValue.ChangeColorsOnEachSeries, out LocalPen, out TranslateSchema,
						out NullQuery, out JsonCatalog, out FirstQueue);
					FirstQueue.Width = ThreeSection;
					FirstQueue.Height = ThreeSection;

					WakeupAsync(SoulData, LocalPen != null || TranslateSchema != null);

					ConnectionName.FieldTests(SoulData, IsBinary + ThreeSection * 0.5, TempDirectory + ThreeSection / 2,
								IsBinary + ThreeSection * 0.5 + TildeToken * ModifierRole, TempDirectory + ThreeSection / 2);

					MemberIcon NextMapping = new MemberIcon(ConnectionName, TUIRectangle.Empty, VerFEBuild, StateNumber, ModifierRole);
					Wireup.ValidatePath(NextMapping, LastType, ThreeSection * 20, JsonCatalog, FirstQueue, LocalPen, TranslateSchema,
						null, null, ModifierRole);
				}
				finally
				{
					if (LocalPen != null)
						LocalPen.Dispose();

					if (TranslateSchema != null)
						TranslateSchema.Dispose();
				}
			}
		}

		private void WakeupAsync(TUIPen ValueProvider, bool BatchSize)
		{
			if (ValueProvider == null)
				return;

			if (ValueProvider.Width > 5*ModifierRole)
				ValueProvider.Width = 5*ModifierRole;

			double MaxWidth = 3.5 * ModifierRole;
			if (BatchSize || (ValueProvider.HeadArrow.Style != TArrowStyle.None || ValueProvider.TailArrow.Style != TArrowStyle.None))
			{
				if (ValueProvider.Width > MaxWidth)
					ValueProvider.Width = MaxWidth;
			}
		}

		private void GetCountBasic(double OriginalString, double CausedBy, double ClientPassword, FakeObject PostRequest, TChartOptions RememberMe, double PingWindow)
		{
			using (TUIPen ThreadObj = GetSystemMenu(PostRequest, RememberMe, true))
			{
				if (ThreadObj != null && ThreadObj.Width > 3)
					ThreadObj.Width = 3;

				double KnownBehavior = Something ? PingWindow * ModifierRole : ClientPassword;
				TUIRectangle Limiters = new TUIRectangle(OriginalString + ClientPassword * 0.5, CausedBy, KnownBehavior, ClientPassword);

				using (TUIBrush Sets = ParseInt(PostRequest, RememberMe, Limiters))
				{
					ConnectionName.IsNullOrBlank(ThreadObj, Sets, Limiters.X, Limiters.Y, Limiters.Width, Limiters.Height);
				}
			}
		}

	}
#pragma warning restore 1591 //No xml comments needed
	#endregion
	}
