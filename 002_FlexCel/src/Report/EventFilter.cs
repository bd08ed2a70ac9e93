/*
 * Declares an internal enum whose three members take implicit int values 0 to 2.
 */
namespace FlexCel.Report
{
	internal enum EventFilter
	{
		IsClosed, CacheResolver, Signed
	}
}
