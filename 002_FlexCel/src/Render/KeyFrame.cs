/*
 * Records merged spans by key so that any key inside a span can find the span that covers it.
 * ResetValues registers a span, IListCopyTo repeats the registration until the span stops
 * changing, and GenKeyword looks a key up.
 */
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class KeyFrame
	{
        internal Dictionary<int, AcmeRequest> OffStart;

        internal KeyFrame()
        {
            OffStart = new Dictionary<int, AcmeRequest>();
        }

        internal void ResetValues(int IsFull, int Operator, int AssignToken, int Pooled)
        {
            // Reversed spans are ignored, and so are spans that cover a single cell.
            if (AssignToken < IsFull || Pooled < Operator) return;
            if (IsFull == AssignToken && Operator == Pooled) return;
            EventSpec br = new EventSpec(IsFull, Operator, AssignToken, Pooled);
            IListCopyTo(br);
        }

        private bool BindGetIndex(int IsRetryable, out AcmeRequest Quoting)
        {
            return OffStart.TryGetValue(IsRetryable, out Quoting);
        }

        /// <summary>
        /// Each AcmeRequest may change the span through the ref parameter. The pass repeats until a
        /// full pass leaves it unchanged, so that every key the final span covers has seen it.
        /// </summary>
        private void IListCopyTo(EventSpec AsRegex)
        {
            EventSpec oldBrd;
            do
            {
                oldBrd = AsRegex;
                for (int i = AsRegex.TypeOfPattern; i <= AsRegex.InEmacs; i++)
                {
                    AcmeRequest cellBr;
                    if (!BindGetIndex(i, out cellBr))
                    {
                        cellBr = new AcmeRequest();
                        OffStart.Add(i, cellBr);
                    }
                    cellBr.GetObjectIndex(ref AsRegex);
                }
            } while (oldBrd != AsRegex);
        }


        internal TXlsCellRange GenKeyword(int TextAlignment, int DateEntered)
        {
            AcmeRequest cellBr;
            // A key with no entry yields a one-cell range built from the two arguments.
            if (!BindGetIndex(DateEntered, out cellBr)) return new TXlsCellRange(TextAlignment, DateEntered, TextAlignment, DateEntered);
            return cellBr.BuildToolBar(TextAlignment, DateEntered);
        }
    }
}
