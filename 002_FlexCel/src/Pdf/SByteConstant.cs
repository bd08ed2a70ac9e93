/*
 * Pairs two ints. CompareTo orders by DefaultSchema alone, so pairs that share it compare equal,
 * and a null argument or one of another type gives -1.
 */
using System;

namespace FlexCel.Pdf
{
	#region IndexInfo
	internal class SByteConstant : IComparable
	{
		internal int DefaultSchema;
		internal int HandledEof;
		#region Constructor
		internal SByteConstant(int JobKey, int Release)
		{
			DefaultSchema = JobKey;
			HandledEof = Release;
		}

		public int CompareTo(object SecretKey)
		{
			SByteConstant kop = SecretKey as SByteConstant;
			if (kop == null) return -1;
			return DefaultSchema.CompareTo(kop.DefaultSchema);
		}

		#endregion
	}
	#endregion
}
