/*
 * Declares a three-value enumeration numbered 0 to 2, CModOpt first.
 */
using System.Diagnostics;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal enum SystemManager
	{
		CModOpt = 0,
	    EndColor = 1,
        DebuggerHidden = 2,
	}
}
