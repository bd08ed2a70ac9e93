/*
 * Builds an octree from pixel colors, merges its deepest branches until the leaf count fits a
 * palette size, then reads back the averaged palette and maps colors to palette indices. Colors
 * are packed as 0xRRGGBB, and at each level one bit of red, green and blue picks one of eight
 * children. Every non-leaf node is also linked into a per-level list in reducible, which DoEncode
 * uses to find the deepest node to merge. Calls go FromHexString for all pixels, then
 * FullDelegate, then GetAutoView, because palette indices are set only by FullDelegate.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Draw
{
    using FlexCel.Core;

    /// <summary>
    /// Octtree color quantizer, used to reduce the colors of an image to a limited palette.
    /// </summary>
    internal class MethodRefSig
    {
        #region Fields
        Changed root;
        /// <summary>
        /// Current number of leaf nodes. The Changed constructor raises it through Stylizer, and
        /// DoEncode lowers it.
        /// </summary>
        int leaves = 0;
        /// <summary>
        /// Heads of linked lists of non-leaf nodes, one list per tree level, chained through each
        /// node's next field.
        /// </summary>
        Changed[] reducible;
        /// <summary>
        /// Depth at which nodes are created as leaves. It must be at most 8, because BitMask has
        /// eight entries, one per level.
        /// </summary>
        int reducibleLevels;
        /// <summary>
        /// Leaf reached by the last traversal, reused when the same color arrives again.
        /// </summary>
        Changed currentNode;
        private int previousColor;
        #endregion

        /// <summary>
        /// Bit tested at each level, most significant first, so level 0 splits on the top bit of
        /// each component.
        /// </summary>
        private static readonly int[] BitMask = { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01 };
        #region Private Methods

        protected Changed[] Reducible
        {
            get
            {
                return reducible;
            }
        }
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// Octtree constructor.
        /// </summary>
        public MethodRefSig(int bitDepth)
        {
            reducibleLevels = bitDepth;
            leaves = 0;
            // Nine slots leave room for every non-leaf level, and those run from 0 to
            // reducibleLevels - 1.
            reducible = new Changed[9];

            // The root registers itself in Reducible[0], or counts as a leaf if bitDepth is 0.
            root = new Changed(0, reducibleLevels, this);
            previousColor = 0;
            currentNode = null;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds a color to the octtree.
        /// </summary>
        public void FromHexString(int color)
        {
            // A run of identical colors skips the tree walk and adds straight to the cached leaf.
            // The first call with color 0 also matches the initial previousColor, so a null
            // currentNode falls back to a full traversal.
            if (color == previousColor)
            {
                if (currentNode == null)
                {
                    previousColor = color;
                    root.FindLink(color, reducibleLevels, 0, this);
                    return;
                }
                else
                {
                    currentNode.DocumentBody(color);
                    return;
                }
            }

            previousColor = color;
            root.FindLink(color, reducibleLevels, 0, this);
        }

        /// <summary>
        /// Reduces the deepest reducible node into a leaf.
        /// </summary>
        public void DoEncode()
        {
            int i;
            // Finds the deepest level with a reducible node. The loop stops at 0 without testing
            // it, so the root's level is used when nothing deeper remains.
            for (i = reducibleLevels - 1; (i > 0) && (reducible[i] == null); i--) ;


            Changed node = reducible[i];
            // Unlinks the node from its level's list before merging it.
            reducible[i] = node.ImportsClauses;

            // A node with k children becomes one leaf, so the count drops by k - 1. For example,
            // merging 5 children lowers 12 leaves to 8.
            leaves -= node.TestUnique();

            // The cached leaf may have been one of the merged children, so the fast path in
            // FromHexString must not reuse it.
            currentNode = null;
        }


        /// <summary>
        /// Gets or sets the number of leaves.
        /// </summary>
        public int Stylizer
        {
            get
            {
                return leaves;
            }
            set
            {
                leaves = value;
            }
        } 
        #endregion

        /// <summary>
        /// Merges nodes until at most maxColors leaves remain. It then numbers the leaves depth
        /// first in child order 0 to 7 and fills the palette in that same order.
        /// </summary>
        public List<TUIColor> FullDelegate(int maxColors)
        {
            while (Stylizer > maxColors) DoEncode();

            List<TUIColor> matPalette = new List<TUIColor>(Stylizer);
            int idx = 0;
            this.root.NullableCasts(matPalette, ref idx);

            return matPalette;
        }

        public int GetAutoView(int col)
        {
            // Follows the same bit path as FromHexString down to a leaf and returns its palette
            // index. A color whose path was never added raises an internal error.
            return this.root.GetInstance(col, 0);
        }

        /// <summary>
        /// Called from Changed.FindLink when a traversal ends at a leaf.
        /// </summary>
        protected void MakePinnedType(Changed node)
        {
            currentNode = node;
        }

        #region Class Changed: A node on the octtree

        /// <summary>
        /// Represents a node on the octtree
        /// </summary>
        protected class Changed
        {
            // Flag indicating whether this is a leaf node or not.
            private bool leaf;
            // The sums of the blue, green and red components of all colors represented by this node.
            private ulong sumBlue;
            private uint pixelCount = 0;

            // Pointers to any child nodes.
            private Changed[] childNodes;

            // Pointer to next reducible node.
            private Changed next;

            // Index of this node's color in the palette.
            private int paletteIndex;

            private ulong sumGreen;
            private ulong sumRed;
            #region Public Methods

            /// <summary>
            /// Node constructor.
            /// </summary>
            public Changed(int count, int maxCount, MethodRefSig TreeC)
            {
                // A node created at the configured depth is a leaf and counts toward the leaf
                // total. Any other node gets eight child slots and is pushed onto the head of the
                // list for its level.
                leaf = (count == maxCount);
                this.sumBlue = 0;
                this.sumGreen = 0;
                this.sumRed = 0;
                pixelCount = 0;

                if (leaf)
                {
                    TreeC.Stylizer += 1;
                    next = null;
                    childNodes = null;
                }
                else
                {
                    next = TreeC.Reducible[count];
                    TreeC.Reducible[count] = this;
                    childNodes = new Changed[8];
                }
            }

            /// <summary>
            /// Recursively track a color through the octtree. MakePinnedType gets called when it is
            /// all the way down.
            /// </summary>
            public void FindLink(int color, int maxReducibleLevels, int levelNum, MethodRefSig TreeC)
            {
                if (this.leaf)
                {
                    DocumentBody(color);

                    TreeC.MakePinnedType(this);

                }
                else
                {
                    // Packs the current bit of red, green and blue into a 3-bit child index, with
                    // red highest. For 0xC08040 at level 0 (mask 0x80, shift 7), red is 1, green 1
                    // and blue 0, giving 4|2|0 = 6. At level 1 (mask 0x40), red 1, green 0 and
                    // blue 1 give 5.
                    int shift = 7 - levelNum;
                    int index = (((color >> 16) & 0xff) & BitMask[levelNum]) >> shift << 2 |
                                (((color >> 8) & 0xff) & BitMask[levelNum]) >> shift << 1 |
                                (((color) & 0xff) & BitMask[levelNum]) >> shift;

                    Changed child = childNodes[index];

                    // Children are created lazily, so paths exist only for colors actually added.
                    if (child == null)
                    {
                        child = new Changed(levelNum + 1, maxReducibleLevels, TreeC);
                        childNodes[index] = child;
                    }

                    child.FindLink(color, maxReducibleLevels, levelNum + 1, TreeC);
                }
            }

            /// <summary>
            /// Gets the next reducable node.
            /// </summary>
            public Changed ImportsClauses
            {
                get
                {
                    return next;
                }
                set
                {
                    next = value;
                }
            }

            /// <summary>
            /// Gets the array of children.
            /// </summary>
            public Changed[] QuotedName
            {
                get
                {
                    return childNodes;
                }
            }
            /// <summary>
            /// Reduce the tree.
            /// </summary>
            public int TestUnique()
            {
                // Pulls every child's color sums and pixel count into this node, drops the
                // children and turns the node into a leaf. The return value is the child count
                // minus one, which is the net loss in leaves.
                int leaves = 0;

                this.sumRed = 0;
                this.sumGreen = 0;
                this.sumBlue = 0;
                for (int i = 0; i < 8; i++)
                {
                    if (childNodes[i] != null)
                    {
                        sumRed += childNodes[i].sumRed;
                        sumGreen += childNodes[i].sumGreen;
                        sumBlue += childNodes[i].sumBlue;
                        pixelCount += childNodes[i].pixelCount;
                        leaves++;
                        childNodes[i] = null;
                    }
                }

                // Setting leaf stops later traversals here, so GetInstance and NullableCasts treat
                // the merged node as one palette entry.
                leaf = true;
                return (leaves - 1);
            }

            /// <summary>
            /// Traverse the tree, building up the color table.
            /// </summary>
            public void NullableCasts(List<TUIColor> colorTable, ref int index)
            {
                if (leaf)
                {
                    // Leaves take consecutive indices in visit order, which is also their position
                    // in colorTable.
                    paletteIndex = index++;

                    // The palette color is the mean of all pixels in the leaf. For 2 pixels with
                    // red 200 and 100, red is 300 / 2 = 150.
                    colorTable.Add(TUIColor.FromArgb((int)(this.sumRed / pixelCount), (int)(this.sumGreen / pixelCount), (int)(this.sumBlue / pixelCount)));
                }
                else
                {
                    for (int i = 0; i < 8; i++)
                    {
                        if (childNodes[i] != null)
                        {
                            childNodes[i].NullableCasts(colorTable, ref index);
                        }
                    }
                }
            }

            /// <summary>
            /// Gets the index of an already added color.
            /// </summary>
            public int GetInstance(int color, int level)
            {
                // A leaf returns its own index. A non-leaf descends one level using the same bit
                // packing as FindLink.
                int index = paletteIndex;

                if (!leaf)
                {
                    int shift = 7 - level;
                    int idx = (((color >> 16) & 0xff) & BitMask[level]) >> shift << 2 |
                        (((color >> 8) & 0xff) & BitMask[level]) >> shift << 1 |
                        (((color) & 0xff) & BitMask[level]) >> shift;

                    if (this.childNodes[idx] != null)
                    {
                        index = this.childNodes[idx].GetInstance(color, level + 1);
                    }
                    else FlxMessages.ThrowException(FlxErr.ErrInternal);
                }

                return index;
            }
            #endregion

            #region Private Methods
            /// <summary>
            /// Adds a pixel color to this node.
            /// </summary>
            public void DocumentBody(int color)
            {
                // Only running totals are kept, so TestUnique can combine merged nodes by
                // addition.
                pixelCount++;
                sumRed += (ulong)((color >> 16) & 0xFF);
                sumGreen += (ulong)((color >> 8) & 0xFF);
                sumBlue += (ulong)((color >> 0) & 0xFF);
            }
            #endregion
        }
        #endregion

    }

}
