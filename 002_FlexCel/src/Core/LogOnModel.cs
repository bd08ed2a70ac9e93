/*
 * Parses text as a date with BaseType.TryParseDate and returns only the fractional part of its
 * serial, so 45000.75 gives 0.75. Unparseable text gives #VALUE!.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class LogOnModel: WCount
	{

		internal LogOnModel(TParsedTokenKind IsOver9000, TFunctionAndCache FlowDirection): base(IsOver9000, FlowDirection)
		{
			
		}

		protected override object ParseScript(string SafePaths, bool IsCool)
		{
			if (!BaseType.TryParseDate(SafePaths, IsCool, out DateTime PhotoPath1)) return TFlxFormulaErrorValue.ErrValue;

			double DownloadTag = FlxDateTime.ToOADate(PhotoPath1, IsCool, false);
			return DownloadTag - Math.Floor(DownloadTag);
		}
	}
}
