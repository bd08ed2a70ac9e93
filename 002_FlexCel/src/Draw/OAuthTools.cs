/*
 * Reduces image colors to a palette with an octree whose nodes split 24-bit RGB by one bit per
 * channel per level. Each pixel goes in through NoEvents3 and adds to a leaf's sums. BeginLoad
 * then merges the deepest reducible nodes until LeafCount is at most the requested count, and it
 * numbers the leaves in tree order. ReadInto relies on those numbers, so it must be called after
 * BeginLoad. The shared state is LeafCount, one linked list of non-leaf nodes per level, and a
 * cache of the last color and its leaf.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// Octree used to reduce the colors of an image to a palette.
	/// </summary>
	internal class OAuthTools
	{
		private static readonly int[] Mask = {128, 64, 32, 16, 8, 4, 2, 1};
		private TopicSender Root;
		private int LeafCount;
		private TopicSender[] ReducibleNodes;
		private int MaxColorBits;
		private TopicSender PreviousNode;
		private int PreviousColor;

		protected class TopicSender
		{
			private bool IsLeaf;
			private uint PixelCount;
			private ulong Red;
			private ulong Green;
			private ulong Blue;
			private TopicSender[] Children;
			private TopicSender NextReducible;
			private int PaletteIndex;
			public TopicSender(int Level, int ColorBits, OAuthTools Octree)
			{
				IsLeaf = Level == ColorBits;
				Red = Green = Blue = 0;
				PixelCount = 0;
				if (IsLeaf)
				{
					Octree.LeafCount++;
					NextReducible = null;
					Children = null;
				}
				else
				{
					// Pushes each new non-leaf node onto its level's list through NextReducible,
					// so SetCaretPos pops the most recently created node at that level.
					NextReducible = Octree.ReducibleNodes[Level];
					Octree.ReducibleNodes[Level] = this;
					Children = new TopicSender[8];
				}
			}

			public void ColumnText16(int Rgb, int ColorBits, int Level, OAuthTools Octree)
			{
				if (IsLeaf)
				{
					FillProperty(Rgb);
					Octree.GetStartOfDay(this);
				}
				else
				{
					int shift = 7 - Level;
					// The child index takes the bit at this Level from each channel: red becomes
					// bit 2, green bit 1 and blue bit 0. At Level 0, 0xFF0000 gives 0x80>>5 = 4.
					int j = ((Rgb >> 16) & 0xff & Mask[Level]) >> (shift - 2) |
					((Rgb >> 8) & 0xff & Mask[Level]) >> (shift - 1) |
					((Rgb & 0xff & Mask[Level])) >> shift;
					TopicSender child = Children[j];
					if (child == null)
					{
						child = new TopicSender(Level + 1, ColorBits, Octree);
						Children[j] = child;
					}

					child.ColumnText16(Rgb, ColorBits, Level + 1, Octree);
				}
			}

			public TopicSender LineNumbers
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

			public TopicSender[] Denominator
			{
				get
				{
					return Children;
				}
			}

			/// <summary>
			/// Folds the children's sums and pixel counts into this node and turns it into a leaf.
			/// It returns the children removed minus one, which is the net drop in leaves: three
			/// children give 2.
			/// </summary>
			public int WriteTask()
			{
                Red = Green = Blue = 0;
				int count = 0;
				for (int i = 0; i < 8; i++)
				{
					if (Children[i] != null)
					{
						Red += Children[i].Red;
						Green += Children[i].Green;
						Blue += Children[i].Blue;
						PixelCount += Children[i].PixelCount;
						count++;
						Children[i] = null;
					}
				}
				IsLeaf = true;
				return count - 1;
			}

			public void CreateProperty(List<TUIColor> Palette, ref int Index)
			{
				if (IsLeaf)
				{
					PaletteIndex = Index++;
					// The palette entry is the average of the pixels gathered in this leaf.
					Palette.Add(TUIColor.FromArgb((int)(Red / PixelCount), (int)(Green / PixelCount), (int)(Blue / PixelCount)));
				}
				else
				{
					for (int i = 0; i < 8; i++)
					{
						if (Children[i] != null)
						{
							Children[i].CreateProperty(Palette, ref Index);
						}
					}
				}
			}

			/// <summary>
			/// Repeats the descent used on insert, so a color never added reaches a missing child
			/// and raises an internal error.
			/// </summary>
			public int ShouldExist(int Rgb, int Level)
			{
				int lastIndex = PaletteIndex;
				if (!IsLeaf)
				{
					int shift = 7 - Level;
					int j = ((Rgb >> 16) & 0xff & Mask[Level]) >> (shift - 2) |
						((Rgb >> 8) & 0xff & Mask[Level]) >> (shift - 1) |
						((Rgb & 0xff & Mask[Level]) >> shift);
					if (Children[j] != null)
					{
						lastIndex = Children[j].ShouldExist(Rgb, Level + 1);
					}
					else
					{
						FlxMessages.ThrowException(FlxErr.ErrInternal);
					}
				}
				return lastIndex;
			}

			public void FillProperty(int Rgb)
			{
				PixelCount++;
				Red += (uint)((Rgb >> 16) & 0xff);
				Green += (uint)((Rgb >> 8) & 0xff);
				Blue += (uint)(Rgb & 0xff);
			}
		}

		public OAuthTools(int ColorBits)
		{
			MaxColorBits = ColorBits;
			LeafCount = 0;
			// Has one slot for each depth, 0 to 8.
			ReducibleNodes = new TopicSender[9];
			Root = new TopicSender(0, MaxColorBits, this);
			PreviousColor = 0;
			PreviousNode = null;
		}

		public void NoEvents3(int Rgb)
		{
			// A repeat of the last color adds straight to its cached leaf and skips the descent.
			// The cache starts as color 0 with no node, so a first black pixel still goes through
			// the tree.
			if (PreviousColor == Rgb)
			{
				if (PreviousNode == null)
				{
					PreviousColor = Rgb;
					Root.ColumnText16(Rgb, MaxColorBits, 0, this);
				}
				else
				{
					PreviousNode.FillProperty(Rgb);
				}
			}
			else
			{
				PreviousColor = Rgb;
				Root.ColumnText16(Rgb, MaxColorBits, 0, this);
			}
		}

		public void SetCaretPos()
		{
			// Starts at the deepest non-leaf level and climbs to the first non-empty list; the
			// loop never goes below 0, so the root is merged last.
			int level = MaxColorBits - 1;
			for (; level > 0 && ReducibleNodes[level] == null; level--)
			{
			}
			TopicSender node = ReducibleNodes[level];

			ReducibleNodes[level] = node.LineNumbers;
			LeafCount -= node.WriteTask();
            // Merging can remove the cached leaf, so the cache is cleared.
            PreviousNode = null;
		}

		public int InvalidDSig // Number of leaf nodes
		{
			get { return LeafCount; }
			set { LeafCount = value; }
		}

		protected TopicSender[] IndentEnumBody
		{
			get { return ReducibleNodes; }
		}

		protected void GetStartOfDay(TopicSender Node)
		{
			PreviousNode = Node;
		}

        /// <summary>
        /// Each SetCaretPos call lowers LeafCount by its merge result, and the loop stops once the
        /// count fits the requested number.
        /// </summary>
        public List<TUIColor> BeginLoad(int ColorCount) // Calculates the colors of the palette.
		{
			while (InvalidDSig > ColorCount)
			{
				SetCaretPos();
			}
			List<TUIColor> ret = new List<TUIColor>(InvalidDSig);
			int j = 0;
			Root.CreateProperty(ret, ref j);
			return ret;
		}

		public int ReadInto(int Rgb)
		{
			return Root.ShouldExist(Rgb, 0);
		}
	}
}
