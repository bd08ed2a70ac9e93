using FlexCel.Core;
using System.Globalization;
#if (WPF)
using TFlxFormulaErrorValue = FlexCelWpfControl.WpfFormulaErrorValue;
using FlexCelWpfControl;
#else
using TFlxFormulaErrorValue = FlexCel.Core.TFormulaErrorValue;
#endif

namespace FlexCel.Core
{
	internal sealed class SensorInfo: TFunctionToken
	{
		internal SensorInfo(int MaxColor, TParsedTokenKind IDontWork, TFunctionAndCache TestClient) : base(MaxColor, IDontWork, TestClient)
		{
		}

		internal override object Evaluate(TParsedTokenList RealObject, TFormulaCellContext CalculatedSize, TRangeAggregator SensorReading, TEvalState IsPrivate, TEvaluationId PropertyNotSet)
		{
			bool ReplaceVariable = false;
			if (FArgCount > 2)
			{
				object o = RealObject.EvaluateNext(CalculatedSize, IsPrivate, PropertyNotSet);
				if (o is TFlxFormulaErrorValue) return o;
				if (!TParsedToken.UpdateSeats(o, out ReplaceVariable))
					return TFlxFormulaErrorValue.ErrValue;
			}
			int decimals = 2;
			if (FArgCount > 1)
			{
				object o = RealObject.EvaluateNext(CalculatedSize, IsPrivate, PropertyNotSet);
				if (o is TFlxFormulaErrorValue) return o;
				TFlxFormulaErrorValue eDecimals;
				if (!TParsedToken.SpecTestSub(o, out decimals, out eDecimals)) return eDecimals;
			}
			if (decimals > 127) return TFlxFormulaErrorValue.ErrValue;

			object oNum = RealObject.EvaluateNext(CalculatedSize, IsPrivate, PropertyNotSet);
			if (oNum is TFlxFormulaErrorValue) return oNum;
			double d;
			if (!TParsedToken.TryHandleChar(oNum, out d, CalculatedSize.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;

			int setPrecision = decimals;
			if (setPrecision < 0) setPrecision = 0;
			if (setPrecision > 15) setPrecision = 15; //only 15 digits are significant

			d = TParsedToken.StartPeek(d, decimals);

			string num = ReplaceVariable ? "F" : "N";
			string v = d.ToString(num + setPrecision.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);

			if (v == "-0") v = "0"; //Excel does this too.

			if (decimals > setPrecision) v += new string('0', checked(decimals - setPrecision)); //we do it manually, as chopping with excel is not precise (due to the way it rounds).
			return v;
		}
	}
}
