#if (MONOTOUCH || ANDROID || COMPACTFRAMEWORK)
#else
#endif
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Base class for all PROXY for objects (there are 4 similar objects, each with flags, and 1 x and y coordinate).
	/// </summary>
	internal class ProxyBase: ChildWindow
	{
		/// <summary>
		/// Creates a new ProxyBase
		/// </summary>
		/// <param name="recordId">A valid record id.</param>
		/// <param name="data">Raw data.</param>
		/// <param name="reader">A reader positioned past the Id and the RecordSize.</param>
		internal ProxyBase(int recordId, byte[] data, ReaderChoice reader)
			: base(recordId, data, reader)
		{
		}

		internal int ExternalHttpIp
		{
            get { return Replace1(0); }
		}
	}
}
