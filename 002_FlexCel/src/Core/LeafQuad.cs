#region Using directives

using System;

using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

using System.Drawing;
#if (MONOTOUCH)
using FlxFont = MonoTouch.UIKit.UIFont;
using FlxColor = MonoTouch.UIKit.UIColor;
using FlxGraphics = System.Object;
using FlexCel.Render;
#endif
#if (WPF)
using FlxGraphics = System.Windows.Media.DrawingContext;
using FlxFont = System.Windows.Media.FontFamily;
using FlxColor = System.Windows.Media.Color;
using FlexCel.Render;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;
#endif
#if (FRAMEWORK30)
using FlxColor = System.Windows.Media.Color;
using FlexCel.Render;
using FlxGraphics = System.Object;
#endif
#if(COCOA)
using FlxFont = MonoMac.AppKit.NSFont;
using FlxGraphics = System.Object;
using FlxColor = MonoMac.AppKit.NSColor;
using FlexCel.Render;
#endif
#if(SILVERLIGHT)
using FlxGraphics = System.Object;
using FlxFont = System.Windows.Media.FontFamily;
using FlxColor = System.Windows.Media.Color;
using FlexCel.Render;
#endif
#if(METROSOFT)
using FlxFont = System.Object;
using FlxGraphics = Windows.UI.Xaml.FrameworkElement;
using FlxColor = Windows.UI.Color;
using FlexCel.Render;
#endif

#endregion

namespace FlexCel.Core
{
    internal class LeafQuad : TFunctionToken
    {
        internal LeafQuad(int argType, TParsedTokenKind cType, TFunctionAndCache toks)
            : base(argType, cType, toks)
        {
        }

        #region Overrides

        internal override object Evaluate(TParsedTokenList id, TFormulaCellContext inList, TRangeAggregator outNamespace, TEvalState inCondition, TEvaluationId constrName)
        {
            TCellRef Element1See = null;
            TCellRef Element2See = null;
            object[,] Value1Array = null;

            var computingError = TParsedToken.SetFontFamily(id, inList, inCondition, constrName, out Element1See, out Element2See, out Value1Array, TFlxFormulaErrorValue.ErrValue, true);
            if (computingError != TFlxFormulaErrorValue.Unset) return computingError;

            if (Element1See != null)
            {
                if (Element1See.Defaulto != Element2See.Defaulto || Element1See.FireMethod != Element2See.FireMethod) return TFlxFormulaErrorValue.ErrRef;
                if (Element1See.Scrollable == Element2See.Scrollable)
                {
                    if (Element1See.GetterRole == Element2See.GetterRole)
                    {
                        return Element1See.Defaulto.Adjust(Element1See.FireMethod, Element1See.GetterRole, Element1See.Scrollable, -1, inCondition, constrName);
                    }
                    int startRow = checked(inList.AllowContinue + 1);
                    if (startRow < Element1See.GetterRole || startRow > Element2See.GetterRole) return TFlxFormulaErrorValue.ErrValue;
                    return Element1See.Defaulto.Adjust(Element1See.FireMethod, startRow, Element1See.Scrollable, -1, inCondition, constrName);
                }
                else if (Element1See.GetterRole == Element2See.GetterRole)
                {
                    int startCol = checked(inList.TypeForwarder + 1);
                    if (startCol < Element1See.Scrollable || startCol > Element2See.Scrollable) return TFlxFormulaErrorValue.ErrValue;
                    return Element1See.Defaulto.Adjust(Element1See.FireMethod, Element1See.GetterRole, startCol, -1, inCondition, constrName);
                }
                else return TFlxFormulaErrorValue.ErrValue;

            }
            else if (Value1Array != null && Value1Array.GetLength(0) > 0 && Value1Array.GetLength(1) > 0)
            {
                return Value1Array[0, 0];
            }
            else
            {
                return TFlxFormulaErrorValue.ErrRef;
            }
        }

        internal override object ReadResolution(TParsedTokenList EndPointIndex, TFormulaCellContext NoConflicts, TEvalState Expires, TEvaluationId TypeIsArray)
        {
            TCellRef Element1See = null;
            TCellRef Element2See = null;
            object[,] Value1Array = null;

            var computingError = TParsedToken.SetFontFamily(EndPointIndex, NoConflicts, Expires, TypeIsArray, out Element1See, out Element2See, out Value1Array, TFlxFormulaErrorValue.ErrValue, true);
            if (computingError != TFlxFormulaErrorValue.Unset) return computingError;

            if (Element1See != null)
            {
                if (Element1See.Defaulto != Element2See.Defaulto || Element1See.FireMethod != Element2See.FireMethod) return TFlxFormulaErrorValue.ErrRef;
                if (Element1See.Scrollable == Element2See.Scrollable)
                {
                    if (Element1See.GetterRole == Element2See.GetterRole)
                    {
                        Expires.MapDefined = true;
                        return Element1See;
                    }

                    int startRow = checked(NoConflicts.AllowContinue + 1);
                    if (startRow < Element1See.GetterRole || startRow > Element2See.GetterRole) return TFlxFormulaErrorValue.ErrValue;
                    return new TCellRef(Element1See.Defaulto, Element1See.FireMethod, startRow, Element1See.Scrollable);
                }
                else if (Element1See.GetterRole == Element2See.GetterRole)
                {
                    int startCol = checked(NoConflicts.TypeForwarder + 1);
                    if (startCol < Element1See.Scrollable || startCol > Element2See.Scrollable) return TFlxFormulaErrorValue.ErrValue;
                    Expires.MapDefined = true;
                    return new TCellRef(Element1See.Defaulto, Element1See.FireMethod, Element1See.GetterRole, startCol);
                }
                else return TFlxFormulaErrorValue.ErrValue;

            }
            else
            {
                return TFlxFormulaErrorValue.ErrRef;
            }
        }
        #endregion
    }
}
