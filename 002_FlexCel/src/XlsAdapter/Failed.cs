/*
 * Adds nothing to IteratorStorey; its constructor forwards all three arguments unchanged.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Failed : IteratorStorey
    {
        internal Failed(int FinallyToken, byte[] OnFirstWrite, TriggerWrapper FormValues)
			: base(FinallyToken, OnFirstWrite, FormValues) { }

    }
}
