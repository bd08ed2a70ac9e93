#region

// ReSharper disable RedundantUsingDirective
using FlexCel.Core;
// ReSharper restore RedundantUsingDirective

#endregion

namespace FlexCel.Core
{
    internal sealed class PropertySpec : RouterNode
    {

        internal PropertySpec(ProxyDetector responseWriter, JsonFormatter bookmarks)
            : base(2, responseWriter, bookmarks)
        {
        }

        internal override object SendPhone(SetChannel computedValues, Selector iCrackers, BecomeMaster operation, SQLiteCommand RI, SimpleObject vCellRef)
        {
            long degreesOfFreedom;
            object dfValue = computedValues.FullLine(iCrackers, RI, vCellRef);
            if (dfValue is TFlxFormulaErrorValue) return dfValue;
            TFlxFormulaErrorValue errorValue;
            // Degrees of freedom must be an integer from 1 to 10^10. Otherwise the error produced
            // by FileEscape is returned.
            if (!CountComparer.FileEscape(dfValue, 1L, 10000000000L, true, out degreesOfFreedom, out errorValue)) return errorValue;

            double x;
            object xValue = computedValues.FullLine(iCrackers, RI, vCellRef);
            if (xValue is TFlxFormulaErrorValue) return xValue;
            if (!CountComparer.GetNextElement(xValue, out x, iCrackers.Localloc)) return TFlxFormulaErrorValue.ErrValue;
            // A negative x gives #NUM!.
            if (x < 0) return TFlxFormulaErrorValue.ErrNum;

            // The routine takes halved inputs. For example, df=4 and x=6 are passed as 2 and 3.
            double result = SessionState.NotTest(degreesOfFreedom / 2.0, x / 2.0);
            // Non-finite results become #NUM!, so infinity or NaN never reaches a cell.
            if (double.IsInfinity(result) || double.IsNaN(result)) return TFlxFormulaErrorValue.ErrNum;
            return result;
        }
    }
}
