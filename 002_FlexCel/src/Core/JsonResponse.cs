/*
 * Function that looks for one string inside another from an optional one-based start position and
 * returns a one-based index. With scalar arguments the work goes straight to GetSentences1. When
 * any argument yields an array, ParseMain builds a result array, and each cell is computed from
 * the matching elements of the three inputs.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class JsonResponse : TFunctionToken
    {
        internal JsonResponse(int InterfaceType, TParsedTokenKind MainBundlePath, TFunctionAndCache Values3) : base(InterfaceType, MainBundlePath, Values3) { }


        internal override object Evaluate(TParsedTokenList StrokeColor, TFormulaCellContext Duration, TRangeAggregator MainRuleSet, TEvalState Modifier, TEvaluationId Indent)
        {
            Object[,] NoQuote = null;
            Object[,] Byte = null;
            Object[,] IntSxd = null;

            Int32 VirtualPaths = 0;
            // With three or more arguments, VisitChoice reads the start position, possibly as an
            // array in NoQuote; otherwise the start is 1.
            if (StartsLine > 2)
            {
                Object t = VisitChoice(StrokeColor, Duration, Modifier, Indent, ref VirtualPaths, out NoQuote);
                if (t != null) return t;
            }
            else VirtualPaths = 1;

            String FaultedMessage = String.Empty;
            Object Is = SetTimeout(StrokeColor, Duration, Modifier, Indent, ref FaultedMessage, out Byte);
            if (Is != null) return Is;

            String InnerValidator = String.Empty;
            Is = SetTimeout(StrokeColor, Duration, Modifier, Indent, ref InnerValidator, out IntSxd);
            if (Is != null) return Is;

            if (NoQuote != null || Byte != null || IntSxd != null)
            {
                Object[,] PasswordTabs;
                ParseMain(ref NoQuote, ref Byte, ref IntSxd, VirtualPaths, FaultedMessage, InnerValidator, out PasswordTabs);

                for (int i = 0; i < PasswordTabs.GetLength(0); i++)
                {
                    for (int j = 0; j < PasswordTabs.GetLength(1); j++)
                    {
                        // A cell is computed only when all three element reads succeed; otherwise
                        // it keeps what ParseMain placed there.
                        if (TParsedToken(ref PasswordTabs, ref NoQuote, i, j, out VirtualPaths))
                            if (WaitForExit(ref PasswordTabs, ref Byte, i, j, out FaultedMessage))
                                if (WaitForExit(ref PasswordTabs, ref IntSxd, i, j, out InnerValidator))
                                    PasswordTabs[i, j] = GetSentences1(InnerValidator, FaultedMessage, VirtualPaths);
                    }
                }

                return TParsedToken(PasswordTabs);
            }

            return GetSentences1(InnerValidator, FaultedMessage, VirtualPaths);
        }


        private static object GetSentences1(String InnerValidator, String FaultedMessage, Int32 VirtualPaths)
        {
            // The start must lie between 1 and FaultedMessage's length + 1. For "abc", start 4
            // passes, while start 5 or 0 gives #VALUE!.
            if (VirtualPaths - 1 < 0 || VirtualPaths - 1 > FaultedMessage.Length) return TFlxFormulaErrorValue.ErrValue;
            // An empty InnerValidator matches at the start itself, so start 2 returns 2.
            if (InnerValidator.Length == 0) return (Double)VirtualPaths;

            Int32 i = Health.BuildAndQuery(InnerValidator, FaultedMessage, VirtualPaths - 1, StringComparison.CurrentCultureIgnoreCase);
            // The search begins at start - 1 and returns a zero-based index; adding 1 makes it
            // one-based again. A negative index gives #VALUE!.
            if (i >= 0) return (Double)(i + 1);

            return TFlxFormulaErrorValue.ErrValue;
        }
    }
}
