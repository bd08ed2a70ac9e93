/*
 * Reads the common loan arguments for financial formula tokens: a rate, an optional period, three
 * numeric values and an optional payment-type flag. ReadLoanArgs takes arguments from the token
 * list starting with the last one, so the optional trailing type comes off first and the rate
 * comes last. Each result is converted to a number, and the method stops at the first error.
 * Callers get null on success or the error value to return.
 */
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
  internal abstract class ActionFilter : TFunctionToken
    {
        protected ActionFilter(int Id, TParsedTokenKind env, TFunctionAndCache options)
            : base(Id, env, options)
        {
        }

        /// <summary>
        /// Returns null when every argument it read converted, otherwise the first failure: the
        /// argument's own error, #VALUE! for a non-numeric value, or #NUM! for a bad period. With
        /// hasPer the period sits between value1 and rate, which raises both optional-argument
        /// thresholds by one.
        /// </summary>
        protected object ReadLoanArgs(TParsedTokenList mapper, TFormulaCellContext sheet, TEvalState parent, TEvaluationId stack, bool hasPer,
            out double rate, out double per, out double value1, out double value2, out double value3,
            out int paymentType)
        {
            // Outputs are zeroed first so that absent optional arguments read as 0, and early
            // error returns still leave every output assigned.
            rate = 0;
            value1 = 0;
            value2 = 0;
            value3 = 0;
            paymentType = 0;
            per = 0;

            int typeNum = hasPer ? 1 : 0;
            
            object result;

            // Five arguments (six with a period) mean the trailing payment type is present; any
            // non-zero number becomes 1.
            if (FArgCount >= 5 + typeNum)
            {
                result = mapper.EvaluateNext(sheet, parent, stack);
                if (result is TFlxFormulaErrorValue) return result;
                double typeValue;
                if (!TParsedToken.OAuthPrompt(result, out typeValue, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;
                if (typeValue != 0) paymentType = 1;
            }

            if (FArgCount >= 4 + typeNum)
            {
                result = mapper.EvaluateNext(sheet, parent, stack);
                if (result is TFlxFormulaErrorValue) return result;
                if (!TParsedToken.Whitespace(result, out value3, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;
            }

            result = mapper.EvaluateNext(sheet, parent, stack);
            if (result is TFlxFormulaErrorValue) return result;
            if (!TParsedToken.Whitespace(result, out value2, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;

            result = mapper.EvaluateNext(sheet, parent, stack);
            if (result is TFlxFormulaErrorValue) return result;
            if (!TParsedToken.Whitespace(result, out value1, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;

            if (hasPer)
            {
                result = mapper.EvaluateNext(sheet, parent, stack);
                if (result is TFlxFormulaErrorValue) return result;
                if (!TParsedToken.Whitespace(result, out per, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;
                // The period must lie in (0, value1 + 1): with value1 = 10, per = 10.5 passes and
                // per = 11 returns #NUM!.
                if (per <= 0 || per >= value1 + 1) return FlxFormulaErrorValue.ErrNum;
            }

            result = mapper.EvaluateNext(sheet, parent, stack);
            if (result is TFlxFormulaErrorValue) return result;
            if (!TParsedToken.Whitespace(result, out rate, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;

            return null;
        }
    }
}
