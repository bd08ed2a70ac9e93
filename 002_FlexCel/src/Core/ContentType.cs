/*
 * Evaluates this function token by passing its arguments to CtorDelegate.BuildQnACard with the
 * flag set to true. It also passes four callbacks that ignore every input except the last integer
 * and so report only a position.
 */
namespace FlexCel.Core
{
    internal class ContentType : TFunctionToken
    {
        internal ContentType(int LegacyPathFormat, TParsedTokenKind ChildState, TFunctionAndCache HasAdditions)
            : base(LegacyPathFormat, ChildState, HasAdditions)
        {
        }
        /// <summary>
        /// Returns its last argument plus one, so offset n becomes n + 1. The checked addition
        /// throws OverflowException at int.MaxValue.
        /// </summary>
        static object HwndHook(ExcelFile Quality,
          int LastDocument, int Checksum, int DetailColumn, int DayData, TEvalState MarkMap, TEvaluationId TypeArguments, int HardwareId)
        {
            return checked(HardwareId + 1);
        }
        /// <summary>
        /// Array form with the same result: MemberMapping 0 yields 1, whatever the array holds.
        /// </summary>
        static object GetDeepAlias(object[,] RegisterUrl, int MemberMapping)
        {
            return checked(MemberMapping + 1);
        }
        static object GetPrecision(ExcelFile ConsumedData,
          int Resource, int Combinator, int FolderSize, int OriginalItems, TEvalState LocalEndPoint, TEvaluationId NotifyChange, int IsFrozen)
        {
            return checked(IsFrozen + 1);
        }
        static object BindTo(object[,] FauxResultPath, int PauseRequested)
        {
            return checked(PauseRequested + 1);
        }

        internal override object Evaluate(TParsedTokenList PublicKeyToken, TFormulaCellContext CurrentContent, TRangeAggregator TrackingNumber, TEvalState Boolean1, TEvaluationId OtherSub)
        {
            // No argument is read here; FArgCount tells the callee how many arguments to take from
            // the token list.
            return CtorDelegate.BuildQnACard(FArgCount, PublicKeyToken, CurrentContent, Boolean1, OtherSub, true, GetPrecision, HwndHook, BindTo, GetDeepAlias);
        }

    }
}
