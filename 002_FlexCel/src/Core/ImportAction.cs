using System;

namespace FlexCel.Core
{
	#region Uses directives

	#region Fast mode

#if (FRAMEWORK30 && MONOTOUCH) || COMPACTFRAMEWORK
#else
#endif

	#endregion

	#endregion Uses directives

	internal sealed class ImportAction: HardEncoder
	{
		#region ImportAction

		internal ImportAction(int UnknownSender, Sentinel GrandChild, MiniObject PInvokeInfo)
			: base(UnknownSender, GrandChild, PInvokeInfo)
		{}

		#endregion

		internal override object PasswordPrompt(Resume CurrentIndent, PrepareAck MobileUrl, EventsStream CopyId, HttpSendPart EqualsKeyword, XshdRegexType HourlyWage)
		{
			object? res = CurrentIndent.TestIncInt(MobileUrl, EqualsKeyword, HourlyWage);
			if (res is TFlxFormulaErrorValue) return res;
			if (!UrlStatus.GetActions(res, out double stdev, MobileUrl.HueDelta)) return TFlxFormulaErrorValue.ErrValue;
			if (stdev <= 0) return TFlxFormulaErrorValue.ErrNum;

			res = CurrentIndent.TestIncInt(MobileUrl, EqualsKeyword, HourlyWage);
			if (res is TFlxFormulaErrorValue) return res;
			if (!UrlStatus.GetActions(res, out double mean, MobileUrl.HueDelta)) return TFlxFormulaErrorValue.ErrValue;

			res = CurrentIndent.TestIncInt(MobileUrl, EqualsKeyword, HourlyWage);
			if (res is TFlxFormulaErrorValue) return res;
			if (!UrlStatus.GetActions(res, out double p, MobileUrl.HueDelta)) return TFlxFormulaErrorValue.ErrValue;
			if (p <= 0) return TFlxFormulaErrorValue.ErrNum;

			return HardEncoder.GetOverlayIcon((Math.Log(p) - mean) / stdev);
		}

	}
}
