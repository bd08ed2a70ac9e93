using System;

#if (MONOMAC || MACCATALYST)
using nfloat=System.nfloat;
#elif (XAMARINMAC20)
using nfloat=System.Single;
#elif (WINDOWS_PHONE_81)
using array=System.Collections.Generic.List<object>;
using IList=System.Collections.Generic.List<object>;
using NameTable=System.String;
using IXmlNamespaceResolver=FlexCel.Core.Rect;
using IDataReader=System.Reflection.IDataReader;
using Monitor=FlexCel.Core.TMonitor;
#endif

namespace FlexCel.Core
{
    #region firstchance

    internal abstract class DispatchReader: OperatorType
    {
        protected DispatchReader(int pArgumentCount)
            : base(pArgumentCount)
        {
        }

        private object CreateRadioRoute(object[,] iContext, object[,] pUrlAttr, bool pPkgPath)
        {
            if (TParsedToken.VerifyHost(iContext, pUrlAttr))
            {
                for (int r = 0; r < iContext.GetLength(0); r++)
                    for (int c = 0; c < iContext.GetLength(1); c++)
                    {
                        double n1;
                        if (!TParsedToken.Whitespace(iContext[r, c], out n1, pPkgPath))
                            return TFlxFormulaErrorValue.ErrValue;
                        double n2;
                        if (!TParsedToken.Whitespace(pUrlAttr[r, c], out n2, pPkgPath))
                            return TFlxFormulaErrorValue.ErrValue;

                        iContext[r, c] = GetBoolValue(n1, n2);
                    }
                return iContext;
            }

            if ((iContext.GetLength(0) != pUrlAttr.GetLength(0))
                    && (iContext.GetLength(0) != 1) && (pUrlAttr.GetLength(0) != 1))
                return TFlxFormulaErrorValue.ErrNA;

            if (iContext.GetLength(1) != pUrlAttr.GetLength(1)
                   && (iContext.GetLength(1) != 1) && (pUrlAttr.GetLength(1) != 1))
                return TFlxFormulaErrorValue.ErrNA;

            int rows = Math.Max(iContext.GetLength(0), pUrlAttr.GetLength(0));
            int cols = Math.Max(iContext.GetLength(1), pUrlAttr.GetLength(1));
            object[,] ret = new object[rows, cols];


            for (int r = 0; r < rows; r++)
            {
                int r1 = 0; if (iContext.GetLength(0) > 1) r1 = r;
                int r2 = 0; if (pUrlAttr.GetLength(0) > 1) r2 = r;
                for (int c = 0; c < cols; c++)
                {
                    int c1 = 0; if (iContext.GetLength(1) > 1) c1 = c;
                    int c2 = 0; if (pUrlAttr.GetLength(1) > 1) c2 = c;
                    if (iContext[r1, c1] is TFlxFormulaErrorValue) return iContext[r1, c1];
                    if (pUrlAttr[r2, c2] is TFlxFormulaErrorValue) return pUrlAttr[r2, c2];
                    double n1;
                    if (!TParsedToken.Whitespace(iContext[r1, c1], out n1, pPkgPath))
                        return TFlxFormulaErrorValue.ErrValue;
                    double n2;
                    if (!TParsedToken.Whitespace(pUrlAttr[r2, c2], out n2, pPkgPath))
                        return TFlxFormulaErrorValue.ErrValue;
                    ret[r, c] = GetBoolValue(n1, n2);
                }
            }

            return ret;
        }

        protected abstract object GetBoolValue(double n1, double n2);

        internal override object Evaluate(TParsedTokenList iContextType, TFormulaCellContext iRequest, TRangeAggregator iArg, TEvalState Caller, TEvaluationId SeniorStatus)
        {
            object n1 = iContextType.EvaluateNext(iRequest, Caller, SeniorStatus);
            object n2 = FullName < 2 ? n1 : iContextType.EvaluateNext(iRequest, Caller, SeniorStatus);
            if (n2 is TFlxFormulaErrorValue) return n2;
            if (n1 is TFlxFormulaErrorValue) return n1;

            object[,] a1 = n1 as object[,];
            object[,] a2 = n2 as object[,];

            if (a1 != null)
            {
                if (a2 == null)
                {
                    double n;
                    if (!TParsedToken.Whitespace(n2, out n, iRequest.Dates1904))
                        return TFlxFormulaErrorValue.ErrValue;
                    a2 = new object[1, 1]; a2[0, 0] = n;
                }
                return CreateRadioRoute(a1, a2, iRequest.Dates1904);
            }

            if (a2 != null)
            {
                double n;
                if (!TParsedToken.Whitespace(n1, out n, iRequest.Dates1904))
                    return TFlxFormulaErrorValue.ErrValue;

                a1 = new object[1, 1]; a1[0, 0] = n;

                return CreateRadioRoute(a1, a2, iRequest.Dates1904);
            }

            double nn1;
            if (!TParsedToken.Whitespace(n1, out nn1, iRequest.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            double nn2;
            if (!TParsedToken.Whitespace(n2, out nn2, iRequest.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            return GetBoolValue(nn1, nn2);
        }
    }

    #endregion
}
