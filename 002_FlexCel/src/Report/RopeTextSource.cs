/*
 * Expression node of kind LongLiteral.Uri that wraps one TOneCellValue. GetHeader evaluates that
 * value at the position held in the VarReader. It fills a new Controller1 with the reader's sheet,
 * RequestTokens and FieldRVAs, runs Success with the four position fields, and converts
 * TheSettings through ScriptExecutor using the reader's VarType. CMODType.SetMax reads the wrapped
 * value through ExceptionTest3.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    [Serializable]
    internal class RopeTextSource : XshdKeywords
    {
        internal override LongLiteral Parameter { get { return LongLiteral.Uri; } }

        internal RopeTextSource(TOneCellValue MidName)
            : base(0)
        {
            IpRight = MidName;
        }

        private TOneCellValue IpRight;

        internal override object GetHeader(MySqlDialect ScheduledAt, VarReader LastContact, HoganCompiler ThisVariable, MethodSymbols IsPassive, Evaluator UseInlinePath)
        {         
            Controller1 OperationState = new Controller1();
            OperationState.IsAtLineBegin = LastContact.RequestTokens;
            OperationState.Coarseness = LastContact.SavedHomePath;
            OperationState.StatsPeriodEnv = LastContact.FieldRVAs;

            IpRight.Success(LastContact.Forward, LastContact.AddBundles, LastContact.Written1, LastContact.Exists, OperationState);
   
            return XshdKeywords.ScriptExecutor(OperationState.TheSettings, LastContact.VarType);     
        }

        internal override bool EnumMethods(XshdKeywords ButtonText)
        {
            // Reports false for any argument.
            return false;
        }

        internal TOneCellValue ExceptionTest3()
        {
            return IpRight;
        }
    }
}
