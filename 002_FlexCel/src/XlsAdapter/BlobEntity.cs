#if (MONOTOUCH || ANDROID || COMPACTFRAMEWORK)
#else
#endif
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Manager for custom views.
	/// </summary>
	internal class BlobEntity : ChildWindow
	{
		/// <summary>
		/// Creates a new BlobEntity
		/// </summary>
		/// <param name="recordId">A valid record id.</param>
		/// <param name="data">Raw data.</param>
		/// <param name="reader">A reader positioned past the Id and the RecordSize.</param>
		internal BlobEntity(int recordId, byte[] data, ReaderChoice reader)
			: base(recordId, data, reader)
		{
		}

		internal int ConfigManager
		{
            get { return Replace1(0); }
		}

		internal int IsAtSafePoint
		{
			get { return Replace1(2);}
		}

		internal int HttpsRequired
		{
			get { return Replace1(4);}
		}

		internal int InitialValue
		{
			get { return Replace1(6);}
		}

		internal int UpVotes
		{
			get { return Replace1(8);}
		}

		internal int ResultPaths
		{
			get { return Replace1(10);}
		}

		internal int PackingJsFile
		{
			get { return Replace1(12);}
		}
	}
}
