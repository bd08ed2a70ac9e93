using System;
#if (MONOTOUCH || ANDROID)
#else
using FlexCel.Render;
#endif
namespace FlexCel.Core
{
	#region IntConstant
	internal abstract class SettingStatus : MvxStoreColor
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		private readonly int OnStarted;

		protected abstract void FindInnerType(long NoEncryption, long Fronttrack, ref TValueAndCount FilePath, int HasEndTag, int NumParams, ObservedChange Notnull);

		internal SettingStatus(int DefaultLocale, TParsedTokenKind RotatorParent, TFunctionAndCache WarningAssert, int MsDateLocal)
			: base(DefaultLocale, RotatorParent, WarningAssert)
		{
			OnStarted = MsDateLocal;
		}

		internal override object Evaluate(TParsedTokenList TreeView, TFormulaCellContext ElementTrie, TRangeAggregator BookMeeting, TEvalState UseConfigLocal, TEvaluationId OnSerializing)
		{
			bool oldNewest = UseConfigLocal.BusEvents;
			UseConfigLocal.BusEvents = true;
			try
			{
				if ((FullName - OnStarted) % 2 != 0) return TFlxFormulaErrorValue.ErrNA;
				ObservedChange target = new ObservedChange((FullName - OnStarted) / 2);
				if (target.IsDocumentType < 1) return TFlxFormulaErrorValue.ErrNA;

				int maxRows = ElementTrie.EndRowKey;
				int maxCols = ElementTrie.ImportName;

				int maxTopRows = 1;
				int maxTopCols = 1;
				bool anyArea = false;

				for (int i = 0; i < target.IsDocumentType; i++)
				{
					EditingMode[,] refs = MvxStoreColor.FindToken(TreeView, ElementTrie, UseConfigLocal, OnSerializing, out bool isNull);
					if (isNull) return TFlxFormulaErrorValue.ErrNA;
					target.GetClass(i, refs);

					if (target[i].ThrowError.GetLength(0) > maxTopRows) maxTopRows = target[i].ThrowError.GetLength(0);
					if (target[i].ThrowError.GetLength(1) > maxTopCols) maxTopCols = target[i].ThrowError.GetLength(1);

					TFlxFormulaErrorValue err = TParsedToken.AddAutoMapper(TreeView, ElementTrie, UseConfigLocal, OnSerializing, out CloudBlockBlob refer, out object[,] values, true);
					if (err != NoError) return err;

					if (refer != null)
					{
						if (refer.SetTimeToLive() || (refer.BuildingEngine != 1)) return TFlxFormulaErrorValue.ErrValue;
						target.FindOperator(i, new MethodEntry(refer[0]));
						TFlxFormulaErrorValue err2 = Position(target[i].Install.OnRenamed(0, 0), target[0].Install.OnRenamed(0, 0));
						if (err2 != NoError)
							return err2;
						continue;
					}
					target.FindOperator(i, ViewLocator(ref anyArea, ref maxRows, ref maxCols, values, target));
					Ignored(target[i].Install, target.HalfUp);
				}

				MethodEntry currentArea;

				if (OnStarted > 0)
				{
					CloudBlockBlob secondRef = null;
					TFlxFormulaErrorValue err = MvxStoreColor.BgraToUInt32(TreeView, ElementTrie, UseConfigLocal, ref OnSerializing, ref secondRef, out object[,] secondVals);
					if (err != NoError) return err;

					if (secondRef != null)
					{
						if (secondRef.SetTimeToLive() || (secondRef.BuildingEngine != 1)) return TFlxFormulaErrorValue.ErrValue;
						currentArea = new MethodEntry(secondRef[0]);

						TFlxFormulaErrorValue err2 = Position(currentArea.OnRenamed(0, 0), target[0].Install.OnRenamed(0, 0));
						if (err2 != NoError)
							return err2;
					}
					else
					{
						currentArea = ViewLocator(ref anyArea, ref maxRows, ref maxCols, secondVals, target);
						Ignored(currentArea, target.HalfUp);
					}
				}
				else
				{
					currentArea = target[0].Install;
				}

				if (!anyArea)
				{
					maxCols = maxTopCols;
					maxRows = maxTopRows;
				}

				return GetLeaseStatus(ElementTrie, UseConfigLocal, OnSerializing, currentArea, target, maxRows, maxCols);
			}
			finally
			{
				UseConfigLocal.BusEvents = oldNewest;
			}
		}

		private static MethodEntry ViewLocator(ref bool NewRangeStop, ref int Dimensions, ref int HandlerType, object[,] CtorParams, ObservedChange BodyRegion)
		{
			if (CtorParams.GetLength(0) > 1)
			{
				NewRangeStop = true;
				if (CtorParams.GetLength(0) < Dimensions)
					Dimensions = CtorParams.GetLength(0);
			}
			if (CtorParams.GetLength(1) > 1)
			{
				NewRangeStop = true;
				if (CtorParams.GetLength(1) < HandlerType)
					HandlerType = CtorParams.GetLength(1);
			}

			MethodEntry ret = new MethodEntry(CtorParams.GetLength(0), CtorParams.GetLength(1));
			for (int i = 0; i < CtorParams.GetLength(0); i++)
				for (int j = 0; j < CtorParams.GetLength(1); j++)
				{
					if (CtorParams[i, j] is TFlxFormulaErrorValue)
					{
						ret.Rounding(i, j, new TokenRole((TFlxFormulaErrorValue)CtorParams[i, j]));
						continue;
					}
					TCellRef[] r = CtorParams[i, j] as TCellRef[];
					if (r == null)
					{
						r = new TCellRef[2];
						r[0] = (TCellRef)CtorParams[i, j];
						r[1] = r[0];
					}

					ret.Rounding(i, j, new TokenRole(r));
				}
			return ret;
		}

		private static void Ignored(MethodEntry BaseAddTask, TokenRole Checkin)
		{
			for (int row = 0; row < BaseAddTask.TestHelloWorld(0); row++)
			{
				for (int col = 0; col < BaseAddTask.TestHelloWorld(1); col++)
				{
					TFlxFormulaErrorValue err = Position(BaseAddTask.OnRenamed(row, col), Checkin);
					if (err != NoError)
						BaseAddTask.Rounding(row, col, new TokenRole(err));
				}
			}
		}

		private object GetLeaseStatus(TFormulaCellContext StatusId, TEvalState OtherValue, TEvaluationId Asserts, MethodEntry CreatedOn, ObservedChange LoadedJobs, int AddAccessor, int Events)
		{
			if (AddAccessor > 1 || Events > 1)
			{
				object[,] ret = new object[AddAccessor, Events];
				for (int i = 0; i < ret.GetLength(0); i++)
					for (int j = 0; j < ret.GetLength(1); j++)
					{
						if (LoadedJobs.HalfUp.Noconstruct == null)
						{
							ret[i, j] = TFlxFormulaErrorValue.ErrNA;
						}
						else if (CreatedOn.BuildHttpQuery(i, j))
						{
							ret[i, j] = CreatedOn.OnRenamed(i, j).ReturnType;
						}
						else
						{
							ret[i, j] = ForceRetry(CreatedOn, LoadedJobs, i, j, OtherValue, Asserts, StatusId.Dates1904);
						}
					}
				return TParsedToken.SetFullName(ret);
			}
			else
			{
				if (LoadedJobs.HalfUp.Noconstruct == null || CreatedOn.OnRenamed(0, 0).AttemptedValue) return TFlxFormulaErrorValue.ErrValue;
				return ForceRetry(CreatedOn, LoadedJobs, 0, 0, OtherValue, Asserts, StatusId.Dates1904);
			}
		}

		/// <summary>
		/// Verifies that two ranges have the same shape.
		/// NoError means yes, an error value means they don't.
		/// </summary>
		private static TFlxFormulaErrorValue Position(TokenRole IgnoredIfNull, TokenRole LockTime)
		{
			if (IgnoredIfNull.AttemptedValue) return IgnoredIfNull.ReturnType;
			if (LockTime.AttemptedValue) return LockTime.ReturnType;

			if (Math.Abs(IgnoredIfNull.Noconstruct[1].GetterRole - IgnoredIfNull.Noconstruct[0].GetterRole) != Math.Abs(LockTime.Noconstruct[1].GetterRole - LockTime.Noconstruct[0].GetterRole)) return TFlxFormulaErrorValue.ErrValue;
			if (Math.Abs(IgnoredIfNull.Noconstruct[1].Scrollable - IgnoredIfNull.Noconstruct[0].Scrollable) != Math.Abs(LockTime.Noconstruct[1].Scrollable - LockTime.Noconstruct[0].Scrollable)) return TFlxFormulaErrorValue.ErrValue;
			return NoError;
		}


		internal object ForceRetry(MethodEntry IsLcid, ObservedChange Abbreviated, int LogOnText, int PageCount, TEvalState SelectColumns, TEvaluationId CacheManager, bool EndCharacters)
		{
			TValueAndCount Actual = new TValueAndCount(0, 0);
			long count = 0;

			CreateKeyInput(TestPushAll(Abbreviated), IsLcid, Abbreviated, LogOnText, PageCount, SelectColumns, CacheManager, ref Actual, ref count, EndCharacters);

			FindInnerType(count, ((long)Abbreviated.HalfUp.Noconstruct[1].GetterRole - (long)Abbreviated.HalfUp.Noconstruct[0].GetterRole + 1) * (long)(Abbreviated.HalfUp.Noconstruct[1].Scrollable - Abbreviated.HalfUp.Noconstruct[0].Scrollable + 1), ref Actual, LogOnText, PageCount, Abbreviated);

			return IsNegative(Actual);
		}

		private int TestPushAll(ObservedChange Difference)
		{
			int maxRows = 0;
			foreach (CloneContext val in Difference.NameColumn)
				for (int i = 0; i < val.Install.TestHelloWorld(0); i++)
					for (int j = 0; j < val.Install.TestHelloWorld(1); j++)
						if (!val.Install.OnRenamed(i, j).AttemptedValue)
						{
							int currMax = val.Install.OnRenamed(i, j).Noconstruct[0].Defaulto.GetRowCount(val.Install.OnRenamed(i, j).Noconstruct[0].FireMethod) - val.Install.OnRenamed(i, j).Noconstruct[0].GetterRole + 1;
							if (maxRows < currMax) maxRows = currMax;
						}
			return maxRows;
		}

		protected void CreateKeyInput(int AllModifiers, MethodEntry TextEditor, ObservedChange MatchCaseText, int RawDocuments, int ShowModifiers, TEvalState CurrentView, TEvaluationId JustADouble, ref TValueAndCount OriginalString, ref long RedirectUrl, bool SomeBoolean)
		{
			int maxCount = MatchCaseText.HalfUp.Noconstruct[1].GetterRole - MatchCaseText.HalfUp.Noconstruct[0].GetterRole + 1;
			maxCount = Math.Min(maxCount, AllModifiers); //Max operation has to make as much operations as Max, or a big range overlap will make it reallly slow when both aggregated cells are large.

			int maxCols = MatchCaseText.HalfUp.Noconstruct[1].Scrollable - MatchCaseText.HalfUp.Noconstruct[0].Scrollable + 1;

			for (int i = 0; i < maxCount; i++)
			{
				for (int j = 0; j < maxCols; j++)
				{
					bool shouldContinue;
					JobWasExecuted(TextEditor.OnRenamed(RawDocuments, ShowModifiers).Noconstruct[0], i, j, RawDocuments, ShowModifiers, CurrentView, JustADouble, MatchCaseText, ref OriginalString, out shouldContinue, SomeBoolean);
					RedirectUrl++;
					if (!shouldContinue) break;
					if (CurrentView.StateDef) return;
				}
			}
		}

		private void JobWasExecuted(TCellRef IsMasterResult, int Queries, int SourceIds, int WrappedProxy, int Outputs, TEvalState SymMethod, TEvaluationId Tomorrow, ObservedChange DefaultKey, ref TValueAndCount SpaFacial, out bool UndoPrimitives, bool Religion)
		{
			UndoPrimitives = SetInput(IsMasterResult, Queries, SourceIds);

			for (int i = 0; i < DefaultKey.IsDocumentType; i++)
			{
				CloneContext item = DefaultKey[i];
				if (item.Install.BuildHttpQuery(WrappedProxy, Outputs))
					return;

				item = DefaultKey[i];
				TCellRef subRef = item.Install.OnRenamed(WrappedProxy, Outputs).Noconstruct[0];
				object val = TParsedToken.ReadFile(subRef.Defaulto.Adjust(subRef.FireMethod, subRef.GetterRole + Queries, subRef.Scrollable + SourceIds, -1, SymMethod, Tomorrow), Religion);
				if (!UndoPrimitives && SetInput(subRef, Queries, SourceIds)) UndoPrimitives = true;

				if (SymMethod.StateDef) return;

				EditingMode[,] masterValue = DefaultKey[i].ThrowError;
				int row = masterValue.GetLength(0) == 1 ? 0 : WrappedProxy;
				int col = masterValue.GetLength(1) == 1 ? 0 : Outputs;
				if (masterValue.GetLength(0) <= row || masterValue.GetLength(1) <= col || !masterValue[row, col].TryResolve(val))
				{
					return;
				}

			}

			TCellType masterType;
			TFlxFormulaErrorValue masterError;
			double newVal = IsMasterResult.Defaulto.UpdateQuery(IsMasterResult.FireMethod, IsMasterResult.GetterRole + Queries, IsMasterResult.Scrollable + SourceIds, -1, SymMethod, Tomorrow, out masterType, out masterError);
			if (SymMethod.StateDef) return;
			RecordedLog(newVal, masterType == TCellType.Number, ref SpaFacial); //keep looping, even when the result is an error, because we might find another match.
		}

		private bool SetInput(TCellRef WriteCount2, int CurrentIndex, int Initializers)
		{
			int currColsInRow = WriteCount2.Defaulto.ColCountInRow(WriteCount2.FireMethod, WriteCount2.GetterRole + CurrentIndex);
			if (currColsInRow == 0) return false;
			if (WriteCount2.Scrollable + Initializers > WriteCount2.Defaulto.ColFromIndex(WriteCount2.FireMethod, WriteCount2.GetterRole + CurrentIndex, currColsInRow - 1)) return false;
			return true;
		}

	}
	#endregion

	/// <summary>
	/// Computes the average of its operands
	/// </summary>
	internal class BrowserContext : SettingStatus
	{
		/// <summary>
		/// Computes the average of its operands
		/// </summary>
		internal BrowserContext(int Results, TParsedTokenKind ReportedError, TFunctionAndCache IsWriteable)
			:
			base(Results, ReportedError, IsWriteable, 1)
		{
		}

		protected override void RecordedLog(double ShowTabs, bool Detector, ref TValueAndCount UsageTypes)
		{
			if (!Detector) return;

			UsageTypes.Rejected += ShowTabs;
			UsageTypes.Count++;
		}

		protected override void FindInnerType(long Rollovers, long RequestedUrl, ref TValueAndCount JsonConvert, int ColonToken, int AnotherId, ObservedChange CanInvoke)
		{
			return;
		}

		protected override object IsNegative(TValueAndCount LogUsername)
		{
			if (LogUsername.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			return LogUsername.Rejected / LogUsername.Count;
		}

	}

	/// <summary>
	/// Test if all conditions are true.
	/// </summary>
	internal sealed class MvxTraceTrace : TFunctionToken
	{
		/// <summary>
		/// Test if all conditions are true.
		/// </summary>
		internal MvxTraceTrace(int Collation, TParsedTokenKind ParentGroup, TFunctionAndCache StartPosition)
			:
			base(Collation, ParentGroup, StartPosition)
		{
		}

		internal override object Evaluate(TParsedTokenList WriteTimeout, TFormulaCellContext SecondItem, TRangeAggregator CanonicalID, TEvalState ToggleButton, TEvaluationId HasNamed)
		{
			bool ret = true;
			for (int i = 0; i < FullName; i++)
			{
				object val = WriteTimeout.ToSnapshot(SecondItem, Combinator.StateHandler, ToggleButton, HasNamed);
				if (val is TFlxFormulaErrorValue) return val;
				object[,] arr = val as object[,];
				if (arr != null)
				{
					for (int j = 0; j < arr.GetLength(0); j++)
						for (int k = 0; k < arr.GetLength(1); k++)
						{
							if (arr[j, k] is TFlxFormulaErrorValue) return arr[j, k];
							if (!TParsedToken.UpdateSeats(arr[j, k], out bool bArr)) return TFlxFormulaErrorValue.ErrValue;
							if (!bArr) ret = false;
						}
				}
				else
				{
					if (!TParsedToken.UpdateSeats(val, out bool b)) return TFlxFormulaErrorValue.ErrValue;
					ret &= b;
				}
			}

			return ret;
		}
	}

	/// <summary>
	/// Returns false.
	/// </summary>
	internal sealed class MongoIdentity : TFunctionToken
	{
		/// <summary>
		/// Returns false.
		/// </summary>
		internal MongoIdentity(TParsedTokenKind DaysExcluded, TFunctionAndCache HttpSource)
			:
			base(0, DaysExcluded, HttpSource)
		{
		}

		internal override object Evaluate(TParsedTokenList NewInfoPrompt, TFormulaCellContext MappedId, TRangeAggregator CanSplit, TEvalState HookFormSubmit, TEvaluationId OnCommitted)
		{
			return false;
		}
	}

	/// <summary>
	/// Returns the reference specified by a text.
	/// </summary>
	internal class FloatConstant : TFunctionToken
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		/// <summary>
		/// Returns the reference specified by a text.
		/// </summary>
		internal FloatConstant(int Member5, TParsedTokenKind PlaParent, TFunctionAndCache HasFiles)
			:
			base(Member5, PlaParent, HasFiles)
		{
		}

		internal override object Evaluate(TParsedTokenList RawContent, TFormulaCellContext DataSource, TRangeAggregator UploadDate, TEvalState BaseClassMap, TEvaluationId PolicyUrl)
		{
			object mergedArranged = ToBool(RawContent, DataSource, BaseClassMap, PolicyUrl);
			object[,] valArr = mergedArranged as object[,];
			if (valArr != null) return valArr;

			return ReadOffset(DataSource, UploadDate, BaseClassMap, PolicyUrl, mergedArranged);
		}


		public static object ReadOffset(TFormulaCellContext Copyright, TRangeAggregator FloatValue, TEvalState NamespaceUri, TEvaluationId DoToken, object Employer)
		{
			TCellRef aRef1 = null;
			TCellRef aRef2 = null;
			TFlxFormulaErrorValue err = TParsedToken.GivenBundle(Employer, out aRef1, out aRef2, TFlxFormulaErrorValue.ErrRef);
			if (err != NoError) return err;

			TFormulaCellContext expObj = Copyright.ForAllMembers();
			expObj.BitwiseAndTest(aRef1.Defaulto);
			if (aRef1.Defaulto != aRef2.Defaulto) return TFlxFormulaErrorValue.ErrRef;

			return FloatValue.Action1(expObj, aRef1.FireMethod, aRef2.FireMethod, aRef1.GetterRole, aRef1.Scrollable, aRef2.GetterRole, aRef2.Scrollable, NamespaceUri, DoToken);
		}
		private static bool IsDelegate(ref ExcelFile ChunkHeader, string ForeachToken, ref int IsDistinct, out string Function, out bool PreviousUrl)
		{
			Function = null;
			int s = ForeachToken.LastIndexOf(SubVector.AddAndWait(TFormulaToken.fmExternalRef), StringComparison.Ordinal);
			if (s > 0)
			{
				PreviousUrl = true;
				string book = ForeachToken.Substring(0, s);
				IsDistinct = ChunkHeader.GetSheetIndex(book, false);
				if (IsDistinct < 1)
				{
					ExcelFile aa = ChunkHeader.AddMark(book);
					if (aa != null)
					{
						ChunkHeader = aa;
						IsDistinct = 0;
						PreviousUrl = false;
						Function = ForeachToken.Substring(s + 1);
						return true;
					}

					return false;
				}

				Function = ForeachToken.Substring(s + 1);
				return true;
			}

			PreviousUrl = false;
			Function = ForeachToken;
			return true;
		}

		private static object TraceTest(TFormulaCellContext Exclude, out ExcelFile LogsDir, string Pipeline)
		{
			LogsDir = Exclude.Workbook;
			string book;
			string name;
			GetAll.GetRawValue(Pipeline, out book, out name);
			if (book != null)
			{
				LogsDir = Exclude.Workbook.AddMark(book);
			}

			if (LogsDir == null) return null;

			int sheet = Exclude.CheckedFunc;
			bool previousUrl;
			if (!IsDelegate(ref LogsDir, name, ref sheet, out string functionName, out previousUrl))
				return null;

			object val = LogsDir.GetNamedRange(functionName, -1, sheet);
			if (val == null && !previousUrl)
				val = LogsDir.GetNamedRange(functionName, -1, 0);
			if (val == null) val = Given1(Exclude, LogsDir, functionName, Pipeline);
			return val;
		}

		private static object Given1(TFormulaCellContext Keyboard, ExcelFile ViewCache, string Conventions, string TabIndex)
		{
			if (string.IsNullOrEmpty(TabIndex)) return null;
			string tName, ddParams;
			SetMetaInfo(Conventions, out tName, out ddParams);
			if (!ViewCache.HasTable(tName))
				return null;

			PathIsSlash ts = new PathIsSlash(ViewCache, -1, tName, ddParams, TabIndex, 0, false);
			TFormulaCellContext rootRecord = Keyboard.ForAllMembers();
			rootRecord.BitwiseAndTest(ViewCache);
			object bodies = ts.ToBool(null, rootRecord, new TEvalState(), default(TEvaluationId));
			if (bodies is TFlxFormulaErrorValue) return bodies;
			TCellRef[] bodyArr = bodies as TCellRef[];
			if (bodyArr != null && bodyArr.Length == 2) return new TXlsNamedRange("", 0, bodyArr[0].FireMethod, bodyArr[0].GetterRole, bodyArr[0].Scrollable, bodyArr[1].GetterRole, bodyArr[1].Scrollable, 0);
			return null;
		}

		private static void SetMetaInfo(string BottomFrames, out string DateTime3, out string EndTimeUtc)
		{
			int second = BottomFrames.IndexOf(TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen));
			if (second < 0)
			{
				DateTime3 = BottomFrames;
				EndTimeUtc = "";
				return;
			}

			DateTime3 = BottomFrames.Substring(0, second);
			EndTimeUtc = BottomFrames.Substring(second + 1, BottomFrames.Length - second - 2);
		}

		internal override object ToBool(TParsedTokenList CartIdPrompt, TFormulaCellContext AskForAttendee, TEvalState Representation, TEvaluationId IsStaticCall)
		{
			bool schemaSet = true;
			object setError = null;
			if (FullName > 1)
			{
				object vala = CartIdPrompt.EvaluateNext(AskForAttendee, Representation, IsStaticCall);
				if (vala is TFlxFormulaErrorValue)
					setError = vala;
				if (setError == null && !TParsedToken.UpdateSeats(vala, out schemaSet))
					setError = TFlxFormulaErrorValue.ErrValue;
			}

			object val2 = CartIdPrompt.EvaluateNext(AskForAttendee, Representation, IsStaticCall);
			if (val2 is TFlxFormulaErrorValue)
			{
				if (setError != null) return setError;
				return val2;
			}

			if (AskForAttendee.CurrentSearch && Representation.BusEvents && val2 is object[,] valArr)
			{
				object[,] sourceFiles = new object[valArr.GetLength(0), valArr.GetLength(1)];
				for (int i = 0; i < sourceFiles.GetLength(0); i++)
					for (int j = 0; j < sourceFiles.GetLength(1); j++)
					{
						if (setError != null) sourceFiles[i, j] = setError;
						else sourceFiles[i, j] = GetSourceFile(AskForAttendee, schemaSet, valArr[i, j]);
					}
				Representation.TheoryData = true;
				return sourceFiles;
			}

			if (setError != null)
				return setError;

			return GetSourceFile(AskForAttendee, schemaSet, val2);
		}

		private static object GetSourceFile(TFormulaCellContext StreamsToSend, bool SchemaSet, object RefireCount)
		{
			if (RefireCount is TFlxFormulaErrorValue)
				return RefireCount;
			RefireCount = TParsedToken.ReadFile(RefireCount, StreamsToSend.Dates1904);

			try
			{
				string formula = ReactiveList.TestPlugins(RefireCount);
				ExcelFile sheet;
				int sheet1, sheet2, row1, col1, row2, col2;
				if (!GetAll.RemoveFlag(StreamsToSend.Workbook, formula, StreamsToSend.CheckedFunc, out sheet, out sheet1, out sheet2, out row1, out col1, out row2, out col2, SchemaSet ? TReferenceStyle.A1 : TReferenceStyle.R1C1, StreamsToSend.TotalMemory + 1 + StreamsToSend.IsDBNullMethod, StreamsToSend.ChunkFooter + 1 + StreamsToSend.IsHole))
				{
					object val = TraceTest(StreamsToSend, out sheet, formula);
					if (val is TFlxFormulaErrorValue) return val;
					TXlsNamedRange tnm = val as TXlsNamedRange;
					if (tnm != null && tnm.SheetIndex > 0)
					{
						sheet1 = tnm.SheetIndex;
						sheet2 = tnm.SheetIndex;
						row1 = tnm.Top;
						col1 = tnm.Left;
						row2 = tnm.Bottom;
						col2 = tnm.Right;
					}
					else return TFlxFormulaErrorValue.ErrRef;
				}

				if (!TParsedToken.Serializer(sheet1, row1, col1))
					return TFlxFormulaErrorValue.ErrRef;

				if (!TParsedToken.Serializer(sheet2, row2, col2))
					return TFlxFormulaErrorValue.ErrRef;

				TCellRef aRef1 = new TCellRef(sheet, sheet1, row1, col1);
				if (sheet1 == sheet2 && row1 == row2 && col1 == col2)
					return aRef1;
				TCellRef aRef2 = new TCellRef(sheet, sheet2, row2, col2);
				return new TCellRef[] { aRef1, aRef2 };
			}
			catch (Exception)
			{
			}
			return TFlxFormulaErrorValue.ErrRef;
		}
	}

	/// <summary>
	/// Returns the number of areas in a reference.
	/// </summary>
	internal sealed class FubuFile : TFunctionToken
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		/// <summary>
		/// Returns the number of areas in a reference.
		/// </summary>
		internal FubuFile(int IsVerbatim, TParsedTokenKind BaseDirectory, TFunctionAndCache AThing)
			:
			base(IsVerbatim, BaseDirectory, AThing)
		{
		}

		internal override object Evaluate(TParsedTokenList SaveAll, TFormulaCellContext ParentTreeView, TRangeAggregator IncludeOutput, TEvalState Detail, TEvaluationId IsInt64)
		{
			TFlxFormulaErrorValue err = TParsedToken.AddAutoMapper(SaveAll, ParentTreeView, Detail, IsInt64, out CloudBlockBlob refer, out object[,] values, false);
			if (err != NoError) return err;
			if (refer == null || refer.BuildingEngine == 0) return TFlxFormulaErrorValue.ErrNull;
			return refer.BuildingEngine;
		}
	}

	#region CeilingMath
	/// <summary>
	/// Takes a number and returns the next multiple of significance, taking significance sign into account.
	/// </summary>
	internal sealed class ServiceImage1 : SqlQueryPager
	{
		/// <summary>
		/// Takes a number and returns the next multiple of significance, taking significance sign into account.
		/// </summary>
		internal ServiceImage1(TParsedTokenKind IntProperty1, TFunctionAndCache IsExecuting)
			:
			base(2, IntProperty1, IsExecuting)
		{
		}

		/// <summary>
		/// Actual calculation function.
		/// </summary>
		protected override object ReplaceService(double[] Occupied, bool CloseAll)
		{
			double val = Occupied[0];
			double sig = Occupied[1];
			if (sig > 0 && val < 0)
				return TFlxFormulaErrorValue.ErrNum;
			if (val == 0)
				return 0;
			return CreateModel(val, sig, val <= 0);
		}

		public static double CreateModel(double ReaderId, double Amounts, bool Maximize)
		{
			bool abs = Maximize || Amounts > 0;
			double d = Math.Abs(ReaderId); //Excel ignores significance sign.
			if ((Amounts < 1e+20 && Amounts > -1e+20) && ((Amounts > 1e-20) || (Amounts < -1e-20)))
			{
				//All this to get a precise calculation without tons of decimals.
				decimal value = Convert.ToDecimal(Amounts);
				decimal decSign = Convert.ToDecimal(d);
				return Convert.ToDouble((abs ? Math.Floor(Math.Abs(value) / decSign) : Math.Ceiling(Math.Abs(value) / decSign)) * decSign * Math.Sign(value));
			}

			return (abs ? Math.Floor(Math.Abs(Amounts) / d) : Math.Ceiling(Math.Abs(Amounts) / d)) * d * Math.Sign(Amounts);
		}
	}
	#endregion

	/// <summary>
	/// Takes a number and returns the next multiple of the first argument. Rounds away from 0. If 3rd argument is provided, rounds to 0.
	/// </summary>
	internal sealed class Comment : LeafFieldList
	{
		/// <summary>
		/// Takes a number and returns the next multiple of the first argument. Rounds away from 0. If 3rd argument is provided, rounds to 0.
		/// </summary>
		internal Comment(int Milestone, TParsedTokenKind ArrowToken, TFunctionAndCache BookName)
			:
			base(Milestone, ArrowToken, BookName)
		{
		}

		/// <summary>
		/// Actual calculation function.
		/// </summary>
		protected override object ReplaceService(double[] NotOrdered, bool FullNames)
		{
			double val;
			double sig = 1;
			bool mode = false;

			if (NotOrdered.Length > 2)
			{
				val = NotOrdered[2];
				sig = NotOrdered[1];
				mode = NotOrdered[0] != 0;
			}
			else if (NotOrdered.Length > 1)
			{
				val = NotOrdered[1];
				sig = NotOrdered[0];
			}
			else
				val = NotOrdered[0];
			if (sig == 0) return 0;
			if (val == 0) return 0;
			return ServiceImage1.CreateModel(sig, val, mode);
		}
	}



	#region RoundB
	/// <summary>
	/// Rounds to an integer away from 0.
	/// </summary>
	internal sealed class UrlHelpers : RequestFixture
	{
		/// <summary>
		/// Rounds to an integer away from 0.
		/// </summary>
		internal UrlHelpers(TParsedTokenKind SqlFilter, TFunctionAndCache SerializerType)
			:
			base(SqlFilter, SerializerType)
		{
		}

		/// <summary>
		/// Rounds a number to an integer.
		/// </summary>
		protected override double VisitTypeIs(double CatchBlocks)
		{
			if ((CatchBlocks < 1e+20 && CatchBlocks > -1e+20) && ((CatchBlocks > 1e-20) || (CatchBlocks < -1e-20)))
			{
				decimal d = Convert.ToDecimal(CatchBlocks);
				if (d > Decimal.Zero)
					return Math.Ceiling(Convert.ToDouble(d));
				else
					return Math.Floor(Convert.ToDouble(d));
			}

			if (CatchBlocks > 0)
				return Math.Ceiling(Convert.ToDouble(CatchBlocks));
			else
				return Math.Floor(Convert.ToDouble(CatchBlocks));
		}

	}
	#endregion

	#region Rounder

	/// <summary>
	/// Base class for rounding functions with one argument and an optional sintaxis.
	/// </summary>
	internal abstract class CacheHelpers : IntConstant
	{
		protected abstract bool Source(double MaxDocuments);

		internal CacheHelpers(TParsedTokenKind DateProperty, TFunctionAndCache Counter5)
			:
			base(DateProperty, Counter5)
		{
		}

		protected override object CheckField(double WasDisposed, bool ForceLogLevel)
		{
			double r;
			if (WasDisposed > 0)
				r = Math.Ceiling(WasDisposed);
			else
				r = Math.Floor(WasDisposed);

			if (Source(r))
				if (r < 0)
					r--;
				else
					r++;

			return r;
		}
	}
	#endregion
	/// <summary>
	/// Returns the logarithm of a number to the base you specify.
	/// </summary>
	internal class CryptoUtility : TFunctionToken
	{
		/// <summary>
		/// Returns the logarithm of a number to the base you specify.
		/// </summary>
		internal CryptoUtility(int TryEnd, TParsedTokenKind MasterColumn, TFunctionAndCache SkipFrames)
			:
			base(TryEnd, MasterColumn, SkipFrames)
		{
		}

		internal override object Evaluate(TParsedTokenList CurrentContext, TFormulaCellContext PaddingLeft, TRangeAggregator TotalAmount, TEvalState LongCaption, TEvaluationId IsUnhandled)
		{
			double baseVal = 10;

			if (FullName > 1)
			{
				object baseO = CurrentContext.EvaluateNext(PaddingLeft, LongCaption, IsUnhandled);
				if (baseO is TFlxFormulaErrorValue) return baseO;
				if (!TParsedToken.Whitespace(baseO, out baseVal, PaddingLeft.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			object valO = CurrentContext.EvaluateNext(PaddingLeft, LongCaption, IsUnhandled);
			if (valO is TFlxFormulaErrorValue) return valO;
			if (!TParsedToken.Whitespace(valO, out double val, PaddingLeft.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			if (val <= 0 || baseVal <= 0)
				return TFlxFormulaErrorValue.ErrNum;
			if (baseVal == 1)
				return TFlxFormulaErrorValue.ErrDiv0;

			return Math.Log(val) / Math.Log(baseVal);
		}
	}

	/// <summary>
	/// Returns a random number between 0 and 1.
	/// </summary>
	internal sealed class Actions : TFunctionToken
	{
		internal readonly Random Hseparator4 = new Random();

		/// <summary>
		/// Returns a random number between 0 and 1.
		/// </summary>
		internal Actions(TParsedTokenKind AddressFamily, TFunctionAndCache SimpleVersion)
			:
			base(0, AddressFamily, SimpleVersion)
		{
		}

		internal override object Evaluate(TParsedTokenList WriteWindow, TFormulaCellContext PixelGrid, TRangeAggregator Rotate180, TEvalState OutputType, TEvaluationId Updated)
		{
			return Hseparator4.NextDouble();
		}
	}
}
