namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Fixed record header. Pre is read at offset 0, Id at offset 2 and Size at offset 4 of the
	/// byte array.
	/// </summary>
	internal class BundlePipeline
	{
		private readonly byte[] ThrowOnStart;

		internal BundlePipeline()
		{
			ThrowOnStart = new byte[8];
		}

		/// <summary>
		/// Keeps the caller's array itself, so later writes through Pre, Id or Size show up in that
		/// array. Length reports that array's length, which need not be 8.
		/// </summary>
		internal BundlePipeline(byte[] data)
		{
			ThrowOnStart = data;
		}

		/// <summary>
		/// Size is a long here, but ColorPoint's constructor narrows it with a checked cast.
		/// </summary>
		internal BundlePipeline(int pre, int id, long size)
		{
			ThrowOnStart = new byte[8];
			Pre = pre;
			Id = id;
			Size = size;
		}

		internal byte[] Data
		{
			get
			{
				return ThrowOnStart;
			}
		}

		internal int Pre
		{
			get
			{
				return FlexCel.Core.LeafMFunc.FindMethodInfo(ThrowOnStart, 0);
			}
			set
			{
				FlexCel.Core.LeafMFunc.CreateIdMap(ThrowOnStart, 0, value);
			}
		}

		internal int Id
		{
			get
			{
				return FlexCel.Core.LeafMFunc.FindMethodInfo(ThrowOnStart, 2);
			}
			set
			{
				FlexCel.Core.LeafMFunc.CreateIdMap(ThrowOnStart, 2, value);
			}
		}

		internal long Size
		{
			get
			{
				return FlexCel.Core.LeafMFunc.IndexerAccess(ThrowOnStart, 4);
			}
			set
			{
				FlexCel.Core.LeafMFunc.CheckInteger(ThrowOnStart, 4, value);
			}
		}

		internal int Length
		{
			get
			{
				return ThrowOnStart.Length;
			}
		}
	}
}
