/*
 * Stores, copies, sizes and evaluates formula-backed entries. Input1CheckerA gives derived records
 * an optional child collection that is written, sized and copied after the record's own data.
 * PatternHelper builds on it and is filled either from raw bytes or from a text. A text that
 * starts with the fmEQ token's text is parsed as a formula; any other text is kept as a JReMatcher
 * child. It answers broadcast notifications by adjusting its formula and writes itself back in the
 * same byte layout. It also evaluates the formula into flat value arrays with matching format
 * strings, and its static helpers reshape results and format grids between one and two dimensions.
 */
using System;
using System.Collections.Generic;
using FlexCel.Axis;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal abstract class Input1CheckerA: OAuthToken
	{
		/// <summary>
		/// Child records, or null when there are none; every member below treats null as an empty
		/// set.
		/// </summary>
		protected AstType WorkItems;
		internal Input1CheckerA(int IsBsonSymbol): base(IsBsonSymbol, null, null) {}
		internal AstType Shield {get {return WorkItems;}}
		internal void Sanity1 (AstType CompensationId)
		{
			WorkItems = CompensationId;
		}

		/// <summary>
		/// Writes this record first and then each child in index order, so the children follow
		/// their parent in the output.
		/// </summary>
		internal override void GetProfile(MessageOpcode AllValues, AMapEntry LearnMoreLink, int Easting)
		{
			base.GetProfile(AllValues, LearnMoreLink, Easting);
			if (WorkItems != null)
			{
				for (int i = 0, n = WorkItems.RestCMD; i < n; i++)
				{
					WorkItems[i].GetProfile(AllValues, LearnMoreLink, Easting);
				}
			}
		}
        
        /// <summary>
        /// Plain copying fails with ErrInternal while children exist; TestBinary is the copy path
        /// that also rebuilds the child collection.
        /// </summary>
        protected override ItemsSample SetPluralizer(CreateBug ConnectionPool)
		{
			if (WorkItems != null)
				XlsMessages.ThrowException(XlsErr.ErrInternal);

			return base.SetPluralizer(ConnectionPool);
		}

		internal virtual ItemsSample TestBinary(OptionalOrder MyselfConst, CreateBug SpaRoom3)
		{
			// Calls the base copy directly, bypassing the override above, so the ErrInternal check
			// does not fire; the children are then recreated through GetThread for the new owner
			// and filled from this record's children by AppendHeader.
			Input1CheckerA ret = (Input1CheckerA)base.SetPluralizer(SpaRoom3);

			if (WorkItems != null)
			{
				ret.WorkItems = WorkItems.GetThread(MyselfConst);
				ret.WorkItems.AppendHeader(WorkItems, SpaRoom3);
			}

			return ret;
		}

		internal override int InitToolbar()
		{
			if (WorkItems == null)
				return base.InitToolbar();

			// The size grows by the children's total: HasSymbols here and CatchToken in
			// GetTsiToken.
			return base.InitToolbar() + (int)WorkItems.HasSymbols;
		}

		internal override int GetTsiToken()
		{
			if (WorkItems == null)
				return base.GetTsiToken();

			return base.GetTsiToken() + (int)WorkItems.CatchToken;
		}

		internal T RawChildValues<T>() where T: Input1CheckerA
		{
			if (WorkItems == null)
				return null;

			// Returns the child that MultipleDots reports for type T, or null when there are no
			// children or none is reported.
			if (WorkItems.MultipleDots<T>(out T ret))
				return ret;

			return null;
		}
        
        internal int AsBytes<T>() where T : Input1CheckerA
		{
			// -1 is returned when there are no children, without asking AddOAuthData.
			if (WorkItems == null)
				return -1;

            return WorkItems.AddOAuthData<T>();
        }

		internal List<T> EmptyIf<T>() where T: Input1CheckerA
		{
			if (WorkItems == null)
				return new List<T>() ;

			return WorkItems.GrabChunk<T>();
		}

		internal static TUIColor BlockCopyChars(int xRGB)
		{
			// Unpacks an int whose first component sits in the low byte: 0x00FF8000 gives (0x00,
			// 0x80, 0xFF), and bits 24-31 are ignored.
			return TUIColor.FromArgb((xRGB & 0xFF), ((xRGB >> 8) & 0xFF), ((xRGB >> 16) & 0xFF));
		}

		internal static void CloneStream(int TargetMode, int AmountOfIterations, Model4 SettingValue, Model4 ByteArraySource, byte[] KeyArray, ref byte[] TestByte)
		{
			if (SettingValue == null) return;

			// Visits every AmountOfIterations-th index starting two past TargetMode; TargetMode 0,
			// step 4 and a 10-byte KeyArray visit 2 and 6. TestByte is passed through without
			// being reassigned here.
			for (int i = TargetMode + 2; i < KeyArray.Length; i += AmountOfIterations)
			{
				XrdsPublisher.TrickyCast3(i, SettingValue, ByteArraySource, KeyArray, TestByte);
			}
		}
	}
    
    internal class CompileSym: FlexCel.Core.ButtonMixin
	{
		internal CompileSym(int PaddingLeft, byte[] CorProcess, DebuggerObject LookAhead) : base(PaddingLeft, CorProcess, LookAhead) {}
	}
	internal class GoToStatement: FlexCel.Core.ButtonMixin
	{
		internal GoToStatement(int IsMetaData, byte[] FirstSegment, DebuggerObject Backend) : base(IsMetaData, FirstSegment, Backend) {}
	}
	internal class SudoOption: FlexCel.Core.ButtonMixin
	{
		internal SudoOption(int NameToken, byte[] KILOMETERS, DebuggerObject Devices): base(NameToken, KILOMETERS, Devices) {}

		internal int HasWidget { get { return GetThisValue(4); } }
	}
	internal class ReplicaSetTag: FlexCel.Core.ButtonMixin
	{
		internal ReplicaSetTag(int HighestSeqNo, byte[] TestContext, DebuggerObject YieldToken): base(HighestSeqNo, TestContext, YieldToken) {}

		internal int HardwareId { get { return GetThisValue(4); } }
	}
	internal class PatternHelper: Input1CheckerA
	{
		private PropertyChain WriteAs;

		private BaseClass ExtendedData;
		/// <summary>
		/// In the byte form, TheTuple and KnownTypeTable are bytes 0 and 1, Darken is read at
		/// offset 2 and CreateChunk at offset 4; GetProfile writes them back in this layout.
		/// </summary>
		internal int TheTuple, KnownTypeTable, CreateChunk, Darken;

		private PatternHelper(int Predecessors): base(Predecessors) {}

		private PatternHelper(IndexMap RequestTracing, int Relevant, byte[] IsStaticCall, EmailAdapter Dialogs): this(Relevant)
		{
			TheTuple = IsStaticCall[0];
			KnownTypeTable = IsStaticCall[1];
			Darken = IsStaticCall.DestroyCore(2);
			CreateChunk = IsStaticCall.DestroyCore(4);
			// The formula data starts at offset 8, and its length is read at offset 6, after the
			// eight header bytes.
			ExtendedData = Channel.Upload(RequestTracing, -1, -1, IsStaticCall, 8, IsStaticCall.DestroyCore(6), false, Dialogs, out _, out _);
		}

		internal static PatternHelper SetPadding (IndexMap FriendlyName, int BeginRegex, byte[] DateOfBirth, EmailAdapter Values6)
		{
			return new PatternHelper(FriendlyName, BeginRegex, DateOfBirth, Values6);
		}

		internal static PatternHelper ProduceEvents(ExcelFile RealObject, byte MinLevel, string IsLeaf, OptionalOrder GivenName, int IsRuntime, bool Manufacture)
		{
            // The record id 4177 is passed, and the entry starts with a new formula container and
            // TheTuple taken from MinLevel; CompareLambda sets the rest.
            PatternHelper createFormula = new PatternHelper(4177) { ExtendedData = new BaseClass(FlexCel.Core.RealTimer.TestUpload<CheckIdWindow>()), TheTuple = MinLevel};
			createFormula.CompareLambda(RealObject, IsLeaf, GivenName, IsRuntime, Manufacture);
			return createFormula;
		}

		internal void CompareLambda(ExcelFile ConnectFailure, string ReservedSeats, OptionalOrder SourceColumn, int LevelOrdinal, bool ParsedName)
        {
			//We need to clear it.
			if (WorkItems != null)
			{
				// Walks backwards so that Restore(i) does not shift the children still to be
				// checked; only JReMatcher children are dropped, and other children stay.
				for (int i = WorkItems.RestCMD - 1; i >= 0; i--)
				{
					if (WorkItems[i] is JReMatcher)
					{
						WorkItems.Restore(i);
					}
				}
			}

			// KnownTypeTable records the kind of content: 0 for none, 2 for formula text and 1 for
			// literal text kept as a child; GetFullText switches on the same values.
			if (ReservedSeats == null)
			{
				KnownTypeTable = 0;
			}
			else if (ReservedSeats.StartsWith(Input1CheckerB.ApplyCookies(TFormulaToken.fmEQ), StringComparison.Ordinal))
			{
				KnownTypeTable = 2;
				ForEachFormat(ConnectFailure, ReservedSeats);
			}
			else
			{
				KnownTypeTable = 1;
				// The child collection is created when needed, so the literal can always be added.
				if (WorkItems == null) Sanity1(new LeafULong(SourceColumn));
				WorkItems.UpdateRules(JReMatcher.TestDistinctId(ReservedSeats));
			}

			CreateChunk = LevelOrdinal;
			// Only bit 0 of Darken changes: it is cleared when ParsedName is true and set
			// otherwise, so 6 becomes 7 when ParsedName is false.
			if (ParsedName)
			{
				Darken &= ~1;
			} 
			else
			{
				Darken |= 1;
			}
		}

		internal override ItemsSample TestBinary(OptionalOrder OnceProp, CreateBug CurrentPC)
		{
			PatternHelper ret = (PatternHelper)base.TestBinary(OnceProp, CurrentPC);
			if (ExtendedData != null)
				ret.ExtendedData = ExtendedData.ReadAssembly();

            // CreateChunk is translated by value: the text that target's TopExpression gives for
            // it is looked up in source's TopExpression, and the copy gets that result; equal or
            // null owners leave the number unchanged.
            Model4 target = CurrentPC.MessageElement, source = CurrentPC.WriteConcern;
            if (target != source && target != null && source != null)
			{
                string tInventory = target.TopExpression.BarDock(CreateChunk);
                ret.CreateChunk = source.TopExpression.RunFindTest(tInventory);
			}

			// The copy starts without cached WriteAs state, and FillProperties creates it when
			// first needed.
			ret.WriteAs = null;
			return ret;
		}

		internal override void GetProfile(MessageOpcode LanguageParser, AMapEntry IsEditable, int Assert)
		{
			byte[] formulaData = CharacterInput.MakeUrl(IsEditable.Expressions.Bounds, ExtendedData, SimpleJob1.StepOut, out var wsAssyLen);
            // The declared length is the formula bytes plus the four 16-bit header values written
            // next, 8 bytes in all.
            LanguageParser.CharTest1((ushort)NNumberOfLinks, (ushort)(formulaData.Length + 8));

			// TheTuple goes in the low byte and KnownTypeTable in the high byte, so TheTuple 3
			// with KnownTypeTable 2 writes 0x0203 (515).
			LanguageParser.OnValueChanged((ushort)(TheTuple + (KnownTypeTable << 8)));
			LanguageParser.OnValueChanged((ushort)Darken);
			LanguageParser.OnValueChanged((ushort)CreateChunk);
			LanguageParser.OnValueChanged((ushort)wsAssyLen);

			LanguageParser.CleanUp(formulaData, formulaData.Length);
			if (WorkItems != null)
				WorkItems.Tailoff(LanguageParser, IsEditable, Assert);
		}

		internal override int GetTsiToken()
		{
			int wsSize = WorkItems == null ? 0 : (int)WorkItems.CatchToken;
            return 8 + Channel.SetAliases(ExtendedData, SimpleJob1.StepOut) + wsSize;
		}

		internal override int InitToolbar()
		{
			int wsSize = WorkItems == null? 0: (int)WorkItems.HasSymbols;
            // Uses the same 8-byte header and formula size as GetTsiToken plus 4 more, and counts
            // the children by HasSymbols instead of CatchToken.
            return 8 + Channel.SetAliases(ExtendedData, SimpleJob1.StepOut) + wsSize + 4;
		}

		public void PrimitiveInt()
		{
			if (WriteAs != null)
			{
				// The cached WriteAs is dropped when either StatsLock or SatFactor differs from
				// -1, and kept only when both are -1.
				if (WriteAs.StatsLock != -1 || WriteAs.SatFactor != -1)
					WriteAs = null;
			}
		}
    
        private void FillProperties()
        {
			// Creates WriteAs the first time; later calls reset the same object with MinusOperator
			// instead of allocating a new one.
			if (WriteAs == null)
				WriteAs = new PropertyChain();
            else
                WriteAs.MinusOperator();
        }

		private void GenBoxReturn(TXlsCellRange IsReturnValue, int EncodedMacKey, int Altitude, int PreviousPage, int DateType, CreateBug BeginRegexType)
		{
			try
			{
				// The work is skipped only when cached state exists, both extra offsets are zero
				// and IsKnownPath accepts the range; otherwise the cache is set up again and
				// OutputJson1 runs with it.
				if (WriteAs != null && PreviousPage == 0 && DateType == 0 && WriteAs.IsKnownPath(IsReturnValue, BeginRegexType, EncodedMacKey, Altitude)) return;
				FillProperties();
				Channel.OutputJson1(ExtendedData, IsReturnValue, -1, -1, EncodedMacKey, Altitude, PreviousPage, DateType, BeginRegexType, false, WriteAs);
			}
			catch (ETokenException e)
			{
				// Token errors are raised again as ErrBadChartFormula with the token that failed,
				// the same mapping the formula calls below use.
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, e.Token);
			}
		}

		private void ConvertTo(TXlsCellRange DateTimeValue, int IsWindows, int INCREASING, CreateBug FoldersPath)
		{
			try
			{
				FillProperties();
				Channel.GetProcessId(ExtendedData, DateTimeValue, -1, -1, IsWindows, INCREASING, FoldersPath, WriteAs);
			}
			catch (ETokenException e)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula,e.Token);
			}
		}

		internal void PeekOrDefault(TXlsCellRange IpAddress, int OneTimeMode, int WorkersHandler, CreateBug HResult)
		{
			// An Int16Property of 0 means there is no formula to adjust, so the notification is
			// ignored; the handlers that follow use the same guard.
			if (ExtendedData.Int16Property > 0)
                GenBoxReturn(IpAddress, OneTimeMode, WorkersHandler, 0, 0, HResult);
		}

		internal void TryRemoveRule(TXlsCellRange Disposition, int PublicBlobName, int AllRules, CreateBug ParentProperty)
		{
			if (ExtendedData.Int16Property > 0)
				ConvertTo(Disposition, PublicBlobName, AllRules, ParentProperty);
		}

		internal void Enqueue(string Inventory, string InKeyword)
		{
			if (ExtendedData.Int16Property > 0)
				ExtendedData.TestReturn(Inventory, InKeyword);
		}

		internal void GenerateTime(CreateBug IsNestedFamily)
		{
			if (ExtendedData.Int16Property == 0)
				return;

			try
			{
				Channel.ReplaceChar2(ExtendedData, IsNestedFamily);
			}
			catch (ETokenException e)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula,e.Token);
			}
		}

		internal void FromHsv(int GridFS, int GroupByAlias, CreateBug Following)
		{
			if (ExtendedData.Int16Property > 0)
				GenBoxReturn(new TXlsCellRange(0, 0, -1, -1), 0, 0, GridFS, GroupByAlias, Following);
		}

		internal bool CanResolve()
		{
            try
            {
				return Channel.OnPreRender(ExtendedData, false);
			}
			catch (ETokenException e)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, e.Token);
			}

			return false;
		}

		internal void OpenUndoGroup(UsageProcessor LineTotal)
		{
			try
			{
				Channel.PrintByteArray(ExtendedData, LineTotal);
			}
			catch (ETokenException e)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadChartFormula, e.Token);
			}
		}

		static string[] CheckForEvent(ExcelFile SalePrice, EventQuery[] DirectionToken)
		{
			// The two corners are normalised so either order works; BotToUser 2 and 1 with
			// Thumbsup 5 and 3 on one Chunk0 give 2 × 3 × 1 = 6 entries.
			int cFrom = Math.Min(DirectionToken[0].BotToUser, DirectionToken[1].BotToUser);
			int cTo = Math.Max(DirectionToken[0].BotToUser, DirectionToken[1].BotToUser);
			int rFrom = Math.Min(DirectionToken[0].Thumbsup, DirectionToken[1].Thumbsup);
			int rTo = Math.Max(DirectionToken[0].Thumbsup, DirectionToken[1].Thumbsup);
			int sheetFrom = Math.Min(DirectionToken[0].Chunk0, DirectionToken[1].Chunk0);
			int sheetTo = Math.Max(DirectionToken[0].Chunk0, DirectionToken[1].Chunk0);

			string[] ret = new string[(cTo - cFrom + 1) * (rTo - rFrom + 1) * (sheetTo - sheetFrom + 1)];

			int idx = 0;
			// Chunk0 is the outer loop and BotToUser the middle one, with Thumbsup changing
			// fastest.
			for (int j = sheetFrom; j <= sheetTo; j++)
				for (int i = cFrom; i <= cTo; i++)
					for (int k = rFrom; k <= rTo; k++)
					{
						ret[idx] = SalePrice.GetCellVisibleFormatDef(j, i, k).Format;
						idx++;
					}
			
			return ret;
		}

		static string[] GetFileInfo(ExcelFile Evening, object LocationImage)
		{
			EventQuery r = LocationImage as EventQuery;
			// A single reference gives one format and a two-element array is taken as a pair of
			// corners; a value of any type not handled here gives null.
			if (r != null)
				return new string[] {Evening.GetCellVisibleFormatDef(r.Chunk0, r.BotToUser, r.Thumbsup).Format};

			if (LocationImage is EventQuery[] range && range.Length == 2)
				return CheckForEvent(Evening, range);

			if (LocationImage is FlexCel.Core.LuisEntities refs)
			{
				List<string> fmts = [];
				
				// Areas are read from last to first and their formats appended in that order; null
				// rather than an empty array is returned when none are found.
				for (int i = refs.TextView - 1; i >= 0; i--)
				{
					string[] subFmts = CheckForEvent(Evening, refs[i]);
					if (subFmts != null && subFmts.Length > 0)
					{
						for (int j = 0; j < subFmts.Length; j++)
							fmts.Add(subFmts[j]);
					}
				}

				if (fmts.Count == 0) return null;
				return fmts.ToArray();
			}

			return null;
		}

		internal object[] Reorder(int IsGroupJoin, ExcelFile ErrorPrinter, int HandlerName, AstType CaseLabels, bool DurationType, out string[] FailureReason, bool NavPage3)
		{
			bool doNotLoadCharts = true;
			// IndexCounters and PageBytes are always passed as false, so formula results come back
			// flattened by RemoveBehavior; the ref flag is a local that starts as true.
			return (object[])GetIDList(IsGroupJoin, ErrorPrinter, HandlerName, CaseLabels, DurationType, out FailureReason, false, ref doNotLoadCharts, NavPage3 , out _, false);
		}

		internal object GetIDList(int BuilderStack, ExcelFile ExitFlag, int Rulers, AstType CurrentLayout, bool EmptyMember, out string[] HasResources, bool IndexCounters, ref bool Calendarname, bool WebMethod, out bool SASToken, bool PageBytes)
		{
			SASToken = false;
			HasResources = null;
			// Dispatches on kind codes taken from the argument: 1 returns the JReMatcher child's
			// HttpServer text, 2 evaluates the formula, and other values give null.
			switch(BuilderStack)
			{
				case 1:
					if (CurrentLayout.MultipleDots<JReMatcher>(out var rawDat))
						return new object[] {rawDat.HttpServer};
					return null;
				case 2:
                    return CompareBinary(ExtendedData, ExitFlag, Rulers, EmptyMember, ref HasResources, IndexCounters, ref Calendarname, WebMethod, out SASToken, PageBytes, "");
				default:
					return null;
			}
		}

		public static object CompareBinary(BaseClass IdCodeKey, ExcelFile ViewFactory, int TabStrip, bool TimeAcquiring, ref string[] JobInstance, bool ViewModelType, ref bool AutoCreate, bool CommentUri, out bool MonthlyToken, bool MainModule, string ResponseFlag)
		{
			MonthlyToken = false;
			// Without a formula, null is returned and nothing is evaluated.
			if (IdCodeKey.Int16Property == 0) 
				return null;

			FlexCel.Core.InsertMarker di = new FlexCel.Core.InsertMarker(ViewFactory, TabStrip, 0, 0, 0, 0, 0, 0, true);

            // The evaluation mode depends on CommentUri; a 2D result takes the array paths below,
            // and any other result is wrapped in a one-element array.
            object method = ModuleReader.GroupEndsWith(CommentUri ? LeafCmplx80.Underlying : LeafCmplx80.Registration, IdCodeKey, di, false);

			object[,] wms = method as object[,];
			// Formats are gathered when requested, or when the result has more than one row and
			// more than one column; the second evaluation's result is read by GetFileInfo as a
			// reference, a corner pair or a set of areas.
			if (TimeAcquiring || ExtendInfinite(wms))
			{
				object data = ModuleReader.GroupEndsWith(null, IdCodeKey, di, true);
				JobInstance = GetFileInfo(ViewFactory, data);
			}

			if (wms != null)
			{
				// An empty 2D result sets MonthlyToken and returns the TestUpload<object>() value
				// instead of an array.
				if (wms.GetLength(0) == 0 || wms.GetLength(1) == 0)
				{
					MonthlyToken = true;
					return FlexCel.Core.RealTimer.TestUpload<object>();
				}

				if (MainModule)
				{
					return wms;
				}
				else
				{
					return RemoveBehavior(ViewFactory, TimeAcquiring, ref JobInstance, ViewModelType, ref AutoCreate, wms, ResponseFlag);
				}
			}
			else
				return new object[] {method};
		}
        
        public static object[] RemoveBehavior(ExcelFile WhenEmpty, bool ProfileName, ref string[] NewAction, bool StringB, ref bool DoubleNull, object[,] ReceivedEvents, string ListItemText)
		{
			// dir1 is the dimension that gives one output entry per index, and dir2 the one joined
			// into each entry; rows are the default, and columns are used when there is one row,
			// or several columns and DoubleNull is false.
			int dir1 = 0;
			int dir2 = 1;
            
            if (ReceivedEvents.GetLength(0) <= 1)
            {
                dir1 = 1;
                dir2 = 0;
            }
            else if (ReceivedEvents.GetLength(1) > 1 && !DoubleNull)
            {
                dir1 = 1;
                dir2 = 0;
            }
            
            // Unless StringB is set, DoubleNull is overwritten to report whether rows were used,
            // so the caller sees the choice.
            if (!StringB)
				DoubleNull = dir1 == 0;

			int nb = ReceivedEvents.GetLength(dir2);
			int nb2 = ReceivedEvents.GetLength(dir1);
			object[] ret = new object[nb2];

			for (int i1 = 0; i1 < nb2; i1++)
			{
				for (int i2 = 0; i2 < nb; i2++)
				{
					// For one entry with values a, b and c, it holds a, then "b\na", then
					// "c\nb\na"; once it is a string PrimitiveVoid returns it unchanged, so
					// earlier values end up after later ones.
					object o = dir1 == 0? ReceivedEvents[i1, i2]: ReceivedEvents[i2, i1];
					if (i2 == 0)
						ret[i1] = o;
					else
					{
						int i = dir1 == 0? i1: i2;
						int j = dir1 == 0 ? i2 : i1;
						// n is the column count in both cases, so the format index i*n+j is
						// row-major.
						int n = dir1 == 0 ? nb : nb2;

                        ret[i1] = PrimitiveVoid(WhenEmpty, o, NewAction, i, j, n, ListItemText) + "\n" + PrimitiveVoid(WhenEmpty, ret[i1], NewAction, i, 0, n, ListItemText);
					}
				}
			}
			// When entries were joined and formats were requested, the format array is replaced by
			// a new one the length of the result, holding only nulls.
			if (ProfileName && nb > 1)
				NewAction = new string[ret.Length];

			return ret;
		}
        
        private static bool ExtendInfinite(object[,] Street1)
		{
            if (Street1 == null) 
                return false;

			bool b1 = Street1.GetLength(0) > 1;
			bool b2 = Street1.GetLength(1) > 1;

			// True only for a grid with more than one row and more than one column; null gives
			// false.
			return b1 && b2;
		}

		private static string PrimitiveVoid(ExcelFile LabeledLatLngs, object ControlName, string[] IsOneInteger, int ReadSymbols, int SomeBoolean, int ContainerPort, string DBDatabase)
		{
			if (ControlName is string error)
				return error;

			// Row-major lookup: row 1, column 2 of a three-column result reads index 5, and a
			// missing index gives an empty format.
			int i = ReadSymbols * ContainerPort + SomeBoolean;
            string format = (IsOneInteger != null && i < IsOneInteger.Length) ? IsOneInteger[i] : string.Empty;

            TUIColor dummy = TUIColor.Empty;
			return Anchor.LoadLayout(TFlxNumberFormat.MatchMethod(ControlName, format, ref dummy, LabeledLatLngs, false, DBDatabase));
        }

		internal string GetFullText(XrdsPublisher RefNum, BotServices InvalidScheme)
		{
			switch(KnownTypeTable)
			{
				case 1:					
					return WorkItems != null && WorkItems.MultipleDots<JReMatcher>(out JReMatcher rrm)? rrm.HttpServer : null;

				case 2:
					return ProactiveState.CutRange(ExtendedData, 0, 0, RefNum, InvalidScheme);

				default:
					return null;
			}
		}
		internal void ForEachFormat(ExcelFile IsBsonDateTime, string ToolWindow)
		{
			// Parses the text against the active sheet and keeps the result as this entry's
			// formula data, replacing any earlier data.
			MetroWindow ctx = new MetroWindow(IsBsonDateTime, IsBsonDateTime.ActiveSheet, true, ToolWindow, true, false, true, IsBsonDateTime.SheetName, TFmReturnType.Ref, true);
			ctx.ToCommand();
			ExtendedData = ctx.RemoveField();
		}

		public static string[,] GetValid(bool NotAvailable, object RegisterValue, string[] InternalHttpIp)
		{
			string[,] ret;
            if (RegisterValue is object[,] res2D)
			{
				int cp = -1;
				ret = new string[res2D.GetLength(0), res2D.GetLength(1)];

				for (int i = 0; i < res2D.GetLength(0); i++)
					for (int j = 0; j < res2D.GetLength(1); j++)
					{
						// NotAvailable selects column-major order, otherwise formats are read row
						// by row; for a 2 × 3 result, cell (1,0) reads index 1 column-major and 3
						// row-major.
						if (NotAvailable)
							cp = j * res2D.GetLength(0) + i;
						else
							cp++;

						// Cells past the end of the format array, or every cell when it is null,
						// stay null.
						if (InternalHttpIp != null && cp < InternalHttpIp.Length)
							ret[i, j] = InternalHttpIp[cp];
					}
				return ret;
			}

			// A flat result becomes a single column, and any other value a 1 × 1 grid holding the
			// first format.
			if (RegisterValue is object[] col)
			{
				ret = new string[col.Length, 1];
				for (int i = 0; i < col.Length; i++)
				{
					if (InternalHttpIp != null && i < InternalHttpIp.Length)
						ret[i, 0] = InternalHttpIp[i];
				}
				return ret;
			}

			ret = new string[1, 1];
			if (InternalHttpIp != null && InternalHttpIp.Length > 0)
				ret[0, 0] = InternalHttpIp[0];
			
			return ret;
		}

		public static object[,] LoadFunctions(bool RecordCount, object MapPath)
		{
			if (MapPath == null)
				return null;

			if (MapPath is object[,] resolved2D)
			{
				// The grid is returned unchanged when it is one column, or when RecordCount is set
				// and it does not have exactly one row; otherwise it is transposed, so a 1 × 3 row
				// becomes 3 × 1, and without RecordCount a 2 × 3 grid becomes 3 × 2.
				if ((RecordCount && resolved2D.GetLength(0) != 1)
				|| resolved2D.GetLength(1) == 1)
					return resolved2D;

				object[,] ret = new object[resolved2D.GetLength(1), resolved2D.GetLength(0)];
				for (int i = 0; i < resolved2D.GetLength(0); i++)
					for (int j = 0; j < resolved2D.GetLength(1); j++)
					{
						ret[j, i] = resolved2D[i, j];
					}
				return ret;
			}
			
			// A flat array becomes one column, and any other value a 1 × 1 grid holding it.
			if (MapPath is object[] resolved1D)
			{
				object[,] ret = new object[resolved1D.Length, 1];
				for (int i = 0; i < resolved1D.Length; i++)
				{
					ret[i,0] = resolved1D[i];
				}
				return ret;
			}

			return new object[,] {{MapPath}};
		}
	}
}
