#region Using directives

using System;

using FlexCel.Core;

#endregion

namespace FlexCel.Core
{
	internal sealed class RuntimeDispose: DemandLevel
	{
		internal RuntimeDispose(ConditionType Namespace, EventReaderEof SlidingTimeout)
			: base(0, Namespace, SlidingTimeout)//Fixed, 0 parameters
		{
		}

		internal override object GetConsumerKey(CodeMappings TryToken, Purchase EndDateTime, InNamespaceFn Normalize, CaseLabel NamingStyle, TheConstructor ThreeSection)
		{
			// The value is the current local time including the fraction of the day, converted
			// using the workbook's date system.
			return FlxDateTime.ToOADate(DateTime.Now, EndDateTime.Poly2Idx);
		}
	}
}
