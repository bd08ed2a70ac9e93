/*
 * A dictionary from VBTokenNode to TObjectProperties that also carries an int-keyed dictionary of
 * CopyState.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class Ensure : System.Collections.Generic.Dictionary<VBTokenNode, TObjectProperties>
    {
        public Dictionary<int, CopyState> InternalIpEnv = new Dictionary<int, CopyState>();
    }
}
