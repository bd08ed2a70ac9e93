/*
 * Adds nothing to ToplevelBlock; its constructor passes the origin, data and AdhocOutliner
 * straight to the base.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BlobHeap: ToplevelBlock
	{
		#region Constructors
        internal BlobHeap(int origin, byte[] data, AdhocOutliner _s): base(origin, data, _s){}
		
		#endregion
    }
}
