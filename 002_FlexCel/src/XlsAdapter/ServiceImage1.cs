/*
 * Pairs an integer with a TFlxFont and has no behavior of its own.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ServiceImage1
    {
        internal int Preparing;
        internal TFlxFont  RedirectMethod;
    }
}
