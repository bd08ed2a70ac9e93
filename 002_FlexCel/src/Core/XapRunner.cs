/*
 * Stateless formula token with a single shared instance, DarkenOp, that hands its evaluation back
 * to the token list it belongs to.
 */
using System.Diagnostics.CodeAnalysis;


namespace FlexCel.Core
{
   [SuppressMessage("Design", "CA1034:DoNotNestTypes", Scope = "type", Target = "FlexCel.Core.XapRunner")]
   sealed class XapRunner: CompileSym
   {
      internal static readonly XapRunner DarkenOp = new XapRunner();
      /// <summary>
      /// The constructor is private, so DarkenOp is the only instance; the base constructor
      /// receives 1.
      /// </summary>
      private XapRunner() : base(1) { }


         internal override TParsedTokenKind ValueUser
         {
            get
            {
               return TParsedTokenKind.EndTimeOfDay;
            }
         }

         internal override object Evaluate(TParsedTokenList SensorReading, TFormulaCellContext DefaultToken, TRangeAggregator MessageId, TEvalState IsRetryable, TEvaluationId LetKeyword)
         {
            // The token does no work itself; the list evaluates what follows using the same
            // context, aggregator, state and id.
            return SensorReading.EvaluateNextWith(DefaultToken, MessageId, IsRetryable, LetKeyword);
         }

         internal override object ReadResolution(TParsedTokenList LayoutName, TFormulaCellContext MappedType, TEvalState ShowSpaces, TEvaluationId IsShadowing)
         {
            // ReadResolution delegates the same way, through TestMonthShift, but without an
            // aggregator.
            return LayoutName.TestMonthShift(MappedType, ShowSpaces, IsShadowing);
         }
   }
}
