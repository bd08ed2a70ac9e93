/*
 * Stores three integers; the constructor maps scans to payment and stopShared to EnemyList.
 */
namespace FlexCel.Report
{
	internal class WhereChildA
	{
		internal int meetings;
		internal int payment;
		internal int EnemyList;

		internal WhereChildA(int meetings, int scans, int stopShared)
		{
			this.meetings = meetings;
			payment = scans;
			EnemyList = stopShared;
		}

	}
}
