/*
 * Contract with one method that turns a mode string into a ViewModel2.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal interface MonoSymbolFile
	{
		ViewModel2 CalculateMode(String TheMode);
    }
}
