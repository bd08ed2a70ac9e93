/*
 * A Js1Exception subclass whose GetNextFolding always returns false and whose Get2CDigit returns
 * true only for a boxed double equal to zero.
 */
#nullable disable
namespace FlexCel.Core;

internal class BlobProperties : Js1Exception
{
    internal BlobProperties(TypeClass Confirmed, int KeepRule) : base(Confirmed, KeepRule)
    {
    }

    internal override bool GetNextFolding(object InfoLink, ref int Duration)
    {
        return false;
    }

    internal override bool Get2CDigit(object MySyntaxErrors)
    {
        if (MySyntaxErrors is double && ((double)MySyntaxErrors == 0)) return true;
        return false;
    }
}
