/*
 * Fixed-size table of GivenCodeThen objects: ToScalarList allocates it and puts a new instance in
 * every slot.
 */
namespace FlexCel.Pdf
{
    internal class ChildDto
    {
        private GivenCodeThen[] CoreQueues;

        internal void ToScalarList(int IsLoaded)
        {
            CoreQueues = new GivenCodeThen[IsLoaded];
            for (int a = 0; a < IsLoaded; a++)
                CoreQueues[a] = new GivenCodeThen();
        }

        /// <summary>
        /// Throws until ToScalarList has run, because the array is null before then; an index
        /// outside 0 to count-1 also throws.
        /// </summary>
        public GivenCodeThen this[int SomeOtherParam]
        {
            get { return CoreQueues[SomeOtherParam]; }
        }
    }
}
