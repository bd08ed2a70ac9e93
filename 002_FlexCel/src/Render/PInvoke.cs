/*
 * Pairs a string with a BlackBranchVal built from two integers. MyBinding is a plain list of these
 * pairs with no added behaviour.
 */
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal class PInvoke
	{
        internal string DELETE;
        internal BlackBranchVal ContentLoaded;
        internal TUISize VarCallsites;

        internal PInvoke(string IsBsonMaxKey, int ReadSymbols, int CommandType)
        {
            DELETE = IsBsonMaxKey;
            ContentLoaded = new BlackBranchVal(ReadSymbols, CommandType);
        }
	}

	internal class MyBinding : List<PInvoke>
	{
		public MyBinding(): base()
		{
		}
	}
}
