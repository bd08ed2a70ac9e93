namespace FlexCel.Core
{
using System;
using System.Collections.Generic;

#region Usings
#if(COMPACTFRAMEWORK)
using C = FlexCelCFMin;
#else
using C = System;
#endif
#endregion //Usings

	#region ADDRESS (TFlxDesignVector)
	[Alias("Object", "TFormulaValue")]
	internal class AddressOp: TRangeAggregator
	{
		 internal static readonly AddressOp Router = new AddressOp(true);

		 internal static readonly AddressOp DebugTypeCache = new AddressOp(false);
		
		 internal bool CantClose;
		  internal AddressOp(bool RequestUrl)
		 {

			 this.CantClose = RequestUrl;
		 }

		 internal override bool ArgumentTypes 
		 {
			 get
			 {
				 return true;
			 }
		 }

		protected static object HashPublicKey(object WebsiteUrl,  bool Contexts)
		{
			return TExcelTypes.ConvertToAllowedObject(WebsiteUrl, Contexts);
		}

		internal override object OnFailed (TFormulaCellContext SpaMassage, string StartTags,  int ReferenceCount,  int CodeMappings,  int PersistIfNull,  int JustAInt32,  int AreSame,  int AutoCrop, TEvalState BindingCreator, TEvaluationId CallCount)
		{
			if (ReferenceCount == CodeMappings)
			{
				if (PersistIfNull == AreSame && JustAInt32 == AutoCrop)
					return HashPublicKey(SpaMassage.Workbook.Adjust(ReferenceCount, PersistIfNull, JustAInt32, -1, BindingCreator, CallCount),  SpaMassage.Dates1904);

				GetQueryAsync(ref ReferenceCount, ref CodeMappings, ref PersistIfNull, ref JustAInt32, ref AreSame, ref AutoCrop);
				int AutoBindTo = 0;
				int AutoLoggerType = 0;
				Dictionary<int, int> NotSerialized = null;
				if (!CantClose)
				{
					NotSerialized = new Dictionary<int, int>();
					for (int Outer = JustAInt32; Outer <= AutoCrop; Outer++)
					{
						if (SpaMassage.Workbook.GetColWidth(ReferenceCount, Outer, true) == 0)
						{
							NotSerialized[Outer - JustAInt32] = AutoBindTo;
							AutoBindTo--;
						}
					}

				}

				object[,] Event = new object[AreSame-PersistIfNull+1, AutoCrop-JustAInt32+1+AutoBindTo];
				int RowCount = SpaMassage.Workbook.GetRowCount(ReferenceCount);
				for (int LocalName = PersistIfNull; LocalName <= AreSame; LocalName++)
				{
					if (LocalName > RowCount) break;
					if (!CantClose && SpaMassage.Workbook.GetRowHeight(ReferenceCount, LocalName, true) == 0)
					{
						AutoLoggerType--;
						continue;
					}
 
					int Converters = AutoBindTo;
					int LastCol = AutoCrop + 1;
					for (int Idx = SpaMassage.Workbook.ColToIndex(ReferenceCount, LocalName, AutoCrop); Idx > 0; Idx--)
					{
						int Private = SpaMassage.Workbook.ColFromIndex(ReferenceCount, LocalName, Idx);
						if (Private > AutoCrop || Private == 0) continue;
						if (Private < JustAInt32) break;

						int SeqSym;
						if (!CantClose) 
						{
							for (int HiddenCol = Private; HiddenCol < LastCol; HiddenCol++)
								if (NotSerialized.TryGetValue(HiddenCol - JustAInt32, out SeqSym)) { Converters = SeqSym; break; }
							LastCol = Private;
							if (NotSerialized.ContainsKey(Private - JustAInt32)) continue;
						}

						Event[LocalName-PersistIfNull+AutoLoggerType, Private-JustAInt32+Converters] = HashPublicKey(SpaMassage.Workbook.Adjust(ReferenceCount, LocalName, Private, Idx, BindingCreator, CallCount),  SpaMassage.Dates1904);
					}
				}

				if (AutoLoggerType != 0) return GenericMethod(Event, AutoLoggerType);
				
				return Event;
			}
			return TFlxFormulaErrorValue.ErrValue;
		}
		
		private object GenericMethod(object[,] DailyToken, int TimerService)
		{
			object[,] Lexer = new object[DailyToken.GetLength(0)+TimerService, DailyToken.GetLength(1)];
			for (int Idx2 = 0; Idx2 < Lexer.GetLength(0); Idx2++)
				for (int Idx1 = 0; Idx1 < Lexer.GetLength(1); Idx1++)
				{
					Lexer[Idx2, Idx1] = DailyToken[Idx2, Idx1];
				}

			return Lexer;
		}

		private static object Cascade(object[,] IsReusable, object AddressLine,  int TypeOfToken)
		{
			if (IsReusable.GetLength(1) == 1)
			{
				object[,] HostNames = new object[IsReusable.GetLength(0)+1,1];
				for (int i = 0; i < HostNames.GetLength(0)-1; i++)
					HostNames[i+TypeOfToken, 0] = IsReusable[i, 0];

				if (TypeOfToken == 0)
					HostNames[HostNames.GetLength(0)-1, 0] = AddressLine;
				else
					HostNames[0, 0] = AddressLine;

				return HostNames;
			}

			if (IsReusable.GetLength(0) == 1)
			{
				object[,] Owners = new object[1,IsReusable.GetLength(1)+1];
				for (int i = 0; i < Owners.GetLength(1)-1; i++)
					Owners[0, i+TypeOfToken] = IsReusable[0, i];

				if (TypeOfToken == 0)
					Owners[0, Owners.GetLength(1)-1] = AddressLine;
				else
					Owners[0, 0] = AddressLine;

				return Owners;
			}

			return TFlxFormulaErrorValue.ErrValue;
		}

		[return:Alias("TSingleFormulaValue")]
		private static void AttachedEvent(ref object[,] IsBoundary, object[,] Window, object[,] TokenUri,  int HardwareId,  int BoolPrimitiveN)
		{ 
			int Deletable = 1 - HardwareId;
			int Interfaces = 1 - BoolPrimitiveN;
			for (int i = TokenUri.GetLength(BoolPrimitiveN)-1; i >= 0; i--)
			{
				int StringID = TokenUri.GetLength(Interfaces);
				for (int j = StringID-1; j >= 0; j--)
				{
					int NamingContextName = BoolPrimitiveN == 0? i : j;
					int DotNetBaseName = BoolPrimitiveN == 0? j : i;
					object DatabaseData = BoolPrimitiveN == 0? TokenUri[i, j] : TokenUri[j, i];
					IsBoundary[NamingContextName, DotNetBaseName] = DatabaseData;
				}
				

				for (int j = Window.GetLength(Deletable)-1; j >= 0; j--)
				{
					int NameIDLength = BoolPrimitiveN == 0? i : j + StringID;
					int ReferralSource = BoolPrimitiveN == 0? j + StringID : i;
					object NewNameId = HardwareId == 0? Window[i, j] : Window[j, i];
					IsBoundary[NameIDLength, ReferralSource] = NewNameId;
				}
			}
		}

		#region TFlxSingleSpecificOverride Members

		internal override object AwaitWithStack (object ClientSample,  object StartKey,  bool CallLocation)
		{
			object[,] FunctionResult = ClientSample as object[,];
			object[,] CleanState = StartKey as object[,];

			if (FunctionResult == null)
			{
				if (CleanState == null)
					return new object[2, 1]{{StartKey}, {ClientSample}};

				return Cascade(CleanState, ClientSample, 0);
			}
			
			if (CleanState == null)
			{
				return Cascade(FunctionResult, StartKey, 1);
			}
			
			if (CleanState.GetLength(0) == FunctionResult.GetLength(0))
			{
				object[,] IsExpired = new object[FunctionResult.GetLength(0), FunctionResult.GetLength(1) + CleanState.GetLength(1)];
				AttachedEvent(ref IsExpired, FunctionResult, CleanState, 0, 0);
				return IsExpired;
			}
			else if (CleanState.GetLength(1) == FunctionResult.GetLength(1))
			{
				object[,] CleanStateDummy = new object[FunctionResult.GetLength(0) + CleanState.GetLength(0), FunctionResult.GetLength(1)];
				AttachedEvent(ref CleanStateDummy, FunctionResult, CleanState, 1, 1);
				return CleanStateDummy;
			}
			else if (CleanState.GetLength(1) == FunctionResult.GetLength(0))
			{
				object[,] ViewType = new object[FunctionResult.GetLength(1) + CleanState.GetLength(0), CleanState.GetLength(1)];
				AttachedEvent(ref ViewType, FunctionResult, CleanState, 0, 1);
				return ViewType;
			}
			else if (CleanState.GetLength(0) == FunctionResult.GetLength(1))
			{
				object[,] ParsingOrder = new object[CleanState.GetLength(0), FunctionResult.GetLength(0) + CleanState.GetLength(1)];
				AttachedEvent(ref ParsingOrder, FunctionResult, CleanState, 1, 0);
				return ParsingOrder;
			}

			return TFlxFormulaErrorValue.ErrValue;
		
		}
		#endregion

		#region Implementación de TFlxSingleSpecificOverride

		internal override object Test1747Case2(object[,] RunningSince)
		{
			return RunningSince;
		}


		#endregion
	}
	#endregion

	#region ADDRESS2 (TFlxDesignCollect)
	internal class SignInStrings: TRangeAggregator
	{
		 internal static readonly SignInStrings Invalid = new SignInStrings();

		private SignInStrings()
		{
		}

		internal override object OnFailed (TFormulaCellContext AutoLoggerName, string ContentType,  int MethodInfos,  int MoreOptions,  int TypeParameter,  int JumpList,  int CloseInput,  int BlogDate, TEvalState OldProxy, TEvaluationId MappingStore)
		{
			GetQueryAsync(ref MethodInfos, ref MoreOptions, ref TypeParameter, ref JumpList, ref CloseInput, ref BlogDate);
			double Literal = 0;
			long SortOp = 0;

			for (int MaxLength = MethodInfos; MaxLength <= MoreOptions; MaxLength++)
			{
				int Source = AutoLoggerName.Workbook.GetRowCount(MaxLength);
				for (int StateNames = TypeParameter; StateNames <= CloseInput; StateNames++)
				{
					if (StateNames > Source) break;
					if (OldProxy.ISeqSym && AutoLoggerName.Workbook.GetRowHidden(MaxLength, StateNames)) continue;

					for (int HttpMethod = AutoLoggerName.Workbook.ColToIndex(MaxLength, StateNames, BlogDate); HttpMethod > 0; HttpMethod--)
					{
						int Unified = AutoLoggerName.Workbook.ColFromIndex(MaxLength, StateNames, HttpMethod);
						if (Unified > BlogDate || Unified == 0) continue;
						if (Unified < JumpList) break;

						TCellType ValueType;
						TFlxFormulaErrorValue ObjectAsQueryProp;
						double MemberIsLastWrite = AutoLoggerName.Workbook.ToDigitalTwins(MaxLength, StateNames, Unified, HttpMethod, OldProxy, MappingStore, out ValueType, out ObjectAsQueryProp);
						if (ObjectAsQueryProp != (TFlxFormulaErrorValue)255)
						{
							if (OldProxy.Bytes) continue;
							return ObjectAsQueryProp;
						}

						if (ValueType != TCellType.Number) continue;
						if (MemberIsLastWrite <= 0) return TFlxFormulaErrorValue.ErrNum;
						Literal += 1.0 / MemberIsLastWrite;
						if (double.IsNaN(Literal) || double.IsInfinity(Literal)) return TFlxFormulaErrorValue.ErrNum;
						SortOp++;

					}
				}

			}
			return new CodedIndex(Literal, SortOp);
		}

		#region TFlxDoubleSpecificOverride Members

		internal override object AwaitWithStack (object EventFilter,  object HttpRequest,  bool ShowTitleBar)
		{
			if (EventFilter is TFlxFormulaErrorValue) return EventFilter;
			if (HttpRequest is TFlxFormulaErrorValue) return HttpRequest;

			CodedIndex DisplayValue = EventFilter as CodedIndex;
			CodedIndex Vary = HttpRequest as CodedIndex;

			if (DisplayValue == null)
			{
				if (EventFilter == null)
					return Vary;
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (Vary == null)
			{
				if (HttpRequest == null)
					return DisplayValue;
				return TFlxFormulaErrorValue.ErrValue;
			}

			return DisplayValue.SetByStream(Vary);			
		}
		#endregion

		#region Implementación de TFlxDoubleSpecificOverride

		internal override object Test1747Case2(object[,] Settings)
		{			
			CodedIndex RetVal = new CodedIndex(0.0, 0);
			for (int i = 0; i < Settings.GetLength(0); i++)
				for (int j = 0; j < Settings.GetLength(1); j++)
				{
					object CellValue = Settings[i, j];
					if (!(CellValue is double)) continue;
					if ((double)CellValue <= 0.0) return TFlxFormulaErrorValue.ErrNum;
					RetVal.Value += 1.0/(double)CellValue;
					RetVal.Count++;
				}
			return RetVal;
		}


		internal override void ClearMessages(CodedIndex DummyProp,  double IsCollapsed)
		{
			DummyProp.Value += 1.0/IsCollapsed;
			DummyProp.Count++;
		}

		#endregion
	}
	#endregion

	#region ADDRESS3 (TFlxDesignKeys)
	internal class AjaxExtensions: TRangeAggregator
	{
		 internal static readonly AjaxExtensions LpCommand = new AjaxExtensions(false);

		 internal static readonly AjaxExtensions AllStatistics = new AjaxExtensions(true);

		private readonly bool DefaultWidth;
		private AjaxExtensions(bool RawString)
		{
			this.DefaultWidth = RawString;
		}

		internal override object OnFailed (TFormulaCellContext Multiline, string MINUTE,  int TestServer,  int AutoIndexId,  int Rollovers,  int DelegateToken,  int ReadPreference,  int ContentVisible, TEvalState ThirdOne, TEvaluationId TopIntentScore)
		{
			GetQueryAsync(ref TestServer, ref AutoIndexId, ref Rollovers, ref DelegateToken, ref ReadPreference, ref ContentVisible);
			
			double ProvisionalColNo;
			bool LastColNo = true;
			IndexMap BlockOffset = new IndexMap(TestServer, AutoIndexId, Rollovers, DelegateToken, ReadPreference, ContentVisible, ThirdOne);
			ConfigLog type = (DefaultWidth ? ConfigLog.sceNumericMin : ConfigLog.sceNumericMax);
			if (Multiline.Workbook.ZoneNumeric.IsIndexValid(type, BlockOffset, out ProvisionalColNo)) 
				return ProvisionalColNo;

			ProvisionalColNo = 0;
			for (int RowIndex = TestServer; RowIndex <= AutoIndexId; RowIndex++)
			{
				int Source = Multiline.Workbook.GetRowCount(RowIndex);
				for (int IData = Rollovers; IData <= ReadPreference; IData++)
				{
					if (IData > Source) break;
					if (ThirdOne.ISeqSym && Multiline.Workbook.GetRowHidden(RowIndex, IData)) continue;

					for (int Idx = Multiline.Workbook.ColToIndex(RowIndex, IData, ContentVisible); Idx > 0; Idx--)
					{
						int Unified = Multiline.Workbook.ColFromIndex(RowIndex, IData, Idx);
						if (Unified > ContentVisible || Unified == 0) continue;
						if (Unified < DelegateToken) break;

						TCellType ValueType;
						TFlxFormulaErrorValue ObjectAsQueryProp;
						double MemberIsLastWrite = Multiline.Workbook.ToDigitalTwins(RowIndex, IData, Unified, Idx, ThirdOne, TopIntentScore, out ValueType, out ObjectAsQueryProp);
						if (ObjectAsQueryProp != (TFlxFormulaErrorValue)255)
						{
							if (ThirdOne.Bytes) continue;
							return ObjectAsQueryProp;
						}

						if (ValueType == TCellType.Bool && DefaultWidth) ValueType = TCellType.Number;
						if (ValueType == TCellType.String && DefaultWidth)
						{
							MemberIsLastWrite = 0;
							ValueType = TCellType.Number;
						}

						if (ValueType != TCellType.Number) continue;
						if (!LastColNo && !(MemberIsLastWrite < ProvisionalColNo)) continue;
						ProvisionalColNo = MemberIsLastWrite;
						LastColNo = false;
					}
				}
			}

			if (LastColNo)
			{
				return null;
			}
			Multiline.Workbook.ZoneNumeric.Copy4b(type, BlockOffset, ProvisionalColNo);
			return ProvisionalColNo;
		}

		#region TFlxDoubleSpecificOverride Members

		internal override object AwaitWithStack (object TokenNotFound,  object CountryRegion,  bool MaxMessageSize)
		{
			if (TokenNotFound is TFlxFormulaErrorValue) return TokenNotFound;
			if (CountryRegion is TFlxFormulaErrorValue) return CountryRegion;
			double E1;
			double E2 = 0;
			if (TokenNotFound == null) return CountryRegion;
			if (!TParsedToken.OAuthPrompt(TokenNotFound, out E1, MaxMessageSize)) return TFlxFormulaErrorValue.ErrValue;
			if (CountryRegion == null) return TokenNotFound;
			if (!TParsedToken.OAuthPrompt(CountryRegion, out E2, MaxMessageSize)) return TFlxFormulaErrorValue.ErrValue;

			return Math.Min(E1, E2);
		}
		#endregion

		#region Implementación de TFlxDoubleSpecificOverride

		internal override object Test1747Case2(object[,] TaskIndexes)
		{
			object RetVal = null;
			for (int i = 0; i < TaskIndexes.GetLength(0); i++)
				for (int j = 0; j < TaskIndexes.GetLength(1); j++)
				{
					if (TaskIndexes[i, j] is TFlxFormulaErrorValue) return TaskIndexes[i, j];
					if (!(TaskIndexes[i, j] is double)) continue;
					double Val = (double) TaskIndexes[i, j];
					if (RetVal == null || (double) RetVal > Val) RetVal = Val;
				}

			return RetVal;
		}


		#endregion
	}
	#endregion

	#region ADDRESS4 (TFlxDesignMarqueeLimit)
	internal class CommandA: TRangeAggregator
	{
		private readonly int HandlerType;
		private readonly bool JoinInfo;
		internal bool EmailPrompt;
		internal CommandA(int Variadic,  bool IsComplete)
		{
			this.HandlerType = Variadic;
			this.JoinInfo = IsComplete;
			this.EmailPrompt = false;
		}
		internal override object OnFailed (TFormulaCellContext SQLite, string EventHubName,  int ByStreams,  int HomePath,  int IsoDateUtc,  int Association,  int DefaultValue,  int CurrentLayer, TEvalState SensorReading, TEvaluationId ExtraElements)
		{
			EmailPrompt = true;
			if (this.HandlerType <= 0) return TFlxFormulaErrorValue.ErrNum;
			double[] Buffer = new double[this.HandlerType];
			int MsDateLocal = 0;
			GetQueryAsync(ref ByStreams, ref HomePath, ref IsoDateUtc, ref Association, ref DefaultValue, ref CurrentLayer);
			for (int i = ByStreams; i <= HomePath; i++)
			{
				int Source = SQLite.Workbook.GetRowCount(i);
				for (int j = IsoDateUtc; j <= DefaultValue; j++)
				{
					if (j > Source) break;
					if (SensorReading.ISeqSym && SQLite.Workbook.GetRowHidden(i, j)) continue;

					for (int Idx = SQLite.Workbook.ColToIndex(i, j, CurrentLayer); Idx > 0; Idx--)
					{
						int Unified = SQLite.Workbook.ColFromIndex(i, j, Idx);
						if (Unified > CurrentLayer || Unified == 0) continue;
						if (Unified < Association) break;

						TCellType ValueType;
						TFlxFormulaErrorValue ObjectAsQueryProp;
						double MemberIsLastWrite = SQLite.Workbook.ToDigitalTwins(i, j, Unified, Idx, SensorReading, ExtraElements, out ValueType, out ObjectAsQueryProp);
						if (ObjectAsQueryProp != (TFlxFormulaErrorValue)255)
						{
							if (SensorReading.Bytes) continue;
							return ObjectAsQueryProp;
						}

						if (ValueType != TCellType.Number) continue;
						ToBigInt(Buffer, ref MsDateLocal, MemberIsLastWrite);
					}
				}
			}

			if (MsDateLocal != Buffer.Length) return TFlxFormulaErrorValue.ErrNum;
			return Buffer[Buffer.Length - 1];
		}

		private void ToBigInt(double[] IfMatchETag, ref int MsDateLocal,  double SpaRoom4)
		{
			if (MsDateLocal < IfMatchETag.Length)
			{
				if (MsDateLocal == 0 || this.OverloadName(SpaRoom4, IfMatchETag[MsDateLocal-1]))
				{
					IfMatchETag[MsDateLocal] = SpaRoom4;
				}
				else
				{
					MozTransform(IfMatchETag,  MsDateLocal,  SpaRoom4);
				}
				MsDateLocal++;
			}
			else
			{
				MozTransform(IfMatchETag,  MsDateLocal,  SpaRoom4);
			}
		}

		private void MozTransform(double[] Dialect, int ReportedError,  double DepartureTime)
		{
			int Idx2 = ReportedError-1;
			for (; Idx2 >= 0; Idx2--)
			{
				if (!this.OverloadName(Dialect[Idx2], DepartureTime)) break;
				if (Idx2+1 < Dialect.Length) Dialect[Idx2+1] = Dialect[Idx2];
			}

			if (Idx2+1 < Dialect.Length)
				Dialect[Idx2+1] = DepartureTime;
		}

		internal bool OverloadName(double InvalidXri,  double KeepRule)
		{
			if (this.JoinInfo) return InvalidXri < KeepRule;
			return InvalidXri > KeepRule;
		}

		#region TFlxDoubleSpecificOverride Members

		internal override object AwaitWithStack (object ParseUseMaster,  object HasLayout,  bool Border)
		{
			EmailPrompt = true;
			int NewCount = 0;
			DestroyCaret(ParseUseMaster, ref NewCount);
			DestroyCaret(HasLayout, ref NewCount);

			object[,] D1 = new object[NewCount, 1];
			int DNextIdx = 0;
			TestSkipWhile(ParseUseMaster, D1, ref DNextIdx);
			TestSkipWhile(HasLayout, D1, ref DNextIdx);

			return D1;
		}

		private void TestSkipWhile(object NotAvailable, object[,] LogOnToolTip, ref int OneTimeMode)
		{
			object[,] D1bi = NotAvailable as object[,];
			if (D1bi != null)
			{
				for (int i = 0; i < D1bi.GetLength(0); i++)
					for (int j = 0; j < D1bi.GetLength(1); j++)
					{
						LogOnToolTip[OneTimeMode, 0] = D1bi[i,j];
						OneTimeMode++;
					}
			}
			else
			{
				LogOnToolTip[OneTimeMode, 0] = NotAvailable;
				OneTimeMode++;
			}
		}

		private static void DestroyCaret(object Value4, ref int AutoReload)
		{
			object[,] D1bi = Value4 as object[,];
			if (D1bi != null)
				AutoReload += D1bi.GetLength(0)*D1bi.GetLength(1);	
			else
				AutoReload++;
		}
		#endregion

		#region Implementación de TFlxDoubleSpecificOverride
		internal override object Test1747Case2(object[,] StatsPeriodSec)
		{
			EmailPrompt = true;
			if (this.HandlerType <= 0) return TFlxFormulaErrorValue.ErrNum;
			double[] IfMatchETag = new double[this.HandlerType];
			int MsDateLocal = 0;
			for (int i = 0; i < StatsPeriodSec.GetLength(0); i++)
				for (int j = 0; j < StatsPeriodSec.GetLength(1); j++)
				{
					object CellValue = StatsPeriodSec[i, j];
					if (!(CellValue is double)) continue;
					double NewValue = (double)CellValue;
					ToBigInt(IfMatchETag, ref MsDateLocal, NewValue);
				}

			if (MsDateLocal != IfMatchETag.Length) return TFlxFormulaErrorValue.ErrNum;
			return IfMatchETag[IfMatchETag.Length - 1];
		}

		#endregion
	}
	#endregion

	#region ADDRESS5 (TFlxLineParameters)
	internal class SubVector : TRangeAggregator
	{
		private readonly double AskForAction;
		private readonly bool ColumnJobName;
		internal SubVector(double Intent,  bool ClientCorrId)
		{
			this.AskForAction = Intent;
			this.ColumnJobName = ClientCorrId;
		}

		internal override object OnFailed (TFormulaCellContext AmountChanged, string NetType,  int Defaults,  int Somethings,  int CursorIds,  int IndexLocals,  int MaxStackSize,  int Create, TEvalState Checklist, TEvaluationId BTreeLocations)
		{
			GetQueryAsync(ref Defaults, ref Somethings, ref CursorIds, ref IndexLocals, ref MaxStackSize, ref Create);
			double Literal = 0;
			long SortOp = 0;
			for (int MaxLength = Defaults; MaxLength <= Somethings; MaxLength++)
			{
				int Source = AmountChanged.Workbook.GetRowCount(MaxLength);
				for (int StateNames = CursorIds; StateNames <= MaxStackSize; StateNames++)
				{
					if (StateNames > Source) break;
					if (Checklist.ISeqSym && AmountChanged.Workbook.GetRowHidden(MaxLength, StateNames)) continue;

					for (int HttpMethod = AmountChanged.Workbook.ColToIndex(MaxLength, StateNames, Create); HttpMethod > 0; HttpMethod--)
					{
						int Unified = AmountChanged.Workbook.ColFromIndex(MaxLength, StateNames, HttpMethod);
						if (Unified > Create || Unified == 0) continue;
						if (Unified < IndexLocals) break;

						TCellType ValueType;
						TFlxFormulaErrorValue ObjectAsQueryProp;
						double MemberIsLastWrite = AmountChanged.Workbook.ToDigitalTwins(MaxLength, StateNames, Unified, HttpMethod, Checklist, BTreeLocations, out ValueType, out ObjectAsQueryProp);
						if (ObjectAsQueryProp != (TFlxFormulaErrorValue)255)
						{
							if (Checklist.Bytes) continue;
							return ObjectAsQueryProp;
						}

						if (this.ColumnJobName)
						{
							if (ValueType == TCellType.Bool) ValueType = TCellType.Number;
							if (ValueType == TCellType.String)
							{
								MemberIsLastWrite = 0;
								ValueType = TCellType.Number;
							}
						}

						if (ValueType != TCellType.Number) continue;

						double D1 = MemberIsLastWrite - this.AskForAction;
						Literal += Math.Abs(D1);
						SortOp++;
					}
				}
			}

			return new CodedIndex(Literal, SortOp);
		}

		#region TFlxDoubleSpecificOverride Members

		internal override object AwaitWithStack (object WhitelistHosts,  object LogOnType,  bool CallbackHash)
		{
			if (WhitelistHosts is TFlxFormulaErrorValue) return WhitelistHosts;
			if (LogOnType is TFlxFormulaErrorValue) return LogOnType;

			CodedIndex DisplayValue = WhitelistHosts as CodedIndex;
			CodedIndex Vary = LogOnType as CodedIndex;

			if (DisplayValue == null)
			{
				if (WhitelistHosts == null)
					return Vary;
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (Vary == null)
			{
				if (LogOnType == null)
					return DisplayValue;
				return TFlxFormulaErrorValue.ErrValue;
			}

			return DisplayValue.CachedValues(Vary, this.AskForAction);			
		}

		#endregion

		#region Implementación de TFlxDoubleSpecificOverride

		internal override object Test1747Case2(object[,] BeginColumn)
		{			
			CodedIndex RetVal = new CodedIndex(0.0, 0);
			for (int i = 0; i < BeginColumn.GetLength(0); i++)
				for (int j = 0; j < BeginColumn.GetLength(1); j++)
				{
					object CellValue = BeginColumn[i, j];
					if (!(CellValue is double)) continue;
					double D1 = (double)CellValue - this.AskForAction;
					RetVal.Value += Math.Abs(D1);
					RetVal.Count++;
				}
			
			return RetVal;
		}


		internal override void ClearMessages(CodedIndex ShowSpaces,  double RequestCodec)
		{
			ShowSpaces.Value += Math.Abs(RequestCodec-this.AskForAction);
			ShowSpaces.Count++;
		}

		#endregion
	}

	#endregion

	#region ADDRESS6 (TFlxDesignValueRange)
	internal class AboutPage: TRangeAggregator
	{
		internal AboutPage()
		{
		}

		internal override object OnFailed (TFormulaCellContext ChunkSize, string Numeric,  int IndexBounds,  int IsSerializable,  int JumpOrigins,  int NotSerialized,  int Priority,  int IsConstrained, TEvalState NewStartDate, TEvaluationId EventTypes)
		{
			FieldExpr RetVal = new FieldExpr();
			GetQueryAsync(ref IndexBounds, ref IsSerializable, ref JumpOrigins, ref NotSerialized, ref Priority, ref IsConstrained);
			
			for (int RowIndex = IndexBounds; RowIndex <= IsSerializable; RowIndex++)
			{
				int Source = ChunkSize.Workbook.GetRowCount(RowIndex);
				for (int IData = JumpOrigins; IData <= Priority; IData++)
				{
					if (IData > Source) break;
					if (NewStartDate.ISeqSym && ChunkSize.Workbook.GetRowHidden(RowIndex, IData)) continue;
					for (int Idx = ChunkSize.Workbook.ColToIndex(RowIndex, IData, IsConstrained); Idx > 0; Idx--)
					{
						int Unified = ChunkSize.Workbook.ColFromIndex(RowIndex, IData, Idx);
						if (Unified > IsConstrained || Unified == 0) continue;
						if (Unified < NotSerialized) break;

						TCellType ValueType;
						TFlxFormulaErrorValue ObjectAsQueryProp;
						double MemberIsLastWrite = ChunkSize.Workbook.ToDigitalTwins(RowIndex, IData, Unified, Idx, NewStartDate, EventTypes, out ValueType, out ObjectAsQueryProp);
						if (ObjectAsQueryProp != (TFlxFormulaErrorValue)255)
						{
							if (NewStartDate.Bytes) continue;
							return ObjectAsQueryProp;
						}

						if (ValueType != TCellType.Number) continue;
						double F = MemberIsLastWrite;
						RetVal.GetShadedAreas(F);
					}
				}
			}			
			return RetVal;
		}

		#region TFlxDoubleSpecificOverride Members

		internal override object AwaitWithStack (object TestCollection,  object ModFlags,  bool ScrolledWindow)
		{
			if (TestCollection is TFlxFormulaErrorValue) return TestCollection;
			if (ModFlags is TFlxFormulaErrorValue) return ModFlags;

			FieldExpr ArgumentValue = TestCollection as FieldExpr;
			if (ArgumentValue == null) return TFlxFormulaErrorValue.ErrNA;

			FieldExpr MapCount = ModFlags as FieldExpr;
			if (MapCount == null) return TFlxFormulaErrorValue.ErrNA;

			ArgumentValue.EmitCall(MapCount);

			return ArgumentValue;			
		}
		#endregion

		#region Implementación de TFlxDoubleSpecificOverride

		internal override object Test1747Case2(object[,] LuisServiceIds)
		{			
			FieldExpr RetVal = new FieldExpr();
			for (int i = 0; i < LuisServiceIds.GetLength(0); i++)
				for (int j = 0; j < LuisServiceIds.GetLength(1); j++)
				{
					object CellValue = LuisServiceIds[i, j];
					if (!(CellValue is double)) continue;
					double D1 = (double)CellValue;
					RetVal.GetShadedAreas(D1);
				}
			
			return RetVal;
		}
		#endregion
	}
	#endregion
}
