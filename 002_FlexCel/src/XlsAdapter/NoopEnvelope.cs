/*
 * Defines an HttpSend subtype whose only member passes its integer, byte array and context
 * straight to the base constructor.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class NoopEnvelope : HttpSend
    {
        #region Constructors
        internal NoopEnvelope(int AsString, byte[] PostComments, GenericContext Shortened) : base(AsString, PostComments, Shortened) {}


        #endregion

    }

}
