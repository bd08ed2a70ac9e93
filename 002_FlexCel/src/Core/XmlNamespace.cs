/*
 * Looks up a value in a one-row or one-column range or array and returns the matching part of a
 * parallel return range or array. BuildQnACard reads the arguments from the token list last-first
 * and checks their shapes. It then hands the search to FieldFill helpers for column vectors or
 * ThreeExtension helpers for row vectors, which call back with the position of the match. Four
 * callbacks turn that position into the result: two read from worksheet coordinates and two from
 * constant arrays. Evaluate supplies callbacks that return cell values, while ReadResolution
 * supplies ones that return TCellRef references.
 */
using System;
using FlexCel.Xls;
using System.Drawing;

namespace FlexCel.Core
{
    internal class XmlNamespace : TFunctionToken
    {
        internal XmlNamespace(int IteratorPrototype, TParsedTokenKind SharedExpirationFuture, TFunctionAndCache MemberOptionAttribute)
            : base(IteratorPrototype, SharedExpirationFuture, MemberOptionAttribute)
        { }
        /// <summary>
        /// Reads, through Adjust, the span Brightness..LastEventId for fixed ServerVersion and
        /// Weights. It returns one value when the ends are equal, otherwise a one-row array indexed
        /// from 0, so 3..5 fills positions 0, 1 and 2. The trailing integer is not used.
        /// </summary>
        static object ThunkField(ExcelFile LastChild,
          int ServerVersion, int Weights, int Brightness, int LastEventId, TEvalState WhiteSpaceText, TEvaluationId RemoveAccessor, int DataUnitType)
        {
            if (Brightness == LastEventId) return LastChild.Adjust(ServerVersion, Weights, Brightness, -1, WhiteSpaceText, RemoveAccessor);

            object[,] B = new object[1, checked(LastEventId - Brightness + 1)];
            for (int Cid = Brightness; Cid <= LastEventId; Cid = checked(Cid + 1))
                B[0, checked(Cid - Brightness)] = LastChild.Adjust(ServerVersion, Weights, Cid, -1, WhiteSpaceText, RemoveAccessor);
            return B;
        }
        /// <summary>
        /// Returns row SiteBase of the array: the lone element when the array has one column,
        /// otherwise a one-row copy of that row.
        /// </summary>
        static object NotOperator(object[,] IsAggregate, int SiteBase)
        {
            int Cols = IsAggregate.GetLength(1);
            if (Cols == 1) return IsAggregate[SiteBase, 0];

            object[,] C = new object[1, Cols];
            for (int Cid = 0; Cid < Cols; Cid = checked(Cid + 1))
                C[0, Cid] = IsAggregate[SiteBase, Cid];
            return C;
        }

        /// <summary>
        /// Transposed form of ThunkField: Tomorrow is fixed and NumberOfErrors..LastListType
        /// varies, giving one value or an n x 1 array.
        /// </summary>
        static object ColumnName16(ExcelFile LeftExpression,
          int IsListCreated, int NumberOfErrors, int LastListType, int Tomorrow, TEvalState FileNames, TEvaluationId HasWidget, int KnownTypeCode)
        {
            if (NumberOfErrors == LastListType) return LeftExpression.Adjust(IsListCreated, NumberOfErrors, Tomorrow, -1, FileNames, HasWidget);

            object[,] B = new object[checked(LastListType - NumberOfErrors + 1), 1];
            for (int Rid = NumberOfErrors; Rid <= LastListType; Rid = checked(Rid + 1))
                B[checked(Rid - NumberOfErrors), 0] = LeftExpression.Adjust(IsListCreated, Rid, Tomorrow, -1, FileNames, HasWidget);
            return B;
        }

        /// <summary>
        /// Returns column IsAccessor of the array: a single element when there is one row,
        /// otherwise an n x 1 copy.
        /// </summary>
        static object PrimitiveInt(object[,] Coffeescript, int IsAccessor)
        {
            int Rows = Coffeescript.GetLength(0);
            if (Rows == 1) return Coffeescript[0, IsAccessor];

            object[,] C = new object[Rows, 1];
            for (int Rid = 0; Rid < Rows; Rid = checked(Rid + 1))
                C[Rid, 0] = Coffeescript[Rid, IsAccessor];
            return C;
        }
        /// <summary>
        /// Reference form of ThunkField: instead of values it returns a TCellRef for one cell, or a
        /// two-element TCellRef array holding the two end cells when the span is wider.
        /// </summary>
        static object AtomDollar4(ExcelFile FinallyToken,
          int GroupHeight, int ColorInHigh, int FavoriteTeams, int StartCalled, TEvalState CallZone, TEvaluationId Operands, int SequenceID)
        {
            if (FavoriteTeams == StartCalled) return new TCellRef(FinallyToken, GroupHeight, ColorInHigh, FavoriteTeams);
            return new TCellRef[] { new TCellRef(FinallyToken, GroupHeight, ColorInHigh, FavoriteTeams), new TCellRef(FinallyToken, GroupHeight, ColorInHigh, StartCalled) };
        }
        /// <summary>
        /// A constant array cannot yield a reference, so on the reference path an array return
        /// argument gives #VALUE!.
        /// </summary>
        static object AcquireChunk(object[,] IsEditing, int Business)
        {
            return TFlxFormulaErrorValue.ErrValue;
        }
        /// <summary>
        /// Reference form of ColumnName16. Like AtomDollar4, the span ends are the second and third
        /// integers, with the fourth fixed.
        /// </summary>
        static object ResetSelection(ExcelFile Sensitive,
          int EpochPosition, int WholeSalePrice, int ErrorText, int ForeignKeysSql, TEvalState SyncRoot, TEvaluationId StaticName, int Venues)
        {
            if (WholeSalePrice == ErrorText) return new TCellRef(Sensitive, EpochPosition, WholeSalePrice, ForeignKeysSql);
            return new TCellRef[] { new TCellRef(Sensitive, EpochPosition, WholeSalePrice, ForeignKeysSql), new TCellRef(Sensitive, EpochPosition, ErrorText, ForeignKeysSql) };
        }
        /// <summary>
        /// Same #VALUE! rule as AcquireChunk, for the other axis.
        /// </summary>
        static object DeleteAllAsync(object[,] Interceptor, int GenderEnum)
        {
            return TFlxFormulaErrorValue.ErrValue;
        }

        /// <summary>
        /// Runs the lookup. With RemoteEndPoint false, six arguments map in formula order to
        /// Finish, the lookup argument, the return argument, First, ColCount and RowCount, and they
        /// are read in reverse. With it true, First and the return argument do not exist and the
        /// lookup argument doubles as the return argument. Column vectors use IsPreserveSig or
        /// SymbolWriter; row vectors use Sparkplugs or Plugins.
        /// </summary>
        public static object BuildQnACard(int SasToken, TParsedTokenList UserAgent,
          TFormulaCellContext DequeueCount, TEvalState IsInReplace, TEvaluationId IsEventBus, bool RemoteEndPoint,
          Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object> Sparkplugs,
          Func<ExcelFile, int, int, int, int, TEvalState, TEvaluationId, int, object> IsPreserveSig,
          Func<object[,], int, object> Plugins,
          Func<object[,], int, object> SymbolWriter)
        {
            //Rows     
            int RowCount = 1;
            //Cols
            int ColCount = 0;
            // Passed to every search helper. It defaults to #N/A, and a Factory argument also
            // gives #N/A.
            object First = TFlxFormulaErrorValue.ErrNA;
            object Finish = null;

            // S lowers the argument thresholds by two when RemoteEndPoint is set. RowCount is then
            // read from 4 arguments and ColCount from 3, instead of 6 and 5.
            int S = RemoteEndPoint ? 2 : 0;

            // Read first because arguments come off the list last-first. Only -2, -1, 1 and 2
            // pass; 0 and 3 both give #VALUE!, and a Factory value leaves 1.
            if (SasToken > (5 - S))
            {
                object R = UserAgent.EvaluateNext(DequeueCount, IsInReplace, IsEventBus);
                if (R is TFlxFormulaErrorValue) return R;
                if (!(R is Factory))
                {
                    if (!TParsedToken.SpecTestSub(R, out RowCount, out TFlxFormulaErrorValue RowCount_2)) return RowCount_2;
                    if (RowCount > 2 || RowCount < -2) return TFlxFormulaErrorValue.ErrValue;
                    if (RowCount == 0) return TFlxFormulaErrorValue.ErrValue;
                }
            }

            if (SasToken > (4 - S))
            {
                object C = UserAgent.EvaluateNext(DequeueCount, IsInReplace, IsEventBus);
                if (C is TFlxFormulaErrorValue) return C;
                if (!(C is Factory))
                {
                    if (!TParsedToken.SpecTestSub(C, out ColCount, out TFlxFormulaErrorValue ColCount_2)) return ColCount_2;
                    // ColCount keeps 0 for a Factory value and must lie in -1..2 before it is cast
                    // to LogWriter.
                    if (ColCount > 2 || ColCount < -1) return TFlxFormulaErrorValue.ErrValue;
                }
            }

            LogWriter ResolveType = (LogWriter)ColCount;

            // With RemoteEndPoint set this read is skipped; four arguments are then used up by the
            // two reads above plus the lookup argument and Finish.
            if (SasToken > 3 && !RemoteEndPoint)
            {
                First = UserAgent.EvaluateNext(DequeueCount, IsInReplace, IsEventBus);
                if (First is TFlxFormulaErrorValue) return First;
                if (First is Factory) First = TFlxFormulaErrorValue.ErrNA;
            }

            First = TParsedToken.ReadFile(First, DequeueCount.Dates1904);

            TCellRef Local_retAddr1 = null;
            TCellRef Local_retAddr2 = null;
            object[,] Local_retArray = null; //if !=null, it is a constant array

            // The return argument is a reference pair or a constant array. A pair whose ends
            // differ in Defaulto or FireMethod gives #VALUE!.
            if (!RemoteEndPoint)
            {
                var gra = TParsedToken.GetStackValue(UserAgent, DequeueCount, IsInReplace, IsEventBus, out Local_retAddr1, out Local_retAddr2, out Local_retArray,
                    TFlxFormulaErrorValue.ErrValue, true, false, true);
                if (gra != TFlxFormulaErrorValue.EvaluatedOk) return gra;
                if (Local_retAddr1 != null)
                {
                    if (Local_retAddr1.Defaulto != Local_retAddr2.Defaulto || Local_retAddr1.FireMethod != Local_retAddr2.FireMethod) return TFlxFormulaErrorValue.ErrValue;
                }
            }

            TCellRef Local_valAddr1 = null;
            TCellRef Local_valAddr2 = null;
            object[,] Local_valArray = null;
            // The lookup argument is read the same way, and its pair must also agree in Defaulto
            // and FireMethod.
            var gr = TParsedToken.GetStackValue(UserAgent, DequeueCount, IsInReplace, IsEventBus, out Local_valAddr1, out Local_valAddr2, out Local_valArray,
                TFlxFormulaErrorValue.ErrValue, true, false, true);
            if (gr != TFlxFormulaErrorValue.EvaluatedOk) return gr;
            if (Local_valAddr1 != null && Local_valAddr2 != null)
            {
                if (Local_valAddr1.Defaulto != Local_valAddr2.Defaulto || Local_valAddr1.FireMethod != Local_valAddr2.FireMethod) return TFlxFormulaErrorValue.ErrValue;
            }

            // Without a separate return argument, matches are reported from the same cells or
            // array that were searched.
            if (RemoteEndPoint)
            {
                Local_retAddr1 = Local_valAddr1;
                Local_retAddr2 = Local_valAddr2;
                Local_retArray = Local_valArray;
            }

            // Finish is read last, so it is the first formula argument. An error value here
            // propagates unchanged.
            Finish = UserAgent.EvaluateNext(DequeueCount, IsInReplace, IsEventBus);
            if (Finish is TFlxFormulaErrorValue) return Finish;

            if (Local_valArray != null)
            {
                // ReadFrom demands n x 1 or 1 x n: a 4 x 1 array gives IsColumn and VectorSize 4,
                // a 1 x 1 array counts as a row of size 1, and 2 x 3 is #VALUE!.
                if (!ReadFrom(Local_valArray.GetLength(0), Local_valArray.GetLength(1), out bool IsColumn)) return TFlxFormulaErrorValue.ErrValue;
                int VectorSize = IsColumn ? Local_valArray.GetLength(0) : Local_valArray.GetLength(1);

                // The return vector must have the same length along the same axis.
                if (!ConsoleOutTest(IsColumn, VectorSize, Local_retAddr1, Local_retAddr2, Local_retArray)) return TFlxFormulaErrorValue.ErrValue;
                if (IsColumn)
                {
                    switch (RowCount)
                    {
                        case 1:
                        case -1:
                            // The helper reports an index into the lookup array. For a reference
                            // return, that index is added to the first GetterRole, so index 2 on a
                            // return starting at GetterRole 10 reads GetterRole 12 across its
                            // Scrollable span.
                            if (Local_retArray != null) return FieldFill.GetVisualLine(Local_valArray, Finish, DequeueCount.Dates1904, RowCount < 0, ResolveType, First,
                                (int FromId) => SymbolWriter(Local_retArray, FromId));
                            return FieldFill.GetVisualLine(Local_valArray, Finish, DequeueCount.Dates1904, RowCount < 0, ResolveType, First,
                                (int FromId) => IsPreserveSig(DequeueCount.Workbook, Local_retAddr1.FireMethod, Local_retAddr1.GetterRole + FromId, Local_retAddr1.Scrollable, Local_retAddr2.Scrollable, IsInReplace, IsEventBus, FromId));

                        // Magnitude 2 selects the helpers that take an extra false flag; in both
                        // families the sign of RowCount is passed as a bool.
                        case 2:
                        case -2:
                            if (Local_retArray != null) return FieldFill.CurriedLambda(Local_valArray, Finish, DequeueCount.Dates1904, RowCount < 0, false, ResolveType, First,
                                (int FromId) => SymbolWriter(Local_retArray, FromId));
                            return FieldFill.CurriedLambda(Local_valArray, Finish, DequeueCount.Dates1904, RowCount < 0, false, ResolveType, First,
                                (int FromId) => IsPreserveSig(DequeueCount.Workbook, Local_retAddr1.FireMethod, Local_retAddr1.GetterRole + FromId, Local_retAddr1.Scrollable, Local_retAddr2.Scrollable, IsInReplace, IsEventBus, FromId));
                    }
                }
                else
                {
                    switch (RowCount)
                    {
                        case 1:
                        case -1:
                            if (Local_retArray != null) return ThreeExtension.GzipEchoValue(Local_valArray, Finish, DequeueCount.Dates1904, RowCount < 0, ResolveType, First,
                                (int RestCMD) => Plugins(Local_retArray, RestCMD));
                            // Row-vector counterpart: the index is added to Scrollable, and the
                            // GetterRole span of the return is read instead.
                            return ThreeExtension.GzipEchoValue(Local_valArray, Finish, DequeueCount.Dates1904, RowCount < 0, ResolveType, First,
                                (int RestCMD) => Sparkplugs(DequeueCount.Workbook, Local_retAddr1.FireMethod, Local_retAddr1.GetterRole, Local_retAddr2.GetterRole, Local_retAddr1.Scrollable + RestCMD, IsInReplace, IsEventBus, RestCMD));


                        case 2:
                        case -2:
                            if (Local_retArray != null) return ThreeExtension.OneWay(Local_valArray, Finish, DequeueCount.Dates1904, RowCount < 0, false, ResolveType, First,
                                (int RestCMD) => Plugins(Local_retArray, RestCMD));
                            return ThreeExtension.OneWay(Local_valArray, Finish, DequeueCount.Dates1904, RowCount < 0, false, ResolveType, First,
                                (int RestCMD) => Sparkplugs(DequeueCount.Workbook, Local_retAddr1.FireMethod, Local_retAddr1.GetterRole, Local_retAddr2.GetterRole, Local_retAddr1.Scrollable + RestCMD, IsInReplace, IsEventBus, RestCMD));
                    }
                }
                return TFlxFormulaErrorValue.ErrValue;
            }

            // For a reference lookup, both ends must share FireMethod.
            if (Local_valAddr1.FireMethod != Local_valAddr2.FireMethod) return TFlxFormulaErrorValue.ErrValue;

            // These are the spans along each coordinate: GetterRole 5..9 with Scrollable 3..3
            // gives 5 and 1, which ReadFrom treats as a column vector of length 5.
            int ColCount_3 = checked(Local_valAddr2.GetterRole - Local_valAddr1.GetterRole + 1);
            int RowCount_3 = checked(Local_valAddr2.Scrollable - Local_valAddr1.Scrollable + 1);

            //Column or Row?
            if (!ReadFrom(ColCount_3, RowCount_3, out bool IsColumn_2)) return TFlxFormulaErrorValue.ErrValue;
            int VectorSize_2 = IsColumn_2 ? ColCount_3 : RowCount_3;

            if (!ConsoleOutTest(IsColumn_2, VectorSize_2, Local_retAddr1, Local_retAddr2, Local_retArray)) return TFlxFormulaErrorValue.ErrValue;
            TParsedToken.StatusMessage7(ref Local_valAddr1, ref Local_valAddr2);

            if (IsColumn_2)
            {
                switch (RowCount)
                {
                    case 1:
                    case -1:
                        // These helpers pass the absolute GetterRole of the match, so each
                        // callback subtracts Local_valAddr1.GetterRole. A lookup starting at 5
                        // with a match at 7 gives index 2 into the return array, or GetterRole
                        // retAddr1.GetterRole + 2.
                        if (Local_retArray != null) return FieldFill.HasModifierKey(DequeueCount.Workbook, Local_valAddr1.FireMethod, Local_valAddr1.GetterRole, Local_valAddr1.Scrollable, Local_valAddr2.GetterRole, Local_valAddr2.Scrollable, Finish, IsInReplace, IsEventBus, RowCount < 0, ResolveType, First,
                          (int FromId) => SymbolWriter(Local_retArray, FromId - Local_valAddr1.GetterRole));
                        return FieldFill.HasModifierKey(DequeueCount.Workbook, Local_valAddr1.FireMethod, Local_valAddr1.GetterRole, Local_valAddr1.Scrollable, Local_valAddr2.GetterRole, Local_valAddr2.Scrollable, Finish, IsInReplace, IsEventBus, RowCount < 0, ResolveType, First,
                          (int FromId) => IsPreserveSig(DequeueCount.Workbook, Local_retAddr1.FireMethod, Local_retAddr1.GetterRole + FromId - Local_valAddr1.GetterRole, Local_retAddr1.Scrollable, Local_retAddr2.Scrollable, IsInReplace, IsEventBus, FromId - Local_valAddr1.GetterRole));

                    case 2:
                    case -2:
                        if (Local_retArray != null) return FieldFill.PerformCut(DequeueCount.Workbook, Local_valAddr1.FireMethod, Local_valAddr1.GetterRole, Local_valAddr1.Scrollable, Local_valAddr2.GetterRole, Local_valAddr2.Scrollable, Finish, IsInReplace, IsEventBus, RowCount < 0, false, ResolveType, First,
                          (int FromId) => SymbolWriter(Local_retArray, FromId - Local_valAddr1.GetterRole));
                        return FieldFill.PerformCut(DequeueCount.Workbook, Local_valAddr1.FireMethod, Local_valAddr1.GetterRole, Local_valAddr1.Scrollable, Local_valAddr2.GetterRole, Local_valAddr2.Scrollable, Finish, IsInReplace, IsEventBus, RowCount < 0, false, ResolveType, First,
                          (int FromId) => IsPreserveSig(DequeueCount.Workbook, Local_retAddr1.FireMethod, Local_retAddr1.GetterRole + FromId - Local_valAddr1.GetterRole, Local_retAddr1.Scrollable, Local_retAddr2.Scrollable, IsInReplace, IsEventBus, FromId - Local_valAddr1.GetterRole));
                }
            }
            else
            {
                switch (RowCount)
                {
                    case 1:
                    case -1:
                        // Same rebasing, along Scrollable, for row vectors.
                        if (Local_retArray != null) return ThreeExtension.GetCode(DequeueCount.Workbook, Local_valAddr1.FireMethod, Local_valAddr1.GetterRole, Local_valAddr1.Scrollable, Local_valAddr2.GetterRole, Local_valAddr2.Scrollable, Finish, IsInReplace, IsEventBus, RowCount < 0, ResolveType, First,
                          (int RestCMD) => Plugins(Local_retArray, RestCMD - Local_valAddr1.Scrollable));
                        return ThreeExtension.GetCode(DequeueCount.Workbook, Local_valAddr1.FireMethod, Local_valAddr1.GetterRole, Local_valAddr1.Scrollable, Local_valAddr2.GetterRole, Local_valAddr2.Scrollable, Finish, IsInReplace, IsEventBus, RowCount < 0, ResolveType, First,
                          (int RestCMD) => Sparkplugs(DequeueCount.Workbook, Local_retAddr1.FireMethod, Local_retAddr1.GetterRole, Local_retAddr2.GetterRole, Local_retAddr1.Scrollable + RestCMD - Local_valAddr1.Scrollable, IsInReplace, IsEventBus, RestCMD - Local_valAddr1.Scrollable));

                    case 2:
                    case -2:
                        if (Local_retArray != null) return ThreeExtension.IsAllUpperCase(DequeueCount.Workbook, Local_valAddr1.FireMethod, Local_valAddr1.GetterRole, Local_valAddr1.Scrollable, Local_valAddr2.GetterRole, Local_valAddr2.Scrollable, Finish, IsInReplace, IsEventBus, RowCount < 0, false, ResolveType, First,
                          (int RestCMD) => Plugins(Local_retArray, RestCMD - Local_valAddr1.Scrollable));
                        return ThreeExtension.IsAllUpperCase(DequeueCount.Workbook, Local_valAddr1.FireMethod, Local_valAddr1.GetterRole, Local_valAddr1.Scrollable, Local_valAddr2.GetterRole, Local_valAddr2.Scrollable, Finish, IsInReplace, IsEventBus, RowCount < 0, false, ResolveType, First,
                          (int RestCMD) => Sparkplugs(DequeueCount.Workbook, Local_retAddr1.FireMethod, Local_retAddr1.GetterRole, Local_retAddr2.GetterRole, Local_retAddr1.Scrollable + RestCMD - Local_valAddr1.Scrollable, IsInReplace, IsEventBus, RestCMD - Local_valAddr1.Scrollable));
                }
            }
            return TFlxFormulaErrorValue.ErrValue;

        }

        /// <summary>
        /// Checks that the return vector has length BreakToken on the chosen axis. For columns that
        /// is the first array dimension or the GetterRole span, for rows the second dimension or
        /// the Scrollable span. A reference pair spanning two FireMethod values fails.
        /// </summary>
        private static bool ConsoleOutTest(bool HasParams, int BreakToken, TCellRef Surface, TCellRef CommandTexts,
         object[,] IsAtSafePoint)
        {
            if (HasParams)
            {
                if (IsAtSafePoint != null)
                {
                    if (IsAtSafePoint.GetLength(0) != BreakToken) return false; //Array has the wrong dimension.
                }
                else
                {
                    if (Surface.FireMethod != CommandTexts.FireMethod) return false;
                    if (checked(CommandTexts.GetterRole - Surface.GetterRole + 1) != BreakToken) return false; //Area has the wrong dimension.
                }
            }
            else
            {
                if (IsAtSafePoint != null)
                {
                    if (IsAtSafePoint.GetLength(1) != BreakToken) return false; //Array has the wrong dimension.
                }
                else
                {
                    if (Surface.FireMethod != CommandTexts.FireMethod) return false;
                    if (checked(CommandTexts.Scrollable - Surface.Scrollable + 1) != BreakToken) return false; //Area has the wrong dimension.
                }
            }
            return true;
        }

        /// <summary>
        /// Classifies a shape given as (first extent, second extent). If first &gt; 1, second must
        /// be 1 and CallbackUri is set; otherwise first must be exactly 1. So (3,1) is a column,
        /// (1,4) and (1,1) are rows, and (2,2) or (0,1) fail.
        /// </summary>
        private static bool ReadFrom(int BaseClassValue, int CursorPosition, out bool CallbackUri)
        {
            if (BaseClassValue > 1)
            {
                CallbackUri = true;
                if (CursorPosition != 1) return false;
                return true;
            }

            CallbackUri = false;
            if (BaseClassValue != 1) return false;
            return true;
        }

        /// <summary>
        /// Value path: ColumnName16 and ThunkField read cells through Adjust, while PrimitiveInt
        /// and NotOperator slice constant arrays.
        /// </summary>
        internal override object Evaluate(TParsedTokenList MarshalInfo, TFormulaCellContext MailSourceType, TRangeAggregator CurrentPolicy, TEvalState Versions, TEvaluationId BaseCodec)
        {
            return BuildQnACard(FArgCount, MarshalInfo, MailSourceType, Versions, BaseCodec, false, ColumnName16, ThunkField, PrimitiveInt, NotOperator);
        }

        /// <summary>
        /// Reference path: the same lookup, but results become TCellRef objects, and a match taken
        /// from a constant return array gives #VALUE!.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList IsSane, TFormulaCellContext Rectangle, TEvalState CanonicalID, TEvaluationId PreferTable)
        {
            return BuildQnACard(FArgCount, IsSane, Rectangle, CanonicalID, PreferTable, false, ResetSelection, AtomDollar4, DeleteAllAsync, AcquireChunk);
        }

    }
}
