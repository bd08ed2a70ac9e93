using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Chart title type with no members; instances carry no data.
    /// </summary>
    public class TChartTitle
    {
        /// <summary>
        /// Creates a chart title object
        /// </summary>
        public TChartTitle()
        {

        }
    }
}
