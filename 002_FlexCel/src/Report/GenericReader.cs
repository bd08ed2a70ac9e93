/*
 * Three-member enum with implicit values zero, one and two.
 */
namespace FlexCel.Report
{
	internal enum GenericReader
	{
		LastMessages,
		UsernameLength,
		MinorVersion
	}

}
