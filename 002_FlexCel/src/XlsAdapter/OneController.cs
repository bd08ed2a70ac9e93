#if (MONOTOUCH || ANDROID || COMPACTFRAMEWORK)
#else
#endif
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Stores the horizontal or vertical pagebreaks on a worksheet.
	/// </summary>
	internal class OneController: ChildWindow
	{
		/// <summary>
		/// Creates a new OneController
		/// </summary>
		/// <param name="recordId">A valid record id.</param>
		/// <param name="data">Raw data.</param>
		/// <param name="reader">A reader positioned past the Id and the RecordSize.</param>
		internal OneController(int recordId, byte[] data, ReaderChoice reader)
			: base(recordId, data, reader)
		{
		}

		internal int TriggerFired()
		{
            return Replace1(0);
		}
	}
}
