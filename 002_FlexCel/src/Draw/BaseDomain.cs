/*
 * Reduces 24-bit RGB pixels to a small palette with an octree. Each pixel added through
 * i0ff7c87e32fd49d4a98803387a637ad7 walks from the root, taking one bit of red, green and blue per
 * level, down to a leaf at depth MaxColorBits, where channel sums and a pixel count build up.
 * daf86c1fee574438199a9609abe7faf7d merges the deepest inner nodes into leaves until the leaf
 * count (MaxVersion) fits the requested color count. It then numbers the leaves depth-first into
 * averaged palette colors. z23f6676c381a4495b0ce624fe29dee4a walks the same path to a leaf's
 * palette index, so it only works after the palette is built.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Draw
{
	internal class BaseDomain
	{
		/// <summary>
		/// Picks one bit of a channel byte per tree level: level 0 takes the top bit (0x80), level
		/// 7 the lowest.
		/// </summary>
		private static readonly int[] Mask =
		{
			0x80, 0x40, 0x20, 0x10, 0x8, 0x4, 0x2, 0x1
		};

		protected class StringMapper
		{
			private bool IsLeaf;
			private uint PixelCount; 
			private ulong RedSum; 
			private ulong GreenSum; 
			private ulong BlueSum; 
			private readonly StringMapper[] Children;
			private StringMapper NextReducibleNode;
			private int PaletteIndex;

			/// <summary>
			/// A node at depth ColorBits is a leaf and raises the tree's leaf count. Any shallower
			/// node is pushed onto the front of its level's reducible list, so the most recently
			/// created node at that level is merged first.
			/// </summary>
			public StringMapper(int Level, int ColorBits, BaseDomain Octree)
			{
				IsLeaf = Level == ColorBits;
				RedSum = GreenSum = BlueSum = 0;
				PixelCount = 0;
				if (IsLeaf)
				{
					Octree.MaxVersion++;
					NextReducibleNode = null;
					Children = null;
				}
				else
				{
					NextReducibleNode = Octree.ReducibleNodes[Level];
					Octree.ReducibleNodes[Level] = this;
					Children = new StringMapper[8];
				}
			}

			public void AddColor(int Pixel, int ColorBits, int Level, BaseDomain Octree)
			{
				if (IsLeaf)
				{
					Increment(Pixel);
					Octree.SetPreviousNode(this);
					return;
				}

				// Builds a child index 0..7 from the red, green and blue bits of this level. For
				// example, pixel 0xFF0080 at level 0 has red bit 1 (4), green bit 0 and blue bit 1
				// (1), giving child 5.
				int Shift = 7 - Level;
				int Index = ((((Pixel >> 16) & 0xFF) & Mask[Level]) >> Shift << 2) |
					((((Pixel >> 8) & 0xFF) & Mask[Level]) >> Shift << 1) |
					((((Pixel) & 0xFF) & Mask[Level]) >> (Shift));

				StringMapper node = Children[Index];
				if (node == null)
				{
					node = new StringMapper(Level + 1, ColorBits, Octree);
					Children[Index] = node;
				}
				node.AddColor(Pixel, ColorBits, Level + 1, Octree);
			}

			public StringMapper NextReducible
			{
				set { NextReducibleNode = value; }
				get { return NextReducibleNode; }
			}

			public StringMapper[] ChildNodes
			{
				get {return Children;}
			}

			/// <summary>
			/// Folds every child's sums and counts into this node and drops the children, so it
			/// becomes a leaf. Merging k children removes k leaves and adds this one, so the leaf
			/// count falls by k−1.
			/// </summary>
			public int Reduce()
			{
				GreenSum = BlueSum = RedSum = 0;
				int ChildCount = 0;
				for (int i = 0; i < 8; i++)
				{
					if (Children[i] != null)
					{
						RedSum += Children[i].RedSum;
						GreenSum += Children[i].GreenSum;
						BlueSum += Children[i].BlueSum;
						PixelCount += Children[i].PixelCount;
						ChildCount++;
						Children[i] = null;
					}
				}
				IsLeaf = true;
				return ChildCount - 1;
			}

			/// <summary>
			/// Visits leaves in child order 0..7, assigning consecutive indexes. Each entry is the
			/// leaf's sum divided by its pixel count, so the palette order matches the depth-first
			/// leaf order.
			/// </summary>
			public void ConstructPalette(List<TUIColor> Palette, ref int Index)
			{
				if (IsLeaf)
				{
					PaletteIndex = Index++;
					Palette.Add(TUIColor.FromArgb((int)(RedSum/PixelCount), (int)(GreenSum/PixelCount), (int)(BlueSum/PixelCount)));
					return;
				}

				for (int i = 0; i < 8; i++)
				{
					if (Children[i] != null)
					{
						Children[i].ConstructPalette(Palette, ref Index);
					}
				}
			}

			/// <summary>
			/// Follows the same bit path as AddColor down to the leaf that now holds this color. A
			/// color whose path is missing was never added, and that raises an internal error.
			/// </summary>
			public int GetPaletteIndex(int Pixel, int Level)
			{
				int Result = PaletteIndex;
				if (!IsLeaf)
				{
					int Shift = 7 - Level;
					int Index = ((((Pixel >> 16) & 0xFF) & Mask[Level]) >> Shift << 2) |
						((((Pixel >> 8) & 0xFF) & Mask[Level]) >> Shift << 1) |
						((((Pixel) & 0xFF) & Mask[Level]) >> (Shift));

					if (Children[Index] != null)
					{
						Result = Children[Index].GetPaletteIndex(Pixel, Level + 1);
					}
					else FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
				return Result;
			}

			public void Increment(int Pixel)
			{
				PixelCount++;
				RedSum += (uint)((Pixel >> 16) & 0xFF);
				GreenSum += (uint)((Pixel >> 8) & 0xFF);
				BlueSum += (uint)((Pixel) & 0xFF);
			}
		}

		private readonly StringMapper Root;
		private int LeafCount;
		private readonly StringMapper[] ReducibleNodeList;
		private readonly int MaxColorBits;
		private StringMapper PreviousNode;
		private int PreviousColor;

		public BaseDomain(int aMaxColorBits)
		{
			MaxColorBits = aMaxColorBits;
			LeafCount = 0;
			ReducibleNodeList = new StringMapper[9];
			Root = new StringMapper(0, MaxColorBits, this);
			PreviousColor = 0;
			PreviousNode = null;
		}

		/// <summary>
		/// Repeats of the previous color skip the tree walk and bump the cached leaf directly.
		/// </summary>
		public void i0ff7c87e32fd49d4a98803387a637ad7(int Pixel)
		{
			if (PreviousColor != Pixel)
			{
				PreviousColor = Pixel;
				Root.AddColor(Pixel, MaxColorBits, 0, this);
			}
			else
			{
				// At the start the cached color is 0 and no leaf is cached, so a first pixel of 0
				// must still go through the full walk.
				if (PreviousNode == null)
				{
					PreviousColor = Pixel;
					Root.AddColor(Pixel, MaxColorBits, 0, this);
				}
				else
				{
					PreviousNode.Increment(Pixel);
				}
			}
		}

		public void p0aa4d5f620f442fda005b245f5d7dc99()
		{
			int i = MaxColorBits - 1;
			// Scans from the deepest inner level upward for a non-empty list. If levels
			// MaxColorBits−1 down to 1 are all empty, it ends at index 0, the root.
			for (; i > 0 && ReducibleNodeList[i] == null; i--);
			StringMapper Node = ReducibleNodeList[i];
			ReducibleNodeList[i] = Node.NextReducible;
			LeafCount -= Node.Reduce();
			// The cached leaf may have just been merged away, so the next repeated color must walk
			// the tree again.
			PreviousNode = null;
		}

		public int MaxVersion { get { return LeafCount; } set { LeafCount = value; } }

		protected StringMapper[] ReducibleNodes {get {return ReducibleNodeList;}}
		protected void SetPreviousNode(StringMapper Node) { PreviousNode = Node;}

		/// <summary>
		/// Merges nodes one at a time until at most ColorCount leaves remain. The palette list is
		/// then sized to the remaining leaf count.
		/// </summary>
		public System.Collections.Generic.List<TUIColor> daf86c1fee574438199a9609abe7faf7d(int ColorCount)
		{
			while (MaxVersion > ColorCount)
			{
				p0aa4d5f620f442fda005b245f5d7dc99();
			}

			List<TUIColor> Palette = new List<TUIColor>(MaxVersion);

			int Index = 0;
			Root.ConstructPalette(Palette, ref Index);

			return Palette;
		}

		public int z23f6676c381a4495b0ce624fe29dee4a(int Pixel)
		{
			return Root.GetPaletteIndex(Pixel, 0);
		}
	}
}
