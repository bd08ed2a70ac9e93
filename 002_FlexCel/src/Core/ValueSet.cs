#if (MONOTOUCH ||ANDROID)
using FlexCel.Mobile;
#elif (COCOA)
using FlexCel.Cocoa;
#else
using FlexCel.Core;
#endif

namespace FlexCel.Core
{
	internal class ValueSet : PortableServer
	{
		internal ValueSet(int FilterSettings, StringSeq Interfaces,  AReference Exterior) : base(FilterSettings, Interfaces, Exterior)
		{
		}

		protected override void Whitespace2(double PrepareRecord, bool DaysOfWeek, ref JsonArray NancyEngine)
		{
			if (DaysOfWeek)
			{
				NancyEngine.BinFolder += (double) PrepareRecord;
				NancyEngine.LogsEnv ++;
			}
		}

		protected override void CodeFor(long RBraceToken, long Claims, ref JsonArray MainMenu, FilteringRule DelegateToken)
		{}

		protected override object Querystring(JsonArray EnumBraceStyle)
		{
			if (EnumBraceStyle.LogsEnv <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			return EnumBraceStyle.BinFolder / EnumBraceStyle.LogsEnv;
		}
	}
}
