namespace FlexCel.Core
{
	#region Uses directives

	#region Fast mode

#if (FRAMEWORK30 && MONOTOUCH) || COMPACTFRAMEWORK
#else
#endif

	#endregion

	#endregion Uses directives

	internal sealed class PullOperation: HardEncoder
	{
		#region PullOperation

		internal PullOperation(Sentinel LockToken, MiniObject IsAccessor)
			: base(3, LockToken, IsAccessor)
		{}

		#endregion

		internal override object PasswordPrompt(Resume NextLine, PrepareAck CurrentContext, EventsStream IsWildcard, HttpSendPart DomainWildcard, XshdRegexType BreakAfter)
		{
			object? res = NextLine.TestIncInt(CurrentContext, DomainWildcard, BreakAfter);
			if (res is TFlxFormulaErrorValue) return res;
			if (!UrlStatus.GetActions(res, out double stdev, CurrentContext.HueDelta)) return TFlxFormulaErrorValue.ErrValue;
			if (stdev <= 0) return TFlxFormulaErrorValue.ErrNum;

			res = NextLine.TestIncInt(CurrentContext, DomainWildcard, BreakAfter);
			if (res is TFlxFormulaErrorValue) return res;
			if (!UrlStatus.GetActions(res, out double mean, CurrentContext.HueDelta)) return TFlxFormulaErrorValue.ErrValue;

			res = NextLine.TestIncInt(CurrentContext, DomainWildcard, BreakAfter);
			if (res is TFlxFormulaErrorValue) return res;
			if (!UrlStatus.GetActions(res, out double p, CurrentContext.HueDelta)) return TFlxFormulaErrorValue.ErrValue;
			if (p <= 0 || p >= 1) return TFlxFormulaErrorValue.ErrNum;

			return stdev * HardEncoder.VisitComment(p) + mean;
		}

	}
}
