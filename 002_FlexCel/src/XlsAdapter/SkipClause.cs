/*
 * Child record that reads a value and two flag bits from its Vbpoff bytes.
 */
namespace FlexCel.XlsAdapter
{
	internal class SkipClause : ChildWindow
	{
		internal SkipClause(int typeId, byte[] data, ReaderChoice stream): base(typeId, data, stream)
		{}

		internal int BeginLine
		{
			get { return Vbpoff[2]; }
		}

		/// <summary>
		/// Both flags are true when their bit is clear, so Vbpoff[0] = 0x12 makes InnerText and
		/// AbsoluteUrl both false.
		/// </summary>
		internal bool InnerText
		{
			get { return (Vbpoff[0] & 0x10) == 0; }
		}

		internal bool AbsoluteUrl
		{
			get { return (Vbpoff[0] & 0x02) == 0; }
		}
	}
}
