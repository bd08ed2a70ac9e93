/*
 * Enumeration of four int-backed values with implicit numbering, 0 to 3.
 */
namespace FlexCel.Report
{
	enum AddressTwo : int
	{
		IsJson,
		Written1,
		AssemblyFlags,
		RoundTrip,
	}

}
