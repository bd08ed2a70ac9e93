/*
 * Child record exposing the FlushLog values at offsets 0 and 4 as longs.
 */
namespace FlexCel.XlsAdapter
{
	internal class SomethingA : ChildWindow
	{
		internal SomethingA(int typeId, byte[] data, ReaderChoice stream)
			: base(typeId, data, stream)
		{}

		internal long Milestone
		{
			get { return FlushLog(0); }
		}

		internal long AgeSpecified
		{
			get { return FlushLog(4); }
		}
	}
}
