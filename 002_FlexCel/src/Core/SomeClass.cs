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
    internal abstract class SomeClass : TFunctionToken
	{
		#region Abstract Methods
        protected abstract object[,] GetLongValue(int Size, int maxRows);
        protected abstract void SingleQuotes(object[,] Value1Array, object valueToStore, int colNo, int rowNo);
		#endregion

        #region Constructors
        internal SomeClass(int argType, TParsedTokenKind cType, TFunctionAndCache toks)
			: base(argType, cType, toks)
		{
		}
		#endregion
	
		internal override object Evaluate(TParsedTokenList id, TFormulaCellContext inList, TRangeAggregator outNamespace, TEvalState inCondition, TEvaluationId constrName)
		{
			object numRange = TFlxFormulaErrorValue.ErrNA;
			if (ArgCount > 2) numRange = id.EvaluateNext(inList, inCondition, constrName);

			int Size = 0;
			object FirstVar = id.EvaluateNext(inList, inCondition, constrName);
			if (FirstVar is TFlxFormulaErrorValue) return FirstVar;
			TFlxFormulaErrorValue Error;
			if (!TParsedToken.SpecTestSub(FirstVar, out Size, out Error)) return Error;

			if (Size <= 0) return TFlxFormulaErrorValue.ErrNum;


			object[,] Value1Array;
			TCellRef Element1See;
            TCellRef Element2See;

            TFlxFormulaErrorValue computingError = TParsedToken.GetStackValue(id, inList, inCondition, constrName, out Element1See, out Element2See, out Value1Array, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (computingError != TFlxFormulaErrorValue.Unset) return computingError;

			int numParameters;
			if (Element1See != null)
			{
                if (Element1See.Defaulto != Element2See.Defaulto || Element1See.FireMethod != Element2See.FireMethod) return TFlxFormulaErrorValue.ErrRef;

				if (Element1See.GetterRole != Element2See.GetterRole && Element1See.Scrollable != Element2See.Scrollable) return TFlxFormulaErrorValue.ErrValue;
				numParameters = checked((Math.Abs(Element2See.GetterRole - Element1See.GetterRole) + 1) * (Math.Abs(Element2See.Scrollable- Element1See.Scrollable) + 1));
			}
			else if (Value1Array != null)
			{
				if (Value1Array.GetLength(0) != 1 && Value1Array.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrValue;

				numParameters = checked(Value1Array.GetLength(0) * Value1Array.GetLength(1));
			}
			else
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			if (numParameters == 0) return TFlxFormulaErrorValue.ErrCalc;
			if (numParameters < 0) return TFlxFormulaErrorValue.ErrValue;

			if (Size == numParameters && GetLongValue(numParameters, Size).GetLength(0) == (Value1Array != null ? Value1Array.GetLength(0) : Math.Abs(Element2See.GetterRole - Element1See.GetterRole) + 1))
			{
				if (Value1Array != null) return Value1Array;
				return CheckEnough(inList, inCondition, constrName, Element1See, Element2See);
			}

			object[,] MyValue = GetLongValue(numParameters, Size);

			if (Element1See != null)
			{
				int colNo = 0;
				int rowNo = 0;
				for (int row = Element1See.GetterRole; row <= Element2See.GetterRole; row = checked(row + 1))
				{
					for (int col = Element1See.Scrollable; col <= Element2See.Scrollable; col = checked(col + 1))
					{
                        object storeValue = Element1See.Defaulto.Adjust(Element1See.FireMethod, row, col, -1, inCondition, constrName);
						SingleQuotes(MyValue, storeValue, colNo, rowNo);
						HasType(Size, ref colNo, ref rowNo);
					}
				}

				if (numParameters % Size != 0)
				{
					Deploy(MyValue, colNo, rowNo, Size, numRange);
				}
			}
			else
			{
				int colNo = 0;
				int rowNo = 0;
				for (int row = 0; row < Value1Array.GetLength(0); row = checked(row + 1))
				{
					for (int col = 0; col < Value1Array.GetLength(1); col = checked(col + 1))
					{
						object storeValue = Value1Array[row, col];
						SingleQuotes(MyValue, storeValue, colNo, rowNo);
						HasType(Size, ref colNo, ref rowNo);
					}
				}

				if (numParameters % Size != 0)
				{
					Deploy(MyValue, colNo, rowNo, Size, numRange);
				}
			}
			return MyValue;
		}

        private object CheckEnough(TFormulaCellContext inList, TEvalState inCondition, TEvaluationId constrName, TCellRef startRc, TCellRef endRc)
		{
			object[,] MyValue = checked(new object[endRc.GetterRole - startRc.GetterRole + 1, endRc.Scrollable - startRc.Scrollable + 1]);
			for (int row = startRc.GetterRole; row <= endRc.GetterRole; row = checked(row + 1))
			{
				for (int col = startRc.Scrollable; col <= endRc.Scrollable; col = checked(col + 1))
				{
                    object MyVal = startRc.Defaulto.Adjust(startRc.FireMethod, row, col, -1, inCondition, constrName);
					checked {MyValue[row - startRc.GetterRole, col - startRc.Scrollable] = MyVal;}
				}
			}
			return MyValue;
		}

		private void Deploy(object[,] Value1Array, int colNo, int rowNo, int Size, object diffRows2)
		{
			if (rowNo == 0) return;
			for (int i = rowNo; i < Size; i = checked(i + 1))
			{
				SingleQuotes(Value1Array, diffRows2, colNo, i);
			}
		}

		private static void HasType(int VarList, ref int nonDurableElement, ref int pathsNo)
		{
			pathsNo = checked(pathsNo + 1);
			if (pathsNo == VarList) {pathsNo = 0; nonDurableElement = checked(nonDurableElement + 1);}
		}
    }
}
