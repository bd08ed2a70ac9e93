/*
 * Six members taking implicit values 0 to 5 in declaration order.
 */
using FlexCel.Pdf;

namespace FlexCel.Core
{
	internal enum SkillUserState
	{
		SplitSeparator,
		FireNow,
		DelegateInvoke,
		SnXdata,
		RxArray,
		MethodMeta,
	}
}
