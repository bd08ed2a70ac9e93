/*
 * Reduces the colors of an image to a palette of a requested size with an octree. Each color
 * passed to ThisIsHome descends from the root, taking one of eight children per level from one bit
 * each of its red, green and blue bytes, until a leaf at depth MinWorkingSet adds the color to its
 * channel sums and pixel count. Inner nodes are threaded into per-level lists so AcceptsAny can
 * fold the deepest one into a leaf. Substitute9 folds until the leaf count fits, then numbers the
 * leaves in tree order and returns their average colors. LanguageBind reads those numbers, so it
 * works only after Substitute9.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Draw
{
    /// <summary>
    /// This class combines a PG color map into a reduced color map, using a tree search algorithm
    /// to find the best match for a color.
    /// </summary>
    internal class FetchResponse
    {
        /// <summary>
        /// Root node, at level 0.
        /// </summary>
        private SimpleQuery DispatchFn;
        /// <summary>
        /// Current number of leaves: the node constructor raises it and AcceptsAny lowers it.
        /// </summary>
        private int BoxedFalse = 0;
        /// <summary>
        /// Heads of the per-level lists of inner nodes, indexed by level and linked through
        /// Incoming.
        /// </summary>
        private SimpleQuery[] NewVisualLines;
        /// <summary>
        /// Tree depth: nodes created at this level are leaves.
        /// </summary>
        private int MinWorkingSet;
        /// <summary>
        /// Leaf that received the last color, so a repeat of that color can skip the descent.
        /// </summary>
        private SimpleQuery ExactArity;
        /// <summary>
        /// Last color passed to ThisIsHome; it is used only while ExactArity is set.
        /// </summary>
        private int MonitorExit;
        /// <summary>
        /// Bit mask per level: level 0 reads bit 7 of each channel and level 7 reads bit 0.
        /// </summary>
        private static readonly int[] CustomList = new int[] { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01 };

        public FetchResponse(int Wanted)
        {
            MinWorkingSet = Wanted;
            NewVisualLines = new SimpleQuery[9];
            // Created after MinWorkingSet is set, because the node constructor compares its level
            // to the depth; with a depth of 0 the root is itself a leaf.
            DispatchFn = new SimpleQuery(0, MinWorkingSet, this);
            MonitorExit = 0;
            ExactArity = null;
        }

        public void ThisIsHome(int InnerScheduler)
        {
            // When the same color repeats and its leaf is still cached, only that leaf's sums
            // change.
            if (MonitorExit == InnerScheduler)
            {
                if (ExactArity == null)
                {
                    MonitorExit = InnerScheduler;
                    DispatchFn.SignatureTest(InnerScheduler, MinWorkingSet, 0, this);
                }
                else ExactArity.OnShown(InnerScheduler);
            }
            else
            {
                MonitorExit = InnerScheduler;
                DispatchFn.SignatureTest(InnerScheduler, MinWorkingSet, 0, this);
            }

        }

        public void AcceptsAny()
        {
            int i;
            // Searches from the deepest inner level upwards for a non-empty list; the loop stops
            // at level 0 without testing it, so the root list is the fallback.
            for (i = MinWorkingSet - 1; (i > 0) && (NewVisualLines[i] == null); --i) ;
            var reply = NewVisualLines[i];
            NewVisualLines[i] = reply.Incoming;

            // Folding a node with n children removes n leaves and turns the node into one leaf, so
            // the count drops by n - 1; with 5 children it drops by 4.
            BoxedFalse -= reply.CloneAndSet();
            // The cached leaf may have just been folded away, so a repeated color must descend
            // again.
            ExactArity = null;
        }

        public int PathExample
        {
            get { return BoxedFalse; }
            set { BoxedFalse = value; }
        }

        protected SimpleQuery[] DirectionToken
        {
            get { return NewVisualLines; }
        }

        protected void TestInsertAt(SimpleQuery SingleEntry)
        {
            ExactArity = SingleEntry;
        }

        public List<TUIColor> Substitute9(int Milliseconds)
        {
            while (PathExample > Milliseconds) AcceptsAny();
            var Colors = new List<TUIColor>(PathExample);
            // Running palette index; each leaf stores its index as it appends its color, so a
            // color's list position equals that index.
            int ColorIndex = 0;
            DispatchFn.MergeGenerated(Colors, ref ColorIndex);            
            return Colors;
        }
        /// <summary>
        /// Returns the ColorIndex of the given color.
        /// </summary>
        public int LanguageBind(int DefaultObject)
        {
            // Descends with the same bit choice used for insertion and returns the index stored in
            // the leaf it reaches.
            return DispatchFn.TestBadInsert(DefaultObject, 0);
        }


        #region SimpleQuery
        /// <summary>
        /// Octree node: a leaf holds channel sums and a pixel count, an inner node holds up to
        /// eight children.
        /// </summary>
        protected class SimpleQuery
        {
            /// <summary>
            /// True for leaves, whether created at full depth or folded by CloneAndSet.
            /// </summary>
            private bool GridFileInfo;
            private uint FormPost; // /* no ofpixels in this node */
            /// <summary>
            /// Sums of the red, green and blue bytes of the pixels in this node, kept as ulong so
            /// large images stay in range.
            /// </summary>
            private ulong LineString;
            private ulong PascalCase;
            private ulong EventJson;
            /// <summary>
            /// Eight children indexed by the three-bit code from SignatureTest; null for leaves
            /// created at full depth.
            /// </summary>
            private SimpleQuery[] Customizations;
            /// <summary>
            /// Next inner node in the same level's list.
            /// </summary>
            private SimpleQuery ReadAsDateTime;
            /// <summary>
            /// Palette index assigned by MergeGenerated and returned by TestBadInsert.
            /// </summary>
            private int MaxBlockSize;

            public SimpleQuery(int ArgTypes, int RenewalDate, FetchResponse Combine)
            {
                // A node is a leaf when its level equals the tree depth.
                GridFileInfo = (ArgTypes == RenewalDate);
                LineString = PascalCase = EventJson = 0;
                FormPost = 0;

                if (GridFileInfo)
                {
                    ++Combine.PathExample;
                    ReadAsDateTime = null;
                    Customizations = null;
                }
                else
                {
                    // Pushes the new inner node on the front of its level's list.
                    ReadAsDateTime = Combine.DirectionToken[ArgTypes];
                    Combine.DirectionToken[ArgTypes] = this;
                    Customizations = new SimpleQuery[8];
                }
            }

            /// <summary>
            /// Inserts color EndExpression starting at level TextContent, creating missing children
            /// on the way down to depth ReadEncoding; the leaf reached adds the color and becomes
            /// the cached leaf for repeats.
            /// </summary>
            public void SignatureTest(int EndExpression, int ReadEncoding, int TextContent, FetchResponse MasterName)
            {
                if (GridFileInfo)
                {
                    OnShown(EndExpression);
                    MasterName.TestInsertAt(this);
                }
                else
                {
                    // Puts the red bit in bit 2, green in bit 1 and blue in bit 0 of the child
                    // index; at level 0 the color 0x80FF00 gives red 0x80 >> 5 = 4, green 0x80 >>
                    // 6 = 2 and blue 0, so child 6.
                    int shift = 7 - TextContent;
                    int newTextContent = (
                        (((EndExpression >> 16) & 0xff & CustomList[TextContent]) >> (shift - 2)) |
                        (((EndExpression >> 8) & 0xff & CustomList[TextContent]) >> (shift - 1)) |
                        (((EndExpression) & 0xff & CustomList[TextContent]) >> (shift))
                    ) ;

                    SimpleQuery child = Customizations[newTextContent];
                    if (child == null)
                    {
                        child = new SimpleQuery(TextContent + 1 , ReadEncoding, MasterName);
                        Customizations[newTextContent] = child;
                    }

                    child.SignatureTest(EndExpression, ReadEncoding, TextContent + 1, MasterName);
                }
            }

            public SimpleQuery Incoming
            {
                get { return ReadAsDateTime; }
                set { ReadAsDateTime = value; }
            }

            public SimpleQuery[] Bundles
            {
                get { return Customizations; }
            }

            /// <summary>
            /// Folds all children into this node by adding their sums and pixel counts, drops them
            /// and marks the node a leaf; returns the child count minus one, the net loss of
            /// leaves.
            /// </summary>
            public int CloneAndSet()
            {
                LineString = PascalCase = EventJson = 0;
                int ChildCount = 0;

                for (int i = 0; i < 8; i++)
                {
                    if (Customizations[i] != null)
                    {
                        LineString += Customizations[i].LineString;
                        PascalCase += Customizations[i].PascalCase;
                        EventJson += Customizations[i].EventJson;
                        FormPost += Customizations[i].FormPost;
                        ++ChildCount;

                        Customizations[i] = null;
                    }
                }

                GridFileInfo = true;
                return ChildCount - 1;
            }

            public void MergeGenerated(List<TUIColor> Foreground, ref int BaseText)
            {
                if (GridFileInfo)
                {
                    // Records and advances the index so TestBadInsert can map colors to this
                    // palette entry.
                    MaxBlockSize = BaseText++;
                    // Each channel is its sum over the pixel count; 3 pixels with a red sum of 300
                    // give red 100.
                    Foreground.Add(TUIColor.FromArgb((int)(LineString / FormPost), (int)(PascalCase / FormPost), (int)(EventJson / FormPost)));
                }
                else
                {
                    // Children are visited in index order 0 to 7, which fixes the palette order.
                    for (int i = 0; i < 8; i++)
                    {
                        if (Customizations[i] != null)
                        {
                            Customizations[i].MergeGenerated(Foreground, ref BaseText);
                        }
                    }
                }
            }

            public int TestBadInsert(int OpenRecent, int LargeImage)
            {
                // A leaf returns its own index directly; lookup stops at the first leaf, which may
                // be a folded node above full depth.
                int blocksize = MaxBlockSize;
                if (!GridFileInfo)
                {
                    int shift = 7 - LargeImage;
                    int nIndex = (
                        (((OpenRecent >> 16) & 0xff & CustomList[LargeImage]) >> (shift - 2)) |
                        (((OpenRecent >> 8) & 0xff & CustomList[LargeImage]) >> (shift - 1)) |
                        (((OpenRecent) & 0xff & CustomList[LargeImage]) >> (shift))
                    );

                    // Reaching an absent child raises an internal error, so only colors inserted
                    // before can be looked up.
                    if (Customizations[nIndex] != null)
                    {
                        blocksize = Customizations[nIndex].TestBadInsert(OpenRecent, LargeImage + 1);
                    }
                    else FlxMessages.ThrowException(FlxErr.ErrInternal);
                }
                return blocksize;
            }
            /// <summary>
            /// Adds one pixel: the count and each channel byte of AccessorAdd.
            /// </summary>
            public void OnShown(int AccessorAdd)
            {
                ++FormPost;
                LineString += (ulong)((AccessorAdd >> 16) & 0xff);
                PascalCase += (ulong)((AccessorAdd >> 8) & 0xff);
                EventJson += (ulong)((AccessorAdd) & 0xff);
            }
        }
        #endregion
    }
}
