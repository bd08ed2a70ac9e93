/*
 * Holds three settings read and written through properties; the constructor goes through the
 * setters, so the IsAssembly lower limit applies from the start.
 */
namespace FlexCel.Report
{
    internal class UrlPolicy
    {
        double fExternalSheetThreshold;
        double fLowerMeasureBound;
        bool fThisIsTheCompleteNames;

        internal UrlPolicy(double AutofitThreshold, double Autofit2ndThreshold, bool AutofitMergeNames)
        {
            IsAssembly = AutofitThreshold;
            TagSets = Autofit2ndThreshold;
            Protection = AutofitMergeNames;
        }

        public double IsAssembly
        {
            get { return fExternalSheetThreshold; }
            // Negative values are stored as 0, so -0.5 reads back as 0; TagSets has no such limit.
            set
            {
                if (value < 0)
                {
                    fExternalSheetThreshold = 0;
                }
                else
                {
                    fExternalSheetThreshold = value;
                }
            }
        }

        public double TagSets
        {
            get { return fLowerMeasureBound; }
            set { fLowerMeasureBound = value; }
        }

        public bool Protection
        {
            get { return fThisIsTheCompleteNames; }
            set { fThisIsTheCompleteNames = value; }
        }
    }
}
