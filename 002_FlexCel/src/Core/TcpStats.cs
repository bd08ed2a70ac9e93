/*
 * Provides two-argument integer bit functions with array broadcasting, plus tokens that evaluate
 * defined names, user-defined functions and names in other workbooks. TcpStats evaluates each
 * argument with its own pair of bounds and its own flag. When either argument is an array, it
 * builds a result array of the combined size and calls OutlineEvent for each element; DisableAll
 * and SetState supply the bounds and the per-element operation. NullAstType resolves its name
 * index through the workbook, then evaluates the name's token list, calls a user-defined function,
 * or reports an unsupported reference. FullUrlModel adds a second index and can read a named range
 * from another workbook found by IsGlobal, and both token classes limit nesting with a
 * per-instance depth counter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal abstract class TcpStats : TFunctionToken
    {
         /// <summary>
         /// Equals 2^48 - 1. It is the second bound for both arguments of DisableAll and for the
         /// number argument of SetState.
         /// </summary>
         internal const long Maximize = 281474976710655L;

        /// <summary>
        /// Per-argument settings handed to BoundaryIsNull and AsEnumerable, with index 0 for the
        /// first argument evaluated and 1 for the second. CachedChunks holds the first bound (0 or
        /// -53), JsonSerializer the second bound (Maximize or 53), and RootVisualImpl the flag,
        /// which only SetState's argument 0 sets.
        /// </summary>
        internal long[] JsonSerializer;
        internal long[] CachedChunks;
        internal bool[] RootVisualImpl;

         /// <summary>
         /// Computes one result from the two checked integers. It is called once for scalar inputs,
         /// or once per cell when the result is an array.
         /// </summary>
         protected abstract object OutlineEvent(long Levels, long LineId);

         /// <summary>
         /// The parameters arrive as two bounds for argument 0, then two bounds for argument 1,
         /// then the two flags, and are regrouped here by argument.
         /// </summary>
         internal TcpStats(TParsedTokenKind PreField, TFunctionAndCache BlogDate, long IsRendering, long CancelAdjust, long RouteIterator, long NameList, bool DecimalRange, bool IncrementValue)
            : base(2, PreField, BlogDate)
        {
            CachedChunks = new long[] { IsRendering, RouteIterator };
            JsonSerializer = new long[] { CancelAdjust, NameList };
            RootVisualImpl = new bool[] { DecimalRange, IncrementValue };
        }

        internal override object Evaluate(TParsedTokenList BarValue2, TFormulaCellContext SecretType, TRangeAggregator ListingContext, TEvalState RequestID, TEvaluationId NotFor)
        {
            object[][,] IgnoreLeafset = new object[2][,];

            // Each argument yields either a scalar in Spec1 or Spec2, or an array in
            // IgnoreLeafset. A non-null return is an error and ends evaluation, so the second
            // argument is never evaluated when the first fails.
            long Spec1 = 0;
            object ret = TParsedToken.BoundaryIsNull(BarValue2, SecretType, RequestID, NotFor, RootVisualImpl[0], CachedChunks[0], JsonSerializer[0], ref Spec1, out IgnoreLeafset[0]);
            if (ret != null) return ret;

            long Spec2 = 0;
            ret = TParsedToken.BoundaryIsNull(BarValue2, SecretType, RequestID, NotFor, RootVisualImpl[1], CachedChunks[1], JsonSerializer[1], ref Spec2, out IgnoreLeafset[1]);
            if (ret != null) return ret;



            // If either argument is an array, the result is an array too. GetAppDomain sizes it
            // from both inputs, starting from 1 x 1.
            if (IgnoreLeafset[0] != null || IgnoreLeafset[1] != null)
            {
                int RowLength = 1;
                int ColLength = 1;

                TParsedToken.GetAppDomain(ref IgnoreLeafset[0], ref IgnoreLeafset[1], Spec1, Spec2, ref RowLength, ref ColLength);
                    
                object[,] BarValue1 = new object[RowLength, ColLength];
                long[] c3 = new long[2];

                for (int C1 = 0; C1 < BarValue1.GetLength(0); C1++)
                {
                    for (int C2 = 0; C2 < BarValue1.GetLength(1); C2++) 
                    {
                        // AsEnumerable fetches each argument's value for cell (C1, C2) into c3. If
                        // either fetch fails, OutlineEvent is skipped for that cell, which is left
                        // to AsEnumerable because it receives BarValue1 by reference.
                        bool isArray = true;
                        for (int i = 0; i < IgnoreLeafset.Length; i++)
                        {
                            if (!TParsedToken.AsEnumerable(RootVisualImpl[i], CachedChunks[i], JsonSerializer[i], ref BarValue1, ref IgnoreLeafset[i], C1, C2, out c3[i]))
                            {
                                isArray = false;
                                break;
                            }
                        }
                        if (isArray)
                        {
                            BarValue1[C1, C2] = OutlineEvent(c3[0], c3[1]);
                        }
                    }
                }
                return TParsedToken.SetFullName(BarValue1);
            }

            return OutlineEvent(Spec1, Spec2);
        }
    }

    /// <summary>
    /// Bitwise AND of two integers bounded by 0 and Maximize. For example, 12 and 10 give 8.
    /// </summary>
    internal class DisableAll:  TcpStats
    {
        internal DisableAll(TParsedTokenKind FooValue, TFunctionAndCache InvalidXri): base(FooValue, InvalidXri, 0 , TcpStats.Maximize, 0, TcpStats.Maximize, false , false) 
		{
        }

        protected override object OutlineEvent(long IsBsonArray, long ExternalUrl)
        {
            return IsBsonArray & ExternalUrl;
        }
    }

    /// <summary>
    /// Shifts argument 1 by argument 0, which is bounded by -53 and 53 and is the only argument
    /// with its flag set.
    /// </summary>
    internal class SetState:  TcpStats
    {
        internal SetState(TParsedTokenKind Checklist, TFunctionAndCache ActualSize): base(Checklist, ActualSize, -53, 53, 0, TcpStats.Maximize, true,false) 
		{
        }

        /// <summary>
        /// A negative count shifts right by its magnitude, and a positive count shifts left: (-2,
        /// 12) gives 3 and (3, 5) gives 40. Counts stay below 64, so C#'s six-bit masking of long
        /// shift counts never changes them.
        /// </summary>
        protected override object OutlineEvent(long Validators, long NodeView)
        {
            if (Validators < 0)
            {
                return NodeView >> (int)(0 - Validators);
            }
            else
            {
                return NodeView << (int)Validators;
            }
        }
    }

    /// <summary>
    /// Token for a name referenced by index FullMutex. The name is resolved through the workbook
    /// each time the token is evaluated.
    /// </summary>
    internal class NullAstType : TParsedToken
    {
        internal int FullMutex;
        /// <summary>
        /// Token kind, reported by TokenKind and replaced in place by ForController.
        /// </summary>
        private TParsedTokenKind CoreQueue;

        internal NullAstType(TParsedTokenKind Sections, int TitleBar)
            : base(0)
        {
            CoreQueue = Sections;
            FullMutex = TitleBar;
        }

        internal override TParsedTokenKind TokenKind { get { return CoreQueue; } }
        /// <summary>
        /// Changes the kind of this same instance and returns it rather than a new token, so every
        /// holder of the reference sees the new kind.
        /// </summary>
        internal override TParsedToken ForController(TParsedTokenKind DataTokens, TTokenCache ParentId)
        {
            CoreQueue = DataTokens;
            return this;
        }

        /// <summary>
        /// Reports the unsupported construct and its name to the context and yields ErrName.
        /// FullUrlModel also calls it only to report, in one case returning ErrRef instead.
        /// </summary>
        protected object GetScore(TFormulaCellContext AnimalProperty, TUnsupportedFormulaErrorType Exceptions, string IsVerbatim)
        {
            AnimalProperty.ListIterations(Exceptions, IsVerbatim);
            return TFlxFormulaErrorValue.ErrName;
        }

        /// <summary>
        /// Calls the user-defined function MinLevel with the arguments from
        /// DerivedPerson.VersionField. It returns ErrName when SwitchToken is 0.
        /// </summary>
        protected object AppendDigit(string MinLevel, TFormulaCellContext NewMember, TEvalState DerivedPerson, TEvaluationId RequestResults)
        {
            if (DerivedPerson.VersionField.SwitchToken == 0)  return TFlxFormulaErrorValue.ErrName;

            object[] Args = DerivedPerson.VersionField.SetService(NewMember.Dates1904);

            // ActiveSheet is saved before ScaffoldAction and restored in the outer finally, while
            // NotifyHit runs in the inner finally. Both happen even when the function throws, and
            // NotifyHit always runs before the sheet is restored.
            int prevSheet = NewMember.Workbook.ActiveSheet;
            try
            {
                NewMember.Workbook.ScaffoldAction(DerivedPerson, RequestResults);
                try
                {
                    // The event arguments carry the sheet and positions built as Emails + 1 +
                    // MissingType and TestRead + 1 + PendingSend. The raw result is then converted
                    // by GetLocations.
                    return GetLocations(NewMember.Workbook, DerivedPerson, RequestResults, NewMember.Workbook.EvaluateUserDefinedFunction(MinLevel, new TUdfEventArgs(NewMember.Workbook, NewMember.Sheet, NewMember.Emails + 1 + NewMember.MissingType, NewMember.TestRead + 1 + NewMember.PendingSend), Args), NewMember.Dates1904);
                }
                finally
                {
                     NewMember.Workbook.NotifyHit();

                }
            }
            finally
            {
                NewMember.Workbook.ActiveSheet = prevSheet;
            }
        }

        /// <summary>
        /// An empty FileName means the current workbook. Otherwise IsGlobal looks up the file, and
        /// a null result makes GetLocations return ErrValue.
        /// </summary>
        private static ExcelFile CheckReply(ExcelFile CartIdPrompt, TXls3DRange IsNotId)
        {
            if (string.IsNullOrEmpty(IsNotId.FileName)) return CartIdPrompt;
            return CartIdPrompt.IsGlobal(IsNotId.FileName);
        }

        /// <summary>
        /// Turns a function result into a formula value. A one-cell range in the same workbook
        /// gives that cell's value, a range spanning two sheets gives ErrValue, and any other range
        /// becomes an array of cell values; non-range results go through HashAssemblies.
        /// </summary>
        [return: Alias("TFormulaValue")]
        private object GetLocations(ExcelFile Customers, TEvalState ItemsSource, TEvaluationId LeafChildren, object DatabaseName, bool LogToConsole)
        {
            TXls3DRange tx = DatabaseName as TXls3DRange;
            if (tx != null)
            {
                if (tx.IsOneCell && string.IsNullOrEmpty(tx.FileName)) return Customers.Adjust(tx.Sheet1, tx.Top, tx.Left, -1, ItemsSource, LeafChildren);

                if (tx.Sheet1 != tx.Sheet2) return TFlxFormulaErrorValue.ErrValue;
                ExcelFile rangeFile = CheckReply(Customers, tx);
                if (rangeFile == null) return TFlxFormulaErrorValue.ErrValue;

                // The array shape follows the range, so B2:C4 gives 3 rows by 2 columns. A
                // one-cell range with a FileName also ends up here, as a 1 x 1 array.
                object[,] ret = new object[tx.Bottom - tx.Top + 1, tx.Right - tx.Left + 1];

                for (int r = tx.Top; r <= tx.Bottom; r++)
                {
                    for (int c = tx.Left; c <= tx.Right; c++)
                    {
                        ret[r - tx.Top, c - tx.Left] = rangeFile.Adjust(tx.Sheet1, r, c, -1, ItemsSource, LeafChildren);
                    }
                }
                return ret;
            }
           
            return TParsedToken.HashAssemblies(DatabaseName, false, LogToConsole);
        }

        /// <summary>
        /// Reports whether the name is a user-defined function, using the isUDF flag from
        /// CreateForm.
        /// </summary>
        internal override bool GetNestedType(TFormulaCellContext MainRuleSet)
        {
            string ExtName;
            bool isUDF;
            bool isDeleted;

            MainRuleSet.Workbook.CreateForm(FullMutex, out ExtName, out isUDF, out isDeleted);
            return isUDF;

        }

        /// <summary>
        /// Resolves the name and returns true, with its token list in AddToDo, when it can be
        /// evaluated normally. False means RootElement already holds the final result: ErrNA for a
        /// deleted name, a function call result or a missing-function error, an external-reference
        /// error, or ErrName.
        /// </summary>
        protected virtual bool TryInvoke(TParsedTokenList BaseString, TFormulaCellContext CommitID, TRangeAggregator Restart, out object RootElement, out TParsedTokenList AddToDo, TEvalState Permissions, TEvaluationId Effects)
        {
            string ExtName;
            bool isUDF;
            bool isDeleted;

            AddToDo = CommitID.Workbook.CreateForm(FullMutex, out ExtName, out isUDF, out isDeleted);
            if (isDeleted)
            {
                RootElement = TFlxFormulaErrorValue.ErrNA;
                return false;
            }

            // Whenever ExtName is non-null, the result is settled in this branch and AddToDo is
            // never evaluated.
            if (ExtName != null)
            {
                if (isUDF)
                {  //UDF
                    if (!CommitID.Workbook.IsDefinedFunction(ExtName))
                    {
                        RootElement = GetScore(CommitID, TUnsupportedFormulaErrorType.MissingFunction, ExtName);
                        return false;
                    }
                    else   //known UDF
                    {
                         RootElement = AppendDigit(ExtName, CommitID, Permissions, Effects);
                         return false;
                    }
                }
                else
                {
                    //external reference
                    RootElement = GetScore(CommitID, TUnsupportedFormulaErrorType.ExternalReference, ExtName);
                    return false;
                }
            }

            if (AddToDo == null || AddToDo.LChevron)
            {
                //there is no way this should happen
                RootElement = TFlxFormulaErrorValue.ErrName;
                return false;
            }
            RootElement = null;
            return true;
        }

        /// <summary>
        /// Nesting depth of this token instance. Evaluate and ReadResolution share it, so re-entry
        /// through either one counts.
        /// </summary>
        int Queryable;
        internal override object Evaluate(TParsedTokenList ChunkNumber, TFormulaCellContext ExpirationTime, TRangeAggregator ContextType, TEvalState Northing, TEvaluationId TextSnapshot)
        {
            // The check runs before the increment, so MaxLambdaRecursion + 1 calls can be active
            // at once. The next call reports CircularReference and yields ErrName.
            if (Queryable > FlexCelConfig.MaxLambdaRecursion)
            {
                ExpirationTime.ListIterations(TUnsupportedFormulaErrorType.CircularReference, String.Empty);
                return TFlxFormulaErrorValue.ErrName;
            }

            Queryable++;
            // The finally undoes the increment on every exit, including exceptions, which keeps
            // the counter balanced.
            try
            {
                object RootElement;
                TParsedTokenList AddToDo;
                if (!TryInvoke(ChunkNumber, ExpirationTime, ContextType, out RootElement, out AddToDo, Northing, TextSnapshot))
                {
                    return RootElement;
                }

                // This is reached only when TryInvoke returned true, which means AddToDo is
                // non-null and LChevron is not set.
                return AddToDo.NotifyPaused(ExpirationTime, ContextType, Northing, TextSnapshot);
            }
            finally
            {
                Queryable--;
            }
        }

        /// <summary>
        /// Uses the same guard and resolution as Evaluate, but passes ContinueType.NextPos as the
        /// aggregator and evaluates the token list through DetectAXFormat.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList Extrainfo, TFormulaCellContext UserInfo, TEvalState TypeInstance, TEvaluationId Something)
        {
            if (Queryable > FlexCelConfig.MaxLambdaRecursion)
            {
                UserInfo.ListIterations(TUnsupportedFormulaErrorType.CircularReference, String.Empty);
                return TFlxFormulaErrorValue.ErrName;
            }

            
            Queryable++;
            try
            {
                object RootElement;
                TParsedTokenList AddToDo;
                if (!TryInvoke(Extrainfo, UserInfo, ContinueType.NextPos, out RootElement, out AddToDo, TypeInstance, Something))
                {
                    return RootElement;
                }

                return AddToDo.DetectAXFormat(UserInfo, TypeInstance, Something);
            }
            finally
            {
                Queryable--;
            }

        }

        /// <summary>
        /// Equal when the base comparison holds and the other token is a NullAstType, or a subclass
        /// of it, with the same name index and kind.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken Position)
        {
            if (!base.GetCursorPos(Position)) return false;
            NullAstType ptg = Position as NullAstType;
            if (ptg == null) return false;
            if (ptg.FullMutex != FullMutex || ptg.CoreQueue != CoreQueue) return false;
            return true;
        }
    }

    /// <summary>
    /// Name token that also carries AltCtorDrops, which is passed to OpenAsync ahead of FullMutex.
    /// </summary>
    internal class FullUrlModel : NullAstType
    {

        internal int AltCtorDrops;

        /// <summary>
        /// The third parameter becomes the name index FullMutex, and the second becomes
        /// AltCtorDrops.
        /// </summary>
        internal FullUrlModel(TParsedTokenKind NameComparer, int CurrentContext, int CANCELLED)
            : base(NameComparer, CANCELLED)
        {
            AltCtorDrops = CurrentContext;
        }


        /// <summary>
        /// Reports isUDFRange from OpenAsync, in the same role as isUDF in the base class.
        /// </summary>
        internal override bool GetNestedType(TFormulaCellContext Booking)
        {
            string ExtName;
            string TableName;
            int IndexType;
            bool isUDFRange;
            bool isDeleted;

            Booking.Workbook.OpenAsync(AltCtorDrops, FullMutex, out ExtName, out TableName, out IndexType, out isUDFRange, out isDeleted);
            return isUDFRange;
        }

        /// <summary>
        /// Follows the same contract as the base TryInvoke, but is keyed by TableName. It adds a
        /// branch that reads a named range from another workbook.
        /// </summary>
        protected override bool TryInvoke(TParsedTokenList Canvas, TFormulaCellContext BestCandidate, TRangeAggregator SmallInteger, out object WasSuccessful, out TParsedTokenList FontFamily, TEvalState SelectionPath, TEvaluationId IsPublic)
        {
            string ExtName;
            string TableName;
            int IndexType;
            bool isUDFRange;
            bool isDeleted;

            FontFamily = BestCandidate.Workbook.OpenAsync(AltCtorDrops, FullMutex, out ExtName, out TableName, out IndexType, out isUDFRange, out isDeleted);
            if (isDeleted)
            {
                WasSuccessful = TFlxFormulaErrorValue.ErrNA;
                return false;
            }

            if (TableName != null)
            {
                if (isUDFRange)
                {  //UDF

                    // A function-style name that matches a defined name is reported as a missing
                    // function but yields ErrRef. The match can be workbook-level (sheet 0) or on
                    // the current sheet.
                    if (BestCandidate.Workbook.FindNamedRange(TableName, 0) >= 0 || BestCandidate.Workbook.FindNamedRange(TableName, BestCandidate.Sheet) >= 0)
                    {
                        GetScore(BestCandidate, TUnsupportedFormulaErrorType.MissingFunction, TableName);
                        WasSuccessful = TFlxFormulaErrorValue.ErrRef;
                        return false;
                    }

                    else if (!BestCandidate.Workbook.IsDefinedFunction(TableName))
                    {
                        WasSuccessful = GetScore(BestCandidate, TUnsupportedFormulaErrorType.MissingFunction, TableName);
                        return false;
                    }
                    else   //known UDF
                    {
                        WasSuccessful = AppendDigit(TableName, BestCandidate, SelectionPath, IsPublic);
                        return false;
                    }
                }
                
                //external reference
                ExcelFile EFile = BestCandidate.Workbook.IsGlobal(ExtName);
                // When the external workbook is found, the named range is looked up in it with
                // scope IndexType. A miss clears ExtName, so the check below gives ErrRef.
                if (EFile != null)
                {
                    int Index = EFile.FindNamedRange(TableName, IndexType);
                    if (Index < 0)
                    {
                        ExtName = null;
                        IndexType = -1;
                    }

                    if (ExtName == null)
                    {
                        WasSuccessful = TFlxFormulaErrorValue.ErrRef;
                        return false;
                    }

                    // r1 comes from XorOperator and is pointed at the external file with
                    // GetItemById. The named range value is then read through r1.Workbook rather
                    // than through BestCandidate.
                    TFormulaCellContext r1 = BestCandidate.XorOperator();

                    ExcelFile OtherFile = BestCandidate.Workbook.IsGlobal(ExtName);
                    if (OtherFile == null)
                    {
                        WasSuccessful = TFlxFormulaErrorValue.ErrRef;
                        return false;
                    }
                    r1.GetItemById(OtherFile);
                    WasSuccessful = r1.Workbook.ReadElemValue(Index, IndexType, SmallInteger, SelectionPath, IsPublic);
                    return false;
                }
                
                // An external workbook that IsGlobal cannot find is reported as an unsupported
                // external reference.
                WasSuccessful = GetScore(BestCandidate, TUnsupportedFormulaErrorType.ExternalReference, ExtName);
                return false;
            }
            

            if (FontFamily == null || FontFamily.LChevron)
            {

                //there is no way this should happen
                WasSuccessful = TFlxFormulaErrorValue.ErrName;
                return false;
            }
            // When true is returned, the caller uses only FontFamily and never reads this value.
            WasSuccessful = true;
            return true;
        }

        /// <summary>
        /// Adds the AltCtorDrops comparison on top of the base equality, which already compares the
        /// name index and kind.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken References)
        {
            if (!base.GetCursorPos(References)) return false;
            FullUrlModel ptg = References as FullUrlModel;
            if (ptg == null) return false;
            if (ptg.AltCtorDrops != AltCtorDrops) return false;
            return true;
        }

        /// <summary>
        /// IsInvalid reads and writes AltCtorDrops directly.
        /// </summary>
        internal override int IsInvalid { get { return AltCtorDrops; } set { AltCtorDrops = value; } }

    }
}
