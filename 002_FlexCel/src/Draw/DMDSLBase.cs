/*
 * Reduces a set of colors to a limited palette with an octree. Each added color walks down one
 * level per bit, starting from the most significant, and picks one of eight children from its red,
 * green and blue bits; a leaf sums the channels and counts the pixels that reach it. Inner nodes
 * sit in per-level lists, and while there are more leaves than the palette allows, the deepest
 * listed node folds its children into itself. Callers add every color first, then build the
 * palette, and only then ask for a color's index, because indexes are assigned while the palette
 * is built.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Draw
{
	class DMDSLBase
	{
        /// <summary>
        /// Root node at level 0.
        /// </summary>
        private GenericContext fParent;
        /// <summary>
        /// Current leaf count. The leaf constructor raises it and each merge lowers it.
        /// </summary>
        private int fCount;
        /// <summary>
        /// One list head per level (nine slots, for levels 0 to 8) of inner nodes that can still be
        /// merged. The lists are chained through each node's Values1.
        /// </summary>
        private GenericContext[] fPart;
        /// <summary>
        /// Depth at which nodes become leaves.
        /// </summary>
        private int fBits;
        /// <summary>
        /// Leaf reached by the last added color, together with that color in fWhichStyle, so a run
        /// of identical colors can skip the tree walk.
        /// </summary>
        private GenericContext fCode;
        private int fWhichStyle;

        public DMDSLBase(int bits)

        {
            fBits = bits;
            fCount = 0;
            fPart = new GenericContext[9];
            fParent = new GenericContext(0, fBits, this);
            fWhichStyle = 0;
            fCode = null;
		}


        //Public Methods

        public void CreatePerson(int color)

        {
            // A repeat of the previous color goes straight to the cached leaf. At the start
            // fWhichStyle is 0 but no leaf is cached, so a first color of 0 still takes the full
            // walk.
            if (fWhichStyle == color)
            {
                if (fCode == null)
                {
                    fWhichStyle = color;
                    fParent.TestIsColor(color, fBits, 0, this);
                }
                else
                    fCode.RemoveSegment(color);
            }
            else
            {
                fWhichStyle = color;
                fParent.TestIsColor(color, fBits, 0, this);
            }
        }


        public void Records()

        {
            // Finds the deepest non-empty list by checking from fBits-1 down to 1. If none is
            // found it uses level 0, which holds the root.
            int j = fBits - 1;
            for (; j > 0 && fPart[j] == null; j--);
            GenericContext child = fPart[j];
            // The node is unlinked before the merge, so it is never merged twice.
            fPart[j] = child.Values1;
            fCount -= child.JTokenToString();
            // The cached leaf may have been one of the merged children, which are now out of the
            // tree, so the next color must walk again.
            fCode = null;
        }


        //Properties

        public int Levels
        {
            get { return fCount; }
            set { fCount = value; }
        }


        protected GenericContext[] AsBsonDateTime
        {
            get { return fPart; }
        }
        
        
        //Protected Methods
        
        protected void EntrySet(GenericContext code)
        {
            fCode = code;
		}
		
	#region GetCentroids
        public List<TUIColor> ToMemberGetter(int entriesNeeded)
        {
            // Each merge lowers the leaf count by the node's child count minus one, so the loop
            // ends at or below entriesNeeded. For example, 300 leaves with a limit of 256 keeps
            // merging until at least 44 leaves are gone.
            while (Levels > entriesNeeded)
            {
                Records();
            }

            List<TUIColor> ret = new List<TUIColor>(Levels);

            int n = 0;
            // Leaves are visited in child order 0 to 7, so palette positions follow tree order,
            // and n ends equal to the palette size.
            fParent.AddHorzJoin(ret, ref n);

            return ret;
        }
        #endregion

        

		public int NotOfType(int pixel)
		{
			// Follows the same path used when the color was added and returns the palette index
			// stored in the leaf where it stops.
			return fParent.CreateSeat(pixel, 0);
		}

		/// <summary>
		/// Bit tested at each level: level 0 tests each channel's top bit, level 7 its lowest.
		/// </summary>
		static readonly int[] masks = new int[] {0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01};

		protected class GenericContext
		{
			private bool leaf;
			private uint pixelCount;
			private ulong redSum;
			private ulong greenSum;
			private ulong blueSum;
			private GenericContext[] fChildren;
			private GenericContext nextReducible;
			private int paletteIndex;
			
			/// <summary>
			/// Nodes at depth colorBits are leaves and count toward the palette. Every other node
			/// pushes itself onto the head of its level's reducible list.
			/// </summary>
			public GenericContext(int level, int colorBits, DMDSLBase quantizer)
			{
				leaf = level == colorBits;
				redSum = greenSum = blueSum = 0;
				pixelCount = 0;

				if (leaf)
				{
					quantizer.Levels++;
					nextReducible = null;
					fChildren = null;
				}
				else
				{
					nextReducible = quantizer.AsBsonDateTime[level];
					quantizer.AsBsonDateTime[level] = this;
					fChildren = new GenericContext[8] { null, null, null, null, null, null, null, null };
				}
			}            
			
            /// <summary>
            /// A leaf takes the color and becomes the cached leaf. An inner node builds a child
            /// index from one bit of each channel, creating the child if needed. For example, at
            /// level 0 the color 0xFF0080 has red top bit 1, green 0 and blue 1, so the index is
            /// 4|0|1 = 5.
            /// </summary>
            public void TestIsColor(int color, int colorBits, int level, DMDSLBase quantizer)
			{
			
			if (leaf)  // Is this node a leaf?
			{
				RemoveSegment(color);      // Yes, update leaf node    
				quantizer.EntrySet(this);
			}
			else            // No, not a leaf
			{

			  // Calculate our bit mask.
			  // This is the value to be stored in this node
			  // and the subsequent index value for referencing
			  // the child node
			  int shift = 7 - level;

			  // Get node at next deeper level
			  // Perform faster bit masking than multiplication
			  // followed by division.
			
			  int index = ((((color >> 16) & 255) & masks[level]) >> shift << 2)|
						  ((((color >> 8) & 255) & masks[level]) >> shift << 1)  |
						  ((((color) & 255) & masks[level]) >> shift);
			 
			  // Get the requested child node.
			  GenericContext node = fChildren[index];

			  //Does the child node exist?
			  if(node == null)
			  {
			    // The requested node does not exist, need to create it first
			    node = new GenericContext(level + 1, colorBits, quantizer); // Create a new child node
			    fChildren[index] = node;

			  }
			  // Update the child node
			  node.TestIsColor(color, colorBits, level + 1, quantizer);
			}
		  }
            
              
           public GenericContext Values1
           {
               get { return nextReducible; }
               set { nextReducible = value; }
           }

           public GenericContext[] Confidence
           {
               get { return fChildren; }
           }

            /// <summary>
            /// Turns an inner node into a leaf that holds its children's totals, drops the
            /// children, and returns how many leaves vanished. Merging three leaf children returns
            /// 2, since three leaves became one.
            /// </summary>
            public int JTokenToString()
            {
                // The channel sums restart at zero, while the children's pixel counts are added
                // onto this node's own count.
                redSum = greenSum = blueSum = 0;
                int count = 0;

                for (int i = 0; i < 8; i++)
                    if (fChildren[i] != null)
                    {
                        redSum += fChildren[i].redSum;
                        greenSum += fChildren[i].greenSum;
                        blueSum += fChildren[i].blueSum;
                        pixelCount += fChildren[i].pixelCount;
                        count++;
                        fChildren[i] = null;
                    }

                leaf = true;

                return count - 1;
            }     
            
            
            public void AddHorzJoin(List<TUIColor> palette, ref int index)
           {
       
           if (leaf)
           {
               // Assigns palette indexes in visit order. The color is the integer average of each
               // summed channel: a red sum of 300 over 4 pixels gives 75.
               paletteIndex = index++;
               palette.Add(TUIColor.FromArgb((int)(redSum / pixelCount), (int)(greenSum / pixelCount), (int)(blueSum / pixelCount)));
           } 
           else 
           {
               for (int i = 0; i < 8 ; i++) 
               {
			      if (fChildren[i] != null)
					  fChildren[i].AddHorzJoin(palette, ref index);
               }
           }
               
           }

           public int CreateSeat(int pixel, int level)
           {
            // A leaf returns its own palette index. An inner node descends using the same bit
            // index as TestIsColor.
            int ret = paletteIndex;

            if (!leaf)
            {
                int shift = 7 - level;
                int index = (((pixel >> 16) & 255 & masks[level]) >> shift << 2) |
                            (((pixel >> 8) & 255 & masks[level]) >> shift << 1) |
                            (((pixel) & 255 & masks[level]) >> shift);

                // A missing child means no added color took this path, and an internal error is
                // thrown.
                if (fChildren[index] != null)
                    return fChildren[index].CreateSeat(pixel, level + 1);
                else
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            return ret;

            }

            /// <summary>
            /// Counts one more pixel and adds its red, green and blue bytes, taken from bits 16-23,
            /// 8-15 and 0-7.
            /// </summary>
            public void RemoveSegment(int pixel)
           {
               this.pixelCount++;
               this.redSum += (ulong)((pixel >> 16) & 255);
               this.greenSum += (ulong)((pixel >> 8) & 255);
               this.blueSum += (ulong)((pixel) & 255);
           }
        }
	}
}
