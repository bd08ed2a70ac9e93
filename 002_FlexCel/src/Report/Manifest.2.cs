/*
 * Holds a counter and an object list; GetModuleName passes the counter to the list's
 * RegisterSender.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal struct Manifest
	{
		internal int Rpts;
		internal FlexCel.Core.TExcelObjectList Quotes;

		internal Manifest(int numReports)
		{
			Rpts = 0;
			Quotes = new FlexCel.Core.TExcelObjectList(true);
		}

		internal long[] GetModuleName()
		{
			return Quotes.RegisterSender(Rpts);
		}
	}
}
