/*
 * Pairs a string with a Quoted built from the two ints; ClipperBase is a plain List of these with
 * nothing added.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class OptionContext
	{
		internal FlexCel.Core.TUISize AmpersandSym;
		internal string RewritePath;
		internal Quoted AdminPass;
		
		internal OptionContext(string RangeValidator, int MINUTES, int Maximum)
		{
			RewritePath = RangeValidator;
			AdminPass = new Quoted(MINUTES, Maximum);
		}
	}

	class ClipperBase : List<OptionContext> { }

}
