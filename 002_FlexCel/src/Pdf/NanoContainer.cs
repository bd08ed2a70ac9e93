/*
 * String-keyed SliceQualifier dictionary with a Margin list that ProcessChar resets.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal sealed class NanoContainer: Dictionary<string, SliceQualifier>
	{
        internal List<string> Margin;

        internal void ProcessChar()
		{
            Margin = new List<string>();
		}
	}
}
