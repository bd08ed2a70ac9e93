/*
 * Evaluates an if-then-else report expression in which a condition expression chooses between two
 * pre-parsed value expressions. GetThisValue requires a non-blank condition as the first argument
 * and compiles the second and third arguments as the true and false branches. GetTables evaluates
 * the condition to pick a branch. PercentEncode logs the condition text together with whether the
 * true branch was chosen, then evaluates that branch into the result. Dispose releases both
 * branches.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class RouteAttribute : OAuthStrings
    {
        /// <summary>
        /// Condition text, kept only for the log entry written during evaluation.
        /// </summary>
        private readonly string Cursor;
        private readonly Authority Steps;
        private readonly TOneCellValue IsSynthetic;
        private readonly TOneCellValue IdNumber;
        
        internal RouteAttribute(string IsShadowing, TOneCellValue SourceFilePath, string OAuthConsumers, Authority Classification, TOneCellValue OnFailure, TOneCellValue RotatorParent) : base(IsShadowing, TValueType.IF, -1)
        {
            Steps = Classification;
            IsSynthetic = OnFailure;
            IdNumber = RotatorParent;
            Cursor = OAuthConsumers;
        }

        internal static RouteAttribute GetThisValue(ExcelFile IsFixedSize, MouseHover TypeProperty, int LogOnType, PanoramaTile LastListType, FlexCelReport NavigateUri, TOneCellValue TypExpression, TRichString SkipReason, TRichString SymbolWriter)
        {
            TRichString[] Args = new TRichString[3];
            AtomController.GetComplete(SkipReason, SymbolWriter, Args, true);
            // A missing or whitespace-only condition raises ErrMissingArgs with the whole tag
            // text.
            if (Args[0] == null || string.IsNullOrEmpty(Args[0].ToString().Trim())) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, SkipReason.ToString());

            // Each branch parse receives its own copy of LogOnType, because DoneAsync advances the
            // position by ref.
            int BaseElements = LogOnType;
            int LocalName = LogOnType;
            return new RouteAttribute(SkipReason.ToString(), TypExpression, Args[0].ToString(), new Authority(Args[0].ToString(), IsFixedSize, LastListType, NavigateUri, TypeProperty),
                 AtomController.TestEndArray(AtomController.DoneAsync(IsFixedSize, Args[1], ref BaseElements), IsFixedSize, TypeProperty, BaseElements, LastListType, NavigateUri),
                 AtomController.TestEndArray(AtomController.DoneAsync(IsFixedSize, Args[2], ref LocalName), IsFixedSize, TypeProperty, LocalName, LastListType, NavigateUri));
        }

        protected override void Dispose(bool Widget)
        {
            try
            {
                if (Widget)
                {
                    if (IsSynthetic != null) IsSynthetic.Dispose();
                    if (IdNumber != null) IdNumber.Dispose();
                }
            }
            finally
            {
                base.Dispose(Widget);
            }
        }
        
        protected override void PercentEncode(int TypeElements, int NominalType, int IsFirstPage, int MacKey, MvxStoreSetup OpenFailed)
        {
            base.PercentEncode(TypeElements, NominalType, IsFirstPage, MacKey, OpenFailed);

            TOneCellValue ActiveFormula = GetTables(TypeElements, NominalType, IsFirstPage, MacKey, OpenFailed.MD5Hash, OpenFailed.Vshape);

            // The log call runs only when a log target is present; its flag is true when the true
            // branch was picked.
            if (OpenFailed.MD5Hash != null)
            {
                OpenFailed.MD5Hash.GetStringValue(Cursor, ActiveFormula == IsSynthetic);
            }
            
            ActiveFormula.GetFakeEvents(TypeElements, NominalType, IsFirstPage, MacKey, OpenFailed);
        }

        /// <summary>
        /// IsRunning selects IsSynthetic, the second argument's expression; otherwise IdNumber, the
        /// third argument's expression, is returned.
        /// </summary>
        internal override TOneCellValue GetTables(int NullableEnum, int ViewState, int RBraceToken, int IsUnmanaged, BirthDate LuisAction, int IsOneInteger)
        {
            if (Steps.IsRunning(NullableEnum,  ViewState,  RBraceToken,  IsUnmanaged, LuisAction,  IsOneInteger)) return IsSynthetic;
            return IdNumber;
        }
    }
}
