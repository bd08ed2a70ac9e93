/*
 * Reduces an image's colors to a bounded palette with an octree. Each pixel's RGB value is added
 * to a tree whose level n branches on bit 7-n of red, green and blue, and leaves at depth maxbits
 * sum the colors that reach them. GetColorList repeatedly folds the deepest interior node's leaf
 * children into it until the leaf count fits, then averages each leaf into a palette entry
 * numbered in depth-first order. GetColorIndex walks the same bits to a leaf and returns that
 * number, so it works only after GetColorList and only for colors that were added.
 */
#region Uses

using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Draw;


#endregion

namespace FlexCel.Draw
{
    /// <summary>
    /// A color tree that reduces the colors of an image to a limited palette,
    /// and returns the palette index for each color.
    /// </summary>
    class XrdsDocument
    {

        /// <summary>
        /// One tree node, which is a leaf when freed is true: either it was created at the deepest
        /// level, or StartTrees merged its children into it.
        /// </summary>
        protected class ArraySeq_bool
        {
            /// <summary>
            /// Picks bit 7-level of a channel, so level 0 tests the top bit; the tree depth
            /// therefore cannot exceed eight.
            /// </summary>
            static readonly int[] BitMask = { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01 };
            private readonly ArraySeq_bool[] op;

            /// <summary>
            /// True for leaves, which hold color sums and have no children array.
            /// </summary>
            bool freed;
            /// <summary>
            /// Links the interior nodes of one level into the list headed in the document's
            /// PtoTrees, newest first.
            /// </summary>
            ArraySeq_bool next;
            /// <summary>
            /// Pixel count of the node; dividing each channel sum by it gives the leaf's average
            /// channel.
            /// </summary>
            uint freqs;
            ulong rs;
            ulong gs;
            ulong bs;
            /// <summary>
            /// Palette index that GetColors assigns to a leaf.
            /// </summary>
            int opPos;

            public ArraySeq_bool(int start, int end, XrdsDocument doc)
            {
                // Reaching the document's depth makes a leaf, which raises the document's leaf
                // count.
                freed = (start == end);
                rs = gs = bs = freqs = 0;
                if (freed)
                {
                    doc.Treesize++;
                    next = null;
                    op = null;
                    return;
                }
                // Interior nodes are pushed onto their level's list so RemoveNodes can later find
                // reducible nodes deepest first.
                next = doc.PtoTrees[start];
                doc.PtoTrees[start] = this;
                op = new ArraySeq_bool[8];
            }

            public void AddToTree(int rgb, int end, int level, XrdsDocument doc)
            {
                if (freed)
                {
                    UpdateVals(rgb);
                    // Remembers the leaf so the document can add repeats of this color without
                    // descending again.
                    doc.SetCurrentNode(this);
                    return;
                }

                int shiftRight = (7 - level);
                // Child index takes one bit per channel, with red worth 4, green 2 and blue 1; at
                // level 0, 0xFF0080 has red bit 1, green bit 0 and blue bit 1, giving child 5.
                int p = (((((rgb >> 16) & 0xFF & BitMask[level]) >> shiftRight) << 2) | ((((rgb >> 8) & 0xFF & BitMask[level]) >> shiftRight) << 1) | ((rgb & 0xFF & BitMask[level]) >> shiftRight));
                ArraySeq_bool t = op[p];
                if (t == null)
                {
                    t = new ArraySeq_bool(level + 1, end, doc);
                    op[p] = t;
                }
                t.AddToTree(rgb, end, level + 1, doc);
            }

            public ArraySeq_bool Next
            {
                get => next;
                set => next = value;
            }

            public ArraySeq_bool[] Children => op;

            /// <summary>
            /// Turns this node into a leaf holding its children's totals and drops the children;
            /// returns how far the leaf count falls, so three children merged into one leaf give 2.
            /// </summary>
            public int StartTrees()
            {
                rs = gs = bs = freqs = 0;
                int cant = 0;
                for (int i = 0; i < 8; i++)
                {
                    if (op[i] != null)
                    {

                        rs += op[i].rs;
                        gs += op[i].gs;
                        bs += op[i].bs;
                        freqs += op[i].freqs;
                        cant++;
                        op[i] = null;
                    }
                }
                freed = true;
                return (cant - 1);
            }

            public void GetColors(List<TUIColor> node, ref int okstart)
            {
                if (freed)
                {
                    // Leaves get consecutive indices in the order their colors are appended, so
                    // each index matches a position in the list.
                    opPos = okstart++;
                    node.Add(TUIColor.FromArgb((int)(rs / freqs), (int)(gs / freqs), (int)(bs / freqs)));

                }
                else
                {
                    for (int i = 0; i < 8; i++)
                        if (op[i] != null)
                        {
                            op[i].GetColors(node, ref okstart);

                        }
                }
            }

            public int GetColor(int rgb, int level)
            {
                // On a leaf the assigned index is the result; interior nodes pass the search to
                // the child picked by the same bit test AddToTree uses.
                int col = opPos;
                if (!freed)
                {
                    int shiftRight = (7 - level);
                    int p = (((((rgb >> 16) & 0xFF & BitMask[level]) >> shiftRight) << 2) | ((((rgb >> 8) & 0xFF & BitMask[level]) >> shiftRight) << 1) | ((rgb & 0xFF & BitMask[level]) >> shiftRight));
                    if (op[p] != null)
                    {
                        col = op[p].GetColor(rgb, level + 1);
                    }
                    else
                    {
                        // A missing child means this color was never added to the tree.
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
                    }
                }
                return col;
            }

            public void UpdateVals(int rgb)
            {
                freqs++;
                rs += (uint)((rgb >> 16) & 0xFF);
                gs += (uint)((rgb >> 8) & 0xFF);
                bs += (uint)((rgb) & 0xFF);
            }

        }

        #region Variables
        /// <summary>
        /// Root at level 0; other nodes are created only as colors arrive.
        /// </summary>
        private readonly ArraySeq_bool nodeStart;
        private int trees;
        /// <summary>
        /// Heads of the per-level lists of interior nodes, one slot for each level from 0 to 8.
        /// </summary>
        private readonly ArraySeq_bool[] PtoTrees;
        private readonly int maxbits;
        /// <summary>
        /// Leaf that received the last color, or null when there is no valid shortcut.
        /// </summary>
        private ArraySeq_bool CurrentNode;
        /// <summary>
        /// Last color added, compared with the next one to decide on the shortcut.
        /// </summary>
        private int palcant;
        #endregion

        #region constructor

        /// <summary>
        /// Constructs a XrdsDocument whose tree has bitmaxbits levels.
        /// </summary>
        /// <param name="bitmaxbits">The number of levels of the tree.</param>
        public XrdsDocument(int bitmaxbits)
        {
            maxbits = bitmaxbits;
            trees = 0;
            PtoTrees = new ArraySeq_bool[9];
            nodeStart = new ArraySeq_bool(0, maxbits, this);
            palcant = 0;
            CurrentNode = null;
        }
        #endregion

        #region Properties

        public void AddToTree(int rgb)
        {
            // A repeat of the previous color goes straight to the cached leaf; a first call with
            // color 0, or any call after RemoveNodes, has no cached leaf and descends from the
            // root.
            if (palcant == rgb)
            {
                if (CurrentNode == null)
                {
                    palcant = rgb; //This is to catch a lot of equal values in a row.
                    nodeStart.AddToTree(rgb, maxbits, 0, this);
                }
                else
                {
                    CurrentNode.UpdateVals(rgb);
                }
            }
            else
            {
                palcant = rgb; //This is to catch a lot of equal values in a row.
                nodeStart.AddToTree(rgb, maxbits, 0, this);
            }
        }

        /// <summary>
        /// Merges the children of the deepest node that still has children into that node, reducing the number of colors.
        /// </summary>
        public void RemoveNodes()
        {
            // Scans from the level just above the leaves toward the root for the deepest level
            // that still has an interior node; its children are all leaves, because deeper
            // interior nodes have already been merged.
            int pos = maxbits - 1;
            for (; pos > 0 && PtoTrees[pos] == null; pos--)
            {
            }
            ArraySeq_bool mem = PtoTrees[pos];
            PtoTrees[pos] = mem.Next;
            trees -= mem.StartTrees();
            // The cached leaf may just have been merged into its parent, so later repeats must
            // descend again to reach the new leaf.
            CurrentNode = null;

        }

        /// <summary>
        /// Current number of leaves, which is the palette size GetColorList would produce.
        /// </summary>
        public int Treesize
        {
            get
            {
                return trees;
            }
            set
            {
                trees = value;
            }
        }

        protected ArraySeq_bool[] PointerToTrees => PtoTrees;

        protected void SetCurrentNode(ArraySeq_bool node)
        {
            CurrentNode = node;
        }


        /// <summary>
        /// Merges nodes until at most maxcant leaves remain, then collects the averaged colors;
        /// list order gives the indices GetColorIndex returns.
        /// </summary>
        public List<TUIColor> GetColorList(int maxcant)
        {
            while (Treesize > maxcant) RemoveNodes();
            List<TUIColor> ret = new List<TUIColor>(Treesize);
            int okstart = 0;
            nodeStart.GetColors(ret, ref okstart);
            return ret;
        }

        public int GetColorIndex(int rgb)
        {
            return nodeStart.GetColor(rgb, 0);
        }
        #endregion

    }
}
