/*
 * Base types for copyable items tagged with an EnumSerializer kind. ChunkHeader holds an array of
 * NullProxy items, compares by kind and then item by item, and copies the array into a new
 * instance through PutAsync. Shortcut is the Milestone kind and builds its copy from an empty
 * Shortcut.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using FlexCel.Core;


namespace FlexCel.Core
{
    internal abstract class GetCultureInfo
    {
        protected GetCultureInfo() { }

        internal EnumSerializer WriteRes = EnumSerializer.None;

        public abstract GetCultureInfo GetKeys(ActionToken JoinExpression);
       }

    internal abstract class ChunkHeader : GetCultureInfo
    {
        internal  NullProxy[] TestEndMarker;
        internal ChunkHeader(NullProxy[] InPath) { TestEndMarker = InPath; }

        /// <summary>
        /// Two instances are equal when their kinds match and either both arrays are null, or the
        /// arrays have the same length and no pair fails the != check.
        /// </summary>
        public override bool Equals(object MessageOrdinal)
        {
            ChunkHeader Tt = MessageOrdinal as ChunkHeader;
            if (Tt == null || WriteRes != Tt.WriteRes) return false;

            if (Tt.TestEndMarker == null) return TestEndMarker == null;

            if (TestEndMarker == null) return false;

            if (TestEndMarker.Length != Tt.TestEndMarker.Length) return false;

            for (int i = 0; i < TestEndMarker.Length; i++)
            {
                if (TestEndMarker[i] != Tt.TestEndMarker[i]) return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return HeightTreeNode.AddIssue(new object[] { TestEndMarker });
        }

        /// <summary>
        /// Fills TestServer's array with each item's OnDestroyed(IsEmptyElement) result and returns
        /// TestServer. When this array is null, TestServer's array is left as it was.
        /// </summary>
        internal ChunkHeader PutAsync(ChunkHeader TestServer, ActionToken IsEmptyElement)
        {
            if (TestEndMarker != null)
            {
                TestServer.TestEndMarker = new NullProxy[TestEndMarker.Length];
                for (int i = 0; i < TestEndMarker.Length; i++)
                {
                    TestServer.TestEndMarker[i] = TestEndMarker[i].OnDestroyed(IsEmptyElement);
                }
            }

            return TestServer;
        }

    }

    internal class Shortcut : ChunkHeader
    {
        internal Shortcut(NullProxy[] Components) :base(Components) { WriteRes = EnumSerializer.Milestone; }

        public override GetCultureInfo GetKeys(ActionToken DefaultStatus)
        {
            return PutAsync(new Shortcut(null), DefaultStatus); 
        }
    }
}
