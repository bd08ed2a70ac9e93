/*
 * Contract that maps a string argument to a TFChunkManager through DeletedStream.
 */
namespace FlexCel.Report
{
    internal interface TypeElement
    {
        TFChunkManager DeletedStream(string ObjectCount);
    }
}
