/*
 * Dictionary from string keys to LayersPad values, with no extra members.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class TargetEndpoint: Dictionary<string, LayersPad>
	{
	    public TargetEndpoint()
		{
		}
	}
}
