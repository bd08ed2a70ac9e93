/*
 * Classifies how two cell ranges overlap: identical, disjoint, one containing the other, or
 * partial. The checks run in that order, so an identical pair never reaches the containment tests.
 */
using FlexCel.Core;

#pragma warning disable 1591  // Missing XML comment for publicly visible type or member 'Type_or_Member'

namespace FlexCel.Report
{
    internal static class SecretStore
    {
        internal static FontManager CreateFunction(TXlsCellRange A, TXlsCellRange B)
        {
            if (A.Left == B.Left && A.Top == B.Top && A.Right == B.Right && A.Bottom == B.Bottom) return FontManager.InCheckpoint;
            // Two ranges are disjoint when one ends before the other starts on either axis;
            // columns 1-3 against 5-8 give 3 < 5, so the result is Ignore.
            if (A.Right < B.Left || A.Left > B.Right || A.Bottom < B.Top || A.Top > B.Bottom) return FontManager.Ignore;

            if (A.Left <= B.Left && A.Top <= B.Top && A.Right >= B.Right && A.Bottom >= B.Bottom) return FontManager.AltCtorDrops; //A contains all of B
            if (B.Left <= A.Left && B.Top <= A.Top && B.Right >= A.Right && B.Bottom >= A.Bottom) return FontManager.Webhook; //B contains all of A
            return FontManager.DefaultCulture; //partially contains each other
        }      

    }
}
