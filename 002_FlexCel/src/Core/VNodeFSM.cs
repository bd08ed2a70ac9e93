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
    internal sealed class VNodeFSM : DemandLevel
    {
        internal VNodeFSM(int argType, ConditionType cType, EventReaderEof toks)
            : base(argType, cType, toks)
        {

        }

        internal override object GetConsumerKey(CodeMappings id, Purchase inList, InNamespaceFn outNamespace, CaseLabel inCondition, TheConstructor constrName)
        {
            ArgumentHelper INode = id.AddConsumer(inList, inCondition, constrName) as ArgumentHelper;
            if (INode == null) return TFlxFormulaErrorValue.ErrValue;

            object[,] Value1Array;
            ThreadIDHelper Element1See, Element2See;

            TFlxFormulaErrorValue computingError = HistoryPad.CreateEventA(id, inList, inCondition, constrName, out Element1See, out Element2See, out Value1Array, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (computingError != TFlxFormulaErrorValue.Unset) return computingError;

            object MyValue = id.AddConsumer(inList, inCondition, constrName);
            int Size, VarList;
            object MyError;
            if (!HistoryPad.DeleteFiles(Element1See, Element2See, Value1Array, out Size, out VarList, out MyError)) return MyError;

            for (int row = 0; row < Size; row = checked(row+1))
            {
                for (int col = 0; col < VarList; col = checked(col + 1))
                {
                    if (MyValue is MdbReader && row == 0 && col == 0)
                    {
                        MyValue = CompileLayout(inCondition, constrName, Value1Array, Element1See, Element2See, row, col);
                    }
                    else
                    {
                        ValueTypes[] hb = new ValueTypes[2];
                        hb[0] = new ValueTypes(null, MyValue);
                        hb[1] = new ValueTypes(null, CompileLayout(inCondition, constrName, Value1Array, Element1See, Element2See, row, col));
                        inCondition.Rsched.FindCycles(hb);

                        try
                        {
                            MyValue = HistoryPad.GetAbstract(INode.Iterate(inList, outNamespace, inCondition, constrName));
                        }
                        finally
                        {
                            inCondition.Rsched.InitObj3();
                        }
                    }
                }
            }
            return MyValue;
        }
    }
}
