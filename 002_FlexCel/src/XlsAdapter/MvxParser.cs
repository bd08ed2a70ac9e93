/*
 * Holds a chart's record list and optional companion objects, and turns those records into axis
 * and wall settings. Records are kept in Deserializer, and the first JaggedArray among them is
 * remembered in MinSpin. The axis and wall builders read MinSpin's children and return null when
 * it is unset. Many editing calls first update Deserializer and then repeat the same call on
 * LineTop when one exists. SetHoleState loads nested records from a reader, GetDiagnostics makes a
 * copy bound to another MvxImageCache, and VisitFieldSig, IAmSomeMethod and SwitchMode6 rewrite
 * records in place.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal class MvxParser
	{
		#region Variables
		[Borrower]
		private readonly IsNotPartial Workers;
		/// <summary>
		/// Top-level record list; every loading, copying and editing path starts here.
		/// </summary>
		internal EvalState Deserializer;
		[Borrower]
		private JaggedArray MinSpin;
		/// <summary>
		/// Optional companion that receives the same edit calls as Deserializer; when set, GetAsync
		/// answers from it instead.
		/// </summary>
		private TXlsxPieChartBase LineTop;
		internal ScrollUtils ReadAccess;
		#endregion

		internal MvxParser(IsNotPartial LanguageParser)
		{
			Workers = LanguageParser;
			Deserializer = new EvalState();
		}

		/// <summary>
		/// ReadAccess is only created when object properties are supplied; otherwise it stays null
		/// and GetDiagnostics copies nothing for it.
		/// </summary>
		internal MvxParser(IsNotPartial ResolutionUsec, TXlsxPieChartBase Backend, TObjectProperties HttpSession): this(ResolutionUsec)
		{
			LineTop = Backend;
			if (HttpSession != null)
			{
				ReadAccess = new ScrollUtils();
				ReadAccess.EsNeither = HttpSession.AltText;
				if (HttpSession.NotInScriipt != null)
                {
					ReadAccess.TimePrompt = HttpSession.NotInScriipt.ShapeThemeFont;
				}
				ReadAccess.ThisBinding = HttpSession.Anchor ;
				ReadAccess.HeadOfTf = HttpSession.Predecessors;
				ReadAccess.Packages = HttpSession.StandAlone;
				ReadAccess.UnknownBang = HttpSession.FHidden;
				ReadAccess.HttpPortEnv = HttpSession.Lock;
				ReadAccess.NoContent = HttpSession.Print;
				ReadAccess.ASSIGN = HttpSession.Published;
				ReadAccess.StateInEquals = HttpSession.LockAspectRatio;
				ReadAccess.DoNotAllow = HttpSession.Macro;
				ReadAccess.REMOVE = HttpSession.BitwiseMask;
				ReadAccess.ExcludeRules = HttpSession.ShapeName;
				// With no shape name, a name is built from REMOVE using invariant digits, so
				// REMOVE 3 gives "Chart 3" under any culture.
				if (string.IsNullOrEmpty(ReadAccess.ExcludeRules)) ReadAccess.ExcludeRules = "Chart "+ReadAccess.REMOVE.ToString(System.Globalization.CultureInfo.InvariantCulture);
				ReadAccess.ReplyUrl = HttpSession.Title;
				ReadAccess.FileVersion = HttpSession.TheFubuRequest;
			}
		}

		internal bool MarkType()
		{
			return LineTop != null;
		}

		/// <summary>
		/// The copy gets its own EvalState filled from this one through TypeToString, then looks up
		/// its own MinSpin so it never points into this object's records. LineTop and ReadAccess
		/// are copied only when present.
		/// </summary>
		internal MvxParser GetDiagnostics(MvxImageCache IsSpecialName, Department OpenMethods)
		{
			var SearchCacheResults = new MvxParser(IsSpecialName.UnaryAddress);
			
			SearchCacheResults.Deserializer = new EvalState();
			SearchCacheResults.Deserializer.TypeToString(Deserializer, IsSpecialName);
			SearchCacheResults.GetValueType();
			var RoomStatus = SearchCacheResults.LastFinished;
			RoomStatus.GetJsonPath();
			if (LineTop != null) SearchCacheResults.LineTop = LineTop.AddAsMaster(IsSpecialName, OpenMethods);
			if (ReadAccess != null) SearchCacheResults.ReadAccess = ReadAccess.CopyDivRem();
		
			return SearchCacheResults;
		}

		/// <summary>
		/// Scans only the top level and stops at the first JaggedArray; nested ones are not
		/// searched, and MinSpin stays null when there is none.
		/// </summary>
		private void GetValueType()
		{
			MinSpin = null;
			for (int i = 0; i < Deserializer.Changing; i++)
			{
				Shortie Ghost2 = Deserializer[i];
				if (Ghost2 != null)
				{
					if (Ghost2 is JaggedArray RtfSource) {MinSpin = RtfSource; return; }
				}
			}
		}

		/// <summary>
		/// LoginName is added first and becomes MinSpin, then records are read until the outermost
		/// begin/end pair closes. A KeepCommit record opens a nested level inside the last record
		/// added, which must be an AccountStrings. A DocumentEnd record is added to the current
		/// level before the parent level is restored. The loop exits on the DocumentEnd that brings
		/// the depth back to 0, so the input has to open a level before its first end record.
		/// </summary>
		internal void SetHoleState(EnableAll IsStaticCall, JaggedArray LoginName)
		{
			int Smallest = 0;
			Deserializer.TestMapByte(LoginName);
			MinSpin = LoginName;

			ReplayNetwork JustChars = Deserializer;
			Stack<ReplayNetwork> AbortLogCb = new Stack<ReplayNetwork>();
			CurvesDialog IsMissing = Deserializer.X86Module();
			int OnVote = 0;
			var Recipient = new ConditionType();

			do
			{
				// The record type is read before TriggerInvoke, so each branch below acts on the
				// record that TriggerInvoke then returns.
				OnVote = IsStaticCall.EmptySelection.Combine;
				Shortie SearchPhrase = IsStaticCall.TriggerInvoke(Recipient);
				if (OnVote == (int)MedianData.KeepCommit)
				{
					AccountStrings Untracked = JustChars[JustChars.Changing - 1] as AccountStrings;
					if (Untracked == null) XlsMessages.ThrowException(XlsErr.ErrInvalidChart);
					// The child list starts from a new EvalState built on IsMissing, the same
					// object that GetJsonPath is called on once loading ends.
					Untracked.GetObjectIndex(new EvalState(IsMissing));
					Untracked.IsEverAssigned.TestMapByte(SearchPhrase);
					// The current level is saved so that the matching end record can return to it.
					AbortLogCb.Push(JustChars);
					JustChars = Untracked.IsEverAssigned;
					Smallest++;
				}
				else if (OnVote == (int)MedianData.DocumentEnd)
				{
					Smallest--;
					JustChars.TestMapByte(SearchPhrase);
					// A depth below zero means an end record came without a matching begin, and
					// ErrExcelInvalid is raised before Pop is reached with nothing on the stack.
					if (Smallest < 0) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					JustChars = AbortLogCb.Pop();
				}
				else if (OnVote == (int)MedianData.ReadWrite)
				{
					FormPrompt TestAmount = SearchPhrase as FormPrompt;
					int TtlSeconds = TestAmount.AsNullableGuid;
					// Values above 4 are lowered by one, so 6 refers to entry 5, while 1 to 4 are
					// used unchanged.
					if (TtlSeconds > 4) TtlSeconds--;
					// Only indexes from 1 up to the list's count minus one are marked; 0 and
					// values out of range are left alone.
					if (TtlSeconds > 0 && TtlSeconds < Workers.ExplicitThis.Changing)
                    {
						Workers.ExplicitThis[TtlSeconds].Nodes = false;
					}
					TestAmount.ScrollMode = Workers;
					JustChars.TestMapByte(SearchPhrase);
				}
				else JustChars.TestMapByte(SearchPhrase);
			}
			while (OnVote != (int)MedianData.DocumentEnd || Smallest > 0);

			IsMissing.GetJsonPath();
		}

		/// <summary>
		/// Calls EditColor on the record list and drops LineTop, so later edits and GetAsync use
		/// Deserializer alone.
		/// </summary>
		internal void FloatToInteger()
		{
			Deserializer.EditColor();
			LineTop = null;
		}

		internal void MakeJoinText(PlainStylizer ValueIndex, ProdTypeB CallbackHash)
		{
			Deserializer.GetBitmap(ValueIndex, CallbackHash, 0);
		}

		internal long SendHelpPage()
		{
			return Deserializer.AddedItems;
		}

		internal void OnAdded(int LongPrimitiveN, int MailSourceType, MvxImageCache MemoSaveFail)
		{
			Deserializer.CombinedAsset(LongPrimitiveN, MailSourceType, MemoSaveFail);
			if (LineTop != null) LineTop.GetBaseMembers(LongPrimitiveN, MailSourceType, MemoSaveFail);
		}

		internal void ReadInt32()
		{
			Deserializer.SortArray();
			if (LineTop != null) LineTop.IsAltGr();
		}

		internal void DELETE(MvxImageCache IsInteger)
		{
			Deserializer.FindSetting(IsInteger);
			if (LineTop != null) LineTop.ToProperty(IsInteger);
		}

		internal void DoRotate(TXlsCellRange ChangeSets, int DefaultAnswer, int Values4, MvxImageCache SetIsSpecified)
		{
			Deserializer.UnbindRoot(ChangeSets, DefaultAnswer, Values4, SetIsSpecified);
			if (LineTop != null) LineTop.StructBasic(ChangeSets, DefaultAnswer, Values4, SetIsSpecified);
		}

		internal void ParseInt32(TXlsCellRange OpenFailed, int AsDateTime, int WeeklyToken, MvxImageCache Topics)
		{
			Deserializer.TestMapInt64(OpenFailed, AsDateTime, WeeklyToken, Topics);
			if (LineTop != null) LineTop.ApplyCondition(OpenFailed, AsDateTime, WeeklyToken, Topics);
		}

		internal void LoadNameIndex(string OffsetWidth, string CurrentHeader)
		{
			Deserializer.ForwardChar3(OffsetWidth, CurrentHeader);
			if (LineTop != null) LineTop.PatchAsync(OffsetWidth, CurrentHeader);
		}

		internal bool GetAsync()
		{
			// When LineTop exists it alone decides the answer, and the record list is not asked.
			if (LineTop != null) return LineTop.Substitute9();
			return Deserializer.IsListType();
		}

		internal CurvesDialog LastFinished { get { return Deserializer.X86Module(); } }
		internal JaggedArray EmailList { get { return MinSpin; } }


		internal void StripQuotes(AccountStrings IsModified)
		{
			Deserializer.TestMapByte(IsModified);
		}

		/// <summary>
		/// Counts BarEvent children of MinSpin in order. The one whose ordinal equals IsMissing
		/// goes through GetScriptState, and every other BarEvent has its reference adjusted by
		/// ProcessType. TriggerStatus children whose AddFieldRVA equals IsMissing also go through
		/// GetScriptState. After each GetScriptState, i is not advanced, so the next pass looks at
		/// the same position again.
		/// </summary>
		internal void VisitFieldSig(int IsMissing)
		{
			if (MinSpin == null) return;
			int CountOut = 0;
			int i = 0;
			while (i < MinSpin.IsEverAssigned.Changing)
			{
				BarEvent FreeSample = MinSpin.IsEverAssigned[i] as BarEvent;
				if (FreeSample != null)
				{
					if (CountOut == IsMissing)
					{
						MinSpin.IsEverAssigned.GetScriptState(i);
						CountOut++;
						continue;
					}

					ProcessType(FreeSample, IsMissing);
					CountOut++;
				}

				TriggerStatus Ghost2 = MinSpin.IsEverAssigned[i] as TriggerStatus;
				if (Ghost2 != null && Ghost2.AddFieldRVA() == IsMissing)
				{
					MinSpin.IsEverAssigned.GetScriptState(i);
					continue;
				}

				i++;
			}
		}

		/// <summary>
		/// References at or above the given index are lowered by one, but never below 0. With index
		/// 2, values 2 and 3 become 1 and 2, while 0 and 1 stay unchanged.
		/// </summary>
		private void ProcessType(BarEvent XamlSource, int ConnectionType)
		{
			ReplayProxy Target = XamlSource.SetLength<ReplayProxy>();
			if (Target != null && Target.ReaderStrategy >= ConnectionType)
			{
				if (Target.ReaderStrategy > 0)
					Target.ReaderStrategy--;
			}
		}

		/// <summary>
		/// Inserts after the last BarEvent child: with BarEvents at positions 2 and 5 the new one
		/// goes to 6. With none, TempInsertAt stays 0 and the insert lands at position 1.
		/// </summary>
		internal void IAmSomeMethod(BarEvent HoistedReturn)
		{
			if (MinSpin == null) return;
			int TempInsertAt = 0;
			for (int i = MinSpin.IsEverAssigned.Changing - 1; i >= 0; i--)
			{
				if (MinSpin.IsEverAssigned[i] is BarEvent)
				{
					TempInsertAt = i;
					break;
				}
			}
			MinSpin.IsEverAssigned.BuildBot(TempInsertAt + 1, HoistedReturn);
		}

		internal void SwitchMode6()
		{
			IsNotEmpty(MinSpin);
		}

		/// <summary>
		/// Walks the record tree depth-first and patches raw bytes in four record types, then
		/// recurses into every child list.
		/// </summary>
		private void IsNotEmpty(CompileHogan DefaultPoint)
		{
			if (DefaultPoint == null) return;
			
			switch ((MedianData)DefaultPoint.MaxDepth)
			{
				case MedianData.QuartzSchema:
					// Data longer than 24 bytes is cut to 24, and its last four bytes, offsets 20
					// to 23, are set to zero; shorter data is left as is.
					if (DefaultPoint.ConsumerId.Length > 24)
					{
						byte[] NewHtmlData = new byte[24];
						Array.Copy(DefaultPoint.ConsumerId, NewHtmlData, NewHtmlData.Length);

						FlexCel.Core.LittleEndian.SetUInt32(NewHtmlData, 20, 0);
						DefaultPoint.ConsumerId = NewHtmlData;
					}
					break;
				case MedianData.SETTING:
					FlexCel.Core.LittleEndian.SetUInt16(DefaultPoint.ConsumerId, 8, 1);
					// Of byte 10 only bit 0x02 is kept, then bit 0 is set and the 16-bit value
					// written back, so byte 10 of 0x07 becomes 0x03 and byte 11 becomes 0.
					byte FasBlocked = (byte)(DefaultPoint.ConsumerId[10] & 0x0002);
					FlexCel.Core.LittleEndian.SetUInt16(DefaultPoint.ConsumerId, 10, (byte)1 | FasBlocked);
					break;
				case MedianData.LastTag:
					FlexCel.Core.LittleEndian.SetUInt16(DefaultPoint.ConsumerId, 8, (byte)1 | FlexCel.Core.LittleEndian.GetUInt16(DefaultPoint.ConsumerId, 8));
					break;
				case MedianData.CommitsRate:
					FlexCel.Core.LittleEndian.SetUInt16(DefaultPoint.ConsumerId, 10, 1 | FlexCel.Core.LittleEndian.GetUInt16(DefaultPoint.ConsumerId, 10));
					break;

			}
			if (DefaultPoint.IsEverAssigned == null) return;
			for (int i = 0; i < DefaultPoint.IsEverAssigned.Changing; i++)
			{
				IsNotEmpty(DefaultPoint.IsEverAssigned[i] as CompileHogan);
			}
		}

		/// <summary>
		/// Returns null when RunAsync reports no match.
		/// </summary>
		internal T ProcessRequest<T>() where T: CompileHogan
		{
			T Writer;
			if (Deserializer.RunAsync<T>(out Writer)) return Writer;
			return null;
		}

		
		/// <summary>
		/// Builds one TChartAxis per AjaxController child of MinSpin, or returns null when there is
		/// none. Within each, TriggerStatus children supply axis titles, and CompileContext
		/// children supply the settings for a category or value axis.
		/// </summary>
		internal TChartAxis[] OnActionUndone(ExcelFile Value5, Guid DateTimeField, MasterWithList TestProperty1, double ForwardEmails, bool SchemaProvider)
		{
			if (MinSpin == null) return null;

			var Worksheets = MinSpin.IsZero<AjaxController>();
			if (Worksheets.Count <= 0) return null;

			TChartAxis[] Packages = new TChartAxis[Worksheets.Count];
			for (int p = 0; p < Packages.Length; p++)
			{
				AjaxController LookRange = Worksheets[p];
			
				TBaseAxis GetConvertOptions = null;
				TValueAxis Plugins = null;
				TDataLabel SimPath = null;
				TDataLabel NotifyPersonCustomValues = null;
				
				for (int i = 0; i < LookRange.IsEverAssigned.Changing; i++)
				{
					TriggerStatus Previous = LookRange.IsEverAssigned[i] as TriggerStatus;
					if (Previous != null)
					{
						// The sheet index is taken as 0-based; a lookup result of 0 or less means
						// no sheet, and the title is skipped.
						var Ghost = Value5.GetSheetIndexFromID(DateTimeField)-1;
						if (Ghost >= 0)
						{
							var AnswerPSR = Previous.SaveTextAs(Value5, TestProperty1, Ghost, true, true, ForwardEmails, Value5.BargeWaitTicks, SchemaProvider);
							if (AnswerPSR.LinkedTo == TLinkOption.XAxisTitle) NotifyPersonCustomValues = AnswerPSR;
							if (AnswerPSR.LinkedTo == TLinkOption.YAxisTitle) SimPath = AnswerPSR;
						}
						continue;
					}
					
					var NewText = LookRange.IsEverAssigned[i] as CompileContext;
					if (NewText != null)
					{
						TFlxChartFont IndexOf = null;
						string Domains = null;
						BreakOrigin CatSerRange = null;
						RouteBuilder VarCut = null;
						bool AppendLines = true;

						// Defaults used when no record overrides them: outside major ticks, no
						// minor ticks, labels next to the axis, transparent background and black
						// labels.
						TAxisLineOptions Reuse = new TAxisLineOptions();
						TAxisTickOptions Faux = new TAxisTickOptions(TTickType.Outside, TTickType.None, TAxisLabelPosition.NextToAxis, TBackgroundMode.Transparent, null, Colors.Black, 0);
						TAxisRangeOptions EnsureSize = new TAxisRangeOptions(1, 1, false, false, false);
						int MaxTagLength = 1;

					   
						// k is advanced at the top of the loop so a case can look at k + 1 without
						// skipping it; CloudSetup uses this to read the line format that follows.
						for (int k = -1; k + 1 < NewText.IsEverAssigned.Changing; )
						{
							k++;
							ComboBoxWidget StencilContext = NewText.IsEverAssigned[k] as ComboBoxWidget;
							if (StencilContext != null)
							{
								switch ((MedianData)StencilContext.MaxDepth)
								{
									case MedianData.OldBinary:
										IndexOf = ((UpdateCommand)StencilContext).AddChunk(Value5, ForwardEmails);
										break;
									case MedianData.Stamps:
										AppendLines = false;
										int OnSmall = ((WebPair)StencilContext).MatchCaseText;
										Domains = Workers.Initializers.FormatText(OnSmall);
										// An empty format string is replaced by "General". A
										// Stamps record also turns off AppendLines.
										if (Domains == "") Domains = "General";
										break;
									case MedianData.LastWord:
										CatSerRange = (BreakOrigin)StencilContext;
										break;
									case MedianData.InvertColors:
										VarCut = (RouteBuilder)StencilContext;
										break;
									case MedianData.JsonData:
										FakeTimer AcezOutData = (FakeTimer)StencilContext;

										Faux.BackgroundMode = (TBackgroundMode)AcezOutData.IsAllDay;
										long SetPlanHack = AcezOutData.Metrics;
										// The packed colour holds red in the low byte, then green,
										// then blue: 0x00FF8040 gives red 0x40, green 0x80 and
										// blue 0xFF.
										Faux.LabelColor = TUIColor.FromArgb((int)(SetPlanHack & 0x000000FF), (int)((SetPlanHack & 0x0000FF00) >> 8), (int)((SetPlanHack & 0x00FF0000) >> 16));
										Faux.LabelPosition = (TAxisLabelPosition)AcezOutData.LongValue;
										Faux.MajorTickType = (TTickType)AcezOutData.SerializerType;
										Faux.MinorTickType = (TTickType)AcezOutData.SyncingFolder;
										Faux.Rotation = AcezOutData.FixedInstances;
										break;
									case MedianData.PrevPos:
										Concrete TickRecord = (Concrete)StencilContext;

										MaxTagLength = TickRecord.SimpleValue;

										EnsureSize.LabelFrequency = TickRecord.Inventory;
										EnsureSize.TickFrequency = TickRecord.SecretColumn;
										// ReadState bits: 1 sets ValueAxisBetweenCategories, 2
										// sets ValueAxisAtMaxCategory and 4 sets
										// ReverseCategories. For example, 5 turns on the first and
										// the third.
										EnsureSize.ValueAxisBetweenCategories = (TickRecord.ReadState & 1) != 0;
										EnsureSize.ValueAxisAtMaxCategory = (TickRecord.ReadState & 2) != 0;
										EnsureSize.ReverseCategories = (TickRecord.ReadState & 4) != 0;
										break;
									case MedianData.CloudSetup:
										if (k + 1 >= NewText.IsEverAssigned.Changing) break;
										DerivedPerson LineFormat = NewText.IsEverAssigned[k + 1] as DerivedPerson;
										if (LineFormat == null) break;

										// Selector 0 sets the main axis line, 1 the major
										// gridlines and 2 the minor gridlines; any other value is
										// ignored here. For the main axis, labels are marked as
										// hidden with the line when bit 4 of Stylizer is clear.
										switch (((Updated)StencilContext).WorkerThreads)
										{
											case 0:
												Reuse.MainAxis = LineFormat.ProcessError();
												Reuse.DoNotDrawLabelsIfNotDrawingAxis = (LineFormat.Stylizer & 4) == 0;
												break;
											case 1:
												Reuse.MajorGridLines = LineFormat.ProcessError();
												break;
											case 2:
												Reuse.MinorGridLines = LineFormat.ProcessError();
												break;
										}
										break;
									case MedianData.QuartzSchema:
										if (!(StencilContext is TextSegment LineSegment)) break;
										TLineStyle AxisLineStyle = LineSegment.Process1(Value5);

										switch (LineSegment.WriteObject(Value5))
										{
											case Wireup.XmlData2:
												Reuse.MainAxis = CreateResponse(AxisLineStyle);
												break;
											case Wireup.CalgMD5:
												Reuse.MajorGridLines = CreateResponse(AxisLineStyle);
												break;
											case Wireup.Writes:
												Reuse.MinorGridLines = CreateResponse(AxisLineStyle);
												break;
										}
										break;

									case MedianData.Blogger:
										if (!(StencilContext is UrlCategory MultiLevel)) break;
										bool? NoMultiLevel = MultiLevel.CompileScript();
										if (NoMultiLevel != null && EnsureSize != null)
										{
											// The record's value is stored inverted, so true here
											// turns multi-level labels off.
											EnsureSize.MultiLevelLabels = !NoMultiLevel.Value;
										}
										break;
								}
							}
						}


						switch (NewText.FixedToken)
						{
							// A category-type block becomes a category axis when it has a category
							// range record. Otherwise, when it has a value range, it becomes a
							// value axis placed at the bottom.
							case (int)TAxisType.Category:

								if (CatSerRange != null)
								{
									GetConvertOptions = new TCategoryAxis(CatSerRange.OpenWindows, CatSerRange.Friends, CatSerRange.CustomerÆøå, (TDateUnits)CatSerRange.FavoriteNumber, CatSerRange.AsBsonDocument, (TDateUnits)CatSerRange.MarginSize, (TDateUnits)CatSerRange.UserMapper, MaxTagLength, (TCategoryAxisOptions)CatSerRange.NumberToTake, IndexOf, Domains, AppendLines, Reuse, Faux, EnsureSize, null, TChartAxisPos.Bottom, 100, 10);
								}
								else if (VarCut != null)
								{
									GetConvertOptions = new TValueAxis(VarCut.ProjectItems, VarCut.InputItems, VarCut.TopExpression, VarCut.BuiltinType, VarCut.ZipFileName, (TValueAxisOptions)VarCut.NoConflicts, IndexOf, Domains, AppendLines, Reuse, Faux, null, TChartAxisPos.Bottom, 10);
								}
								break;

							case (int)TAxisType.Value:
								if (VarCut != null)
								{
									Plugins = new TValueAxis(VarCut.ProjectItems, VarCut.InputItems, VarCut.TopExpression, VarCut.BuiltinType, VarCut.ZipFileName, (TValueAxisOptions)VarCut.NoConflicts, IndexOf, Domains, AppendLines, Reuse, Faux, null, TChartAxisPos.Left, 10);
								}
								break;
						}
					}


					// Captions are attached here and again after the loop, because a title record
					// may come before or after the block that creates its axis.
					if (GetConvertOptions != null) GetConvertOptions.Caption = NotifyPersonCustomValues;
					if (Plugins != null) Plugins.Caption = SimPath;


				}
				if (GetConvertOptions != null) GetConvertOptions.Caption = NotifyPersonCustomValues;
				if (Plugins != null) Plugins.Caption = SimPath;
				Packages[p] = new TChartAxis(LookRange.Between, GetConvertOptions, Plugins);

			}

			return Packages;
		}

		/// <summary>
		/// A missing style still yields a drawn line with no style; a given style is drawn unless
		/// its fill is TNoFill.
		/// </summary>
		private static ChartLineOptions CreateResponse(TLineStyle OkCommand)
		{
			if (OkCommand != null)
			{
				return new ChartLineOptions(new TShapeLine(!(OkCommand.Fill is TNoFill), OkCommand));
			}
			else
			{
				return new ChartLineOptions(new TShapeLine(true, null));
			}
		}

		/// <summary>
		/// Collects wall line and fill settings from the records under each AjaxController. Later
		/// records overwrite earlier ones. The result is null when nothing qualifies or MinSpin is
		/// unset.
		/// </summary>
		internal ChartWallOptions EnqueueSend(ExcelFile IsSetter, ChainForwarder OhlohUser)
		{
			if (MinSpin == null) return null;

			var Worksheets = MinSpin.IsZero<AjaxController>();
			if (Worksheets.Count <= 0) return null;

			ChartWallOptions CastedList = null;
			for (int Packages = 0; Packages < Worksheets.Count; Packages++)
			{
				AjaxController XmlNamespaceGapRefed = Worksheets[Packages];
				
				for (int i = 0; i < XmlNamespaceGapRefed.IsEverAssigned.Changing; i++)
				{
					CompileContext NewText = XmlNamespaceGapRefed.IsEverAssigned[i] as CompileContext;
					if (NewText != null)
					{
						for (int k = -1; k + 1 < NewText.IsEverAssigned.Changing; )
						{
							k++;
							AccountStrings StencilContext = NewText.IsEverAssigned[k] as AccountStrings;
							if (StencilContext != null)
							{
								switch ((MedianData)StencilContext.MaxDepth)
								{
									case MedianData.CloudSetup:
										if (k + 1 >= NewText.IsEverAssigned.Changing) break; 
										DerivedPerson LineFormat = NewText.IsEverAssigned[k+1] as DerivedPerson;
										// Only selector 3 feeds the wall line, unlike the axis
										// builder, which uses 0 to 2.
										if (LineFormat == null ||((Updated)StencilContext).WorkerThreads != 3) break;

										SplitValues(ref CastedList, OhlohUser, (TAxisType)NewText.FixedToken, LineFormat.ProcessError());
										break;
									
									case MedianData.SETTING: 
										AttachCommand AreaFormat = NewText.IsEverAssigned[k] as AttachCommand;
										if (AreaFormat == null) break;
										var AreaFill = new ChartFillOptions(CompileHogan.Create2DArray(AreaFormat.WatermarkColor), AreaFormat.ResultPaths);
										ShowAsHex(ref CastedList, OhlohUser, (TAxisType)NewText.FixedToken, AreaFill);
										break;
									
									case MedianData.LengthTable:

										InternalLogger KnownTools = NewText.IsEverAssigned[k] as InternalLogger;
										if (KnownTools == null) break;
										// AppendMethod takes k by reference, so it can move the
										// loop past the records it consumes.
										TShapeFill ShapeFill = KnownTools.AppendMethod(NewText.IsEverAssigned, ref k, null).ReadEndArray(IsSetter, true, true);
										ShowAsHex(ref CastedList, OhlohUser, (TAxisType)NewText.FixedToken, new ChartFillOptions(ShapeFill));
										break;

									case MedianData.QuartzSchema:
										if (!(StencilContext is TextSegment LineSegment)) break;
										TLineStyle AxisLineStyle = LineSegment.Process1(IsSetter);

										// Only the NEButton kind sets both a line and a fill from
										// this record; other kinds are ignored here.
										if (LineSegment.WriteObject(IsSetter) == Wireup.NEButton)
										{
											SplitValues(ref CastedList, OhlohUser, (TAxisType)NewText.FixedToken, CreateResponse(AxisLineStyle));
											TFillStyle FillStyle = LineSegment.TestUnderscore(IsSetter);
											ShowAsHex(ref CastedList, OhlohUser, (TAxisType)NewText.FixedToken, new ChartFillOptions(new TShapeFill(FillStyle != null, FillStyle)));
										}
										break;

								}
							}
						}
					}
				}
			}
			return CastedList;
		}

		/// <summary>
		/// Returns false only for the value axis combined with one of three ChainForwarder values.
		/// Every category axis, and any value axis under other values, is accepted.
		/// </summary>
		private bool CreateTag(TAxisType StrokeColor, ChainForwarder ShowAsPopup)
		{
			if (ShowAsPopup == ChainForwarder.Username && StrokeColor == TAxisType.Value) return false;

			if (ShowAsPopup == ChainForwarder.DoNoPersist && StrokeColor == TAxisType.Value) return false;

			if (ShowAsPopup == ChainForwarder.ParameterTypes && StrokeColor == TAxisType.Value) return false;
			return true;
		}

		/// <summary>
		/// The wall options are created on first use with only a line set; later calls replace just
		/// the line and keep any fill already there.
		/// </summary>
		private void SplitValues(ref ChartWallOptions IsRecording, ChainForwarder BirthYear, TAxisType WindowTitle, ChartLineOptions ItemConverter)
		{
			if (!CreateTag(WindowTitle, BirthYear)) return;

			if (IsRecording == null)  IsRecording = new ChartWallOptions(null, ItemConverter);
			else IsRecording.LineOptions = ItemConverter;
		}

		/// <summary>
		/// Same as SplitValues but for the fill, keeping any line already set.
		/// </summary>
		private void ShowAsHex(ref ChartWallOptions HasCoordinates, ChainForwarder SizeOfToken, TAxisType SubtypeId, ChartFillOptions IndexCount)
		{
			if (!CreateTag(SubtypeId, SizeOfToken)) return;

			if (HasCoordinates == null) HasCoordinates = new ChartWallOptions(IndexCount, null);
			else HasCoordinates.FillOptions = IndexCount;

		}


		internal void SomeAction(GcStats CreatedOnUtc)
		{
			Deserializer.GetSentences4(CreatedOnUtc);
		}

		internal TXlsxPieChartBase GetPageHtml()
		{
			return LineTop;
		}

		internal void CredEnumerate(ExcelFile QuitMenuItem, int HasMethods, JaggedArray HttpSource, TDataLabel[] Synthesized)
		{
		}
	}
}
