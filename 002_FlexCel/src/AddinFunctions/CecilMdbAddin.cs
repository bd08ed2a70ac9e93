/*
 * Reads an optional day-count basis argument for a worksheet function, and collects numbers passed
 * through an aggregator so they can be read back as an array. The basis reader returns null on
 * success or a formula error value, and sets the basis through an out parameter.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal static class CecilMdbAddin
	{

		/// <summary>
		/// The argument at index TimeoutDefault is optional. If it is absent, i stays 0 and RootUrl
		/// becomes the basis with value 0. Otherwise the value is floored, so 2.7 gives 2. Any
		/// result below 0 or above 4 returns ErrNum.
		/// </summary>
		internal static object ToGdkRectangle(ExcelFile Subtract, object[] ClientPassword, int TimeoutDefault, out TDayCountBasis  RootUrl)
		{
			// Assigned first because an out parameter must be set on every path, including the
			// early error returns.
			RootUrl = TDayCountBasis.UsPsa30_360;

			double i = 0;
			if (ClientPassword.Length > TimeoutDefault)
			{
				TFlxFormulaErrorValue Empty;
				if (!TUserDefinedFunction.TryGetDouble(Subtract, ClientPassword[TimeoutDefault], out i, out Empty)) return Empty;
				i = Math.Floor(i);
			}

			if (i < 0 || i > 4) return TFlxFormulaErrorValue.ErrNum;
			RootUrl = (TDayCountBasis)(int)i;
			return null;
		}

	}

    internal class TcpServiceType : IUserDefinedFunctionAggregator
    {
        private List<double> ParameterName;

        public TcpServiceType()
        {
            ParameterName = new List<double>(); 
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double VerticalOffset, out TFlxFormulaErrorValue FilterString)
        {
            FilterString = TFlxFormulaErrorValue.ErrNoError;
            // Every value is accepted and kept in arrival order, and no error is ever reported.
            ParameterName.Add(VerticalOffset);
            return true;
        }

        internal double[] RShiftInteger()
        {
            return ParameterName.ToArray();
        }

        #endregion
    }
}
