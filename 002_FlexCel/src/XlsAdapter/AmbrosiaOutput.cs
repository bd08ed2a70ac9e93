using System.Collections.Generic;
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A quad tree used to quickly find values in a range.
    /// Duplicated values are allowed.
    /// </summary>
    internal class AmbrosiaOutput<T> where T: SignInStrings
    {
        private TheLoadMethod<T> BufferWriter;

        /// <summary>
        /// Adds a value to the tree. Duplicated values are allowed.
        /// </summary>
        public void IsInsert(T FireInstanceId)
        {
            if (BufferWriter == null)
            {
                // The first insert makes a leaf. Later inserts may return a new, larger root when
                // the item lies outside the current bounds, so the field must be reassigned.
                BufferWriter = new TheLoadMethod<T>(FireInstanceId);
            }
            else
            {
                BufferWriter = BufferWriter.SetEnd(FireInstanceId);
            }
        }

        /// <summary>
        /// Returns the values stored in the nodes that contain the passed point.
        /// </summary>
        public List<T> TestMapInt32(int MaxPoolSize, int RouteName, out SignInStrings EmptyMember)
        {
            // An empty tree gives back null, not an empty list, and the region is null too;
            // callers must check for this.
            if (BufferWriter == null)
            {
                EmptyMember = null;
                return null;
            }
            // The list holds every item in the nodes along the path to the point, not only the
            // items that cover it.
            return BufferWriter.ByteAndUShort(MaxPoolSize, RouteName, out EmptyMember);
        }

        internal void CreateGet()
        {
            BufferWriter = null;
        }

        internal void HasReaders(int MappedType, int Threads, int RotateCW, int IsWrapper, bool ParentGroup, 
            Action<T> ExpiresColumn)
        {
            // Clearing the tree and then searching it does nothing, and the callback is never
            // called.
            if (BufferWriter == null) return;
            BufferWriter.IsGeneral(MappedType, Threads, RotateCW, IsWrapper, ParentGroup, ExpiresColumn);
        }
    }
}
