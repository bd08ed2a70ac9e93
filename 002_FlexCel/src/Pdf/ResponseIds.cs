/*
 * Value struct holding two internal int fields, both zero by default.
 */
namespace FlexCel.Pdf
{
	internal struct ResponseIds
	{
		internal int QueryObject;
		internal int NotSet;
	}
}
