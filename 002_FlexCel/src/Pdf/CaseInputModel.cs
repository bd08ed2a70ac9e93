/*
 * Holds a fixed array of Arguments. EntityProperty fills every slot, and the indexer fails until
 * it has been called.
 */
namespace FlexCel.Pdf
{
    internal class CaseInputModel
    {
        private Arguments[] IsStatic;

		internal void EntityProperty(int OuterSelector)
		{
			IsStatic = new Arguments[OuterSelector];
			for (int i = 0; i < OuterSelector; i++)
			{
				IsStatic[i] = new Arguments();
			}
		}

		public Arguments this[int Addresses] => IsStatic[Addresses];
    }
}
