/*
 * Base for function tokens that take several numeric arguments, some of them optional, from the
 * token list. OutputType reads them in a fixed order: an optional flag, then an optional number
 * (each present only when FArgCount is large enough), then two required numbers, then one more
 * when FullText is set, and finally ElementTrie, which every call reads. It returns null on
 * success with the values in its out parameters, or the first error met.
 */
namespace FlexCel.Core
{
    internal abstract class TypeConvertKey: TFunctionToken
    { 
        protected TypeConvertKey(int aTypexpression, TParsedTokenKind aNodeView, TFunctionAndCache aDatabase)
            :base (aTypexpression, aNodeView, aDatabase)
        {
        }

        protected object OutputType(TParsedTokenList aReorderEvents, TFormulaCellContext aTotalBytesSent, TEvalState aEndExpression, TEvaluationId aStrokeShape, bool FullText,
            out double ElementTrie, out double LoginLinkText, out double NoAttendees, out double DarkColor, out double Localities, out int SortFly)
        {
            // Every output is zeroed first, so an absent optional argument reads as 0 and every
            // early return still leaves all out parameters assigned.
            ElementTrie = 0;
            NoAttendees = 0;
            DarkColor = 0;
            Localities = 0;
            SortFly = 0;
            LoginLinkText = 0;
            // When FullText adds a required argument, the optional thresholds shift up by one:
            // with FullText and FArgCount 6, both optional arguments are read, while with 5 only
            // the one for Localities is.
            int extraArg = FullText ? 1 : 0;

            if (FArgCount >= 5 + extraArg)
            {
                double dblType;
                object o0 = aReorderEvents.EvaluateNext(aTotalBytesSent, aEndExpression, aStrokeShape);
                if (o0 is TFlxFormulaErrorValue) return o0;
                if (!TParsedToken.TryHandleChar(o0, out dblType, aTotalBytesSent.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                // Any non-zero value sets SortFly to 1; zero leaves it 0.
                if (dblType != 0) SortFly = 1;
            }

            if (FArgCount >= 4 + extraArg)
            {
                object o1 = aReorderEvents.EvaluateNext(aTotalBytesSent, aEndExpression, aStrokeShape);
                if (o1 is TFlxFormulaErrorValue) return o1;
                if (!TParsedToken.Whitespace(o1, out Localities, aTotalBytesSent.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            }

            object o2 = aReorderEvents.EvaluateNext(aTotalBytesSent, aEndExpression, aStrokeShape);
            if (o2 is TFlxFormulaErrorValue) return o2;
            if (!TParsedToken.Whitespace(o2, out DarkColor, aTotalBytesSent.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            object o3 = aReorderEvents.EvaluateNext(aTotalBytesSent, aEndExpression, aStrokeShape);
            if (o3 is TFlxFormulaErrorValue) return o3;
            if (!TParsedToken.Whitespace(o3, out NoAttendees, aTotalBytesSent.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            if (FullText)
            {
                object o4 = aReorderEvents.EvaluateNext(aTotalBytesSent, aEndExpression, aStrokeShape);
                if (o4 is TFlxFormulaErrorValue) return o4;
                if (!TParsedToken.Whitespace(o4, out LoginLinkText, aTotalBytesSent.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                // LoginLinkText must be above 0 and below NoAttendees + 1: with NoAttendees 10, a
                // value of 10 passes, while 0 or 11 gives #NUM.
                if (LoginLinkText <= 0 || LoginLinkText >= NoAttendees + 1) return TFlxFormulaErrorValue.ErrNum;
            }

            object o5 = aReorderEvents.EvaluateNext(aTotalBytesSent, aEndExpression, aStrokeShape);
            if (o5 is TFlxFormulaErrorValue) return o5;
            if (!TParsedToken.Whitespace(o5, out ElementTrie, aTotalBytesSent.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            // Null tells the caller that every argument was read; any other return is an error
            // value to pass on.
            return null;
        }

    }
}
