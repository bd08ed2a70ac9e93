/*
 * Internal enumeration of three values, numbered zero to two by default.
 */
namespace FlexCel.Core
{
    enum AtomController
    {
        HiRange,

        Inherited,

        Descriptor
    }
}
