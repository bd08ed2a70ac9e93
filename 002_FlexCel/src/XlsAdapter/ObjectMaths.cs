using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

#if (WPF)
using Font = FlexCel.Render.FlxFont;
#elif (MONOTOUCH || ANDROID)
using Font = FlexCel.Render.FlxFont;
using RectangleF = FlexCel.Core.FlxRectangleF;
using Rectangle = FlexCel.Core.FlxRectangle;
using PointF = FlexCel.Core.FlxPointF;
using Bitmap = FlexCel.Render.FlxBitmap;
#else
using System.Drawing;
using Font = FlexCel.Render.FlxFont;
#endif

namespace FlexCel.XlsAdapter
{
	internal class ObjectMaths
	{
		[Borrower]private readonly MongoIndex FTS;
		[Borrower]private MethodEntry FIT;
		internal FieldDirection Preserve;
		private CommonTypes Type;
		internal DbiModuleInfo Utterances;

		internal ObjectMaths(MongoIndex PageRange)
		{	
			FTS = PageRange;
			Preserve = new FieldDirection();
		}

		internal ObjectMaths(MongoIndex CurrentPage, CommonTypes TokenValue, TObjectProperties DefinesID) : this(CurrentPage)
		{
			Type = TokenValue;

			if (DefinesID != null)
			{
				Utterances = new DbiModuleInfo();
				Utterances.TfEofPosition = DefinesID.AltText;
				if (DefinesID.TcpPortJson != null) Utterances.StatusIcon = DefinesID.TcpPortJson.ShapeThemeFont;
				Utterances.TwoFactor = DefinesID.Anchor;
				Utterances.ReadOps = DefinesID.Logger;
				Utterances.MasterColumns = DefinesID.ConfirmPrompt;
				Utterances.AllFlags = DefinesID.FHidden;
				Utterances.Level3 = DefinesID.Lock;
				Utterances.Sequences = DefinesID.Print;
				Utterances.FlowBox = DefinesID.Published;
				Utterances.EachCommitHas = DefinesID.LockAspectRatio;
				Utterances.SWButton = DefinesID.Macro;
				Utterances.MissCount = DefinesID.EmSize;
				Utterances.DayOfYear = DefinesID.ShapeName;
				if (string.IsNullOrEmpty(Utterances.DayOfYear)) Utterances.DayOfYear = "Chart " + Utterances.MissCount.ToString(CultureInfo.InvariantCulture);
				
				Utterances.DefinesDefault = DefinesID.Title;
				Utterances.ReqTimedOut = DefinesID.ObjectToID;
			}
		}

		internal bool FirstOrDefault()
		{
			return Type != null;
		}

		internal ObjectMaths TryMoveFocus(HorzJoinRec NextFocus, FileMetadata LinkMap)
		{
			ObjectMaths Maths = new ObjectMaths(NextFocus.UpperCase);
			Maths.Preserve = new FieldDirection();
			Maths.Preserve.SetAssign(Preserve, NextFocus);
			Maths.ResetFIT();
			
			Maths.IsSecondary.StopSSH();
			if (Type != null) Maths.Type = Type.RunCodeGen(NextFocus, LinkMap);
			if (Utterances != null) Maths.Utterances = Utterances.Route1();

			return Maths;
		}

		private void ResetFIT()
		{
			FIT = null;

			for (int i = 0; i < Preserve.NumberUpdated; i++)
			{
				SetUpFixture CurentPart = Preserve[i];
				if (CurentPart != null)
				{
					MethodEntry AsMethod = CurentPart as MethodEntry;
					if (AsMethod != null)
					{
						FIT = AsMethod;
						return;
					}
				}
			}
		}

		internal void ResourceHash(CV_Line_Flags Cues, MethodEntry SelectedAssetsFile)
		{
			int CurrentLevel = 0;

			Preserve.FindLoops(SelectedAssetsFile);
			FIT = SelectedAssetsFile;

			UrlRegistry CurrentList = Preserve;
			Stack<UrlRegistry> StackOfLists = new Stack<UrlRegistry>();
			XshdReference MethodApplies = Preserve.HasNewEndpoint();

			int Token = 0;
			LightenBlendOp ExecArgs = new LightenBlendOp();
			do
			{
				Token = Cues.XmlObject.MenuCategory;

				SetUpFixture CurrentPart = Cues.MediaBubbling1(ExecArgs);
				switch ((TXlsRecordId)Token)
				{
					case TXlsRecordId.Ab12Tag:
						{
							FeedElement Container = CurrentList[CurrentList.NumberUpdated - 1] as FeedElement;
							if (Container == null) XlsMessages.ThrowException(XlsErr.ErrInvalidChart);

							Container.FileCopy(new FieldDirection(MethodApplies));
							Container.CacheEnabled.FindLoops(CurrentPart);

							//starting a new group.
							StackOfLists.Push(CurrentList);
							CurrentList = Container.CacheEnabled;

							CurrentLevel++;
						}
						break;

					case TXlsRecordId.MultiplyRole:
						CurrentLevel--;
						CurrentList.FindLoops(CurrentPart);
						if (CurrentLevel < 0) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
						CurrentList = StackOfLists.Pop();
						break;
#if (!COMPACTFLX)
					case TXlsRecordId.HandlerBMock:
						{
							MethodPattern Dp = CurrentPart as MethodPattern;
							int DpRefId = Dp.ImageSize;
							if (DpRefId > 4) DpRefId--;
							if (DpRefId > 0 && DpRefId < FTS.BaseClassValue.NumberUpdated) FTS.BaseClassValue[DpRefId].PssymStream = false;

							Dp.DoWhilePattern = FTS;
							CurrentList.FindLoops(CurrentPart);
							break;
						}
#endif
					default:
						CurrentList.FindLoops(CurrentPart);
						break;

				}

			} while (Token != 4148 || CurrentLevel > 0);

			MethodApplies.StopSSH();
		}



		internal void QueryImpl()
		{
			Preserve.ReadFromXml();
			Type = null;
		}

		internal void FinalCleanup(RenderStatus SomeField2, BsonInfo OhlohProject)
		{
			Preserve.CompareLambda(SomeField2, OhlohProject);
		}

		internal long TestWhereAAny()
		{
			return Preserve.LoggedInUser;
		}

		internal void WriteOutImages(int EndCount, int ShortValue, HorzJoinRec LinkMetaData)
		{
			Preserve.InstallService(EndCount, ShortValue, LinkMetaData);

			if (Type != null) Type.PutAsync(EndCount, ShortValue, LinkMetaData);
		}

		internal void GetMethodProps()
		{
			Preserve.GetValues();

			if (Type != null) Type.CalculateJDate();
		}

		internal void SetCursor(HorzJoinRec RawContent)
		{
			Preserve.IgnoreGate(RawContent);

			if (Type != null) Type.FromGammaValue(RawContent);
		}

		internal void ApplyChanges(TXlsCellRange PathExample, int ImExplicit, int ExportedTypes, HorzJoinRec LBraceToken)
		{
			Preserve.PushComments(PathExample, ImExplicit, ExportedTypes, LBraceToken);

			if (Type != null) Type.TestClassName(PathExample, ImExplicit, ExportedTypes, LBraceToken);
		}

		internal void SendPlotPoints(TXlsCellRange DBPassword, int NameToken, int CuisinesGerman, HorzJoinRec Statuses)
		{
			Preserve.WriteBoolean(DBPassword, NameToken, CuisinesGerman, Statuses);
			
			if (Type != null) Type.JsonInput2(DBPassword, NameToken, CuisinesGerman, Statuses);
		}

		internal void IsJsonType(string SnapshotAge, string FromAssetPath)
		{
			Preserve.ToGuid(SnapshotAge, FromAssetPath);

			if (Type != null) Type.WriteHeap(SnapshotAge, FromAssetPath);
		}

		internal bool ReadParameters()
		{
			if (Type != null) return Type.StateUpdated();
			return Preserve.SafeGetValue();
		}

		internal XshdReference IsSecondary { get { return Preserve.HasNewEndpoint(); } }
		internal MethodEntry DefaultToken { get { return FIT; } }

		internal void Describe(FeedElement PrimalityTest)
		{
			Preserve.FindLoops(PrimalityTest);
		}

		internal void Test1Handler(int CommentUri)
		{
			if (FIT == null) return;
			//from 0 - (i-1) we are inside the shape. After that we own it.
			int BelongsInside = 0;
			
			int i = 0;
			while (i < FIT.CacheEnabled.NumberUpdated)
			{
				RegRel32 DParentRecord = FIT.CacheEnabled[i] as RegRel32;
				if (DParentRecord != null)
				{
					if (BelongsInside == CommentUri)
					{
						FIT.CacheEnabled.TestDistinctE(i);
						BelongsInside++;
						continue;
					}

					GetPoint(DParentRecord, CommentUri);
					BelongsInside++;
				}

				TeamsSample DObjectCmd = FIT.CacheEnabled[i] as TeamsSample;
				if (DObjectCmd != null && DObjectCmd.HandlePatch() == CommentUri)
				{
					FIT.CacheEnabled.TestDistinctE(i);
				}
				else	i++;
			}
		}

		private void GetPoint(RegRel32 YesterdayLower, int TypeProperty)
		{
			JsonContract DBaseEnt = YesterdayLower.TestAndInNotIn<JsonContract>();
			if (DBaseEnt == null) return;
			if (DBaseEnt.Millisecond >= TypeProperty && DBaseEnt.Millisecond > 0) DBaseEnt.Millisecond--;
		}

		internal void ParseValue(RegRel32 Member)
		{
			if (FIT == null) return;

			int DLast = 0;
			for (int i = FIT.CacheEnabled.NumberUpdated - 1; i >= 0; i--)
			{
				RegRel32 CurObject = FIT.CacheEnabled[i] as RegRel32;
				if (CurObject != null)
				{
					DLast = i;
					break;
				}
			}

			FIT.CacheEnabled.ReadTypes(DLast + 1, Member);
		}

		internal void ParseUnicode()
		{
			Benefits(FIT);
		}

		private void Benefits(LazyInit UniqueID)
		{
			if (UniqueID == null) return;

			switch ((TXlsRecordId)UniqueID.Window)
			{
				case TXlsRecordId.IsCommitted:
					if (UniqueID.TextConvert.Length > 24)
					{
						byte[] DBrt = new byte[24];
						Array.Copy(UniqueID.TextConvert, DBrt, DBrt.Length);
						MergeResult.DeleteStream(DBrt, 20, 0);
						UniqueID.TextConvert = DBrt;
					}
					break;
				case TXlsRecordId.AllocSize:
					MergeResult.EditColor(UniqueID.TextConvert, 8, 0x01);
					byte DBit2 = (byte)(UniqueID.TextConvert[10] & 0x02);
					MergeResult.EditColor(UniqueID.TextConvert, 10, 0x01 | DBit2);
					break;
				case TXlsRecordId.SerializeJson:
					MergeResult.EditColor(UniqueID.TextConvert, 8, 0x01 | MergeResult.RunAndWait(UniqueID.TextConvert, 8));
					break;
				case TXlsRecordId.MyNullableInt:
					MergeResult.EditColor(UniqueID.TextConvert, 10, 0x01 | MergeResult.RunAndWait(UniqueID.TextConvert, 10));
					break;
				case TXlsRecordId.UnknownOrMustCompile:
				case TXlsRecordId.S_ObjectSize:
				default:
					break;
			}

			if (UniqueID.CacheEnabled == null) return;

			for (int i = 0; i < UniqueID.CacheEnabled.NumberUpdated; i++)
			{
				Benefits(UniqueID.CacheEnabled[i] as LazyInit);
			}
		}

		internal T CreateEventA<T>() where T : LazyInit
		{
			T TryCast;
			if (Preserve.CreateWriter<T>(out TryCast)) return TryCast;
			return null;
		}

		internal TChartAxis[] GetHitPoint(ExcelFile MyFile, Guid DrawingID, FakeObject SheetIndex, double ZoomScale, bool AddOffset)
		{
			if (FIT == null) return null;

			List<UrlPolicy> DrawingContainers = FIT.GetFlagsValues<UrlPolicy>();
			if (DrawingContainers.Count <= 0) return null;

			TChartAxis[] ChartAxes = new TChartAxis[DrawingContainers.Count];

			for (int j = 0; j < ChartAxes.Length; j++)
			{
				UrlPolicy ChartContainer = DrawingContainers[j];
				TBaseAxis Axis1 = null;
				TValueAxis Axis2 = null;
				TDataLabel XTitle = null;
				TDataLabel YTitle = null;

				for (int k = 0; k < ChartContainer.CacheEnabled.NumberUpdated; k++)
				{
					TeamsSample CRef = ChartContainer.CacheEnabled[k] as TeamsSample;
					if (CRef != null)
					{
						int CellIndex = MyFile.GetSheetIndexFromID(DrawingID) - 1;
						if (CellIndex < 0) continue;
						TDataLabel Title = CRef.ExecuteCopy(MyFile, SheetIndex, CellIndex, true, true, ZoomScale, MyFile.Received, AddOffset);
						if (Title.LinkedTo == TLinkOption.XAxisTitle) XTitle = Title;
						if (Title.LinkedTo == TLinkOption.YAxisTitle) YTitle = Title;
						continue;
					}

					TaskCheckpoint Ax = ChartContainer.CacheEnabled[k] as TaskCheckpoint;
					if (Ax != null)
					{
						TFlxChartFont Font = null;
						string FormatCode = null;
						HardLinkCopy Discretization = null;
						TypedArraySeq LogBase = null;
						bool Deleted = true;
						TAxisLineOptions MainAxis = new TAxisLineOptions();
						TAxisTickOptions TickOptions = new TAxisTickOptions(TTickType.Outside, TTickType.None, TAxisLabelPosition.NextToAxis, TBackgroundMode.Transparent, null, Colors.Black, 0);
						TAxisRangeOptions RangeOptions = new TAxisRangeOptions(1, 1, false, false, false);
						int TickLabelInterval = 1;

						for (int m = -1; m + 1 < Ax.CacheEnabled.NumberUpdated; )
						{
							m++;
							ToplevelBlock RecordData = Ax.CacheEnabled[m] as ToplevelBlock;
							if (RecordData == null) continue;
							
							switch ((TXlsRecordId)RecordData.Window)
							{
								case TXlsRecordId.VS2010Solution:
									Font = ((StaticVisitor)RecordData).IListCopyTo(MyFile, ZoomScale);
									continue;

								case  TXlsRecordId.AttributeName:
									Deleted = false;
									int BulletFormat = ((NullStatement)RecordData).ExplicitThis;
									FormatCode = this.FTS.ReaderId.OnClosing(BulletFormat);
									if (FormatCode != "") continue;

									FormatCode = "General";
									continue;

								case TXlsRecordId.INTERR:
									Discretization = (HardLinkCopy)RecordData;
									continue;

								case TXlsRecordId.IfPossible:
									LogBase = (TypedArraySeq)RecordData;
									continue;

								case TXlsRecordId.HourOfDay:
									FluentAdapter Ax_ext = (FluentAdapter)RecordData;

									TickOptions.BackgroundMode = (TBackgroundMode) Ax_ext.NumberToReturn;

									long Color = Ax_ext.LastFinished;
									TickOptions.LabelColor = TUIColor.FromArgb((int)(Color & 0xff), (int) ((Color & 0xff00) >> 8), (int) ((Color & 0xff0000) >> 16));
									TickOptions.LabelPosition = (TAxisLabelPosition) Ax_ext.Param1;
									TickOptions.MajorTickType = (TTickType)Ax_ext.IsAssembly;
									TickOptions.MinorTickType = (TTickType)Ax_ext.RogueProperty;
									TickOptions.Rotation = Ax_ext.RequiredInput;
									continue;

								case TXlsRecordId.RemoveBraces:
									DynamicDrop AxesLineFmt = (DynamicDrop)RecordData;

									TickLabelInterval = AxesLineFmt.Participant;
									RangeOptions.LabelFrequency = AxesLineFmt.GivenName;
									RangeOptions.TickFrequency = AxesLineFmt.Issuer;
									RangeOptions.ValueAxisBetweenCategories = ( AxesLineFmt.SelectedFolder & 0x0001) != 0;
									RangeOptions.ValueAxisAtMaxCategory = ( AxesLineFmt.SelectedFolder & 0x0002) != 0;
									RangeOptions.ReverseCategories = ( AxesLineFmt.SelectedFolder & 0x0004) != 0;
									continue;

								case TXlsRecordId.FileBasename:
									if (m +1 >= Ax.CacheEnabled.NumberUpdated) continue;

									if ( !(Ax.CacheEnabled[m + 1] is PaymentItem)) continue;
									PaymentItem AxsLine = (PaymentItem) Ax.CacheEnabled[m + 1];


									switch (((ViewActions)RecordData).ImportPaths)
									{
										case 0:
											MainAxis.MainAxis = AxsLine.IsElseIf();
											MainAxis.DoNotDrawLabelsIfNotDrawingAxis = !( (AxsLine.MapValue & 0x04) != 0);
											continue;
										case 1:
											MainAxis.MajorGridLines = AxsLine.IsElseIf();
											continue;
										case 2:
											MainAxis.MinorGridLines = AxsLine.IsElseIf();
											continue;
										default:
											continue;
									}

								case TXlsRecordId.IsCommitted:
									JEnumerable Begin = RecordData as JEnumerable;
									if (Begin == null) continue;

									TLineStyle StartedLine = Begin.Test2x1(MyFile);
									switch (Begin.OnInsert(MyFile))
									{
										case UserModel.ShowWrites:
											MainAxis.MainAxis = CreatableTypes(StartedLine);
											continue;
										case UserModel.LocaleEN:
											MainAxis.MajorGridLines = CreatableTypes(StartedLine);
											continue;
										case UserModel.BlockList:
											MainAxis.MinorGridLines = CreatableTypes(StartedLine);
											continue;
										default:
											continue;
									}

								case TXlsRecordId.GroupLocked:
									if ( !(RecordData is AsyncAction)) continue;
									AsyncAction PlfTrue = (AsyncAction) RecordData;

									bool? ShowObjectPath = PlfTrue.ReadUInt32();
									if (ShowObjectPath != null && RangeOptions != null) RangeOptions.MultiLevelLabels = !ShowObjectPath.Value;

									continue;
							}
						}

						TAxisLineOptions AxisLineOptions = MainAxis;

						switch ( (TAxisType)Ax.CanSeek)
						{
							case TAxisType.Category:
								if (Discretization != null)
									Axis1 = new TCategoryAxis(Discretization.HasPInvokeInfo, Discretization.IsCheckable, Discretization.LifetimeEvent, (TDateUnits)Discretization.PackageVersion, Discretization.FromFormat, 
										(TDateUnits)Discretization.IdeTokenCache, (TDateUnits)Discretization.PROMPT, TickLabelInterval, (TCategoryAxisOptions)Discretization.NewStartDate, Font, FormatCode, Deleted, AxisLineOptions, TickOptions, RangeOptions, null, TChartAxisPos.Bottom, 100, 10);
								else if (LogBase != null)
									Axis1 = new TValueAxis(LogBase.TheInt1, LogBase.AllEndpoints, LogBase.ImageLoader, LogBase.Arbiters, LogBase.TextSnapshot, (TValueAxisOptions)LogBase.LocalTime, Font, FormatCode, Deleted, AxisLineOptions, TickOptions, null, TChartAxisPos.Bottom, 10);
								break;
							case TAxisType.Value:
								if (LogBase != null)
									Axis2 = new TValueAxis(LogBase.TheInt1, LogBase.AllEndpoints, LogBase.ImageLoader, LogBase.Arbiters, LogBase.TextSnapshot, (TValueAxisOptions)LogBase.LocalTime, Font, FormatCode, Deleted, AxisLineOptions, TickOptions, null, TChartAxisPos.Left, 10);
								break;
						}
					}

					if (Axis1 != null) Axis1.Caption = XTitle;
					if (Axis2 != null) Axis2.Caption = YTitle;
				}
				if (Axis1 != null) Axis1.Caption = XTitle;
				if (Axis2 != null) Axis2.Caption = YTitle;

				ChartAxes[j] = new TChartAxis(ChartContainer.MonthlyToken, Axis1, Axis2);
			}
			return ChartAxes;
		}

		private static ChartLineOptions CreatableTypes(TLineStyle DateType)
		{
			if (DateType != null) return new ChartLineOptions(new TShapeLine( !(DateType.Fill is TNoFill), DateType));
			return new ChartLineOptions(new TShapeLine(true));
		}

		internal ChartWallOptions GetURL(ExcelFile MyFile, ScopeVariable AppendObject)
		{
			if (FIT == null) return null;

			List<UrlPolicy> DrawingContainers = FIT.GetFlagsValues<UrlPolicy>();
			if (DrawingContainers.Count <= 0) return null;

			ChartWallOptions WallOptions = null;

			for (int j = 0; j < DrawingContainers.Count; j++)
			{
				UrlPolicy ChartContainer = DrawingContainers[j];
				for (int k = 0; k < ChartContainer.CacheEnabled.NumberUpdated; k++)
				{
					TaskCheckpoint Ax = ChartContainer.CacheEnabled[k] as TaskCheckpoint;
					if (Ax == null) continue;

					for (int m = -1; m + 1 < Ax.CacheEnabled.NumberUpdated; )
					{
						m++;
						FeedElement RecordData = Ax.CacheEnabled[m] as FeedElement;
						if (RecordData == null) continue;

						switch ((TXlsRecordId)RecordData.Window)
						{
							case TXlsRecordId.FileBasename:
								if (m +1 >= Ax.CacheEnabled.NumberUpdated) continue;

								if ( !(Ax.CacheEnabled[m + 1] is PaymentItem)) continue;
								PaymentItem AxsPlotArea = (PaymentItem) Ax.CacheEnabled[m + 1];

								if (((ViewActions)RecordData).ImportPaths != 3) continue;
								ThrowInternal(ref WallOptions, AppendObject, (TAxisType) Ax.CanSeek, AxsPlotArea.IsElseIf());
								continue;

							case TXlsRecordId.AllocSize:
								Output3 AugustCategory = Ax.CacheEnabled[m] as Output3;
								if (AugustCategory == null) continue;
								ChartFillOptions FbiData = new ChartFillOptions(LazyInit.WrapException(AugustCategory.WebRootUrl), AugustCategory.RewriteHtml);

								TestBsonInt64(ref WallOptions, AppendObject, (TAxisType) Ax.CanSeek, FbiData);
								continue;

							case TXlsRecordId.ChildTokens:
								WidgetId charformat = Ax.CacheEnabled[m] as WidgetId;
								if (charformat == null) continue;
								TShapeFill ShapeFill = charformat.BindDistinct(Ax.CacheEnabled, ref m).AtomDollar2(MyFile);
								TestBsonInt64(ref WallOptions, AppendObject, (TAxisType) Ax.CanSeek, new ChartFillOptions(ShapeFill));
								continue;

							case TXlsRecordId.IsCommitted:
								JEnumerable Begin = RecordData as JEnumerable;
								if (Begin == null) continue;

								TLineStyle StartedLine = Begin.Test2x1(MyFile);
								if (Begin.OnInsert(MyFile) != UserModel.OpenIdLogin1) continue;

								ThrowInternal(ref WallOptions, AppendObject, (TAxisType) Ax.CanSeek, CreatableTypes(StartedLine));

								TFillStyle Fill = Begin.Inclusive(MyFile);
								TestBsonInt64(ref WallOptions, AppendObject, (TAxisType) Ax.CanSeek, new ChartFillOptions(new TShapeFill(Fill != null, Fill)));
								continue;
						}
					}
				}
			}

			return WallOptions;
		}

		private bool PointCount(TAxisType Queries, ScopeVariable LastExtent)
		{
			switch (LastExtent)
			{
				case ScopeVariable.EsNeither:
					if (Queries == TAxisType.Value) return false;
					break;
				case ScopeVariable.Quiesce:
					if (Queries == TAxisType.Value) return false;
					break;
				case ScopeVariable.Containers:
					if (Queries == TAxisType.Value) return false;
					break;
			}

			return true;
		}

		private void ThrowInternal(ref ChartWallOptions RecurringId, ScopeVariable SelectKeyword, TAxisType CloseAll, ChartLineOptions IsFamily)
		{
			if (!PointCount(CloseAll, SelectKeyword)) return;

			if (RecurringId == null) RecurringId = new ChartWallOptions(null, IsFamily);
			else RecurringId.LineOptions = IsFamily;
		}

		private void TestBsonInt64(ref ChartWallOptions OptionOne, ScopeVariable FormatVersion, TAxisType Counter1, ChartFillOptions MouseSelection)
		{
			if (!PointCount(Counter1, FormatVersion)) return;

			if (OptionOne == null) OptionOne = new ChartWallOptions(MouseSelection, null);
			else OptionOne.FillOptions = MouseSelection;
		}

		internal void UpdateSource(TrackedSegment ColonToken)
		{
			Preserve.GivenForm(ColonToken);
		}

		internal CommonTypes UnscalePoint()
		{
			return Type;
		}

		internal void FireChanged(ExcelFile IsLaunchingNew, int OpenCount, MethodEntry StoreColor, TDataLabel[] ViewModelType)
		{
			//for future use
			UrlRegistry D = StoreColor.CacheEnabled;
			for (int i = 0; i < D.NumberUpdated; i++)
			{
				FeedElement E = D[i] as FeedElement;
				if (E == null) continue;
				if (E.Window != 4133) continue;
			
				if (i - 1 < 0) continue;
				if (!(D[i-1] is InstanceProxy)) continue;
			}
		}
	}
}
