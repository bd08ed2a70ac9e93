/*
 * Rounds a number away from zero to an integer and then, if the subclass test flags that integer,
 * moves it one more step away from zero. HttpUtility flags odd values, so its results are even;
 * PrincipalRoles flags even values, so its results are odd.
 */
using System;

namespace FlexCel.Core
{
#pragma warning disable 1591
    //Abstract operation.
	internal abstract class LeafIndex : TUnaryNumberFunction
	{
        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal LeafIndex(TParsedTokenKind CCFormat, TFunctionAndCache HashAlgorithm) : base(CCFormat, HashAlgorithm) { }



        protected abstract bool GetOSThreadId(double TypeFullName);

		protected override object MinusKey1(double MetaObject, bool Projects)
		{
			double val = 0;
			if (MetaObject>0)
				val = Math.Ceiling(MetaObject);
			else
				val = Math.Floor(MetaObject);

			// Examples: 2.5 becomes 3, which HttpUtility moves to 4 and PrincipalRoles keeps. -2
			// stays -2 for HttpUtility and becomes -3 for PrincipalRoles. 0 becomes 1 for
			// PrincipalRoles, because the val < 0 test sends it upward.
			if (GetOSThreadId(val)) 
			{
				if (val < 0) val--;
				else val++;
			}

			return val;
		}
	}

	internal sealed class HttpUtility: LeafIndex {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

		internal HttpUtility(TParsedTokenKind Department, TFunctionAndCache CurrentProcess): base(Department, CurrentProcess) {}

		protected override bool GetOSThreadId(double SpaceId)
		{
			return Convert.ToDecimal(SpaceId) % 2 != 0;
		}
	}

	internal sealed class PrincipalRoles: LeafIndex {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal PrincipalRoles(TParsedTokenKind CounterHelp, TFunctionAndCache IsNullableType): base(CounterHelp, IsNullableType) {
        }

        protected override bool GetOSThreadId(double DatabaseSchema)
        {
            return Convert.ToDecimal(DatabaseSchema) % 2 == 0;
		}
	}
}
