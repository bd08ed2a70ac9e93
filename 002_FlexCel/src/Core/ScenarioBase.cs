/*
 * Turns formula text into a token list: the overridden hooks each build a token and append it to
 * Exclude, which exists only while GetContentNode runs, and that method keeps the finished result
 * for CutToSecond. LastTokenPos follows the last token whose Ref, Value or Array class may need
 * changing, and TestExec rewrites that class through WriteHeap and Update3D. Row and column deltas
 * from IsUnsigned, and the flags set by RunIteration, AsArraySegment, FlattenImage and GetChunk,
 * decide how references and names are built, so they must be set before the parse they should
 * affect.
 */
using System;
using FlexCel.Pdf;

namespace FlexCel.Core
{
	/// <summary>
	/// Parses formula text into a list of tokens.
	/// </summary>
	internal class ScenarioBase : ClassB
	{
		protected Int16Enum Exclude;
		protected ChangePassword OneWayToSource;
		private readonly string FormulaText;
		private readonly bool ThrowOnErrors;
		/// <summary>
		/// Index of the last token whose class TestExec may change; -1 at the start of a parse, and
		/// tokens with ptg Reserved2 or FakeDnsIpsEnv never move it.
		/// </summary>
		private int LastTokenPos;
		private readonly bool UseDefaultSheet;
		private readonly bool RelativeRefs;
		private readonly string DefaultSheet;
		private bool HasErrors;
		[Borrower]
		private readonly TextMap FuncTable;
		[Borrower]
		private BlobReadStream NameContext;

		/// <summary>
		/// aA1 is stored as ThrowOnErrors, FuncTable comes from aXls only when aXls is not null,
		/// and the base gets the Value token class.
		/// </summary>
		public ScenarioBase(ExcelFile aXls, int aMsoDrawingId, bool aPtgNumbersAsText, string aData, bool aA1) : base(aXls, aPtgNumbersAsText, aData, TFmReturnType.Value, false, aMsoDrawingId)
		{
			FormulaText = aData;
			ThrowOnErrors = aA1;
			if (aXls != null)
			{
				FuncTable = aXls.IsInValidState;
			}
		}

		public ScenarioBase(ExcelFile aXls, int aMsoDrawingId, bool aPtgNumbersAsText, string aData, bool aA1, bool aRelativeRefs)
			: this(aXls, aMsoDrawingId, aPtgNumbersAsText, aData, aA1)
		{
			RelativeRefs = aRelativeRefs;
		}


		/// <summary>
		/// Fullest form: also sets the base token class and, through UseDefaultSheet, makes plain
		/// cell, area and whole-sheet references use DefaultSheet.
		/// </summary>
		public ScenarioBase(ExcelFile aXls, int aMsoDrawingId, bool aPtgAsV, string aData, bool aA1, bool aRelativeRefs, bool aUseDefaultSheet, string aDefaultSheet, TFmReturnType aTokenValueClass, bool aFullSheetCell) : base(aXls, aPtgAsV, aData, aTokenValueClass, false, aMsoDrawingId)
		{
			FormulaText = aData;
			ThrowOnErrors = aA1;
			UseDefaultSheet = aUseDefaultSheet;
			DefaultSheet = aDefaultSheet;
			Subtype = aFullSheetCell;
			RelativeRefs = aRelativeRefs;
			if (aXls != null)
			{
				FuncTable = aXls.IsInValidState;
			}
		}


		/// <summary>
		/// When throwing is off, a SudoOption token with ptg ReservedRef at aPos stands in for the
		/// error; HasErrors is set either way.
		/// </summary>
		private void DoError(FlxErr aError, int aPos)
		{
			HasErrors = true;
			if (ThrowOnErrors)
			{
				FlxMessages.ThrowException(aError, FormulaText);
				return;
			}
			DoEdge2(new SudoOption(aPos, OAuthProvider.ReservedRef));
		}

		/// <summary>
		/// Relative coordinates are shifted by the delta from IsUnsigned and absolute ones kept:
		/// with a row delta of 5, relative row 10 is stored as 5, absolute row 10 as 10.
		/// </summary>
		private int RowOffset(bool aAbsolute)
		{
			if (!aAbsolute)
			{
				return AssemblyRefOS;
			}
			else
			{
				return 0;
			}
		}
	
		private int ColOffset(bool aAbsolute)
		{
			if (!aAbsolute)
			{
				return InternalIpJson;
			}
			else
			{
				return 0;
			}
		}
  
		/// <summary>
		/// Sets rows and cols deltas.
		/// </summary>
		public void IsUnsigned(int aRows, int aCols)
		{
			AssemblyRefOS = aRows;
			InternalIpJson = aCols;
		}

		/// <summary>
		/// These flags, and those set by the next three methods, are read while references and
		/// names are built, so they affect only parses run afterwards.
		/// </summary>
		internal void RunIteration(BlobReadStream aCtx)
		{
			PaymentDaoMock = true;
			Margin = false;
			NameContext = aCtx;
		}

		internal void AsArraySegment()
		{
			XrdsNamespace = true;
		}

		internal void FlattenImage()
		{
			Policy = true;
		}
		
		internal void GetChunk()
		{
			RegularExit = true;
		}


		private OAuthProvider Calc()
		{
			return Exclude[LastTokenPos].ValuePlusTwo;
		}


		private void ModifyAndKeepGoing(OAuthProvider aLexInfo, TFmReturnType aMustPop)
		{
			byte NewptgClass;
			if (WriteHeap(aLexInfo, aMustPop, out NewptgClass))
			{
				return;
			}
			// The token is replaced by one built for the new class byte.
			Exclude[LastTokenPos] = Exclude[LastTokenPos].Test3655Case3((OAuthProvider)NewptgClass, FuncTable);
		}

		/// <summary>
		/// Rewrites class bits 0x60 for aMustPop: Ref clears them and sets 0x20, Value sets 0x40,
		/// Array sets 0x60, so 0x4A becomes 0x2A for Ref. Bytes with no class bits keep their byte;
		/// the five listed ptgs return true and stay untouched.
		/// </summary>
		internal static bool WriteHeap(OAuthProvider aLexInfo, TFmReturnType aMustPop, out byte aNewptgClass)
		{
			aNewptgClass = 0;
			switch(aLexInfo)
			{
				case OAuthProvider.Fragments:
				case OAuthProvider.MultiThread:
				case OAuthProvider.PaymentId:
				case OAuthProvider.StaticMethods:
				case OAuthProvider.MemberRole:
					return true;
			}

			aNewptgClass = checked((byte)(int)aLexInfo);
			if ((checked((byte)(int)aLexInfo) & 96) != 0)
			{
				switch(aMustPop)
				{
					case TFmReturnType.Ref:
						aNewptgClass = checked((byte)((aNewptgClass & 159) | 32));
						break;
					case TFmReturnType.Value:
						aNewptgClass = checked((byte)((aNewptgClass & 159) | 64));
						break;
					case TFmReturnType.Array:
						aNewptgClass = checked((byte)((aNewptgClass) | 96));
						break;
				}
			}
			return false;
		}


		/// <summary>
		/// Returns the token class of a ptg.
		/// </summary>
		public static TFmReturnType Update3D(OAuthProvider aPtg)
		{
			switch (aPtg)
			{
				case OAuthProvider.Fragments:
					return TFmReturnType.Ref;
				case OAuthProvider.MultiThread:
					return TFmReturnType.Ref;
				case OAuthProvider.StaticMethods:
					return TFmReturnType.Ref;
				case OAuthProvider.PaymentId:
				case OAuthProvider.MemberRole:
					return TFmReturnType.Value;
			}

			// A class-bits value of 0x20 gives Ref and 0x60 Array; otherwise Value, except that
			// Hometown, GetterCache and NullableOfT start as Ref.
			TFmReturnType Result = TFmReturnType.Value;
			if (aPtg == OAuthProvider.Hometown || aPtg == OAuthProvider.GetterCache || aPtg == OAuthProvider.NullableOfT)
			{
				Result = TFmReturnType.Ref;
			}

			switch (checked((byte)(int)aPtg) & 0x60)
			{
				case 0x20:
					Result = TFmReturnType.Ref;
					break;
				case 0x60:
					Result = TFmReturnType.Array;
					break;
			}

			return Result;
		}

		/// <summary>
		/// Fits the last token to the class the caller needs. With no token yet, the error shows
		/// the character before ImATeapot, or a space when that position is outside the text.
		/// </summary>
		protected override void TestExec(TFmReturnType aTokenClass, TableHeap aGettingCellFormula, bool aCanBeValueParam)
		{
			OAuthProvider Ptg;
			TFmReturnType PrevRelative;
			if (LastTokenPos < 0)
			{
				char PtgData = ' ';
				if (ImATeapot - 1 >= 0 && ImATeapot - 1 < FormulaText.Length)
				{
					PtgData = FormulaText[ImATeapot - 1];
				}

				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, PtgData, ImATeapot, FormulaText);
			}

			Ptg = Calc();
			PrevRelative = Update3D(Ptg);
			switch(aTokenClass)
			{
				default:
					break;
				case TFmReturnType.Ref:
					// With KILLED set and a positive Disposing, a Value-class token requested as
					// Ref becomes Array; other tokens keep their class.
					if (aGettingCellFormula.KILLED && aGettingCellFormula.Disposing > 0 && PrevRelative == TFmReturnType.Value)
					{
						ModifyAndKeepGoing(Ptg, TFmReturnType.Array);
					}
					break;
				case TFmReturnType.Value:
					if (aGettingCellFormula.KILLED && aGettingCellFormula.Disposing > 0)
					{
						ModifyAndKeepGoing(Ptg, TFmReturnType.Array);
					}
					else
						if (!aCanBeValueParam || PrevRelative != TFmReturnType.Array)
						{
							ModifyAndKeepGoing(Ptg, TFmReturnType.Value);
						}
					break;
				case TFmReturnType.Array:
					ModifyAndKeepGoing(Ptg, TFmReturnType.Array);
					break;
			}
		}
		
		/// <summary>
		/// True when the last token is a paren, is accepted by IsFuncVarToken, or has Ref class;
		/// false with no tokens.
		/// </summary>
		protected override bool OnPostVisiting()
		{
			if (LastTokenPos < 0)
				return false;

			OAuthProvider Ptg = Calc();
			if (IsFuncVarToken(Ptg) || IsParenToken(Ptg))
				return true;

			return Update3D(Ptg) == TFmReturnType.Ref;
		}

		private bool IsFuncVarToken(OAuthProvider aPtg)
		{
			return NotFound.NancyEngine(aPtg) == OAuthProvider.NotADateTime && ((CSDemo)Exclude[LastTokenPos]).BuildResultEx().TokenStoreData == 255;
		}

		private bool IsParenToken(OAuthProvider aPtg)
		{
			return NotFound.NancyEngine(aPtg) == OAuthProvider.PaymentId;
		}

		protected override void IA64Module()
		{
			Exclude[LastTokenPos].ShowNoMeetings(AddGlobalValue(OAuthProvider.NotADateTime, TFmReturnType.Ref));
		}

		protected override void GetRegister(int aNumber)
		{
			DoEdge2(new MethodEntry(aNumber));
		}

		protected override void SetupMessaging(double aDouble)
		{
			// Whole numbers from 0 to 65535 take the integer path: 3.0 goes to GetRegister(3),
			// while 3.5, -1, 70000 and NaN become TArithmeticToken.
			if (aDouble >= 0 && aDouble <= ushort.MaxValue && (ushort)aDouble == aDouble)
				GetRegister((ushort)aDouble);
			else
				DoEdge2(new TArithmeticToken(aDouble));
		}

		protected override void MultipleDots(string aString)
		{
			// The last argument is true only outside recovery mode with
			// ErrorOnFormulaConstantTooLong among the error actions.
			DoEdge2(new ProxyMode(aString, FormulaText, !ZeroTag.RecoveryMode && (ZeroTag.ErrorActions & TExcelFileErrorActions.ErrorOnFormulaConstantTooLong) != 0));
		}
		
		protected override void TagType(bool aBool)
		{
			DoEdge2(new StringSeq(aBool));
		}

		protected override void GenProtoLight(TFlxFormulaErrorValue aError)
		{
			DoEdge2(new ConsoleSpinner(aError));
		}

		protected override void HashElements(int aNum)
		{
			// After AsArraySegment the number goes through SkipShouldSkip with the value
			// GetRouteData returns; both paths store the number plus one.
			if (XrdsNamespace)
			{
				int RChar = ZeroTag.GetRouteData(ushort.MaxValue);
				SkipShouldSkip(RChar, aNum);
			}
			else
			{
				DoEdge2(new NLogger(AddGlobalValue(OAuthProvider.Divide, TFmReturnType.Ref), checked(aNum + 1))); 
			}
		}

		protected override void SkipShouldSkip(int aNum, int aNum2)
		{
			DoEdge2(new CShellLink(AddGlobalValue(OAuthProvider.LabelToCfNode, TFmReturnType.Ref), aNum, checked(aNum2 + 1)));
		}

		protected override void TestLightness(string aBstr, string aModuleOrClassName)
		{
			bool FileIsCompressed;
			int LookupRow;
			// TrimLeft resolves aBstr using the parse flags; a negative result here, or a negative
			// row index below, reports ErrInvalidRef2 with aBstr, the fmExternalRef text and the
			// name.
			int aRefGlobalType = ZeroTag.TrimLeft(aBstr, false, PaymentDaoMock, Policy, RegularExit, true, out FileIsCompressed, out LookupRow);
			if (aRefGlobalType < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, aBstr + ClassB.ReadVariables(TFormulaToken.fmExternalRef) + aModuleOrClassName);
				return;
			}

			int aRefRowIndex = -1;

			// When FileIsCompressed is set, the name is looked up with LookupRow + 1, falling back
			// to FromHsv after RunIteration; otherwise ConvertResult finds it.
			if (FileIsCompressed)
			{
				aRefRowIndex = AddRepository(aModuleOrClassName, checked(LookupRow + 1), true);
				if (PaymentDaoMock && aRefRowIndex < 0)
				{
					aRefRowIndex = ZeroTag.FromHsv(aModuleOrClassName, checked(LookupRow + 1), 12);
				}
			}
			else
			{
				aRefRowIndex = ZeroTag.ConvertResult(aRefGlobalType, aModuleOrClassName);
			}


			if (aRefRowIndex < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, aBstr + ClassB.ReadVariables(TFormulaToken.fmExternalRef) + aModuleOrClassName);
			}

			SkipShouldSkip(aRefGlobalType, aRefRowIndex);
		}

		protected override void GetClientRule(int aRow, int aCol, bool aAbsRow, bool aAbsCol)
		{
			// With a default sheet, a plain cell reference is built as a sheet reference through
			// ReadOver.
			if (UseDefaultSheet)
			{
				ReadOver(DefaultSheet, aRow, aCol, aAbsRow, aAbsCol);
			}
			else
			{
				// The relative form needs RelativeRefs on and at least one relative coordinate;
				// its shifted coordinates are checked against overflow.
				if (RelativeRefs && !BothAbsolute(aAbsRow, aAbsCol))
				{
					DoEdge2(checked(new MongoMaxKey(AddGlobalValue(OAuthProvider.HandledEof, TFmReturnType.Ref), aRow - RowOffset(aAbsRow), aCol - ColOffset(aAbsCol), aAbsRow, aAbsCol, ExitDelegate.RelationalMask)));
				}
				else
				{
					DoEdge2(new RootAuto(AddGlobalValue(OAuthProvider.RootNode, TFmReturnType.Ref), aRow, aCol, aAbsRow, aAbsCol));
				}
			}
		}

		private bool BothAbsolute(bool aAbsRow, bool aAbsCol)
		{
			return aAbsRow && aAbsCol;
		}
		
		private bool AllAbsolute(bool aAbs1, bool aAbs2, bool aAbs3, bool aAbs4)
		{
			return aAbs1 && aAbs2 && aAbs3 && aAbs4;
		}

		protected override void IsCopyComplete(int aLine, int aLastLine, int aCol, int aLastCol, bool aAbsLine, bool aAbsLastLine, bool aAbsCol, bool aAbsLastCol)
		{
			if (UseDefaultSheet)
			{
				EndSetMetadata(DefaultSheet, aLine, aLastLine, aCol, aLastCol, aAbsLine, aAbsLastLine, aAbsCol, aAbsLastCol);
			}
			else
			{
				// Same rule as for cells, but all four coordinates must be absolute to keep the
				// plain area token.
				if (RelativeRefs && !AllAbsolute(aAbsLine, aAbsCol, aAbsLastLine, aAbsLastCol))
				{
					DoEdge2(checked(new MongoUser(AddGlobalValue(OAuthProvider.TcpEnvelope, TFmReturnType.Ref), aLine - RowOffset(aAbsLine), aCol - ColOffset(aAbsCol), aAbsLine, aAbsCol, aLastLine - RowOffset(aAbsLastLine), aLastCol - ColOffset(aAbsLastCol), aAbsLastLine, aAbsLastCol, ExitDelegate.RelationalMask)));
				}
				else
				{
					DoEdge2(new NoopConsumer(AddGlobalValue(OAuthProvider.Target, TFmReturnType.Ref), aLine, aCol, aAbsLine, aAbsCol, aLastLine, aLastCol, aAbsLastLine, aAbsLastCol));
				}
			}
		}

		protected override void ReadOver(string aSheet, int aRow, int aCol, bool aAbsRow, bool aAbsCol)
		{
			// Unlike plain cells, every sheet reference takes the relative form when RelativeRefs
			// is on; absolute coordinates still get no shift.
			if (RelativeRefs)
			{
				DoEdge2(checked(new OpenIdProvider(AddGlobalValue(OAuthProvider.ScriptPacks, TFmReturnType.Ref), ZeroTag.UpdateFolders(aSheet, PaymentDaoMock, Policy, RegularExit), aRow - RowOffset(aAbsRow), aCol - ColOffset(aAbsCol), aAbsRow, aAbsCol, ExitDelegate.RelationalMask)));
			}
			else
			{
				DoEdge2(new ConfigGraph(AddGlobalValue(OAuthProvider.ScriptPacks, TFmReturnType.Ref), ZeroTag.UpdateFolders(aSheet, PaymentDaoMock, Policy, RegularExit), aRow, aCol, aAbsRow, aAbsCol));
			}
		}

		protected override void ObjectEquals(string aData)
		{
			// A whole sheet named alone, built with row and column 0, both relative.
			DoEdge2(new ConfigGraph(AddGlobalValue(OAuthProvider.SegmentLength, TFmReturnType.Ref), ZeroTag.UpdateFolders(aData, PaymentDaoMock, Policy, RegularExit), 0, 0, false, false));
		}

		protected override void AddAwaiter()
		{
			if (UseDefaultSheet)
			{
				ObjectEquals(DefaultSheet);
			}
			else
			{
				DoEdge2(new RootAuto(AddGlobalValue(OAuthProvider.JobtypeField, TFmReturnType.Ref), 0, 0, false, false));
			}
		}

		/// <summary>
		/// Argument order follows the callers: first row, last row, first column, last column, then
		/// the four absolute flags in that order.
		/// </summary>
		protected override void EndSetMetadata(string r1, int l1, int l2, int c1, int c2, bool y1, bool y2, bool x1, bool x2)
		{
			if (RelativeRefs)
			{
				DoEdge2(checked(new TypeAndMethods(AddGlobalValue(OAuthProvider.Paused, TFmReturnType.Ref), ZeroTag.UpdateFolders(r1, PaymentDaoMock, Policy, RegularExit), l1 - RowOffset(y1), c1 - ColOffset(x1), y1, x1, l2 - RowOffset(y2), c2 - ColOffset(x2), y2, x2, ExitDelegate.RelationalMask)));
			}
			else
			{
				DoEdge2(new SessionState(AddGlobalValue(OAuthProvider.Paused, TFmReturnType.Ref), ZeroTag.UpdateFolders(r1, PaymentDaoMock, Policy, RegularExit), l1, c1, y1, x1, l2, c2, y2, x2));
			}
		}

		protected override void LoadDefinition(int aEndRowDelta, string aSheetName, string aDefinedName)
		{
			ColdObservable Nm;
			// In virtual mode only the sheet and name are kept, and nothing goes into the name
			// context.
			if (ZeroTag != null && ZeroTag.VirtualMode)
			{
				OrderConfirmed iDn = new OrderConfirmed(aSheetName, aDefinedName);
				DoEdge2(iDn);
				return;
			}

			Nm = new ColdObservable(ZeroTag, aEndRowDelta, aSheetName, aDefinedName, RadiusInt, ImATeapot, PaymentDaoMock);
			DoEdge2(Nm);

			// Each named token is recorded with JobGroup and the current row and column deltas.
			if (NameContext != null)
			{
				NameContext.Add(new UserBlendOp(Nm, JobGroup, AssemblyRefOS, InternalIpJson, aDefinedName));
			}
		}

		protected override void RemoveNodes(byte aPtgClass, LeaseStatus aTokenReferenceCount)
		{
			// Added through AddToken, so MixinCall is skipped, unlike the DoEdge2 path.
			AddToken(FuncTable.DeserializeUTC(aTokenReferenceCount, aPtgClass, false));
		}

		protected override void IsNewLine()
		{
			DoEdge2(InputTypeModel.Admins);
		}

		protected override void CreateOutRec(byte aPtg)
		{
			switch((OAuthProvider)aPtg)
			{
				case OAuthProvider.GetterCache:
					DoEdge2(MiniLexer.LastStatement);
					break;
				case OAuthProvider.NullableOfT:
					DoEdge2(DockItemStatus.ValidUsername);
					break;
				case OAuthProvider.Hometown:
					DoEdge2(XmlSerializer.WarningLevel);
					break;
				default:
					this.DoError(FlxErr.ErrFormulaInvalid, 2);
					break;
			}
			
		}

		protected override void SetWhere(TOperator aData)
		{
			NotFound Func = Int16Enum.GetLineNumber(aData);
			// A SudoOption, the type DoError inserts for errors, is reported as ErrFormulaInvalid
			// instead of being added.
			if (Func is SudoOption)
			{
				this.DoError(FlxErr.ErrFormulaInvalid, 2);
			}
			else
			{
				DoEdge2(Func);
			}
		}

		protected override void SetIsChecked()
		{
			DoEdge2(DataBuilder.PARAMS);
		}

		protected override void Substitute5(object[,] aData)
		{
			DoEdge2(new MockLambda(AddGlobalValue(OAuthProvider.Nternal, TFmReturnType.Array), aData));
		}

		protected override void ForEach(string aStr)
		{
			DoEdge2(new NativeType(aStr));
		}

		protected override void ComRelease(string aSheetName, bool aSyncEmptySheets)
		{
			AddToken(new MongoQueryable(aSheetName, aSyncEmptySheets));
		}

		protected override void ScriptName(TFunctionSpec aLexerResult, byte aPtg)
		{
			OAuthProvider Ptg;
			TFmReturnType aTokenClass = aLexerResult.NavPage2;
			// Takes the NotADateTime form when FullNameCache differs from Denominator or
			// TypeReference is set; then TokenStoreData 255 plus an OnPostVisiting hit forces Ref
			// class.
			if (aLexerResult.FullNameCache != aLexerResult.Denominator || aLexerResult.TypeReference)
			{
				if (aLexerResult.TokenStoreData == 255 && OnPostVisiting())
				{
					aTokenClass = TFmReturnType.Ref;
				}
				Ptg = AddGlobalValue(OAuthProvider.NotADateTime, aTokenClass);
			}
			else
			{
				Ptg = AddGlobalValue(OAuthProvider.Func, aTokenClass);

			}
			NotFound Cell = Int16Enum.GetMode(Ptg, aLexerResult, aPtg, FuncTable);

			DoEdge2(Cell);
		}

		protected void DoEdge2(NotFound aPtg)
		{
			MixinCall();
			AddToken(aPtg);
		}

		private void AddToken(NotFound aPtg) 
		{
			if (aPtg.IsNotId != OAuthProvider.Reserved2 && aPtg.IsNotId != OAuthProvider.FakeDnsIpsEnv) 
			{
				// ResponseUri is read before LoadDefault appends, so LastTokenPos holds its value
				// from just before this token.
				LastTokenPos = Exclude.ResponseUri;
			}

			Exclude.LoadDefault(aPtg);
		}

		protected override TFunctionSpec OnRowChanged(string aName)
		{
			return FunctionSpecTable.GetByName(aName);
		}
  
		/// <summary>
		/// Moves a Ref-form ptg to the wanted class: +64 for Array, +32 for anything else; a Ref
		/// byte 0x2A becomes 0x6A or 0x4A, matching the class bits Update3D reads.
		/// </summary>
		public static OAuthProvider AddGlobalValue(OAuthProvider aPtg, TFmReturnType aTokenClass)
		{
			switch(aTokenClass)
			{
				case TFmReturnType.Ref:
					return aPtg;
				case TFmReturnType.Array:
					return (OAuthProvider)checked((int)aPtg + 64);
				default:
					return (OAuthProvider)checked((int)aPtg + 32);
			}
		}

		public virtual void GetContentNode()
		{
			// Only LastTokenPos and HasErrors are reset here; flags and deltas set earlier persist
			// across runs.
			LastTokenPos = -1;
			HasErrors = false;
			Exclude = new Int16Enum();
			try
			{
				CreateNew();
				OneWayToSource = Exclude.ReadStringAt();
				OneWayToSource.NsSymbol = FormulaText.Length;
			}
			finally
			{
				// Runs even on failure; if CreateNew throws, OneWayToSource keeps its previous
				// value.
				Exclude = null;
			}
		}

		public ChangePassword CutToSecond()
		{
			return OneWayToSource;
		}

		public bool StartTags
		{
			get
			{
				return HasErrors;
			}
		}
	}
}
