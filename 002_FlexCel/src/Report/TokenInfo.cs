/*
 * Declares one method that takes a string and returns a ViewController.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal interface TokenInfo
	{
		ViewController WriteJsonDates(string Trigger);
	}
}
