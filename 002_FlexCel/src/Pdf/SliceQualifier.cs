/*
 * List of QueueMessage items that adds only a parameterless constructor.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class SliceQualifier: List<QueueMessage> 
	{
	    public SliceQualifier()
		{
		}
	}

}
