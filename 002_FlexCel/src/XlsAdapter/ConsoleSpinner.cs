/*
 * Child record wrapper exposing SourceTypeID as the Replace1 value at 0.
 */
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
internal class ConsoleSpinner : ChildWindow
	{
		internal ConsoleSpinner(int typeId, byte[] data, ReaderChoice stream)
			: base(typeId, data, stream)
		{}

		internal int SourceTypeID
		{
			get { return Replace1(0); }
		}
	}
}
