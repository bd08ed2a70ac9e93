using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;


#if FRAMEWORK40
using System.Linq;
#endif

namespace FlexCel.Core
{
    internal abstract class CommandWrapper: TParsedToken
    {
        protected readonly string Committing;

        internal CommandWrapper(string TaskIndexes)
            : base(0)
        {
            Committing = TaskIndexes;
        }


        protected static object GetNavigator(TFormulaCellContext MethodCount, TRangeAggregator NumberOfFiles, TEvalState FirstOne, TEvaluationId ImageId, [Alias("TFormulaValue")] object HasFields)
        {
            TXls3DRange xls3DRef = HasFields as TXls3DRange;
            if (xls3DRef != null)
            {
                TFormulaCellContext sl = string.IsNullOrEmpty(xls3DRef.FileName) ? MethodCount : MethodCount.XorOperator();

                if (!string.IsNullOrEmpty(xls3DRef.FileName))
                {
                    ExcelFile xls = MethodCount.Workbook.GetSchemaTable(xls3DRef.FileName);
                    if (xls == null) return TFlxFormulaErrorValue.ErrRef;
                    sl.OnAdded(xls);
                }

                return NumberOfFiles.OnFailed(sl, xls3DRef.FileName, xls3DRef.Sheet1, xls3DRef.Sheet2, 
                    xls3DRef.Top, xls3DRef.Left, xls3DRef.Bottom, xls3DRef.Right, FirstOne, ImageId);
            }
            return HasFields;
        }

        protected static object HandleApply(TFormulaCellContext FolderSize, [Alias("TFormulaValue")] object Decorator)
        {
            TXls3DRange xls3dRef = Decorator as TXls3DRange;
            if (xls3dRef != null)
            {
                TFormulaCellContext sl = string.IsNullOrEmpty(xls3dRef.FileName) ? FolderSize : FolderSize.XorOperator();

                if (!string.IsNullOrEmpty(xls3dRef.FileName))
                {
                    ExcelFile xls = FolderSize.Workbook.GetSchemaTable(xls3dRef.FileName);
                    if (xls == null) return TFlxFormulaErrorValue.ErrRef;

                    sl.OnAdded(xls);
                }

                return new TCellRef[] { new TCellRef(sl.Workbook, null, xls3dRef.Sheet1, xls3dRef.Top, xls3dRef.Left), new TCellRef(sl.Workbook, null, xls3dRef.Sheet2, xls3dRef.Bottom, xls3dRef.Right) };
            }
            if (!(Decorator is TCellRef[]) && !(Decorator is AzureADGraph)) 
                return TFlxFormulaErrorValue.ErrRef;

            return Decorator;
        }

        #region Conditional IExpression
        internal override bool GetCursorPos(TParsedToken NextActionTime)
        {
            if (!base.GetCursorPos(NextActionTime)) return false;
            CommandWrapper other = NextActionTime as CommandWrapper;
            if (other == null) return false;

            return other.Committing == Committing;
        }

        #endregion

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.BirthDate;
            }
        }

        public string OpenScope(bool WhenEmpty)
        {
            if (WhenEmpty) return "_xlpm." + Committing;

            return Committing;
        }


    }

    [Alias("Object", "TFormulaValue")]
    internal sealed class GotoRemoval : CommandWrapper
    {
        internal GotoRemoval(string Unlucky)
            : base(Unlucky)
        {
        }

        internal TParsedToken FinilizeStatus(HashSet<string> ReturnTo, SiblingType Shopping)
        {
            bool Unsorted = ReturnTo.Contains(Committing);
            if (Unsorted || string.IsNullOrEmpty(Committing)) return TestNoLock();

            object Aliens;
            if (!Shopping.IntOptional(Committing, out Aliens)) return TestNoLock();

            return new Montgomery(Committing, Aliens);
        }



        #region Base Calls
        internal override object Evaluate(TParsedTokenList NamedProperty, TFormulaCellContext TopFrames, TRangeAggregator ErrorText, TEvalState Variadic, TEvaluationId IsComplete)
        {
            object Undefined;
            Variadic.VersionField.IntOptional(Committing, out Undefined);

            return GetNavigator(TopFrames, ErrorText, Variadic, IsComplete, Undefined);
        }

        internal override object ReadResolution(TParsedTokenList SQLite, TFormulaCellContext EventHubName, TEvalState ByStreams, TEvaluationId HomePath)
        {
            object Undefined;
            ByStreams.VersionField.IntOptional(Committing, out Undefined);

            return HandleApply(EventHubName, Undefined);
        }
        #endregion

        #region Overrides
        internal override TParsedTokenKind AllowDocking
        {
            get
            {
                return TParsedTokenKind.StateDef;
            }
        }
        internal override TParsedTokenKind HttpNotFound
        {
            get
            {
                return TParsedTokenKind.StateDef;
            }
        }

        internal override TParsedToken TestNoLock()
        {
            return new GotoRemoval(Committing);
        }
        #endregion


    }

    internal class ToolControl : TFunctionToken
    {
        #region IExpressionMethod
        internal ToolControl(int StatsPeriodSec, TParsedTokenKind Dependency, TFunctionAndCache SingleEntry)
            : base(StatsPeriodSec, Dependency, SingleEntry)
        {
        }

        internal override object Evaluate(TParsedTokenList GotoToken, TFormulaCellContext ExcludePaths, TRangeAggregator Components, TEvalState MemberFinder, TEvaluationId BlobString)
        {
            int Refid = GotoToken.AssignTest() + 1; //Stay with a different list. One for each cell
            GotoToken.FillProperties(Refid);

            if (!GotoToken.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

            return new DerivedNew(GotoToken, Refid, MemberFinder.VersionField);
        }

        #endregion

        #region Calculate

        internal TFlxFormulaErrorValue BeforeTestRun(TParsedTokenList HmacProvider, TFormulaCellContext KeepDragging, TRangeAggregator IsOver9000, TEvalState IsConnecting, TEvaluationId PixelGrid)
        {
            int Actor = HmacProvider.AssignTest();

            try
            {
                if (IsConnecting.VersionField.HttpContext == 0) return TFlxFormulaErrorValue.ErrCalc;
                int Copies = IsConnecting.VersionField.GetLineEnd();
                if (Copies > ArgCount - 1) return TFlxFormulaErrorValue.ErrValue;


                HmacProvider.ClearBit();
                Filenative[] FileNames = new Filenative[ArgCount - 1];
                int MaxT = 0;
                for (int Id = ArgCount - 2; Id >= 0; Id--)
                {
                    Filenative t = HmacProvider.PrintMethods() as Filenative;
                    if (t == null) return TFlxFormulaErrorValue.ErrNA;
                    FileNames[Id] = t;
                    if (t.ContinueLabel) MaxT++;
                }


                if (IsConnecting.VersionField.GetLineEnd() + MaxT < ArgCount - 1) return TFlxFormulaErrorValue.ErrValue;

                for (int Id = 0; Id < FileNames.Length; Id++)
                {
                    IsConnecting.VersionField.BoundedLength(Id, FileNames[Id].ValidatorType, FileNames[Id].ContinueLabel);
                }
            }
            finally
            {
                HmacProvider.FillProperties(Actor);
            }

            return (TFlxFormulaErrorValue)255;
        }

        internal object RenderOneToOne(TParsedTokenList TryEnd, TFormulaCellContext Producers, TRangeAggregator Comments, TEvalState ServerUrl, TEvaluationId ServerCount)
        {
            TFlxFormulaErrorValue Err = BeforeTestRun(TryEnd, Producers, Comments, ServerUrl, ServerCount);
            if (Err != (TFlxFormulaErrorValue)255) return Err;

            TFormulaCellContext In2 = Producers.XorOperator();
            In2.CurrentSearch = true;

            return TryEnd.EvaluateNext(In2, ServerUrl, ServerCount);
        }

        public TParsedToken[] DoExecuteAsGet(TParsedTokenList CounterName, SiblingType AbsoluteUrl)
        {
            HashSet<string> OutCd = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int LastFormula = CounterName.AssignTest();
            CounterName.ClearBit();
            for (int Id = ArgCount - 2; Id >= 0; Id--)
            {
                Filenative l = CounterName.PrintMethods() as Filenative;
                if (l == null) return ValidateResult.ExecuteQuery<TParsedToken>();
                OutCd.Add(l.ValidatorType);
            }

            int FirstFormula = CounterName.AssignTest();
            CounterName.FillProperties(LastFormula);

            TParsedToken[] Values = new TParsedToken[LastFormula - FirstFormula + 1];
            for (int Id = FirstFormula; Id < LastFormula + 1; Id++)
            {
                TParsedToken s = CounterName.GivenAssetPath(Id);
                GotoRemoval nar = s as GotoRemoval;
                if (nar != null) Values[Id - FirstFormula] = nar.FinilizeStatus(OutCd, AbsoluteUrl);
                else Values[Id - FirstFormula] = s.TestNoLock();

            }

            return Values;
        }

        #endregion



    }

    internal class UriExtensions : TFunctionToken
    {
        internal UriExtensions(int CanonicalXri, TParsedTokenKind Descrption, TFunctionAndCache NestedDocument)
            : base(CanonicalXri, Descrption, NestedDocument)
        {
        }

        internal override object Evaluate(TParsedTokenList Tagline, TFormulaCellContext MyselfConst, TRangeAggregator RecordCount, TEvalState PersonType, TEvaluationId InvalidScheme)
        {
            TCellRef Ref1 = null;
            TCellRef Ref2 = null;

            object[,] Refs3D = null;

            TFlxFormulaErrorValue err = SetFontFamily(Tagline, MyselfConst, PersonType, InvalidScheme, out Ref1, out Ref2, out Refs3D, TFlxFormulaErrorValue.ErrValue, true);
            if (err != (TFlxFormulaErrorValue)255) return err;

            if (Ref1 != null)
            {
                //Trying to read a different book or a different kind of Ref.   
                if (!ReferenceEquals(Ref1.Defaulto, Ref2.Defaulto) || Ref1.FireMethod != Ref2.FireMethod) return TFlxFormulaErrorValue.ErrRef;

                if (Ref1.Scrollable == Ref2.Scrollable)
                {
                    if (Ref1.GetterRole == Ref2.GetterRole)
                    {
                        //A1:A1
                        return Ref1.Defaulto.Adjust(Ref1.FireMethod, Ref1.GetterRole, Ref1.Scrollable, -1, PersonType, InvalidScheme);
                    }
                    //A1:A2
                    int Row = MyselfConst.Emails + 1;
                    if (Row < Ref1.GetterRole || Row > Ref2.GetterRole) return TFlxFormulaErrorValue.ErrValue; //Not on current row.

                    return Ref1.Defaulto.Adjust(Ref1.FireMethod, Row, Ref1.Scrollable, -1, PersonType, InvalidScheme);

                }
                if (Ref1.GetterRole == Ref2.GetterRole)
                {
                    //A1:B1
                    //Check col
                    int Col = MyselfConst.TestRead + 1;
                    if (Col < Ref1.Scrollable || Col > Ref2.Scrollable) return TFlxFormulaErrorValue.ErrValue; //Not on current column.

                    return Ref1.Defaulto.Adjust(Ref1.FireMethod, Ref1.GetterRole, Col, -1, PersonType, InvalidScheme);
                }
                return TFlxFormulaErrorValue.ErrValue;
            }


            if (Refs3D != null && Refs3D.GetLength(0) > 0 && Refs3D.GetLength(1) > 0) return Refs3D[0, 0];


            return TFlxFormulaErrorValue.ErrRef;
        }


        internal override object ReadResolution(TParsedTokenList ClientCorrId, TFormulaCellContext AmountChanged, TEvalState NetType, TEvaluationId Defaults)
        {
            TCellRef Ref1 = null;
            TCellRef Ref2 = null;

            object[,] Refs3D = null;

            TFlxFormulaErrorValue err = SetFontFamily(ClientCorrId, AmountChanged, NetType, Defaults, out Ref1, out Ref2, out Refs3D, TFlxFormulaErrorValue.ErrValue, true);
            if (err != (TFlxFormulaErrorValue)255) return err;

            if (Ref1 != null)
            {
                //Trying to read a different book or a different kind of Ref.   
                if (!ReferenceEquals(Ref1.Defaulto, Ref2.Defaulto) || Ref1.FireMethod != Ref2.FireMethod) return TFlxFormulaErrorValue.ErrRef;

                if (Ref1.Scrollable == Ref2.Scrollable)
                {
                    if (Ref1.GetterRole == Ref2.GetterRole)
                    {
                        //A1:A1
                        NetType.CreditedAmount = true;
                        return Ref1;
                    }
                    //A1:A2
                    int Row = AmountChanged.Emails + 1;

                    if (Row < Ref1.GetterRole || Row > Ref2.GetterRole) return TFlxFormulaErrorValue.ErrValue; //Not on current row.

                    return new TCellRef(Ref1.Defaulto, Ref1.FireMethod, Row, Ref1.Scrollable);

                }
                if (Ref1.GetterRole == Ref2.GetterRole)
                {
                    //A1:B1
                    //Check col
                    int Col = AmountChanged.TestRead + 1;

                    if (Col < Ref1.Scrollable || Col > Ref2.Scrollable) return TFlxFormulaErrorValue.ErrValue; //Not on current column.
                    NetType.CreditedAmount = true;
                    return new TCellRef(Ref1.Defaulto, Ref1.FireMethod, Ref1.GetterRole, Col);
                }
                return TFlxFormulaErrorValue.ErrValue;
            }

            return TFlxFormulaErrorValue.ErrRef;
        }
    }


    internal class MapObserver : TFunctionToken
    {
        internal MapObserver(int LogOnType, TParsedTokenKind CallbackHash, TFunctionAndCache BeginColumn)
            : base(LogOnType, CallbackHash, BeginColumn)
        {
        }

        internal override object Evaluate(TParsedTokenList ShowSpaces, TFormulaCellContext RequestCodec, TRangeAggregator InitString, TEvalState WriteState, TEvaluationId LastLineNumber)
        {

            object[][,] Values = new object[ArgCount][,];

            TCellRef[] Refs1 = new TCellRef[ArgCount];
            TCellRef[] Refs2 = new TCellRef[ArgCount];

            int MaxRows = 0;
            int MaxCols = 0;

            for (int Id = 0; Id < ArgCount; Id++)
            {
                TFlxFormulaErrorValue Err = SpriteImages(ShowSpaces, RequestCodec, WriteState, LastLineNumber, out Refs1[Id], out Refs2[Id], out Values[Id], TFlxFormulaErrorValue.ErrRef, true, true, false);
                if (Err != (TFlxFormulaErrorValue)255) return Err;
                if (Refs1[Id] != null)
                {
                    if (!ReferenceEquals(Refs1[Id].Defaulto, Refs2[Id].Defaulto)) return TFlxFormulaErrorValue.ErrRef;
                    int Rows = Math.Abs(Refs1[Id].GetterRole - Refs2[Id].GetterRole) + 1;
                    if (Rows > MaxRows) MaxRows = Rows;
                    int Cols = Math.Abs(Refs1[Id].Scrollable - Refs2[Id].Scrollable) + 1;
                    if (Refs1[Id].FireMethod != Refs2[Id].FireMethod)
                    {
                        Cols *= Math.Abs(Refs1[Id].FireMethod - Refs2[Id].FireMethod) + 1;
                    }

                    MaxCols += Cols;
                }
                else if (Values[Id] != null)
                {
                    if (Values[Id].GetLength(0) == 1 && Values[Id].GetLength(1) == 1 && Values[Id][0, 0] is SecurityBuffer) return TFlxFormulaErrorValue.ErrValue;

                    MaxCols += Values[Id].GetLength(1);
                    if (Values[Id].GetLength(0) > MaxRows) MaxRows = Values[Id].GetLength(0);
                }
                else return TFlxFormulaErrorValue.ErrValue;
            }

            if (MaxCols <= 0 || MaxRows <= 0) return TFlxFormulaErrorValue.ErrNA;

            object[,] Res = new object[MaxRows, MaxCols];

            int StartMax = 0;
            for (int k = ArgCount - 1; k >= 0; k--)
            {
                if (Values[k] != null)
                {
                    for (int i = 0; i < Values[k].GetLength(1); i++)
                    {
                        for (int Row = 0; Row < Values[k].GetLength(0); Row++)
                        {
                            Res[Row, StartMax + i] = Values[k][Row, i];
                        }
                        for (int Row = Values[k].GetLength(0); Row < MaxRows; Row++)
                        {
                            Res[Row, StartMax + i] = TFlxFormulaErrorValue.ErrNA;
                        }
                    }
                    StartMax += Values[k].GetLength(1);
                }
                else if (Refs1[k] != null)
                {
                    int StartTab = Math.Min(Refs1[k].FireMethod, Refs2[k].FireMethod);
                    int EndTab = Math.Max(Refs1[k].FireMethod, Refs2[k].FireMethod);
                    for (int Tab = StartTab; Tab <= EndTab; Tab++)
                    {

                        int StartCol = Math.Min(Refs1[k].Scrollable, Refs2[k].Scrollable);
                        int EndCol = Math.Max(Refs1[k].Scrollable, Refs2[k].Scrollable);
                        int StartRow = Math.Min(Refs1[k].GetterRole, Refs2[k].GetterRole);
                        int EndRow = Math.Max(Refs1[k].GetterRole, Refs2[k].GetterRole);

                        for (int col = StartCol; col <= EndCol; col++)
                        {
                            for (int row = StartRow; row <= EndRow; row++)
                            {
                                Res[row - StartRow, StartMax + col - StartCol] = Refs1[k].Defaulto.Adjust(Tab, row, col, -1, WriteState, LastLineNumber);
                            }
                            for (int Row = EndRow - StartRow + 1; Row < MaxRows; Row++)
                            {
                                Res[Row, StartMax + col - StartCol] = TFlxFormulaErrorValue.ErrNA;
                            }

                        }
                        StartMax += EndCol - StartCol + 1;
                    }
                }
            }
            return Res;
        }


    }

    internal sealed class AXmlObject : SaveAssembly
    {
        internal AXmlObject(int FauxResultPath, TParsedTokenKind SpaceAsPlus, TFunctionAndCache FullNames)
            : base(FauxResultPath, SpaceAsPlus, FullNames)
        {
        }

        #region Define Overridable methods

        protected override object[,] NoValue(int IsNestedPublic)
        {
            return new object[IsNestedPublic, 1];
        }

        protected override void GetGacPath(object[,] DatabaseSchema, int ChannelName, object Values1)
        {
            DatabaseSchema[ChannelName, 0] = Values1;
        }
        #endregion

    }

    internal abstract class IndexedSeq : TFunctionToken
    {
        protected abstract int CreateAndMap(int Regular, int InnerRule);
        #region IExpressionMethod

        internal IndexedSeq(int Performers, TParsedTokenKind EventId, TFunctionAndCache IsNullable)
            : base(Performers, EventId, IsNullable)
        {
        }

        internal override object Evaluate(TParsedTokenList IsImportant, TFormulaCellContext HttpGone, TRangeAggregator AcceptUrl, TEvalState TotalIndexSize, TEvaluationId ViewPath)
        {
            bool RowsSpecified = false;
            int RowsToTest = 0;

            bool ColsSpecified = false;
            int ColsToTest = 0;

            if (ArgCount > 2)
            {
                object Nr = IsImportant.EvaluateNext(HttpGone, TotalIndexSize, ViewPath);
                if (Nr is TFlxFormulaErrorValue) return Nr;
                if (!(Nr is SecurityBuffer))
                {
                    TFlxFormulaErrorValue err;
                    if (!SpecTestSub(Nr, out RowsToTest, out err)) return err;
                    RowsSpecified = true;
                }
            }

            object Nc = IsImportant.EvaluateNext(HttpGone, TotalIndexSize, ViewPath);
            if (Nc is TFlxFormulaErrorValue) return Nc;
            if (!(Nc is SecurityBuffer))
            {
                TFlxFormulaErrorValue err;
                if (!SpecTestSub(Nc, out ColsToTest, out err)) return err;
                ColsSpecified = true;
            }


            TCellRef Ref1, Ref2;
            object[,] Refs3D;
            TFlxFormulaErrorValue Err = SpriteImages(IsImportant, HttpGone, TotalIndexSize, ViewPath, out Ref1, out Ref2, out Refs3D, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (Err != (TFlxFormulaErrorValue)255) return Err;

            int Rows, Cols;
            object R;
            if (!RegisterAction(Ref1, Ref2, Refs3D, out Cols, out Rows, out R)) return R;

            if (Rows <= 0 || Cols <= 0) return TFlxFormulaErrorValue.ErrValue;

            if (RowsSpecified)
            {
                RowsToTest = CreateAndMap(RowsToTest, Rows);
                if (RowsToTest == 0) return TFlxFormulaErrorValue.ErrValue;
            }

            if (ColsSpecified)
            {
                ColsToTest = CreateAndMap(ColsToTest, Cols);
                if (ColsToTest == 0) return TFlxFormulaErrorValue.ErrValue;
            }

            int NCols = RowsSpecified ? Math.Min(Math.Abs(RowsToTest), Rows) : Rows;
            int NRows = ColsSpecified ? Math.Min(Math.Abs(ColsToTest), Cols) : Cols;
            object[,] Ret = new object[NRows, NCols];

            if (Ref1 != null)
            {
                int Row = ColsToTest >= 0 ? Ref1.GetterRole : Ref2.GetterRole - NRows + 1;
                int Col = RowsToTest >= 0 ? Ref1.Scrollable : Ref2.Scrollable - NCols + 1;

                for (int ro = 0; ro < NRows; ro++)
                {
                    for (int co = 0; co < NCols; co++)
                    {
                        object v = Ref1.Defaulto.Adjust(Ref1.FireMethod, Row + ro, Col + co, -1, TotalIndexSize, ViewPath);
                        Ret[ro, co] = v;
                    }
                }
            }
            else
            {

                int Row = ColsToTest >= 0 ? 0 : Refs3D.GetLength(0) - NRows;
                int Col = RowsToTest >= 0 ? 0 : Refs3D.GetLength(1) - NCols;


                for (int ro = 0; ro < NRows; ro++)
                {
                    for (int co = 0; co < NCols; co++)
                    {
                        object v = Refs3D[Row + ro, Col + co];
                        Ret[ro, co] = v;
                    }
                }
            }

            return Ret;
        }

        #endregion
    }

    internal sealed class SubBar : TFunctionToken
    {
        internal SubBar(int VoiceName, TParsedTokenKind IsInReplace, TFunctionAndCache CommandRunner)
            : base(VoiceName, IsInReplace, CommandRunner)
        {
        }

        internal override object Evaluate(TParsedTokenList ChildNode, TFormulaCellContext HoistedVariant, TRangeAggregator MyLookup, TEvalState ReadOnlyProxy, TEvaluationId TargetIdentity)
        {
            object DefaultReturn = TFlxFormulaErrorValue.ErrNA;
            if (ArgCount > 3) DefaultReturn = ChildNode.EvaluateNext(HoistedVariant, ReadOnlyProxy, TargetIdentity);


            bool RowsSpecified = false;
            int RowsToTest = 0;

            bool ColsSpecified = false;
            int ColsToTest = 0;

            if (ArgCount > 2)
            {
                object Nr = ChildNode.EvaluateNext(HoistedVariant, ReadOnlyProxy, TargetIdentity);
                if (Nr is TFlxFormulaErrorValue) return Nr;
                if (!(Nr is SecurityBuffer))
                {
                    TFlxFormulaErrorValue err;
                    if (!SpecTestSub(Nr, out RowsToTest, out err)) return err;
                    RowsSpecified = true;
                }
            }

            object Nc = ChildNode.EvaluateNext(HoistedVariant, ReadOnlyProxy, TargetIdentity);
            if (Nc is TFlxFormulaErrorValue) return Nc;
            if (!(Nc is SecurityBuffer))
            {
                TFlxFormulaErrorValue err;
                if (!SpecTestSub(Nc, out ColsToTest, out err)) return err;
                ColsSpecified = true;
            }

            TCellRef Ref1, Ref2;
            object[,] Refs3D;
            TFlxFormulaErrorValue Err = SpriteImages(ChildNode, HoistedVariant, ReadOnlyProxy, TargetIdentity, out Ref1, out Ref2, out Refs3D, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (Err != (TFlxFormulaErrorValue)255) return Err;

            int NRows, NCols;
            object UR;
            if (!GetWatermark(Ref1, Ref2, Refs3D, out NCols, out NRows, out UR, TFlxFormulaErrorValue.ErrRef)) return UR;

            if (NRows <= 0 || NCols <= 0) return TFlxFormulaErrorValue.ErrValue;

            if (!RowsSpecified) RowsToTest = NRows;
            if (!ColsSpecified) ColsToTest = NCols;

            if (NRows > RowsToTest || NCols > ColsToTest) return TFlxFormulaErrorValue.ErrValue;


            int NRowsT = RowsSpecified ? RowsToTest : NRows;
            int NColsT = ColsSpecified ? ColsToTest : NCols;
            object[,] Ret = new object[NColsT, NRowsT];

            if (Ref1 != null)
            {

                int Row = Ref1.GetterRole;
                int Col = Ref1.Scrollable;

                for (int ro = 0; ro < NColsT; ro++)
                {
                    for (int co = 0; co < NRowsT; co++)
                    {
                        if (ro < NCols && co < NRows)
                        {
                            object v = Ref1.Defaulto.Adjust(Ref1.FireMethod, Row + ro, Col + co, -1, ReadOnlyProxy, TargetIdentity);
                            Ret[ro, co] = v;
                        }
                        else Ret[ro, co] = DefaultReturn;
                    }
                }


            }
            else
            {
                for (int ro = 0; ro < NColsT; ro++)
                {
                    for (int co = 0; co < NRowsT; co++)
                    {
                        if (ro < NCols && co < NRows)
                        {
                            object v = Refs3D[ro, co];
                            Ret[ro, co] = v;
                        }
                        else Ret[ro, co] = DefaultReturn;
                    }
                }
            }


            return Ret;
        }

    }


    internal sealed class EnumType : TFunctionToken
    {
        internal EnumType(int Caption, TParsedTokenKind TakeCount, TFunctionAndCache IsSecure)
            : base(Caption, TakeCount, IsSecure)
        {
        }

        internal override object Evaluate(TParsedTokenList NotIgnored, TFormulaCellContext HasProperties, TRangeAggregator SchemaProvider, TEvalState ImageAlign, TEvaluationId InfoLink)
        {
            DerivedNew CDT = NotIgnored.EvaluateNext(HasProperties, ImageAlign, InfoLink) as DerivedNew;

            if (CDT == null) return TFlxFormulaErrorValue.ErrValue;

            object[,] Fields;
            TCellRef Ref1, Ref2;
            TFlxFormulaErrorValue Err = SpriteImages(NotIgnored, HasProperties, ImageAlign, InfoLink, out Ref1, out Ref2, out Fields, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (Err != (TFlxFormulaErrorValue)255) return Err;

            object Start = NotIgnored.EvaluateNext(HasProperties, ImageAlign, InfoLink);

            int Rows, Cols;
            object R;
            if (!RegisterAction(Ref1, Ref2, Fields, out Cols, out Rows, out R)) return R;
            object[,] Ret = new object[Cols, Rows];

            for (int i = 0; i < Cols; i++)
            {
                for (int j = 0; j < Rows; j++)
                {
                    if (Start is SecurityBuffer && i == 0 && j == 0) Start = FileEscape(ImageAlign, InfoLink, Fields, Ref1, Ref2, i, j);
                    else
                    {
                        KeyUtil[] StackElement = new KeyUtil[2];
                        StackElement[0] = new KeyUtil(null, Start);
                        StackElement[1] = new KeyUtil(null, FileEscape(ImageAlign, InfoLink, Fields, Ref1, Ref2, i, j));

                        ImageAlign.VersionField.MediaBubbling2(StackElement);
                        try
                        {
                            Start = TestSetCreator(CDT.FindTypeNode(HasProperties, SchemaProvider, ImageAlign, InfoLink));
                        }
                        finally
                        {
                            ImageAlign.VersionField.CheckFullName();
                        }
                    }
                    Ret[i, j] = Start;
                }
            }

            return Ret;
        }



    }

    internal abstract class LoadStopped : TFunctionToken
    {
        protected abstract object BaseCtorCall(TFormulaCellContext Boolean1, TEvalState LineTrackers, TEvaluationId LastReading, TCellRef LockToken, bool Int32Value, Property[] EvalContext, TCellRef ParsedFile, int[] XrdElements, TSortOrder[] SelectAll, object[,] BookMeeting, CommentType[] PrimaryKeySql);
        protected abstract object GDCTest(TParsedTokenList Postcode, TFormulaCellContext SkipReason, TEvalState LineNumbers, TEvaluationId SubMissing, out bool WaitQueueSize, out TSortOrder[] AutoFlush, out int[] Distance, out CommentType[] SkillEvents);

        #region IExpressionMethod
        internal LoadStopped(int Charset, TParsedTokenKind Routes, TFunctionAndCache UnsafeToken)
            : base(Charset, Routes, UnsafeToken)
        {
        }

        internal override object Evaluate(TParsedTokenList SubNarf, TFormulaCellContext AcceptWildcard, TRangeAggregator IsResolved, TEvalState IsInDesignTime, TEvaluationId Tenant)
        {
            //Initialize Arrays
            bool GetVert; TSortOrder[] AMethod; int[] XrdElems; CommentType[] PrimarySQL;
            object Err = GDCTest(SubNarf, AcceptWildcard, IsInDesignTime, Tenant, out GetVert, out AMethod, out XrdElems, out PrimarySQL);
            if (Err != null) return Err;


            object[,] References;
            TCellRef Ref1, Ref2;
            TFlxFormulaErrorValue OtherErr = SpriteImages(SubNarf, AcceptWildcard, IsInDesignTime, Tenant, out Ref1, out Ref2, out References, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (OtherErr != (TFlxFormulaErrorValue)255) return OtherErr;

            int Rows, Cols;
            object R;
            if (!RegisterAction(Ref1, Ref2, References, out Cols, out Rows, out R)) return R;
            Property[] Prop = new Property[GetVert ? Rows : Cols];

            Err = BaseCtorCall(AcceptWildcard, IsInDesignTime, Tenant, Ref1, GetVert, Prop, Ref2, XrdElems, AMethod, References, PrimarySQL);
            if (Err != null) return Err;

            ProcSym32.ToScalarArray(Prop);
            object[,] Ret = new object[Cols, Rows];


            if (Ref1 != null)
            {
                if (GetVert)
                {
                    IgnoreFile(Ret, AcceptWildcard, IsInDesignTime, Tenant, Prop, Ref1, Ref2);
                }
                else
                {
                    TestWhere(Ret, AcceptWildcard, IsInDesignTime, Tenant, Prop, Ref1, Ref2);
                }
            }
            else if (References != null)
            {
                if (GetVert)
                {
                    GetDictionary(Ret, Prop, References);
                }
                else
                {
                    GetSetter(Ret, Prop, References);
                }
            }

            return Ret;
        }
        #endregion

        protected TFlxFormulaErrorValue PersistCommit(object FileName, System.Action<int> Megaphone, Func<int, int, bool> BaseClassValue)
        {
            if (FileName is SecurityBuffer) return (TFlxFormulaErrorValue)255;

            TFlxFormulaErrorValue er;
            object[,] AVal = FileName as object[,];
            if (AVal != null)
            {
                if (AVal.GetLength(0) > 1)
                {
                    if (AVal.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrValue;
                    Megaphone(AVal.GetLength(0));
                    for (int i = 0; i < AVal.GetLength(0); i++)
                    {
                        int Val;
                        if (!TParsedToken.SpecTestSub(AVal[i, 0], out Val, out er)) return er;
                        if (!BaseClassValue(i, Val)) return TFlxFormulaErrorValue.ErrValue;
                    }
                    return (TFlxFormulaErrorValue)255;
                }
                else
                {
                    Megaphone(AVal.GetLength(1));
                    for (int i = 0; i < AVal.GetLength(1); i++)
                    {
                        int Val;
                        if (!TParsedToken.SpecTestSub(AVal[0, i], out Val, out er)) return er;
                        if (!BaseClassValue(i, Val)) return TFlxFormulaErrorValue.ErrValue;
                    }
                    return (TFlxFormulaErrorValue)255;
                }
            }

            int Value;
            if (!TParsedToken.SpecTestSub(FileName, out Value, out er)) return er;
            if (!BaseClassValue(0, Value)) return TFlxFormulaErrorValue.ErrValue;

            return (TFlxFormulaErrorValue)255;
        }

        protected TSortOrder NotEmptyGuid(int TestValue)
        {
            if (TestValue == -1) return TSortOrder.Descending;
            return TSortOrder.Ascending;
        }

        private void GetSetter(object[,] Copyright, Property[] OnFirstWrite, object[,] Cronexpression)
        {
            for (int Row = 0; Row < Cronexpression.GetLength(0); Row++)
            {
                for (int Col = 0; Col < Cronexpression.GetLength(1); Col++)
                {
                    Copyright[Row, Col] = Cronexpression[OnFirstWrite[Row].GlobalCounter, Col];
                }
            }
        }
        private void GetDictionary(object[,] HardwareId, Property[] AppGuid, object[,] AuthorSummary)
        {
            for (int Row = 0; Row < AuthorSummary.GetLength(0); Row++)
            {
                for (int Col = 0; Col < AuthorSummary.GetLength(1); Col++)
                {
                    HardwareId[Row, Col] = AuthorSummary[Row, AppGuid[Col].GlobalCounter];
                }
            }
        }

        private void TestWhere(object[,] OnKeyword, TFormulaCellContext CatchToken, TEvalState OrderReference, TEvaluationId SomeBool, Property[] Rights, TCellRef Implementation, TCellRef Boolean2)
        {
            for (int Col = 0; Col < Boolean2.GetterRole - Implementation.GetterRole + 1; Col++)
            {
                for (int Row = 0; Row < Boolean2.Scrollable - Implementation.Scrollable + 1; Row++)
                {
                    OnKeyword[Col, Row] = Implementation.Defaulto.Adjust(Implementation.FireMethod, Implementation.GetterRole + Rights[Col].GlobalCounter, Implementation.Scrollable + Row, -1, OrderReference, SomeBool);
                }
            }
        }
        private void IgnoreFile(object[,] ThreadId, TFormulaCellContext MailAddress, TEvalState FieldType, TEvaluationId HasNext, Property[] HasArglist, TCellRef PropertyA, TCellRef RawBytes)
        {
            for (int Col = 0; Col < RawBytes.GetterRole - PropertyA.GetterRole + 1; Col++)
            {
                for (int Row = 0; Row < RawBytes.Scrollable - PropertyA.Scrollable + 1; Row++)
                {
                    ThreadId[Col, Row] = PropertyA.Defaulto.Adjust(PropertyA.FireMethod, PropertyA.GetterRole + Col, PropertyA.Scrollable + HasArglist[Row].GlobalCounter, -1, FieldType, HasNext);
                }
            }
        }

    }

}
