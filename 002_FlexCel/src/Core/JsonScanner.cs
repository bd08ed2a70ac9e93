/*
 * Formats a number as text in the current culture. Arguments are read in this order: an optional
 * flag when there are more than two arguments, an optional digit count (default 2, at most 127)
 * when there are more than one, then the value. The flag selects the .NET "F" format, which has no
 * group separators, over "N", which has them.
 */
using System.Globalization;

namespace FlexCel.Core
{
	internal sealed class JsonScanner: TFunctionToken
	{

		internal JsonScanner(int IsNullableType, TParsedTokenKind ManagedType, TFunctionAndCache InstanceType): base(IsNullableType, ManagedType, InstanceType)
		{
			
		}

		internal override object Evaluate(TParsedTokenList FixedToken, TFormulaCellContext SomeCoolValues, TRangeAggregator IsInternal, TEvalState ShowTitleBar, TEvaluationId IsHealthy)
		{
			bool Cleaned = false;
			if (FArgCount > 2)
			{
				object Type84 = FixedToken.EvaluateNext(SomeCoolValues, ShowTitleBar, IsHealthy);
				if (Type84 is TFlxFormulaErrorValue) return Type84;
				if (!TParsedToken.UpdateSeats(Type84, out Cleaned)) return TFlxFormulaErrorValue.ErrValue;
			}

			int RealTime = 2;
			if (FArgCount > 1)
			{
				object SetMatrix1_9 = FixedToken.EvaluateNext(SomeCoolValues, ShowTitleBar, IsHealthy);
				if (SetMatrix1_9 is TFlxFormulaErrorValue) return SetMatrix1_9;
				if (!TParsedToken.SpecTestSub(SetMatrix1_9, out RealTime, out TFlxFormulaErrorValue Active_Directory3_9_2)) return Active_Directory3_9_2;
			}

			if (RealTime > 127) return TFlxFormulaErrorValue.ErrValue;

			double ActiveDirectory4_2 = 0;
			object Native3_4 = FixedToken.EvaluateNext(SomeCoolValues, ShowTitleBar, IsHealthy);
			if (Native3_4 is TFlxFormulaErrorValue) return Native3_4;
			if (!TParsedToken.TryHandleChar(Native3_4, out ActiveDirectory4_2, SomeCoolValues.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			// The count is clamped to 0..15 for the format string. WithDialect still gets the raw
			// count, and counts above 15 are padded with zeros afterwards.
			int InterfaceType9_2 = RealTime;
			if (InterfaceType9_2 < 0) InterfaceType9_2 = 0;
			if (InterfaceType9_2 > 15) InterfaceType9_2 = 15;

			ActiveDirectory4_2 = TParsedToken.WithDialect(ActiveDirectory4_2, RealTime);

			string Nfsn9 = Cleaned ? "F" : "N";
			string LocalName = ActiveDirectory4_2.ToString(Nfsn9 + InterfaceType9_2.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
			// Text that is exactly "-0", which a small negative value can produce with no
			// decimals, is replaced by "0".
			if (LocalName == "-0") LocalName = "0";

			// For example, a count of 20 formats with 15 decimals and appends five zeros.
			if (RealTime > InterfaceType9_2)
				LocalName += new string('0', RealTime - InterfaceType9_2);

			return LocalName;
		}
	}
}
