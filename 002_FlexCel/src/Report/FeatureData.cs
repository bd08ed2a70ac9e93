/*
 * Starts both integer fields at -1 and gives each instance its own WritePrepares with that class's
 * defaults.
 */
namespace FlexCel.Report
{
    internal class FeatureData
    {
        internal int IsMap12Bytes;
        internal int GuidNull;
        internal WritePrepares DataStore;

        internal FeatureData()
        {
            IsMap12Bytes = -1;
            GuidNull = -1;
            DataStore = new WritePrepares();
        }
    }
}
