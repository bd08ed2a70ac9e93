/*
 * Four render cases numbered 0 to 3; LockSlim is the default.
 */
namespace FlexCel.Render
{
    internal enum SqlCeDialect
    {
        LockSlim = 0,
        UsingScopes = 1,
        Delegation = 2,
        YyTable = 3
    }
}
