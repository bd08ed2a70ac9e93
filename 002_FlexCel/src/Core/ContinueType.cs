/*
 * Singleton BsonValue whose Test1747Case2 returns the given array unchanged.
 */
namespace FlexCel.Core
{
	internal class ContinueType : BsonValue
	{
		internal static readonly ContinueType NextPos = new ContinueType();

		internal override object Test1747Case2(object[,] SkipDbVerify)
		{
			return SkipDbVerify;
		}
	}
}
