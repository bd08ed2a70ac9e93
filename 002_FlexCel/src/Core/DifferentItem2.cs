using System;
using System.Linq.Expressions;
using FlexCel.Core;

#if (WPF)
using PColor = System.Windows.Media.Color;
#else
	#if (WINFORMS)
	using PColor =  System.Drawing.Color;
	#else
using FSkiaColor = SkiaSharp.SKColor;
using FSkiaBitmap = SkiaSharp.SKBitmap;
using FSkiaTextAlign = SkiaSharp.SKTextAlign;
using FSkiaPath = SkiaSharp.SKPath;
	#endif
#endif


#pragma warning disable 1591

namespace FlexCel.Core
{
#region Financial Functions
    internal sealed class DifferentItem2 : TFinancialFunction 
	{
        internal DifferentItem2(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache returnType): base(minArgs, maxArgs, returnType){}

        internal override object Evaluate(
                            TParsedTokenList w, 
                            TFormulaCellContext tokenCount, 
                            TRangeAggregator parameters, 
                            TEvalState variableName,
                            TEvaluationId funcOpt) 
		{

            double guess = 0.1;
            if (FArgCount >= 6)
            {
                object oa = w.EvaluateNext(tokenCount, variableName, funcOpt);
                if (oa is TFlxFormulaErrorValue) return oa;
                if (!TParsedToken.TryHandleChar(oa, out guess, tokenCount.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            }

            int basis = 0;
            if (FArgCount >= 5)
            {
                object ob = w.EvaluateNext(tokenCount, variableName, funcOpt);
                if (ob is TFlxFormulaErrorValue) return ob;
                double D;
                if (!TParsedToken.TryHandleChar(ob, out D, tokenCount.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                if (D != 0) basis = 1;
            }

            double oldYield = 0;
            if (FArgCount >= 4)
            {
                object oo = w.EvaluateNext(tokenCount, variableName, funcOpt);
                if (oo is TFlxFormulaErrorValue) return oo;
                if (!TParsedToken.Whitespace(oo, out oldYield, tokenCount.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            }

            double oldNet = 0;
            object oNetP = w.EvaluateNext(tokenCount, variableName, funcOpt);
            if (oNetP is TFlxFormulaErrorValue) return oNetP;
            if (!TParsedToken.Whitespace(oNetP, out oldNet, tokenCount.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            double price = 0;
            object opr = w.EvaluateNext(tokenCount, variableName, funcOpt);
            if (opr is TFlxFormulaErrorValue) return opr;
            if (!TParsedToken.Whitespace(opr, out price, tokenCount.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            double redemption = 0;
            object oRed = w.EvaluateNext(tokenCount, variableName, funcOpt);
            if (oRed is TFlxFormulaErrorValue) return oRed;
            if (!TParsedToken.Whitespace(oRed, out redemption, tokenCount.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            if (redemption <= 0) return TFlxFormulaErrorValue.ErrNum;

            return WriteToBuffer(redemption, price, oldNet, oldYield, basis == 0, guess);
        }

        internal static object WriteToBuffer(double redemption, double price, double oldNet, double oldYield, bool actual, double yield)
        {
            double guess = yield;
            double fguess = GetAreaName(guess, redemption, price, oldNet, oldYield, actual);

            double guess2 = fguess > 0 ? guess/2 : guess*2;
            double fguess2 = GetAreaName(guess2, redemption, price, oldNet, oldYield, actual);

            for (int i = 0; i< 150; i++)
            {
                if (fguess2 == fguess)
                {
                    if  (guess2 > guess) guess -= 0.00001;
                    else guess += 0.00001;

                    fguess = GetAreaName(guess, redemption, price, oldNet, oldYield, actual);
                    if (fguess2 == fguess) return TFlxFormulaErrorValue.ErrDiv0;
                }
                //Secant method.
                guess = guess2 - (guess2 - guess)*fguess2/(fguess2 - fguess);

                fguess = GetAreaName(guess, redemption, price, oldNet, oldYield, actual);
                if (Math.Abs(fguess) < 1e-7) return guess;
                
                double temp = fguess; fguess = fguess2; fguess2 = temp;
                temp = guess; guess = guess2; guess2 = temp;
            }

            return TFlxFormulaErrorValue.ErrNum;
        }

        private static double GetAreaName(double yield, double redemption, double price, double oldNet, double oldYield, bool actual)
        {
            if (yield == 0) 
                return oldNet + price * redemption + oldYield;

            double tempRes = Math.Pow(yield + 1, redemption);
            double p = actual ? 1.0 : 1 + yield;

            return oldNet * tempRes + price * p * (tempRes - 1) / yield + oldYield;
        }

	}
#endregion
}
