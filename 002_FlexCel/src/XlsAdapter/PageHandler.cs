/*
 * Normalizes a record buffer when it is built and then exposes a flag from offset 16 and an int
 * from offset 18.
 */
namespace FlexCel.XlsAdapter
{
using FlexCel.Core;
using FlexCel.Render;



internal class PageHandler : AccountStrings
{
    /// <summary>
    /// Clears bytes 0 to 15 and byte 17, and keeps only bit 0 of byte 16. The buffer therefore
    /// needs at least 18 bytes, or the constructor throws IndexOutOfRangeException.
    /// </summary>
    internal PageHandler(int N, byte[] Data, OptionValue Options): base(N, Data, Options)
    {
        for (int i = 0; i < 16; i++)
        {
            ConsumerId[i] = 0;
        }

        ConsumerId[16] = (byte)(ConsumerId[16] & 0x1);

        for (int i = 17; i < 18; i++)
        {
            ConsumerId[i] = 0;
        }
    }

    /// <summary>
    /// Reads the bit the constructor preserved, so this value survives the reset.
    /// </summary>
    internal bool CurrentExtents
    {
        get{return (RenderZoomIn(16) & 0x1) == 1;}
    }
    internal int Sharing
    {
        get{return RenderZoomIn(18);}
    }

}

}
