/*
 * Formula-function tokens that evaluate their arguments and fold them into one result. ModelObject
 * reads a fixed count of numeric arguments and, when any of them is an array, applies
 * GetExpression cell by cell, turning known exceptions into formula errors. Platform,
 * ReturnStrings, DecimalLiteral and InstanceCache supply only the fold step for sum, product,
 * minimum and maximum, and each passes a fixed aggregator to the base evaluation. ConventionBase
 * reads criteria/range pairs plus an optional value range, checks that every range has the same
 * size, and scans the sheet cell by cell, feeding values that pass all criteria to the abstract
 * AreEqual. BinarySubtype matches one value against candidate values and returns the result paired
 * with the first match, element by element when the value is an array.
 */
using System;

using System.Security.Cryptography.X509Certificates;

namespace FlexCel.Core
{
    /// <summary>
    /// Base for functions of FArgCount numeric arguments whose value comes from GetExpression.
    /// </summary>
    internal abstract class ModelObject : TFunctionToken
	{
		#region Constructors
		protected ModelObject(int OAuthTokens, TParsedTokenKind BTreeLocations, TFunctionAndCache FindBy) : base(OAuthTokens, BTreeLocations, FindBy){}
		#endregion

		/// <summary>
		/// Arguments are read one per slot, scalars into n and arrays into Empty. Any non-null
		/// return from AddDefinition is an error that ends evaluation at once.
		/// </summary>
		internal override object Evaluate(TParsedTokenList ImportPaths, TFormulaCellContext DatabasePath, TRangeAggregator LabelIndent, TEvalState Cached, TEvaluationId BaseURI)
		{
			double[] n = new double[FArgCount];
			object[][,] Empty = new object[FArgCount][,];

            // Runs before any argument is read. Because n is then passed by ref to AddDefinition,
            // whatever an override stores there is what each read starts from.
            ReplyStatus(ref n);

            bool IsBool = false;
			for (int i = 0; i < FArgCount; i++)
			{
				object Ret = TParsedToken.AddDefinition(ImportPaths, DatabasePath, Cached, BaseURI, ref n[i], out Empty[i]);
                if (Ret != null) return Ret;
				// One array argument is enough to switch to element-wise evaluation.
				if (Empty[i] != null) IsBool = true;
            }

			if(IsBool)
			{
				// m and n1 start at 1, and SingleModule widens them while pairing each argument
				// with the next one.
				int m = 1;
				int n1 = 1;
				for (int i = 0; i < FArgCount -1; i++)
				{
					TParsedToken.SingleModule(ref Empty[i], ref Empty[i + 1], n[i], n[i+1], ref m, ref n1);
				}

				object[,] ret = new object[m, n1];

				for (int i = 0; i < ret.GetLength(0); i++)
				{
					for (int j = 0; j < ret.GetLength(1); j++)
					{
						bool blank = true;
						// DeployElevated loads argument z's value for cell (i, j) into n[z]. If it
						// returns false for any argument, the loop stops and GetExpression is
						// skipped for that cell.
						for (int z = 0; z < FArgCount; z++)
						{
                            if (!TParsedToken.DeployElevated(ref ret, ref Empty[z], i, j, out n[z], DatabasePath.Dates1904))
							{
								blank = false;
								break;
							}
						}
						
						if (blank)
						{
							// An exception in one cell becomes that cell's error value, so the
							// other cells are still computed. OverflowException has to be caught
							// before its base class ArithmeticException, which C# enforces; other
							// ArithmeticException cases, such as division by zero, map to
							// ErrValue.
							try
							{
                                ret[i, j] = GetExpression(n, DatabasePath.Dates1904);
							}
							catch (FlexCelException)
							{
                                ret[i, j] = TFlxFormulaErrorValue.ErrNA;
							}
							catch (FormatException)
							{
                                ret[i, j] = TFlxFormulaErrorValue.ErrValue;
							}
							catch (OverflowException)
							{
                                ret[i, j] = TFlxFormulaErrorValue.ErrNum;
							}
							catch (ArithmeticException)
							{
                                ret[i, j] = TFlxFormulaErrorValue.ErrValue;
							}
							catch (ArgumentOutOfRangeException)
							{
                                ret[i, j] = TFlxFormulaErrorValue.ErrNum;
							}
						}
					}

				}
				return TParsedToken.SetFullName(ret);
			}

			// When every argument is a scalar, the single value is returned directly, and
			// exceptions are not caught on this path.
			return GetExpression(n, DatabasePath.Dates1904);
		}

		/// <summary>
		/// Receives one value per argument, in argument order, plus the workbook's Dates1904 flag.
		/// </summary>
		protected abstract object GetExpression(double[] Personal, bool LongPrimitiveN);

	    protected virtual void ReplyStatus(ref double[] SecondaryMail)
	    {
	        
	    }
	}

	internal class Platform : TypeAndMethods
	{
		#region Constructors
		internal Platform(int TokenManager, TParsedTokenKind ScheduledAt, TFunctionAndCache MyCollection): base(TokenManager, ScheduledAt, MyCollection, 0, false, true){}
		#endregion

		/// <summary>
		/// The caller's aggregator is ignored, and the base evaluation always gets
		/// DesiredData.MemberContext; the sibling classes below do the same with their own fixed
		/// aggregator.
		/// </summary>
		internal override object Evaluate(TParsedTokenList AdoOptions, TFormulaCellContext MobileUrl, TRangeAggregator CanRemove, TEvalState Mutator, TEvaluationId Editing)
		{
            return base.Evaluate(AdoOptions, MobileUrl, DesiredData.MemberContext, Mutator, Editing);
		}

		/// <summary>
		/// Adds every value and ignores the flag, so the sum starts from whatever the accumulator
		/// held. Example: 2, 3 and 4 added to 0 give 9.
		/// </summary>
		internal override void SetFilePointer(double Asserted, ref double Payload, bool UnderlyingType, TRangeAggregator IsNestedPublic)
		{
		    Payload = Payload + Asserted;
		}

	
	}

	internal class ReturnStrings: TypeAndMethods
	{
		#region Constructors
		internal ReturnStrings(int SendCalls, TParsedTokenKind IsResuming, TFunctionAndCache ConferenceName) : base(SendCalls, IsResuming, ConferenceName, 0, false, true){}
		#endregion

		internal override object Evaluate(TParsedTokenList Versions,  TFormulaCellContext UpdateDelay, TRangeAggregator CurrentKey, TEvalState MyCookie, TEvaluationId VisualLines)
		{
			return base.Evaluate(Versions, UpdateDelay, CompoundAssign.BitNot, MyCookie, VisualLines);
		}

        /// <summary>
        /// Product: when the flag is set, the incoming value replaces the accumulator instead of
        /// multiplying it. So 2, 3 and 4, with the flag on the first value, give 24.
        /// </summary>
        internal override void SetFilePointer(double ParsedOperator, ref double Operators, bool Previous, TRangeAggregator AsGuid)
        {
            if (!Previous) Operators *= ParsedOperator;
            else Operators = ParsedOperator;
        }

    }

	internal sealed class DecimalLiteral: TypeAndMethods
	{
		#region Constructors
		internal DecimalLiteral(int Expires, TParsedTokenKind InnerRoot, TFunctionAndCache PrimaryKey) : base(Expires, InnerRoot, PrimaryKey, 0, false, false){}
		#endregion

	    /// <summary>
	    /// Minimum: the value is taken when the flag is set or when it is below the current one.
	    /// Example: 5, 2 and 7 end at 2.
	    /// </summary>
	    internal override void SetFilePointer(double NoCallback, ref double IsConnecting, bool Extends, TRangeAggregator BaseUrl)
	    {
	        if (Extends || NoCallback < IsConnecting) IsConnecting = NoCallback;
	    }

	    internal override object Evaluate( TParsedTokenList IsSslRequired, TFormulaCellContext NotRequired, TRangeAggregator NumberToSkip, TEvalState IsOver9000, TEvaluationId HasResources)
		{
			return base.Evaluate(IsSslRequired, NotRequired, CompletionData.ClearAllData, IsOver9000, HasResources);
		}
	}

	internal sealed class InstanceCache: TypeAndMethods
	{
		#region Constructors
		internal InstanceCache(int NumberOfErrors, TParsedTokenKind IsTypeBuilder, TFunctionAndCache EntryPoint) : base(NumberOfErrors, IsTypeBuilder, EntryPoint, 0, true, false){}
		#endregion

		/// <summary>
		/// Maximum: the value is taken when the flag is set or when it is above the current one.
		/// Example: 5, 2 and 7 end at 7.
		/// </summary>
		internal override void SetFilePointer(double Values3, ref double Parents, bool CacheControl, TRangeAggregator MacKey)
		{
            if (CacheControl || Values3 > Parents) Parents = Values3;
		}

		internal override object Evaluate(TParsedTokenList BookPrice,  TFormulaCellContext InnerValidator, TRangeAggregator SpecialVersion, TEvalState Contacts, TEvaluationId PurgeStorage)
		{
			return base.Evaluate(BookPrice, InnerValidator, Company.RecoveryAction, Contacts, PurgeStorage);
		}

	}


    /// <summary>
    /// Conditional aggregate over criteria/range pairs, with an optional extra range that supplies
    /// the values.
    /// </summary>
    internal abstract class ConventionBase : BsonDateTime
    {
        #region Constructors
        internal ConventionBase(int TestMode, TParsedTokenKind RequireSsl, TFunctionAndCache OperationState, int INCREASING) : base(TestMode, RequireSsl, OperationState)
        {
            HalfDown = INCREASING;
        }
        #endregion
        /// <summary>
        /// Number of arguments outside the criteria/range pairs. With HalfDown 1 and 5 arguments
        /// there are 2 pairs.
        /// </summary>
        private readonly int HalfDown;

        /// <summary>
        /// Called after SetAssign has scanned. It receives the count of cells visited, the total
        /// cell count of mhw.Compare's range, the accumulator and the result position.
        /// </summary>
        protected abstract void AreEqual(long IndentBlocks, long RequiredArity, ref TValueAndCount Counter3, int IsRuntime, int MapFunction, MouseHover OldPlan);

        internal override object Evaluate(TParsedTokenList ImageSize,  TFormulaCellContext LoadPalette, TRangeAggregator StartIndex, TEvalState LongValue, TEvaluationId IsAutoClass)
        {
            // BusEvents is forced on for the whole evaluation and restored in finally, so every
            // early return also restores it.
            bool oldB = LongValue.BusEvents;
            LongValue.BusEvents = true;
            try
            {
                // An odd count of remaining arguments cannot form pairs and gives ErrNA. An
                // IsReadonly below 1 on the pair holder also gives ErrNA.
                if ((FArgCount - HalfDown) % 2 != 0) return TFlxFormulaErrorValue.ErrNA;

                MouseHover mhw = new MouseHover((FArgCount - HalfDown) / 2);
                if (mhw.IsReadonly < 1) return TFlxFormulaErrorValue.ErrNA;

                // The result size starts from the calling context's MovableWidth and H0123Terms.
                // It is used only when some array argument has an extent above 1, and it is then
                // reduced to the smallest such extent.
                int MainThreadId = LoadPalette.MovableWidth;
                int NextPage = LoadPalette.H0123Terms;

                int MaxR = 1;
                int MaxC = 1;
                bool MaxSet = false;

                for (int i = 0; i < mhw.IsReadonly; i++)
                {
                    bool badSize;
                    // Each pass reads one criteria matrix and then its range. A criteria matrix
                    // whose size is rejected yields ErrNA.
                    EFCollections[,] msEnum = ReadAllTags(ImageSize, LoadPalette, LongValue, IsAutoClass, out badSize);

                    if (badSize) return TFlxFormulaErrorValue.ErrNA;

                    mhw.TestZero(i, msEnum);

                    // MaxR and MaxC grow to the largest criteria matrix, which gives the result
                    // size when no array sets MaxSet.
                    if (mhw[i].EventKind.GetLength(0) > MaxR) MaxR = mhw[i].EventKind.GetLength(0);
                    if (mhw[i].EventKind.GetLength(1) > MaxC) MaxC = mhw[i].EventKind.GetLength(1);
                    
                    SimpleObjectC SelectUpdate;
                    Object[,] momAlias;
                    TFlxFormulaErrorValue err = TParsedToken.AppRelative(ImageSize, LoadPalette, LongValue, IsAutoClass, out SelectUpdate, out momAlias, true);

                    if (err != TFlxFormulaErrorValue.BsonTypeInvalidBsonType) return err;
                    // A real range must be exactly one rectangle. It is stored and checked against
                    // the first pair's range, and on a size match the loop moves on without
                    // AsyncContinue or AddTypeLib. For i = 0 the range is compared with itself, so
                    // it always matches.
                    if (SelectUpdate != null)
                    {
                        if (SelectUpdate.BeginExecute() || SelectUpdate.Subtract != 1) return TFlxFormulaErrorValue.ErrValue;
                        mhw.SetDependency(i, new TheVarExpr(SelectUpdate[0]));
                        TFlxFormulaErrorValue res = ClearSelection(mhw[i].MaxForwards.TestMapSByte(0, 0), mhw[0].MaxForwards.TestMapSByte(0, 0));
                        if (res == TFlxFormulaErrorValue.BsonTypeInvalidBsonType)
                            continue;
                        return res;
                    }

                    // Array values become a grid of per-cell ranges or errors. Each cell is then
                    // checked against mhw.Compare, so a cell whose size differs becomes an error
                    // cell.
                    mhw.SetDependency(i, AsyncContinue(ref MaxSet, ref MainThreadId, ref NextPage, momAlias, mhw));

                    AddTypeLib(mhw[i].MaxForwards, mhw.Compare);
                }               

                TheVarExpr DayData;
                // With extra arguments, WriteToken reads the value range and handles it like a
                // criteria range: one rectangle checked against the first pair, or an array
                // converted cell by cell. Without extra arguments, the first criteria range also
                // supplies the values.
                if (HalfDown > 0)
                {
                    SimpleObjectC ssc = null;
                    Object[,] gd;

                    TFlxFormulaErrorValue err = WriteToken(ImageSize, LoadPalette, LongValue, ref IsAutoClass, ref ssc, out gd);
                    if (err != TFlxFormulaErrorValue.BsonTypeInvalidBsonType) return err;
                    if (ssc != null)
                    {
                        if (ssc.BeginExecute() || ssc.Subtract != 1) return TFlxFormulaErrorValue.ErrValue;
                        DayData = new TheVarExpr(ssc[0]);

                        TFlxFormulaErrorValue res = ClearSelection(DayData.TestMapSByte(0, 0), mhw[0].MaxForwards.TestMapSByte(0, 0));
                        if (res != TFlxFormulaErrorValue.BsonTypeInvalidBsonType)
                            return res;
                    }
                    else
                    {
                        DayData = AsyncContinue(ref MaxSet, ref MainThreadId, ref NextPage, gd, mhw);
                        AddTypeLib(DayData, mhw.Compare);
                    }
                }
                else
                {
                    DayData = mhw[0].MaxForwards;
                }

                // No array extent above 1 was seen, so the result takes the largest criteria
                // matrix size.
                if (!MaxSet)
                {
                    NextPage = MaxC;
                    MainThreadId = MaxR;
                }

                return AllDynamic(LoadPalette, LongValue, IsAutoClass, DayData, mhw, MainThreadId, NextPage);
            }
            finally
            {
                LongValue.BusEvents = oldB;
            }
        }
        
        /// <summary>
        /// Wraps each array element as a FetchRequest that holds either an error or a corner pair;
        /// a single TCellRef is doubled into a one-cell pair. Any extent above 1 sets TargetTable
        /// and lowers the matching limit: a limit of 10 rows, meeting a 3-row array, becomes 3.
        /// </summary>
        private static TheVarExpr AsyncContinue(ref bool TargetTable, ref int MaxCacheAge, ref int NoWhitespace, object[,] FirstSync, MouseHover TelephoneCountryCode)
        {
            if (FirstSync.GetLength(0) > 1)
            {
                TargetTable = true;
                if (FirstSync.GetLength(0) < MaxCacheAge) MaxCacheAge = FirstSync.GetLength(0);
            }

            if (FirstSync.GetLength(1) > 1)
            {
                TargetTable = true;
                if (FirstSync.GetLength(1) < NoWhitespace) NoWhitespace = FirstSync.GetLength(1);
            }

            TheVarExpr DayData = new TheVarExpr(FirstSync.GetLength(0), FirstSync.GetLength(1));
            for (int r = 0; r < FirstSync.GetLength(0); r++)
            {
                for (int c = 0; c < FirstSync.GetLength(1); c++)
                {
                    if (FirstSync[r, c] is TFlxFormulaErrorValue)
                        DayData.InternalDrop(r, c, new FetchRequest((TFlxFormulaErrorValue)FirstSync[r, c]));
                    else
                    {
                        TCellRef[] skm = FirstSync[r, c] as TCellRef[];
                        if (skm == null)
                        {
                            skm = new TCellRef[2];
                            skm[0] = (TCellRef)FirstSync[r, c];
                            skm[1] = skm[0];
                        }

                        DayData.InternalDrop(r, c, new FetchRequest(skm));
                    }
                }

            }
            return DayData;
        }

        /// <summary>
        /// Replaces each cell whose range is an error, or differs in size from IdConvention, with
        /// the error that ClearSelection returns. Matching cells are left as they are.
        /// </summary>
        private static void AddTypeLib(TheVarExpr DayData, FetchRequest IdConvention)
        {
            for (int r = 0; r < DayData.VkKeyScan(0); r++)
            {
                for (int c = 0; c < DayData.VkKeyScan(1); c++)
                {
                    TFlxFormulaErrorValue res = ClearSelection(DayData.TestMapSByte(r, c), IdConvention);
                    if (res != TFlxFormulaErrorValue.BsonTypeInvalidBsonType) DayData.InternalDrop(r, c, new FetchRequest(res));
                }
            }
        }

        /// <summary>
        /// Builds a matrix when either size exceeds 1. Every cell is ErrNA if mhw.Compare holds no
        /// range; a cell takes its own error when ValidateCache reports one there; otherwise
        /// ObtainLock supplies it. For a 1x1 result, a missing Compare range or an error in
        /// RefNum's first cell gives ErrValue.
        /// </summary>
        private object AllDynamic(TFormulaCellContext Variable, TEvalState TabIndex, TEvaluationId ShadowSize, TheVarExpr RefNum, MouseHover SwitchSections, int Cronexpression, int NodeType)
        {
            if (Cronexpression > 1 || NodeType > 1)
            {
                object[,] ret = new object[Cronexpression, NodeType];
                for (int i = 0; i < ret.GetLength(0); i++)
                {
                    for (int j = 0; j < ret.GetLength(1); j++)
                    {
                        if (SwitchSections.Compare.InternalStore == null) ret[i, j] = TFlxFormulaErrorValue.ErrNA;
                        else if (RefNum.ValidateCache(i, j))
                            ret[i, j] = RefNum.TestMapSByte(i, j).ChannelType;
                        else ret[i, j] = ObtainLock(RefNum, SwitchSections, i, j, TabIndex,
                                                                            ShadowSize, Variable.Dates1904);
                    }

                }
                return TParsedToken.SetFullName(ret);
            }

            if (SwitchSections.Compare.InternalStore == null || RefNum.TestMapSByte(0,0).SubscriptionId) return TFlxFormulaErrorValue.ErrValue;
            return ObtainLock(RefNum, SwitchSections, 0, 0, TabIndex, ShadowSize, Variable.Dates1904);
        }

        /// <summary>
        /// Returns the first argument's error, else the second's. Otherwise it returns ErrValue
        /// when the row or column spans differ, or BsonTypeInvalidBsonType, meaning the sizes
        /// match. Spans use absolute differences, so GetterRole 2..6 and 10..14 both span 4 and
        /// match.
        /// </summary>
        private static TFlxFormulaErrorValue ClearSelection(FetchRequest SUCCEEDED, FetchRequest Deletetrigger)
        {
            if (SUCCEEDED.SubscriptionId) return SUCCEEDED.ChannelType;
            if (Deletetrigger.SubscriptionId) return Deletetrigger.ChannelType;

            if (Math.Abs(SUCCEEDED.InternalStore[1].GetterRole - SUCCEEDED.InternalStore[0].GetterRole) != Math.Abs(Deletetrigger.InternalStore[1].GetterRole - Deletetrigger.InternalStore[0].GetterRole)) return TFlxFormulaErrorValue.ErrValue;
            if (Math.Abs(SUCCEEDED.InternalStore[1].Scrollable - SUCCEEDED.InternalStore[0].Scrollable) != Math.Abs(Deletetrigger.InternalStore[1].Scrollable - Deletetrigger.InternalStore[0].Scrollable)) return TFlxFormulaErrorValue.ErrValue;

            return TFlxFormulaErrorValue.BsonTypeInvalidBsonType;
        }

        /// <summary>
        /// Computes one result cell: SetAssign walks the range and feeds values into ft, then
        /// AreEqual gets the visited count and the full cell count. Example: GetterRole 1..3 and
        /// Scrollable 1..2 give 3 * 2 = 6. The long cast makes the multiplication run in long.
        /// </summary>
        internal object ObtainLock(TheVarExpr AddNewLayer, MouseHover Dashboard, int Boolean1, int YesterdayLower, TEvalState TotalAmount, TEvaluationId TodayLower, bool IsTrue)
        {
            TValueAndCount ft = new TValueAndCount(0, 0);

            long count = 0;

            SetAssign(FormatDocument(Dashboard), AddNewLayer, Dashboard, Boolean1, YesterdayLower, TotalAmount, TodayLower, ref ft, ref count, IsTrue);
            AreEqual(count, ((long)Dashboard.Compare.InternalStore[1].GetterRole - (long)Dashboard.Compare.InternalStore[0].GetterRole + 1) * (Dashboard.Compare.InternalStore[1].Scrollable - Dashboard.Compare.InternalStore[0].Scrollable + 1), ref ft, Boolean1, YesterdayLower, Dashboard);

            return MockMethod(ft);
        }

        /// <summary>
        /// Returns the largest row count from the first row of any non-error criteria range to its
        /// sheet's GetRowCount. Example: GetRowCount 100 and first row 5 give 96. With no such
        /// range it returns 0, and SetAssign then scans nothing.
        /// </summary>
        private int FormatDocument(MouseHover NewIntent)
        {
            int h = 0;
            foreach (AttrRegRel mv in NewIntent.Label3)
            {
                for (int i = 0; i < mv.MaxForwards.VkKeyScan(0); i++)
                {
                    for (int j = 0; j < mv.MaxForwards.VkKeyScan(1); j++)
                    {
                        if (!mv.MaxForwards.TestMapSByte(i, j).SubscriptionId)
                        {
                            int rows = mv.MaxForwards.TestMapSByte(i, j).InternalStore[0].Defaulto.GetRowCount(mv.MaxForwards.TestMapSByte(i, j).InternalStore[0].FireMethod) - mv.MaxForwards.TestMapSByte(i, j).InternalStore[0].GetterRole + 1;
                            if (h < rows) h = rows;
                        }
                    }
                }
            }
            return h;
        }

        /// <summary>
        /// Walks row offsets up to the smaller of the Compare range height and NameFullPath, and
        /// column offsets across its width; despite their names, c counts rows and r counts
        /// columns. A false success ends the current row early, and StateDef ends the whole scan.
        /// Members counts the cells visited, including the one that ended a row.
        /// </summary>
        protected void SetAssign(int NameFullPath, TheVarExpr SpaceId, MouseHover LessThan, int IsNoMangle, int Router, TEvalState NumberOne, TEvaluationId WebMethod, ref TValueAndCount AssetLinks, ref long Members, bool Exponent)
        {
            int maxR = LessThan.Compare.InternalStore[1].GetterRole - LessThan.Compare.InternalStore[0].GetterRole + 1;
            maxR = Math.Min(maxR, NameFullPath); // We have to statisfy this condition, so we consider it mandatory.

            int maxC = LessThan.Compare.InternalStore[1].Scrollable - LessThan.Compare.InternalStore[0].Scrollable + 1;

            for (int c = 0; c < maxR; c++)
            {
                for (int r = 0; r < maxC; r++)
                {
                    bool success;
                    ParsePaths(SpaceId.TestMapSByte(IsNoMangle, Router).InternalStore[0], c, r, IsNoMangle, Router, NumberOne, WebMethod, LessThan, ref AssetLinks, out success, Exponent);
                    ++Members;
                    if (!success) break;
                    if (NumberOne.StateDef) return;
                }
            }
        }

        /// <summary>
        /// Checks every criterion at the same offset from its range's first corner. An error cell
        /// in a criteria range, a criteria-matrix index out of bounds, or a failed TestCtor returns
        /// without accumulating. Only when all criteria pass is the value cell read and handed to
        /// TriggersPaused, with whether it is a number. Layers reports whether the value cell or
        /// any criteria cell visited lies within its row's used columns.
        /// </summary>
        private void ParsePaths(TCellRef CardText, int Partition, int RightMost, int ParentFolder, int AssistantLogo, TEvalState ConnectFailure, TEvaluationId ResponseText, MouseHover IdMemberMap, ref TValueAndCount StartTimeOfDay, out bool Layers, bool IsCustom)
        {
            Layers = GetSymbols(CardText, Partition, RightMost);

            for (int i = 0; i < IdMemberMap.IsReadonly; i++)
            {
                if (IdMemberMap[i].MaxForwards.ValidateCache(ParentFolder, AssistantLogo)) return;

                TCellRef k = IdMemberMap[i].MaxForwards.TestMapSByte(ParentFolder, AssistantLogo).InternalStore[0];
                object ob = TParsedToken.FromRgba(
                    k.Defaulto.Adjust(k.FireMethod, k.GetterRole + Partition, k.Scrollable + RightMost, -1, ConnectFailure, ResponseText),
                    IsCustom);

                if (!Layers && GetSymbols(k, Partition, RightMost)) Layers = true;

                if (ConnectFailure.StateDef) return;

                EFCollections[,] MommventFilter = IdMemberMap[i].EventKind;
                // A criteria matrix with one row or one column applies to every result row or
                // column: a 1x3 matrix at position (2, 1) uses index (0, 1).
                int r = MommventFilter.GetLength(0) == 1 ? 0 : ParentFolder;
                int c = MommventFilter.GetLength(1) == 1 ? 0 : AssistantLogo;

                if (MommventFilter.GetLength(0) <= r || MommventFilter.GetLength(1) <= c || !MommventFilter[r, c].TestCtor(ob)) return;

            }

            TCellType cellType;
            TFlxFormulaErrorValue cellError;
            double d = CardText.Defaulto.OnMouseMove(CardText.FireMethod, CardText.GetterRole + Partition, CardText.Scrollable + RightMost, -1, ConnectFailure, ResponseText, out cellType, out cellError);
            if (ConnectFailure.StateDef) return;

            TriggersPaused(d, cellType == TCellType.Number, ref StartTimeOfDay);
        }
        /// <summary>
        /// True when the offset cell's column is not past the last used column of its row. A row
        /// with no used columns gives false.
        /// </summary>
        private bool GetSymbols(TCellRef IsMain, int Background, int Routes)
        {
            int ColCount =
                IsMain.Defaulto.ColCountInRow(IsMain.FireMethod, IsMain.GetterRole + Background);
            if (ColCount == 0) return false;

            return IsMain.Scrollable + Routes <= IsMain.Defaulto.ColFromIndex(IsMain.FireMethod, IsMain.GetterRole + Background, ColCount - 1);
        }
    }

    
    /// <summary>
    /// Picks a result by matching a value against candidate values. Evaluate and ReadResolution
    /// share CreatePopup and differ in the aggregator they pass and in whether results come from
    /// EvaluateNextWith or CheckSetupPage.
    /// </summary>
    internal sealed class BinarySubtype : TFunctionToken
    {
        #region Constructors
        internal BinarySubtype(int NoSpellCheck, TParsedTokenKind ReflectionName, TFunctionAndCache VariableInfo) : base(NoSpellCheck, ReflectionName, VariableInfo) { }
        #endregion
      
        internal override object Evaluate( TParsedTokenList DefaultModel,  TFormulaCellContext ShowAsPopup, TRangeAggregator EndCount, TEvalState QuotedName, TEvaluationId Library)
        {
            return CreatePopup(DefaultModel, ShowAsPopup, EndCount, QuotedName, Library, false);
        }

        private object CreatePopup(TParsedTokenList Immortal, TFormulaCellContext SpaRoom12, TRangeAggregator IsBsonArray, TEvalState DbAccessor, TEvaluationId CodeValue1, bool XmlEncode)
        {
            bool badEvaluator = false;
            // FakeContacts returns token positions for the arguments; the last position holds the
            // value being matched.
            int[] u = FakeContacts(Immortal, out badEvaluator);
            if (badEvaluator) return TFlxFormulaErrorValue.ErrNA;

            int L = u.Length - 1;
            Immortal.FillProperties(u[L]);
            object isBinary = Immortal.EvaluateNext(SpaRoom12, DbAccessor, CodeValue1);
            if (isBinary is TFlxFormulaErrorValue) return isBinary;

            // A missing value is matched as false.
            if (isBinary == null) isBinary = false;
            object[,] dateDataMemo;

            // An array value is matched element by element; a scalar value goes through
            // SetPadding.
            if (TParsedToken.Test2Keys(isBinary, out dateDataMemo))
            {
                return CreateMap(Immortal, SpaRoom12, IsBsonArray, DbAccessor, CodeValue1, u, L, ref isBinary, ref dateDataMemo, XmlEncode);
            }
            return SetPadding(Immortal, SpaRoom12, IsBsonArray, DbAccessor, CodeValue1, u, L, ref isBinary, XmlEncode);
        }

        /// <summary>
        /// Tries pairs from the end, with u[i] as a candidate and u[i - 1] as its result. With
        /// Counter5 5 the candidates are u[4] and u[2] with results u[3] and u[1], and u[0] is
        /// returned as a default once reached. With Counter5 4 the pairs are (u[3], u[2]) and
        /// (u[1], u[0]), and no match gives ErrNA.
        /// </summary>
        private static object SetPadding(TParsedTokenList AnotherThing, TFormulaCellContext LeafChildren, TRangeAggregator Called, TEvalState Thumbnail, TEvaluationId Pathname, int[] EventTimestamp, int Counter5, ref object IsBinary, bool Magenta)
        {
            for (int i = Counter5 - 1; i >= 0; i -= 2)
            {
                AnotherThing.FillProperties(EventTimestamp[i]);
                object value1 = AnotherThing.EvaluateNext(LeafChildren, Thumbnail, Pathname);
                if (i == 0) return value1;
                if (value1 is TFlxFormulaErrorValue) return value1;

                // RequestDone yields true on equality, false otherwise, or a non-bool error, which
                // is returned as is.
                object p = HostInstaller.SetWeights(RequestDone(IsBinary, value1));
                if (!(p is bool)) return p;
                if ((bool)p)
                {
                    AnotherThing.FillProperties(EventTimestamp[i - 1]);
                    object ret = Magenta ? AnotherThing.CheckSetupPage(LeafChildren, Thumbnail, Pathname) : AnotherThing.EvaluateNextWith(LeafChildren, Called, Thumbnail, Pathname);
                    // Positions the list at u[0] after evaluating the chosen result.
                    AnotherThing.FillProperties(EventTimestamp[0]);
                    return ret;
                }

            }
            return TFlxFormulaErrorValue.ErrNA;
        }

        private static object RequestDone(object IsAnonymous, object Fragment)
        {
            object cmp = TParsedToken.ReplaceItem(IsAnonymous, Fragment);
            if (!(cmp is int)) return cmp;
            return (int)cmp == 0;
        }

        /// <summary>
        /// Fills a matrix the size of the value array, starting with ErrNA in every cell. For each
        /// candidate, taken from the end, every unresolved cell is compared with the candidate's
        /// matching element. On a match the result is evaluated once per candidate, and its
        /// element, or the whole scalar, is stored. A comparison error marks the cell resolved
        /// while keeping ErrNA, and the method returns as soon as every cell is resolved.
        /// </summary>
        private static object CreateMap(TParsedTokenList LineNumber, TFormulaCellContext LocationEvent, TRangeAggregator XrdElements, TEvalState IsAbstract, TEvaluationId RequiresAmount, int[] Street1, int OneTimeMode, ref object SignUpCommand, ref object[,] AskForAttendee, bool SimpleValue)
        {
            object[,] r = new object[AskForAttendee.GetLength(0), AskForAttendee.GetLength(1)];
            bool[,] done = new bool[AskForAttendee.GetLength(0), AskForAttendee.GetLength(1)];

            int missing = AskForAttendee.GetLength(0) * AskForAttendee.GetLength(1);
            for (int i = 0; i < r.GetLength(0); i++)
            {
                for (int j = 0; j < r.GetLength(1); j++)
                {
                    r[i, j] = TFlxFormulaErrorValue.ErrNA;
                }
            }

            for (int l = OneTimeMode - 1; l >= 0; l -= 2)
            {
                LineNumber.FillProperties(Street1[l]);

                object[,] dv2;
                // At l = 0 the value array is compared with itself, so each remaining cell whose
                // comparison succeeds takes the default result at u[0].
                if (l > 0)
                {
                    SignUpCommand = LineNumber.EvaluateNext(LocationEvent, IsAbstract, RequiresAmount);
                    if (SignUpCommand is TFlxFormulaErrorValue) return SignUpCommand;
                    LineNumber.FillProperties(Street1[l - 1]);
                    dv2 = MartAsReadTest(SignUpCommand);
                }
                else dv2 = AskForAttendee;

                object o = null;
                bool retSet = false;

                for (int i = 0; i < r.GetLength(0); i++)
                {
                    for (int j = 0; j < r.GetLength(1); j++)
                    {
                        if (!done[i, j])
                        {
                            object p = HostInstaller.SetWeights(RequestDone(TParsedToken.EnumDiff(AskForAttendee, i, j), TParsedToken.EnumDiff(dv2, i, j)));

                            if (p is bool)
                            {
                                if ((bool)p)
                                {
                                    if (!retSet)
                                    {
                                        retSet = true;
                                        if (SimpleValue)
                                            o = LineNumber.CheckSetupPage(LocationEvent, IsAbstract, RequiresAmount);
                                        else
                                            o = LineNumber.EvaluateNextWith(LocationEvent, XrdElements, IsAbstract, RequiresAmount);
                                    }

                                    object[,] dv = o as object[,];
                                    if (dv != null) r[i, j] = TParsedToken.EnumDiff(dv, i, j);
                                    else r[i, j] = o;

                                    done[i, j] = true;

                                    if (--missing <= 0) return TParsedToken.SetFullName(r);
                                }
                            }
                            else
                            {
                                done[i, j] = true;
                                if (--missing <= 0) return TParsedToken.SetFullName(r);
                            }
                        }
                    }
                }

            }


            return TParsedToken.SetFullName(r);
        }

        /// <summary>
        /// Casts to a matrix, which is null when the value is not one, and lets TestBitmap adjust
        /// it with the original value at hand.
        /// </summary>
        private static object[,] MartAsReadTest(object InputBuilders)
        {
            object[,] dv2 = InputBuilders as object[,];
            TParsedToken.TestBitmap(ref dv2, InputBuilders);
            return dv2;
        }

        /// <summary>
        /// Same matching with the flag set, so results come from CheckSetupPage, and
        /// ContinueType.NextPos is passed as the aggregator.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList KeystoreName, TFormulaCellContext ButtonWidget, TEvalState CreatedOnUtc, TEvaluationId TagSet)
        {
            return CreatePopup(KeystoreName, ButtonWidget, ContinueType.NextPos, CreatedOnUtc, TagSet, true);
        }
    }
}
