#if(MONOTOUCH)
using Font = MonoTouch.UIKit.UIFont;
using PointF = MonoTouch.CoreGraphics.PointF;
using RectangleF = MonoTouch.CoreGraphics.RectangleF;
using Color = MonoTouch.UIKit.UIColor;
#else
using Font = System.Drawing.Font;
using Color = System.Drawing.Color;
#endif

namespace FlexCel.XlsAdapter
{
    static class TextboxHelper
    {
        public const string DatabaseStatus = "{BBE1A952-AA13-448e-AADC-164F8A28A991}";

        public const string LogFilePath = "{46BE6895-7355-4a93-B00E-2C351335B9C9}";

        /// <summary>
        /// Number of lines contained in the old sheet.
        /// </summary>
        public const string OldLineCount = "{A2CB5862-8E78-49c6-8D9D-AF26E26ADB89}";

        public const string TcpPortJson = "{D0CA8CA8-9F24-4464-BF8E-62219DCF47F9}";

        public const string DockBarTop = "{CCE6A557-97BC-4b89-ADB6-D9C93CAAB3DF}";

        public const string InnerPal = "{A8765BA9-456A-4dab-B4F3-ACF838C121DE}";

        public const string MutualAuth = "{3A4CF648-6AED-40f4-86FF-DC5316D8AED3}";

        public const string ReturnValues = "{7E03D99C-DC04-49d9-9315-930204A7B6E9}";

        public const string ContextMock = "{78C0D931-6437-407d-A8EE-F0AAD7539E65}";

        public const string RemoveOn = "{B025F937-C7B1-47D3-B67F-A62EFF666E3E}";

        public const string SourceSpec = "{05C60535-1F16-4FD2-B633-F4F36F0B64E0}";

        public const string VideoGreeting = "{53640926-AAD7-44D8-BBD7-CCE9431645EC}";

        public const string NameEscaped = "{84589F7E-364E-4C9E-8A38-B11213B215E9}";
    }
}
