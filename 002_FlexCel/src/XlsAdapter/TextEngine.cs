/*
 * Holds one cell's formula: its zero-based row and column, a parsed token list, a cached result
 * and packed option and recalculation state. Instances are built from a raw record through
 * GetFolderValue or CompareType, or from values through the public constructor, and every route
 * that stores a result normalizes it through TestRoundTrip. WriteEntity recalculates the cell,
 * guarding against re-entry with two marks packed into SumName, or kept in AcceptUrl when that
 * holder is present. HasData, AddValues and SkipIf move the position and rewrite the tokens
 * through CompileSass. GetIdAsync, GetRealName and Logical4 write the cell out in three output
 * forms.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Formula cell whose result is kept as an untyped object; Collation and ProcessEndRead both
	/// report 6 for this record kind.
	/// </summary>
	[Alias("Object", "TSingleFormulaValue")]
	internal sealed class TextEngine: StopHost
	{

		/// <summary>
		/// Zero-based row; error messages report it plus one, and EvaluateAll shifts it with the
		/// Max_Rows limit.
		/// </summary>
		internal int VSTSResourceId;
		/// <summary>
		/// Zero-based column, shifted with the Max_Columns limit.
		/// </summary>
		internal int OrderUpdated;
		/// <summary>
		/// Parsed token list, read from offset 22 of the record or given to the value constructor;
		/// most methods here delegate to it.
		/// </summary>
		private FlexCel.Core.ChangePassword NextStatement;
		[Alias("TSingleFormulaValue")]
		internal object RefFinder;
		internal ushort Time24Hour;
		/// <summary>
		/// Bit set behind RefireCount, Producers and Schedules.
		/// </summary>
		private Whatever DeclaringClass;
		/// <summary>
		/// Two 16-bit marks in one field: the low half backs Highlight and the high half backs
		/// HasArglist.
		/// </summary>
		private uint SumName;
		/// <summary>
		/// Links to other instances; the constructors and MovePrevious reset both to null.
		/// </summary>
		[WeakRef] internal TextEngine Doctype;
		[WeakRef] internal TextEngine StatCount;
		/// <summary>
		/// Cache handed to CompileSass while rewriting tokens; FindOrderSeats on it can make
		/// DateToString and GetCurrentUser skip the rewrite.
		/// </summary>
		private TypedValue SetupRequired;
		
		/// <summary>
		/// Created lazily to hold AcceptUrl, RequestedBy and IsConfirmed; it is dropped once
		/// clearing one of them makes ParseBlobEntry return true.
		/// </summary>
		private PapeUtilities TestNoChange;

		/// <summary>
		/// The "in progress" mark used by WriteEntity when AcceptUrl is null. Example: SumName
		/// 0x00050003 and ShadowSize 7 give 0x00050007, leaving the high half untouched.
		/// </summary>
		private XmlMockAdapter Highlight
		{
			get {return (XmlMockAdapter)((ushort)SumName);}
			set {SumName = ((uint)value.ShadowSize << 0) | (SumName & 0xFFFF0000);}
		}
			
		/// <summary>
		/// The "done" mark used by WriteEntity when AcceptUrl is null; the setter keeps the low
		/// half and replaces bits 16 to 31.
		/// </summary>
		private XmlMockAdapter HasArglist
		{
			get {return (XmlMockAdapter)((ushort)(SumName >> 16));}
			set {SumName = ((SumName & 0x0000FFFF) | ((uint)value.ShadowSize << 16));}
			
		}			

		/// <summary>
		/// Written as the "bx" flag by Logical4; the value constructor sets it.
		/// </summary>
		internal bool RefireCount
		{
			get {return (DeclaringClass & Whatever.Plain404) != 0;}
			set {if (value) DeclaringClass |= Whatever.Plain404; else DeclaringClass &= ~Whatever.Plain404;}
		}
		
		/// <summary>
		/// Set when StopReaders finds a token with TokenStoreData 344.
		/// </summary>
		internal bool Producers
		{
			get {return (DeclaringClass & Whatever.RuleSetDict) != 0;}
			set {if (value) DeclaringClass |= Whatever.RuleSetDict; else DeclaringClass &= ~Whatever.RuleSetDict;}
		}
		
		/// <summary>
		/// Set when StopReaders finds a token with TokenStoreData 515.
		/// </summary>
		internal bool Schedules
		{
			get {return (DeclaringClass & Whatever.Field100) != 0;}
			set {if (value) DeclaringClass |= Whatever.Field100; else DeclaringClass &= ~Whatever.Field100;}
		}
		
		/// <summary>
		/// When non-null it takes over the result (ReflectedType) and both recalculation marks from
		/// RefFinder and SumName. Assigning null clears it and may free the shared holder.
		/// </summary>
		private WValue AcceptUrl
		{ get
			{
				if (TestNoChange == null) return null;
				return TestNoChange.Mkrefany;
			}
			set
			{
				if (value == null)
				{
					if (TestNoChange == null) return;
					TestNoChange.Mkrefany = null;
					if (TestNoChange.ParseBlobEntry()) TestNoChange = null;
					return;
				}

				if (TestNoChange == null) TestNoChange = new PapeUtilities();
				TestNoChange.Mkrefany = value;
			}
		}

		/// <summary>
		/// Data table part. The null and non-null paths mirror AcceptUrl and share the same holder.
		/// </summary>
		internal OuterDest RequestedBy
		{
			get
			{
				if (TestNoChange == null) return null;
				return TestNoChange.AssetPath;
			}
			set
			{
				if (value == null)
				{
					if (TestNoChange == null) return;
					TestNoChange.AssetPath = null;
					if (TestNoChange.ParseBlobEntry()) TestNoChange = null;
					return;
				}

				if (TestNoChange == null) TestNoChange = new PapeUtilities();
				TestNoChange.AssetPath = value;
			}
		}
		
		/// <summary>
		/// Array part, stored in the same holder; its AdoAdapter tokens are rewritten next to
		/// NextStatement in several methods.
		/// </summary>
		internal RequestStream IsConfirmed
		{
			get
			{
				if (TestNoChange == null) return null;
				return TestNoChange.Median;
			}
			set
			{
				if (value == null)
				{
					if (TestNoChange == null) return;
					TestNoChange.Median = null;
					if (TestNoChange.ParseBlobEntry()) TestNoChange = null;
					return;
				}

				if (TestNoChange == null) TestNoChange = new PapeUtilities();
				TestNoChange.Median = value;
			}
		}

		/// <summary>
		/// Record layout: bytes 0-1 row, 2-3 column, 6-13 result, 14-15 options, 20-21 token
		/// length, tokens from 22.
		/// </summary>
		private TextEngine(DateAuto ContentPreview, byte[] IsDeclared, TextMap InToken)
		{
			VSTSResourceId = FlexCel.Core.LittleEndian.GetUInt16(IsDeclared, 0);
			OrderUpdated = FlexCel.Core.LittleEndian.GetUInt16 (IsDeclared, 2);
			bool useStart, useStop;
			// ReadInternal parses the tokens and reports the two markers that fill Producers and
			// Schedules.
			NextStatement = CompileSass.ReadInternal(ContentPreview, VSTSResourceId, OrderUpdated, IsDeclared, 22, FlexCel.Core.LittleEndian.GetUInt16(IsDeclared, 20), false, InToken, out useStart, out useStop);
			Producers = useStart;
			Schedules = useStop;

			TestNoChange = null;
			// Both marks start as Plain6816; the value constructor sets HasArglist to Plain6817
			// instead.
			HasArglist = XmlMockAdapter.Plain6816;
			Highlight = XmlMockAdapter.Plain6816;
			Doctype = null;
			StatCount = null;
			Time24Hour = (ushort)FlexCel.Core.LittleEndian.GetUInt16(IsDeclared, 14);
			
			RefFinder = null;
			// A value other than 0xFFFF in bytes 12-13 means bytes 6-13 are a double. Otherwise
			// byte 6 is a tag and byte 8 holds its payload; ParseArguments writes the same layout.
			// Example: 01 00 01 00 00 00 FF FF gives RefFinder true.
			if (FlexCel.Core.LittleEndian.GetUInt16(IsDeclared, 12) != 0xFFFF)
				RefFinder = BitConverter.ToDouble(IsDeclared, 6);
			else
				switch (IsDeclared[6])
				{
					// Tags 0 and 3 both leave an empty string, and an unknown tag leaves null.
					case 0:
						RefFinder = String.Empty;
						break;
					case 1:
						RefFinder = (IsDeclared[8] == 1);
						break;

					case 2:
						
						// An error byte that matches none of these codes leaves RefFinder null.
						switch (IsDeclared[8])
						{
							case (byte)TFlxFormulaErrorValue.ErrNull: RefFinder = TFlxFormulaErrorValue.ErrNull; break;
							case (byte)TFlxFormulaErrorValue.ErrDiv0: RefFinder = TFlxFormulaErrorValue.ErrDiv0; break;
							case (byte)TFlxFormulaErrorValue.ErrValue: RefFinder = TFlxFormulaErrorValue.ErrValue; break;
							case (byte)TFlxFormulaErrorValue.ErrRef: RefFinder = TFlxFormulaErrorValue.ErrRef; break;
							case (byte)TFlxFormulaErrorValue.ErrName: RefFinder = TFlxFormulaErrorValue.ErrName; break;
							case (byte)TFlxFormulaErrorValue.ErrNum: RefFinder = TFlxFormulaErrorValue.ErrNum; break;
							case (byte)TFlxFormulaErrorValue.ErrNA: RefFinder = TFlxFormulaErrorValue.ErrNA; break;
							case (byte)TFlxFormulaErrorValue.ErrGettingData: RefFinder = TFlxFormulaErrorValue.ErrGettingData; break;
							case (byte)TFlxFormulaErrorValue.ErrCalc: RefFinder = TFlxFormulaErrorValue.ErrCalc; break;
							case (byte)TFlxFormulaErrorValue.ErrSpill: RefFinder = TFlxFormulaErrorValue.ErrSpill; break;
							case (byte)TFlxFormulaErrorValue.ErrField: RefFinder = TFlxFormulaErrorValue.ErrField; break;
							default: break;
						}
						break;

					case 3:
						RefFinder = String.Empty;
						break;
					default: break;
				}
		}

		/// <summary>
		/// Builds a cell from an evaluated value. TestRoundTrip normalizes MyAmbrosia with RawValue
		/// as its date flag, and an array part covering ByStream is created only when BeepCount is
		/// non-null.
		/// </summary>
		internal TextEngine(int MainModule, int Squirrel, TXlsCellRange ByStream, 
			FlexCel.Core.ChangePassword BaseString, FlexCel.Core.ChangePassword BeepCount, object MyAmbrosia, 
			int MaximumLength, bool RawValue, int Northing, bool AccessorSecond)
		{
			Highlight = XmlMockAdapter.Plain6816;
			Doctype = null;
			StatCount = null;
			VSTSResourceId = MainModule;
			OrderUpdated = Squirrel;

			RefFinder = null;
			RefireCount = AccessorSecond;
			TestRoundTrip(MyAmbrosia, RawValue);


			HasArglist = XmlMockAdapter.Plain6817;
			Time24Hour = (ushort)MaximumLength;
			NextStatement = BaseString;
			// With no holder yet, the null branch of the setter simply returns, so nothing is
			// allocated.
			IsConfirmed = BeepCount != null? new RequestStream(545, ByStream, BeepCount, Northing) :
				null;
			
			// The marker scan needs a token list, so both flags stay false when BaseString is
			// null.
			if (NextStatement != null)
			{
				bool useStart, useStop;
				StopReaders(out useStart, out useStop);
				Producers = useStart;
				Schedules = useStop;
			}
		}

		/// <summary>
		/// Both factories do the same thing: they run the record-reading constructor.
		/// </summary>
		internal static TextEngine GetFolderValue(DateAuto MTA2STA, byte[] CamelCase, TextMap RoleName)
		{
			return new TextEngine(MTA2STA, CamelCase, RoleName);
		}

		internal static TextEngine CompareType(DateAuto Databases, byte[] InQueryString, TextMap IsBsonDocument)
		{
			return new TextEngine(Databases, InQueryString, IsBsonDocument);
		}

		internal override int Collation {get {return 6;}}

		internal override byte ProcessEndRead ()
		{
			return 6;
		}
		
		/// <summary>
		/// Reports whether any CSDemo token has TokenStoreData 344 (UseStart) or 515 (UseStop);
		/// both can be true. The list's cursor is saved first and restored in finally, so callers
		/// keep their position even if reading throws.
		/// </summary>
		private void StopReaders(out bool UseStart, out bool UseStop)
		{
			UseStart = false;
			UseStop = false;
			int dupCpt = NextStatement.GetCredentials();
			try
			{
				NextStatement.FindProperty();
				while(!NextStatement.SimpleRuleTest())
				{
					CSDemo tsv = NextStatement.ResetImports() as CSDemo;
					if (tsv != null)
					{
						if (tsv.BuildResultEx().TokenStoreData == 344) UseStart = true;
						if (tsv.BuildResultEx().TokenStoreData == 515) UseStop = true;
					}
				}
			}
			finally{NextStatement.WriteLabelList(dupCpt);}
			
		}

		/// <summary>
		/// Clears the cached result; ParseArguments then writes it as an ErrNA error block.
		/// </summary>
		internal void PauseJobs()
		{
			RefFinder = null;
		}

		/// <summary>
		/// Sets option bit 1, which GetIdAsync strips when writing.
		/// </summary>
		internal void ToDouble()
		{
			Time24Hour = (byte)(Time24Hour | 2);
		}

		/// <summary>
		/// True only for a non-empty string result; such a result adds an extra string record on
		/// writing and its length on sizing.
		/// </summary>
		private bool InMemorySize
		{
			get {return RefFinder is String && ((string)RefFinder).Length > 0;}
		}

		/// <summary>
		/// Builds a new GroupByInfo from the string on every read, so each caller gets its own
		/// instance.
		/// </summary>
		private GroupByInfo ReflectionEx
		{
			get
			{
				string st = RefFinder as String;
				if (st != null && st.Length > 0)
				{
					return new GroupByInfo(st);
				}
				return null;
			}
		}

		internal bool IsDayExcluded()
		{
			return CompileSass.HasValidClaims(NextStatement, false);
		}

		internal bool GetReadPoint(TokenRegistry MaximumAge)
		{
			return CompileSass.OnNextAsync(NextStatement, MaximumAge);
		}

		/// <summary>
		/// Clears the "done" mark here and on the array part so the next WriteEntity pass evaluates
		/// again.
		/// </summary>
		internal void AddExpression()
		{
			HasArglist = XmlMockAdapter.Plain6816;
			if (IsConfirmed != null) IsConfirmed.IsDateTime = XmlMockAdapter.Plain6816;
		}

		/// <summary>
		/// Clears the "in progress" mark here and on the array part.
		/// </summary>
		internal void UnRead()
		{

			Highlight = XmlMockAdapter.Plain6816;
			if (IsConfirmed != null) IsConfirmed.SpinOutGamma = XmlMockAdapter.Plain6816;
		}
	
		internal override bool VerifiedEmail
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Copy for BlobEndpoint: the tokens come from DeleteTeam, the table and array parts go
		/// through GetOperator, and the result, both marks, links and cache are reset. TestNoChange
		/// is nulled before the two setters so they create a holder for the copy alone.
		/// </summary>
		protected override Shortie MovePrevious(MvxImageCache BlobEndpoint)
		{
			TextEngine run = (TextEngine)base.MovePrevious(BlobEndpoint);

			run.VSTSResourceId = VSTSResourceId;
			run.NextStatement = NextStatement.DeleteTeam();

			run.RefFinder = null;
			run.TestNoChange = null;
			run.RequestedBy = (OuterDest)Shortie.GetOperator (RequestedBy,BlobEndpoint);
			run.IsConfirmed = (RequestStream)Shortie.GetOperator (IsConfirmed,BlobEndpoint);
			run.AddExpression();
			run.UnRead();
			run.Doctype = null;
			run.StatCount = null;
			run.SetupRequired = null;

			return run;
		}

		internal FlexCel.Core.ChangePassword JsonBody()
		{
			return NextStatement.DeleteTeam();
		}	

		/// <summary>
		/// Adjusts the cell for inserted rows or columns. The position moves only when
		/// NamespaceStack is non-negative and equals LiteralDecimal. Example: for an insert range
		/// of RowCount 3 and MovedItems 2, a cell at or below Top with its column inside
		/// Left..Right moves down 6 rows.
		/// </summary>
		internal void HasData(int IsChildContext, TXlsCellRange NoEncryption, int MovedItems, int ShouldValidate, MvxImageCache ParsedOperator)
		{
			if (ParsedOperator.NamespaceStack >= 0 && ParsedOperator.LiteralDecimal == ParsedOperator.NamespaceStack)
			{
				if (MovedItems != 0 && IsChildContext >= NoEncryption.Top && OrderUpdated <= NoEncryption.Right && OrderUpdated >= NoEncryption.Left)
					CallsiteInfo.EvaluateAll(ref VSTSResourceId, MovedItems *
																		NoEncryption.RowCount, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);

				// The column moves by ShouldValidate times ColCount only when the cell is at or
				// right of Left and its row lies in Top..Bottom.
				if (ShouldValidate != 0 && OrderUpdated >= NoEncryption.Left &&  VSTSResourceId <= NoEncryption.Bottom && VSTSResourceId >= NoEncryption.Top)
					CallsiteInfo.EvaluateAll(ref OrderUpdated, ShouldValidate *
																		NoEncryption.ColCount, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			}

			// Tokens are rewritten after the position moves, then the table and array parts are
			// updated with the same range.
			DateToString(IsChildContext, NoEncryption, MovedItems, ShouldValidate, 0, 0, ParsedOperator);

			if (RequestedBy != null) RequestedBy.AddToSet (NoEncryption, MovedItems, ShouldValidate);
			if (IsConfirmed != null) IsConfirmed.GetKeyword (IsChildContext, OrderUpdated, NoEncryption, MovedItems, ShouldValidate, ParsedOperator);
		}
		
		/// <summary>
		/// Moves the cell when it lies inside the moved range Assistant. Example: a range whose top
		/// is row 3 moved to row 10 shifts the row by 7; the column shift is skipped when
		/// DefaultTitle equals Left.
		/// </summary>
		internal void AddValues (TXlsCellRange Assistant, int PrefixText, int DefaultTitle, MvxImageCache QueryTimeout)
		{
			if (QueryTimeout.LiteralDecimal == QueryTimeout.NamespaceStack && Assistant.HasRow(VSTSResourceId) && Assistant.HasCol(OrderUpdated))
			{
				if (PrefixText != Assistant.Top) CallsiteInfo.EvaluateAll(ref VSTSResourceId, ((int)PrefixText) - ((int)Assistant.Top), FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
				if (DefaultTitle != Assistant.Left) CallsiteInfo.EvaluateAll(ref OrderUpdated, ((int)DefaultTitle) - ((int)Assistant.Left), FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			}

			GetCurrentUser (Assistant, PrefixText, DefaultTitle, QueryTimeout);

			if (RequestedBy != null) RequestedBy.TestString (Assistant, PrefixText, DefaultTitle);
			if (IsConfirmed != null) IsConfirmed.GetRandom (VSTSResourceId, OrderUpdated, Assistant, PrefixText, DefaultTitle, QueryTimeout);
		}

		/// <summary>
		/// Copies with an offset. Tokens and parts are rewritten while the row and column still
		/// hold their old values, and only then do both move by the offsets.
		/// </summary>
		internal override void SkipIf(TXlsCellRange QuotedValue, int RatingCount, int MonthlyToken, int CompensateId, MvxImageCache HandlerEnd)
		{
			DateToString(RatingCount, QuotedValue, 0, 0, MonthlyToken, CompensateId, HandlerEnd);
			if (RequestedBy != null) RequestedBy.IntSize (MonthlyToken, CompensateId);
			if (IsConfirmed != null) IsConfirmed.GivenAssetPath (RatingCount, OrderUpdated, MonthlyToken, CompensateId, HandlerEnd, QuotedValue);
			VSTSResourceId += MonthlyToken;
			OrderUpdated += CompensateId;
		}

		/// <summary>
		/// The cached skip applies only when both offsets are zero. Otherwise the cache is created
		/// or reset, and token errors surface as ErrBadFormula with one-based row and column.
		/// </summary>
		private void DateToString(int ResponseText, TXlsCellRange CrossStreet, int HasIntent, int RunTrotterStep, int Permanant, int Capabilities, MvxImageCache ShowVersion)
		{
			if (SetupRequired != null && Permanant == 0 && Capabilities == 0 && SetupRequired.FindOrderSeats(CrossStreet, ShowVersion, HasIntent, RunTrotterStep))
				return;

			StartFetcher ();

			try
			{
				CompileSass.ExitThread (NextStatement, CrossStreet, ResponseText, OrderUpdated, HasIntent, RunTrotterStep, Permanant, Capabilities, ShowVersion, true, SetupRequired);
			}
			catch(ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, (ResponseText + 1), (OrderUpdated + 1), ex.Token);
			}
		}

		/// <summary>
		/// Skipped only when FindOrderSeats accepts both the source range and the range offset by
		/// SpaFacial and InlineCssFiles.
		/// </summary>
		private void GetCurrentUser(TXlsCellRange FilteredItems, int SpaFacial, int InlineCssFiles, MvxImageCache Callstack)
		{
			if (SetupRequired != null && SetupRequired.FindOrderSeats(FilteredItems, Callstack, 1, 0) && SetupRequired.FindOrderSeats(FilteredItems.Offset(SpaFacial, InlineCssFiles), Callstack, 1, 0))
				return;

			StartFetcher();

			try
			{
				CompileSass.AwaitAwait (NextStatement, FilteredItems, VSTSResourceId, OrderUpdated, SpaFacial, InlineCssFiles, Callstack, SetupRequired);
			}
			catch(ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, (VSTSResourceId + 1), (OrderUpdated + 1), ex.Token);
			}
		}

		/// <summary>
		/// Creates the cache on first use and otherwise resets it through TestMinLocal, so each
		/// rewrite starts from a fresh state.
		/// </summary>
		public void StartFetcher()
		{
			if (SetupRequired == null)
				SetupRequired = new TypedValue ();
			else
				SetupRequired.TestMinLocal();
		}

		/// <summary>
		/// Drops the cache when either LoBounds or SymbolReader differs from -1.
		/// </summary>
		public void AppRelative()
		{
			if (SetupRequired != null && (SetupRequired.LoBounds != -1 || SetupRequired.SymbolReader != -1))
				SetupRequired = null;
		}
		
		
		/// <summary>
		/// Applies the same pass to the cell's tokens and to the array's tokens.
		/// </summary>
		internal void MatchValue(MvxImageCache NameKey)
		{
			CompileSass.OnAnyFailure (NextStatement, NameKey);
			if (IsConfirmed != null && IsConfirmed.AdoAdapter != null)
				CompileSass.OnAnyFailure (IsConfirmed.AdoAdapter, NameKey);
		}

		internal void SendCommand(string Disallow, string CurrentRuleSet)
		{
			NextStatement.SetData(Disallow, CurrentRuleSet);
		}

		/// <summary>
		/// Rebases tokens to the given row and column; token errors become ErrBadFormula with
		/// one-based coordinates.
		/// </summary>
		private void GetPathForNode(int IsRecurContext, int UseConfigLocal, ExitDelegate CanRemove)
		{
			try
			{
				CompileSass.TestInt64RefId(NextStatement, IsRecurContext, UseConfigLocal, CanRemove);
			}
			catch(ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, (IsRecurContext + 1), (UseConfigLocal + 1), ex.Token);
			}
		}

		/// <summary>
		/// Replaces the tokens, keeping the current column.
		/// </summary>
		internal void TestToJson(FlexCel.Core.ChangePassword RequestedScope, int RoutePattern, ExitDelegate ServerHi)
		{
			TestDbMetadata(RequestedScope, RoutePattern, OrderUpdated, ServerHi);
		}
		
		/// <summary>
		/// Stores the DeleteTeam result of BoolProperty, clears option bit 3, rebases it to
		/// Boolean1 and String3, then rescans the markers so Producers and Schedules match the new
		/// list.
		/// </summary>
		internal void TestDbMetadata(FlexCel.Core.ChangePassword BoolProperty, int Boolean1, int String3, ExitDelegate MaxLevel)
		{
			NextStatement = BoolProperty.DeleteTeam();
			Time24Hour &= 0xFFF7;
			GetPathForNode(Boolean1, String3, MaxLevel);
			bool useStart, useStop;
			StopReaders(out useStart, out useStop);
			Producers = useStart;
			Schedules = useStop;
		}

		/// <summary>
		/// Only when PostComments is 1 and the first token is a JsonLists: packs ClaimedXri into
		/// the high 32 bits and CurrentSection into the low ones. Example: 3 and 5 give
		/// 12884901893.
		/// </summary>
		internal bool ParseHundreds(out ulong Value)
		{
			Value = 0;
			if(NextStatement.PostComments != 1)
				return false;

			int dupCpt = NextStatement.GetCredentials();
			try
			{
				NextStatement.FindProperty();
				FlexCel.Core.JsonLists t = NextStatement.ResetImports () as FlexCel.Core.JsonLists;

				if(t != null)
					Value = ((ulong)t.ClaimedXri << 32) + ((uint)t.CurrentSection);

				return t != null;
			}
			finally
			{
				NextStatement.WriteLabelList(dupCpt);
			}
		}

		/// <summary>
		/// Stores the string as is, bypassing TestRoundTrip.
		/// </summary>
		internal void AddWarningOnly(string IsForwardRef)
		{
			RefFinder = IsForwardRef;
		}

		/// <summary>
		/// Stores an evaluated result. With OptionsPrecisionAsDisplayed a number is first rounded
		/// to its visible format, and a NaN or infinite double becomes ErrNum before normalization.
		/// </summary>
		private void ArrayLong(object Member6, bool HttpBadRequest, ExcelFile StateReason, int UploadScript)
		{
			double d;

			object v = Member6;
			if (StateReason.OptionsPrecisionAsDisplayed && TExcelTypes.ObjectToCellType(Member6) == TCellType.Number)
				v = DrawGradient(Member6, StateReason, v, UploadScript);

			if (FlxUtils.IsValType<double>(Member6, out d) && (double.IsNaN(d) || double.IsInfinity(d)))
				v = TFlxFormulaErrorValue.ErrNum;

			TestRoundTrip(v, HttpBadRequest);
		}

		/// <summary>
		/// Takes the visible format of the cell, one-based. A formatting error returns the value
		/// unchanged, a non-number gives the hash string, and otherwise the count of '#' and '0'
		/// after the last '.', plus two per '%', sets the rounding. Example: "0.00%" gives 2 + 2 =
		/// 4.
		/// </summary>
		private object DrawGradient(object ByStreams, ExcelFile CssClass, object IsAbsolute, int OptAttributes)
		{
			string format = CssClass.GetCellVisibleFormatDef(OptAttributes, VSTSResourceId + 1, OrderUpdated + 1).Format;

			if (format != null && format.Length > 0)
			{
				double d = Convert.ToDouble(ByStreams, CultureInfo.CurrentCulture);
				FlexCel.Core.PricingService fns = new FlexCel.Core.PricingService (CultureInfo.InvariantCulture, format);
				bool isNumber; bool isDate; bool isError;
				string s = fns.IfPost ((double)d, out isNumber, out isDate, out isError);
				if (isError)
					return IsAbsolute;
				if (!isNumber)
					IsAbsolute = "###################";
				else if (s != null && s.Length > 0)
				{
					int decimalCount = -1;
					int digits = 0;
					int percents = 0;
					bool found = false;
					// Each '.' resets the digit count, so only digits after the last one count;
					// with no '.' the count stays 0.
					for (int i = 0; i < s.Length; i++)
					{
						switch(s[i])
						{
							case '%':
								percents++;
								break;
							case '.':
								decimalCount = i;
								digits = 0;
								break;
							case '#': case '0':
								if (decimalCount >= 0) digits++;
								found = true;
								break;
						}
					}

					// Rounding happens only if at least one '#' or '0' appeared anywhere in the
					// text.
					if (found)
						IsAbsolute = NotFound.AsPost(d, digits + percents * 2);
				}
			}

			return IsAbsolute;
		}

		/// <summary>
		/// Normalizes any value into RefFinder: doubles pass through, FoodTypeInfo counts as empty,
		/// TypeRefProps becomes ErrCalc, and any unrecognized type becomes ErrNA.
		/// </summary>
		private void TestRoundTrip(object SourceValue, bool AllDay)
		{
			if (SourceValue is double)
			{
				RefFinder = SourceValue;
				return;
			}

			RefFinder = null;
			if (SourceValue is FoodTypeInfo) SourceValue = null;
			if (SourceValue is TypeRefProps) SourceValue = TFlxFormulaErrorValue.ErrCalc;

			switch (TExcelTypes.ObjectToCellType(SourceValue))
			{
				case TCellType.DateTime:
					// Dates are stored as OA serial numbers; AllDay is passed on to the
					// conversion.
					double CellValue = FlxDateTime.ToOADate((DateTime)SourceValue, AllDay);
					RefFinder = CellValue;
					return;
				
				case TCellType.Empty:
					// An empty value is cached as 0.0, not as null.
					double CellValueEmpty = 0;
					RefFinder = CellValueEmpty;
					return;

				case TCellType.Number:

					double Value = Convert.ToDouble(SourceValue, CultureInfo.CurrentCulture);
					RefFinder = Value;
					return;

				case TCellType.String:
					RefFinder = SourceValue.ToString();
					return;

				case TCellType.Bool:
					RefFinder = SourceValue;
					return;

				case TCellType.Error:

					RefFinder = (TFlxFormulaErrorValue) SourceValue;
					return;
				default:
					RefFinder = TFlxFormulaErrorValue.ErrNA;
					return;
			}

		}

		/// <summary>
		/// Builds the 8-byte result block read by the record constructor. A double gives its own
		/// bytes; any other value gets the 0xFFFF marker at 6, a tag at 0 and a payload at 2.
		/// </summary>
		private byte[] ParseArguments()
		{
			double d;

			if (FlxUtils.IsValType<double>(RefFinder, out d))
				return BitConverter.GetBytes(d);

			byte[] result = new byte[8];

			string str;
			if (FlxUtils.IsType<string>(RefFinder, out str))
			{
				FlexCel.Core.LittleEndian.SetUInt16 (result, 6, 0xFFFF);
				
				// The array starts zeroed, so a non-empty string is tag 0 and an empty one is tag
				// 3.
				if (str.Length == 0) result[0] = 3;
			}
			else if (RefFinder is bool)
			{
				
				result[0] = 1;
				if (Convert.ToBoolean(RefFinder, CultureInfo.CurrentCulture))
				result[2] = 1; else result[2] = 0;
				FlexCel.Core.LittleEndian.SetUInt16 (result, 6, 0xFFFF);
			}
			else
			{
				TFlxFormulaErrorValue er;
				// Any value that is not a double, string or bool is written as an error, and ErrNA
				// when it is not an error value.
				TFlxFormulaErrorValue code = (FlxUtils.IsValType<TFlxFormulaErrorValue>(RefFinder, out er)) ? er : TFlxFormulaErrorValue.ErrNA;

				result[0] = 2;
				result[2] = (byte)code;
				FlexCel.Core.LittleEndian.SetUInt16 (result, 6, 0xFFFF);
			}

			return result;
		}

		[return: Alias("TFormulaValue")]
		internal static object EvaluateTest(FlexCel.Core.ChangePassword AccessTokenUrl, DoubleOps NumParams)
		{
			return AssertHasFile(null, AccessTokenUrl, NumParams, false);
		}

		/// <summary>
		/// Evaluates a token list with a fresh TEvalState, through NotPseudoClass when IsProcessed
		/// is true and PopBlock otherwise. FlexCelException becomes ErrNA, FormatException and
		/// ArithmeticException become ErrValue, and ArgumentOutOfRangeException becomes ErrNum.
		/// </summary>
		[Alias("TFormulaValue")]
		internal static object AssertHasFile(MisfireHandler ComboBox, FlexCel.Core.ChangePassword MasterStatus, DoubleOps RuntimeVersion, bool IsProcessed)
		{
			try
			{
				if (IsProcessed) return MasterStatus.NotPseudoClass(RuntimeVersion, new FlexCel.Core.TEvalState(), default(FlexCel.Core.TEvaluationId));
				else return MasterStatus.PopBlock (RuntimeVersion, ComboBox, new FlexCel.Core.TEvalState(), default(FlexCel.Core.TEvaluationId));
			}
			catch(FlexCelException)
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			catch(FormatException)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			catch(ArithmeticException)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			catch(ArgumentOutOfRangeException)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
		}


		/// <summary>
		/// Builds a TFormula from the text, the cached result, both token lists and the array or
		/// table span. The text stays null when TextView is set, and a FlexCelException gives the
		/// start token followed by the ErrNA text.
		/// </summary>
		internal override object ToDecimal(TChartFontIndexRecord IsAcquired, ref FlexCel.Core.ProductsModule SourceFilePath)
		{
			FlexCel.Core.ChangePassword AF = (IsConfirmed == null)? (FlexCel.Core.ChangePassword)null : IsConfirmed.AdoAdapter;

			string sFunc = null;
			try
			{
				if (!SourceFilePath.TextView) sFunc = ToolBoxWidget.Ordering(NextStatement, VSTSResourceId, OrderUpdated, IsAcquired, SourceFilePath);
			}
			catch(FlexCelException)
			{
				sFunc = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);
			}

			TFormulaSpan span = CallInGuard(IsAcquired);
			return new TFormula(sFunc, RefFinder, NextStatement, AF, true, span);
		}

		/// <summary>
		/// Converts ReflectedType, so an active AcceptUrl result is preferred over RefFinder.
		/// </summary>
		internal override double CanInsert(out TCellType ReadWriteProp, out TFlxFormulaErrorValue LuisActionType)
		{
			return TExcelTypes.ToggleOption(ReflectedType, out ReadWriteProp, out LuisActionType);
		}
		
		/// <summary>
		/// An array lookup comes first and a data table lookup second; the flag says whether this
		/// cell holds the part. A null TheGuid2 or no match gives a default span.
		/// </summary>
		private TFormulaSpan CallInGuard(TChartFontIndexRecord TheGuid2)
		{
			TFormulaSpan result = new TFormulaSpan ();

			if (TheGuid2 == null) return result;
			
			RequestStream tArr;
			int parsedRows;
			int parsedCols;
			int Column;
			int fmnRow;
			if (GetCorlib(TheGuid2, out tArr, out parsedRows, out parsedCols, out Column, out fmnRow))
				result = new TFormulaSpan (Column, fmnRow, (IsConfirmed != null));
			else
			{
				OuterDest rc;
				if (AcceptVisitor (TheGuid2, out rc, out parsedRows, out parsedCols, out Column, out fmnRow))
					result = new TFormulaSpan (Column, fmnRow, (RequestedBy != null));
			}
			return result;
		}

		/// <summary>
		/// Write order: the 8-byte result, the options without bit 1, four zero bytes, the tokens,
		/// the array part, the table part, and a string record for a non-empty string result.
		/// </summary>
		internal override void GetIdAsync(PlainStylizer NamingStyle, ProdTypeB MinSize, int ExitFlag)
		{
			ReadXmlString(NamingStyle);

			NamingStyle.MakeUsingScope ((ushort)(Time24Hour & ~2));
			NamingStyle.GetLastLine2 (HasRet, HasRet.Length);
			
			CompileSass.TryGetEntry (MinSize.PtMaxPosition.VolumeInfo, NamingStyle, TypeSpecTable.ProbingMode, NextStatement, true);
			if (IsConfirmed != null) IsConfirmed.IncludeTest(NamingStyle, ExitFlag, OrderUpdated, MinSize);
			if (RequestedBy != null) RequestedBy.GetIdAsync (NamingStyle, MinSize, ExitFlag);
			if (InMemorySize) ReflectionEx.ResumeAll(NamingStyle);
		}

		private void ReadXmlString(PlainStylizer DomainWildcard)
		{
			byte[] typeb = ParseArguments ();
			DomainWildcard.GetLastLine2 (typeb, typeb.Length);
		}

		/// <summary>
		/// This overload always raises ErrInternal.
		/// </summary>
		internal override void ResetContext(BlobHeapBuffer RawImage, int ObjectsToParse, MyArray BaseAddTask)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		/// <summary>
		/// When MoveViewRight finds an entry, only a short value cell is written: a double, bool or
		/// error through NancyContext, any other non-null value as a tag-4 string cell, and nothing
		/// for null. Otherwise a tag-6 record carries the result block, option bit 0 and a
		/// rank-length byte block from val.
		/// </summary>
		internal void GetRealName(BlobHeapBuffer SalePrice, int NumberScanned, int MenuBar, int Reporting, MyArray NotFor)
		{
			DistinctClause val = new DistinctClause();
			int size;
			int safeId = AtomController.IsSatisfiedBy (NotFor.TheWriter.VolumeInfo, NextStatement, TypeSpecTable.ProbingMode, out size);

			if (val.MoveViewRight (safeId, 0, NotFor.TheWriter, NotFor.TheWriter.LoadedSchemas) != null)
			{
				object o = RefFinder;
				if (o is double)
				{
					NancyContext nod = new NancyContext(MenuBar, Reporting, new MongoCursor((double)o));
					nod.GetConsoleMode(SalePrice, NumberScanned, NotFor, true, 1);
				}
				else if (o is bool)
				{
					NancyContext nod = new NancyContext(MenuBar, Reporting, new SparkleKeys((bool)o));
					nod.GetConsoleMode(SalePrice, NumberScanned, NotFor, true, 1);
				}
				else if (o is TFlxFormulaErrorValue)
				{
					NancyContext nod = new NancyContext(MenuBar, Reporting, new SparkleKeys((TFlxFormulaErrorValue)o));
					nod.GetConsoleMode(SalePrice, NumberScanned, NotFor, true, 1);
				}
				else if (o != null)
				{
					SalePrice.IntValueConst((byte)4);
					SalePrice.ResetBatch((ushort)NumberScanned);
					SalePrice.IntValueConst((byte)MenuBar);
					SalePrice.ResetBatch(NotFor.EscapeFunction(Reporting));
					LabelSym32.ValidateEnd(SalePrice, NumberScanned, Convert.ToString(o, CultureInfo.InvariantCulture), NotFor);
				}
				return;
			}
			SalePrice.IntValueConst((byte)6);
			SalePrice.ResetBatch((ushort)NumberScanned);
			SalePrice.IntValueConst((byte)MenuBar);
			SalePrice.ResetBatch(NotFor.EscapeFunction(Reporting));
			
			SalePrice.SplitFullName(ParseArguments(), 0, 8);
			SalePrice.IntValueConst((byte)(Time24Hour & 1));
			
			// The rank is written as a ushort before its bytes.
			int rank = val.RelativeUrl;

			SalePrice.ResetBatch((ushort)rank);
			byte[] buf = new byte[rank];
			val.NotJson (buf, 0);
			SalePrice.SplitFullName(buf, 0, rank);

			if (InMemorySize)
				ReflectionEx.PeekChar(SalePrice);
		}

		/// <summary>
		/// Adds 16 fixed bytes and the token size to the base size.
		/// </summary>
		internal override int InvokeCompiler()
		{
			return base.InvokeCompiler() + 16 + CompileSass.ReadDigit(NextStatement, TypeSpecTable.ProbingMode);
		}

		/// <summary>
		/// Adds 4 bytes, then the table, array and string record sizes only when present, as
		/// GetIdAsync writes them.
		/// </summary>
		internal override int WhenLoop()
		{
			int size = InvokeCompiler() + 4;
			if (RequestedBy != null) size += RequestedBy.WhenLoop ();
			if (IsConfirmed != null) size += IsConfirmed.WhenLoop ();
			if (InMemorySize) size += ReflectionEx.Relations;
			return size;
		}

		/// <summary>
		/// Reduces an array result to its top-left element; an array with zero rows or columns
		/// gives ErrNA, and a value that is not an array passes through.
		/// </summary>
		private static object DoubleNegation ([Alias("TFormulaValue")] object DatePlaced)
		{
			object [,] val = DatePlaced as object[,];
			if (val != null)
			{
				if (val.GetLength(0) > 0 && val.GetLength(1) > 0)
					return val[0,0];
				else
					return TFlxFormulaErrorValue.ErrNA;
			}
			return DatePlaced;
		}

		internal bool BrushWidth
		{
			get
			{
				return NextStatement.OpenWrite();
			
			}
		}

		/// <summary>
		/// True when PostComments is 1 and the first token is an ArgModel; the cursor is restored
		/// in finally.
		/// </summary>
		internal bool PreviousChar
		{
			get 
			{
				if(NextStatement.PostComments != 1) return false;
				int dupCpt = NextStatement.GetCredentials();
				try
				{
					NextStatement.FindProperty();
					return NextStatement.ResetImports() is FlexCel.Core.ArgModel;
				}
				finally{NextStatement.WriteLabelList(dupCpt);}
			
			}
		}

		/// <summary>
		/// Succeeds only for a single JsonLists token whose two coordinates MethodTests resolves to
		/// a non-null array. The outputs are those coordinates and the array's AppContainer and
		/// FilteredItems, and the outputs are zeroed first so a failure leaves known values.
		/// </summary>
		private bool GetCorlib(TChartFontIndexRecord BsonNull, out RequestStream TotalBytesSent, out int SpaRoom6, out int KbQuestion, out int SwitchSections, out int XrdsAutoAnswer)
		{
			SpaRoom6 = 0;
			KbQuestion = 0;
			TotalBytesSent = null;
			SwitchSections = 0;
			XrdsAutoAnswer = 0;

			if(NextStatement.PostComments != 1) return false;
			int dupCpt = NextStatement.GetCredentials();
			try
			{
				NextStatement.FindProperty();
				FlexCel.Core.JsonLists t = NextStatement.ResetImports() as FlexCel.Core.JsonLists;
				if (t == null) return false;
				SpaRoom6 = t.ClaimedXri;
				KbQuestion = t.CurrentSection;
				if (!BsonNull.MethodTests(SpaRoom6, KbQuestion, out TotalBytesSent) || TotalBytesSent == null)
					return false;
				SwitchSections = TotalBytesSent.AppContainer;
				XrdsAutoAnswer = TotalBytesSent.FilteredItems;
			}
			finally{NextStatement.WriteLabelList(dupCpt);}
			return true;
		}

		/// <summary>
		/// The data table counterpart of GetCorlib. The counts are inclusive, for example
		/// SharedCache 9 and VersionElement 4 give 6.
		/// </summary>
		private bool AcceptVisitor(TChartFontIndexRecord Scheme, out OuterDest DataSubtypeId, out int CausedByTag, out int AllValues, out int DrawFrame, out int LabelIndent)
		{
			CausedByTag = 0;
			AllValues = 0;
			DataSubtypeId = null;
			DrawFrame = 0;
			LabelIndent = 0;

			if(NextStatement.PostComments != 1) return false;
			int dupCpt = NextStatement.GetCredentials();
			try
			{
				NextStatement.FindProperty();
				FlexCel.Core.ArgModel t = NextStatement.ResetImports() as FlexCel.Core.ArgModel;
				if (t == null) return false;
				CausedByTag = t.Secondary;
				AllValues = t.TestName;
				if (!Scheme.AsyncStepOver (CausedByTag, AllValues, out DataSubtypeId) || DataSubtypeId == null)
					return false;
				DrawFrame = DataSubtypeId.SharedCache - DataSubtypeId.VersionElement + 1;
				LabelIndent = DataSubtypeId.MessageText - DataSubtypeId.CartIdPrompt + 1;
			}
			finally{NextStatement.WriteLabelList(dupCpt);}
			return true;
		}

		/// <summary>
		/// Picks this cell's element from an array result, stretching one-row or one-column arrays.
		/// Example: in a 1x3 array, offsets (5,2) become (0,2) and give its element, and (5,3) give
		/// ErrNA.
		/// </summary>
		private static object LiftResult([Alias("TFormulaValue")] object[,] IntendedFiles, int Typeface, int IsRendering)
		{
			if (IntendedFiles == null || Typeface < 0 || IsRendering < 0) return TFlxFormulaErrorValue.ErrNA;
			if (IntendedFiles.GetLength(0) == 1) Typeface = 0;
			if (IntendedFiles.GetLength(1) == 1) IsRendering = 0;

			if (Typeface >= IntendedFiles.GetLength(0) || IsRendering >= IntendedFiles.GetLength(1)) return TFlxFormulaErrorValue.ErrNA;
			return IntendedFiles[Typeface, IsRendering];
		}

        /// <summary>
        /// A non-positive first or second size drops AcceptUrl. A change in any of the three values
        /// starts a new WValue, discarding the old result and marks; matching values keep the
        /// existing one.
        /// </summary>
        internal void TheLastRoute(int Morning, int MediaPath, int RequiredText)
        {
            if (Morning <= 0 || MediaPath <= 0 )
            {
                AcceptUrl = null;
                return;
            }
            if (AcceptUrl == null || AcceptUrl.BlockedJobs != Morning 
                || AcceptUrl.CommandCaches != MediaPath || AcceptUrl.LayoutMask != RequiredText)
            {
                AcceptUrl = new WValue();
            }

            AcceptUrl.BlockedJobs = Morning;
            AcceptUrl.CommandCaches = MediaPath;
            AcceptUrl.LayoutMask = RequiredText;
        }

        /// <summary>
        /// The four helpers below send the marks to AcceptUrl when present and to the SumName
        /// halves otherwise.
        /// </summary>
        private bool ParsePostValue(XmlMockAdapter Localization)
        {
            return AcceptUrl == null ? Highlight == Localization : AcceptUrl.TypeReferences == Localization;
        }

        private void IsTypeNullable(XmlMockAdapter PixelGrid)
        {
            if (AcceptUrl == null)
                Highlight = PixelGrid;
            else
                AcceptUrl.TypeReferences = PixelGrid;
        }

        private bool IsNullOrEmpty(XmlMockAdapter LineHeight)
        {
            return AcceptUrl == null
                ? HasArglist == LineHeight
                : AcceptUrl.Super == LineHeight;
        }

        private void TomorrowAt(XmlMockAdapter FieldCount)
        {
            if (AcceptUrl == null)
                HasArglist = FieldCount;
            else
                AcceptUrl.Super = FieldCount;
        }


        internal void TryAddRule(object BackContent, bool KeyUpdates, ExcelFile IsFooBarred, int CultureNames)
		{
			if (AcceptUrl != null)
                AcceptUrl.LiteralString = TExcelTypes.ConvertToAllowedObject(BackContent, KeyUpdates);
			else
				ArrayLong(BackContent, KeyUpdates, IsFooBarred, CultureNames);
                                                                                               
		}

        internal void GetUsingList(object IsReadyForSend, bool AuthorAge)
        {
			if (AcceptUrl != null)
                AcceptUrl.LiteralString = TExcelTypes.ConvertToAllowedObject(IsReadyForSend, AuthorAge);
			else
                TestRoundTrip(IsReadyForSend, AuthorAge);
        }

		internal object ReflectedType
		{
			get
			{
				return AcceptUrl != null ? AcceptUrl.LiteralString : RefFinder;
			}
		}

        /// <summary>
        /// Skips a cell already marked done for ShippingCode. When LoadFileSymbol is set it stores
        /// ErrNA and marks the cell done; finding the cell already in progress means a circular
        /// reference.
        /// </summary>
        internal void WriteEntity(MasterWithList LinesRenderer, ExcelFile FoldersPath, int PadCharacter, FlexCel.Core.TEvalState IsConnected, FlexCel.Core.TEvaluationId VirtualPaths, XmlMockAdapter ShippingCode)
		{
			if (IsNullOrEmpty(ShippingCode))
				return;

            if (IsConnected.LoadFileSymbol)
			{
                IsConnected.LoadFileSymbol = true;
                GetUsingList(TFlxFormulaErrorValue.ErrNA, false);
                TomorrowAt(ShippingCode);
                IsTypeNullable(XmlMockAdapter.Plain6816);
                return;
			}
            else if (ParsePostValue(ShippingCode))
			{
                // Unless circular references are allowed, the loop stores ErrRef, reports it and
                // marks the cell done so later visits skip it.
                if (!FoldersPath.OptionsRecalcCircularReferences)
				{
					GetUsingList(TFlxFormulaErrorValue.ErrRef, LinesRenderer.UserErrorIcon);
					FoldersPath.GetJoinClauses(TUnsupportedFormulaErrorType.CircularReference, null);
					TomorrowAt(ShippingCode);
					IsTypeNullable(XmlMockAdapter.Plain6816);
				}

				IsConnected.RemovedText = FoldersPath.OptionsRecalcCircularReferences || FoldersPath.ReplyNotFound();
				return;
			}
			else
			{
				// The in-progress mark is set before evaluating so that re-entry through a
				// reference lands in the circular branch.
				IsTypeNullable(ShippingCode);
				// AcceptUrl is restored after evaluating and in every catch, so the result and
				// marks go back to the holder held on entry.
				WValue temp = AcceptUrl;
				try
				{
					RequestStream tArr;
					int varRow;
					int varCol;
					int fmnRow;
					int fmnCol;
					if (GetCorlib(LinesRenderer, out tArr, out varRow, out varCol, out fmnRow, out fmnCol))
					{
						// Array path. Example: with the array anchored at row 4, column 2 and the
						// cell at row 6, column 3, LiftResult takes element [2,1].
						DoubleOps rpn = new DoubleOps(FoldersPath, PadCharacter, VSTSResourceId, OrderUpdated, fmnRow, fmnCol, 0, 0, BrushWidth);
						object [,] res = tArr.SetTimeout (rpn, IsConnected, VirtualPaths, ShippingCode);
	
						AcceptUrl = temp;
                        // A result is stored only if evaluation did not already mark this cell
                        // done, for example through the circular branch.
                        if (!IsNullOrEmpty(ShippingCode))
						{
							TryAddRule(LiftResult(res, (VSTSResourceId -  varRow), (OrderUpdated - varCol)),
                                LinesRenderer.UserErrorIcon, FoldersPath, PadCharacter);
						}
					}
					else
					{
						DoubleOps rpn = new DoubleOps(FoldersPath, PadCharacter, VSTSResourceId, OrderUpdated, 0, fmnCol, 0, 0, BrushWidth);
						object res = NextStatement.PopBlock (rpn, PossibleMatch.FIsParam, IsConnected, VirtualPaths);
						AcceptUrl = temp;
                        if (!IsNullOrEmpty(ShippingCode))
						{
							TryAddRule(DoubleNegation (res), LinesRenderer.UserErrorIcon, FoldersPath, PadCharacter);
						}
					}
				}
				catch(FlexCelException)
				{
					AcceptUrl = temp;
					GetUsingList(TFlxFormulaErrorValue.ErrNA, false);
				}
				catch(FormatException)
				{
					AcceptUrl = temp;
					GetUsingList(TFlxFormulaErrorValue.ErrValue, false);
				}
				catch(ArithmeticException)
				{
					AcceptUrl = temp;
					GetUsingList(TFlxFormulaErrorValue.ErrValue, false);
				}
				catch(ArgumentOutOfRangeException)
				{
					AcceptUrl = temp;
					GetUsingList(TFlxFormulaErrorValue.ErrNum, false);
				}

                // A LoadFileSymbol set during evaluation overrides the computed result with ErrNA.
                if (IsConnected.LoadFileSymbol)
					GetUsingList(TFlxFormulaErrorValue.ErrNA, false);
			}

			// Both branches that return early skip this step, so only a real evaluation clears the
			// in-progress mark and sets the done mark.
			IsTypeNullable(XmlMockAdapter.Plain6816);
            TomorrowAt(ShippingCode);
            
        }

        public TTokenList MarkReachable(ExcelFile ExpirationDate, TChartFontIndexRecord HasText, Func<int,int,FlexCel.Core.ChangePassword> PreviewLink)
        {
            return TimeOfDay.ThunkName(ExpirationDate, NextStatement, false, PreviewLink, () => CallInGuard(HasText));
        }

        internal void DoUpdateQuery(GcStats IsUnique)
        {
			CompileSass.RoundUp (NextStatement, IsUnique);
            
			if (IsConfirmed != null) CompileSass.RoundUp (IsConfirmed.AdoAdapter, IsUnique);
		}

		/// <summary>
		/// Writes the value's "t" type, then an "f" element unless the formula only refers into an
		/// array or data table it does not hold. The "f" element carries the array or table extent
		/// and flags, and "v" is written last.
		/// </summary>
		internal override void Logical4(MethodInput RouteIndex, int ExplicitHeight, MasterWithList IsRejected, ArrayWrapper GlobalReadLock)
		{
			string t = ConvertBack(GlobalReadLock.Arity);
			if (t != null) RouteIndex.CopyTo ("t", t);

			if (!BrushWidth || IsConfirmed != null)
			{
				if (!PreviousChar || RequestedBy != null)
				{
					RouteIndex.TestQueryNin ("f", false);

					string f; 
					if (IsConfirmed != null)
					{
						RouteIndex.CopyTo ("t", "array");
						GetIntDefault(RouteIndex, ExplicitHeight, OrderUpdated, IsConfirmed.AppContainer, IsConfirmed.FilteredItems);
						RouteIndex.PeekReturnsVal ("aca", (IsConfirmed.LockedToETag & 1) != 0, false);
						f = ToolBoxWidget.ReadBlob(IsConfirmed.AdoAdapter,	ExplicitHeight, OrderUpdated, IsRejected, IsRejected.ScanInterval, FlxConsts.Max_FormulaStringConstant, true, false, IsRejected.Queryable, false, ProductsModule.DefaultCodecs);
					}
                    else if (RequestedBy != null)
					{
						RouteIndex.CopyTo ("t", "dataTable");
						GetIntDefault(RouteIndex, RequestedBy.VersionElement, RequestedBy.CartIdPrompt,	RequestedBy.SharedCache - RequestedBy.VersionElement + 1, RequestedBy.MessageText - RequestedBy.CartIdPrompt + 1);
						f = null;
                        OraclePaging(RouteIndex);
					}
					else
					{
						f = ToolBoxWidget.ReadBlob(NextStatement,	ExplicitHeight, OrderUpdated, IsRejected, IsRejected.ScanInterval, FlxConsts.Max_FormulaStringConstant, true, false, IsRejected.Queryable, false, ProductsModule.DefaultCodecs);
					}

					// "ca" comes from option bit 0; the text is written only when one was
					// produced, and the data table path writes none.
					RouteIndex.PeekReturnsVal ("ca", (Time24Hour & 1) != 0, false);
					RouteIndex.PeekReturnsVal ("bx", RefireCount, false);
					if (f != null) RouteIndex.BinaryGcd (f);

					RouteIndex.Diagnostics();
				}
			}
			FlushLog (RouteIndex, GlobalReadLock);
		}

        /// <summary>
        /// Writes the data table flags. "r1" and "r2" are written only when their coordinates are
        /// non-negative and their flags allow, converted to one-based cell addresses.
        /// </summary>
        private void OraclePaging(MethodInput PortType)
        {
            PortType.PeekReturnsVal("dtr", RequestedBy.SomeBoolean, false);
            PortType.PeekReturnsVal("dt2D", RequestedBy.AdjustContent, false);
            PortType.PeekReturnsVal("del1", RequestedBy.IsNLogPresent, false);
            PortType.PeekReturnsVal("del2", RequestedBy.AsBsonDateTime, false);

            if (!RequestedBy.IsNLogPresent && RequestedBy.CommandResult >= 0 && RequestedBy.SendAs >= 0)
			{
				TCellAddress ca1 = new TCellAddress(RequestedBy.CommandResult + 1, RequestedBy.SendAs + 1);

				PortType.CopyTo ("r1", ca1.CellRef);

			}
			
			if (RequestedBy.AdjustContent && !RequestedBy.AsBsonDateTime && RequestedBy.Signaled >= 0 && RequestedBy.PaddingPattern >= 0)
			{
				TCellAddress ca2 = new TCellAddress(RequestedBy.Signaled + 1, RequestedBy.PaddingPattern + 1);

				PortType.CopyTo ("r2", ca2.CellRef);

			}
        }

        /// <summary>
        /// Writes the cached value as "v". With Arity set, numbers and dates are written as ISO
        /// local date text. Subnormal numbers become 0 and NaN or infinity becomes the #NUM! text;
        /// error codes from ErrCalc upward are written as ErrValue. Empty writes nothing.
        /// </summary>
        private void FlushLog(MethodInput IsComment, ArrayWrapper ErrorContext)
		{
			TCellType typ = TExcelTypes.ObjectToCellType(RefFinder);
			switch (typ)
			{
				case TCellType.Number:
					if (ErrorContext.Arity)
					{
						IsComment.NaturalPaging ("v", FlxDateTime.ToISO8601Local(Convert.ToDouble(RefFinder, CultureInfo.InvariantCulture), ErrorContext.ExpectedTag));
					}
					else
					{
						double d = Convert.ToDouble(RefFinder, CultureInfo.InvariantCulture);
						if (FlxUtils.IsSubnormal(d))
							d = 0;
						if (double.IsNaN(d) || double.IsInfinity(d))
							IsComment.NaturalPaging ("v", TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNum));
						else
							IsComment.TrickyCast6 ("v", d);
					}
					break;
       
           
				case TCellType.DateTime:

					if (ErrorContext.Arity)
					{
						IsComment.NaturalPaging ("v", FlxDateTime.ToISO8601Local(FlxDateTime.ToOADate(Convert.ToDateTime(RefFinder, CultureInfo.InvariantCulture), ErrorContext.ExpectedTag), ErrorContext.ExpectedTag));
					}
					else
					{
						IsComment.TrickyCast6 ("v", FlxDateTime.ToOADate(Convert.ToDateTime(RefFinder, CultureInfo.InvariantCulture), ErrorContext.ExpectedTag));
					}
					break;

				case TCellType.String:
					IsComment.NaturalPaging ("v", Convert.ToString(RefFinder, CultureInfo.InvariantCulture));
					break;

				case TCellType.Bool:
					IsComment.RunElevated("v", Convert.ToBoolean(RefFinder, CultureInfo.InvariantCulture));

					break;

				case TCellType.Error:
					TFlxFormulaErrorValue err = (TFlxFormulaErrorValue)RefFinder;
					if ((int)err >= (int)TFlxFormulaErrorValue.ErrCalc)
						err = TFlxFormulaErrorValue.ErrValue;

					IsComment.NaturalPaging("v", TFormulaMessages.ErrString(err));
					break;
			}
		}

		/// <summary>
		/// Writes "ref" from a zero-based origin and a size. Example: origin (0,0) with 3 rows and
		/// 2 columns gives addresses (1,1) and (3,2) joined by the range separator; a single cell
		/// gives one address.
		/// </summary>
		private static void GetIntDefault(MethodInput LogDate, int Expressions, int FormsService, int OptionKeyword, int TokensList)
		{
			TCellAddress ca1 = new TCellAddress(Expressions + 1, FormsService + 1);
			TCellAddress ca2 = new TCellAddress(Expressions + OptionKeyword, FormsService + TokensList);

			if (ca1.CellRef == ca2.CellRef)
				LogDate.CopyTo ("ref", ca1.CellRef);
			else LogDate.CopyTo ("ref", ca1.CellRef + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + ca2.CellRef);

		}

		/// <summary>
		/// Type code for "t": "str", "b" or "e", and "e" for non-finite numbers. Finite numbers
		/// give "d" only when IsInCallback is true and null otherwise; empty also gives null.
		/// </summary>
		private string ConvertBack(bool IsInCallback)
		{
			switch (TExcelTypes.ObjectToCellType (RefFinder))
			{
				case TCellType.DateTime:
				case TCellType.Number:
					if (double.IsNaN((double)RefFinder) || double.IsInfinity((double)RefFinder))
						return "e";

					if (IsInCallback)
						return "d";
					else
						return null;

				case TCellType.String:
					return "str";

				case TCellType.Bool:
					return "b";

				case TCellType.Error:
					return "e";

				case TCellType.Empty:
					return null;

				case TCellType.Formula:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
			return null;
		}

		
        /// <summary>
        /// Four zero bytes written right after the options in GetIdAsync.
        /// </summary>
        static readonly byte[] HasRet = new byte[4];
    }
}
