#if (MONOTOUCH || ANDROID || COMPACTFRAMEWORK)
#else
#endif
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Money record.
	/// </summary>
	internal class DtoObject : TDefaultRowHeightRecord
	{
		/// <summary>
		/// Creates a new DtoObject
		/// </summary>
		/// <param name="recordId">A valid record id.</param>
		/// <param name="data">Raw data.</param>
		/// <param name="reader">A reader positioned past the Id and the RecordSize.</param>
		internal DtoObject(int recordId, byte[] data, ReaderChoice reader): base(recordId, data, reader)
		{
		}
	}
}
