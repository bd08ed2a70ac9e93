/*
 * Holds one or more ints as a first value plus an optional array of further values. Release gives
 * the count, for example 3 for a first value and two extras, and SetSource(0) returns the first
 * value while SetSource(n) returns the nth extra.
 */
namespace FlexCel.Pdf
{
	internal struct ActivityEx
	{
		public readonly int RightThumb;
		public readonly int[] Consumer;
		public ActivityEx(int WasSuccessful)
		{
			RightThumb = WasSuccessful;
			Consumer = null;
		}

		public ActivityEx(int TraceEventType, int[] LocationImage)
		{
			RightThumb = TraceEventType;
			Consumer = LocationImage;
		}

		public int Release
		{
			get
			{
				if (Consumer == null)
					return 1;

				return 1 + Consumer.Length;
			}
		}

		internal int SetSource(int InterfaceName)
		{
			if (InterfaceName == 0)
				return RightThumb;

			return Consumer[InterfaceName - 1];
		}
	}
}
