/*
 * Internal enumeration of four members, numbered 0 to 3 by default.
 */
namespace FlexCel.Render
{
    internal enum ErrorStatus
    {
Dict1, InternalIpJson, NonSmoke, ItemsRemoved
    }
}
