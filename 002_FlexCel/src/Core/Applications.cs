#region Using directives
using System.Collections.Generic;
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Drawing;

#if (MONOTOUCH)
using FlxColor = MonoTouch.UIKit.UIColor;
using FlexCel.Render;
using FlxFont = MonoTouch.UIKit.UIFont;
#endif
#if (WPF)
using FlxColor = System.Windows.Media.Color;
using FlexCel.Render;
using FlxFont = System.Windows.Media.FontFamily;
#endif
#if(FRAMEWORK30)
using FlxColor = System.Windows.Media.Color;
using FlexCel.Render;
#endif
#if(COCOA)
using FlxColor = MonoMac.AppKit.NSColor;
using FlxFont = MonoMac.AppKit.NSFont;
using FlexCel.Render;
#endif
#if (SILVERLIGHT)
using FlxFont = System.Windows.Media.FontFamily;
using FlxColor = System.Windows.Media.Color;
using FlexCel.Render;
#endif
#if (METROSOFT)
using FlxFont = System.Object;
using FlxColor = Windows.UI.Color;
using FlexCel.Render;
#endif

#endregion

namespace FlexCel.Core
{
    internal sealed class Applications : TFunctionToken
    {
        internal Applications(int argType, TParsedTokenKind cType, TFunctionAndCache toks)
            : base(argType, cType, toks)
        {

        }

        internal override object Evaluate(TParsedTokenList id, TFormulaCellContext inList, TRangeAggregator outNamespace, TEvalState inCondition, TEvaluationId constrName)
        {
            object computeFormula = TFlxFormulaErrorValue.ErrCalc;
            if (ArgCount > 2) {
                computeFormula = id.EvaluateNext(inList, inCondition, constrName);
                if (computeFormula is MdbReader) computeFormula = TFlxFormulaErrorValue.ErrCalc;
            }

            object[,] Value1Array;
            TCellRef Element1See;
            TCellRef Element2See;
            
            var computingError = TParsedToken.GetStackValue(id, inList, inCondition, constrName, out Element1See, out Element2See, out Value1Array, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (computingError != TFlxFormulaErrorValue.Unset) return computingError;

            int Size, VarList;
            object ArgError;
            if (!TParsedToken.IsInReplace2(Element1See, Element2See, Value1Array, out Size, out VarList, out ArgError)) return ArgError;
            
            object[,] ResultArray;
            TCellRef ResultStart;
            TCellRef ResultEnd;
            var resultError = TParsedToken.GetStackValue(id, inList, inCondition, constrName, out ResultStart, out ResultEnd, out ResultArray, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (resultError != TFlxFormulaErrorValue.Unset) return resultError;

            int yCount, xCount;
            object ResultArgError;
            if (!TParsedToken.IsInReplace2(ResultStart, ResultEnd, ResultArray, out yCount, out xCount, out ResultArgError)) return ResultArgError;

            if (Size != 1 && VarList != 1) return TFlxFormulaErrorValue.ErrValue;

            bool VarBool1;
            if (Size == 1)
            {
                if (yCount == 1 && VarList == 1)
                {
                    VarBool1 = true;
                }
                else if (VarList != xCount) return TFlxFormulaErrorValue.ErrValue;
                else
                {
                    VarBool1 = false;
                }
            }
            else if (xCount == 1 && Size == 1)
            {
                VarBool1 = false;
            }
            else if (Size != yCount) return TFlxFormulaErrorValue.ErrValue;
            else
            {
                VarBool1 = true;
            }

            List<int> validArgs = new List<int>(Math.Max(Size, VarList));
            for (int row = 0; row < Size; row = checked(row + 1))
            {
                for (int col = 0; col < VarList; col = checked(col + 1))
                {
                    object MyBool = IsUpperCase(inCondition, constrName, Value1Array, Element1See, Element2See, row, col);
                    if (MyBool is TFlxFormulaErrorValue) return MyBool;

                    bool Cond;
                    if (!TParsedToken.UpdateSeats(MyBool, out Cond)) return TFlxFormulaErrorValue.ErrValue;
                    if (Cond) validArgs.Add(VarBool1 ? row : col);
                }

            }
            if (validArgs.Count == 0) return computeFormula;
            object[,] valuesToSum = VarBool1 ? new object[validArgs.Count, xCount] : new object[yCount, validArgs.Count];
            for (int i = 0; i < validArgs.Count; i = checked(i + 1))
            {
                if (VarBool1)
                {
                    for (int col = 0; col < xCount; col = checked(col + 1))
                    {
                        object MyBool = IsUpperCase(inCondition, constrName, ResultArray, ResultStart, ResultEnd, validArgs[i], col);
                        valuesToSum[i, col] = MyBool;
                    }
                }
                else
                {
                    for (int row = 0; row < yCount; row = checked(row + 1))
                    {
                        object MyBool = IsUpperCase(inCondition, constrName, ResultArray, ResultStart, ResultEnd, row, validArgs[i]);
                        valuesToSum[row, i] = MyBool;
                    }
                }
            }

            return valuesToSum;
        }
    }

}
