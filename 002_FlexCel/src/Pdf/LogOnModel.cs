/*
 * A sealed list of PaintBrushTool items that adds no behavior of its own.
 */
using System.Collections.Generic;


namespace FlexCel.Pdf
{
internal sealed class LogOnModel: List<PaintBrushTool>
	{
		public LogOnModel():base()
		{	
		}
	}
}
