/*
 * Holds one reference record: a parsed formula, a kind (none, literal text or formula), two header
 * values and a flags word. It is built either from stored bytes through SkipIf, which parses an
 * eight-byte header, or from text through UpdateTreeFrom and NameParameter. ReadMethod writes that
 * same header back followed by the formula bytes and any Suffix data, and WriteJson and
 * GetLookupName compute matching sizes. The evaluation methods run the formula against a workbook
 * and flatten two-dimensional results into one value per series entry, formatting cells along the
 * way. WordStart is a cache shared by ToInt32 and ProcessPost, rebuilt or refreshed before each
 * use and cleared on copies.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A series Values, Area or XValues reference.
	/// </summary>
	internal class TimeSpanUnits: SourceWithList
	{
		#region Static functions
		/// <summary>
		/// Factory for the byte-parsing constructor; all parsing happens there.
		/// </summary>
		internal static TimeSpanUnits SkipIf(ReflectBlendOp IsWrapper, int RegisterValue, byte[] IsValidCss, RouteParameter ContentPreview)		
		{
			return new TimeSpanUnits(IsWrapper, RegisterValue, IsValidCss, ContentPreview);
		}

		/// <summary>
		/// Builds a record from text. AskForDetail gets an initial formula so it is non-null for
		/// kinds 0 and 1, where NameParameter leaves it untouched; only kind 2 replaces it.
		/// </summary>
		internal static TimeSpanUnits UpdateTreeFrom(ExcelFile Anonymous, byte StatusId, string LeaseDuration, StreamPosition FormName, int Patterns, bool TimeFormatDay)		
		{
			TimeSpanUnits Result = new TimeSpanUnits(4177);
			Result.AskForDetail = new ReadAllEvents(CustomLanguage.AppendLabel<Matcher>());
			Result.Survivors = StatusId;
			Result.NameParameter(Anonymous, LeaseDuration, FormName, Patterns, TimeFormatDay);

			return Result;
		}	
		#endregion
		
		#region Private variables
		/// <summary>
		/// Cache passed to QnAMakerModule calls; created or refreshed by TestProjection, set to
		/// null on copies and by WriteXml.
		/// </summary>
		private QueryCommand WordStart = null;
		private ReadAllEvents AskForDetail = null;
		/// <summary>
		/// Written as the low byte of the first header ushort in ReadMethod.
		/// </summary>
		internal int Survivors = 0;
		internal int Win32IconFile = 0; //0 none, 1 String, 2 cell ref
		/// <summary>
		/// Written as the third header ushort; GetQuery remaps it by name when the record is copied
		/// to another workbook.
		/// </summary>
		internal int ScrollViewport = 0;
		/// <summary>
		/// Flags written as the second header ushort; NameParameter controls bit 0 from its
		/// ClientMode argument.
		/// </summary>
		internal int InRemoval = 0;
		#endregion

		#region Constructors
		private TimeSpanUnits(int Libexec):base(Libexec)
		{
		}

		/// <summary>
		/// Header layout, matching ReadMethod: byte 0 is Survivors, byte 1 the kind, offset 2
		/// InRemoval, offset 4 ScrollViewport, offset 6 the value ReadMethod writes as oldRef, and
		/// the formula bytes start at offset 8.
		/// </summary>
		private TimeSpanUnits(ReflectBlendOp NeedDetail, int MyselfConst, byte[] IsFreeOfCharge, RouteParameter MenuOrder): this(MyselfConst)
		{
			Survivors = IsFreeOfCharge[0];
			Win32IconFile = IsFreeOfCharge[1];
			InRemoval = TableHeap.ResponseRead(IsFreeOfCharge, 2);
			ScrollViewport = TableHeap.ResponseRead(IsFreeOfCharge, 4);
			bool flag1, flag2;
			AskForDetail = QnAMakerModule.MissingJson(NeedDetail, -1, -1, IsFreeOfCharge, 8, TableHeap.ResponseRead(IsFreeOfCharge, 6), false, MenuOrder, out flag1, out flag2);
		}

		/// <summary>
		/// Resets the record from text: clears literal tokens, picks the kind from Combiner, then
		/// stores SelectColumns and bit 0 of InRemoval.
		/// </summary>
		internal void NameParameter(ExcelFile MyList, string Combiner, StreamPosition MessageHandler, int SelectColumns, bool ClientMode)
		{
			if (Suffix != null)
			{
				// Walking backwards keeps indexes of entries not yet visited valid while
				// ScanSetter removes items.
				for (int i = Suffix.InvalidScheme - 1; i >= 0; i--)
				{
					if(Suffix[i] is Int32JsonToken)
					{
						Suffix.ScanSetter(i);
					}
				}
			}

			// Null gives kind 0; text starting with the string WhenEqualTest returns for fmEQ is
			// parsed as a formula (kind 2); anything else is stored as a literal token (kind 1).
			if (Combiner == null)
			{
				Win32IconFile = 0;
			}
			else if(Combiner.StartsWith(WriteHtml.WhenEqualTest(TFormulaToken.fmEQ), StringComparison.Ordinal))
			{
				Win32IconFile = 2;
				SelectIndex(MyList, Combiner);
			}
			else
			{
				Win32IconFile = 1;
				// Suffix may not exist yet for a literal, so it is created before the token is
				// added.
				if (Suffix == null) ColumnText16(new XmlFormatter(MessageHandler));
				Suffix.Exclude(Int32JsonToken.AddBlob(Combiner));
			}

			ScrollViewport = SelectColumns;
			// ClientMode true clears bit 0, false sets it; for example InRemoval 6 becomes 7 when
			// ClientMode is false, and other bits stay as they were.
			if (ClientMode)
			{
				InRemoval = InRemoval & ~1;
			}
			else
			{
				InRemoval = InRemoval | 1;
			}
		}

		#endregion

		#region Overrides
		internal override ContinueType GetQuery(StreamPosition Pooled, SampleDialog ExpectedUser)
		{
			// The formula is cloned with UpdateContents so the copy does not share it with this
			// record.
			TimeSpanUnits ser = (TimeSpanUnits)base.GetQuery(Pooled, ExpectedUser);
			if (AskForDetail != null) ser.AskForDetail = AskForDetail.UpdateContents();
								
			AsyncTagger oldWb = ExpectedUser.Inputs;
			AsyncTagger newWb = ExpectedUser.Executor;
			// Only across two distinct, non-null workbooks is ScrollViewport translated: it is
			// turned into a name in the old workbook and looked up again in the new one.
			if (!object.ReferenceEquals(oldWb, newWb) && oldWb != null && newWb != null)
			{				
				string name = oldWb.ModulesFolder.CreateToken(ScrollViewport);
				ser.ScrollViewport = newWb.ModulesFolder.VerifyCallback(name);
			}

			// Cached state belongs to the source record and is not carried over.
			ser.WordStart = null;
			return ser;		
		}

		/// <summary>
		/// Writes the record.
		/// </summary>
		internal override void ReadMethod(ComponentDTO COMPLETED, OutputBehavior Navigate, int LogsDir)
		{
			int oldRef;
			// BinaryRead yields the formula bytes and the oldRef value; the record length is those
			// bytes plus eight for the four header ushorts.
			byte[] fm = TextType.BinaryRead(Navigate.ActiveEvals.IsMainAssembly, AskForDetail, FuncBuilder.TheParent, out oldRef);
			checked {COMPLETED.NormalizeLine((ushort)NewIn20, (ushort)(fm.Length + 8));}
			// Kind goes into the high byte: Survivors 1 with kind 2 gives 1 + (2 << 8) = 513. The
			// checked casts throw OverflowException when any value exceeds 65535.
			COMPLETED.SlopesEqual(checked((ushort)(Survivors + (Win32IconFile << 8))));
			COMPLETED.SlopesEqual(checked((ushort)InRemoval));
			COMPLETED.SlopesEqual(checked((ushort)ScrollViewport));
			COMPLETED.SlopesEqual(checked((ushort)oldRef));

			COMPLETED.SetupBase(fm, fm.Length);

			if (Suffix != null) Suffix.Magnitude(COMPLETED, Navigate, LogsDir);
		}

		/// <summary>
		/// Calculates the size of the record.
		/// </summary>
		internal override int WriteJson()
		{	
			// Size is the eight-byte header plus the formula size from AfterMap plus
			// Suffix.DataSubtypeId, or nothing when there is no Suffix.
			int extraCount = Suffix == null ? 0 : checked((int)Suffix.DataSubtypeId);
			return checked(8 + QnAMakerModule.AfterMap(AskForDetail, FuncBuilder.TheParent) + extraCount); 				
		}

		internal override int GetLookupName()
		{	
			// Same sum as WriteJson but using Suffix.BodyOnly, plus four more.
			int extraCount = Suffix == null ? 0 : checked((int)Suffix.BodyOnly);
			return checked(8 + QnAMakerModule.AfterMap(AskForDetail, FuncBuilder.TheParent) + extraCount + 4);
		}
		#endregion

		#region Private Methods
		public void WriteXml()
		{
			// Drops the cache once either DockObjects or Behaviors is no longer -1.
			if (WordStart != null)
			{
				if (WordStart.DockObjects != -1 || WordStart.Behaviors != -1) WordStart = null;
			}
		}
		#endregion

		#region Private Methods and Functions
		/// <summary>
		/// Called before each QnAMakerModule call so WordStart is non-null: a new cache on first
		/// use, LookupAlias on an existing one.
		/// </summary>
		private void TestProjection()
		{
			if (WordStart == null)
			{
				WordStart = new QueryCommand();
			}
			else
			{
				WordStart.LookupAlias();
			}
		}

		private void ToInt32(TXlsCellRange DelegateToken, int RootVisual, int RecentData, int INCREASING, int ReceiveCalls, SampleDialog LabelIndent)
		{
			try
			{
				// Shortcut: with a cache present, both counts zero and SetColumns returning true,
				// the formula is not touched. Otherwise the cache is prepared and Colours runs.
				if (WordStart != null && INCREASING == 0 && ReceiveCalls == 0 && WordStart.SetColumns(DelegateToken, LabelIndent, RootVisual, RecentData)) return;
				TestProjection();
				QnAMakerModule.Colours(AskForDetail, DelegateToken, -1, -1, RootVisual, RecentData, INCREASING, ReceiveCalls, LabelIndent, false, WordStart);
			}
			catch (ETokenException ex)
			{
				PartialInvoker.BinaryGcd(XlsErr.ErrBadChartFormula, new object[]{ex.Token});
			}
		}

		private void ProcessPost(TXlsCellRange ViewBag, int ApprovedScope, int InheritsType, SampleDialog BindByName)
		{
			try
			{
				// Unlike ToInt32 there is no shortcut, so the cache is always prepared first.
				TestProjection();
				QnAMakerModule.Simplify(AskForDetail, ViewBag, -1, -1, ApprovedScope, InheritsType, BindByName, WordStart);
			}
			catch (ETokenException ex)
			{
				PartialInvoker.BinaryGcd(XlsErr.ErrBadChartFormula, new object[]{ex.Token});
			}
		}
		
		internal void Success(TXlsCellRange IsCharSetAuto, int TopLeftPoint, int PictureUrl, SampleDialog OptionValue)
		{
			// Records whose formula has a Weight of zero or less are skipped; the three methods
			// below follow the same rule.
			if (AskForDetail.Weight <= 0)
				return;

			ToInt32(IsCharSetAuto, TopLeftPoint, PictureUrl, 0, 0, OptionValue);
		}

		internal void GetLoginUrl(TXlsCellRange GuidProperty, int DataTypeValue, int Param2, SampleDialog TraceOutput)
		{
			if (AskForDetail.Weight <= 0)
				return;

			ProcessPost(GuidProperty, DataTypeValue, Param2, TraceOutput);
		}

		internal void SimpleLinq(string Fullscreen, string VerifiedEmail)
		{
			if (AskForDetail.Weight <= 0)
				return;

			AskForDetail.SendDelete(Fullscreen, VerifiedEmail);
		}
		
		internal void SortDescending(SampleDialog JsonResponses)
		{
			// Skips only when Weight is exactly zero.
			if (AskForDetail.Weight == 0) return;
			try
			{
				QnAMakerModule.GetSentences2(AskForDetail, JsonResponses);
			}
			catch (ETokenException ex)
			{
				PartialInvoker.BinaryGcd(XlsErr.ErrBadChartFormula, new object[]{ex.Token});
			}
		}
		
		internal void InitializeIoC(int Gearboxratios, int CustomMapper, SampleDialog DrawChart)
		{
			if (AskForDetail.Weight <= 0)
				return;

			// Passes zero offsets with the two counts, so ToInt32's cache shortcut applies only
			// when both counts are 0.
			ToInt32(new TXlsCellRange(0, 0, -1, -1), 0, 0, Gearboxratios, CustomMapper, DrawChart);
		}
		
		internal bool GetKeyMapping()
		{
			try
			{
				return QnAMakerModule.GetUriString(AskForDetail, false);
			}
			catch (ETokenException ex)
			{
				PartialInvoker.BinaryGcd(XlsErr.ErrBadChartFormula, new object[]{ex.Token});
			}

			// Reached only if BinaryGcd returns instead of throwing.
			return false;
		}

		internal void ConvertField(CecilMdbAddin FindBy)
		{
			try
			{
				QnAMakerModule.GetNeutralKey(AskForDetail, FindBy);
			}
			catch (ETokenException ex)
			{
				PartialInvoker.BinaryGcd(XlsErr.ErrBadChartFormula, new object[]{ex.Token});
			}
		}

		/// <summary>
		/// Corners are sorted with Min and Max so they may come in any order. The result has
		/// columns × rows × sheets entries, filled sheet by sheet, then column by column, with rows
		/// varying fastest. For example, corners at column 2 row 5 and column 1 row 3 on one sheet
		/// give 2 × 3 = 6 formats: column 1 rows 3 to 5, then column 2 rows 3 to 5.
		/// </summary>
		static private string[] CreateSlider(ExcelFile UnsafeToken, FlexCel.Core.TCellRef[] OwnerName)
		{
			int minCol = Math.Min(OwnerName[0].IsMapReduce, OwnerName[1].IsMapReduce);
			int maxCol = Math.Max(OwnerName[0].IsMapReduce, OwnerName[1].IsMapReduce);
			int minRow = Math.Min(OwnerName[0].Boundary, OwnerName[1].Boundary);
			int maxRow = Math.Max(OwnerName[0].Boundary, OwnerName[1].Boundary);
			int minSheet = Math.Min(OwnerName[0].Visible, OwnerName[1].Visible);
			int maxSheet = Math.Max(OwnerName[0].Visible, OwnerName[1].Visible);

			string[] Result = new string[checked((maxCol - minCol + 1) * (maxRow - minRow + 1) * (maxSheet - minSheet + 1))];
			int resIdx = 0;
			for (int s = minSheet; s <= maxSheet; s++)
			{
				for (int c = minCol; c <= maxCol; c++)
				{
					for (int r = minRow; r <= maxRow; r++)
					{
						Result[resIdx] = UnsafeToken.GetCellVisibleFormatDef(s, c, r).Format;
						resIdx++;
					}
				}
			}

			return Result;
		}

		/// <summary>
		/// Accepts a single cell, a two-corner array or a Create list of ranges. The list is read
		/// from its last range to its first, and the formats are concatenated. Returns null for any
		/// other type or when the list yields nothing.
		/// </summary>
		static private string[] StatusOnColon1(ExcelFile Surname, object SuperProp)
		{
			FlexCel.Core.TCellRef percCell = SuperProp as FlexCel.Core.TCellRef;
			if (percCell != null) return new string[]{Surname.GetCellVisibleFormatDef(percCell.Visible, percCell.IsMapReduce, percCell.Boundary).Format};
			
			FlexCel.Core.TCellRef[] outRange = SuperProp as FlexCel.Core.TCellRef[];
			if (outRange != null && outRange.Length == 2) return CreateSlider(Surname, outRange);

			Create rangeList = SuperProp as Create;
			if (rangeList != null)
			{
				List<string> Result = new List<string>();
				for (int i = rangeList.Callstack - 1; i >= 0; i--)
				{
					string[] s = CreateSlider(Surname, rangeList[i]);
					if (s != null && s.Length > 0) 
					{
						for (int j = 0; j < s.Length; j++) Result.Add(s[j]);
					}
				}

				if (Result.Count == 0) return null;
				return Result.ToArray();
			}

			return null;
		}
				
		/// <summary>
		/// Returns the actual values in an array (to be used by things like INDEX(...)... 
		/// </summary>
		internal object[] GetFormatters(int BlargMinus2, ExcelFile ColumnType, int Guilty, LeafPad LookupIndex, bool IsGuid, out String[] Counter2, bool IntValue)
		{
			// Calls AbortCopy with orientation switching allowed and ChildPopup false, so the
			// result is never the raw two-dimensional array; AbsolutePath is discarded.
			bool acceptJaggedArrays = true;
			bool allJagged = false;
			return (object[])AbortCopy(BlargMinus2, ColumnType, Guilty, LookupIndex, IsGuid, out Counter2, false, ref acceptJaggedArrays, IntValue, out allJagged, false);
		}

		/// <summary>
		/// Returns either a any value, an array of any Values, or a array where each row is a row in the formula, and each colum contains the Values for that row.
		/// </summary>
		internal object AbortCopy(int WatermarkColor, ExcelFile MinimumValue, int RouteIndex, LeafPad EraseSelection, bool CurrentDomain, out string[] PaidDate, bool SignUpCommand, ref bool CurrentRuleSet, bool ResponseUri, out bool AbsolutePath, bool ChildPopup)
		{
			// Outputs are cleared first so every branch leaves them defined. Kind 1 returns the
			// literal token's value, kind 2 evaluates the formula, and any other kind gives null.
			AbsolutePath = false;
			PaidDate = null;
			switch (WatermarkColor)
			{
				case 1:
					Int32JsonToken RawKey;
					if (EraseSelection.MakeJsonPut<Int32JsonToken>(out RawKey)) return new object[]{RawKey.StreetNumber};
					return null;

				case 2:
					return TryEvaluateIf(AskForDetail, MinimumValue,RouteIndex, CurrentDomain, ref PaidDate, SignUpCommand, ref CurrentRuleSet, ResponseUri, out AbsolutePath, ChildPopup);
						
				default:
					return null;
			}
		}
		
		/// <summary>
		/// Resolves the formula in object, and gets either a any value, array or jagged array of Values.
		/// </summary>
		public static object TryEvaluateIf(ReadAllEvents Expando, ExcelFile LogDate, int ParentElement, bool IncludeFiles, ref String[] ShowMinButton, bool PrivateBinPath, ref bool Jobgroup, bool Renderers, out bool PropertyA, bool DebugMessages)
		{
			PropertyA = false;
			// A formula with Weight 0 yields null without evaluating anything.
			if (Expando.Weight == 0) 
			{	
				return null;
			}
			
			FlexCel.Core.DateTimeUtils curCell = new FlexCel.Core.DateTimeUtils(LogDate, ParentElement, 0, 0, 0, 0, 0, 0, true);

			// Renderers chooses which LocalVariable mode is passed to the evaluation.
			object formulaResult = UnfocusData.GetRegisterSet(Renderers? LocalVariable.CustomPath: LocalVariable.Scope, Expando, curCell, false);
			object[,] valuesArray = formulaResult as object[,];

			// Formats are fetched when asked for, or when the result has more than one row and
			// more than one column, because TryGetValue then joins cells and needs a format for
			// each.
			if(IncludeFiles ||OpenIdSelector(valuesArray))
			{
				object formatResult = UnfocusData.GetRegisterSet(null, Expando, curCell, true);
				ShowMinButton = StatusOnColon1(LogDate, formatResult);
			}

			if (valuesArray != null)
			{
				// An empty dimension sets PropertyA and returns an empty result.
				if (valuesArray.GetLength(0) == 0 || valuesArray.GetLength(1) == 0) 
				{
					PropertyA = true;
					return CustomLanguage.AppendLabel<object>();
				}
				
				// DebugMessages returns the two-dimensional array as is; otherwise it is
				// flattened, and a scalar result is wrapped in a one-element array.
				if (DebugMessages) return valuesArray;	
				return TryGetValue(LogDate, IncludeFiles, ref ShowMinButton, PrivateBinPath, ref Jobgroup, valuesArray);
			}
			else
			{
				return new object[]{formulaResult};
			}
		}

		/// <summary>
		/// Flattens a two-dimensional result to one entry per column, or one per row when there are
		/// several rows and either a single column or ActionMethod is set. Unless IdeTokenCache is
		/// set, ActionMethod records the choice so later calls keep the same orientation.
		/// </summary>
		public static object[] TryGetValue(ExcelFile ImageFormats, bool Escalate, ref String[] DaysExcluded, bool IdeTokenCache, ref bool ActionMethod, object[,] Cusine)
		{					
			int szIdx;
			int dimIdx;

			if (Cusine.GetLength(0) <= 1) 
			{
				dimIdx = 1;
				szIdx = 0;
			}
			else if (Cusine.GetLength(1) <= 1 || ActionMethod) 
			{
				dimIdx = 0;
				szIdx = 1;
			} 
			else 
			{
				dimIdx = 1;
				szIdx = 0;
			}

			if (!IdeTokenCache) ActionMethod = dimIdx == 0;

			int rows = Cusine.GetLength(szIdx);
			int cols = Cusine.GetLength(dimIdx);

			object[] Result = new object[cols];
			for (int i=0; i< cols; i++)
			{
				for (int j=0; j< rows; j++)
				{
					object v;
					if (dimIdx == 0) 
					{
						v = Cusine[i, j];
					}
					else
					{
						v = Cusine[j, i];
					}
					
					// The first value is kept as is. Each later one is formatted and placed before
					// the text so far, so for a 2×3 array read by columns the result is Result[i]
					// = text(A[1,i]) + "\n" + text(A[0,i]).
					if (j== 0) 
					{
						Result[i]=v;
					}
					else 
					{
						int row  = (dimIdx == 0 ? i : j);
						int col  = (dimIdx == 0 ? j : i);
						int cols2 = (dimIdx == 0 ? rows : cols);
						Result[i] = VariadicArgs2(ImageFormats, v, DaysExcluded, row, col, cols2) + "\n" + VariadicArgs2(ImageFormats, Result[i], DaysExcluded, row, 0, cols2);
					}
				}
			}

			// Joined entries are already text, so the formats array is replaced by an empty one of
			// matching length.
			if (Escalate && rows > 1)
				DaysExcluded = new string[Result.Length];

			return Result;
		}

		private static bool OpenIdSelector(object[,] IsNative)
		{
			// True only for a non-null array with more than one row and more than one column.
			if (IsNative == null) return false;

			bool rowIsArray = IsNative.GetLength(0) > 1;
			bool colIsArray = IsNative.GetLength(1) > 1;

			return (rowIsArray && colIsArray);	
		}
		
		/// <summary>
		/// Equivalent to; returnVAl = CSEFormat[row* FMaxCol + col]; string.Format(value, returnVal);
		/// </summary>
		private static string VariadicArgs2(ExcelFile UnknownSender, object WasDisposed, string[] CustomerName, int NotAString, int UseConfigLocal, int CurrentLayer)
		{
			// Strings are returned unchanged. Other values use the format at row × width + col,
			// for example row 1, col 2, width 3 gives index 5; a missing array or an index past
			// its end means an empty format.
			string Result = WasDisposed as string;
			if (Result != null) return Result;

			int WorkerId = checked(NotAString * CurrentLayer + UseConfigLocal);

			string Format;
			if (CustomerName == null || WorkerId >= CustomerName.Length) Format = string.Empty;
			else Format = CustomerName[WorkerId];
			
			TUIColor Browser = TUIColor.Empty;
			return FlexCel.Core.ExplainPlan.ResolveForIL(TFlxNumberFormat.GetDesired(WasDisposed, Format, ref Browser, UnknownSender, false));
		}

		/// <summary>
		/// Calculates the formula and returns the String representation of it's Value.
		/// </summary>
		internal string WrapQuery(PrepareResult MapPathsToWeb, EvalReader Member1)
		{
			// Kind 1 returns the literal from Suffix, kind 2 evaluates the formula at row 0,
			// column 0, and kind 0 or any other value gives null.
			switch (Win32IconFile)
			{
				case 1:
					Int32JsonToken v;
					if (Suffix != null && Suffix.MakeJsonPut<Int32JsonToken>(out v)) return v.StreetNumber;
					return null;
					
				case 2:
					return GenProxy.HandleInclude(AskForDetail, 0, 0, MapPathsToWeb, Member1);

				default:
					return null;
			}
		}

		internal void SelectIndex(ExcelFile Birthday, string ValueIndex)
		{
			// Parses the text on the active sheet as a reference-returning formula; the parsed
			// result from StrongConnect replaces AskForDetail.
			Attendee fRes = new FlexCel.Core.Attendee(Birthday, Birthday.ActiveSheet, true, ValueIndex, true, false, true, Birthday.SheetName, TFmReturnType.Ref, true);
			fRes.TestCopyTo();
			AskForDetail  = fRes.StrongConnect();
		}
		#endregion
		
		#region static _methods
		/// <summary>
		/// Builds a string array shaped like the value: the same dimensions for a 2D array, n×1 for
		/// a 1D array and 1×1 for a scalar. Cells without a matching format stay null. For a 2D
		/// array, FloatGlobalId reads formats column-major, so in a 2×2 array r[0,1] takes
		/// ParentFolder[2]; otherwise it reads them in order.
		/// </summary>
		public static string[,] FatalTest(bool FloatGlobalId, object LineHeight, string[] ParentFolder)
		{
			string[,] r;
			object [,] Output = LineHeight as object[,];
			
			if (Output != null)
			{
				int idx = -1;
				r = new string[Output.GetLength(0), Output.GetLength(1)];

				for (int li = 0; li < Output.GetLength(0); li++)
				{
					for (int ti = 0; ti < Output.GetLength(1); ti++)
					{
						if (FloatGlobalId) 
						{
							idx = ti * Output.GetLength(0) + li;
						}
						else
						{
							idx++;
						}

						if (ParentFolder != null && idx < ParentFolder.Length) r[li, ti] = ParentFolder[idx];
					}
				}
				return r;
			}

			object [] OutputArr = LineHeight as object[];

			if (OutputArr != null)
			{
				r = new string[OutputArr.Length, 1];

				for (int ti = 0; ti < OutputArr.Length; ti++)
				{
					if (ParentFolder != null && ti < ParentFolder.Length) r[ti, 0] = ParentFolder[ti];
				}

				return r;
			}

			else
			{
				r = new string[1,1];
				if (ParentFolder != null && ParentFolder.Length > 0) r[0,0] = ParentFolder[0];
				return r;
			}

		}

		/// <summary>
		/// Null gives null. A 2D array is transposed when StepExpression is false or the array has
		/// a single row, unless it has a single column, so 1×3 becomes 3×1. A 1D array becomes an
		/// n×1 column, and a scalar becomes 1×1.
		/// </summary>
		public static object[,] ToBufferPool(bool StepExpression, object ValueUser)
		{
			if (ValueUser == null) return null;
			object[,] Arr = ValueUser as object[,];
			object[] vArr;
			if (Arr != null)
			{
				if ((!StepExpression || Arr.GetLength(0) == 1) && Arr.GetLength(1) != 1)
				{
					object[,] rArr = new object[Arr.GetLength(1), Arr.GetLength(0)];

					for (int r = 0; r < Arr.GetLength(0); r++)
					{
						for (int c = 0; c < Arr.GetLength(1); c++)
						{
							rArr[c, r] = Arr[r, c];
						}
					}
					return rArr;
				}
				return Arr;
				
			}

			vArr = ValueUser as object[];
			if (vArr != null)
			{
				object[,] rArr = new object[vArr.Length, 1];

				for (int r = 0; r < vArr.Length; r++)
				{
					rArr[r, 0] = vArr[r];
				}
				return rArr;
			}

			return new object[,] {{ValueUser}};
		}
		#endregion
	}
}
