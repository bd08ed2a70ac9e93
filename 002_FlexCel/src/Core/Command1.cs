/*
 * Returns the angle of the point given by two numbers through Math.Atan2, with the first number as
 * y and the second as x. When both are zero it returns #DIV/0!.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class Command1: ErrorCallback
	{
		internal Command1(OAuthProvider CurrentRuleSet, TrampolineSym ExceptionInfo):base(2, CurrentRuleSet, ExceptionInfo){}

		protected override object TestField(double[] AsLocalTime, bool IsSecondary)
		{
			if (AsLocalTime[0] == 0 && AsLocalTime[1] == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return Math.Atan2(AsLocalTime[0], AsLocalTime[1]);
		}
	}
	#endregion
}
