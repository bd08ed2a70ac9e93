/*
 * Keeps an array of nodes with a movable cursor and edits it in place. Nodes are read and written
 * at offsets from the cursor, one node can be replaced by several, and a run of nodes can be
 * merged into one. AutoSelect is the cursor and MockModule1 is where it moves next, so callers
 * start a walk with SetMetaInfo or GetIdAsync and step with CreateUrl or IsSingular. AfterMap
 * pushes the next position past nodes just inserted. An optional parallel array (AzureAccess)
 * appears only when a merge records extra data, and from then on it is resized along with each
 * edit.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class CachedRequest
    {
        /// <summary>
        /// Cursor into KnownOpCodes; every relative accessor adds its offset to this value. It can
        /// move to -1 or past the end, which DeleteIndex and CurriedLambda report.
        /// </summary>
        private int AutoSelect;

        /// <summary>
        /// Position the cursor takes on the next CreateUrl or IsSingular; it starts at 1 so that
        /// the first forward step leaves node 0.
        /// </summary>
        private int MockModule1 = 1;
        /// <summary>
        /// Node array; PerformRight and ValidateEnd each replace it with a new array, so an array
        /// reference taken before an edit keeps the old layout.
        /// </summary>
        private MemoryTarget[] KnownOpCodes;
        private readonly NodeReplaced[] MaxBlockNumber;
        private readonly NodeReplaced[] RuleName;
        /// <summary>
        /// Per-node values, allocated by FindImpl at the node count of that moment; the replace and
        /// merge methods leave it untouched.
        /// </summary>
        private CommonTypes[] SelectionStart;
        /// <summary>
        /// Values parallel to KnownOpCodes; it stays null until ToStatement first stores an entry,
        /// then it is kept at the node count through each edit.
        /// </summary>
        private HomogenizeEx[] AzureAccess;

         public CachedRequest(MemoryTarget[] SslSettings, NodeReplaced[] ErrorPrinter, NodeReplaced[] ShowEndOfLine)
        {
            KnownOpCodes = SslSettings;
            MaxBlockNumber = ErrorPrinter;
            RuleName = ShowEndOfLine;
        }
        /// <summary>
        /// Checks only the upper bound; DeleteIndex covers the lower bound for backward walks.
        /// </summary>
        public bool CurriedLambda()
        {
            return AutoSelect < Tasklist;
        }

        public bool DeleteIndex()
        {
            return AutoSelect >= 0;
        }

         /// <summary>
         /// The cursor jumps to the stored next position, which then advances by one, so after an
         /// insertion AfterMap can make this jump skip the new nodes.
         /// </summary>
         internal void CreateUrl()
        {
            AutoSelect = MockModule1;
            MockModule1++;
        }

         /// <summary>
         /// Backward counterpart of CreateUrl: after GetIdAsync on 4 nodes the cursor visits 2, 1,
         /// 0 and then -1, where DeleteIndex turns false.
         /// </summary>
         internal void IsSingular()
         {
             AutoSelect = MockModule1;
             MockModule1--;
         }

        /// <summary>
        /// Sets up a forward walk: cursor on the first node, next step to node 1.
        /// </summary>
        internal void SetMetaInfo()
        {
            AutoSelect = 0;
            MockModule1 = 1;
        }

        /// <summary>
        /// Sets up a backward walk: cursor on the last node, next step one before it; on an empty
        /// array the cursor becomes -1.
        /// </summary>
        internal void GetIdAsync()
        {
            AutoSelect = KnownOpCodes.Length - 1;
            MockModule1 = AutoSelect - 1;
        }

        /// <summary>
        /// One past the end, so CurriedLambda reports false and a forward walk stops.
        /// </summary>
        internal void CloneStream()
        {
            AutoSelect = KnownOpCodes.Length;
        }

        /// <summary>
        /// Raises the next position to at least cursor + count and never lowers it; e.g. cursor 2,
        /// next 3 and a count of 4 give next 6.
        /// </summary>
        internal void AfterMap(int IsZero)
        {
            int tentativeLast = AutoSelect + IsZero;
            if (tentativeLast > MockModule1) MockModule1 = tentativeLast;
        }
        public NodeReplaced[] DifferentProp
        {
            get
            {
                return MaxBlockNumber;
            }
        }

        public NodeReplaced[] MemoSaveFail
        {
            get
            {
                return RuleName;
            }
        }

       /// <summary>
       /// The bounds check uses AutoSelect + offset, the same index as the read. Returns the
       /// default when no extra data exists or the position is out of range.
       /// </summary>
       public HomogenizeEx LoadIcon(int EndDateTime)
         {
             // A negative offset always yields the default, even when cursor plus offset would
             // still be inside the array.
             if (AzureAccess == null || EndDateTime < 0 || AutoSelect + EndDateTime >= AzureAccess.Length) return default(HomogenizeEx);
             return AzureAccess[AutoSelect + EndDateTime];
         }

        public int Tasklist
        {
            get
            {
                return KnownOpCodes.Length;
            }
        }

        /// <summary>
        /// True when cursor + offset falls outside 0..Length-1; e.g. 5 nodes, cursor 4 and offset 1
        /// give 5 and therefore true.
        /// </summary>
        internal bool RefreshHandler(int TimeMinutes)
        {
            int newPos = AutoSelect + TimeMinutes;
            return newPos < 0 || !(newPos < Tasklist);
        }

        /// <summary>
        /// No range check here; RefreshHandler is the guard callers use first.
        /// </summary>
        internal ushort NullNotInEnum(int UsingScopes)
        {
            return KnownOpCodes[AutoSelect + UsingScopes].CompilePathVar;
        }

        internal MemberRefProps EndChange(int SlidingTimeout)
        {
            return KnownOpCodes[AutoSelect + SlidingTimeout].IsRolledBack;
        }

        internal void FindLabel(int TypeCharacter, ushort InsideBehavior)
        {
            KnownOpCodes[AutoSelect + TypeCharacter].CompilePathVar = InsideBehavior;
        }

        /// <summary>
        /// Replaces the node at cursor + offset with one node per Balance entry, in order. The new
        /// array has Length + Balance.Length - 1 nodes, so an empty Balance deletes the node. E.g.
        /// 5 nodes, cursor 1, offset 0 and 3 entries give 7 nodes: node 0 stays, slots 1..3 are
        /// new, and old nodes 2..4 move to 4..6.
        /// </summary>
        internal void PerformRight(int ProxyFormat, ushort[] Balance)
        {
            // Runs before the arrays change, with the current cursor, so the next forward step
            // lands after the inserted nodes.
            AfterMap(Balance.Length);

            MemoryTarget[] tentativeNodes = new MemoryTarget[KnownOpCodes.Length + Balance.Length - 1];
            Array.Copy(KnownOpCodes, 0, tentativeNodes, 0, AutoSelect + ProxyFormat);
            MemoryTarget UsedVarNode = KnownOpCodes[AutoSelect + ProxyFormat];
            // The old node's data is split across the new nodes with WriteBson only when its
            // BestFriend count equals the number of new nodes; otherwise each new node gets 0.
            bool HasCode = UsedVarNode.IsRolledBack.BestFriend == Balance.Length;

            for (int i = 0; i < Balance.Length; i++)
            {
                if (HasCode)
                {
                    tentativeNodes[AutoSelect + ProxyFormat + i] = new MemoryTarget(Balance[i], UsedVarNode.IsRolledBack.WriteBson(i));
                }
                else
                {
                    tentativeNodes[AutoSelect + ProxyFormat + i] = new MemoryTarget(Balance[i], 0);
                }
            }
            // The tail after the replaced node holds Length minus the replaced index minus one
            // nodes.
            Array.Copy(KnownOpCodes, AutoSelect + ProxyFormat + 1, tentativeNodes, AutoSelect + ProxyFormat + Balance.Length, KnownOpCodes.Length - (AutoSelect + ProxyFormat) - 1);
            KnownOpCodes = tentativeNodes;

            // The parallel array grows the same way, and each new slot receives a copy of the
            // replaced node's entry.
            if (AzureAccess != null)
            {
                HomogenizeEx[] newFlyValues = new HomogenizeEx[AzureAccess.Length + Balance.Length - 1];
                Array.Copy(AzureAccess, 0, newFlyValues, 0, AutoSelect + ProxyFormat);

                for (int i = 0; i < Balance.Length; i++)
                {
                    newFlyValues[AutoSelect + ProxyFormat + i] = AzureAccess[AutoSelect + ProxyFormat];
                }

                Array.Copy(AzureAccess, AutoSelect + ProxyFormat + 1, newFlyValues, AutoSelect + ProxyFormat + Balance.Length, AzureAccess.Length - (AutoSelect + ProxyFormat) - 1);
                AzureAccess = newFlyValues;
            }
        }

        /// <summary>
        /// Merges MyProperty nodes starting at cursor + Customers into one node with link SeatName.
        /// A node in that range is kept when WeeklyToken.ListQueuesImpl(link, AutoIndexId) is true,
        /// and kept nodes are placed right after the merged node. The first node always merges. The
        /// result has Length - IoTHubDeviceId + 1 nodes, so the tail copy fits only when
        /// IoTHubDeviceId equals the number of nodes merged.
        /// </summary>
        internal void ValidateEnd(int Customers, int MyProperty, int IoTHubDeviceId, ushort SeatName, CancelStrings WeeklyToken, ushort AutoIndexId)
        {
            MemoryTarget[] newNodes = new MemoryTarget[KnownOpCodes.Length - IoTHubDeviceId + 1];
            int DataAmount = AutoSelect + Customers;
            Array.Copy(KnownOpCodes, 0, newNodes, 0, DataAmount);
            // The merged node's data comes from TestDeepClone over the same range and predicate.
            newNodes[DataAmount] = new MemoryTarget(SeatName, TestDeepClone(KnownOpCodes, DataAmount, MyProperty, WeeklyToken, AutoIndexId));
            // IgnoreCase is the next slot after the merged node for a kept node; LazyValue counts
            // the merged nodes met after the first one.
            int IgnoreCase = 1;
            int LazyValue = 0;

            // Link of the most recently merged node, starting with the first; each kept node is
            // recorded against it.
            ushort startingLink = KnownOpCodes[DataAmount].CompilePathVar;

            // When fewer nodes merge than the range holds, the range is scanned node by node.
            // Otherwise every node merges and only the node after the range may need an entry.
            if (MyProperty > IoTHubDeviceId)
            {
                for (int i = 1; i < MyProperty; i++)
                {
                    ushort currentNodeLink = KnownOpCodes[DataAmount + i].CompilePathVar;
                    if (!WeeklyToken.ListQueuesImpl(currentNodeLink, AutoIndexId)) 
                    {
                        LazyValue++;
                        startingLink = currentNodeLink;
                    }
                    else
                    {
                        newNodes[DataAmount + IgnoreCase] = KnownOpCodes[DataAmount + i];
                        ToStatement(MyProperty, IoTHubDeviceId, WeeklyToken, newNodes, DataAmount, IgnoreCase, LazyValue, startingLink, currentNodeLink);
                        IgnoreCase++;
                    }
                }

                if (AzureAccess != null)
                {
                    ImplicitCast(DataAmount, newNodes.Length, MyProperty, IoTHubDeviceId);
                }
            }
            else
            {
                // With nothing kept, the node following the range, if any, is checked at slot 1,
                // with IoTHubDeviceId - 1 merged nodes before it.
                if (DataAmount + MyProperty < KnownOpCodes.Length)
                {
                    ushort currentNodeLink = KnownOpCodes[DataAmount + MyProperty].CompilePathVar;
                    ToStatement(MyProperty, IoTHubDeviceId, WeeklyToken, newNodes, DataAmount, 1, IoTHubDeviceId - 1, startingLink, currentNodeLink);
                }

                if (AzureAccess != null)
                {
                    ImplicitCast(DataAmount, newNodes.Length, MyProperty, IoTHubDeviceId);
                }
            }

            // The tail that starts after the range lands right after the merged node and any kept
            // nodes.
            Array.Copy(KnownOpCodes, DataAmount + MyProperty, newNodes, DataAmount + IgnoreCase, KnownOpCodes.Length - DataAmount - MyProperty);
            KnownOpCodes = newNodes;
        }

          /// <summary>
          /// Stores an entry for the node at new index BoolValue + BlobContext when
          /// FrameworkName.SetFlyValue accepts its link. The entry holds the merged count and the
          /// preceding link. The parallel array is created at the new length or reshaped first, so
          /// the index refers to the new layout.
          /// </summary>
          private void ToStatement(int NodeView, int ValueProvider, CancelStrings FrameworkName, MemoryTarget[] ExternAliases, int BoolValue, int BlobContext, int DefaultTimeout, ushort CorAppDomain, ushort PreviousLevel)
        {
            if (FrameworkName.SetFlyValue(PreviousLevel))
            {
                if (AzureAccess == null)
                {
                    AzureAccess = new HomogenizeEx[ExternAliases.Length];
                }
                else
                {
                    ImplicitCast(BoolValue, ExternAliases.Length, NodeView, ValueProvider);
                }

                AzureAccess[BoolValue + BlobContext] = new HomogenizeEx(DefaultTimeout, CorAppDomain);
            }
        }

        private void ImplicitCast(int Schemas, int FormatterType, int MaximumItems, int PartitionKey)
        {
            // Returns early at the target length, so the repeated calls from ValidateEnd and
            // ToStatement reshape at most once per merge.
            if (AzureAccess.Length == FormatterType) return;
            
            HomogenizeEx[] newFlyValues = new HomogenizeEx[FormatterType];
            Array.Copy(AzureAccess, 0, newFlyValues, 0, Schemas);
            // Keeps the head and shifts the tail left by PartitionKey - 1, dropping entries inside
            // the range; e.g. 10 entries, start 2, range 4, 4 merged: new length 7, and old 6..9
            // move to 3..6.
            Array.Copy(AzureAccess, Schemas + MaximumItems, newFlyValues, Schemas + MaximumItems - PartitionKey + 1, AzureAccess.Length - (Schemas + MaximumItems));
            AzureAccess = newFlyValues;
        }
        
        /// <summary>
        /// Builds the merged node's data from the nodes the predicate rejects. The first node's
        /// Bounds becomes the leading value, and each later merged node adds its Bounds followed by
        /// its Disposed values. The array size is the sum of their BestFriend counts minus one,
        /// which fits when each count is one plus its Disposed length.
        /// </summary>
        private MemberRefProps TestDeepClone(MemoryTarget[] SomeCoolValue, int IsUnreadOnly, int Collections, CancelStrings RequestCountry, ushort KeystoreName)
        {
            int NewValue = 0;
            for (int i = 0; i < Collections; i++)
            {
                if (!RequestCountry.ListQueuesImpl(SomeCoolValue[IsUnreadOnly + i].CompilePathVar, KeystoreName)) NewValue += SomeCoolValue[IsUnreadOnly + i].IsRolledBack.BestFriend;
            }

            int[] newFlyBytes = new int[NewValue - 1];
            int Gem = 0;

            for (int i = 0; i < Collections; i++)
            {
                if (!RequestCountry.ListQueuesImpl(SomeCoolValue[IsUnreadOnly + i].CompilePathVar, KeystoreName))
                {
                    // The first node's Bounds is passed to the constructor separately, so it is
                    // kept out of the array.
                    if (i > 0)
                    {
                        newFlyBytes[Gem] = SomeCoolValue[IsUnreadOnly + i].IsRolledBack.Bounds;
                        Gem++;
                    }

                    int[] tentativeValues = SomeCoolValue[IsUnreadOnly + i].IsRolledBack.Disposed;
                    if (tentativeValues != null)
                    {
                        for (int z = 0; z < tentativeValues.Length; z++)
                        {
                            newFlyBytes[Gem] = tentativeValues[z];
                            Gem++;
                        }
                    }
                }
            }

            return new MemberRefProps(SomeCoolValue[IsUnreadOnly].IsRolledBack.Bounds, newFlyBytes);
        }
        /// <summary>
        /// Must run before GoToDefinition or Cancel2, which index this array relative to the
        /// cursor.
        /// </summary>
        internal void FindImpl()
        {
            SelectionStart = new CommonTypes[KnownOpCodes.Length];
        }

        internal CommonTypes GoToDefinition(int NodeData)
        {
            return SelectionStart[AutoSelect + NodeData];
        }

        internal void Cancel2(int SuperProp, CommonTypes RatingCount)
        {
            SelectionStart[AutoSelect + SuperProp] = RatingCount;
        }
        /// <summary>
        /// Walks backward while ListQueuesImpl accepts each node's link and returns the offset of
        /// the first node rejected. Returns false if the walk leaves the array first. E.g. cursor
        /// 3, node 2 accepted, node 1 rejected: Recovering is -2 and the result is true.
        /// </summary>
        public bool RelocateSymURL(CancelStrings ReturnToken, ushort MarkerColor, out int Recovering)
        {
            Recovering = 0;

            do
            {
                Recovering--;
                if (RefreshHandler(Recovering)) return false;
            }
            while (ReturnToken.ListQueuesImpl(NullNotInEnum(Recovering), MarkerColor));

            return true;
        }
        /// <summary>
        /// Forward mirror of RelocateSymURL; the returned offset is positive.
        /// </summary>
        public bool EscapedQuote(CancelStrings HalfAnHour, ushort EscChar, out int IsMainAssembly)
        {
            IsMainAssembly = 0;
            do
            {
                IsMainAssembly++;
                if (RefreshHandler(IsMainAssembly)) return false;
            }
            while (HalfAnHour.ListQueuesImpl(NullNotInEnum(IsMainAssembly), EscChar));

            return true;
        }
    }
}
