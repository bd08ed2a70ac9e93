/*
 * Bundles a set of drawing attributes (two colors, a hatch style, a dash style, a line cap and
 * join, two numbers, a token and an array of doubles) into one object. The constructor fixes every
 * field except the array field, which can still be reassigned.
 */
namespace FlexCel.Pdf
{
    internal class DisplayHelper
    {
        internal readonly FlexCel.Core.TUIColor Unlocked;
        internal readonly LocatedToken ShowTasks;
        internal readonly FlexCel.Core.TUIHatchStyle OnCommitted;
        internal readonly FlexCel.Core.TUIColor Doers;
        internal readonly double FullVersion;
        internal readonly FlexCel.Core.TUIDashStyle Protected;
        internal readonly FlexCel.Core.TLineCap ByAddress;
        internal readonly FlexCel.Core.TLineJoin FunctionTypes;
        internal readonly double PluginType;
        internal double[] MediaElement;

        internal DisplayHelper(FlexCel.Core.TUIColor EmptyTemplate, LocatedToken Sender, FlexCel.Core.TUIHatchStyle IsImportant, FlexCel.Core.TUIColor Dispatched, double TopIntentScore, FlexCel.Core.TUIDashStyle EventSourcing, FlexCel.Core.TLineCap AreSame, FlexCel.Core.TLineJoin BeforeMap, double AssignToken, double[] TagName)
        {
            Unlocked = EmptyTemplate;
            OnCommitted = IsImportant;
            Doers = Dispatched;
            FullVersion = TopIntentScore;
            ShowTasks = Sender;
            Protected = EventSourcing;
            ByAddress = AreSame;
            FunctionTypes = BeforeMap;
            PluginType = AssignToken;

            // Cloning keeps the caller's later edits to TagName out of this object. A null TagName
            // throws here.
            MediaElement = (double[])TagName.Clone();
        }
    }
}
