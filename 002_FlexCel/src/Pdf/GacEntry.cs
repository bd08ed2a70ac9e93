/*
 * Base for the handlers a Sample holds, with two virtual entry points. Both return false here, so
 * a subclass answers only the one it overrides.
 */
using FlexCel.Pdf;



namespace FlexCel.Pdf

{

    internal abstract class GacEntry

    {
        public virtual bool ThrowProtocol(MatcherHelpers MenuOrder, SomeEndpoint TimedOut, int FileReader, MvxException ClientApp, ushort MyselfConst)
        {
            return false;
        }

        public const int SuspensionHost = 100;
        /// <summary>
        /// False tells GroupByInfo's loop to try the next handler.
        /// </summary>
        public virtual bool OperatorNN(MatcherHelpers InnerBehavior, SomeEndpoint NestedDocument, int SelectLambda, int[] FindNextText, int SyncingFolder, MvxException Metrics, ushort DeviceInfo)

        {
            return false;
        }

    }
}
