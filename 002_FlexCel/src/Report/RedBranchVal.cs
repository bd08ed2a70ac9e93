/*
 * Evaluates an expression given in a tag, optionally several times in a row. CreateClassMap
 * accepts one or two arguments and parses both into MappingEngine objects: the expression and an
 * optional loop count. On each evaluation, the loop count is checked, the nesting depth is
 * compared with the report's recursion limit, and the expression is evaluated repeatedly, with
 * each result parsed as the next expression. The last evaluation becomes the cell's value.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
    internal class RedBranchVal: IntegralSet
    {
        #region Variables
        private readonly MappingEngine Immediatev2;
        private readonly MappingEngine CloseText;
        [Borrower]private readonly ExcelFile FallbackBinder;
        [Borrower]private readonly Subscribe GridFile;
        [Borrower]private readonly FlexCelReport AndAlso;
        /// <summary>
        /// Nesting depth, one more than the creating DoublePoint's DispatchType, so each nested
        /// evaluate tag goes one level deeper.
        /// </summary>
        private readonly int EmailPrompt;
        #endregion

        #region Constructors
        internal RedBranchVal(string SaveSearches, TOneCellValue AsBsonMinKey, MappingEngine BinWrite, MappingEngine ContentMaximumSize, ExcelFile SyntaxKind, Subscribe HttpContext0, FlexCelReport IsSegmentValue, int DoesSetStreamLength)
            : base(SaveSearches, TValueType.Evaluate, -1)
        {
            Immediatev2 = BinWrite;
            CloseText = ContentMaximumSize;
            FallbackBinder = SyntaxKind;
            GridFile = HttpContext0;
            AndAlso = IsSegmentValue;
            EmailPrompt = DoesSetStreamLength;
        }
        #endregion

        #region Static Methods
        internal static RedBranchVal CreateClassMap(string BrowsingBehaviorRvc, TRichString AmPmSymbol, TOneCellValue GemBox1, ExcelFile DidPin, Subscribe MessageOffline, FlexCelReport GridFile, DoublePoint FrogController)
        {
            var list = new System.Collections.Generic.List<TRichString>();

            SeatCreated.LogsForBottle(BrowsingBehaviorRvc, AmPmSymbol, list);
            if (list.Count < 1)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, BrowsingBehaviorRvc);
            if (list.Count > 2)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, BrowsingBehaviorRvc);

            MappingEngine loopCount = null;
            if (list.Count > 1)
                loopCount = new MappingEngine(list[1].ToString(), DidPin, MessageOffline, GridFile, FrogController);

            var evaluateExpression = new MappingEngine(list[0].ToString(), DidPin, MessageOffline, GridFile, FrogController);

            return new RedBranchVal(BrowsingBehaviorRvc, GemBox1, evaluateExpression, loopCount, DidPin, MessageOffline, GridFile, FrogController.DispatchType + 1);
        }
        #endregion

        protected override void HttpGetAsync(int Mapper, int MembershipUserCollection, int PopupDispatch, int OfflineProt10, GoogleConsumer SetReconnectDelay)
        {
            int loopCount = 1;
            if (CloseText != null)
            {
                var loopCountValue = CloseText.FromHexString(Mapper, MembershipUserCollection, PopupDispatch, OfflineProt10, SetReconnectDelay.Postfix, SetReconnectDelay.RepeatCount);

                // Any loop count that is not a number throws.
                if (!(loopCountValue is double))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "loop-count", InPlaceControl.TestPlugins(loopCountValue));


                // The cast truncates toward zero, so 2.9 becomes 2 and -0.5 becomes 0, which
                // passes the 0 to 20 range check.
                loopCount = (int)(double)loopCountValue;
                if (loopCount < 0 || loopCount > 20)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "loop-count", loopCount, 0, 20);
            }

            // Checked before anything is evaluated, so evaluate tags that produce each other stop
            // at the limit instead of recursing without end.
            if (EmailPrompt > AndAlso.ExpressionRecursionLimit) FlxMessages.ThrowException(FlxErr.ErrCircularReference, "<#evaluate>");
            // Carries the depth into the re-parsed expressions, so that evaluate tags inside them
            // see a deeper level.
            var set = new DoublePoint(EmailPrompt, null);

            var expression = Immediatev2;
            // With a loop count of 3, the expression is parsed again twice and evaluated three
            // times in all; with 0 or 1 this loop is skipped and a single evaluation is done.
            for (int i = 0; i < loopCount - 1; i++)
            {
                expression = new MappingEngine(InPlaceControl.TestPlugins(expression.FromHexString(Mapper, MembershipUserCollection, PopupDispatch, OfflineProt10, SetReconnectDelay.Postfix, SetReconnectDelay.RepeatCount)), FallbackBinder, GridFile, AndAlso, set);
            }

            SetReconnectDelay.CalendarCache = expression.FromHexString(Mapper, MembershipUserCollection, PopupDispatch, OfflineProt10, SetReconnectDelay.Postfix, SetReconnectDelay.RepeatCount);
            SetReconnectDelay.SwitchType = WriteName;
        }

        internal override TOneCellValue TestInt64RefId()
        {
            return Immediatev2.DefineParam();
        }
    }
}
