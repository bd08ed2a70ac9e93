/*
 * Holds one rectangle, scaled at construction, and returns it for every query whatever the cell
 * range or anchor passed; the layout method leaves both referenced rectangles untouched.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Fake class to reserve cells.
    /// </summary>
    internal class MetadataType : TypeNameList
    {
        private TUIRectangle TestContainer;

        public MetadataType(TUIRectangle MaxValueCount, double VaryByType)
        {
            if (VaryByType == 1)
            {
                TestContainer = MaxValueCount;
                return;
            }

            // Only the size is scaled and the corner stays put, so a 100x40 rectangle at (10,5)
            // with factor 1.5 becomes 150x60 at (10,5).
            TestContainer = new TUIRectangle(MaxValueCount.X, MaxValueCount.Y, MaxValueCount.Width * VaryByType, MaxValueCount.Height * VaryByType);
        }

        public TUIRectangle ErrorTest(TXlsCellRange OnceProperties, TUIRectangle IsWrapper, TClientAnchor SomeCoolValue)
        {
            return TestContainer;
        }


        public void LookupBlock(int IntRange, int IsFatalEnabled, MemberSpec NoCallback, GenericClass Ruleset, ref TUIRectangle ErrorPrinter, ref TUIRectangle AllVariables)
        {
        }
    }

}
