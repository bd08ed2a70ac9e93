/*
 * Keeps a list of code records and finds the index list for a code. DoFlush compares each record's
 * GrfStateBits with the code cast to uint and returns the first match's ReconnInfo, or null if
 * none matches. GetPosts fills every slot with a new ProdTypeA, so the indexer never returns null;
 * before GetPosts runs, ExitFlag is 0 and DoFlush returns null.
 */
namespace FlexCel.Pdf
{
    internal class AXmlParser
    {
        private ProdTypeA[] WriteToStream;

        public int ExitFlag
        {
            get
            {
                if (WriteToStream == null) return 0;
                return WriteToStream.Length;
            }
        }

        internal void GetPosts(int AppliesTo)
        {
            WriteToStream = new ProdTypeA[AppliesTo];
            for (int i = 0; i < AppliesTo; i++)
            {
                WriteToStream[i] = new ProdTypeA();
            }
        }

        public ProdTypeA this[int Errors]
        {
            get
            {
                return WriteToStream[Errors];
            }
        }

        public ushort[] DoFlush(XmlNamespace ScheduledItems)
        {
            for (int i = 0; i < ExitFlag; i++)
            {
                if (WriteToStream[i].GrfStateBits == (uint)ScheduledItems)
                {
                    return WriteToStream[i].ReconnInfo;
                }
            }
            return null;
        }
    }
    internal class ProdTypeA
    {
        internal uint GrfStateBits;
        internal ushort[] ReconnInfo;
        internal void VisitPredicate(ushort[] Contact)
        {
            ReconnInfo = Contact;
        }
    }
}
