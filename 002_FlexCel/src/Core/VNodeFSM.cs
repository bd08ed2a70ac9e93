#region Using directives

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
    internal sealed class VNodeFSM : TFunctionToken
    {
        internal VNodeFSM(int argType, TParsedTokenKind cType, TFunctionAndCache toks)
            : base(argType, cType, toks)
        {

        }

        internal override object Evaluate(TParsedTokenList id, TFormulaCellContext inList, TRangeAggregator outNamespace, TEvalState inCondition, TEvaluationId constrName)
        {
            ArgumentHelper INode = id.EvaluateNext(inList, inCondition, constrName) as ArgumentHelper;
            if (INode == null) return TFlxFormulaErrorValue.ErrValue;

            object[,] Value1Array;
            TCellRef Element1See, Element2See;

            TFlxFormulaErrorValue computingError = TParsedToken.GetStackValue(id, inList, inCondition, constrName, out Element1See, out Element2See, out Value1Array, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (computingError != TFlxFormulaErrorValue.Unset) return computingError;

            object MyValue = id.EvaluateNext(inList, inCondition, constrName);
            int Size, VarList;
            object MyError;
            if (!TParsedToken.IsInReplace2(Element1See, Element2See, Value1Array, out Size, out VarList, out MyError)) return MyError;

            for (int row = 0; row < Size; row = checked(row+1))
            {
                for (int col = 0; col < VarList; col = checked(col + 1))
                {
                    if (MyValue is TMissingArg && row == 0 && col == 0)
                    {
                        MyValue = IsUpperCase(inCondition, constrName, Value1Array, Element1See, Element2See, row, col);
                    }
                    else
                    {
                        GetCommand[] hb = new GetCommand[2];
                        hb[0] = new GetCommand(null, MyValue);
                        hb[1] = new GetCommand(null, IsUpperCase(inCondition, constrName, Value1Array, Element1See, Element2See, row, col));
                        inCondition.VersionField.NullSafeTrim(hb);

                        try
                        {
                            MyValue = TParsedToken.Answer(INode.ResolvePrefix(inList, outNamespace, inCondition, constrName));
                        }
                        finally
                        {
                            inCondition.VersionField.GetSessionID();
                        }
                    }
                }
            }
            return MyValue;
        }
    }
}
