/*
 * Defines formula token classes. They are a boolean constant, a two-operand division, a reference
 * token that rebases its two stored values, a placeholder for unsupported tokens, and several
 * function tokens. The function tokens cover sine, arc cotangent, text comparison, currency
 * formatting and the current date. Each class overrides only the hooks it needs. DefaultRadius2
 * reports the token kind and TestNoLock returns a copy. NextToken, CreateThread and AsRange supply
 * per-value arithmetic to the base evaluators. Evaluate overrides read operands from the token
 * list and return a value or a formula error.
 */
using System;
using FlexCel.Core;
#pragma warning disable 1591

namespace FlexCel.Core
{
    internal sealed class Resource : SimpleJob1
    {
        internal Resource(bool Value)
            : base(Value)
        {

        }

        #region Properties

        internal override TParsedTokenKind DefaultRadius2
        {
            get { return TParsedTokenKind.StatusUtil; }
        }
        #endregion Properties

        #region Methods

        internal bool CreateItems()
        {
            return (bool)LastdayOfWeek;
        }
        
        internal override TParsedToken TestNoLock()
        {
            // The copy carries the same boolean, read back from the stored value.
            return new Resource((bool)LastdayOfWeek);
        }
        #endregion
    }

    internal sealed class FieldName : ListDependency
    {
        private FieldName(): base(2)
        {
        }

        /// <summary>
        /// Single shared instance; the constructor is private, so every use goes through
        /// EnqueuedKeys.
        /// </summary>
        internal static readonly FieldName EnqueuedKeys = new FieldName();

        #region Properties

        internal override TParsedTokenKind DefaultRadius2
        {
            get { return TParsedTokenKind.FnDo10; }
        }

        /// <summary>
        /// The second parameter is the numerator, e.g. (4, 10) returns 2.5 and (0, 10) returns
        /// #DIV/0!.
        /// </summary>
        protected override object NextToken(double IsComputableCharset, double ActionResult)
        {
            if (IsComputableCharset == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return ActionResult/IsComputableCharset;
        }
        #endregion
    }

    internal sealed class FileParameter : DbResult
    {
        /// <summary>
        /// Both values are run through CastExpression helpers with their own flag and the
        /// AtomController before the base constructor stores them.
        /// </summary>
        internal FileParameter(TParsedTokenKind Designer, int JobName, int Delimiter, bool MaximumAge, bool RandomGuid, AtomController AreEqual)
            :base(Designer, CastExpression.IntComplex(JobName,MaximumAge, AreEqual), CastExpression.AlterUrl(Delimiter, RandomGuid, AreEqual), MaximumAge, RandomGuid)
        {

        }
        internal override int TestBadUpdate(int JobCode, bool Primitive, bool CurrentValue, int InnerPosition, int AppItem)
        {
            // With the flag set the base decides; otherwise the three ints are summed and passed
            // to ArrayUShort with MaxDaysInMonth.
            if (Primitive) return base.TestBadUpdate(JobCode, Primitive, CurrentValue, InnerPosition, AppItem);
            return CastExpression.ArrayUShort(JobCode + InnerPosition + AppItem, AtomController.MaxDaysInMonth);
        }

        internal override int NewCommand(int Data, bool Assignment, bool SaveName, int ActiveElts, int ArrayUpperBound)
        {
            if (Assignment) return base.NewCommand(Data, Assignment, SaveName, ActiveElts, ArrayUpperBound);
            return CastExpression.GetBaseMethod(Data + ActiveElts + ArrayUpperBound, AtomController.MaxDaysInMonth);
        }

        internal override bool TargetElement
        {
            get { return true; }
        }

        internal override void SetToZero()
        {
            // When CreateTextMap returns true nothing changes; otherwise the kind steps back two
            // enum values, e.g. an underlying 10 becomes 8.
            if (CreateTextMap()) return;
            Converters = (TParsedTokenKind) ((int) Converters - 2);
        }

        internal override CastExpression GetBrush (int ConstructorMap, int ActiveElements, AtomController AggregateOperators)
        {
            // The new kind is the current kind's low byte minus 8, e.g. 52 gives 44.
            int op = (byte) DefaultRadius2 - 44 + 36;
            // A value whose flag is set is copied unchanged; the other is offset by the given
            // amount and wrapped using the AtomController.
            int jobSecNeg = Primitive ? Referer : CastExpression.ArrayUShort(Referer + ConstructorMap, AggregateOperators);
            int jobSecNegAssert = UlOffset ? ResultsBox: CastExpression.GetBaseMethod(ResultsBox+ActiveElements, AggregateOperators);
            return new DbResult((TParsedTokenKind) op, jobSecNeg, jobSecNegAssert, Primitive, UlOffset);
        }

        internal override void AddJobListener(int AccessCode1, int PathInfo, AtomController PasswordCase)
        {
            // Same rule as GetBrush, but it updates this token's own fields instead of building a
            // new token.
            if (!Primitive) Referer = CastExpression.IntComplex(Referer + AccessCode1, Primitive, PasswordCase);
            if (!UlOffset) ResultsBox = CastExpression.AlterUrl(ResultsBox + PathInfo, UlOffset, PasswordCase);
        }

        internal override TParsedToken TestNoLock()
        {
            // The copy passes the current values back through the constructor, so they go through
            // IntComplex and AlterUrl again with MaxDaysInMonth.
            return new FileParameter(Converters, Referer, ResultsBox, Primitive, UlOffset, AtomController.MaxDaysInMonth);
        }
    }

    internal sealed class BsonSerializer: TParsedToken
    {
        private TParsedTokenKind StateEquals;

        internal BsonSerializer(int Code, TParsedTokenKind Token): base(Code)
        {
            StateEquals = Token;
        }

        internal override TParsedTokenKind DefaultRadius2 { get { return StateEquals; } }
        /// <summary>
        /// Changes the reported kind in place and returns the same instance; Last is not used.
        /// </summary>
        internal override TParsedToken GetCursorPos(TParsedTokenKind TokenId, NullType Last)
        {
            StateEquals = TokenId;
            return this;
        }

        internal override object Evaluate(TParsedTokenList Things, TFormulaCellContext SomeName, TRangeAggregator ControlName, TEvalState ControlSet, TEvaluationId SetStart)
        {
            // Reports the formula as too complex to the cell context, then yields #N/A.
            SomeName.TDivEx(TUnsupportedFormulaErrorType.FormulaTooComplex, "");
            return TFlxFormulaErrorValue.ErrNA;
        }

        internal override bool GetCursorPos(TParsedToken obj)
        {
            if (!base.GetCursorPos(obj)) return false;

            var coll = (BsonSerializer)obj;
            // Equal only when the base check passes and both the argument count and the stored
            // kind match.
            return coll.FArgCount == FArgCount  && coll.StateEquals == StateEquals;
        }
    }

    internal class DockItem: SeatTypeName
    {
        internal DockItem(int SimpleDepth, TParsedTokenKind TextType, TFunctionAndCache AdditionalType)
            : base(SimpleDepth, TextType, AdditionalType, 0, false, true)
        {
        }
        internal override object Evaluate(TParsedTokenList FilteredQuery, TFormulaCellContext DebtName, TRangeAggregator DebtName2, TEvalState DebtSet, TEvaluationId DebtStart)
        {
            // Evaluates through the base, with SparkleLink.EagerMapTypes in place of the caller's
            // aggregator.
            return base.Evaluate(FilteredQuery, DebtName, SparkleLink.EagerMapTypes, DebtSet, DebtStart);
        }

        internal override void AsRange(double Promo, ref double ResultBox, bool Tenancy, TRangeAggregator Tenancy1)
        {
            // Accumulates squares, e.g. values 3 and 4 add 25.
            ResultBox += Promo*Promo;
        }
    }

    internal class FindCommand: SeatTypeName
    {
        internal FindCommand(int Token, TParsedTokenKind Token2, TFunctionAndCache Token3)
            : base(Token, Token2, Token3, 0, true, false)
        {
        }
        internal override object Evaluate(TParsedTokenList Token, TFormulaCellContext TokenName, TRangeAggregator TokenName2,  TEvalState TokenName3, TEvaluationId TokenName4)
        {
            // Ignores the caller's aggregator and passes ScrollUtils.TheAction, with true as the
            // last argument.
            return SingleQuotes(Token, TokenName, ScrollUtils.TheAction, TokenName3, TokenName4, true);
        }
    }

    internal sealed class ParseException: SeatTypeName
    {
        internal ParseException(int DateDepth, TParsedTokenKind MetadataName, TFunctionAndCache Dates)
            : base(DateDepth, MetadataName, Dates, 0, true, false)
        {
        }
        internal override void AsRange(double Current, ref double IsString1, bool SerializeData, TRangeAggregator Limit)
        {
            // Keeps the running maximum, e.g. 2, 7 and 5 leave 7. When SerializeData is true the
            // value is taken regardless of size.
            if (SerializeData || Current > IsString1)
                IsString1 = Current;
        }

        internal override object Evaluate(TParsedTokenList DateServe, TFormulaCellContext DateServe1, TRangeAggregator DateServe2, TEvalState DateServe3, TEvaluationId DateServe4)
        {
            return base.Evaluate(DateServe, DateServe1, Kernel32.IsValid, DateServe3, DateServe4);
        }
    }

    internal sealed class CookieState: RedEyeRemove
    {
        internal CookieState (TParsedTokenKind TokenSeq, TFunctionAndCache TokenSeq1): base(TokenSeq, TokenSeq1)
        {

        }

        protected override object CreateThread(double ActualTest, bool CurUrl)
        {
            // Sine of the argument in radians; the boolean is not used.
            return Math.Sin(ActualTest);
        }
    }

    internal sealed class ReadOperation : RedEyeRemove
    {
        internal ReadOperation(TParsedTokenKind TokenString, TFunctionAndCache LineGroup)
            : base(TokenString, LineGroup)
        {

        }

        protected override object CreateThread(double Fact, bool Layout)
        {
            // Arc cotangent as pi/2 minus atan, e.g. 1 gives about 0.785. A NaN input gives #NUM!.
            double actan = Math.Atan(Fact);
            if (double.IsInfinity(actan) || double.IsNaN(actan)) return TFlxFormulaErrorValue.ErrNum;
            return Math.PI / 2 - actan;
        }
    }

    internal sealed class IdMap3: TFunctionToken
    {
        internal IdMap3(TParsedTokenKind Last, TFunctionAndCache Name)
            : base(2, Last, Name)
        {
        }
        internal override object Evaluate(TParsedTokenList NodeName, TFormulaCellContext Lastname, TRangeAggregator SetToken, TEvalState Op, TEvaluationId Op2)
        {
            // Two operands are taken in turn; an error in either is returned as is, the first one
            // read winning.
            object left = NodeName.EvaluateNext(Lastname, Op, Op2);
            if (left is TFlxFormulaErrorValue) return left;
            object right = NodeName.EvaluateNext(Lastname, Op, Op2);
            if (right is TFlxFormulaErrorValue) return right;

            string leftStr = CascadeMode.GetBase(left);
            // Booleans become the formula's TRUE or FALSE token text, so the result is an ordinal,
            // case-sensitive string comparison.
            if (left is bool) if ((bool)left) leftStr = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
                              else leftStr = TFormulaMessages.TokenString(TFormulaToken.fmFalse);
            string rightStr = CascadeMode.GetBase(right);
            if (right is bool) if ((bool)right) rightStr = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
                               else rightStr = TFormulaMessages.TokenString(TFormulaToken.fmFalse);
            return leftStr == rightStr;
        }
    }

    internal sealed class EvalStarter : TFunctionToken
    {
        internal EvalStarter(int TokenIndex, TParsedTokenKind JobConverters, TFunctionAndCache JobState)
            : base(TokenIndex, JobConverters, JobState)
        {
        }
        internal override object Evaluate(TParsedTokenList Owner, TFormulaCellContext OwnerType, TRangeAggregator WriteWait, TEvalState LastStrIndex, TEvaluationId ElementCount)
        {
            // Defaults to 2 decimals when there is one argument; the optional digits argument is
            // read before the value.
            int intDigits = 2;
            if (FArgCount > 1)
            {
                object intDigitsDb = Owner.EvaluateNext(OwnerType, LastStrIndex, ElementCount);
                if (intDigitsDb is TFlxFormulaErrorValue) return intDigitsDb;

                TFlxFormulaErrorValue errRes;
                if (!TParsedToken.SpecTestSub(intDigitsDb, out intDigits, out errRes)) return errRes;
            }

            // More than 127 digits is #VALUE!; negative counts pass this check.
            if (intDigits > 127) return TFlxFormulaErrorValue.ErrValue;

            object dbRes = Owner.EvaluateNext(OwnerType, LastStrIndex, ElementCount);
            if (dbRes is TFlxFormulaErrorValue) return dbRes;

            double convRes;
            if (!TParsedToken.TryHandleChar(dbRes, out convRes, OwnerType.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // Format decimals are clamped to 0..15, e.g. 20 gives 15, while rounding still uses
            // the unclamped count.
            int dec = intDigits;
            if (dec < 0) dec = 0;
            if (dec > 15) dec = 15;
            convRes = TParsedToken.GetTuple(convRes, intDigits);

            var clonedCulture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
            // Changes are made on a cloned culture, so the current culture object itself is not
            // modified.
            if (FlxConsts.RoleIndexMask == TExcelVersion.v97_2003) clonedCulture.NumberFormat.CurrencyNegativePattern = 12;
            string result = convRes.ToString("C" +  dec.ToString(System.Globalization.CultureInfo.InvariantCulture), clonedCulture);
            // e.g. 18 requested digits with 15 formatted appends three zeros.
            if (intDigits > dec) result += new string('0', intDigits - dec);
            return result;
        }
    }

    internal sealed class DestObject : TFunctionToken
    {
        internal DestObject(TParsedTokenKind DateGroups, TFunctionAndCache DateSource)
            : base(0, DateGroups, DateSource)
        {
        }
        internal override object Evaluate(TParsedTokenList DateToken, TFormulaCellContext DateName, TRangeAggregator DateFile, TEvalState DateName2, TEvaluationId DateProvider)
        {
			// Current local time as a serial date number, following the workbook's 1904 date
			// setting.
			return FlxDateTime.ToOADate(DateTime.Now, DateName.Dates1904);
        }
    }
}
