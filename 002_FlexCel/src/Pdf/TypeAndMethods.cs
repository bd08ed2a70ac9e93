/*
 * A table of TypeExpression objects: ConstructUsing replaces it with Identifiers new instances,
 * and the indexer returns them by position, failing before the first ConstructUsing.
 */
namespace FlexCel.Pdf
{
    internal class TypeAndMethods
    {
        private TypeExpression[] Mscorlib;

        internal void ConstructUsing(int Identifiers)
        {
            Mscorlib = new TypeExpression[Identifiers];
            for (int i = 0; i < Mscorlib.Length; i++)
            {
                Mscorlib[i] = new TypeExpression(); ;
            }
        }


        public TypeExpression this[int PageRanges]
        {
            get
            {
                return Mscorlib[PageRanges];
            }
        }


    }

}
