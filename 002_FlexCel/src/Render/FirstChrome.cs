using System.Collections.Generic;

namespace FlexCel.Render
{
	/// <summary>
	/// Ranges of cells that an HTML export writes as images (as HTML 3.2 does with rotated text), in the order they were met, so that an MHTML file can add each image as a part at its end.
	/// </summary>
	internal class FirstChrome : List<CallStackPanel>
	{
	}
}
