/*
 * Groups FocusHelper, ErrorPipeline and AssociationRow references, and ParseNumber sets all three
 * to null.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class CommitDecision 
	{
		internal FocusHelper Friendly;
		internal ErrorPipeline NonCasDemand;
        internal AssociationRow MotionDataType;

		internal void ParseNumber()
		{
			Friendly = null;
            NonCasDemand = null;
            MotionDataType = null;
		}
    }
}
