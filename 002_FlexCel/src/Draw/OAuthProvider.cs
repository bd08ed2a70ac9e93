/*
 * Quantizes colors with an octree. RaiseChanged adds one color per call, descending one level per
 * channel bit from the top, and the leaves at maxLevel sum the channels and count pixels. Non-leaf
 * nodes of each level are chained through next into reducibleNodes, and IsOwnerOf folds the
 * deepest one into a leaf. WriteTypeID reduces the tree until at most stopAt leaves remain, then
 * builds the averaged palette and numbers the leaves; Operation then maps a color to its palette
 * index.
 */
#pragma warning disable 1591
#pragma warning disable 1572

#region using

using System.Collections.Generic;
using FlexCel.Core;

#endregion

namespace FlexCel.Draw
{
	internal class OAuthProvider
	{
		#region Members
		readonly CachedResponse root;
		int leafCount;
		readonly CachedResponse [] reducibleNodes;
		readonly int maxLevel;
		/// <summary>
		/// lastLeaf and lastColor send a repeated color straight to the leaf it reached last time.
		/// </summary>
		CachedResponse lastLeaf;
		int lastColor;

        readonly static int[] LevelMasks = new int[] { 0x80, 0x40, 0x20, 0x10, 8, 4, 2, 1 }; //128, 64, 32, 16, 8, 4, 2, 1.

		#endregion

		#region Constructors
		public OAuthProvider(int maxLevel)
		{
			this.maxLevel = maxLevel;
			leafCount = 0;
			reducibleNodes = new CachedResponse[9];
			root = new CachedResponse(0, this.maxLevel, this);
			lastColor = 0;
			lastLeaf = null;
		}
		#endregion

		#region Update,Compress
		public void RaiseChanged(int color)
		{
			// The fast path needs a remembered leaf. lastLeaf is null at the start and after each
			// reduction, so the full descent runs then.
			if (lastColor == color)
			{
				if (lastLeaf == null)
				{
					lastColor = color;
					root.ToCommand(color, maxLevel, 0, this);
				}
				else 
				{
					lastLeaf.ReadStringInfo(color);
				}
			}
			else
			{
				lastColor = color;
				root.ToCommand(color, maxLevel, 0, this);
			}
		}

		public void IsOwnerOf()
		{
			// Starts one level above the leaves and moves up to the deepest level that still holds
			// a non-leaf node; such nodes have only leaf children.
			int level = maxLevel -1;
		
			while (level > 0 && reducibleNodes[level] == null) level--;
			
			CachedResponse node = reducibleNodes[level];
			reducibleNodes[level] = node.TestProperty1;
			// A node with k children becomes one leaf, so the count drops by k-1, e.g. 3 children
			// lower it by 2.
			leafCount -= node.NameStartsWith();
			// The remembered leaf may have just been merged away.
			lastLeaf = null;
		}
		#endregion 

		#region Properties
		public int BuildingEngine
		{
			get {return leafCount;}
			set {leafCount = value;}
		}

		protected CachedResponse [] KeepRule
		{
			get{return reducibleNodes;}
		}

		protected void GetMembers(CachedResponse leaf)
		{
			lastLeaf = leaf;
		}
		#endregion

        #region Uncompress
        public List<TUIColor> WriteTypeID(int stopAt)
		{
			while (BuildingEngine > stopAt) IsOwnerOf();

			List<TUIColor> result = new List<TUIColor>(BuildingEngine);
			int initialPos = 0;
			root.PostAsync(result, ref initialPos);
			return result;
		}

        public int Operation(int color)
        {
            return root.VariablesTest1(color, 0);
        }
        #endregion

		#region Nested type: CachedResponse

		protected class CachedResponse
		{
			#region Members
			bool isLeaf;
            private uint pixelCount;
            private ulong redSum;
            private ulong greenSum;
            private ulong blueSum;

            private readonly CachedResponse[] children;

			CachedResponse next;
			int paletteIndex;
			#endregion

			#region Constructors
			public CachedResponse(int level, int maxLevel, OAuthProvider quadTree)
			{
				// A new leaf raises the provider's leaf count; a new non-leaf is pushed onto the
				// front of its level's list.
				isLeaf = level == maxLevel;

				redSum = greenSum = blueSum = 0;
				pixelCount = 0;

				if (isLeaf)
				{
					quadTree.BuildingEngine++;
					next = null;
					children = null;
				}
				else 
				{
					next = quadTree.KeepRule[level];
					quadTree.KeepRule[level] = this;
					children = new CachedResponse[8];
				}
			}
			#endregion

			#region Update, Compress
			public void ToCommand(int color, int maxLevel, int level, OAuthProvider quadTree)
			{
				if (isLeaf)
				{
					ReadStringInfo(color);
					quadTree.GetMembers(this);
                    return;
				}
				
				// The child slot packs this level's red, green and blue bits as bits 2, 1 and 0.
				// Example: at level 0, color 0x80FF01 gives slot 6.
				int shift = (7 - level);
				int pos = (((color >> 16) & 0xff & LevelMasks[level]) >> shift << 2)
					| (((color >> 8) & 0xff & LevelMasks[level]) >> shift << 1)
					| ((color & 0xff & LevelMasks[level]) >> shift);
				
				CachedResponse branch = children[pos];

				if (branch == null) 
				{
					branch = new CachedResponse(level + 1, maxLevel, quadTree);
					children[pos] = branch;
				}
				branch.ToCommand(color, maxLevel, level + 1, quadTree);
			}

			public CachedResponse  TestProperty1
			{
				get {return next;}
				set {next = value;}
			}

			public CachedResponse[] IsRetargetable
			{
				get {return children;}
			}

			public int NameStartsWith()
			{
				redSum = greenSum = blueSum = 0;

				int count = 0;
				
				for (int i = 0; i < 8; i++)
				{
					if (children[i] != null)
					{
						redSum += children[i].redSum;
						greenSum += children[i].greenSum;
						blueSum += children[i].blueSum;
						pixelCount += children[i].pixelCount;

						count++;
						children[i] = null;
					}
				}
				isLeaf = true;
				return count -1;
			}

			public void PostAsync(List<TUIColor> colors, ref int pos)
			{
				if (isLeaf)
				{
					paletteIndex = pos++;
					// Each entry is the leaf's average, e.g. redSum 300 over 2 pixels gives red
					// 150; leaves are numbered in depth-first child order.
					colors.Add(TUIColor.FromArgb((int)(redSum / pixelCount), (int)(greenSum / pixelCount), (int)(blueSum / pixelCount)));
					return;
				}

				for (int i = 0; i < 8; i++)
				{
					if (children[i] != null)
						children[i].PostAsync(colors, ref pos);
				}
			}

			public int VariablesTest1(int color, int level)
			{
				// paletteIndex is set only by PostAsync. A missing child means no color added
				// earlier took this path, which is reported as ErrInternal.
				int ret = paletteIndex;
				
				if (!isLeaf)
				{
					int shift = (7 - level);
					int pos = (((color >> 16) & 0xff & LevelMasks[level]) >> shift << 2)
						| (((color >> 8) & 0xff & LevelMasks[level]) >> shift << 1)
						| ((color & 0xff & LevelMasks[level]) >> shift);
					
					if (children[pos] != null) ret = children[pos].VariablesTest1(color, level + 1);
					else FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
				
				return ret;
			}

			public void ReadStringInfo(int color)
			{
				pixelCount += 1;
				redSum += (ulong)((color >> 16) & 0xff);
				greenSum += (ulong)((color >> 8) & 0xff);
				blueSum += (ulong)((color) & 0xff);
			}
			#endregion
		}
		#endregion
	}
}
