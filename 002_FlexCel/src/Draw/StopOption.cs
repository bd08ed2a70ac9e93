/*
 * Builds a color octree to cut many RGB colors down to a small palette. Each color, packed as
 * 0xRRGGBB, descends one level per bit, from the top bit down, to a leaf at the chosen depth that
 * sums its channels and counts hits. Inner nodes are also linked into per-level lists, and
 * reduction folds the newest node on the deepest list into one leaf until the leaf count fits.
 * GetContentPath then numbers the leaves and returns their average colors, after which CleanUpName
 * maps a color to its palette index.
 */
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Draw
{
    internal class StopOption
    {
        private EvalStarter m_Root;
        /// <summary>
        /// Current leaf count, raised as leaves are created and lowered by each reduction.
        /// </summary>
        private int m_Length;
        /// <summary>
        /// Heads of the per-level lists of inner nodes, indexed by level and chained through
        /// OrderItem.
        /// </summary>
        private EvalStarter[] m_StringPart;
        private int m_Depth;
        /// <summary>
        /// Leaf reached by the previous insert; it is cleared by each reduction because that leaf
        /// may have been merged away.
        /// </summary>
        private EvalStarter m_TokenChain;
        private int m_ExecutionLevels;
        /// <summary>
        /// Per-level bit mask, from bit 7 of each channel at level 0 down to bit 0 at level 7.
        /// </summary>
        private static readonly int[] m_MaskedBits = { 128, 64, 32, 16, 8, 4, 2, 1 };

        protected class EvalStarter
        {
            private bool m_IsLeaf;
            private uint m_Frequency;
            private ulong m_R;
            private ulong m_G;
            private ulong m_B;
            private EvalStarter[] m_Childs;
            private EvalStarter m_NextLeaf;
            private int m_Value;

            /// <summary>
            /// A node is a leaf when its level equals the depth; inner nodes push themselves onto
            /// the front of their level's list, so the newest one is reduced first.
            /// </summary>
            public EvalStarter(int key, int nLeafColors, StopOption octree)
            {
                m_IsLeaf = (key==nLeafColors);
                m_R = m_G = m_B = 0;
                m_Frequency = 0;

                if (m_IsLeaf)
                {
                    octree.m_Length++;
                    m_NextLeaf = null;
                    m_Childs = null;
                }
                else
                {
                    m_NextLeaf = octree.m_StringPart[key];
                    octree.m_StringPart[key] = this;
                    m_Childs = new EvalStarter[8];
                }
            }

            public void ToCookie(int msk, int nLeafColors, int level,  StopOption octree)
            {

                if (m_IsLeaf)
                {
                    UnselectAll(msk);
                    octree.CreateField(this);
                }
                else
                {
                    int remainder = 7-level;
                    // Packs this level's bit of red, green and blue into bits 2, 1 and 0. At level
                    // 0, for 0x80C000, red and green have bit 7 set, giving 0x80>>5 | 0x80>>6 = 4
                    // | 2 = 6.
                    int child = ((msk >> 16) & 0xff &  m_MaskedBits[level]) >> (remainder-2) |
                        ((msk >> 8) & 0xff &  m_MaskedBits[level]) >> (remainder-1) |
                        ((msk) & 0xff &  m_MaskedBits[level]) >> remainder ;

                    EvalStarter node = m_Childs[child];

                    if (node==null)
                    {
                        node = new EvalStarter(level+1, nLeafColors, octree);
                        m_Childs[child] = node;
                    }

                    node.ToCookie(msk, nLeafColors, level+1, octree);
                }
            }

            public EvalStarter OrderItem
            {
                get
                {
                    return m_NextLeaf;
                }
                set
                {
                    m_NextLeaf = value;
                }
            }

            public EvalStarter[] TimeMillis
            {
                get
                {
                    return m_Childs;
                }
            }

            /// <summary>
            /// Merges all children into this node, which becomes a leaf carrying their sums and
            /// hits. It returns the net drop in leaves: three children replaced by one gives 2.
            /// </summary>
            public int ReadSize()
            {
                m_R = 0;
                m_G = 0;
                m_B = 0;

                int result = 0;
                for (int i=0;i<8;i++)
                {
                    if (m_Childs[i]!=null)
                    {
                        m_R += m_Childs[i].m_R;
                        m_G += m_Childs[i].m_G;
                        m_B += m_Childs[i].m_B;
                        m_Frequency += m_Childs[i].m_Frequency;
                        result++;

                        m_Childs[i] = null;
                    }
                }

                m_IsLeaf = true;
                return result-1;
            }

            /// <summary>
            /// Numbers leaves depth-first in child order and appends each leaf's average color, so
            /// list position matches the stored index.
            /// </summary>
            public void MartAsReadTest(List<TUIColor> colorList, ref int index)
            {
                if (m_IsLeaf)
                {
                    m_Value = index; index++;
                    colorList.Add(TUIColor.FromArgb((int)(m_R/m_Frequency), (int)(m_G/m_Frequency), (int)(m_B/m_Frequency)));
                }
                else
                {
                    for (int i=0;i<8;i++)
                    {
                        if (m_Childs[i]!=null)
                            m_Childs[i].MartAsReadTest(colorList, ref index);
                    }
                }
            }

            /// <summary>
            /// Follows the same path as an insert and returns that leaf's index, which is set only
            /// once MartAsReadTest has run.
            /// </summary>
            public int VisitSequence(int msk, int level)
            {
                int result = m_Value;

                if (!m_IsLeaf)
                {
                    int remainder = 7-level;
                    int child = ((msk >> 16) & 0xff &  m_MaskedBits[level]) >> (remainder-2) |
                        ((msk >> 8) & 0xff &  m_MaskedBits[level]) >> (remainder-1) |
                        ((msk) & 0xff &  m_MaskedBits[level]) >> remainder ;

                    if (m_Childs[child]!=null)
                    {
                        result = m_Childs[child].VisitSequence(msk, level+1);
                    }
                    else
                    {
                        // The color's path does not exist in the tree.
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
                    }
                }

                return result;
            }

            /// <summary>
            /// Sums grow by the color's bytes so that dividing by the hit count later gives the
            /// average.
            /// </summary>
            public void UnselectAll(int msk)
            {
                m_Frequency++;
                m_R += (uint)((msk >> 16) & 0xff);
                m_G += (uint)((msk >> 8) & 0xff);
                m_B += (uint)(msk & 0xff);
            }
        }

   
        public StopOption(int cubeDepth)
        {
            m_Depth = cubeDepth;
            m_Length = 0;

            m_StringPart = new EvalStarter[9];
            m_Root = new EvalStarter(0, m_Depth, this);
            m_ExecutionLevels = 0;
            m_TokenChain = null;
        }
       

        /// <summary>
        /// A repeat of the previous color with a cached leaf skips the walk. The previous color
        /// starts at 0 with no cached leaf, so a first 0 still walks.
        /// </summary>
        public void ResolveDbPath(int msk)
        {
            if (m_ExecutionLevels==msk)
            {
                if (m_TokenChain==null)
                {
                    m_ExecutionLevels=msk;
                    m_Root.ToCookie(msk, m_Depth, 0, this);
                }
                else
                {
                    m_TokenChain.UnselectAll(msk);
                }
            }
            else
            {
                m_ExecutionLevels=msk;
                m_Root.ToCookie(msk, m_Depth, 0, this);
            }
        }



        public void TestOfTypeB()
        {
            // Find the deepest level containing at least one reducible node
            int level = m_Depth - 1;
            // Searches from depth-1 toward the root and stops at level 0.
            while (level > 0 && (m_StringPart[level] == null))
                level--;

            // Reduce the node most recently added to the list at level
            EvalStarter node = m_StringPart[level];
            m_StringPart[level] = node.OrderItem;
            m_Length -= node.ReadSize();
            m_TokenChain = null;
        }

        protected EvalStarter[] PersistCommit
        {
            get
            {
                return m_StringPart;
            }
        }

        protected void CreateField(EvalStarter value)
        {
            m_TokenChain = value;
        }

        /// <summary>
        /// Reduces until at most maxColors leaves remain, then builds the palette; CleanUpName
        /// depends on this having run.
        /// </summary>
        public List<TUIColor> GetContentPath(int maxColors)
        {
            while (this.ShowTitleBar > maxColors) TestOfTypeB();

            List<TUIColor> colorList = new List<TUIColor>(this.ShowTitleBar);
            int index=0;
            m_Root.MartAsReadTest(colorList, ref index);
            return colorList;
        }

        public int CleanUpName(int clr)
        {
           return m_Root.VisitSequence(clr, 0);
        }

        public int ShowTitleBar 
        {
            get
            {
                return m_Length;
            }

            set
            {
                m_Length = value;
            }
        }

    }

}
