using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Stores entities in a quadtree so they can be found by their position.
    /// </summary>
    internal class StartBuilder<T> where T: PosMap
    {
        private LinearRetry<T> Root;

        /// <summary>
        /// Adds the specified value to the structure.
        /// </summary>
        /// <param name="Value">Value to add</param>
        public void TestAggregate(T Value)
        {
            // The first value fixes the root's bounds; later inserts may return a new, wider root,
            // so the result must always be stored back.
            if (Root == null) Root = new LinearRetry<T>(Value);
            else Root = Root.TestEditHue(Value);
        }

        public List<T> WindowClosing(int X, int Y, out PosMap Bounds)
        {
            // With nothing added, there is no root, so callers get null for both the list and the
            // bounds.
            if (Root == null)
            {
                Bounds = null;
                return null;
            }

            return Root.ToGdkColor(X, Y, out Bounds);
        }

        internal void AsHtml()
        {
            Root = null;
        }

        internal void ExitThread(int X1, int Y1, int X2, int Y2, bool Flag, Action<T> Action)
        {
            if (Root == null) return;
            // A search area outside the root's bounds returns at once without calling the action.
            Root.ApplyToHelper(X1, Y1, X2, Y2, Flag, Action);
        }

    }
}
