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
    internal abstract class SomeClass : DemandLevel
	{
		#region Abstract Methods
        protected abstract object[,] GetLongValue(int Size, int maxRows);
        protected abstract void SingleQuotes(object[,] Value1Array, object valueToStore, int colNo, int rowNo);
		#endregion

        #region Constructors
        internal SomeClass(int argType, ConditionType cType, EventReaderEof toks)
			: base(argType, cType, toks)
		{
		}
		#endregion
	
		internal override object GetConsumerKey(CodeMappings id, Purchase inList, InNamespaceFn outNamespace, CaseLabel inCondition, TheConstructor constrName)
		{
			object numRange = TFlxFormulaErrorValue.ErrNA;
			if (EmployeeId > 2) numRange = id.AddConsumer(inList, inCondition, constrName);

			int Size = 0;
			object FirstVar = id.AddConsumer(inList, inCondition, constrName);
			if (FirstVar is TFlxFormulaErrorValue) return FirstVar;
			TFlxFormulaErrorValue Error;
			if (!HistoryPad.GetJMCStatus(FirstVar, out Size, out Error)) return Error;

			if (Size <= 0) return TFlxFormulaErrorValue.ErrNum;


			object[,] Value1Array;
			ThreadIDHelper Element1See;
            ThreadIDHelper Element2See;

            TFlxFormulaErrorValue computingError = HistoryPad.CreateEventA(id, inList, inCondition, constrName, out Element1See, out Element2See, out Value1Array, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (computingError != TFlxFormulaErrorValue.Unset) return computingError;

			int numParameters;
			if (Element1See != null)
			{
                if (Element1See.Resouces != Element2See.Resouces || Element1See.WholeDocument != Element2See.WholeDocument) return TFlxFormulaErrorValue.ErrRef;

				if (Element1See.ReplayFromByte != Element2See.ReplayFromByte && Element1See.ServiceLogPath != Element2See.ServiceLogPath) return TFlxFormulaErrorValue.ErrValue;
				numParameters = checked((Math.Abs(Element2See.ReplayFromByte - Element1See.ReplayFromByte) + 1) * (Math.Abs(Element2See.ServiceLogPath- Element1See.ServiceLogPath) + 1));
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

			if (Size >= numParameters)
			{
				if (Value1Array != null) return Value1Array;
				return CheckEnough(inList, inCondition, constrName, Element1See, Element2See);
			}

			object[,] MyValue = GetLongValue(numParameters, Size);

			if (Element1See != null)
			{
				int colNo = 0;
				int rowNo = 0;
				for (int row = Element1See.ReplayFromByte; row <= Element2See.ReplayFromByte; row = checked(row + 1))
				{
					for (int col = Element1See.ServiceLogPath; col <= Element2See.ServiceLogPath; col = checked(col + 1))
					{
                        object storeValue = Element1See.Resouces.ParseUndefined(Element1See.WholeDocument, row, col, -1, inCondition, constrName);
						SingleQuotes(MyValue, storeValue, colNo, rowNo);
						HasType(Size, ref colNo, ref rowNo);
					}
				}

				if (numParameters > Size)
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

				if (numParameters > Size)
				{
					Deploy(MyValue, colNo, rowNo, Size, numRange);
				}
			}
			return MyValue;
		}

        private object CheckEnough(Purchase inList, CaseLabel inCondition, TheConstructor constrName, ThreadIDHelper startRc, ThreadIDHelper endRc)
		{
			object[,] MyValue = checked(new object[endRc.ReplayFromByte - startRc.ReplayFromByte + 1, endRc.ServiceLogPath - startRc.ServiceLogPath + 1]);
			for (int row = startRc.ReplayFromByte; row <= endRc.ReplayFromByte; row = checked(row + 1))
			{
				for (int col = startRc.ServiceLogPath; col <= endRc.ServiceLogPath; col = checked(col + 1))
				{
                    object MyVal = startRc.Resouces.ParseUndefined(startRc.WholeDocument, row, col, -1, inCondition, constrName);
					checked {MyValue[row - startRc.ReplayFromByte, col - startRc.ServiceLogPath] = MyVal;}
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
