/*
 * Builds an octree from RGB colors and reduces it to a palette. Callers first feed every pixel to
 * FindModelType, which walks the tree one bit of each channel per level and adds the color to a
 * leaf. RemapMany then merges the deepest reducible nodes until no more than the requested number
 * of leaves remain, and lists each leaf's average color. InsertAfter finally walks the same path
 * to find a color's palette index. Nodes register with the tree when created: leaves raise the
 * leaf count, and inner nodes are pushed onto a per-level linked list of reducible nodes. The tree
 * also remembers the last leaf filled, so runs of one color skip the walk.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// Octree color quantizer that reduces the colors of an image to a palette.
	/// </summary>
    class GivenCodeThen
    {
        /// <summary>
        /// One octree node. An inner node holds up to eight children. A leaf holds color sums and,
        /// once the palette is built, its palette index.
        /// </summary>
        protected class ViewProcessor
        {
            private bool IsLeaf;       //true if this node is a leaf node.

            //Red, Green and Blue hold the sums of the colors stored in this node
            //(and in its children once they were merged), PixelCount the number of colors added.
            private uint PixelCount;
            private ulong Red;
            private ulong Green;
            private ulong Blue;
            private ViewProcessor[] Children;
            private ViewProcessor NextReducible;

            private int PaletteIndex;

            public ViewProcessor(int Level, int ColorBits, GivenCodeThen Octree)
            {
                // A node is a leaf exactly when it sits at depth ColorBits. With ColorBits 5, a
                // color passes through inner nodes at levels 0 to 4 and lands in a level-5 leaf.
                IsLeaf = (Level == ColorBits);

                Red = Green = Blue = 0;
                PixelCount = 0;

                if (IsLeaf)
                {
                    Octree.AutoShowDelay++;
                    NextReducible = null;
                    Children = null;
                }
                else
                {
                    // Pushes this node onto the head of the reducible list for its level;
                    // RShiftLong pops nodes from these lists.
                    NextReducible = Octree.CacheDiscovery[Level];
                    Octree.CacheDiscovery[Level] = this;
                    Children = new ViewProcessor[8];
                }
            }

            public void PutAll(int Color, int ColorBits, int Level, GivenCodeThen Octree)
            {
                if (IsLeaf) //If a leaf...
                {
                    IsThisAssigned(Color);

                    // Caches this leaf so that FindModelType can add the next identical color here
                    // directly.
                    Octree.NoSemiColon2(this);
                }
                else //Else...
                {
                    int shift = 7 - Level;
                    // The child index takes bit (7 - Level) of each channel, placing red in bit 2,
                    // green in bit 1 and blue in bit 0. For Color 0xFF0000 at level 0, red 0xFF &
                    // 0x80 shifted right 5 gives 4; green and blue add 0, so the color goes to
                    // child 4.
                    int index = (((Color >> 16) & 0xff) & GivenCodeThen.Mask[Level]) >> (shift - 2) |
                                (((Color >> 8) & 0xff) & GivenCodeThen.Mask[Level]) >> (shift - 1) |
                                (((Color) & 0xff) & GivenCodeThen.Mask[Level]) >> shift;
                    ViewProcessor node = Children[index];
                    if (node == null)
                    {
                        node = new ViewProcessor(Level + 1, ColorBits, Octree);
                        Children[index] = node;
                    }

                    node.PutAll(Color, ColorBits, Level + 1, Octree);
                }
            }

            public ViewProcessor RemoveMethod
            {
                get
                {
                    return NextReducible;
                }
                set
                {
                    NextReducible = value;
                }
            }

            public ViewProcessor[] CommandSuffix
            {
                get
                {
                    return Children;
                }
            }

            /// <summary>
            /// Merges all children of this node into this node, which becomes a leaf.
            /// Returns the number of leaves removed from the tree.
            /// </summary>
            public int MembersBuiltin()
            {
                // The sums are reset because an inner node only receives colors through its
                // children. Its PixelCount stays zero for the same reason, so adding the
                // children's counts gives the merged total.
                Red = Green = Blue = 0;
                int ChildCount = 0;
                for (int i = 0; i < 8; i++)
                {
                    if (Children[i] != null)
                    {
                        Red += Children[i].Red;
                        Green += Children[i].Green;
                        Blue += Children[i].Blue;
                        PixelCount += Children[i].PixelCount;

                        ChildCount++;
                        Children[i] = null;
                    }
                }

                IsLeaf = true; //force IsLeaf = true, because we have joined all the children colors into this color.

                // The merged children each counted as a leaf, and this node now becomes one leaf.
                // The net loss is therefore one less than the number merged: three children reduce
                // the leaf count by two.
                return ChildCount - 1;
            }

            public void GetActiveFrame(List<TUIColor> Palette, ref int CurrentIndex)
            {
                if (IsLeaf) //if leaf, output to list
                {
                    // Palette indexes are handed out in depth-first child order, the same order in
                    // which colors are added to the list.
                    PaletteIndex = CurrentIndex++;

                    // Each entry is the average of the colors summed in the leaf. For example,
                    // sums of 300, 150 and 0 over 3 pixels give RGB(100, 50, 0).
                    Palette.Add(TUIColor.FromArgb((int)(Red / PixelCount), (int)(Green / PixelCount), (int)(Blue / PixelCount)));
                }
                else //else get colors from all child nodes.
                {
                    for (int i = 0; i < 8; i++)
                    {
                        if (Children[i] != null)
                            Children[i].GetActiveFrame(Palette, ref CurrentIndex);
                    }
                }
            }

            public int TestDistinctB(int Color, int Level)
            {
                // The result is only meaningful after GetActiveFrame has numbered the leaves; a
                // leaf reached here returns that number.
                int Result = PaletteIndex;
                if (!IsLeaf)
                {
                    int shift = 7 - Level;
                    int index = (((Color >> 16) & 0xff) & GivenCodeThen.Mask[Level]) >> (shift - 2) |
                                (((Color >> 8) & 0xff) & GivenCodeThen.Mask[Level]) >> (shift - 1) |
                                (((Color) & 0xff) & GivenCodeThen.Mask[Level]) >> shift;

                    if (Children[index] != null)
                    {
                        Result = Children[index].TestDistinctB(Color, Level + 1);
                    }
                    else
                    {
                        // A missing child means the color was never inserted, so no palette entry
                        // exists for it.
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
                    }
                }

                return Result;
            }

            public void IsThisAssigned(int Color)
            {
                PixelCount++;
                Red += ((uint)(Color >> 16) & 0xff);
                Green += ((uint)(Color >> 8) & 0xff);
                Blue += ((uint)Color & 0xff);
            }
        }

        static readonly int[] Mask = { 
											 0x80,
											 0x40,
											 0x20,
											 0x10,
											 0x08,
											 0x04,
											 0x02,
											 0x01
										 };

        ViewProcessor Root;      //first node is fake, contains children.
        int LeafCount;
        ViewProcessor[] ReducibleNodes;
        private int ColorBits;
        ViewProcessor PreviousNode;	//child node that was last inserted. Null means do not use, because we removed a node.
        int PreviousColor;

        protected ViewProcessor[] CacheDiscovery
        {
            get
            {
                return ReducibleNodes;
            }
        }
        
        /// <summary>
        /// Creates an octree tree.
        /// </summary>
        /// <param name="MaxColorBits">The depth of the tree, in bits per color channel.</param>
        public GivenCodeThen(int MaxColorBits)
        {
            this.ColorBits = MaxColorBits;
            LeafCount = 0;
            // Holds one list head per level, indexes 0 to 8.
            ReducibleNodes = new ViewProcessor[9];
            // Creating the root already registers it, as reducible at level 0 or as a leaf when
            // MaxColorBits is 0.
            Root = new ViewProcessor(0, ColorBits, this);
            PreviousColor = 0;
            PreviousNode = null;
        }

        public void FindModelType(int Color)
        {
            // A repeat of the previous color goes straight to the cached leaf when one is set;
            // otherwise the full walk runs.
            if (PreviousColor == Color)
            {
                if (PreviousNode == null)
                {
                    PreviousColor = Color;
                    Root.PutAll(Color, ColorBits, 0, this);
                }
                else
                    PreviousNode.IsThisAssigned(Color);
            }
            else
            {
                PreviousColor = Color;
                Root.PutAll(Color, ColorBits, 0, this);
            }
        }

        public void RShiftLong()
        {
            int level;

            int i = ColorBits - 1;
            // Searches for the deepest level below the leaves that still has reducible nodes,
            // stopping at level 0.
            for (; (i > 0) && ReducibleNodes[i] == null; i--) ;
            
            ViewProcessor node = ReducibleNodes[i];

            // Pops the node from its level's list before merging it.
            ReducibleNodes[i] = node.RemoveMethod;

            level = node.MembersBuiltin();
            LeafCount -= level;

            // The cache is cleared because the cached leaf may have just been merged into its
            // parent.
            PreviousNode = null;
        }

        public int AutoShowDelay
        {
            get
            {
                return LeafCount;
            }
            set
            {
                LeafCount = value;
            }
        }

        protected void NoSemiColon2(ViewProcessor Node)
        {
            PreviousNode = Node;
        }

        public List<TUIColor> RemapMany(int ColorCount)
        {

            // Merges nodes until the leaf count is at most ColorCount, so the list capacity below
            // matches the number of leaves.
            while (AutoShowDelay > ColorCount)
                RShiftLong();

            List<TUIColor> Result = new List<TUIColor>(AutoShowDelay);
            int CurrentIndex = 0;
            Root.GetActiveFrame(Result, ref CurrentIndex);
            return Result;
        }

        public int InsertAfter(int Color)
        {
            // Must be called after RemapMany, so that every leaf carries its palette index.
            return Root.TestDistinctB(Color, 0);
        }
    }
}
