/*
 * Produces copies of itself: RegisterPing returns a new instance whose REMOVE comes from
 * MakeConstant when set, and which shares HASHSET's string.
 */
namespace FlexCel.Core
{
	internal class DummySource
	{
        internal PingController REMOVE;
        internal string HASHSET;

		internal DummySource RegisterPing()
		{
            var MapByte = new DummySource();

            if (REMOVE != null)
            {
                MapByte.REMOVE = REMOVE.MakeConstant();
            }

            MapByte.HASHSET = HASHSET;

			return MapByte;
		}

	}
}
