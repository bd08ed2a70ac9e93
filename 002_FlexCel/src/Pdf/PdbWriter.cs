#nullable enable
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Contains the lengths of the different sections in a .pfb file.
    /// </summary>
    internal struct PdbWriter
    {
        internal uint Sha1Secret2; 
        internal uint ProgramEnd;

        internal PdbWriter(uint binary, uint size)
        {
            Sha1Secret2 = binary;
            ProgramEnd = size;
        }
    }
}
