/*
 * Looks up the id of element 0 through the inherited Previous lookup. When the result falls within
 * CorEval, it runs that entry's Semicolon at position 0; otherwise it returns false.
 */
#nullable disable

namespace FlexCel.Pdf
{
    internal class MetadataType : OutRec
    {
        public ETagDto[] CorEval;
        public override bool GetJsonText(MailService IndexCount, OneExtension Filename, int Authorization, int[] AnyChar, int QueueEndpoint, CloudsEffect DateTimeLocal, ushort KbAnswer)
        {
            int i = Previous.EchoEntry(IndexCount.GetIndexer(0));

            if (i < 0 || i >= CorEval.Length)
            {
                return false;
            }

            CorEval[i].Semicolon(IndexCount, 0);

            return true;
        }
    }
}
