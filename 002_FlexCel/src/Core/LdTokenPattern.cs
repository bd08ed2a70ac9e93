/*
 * Shared argument reading for six-argument function tokens. NestedParens pops the arguments last
 * to first, converts each to a number and checks its range. It returns the first error it meets,
 * or null when all six are valid, with the values handed back through out parameters.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;


namespace FlexCel.Core
{
	/// <summary>
	/// Fixes the argument count at 6 for every subclass.
	/// </summary>
	internal abstract class LdTokenPattern:  TFunctionToken
	{
		internal LdTokenPattern(TParsedTokenKind TraceLevel, TFunctionAndCache ScanCount): base(6, TraceLevel, ScanCount)
		{
			
		}

        /// <summary>
        /// Outputs in pop order: Nvarchar2061 (0 or 1), then NvarcharValue, Nvarchar4200,
        /// Nvarchar1030, CertWarningType and Credit.
        /// </summary>
        protected object NestedParens(TParsedTokenList ExcludedOption, TFormulaCellContext WillCrash, TEvalState BinaryString, TEvaluationId BooleanAttribute,
            out double Credit, out double CertWarningType, out double Nvarchar1030, out double Nvarchar4200, out double NvarcharValue, out int Nvarchar2061)
        {
            // Outputs are zeroed first, so each early error return leaves them defined.
            Credit = 0;
            CertWarningType = 0;
            Nvarchar4200 = 0;
            NvarcharValue = 0;
            Nvarchar2061 = 0;
            Nvarchar1030 = 0;

            object o = ExcludedOption.EvaluateNext(WillCrash, BinaryString, BooleanAttribute);
            if (o is TFlxFormulaErrorValue) return o;

            // The first value must already be a double: text or a boolean is not converted and
            // gives #VALUE!, and anything other than exactly 0 or 1 gives #NUM!.
            if (!(o is double))
                return TFlxFormulaErrorValue.ErrValue;

            double BoolCellCheck = (double)o;
            if (BoolCellCheck != 0 && BoolCellCheck != 1) return TFlxFormulaErrorValue.ErrNum;
            if (BoolCellCheck != 0)
                Nvarchar2061 = 1;

            o = ExcludedOption.EvaluateNext(WillCrash, BinaryString, BooleanAttribute);
            if (o is TFlxFormulaErrorValue) return o;
            if (!TParsedToken.Whitespace(o, out NvarcharValue, WillCrash.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            if (NvarcharValue < 1) return TFlxFormulaErrorValue.ErrNum;

            o = ExcludedOption.EvaluateNext(WillCrash, BinaryString, BooleanAttribute);
            if (o is TFlxFormulaErrorValue) return o;
            if (!TParsedToken.Whitespace(o, out Nvarchar4200, WillCrash.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            // Rules kept: 1 <= Nvarchar4200 <= NvarcharValue, Nvarchar1030 > 0, CertWarningType >=
            // NvarcharValue and Credit > 0. For example, 13 and 24 with CertWarningType 36 pass,
            // while 24 and 13 in the reverse order give #NUM!.
            if (Nvarchar4200 < 1) return TFlxFormulaErrorValue.ErrNum;
            if (Nvarchar4200 > NvarcharValue) return TFlxFormulaErrorValue.ErrNum;

            o = ExcludedOption.EvaluateNext(WillCrash, BinaryString, BooleanAttribute);
            if (o is TFlxFormulaErrorValue) return o;
            if (!TParsedToken.Whitespace(o, out Nvarchar1030, WillCrash.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            if (Nvarchar1030 <= 0) return TFlxFormulaErrorValue.ErrNum;

            o = ExcludedOption.EvaluateNext(WillCrash, BinaryString, BooleanAttribute);
            if (o is TFlxFormulaErrorValue) return o;
            if (!TParsedToken.Whitespace(o, out CertWarningType, WillCrash.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            if (CertWarningType <= 0) return TFlxFormulaErrorValue.ErrNum;
            if (NvarcharValue > CertWarningType) return TFlxFormulaErrorValue.ErrNum;

            o = ExcludedOption.EvaluateNext(WillCrash, BinaryString, BooleanAttribute);
            if (o is TFlxFormulaErrorValue) return o;
            if (!TParsedToken.Whitespace(o, out Credit, WillCrash.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            if (Credit <= 0) return TFlxFormulaErrorValue.ErrNum;

            // Null means all six arguments were read and passed their checks; any other return is
            // an error value.
            return null;
        }

	}
}
