/*
 * Supplies fixed bounds: the constructor stores a rectangle scaled once, LastError returns it
 * whatever the arguments, and InactiveIf changes nothing.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class WordList: Attendee
    {
        #region Variables
        private TUIRectangle FCellXf;
        #endregion;

        #region Constructor

        public WordList(TUIRectangle tuichartbounds, double unit): base()
        {
            // Unit 1 keeps the rectangle; otherwise only width and height scale, so 100 by 50 with
            // unit 2 becomes 200 by 100.
            if (unit == 1) FCellXf=tuichartbounds;
            else
                FCellXf=new TUIRectangle(tuichartbounds.X, tuichartbounds.Y, tuichartbounds.Width * unit, tuichartbounds.Height * unit);
        }

        #endregion;

        #region IGetBounds Members

        public TUIRectangle LastError(TXlsCellRange r, TUIRectangle objrect, TClientAnchor anchor)
        {
            return FCellXf;
        }

        public void InactiveIf(int notes, int mapEntry, DebuggerTarget method, DestinationFoo destinationFoo, ref TUIRectangle tuibounds, ref TUIRectangle core)
        {
        }

        #endregion
    }
}
