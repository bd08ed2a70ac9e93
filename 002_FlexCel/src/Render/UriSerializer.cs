/*
 * A plain list of TChartStyleEntry values that adds no members.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class UriSerializer:List<TChartStyleEntry>
    {
        public UriSerializer(): base()
        {
		}
	}	
}
