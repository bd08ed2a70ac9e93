/*
 * Appends entries built by AddKeywords to SetKeywordRole over an index range, then calls
 * LogExpected on the entry at the range's end. TestGrayscale walks this object's entries below the
 * stored start index in reverse. For each entry it calls GetTicks on every index from a position
 * found by CreateMessage up to the end.
 */
namespace FlexCel.XlsAdapter
{
    internal class HandlerImpl : _Child
    {
        /// <summary>
        /// Ignores index and returns a new TrampolineSym on every call.
        /// </summary>
        protected override QueueRequest AddKeywords(int index)
        {
            return new TrampolineSym();
        }

        internal void HandleWHidden(TCellEntry connection, int lastIndex)
        {
            // The range is inclusive, from the stored start to lastIndex; if the start exceeds
            // lastIndex nothing is added, and checked arithmetic throws on overflow instead of
            // wrapping.
            for (int i = oc35139c6e941408bae3911419038ee0c; i <= lastIndex; i = checked(i + 1))
            {
                SetKeywordRole.Add(AddKeywords(DetectAXFormat(i)));
            }

            // Indexes SetKeywordRole by lastIndex, so that index must be valid there after the
            // loop.
            SetKeywordRole[lastIndex].LogExpected(connection);
        }

        internal void TestGrayscale(int value)
        {
            for (int i = checked(oc35139c6e941408bae3911419038ee0c - 1); i >= 0; i = checked(i - 1))
            {
                QueueRequest request = this[i];
                // position is an out value, so it is set even when CreateMessage returns false,
                // and the loop below uses it either way.
                if (request.CreateMessage(value, out int position))
                {
                    request.IsKeyDown1(position);
                }
                // Runs from the last index down to position, so when position equals Count nothing
                // runs.
                for (int k = checked(request.Count - 1); k >= position; k = checked(k - 1))
                {
                    request.GetTicks(k);
                }
            }
        }
    }
}
