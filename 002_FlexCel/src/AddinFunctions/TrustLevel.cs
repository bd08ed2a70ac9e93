/*
 * Sums a power series: the i-th value (counting from 0) is multiplied by Parms raised to
 * SettingMatcher + i*HasQuery. TopBlock returns the sum, or ErrNA before any value has arrived.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	class TrustLevel: IUserDefinedFunctionAggregator
	{
		readonly double Parms;
		readonly double SettingMatcher;
		readonly double HasQuery;
		double InstanceName = 0;
		double Invisible = 0;

		public TrustLevel(double RankCodeKey, double KeyMaker, double ExtraParam)
		{
			Parms = RankCodeKey;
			SettingMatcher = KeyMaker;
			HasQuery = ExtraParam;
		}

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double IntoIdentifier, out TFlxFormulaErrorValue ReceiveCalls)
		{
			ReceiveCalls = TFlxFormulaErrorValue.ErrNA;

			// With Parms 2, SettingMatcher 1 and HasQuery 1, inputs 3 then 4 add 3*2^1 + 4*2^2 =
			// 22.
			double d = IntoIdentifier * Math.Pow(Parms, SettingMatcher + Invisible * HasQuery);
			if (double.IsNaN(d)) d = 0; //1E300 * 1E300 == +inf and +inf*0=Nan.
			InstanceName += d;
			Invisible++;
			return true;
		}

		public object TopBlock
		{
			get
			{
				if (Invisible == 0) return TFlxFormulaErrorValue.ErrNA;
				return InstanceName;
			}
		}

		#endregion
	}
}
