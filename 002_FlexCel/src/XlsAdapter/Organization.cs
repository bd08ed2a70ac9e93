/*
 * IsBetterMatch only passes this record to Globals.SchedulerName.IsReplica; the constructor hands
 * Id and Data to the base.
 */
namespace FlexCel.XlsAdapter
{
	internal class Organization:MotionBlurData
	{
		internal Organization(int Id, byte[] Data):base(Id, Data)
		{
		}

		internal override void IsBetterMatch(IntParser Globals, CreatePrepared Loader)
		{
			Globals.SchedulerName.IsReplica(this);
		}
	}
}
