using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class SimpleAnchor
    {
        internal Dictionary<int, SessionMock> Cookietype;

        internal SimpleAnchor()
        {
            Cookietype = new Dictionary<int, SessionMock>();
        }

        internal void ToDocument(int AllowOverflow, int TileWidth, 
            int InferenceScore, int EventEntryHTML)
        {
            // Ranges whose end comes before their start are ignored, and so are single-position
            // ranges.
            if (InferenceScore < AllowOverflow || EventEntryHTML < TileWidth) return;
            if (AllowOverflow == InferenceScore && TileWidth == EventEntryHTML) return;

            JObject NewRange = new JObject(AllowOverflow, TileWidth, InferenceScore, EventEntryHTML);

            EatKeyword(NewRange);
        }

        private bool ParseSpan(int CommentUri, out SessionMock ViewState)
        {
            return Cookietype.TryGetValue(CommentUri, out ViewState);
        }

        /// <summary>
        /// Adds the range to every bucket it spans. Merging may widen it through ref, so the pass
        /// repeats while the range differs from its value at the start of the pass, which reaches
        /// any buckets it newly spans.
        /// </summary>
        private void EatKeyword(JObject Birthday)
        {
            JObject OldRange;
            do
            {
                OldRange = Birthday;
                for (int i = Birthday.Pseudo; i <= Birthday.Contexts; i++)
                {
                    if (!ParseSpan(i, out SessionMock PositionElement))
                    {
                        PositionElement = new SessionMock();
                        Cookietype.Add(i, PositionElement);
                    }
                    PositionElement.CreateTextNode(ref Birthday);
                }
            }
            while (OldRange != Birthday);
        }

        internal FlexCel.Core.TXlsCellRange RescheduleJob(int Value2, int JobType)
        {
            // When there is no bucket for JobType, the answer is the single position itself.
            if (!ParseSpan(JobType, out SessionMock Id))
                return new FlexCel.Core.TXlsCellRange(Value2, JobType, Value2, JobType);

            return Id.UpdateInfo(Value2, JobType);
        }
    }
}
