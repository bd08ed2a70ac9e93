/*
 * Maps names to fixed 64-bit unsigned codes, with AnyValue as zero.
 */
using System.Security.AccessControl;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Because the base type is ulong, converting to or from int or long needs an explicit cast.
    /// </summary>
    internal enum CancelRef: ulong
    {
        AnyValue = 0,
        TokenizeOnly = 67239945,
        TextResource = 67174410,
        /// <summary>
        /// WebRequest, TextLayer and ListView take three consecutive values.
        /// </summary>
        WebRequest = 16777217,
        TextLayer = 16777218,
        ListView = 16777219,
        DeleteLine = 67239942,
        BlockMD5 = 335544325,
        Inner = 67633160,
        Getter = 67371016,
        TheContent = 604110856,
        DefaultHeapId = 67174408,
        Floating = 201326599,
        ServiceAndApi = 637665288,
        ReceivingSpeed = 100728840,
    }
}
