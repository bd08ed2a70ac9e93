/*
 * Abstract base for one-argument functions. It applies SetWriteRole to the argument's value, or to
 * each element when the argument is an array, and wraps the filled array with SetFullName. Errors
 * are not filtered here, so SetWriteRole must accept error values.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal abstract class DocumentType : TFunctionToken
    {
        protected abstract object SetWriteRole(object OPIdentifier);

        protected DocumentType(TParsedTokenKind IsDynamic, TFunctionAndCache InReceive)
            : base(1, IsDynamic, InReceive)
        {
        }

        internal override object Evaluate(TParsedTokenList FormsService, TFormulaCellContext HandleSize, TRangeAggregator Ellipsis, TEvalState VirtualMember, TEvaluationId Modulo)
        {
            object oRes = FormsService.EvaluateNext(HandleSize, VirtualMember, Modulo);
            object[,] oOBJ;
            object[,] oObj;

            // oObj supplies the source elements and oOBJ receives the converted ones.
            if (TParsedToken.AsInterfaces(oRes, out oOBJ, out oObj))
            {
                for (int row = 0; row < oOBJ.GetLength(0); row++)
                {
                    for (int col = 0; col < oOBJ.GetLength(1); col++)
                    {
                        oOBJ[row, col] = SetWriteRole(oObj[row, col]);
                    }
                }
                return TParsedToken.SetFullName(oOBJ);
            }

            return SetWriteRole(oRes);
        }  
    }
}
