/*
 * A named dictionary from uint keys to int values, adding nothing but a parameterless constructor.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class PausedReason : Dictionary<uint, int>
    {
        public PausedReason()
        {
        }
    }
}
