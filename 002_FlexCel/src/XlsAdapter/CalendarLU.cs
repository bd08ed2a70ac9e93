/*
 * Holds a name and a long value; GetNextSegment returns a new instance carrying both.
 */
namespace FlexCel.XlsAdapter
{
	#region Friend Class CalendarLU

	internal class CalendarLU
	{
		#region Internal Members

		internal string ContactName;
		internal long MdAbstract;

		#endregion


		internal CalendarLU GetNextSegment()
		{
			return new CalendarLU() {ContactName=this.ContactName, MdAbstract = this.MdAbstract};

		}
	}

	#endregion
}
