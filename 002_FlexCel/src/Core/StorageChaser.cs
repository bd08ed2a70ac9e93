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
    internal sealed class StorageChaser : TFunctionToken
    {
        internal StorageChaser(int argType, TParsedTokenKind cType, TFunctionAndCache toks)
            : base(argType, cType, toks)
        {
        }

        internal override object Evaluate(TParsedTokenList id, TFormulaCellContext inList, TRangeAggregator outNamespace, TEvalState inCondition, TEvaluationId constrName)
        {
            ArgumentHelper PushBack = id.EvaluateNext(inList, inCondition, constrName) as ArgumentHelper;
            if (PushBack == null) return TFlxFormulaErrorValue.ErrValue;

            FieldExpr[] GenericTableReader = new FieldExpr[checked(ArgCount - 1)];

            int Widest = 0;
            int Height = 0;

            int MaxWidth = -1;
            int MaxHeight = -1;

            for (int i = GenericTableReader.Length - 1; i >= 0; i = checked(i - 1))
            {
                int Width = 0;
                int MaxSize = 0;

                TFlxFormulaErrorValue computingError = TParsedToken.GetStackValue(id, inList, inCondition, constrName, out GenericTableReader[i].ShardID, out GenericTableReader[i].HasExited, out GenericTableReader[i].Transaction, TFlxFormulaErrorValue.ErrValue, true, false, false);
                if (computingError != TFlxFormulaErrorValue.Unset) return computingError;

                if (GenericTableReader[i].ShardID != null)
                {
                    if (GenericTableReader[i].ShardID.FireMethod != GenericTableReader[i].HasExited.FireMethod) return TFlxFormulaErrorValue.ErrValue;
                    MaxSize = checked(Math.Abs(GenericTableReader[i].HasExited.GetterRole - GenericTableReader[i].ShardID.GetterRole) + 1);
                    Width = checked(Math.Abs(GenericTableReader[i].HasExited.Scrollable - GenericTableReader[i].ShardID.Scrollable) + 1);
                }
                else if (GenericTableReader[i].Transaction != null)
                {
                    MaxSize = GenericTableReader[i].Transaction.GetLength(0);
                    Width = GenericTableReader[i].Transaction.GetLength(1);
                }
                else
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }

                if (MaxSize > Height) Height = MaxSize;
                if (Width > Widest) Widest = Width;
                if (MaxHeight < 0 || MaxSize < MaxHeight) MaxHeight = MaxSize;
                if (MaxWidth < 0 || Width < MaxWidth) MaxWidth = Width;
            }

            if (Height == 0 || Widest == 0) return TFlxFormulaErrorValue.ErrValue;

            object[,] Warehouse = new object[Height, Widest];
            for (int row = 0; row < Height; row = checked(row + 1))
            {
                for (int col = 0; col < Widest; col = checked(col + 1))
                {
                    if (row >= MaxHeight || col >= MaxWidth) Warehouse[row, col] = TFlxFormulaErrorValue.ErrNA;
                    else
                    {
                        GetCommand[] hb = new GetCommand[GenericTableReader.Length];
                        for (int i = 0; i < GenericTableReader.Length; i = checked(i + 1))
                        {
                            hb[i] = new GetCommand(null, IsUpperCase(inCondition, constrName, GenericTableReader[i].Transaction, GenericTableReader[i].ShardID, GenericTableReader[i].HasExited, row, col));
                        }

                        inCondition.VersionField.NullSafeTrim(hb);
                        try
                        {
                            Warehouse[row, col] = TParsedToken.Answer(PushBack.ResolvePrefix(inList, outNamespace, inCondition, constrName));
                        }
                        finally
                        {
                            inCondition.VersionField.GetSessionID();
                        }
                    }
                }
            }
            return Warehouse;
        }
    }
}
