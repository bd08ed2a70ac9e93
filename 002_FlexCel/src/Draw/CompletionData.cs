using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// Provides an optimized color map that avoids repeated colors in the palette.
	/// </summary>
	internal class CompletionData
	{
		/// <summary>
		/// A node of the color tree, with the sum of the colors that fall into it.
		/// </summary>
		protected class JsonContract
		{
			/// <summary>
			/// Children of this node. Null for leaves.
			/// </summary>
			private CompletionData.JsonContract[] children;
			/// <summary>
			/// Next reducible node at the same level.
			/// </summary>
			private CompletionData.JsonContract nextReducible;

			/// <summary>
			/// Sum of the red components of the colors in this node.
			/// </summary>
			private ulong red;
			/// <summary>
			/// Sum of the green components of the colors in this node.
			/// </summary>
			private ulong green;
			/// <summary>
			/// Sum of the blue components of the colors in this node.
			/// </summary>
			private ulong blue;
			/// <summary>
			/// Number of colors added to this node.
			/// </summary>
			private uint pixelCount;
			/// <summary>
			/// Only if node is a leaf (no children). Index of the color in the palette.
			/// </summary>
			private int paletteIndex;
			/// <summary>
			/// True if this is a leaf (in palette).
			/// </summary>
			private bool isLeaf;
		
			public JsonContract(int level, int maxLevel, CompletionData owner)
			{
				// A node created at the maximum depth is a leaf at once and counts toward the
				// number of palette colors.
				isLeaf = level == maxLevel;
				red = green = blue = 0;
				pixelCount = 0;
				if (isLeaf) 
				{
					// Counts leaves as they are created, so the reduction loop knows when the
					// palette fits.
					owner.ArrayOfArrays += 1;
					this.nextReducible = null;
					this.children = null;
				} 
				else 
				{
					// Non-leaf nodes are pushed onto the head of their level's reducible chain, so
					// the most recently created node at a level is reduced first.
					this.nextReducible = owner.NewItems[level];
					owner.NewItems[level] = this;
					this.children = new CompletionData.JsonContract[8];
				}
			}

			public void AddServer(int color, int maxLevel, int level, CompletionData owner)
			{
				if (isLeaf) 
				{
					AutoHide(color);
					owner.NoMagic(this);
					return;
				}

				// The child index takes one bit from each of red, green and blue at this level,
				// giving 0 to 7. For example, at level 0 with red 0x80, green 0x00 and blue 0x80,
				// the index is 4 | 0 | 1 = 5.
				int opt = (7 - level);
				int Index =
					(((color >> 16) & 0xff) & Bookmark[level]) >> opt << 2 |
					(((color >> 8) & 0xff) & Bookmark[level]) >> opt << 1 |
					(((color >> 0) & 0xff) & Bookmark[level]) >> opt;

				// Missing children are created on demand, so only the branches that colors
				// actually reach exist.
				CompletionData.JsonContract nextLevel = children[Index];

				if (nextLevel == null) 
				{
					nextLevel = new CompletionData.JsonContract(level + 1, maxLevel, owner);
					children[Index] = nextLevel;
				}

				nextLevel.AddServer(color, maxLevel, level + 1, owner);
			}

			/// <summary>
			/// Next reducible node at the same level.
			/// </summary>
			public CompletionData.JsonContract ExplicitWidth
			{
				get {return nextReducible;}
				set {nextReducible = value;}
			}

			/// <summary>
			/// Children of this node.
			/// </summary>
			public CompletionData.JsonContract[] InputItems
			{
				get {return children;}
			}

			public int UpdateTreeFrom()
			{
				// Counts the merged children, so the return value is how many leaves the tree
				// loses once this node itself becomes a leaf.
				int leaves = 0;

				// The sums are reset here and rebuilt from the children. The pixel count is not
				// reset, but it only grows through leaves, so it is still zero at this point.
				red = green = blue = 0;
				for (int i = 0; i < 8; i++)
				{
					if (children[i] != null)
					{
						red += children[i].red;
						green += children[i].green;
						blue += children[i].blue;
						pixelCount += children[i].pixelCount;
						leaves++;

						// The children are dropped, so lookups for their colors stop at this node
						// and return its palette index.
						children[i] = null;
					}
				}
				isLeaf = true;

				// For example, three leaf children merge into one, so the leaf count drops by 2.
				return leaves - 1;
			}

			public void EvaluateNode(List<TUIColor> palette, ref int index)
			{
				if (isLeaf) 
				{
					// Palette indices follow a depth-first walk over children 0 to 7. A lookup
					// must walk the same tree, with no reduction in between.
					paletteIndex = index++;
					// The palette color is the average of every pixel that reached this leaf. A
					// leaf always has at least one pixel, so the division is never by zero.
					palette.Add(TUIColor.FromArgb((int)(red / pixelCount), (int)(green / pixelCount), (int)(blue / pixelCount))); 
				}
				else
				{
					for (int i = 0; i < 8; i++) 
					{
						if (children[i] != null) 
						{
							children[i].EvaluateNode(palette, ref index);
						}
					}
				}
			}

			public int IsJsonType(int color, int level)
			{
				if (isLeaf) 
				{
					return paletteIndex;
				}

				int shift = 7 - level;

				int index = (((color >> 16) & 0xff) & Bookmark[level]) >> shift << 2 |
					(((color >> 8) & 0xff) & Bookmark[level]) >> shift << 1 |
					(((color >> 0) & 0xff) & Bookmark[level]) >> shift;

				// Every color looked up must have been added first. Otherwise the branch does not
				// exist and an internal error is thrown.
				if (children[index] !=null) 
				{
					return children[index].IsJsonType(color, level + 1);
				}
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return paletteIndex;
				}
			}

			public void AutoHide(int color)
			{
				pixelCount++;
				red += (ulong)((color >> 16) & 0xff);
				green += (ulong)((color >> 8) & 0xff);
				blue += (ulong)((color >> 0) & 0xff);
			}
		}

		/// <summary>
		/// Number of leaves (palette colors) in the tree.
		/// </summary>
		public int ArrayOfArrays
		{
			get 
			{ 
				return numLeaves;
			}
			set
			{
				numLeaves = value;
			}
		}

		/// <summary>
		/// Chains of reducible nodes, one per level.
		/// </summary>
		protected CompletionData.JsonContract[] NewItems
		{
			get {return reducibleNodes;}
		}

		/// <summary>
		/// Keeps track of the last leaf that received a color, so the same color can be added again without walking the tree.
		/// </summary>
		protected void NoMagic(CompletionData.JsonContract leaf)
		{
			lastLeaveOnHold = leaf;
		}
		/// <summary>
		/// One mask per level, from the most significant bit down, so deeper levels tell apart
		/// finer shades.
		/// </summary>
		private static readonly int[] Bookmark = new int[] { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01 };

		/// <summary>
		/// Creates a new color tree.
		/// </summary>
		/// <param name="bitsPerColor">Depth of the tree.</param>
		public CompletionData(int bitsPerColor)
		{
			m_nBitsPerColor = bitsPerColor;
			numLeaves = 0;
			// Holds one chain head per level. Levels 0 to 8 are enough for a depth of up to 8
			// bits.
			reducibleNodes = new CompletionData.JsonContract[9];
			root = new CompletionData.JsonContract(0, m_nBitsPerColor, this);
			lastColor = 0;
			lastLeaveOnHold = null;
		}

		/// <summary>
		/// Adds a color to the tree.
		/// </summary>
		/// <param name="color">The color to add.</param>
		public void SetHint(int color)
		{
			// A run of the same color skips the tree walk and adds straight into the leaf that
			// took it last time.
			if (lastColor == color)
			{
				// The cached leaf is cleared after every reduction, because it may no longer be a
				// leaf. In that case the color goes through the full walk again.
				if (lastLeaveOnHold == null)
				{
					lastColor = color;
					root.AddServer(color, m_nBitsPerColor, 0, this);
				}
				else
				{
					lastLeaveOnHold.AutoHide(color);
				}
			}
			else
			{
				lastColor = color;
				root.AddServer(color, m_nBitsPerColor, 0, this);
			}
			
		}

		/// <summary>
		/// Merges the children of the deepest reducible node into it, making it a leaf.
		/// </summary>
		public void ReflectCoord()
		{
			int i;

			// Find the level to reduce.
			for (i = m_nBitsPerColor - 1; (i > 0) && (reducibleNodes[i] == null); i--) ;

			// Remove all children and make the node a leaf.
			CompletionData.JsonContract pTreeNode = reducibleNodes[i];
			// The reduced node is removed from its chain before it becomes a leaf, so it is never
			// reduced twice.
			reducibleNodes[i] = pTreeNode.ExplicitWidth;
			numLeaves -= pTreeNode.UpdateTreeFrom();
			// The cached leaf may have just been merged into its parent, so later runs of the same
			// color must walk the tree again.
			lastLeaveOnHold = null;
		}

		/// <summary>
		/// Reduces the tree until it has only the desired number of leaves, and returns the palette.
		/// </summary>
		/// <param name="maxColors">Maximum number of colors in the palette.</param>
		public List<TUIColor> GetExtent1(int maxColors)
		{
			// Each pass merges one node, so the leaf count drops until it is no more than
			// maxColors.
			while (ArrayOfArrays > maxColors) 
			{
				ReflectCoord();
			}

			// TestDistinctD gives the right index only after this call, because it numbers the
			// leaves.
			List<TUIColor> colors = new List<TUIColor>(ArrayOfArrays);
			int idx = 0;
			root.EvaluateNode(colors, ref idx);

			return colors;
		}

		/// <summary>
		/// Returns the index of the specified color.
		/// </summary>
		/// <param name="color">Color to search.</param>
		public int TestDistinctD(int color)
		{
			return root.IsJsonType(color, 0);
		}

		private CompletionData.JsonContract root;
		private int m_nBitsPerColor;
		private int numLeaves;
		/// <summary>
		/// Reducible nodes at each level.
		/// </summary>
		private CompletionData.JsonContract[] reducibleNodes; 
		private int lastColor;
		private CompletionData.JsonContract lastLeaveOnHold;
	}

}
