/*
 * Holds a minimum, an increment and a flag behind properties. The minimum setter clamps negative
 * values to zero, and the constructor assigns through the properties so the clamp also applies to
 * the initial value.
 */
#pragma warning disable 1591
namespace FlexCel.Report
{
    internal class OpenIdTextBox
    {
        private double minimum;
        private double increment;
        private bool extendedAlphaValues;

        internal OpenIdTextBox(double minimum, double increment, bool extendedAlphaValues)
        {
            this.ChannelType = minimum;
            this.ToolName = increment;
            this.ControlPoints = extendedAlphaValues;
        }

        /// <summary>
        /// Gets and sets the minimum value. Negative values are stored as 0.
        /// </summary>
        public double ChannelType
        {
            get { return this.minimum; }
            set
            {
                // Setting -2.5 stores 0, while 0 and 3.0 are stored as given.
                if (value < 0)
                {
                    this.minimum = 0;
                    return;
                }

                this.minimum = value;
            }
        }

        public double ToolName
        {
            get { return this.increment; }
            // The increment is stored without any check, so zero or negative values are kept.
            set { this.increment = value; }
        }

        public bool ControlPoints
        {
            get { return this.extendedAlphaValues; }
            set { this.extendedAlphaValues = value; }
        }
    }
}
#pragma warning restore 1591
