/*
 * A plain typed list of VdirInput entries that adds no members of its own.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class EffectData : List<VdirInput>
	{
	}
}
