/*
 * Holds a long and an optional byte, with a flag telling whether the byte was given.
 */
#region Using directives


using FlexCel.Core;

#endregion

namespace FlexCel.Pdf
{
    internal struct BsonDateTime
    {        
        public readonly long MdFamANDAssem;
        public readonly byte ParsedFile;

		/// <summary>
		/// Set true only by the two-argument constructor; the one-argument form leaves ParsedFile
		/// zero and this false.
		/// </summary>
		public bool FdFamily ;

        public BsonDateTime(long meetingId)
        {
			MdFamANDAssem = meetingId;
            ParsedFile = 0;            
            FdFamily = false;
        }

        public BsonDateTime(long meetingId, byte marked)
        {
			MdFamANDAssem = meetingId;
			ParsedFile = marked;
            FdFamily = true;
        }
    }
}
