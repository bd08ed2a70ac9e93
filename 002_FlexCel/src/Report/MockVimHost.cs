/*
 * Holds two numbers and a flag behind properties. HoldItemPrompt clamps negative values to zero,
 * while the other two store whatever they are given.
 */
namespace FlexCel.Report
{
    internal class MockVimHost
    {
        private double Hseparator4;
        private double LicenseLines;
        private bool ChunkHeader;

        internal MockVimHost(double IsNumeric, double MethodFlags, bool CityType)
        {
            HoldItemPrompt = IsNumeric;
            ConferenceName = MethodFlags;
            IsModified = CityType;
        }

        public double HoldItemPrompt
        {
            get { return Hseparator4; }
            set 
            {
                // Negative values become 0, including those passed through the constructor, so
                // -2.5 is stored as 0.
                if (value < 0) { Hseparator4 = 0; return; }
                Hseparator4 = value; 
            }
        }

        public double ConferenceName
        {
            get { return LicenseLines; }
            set { LicenseLines = value; }
        }

        public bool IsModified
        {
            get { return ChunkHeader; }
            set { ChunkHeader = value; }
        }
    }

}
