/*
 * Its indexer always returns zero and ignores any value assigned.
 */
namespace FlexCel.Pdf
{
	internal class MemberName
	{
        public int IsSingleton;
        public int this[int CleanShutdown]
        {
           	get {return 0;}
            set {}
        }
	}
}
