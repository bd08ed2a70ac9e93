/*
 * Computes conditional aggregates over worksheet ranges. A cell counts only when a criterion test
 * (`UnloadClass`) accepts it, and its numeric value is then folded into a `CryptoKeyRow`
 * accumulator. `ValueConverter` handles one range with one criterion and an optional value range.
 * It walks only the stored cells of each row, and then reports to `TestRgbPercent` how many cells
 * it visited out of the whole area. `LongOps` handles any number of range/criterion pairs,
 * stepping through offsets of the range that gives the sizes. Each concrete subclass supplies
 * `DisableLogging` to accumulate, `TestRgbPercent` or `VaryBy` to account for unvisited cells, and
 * `TestArbiters` to turn the accumulator into the returned value.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Keeps a running maximum in `BaseSetup` and always evaluates with the fixed
	/// `FileMetadata.VarType` handler in place of the one passed in.
	/// </summary>
	internal sealed class PortableServer: SessionTypes
	{
        internal PortableServer(int FavoriteSiteId, OAuthProvider RequestToken, TrampolineSym DbTransaction)
            :base(FavoriteSiteId, RequestToken, DbTransaction, 0 , false, false){}

		/// <summary>
		/// Replaces `RememberMe` when `PersistCommit` is set or the new value is larger, so
		/// repeated calls leave the largest value seen. For example, starting at 3 with inputs 5
		/// then 4 leaves 5.
		/// </summary>
		internal override void BaseSetup(double XamlSource, ref double RememberMe, bool PersistCommit, MisfireHandler ValueUser)
		{
			if (PersistCommit || XamlSource > RememberMe) RememberMe = XamlSource;
		}

		/// <summary>
		/// Ignores `AliasToken` and substitutes `FileMetadata.VarType`, so callers cannot choose
		/// the handler.
		/// </summary>
		internal override object TryGetType(ChangePassword GenericType, DoubleOps CurrentVal, MisfireHandler AliasToken, TEvalState PreviousLevel, CodeTimer KbQuestion)
		{
			return base.TryGetType(GenericType, CurrentVal, (MisfireHandler)FileMetadata.VarType, PreviousLevel, KbQuestion);
		}
	}

	/// <summary>
	/// Has the same running-maximum logic as `PortableServer`, but passes true as the fifth base
	/// argument and forces the `FileMetadata.IsLocal` handler.
	/// </summary>
	internal sealed class NancyCookie: SessionTypes
	{
        internal NancyCookie(int TestDatabase, OAuthProvider HighestSeqNo, TrampolineSym SendEmails)
            :base(TestDatabase, HighestSeqNo, SendEmails, 0 , true, false){}

		internal override void BaseSetup(double CanUndo, ref double Editing, bool Boolean1, MisfireHandler FileSearch)
		{
			if (Boolean1 || CanUndo > Editing) Editing = CanUndo;
		}

		internal override object TryGetType(ChangePassword Address1, DoubleOps AstNodes, MisfireHandler Italic, TEvalState LoginLabel, CodeTimer Modify)
		{
			return base.TryGetType(Address1, AstNodes, (MisfireHandler)FileMetadata.IsLocal, LoginLabel, Modify);
		}
	}

	/// <summary>
	/// Evaluates one range against one criterion, optionally reading values from a separate range
	/// given as a third argument. It switches to element-by-element evaluation when the range or
	/// the criterion is an array. Subclasses decide how matching values accumulate and how the
	/// final result is formed.
	/// </summary>
	internal abstract class ValueConverter: SimpleBehavior
	{
        internal ValueConverter(int NameToken, OAuthProvider SuperProp, TrampolineSym KeyString): base(NameToken, SuperProp, KeyString) {}

        /// <summary>
        /// Sets `Wrapped` to true for the whole evaluation and restores the caller's value in the
        /// finally block, even when an early return or an exception leaves the method.
        /// </summary>
        internal override object TryGetType(ChangePassword NameList, DoubleOps LastContact, MisfireHandler IsDestructor, TEvalState IsUserDefined, CodeTimer ReadTimeout)
        {
			ParserService rngChoose2 = null;
			object[,] rngConstr = null;
			var v = IsUserDefined.Wrapped;
			IsUserDefined.Wrapped = true;
			try
			{
            // The optional value range is read only when more than two arguments were given. Any
            // result other than the 255 marker is returned as the formula's error.
            if (OldParameter > 2)
			{
				TFlxFormulaErrorValue errRngConstr = GetDTToken(NameList, LastContact, IsUserDefined, ref ReadTimeout, ref rngChoose2, out rngConstr);
				if (errRngConstr != ((TFlxFormulaErrorValue)255)) return errRngConstr;
			}
			
			// Remembers the `GetCredentials` count so that it can be restored through
			// `WriteLabelList` if the criterion evaluates to an error.
			int previousVolatileCount = NameList.GetCredentials();

			object val = NameList.Reshow(LastContact, IsUserDefined, ReadTimeout);
			// An error criterion does not end evaluation when `TestMapGuid` is true; in that case
			// the error value itself is used as the criterion.
			if (val is TFlxFormulaErrorValue)
			{
				NameList.WriteLabelList(previousVolatileCount);
				if (!NameList.TestMapGuid())
					return TFlxFormulaErrorValue.ErrNA;
			}

			ParserService rngChoose1 = null;

			object[,] rngChoose1Vals;

			// Obtains the main range either as a reference (`rngChoose1`) or as an array of values
			// (`rngChoose1Vals`).
			TFlxFormulaErrorValue errChoose1 = NotFound.InMonth(NameList, LastContact, IsUserDefined, ReadTimeout, out rngChoose1, out rngChoose1Vals, LastContact.Division);
			if (errChoose1 != ((TFlxFormulaErrorValue)255)) return errChoose1;

			// The result size is the smaller of each dimension across whichever of the two arrays
			// exist. For example, a 3x2 main array with a 2x4 value array yields a 2x2 result.
			if (rngChoose1Vals != null || rngConstr != null) //array mode.
			{
				int r1 = 0;
				int c1 = 0;
				if (rngChoose1Vals != null)
				{
					r1 = rngChoose1Vals.GetLength(0);
					c1 = rngChoose1Vals.GetLength(1);
				}
					
				if (rngConstr != null)
				{
					if (rngChoose1Vals == null || rngConstr.GetLength(0) < r1) r1 = rngConstr.GetLength(0);
					if (rngChoose1Vals == null || rngConstr.GetLength(1) < c1) c1 = rngConstr.GetLength(1);
				}
				object[,] ret = new object[r1,c1];
				object[,] vals = val as object[,];

				for(int i = 0; i < r1; i++)
				for(int j = 0; j < c1; j++)
				{
                        bool union;
					// `AddImpl` picks the range for cell (i, j). When it reports `union`, that
					// result cell is left as `AddImpl` wrote it, and the evaluation is skipped.
					ParserService rngChoose1i = AddImpl(rngChoose1Vals, rngChoose1, ret, i, j, out union);
					if (union) continue;
					ParserService rngConstri = AddImpl(rngConstr, rngChoose2, ret, i, j, out union);
					if (union) continue;
		
					object valij = val;
					if (vals != null)
					{
						// A 1x1 criterion array is broadcast to every result cell.
						if (vals.GetLength(0) == 1 && vals.GetLength(1) == 1)
						{
							valij = vals[0,0];
						}
						else
						{
							int i1 = i;
							int j1 = j;
							// A single-column criterion used against a single-row result, or the
							// reverse, is read transposed. Without this swap, a 1x3 result with a
							// 3x1 criterion would read indexes outside the criterion for every
							// cell after the first.
							if ((r1 == 1 && vals.GetLength(1) == 1)||(c1 == 1 && vals.GetLength(0) == 1))
							{
								i1 = j;
								j1 = i;
							}

							// Result cells lying outside the criterion array are evaluated with
							// the criterion false.
							if (i1 < vals.GetLength(0) && j1 < vals.GetLength(1))
							{
								valij = vals[i1,j1];
							}
							else
							{
								valij = false;
							}
						}
					}
					// Each result cell is evaluated independently, with its own per-cell range and
					// criterion element.
					ret[i,j] = TestReIndex(LastContact, IsUserDefined, ReadTimeout, rngConstri, ref valij, rngChoose1i);
				}
				return NotFound.CreateFolder(ret);
			}

			return TestReIndex(LastContact, IsUserDefined, ReadTimeout, rngChoose2, ref val, rngChoose1);
			}
			finally
			{
				IsUserDefined.Wrapped = v;
			}
        }

        /// <summary>
        /// Validates the ranges and calls `SetCulture` once, or once per element when the criterion
        /// is itself an array. When there is no value range, the main range `Flushes` also supplies
        /// the values.
        /// </summary>
        private object TestReIndex(DoubleOps SpecificName, TEvalState ResizeWithGrip, CodeTimer HasConstant, ParserService SchedulerType, ref object JoinVariable, ParserService Flushes)
        {
			// Both ranges must be one single area; a multi-area or flagged range gives `ErrValue`.
			if (Flushes.InnerRun() || Flushes.OldNode != 1) return TFlxFormulaErrorValue.ErrValue;
			ParserService rngChoose2 = SchedulerType == null ? Flushes : SchedulerType;
			if (rngChoose2.InnerRun() || rngChoose2.OldNode != 1) return TFlxFormulaErrorValue.ErrValue;
			object[,] v, v2;
			// When `ReadFromQueue` splits the criterion into arrays, each element of `v2` is
			// evaluated on its own and the results fill `v` in the same positions.
			if (NotFound.ReadFromQueue(JoinVariable, out v, out v2))
			{
				for(int i = 0; i < v.GetLength(0); i++)
					for(int j = 0; j < v.GetLength(1); j++)
					{
						JoinVariable = NotFound.BeforeSelf(v2[i, j], SpecificName.TableName);
						v[i, j] = SetCulture(Flushes[0][0].UseProperties, Flushes[0][0].Current, Flushes[0][0].Connection, Flushes[0][0].Forwarders, Flushes[0][1].Connection, Flushes[0][1].Forwarders,
							rngChoose2[0][0].UseProperties, rngChoose2[0][0].Current, rngChoose2[0][0].Connection, rngChoose2[0][0].Forwarders, JoinVariable, ResizeWithGrip, HasConstant);
					}
				return NotFound.CreateFolder(v);
			}

			JoinVariable = NotFound.BeforeSelf(JoinVariable, SpecificName.TableName);
			return SetCulture(Flushes[0][0].UseProperties, Flushes[0][0].Current, Flushes[0][0].Connection, Flushes[0][0].Forwarders, Flushes[0][1].Connection, Flushes[0][1].Forwarders,
				rngChoose2[0][0].UseProperties, rngChoose2[0][0].Current, rngChoose2[0][0].Connection, rngChoose2[0][0].Forwarders, JoinVariable, ResizeWithGrip, HasConstant);
        }
		
		/// <summary>
		/// Runs one full pass over the first range, given as file, sheet, first row, first column,
		/// last row and last column, with the value range given by its top-left corner. Calls
		/// `SetOnInsert`, then `TestRgbPercent`, then `TestArbiters`, in that order.
		/// </summary>
		internal object SetCulture(ExcelFile NoOptimization, int RelatedSymbols, int EmitEnabled, int IsConstructor, int IsAccepted, int Namespaces, ExcelFile Catalog, int StartOffset, int TypeInstance, int Suspended, object MemberFinder, TEvalState Libexec, 
			CodeTimer UniqueKey)
		{
			int tmp = 0;
			// The bounds are passed by reference so `NotFound.TheActionName` can adjust them
			// before any counting; `tmp` receives the two values that are not needed.
			NotFound.TheActionName(ref tmp, ref tmp, ref EmitEnabled, ref IsConstructor, ref IsAccepted, ref Namespaces);

			CryptoKeyRow result = new CryptoKeyRow(0, 0);
			CommandB isNullOp = CommandB.IsNullOrBlank(MemberFinder, -1, true);
            // Values must be read from the second range whenever it starts anywhere other than the
            // first range's top-left cell or lies in another file.
            bool needsCBound = NoOptimization != Catalog || RelatedSymbols != StartOffset || EmitEnabled != TypeInstance || IsConstructor != Suspended;

			long countDone = 0;
			int tableRowCount = NoOptimization.GetRowCount(RelatedSymbols);
            SetOnInsert(NoOptimization, RelatedSymbols, EmitEnabled, IsConstructor, IsAccepted, Namespaces, Catalog, StartOffset, TypeInstance, Suspended, Libexec, UniqueKey, ref result, needsCBound, ref countDone, tableRowCount, isNullOp);

			// Total cells is rows times columns, computed as a checked long. For example, rows
			// 2..4 and columns 1..3 give 3*3 = 9; if 5 cells were visited, the subclass learns
			// that 4 were not.
			TestRgbPercent(countDone, checked(((long)IsAccepted - EmitEnabled + 1)*(Namespaces - IsConstructor + 1)), ref result, isNullOp);
			return TestArbiters(result);
		}

		protected abstract void TestRgbPercent(long CanRead, long CartIdPrompt, ref CryptoKeyRow ZipCodePrompt, CommandB Sensitive);
        /// <summary>
        /// Walks the stored cells of the first range row by row and feeds each accepted cell's
        /// number to `DisableLogging`. When the value range is offset, the stored cells of that
        /// range are walked too, so that blank cells matching the criterion still contribute.
        /// `CanonicalID` counts every cell visited.
        /// </summary>
        protected void SetOnInsert(ExcelFile DailyToken, int LoadedSchemas, int Combiner, int Escaped, int Navigate, int PositionMode, ExcelFile OnCommitted, int Localities, int FirstRecord, int IsCharSetAuto, TEvalState DetailKey, CodeTimer SecondOne, 
			ref CryptoKeyRow ValidationData, bool Definition, ref long CanonicalID, int Privacy, CommandB HasPath)
        {
			// A second walk over the value range is needed only when it is offset and the
			// criterion accepts a blank (null) value.
			bool needsIfSearch = Definition && HasPath.UnloadClass(null);

			for (int j = Combiner; j <= Navigate; j++)
			{
				// Rows past the first file's row count hold no cells, so the row loop ends there.
				if (j > Privacy) break;

				//Iterate first rng in SumIfs.
				for (int i = DailyToken.ColToIndex(LoadedSchemas, j, PositionMode); i > 0; i--)
				{
                    int colIndex1Value = DailyToken.ColFromIndex(LoadedSchemas, j, i);
					// The loop runs from the stored cell at or before the last column back toward
					// the first column. Entries past the last column or equal to 0 are skipped,
					// and the first column below the start column ends the row.
					if (colIndex1Value <= PositionMode && colIndex1Value != 0)
					{
						if (colIndex1Value < Escaped) break;

						CanonicalID++;

                        object item;
                        item = NotFound.BeforeSelf(DailyToken.Adjust(LoadedSchemas, j, colIndex1Value, i, DetailKey, SecondOne), DailyToken.OptionsDates1904);
						// Every read checks `LoadFileSymbol` and returns immediately, leaving
						// partial totals in `ValidationData`.
						if (DetailKey.LoadFileSymbol) return;

						if (HasPath.UnloadClass(item))
						{
                            double valueNumber;
                            TCellType valueType;
                            TFlxFormulaErrorValue valueErr;

							// With an offset value range, the number comes from the matching cell
							// there. For example, first range starting at row 2, column 2 and
							// value range starting at row 5, column 5 map cell (3, 3) to (6, 6).
							// Otherwise the matched item itself is converted.
							if (Definition)
							{
                                valueNumber = OnCommitted.UpdateQuery(Localities, FirstRecord + j - Combiner, IsCharSetAuto + colIndex1Value - Escaped, -1, DetailKey, SecondOne, out valueType, out valueErr);
							}
							else
							{
                                valueNumber = TExcelTypes.ToggleOption(item, out valueType, out valueErr);
							}
							if (DetailKey.LoadFileSymbol) return;

							DisableLogging(valueNumber, valueType == TCellType.Number, ref ValidationData);
						}
					}
				}

				if (needsIfSearch)
				{
					// This is the last column of the value range, computed as its start column
					// plus the width of the first range.
					int criteriaRng2Col = IsCharSetAuto + PositionMode - Escaped;
					
					for (int i = OnCommitted.ColToIndex(Localities, FirstRecord+j - Combiner, criteriaRng2Col); i > 0; i--)
					{
                        int colIndex2Value = OnCommitted.ColFromIndex(Localities, FirstRecord + j - Combiner, i);
						if (colIndex2Value <= criteriaRng2Col && colIndex2Value != 0)
						{
							if (colIndex2Value < IsCharSetAuto) break;
							//If we already iterated that cell in range 1, dont do it twice (It might be SumIf2 or have the same value).
							int index2inRange1Pos = DailyToken.ColToIndex(LoadedSchemas, j, Escaped + colIndex2Value - IsCharSetAuto) ;
							// A value cell is handled here only when its counterpart in the first
							// range is not stored. That counterpart is blank, and the earlier
							// `needsIfSearch` check already established that blanks match.
							if (DailyToken.ColFromIndex(LoadedSchemas, j, index2inRange1Pos) != Escaped + colIndex2Value - IsCharSetAuto)
							{
								CanonicalID++;
                                TCellType valueType;
                                TFlxFormulaErrorValue valueErr;
								double valueNumber;
                                valueNumber = OnCommitted.UpdateQuery(Localities, FirstRecord+j - Combiner, colIndex2Value, i, DetailKey, SecondOne, out valueType, out valueErr);
								if (DetailKey.LoadFileSymbol) return;

								DisableLogging(valueNumber, valueType == TCellType.Number, ref ValidationData);
							}
						}
					}
				}
			}
		}

	}
	
	/// <summary>
	/// Holds either a pair of cell references (start and end) or an error. The 255 marker in
	/// `CntUsage` means no error.
	/// </summary>
	internal struct MyRequestModel
	{
		public TCellRef[] DataStrategy;
		public TFlxFormulaErrorValue CntUsage;
		
        public MyRequestModel(TCellRef[] ValueString)
		{
			DataStrategy = ValueString;
			CntUsage = ((TFlxFormulaErrorValue)255); 
		}

        public MyRequestModel(TFlxFormulaErrorValue MarkerType)
		{
			DataStrategy = null;
			CntUsage = MarkerType;
		}
		
		/// <summary>
		/// True when the model holds an error rather than references.
		/// </summary>
		public bool DaysFormat
		{
			get 
			{
				return !(CntUsage == ((TFlxFormulaErrorValue)255));
			}
		}
	}

	/// <summary>
	/// Evaluates an optional leading range (`NonceStore` of them) followed by pairs of range and
	/// criterion. An offset is aggregated only when every pair's range cell at that offset passes
	/// its criterion.
	/// </summary>
	internal abstract class LongOps: SimpleBehavior
	{
		/// <summary>
		/// The number of leading arguments before the range/criterion pairs. `Events` passes 1.
		/// </summary>
		private readonly int NonceStore;

		protected abstract void VaryBy(long AllAfter, long IsReadOnly, ref CryptoKeyRow IsCData, int InitialType, int DataTypeId, Parsers Selected);

        internal LongOps(int Summary, OAuthProvider TypeIsArray, TrampolineSym BarValue2, int Initializers): base(Summary, TypeIsArray, BarValue2) {NonceStore = Initializers;}
        
		/// <summary>
		/// Reads every pair, checks that every range has the same shape, picks the start range, and
		/// then produces a single value or an array through `CreateRequests`. `Wrapped` is forced
		/// true and restored afterwards.
		/// </summary>
		internal override object TryGetType(ChangePassword IntegralSets, DoubleOps CounterType, MisfireHandler CurrentMember, TEvalState EmailValidator, CodeTimer OnceProp)
        {
			var v = EmailValidator.Wrapped;
			EmailValidator.Wrapped = true;
			try
			{
            // Arguments left after the leading ones must be even. With 5 arguments and
            // `NonceStore` 1, there are 4 left, giving 2 pairs; 4 arguments would give `ErrNA`.
            if ((checked(OldParameter - NonceStore)) % 2 != 0) return TFlxFormulaErrorValue.ErrNA;
			Parsers arrays = new Parsers(checked(OldParameter - NonceStore)/2);
			if (arrays.PreviousLine < 1) return TFlxFormulaErrorValue.ErrNA;
            
			// `maxR`/`maxC` start from the `CounterType` limits and shrink to the smallest
			// array-of-references size. `minR`/`minC` grow to the largest criterion array size.
			int maxR = CounterType.ShowArticles;
			int maxC = CounterType.ModeKindImpl;
			int minR = 1;
			int minC = 1;
			bool generateArr = false;
            
			for (int i = 0; i < arrays.PreviousLine; i++)
			{
                bool arrayErr;
                CommandB[,] arr = WriteName(IntegralSets, CounterType, EmailValidator, OnceProp, out arrayErr);
				if (arrayErr) return TFlxFormulaErrorValue.ErrNA;
				arrays.TriggerResumed(i, arr);

				if (arrays[i].VerticalOffset.GetLength(0) > minR) minR = arrays[i].VerticalOffset.GetLength(0);
				if (arrays[i].VerticalOffset.GetLength(1) > minC) minC = arrays[i].VerticalOffset.GetLength(1);

				ParserService rng1;
				object[,] arrVals;
				TFlxFormulaErrorValue errInit = NotFound.InMonth(IntegralSets, CounterType, EmailValidator, OnceProp, out rng1, out arrVals, true);
				if (errInit != ((TFlxFormulaErrorValue)255)) return errInit;
				// A plain reference must be a single area with the same row and column span as the
				// first pair's range; otherwise the returned error is used.
				if (rng1 != null)
				{
					if (rng1.InnerRun() || rng1.OldNode != 1) return TFlxFormulaErrorValue.ErrValue;
					arrays.TestTryParse(i, new ActionEndpoint(rng1[0]));
                    TFlxFormulaErrorValue errRng = MaskGamma(arrays[i].AttributeName.AssertInBounds(0,0), arrays[0].AttributeName.AssertInBounds(0, 0));
					if (errRng != ((TFlxFormulaErrorValue)255)) return errRng;
				}
				else
				{
					// An array of references is converted cell by cell, and any cell whose span
					// differs from `arrays.Reason` is replaced by the error that `MaskGamma`
					// returns.
					arrays.TestTryParse(i, ConsWorks(ref generateArr, ref maxR, ref maxC, arrVals, arrays));
					BoxArgs(arrays[i].AttributeName, arrays.Reason);
				}
			}

			ActionEndpoint startRng;
			// With a leading argument, that range supplies the values and must match the first
			// pair's span. Without one, the first pair's range is used.
			if (NonceStore > 0)
			{
				ParserService rng0 = null;
				object[,] arrRng0Vals;

				TFlxFormulaErrorValue errRng0 = GetDTToken(IntegralSets, CounterType, EmailValidator, ref OnceProp, ref rng0, out arrRng0Vals);
				if (errRng0 != ((TFlxFormulaErrorValue)255)) return errRng0;
				if (rng0 != null)
				{
					if (rng0.InnerRun() || rng0.OldNode != 1) return TFlxFormulaErrorValue.ErrValue;
					startRng = new ActionEndpoint(rng0[0]);
					TFlxFormulaErrorValue errRng = MaskGamma(startRng.AssertInBounds(0,0), arrays[0].AttributeName.AssertInBounds(0, 0));
					if (errRng != ((TFlxFormulaErrorValue)255)) return errRng;
				}
				else
				{
					startRng = ConsWorks(ref generateArr, ref maxR, ref maxC, arrRng0Vals, arrays);
					BoxArgs(startRng, arrays.Reason);
				}
			}
			else startRng = arrays[0].AttributeName;

			// When no argument was an array of references, the output size comes from the
			// criterion arrays, so a 1x1 criterion produces a single value.
			if (!generateArr)
			{
				maxR = minR;
				maxC = minC;
			}

			return CreateRequests(CounterType, EmailValidator, OnceProp, startRng, arrays, maxR, maxC);
			}
			finally
			{
				EmailValidator.Wrapped = v;
			}
        }

        /// <summary>
        /// Turns an array of values into per-cell request models. It sets `MailSourceType` and
        /// shrinks the caller's row/column limits for any dimension larger than one.
        /// </summary>
        private static ActionEndpoint ConsWorks(ref bool MailSourceType, ref int DayEntryHTML, ref int FoldersPath, object[,] ParsedOperator, Parsers HasGetHashCode)
        {
			if (ParsedOperator.GetLength(0) > 1) 
			{
				MailSourceType = true;
				if (ParsedOperator.GetLength(0) < DayEntryHTML) DayEntryHTML = ParsedOperator.GetLength(0);
			}

			if (ParsedOperator.GetLength(1) > 1) 
			{
				MailSourceType = true;
				if (ParsedOperator.GetLength(1) < FoldersPath) FoldersPath = ParsedOperator.GetLength(1);
			}

			ActionEndpoint ret = new ActionEndpoint(ParsedOperator.GetLength(0), ParsedOperator.GetLength(1));

			for (int i = 0; i < ParsedOperator.GetLength(0); i++)
				for (int j = 0; j < ParsedOperator.GetLength(1); j++)
				{
					// Error elements are kept as errors, and a single reference becomes a
					// start/end pair pointing at the same cell.
					if (ParsedOperator[i,j] is TFlxFormulaErrorValue) ret.HttpsRequest(i, j, new MyRequestModel((TFlxFormulaErrorValue)ParsedOperator[i,j]));
					else
					{
						TCellRef[] rng = ParsedOperator[i,j] as TCellRef[];

						// Any element that is neither a reference array nor a single reference,
						// such as a number, boolean or string, becomes `ErrNA`.
						if (rng == null) 
						{
							rng = new TCellRef[2];
							rng[0] = ParsedOperator[i,j] as TCellRef;
							rng[1] = rng[0];

							//Numbers, booleans and strings.
							if (rng[0] == null) 
							{
								ret.HttpsRequest(i, j, new MyRequestModel(TFlxFormulaErrorValue.ErrNA));
								continue;
							}
						}
						
						ret.HttpsRequest(i, j, new MyRequestModel(rng));
					}
				}
			return ret;
        }

        /// <summary>
        /// Overwrites each cell of `AverageRating` with an error wherever its span differs from
        /// `DateOfBirth` or either holds an error.
        /// </summary>
        private static void BoxArgs(ActionEndpoint AverageRating, MyRequestModel DateOfBirth)
        {
			for (int i = 0; i < AverageRating.GetVars(0); i++)
				for (int j = 0; j < AverageRating.GetVars(1); j++)
				{
					TFlxFormulaErrorValue err = MaskGamma(AverageRating.AssertInBounds(i, j), DateOfBirth);
					if (err != ((TFlxFormulaErrorValue)255)) AverageRating.HttpsRequest(i, j, new MyRequestModel(err));
				}
        }

        /// <summary>
        /// Builds a Decorator x Version2 result when either size exceeds one. A cell is `ErrNA`
        /// when `Reason` has no references, is the start cell's own value when `AddProfileArgs`
        /// holds, and is otherwise aggregated by `SendPut`.
        /// </summary>
        private object CreateRequests(DoubleOps BytesReceived, TEvalState ArchiveEvery, CodeTimer InlineResults, ActionEndpoint Tenant, Parsers BearerToken, int Decorator, int Version2)
        {
			if (Decorator > 1 || Version2 > 1)
			{
				object[,] arr = new object[Decorator, Version2];
				for (int i = 0; i < arr.GetLength(0); i++)
					for (int j = 0; j < arr.GetLength(1); j++)
					{
						if (BearerToken.Reason.DataStrategy == null)
						{
							arr[i, j] = TFlxFormulaErrorValue.ErrNA;
						}
						else if (Tenant.AddProfileArgs(i, j))
						{
							arr[i, j] = Tenant.AssertInBounds(i, j).CntUsage;
						}
						else
						{
							arr[i, j] = SendPut(Tenant, BearerToken, i, j, ArchiveEvery, InlineResults, BytesReceived.TableName);
						}
					}
				return NotFound.CreateFolder(arr);
			}
			
			// In single-value mode, a missing reference pair or an error in the start cell gives
			// `ErrValue`.
			if (BearerToken.Reason.DataStrategy == null || Tenant.AssertInBounds(0, 0).DaysFormat) return TFlxFormulaErrorValue.ErrValue;
			return SendPut(Tenant, BearerToken, 0, 0, ArchiveEvery, InlineResults, BytesReceived.TableName);
        }

        /// <summary>
        /// Returns the first error held by either model. Otherwise it compares the absolute row
        /// span and column span, so ranges written in reverse order still compare equal.
        /// </summary>
        private static TFlxFormulaErrorValue MaskGamma(MyRequestModel ListBox, MyRequestModel UniqueID)
        {
			if (ListBox.DaysFormat) return ListBox.CntUsage;
			if (UniqueID.DaysFormat) return UniqueID.CntUsage;

			if (checked(System.Math.Abs(ListBox.DataStrategy[1].Connection - ListBox.DataStrategy[0].Connection) != 
				System.Math.Abs(UniqueID.DataStrategy[1].Connection - UniqueID.DataStrategy[0].Connection))) return TFlxFormulaErrorValue.ErrValue;

			if (checked(System.Math.Abs(ListBox.DataStrategy[1].Forwarders - ListBox.DataStrategy[0].Forwarders) != 
				System.Math.Abs(UniqueID.DataStrategy[1].Forwarders - UniqueID.DataStrategy[0].Forwarders))) return TFlxFormulaErrorValue.ErrValue;

			return ((TFlxFormulaErrorValue)255);
        }

        /// <summary>
        /// Aggregates one output cell. The area size is taken from `Reason`'s references, and the
        /// visited count and the total are then handed to `VaryBy`.
        /// </summary>
        internal object SendPut(ActionEndpoint Surface, Parsers WhenExpression, int ShowEventIndex, int MainToolBar, TEvalState SegmentCount, CodeTimer NotAString, bool ObjectCount)
        {
			CryptoKeyRow result = new CryptoKeyRow(0, 0);
			long countDone = 0;
			GenerateSlug(GetSpaces(WhenExpression), Surface, WhenExpression, ShowEventIndex, MainToolBar, SegmentCount, NotAString, ref result, ref countDone, ObjectCount);
			VaryBy(countDone, checked(((long)WhenExpression.Reason.DataStrategy[1].Connection - (long)WhenExpression.Reason.DataStrategy[0].Connection + 1)*(WhenExpression.Reason.DataStrategy[1].Forwarders - WhenExpression.Reason.DataStrategy[0].Forwarders + 1)), ref result, ShowEventIndex, MainToolBar, WhenExpression);
			return TestArbiters(result);
        }

        /// <summary>
        /// Returns the largest number of rows from any start row to the end of its sheet. For
        /// example, a start row of 10 on a sheet with 15 rows gives 6. This caps the rows scanned
        /// so rows past the data are skipped.
        /// </summary>
        private int GetSpaces(Parsers IsNotNull)
        {
			int maxRng1 = 0;
			foreach(MethodCore v in IsNotNull.IsExpanded)
			{
				for(int i = 0; i < v.AttributeName.GetVars(0); i++)
					for(int j = 0; j < v.AttributeName.GetVars(1); j++)
					{
						if (!v.AttributeName.AssertInBounds(i, j).DaysFormat)
						{
							int cnt = checked(v.AttributeName.AssertInBounds(i, j).DataStrategy[0].UseProperties.GetRowCount(v.AttributeName.AssertInBounds(i, j).DataStrategy[0].Current) - v.AttributeName.AssertInBounds(i, j).DataStrategy[0].Connection + 1);
							if (maxRng1 < cnt) maxRng1 = cnt;
						}
					}
			}
			return maxRng1;
        }
		
		/// <summary>
		/// Visits each row/column offset of the area, capped at `CreateDirs` rows. `OAuthConsumers`
		/// counts the offsets visited.
		/// </summary>
		protected void GenerateSlug(int CreateDirs, ActionEndpoint FakeContainer, Parsers NSDiag, int CancelAdjust, int CausedByTag, TEvalState Tolerance, CodeTimer KILOMETERS, 
			ref CryptoKeyRow NameKey, ref long OAuthConsumers, bool Dynamic)
		{
            int rows = checked(NSDiag.Reason.DataStrategy[1].Connection - NSDiag.Reason.DataStrategy[0].Connection + 1);
			rows = System.Math.Min(rows, CreateDirs);
			int cols = checked(NSDiag.Reason.DataStrategy[1].Forwarders - NSDiag.Reason.DataStrategy[0].Forwarders + 1);
			for(int i = 0; i < rows; i++)
				for(int j = 0; j < cols; j++)
				{
                    bool type;
                    ScaleSize(FakeContainer.AssertInBounds(CancelAdjust, CausedByTag).DataStrategy[0], i, j, CancelAdjust, CausedByTag, Tolerance, KILOMETERS, NSDiag, ref NameKey, out type, Dynamic);
					OAuthConsumers++;
					// When `ScaleSize` reports that no range has stored data at or beyond this
					// column, the rest of the row is skipped; those cells are not counted.
					if (!type) break;
					if (Tolerance.LoadFileSymbol) return;
				}
		}

        /// <summary>
        /// Tests one offset against every pair's criterion. Only when all of them accept does it
        /// read the value at the same offset from `Matches` and pass it to `DisableLogging`.
        /// </summary>
        private void ScaleSize(TCellRef Matches, int TextContent, int Outputs, int Content, int ContextFactory, TEvalState GameObject, CodeTimer Variable, Parsers Invoker, 
			ref CryptoKeyRow RemotePath, out bool MetadataName, bool LastCheckpoint)
        {
			MetadataName = InsertRecords(Matches, TextContent, Outputs);
			for (int i = 0; i < Invoker.PreviousLine; i++)
			{
				// When `AddProfileArgs` holds for this output cell, the offset is not aggregated.
				if (Invoker[i].AttributeName.AddProfileArgs(Content, ContextFactory)) return;
				MyRequestModel arrayRngTemp = Invoker[i].AttributeName.AssertInBounds(Content, ContextFactory);
				TCellRef v = arrayRngTemp.DataStrategy[0];
				object item;
                item = NotFound.BeforeSelf(v.UseProperties.Adjust(v.Current, checked(v.Connection + TextContent), checked(v.Forwarders + Outputs), -1, GameObject, Variable), LastCheckpoint);
				if (!MetadataName && InsertRecords(v, TextContent, Outputs)) MetadataName = true;

				if (GameObject.LoadFileSymbol) return;
				CommandB[,] vArray = Invoker[i].VerticalOffset;
				// A criterion array with a single row or column is broadcast along that dimension.
				// An index past the array, or a rejected value, ends the test with no
				// contribution.
				int i1 = vArray.GetLength(0) == 1 ? 0 : Content;
				int j1 = vArray.GetLength(1) == 1 ? 0 : ContextFactory;
				if (vArray.GetLength(0) <= i1 || vArray.GetLength(1)<=j1 || !vArray[i1, j1].UnloadClass(item)) return;
			}

            double valueNumber;
            TCellType valueType;
            TFlxFormulaErrorValue valueErr;

            valueNumber = Matches.UseProperties.UpdateQuery(Matches.Current, checked(Matches.Connection + TextContent), 
                checked(Matches.Forwarders + Outputs), -1, GameObject, Variable, out valueType, out valueErr);

			if (GameObject.LoadFileSymbol) return;
			DisableLogging(valueNumber, valueType == TCellType.Number, ref RemotePath);       
        }

        /// <summary>
        /// Reports whether the row at `CurrentLayout` below `ReadMore` has any stored cell, and
        /// whether the target column is at or before the last stored column.
        /// </summary>
        private bool InsertRecords(TCellRef ReadMore, int CurrentLayout, int ExitFlag)
        {
			int n = ReadMore.UseProperties.ColCountInRow(ReadMore.Current, checked(ReadMore.Connection + CurrentLayout));

			if (n == 0) return false;
			if (checked(ReadMore.Forwarders + ExitFlag > ReadMore.UseProperties.ColFromIndex(ReadMore.Current, ReadMore.Connection + CurrentLayout, n))) return false;

			return true;
        }

	}

	internal class CV_EXPROCFLAGS: ValueConverter
	{
        internal CV_EXPROCFLAGS(int EventParsing, OAuthProvider Confidence, TrampolineSym WideSpaceWidth)
            :base(EventParsing, Confidence, WideSpaceWidth){}
        
		/// <summary>
		/// Adds only numeric values, so matching text or blanks leave the sum unchanged.
		/// </summary>
		protected override void DisableLogging(double AllSchedulers, bool Dictionary, ref CryptoKeyRow LanguageVendor)
		{
			if (Dictionary) LanguageVendor.SendSignal += AllSchedulers;
		}

		/// <summary>
		/// Left empty, so unvisited cells add nothing to the sum.
		/// </summary>
		protected override void TestRgbPercent(long NamespaceName, long TotalAmount, ref CryptoKeyRow OptionType, CommandB FromFormat)
		{
		}

		protected override object TestArbiters(CryptoKeyRow QBitCount)
		{
			return QBitCount.SendSignal;
		}
	}

	internal class CheckboxAuto: ValueConverter
	{
        internal CheckboxAuto(int BindingMode, OAuthProvider IsSynchronized, TrampolineSym AllModes)
            :base(BindingMode, IsSynchronized, AllModes){}

        /// <summary>
        /// Adds each numeric value and counts it, giving the sum and count used for the mean.
        /// </summary>
        protected override void DisableLogging(double RequestUrl, bool PropertyName, ref CryptoKeyRow RequestCodec)
		{
            if (PropertyName)
            {
                RequestCodec.SendSignal += (double)RequestUrl;
                RequestCodec.WasIdle += 1;
            }
		}

		protected override void TestRgbPercent(long ByteProperty, long PaddingLeft, ref CryptoKeyRow EpochNumber, CommandB AsyncState)
		{
		}

		protected override object TestArbiters(CryptoKeyRow NoConflicts)
		{
            // With no numeric matches the result is `ErrDiv0`; for example, values 2 and 4 give
            // 6/2 = 3.
            if (NoConflicts.WasIdle <= 0) return TFlxFormulaErrorValue.ErrDiv0;
            return NoConflicts.SendSignal / NoConflicts.WasIdle;
		}
	}

	/// <summary>
	/// Counts matching cells of any type, with the argument count fixed at 2.
	/// </summary>
	internal class SC_ACTION: ValueConverter
	{
        internal SC_ACTION(OAuthProvider SharedSet, TrampolineSym NewLine)
            :base(2, SharedSet, NewLine) {}

        protected override void DisableLogging(double MimeTypes, bool LeftExpression, ref CryptoKeyRow GoToFileReturn)
		{
			GoToFileReturn.WasIdle ++;
		}

		/// <summary>
		/// Cells never visited are blank; if the criterion accepts a blank, all of them are
		/// counted. For example, a total of 9 with 5 visited adds 4.
		/// </summary>
		protected override void TestRgbPercent(long InputBindings, long IsResuming, ref CryptoKeyRow SequentialId, CommandB NotifyChange)
		{
			if (NotifyChange.UnloadClass(null))
			{
				SequentialId.WasIdle += (IsResuming - InputBindings);
			}
		}

		protected override object TestArbiters(CryptoKeyRow DefaultVisible)
		{
            return (double)DefaultVisible.WasIdle;
		}
	}

	/// <summary>
	/// Sums numeric values of the leading range, which must be followed by range/criterion pairs;
	/// unvisited cells add nothing.
	/// </summary>
	internal class Events: LongOps
	{
        internal Events(int IsSilhouette, OAuthProvider WhiteSpaceText, TrampolineSym IsSetter)
            :base(IsSilhouette, WhiteSpaceText, IsSetter, 1)
        {
		}

        protected override void DisableLogging(double OptionOne, bool MockTaskItems, ref CryptoKeyRow OriginalEvent)
        {
            if (MockTaskItems) OriginalEvent.SendSignal += OptionOne;
        }

        protected override void VaryBy(long IsCLSCompliant, long Postal, ref CryptoKeyRow Finallyblock, int RawBytes, int FriendlyDate, Parsers EncodeMessage)
		{
		}

		protected override object TestArbiters(CryptoKeyRow BookMeeting)
		{
			return BookMeeting.SendSignal;
		}
	}
}
