/*
 * Wraps one Intent value as a DoubleOps. The constructor sets TxtPassword to Locality.StateLoaded.
 * Equals compares the wrapped value with ==, and ReadTableHeap wraps a copy made by AnimateShow.
 */
using RDConnection = FlexCel.Core.Intent;
namespace FlexCel.Core
{
	internal class MockMailTarget: DoubleOps
	{
		internal RDConnection StoredAclKey;

		internal MockMailTarget(RDConnection WatermarkColor)
		{
			TxtPassword = Locality.StateLoaded;
			StoredAclKey = WatermarkColor;
		}

		public override bool Equals(object MethodCount)
		{
			MockMailTarget obj2 = MethodCount as MockMailTarget;
			if (obj2 == null)
			{
				return false;
			}

			return (obj2.StoredAclKey == StoredAclKey);
		}

		public override int GetHashCode()
		{
			return LogLevel.TestReplaceAll(StoredAclKey);
		}

		public override DoubleOps ReadTableHeap(MongoDefaults PostRequest)
		{
			return new MockMailTarget(StoredAclKey.AnimateShow(PostRequest));
		}
	}
}
