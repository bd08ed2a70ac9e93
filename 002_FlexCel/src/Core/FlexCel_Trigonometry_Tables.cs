/*
 * Each class wraps one real-valued math function in an override of ActionLog's Modify and returns
 * either the result or a TFlxFormulaErrorValue as an object. None of these overrides reads the
 * boolean argument, and the constructors only pass their two arguments to the base. Domain checks
 * run before the Math call, so an input outside the domain gives ErrNum or ErrDiv0 instead of NaN
 * or an infinity.
 */
using System;

namespace FlexCel.Core
{
    #region Degrees
    /// <summary>
    /// Converts radians to degrees, so Math.PI / 2 gives 90.
    /// </summary>
    internal sealed class TakeClause: ActionLog
    {
        internal TakeClause(TParsedTokenKind TypeParsers, TFunctionAndCache IntoVariable): base(TypeParsers, IntoVariable){}

        protected override object Modify(double ModifierType, bool TypeId)
        {
            return ModifierType / Math.PI * 180;
        }
    }
    #endregion

    #region Sin
    internal sealed class Behavior1: ActionLog //Sin
    {
        internal Behavior1(TParsedTokenKind TypeParameter, TFunctionAndCache MessageBuilder): base(TypeParameter, MessageBuilder){}

        protected override object Modify(double PostComments, bool OutputCache)
        {
            return Math.Sin(PostComments);
        }
    }
    #endregion

    #region Cos
    internal sealed class TwoFactorInput: ActionLog //Cos
    {
        internal TwoFactorInput(TParsedTokenKind CommitCalled, TFunctionAndCache ReqTimedOut): base(CommitCalled, ReqTimedOut){}

        protected override object Modify(double InvalidUri, bool Content)
        {
            return Math.Cos(InvalidUri);
        }
    }
    #endregion

    #region ARCSIN
    internal sealed class MagicWandTool: ActionLog //ArcSin
    {
        internal MagicWandTool(TParsedTokenKind MaximumSize, TFunctionAndCache InstanceId): base(MaximumSize, InstanceId){}

        protected override object Modify(double InsertBanner, bool Manager)
        {
            // Math.Asin would return NaN outside [-1, 1], so such inputs become ErrNum; 1 itself
            // passes and gives about 1.5708.
            if (Math.Abs(InsertBanner) > 1) return TFlxFormulaErrorValue.ErrNum;
            return Math.Asin(InsertBanner);
        }
    }
    #endregion

    #region Tanh
    internal sealed class Unbound: ActionLog
    {
        internal Unbound(TParsedTokenKind Children, TFunctionAndCache HasInput): base(Children, HasInput){}

        protected override object Modify(double Permanant, bool ItemBox)
        {
            return Math.Tanh(Permanant);
        }
    }
    #endregion

    #region ARCSINH
    internal sealed class Model10: ActionLog
    {
        internal Model10(TParsedTokenKind ExampleText, TFunctionAndCache IgnoreProxy): base(ExampleText, IgnoreProxy){}

        protected override object Modify(double IsIndexer, bool LogsDir)
        {
            // Inverse hyperbolic sine as ln(x + sqrt(1 + x²)), which accepts any input; 0 gives ln
            // 1 = 0.
            return Math.Log(IsIndexer + Math.Sqrt(1 + IsIndexer * IsIndexer));
        }
    }
    #endregion

    #region ARCCOTH
    internal sealed class Authorize2: ActionLog //ArcCoth
    {
        internal Authorize2(TParsedTokenKind ElementMethod, TFunctionAndCache IsSorted): base(ElementMethod, IsSorted){}

        protected override object Modify(double IsComImport, bool IsBoundary)
        {
            // At ±1 the next line would divide by zero, and for |x| < 1 the log argument is
            // negative (0.5 gives 1.5 / -0.5 = -3).
            if (Math.Abs(IsComImport) <= 1) return TFlxFormulaErrorValue.ErrNum;

            // For 3 this is ln(4 / 2) / 2, about 0.3466.
            return Math.Log((1 + IsComImport) / ( IsComImport - 1)) / 2;
        }
    }
    #endregion

    #region Sec
    internal sealed class BooleanExpr: ActionLog //SEC
    {
        internal BooleanExpr(TParsedTokenKind StartDateTime, TFunctionAndCache NickNames): base(StartDateTime, NickNames){}

        protected override object Modify(double PreviewLink, bool ConsumerKey)
        {
            double a = Math.Cos(PreviewLink);
            // Only a cosine of exactly zero is rejected; otherwise the reciprocal is returned, so
            // 0 gives 1.
            if (a == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return 1/a;
        }
    }
    #endregion

    #region Sech
    internal sealed class Setting: ActionLog //SECH
    {
        internal Setting(TParsedTokenKind UseRegex, TFunctionAndCache OriginalXri): base(UseRegex, OriginalXri){}

        protected override object Modify(double HasOutput, bool ParsedName)
        {
            // Hyperbolic secant as 2 / (e^x + e^-x); 0 gives 2 / 2 = 1, and for a large |x| one
            // exponential overflows to infinity, so the result is 0.
            double a1 = Math.Exp(HasOutput);
            double b1 = Math.Exp(-HasOutput);
            if (a1 + b1 == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return 2 / (a1 + b1);
        }
    }
    #endregion
}
