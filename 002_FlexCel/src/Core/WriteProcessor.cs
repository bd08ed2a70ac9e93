/*
 * Three flags. ApplyDefaults sets the first two true and Packed false, while
 * default(WriteProcessor) leaves all three false.
 */
namespace FlexCel.Core
{
	internal struct WriteProcessor
	{
		public bool EventAppeared;

		public bool Ifstack;

		public bool Packed;

		internal static WriteProcessor ApplyDefaults()
		{
			return new WriteProcessor() {EventAppeared = true, Ifstack = true, Packed = false};
		}
	}
}
