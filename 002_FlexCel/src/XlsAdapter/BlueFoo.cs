/*
 * Holds a set of chart-related parts and produces a new instance from them. SimpleFieldSet derives
 * redirectable, methodGetter and blockSym from each part's own method, clones properties and
 * shares settings by assignment. A second constructor reads a trendline label's format code and
 * source-linked flag into settings. IsJobStateful builds a new label back from those same two
 * settings members, so the constructor and IsJobStateful form a round trip.
 */
namespace FlexCel.XlsAdapter
{
    internal class BlueFoo
    {
        internal Redirectable redirectable;
        internal MethodGetter methodGetter;
        internal SettingsModel settings;
        internal Core.TObjectProperties properties;
        internal Core.TShapeTextBody blockSym;
        public TKeptXmlElementList flags;

        public BlueFoo()
        {
        }

        /// <summary>
        /// redirectable, methodGetter and properties stay null in the result when they are null
        /// here, but blockSym is called without that check.
        /// </summary>
        internal BlueFoo SimpleFieldSet()
        {
            BlueFoo result = new BlueFoo();
            if (redirectable != null) {result.redirectable = redirectable.ResolveSizeOf();}
            if (methodGetter != null) {result.methodGetter = methodGetter.GetNonce();}
            result.settings = settings;
            if (properties != null) {result.properties = (Core.TObjectProperties)properties.Clone();}
            result.blockSym = blockSym.PeekMessage();
            result.flags = TKeptXmlElementList.GetRootScope(flags);
            return result;
        }

        /// <summary>
        /// Passing flags by ref lets ForProperty replace the field itself, not just change the list
        /// it points to.
        /// </summary>
        internal void TriggersPaused(TKeptXmlElement encoder)
        {
            TKeptXmlElementList.ForProperty(ref flags, encoder);
        }

        public BlueFoo(Core.TChartTrendlineLabel label)
        {
            settings.i23fcfe4c14214a209212d12e99f34f67 = label.FormatCode;
            settings.g44fb483570b345e892cb2a6d2f3a95e9 = label.SourceLinked;
        }

        public Core.TChartTrendlineLabel IsJobStateful()
        {
            return new Core.TChartTrendlineLabel { FormatCode = settings.i23fcfe4c14214a209212d12e99f34f67, SourceLinked = settings.g44fb483570b345e892cb2a6d2f3a95e9 };
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref Redirectable l512e640b867543609aab62ad4abb87b8 => ref redirectable;
        internal ref MethodGetter vd121b99d25814211b0ee0ee9c74e1dea => ref methodGetter;
        internal ref SettingsModel s205815c0dea8441dae5faf22a127bd5c => ref settings;
        internal ref Core.TObjectProperties oada512df17a24dc385961b9bd6fec351 => ref properties;
        internal ref Core.TShapeTextBody k4f246e83834343f19487077a6bdfb479 => ref blockSym;
        internal ref TKeptXmlElementList f43f9baf1dc4045029140fb76bb88f27f => ref flags;
        #endregion
    }
}
