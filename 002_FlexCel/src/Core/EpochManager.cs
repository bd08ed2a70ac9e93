/*
 * Holds a string, an object and an int, set together by the constructor.
 */
namespace FlexCel.Core
{
    internal class EpochManager
    {
        #region Fields
        internal string Polygons;
        internal object LineBreak;
        internal int Indexes;
        #endregion

        #region Constructors
        internal EpochManager(string NewWeekMinutes, object NewTimeInDay, int Hours)
        {
            Polygons = NewWeekMinutes;
            LineBreak = NewTimeInDay;
            Indexes = Hours;
        }
        #endregion
	}
}
