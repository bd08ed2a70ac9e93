/*
 * Wraps a ushort as a cycling counter that is compared by value. FormatMessage steps it from 1 up
 * to LastFrameSize and then back to 1, so stepping never yields 0. The implicit conversion lets
 * plain numbers such as 1 be assigned and compared directly.
 */
namespace FlexCel.XlsAdapter
{
    internal struct XmlMockAdapter
    {
        public XmlMockAdapter(ushort JobHasFired)
        {
            Assertion = JobHasFired;
        }
        public XmlMockAdapter FormatMessage()
        {
            // From 65534 or 65535 the next value is 1; below that it adds 1, so the checked cast
            // cannot overflow.
            if (Assertion < LastFrameSize) return checked((XmlMockAdapter)(ushort)(Assertion + 1));

            return (XmlMockAdapter)1;
        }
        public ushort ShadowSize => Assertion;

        public bool AutoDetect(XmlMockAdapter SpeechKey)
        {
            return Assertion == SpeechKey.Assertion;
        }

        /// <summary>
        /// Equals, GetHashCode and both operators all go by the stored ushort, so equal values hash
        /// alike.
        /// </summary>
        public override bool Equals(object TheImage)
        {
            if (!(TheImage is XmlMockAdapter)) return false;

            return AutoDetect((XmlMockAdapter)TheImage);
        }

        public override int GetHashCode()
        {
            return Assertion.GetHashCode();
        }

        public static bool operator == (XmlMockAdapter RouteInvoker, XmlMockAdapter LuisResult)
        {
            return RouteInvoker.AutoDetect(LuisResult);
        }
        public static bool operator != (XmlMockAdapter RouteInvoker, XmlMockAdapter LuisResult)
        {
            return !RouteInvoker.AutoDetect(LuisResult);
        }


        private readonly ushort Assertion;
        public const int LastFrameSize = 65534;

        public static implicit operator XmlMockAdapter(ushort NumberOfFiles)
        {
            return new XmlMockAdapter(NumberOfFiles);
        }


    }
}
