/*
 * Declares the abstract pen, brush and color lookups that a renderer subclass must supply on top
 * of SpritePackage, and forwards all nine constructor arguments to the base unchanged. The class
 * keeps no state of its own, and every member here is either abstract or passes straight through.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal abstract class OEM_ID : SpritePackage
    {
        internal abstract TUIPen Discover(TChartOptions HasEquals, ChartSeriesOptions InDocument, ChartSeriesOptions RootNamespaces, ChartSeriesOptions SpaRoom9, int WriteEncoding, bool ServiceBus, int IsAccessor);

        internal abstract TUIPen SpawnMethod(TChartFrameOptions ReplaceBanner, TUIColor RankCode, ProxyGenerator CorILFrame);

        /// <summary>
        /// Returns five results through out parameters (a pen, a brush, a number, a marker type and
        /// a size), so an implementation must assign each of them before returning.
        /// </summary>
        internal abstract void GivenCommands(LogWriterUtils Longitude, ChartSeriesOptions Schemas, ChartSeries Reporting, LeafUOct ImageId, bool Converters, TPointF ToolToolBar, double TestClient, bool EmptySubject, out TUIPen ThreadPoolSize, out TUIBrush Int32Null, out double StartDateTime, out TChartMarkerType CssRule, out TUISize ParameterCount);

        internal abstract TUIPen UpperCaseTest(ChartLineOptions DeclaredKeys, ProxyGenerator Manufacture, bool TargetKeyword);

        /// <summary>
        /// Gives back both a color and a string through out parameters.
        /// </summary>
        internal abstract void GetOuterLeft(ActionJackson ExcludePaths, int OriginalAssets, double ValueOne, out TUIColor CastType, out string NewState);

        internal abstract TUIBrush ValidIfTrue(Action2 Personal, ExcelFile ViewEngines, TUIRectangle Information, TChartFrameOptions WindowCommands, TUIColor IsReadonly, ProxyGenerator CancelCommand);

        public OEM_ID(Action2 FoundRoutes, ExcelFile WriteLineImpl, TShapeProperties NamespaceUri, InfoModule Departures, TUIRectangle Verifier, TUIRectangle ChannelType, double ServiceCtor, TClippingStyle UserValidator, bool EffectData)
            : base(FoundRoutes, WriteLineImpl, NamespaceUri, Departures, Verifier, ChannelType, ServiceCtor, UserValidator, EffectData)
        {
        }
    }
}
