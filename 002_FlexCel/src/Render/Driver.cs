using System;

namespace FlexCel.Render
{
    /// <summary>
    /// Stores the original position of a value so it can be moved.
    /// </summary>
    internal struct Driver: IComparable
    {
        internal int TheLogger;
        internal double Opcast;

        internal Driver(int position, double value)
        {
            TheLogger = position;
            Opcast = value;
        }

        #region IComparable Members

        /// <summary>
        /// Orders by value only, with NaN first; List.Sort may reorder equal values.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Opcast.CompareTo(((Driver)obj).Opcast);
        }

        #endregion
    }
}
