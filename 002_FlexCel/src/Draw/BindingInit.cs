/*
 * Reduces the colors of an image with an octree. Each added color goes down one level per bit of
 * its red, green and blue bytes, highest bit first, and the leaves sum the channels of the pixels
 * that reach them. Every inner node is also pushed onto a list for its level. Reduction pops the
 * deepest listed node and merges its children into it, lowering the leaf count until it fits the
 * requested palette. Calls must come in order: add all pixels, then build the palette, then look
 * up indices, because lookups read the palette index each leaf receives while the palette is
 * built.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary> 
	/// This class is responsible to quantize the colors on a image.
	/// It uses a Octree algorithm.
	/// </summary>
	internal class BindingInit
	{
        private readonly InstallBuilder Root;
		private readonly int MaxDepth;
		private int FLeafCount;
		/// <summary>
		/// Heads of the per-level lists of inner nodes, linked through PropertyList; a node is
		/// pushed onto the head of its level's list when it is created.
		/// </summary>
		private readonly InstallBuilder[] ReducibleNodes;
        /// <summary>
        /// Leaf reached by the last added color, so a run of equal colors skips the tree walk.
        /// </summary>
        private InstallBuilder PreviousNode;
		private int PreviousColor;

		public BindingInit(int maxDepth)
		{
			MaxDepth = maxDepth;
			FLeafCount = 0;
            ReducibleNodes = new InstallBuilder[9];
            Root = new InstallBuilder(0, MaxDepth, this);
			PreviousColor = 0;
			PreviousNode = null;
		}

		public void AddCustom(int color)
		{
			// A repeat of the last color reuses the cached leaf. With no cached leaf (at start,
			// where PreviousColor is 0, or after a reduction) it walks the tree instead.
			if (PreviousColor == color)
			{
				if (PreviousNode == null)
				{
					PreviousColor = color;
					Root.TestCountOne(color, MaxDepth, 0, this);
				}
				else
				{
					PreviousNode.VisitAggregate(color);
				}
			}
			else
			{
				PreviousColor = color;
				Root.TestCountOne(color, MaxDepth, 0, this);
			}
		}


		public void SaveSession()
		{
			int i = MaxDepth-1;
			// Finds the deepest level that still has a listed node, so the finest detail is merged
			// first.
			for (; i>0 && (ReducibleNodes[i]==null); i--);
            InstallBuilder nb = ReducibleNodes[i];
			ReducibleNodes[i]=nb.PropertyList;
			// Merging ct children into one leaf removes ct-1 leaves; for example, 3 children lower
			// the count by 2.
			FLeafCount -= nb.GetRuleSet();
			// The cached leaf may have just been merged away, so the next color must walk the tree
			// again.
			PreviousNode = null;
		}

		public int ContinueToken
		{
			get {return FLeafCount;}
			set {FLeafCount = value;}
		}

		protected InstallBuilder[] EpochId{get{return ReducibleNodes;}}

		protected void NotNullSubtype(InstallBuilder node)
		{
			PreviousNode = node;
		}
        /// <summary>
        /// Bit tested at each level, highest first; eight entries cover levels 0 to 7.
        /// </summary>
        private static readonly int[] Mask = new int[] { 0x80, 0x40, 0x20, 0x10, 0x8, 0x4, 0x2, 0x1};   

		/// <summary>
		/// Reduces the tree to at most the given number of colors and returns the color table.
		/// The index of a color in the table can be retrieved by calling the method AsExpando.
		/// </summary> 
		public List<TUIColor> AddSegment(int maxColors)
		{
			while(ContinueToken>maxColors) 
			{
				SaveSession();
			}
            List<TUIColor> ColorTable = new List<TUIColor>(ContinueToken);
			int idx = 0;
            // Walks the leaves in child order, giving each one the next palette index and its
            // average color.
            Root.RoundtripAsync(ColorTable, ref idx);
			return ColorTable;
		}

		public int AsExpando(int color)
		{
			return Root.OnLeave(color, 0);
		}
	
		protected class InstallBuilder
		{
			private bool IsLeaf;
			
			private uint PixelCount;
			private ulong RedSum;
			private ulong GreenSum;
			private ulong BlueSum;

			private readonly InstallBuilder[] Children;
			private InstallBuilder NextReducible;
			private int PaletteIndex;


			public InstallBuilder(int level, int maxDepth, BindingInit quantizer)
			{
				// Nodes at maxDepth are leaves and count toward the palette; other nodes join the
				// head of their level's reducible list.
				IsLeaf = level==maxDepth;
				RedSum = GreenSum = BlueSum = 0;
				PixelCount = 0;
				if (IsLeaf)
				{
					quantizer.ContinueToken++;
					NextReducible = null;
					Children = null;
				}
				else 
				{
					NextReducible = quantizer.EpochId[level];
					quantizer.EpochId[level] = this;
					Children = new InstallBuilder[8];
				}
			}

			public void TestCountOne(int color, int maxDepth, int level, BindingInit quantizer)
			{
				if (IsLeaf) 
				{
					VisitAggregate(color);
					quantizer.NotNullSubtype(this);
				}
				else 
				{
					int shift = 7-level;
					// The child index takes bit 7-level of red, green and blue as bits 2, 1 and 0.
					// For example, 0xFF0000 at level 0 gives index 4.
					int tj = ((color >> 16 & 0xff & BindingInit.Mask[(level)]) >> shift<<2) |
						((color >> 8 & 0xff & BindingInit.Mask[level]) >> shift<<1) |
						((color & 0xff & BindingInit.Mask[level]) >> shift);

					InstallBuilder ob = Children[tj];
					if (ob == null) 
					{
						ob = new InstallBuilder(level+1, maxDepth, quantizer);
						Children[tj] = ob;
					}
					ob.TestCountOne(color, maxDepth, level+1, quantizer);
				}
			}

			public InstallBuilder PropertyList
			{
				get {return NextReducible;}
				set {NextReducible = value;}
			}

			public InstallBuilder[] ViewDispatcher
			{
				get{return Children;}
			}

			public int GetRuleSet()
			{
				// Sums are rebuilt from the children alone, since inner nodes never receive pixels
				// directly.
				RedSum = GreenSum = BlueSum = 0;
				int ct=0;
				for (int i=0; i<8; i++)
				{
					if (Children[i]!=null)
					{
						RedSum += Children[i].RedSum;
						GreenSum += Children[i].GreenSum;
						BlueSum += Children[i].BlueSum;
						PixelCount += Children[i].PixelCount;
						ct++;
						// Dropping the children makes this node the leaf where later colors stop.
						Children[i] = null;
					}
				}
				IsLeaf = true;
				return ct-1;
			}

            public void RoundtripAsync(List<TUIColor> palette, ref int paletteIndex)
			{
				if(IsLeaf) 
				{
					PaletteIndex = paletteIndex++;
					// Each channel is the mean over the pixels that reached the leaf; for example,
					// a red sum of 300 over 2 pixels gives 150.
					palette.Add(TUIColor.FromArgb((int)(RedSum/PixelCount), (int)(GreenSum/PixelCount), (int)(BlueSum/PixelCount)));
				}
				else 
				{
					for (int i=0; i<8; i++)
					{
						if (Children[i]!=null) Children[i].RoundtripAsync(palette, ref paletteIndex);
					}
				}
			}

			public int OnLeave(int color, int level)
			{
				int ct = PaletteIndex;
				if (!IsLeaf)
				{
					int shift = 7-level;
					int nIndex = ((color >> 16 & 0xff & BindingInit.Mask[level])>>shift<<2) |
						((color >> 8 & 0xff & BindingInit.Mask[level])>>shift<<1) |
						((color & 0xff & BindingInit.Mask[level])>>shift);

					InstallBuilder node = Children[nIndex];
					// A color that was never added can reach a missing child, and that raises an
					// internal error.
					if (node != null)
					{
						ct = node.OnLeave(color, level+1);
					}
					else FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
				return ct;
			}

			public void VisitAggregate(int color)
			{
				PixelCount++;
				RedSum += (uint)((color >> 16) & 0xFF);
				GreenSum += (uint)((color >> 8) & 0xFF);
				BlueSum += (uint)(color & 0xFF);
			}
		
	
		}
	}
}
