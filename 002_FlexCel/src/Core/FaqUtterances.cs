/*
 * Reads up to four numeric formula arguments into out values and returns null on success or the
 * first error it meets. The optional value is read first, and only when four arguments exist, so
 * the token list yields the last argument first. When SpecialsBag is set, three of the values are
 * range checked.
 */
namespace FlexCel.Core
{
    abstract internal class FaqUtterances: TFunctionToken
    {
        protected FaqUtterances(int BeginRegex, TParsedTokenKind ErrorStream, TFunctionAndCache AuthorCountry): base(BeginRegex, ErrorStream, AuthorCountry)
        {
        }

        /// <summary>
        /// Values that are not read stay 0. With SpecialsBag set, DelegateType must be above 0 and
        /// FinalValue and DocumentHeight must not be negative; MinifyOutput is never range checked.
        /// Without the flag, none of the values are checked.
        /// </summary>
        protected object ConvertOrCast(TParsedTokenList PageBytes, TFormulaCellContext IsHealthy, TEvalState SpeechKey, TEvaluationId DotToken, bool SpecialsBag,
            out double DelegateType, out double FinalValue, out double DocumentHeight, out double MinifyOutput)
        {
            DelegateType = 0;
            FinalValue = 0;
            DocumentHeight = 0;
            MinifyOutput = 0;
            if (FArgCount >= 4)
            {
                object deg1 = PageBytes.EvaluateNext(IsHealthy, SpeechKey, DotToken);
                if (deg1 is TFlxFormulaErrorValue) return deg1;
                if (!TParsedToken.Whitespace(deg1, out DelegateType, IsHealthy.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                if (SpecialsBag && DelegateType <= 0) return TFlxFormulaErrorValue.ErrNum;
            }
        
            object x0 = PageBytes.EvaluateNext(IsHealthy, SpeechKey, DotToken);
            if (x0 is TFlxFormulaErrorValue) return x0;
            if (!TParsedToken.Whitespace(x0, out FinalValue, IsHealthy.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (SpecialsBag && FinalValue < 0) return TFlxFormulaErrorValue.ErrNum;

            object x1 = PageBytes.EvaluateNext(IsHealthy, SpeechKey, DotToken);
            if (x1 is TFlxFormulaErrorValue) return x1;
            if (!TParsedToken.Whitespace(x1, out DocumentHeight, IsHealthy.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (SpecialsBag && DocumentHeight < 0) return TFlxFormulaErrorValue.ErrNum;

            object conf0 = PageBytes.EvaluateNext(IsHealthy, SpeechKey, DotToken);
            if (conf0 is TFlxFormulaErrorValue) return conf0;
            if (!TParsedToken.Whitespace(conf0, out MinifyOutput, IsHealthy.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            return null;
        }
    }
}
