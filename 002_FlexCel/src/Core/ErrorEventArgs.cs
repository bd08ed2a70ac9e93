/*
 * Four flags and two integer counters; NoEvents1 returns the default, with CompareWith and
 * ErrorReason true and everything else false or zero.
 */
namespace FlexCel.Core
{
	internal struct ErrorEventArgs
	{
		internal bool CompareWith;

		internal bool StaticFields;

		internal bool DeleteQuery;

		internal bool ErrorReason;

        internal int RecordRead;

		internal int FnDo7;

        internal static ErrorEventArgs NoEvents1()
		{
			return new ErrorEventArgs() { CompareWith = true, StaticFields = false, DeleteQuery = false, ErrorReason = true, RecordRead = 0, FnDo7 = 0};
		}
	}
}
