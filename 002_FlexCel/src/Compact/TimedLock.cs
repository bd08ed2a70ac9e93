#if CLR2 || SILVERLIGHT
#else
#endif
using Sys=System;

#if COMPACTFRAMEWORK
namespace FlexCel.Compact
#else
namespace FlexCel.Core
#endif
{
#if FULLYMANAGED
	public
#else
	internal
#endif
	sealed class TimedLock: Evaluator
	{
		internal TimedLock(int formulaId, SortHelpers errorReporting, ArrayWrapper myAllowWrite)
			: base(formulaId, errorReporting, myAllowWrite)
		{
		}


		internal override object HashSettings(BaseClass cf, InsertMarker recordNo, CastTask argPos, StopOption toKeepComment, MyEnum2 _colors)
		{
			int curPos = cf.Collect();

			if (AllEscaped >	2)
			{
				if (!cf.GetLines4())
				{
					return TFlxFormulaErrorValue.ErrNA;
				}
			}
			int elseIndex = cf.Collect();

			if (!cf.GetLines4())
			{
				return TFlxFormulaErrorValue.ErrNA;
			}

			object result = cf.InsertItemAt(recordNo, toKeepComment, _colors);
			if (result is TFlxFormulaErrorValue) return result;
			
			if (result == null) result = false;
			object[,] arrayRes;

			if (CheckIdWindow.TestOutInline(result, out arrayRes))
			{
				object valueStore = GetLastLine3(true, elseIndex, curPos, cf, recordNo, null, toKeepComment, _colors);
				object currentScope = GetLastLine3(false, elseIndex, curPos, cf, recordNo, null, toKeepComment, _colors);

				object[,] storeValues = valueStore as object[,];
				object[,] currentValues = currentScope as object[,];
				object[,] resultValues;

				CheckIdWindow.MDCTest2(ref arrayRes, ref storeValues, ref currentValues, result, valueStore, currentScope, out resultValues);

				for (int i = 0; i < resultValues.GetLength(0); i++)
				{
					for (int j = 0; j < resultValues.GetLength(1); j++)
					{
						resultValues[i,j] = DeleteTestCase(CheckIdWindow.TestSaveClass(arrayRes, i, j));
						if (resultValues[i,j] is bool bres)
						{
							if (bres)
							{
								resultValues[i, j] = CheckIdWindow.TestSaveClass(storeValues, i, j);
							}
							else
							{
								resultValues[i, j] = CheckIdWindow.TestSaveClass(currentValues, i, j);
							}
						}
					}
				}
				return CheckIdWindow.ShouldBeEmpty(resultValues);
			}

			object resb = DeleteTestCase(result);
			if (!(resb is bool)) return resb;


			return GetLastLine3((bool) resb, elseIndex, curPos, cf, recordNo, argPos, toKeepComment, _colors);
		
		}

		internal override object SwapPoints(BaseClass cfElse, InsertMarker zIndex, StopOption cmdType, MyEnum2 sizeEnum)
		{
			int curPos = cfElse.Collect();

			if (AllEscaped >	2)
			{
				if (!cfElse.GetLines4())
				{
					return TFlxFormulaErrorValue.ErrNA;
				}
			}

			int elseIndex = cfElse.Collect();

			if (!cfElse.GetLines4())
			{
				return TFlxFormulaErrorValue.ErrNA;
			}

			object result = cfElse.InsertItemAt(zIndex, cmdType, sizeEnum);
			if (result is TFlxFormulaErrorValue) return result;

			if (result == null) result = false;
			object[,] arrayRes;

			if (CheckIdWindow.TestOutInline(result, out arrayRes))
			{
				object valueStore = GetNegotiator(true, elseIndex, curPos, cfElse, zIndex, cmdType, sizeEnum);
				object currentScope = GetNegotiator(false, elseIndex, curPos, cfElse, zIndex, cmdType, sizeEnum);

				object[,] storeValues = valueStore as object[,];
				object[,] currentValues = currentScope as object[,];
				object[,] resultValues;
				
				CheckIdWindow.MDCTest2(ref arrayRes, ref storeValues, ref currentValues, result, valueStore, currentScope, out resultValues);
				
				for (int i = 0; i < resultValues.GetLength(0); i++)
				{
					for (int j = 0; j < resultValues.GetLength(1); j++)
					{
						resultValues[i,j] = DeleteTestCase(CheckIdWindow.TestSaveClass(arrayRes, i, j));
						if (resultValues[i, j] is bool b)
						{
							if (b)
							{
								resultValues[i, j] = CheckIdWindow.TestSaveClass(storeValues, i, j);
							}
							else
							{
								resultValues[i, j] = CheckIdWindow.TestSaveClass(currentValues, i, j);
							}
						}
					}
				}
				return CheckIdWindow.ShouldBeEmpty(resultValues);
			}

			object resb = DeleteTestCase(result);
			if (!(resb is bool)) return resb;


			return GetNegotiator((bool)resb, elseIndex, curPos, cfElse, zIndex, cmdType, sizeEnum);
		
		}

		internal static object DeleteTestCase(object value)
		{
			if (value is TFlxFormulaErrorValue) return value;
			if (!CheckIdWindow.HandleEsc(value, out bool vb))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			return vb;
		}

		private object GetLastLine3(bool titleGroups, int yearsSeconds, int maskNot, BaseClass value, InsertMarker reset, CastTask antecedentPos, StopOption showAs, MyEnum2 _syntax)
		{
			int curPos = value.Collect();
			if (titleGroups)
			{
				value.TryMoveToAnyOf(yearsSeconds);
				object result =  value.GetStore(reset, antecedentPos, showAs, _syntax);
				value.TryMoveToAnyOf(curPos);
				return result;
			}

			if (AllEscaped < 3) return false;

			value.TryMoveToAnyOf(maskNot);
			object resultb = value.GetStore(reset, antecedentPos, showAs, _syntax);
			value.TryMoveToAnyOf(curPos);
			return resultb;
		}

		private object GetNegotiator(bool directDelegate, int insertPos, int mapperSyntax, BaseClass iitem, InsertMarker optSize, StopOption toTrim, MyEnum2 sourceFms)
		{
			int curPos = iitem.Collect();
			if (directDelegate)
			{
				iitem.TryMoveToAnyOf(insertPos);
				object result =  iitem.SetLabel(optSize, toTrim, sourceFms);
				iitem.TryMoveToAnyOf(curPos);
				return result;
			}

			if (AllEscaped < 3) return false;

			iitem.TryMoveToAnyOf(mapperSyntax);
			object resultb = iitem.SetLabel(optSize, toTrim, sourceFms);
			iitem.TryMoveToAnyOf(curPos);
			return resultb;
		}
	}
}
