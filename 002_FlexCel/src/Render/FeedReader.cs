using FlexCel.Core;

namespace FlexCel.Render
{
    //structure used to avoid repeating the same matrices or paths.
    internal struct FeedReader
    {
        /// <summary>
        /// Pairs an id number with a matrix, so that a repeated matrix can be looked up instead of
        /// written again.
        /// </summary>
        public int ShadowSize;
        public double[] ShowNextEvent;

        public FeedReader(int StateValue, double[] PingWindow)
        {
            ShadowSize = StateValue;
            ShowNextEvent = PingWindow;
        }
    }
}
