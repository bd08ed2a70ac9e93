/*
 * Holds four parts of one chart element. GetProxyType builds a copy of all four, and the ref
 * members at the end let other code read and write those same fields under other names.
 */
namespace FlexCel.XlsAdapter;

internal class ComLogger
{
    internal ComLogger GetProxyType()
    {
        ComLogger result = new ComLogger();
        // Each of the first three parts is copied only when present, so a part that is null here
        // stays null in the copy.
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
        // Block is copied through PeekMessage with no null check here, unlike the three parts
        // above.
        result.Block = Block.PeekMessage();
        return result;
    }
    internal Redirectable Redirect;
    internal MethodGetter Getter;
    internal FlexCel.Core.TObjectProperties Properties;
    internal FlexCel.Core.TShapeTextBody Block;

    #region Members used under their hash names
    // Each stands for the member named in its body (the chart writer's names: layout, tx, spPr, txPr of dispUnitsLbl).
    internal ref Redirectable lb46dce785e8f49e6b9c3c221eb3ec7b4 => ref Redirect;
    internal ref MethodGetter s3a7f3ad3b3a8462abdbade2c5a605d55 => ref Getter;
    internal ref FlexCel.Core.TObjectProperties o539d4bfba3bf47e7aae122a7cd6853f5 => ref Properties;
    internal ref FlexCel.Core.TShapeTextBody m88e58170aa8d4f99913782ebc86fde0b => ref Block;
    #endregion
}
