/*
 * Names eight int-backed values numbered from 0 (Connector) to 7 (Children) in declaration order.
 */
namespace FlexCel.Core
{
    internal enum UrlEndpoints : int
    {
        Connector,
        Precedence,
        Loaders,
        OffCod,
        ThisBinding,
        MembersByName,
        ErrVar,
        Children
    }
}
