/*
 * Holds two integer values, InIterator and IsDelete, which are fixed when the struct is built.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct FieldTreeNode
    {
        public readonly int InIterator;
        public readonly int IsDelete;

        public FieldTreeNode(int first, int second) 
        {
            this.InIterator = first;
            this.IsDelete = second;
        }

    }
}
