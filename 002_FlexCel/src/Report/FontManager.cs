/*
 * Int enum with five consecutive values, 0 through 4.
 */
namespace FlexCel.Report
{
	enum FontManager : int
	{
		Webhook = 0,
		AltCtorDrops = 1,
		DefaultCulture = 2,
		Ignore = 3,
		InCheckpoint = 4
	}
}
