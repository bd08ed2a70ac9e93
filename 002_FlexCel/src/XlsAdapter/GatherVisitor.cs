using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Stores a sequence of list lines and formats in the ClientServer.
	/// </summary>
	internal class GatherVisitor: ChildWindow
	{
		/// <summary>
		/// Creates a new GatherVisitor
		/// </summary>
		/// <param name="recordId">A valid record id.</param>
		/// <param name="data">Raw data.</param>
		/// <param name="reader">A reader positioned past the Id and the RecordSize.</param>
		internal GatherVisitor(int recordId, byte[] data, ReaderChoice reader)
			: base(recordId, data, reader)
		{
		}

		internal int StartYear
		{
			get
			{
				int ret = Replace1(0);
				// 0xFFFF in the first word is a sentinel read as "no value" and reported as -1, so
				// callers can test for a negative result instead of comparing against 0xFFFF.
				if (ret == 0xFFFF)
					return -1;
				return ret;
			}
		}

		internal int InnerSelector
		{
			get { return Replace1(2);}
			// Only this field can be written back; the other words stay as read.
			set { ArrayLong(2, value);}
		}

		internal int ColorReference
		{
			get { return Replace1(4);}
		}
	}
}
