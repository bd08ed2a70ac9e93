/*
 * Base class for the items a DummyLogger holds. ConvertToBson reserves an object number through
 * RemapMany the first time it is called with a false flag and caches it. BuildCreator and
 * NumberTest open and close the item's object using that cached number. Subclasses must implement
 * ShowNodes, and they may override TransformCall, which does nothing here.
 */
namespace FlexCel.Pdf;

/// <summary>
/// A place to hold Remap values until we know if we are going to need them.
/// </summary>
internal abstract class Forwarder : OAuthChannel
{
    /// <summary>
    /// -1 until ConvertToBson has run with a false flag; BuildCreator passes this value as it
    /// stands, so the number must be reserved first.
    /// </summary>
    private int Unwrappers = -1;

    internal Forwarder()
    {
    }

    internal virtual int ConvertToBson(Widget1 RealMethodName, DifferentItem2 Center, bool ProxyUrl)
    {
        if (ProxyUrl)
        {
            return -1;
        }
        if (Unwrappers < 0)
        {
            Unwrappers = Center.RemapMany();
        }
        return Unwrappers;
    }

    protected void BuildCreator(Widget1 Bibliography, DifferentItem2 FullText)
    {
        IconCache.GoNext(FullText, Bibliography, Unwrappers);
        OAuthChannel.UpdatePosition(Bibliography);
    }

    protected static void NumberTest(Widget1 IsThreadSafe, DifferentItem2 ReturnLabel)
    {
        OAuthChannel.ShiftByte(IsThreadSafe);
        IconCache.TestFalse(IsThreadSafe);
    }

    internal virtual void TransformCall(Widget1 SetupState)
    {
    }

    internal abstract void ShowNodes(Widget1 TravelTime, DifferentItem2 GREETING, AXmlText LogUsername);
}
