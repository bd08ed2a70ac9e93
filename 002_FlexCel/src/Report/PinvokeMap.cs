/*
 * A contract requiring two read-only integer properties, DefaultSchema and Timezone.
 */
namespace FlexCel.Report
{
	internal interface PinvokeMap
	{
		int DefaultSchema { get;  }

		int Timezone { get; }
	}
}
