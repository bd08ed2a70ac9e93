using System;
using System.Xml.Serialization;
using System.Linq;
using System.Runtime.CompilerServices;
using FlexCel.Core;









namespace FlexCel.Core
{
    #region SubThree
    /// <summary>
    /// All JsonMetadata methods that take 3 parameters derive from this class.
    /// </summary>
    internal abstract class SubSubSubDest : Model7
    {
        private readonly int Modulus;

        protected abstract void WithModel(long InsideBehavior, long DisposingField, ref TValueAndCount BeepCount, int AcceptCharset, int Certificate, BinaryPixelOp ValueInt);

        internal SubSubSubDest(int Children, TParsedTokenKind RawJson, TFunctionAndCache ImagePath, int BodyHandler)
            : base(Children, RawJson, ImagePath)
        {
            Modulus = BodyHandler;
        }

        internal override object Evaluate(TParsedTokenList EventMinute, TFormulaCellContext MethodName, TRangeAggregator InvalidDSig, TEvalState DownVotes, TEvaluationId StartDate)
        {
            TextSourceView useBefores;
            bool maxDisplaySize = DownVotes.BusEvents;
            // The flag is saved, forced on for the whole evaluation and restored in the finally
            // block, so an early return from any argument check still puts back the caller's
            // value.
            DownVotes.BusEvents = true;
            try
            {

                #region Column Enum Test

                // After the optional leading arguments (Modulus of them), the rest must come in
                // range/criteria pairs. An odd remainder cannot be split into pairs, so it gives
                // #N/A.
                if ((FArgCount - Modulus) % 2 != 0)  return TFlxFormulaErrorValue.ErrNA; //Not valid testing several args together.

                // Number of range/criteria pairs. For example, 5 arguments with Modulus 1 gives 2
                // pairs.
                BinaryPixelOp args = new BinaryPixelOp((FArgCount - Modulus) / 2);

                // Zero pairs (only the leading arguments present) has nothing to test against, so
                // it is rejected.
                if (args.ReservedSeats < 1) return TFlxFormulaErrorValue.ErrNA;

                // These start at the caller's sizes and can only shrink in AfterRender, to the
                // smallest multi-cell range seen.
                int maxColCount = MethodName.PartitionAt;
                int maxOverflowCount = MethodName.Utf8NoPreamble;

                //for a single cell it may be more easy to just return the value, because it can be multiple types, but we can't do this if we have 
                //several cells, because the result may be an array.
                int rows = 1;
                int cols = 1;
                bool overlapping = false;
                // Each pass pops one criteria value and then its range from the evaluation stack,
                // so the work runs in reverse argument order.
                for (int i = 0; i < args.ReservedSeats; i++)
                {
                    XmlSerializer[,] vals = CommandRan2(EventMinute, MethodName, DownVotes, StartDate, out bool convertedToPrimitive);
                    // A criteria argument that had to be turned into a primitive cannot be tested
                    // here, so the whole call gives #N/A.
                    if (convertedToPrimitive) return TFlxFormulaErrorValue.ErrNA;
                    args.Services(i, vals);

                    // The result grows to the largest criteria array. A 3x1 criteria array makes
                    // an array result with 3 rows.
                    if (args[i].DetailsString.GetLength(0) > rows) rows = args[i].DetailsString.GetLength(0);
                    if (args[i].DetailsString.GetLength(1) > cols) cols = args[i].DetailsString.GetLength(1);

                    TFlxFormulaErrorValue error = TParsedToken.TestCreateNull(EventMinute, MethodName, DownVotes, StartDate, out IntRect cr, out object[,] overflown, true);
                    if (error != TFlxFormulaErrorValue.Empty) return error;

                    if (cr != null)
                    {
                        // Only a single rectangular area is accepted as a range. Unions of several
                        // areas give #VALUE!.
                        if (cr.MediaFeature() || cr.Friends != 1) return TFlxFormulaErrorValue.ErrValue;
                        args.EnumTest(i, new TextSourceView(cr[0]));

                        // Every range must match the size of the first one. The first one is
                        // compared with itself, so it always passes this step.
                        TFlxFormulaErrorValue comparerError = ArrayBoolean(args[i].PropertyMap.Logical2(0, 0), args[0].PropertyMap.Logical2(0, 0));
                        if (comparerError == TFlxFormulaErrorValue.Empty) continue;
                        return comparerError;
                    }

                    //flatten matrices
                    args.EnumTest(i, AfterRender(ref overlapping, ref maxColCount, ref maxOverflowCount, overflown, args));

                    //Grow matrix
                    CreateWikiPage(args[i].PropertyMap, args.NullableRole);
                }

                // With a leading argument, its range is read last because it sits deepest on the
                // stack. Its size must also match the first criteria range.
                if (Modulus > 0)
                {
                    IntRect cr = null;
                    TFlxFormulaErrorValue error = BeginDelete(EventMinute, MethodName, DownVotes, ref StartDate, ref cr, out object[,] overflown);
                    if (error != TFlxFormulaErrorValue.Empty) return error;

                    if (cr != null)
                    {
                        if (cr.MediaFeature() || cr.Friends != 1) return TFlxFormulaErrorValue.ErrValue;
                        useBefores = new TextSourceView(cr[0]);
                        // A mismatch in size between the value range and the criteria ranges gives
                        // the error returned by ArrayBoolean.
                        TFlxFormulaErrorValue comparerError = ArrayBoolean(useBefores.Logical2(0, 0), args[0].PropertyMap.Logical2(0, 0));
                        if (comparerError != TFlxFormulaErrorValue.Empty) return comparerError;
                    }
                    else
                    {
                        //flatten matrices
                        useBefores = AfterRender(ref overlapping, ref maxColCount, ref maxOverflowCount, overflown, args);

                        CreateWikiPage(useBefores, args.NullableRole);
                    }
                }
                else useBefores = args[0].PropertyMap;

                //Create final matrix
                if (!overlapping) { maxOverflowCount = cols; maxColCount = rows; }
                return ForwardChar4(MethodName, DownVotes, StartDate, useBefores, args, maxColCount, maxOverflowCount);

                #endregion Column Enum Test
            }
            finally 
            {
                DownVotes.BusEvents = maxDisplaySize; 
            }

        }

        /// <summary>
        /// Turns an evaluated array of ranges into a matrix of range entries. Any dimension larger
        /// than 1 marks the result as overlapping and shrinks the result size to that dimension.
        /// Error cells stay as errors.
        /// </summary>
        private static TextSourceView AfterRender(ref bool Recovering, ref int AsBsonMinKey, ref int Incoming, object[,] Projects, BinaryPixelOp CopyFrom)
        {
            #region Flatten Test

            if (Projects.GetLength(0) > 1)
            {
                Recovering = true;
                if (Projects.GetLength(0) < AsBsonMinKey) AsBsonMinKey = Projects.GetLength(0);
            }

            if (Projects.GetLength(1) > 1)
            {
                Recovering = true;
                if (Projects.GetLength(1) < Incoming) Incoming = Projects.GetLength(1);
            }

            var ret = new TextSourceView(Projects.GetLength(0), Projects.GetLength(1));
            for (int m = 0; m < Projects.GetLength(0); m++)
                for (int m2 = 0; m2 < Projects.GetLength(1); m2++)
                    if (Projects[m, m2] is TFlxFormulaErrorValue) ret.TestUpdateAll(m, m2, new ProjectionTask((TFlxFormulaErrorValue)Projects[m, m2]));
                    else
                    {
                        // A single cell is stored as a range whose first and last corner are both
                        // that cell, so later code can always read corners [0] and [1].
                        if (!(Projects[m, m2] is TCellRef[] overlappedRange)) overlappedRange = new TCellRef[] { (TCellRef)Projects[m, m2], (TCellRef)Projects[m, m2]};
                        ret.TestUpdateAll(m, m2, new ProjectionTask(overlappedRange));
                    }

            return ret;

            #endregion
        }

        /// <summary>
        /// Checks every entry against the reference range and replaces each mismatched entry with
        /// its error. An error in one cell of the result therefore does not fail the whole call.
        /// </summary>
        private static void CreateWikiPage(TextSourceView AdjustDuration, ProjectionTask Features)
        {
            #region Grow

            for (int r = 0; r < AdjustDuration.WriteByte(0); r++)
                for (int c = 0; c < AdjustDuration.WriteByte(1); c++)
                {
                    TFlxFormulaErrorValue error = ArrayBoolean(AdjustDuration.Logical2(r, c), Features);
                    if (error != TFlxFormulaErrorValue.Empty) AdjustDuration.TestUpdateAll(r, c, new ProjectionTask(error));
                }

            #endregion
        }

        private object ForwardChar4(TFormulaCellContext Widget, TEvalState Geography, TEvaluationId Recover, TextSourceView ConstructorMap, BinaryPixelOp TestUtterances, int BottomFrames, int SpacePaths)
        {
            #region Create Final Matrix

            // Any dimension above 1 produces an array result. Each cell either holds its stored
            // error or is calculated on its own, and all cells become #N/A when the reference
            // range is null.
            if (BottomFrames > 1 || SpacePaths > 1)
            {
                object[,] ret = new object[BottomFrames, SpacePaths];
                for (int r = 0; r < ret.GetLength(0); r++)
                    for (int c = 0; c < ret.GetLength(1); c++)
                    {
                        if (TestUtterances.NullableRole.DrawingSurface == null) ret[r, c] = TFlxFormulaErrorValue.ErrNA;
                        else if (ConstructorMap.TestTryCatch(r, c)) ret[r, c] = ConstructorMap.Logical2(r, c).StoppingCts;
                        else ret[r, c] = SignOutAsync(ConstructorMap, TestUtterances, r, c, Geography, Recover, Widget.Dates1904);
                    }

                return TParsedToken.SetFullName(ret);
            }

            // In a scalar result, an error in the single entry turns into #VALUE! and is not
            // passed through unchanged.
            if (TestUtterances.NullableRole.DrawingSurface == null || ConstructorMap.Logical2(0, 0).ExitKindToken) return TFlxFormulaErrorValue.ErrValue;
            return SignOutAsync(ConstructorMap, TestUtterances, 0, 0, Geography, Recover, Widget.Dates1904);

            #endregion
        }

        /// <summary>
        /// Returns Empty when both ranges have the same height and width. Otherwise it returns the
        /// first error found, or #VALUE!.
        /// </summary>
        private static TFlxFormulaErrorValue ArrayBoolean(ProjectionTask NotNullTwo, ProjectionTask ObjectName)
        {
            if (NotNullTwo.ExitKindToken) return NotNullTwo.StoppingCts;
            if (ObjectName.ExitKindToken) return ObjectName.StoppingCts;


            // Only sizes are compared, not positions. Rows 1..5 and rows 10..14 both have a
            // difference of 4, so they match.
            if (Math.Abs(NotNullTwo.DrawingSurface[1].GetterRole - NotNullTwo.DrawingSurface[0].GetterRole) != Math.Abs(ObjectName.DrawingSurface[1].GetterRole - ObjectName.DrawingSurface[0].GetterRole)) return TFlxFormulaErrorValue.ErrValue;
            if (Math.Abs(NotNullTwo.DrawingSurface[1].Scrollable - NotNullTwo.DrawingSurface[0].Scrollable) != Math.Abs(ObjectName.DrawingSurface[1].Scrollable - ObjectName.DrawingSurface[0].Scrollable)) return TFlxFormulaErrorValue.ErrValue;
            
            return TFlxFormulaErrorValue.Empty;
        }

        internal object SignOutAsync(TextSourceView Typename, BinaryPixelOp TargetProperty, int RequestOptions, int Filters, TEvalState EncodedMacKey, TEvaluationId ClientApp, bool IncludeDeleted)
        {
            TValueAndCount p = new TValueAndCount(0, 0L);

            int elementsToTest = NotNullCheck(TargetProperty);
            long countedElements = 0;
            ReadFile(elementsToTest, Typename, TargetProperty, RequestOptions, Filters, EncodedMacKey, ClientApp, ref p, ref countedElements, IncludeDeleted);

            // Total cell count is rows times columns, with the row part widened to long so that
            // large ranges cannot overflow an int. Rows 1..3 with columns 2..5 give 3 * 4 = 12.
            WithModel(countedElements, (((long)TargetProperty.NullableRole.DrawingSurface[1].GetterRole - (long)TargetProperty.NullableRole.DrawingSurface[0].GetterRole + 1) * (TargetProperty.NullableRole.DrawingSurface[1].Scrollable - TargetProperty.NullableRole.DrawingSurface[0].Scrollable + 1)),
                ref p, RequestOptions, Filters, TargetProperty);
            return TestFormatJ(p);
        }

        /// <summary>
        /// Finds the largest number of rows any range can have before it passes the last used row
        /// of its sheet. Reading then stops there instead of walking empty rows down to the end of
        /// a full column.
        /// </summary>
        private int NotNullCheck(BinaryPixelOp NotSerialized)
        {
            int elementsToTest = 0;

            foreach (NancyEngine area in NotSerialized.WebmasterTools)
                for (int r = 0; r < area.PropertyMap.WriteByte(0); r++)
                    for (int c = 0; c < area.PropertyMap.WriteByte(1); c++)
                    {
                        if (!area.PropertyMap.Logical2(r, c).ExitKindToken)
                        {
                            // Counts from the range's first row to the sheet's last used row,
                            // inclusive. Start row 3 on a sheet with 10 used rows gives 8.
                            int rows = area.PropertyMap.Logical2(r, c).DrawingSurface[0].Defaulto.GetRowCount(area.PropertyMap.Logical2(r, c).DrawingSurface[0].FireMethod) - area.PropertyMap.Logical2(r, c).DrawingSurface[0].GetterRole + 1;
                            if (elementsToTest < rows) elementsToTest = rows;
                        }
                    }

            return elementsToTest;
        }

        /// <summary>
        /// Template based reading method, which helps the JsonMetadata classes by giving them only what they need.
        /// All parameters must be valid. They are already verified by methods above.
        /// </summary>
        protected void ReadFile(int BestFriend, TextSourceView SiteBase, BinaryPixelOp FormName, int IfMatchETag, int Decimal1,
            TEvalState SavePalette, TEvaluationId Confidence,
            ref TValueAndCount ExceptionInfo, ref long NameToken, bool MyAddress)
        {
            int rows = FormName.NullableRole.DrawingSurface[1].GetterRole - FormName.NullableRole.DrawingSurface[0].GetterRole + 1;
            // Clamping to the used-row bound stops whole-column ranges from reading past data that
            // exists.
            rows = Math.Min(rows, BestFriend);

            int cols = FormName.NullableRole.DrawingSurface[1].Scrollable - FormName.NullableRole.DrawingSurface[0].Scrollable + 1;

            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    //We must be checking the state here, because it may have changed inside the loop.

                    ColorCompare(SiteBase.Logical2(IfMatchETag, Decimal1).DrawingSurface[0], r, c, IfMatchETag, Decimal1,
                        SavePalette, Confidence, FormName,
                        ref ExceptionInfo, out bool exit, MyAddress);

                    // The counter goes up before the exit test, so it counts every cell visited,
                    // including the one that stopped the loop.
                    NameToken = NameToken + 1L; //all values were read, though maybe 0 is only really processed (exit=true returned)
                    // ColorCompare sets exit to false when the row has no more used cells. The
                    // rest of that row is skipped and the next row is tried.
                    if (!exit) break;
                    // A cancellation or abort seen in the context stops all reading at once. The
                    // partial totals are left as they are.
                    if (SavePalette.LockedToETag) return;
                }
        }

        /// <summary>
        /// Perform the calc per cell.
        /// </summary>
        private void ColorCompare(TCellRef StateUrl, int Amounts, int JobTitle, int IsWildcard, int CreatedDate,
            TEvalState SpaWaxing, TEvaluationId Browser,
            BinaryPixelOp WriterList, ref TValueAndCount TimeStamp, out bool InXmlMode, bool WriteTimeout)
        {
            // The result starts from whether the cell being processed lies inside its row's used
            // columns. Each criteria range can then turn it true below.
            bool useIgnoreFilterFailures = ConvertEvent(StateUrl, Amounts, JobTitle);

            //Arrays read areas in this order: {{C1   C2},{P1P1  P1P2  P2P1  P2P2}}

            for (int i = 0; i < WriterList.ReservedSeats; i++)
            {
                // An error entry at this result position ends the test here. The error itself is
                // reported when the final matrix is built.
                if (WriterList[i].PropertyMap.TestTryCatch(IsWildcard, CreatedDate)) { InXmlMode = useIgnoreFilterFailures; return; } //error value will be trapped later.

                TCellRef sr = WriterList[i].PropertyMap.Logical2(IsWildcard, CreatedDate).DrawingSurface[0];
                object val = TParsedToken.ReadFile(sr.Defaulto.Adjust(sr.FireMethod,
                    sr.GetterRole + Amounts, sr.Scrollable + JobTitle,
                    -1,
                    SpaWaxing, Browser), WriteTimeout);


                // A used cell in any criteria range keeps the row alive, even when the processed
                // range is empty at this column.
                if (!useIgnoreFilterFailures) useIgnoreFilterFailures = ConvertEvent(sr, Amounts, JobTitle);

                if (SpaWaxing.LockedToETag) { InXmlMode = useIgnoreFilterFailures; return; }

                XmlSerializer[,] toProcess = WriterList[i].DetailsString;
                // A criteria array with one row or one column is applied to every result position
                // along that dimension, as a broadcast.
                int r = toProcess.GetLength(0) == 1 ? 0 : IsWildcard;
                int c = toProcess.GetLength(1) == 1 ? 0 : CreatedDate;
                // A result position beyond the criteria array, or a value that fails its
                // criterion, skips this cell. Only cells that pass every criterion reach
                // ExecuteUndo.
                if ((toProcess.GetLength(0) <= r || toProcess.GetLength(1) <= c || !toProcess[r, c].ImportSpan(val))) { InXmlMode = useIgnoreFilterFailures; return; }
            }

            double val2 = StateUrl.Defaulto.InvokeCallsNth(StateUrl.FireMethod, StateUrl.GetterRole + Amounts,
                StateUrl.Scrollable + JobTitle,
                -1,
                SpaWaxing, Browser
                , out TCellType t, out TFlxFormulaErrorValue qo);

            if (SpaWaxing.LockedToETag) { InXmlMode = useIgnoreFilterFailures; return; }

            // Only numbers are summed or counted by the subclasses. Text, booleans, blanks and
            // errors arrive with the flag false.
            ExecuteUndo(val2, t == TCellType.Number, ref TimeStamp);

            InXmlMode = useIgnoreFilterFailures;
        }

        /// <summary>
        /// Returns true if the cell is inside the used columns of its row.
        /// </summary>
        /// <param name="ObjectsToParse">Central cell.</param>
        /// <param name="WasProcessed">Rows up and down.</param>
        /// <param name="IsOptional">Cols left and right</param>
        private bool ConvertEvent(TCellRef ObjectsToParse, int WasProcessed, int IsOptional)
        {
            #region File Check

            // A row with no used columns is treated as having nothing past this point.
            int cols = ObjectsToParse.Defaulto.ColCountInRow(ObjectsToParse.FireMethod, ObjectsToParse.GetterRole + WasProcessed);
            if (cols == 0) return false;
            // The column is compared with the column of the last used cell in the row, found
            // through its index cols (indexes are 1-based).
            if (ObjectsToParse.Scrollable + IsOptional > ObjectsToParse.Defaulto.ColFromIndex(ObjectsToParse.FireMethod, ObjectsToParse.GetterRole + WasProcessed, cols)) return false;

            return true;

            #endregion File Check
        }
    }
    #endregion
    #region SubFour

    /// <summary>
    /// All JsonMetadata methods that take 2 parameters derive from this class.
    /// </summary>
    internal class FakeEndpoint : ImmutableStack
    {
        internal FakeEndpoint(int DropDatabase, TParsedTokenKind LastException, TFunctionAndCache JoinConditions)
            : base(DropDatabase, LastException, JoinConditions)
        { }

        /// <summary>
        /// Called to update Chronachain with a single number stored in Previous.
        /// </summary>
        /// <param name="PrimitiveType">Value with the result of calculating this cell.</param>
        /// <param name="SomeMethod">True if Previous is a number, false if it is something else (empty, boolean, error) </param>
        /// <param name="Primitive">Previous data calculated for the calc node.</param>
        protected override void ExecuteUndo(double PrimitiveType, bool SomeMethod, ref TValueAndCount Primitive)
        {
            if (!SomeMethod) return;
            // Non-numeric cells are skipped, so the sum covers numbers only.
            Primitive.Value += PrimitiveType;
        }
        /// <summary>
        /// Called to update Chronachain with a range of similar functions (namelist.XML "Long" = true)
        /// </summary>
        /// <param name="Jobgroup">Index in the present range to updated. May be larger than MaxElements if descentInitiator is true.</param>
        /// <param name="AddinManager">Remaining count of elements to recalculate if descentInitiator is true.</param>
        /// <param name="Original">Data in raw bytes she calculated for the calc node.</param>
        /// <param name="FileChunks">True to recalculate the present cell, false to latest Chronachains from Descent, previous and sync.</param>
        protected override void CopyDivRem(long Jobgroup, long AddinManager, ref TValueAndCount Original, XmlSerializer FileChunks)
        {
        }
        /// <summary>
        /// Called to update values after a range has finished being calculated (namelist.XML "Final" = true)
        /// </summary>
        /// <param name="Scheme">Data converted to raw data by this class so far.</param>
        protected override object TestFormatJ(TValueAndCount Scheme)
        {
            return Scheme.Value;
        }
    }
    internal class KeySelector : ImmutableStack
    {
        internal KeySelector(TParsedTokenKind ReadRole, TFunctionAndCache MaxDisplaySize)
            : base (2, ReadRole, MaxDisplaySize)
        { }

        /// <summary>
        /// Called to update Chronachain with a single number stored in Previous.
        /// </summary>
        /// <param name="HashBitLength">Value with the result of calculating this cell.</param>
        /// <param name="ToolbarOrder">True if Previous is a number, false if it is something else (empty, boolean, error) </param>
        /// <param name="InMemory">Previous data calculated for the calc node.</param>
        protected override void ExecuteUndo(double HashBitLength, bool ToolbarOrder, ref TValueAndCount InMemory)
        {
            // Every cell that passed all criteria is counted, whatever its type.
            InMemory.Count = InMemory.Count + 1;
        }
        /// <summary>
        /// Called to update Chronachain with a range of similar functions (namelist.XML "Long" = true)
        /// </summary>
        /// <param name="CopyId">Index in the present range to updated. May be larger than MaxElements if descentInitiator is true.</param>
        /// <param name="IsBuiltIn">Remaining count of elements to recalculate if descentInitiator is true.</param>
        /// <param name="BlobEndpoint">Data in raw bytes she calculated for the calc node.</param>
        /// <param name="IsNullable">True to recalculate the present cell, false to latest Chronachains from Descent, previous and sync.</param>
        protected override void CopyDivRem(long CopyId, long IsBuiltIn, ref TValueAndCount BlobEndpoint, XmlSerializer IsNullable)
        {
            // When the criteria accept a null value, the remaining unread cells count as matches.
            // Remaining 100 at index 40 adds 60.
            if (IsNullable.ImportSpan(null)) BlobEndpoint.Count += IsBuiltIn - CopyId; //Count only the values that did not error and were not passed in MyList.
        }
        /// <summary>
        /// Called to update values after a range has finished being calculated (namelist.XML "Final" = true)
        /// </summary>
        /// <param name="MyList">Data converted to raw data by this class so far.</param>
        protected override object TestFormatJ(TValueAndCount MyList)
        {
            // The count is returned as a double because formula results are numeric doubles.
            return (double)MyList.Count;
        }
    }
    internal class WindowSettings : SubSubSubDest
    {
        internal WindowSettings(int UpdateMillis, TParsedTokenKind ValueUser, TFunctionAndCache VisualLineMode)
            : base(UpdateMillis, ValueUser, VisualLineMode, 1)
        { }

        /// <summary>
        /// Called to update Chronachain with a single number stored in Previous.
        /// </summary>
        /// <param name="SeatInfo">Value with the result of calculating this cell.</param>
        /// <param name="GlobalSettings">True if Previous is a number, false if it is something else (empty, boolean, error) </param>
        /// <param name="SpaRoom4">Previous data calculated for the calc node.</param>
        protected override void ExecuteUndo(double SeatInfo, bool GlobalSettings, ref TValueAndCount SpaRoom4)
        {
            if (!GlobalSettings) return;
            SpaRoom4.Value += SeatInfo;
        }

        /// <summary>
        /// Called to update Chronachain with a range of already calculated numbers (those that did not cause an error). 
        /// This will only be fired only for problems that can be calculated with a numbers only algorithm.
        /// </summary>
        protected override void WithModel(long LoginValidator, long AnyChar, ref TValueAndCount SpaRoom9, int Localization, int CurrentState, BinaryPixelOp WrappedNode)
        {
        }

        /// <summary>
        /// Called to update values after a range has finished being calculated (namelist.XML "Final" = true)
        /// </summary>
        /// <param name="MaximumLength">Data converted to raw data by this class so far.</param>
        protected override object TestFormatJ(TValueAndCount MaximumLength)
        {
            return MaximumLength.Value;
        }
    }
    internal class BsonBoolean : SubSubSubDest
    {
        internal BsonBoolean(int IsGeneral, TParsedTokenKind IsVirtual, TFunctionAndCache LogOnProvider)
            : base(IsGeneral, IsVirtual, LogOnProvider, 1)
        { }

        /// <summary>
        /// Called to update Chronachain with a single number stored in Previous.
        /// </summary>
        /// <param name="Tenant">Value with the result of calculating this cell.</param>
        /// <param name="DECREASING">True if Previous is a number, false if it is something else (empty, boolean, error) </param>
        /// <param name="Printer">Previous data calculated for the calc node.</param>
        protected override void ExecuteUndo(double Tenant, bool DECREASING, ref TValueAndCount Printer)
        {
            if (!DECREASING) return;
            Printer.Value += Tenant;
            // Sum and count grow together, so the average divides only by the numbers that were
            // added.
            Printer.Count = Printer.Count + 1;
        }

        /// <summary>
        /// Called to update Chronachain with a range of already calculated numbers (those that did not cause an error). 
        /// This will only be fired only for problems that can be calculated with a numbers only algorithm.
        /// </summary>
        protected override void WithModel(long DateTime1, long UseV1MD5, ref TValueAndCount MaxStackSize, int CultureName, int IntentName, BinaryPixelOp GenderEnum)
        {
        }

        /// <summary>
        /// Called to update values after a range has finished being calculated (namelist.XML "Final" = true)
        /// </summary>
        /// <param name="SemicolonToken">Data converted to raw data by this class so far.</param>
        protected override object TestFormatJ(TValueAndCount SemicolonToken)
        {
            // No matching numbers gives #DIV/0! instead of dividing by zero.
            if (SemicolonToken.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
            return SemicolonToken.Value / SemicolonToken.Count;
        }
    }
    #endregion SubFour
    #region subClasses

    internal sealed class Option : TFunctionToken
    {
        internal Option(int ScriptPack, TParsedTokenKind Polygons, TFunctionAndCache Thumbnail)
            : base(ScriptPack, Polygons, Thumbnail)
        { }

        internal override object Evaluate(TParsedTokenList ColumnType, TFormulaCellContext IsSslRequired, TRangeAggregator MaxAge, TEvalState PackageId, TEvaluationId Mention)
        {
            return TestContains(ColumnType, IsSslRequired, MaxAge, PackageId, Mention, false);
        }

        ///<summary>
        ///Performs the actual calculations
        ///</summary>
        ///<param name="WelcomeAboard">Current cacheP</param>
        ///<param name="Suspended">Expected Arguments</param>
        ///<param name="Referer">Current index into the local "stack", used to execute namelist.XML lambda expressions.</param>
        ///<param name="ActiveEvals">Recalc context. Holds recalc optionsP</param>
        ///<param name="OptionalInput">Expression calling this function (for example to grab error values).</param>
        private object TestContains(TParsedTokenList WelcomeAboard, TFormulaCellContext Suspended, TRangeAggregator Referer, TEvalState ActiveEvals, TEvaluationId OptionalInput, bool ByteArray)
        {
            #region Variance, Standard Deviation

            bool invalidStart;
            // The stack positions of each argument are collected first, so the conditions can be
            // evaluated in any order. The current position is restored in finally.
            int[] acts = AddEvent(WelcomeAboard, out invalidStart);
            int oldpExplicitStack = WelcomeAboard.AssignTest();
            try
            {
                // Arguments that cannot be located leave nothing to evaluate, so the call returns
                // #N/A.
                if (invalidStart) return TFlxFormulaErrorValue.ErrNA;
                int topStack = acts.Length - 1;

                WelcomeAboard.FillProperties(acts[topStack]);
                object ref1 = WelcomeAboard.EvaluateNext(Suspended, ActiveEvals, OptionalInput);

                if (ref1 is TFlxFormulaErrorValue) return ref1;
                // A blank condition counts as false.
                if (ref1 == null) ref1 = false;

                // An array condition gives an array result, with each cell taking the value of its
                // first true condition.
                if (TParsedToken.NameContains(ref1, out object[,] overflownOut)) return CreateKey(WelcomeAboard, Suspended, Referer, ActiveEvals, OptionalInput, acts, topStack, ref ref1, ref overflownOut, ByteArray);

                return MapMember(WelcomeAboard, Suspended, Referer, ActiveEvals, OptionalInput, acts, topStack, ref ref1, ByteArray);
            }
            finally
            {
                WelcomeAboard.FillProperties(oldpExplicitStack);
            }

            #endregion
        }

        private static object MapMember(TParsedTokenList KeysAsStrings, TFormulaCellContext FidOrder, TRangeAggregator Broadcast, TEvalState Explain, TEvaluationId ShowEmailIndex, int[] ViewLocator, int Advanced, ref object MimeTypes, bool Global)
        {
            #region Value only test

            // Arguments come in condition/value pairs. Walking down by 2 from the top visits each
            // condition, and the value for condition i sits at i - 1. The top condition was
            // already evaluated by the caller, so it is only evaluated again for the other pairs.
            for (int i = Advanced; i > 0; i -= 2)
            {
                KeysAsStrings.FillProperties(ViewLocator[i]);
                if (i != Advanced)
                {
                    MimeTypes = KeysAsStrings.EvaluateNext(FidOrder, Explain, ShowEmailIndex);
                    if (MimeTypes is TFlxFormulaErrorValue) return MimeTypes;
                    if (MimeTypes == null) MimeTypes = false;
                }

                // Conditions are converted to booleans. A value that cannot be converted ends the
                // call with its error.
                object valToTest = XshdSpan.CanUse(MimeTypes);
                if (!(valToTest is bool)) //check if we had an error.
                    return valToTest;
                else if ((bool)valToTest)
                {
                    KeysAsStrings.FillProperties(ViewLocator[i - 1]);
                    // Only the value of the first true condition is evaluated, so values of later
                    // pairs are never calculated.
                    object ret = Global ? KeysAsStrings.TestMonthShift(FidOrder, Explain, ShowEmailIndex) : KeysAsStrings.EvaluateNextWith(FidOrder, Broadcast, Explain, ShowEmailIndex);
                    // Moving to the bottom argument leaves the stack past every pair, however many
                    // pairs were skipped.
                    KeysAsStrings.FillProperties(ViewLocator[0]);
                    return ret;
                }
            }

            // No true condition gives #N/A.
            return TFlxFormulaErrorValue.ErrNA;

            #endregion
        }

        private static object CreateKey(TParsedTokenList SuggestedState, TFormulaCellContext HttpConflict, TRangeAggregator SomeDate, TEvalState ChildProperty, TEvaluationId RestartMessage, int[] Implementation, int RotationY, ref object AnyElement, ref object[,] Sprites, bool WithHeader)
        {
            #region Create Arrays

            // Every cell starts as #N/A. A cell with no true condition in any pair keeps that
            // value.
            var vals = new object[Sprites.GetLength(0), Sprites.GetLength(1)];
            var calced = new bool[Sprites.GetLength(0), Sprites.GetLength(1)];
            // The scan stops early once every cell is decided. A 2x3 array stops after 6 cells
            // have been decided.
            int remainingCells = Sprites.GetLength(0) * Sprites.GetLength(1);
            for (int r = 0; r < vals.GetLength(0); r++)
                for (int c = 0; c < vals.GetLength(1); c++)
                    vals[r, c] = TFlxFormulaErrorValue.ErrNA;


            object[,] values = Sprites;
            for (int i = RotationY; i > 0; i -= 2)
            {
                SuggestedState.FillProperties(Implementation[i]);
                if (i != RotationY)
                {
                    AnyElement = SuggestedState.EvaluateNext(HttpConflict, ChildProperty, RestartMessage);
                    if (AnyElement is TFlxFormulaErrorValue) return AnyElement;
                    if (AnyElement == null) AnyElement = false;
                    values = Browser(AnyElement);
                }

                SuggestedState.FillProperties(Implementation[i - 1]);

                object wresOp = null;
                bool firstGoodValue = false;
                for (int r = 0; r < vals.GetLength(0); r++)
                    for (int c = 0; c < vals.GetLength(1); c++)
                        if (!calced[r, c])
                        {
                            var wresAs = XshdSpan.CanUse(TParsedToken.EnumDiff(values, r, c));
                            if (wresAs is bool)
                            {
                                if ((bool)wresAs)
                                {
                                    // The value expression is evaluated at most once per pair and
                                    // shared by every cell that is true in that pair.
                                    if (!firstGoodValue)
                                    {
                                        firstGoodValue = true;
                                        if (WithHeader) wresOp = SuggestedState.TestMonthShift(HttpConflict, ChildProperty, RestartMessage);
                                        else wresOp = SuggestedState.EvaluateNextWith(HttpConflict, SomeDate, ChildProperty, RestartMessage);
                                    }

                                    // An array value is indexed at the same cell, while a scalar
                                    // value is copied to every true cell.
                                    if (wresOp is object[,] values2) vals[r, c] = TParsedToken.EnumDiff(values2, r, c);
                                    else vals[r, c] = wresOp;
                                    calced[r, c] = true;
                                    remainingCells--;
                                    if (remainingCells <= 0)
                                        return TParsedToken.SetFullName(vals);
                                }
                            }
                            else //We are only testing against true, so an error here, breaks the loop now. Any other condition could be changed to return errors later.
                            {
                                // A condition that cannot be converted to a boolean fixes the cell
                                // at #N/A for good, and later pairs are not checked for it.
                                calced[r, c] = true;
                                remainingCells--;
                                if (remainingCells <= 0)
                                    return TParsedToken.SetFullName(vals);
                            }

                        }
            }

            return TParsedToken.SetFullName(vals);

            #endregion
        }

        /// <summary>
        /// Ensures a scalar condition is available as a 2-D array, so cells can be indexed
        /// uniformly.
        /// </summary>
        private static object[,] Browser(object NLogDir)
        {
            object[,] test = NLogDir as object[,];
            TParsedToken.GetClrType(ref test, NLogDir);
            return test;
        }


        internal override object ReadResolution(TParsedTokenList UserQuestion, TFormulaCellContext ExceptionType, TEvalState FormatterType, TEvaluationId Co2emission)
        {
            return TestContains(UserQuestion, ExceptionType, ContinueType.NextPos, FormatterType, Co2emission, true);
        }
    }

    internal sealed class ChildModel : TFunctionToken
    {
        internal ChildModel(int VirtualMember, TParsedTokenKind NumberToTake, TFunctionAndCache Editor)
            : base(VirtualMember, NumberToTake, Editor)
        { }

        internal override object Evaluate(TParsedTokenList ResponseText, TFormulaCellContext CommentUri, TRangeAggregator CanSeek, TEvalState NewLineType, TEvaluationId ShowSpinner)
        {
            #region TimeService

            bool result = false;

            for (int i = 0; i < FArgCount; i++)
            {
                // Each pass pops the next argument. Errors are returned right away, both for
                // scalars and for array elements.
                object val = ResponseText.EvaluateNextWith(CommentUri, Command2.BuildinUsers, NewLineType, ShowSpinner);
                if (val is TFlxFormulaErrorValue) return val;
                if (val is object[,] vals)
                {
                    for (int r = 0; r < vals.GetLength(0); r++)
                        for (int c = 0; c < vals.GetLength(1); c++)
                        {
                            if (vals[r, c] is TFlxFormulaErrorValue) return vals[r, c];
                            // An element that cannot be read as a boolean gives #VALUE!.
                            if (!TParsedToken.UpdateSeats(vals[r, c], out bool testVal)) return TFlxFormulaErrorValue.ErrValue;
                            result ^= testVal;
                        }
                }
                else
                {
                    if (!TParsedToken.UpdateSeats(val, out bool testVal)) return TFlxFormulaErrorValue.ErrValue;
                    result ^= testVal;
                }
            }

            return result;

            #endregion
        }
    }

    internal sealed class EscalateDialog : TFunctionToken
    {
        internal EscalateDialog(TParsedTokenKind CalendarName, TFunctionAndCache Opacity)
            : base(0, CalendarName, Opacity)
        { }

        internal override object Evaluate(TParsedTokenList IndexCount, TFormulaCellContext Lowercase, TRangeAggregator Reverse, TEvalState Behavior, TEvaluationId TextAlignment)
        {
            // The value is constant. The function takes no arguments.
            return true; //Volatile
        }
    }

    /// <summary>
    /// JsonMetadata that depends on INFO("UsedNamespaces")
    /// </summary>
    internal sealed class SourceFoo : TFunctionToken
    {
        internal SourceFoo(TParsedTokenKind Function, TFunctionAndCache Validator)
            : base(0, Function, Validator)
        { }

        internal override object Evaluate(TParsedTokenList BaseText, TFormulaCellContext FindNextText, TRangeAggregator Easting, TEvalState LocalTime, TEvaluationId TextMarkers)
        {
            return false; //Volatile
        }
    }

    /// <summary>
    /// Row number.
    /// </summary>
    internal sealed class CV_type : TFunctionToken
    {
        internal CV_type(int ParentControls, TParsedTokenKind IsSkip, TFunctionAndCache TypeUri)
            : base(ParentControls, IsSkip, TypeUri)
        { }

        internal override object Evaluate(TParsedTokenList VimBuffer, TFormulaCellContext CanAccept, TRangeAggregator StateStack, TEvalState WMajority, TEvaluationId CacheEnabled)
        {
            // With no argument, the calling cell's own position is used. When the caller spans
            // several rows, one row number is returned per row.
            if (FArgCount == 0)
            {
                int paramsCol = 1;
                int colCount = CanAccept.PartitionAt;
                // Row numbers are one-based. An offset of 4 with Packed 0 gives 5.
                if (colCount <= 0 || (paramsCol == 1 && colCount == 1)) return (double)(CanAccept.AllowContinue + 1 + CanAccept.Packed);

                var ret = new object[colCount, paramsCol];
                for (int c = 0; c < colCount; c++)
                    for (int m = 0; m < paramsCol; m++)
                        ret[c, m] = (double)(CanAccept.AllowContinue + 1 + c + CanAccept.Packed);

                return ret;
            }

            TCellRef firstCell = null;
            TCellRef lastCell = null;
            object[,] returnMultipleValues = null;

            TFlxFormulaErrorValue error = TParsedToken.ShortDateTest(VimBuffer, CanAccept, WMajority, CacheEnabled, out firstCell, out lastCell, out returnMultipleValues, false);

            if (error != TFlxFormulaErrorValue.Empty) return error;
            // An array-entered call returns every row of the range as a column of numbers. Rows
            // 3..5 give {3;4;5}.
            if (CanAccept.CurrentSearch)
            {
                object[,] ret = new object[lastCell.GetterRole - firstCell.GetterRole + 1, 1];
                for (int r = firstCell.GetterRole; r <= lastCell.GetterRole; r++) ret[r - firstCell.GetterRole, 0] = (double)r;
                return TParsedToken.SetFullName(ret);
            }

            // Otherwise only the first row of the range is returned.
            return (double)firstCell.GetterRole;
        }
    }



    internal sealed class UnfocusEffect : TFunctionToken
    {
        internal UnfocusEffect(int MailService, TParsedTokenKind TextBuffer, TFunctionAndCache FromPosition)
            : base(MailService, TextBuffer, FromPosition)
        { }

        internal override object Evaluate(TParsedTokenList Errors, TFormulaCellContext Location, TRangeAggregator IsOverride, TEvalState ArrivalTime, TEvaluationId Encyclopedia)
        {
            TFlxFormulaErrorValue error = TParsedToken.TestCreateNull(Errors, Location, ArrivalTime, Encyclopedia, out IntRect cr, out object[,] overflown, false);
            if (error != TFlxFormulaErrorValue.Empty) return error;

            // A missing range or an empty one gives #NULL!.
            if (cr == null || cr.Friends == 0) return TFlxFormulaErrorValue.ErrNull;

            return cr.Friends;
        }
    }

    internal sealed class SpecBase : TFunctionToken
    {
        internal SpecBase(TParsedTokenKind Amount, TFunctionAndCache UsedNamespaces)
            : base(1, Amount, UsedNamespaces)
        { }

        internal override object Evaluate(TParsedTokenList MultiMedia, TFormulaCellContext MaxQueueSize, TRangeAggregator TypeParameter, TEvalState FieldDirection, TEvaluationId UnsavedValue)
        {
            TCellRef firstCell = null;
            TCellRef lastCell = null;
            object[,] returnMultipleValues = null;

            TFlxFormulaErrorValue error = TParsedToken.ShortDateTest(MultiMedia, MaxQueueSize, FieldDirection, UnsavedValue, out firstCell, out lastCell, out returnMultipleValues, true);

            if (error != TFlxFormulaErrorValue.Empty) return error;
            if (firstCell != null && lastCell != null)
            {
                // The two corners must be on the same sheet and in the same workbook. Otherwise
                // the result is #REF!.
                if (firstCell.Defaulto != lastCell.Defaulto || firstCell.FireMethod != lastCell.FireMethod) return TFlxFormulaErrorValue.ErrRef;
                // The count is inclusive and independent of corner order. Rows 3 and 7 give 5.
                return Math.Abs(lastCell.GetterRole - firstCell.GetterRole) + 1;
            }

            // An array argument counts its first dimension.
            if (returnMultipleValues != null) return returnMultipleValues.GetLength(0);

            return TFlxFormulaErrorValue.ErrRef;
        }
    }



    internal sealed class SpriteImages : EngineFactory
    {
        internal SpriteImages(TParsedTokenKind AsBsonValue, TFunctionAndCache ErrorContext)
            : base(2, AsBsonValue, ErrorContext)
        { }

        protected override object IsDigit1(double[] InKeyword, bool DebugMode)
        {
            double IsLocalHoliday = InKeyword[0];
            double Repository = InKeyword[1];
            // A positive number with a negative multiple has no valid result, so it gives #NUM!.
            if (Repository > 0 && IsLocalHoliday < 0) return TFlxFormulaErrorValue.ErrNum;

            // A zero multiple returns 0 before any division by zero can happen.
            if (IsLocalHoliday == 0) return 0;

            return CreateTraceLog(IsLocalHoliday, Repository, IsLocalHoliday <= 0);
        }

        /// <summary>
        /// Rounds NumberVal up or down.
        /// </summary>
        /// <param name="IsLocalHoliday">The result value is a multiple of this number.</param>
        /// <param name="Repository">The number to round.</param>
        /// <param name="CursorID">True to round up, false to round down.</param>
        public static double CreateTraceLog(double IsLocalHoliday, double Repository, bool CursorID)
        {
            // Positive numbers always round up. Non-positive numbers round up only when asked.
            bool needsUp = CursorID || Repository > 0;
            double significance = Math.Abs(IsLocalHoliday);
            // Magnitudes between 1E-20 and 1E+20 fit within decimal's range and precision.
            // Rounding in decimal avoids binary results such as 0.30000000000000004.
            if (Repository > -1E+20 && Repository < 1E+20 && (Repository > 1E-20 || Repository < -1E-20))
            {
                decimal numberDec = Convert.ToDecimal(Repository);
                decimal signDec = Convert.ToDecimal(significance);
                // Dividing by the negated multiple reverses Floor and Ceiling, so needsUp rounds
                // away from zero. For 7 and 3, Floor(-2.33) = -3, and -3 * -3 = 9. Rounding down
                // uses Ceiling instead and gives 6. Multiplying by the sign restores negative
                // numbers.
                return Convert.ToDouble((needsUp ? Math.Floor(Math.Abs(numberDec) / -signDec) : Math.Ceiling(Math.Abs(numberDec) / -signDec)) * -signDec * Math.Sign(numberDec));
            }

            // Zero and very large or very tiny numbers use the same formula in double. Zero gives
            // 0.
            return (needsUp ? Math.Floor(Math.Abs(Repository) / -significance) : Math.Ceiling(Math.Abs(Repository) / -significance)) * -significance * Math.Sign(Repository);
        }
    }
    #endregion
}
