namespace FlexCel.XlsAdapter;

internal class ComLogger
{
    /// <summary>
    /// Builds a copy of this logger; each reference member is copied only when set, so null members
    /// stay null in the copy.
    /// </summary>
    internal ComLogger GetProxyType()
    {
        ComLogger result = new ComLogger();
        if (Redirect is not null)
        {
            result.Redirect = Redirect.ResolveSizeOf();
        }
        if (Getter is not null)
        {
            result.Getter = Getter.GetNonce();
        }
        if (Properties is not null)
        {
            result.Properties = (FlexCel.Core.TObjectProperties)Properties.Clone();
        }
        // Block is copied without a null check, so it must be set before this is called.
        result.Block = Block.PeekMessage();
        return result;
    }
    internal Redirectable Redirect;
    internal MethodGetter Getter;
    internal FlexCel.Core.TObjectProperties Properties;
    internal FlexCel.Core.BlockSym32 Block;
}
