/*
 * Formula tokens for named values and for functions that reshape arrays and ranges. Cursor holds a
 * name and two helpers that turn a stored value into a result: SetLifetime passes a 3D range to
 * the range aggregator, and ClearValues turns it into a pair of TCellRef corners. PayBillDialog
 * looks its name up in the evaluation state's VersionField and passes the value found to those
 * helpers. CustomerDTO evaluates name and value pairs into an array handed to VersionField, then
 * evaluates its last argument. OptionValue stacks its arguments row by row into one array, and
 * ToolBarSlider flattens a range or array in two passes, first counting and then filling a result
 * whose shape subclasses choose.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Core
{
	#region Type dependent functions

	#region Cursor

    internal abstract class Cursor : TParsedToken
    {
        internal Cursor(string ShowEndOfLine)
                    : base((int)PlaceholderContext.Idle)
        {
            CryptoPassword = ShowEndOfLine;
        }

        /// <summary>
        /// A TXls3DRange is passed with all its bounds to AsBsonMaxKey.OnFailed. Any other value,
        /// null included, is returned as it is.
        /// </summary>
        protected static object SetLifetime (
            TFormulaCellContext BigNumber,
            TRangeAggregator AsBsonMaxKey,
            TEvalState ParentAssembly,
            TEvaluationId Language,
            [Alias("TFormulaValue")]
            object IsCool)
        {
            TXls3DRange excelRange = IsCool as TXls3DRange;
            if (excelRange != null)
            {
                // For a range with a file name, the context comes from BigNumber.XorOperator() and
                // is then pointed at that file by GetItemById. An empty file name keeps BigNumber.
                TFormulaCellContext local = String.IsNullOrEmpty(excelRange.FileName) ? BigNumber : BigNumber.XorOperator();

                if (!String.IsNullOrEmpty(excelRange.FileName))
                {
                    ExcelFile file = BigNumber.Workbook.IsGlobal(excelRange.FileName);
                    // A file name that the workbook cannot find through IsGlobal gives #REF!.
                    if (file == null) return TFlxFormulaErrorValue.ErrRef;

                    local.GetItemById(file);
                }

                return AsBsonMaxKey.OnFailed(local, excelRange.FileName, excelRange.Sheet1, excelRange.Sheet2, excelRange.Top, excelRange.Left, excelRange.Bottom, excelRange.Right, ParentAssembly, Language);
            }
            return IsCool;
        }

        /// <summary>
        /// Uses the same file handling as SetLifetime, but turns the range into a two-element
        /// TCellRef array. The first corner is Sheet1, Top, Left and the second is Sheet2, Bottom,
        /// Right.
        /// </summary>
        protected static object ClearValues (
            TFormulaCellContext Finder, 
            [Alias("TFormulaValue")]
            object IsSingleton)
        {
            TXls3DRange excelRange = IsSingleton as TXls3DRange;
            if (excelRange != null)
            {
                TFormulaCellContext local = String.IsNullOrEmpty(excelRange.FileName) ? Finder : Finder.XorOperator();

                if (!String.IsNullOrEmpty(excelRange.FileName))
                {
                    ExcelFile file = Finder.Workbook.IsGlobal(excelRange.FileName);
                    if (file == null) return TFlxFormulaErrorValue.ErrRef;

                    local.GetItemById(file);
                }

                return new TCellRef[] { new TCellRef(local.Workbook, null, excelRange.Sheet1, excelRange.Top, excelRange.Left),
                    new TCellRef(local.Workbook, null, excelRange.Sheet2, excelRange.Bottom, excelRange.Right)};
            }
            // Values already in reference form, a TCellRef array or a DocumentLine, pass through.
            // Anything else, null included, gives #REF!.
            if (!(IsSingleton is TCellRef[]) && !(IsSingleton is DocumentLine))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }
            return IsSingleton;
        }


        /// <summary>
        /// Tokens match when the base check passes and the names are equal under ordinal,
        /// case-sensitive string comparison.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken StartTag)
        {
            if (!base.GetCursorPos(StartTag)) return false;
            
            Cursor cSt = StartTag as Cursor;
            if (cSt == null) return false;

            return cSt.CryptoPassword == CryptoPassword;
        }


        internal override TParsedTokenKind TokenKind { get { return TParsedTokenKind.OffColumnStart; } } 


        /// <summary>
        /// With UpdateMillis set, the name gets the _xlpm. prefix, so a name x becomes _xlpm.x.
        /// Otherwise the name is returned bare.
        /// </summary>
        public string GetUsedMethods(bool UpdateMillis)
        {
            if (UpdateMillis)
            {
                return "_xlpm." + CryptoPassword;
            }
            else
            {
                return CryptoPassword;
            }
        }

        /// <summary>
        /// Set once by the constructor and used for lookups, for equality and by GetUsedMethods.
        /// </summary>
        protected readonly string CryptoPassword;
    }
	#endregion

	#region Variable
    [Alias("Object", "TFormulaValue")]
	internal sealed class PayBillDialog : Cursor
	{
        internal PayBillDialog(string StringA) : base(StringA) { }

        /// <summary>
        /// Names listed in IsBackground, and empty names, give a plain copy of the token.
        /// Otherwise, if LastKey.Start4 has a value for the name, the token is replaced by a
        /// BasicTagger holding that name and value. If it has none, the token is copied as well.
        /// </summary>
        internal TParsedToken FilterInput(
            System.Collections.Generic.HashSet<string> IsBackground, 
            PropertyRule LastKey)
        {
            if (IsBackground.Contains(CryptoPassword) || string.IsNullOrEmpty(CryptoPassword)) return TestNoLock();

            object val;

            if (LastKey.Start4(CryptoPassword, out val)) return new BasicTagger(CryptoPassword, val);

            return TestNoLock();
        }


        internal override object Evaluate(
            TParsedTokenList OriginalObject,
            TFormulaCellContext Incoming,
            TRangeAggregator PreviousLevel,
            TEvalState UserName,
            TEvaluationId PInvokeInfo)
        {
            object val;
            // Looks the name up in the state's VersionField and hands the value to SetLifetime. A
            // stored 3D range becomes a range result, and other values come back as they are.
            UserName.VersionField.Start4(CryptoPassword, out val);

            return SetLifetime(Incoming, PreviousLevel, UserName, PInvokeInfo, val);
        }

        internal override object ReadResolution(
            TParsedTokenList SentimentScore,
            TFormulaCellContext TiltFactor,
            TEvalState Invoked,
            TEvaluationId Clients)
        {
            // Same lookup as Evaluate, but ClearValues turns the value into reference form or
            // #REF!.
            object val;
            Invoked.VersionField.Start4(CryptoPassword, out val);

            return ClearValues(TiltFactor, val);
        }


        internal override TParsedTokenKind IsCancelled { get { return TParsedTokenKind.StdInReader; } }
        internal override TParsedTokenKind PreRequestHook { get { return TParsedTokenKind.StdInReader; } }

        /// <summary>
        /// Returns a new token with the same name rather than this instance.
        /// </summary>
        internal override TParsedToken TestNoLock()
        {
            return new PayBillDialog(CryptoPassword);
        }
    }
	#endregion

	#region Array

    internal class CustomerDTO : TFunctionToken
    {
        internal CustomerDTO(int Virtual, TParsedTokenKind Signatures, TFunctionAndCache CurrentChar)
            : base(Virtual, Signatures, CurrentChar)
        {
        }

        internal override object Evaluate(
            TParsedTokenList OptionTwo,
            TFormulaCellContext AllVariables,
            TRangeAggregator MethodGroup,
            TEvalState BeginColumn,
            TEvaluationId ReleaseNotes)
        {
            // Records ArgCount start positions from AssignTest, one per argument, each followed by
            // PeekMessage. Arguments are then evaluated by jumping back to these positions with
            // FillProperties.
            int[] Backups = new int[ArgCount];

            for (int i = 0; i < Backups.Length; i++)
            {
                Backups[i] = OptionTwo.AssignTest();
                OptionTwo.PeekMessage();
            }

            // Position after all the arguments. Both the #N/A exit and the normal return restore
            // it, so the caller carries on past this function.
            int NamedClass = OptionTwo.AssignTest();

            // The last argument is the body and the others form name and value pairs, so 5
            // arguments give 2 pairs.
            GetCommand[] NameChecks = new GetCommand[(ArgCount - 1) / 2];

            // NameChecks is handed to VersionField while still empty. GetSessionID in the finally
            // block runs on every exit, including the #N/A return and exceptions.
            BeginColumn.VersionField.NullSafeTrim(NameChecks);

		    try
            {
                // Pairs are read from the highest position down. With 5 arguments, i = 1 takes its
                // name from Backups[4] and its value from Backups[3], i = 0 takes Backups[2] and
                // Backups[1], and Backups[0] is left for the body.
                int idx = Backups.Length - 1;

                for (int i = NameChecks.Length - 1; i >= 0; i--)
                {
                    OptionTwo.FillProperties(Backups[idx]);
                    idx--;
                    object nm = OptionTwo.EvaluateNext(AllVariables, BeginColumn, ReleaseNotes);

                    string cs = nm as string;
                    // A name that is not a non-empty string ends evaluation with #N/A after the
                    // position is restored.
                    if (string.IsNullOrEmpty(cs)) { OptionTwo.FillProperties(NamedClass); return TFlxFormulaErrorValue.ErrNA; }
                    OptionTwo.FillProperties(Backups[idx]);
                    idx--;

                    // The value is evaluated with CopyInput.LoopContinue and passed through
                    // HashAssemblies with the workbook's Dates1904 setting before it is stored.
                    object v = TParsedToken.HashAssemblies(OptionTwo.EvaluateNextWith(AllVariables, CopyInput.LoopContinue, BeginColumn, ReleaseNotes), true, AllVariables.Dates1904);

                    // This writes into the same array already handed to VersionField, so each
                    // later value is evaluated after the higher-index pairs are in place.
                    NameChecks[i] = new GetCommand(cs, v);
                }

                OptionTwo.FillProperties(Backups[0]);


                // The body runs in the context from XorOperator with CurrentSearch set, while the
                // pairs above used AllVariables directly.
                TFormulaCellContext ptgCtx = AllVariables.XorOperator();
                ptgCtx.CurrentSearch = true;

                object last = OptionTwo.EvaluateNext(ptgCtx, BeginColumn, ReleaseNotes);
                OptionTwo.FillProperties(NamedClass);
                return last;
            }
            finally
            {
                BeginColumn.VersionField.GetSessionID();
            }
        }
    }
    #endregion

    #region MergedProperty
    internal class OptionValue : TFunctionToken
    {
        internal OptionValue(int DaysFormat, TParsedTokenKind LocationsBag, TFunctionAndCache PackageName) : base(DaysFormat, LocationsBag, PackageName) { }

        internal override object Evaluate(
            TParsedTokenList SpaceAsPlus, 
            TFormulaCellContext IsDeleted, 
            TRangeAggregator DailyToken, 
            TEvalState KeyUpdates, 
            TEvaluationId ReadMore)
        {

            // Each argument yields either a cell range, as a corner pair in Additions and
            // Removals, or an array in Values. The first pass sizes the result and the second
            // copies into it.
            object[][,] Values = new object[ArgCount][,];

            TCellRef[] Additions = new TCellRef[ArgCount];
            TCellRef[] Removals = new TCellRef[ArgCount];

            int Rows = 0;
            int Cols = 0;

            for (int i = 0; i < ArgCount; i++)
            {
                // GetStackValue reports no error with the value 255, and any other value is
                // returned as the function's result.
                TFlxFormulaErrorValue err = TParsedToken.GetStackValue(SpaceAsPlus, IsDeleted, KeyUpdates, ReadMore, out Additions[i], out Removals[i], out Values[i], TFlxFormulaErrorValue.ErrRef, true, true, false);
                if (err != (TFlxFormulaErrorValue)255) return err;

                if (Additions[i] != null)
                {
                    // Both corners must be in the same workbook. Rows count once per sheet, so
                    // rows 2 to 4 on sheets 1 to 3 give 3 × 3 = 9 rows, and the column count is
                    // the widest argument.
                    if (Additions[i].Defaulto != Removals[i].Defaulto) return TFlxFormulaErrorValue.ErrRef;
                    int rCols = Math.Abs(Additions[i].Scrollable - Removals[i].Scrollable) + 1;
                    if (rCols > Cols) Cols = rCols;

                    int rRows = Math.Abs(Additions[i].GetterRole - Removals[i].GetterRole) + 1;
                    if (Additions[i].FireMethod != Removals[i].FireMethod) rRows *= Math.Abs(Additions[i].FireMethod - Removals[i].FireMethod) + 1;

                    Rows += rRows;
                }
                else if (Values[i] != null)
                {
                    // A 1×1 array whose only value is a Factory gives #VALUE!.
                    if (Values[i].GetLength(0) == 1 && Values[i].GetLength(1) == 1 && Values[i][0,0] is Factory)
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }

                    Rows += Values[i].GetLength(0);
                    if (Values[i].GetLength(1) > Cols) Cols = Values[i].GetLength(1);
                }
                else return TFlxFormulaErrorValue.ErrValue;
            }
            // Zero total rows or columns leave nothing to return, so the result is #N/A.
            if (Cols <= 0 || Rows <= 0) return TFlxFormulaErrorValue.ErrNA;

            object[,] res = new object[Rows, Cols];
            int n = 0;
            // Arguments are copied from the highest index down. For example, a 2×3 array and a
            // one-column range of 4 rows give a 6×3 result, with #N/A in columns 1 and 2 of the
            // range's rows.
            for (int k = ArgCount - 1; k >= 0; k--)
            {
                if (Values[k] != null)
                {
                    for (int i = 0; i < Values[k].GetLength(0); i++)
                    {
                        for (int j = 0; j < Values[k].GetLength(1); j++)
                        {
                            res[n + i, j] = Values[k][i, j];
                        }

                        // Rows narrower than the widest argument are padded with #N/A.
                        for (int j = Values[k].GetLength(1); j < Cols; j++)
                        {
                            res[n + i, j] = TFlxFormulaErrorValue.ErrNA;
                        }
                    }

                    n += Values[k].GetLength(0);
                }
                else if (Additions[k] != null)
                {
                    int start = Math.Min(Additions[k].FireMethod, Removals[k].FireMethod);
                    int end = Math.Max(Additions[k].FireMethod, Removals[k].FireMethod);
                    // Each sheet of a 3D range adds its rows in sheet order, and within a sheet
                    // the cells are read row by row through Adjust.
                    for (int l = start; l <= end; l++)
                    {
                        int c0 = Math.Min(Additions[k].Scrollable, Removals[k].Scrollable);
                        int c1 = Math.Max(Additions[k].Scrollable, Removals[k].Scrollable);
                        int r0 = Math.Min(Additions[k].GetterRole, Removals[k].GetterRole);
                        int r1 = Math.Max(Additions[k].GetterRole, Removals[k].GetterRole);
                        for (int row = r0; row <= r1; row++)
                        {
                            for (int col = c0; col <= c1; col++)
                            {
                                res[n + row - r0, col - c0] = Additions[k].Defaulto.Adjust(l, row, col, -1, KeyUpdates, ReadMore);
                            }
                            for (int j = c1 - c0 + 1; j < Cols; j++)
                            {
                                res[n + row - r0, j] = TFlxFormulaErrorValue.ErrNA;
                            }
                        }
                        // n moves past one sheet's rows after each sheet.
                        n += r1 - r0 + 1;
                    }
                }
            }

            return res;
        }
    }
    #endregion

    #region Slider
    internal abstract class ToolBarSlider : TFunctionToken
    {
        internal ToolBarSlider(int ExplainEndKey, TParsedTokenKind NewIntent, TFunctionAndCache OrderReference)
            : base(ExplainEndKey, NewIntent, OrderReference)
        {}

        /// <summary>
        /// Arguments come off in reverse. The optional third argument (column-by-column order)
        /// comes first, then the optional second (which values to skip), then the source.
        /// </summary>
        internal override object Evaluate(
            TParsedTokenList CodeString,
            TFormulaCellContext AskForAttendee,
            TRangeAggregator Checkpoint,
            TEvalState PhysicalPath, 
            TEvaluationId Component2)
        {
            bool callUs = false;
            if (ArgCount > 2)
            {
                object callUsTag = CodeString.EvaluateNext(AskForAttendee, PhysicalPath, Component2);
                if (callUsTag is TFlxFormulaErrorValue) return callUsTag;
                // A missing or Factory third argument keeps the default of row-by-row order.
                // Anything else must convert to a bool through UpdateSeats, or the result is
                // #VALUE!.
                if (callUsTag != null && !(callUsTag is Factory))
                {
                    if (!TParsedToken.UpdateSeats(callUsTag, out callUs))
                        return TFlxFormulaErrorValue.ErrValue;
                }
            }

            int flag = 0;
            if (ArgCount > 1)
            {
                object flagTag = CodeString.EvaluateNext(AskForAttendee, PhysicalPath, Component2);
                if (flagTag is TFlxFormulaErrorValue) return flagTag;
                TFlxFormulaErrorValue num;
                // SpecTestSub turns the second argument into an int, or supplies the error to
                // return.
                if (!TParsedToken.SpecTestSub(flagTag, out flag, out num))
                    return num;
            }

            TCellRef opA, opB;
            object[,] values;
            TFlxFormulaErrorValue err = TParsedToken.GetStackValue(CodeString, AskForAttendee, PhysicalPath, Component2, out opA, out opB, out values, TFlxFormulaErrorValue.ErrRef, true, true, false);
            // The same 255 sentinel as in OptionValue means no error.
            if (err != (TFlxFormulaErrorValue) byte.MaxValue) return err;

            // Both passes use the same walk. The first, with no result array, only counts the
            // values kept. ToNumber then allocates for that count, and the second pass fills it
            // through BuildCache.
            int numMessages;

            if (opA != null)
            {
                // A range whose corners are in different workbooks gives #REF!.
                if (opA.Defaulto != opB.Defaulto) return TFlxFormulaErrorValue.ErrRef;
                TryGetEntry(PhysicalPath, Component2, null, opA, opB, flag, callUs, out numMessages);
            }
            else if (values != null)
            {
                QSharpData(null, values, flag, callUs, out numMessages);
            }
            else
            {
                return TFlxFormulaErrorValue.ErrValue;
            }

            // Zero kept values give #CALC!. A negative count comes only from the 1×1 Factory check
            // in QSharpData and gives #VALUE!.
            if (numMessages == 0) return TFlxFormulaErrorValue.ErrCalc;
            if (numMessages < 0) return TFlxFormulaErrorValue.ErrValue;

            object[,] result = ToNumber(numMessages);

            if (opA != null)
            {
                TryGetEntry(PhysicalPath, Component2, result, opA, opB, flag, callUs, out numMessages);
            }
            else
            {
                QSharpData(result, values, flag, callUs, out numMessages);
            }

            return result;
        }

        /// <summary>
        /// Walks the whole array, column by column when County is set and row by row otherwise.
        /// Each value that OnTurnAsync does not skip goes to BuildCache at the next index, and
        /// WhileToken ends as the number kept. For example, [[1, 2], [3, null]] with ImportAction 1
        /// keeps 1, 2, 3 by row, or 1, 3, 2 by column.
        /// </summary>
        private void QSharpData(object[,] Restarted,
            object[,] FloatProperty,
            int ImportAction,
            bool County, out int WhileToken)
        {
            if (FloatProperty.GetLength(0) == 1 && FloatProperty.GetLength(1) == 1 && FloatProperty[0, 0] is Factory)
            {
                WhileToken = -1;
                return;
            }

            WhileToken = 0;

            int RcChainingIds = 0;
            int XrChainingIds = FloatProperty.GetLength(1) - 1;
            int DcChainingIds = 0;
            int ErChainingIds = FloatProperty.GetLength(0) - 1;

            if (County)
            {
                for (int CC = RcChainingIds; CC <= XrChainingIds; CC++)
                {
                    for (int RR = DcChainingIds; RR <= ErChainingIds; RR++)
                    {
                        object val = FloatProperty[RR, CC];
                        if (!OnTurnAsync(val, ImportAction))
                        {
                            if (Restarted != null) BuildCache(Restarted, WhileToken, val);
                            WhileToken++;
                        }
                    }
                }
            }
            else
            {
                for (int RR = DcChainingIds; RR <= ErChainingIds; RR++)
                {
                    for (int CC = RcChainingIds; CC <= XrChainingIds; CC++)
                    {
                        object val = FloatProperty[RR, CC];
                        if (!OnTurnAsync(val, ImportAction))
                        {
                            if (Restarted != null) BuildCache(Restarted, WhileToken, val);
                            WhileToken++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as QSharpData but over a range, repeated for each sheet between the corners.
        /// PaddingRight selects column-by-column order within each sheet.
        /// </summary>
        private void TryGetEntry(
                    TEvalState IsProtected, 
                    TEvaluationId BuildNumber, 
                    object[,] ParameterCount, 
                    TCellRef ValueAsInt, 
                    TCellRef TaggerFactory,
                    int Flushes,
                    bool PaddingRight, out int MessageCount)
        {
            MessageCount = 0;
            int s0 = Math.Min(ValueAsInt.FireMethod, TaggerFactory.FireMethod);
            int s1 = Math.Max(ValueAsInt.FireMethod, TaggerFactory.FireMethod);
            for (int s = s0; s <= s1; s++)
            {
                int c0 = Math.Min(ValueAsInt.Scrollable, TaggerFactory.Scrollable);
                int c1 = Math.Max(ValueAsInt.Scrollable, TaggerFactory.Scrollable);
                int r0 = Math.Min(ValueAsInt.GetterRole, TaggerFactory.GetterRole);
                int r1 = Math.Max(ValueAsInt.GetterRole, TaggerFactory.GetterRole);

                if (!PaddingRight)
                {
                    for (int r = r0; r <= r1; r++)
                    {
                        for (int c = c0; c <= c1; c++)
                        {
                            object val;
                            // The last argument tells TestGrayscale whether this is the filling
                            // pass.
                            if (!TestGrayscale(ValueAsInt.Defaulto, IsProtected, BuildNumber, s, r, c, out val, Flushes, ParameterCount != null))
                            {
                                if (ParameterCount != null) BuildCache(ParameterCount, MessageCount, val);
                                MessageCount++;
                            }
                        }
                    }
                }
                else
                {
                    for (int c = c0; c <= c1; c++)
                    {
                        for (int r = r0; r <= r1; r++)
                        {
                            object val;
                            if (!TestGrayscale(ValueAsInt.Defaulto, IsProtected, BuildNumber, s, r, c, out val, Flushes, ParameterCount != null))
                            {
                                if (ParameterCount != null) BuildCache(ParameterCount, MessageCount, val);
                                MessageCount++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a value is skipped: flag 1 skips empty values, 2 skips errors, 3 skips
        /// both, and any other flag skips nothing.
        /// </summary>
        private bool OnTurnAsync(object MaxForwards, int CommandLine)
        {
            switch (CommandLine)
            {
                case 1:
                    return MaxForwards == null;

                case 2:
                    return MaxForwards is TFlxFormulaErrorValue;

                case 3:
                    return MaxForwards is TFlxFormulaErrorValue || MaxForwards == null;
            }
            return false;
        }

        private bool TestGrayscale(ExcelFile ArrayItemCount, TEvalState TargetPort,
            TEvaluationId CalendarName, int AuthorCountry, int Primary, int TimeSeconds, out object PersistCommit, int Separator,
            bool PackageId)
        {
            // A cell is read only when filling or when the flag can skip it. In the counting pass
            // with a flag outside 1 to 3, the value stays null and OnTurnAsync keeps it without a
            // sheet read.
            if (PackageId || (Separator >= 1 && Separator <= 3))
                PersistCommit = ArrayItemCount.Adjust(AuthorCountry, Primary, TimeSeconds, -1, TargetPort, CalendarName);
            else
                PersistCommit = null;

            return OnTurnAsync(PersistCommit, Separator);
        }

        /// <summary>
        /// Subclasses choose the result shape for a given count and where each indexed value is
        /// placed, so the same walk can produce different layouts.
        /// </summary>
        protected abstract object[,] ToNumber(int EventCategory);
        protected abstract void BuildCache(object[,] Expand, int IsDoubleColon, object VoiceName);
    }

    #endregion

    #endregion
}
