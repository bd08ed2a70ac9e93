/*
 * Converts the string argument to lower case with string.ToLower, which follows the current
 * culture's rules.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for Kernel32.
	/// </summary>
	internal sealed class Kernel32: NullSimpleType
	{
		internal Kernel32(TParsedTokenKind CharValue, TFunctionAndCache ScanAndOrder): base(CharValue, ScanAndOrder) {}

        protected override object RightsFor(string WatermarkColor, bool MinimumLength)
        {
            return WatermarkColor.ToLower();
		}
    }
}
