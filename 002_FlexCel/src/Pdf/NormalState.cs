/*
 * Dictionary of int to int with no added members.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class NormalState : Dictionary<int, int>
	{
    }
}
