/*
 * Immutable value of five integers and one flag, compared field by field and hashed from the same
 * six fields, so equal values share a hash code.
 */
using FlexCel.Core;
using System.Runtime.CompilerServices;

#pragma warning disable 0169

namespace FlexCel.Core
{
	#region struct DataBlockingPolicy

	internal struct QueryWrapper
    {
        public QueryWrapper(int encoding, int text, int rawData, int defaultMessage, int dustData, bool inputMessage)
		{
            Block = encoding;
            QueueSize = text;
            WordJob = rawData;
            ClickCat = defaultMessage;
            CameraLength = dustData;
            CameraWidth = inputMessage;
		}

		/// <summary>
		/// Any object that is not a QueryWrapper, null included, is unequal; otherwise the ==
		/// operator decides.
		/// </summary>
		public override bool Equals(object length1)
		{
            if (!(length1 is QueryWrapper)) return false;
            return (QueryWrapper)length1 == this; 
		}

        public static bool operator ==(QueryWrapper total1, QueryWrapper leafLabel) 
		{
            return total1.Block == leafLabel.Block && total1.QueueSize == leafLabel.QueueSize && total1.WordJob == leafLabel.WordJob && total1.ClickCat == leafLabel.ClickCat && total1.CameraLength == leafLabel.CameraLength && total1.CameraWidth == leafLabel.CameraWidth;
		}

        public static bool operator !=(QueryWrapper total1, QueryWrapper leafLabel) 
		{
			return !(total1 == leafLabel);
		}

		/// <summary>
		/// The flag enters the hash as 7 when true and 3 when false so it can be combined with the
		/// integers.
		/// </summary>
		public override int GetHashCode()
		{
            return LeafLabel.InsertNull(Block, QueueSize, WordJob, ClickCat, CameraLength, CameraWidth ? 7 : 3);

		}
        private readonly int Block;
        private readonly int QueueSize;
        private readonly int WordJob;
        private readonly int ClickCat;
        private readonly int CameraLength;
        private readonly bool CameraWidth;
    }
	#endregion


}
