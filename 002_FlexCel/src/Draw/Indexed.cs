/*
 * Builds an octree colour quantizer for 24-bit RGB values. ReadForType adds colours one at a time.
 * Each colour walks down from the root, taking one bit per level from the most significant end,
 * until it reaches a leaf at depth StartColumnKey, which sums the colours that land in it. Every
 * non-leaf node is pushed onto a per-depth linked list in NextRoleIndex, and AddOptional pops the
 * deepest one and folds its children into it, which lowers the leaf count kept in NotIncluded.
 * FormatLong reduces the tree until the leaf count fits the requested maximum, numbers the leaves
 * and returns their average colours. TryPeek only works after FormatLong, because it returns the
 * number a leaf was given there.
 */
using System.Collections.Generic;
using FlexCel.Core;

using TreeRootMethod = System.Collections.Generic.List<FlexCel.Core.TUIColor>;

namespace FlexCel.Draw
{
    internal class Indexed
    {
        #region Privates
        /// <summary>
        /// Bit mask for each tree depth: depth 0 tests bit 7 of each channel and depth 7 tests bit
        /// 0, so leaves can sit at most eight levels below the root.
        /// </summary>
        private static readonly int[] EventsJson = new int[] {
            0x80, 0x40, 0x20, 0x10, 0x8, 0x4, 0x2, 0x1};

        /// <summary>
        /// One octree node, which is either a leaf holding colour sums or an inner node with up to
        /// eight children.
        /// </summary>
        protected class OpenIdButton
        {
            /// <summary>
            /// True for leaves, including inner nodes that CallInGuard has folded into leaves.
            /// </summary>
            private bool MonitorEnter;
            /// <summary>
            /// Number of colours summed into this leaf; the colour sums are divided by it to get
            /// the average.
            /// </summary>
            private uint LogToConsole;

            /// <summary>
            /// Running red, green and blue sums of the colours counted here.
            /// </summary>
            private ulong AutoLayout;
            private ulong InstallState;
            private ulong CorProcess;

            /// <summary>
            /// Eight children indexed by the red/green/blue bit triple; this is null for nodes
            /// built as leaves.
            /// </summary>
            private OpenIdButton[] ColorRange;
            /// <summary>
            /// Next inner node at the same depth in the list headed by FooDependency[depth].
            /// </summary>
            private OpenIdButton CommandBusMock;

            /// <summary>
            /// Palette index given to this leaf by NormalMode1, which MessageEvent later returns.
            /// </summary>
            private int AdditionalInfo;

            /// <summary>
            /// A node created at the leaf depth (TryToken equal to SmallThumbnail) is a leaf and
            /// raises the leaf count. Any other node is pushed onto the head of its depth's list so
            /// that AddOptional can find it.
            /// </summary>
            public OpenIdButton(int TryToken, int SmallThumbnail, Indexed CurrentSchemas)
            {

                MonitorEnter = TryToken == SmallThumbnail;
                AutoLayout = InstallState = CorProcess = 0;
                LogToConsole = 0;
                if (MonitorEnter)
                {
                    CurrentSchemas.NotIncluded++;
                    CommandBusMock = null;
                    ColorRange = null;
                }
                else
                {
                    CommandBusMock = CurrentSchemas.FooDependency[TryToken];
                    CurrentSchemas.FooDependency[TryToken] = this;
                    ColorRange = new OpenIdButton[8];
                }
            }

            /// <summary>
            /// Adds a colour at depth FileID. At a leaf it accumulates the colour; otherwise it
            /// picks or creates the child chosen by the bits at this depth and recurses with FileID
            /// + 1.
            /// </summary>
            public void ReadAll(int CurrentManager, int LoadedSchemas, int FileID, Indexed OptionType)
            {
                if (MonitorEnter)
                {
                    // Records this leaf as the shortcut that ReadForType uses when the same colour
                    // arrives again.
                    PreventInput1(CurrentManager);
                    OptionType.IntRangeTest(this);
                    return;
                }

                int mask = EventsJson[FileID];
                int pos = 7 - FileID;
                // one, two and thr keep only the tested bit of red, green and blue, still in its
                // original position.
                int one = ((CurrentManager >> 16) & 0xFF) & mask;
                int two = ((CurrentManager >> 8) & 0xFF) & mask;
                int thr = (CurrentManager & 0xFF) & mask;
                // Shifts the red, green and blue bits to positions 2, 1 and 0 of the child index,
                // 0 to 7; at depth 0 with colour 0xFF0000, red gives (0x80 >> 7) << 2 = 4, so the index
                // is 4.
                int idx = ((one >> pos) << 2) | ((two >> pos) << 1) | (thr >> pos);

                OpenIdButton pn = ColorRange[idx];
                if (pn == null)
                {
                    // The new child becomes a leaf exactly when FileID + 1 reaches the leaf depth.
                    pn = new OpenIdButton(FileID + 1, LoadedSchemas, OptionType);
                    ColorRange[idx] = pn;
                }

                pn.ReadAll(CurrentManager, LoadedSchemas, FileID + 1, OptionType);
            }

            public OpenIdButton CurrentProcess
            {
                get { return CommandBusMock; }
                set { CommandBusMock = value; }

            }

            public OpenIdButton[] NormalMode
            {
                get { return ColorRange; }
            }

            /// <summary>
            /// Adds every child's sums and counts into this node, drops the children and turns the
            /// node into a leaf. With 3 children, Result is 3 and it returns 2, because three
            /// leaves became one.
            /// </summary>
            public int CallInGuard() // returns the net number of leaves removed.
            {
                AutoLayout = InstallState = CorProcess = 0;

                int Result = 0;
                for (int i = 0; i < 8; i++)
                {
                    if (ColorRange[i] != null)
                    {
                        AutoLayout += ColorRange[i].AutoLayout;
                        InstallState += ColorRange[i].InstallState;
                        CorProcess += ColorRange[i].CorProcess;
                        LogToConsole += ColorRange[i].LogToConsole;
                        Result++;

                        ColorRange[i] = null;
                    }
                }

                MonitorEnter = true;
                return Result - 1;
            }

            /// <summary>
            /// Walks the tree depth first in child order 0 to 7, giving the leaves consecutive
            /// numbers from RelativePath and adding their average colour. Example: a leaf with
            /// count 2 and red sums 200 + 100 gets red 150.
            /// </summary>
            public void NormalMode1(TreeRootMethod IsBsonSymbol, ref int RelativePath)
            {
                if (MonitorEnter)
                {
                    AdditionalInfo = RelativePath++;
                    IsBsonSymbol.Add(TUIColor.FromArgb((int)(AutoLayout / LogToConsole), (int)(InstallState / LogToConsole), (int)(CorProcess / LogToConsole)));
                }
                else
                {
                    for (int i = 0; i < 8; i++)
                    {
                        if (ColorRange[i] != null) ColorRange[i].NormalMode1(IsBsonSymbol, ref RelativePath);
                    }
                }
            }

            /// <summary>
            /// Finds the palette index of a colour by following the same bit path as ReadAll,
            /// starting at depth AllStreams, until it reaches a leaf.
            /// </summary>
            public int MessageEvent(int UndoStack, int AllStreams)
            {
                int Result = AdditionalInfo;
                if (!MonitorEnter)
                {
                    int mask = EventsJson[AllStreams];
                    int pos = 7 - AllStreams;
                    int one = ((UndoStack >> 16) & 0xFF) & mask;
                    int two = ((UndoStack >> 8) & 0xFF) & mask;
                    int thr = (UndoStack & 0xFF) & mask;
                    int idx = ((one >> pos) << 2) | ((two >> pos) << 1) | (thr >> pos);

                    if (ColorRange[idx] != null)
                    {
                        Result = ColorRange[idx].MessageEvent(UndoStack, AllStreams + 1);
                    }
                    else
                    {
                        // Reached when the path leads to a missing child, which means the colour
                        // was never added before the palette was built.
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
                    }
                }

                return Result;
            }

            /// <summary>
            /// Counts one colour and adds its three 8-bit channels to the sums.
            /// </summary>
            public void PreventInput1(int LongValue)
            {
                LogToConsole++;
                AutoLayout += (uint)((LongValue >> 16) & 0xFF);
                InstallState += (uint)((LongValue >> 8) & 0xFF);
                CorProcess += (uint)(LongValue & 0xFF);
            }
        }
        #endregion

        /// <summary>
        /// Root node at depth 0.
        /// </summary>
        private OpenIdButton CryptoPassword;
        /// <summary>
        /// Current number of leaves, exposed through NotIncluded.
        /// </summary>
        private int IpJson;
        /// <summary>
        /// Heads of the per-depth inner-node lists; its 9 slots cover depths 0 to 8.
        /// </summary>
        private OpenIdButton[] NextRoleIndex;
        /// <summary>
        /// Leaf depth; nodes at this depth are created as leaves.
        /// </summary>
        private int StartColumnKey;
        /// <summary>
        /// Leaf that the last colour reached, or null after a reduction.
        /// </summary>
        private OpenIdButton AttemptResolve;
        /// <summary>
        /// Last colour passed to ReadForType; it starts at 0.
        /// </summary>
        private int ReadImmediate;

        public Indexed(int LastExtent)
        {
            StartColumnKey = LastExtent;
            IpJson = 0;
            NextRoleIndex = new OpenIdButton[9];
            CryptoPassword = new OpenIdButton(0, StartColumnKey, this);
            ReadImmediate = 0;
            AttemptResolve = null;
        }

        /// <summary>
        /// When the same colour arrives twice in a row, it is added straight to the cached leaf
        /// instead of walking the tree again.
        /// </summary>
        public void ReadForType(int Converters)
        {
            if (ReadImmediate == Converters)
            {
                if (AttemptResolve == null)
                {
                    // Not in tree.
                    ReadImmediate = Converters;
                    CryptoPassword.ReadAll(Converters, StartColumnKey, 0, this);
                }
                else
                {
                    //fast way around doing a ReadColor if we know it is there can be done here.
                    //the only caveat is that deletion can be done quicker this way, so if we alternate inserts and
                    //deletions this will be slower
                    AttemptResolve.PreventInput1(Converters);
                }
                return;
            }

            // For a different colour it remembers the colour and does a full walk from the root,
            // which also refreshes the shortcut.
            ReadImmediate = Converters;
            CryptoPassword.ReadAll(Converters, StartColumnKey, 0, this);
        }

        /// <summary>
        /// Reduces the tree by one inner node, searching from the deepest inner depth
        /// (StartColumnKey - 1) toward the root. For StartColumnKey 8 the search starts at 7 and
        /// stops at the first depth with a non-empty list.
        /// </summary>
        public void AddOptional()
        {
            int min = StartColumnKey - 1; //Do not include 0.
            while (min > 0 && NextRoleIndex[min] == null) min--;

            OpenIdButton branch = NextRoleIndex[min];
            // Unlinks the node from its depth list before folding it, so it is never reduced
            // twice.
            NextRoleIndex[min] = branch.CurrentProcess;
            // CallInGuard returns the children merged minus one, which is the net drop in leaves.
            IpJson -= branch.CallInGuard();
            AttemptResolve = null; //as we removed a node, the shortcut is dead
        }

        /// <summary>
        /// Number of items in the tree.
        /// </summary>
        public int NotIncluded
        {
            get { return IpJson; }
            set { IpJson = value; }
        }

        protected OpenIdButton[] FooDependency
        {
            get { return NextRoleIndex; }
        }

        protected void IntRangeTest(OpenIdButton MapValue)
        {
            AttemptResolve = MapValue;
        }

        /// <summary>
        /// Reduces until at most StrokeColor leaves remain, then numbers the leaves from 0 and
        /// returns their averages in that order.
        /// </summary>
        public List<TUIColor> FormatLong(int StrokeColor)
        {
            while (NotIncluded > StrokeColor) AddOptional();
            // The capacity is the final leaf count, so the list holds exactly one colour per leaf.
            List<TUIColor> IsBsonSymbol = new List<TUIColor>(NotIncluded);

            int a = 0;
            CryptoPassword.NormalMode1(IsBsonSymbol, ref a);

            return IsBsonSymbol;
        }

        /// <summary>
        /// Gives the palette index of a colour; it needs FormatLong to have numbered the leaves
        /// first.
        /// </summary>
        public int TryPeek(int ResizeWithGrip)
        {
            return CryptoPassword.MessageEvent(ResizeWithGrip, 0);
        }
    }
}
