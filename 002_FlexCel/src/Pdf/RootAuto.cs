/*
 * Writes a dictionary whose only entry is a DocMDP reference, under one object number reserved
 * lazily and cached for later calls.
 */
namespace FlexCel.Pdf
{
	internal sealed class RootAuto : Topics
	{
		int OrderedKeys = -1;
		internal void ThenIdIs(CronTrigger MergePolicy, DropModel NewEndTime, int ApprovedScope)
		{
			// A negative ApprovedScope skips everything. Otherwise CanConstruct guarantees
			// OrderedKeys is set before it is used as the object number.
			if (CanConstruct(MergePolicy, NewEndTime, ApprovedScope) < 0) return;
			if (ApprovedScope < 0) return;

			FakeProducer.MaxLinesTest(NewEndTime, MergePolicy, OrderedKeys);
			LoadResource(MergePolicy);

			LoadDefault(MergePolicy, TPdfToken.DocMDPName, FakeProducer.OnProcessExit(ApprovedScope));

			GetLogger(MergePolicy);
			FakeProducer.GetMvid(MergePolicy);
		}

		/// <summary>
		/// Returns -1 for a negative argument. Otherwise it reserves a number on the first call and
		/// returns that same number on every later call.
		/// </summary>
		internal int CanConstruct(CronTrigger LoginLabel, DropModel CorEval2, int Shopping)
		{
			if (Shopping < 0) return -1;
			if (OrderedKeys < 0) OrderedKeys = CorEval2.UnscheduleJobs();
			return OrderedKeys;
		}

	}
}
