/*
 * Dictionary from string to GraphVizNode with no added members.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class TFConsts : Dictionary<string, GraphVizNode>
	{

	}
}
