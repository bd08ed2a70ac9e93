/*
 * Holds two ushort fields, each ranging from 0 to 65535 and set to 0 in a default instance.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct GlobalData
    {
        public ushort BaseAddress;
        public ushort TestFileInput;

    }
}
