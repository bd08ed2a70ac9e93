/*
 * Declares CorDebugClass: codes 0 to 5, plus Vendor = 1000 and MHWNDSource = 1001, which are
 * listed among them but lie far outside that range.
 */
namespace FlexCel.Report
{
    internal enum CorDebugClass
    {
        Collapsed = 0x0,
        Vendor = 1000,
        ProjectionId = 0x1,
        JsType = 0x2,
        ModelDto = 0x3,
        WindowBounds = 0x4,
        MHWNDSource = 1001,
        GroupWatermark = 0x5
    }
}
