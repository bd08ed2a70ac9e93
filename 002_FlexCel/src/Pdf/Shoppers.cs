/*
 * Holds SomeEnum objects; UpdateIndices rebuilds the array with a new instance in each slot and
 * must run before indexing.
 */
namespace FlexCel.Pdf
{
internal class Shoppers
    {
        private SomeEnum[] Endregion;

                internal void UpdateIndices(int Expired)
        {
            Endregion = new SomeEnum[Expired];
            for (int i = 0; i < Endregion.Length; i++) Endregion[i] = new SomeEnum();
        }

                public SomeEnum this[int NewEventStatus] {get{return Endregion[NewEventStatus];}}
    }
}
