/*
 * Describes a slice of a rich string by pairing the string with a start position and a count.
 */
namespace FlexCel.Render
{
    internal struct TRichTextSegment
    {
        public FlexCel.Core.TRichString Text;
        public int Start;
        public int Count;

        public TRichTextSegment(FlexCel.Core.TRichString text, int start, int count)
        {
            this.Text = text;
            this.Start = start;
            this.Count = count;
        }
    }
}
