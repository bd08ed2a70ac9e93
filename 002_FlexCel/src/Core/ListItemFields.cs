/*
 * Transposes a range or array. Two cell references on the same Defaulto and FireMethod are read
 * cell by cell into an array with its axes swapped, and an array value is copied transposed;
 * anything else gives #REF!.
 */
using System;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class ListItemFields: TFunctionToken
	{
		private const TFlxFormulaErrorValue ErrUnknownState = (TFlxFormulaErrorValue)255;

		internal ListItemFields(TParsedTokenKind HasStarted,  TFunctionAndCache ProcessStartInfo):base(1, HasStarted, ProcessStartInfo){}


		#region Methods
		internal override object Evaluate(TParsedTokenList Replace, TFormulaCellContext BeforeLoad, TRangeAggregator IfJavaOs, TEvalState XmlProperty, TEvaluationId LockObj)
		{
			TCellRef range1 = null;
			TCellRef range2 = null;
			object[,] Inner992 = null;
			TFlxFormulaErrorValue ErrVal = TParsedToken.SetFontFamily(Replace, BeforeLoad, XmlProperty, LockObj, out range1, out range2, out Inner992, TFlxFormulaErrorValue.ErrValue, true);
			if (ErrVal != ErrUnknownState) return ErrVal;

			if (range1 != null && range2 != null)
			{
				if (range1.Defaulto != range2.Defaulto || range1.FireMethod != range2.FireMethod)
					return TFlxFormulaErrorValue.ErrRef;

				// When CurrentSearch is false, the range is not expanded and #VALUE! is returned.
				if (!BeforeLoad.CurrentSearch) return TFlxFormulaErrorValue.ErrValue;
				// The first dimension spans Scrollable and the second spans GetterRole, the
				// reverse of the source. A source spanning 2 GetterRole values and 3 Scrollable
				// values therefore becomes a 3 by 2 array.
				object[,] Bool10 = (new object[range2.Scrollable - range1.Scrollable + 1, range2.GetterRole - range1.GetterRole + 1]);
				for (int Attempts = range1.GetterRole; Attempts <= range2.GetterRole; Attempts ++)
					for (int test = range1.Scrollable; test <= range2.Scrollable; test ++)
					{
						Bool10[test - range1.Scrollable, Attempts - range1.GetterRole] = 
							range1.Defaulto.Adjust(range1.FireMethod, Attempts, test, -1, XmlProperty, LockObj);
						// StateDef is checked after every cell read, and once it is set the whole
						// result becomes #N/A.
						if (XmlProperty.StateDef) return TFlxFormulaErrorValue.ErrNA;
					}
				
				return TParsedToken.SetFullName(Bool10);
			}
			else if (Inner992 != null)
			{
				object[,] Bool10 = new object[Inner992.GetLength(1), Inner992.GetLength(0)];
				for (int Destination = 0; Destination < Inner992.GetLength(0); Destination++)
					for (int ClientName = 0; ClientName < Inner992.GetLength(1); ClientName++)
						Bool10[ClientName, Destination] = Inner992[Destination, ClientName];

				return TParsedToken.SetFullName(Bool10);
			}			
			else
				return TFlxFormulaErrorValue.ErrRef;
		}
		#endregion
	}
	#endregion
}
