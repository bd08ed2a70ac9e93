/*
 * Mutable value of three integers with field-by-field equality, a hash built from the same fields,
 * a check for any field at zero or below, and a reset to all zeros.
 */
using System.Runtime.CompilerServices;

#pragma warning disable 0169

namespace FlexCel.Core
{
	#region struct FixedLength


	internal struct Metadata
	{
		internal int Block;
		internal int QueueSize;
		internal int WordJob;

		internal Metadata(int enforceId, int pushCount, int dateTimeIsoDateString)
		{
            Block = enforceId;
            QueueSize = pushCount;
            WordJob = dateTimeIsoDateString;
		}

		internal bool FindHandle(int filter, int searchPath, int emailAddress)
		{
			return Block == filter && QueueSize == searchPath && WordJob == emailAddress;
		}
        /// <summary>
        /// Example: (1, 0, 5) gives true and (1, 2, 3) gives false.
        /// </summary>
        internal bool PutBlobRequest() 
		{
			return Block <= 0 || QueueSize <= 0 || WordJob <= 0;
		}

		public override bool Equals(object string1)
		{
			if (!(string1 is Metadata)) return false;
			return (Metadata)string1 == this; 
		}

		public static bool operator ==(Metadata object2, Metadata globalActual) 
		{
			return object2.Block == globalActual.Block && object2.QueueSize == globalActual.QueueSize && object2.WordJob == globalActual.WordJob;
		}

		public static bool operator != (Metadata object2, Metadata globalActual) 
		{
			return object2.Block != globalActual.Block || object2.QueueSize != globalActual.QueueSize || object2.WordJob != globalActual.WordJob;
		}

		public override int GetHashCode()
		{
			return LeafLabel.AssignRenderer(Block, QueueSize, WordJob);
		}

		/// <summary>
		/// Changes only the struct instance it is called on, so calling it on a copy, such as one
		/// returned by a property, leaves the original unchanged.
		/// </summary>
		public void OnGotFocus()
		{
            Block = 0;
            QueueSize = 0;
            WordJob = 0;
		}
    }
    #endregion
}
