/*
 * Holds five uint values and orders instances by Nextpage alone. Items with the same Nextpage
 * compare equal whatever their other fields, and null or any other type compares as -1.
 */
using System;

namespace FlexCel.Pdf
{
	internal class FakeResolver : IComparable
	{
		#region Variables
		internal uint PerfServer;
		internal uint Nextpage;
		internal uint BeginColumn;
		internal uint STRING;
		internal uint MonitorExit;
		#endregion

		internal FakeResolver(uint ContentMD5, uint Servers, uint Attendee, uint TextBrush, uint AppConfig)
		{
			PerfServer = ContentMD5;
			Nextpage = Servers;
			BeginColumn = Attendee;
			STRING = TextBrush;
			MonitorExit = AppConfig;
		}

		#region IComparable Members

		public int CompareTo(object OpeningBracket)
		{
			FakeResolver fe = OpeningBracket as FakeResolver;
			if (fe == null) return -1;
			return Nextpage.CompareTo(fe.Nextpage);
		}

		#endregion
	}
}
