/*
 * Stores two unsigned values exactly as passed to its constructor.
 */
namespace FlexCel.Pdf

{

	internal struct RequiresEx

	{

		internal uint DefSym;

		internal uint AvailableBytes;



		internal RequiresEx(uint statuses, uint typeConverters)

		{

			DefSym = statuses;

			AvailableBytes = typeConverters;

		}

	}

}
