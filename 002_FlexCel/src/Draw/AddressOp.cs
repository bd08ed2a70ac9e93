/*
 * Builds an octree color quantizer: each pixel color is sent down a tree of depth MaxColorBits,
 * one level per bit of red, green and blue starting from the most significant, and each leaf sums
 * the channels of the pixels that reach it. Non-leaf nodes are chained in per-level lists so that,
 * while there are too many leaves, one from the deepest level can be merged into a single leaf.
 * Calls go in order: IListRemove for every pixel, then HandleResize to shrink the tree and build
 * the palette, then DependsOnIis to map a color to its palette index. A one-entry cache skips the
 * walk for runs of one color.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Draw
{
	internal class AddressOp
	{
        private UniqueInput Root;
        /// <summary>
        /// Number of leaves now in the tree; the node constructor raises it through FailCounter and
        /// WriteRecord lowers it.
        /// </summary>
        private int LeafCount;
        /// <summary>
        /// Heads of linked lists, one per level, of non-leaf nodes chained through NextReducible;
        /// nine slots cover levels 0 to 8.
        /// </summary>
        private UniqueInput[] ReducibleNodes;
        /// <summary>
        /// Level at which nodes are leaves; Mask has eight entries, so no more than 8 levels of
        /// bits can be split.
        /// </summary>
        private int MaxColorBits;
        /// <summary>
        /// PreviousNode and PreviousColor remember the leaf that the last walked color reached.
        /// </summary>
        private UniqueInput PreviousNode;
        private int PreviousColor;

		public AddressOp(int maxColorBits)
		{
			MaxColorBits = maxColorBits;
            LeafCount = 0;
            ReducibleNodes = new UniqueInput[9];
            Root = new UniqueInput(0, MaxColorBits, this);
            PreviousColor = 0;
            PreviousNode = null;
		}

        /// <summary>
        /// Adds one pixel. If the color equals the last one and its leaf is cached, only that
        /// leaf's sums change; otherwise the tree is walked from the root, which also refreshes the
        /// cache. PreviousColor starts at 0 with no node, so a first black pixel takes the null
        /// branch and is walked normally.
        /// </summary>
        public void IListRemove(int color)
        {
            if (PreviousColor == color)
            {
                if (PreviousNode == null)
                {
                    PreviousColor = color;
                    Root.GuidToString(color, MaxColorBits, 0, this);
                    return;
                }
                PreviousNode.SplitLines(color);
            }
            else
            {
                PreviousColor = color;
                Root.GuidToString(color, MaxColorBits, 0, this);
            }
        }

		/// <summary>
		/// Merges one non-leaf node into a leaf, taken from the deepest level that still lists one,
		/// searching from MaxColorBits-1 down. The node is unlinked from its list and the leaf
		/// count drops by its children minus one.
		/// </summary>
		public void WriteRecord()
		{
			int reducibleIndex = MaxColorBits - 1;
            for (; reducibleIndex > 0 && ReducibleNodes[reducibleIndex] == null; reducibleIndex--);
            UniqueInput node = ReducibleNodes[reducibleIndex];

            ReducibleNodes[reducibleIndex] = node.NotSerialized;
            LeafCount -= node.CreateVDirApp();
            // The cached leaf may have been one of the merged children, so the cache is dropped
            // and the next color goes through the tree.
            PreviousNode = null;
		}

		/// <summary>
		/// Bit taken from each 8-bit channel at each level, most significant first, so level 0
		/// splits on bit 7.
		/// </summary>
		private static readonly int[] Mask = new int[] {128, 64, 32, 16, 8, 4, 2, 1};

		public int FailCounter
		{
			get {return LeafCount;}
			set{LeafCount = value;}
		}

		protected UniqueInput[] Discount
		{
			get{return ReducibleNodes;}
		}

		protected void IsJsonType(UniqueInput node)
		{
			PreviousNode = node;
		}

		/// <summary>
		/// Reduces until at most maxColors leaves remain, then lists the leaves depth first in
		/// child order 0 to 7, giving each its palette index. DependsOnIis reads those indices, so
		/// this must run first.
		/// </summary>
		public List<TUIColor> HandleResize(int maxColors)
		{
			while (FailCounter > maxColors) WriteRecord();

			List<TUIColor> ret = new List<TUIColor>(FailCounter);
			int paletteIndex = 0;
			Root.EmptyValueTest(ret, ref paletteIndex);
			return ret;
		}

		public int DependsOnIis(int color)
		{
			return Root.GetColorBgra(color, 0);
		}

        protected class UniqueInput
        {
            #region Private Fields
            private bool IsLeaf;
            private UniqueInput[] Children;
            private UniqueInput NextReducible;
            private uint PixelCount;
            private ulong RedSum;
            private ulong GreenSum;
            private ulong BlueSum;
            private int PaletteIndex;

			#endregion

            /// <summary>
            /// A node at level maxColorBits is a leaf and counts toward the owner's leaf total; any
            /// other node is pushed onto the front of its level's reducible list.
            /// </summary>
            public UniqueInput(int level, int maxColorBits, AddressOp owner)
            {
                IsLeaf = level == maxColorBits;
                RedSum = GreenSum = BlueSum = 0;
                PixelCount = 0;
                if (IsLeaf)
                {
                    owner.FailCounter++;

                    NextReducible = null;
                    Children = null;
                }
                else
                {
					NextReducible = owner.Discount[level];
					owner.Discount[level] = this;
					Children = new UniqueInput[8];
                }
            }

            public void GuidToString(int color, int maxColorBits, int level, AddressOp owner)
            {
                if (IsLeaf)
                {
                    SplitLines(color);
                    owner.IsJsonType(this);
                }
                else
                {
                    int shift=7-level;
                    // The index packs this level's bit of red, green and blue as bits 2, 1 and 0.
                    // For 0xFF0080 at level 0, shift is 7: red gives 1, green 0, blue 1, so the
                    // index is 4|0|1 = 5.
                    int childindex = ((color >> 16 & 0xff & Mask[level]) >> shift << 2) | ((color >> 8 & 0xff & Mask[level]) >> shift << 1) | ((color & 0xff & Mask[level]) >> shift);
                    UniqueInput childnode = Children[childindex];
                    if (childnode == null)
                    {
                        childnode = new UniqueInput(level + 1, maxColorBits, owner);
                        Children[childindex] = childnode;
                    }
                    childnode.GuidToString(color, maxColorBits, level + 1, owner);
                }
            }

            public UniqueInput NotSerialized
            {
                get { return NextReducible; }
                set { NextReducible = value; }
            }

            public UniqueInput[] ExpectedUser
            {
                get { return Children; }
            }

            /// <summary>
            /// Folds the children's sums and counts into this node and frees them. Returns children
            /// minus one: merging three leaves into one lowers the leaf count by 2.
            /// </summary>
            public int CreateVDirApp()
            {
                RedSum = GreenSum = BlueSum = 0;

                int reduce = 0;
                for (int i = 0; i < 8; i++)
                {
                    if (Children[i] != null)
                    {
                        RedSum += Children[i].RedSum;
                        GreenSum += Children[i].GreenSum;
                        BlueSum += Children[i].BlueSum;
                        PixelCount += Children[i].PixelCount;
                        reduce++;
                        Children[i] = null;
                    }
                }
                IsLeaf = true;

                return reduce - 1;
            }

            public void EmptyValueTest(List<TUIColor> palette, ref int paletteIndex)
            {
                if (IsLeaf)
                {
                    PaletteIndex = paletteIndex++;
                    // The entry is the integer mean of the pixels that reached this leaf, e.g. a
                    // red sum of 301 over 2 pixels gives 150.
                    palette.Add(TUIColor.FromArgb((int)(RedSum / PixelCount), (int)(GreenSum / PixelCount), (int)(BlueSum / PixelCount)));
                    return;
                }

                for (int i = 0; i < 8; i++)
                {
                    if (Children[i] != null) Children[i].EmptyValueTest(palette, ref paletteIndex);
                }
            }

            /// <summary>
            /// Follows the same child path as GuidToString down to a leaf; a missing child means
            /// the color was never added and is reported as an internal error.
            /// </summary>
            public int GetColorBgra(int color, int level)
            {
                if (IsLeaf) return PaletteIndex;
                int shift = 7 - level;
                int childindex = ((color >> 16 & 0xff & Mask[level]) >> shift << 2) | ((color >> 8 & 0xff & Mask[level]) >> shift << 1) | ((color & 0xff & Mask[level]) >> shift);
                if (Children[childindex] != null)
                {
                    return Children[childindex].GetColorBgra(color, level + 1);
                }

                FlxMessages.ThrowException(FlxErr.ErrInternal);
                return PaletteIndex;
            }
            /// <summary>
            /// Adds one pixel's red, green and blue bytes (bits 16-23, 8-15, 0-7) to the sums;
            /// higher bits are not read.
            /// </summary>
            public void SplitLines(int color)
            {
                PixelCount++;
                RedSum += (uint)((color >> 16) & 0xff);
                GreenSum += (uint)((color >> 8) & 0xff);
                BlueSum += (uint)((color) & 0xff);
            }
		}
	} 
}
