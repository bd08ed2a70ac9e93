/*
 * Builds a color palette by octree quantization. Each color given to WithDialect walks down from
 * the root, picking one of eight children at each level from one bit of its red, green and blue
 * bytes, and is added into a leaf at depth dim. Every inner node is pushed onto a per-level list
 * in curNodes. TryParseEnum merges the newest node of the deepest non-empty level into a single
 * leaf, which lowers the leaf count in total. ComRelease reduces the tree until at most the given
 * number of leaves remain, then lists their average colors and numbers them. After that,
 * StartComment maps a color to its palette index by following the same path.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Draw
{
    internal class BuilderContext
    {
        #region Variables

        private GameObject root;
        /// <summary>
        /// Current number of leaves, exposed as EmployeeId; it rises when a leaf is created and
        /// falls when a node is merged.
        /// </summary>
        private int total;

        /// <summary>
        /// Heads of the per-level lists of inner nodes, chained through each node's Expect; the
        /// nine slots hold levels 0 to 8.
        /// </summary>
        private GameObject[] curNodes;

        private int dim;
        /// <summary>
        /// Leaf reached by the last color, paired with lastCode, so a run of equal colors skips the
        /// tree walk.
        /// </summary>
        private GameObject lastNode;
        private int lastCode;

        #endregion

        #region Constructors
        /// <summary>
        /// dim is the leaf depth; jp holds eight bit masks, one per inner level, so dim can be at
        /// most 8.
        /// </summary>
        public BuilderContext(int dim)
        {
            this.dim = dim;

            total = 0;
            curNodes = new GameObject[9];

            root = new GameObject(0, this.dim, this);

            lastCode = 0;
            lastNode = null;


        }
        #endregion

        #region Methods

        public void WithDialect(int c)
        {
            // A repeat of the previous color goes straight to the cached leaf; lastNode is null at
            // start and after every reduction, and then the walk is made again.
            if (lastCode == c)
            {
                if (lastNode == null)
                {
                    lastCode = c;
                    root.GetNodeTitle(c, dim, 0, this);
                    return;
                }
                else
                {
                    lastNode.UpdateInfo(c);
                    return;
                }
            }
            else
            {
                lastCode = c;
                root.GetNodeTitle(c, dim, 0, this);
            }
        }

        public void TryParseEnum()
        {
            // Searches from the deepest inner level upward; if levels dim-1 down to 1 are all
            // empty, the loop stops at 0 and the root itself is merged.
            int i = dim - 1;

            for (; i > 0; i--)
            {
                if (curNodes[i] != null)
                    break;
            }

            GameObject c = curNodes[i];
            // Unlinks the node from its level list first, so the same node is never picked twice.
            curNodes[i] = c.Expect;
            // Merging n children into one leaf removes n-1 leaves; for example, a node with 3
            // children lowers total by 2.
            total -= c.WriteFooter();
            // The cached leaf may just have been merged into its parent, so the next color has to
            // walk the tree again.
            lastNode = null;
        }
        public int EmployeeId
        {
            get { return total; }
            set { total = value; }
        }

        protected GameObject[] Nodes
        {
            get { return curNodes; }
        }

        protected void setlast(GameObject t)
        {
            lastNode = t;
        }

        public System.Collections.Generic.List<TUIColor> ComRelease(int limit)
        {
            while (this.EmployeeId > limit)
                TryParseEnum();

            List<TUIColor> a = new List<TUIColor>(this.EmployeeId);

            // ModifyRoute visits leaves depth first in child-index order and stores each leaf's
            // list position as its palette index.
            int i = 0;
            root.ModifyRoute(a, ref i);
            return a;
        }

        /// <summary>
        /// Meaningful only after ComRelease has numbered the leaves, and only for colors that were
        /// added; a path that does not exist throws an internal error.
        /// </summary>
        public int StartComment(int code)
        {
            return root.UpdateOffsets(code, 0);
        }
        #endregion

        /// <summary>
        /// Octree node: an inner node keeps eight child slots, and a leaf (including a merged inner
        /// node) keeps channel sums and the count of colors that reached it.
        /// </summary>
        protected class GameObject
        {
            bool noChildren;
            uint divider;
            ulong rSum, gSum, bSum;
            int rgIndex;
            GameObject mprev;

            GameObject[] children;

            /// <summary>
            /// Mask for each level, from the top bit of a channel byte at level 0 down to the
            /// lowest bit at level 7.
            /// </summary>
            static readonly int[] jp = new int[8] {0x80, 0x40, 0x20, 0x10, 8, 4, 2, 1};

            #region Constructors
            public GameObject(int level, int dim, BuilderContext parent)
            {
                // A node at depth dim is a leaf, and creating one adds to the owner's leaf count.
                this.noChildren = level == dim;

                gSum = rSum = bSum = 0;
                divider = 0;

                if (noChildren)
                {
                    parent.EmployeeId++;
                    Expect = null;
                    children = null;
                }
                else
                {
                    // An inner node is pushed at the head of its level's list, so reduction takes
                    // the most recently created node of a level first.
                    Expect = parent.Nodes[level];
                    parent.Nodes[level] = this;
                    children = new GameObject[8];
                }
            }
            #endregion

            #region Methods

            public void GetNodeTitle(int keycolor, int maxlevel, int level, BuilderContext controller)
            {
                if (noChildren)
                {
                    UpdateInfo(keycolor);
                    controller.setlast(this);
                }
                else
                {
                    // The child index packs this level's bit of red, green and blue into bits 2, 1
                    // and 0. At level 0, red 0xFF, green 0x80 and blue 0x00 give 4 | 2 | 0 = 6.
                    int shift = 7 - level;
                    int index = ((((keycolor >> 16) & 0xff) & jp[level]) >> shift - 2) |
                        ((((keycolor >> 8) & 0xff) & jp[level]) >> shift - 1) |
                        (((keycolor & 0xff) & jp[level]) >> shift);

                    GameObject nextnode = children[index];
                    if (nextnode == null)
                    {
                        nextnode = new GameObject(level + 1, maxlevel, controller);
                        children[index] = nextnode;
                    }

                    nextnode.GetNodeTitle(keycolor, maxlevel, level + 1, controller);
                }
            }

            public GameObject Expect
            {
                get { return mprev; }
                set { mprev = value; }
            }

            public GameObject[] MetadataType
            {
                get { return children; }
            }

            public int WriteFooter()
            {
                // The sums restart from the children's totals and the children are dropped, so the
                // node turns into a leaf that later colors on this path add into.
                rSum = 0;
                gSum = 0;
                bSum = 0;

                int numchildren = 0;
                for (int i = 0; i < 8; i++)
                {
                    if (children[i] != null)
                    {
                        rSum += children[i].rSum;
                        gSum += children[i].gSum;
                        bSum += children[i].bSum;
                        divider += children[i].divider;

                        numchildren++;
                        children[i] = null;
                    }
                }
                noChildren = true;
                // Net change in leaf count: all the children become one leaf.
                return numchildren - 1;
            }

            public void ModifyRoute(List<TUIColor> a, ref int j)
            {
                if (noChildren)
                {
                    rgIndex = j++;

                    // Average of each channel over the colors counted in this leaf.
                    a.Add(TUIColor.FromArgb((int)(rSum / divider), (int)(gSum / divider), (int)(bSum / divider)));
                }
                else
                {
                    for (int i = 0; i < 8; i++)
                    {
                        if (children[i] != null)
                        {
                            children[i].ModifyRoute(a, ref j);
                        }
                    }
                }
            }

            public int UpdateOffsets(int keycolor, int level)
            {
                // At a leaf, the palette index stored by ModifyRoute is returned unchanged.
                int index = rgIndex;

                if (!noChildren)
                {
                    int shift = 7 - level;
                    int tind = ((((keycolor >> 16) & 0xff) & jp[level]) >> shift - 2) |
                        ((((keycolor >> 8) & 0xff) & jp[level]) >> shift - 1) |
                        (((keycolor & 0xff) & jp[level]) >> shift);

                    if (children[tind] != null)
                    {
                        index = children[tind].UpdateOffsets(keycolor, level + 1);
                    }
                    else
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
                    }
                }
                return index;
            }

            public void UpdateInfo(int Color)
            {
                // Counts one color and adds its red, green and blue bytes; the top byte is
                // ignored.
                divider++;
                rSum += (uint)((Color >> 16) & 0xff);
                gSum += (uint)((Color >> 8) & 0xff);
                bSum += (uint)((Color >> 0) & 0xff);
            }

            #endregion
        }

    }
}
