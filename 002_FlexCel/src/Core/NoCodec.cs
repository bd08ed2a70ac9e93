/*
 * Pairs a string with an integer; as a struct it is copied on assignment.
 */
namespace FlexCel.Core
{
	internal struct NoCodec
	{
		internal string SafeArray;
		internal int Briefcase;
	}
}
