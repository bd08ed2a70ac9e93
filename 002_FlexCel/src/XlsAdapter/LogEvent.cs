/*
 * Reads two flag bits and a signed 16-bit value from a record's data and builds legend entry
 * options from them.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class LogEvent: SpecialPolicy
	{		
        internal LogEvent(int aLength, byte[] data, AdhocOutliner _s): base(aLength, data, _s){}

		/// <summary>
		/// Bit 0 of the value at offset 2; CurrentTokens reads bit 1.
		/// </summary>
		internal bool CacheDiscovery {get {return (((CheckIndices(2) & 0x01) == 0) ? false : true);} }
		internal bool CurrentTokens {get{return (((CheckIndices(2) & 0x02) == 0) ? false : true);} }
		internal int FavoriteCheese { get {return (short)CheckIndices(0);} }

		/// <summary>
		/// Text options are looked up only when bit 1 is set and a ProjectionTask is found in
		/// MaxRedirects; otherwise they stay null.
		/// </summary>
		internal TLegendEntryOptions TestDateLocal(ExcelFile xls, double frameNr)
		{
			TChartTextOptions chartTextFormat = null;
			ProjectionTask dt;
			if (CurrentTokens) 
				if (MaxRedirects.ForService<ProjectionTask>(out dt))					
					chartTextFormat = dt.TestGetStats(xls, frameNr);

			return new TLegendEntryOptions(CacheDiscovery, chartTextFormat);
		}
	}
}
