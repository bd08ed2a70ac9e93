/*
 * Parses text as a date with BaseType.TryParseDate and returns the whole-day part of its serial,
 * dropping any time, so 45000.75 gives 45000. Unparseable text gives #VALUE!.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class TempDirectory: WCount
	{

		internal TempDirectory(TParsedTokenKind DifferentProp, TFunctionAndCache RequestedUrl): base(DifferentProp, RequestedUrl)
		{
			
		}

		protected override object ParseScript(string ClientSample, bool BasisSet)
		{
			if (!BaseType.TryParseDate(ClientSample, BasisSet, out DateTime Mean6)) return TFlxFormulaErrorValue.ErrValue;

			return Math.Floor(FlxDateTime.ToOADate(Mean6, BasisSet));
		}
	}
}
