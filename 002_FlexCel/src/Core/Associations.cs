/*
 * Folds three numbers into (ln values[0] − ln values[1]) / ln(1 + values[2]); for example {2, 1,
 * 1} gives (ln 2 − 0) / ln 2 = 1.
 */
using System;
using System.Security.Cryptography;

namespace FlexCel.Core
{
	internal sealed class Associations : PersonalInfo
	{
        internal Associations(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
			: base(3, funcDef, tokenClass)
		{
		}

		protected override object BinaryFold(double[] values, bool isArray)
		{
			for (int i = 0; i < values.Length; i = checked(i + 1))
			{
				// Any value at or below zero returns #NUM! before any logarithm is taken.
				if (values[i] <= 0d)
				{
					return TFlxFormulaErrorValue.ErrNum;
				}
			}
			return (System.Math.Log(values[0]) - System.Math.Log(values[1])) / System.Math.Log(1d + values[2]);
		}
	}
}
