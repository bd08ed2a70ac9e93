/*
 * Immutable value pairing a byte array with six numbers. The two-argument constructor fills only
 * EventFilter and NoStream and leaves every other number at zero.
 */
namespace FlexCel.Pdf
{
	internal struct GoogleClient
	{
		public readonly byte[] EventFilter;
		public readonly double Gender;
        public readonly double LastTop;
        public readonly double NoStream;
        public readonly double Criteria;
        public readonly double TopHeight;
        public readonly double WitRefName;

		public GoogleClient(byte[] cIDs, double gender)	
		{
			EventFilter = cIDs;
			Gender = 0;
			LastTop = 0;
			NoStream = gender;
			Criteria = 0;
			TopHeight = 0;
			WitRefName = 0;
		}


		public GoogleClient(byte[] valueBuilder, double gid, double lastLeftBearing, double advanceWidth, double lsb, double yMin, double yMax)	
		{
			EventFilter = valueBuilder;
			Gender = gid;
			LastTop = lastLeftBearing;
			NoStream = advanceWidth;
			Criteria = lsb;
			TopHeight = yMin;
			WitRefName = yMax;
		}

		/// <summary>
		/// Sum of NoStream and Criteria, for example 500 and 20 give 520.
		/// </summary>
		public double ChunkFooter
		{
			get{return NoStream + Criteria;}
		}

		/// <summary>
		/// Sum of TopHeight and WitRefName.
		/// </summary>
		public double SymMethod
		{
			get{return TopHeight + WitRefName;}
		}
	}
}
