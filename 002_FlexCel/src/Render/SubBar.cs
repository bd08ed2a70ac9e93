/*
 * Holds a group of double values plus a rectangle and two other reference fields; five doubles
 * come from the constructor and the rest are set afterwards.
 */
namespace FlexCel.Render
{
	internal class SubBar
	{    
        internal double PerfCounter;

        internal double NonScheduled;

        internal double AccountNumber;

        internal double MaxChunksCount;

        internal double NoResponse;

        internal FlexCel.Core.TUIRectangle FileType;

        internal EndsWithSlash XRepeat;

        internal CaseLabel DateOfBirthRow;

        internal double Initblk;

        internal double ForKeywordRole;

        public SubBar(double nonScheduled, double accountNumber, double perfCounter, double maxChunksCount, double noResponse)
		{
            this.NonScheduled = nonScheduled;
			this.AccountNumber = accountNumber;
            this.PerfCounter = perfCounter;
            this.MaxChunksCount = maxChunksCount;
			this.NoResponse = noResponse;
		}

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so reference-typed fields are shared with the
        /// copy.
        /// </summary>
        public SubBar TestUpload()
        {
            return (SubBar)MemberwiseClone();
        }
	}
}
