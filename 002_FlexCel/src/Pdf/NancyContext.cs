/*
 * Thirteen internal named constants numbered consecutively from zero to twelve, with RouteTries as
 * the default value.
 */
namespace FlexCel.Pdf
{
	internal enum NancyContext
	{
		RouteTries = 0,
		IsCompleted = 1,
		ForceJson = 2,
		ProxyType = 3,
		SignedMessages = 4,
		SnOmapFromSrc = 5,
		PrintStats = 6,
		TheSimpleChain = 7,
		LoopWhile = 8,
		MemberType = 9,
		BoundTabStrip = 10,
		LessThanRole = 11,
		Senders = 12,
	}
}
