/*
 * Public int field plus a write-only indexer that discards every value.
 */
namespace FlexCel.Pdf
{
    internal class LockStatement
    {
        public int BackButton;
        public LockStatement()
        {
            
        }

        public int this[int index]
        {
            set 
            {

            }
        }
    }
}
