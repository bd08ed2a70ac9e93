/*
 * Declares OutputTarget, a struct of seven int fields that all start at 0, and two three-member
 * int-backed code enums numbered from 0.
 */
namespace FlexCel.XlsAdapter
{
    internal struct OutputTarget
    {
        internal int WorkingSet;
        internal int ButtonCancel;
        internal int DefaultGroup;
        internal int BarWaiter;
        internal int CommandUtil;
        internal int PRIME3;
        internal int EQUALS;

    }

    /// <summary>
    /// The ": int" only restates the default underlying type.
    /// </summary>
    internal enum QueryCriteria : int
    {
        IpLeft = 0x0,
        TadaFace = 0x1,
        ReferenceRef = 0x2
    }

    internal enum RotateZoomData : int
    {
        Anchors = 0x0,
        StoppingCts = 0x1,
        FireInstanceId = 0x2
    }
}
