/*
 * A Dictionary from string keys to SpinLock2 values that adds no members.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class MyWrapper : Dictionary<string, SpinLock2>
    {
        public MyWrapper() : base() { }
    }
}
