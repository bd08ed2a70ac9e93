/*
 * Holds a compiled formula with a block of cells (first and last row, first and last column) and
 * some header values, read from a binary record or built from a range. It runs that formula on the
 * block with translated token errors and writes it back in the same byte layout. Evaluation
 * results are cached per id, and a call that re-enters evaluation for the same id gets #REF!.
 * TypedValue separately tracks minimum and maximum bounds for three integer sets and tests a range
 * against them.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region RequestStream
	/// <summary>
	/// Header layout read and written here: first row (uint16 at 0), last row (uint16 at 2), first
	/// and last column (bytes 4 and 5), a uint16 at 6, four bytes at 8, formula length (uint16 at
	/// 12), then the formula tokens from offset 14.
	/// </summary>
	internal class RequestStream: Shortie
	{
		#region Variables
		internal FlexCel.Core.ChangePassword AdoAdapter;
		internal ushort TraceLevel;
		/// <summary>
		/// Cached evaluation result, always a 2D array; a single value is wrapped as 1x1.
		/// </summary>
		internal object[,] CurrentPos;
		/// <summary>
		/// Id of the last completed evaluation; a match returns CurrentPos without re-evaluating.
		/// </summary>
		internal XmlMockAdapter IsDateTime = (XmlMockAdapter)0;
		/// <summary>
		/// Id of the evaluation currently running, or 0 when none is.
		/// </summary>
		internal XmlMockAdapter SpinOutGamma = (XmlMockAdapter)0;

		//From here they are compiled in the token
		private readonly int IsSingleProc;
		private readonly int FakeDnsIpsCmd;
		private readonly int FeedReader;
		private readonly int FooBar;
		private readonly byte[] ExcExpr;
		internal ushort LockedToETag;
		#endregion

		#region Constructors
		private RequestStream(DateAuto FunctionToken, int AutoCreate, byte[] CurrentIndent, TextMap IsMasterResult)
		{
			// Checked cast throws OverflowException for values outside 0..65535.
			TraceLevel = checked((ushort)AutoCreate);
			IsSingleProc = FlexCel.Core.LittleEndian.GetUInt16(CurrentIndent, 0);
			FakeDnsIpsCmd = FlexCel.Core.LittleEndian.GetUInt16(CurrentIndent, 2);
			FeedReader = (int)CurrentIndent[4];
			FooBar = (int)CurrentIndent[5];
			LockedToETag = checked((ushort)FlexCel.Core.LittleEndian.GetUInt16(CurrentIndent, 6));
			ExcExpr = new Byte[4];
			Array.Copy(CurrentIndent, 8, ExcExpr, 0, checked(ExcExpr.Length));

			bool Volatile, Array1D;
			// The formula is parsed from offset 14 with the length stored at offset 12.
			AdoAdapter = CompileSass.ReadInternal(FunctionToken, -1, -1, CurrentIndent, 14, FlexCel.Core.LittleEndian.GetUInt16(CurrentIndent, 12), false, IsMasterResult, out Volatile, out Array1D);
		}

		internal static RequestStream HandleKey(DateAuto Iterators, int  MappedType, byte[] RetentionDays, TextMap DailyToken)
		{
			return new RequestStream(Iterators, MappedType, RetentionDays, DailyToken);
		}

		/// <summary>
		/// Builds the object from a range instead of bytes; ExcExpr stays null, so IncludeTest
		/// writes four zero bytes for it.
		/// </summary>
		internal RequestStream(int RawDocuments, TXlsCellRange TargetPort, FlexCel.Core.ChangePassword CountryType, int PreviousPath)
		{
			AdoAdapter = CountryType;
			TraceLevel = checked((ushort)RawDocuments);
			IsSingleProc = TargetPort.Top;
			FakeDnsIpsCmd = TargetPort.Bottom;
			FeedReader = TargetPort.Left;
			FooBar = TargetPort.Right;
			LockedToETag = checked((ushort)PreviousPath);
		}
		#endregion

		#region Properties

		internal override int Collation
		{
			get {return checked((int)TraceLevel);}
		}

		/// <summary>
		/// Passes its two extra values as the last two PromptToHandle arguments and zeros in the
		/// middle pair; GetKeyword does the opposite.
		/// </summary>
		internal void GivenAssetPath(int NetworkWrites, int AllAfter, int VisualTop, int SafeMode, MvxImageCache ServiceUris, TXlsCellRange BuiltInClient)
		{
			PromptToHandle(NetworkWrites, AllAfter, BuiltInClient, 0, 0, VisualTop, SafeMode, ServiceUris);
		}

		internal void GetKeyword(int TopFrames, int RouteIterator, TXlsCellRange DataType, int YadisLocation, int BodyEnd, MvxImageCache TabStrip)
		{
			PromptToHandle(TopFrames, RouteIterator, DataType, YadisLocation, BodyEnd, 0, 0, TabStrip);
		}

		private void PromptToHandle(int INCREASING, int NewStartDate, TXlsCellRange DeltaSinceLast, int ReturnToUrl, int ListName, int DateTimeValue, int MoreOptions, MvxImageCache ToolLayer)
		{
			try
			{
				CompileSass.ExitThread(AdoAdapter, DeltaSinceLast, INCREASING, NewStartDate, ReturnToUrl, ListName, DateTimeValue, MoreOptions, ToolLayer,
					true, null);
			}
			catch (ETokenException ex)
			{
				// A token error becomes ErrBadFormula, reporting the two position arguments plus
				// one.
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, checked(1 + INCREASING), checked(1 + NewStartDate), ex.Token);
			}		
		}

		internal void GetRandom(int Checkout, int EndKey, TXlsCellRange Bodies, int RichStatus, int WriterSettings, MvxImageCache InitCount)
		{
			IsLoginRequest(Checkout, EndKey, Bodies, RichStatus, WriterSettings, InitCount);
		}

		private void IsLoginRequest(int SASToken, int TextLength, TXlsCellRange DocComment, int RequestGender, int StatusBarText, MvxImageCache OfficeLocation)
		{
			try
			{
				CompileSass.AwaitAwait(AdoAdapter, DocComment, SASToken, TextLength, RequestGender, StatusBarText, OfficeLocation, null);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, checked(1 + SASToken), checked(1 + TextLength), ex.Token);
			}		
		}
		#endregion
		
		/// <summary>
		/// Inclusive count, e.g. rows 4 to 6 give 3.
		/// </summary>
		internal int AppContainer {get {return checked(FakeDnsIpsCmd - IsSingleProc + 1);}}
		internal int FilteredItems {get {return checked(FooBar - FeedReader + 1);}}

		internal override void GetIdAsync(PlainStylizer SnapshotTime, ProdTypeB MoveTimeSpan, int HttpOnly)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		internal void IncludeTest(PlainStylizer SourceTypes, int IsNotNull, int DateRangeType, ProdTypeB CallLocation)
		{
			// Data size is InvokeCompiler: the 14 header bytes plus the formula's size.
			SourceTypes.InitAttributes(TraceLevel, checked((ushort)InvokeCompiler()));
			SourceTypes.MakeUsingScope(checked((ushort)IsNotNull));
			// The range is written relative to IsNotNull, keeping only its height.
			SourceTypes.MakeUsingScope(checked((ushort)(IsNotNull + AppContainer - 1)));
			// First column in the low byte, last column in the high byte; e.g. DateRangeType 2
			// with 3 columns gives 2 + (4 << 8) = 1026.
			SourceTypes.MakeUsingScope(checked((ushort)((DateRangeType + (checked((DateRangeType + FilteredItems - 1) << 8))))));
			SourceTypes.MakeUsingScope(LockedToETag);

			if (IsDateTime == CallLocation.Invmask.AmbiguousMatch.Poly2Idx.BottomFrames || ExcExpr == null)  //Constant (Constants cannot recalc) or expression that was not recalculated.
			{
				SourceTypes.GetLastLine2(new Byte[4], 4);

			}
			else
			{
				SourceTypes.GetLastLine2(ExcExpr, ExcExpr.Length);
			}

			CompileSass.TryGetEntry(CallLocation.PtMaxPosition.VolumeInfo, SourceTypes, TypeSpecTable.ProbingMode, AdoAdapter, true);
		}

		/// <summary>
		/// The clone gets the formula from DeleteTeam and cleared cache markers, so its first
		/// SetTimeout call evaluates again.
		/// </summary>
		protected override Shortie MovePrevious(MvxImageCache HasInput)
		{
			RequestStream Result = (RequestStream)MemberwiseClone();
			Result.AdoAdapter = AdoAdapter.DeleteTeam();
			Result.IsDateTime = (XmlMockAdapter)0;
			Result.SpinOutGamma = (XmlMockAdapter)0;
			Result.CurrentPos = null;
			return Result;
		}

		private void ReadMethod(TFlxFormulaErrorValue Regular)
		{
			CurrentPos = new object[1,1];
			CurrentPos[0,0] = Regular;
		}

		/// <summary>
		/// Evaluates the formula at most once per id and stores the outcome, errors included, in
		/// CurrentPos.
		/// </summary>
		internal object[,] SetTimeout(DoubleOps WriteRole, BranchesSample LastSegment, CodeTimer RemovePrefix, XmlMockAdapter IsPolymorphic)
		{
			if (IsDateTime == IsPolymorphic)
			{
				return CurrentPos;
			}
			// If this id is still marked as in progress, the call re-entered its own evaluation,
			// so #REF! is stored and returned.
			if (SpinOutGamma == IsPolymorphic)
			{
				ReadMethod(TFlxFormulaErrorValue.ErrRef);
				return CurrentPos;
			}
			// Marking the id before evaluating lets a nested call for the same id be caught by the
			// check above.
			SpinOutGamma = IsPolymorphic;

			try
			{
				object Result = AdoAdapter.IsInline(WriteRole, LastSegment, RemovePrefix);
				CurrentPos = Result as object[,];
				if (CurrentPos == null)
				{
					CurrentPos = new object[1,1];
					CurrentPos[0,0] = Result;
				}
			}
			catch (FlexCelException)
			{
				// Library errors become #N/A; format and arithmetic errors become #VALUE!;
				// out-of-range arguments become #NUM!.
				ReadMethod(TFlxFormulaErrorValue.ErrNA);
			}
			catch (FormatException)
			{
				ReadMethod(TFlxFormulaErrorValue.ErrValue);
			}
			catch (ArithmeticException)
			{
				ReadMethod(TFlxFormulaErrorValue.ErrValue);
			}
			catch (ArgumentOutOfRangeException)
			{
				ReadMethod(TFlxFormulaErrorValue.ErrNum);
			}

			// Clear the in-progress mark and record the id so later calls for it hit the cache.
			SpinOutGamma = 0;
			IsDateTime = IsPolymorphic;
			return CurrentPos;
		}			

		internal override int InvokeCompiler()
		{
			return checked(14 + CompileSass.ReadDigit(AdoAdapter, TypeSpecTable.ProbingMode));
		}

		internal override int WhenLoop()
		{
			// Four bytes more than the size written by IncludeTest.
			return checked(InvokeCompiler() + 4);
		}
	}
	#endregion

	/// <summary>
	/// Keeps three independent min/max pairs; -1 in the minimum marks a pair with no values yet.
	/// </summary>
	internal class TypedValue
	{
		internal int LoBounds;
		internal int SymbolReader;
		internal int IsBlocked;
		internal int Health;
		internal int ResolveCache;
		internal int WriterSource;

		internal TypedValue()
		{
			TestMinLocal();
		}

		internal void TestMinLocal()
		{
			LoBounds = -1;
			SymbolReader = -1;
			IsBlocked = -1;
			Health = -1;
			ResolveCache = -1;
			WriterSource = -1;
		}
		/// <summary>
		/// The first value sets both bounds; e.g. values 5, 3, 8 leave LoBounds 3 and SymbolReader
		/// 8.
		/// </summary>
		internal void OnFileActivity(int PointerAddress)
		{
			if (LoBounds == -1)
			{
				LoBounds = PointerAddress;
				SymbolReader = PointerAddress;
				return;
			}
			if (PointerAddress < LoBounds) LoBounds = PointerAddress;
			if (PointerAddress > SymbolReader) SymbolReader = PointerAddress;
		}

		/// <summary>
		/// Adds every integer from Region to IsLoop inclusive; nothing is added when Region exceeds
		/// IsLoop.
		/// </summary>
		internal void CompareBinding(TBaseClass PointerRank)
		{
			for (int i = PointerRank.Region; i <= PointerRank.IsLoop; i = checked(i + 1))
			{
				OnFileActivity(i);
			}
		}

		internal void EncodeDecode(int LastEvent)
		{
			if (IsBlocked == -1)
			{
				IsBlocked = LastEvent;
				Health = LastEvent;
				return;
			}
			if (LastEvent < IsBlocked) IsBlocked = LastEvent;
			if (LastEvent > Health) Health = LastEvent;
		}

		internal void CheckDateTime(int CurrentPalette)
		{
			if (ResolveCache == -1)
			{
				ResolveCache = CurrentPalette;
				WriterSource = CurrentPalette;
				return;
			}
			if (CurrentPalette < ResolveCache) ResolveCache = CurrentPalette;
			if (CurrentPalette > WriterSource) WriterSource = CurrentPalette;
		}
		/// <summary>
		/// Returns true when the range or the NamespaceStack value lies outside the recorded bounds
		/// on a checked side; a Backend or ResolutionUsec of 0 turns on each group of side checks.
		/// </summary>
		internal bool FindOrderSeats(TXlsCellRange TimeAcquiring, MvxImageCache LanguageParser, int ResolutionUsec, int Backend)
		{
			if (LoBounds == -2)  //Table overlaps other tables.
			{
				return false;
			}
			// Only when NamespaceStack differs from LiteralDecimal; true if nothing was recorded
			// or the value is outside LoBounds..SymbolReader.
			if (LanguageParser.NamespaceStack != LanguageParser.LiteralDecimal)
			{
				if (LoBounds == -1) return true;
				if (LoBounds > LanguageParser.NamespaceStack || SymbolReader < LanguageParser.NamespaceStack) return true;
			}
			if (Backend == 0)
			{
				// E.g. Health 10 and Top 12 gives true, since the range starts below the largest
				// recorded row value.
				if (TimeAcquiring.Top > Health) return true;
				if (TimeAcquiring.Left > WriterSource) return true;
				if (TimeAcquiring.Right < ResolveCache) return true;
			}
			if (ResolutionUsec == 0)
			{
				if (TimeAcquiring.Left > WriterSource) return true;
				if (TimeAcquiring.Top > Health) return true;
				if (TimeAcquiring.Bottom < IsBlocked) return true;
			}
			return false;

		}
	}
}
