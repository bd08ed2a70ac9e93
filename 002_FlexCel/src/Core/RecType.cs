/*
 * Evaluates a conditional formula token by running the condition and then the branch it selects.
 * AddEdge reads two saved token positions, evaluates the condition, and then takes one of three
 * paths: it returns early on an error, works element by element when the condition is an array, or
 * hands a single boolean to PushTail. ExpectNode turns any condition value into a bool or an error
 * value. PushTail moves the token reader to the chosen branch, evaluates it, and moves the reader
 * back.
 */
using System.Drawing.Drawing2D;

namespace FlexCel.Core
{
	internal sealed class RecType: Changing
    {
        internal RecType(int argCount, WriterNode tokenId, TextAnchorNode functionData): base (argCount, tokenId, functionData) { }

        internal override object AddEdge(TFunctionSpec tokens, VNodeInfo workbookInfo, TimerType childNode, Continue calcState, PersonElement calcStack)
        {
            // c is read first and is later passed as the false-branch position; e is read second
            // and is passed as the true-branch position. The extra GetTableInfo call runs only
            // when ConnectionName exceeds 2.
            int c = tokens.FormatLocation();
            if (ConnectionName > 2)
                tokens.GetTableInfo();

            int e = tokens.FormatLocation();
            tokens.GetTableInfo();

            object t = tokens.ApplyTo(workbookInfo, calcState, calcStack);
            if (t is TFlxFormulaErrorValue) return t;

            // A null condition counts as false.
            if (t == null) t = false;

            object[,] tArr;
            if (MetaDataImport.ReaderPeek(t, out tArr))
            {

                //We push again, because we need to evaluate both sides. Off course side effect can still
                //happen, but we don't correct for that (y would we need to evaluate both sides then?)
                object trueValue = PushTail(true, e, c, tokens, workbookInfo, null, calcState, calcStack);
                // In the array path both branches run, with a null childNode. In the scalar path
                // below, only the chosen branch runs, and it receives childNode.
                object falseValue = PushTail(false, e, c, tokens, workbookInfo, null, calcState, calcStack);
                var trueArr = trueValue as object[,];
                var falseArr = falseValue as object[,];
                object[,] ret;
                MetaDataImport.GetImageSource(ref tArr, ref trueArr, ref falseArr, t, trueValue, falseValue, out ret);

                for (int i = 0; i < ret.GetLength(0); i++)
                {
                    for (int j = 0; j < ret.GetLength(1); j++)
                    {
                        // Each condition element becomes a bool or an error value. Error values
                        // stay in ret; a bool is replaced by the element at the same index of
                        // trueArr or falseArr.
                        ret[i, j] = ExpectNode(MetaDataImport.LineUp3(tArr, i, j));
                        if (ret[i, j] is bool)
                        {
                            if ((bool)ret[i, j])
                                ret[i, j] = MetaDataImport.LineUp3(trueArr, i, j);
                            else
                                ret[i, j] = MetaDataImport.LineUp3(falseArr, i, j);

                        }

                    }
                }
                return MetaDataImport.StartReceive(ret);

            }

            object bt = ExpectNode(t);
            // Anything that is not a bool at this point is an error value, and it is returned as
            // the result.
            if (!(bt is bool)) return bt;
            return PushTail((bool)bt, e, c, tokens, workbookInfo, childNode, calcState, calcStack);
        }

        /// <summary>
        /// Returns error values unchanged, converts other values to bool through MultiPoint, and
        /// yields ErrValue when that conversion fails.
        /// </summary>
        private static object ExpectNode(object value)
        {
            if (value is TFlxFormulaErrorValue) return value;
            bool isTrue;
            if (!MetaDataImport.MultiPoint(value, out isTrue))  return TFlxFormulaErrorValue.ErrValue;
            return isTrue;
        }

        private object PushTail(bool condition, int truePosition, int falsePosition, TFunctionSpec tokens, VNodeInfo workbookInfo, TimerType childNode, Continue calcState, PersonElement calcStack)
        {
            // l records the current reader position, so the reader can be put back after the
            // chosen branch has been evaluated.
            int l = tokens.FormatLocation();
            if (condition)
            {
                tokens.PostParameter(truePosition);
                object res = tokens.BlobTypeHeader(workbookInfo, childNode, calcState, calcStack);
                tokens.PostParameter(l); //ParamCount must be popped after we evaluate the function.
                return res;
            }

            // When ConnectionName is below 3, a false condition returns false without moving the
            // reader.
            if (ConnectionName < 3) return false;

            tokens.PostParameter(falsePosition);
            object res2 = tokens.BlobTypeHeader(workbookInfo, childNode, calcState, calcStack);
            tokens.PostParameter(l); //ParamCount must be popped after we evaluate the function.
            return res2;
        }

    }
}
