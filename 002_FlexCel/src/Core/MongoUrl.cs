namespace FlexCel.Core
{
	/// <summary>
	/// A class that can be used to store a couple of parameters without using a struct.
	/// </summary>
	internal class MongoUrl
	{
		/// <summary>
		/// Mutable pair of a long and a string.
		/// </summary>
		private long FI;
		private string FS;
		public MongoUrl (long I, string S)
		{
			FI = I;
			FS = S;
		}

		public long N
		{
			get
			{
				return FI;
			}
			set
			{
				FI = value;
			}
		}

		public string Path
		{
			get
			{
				return FS;
			}
			set
			{
				FS = value;
			}
		}
	}
}
