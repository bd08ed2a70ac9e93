/*
 * Keeps an ordered list of FakeActions-derived items, with count, indexed reading, appending,
 * removal by position, and a duplicate list built from each item's DoInvoke result.
 */
namespace FlexCel.XlsAdapter
{
    internal class ConvCast<T> where T : FakeActions
    {
        internal readonly System.Collections.Generic.List<T> StartOffsets = new System.Collections.Generic.List<T>();

        public int ADateTime { get { return StartOffsets.Count; } }

        public ConvCast<T> SetIsRequired()
        {
            ConvCast<T> res = new ConvCast<T>();
            if (StartOffsets != null)
            {
                for (int i = 0; i < StartOffsets.Count; i++)
                    res.StartOffsets.Add((T)StartOffsets[i].DoInvoke());
            }

            return res;
        }

        public T this[int LBracketToken] { get { return StartOffsets[LBracketToken]; } }

        public T SelectOverload(T HttpsRequired)
        {
            // Returns the argument itself, so a caller can append and keep using it in one
            // expression.
            StartOffsets.Add(HttpsRequired);
            return HttpsRequired;
        }

        public void FakeMessages(int MagicDate)
        {
            StartOffsets.RemoveAt(MagicDate);
        }
    }
}
