// ReSharper disable once CheckNamespace
namespace FlexCel.Report
{
    class UserData
    {
        private double ThreadRand;
        private double ChannelName;
        private bool Timers;

        /// <summary>
        /// Assigns through the properties, so a negative x is already clamped by the JsonEncode
        /// setter.
        /// </summary>
        internal UserData(double x, double y, bool small)
        {
            JsonEncode = x;
            ActualSize = y;
            BuildLogger = small;
        }

        public double JsonEncode
        {
            get
            {
                return ThreadRand;
            }
            set
            {
                // Negative values are stored as 0; for example, -2.5 becomes 0, while 3.5 is kept
                // as is.
                if (value < 0) ThreadRand = 0;
                else ThreadRand =  value;
            }
        }

        public double ActualSize
        {
            get
            {
                return ChannelName;
            }
            set
            {
                ChannelName = value;
            }
        }

        public bool BuildLogger
        {
            get
            {
                return Timers;
            }
            set
            {
                Timers = value;
            }
        }
    }
}
