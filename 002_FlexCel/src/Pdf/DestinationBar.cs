/*
 * Holds two colors, a hatch style, a dash style, a number, a PongMessage and a number array; one
 * constructor call sets them all, and they stay writable internal fields.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class DestinationBar
    {
		#region Fields
		
		internal FlexCel.Core.TUIColor NotRole;
		internal PongMessage QuoteSym;
		internal FlexCel.Core.TUIHatchStyle MarkerPen;
		internal FlexCel.Core.TUIColor Tracker;
		internal double ConsumerId;
		internal FlexCel.Core.TUIDashStyle Precedence;
		internal double[] SplitSeparator;

		#endregion

		#region Constructors
		internal DestinationBar(FlexCel.Core.TUIColor BreakBefore, PongMessage ToolbarIcon, FlexCel.Core.TUIHatchStyle PrivateRead, FlexCel.Core.TUIColor CommandTexts, double JobStoreType, FlexCel.Core.TUIDashStyle UniqueId, double[] InfoLink)
        {
            NotRole = BreakBefore;
            MarkerPen = PrivateRead;
            Tracker = CommandTexts;
            ConsumerId = JobStoreType;
            QuoteSym = ToolbarIcon;
            Precedence = UniqueId;
            // Cloning copies the doubles into a new array, so later edits to the caller's array
            // don't reach SplitSeparator; a null InfoLink throws here.
            SplitSeparator = (double[])InfoLink.Clone();
        }
		#endregion
    }
}
