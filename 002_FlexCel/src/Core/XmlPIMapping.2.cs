/*
 * Returns the absolute value of its single numeric argument through Math.Abs, as a double.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class XmlPIMapping: TUnaryNumberFunction {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

		internal XmlPIMapping(TParsedTokenKind MaxResults, TFunctionAndCache CreatedOn): base(MaxResults, CreatedOn) {}

		protected override object MinusKey1(double RequestedScope, bool OnFirstWrite)
		{
            return Math.Abs(RequestedScope);
		}
	}
}
