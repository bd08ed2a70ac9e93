using System;
using System.Collections.Generic;

using FlexCel.Core;

using System.Collections;

//We could use SortedList directly, or some other method like having a flag in the dictionary to invalidate the order,
//but this way we use the list directly instead of always searching for the indices and items.
//I think It's the fastest way, both in terms of access and modifying.

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This is a sorted collection that holds a value from a beginning of a range to the end. It stores that range in a node.
    /// Nodes are merged if they have the same property.
    /// Ranges of cells should be constrained inside xls limits, but there are cases when we want to store larger ranges (like in the ColBreaks/RowBreaks).
    /// </summary>
    internal class Invoice<T> where T : ObjNameSym, new()
    {
        /// <summary>
        /// Nodes are kept sorted by KeyField, do not overlap, and each covers KeyField..Pinned
        /// inclusive.
        /// </summary>
        List<T> LinkInfo;
        int Subtract;

        /// <summary>
        /// Initializes a new instance of the <see cref="Invoice{T}"/> class.
        /// </summary>
        /// <param name="BookName">The max value for a node. Any nodes with a greater value, will be cut off.</param>
        public Invoice(int BookName)
        {
            Subtract = BookName;
            LinkInfo = new List<T>();
        }

        /// <summary>
        /// Returns the index of the node starting at NewListName, or -(insertion point + 1) if there is none.
        /// </summary>
        private int AddListener(int NewListName)
        {
            // Binary search.
            int lo = 0;
            int hi = LinkInfo.Count-1;
            while (lo <= hi)
            {
                int i = (lo + hi) / 2;
                int c = LinkInfo[i].KeyField;
                if (c < NewListName)
                    lo = i + 1;
                else if (c > NewListName)
                    hi = i - 1;
                else
                    return i;
            }
            // For a miss, this is the same value as ~lo.
            return -(lo + 1);
        }

        /// <summary>
        /// Returns the node containing that index, or null if index is not in any node.        
        /// </summary>
        internal T RenderContacts(int TargetResult, out int Geometries)
        {
            Geometries = 0;
            // Positions outside 0..Subtract never belong to a node and leave Geometries at 0.
            if (TargetResult < 0 || TargetResult > Subtract) return null;
            Geometries = AddListener(TargetResult);
            if (Geometries >= 0) return LinkInfo[Geometries];
            // ~(-(lo + 1)) is lo, so this is the node just before the insertion point, the only
            // one that can contain TargetResult; when none does, Geometries still indicates it, so
            // callers insert after it.
            Geometries = ~Geometries - 1;
            if (Geometries >= 0 && Geometries < LinkInfo.Count && LinkInfo[Geometries].KeyField <= TargetResult && LinkInfo[Geometries].Pinned >= TargetResult) return LinkInfo[Geometries];
            return null;
        }

        /// <summary>
        /// Adds a range, merging with neighbours whose properties match and trimming or removing
        /// whatever it overlaps.
        /// </summary>
        internal void VisitLambda(T PreferTable)
        {
            // The range is clamped into 0..Subtract first.
            if (PreferTable.KeyField < 0) PreferTable.KeyField = 0;
            if (PreferTable.Pinned > Subtract) PreferTable.Pinned = Subtract; //Shouldn't happen...



            int n;
            T node = RenderContacts(PreferTable.KeyField, out n);

            int pos;
            // A node ending right before the new range is a merge candidate.
            if (n >= 0 && LinkInfo[n].Pinned == PreferTable.KeyField - 1)
            {
                T No = LinkInfo[n];
                if (No.AddReference(PreferTable))
                    node = LinkInfo[n];
            }

            if (n >= 1 && LinkInfo[n - 1].Pinned == PreferTable.KeyField - 1)
            {
                T No = LinkInfo[n - 1];
                if (No.AddReference(PreferTable))
                {
                    n--;
                    node = LinkInfo[n];  //LinkInfo[n] is the new node (merged with Node)
                }
            }

            // If the new range matches the node that contains its start, that node is extended
            // instead of inserting a new one.
            if (PreferTable.AddReference(node))
            {
                node.Pinned = Math.Max(node.Pinned, PreferTable.Pinned);
                PreferTable = node;
            }
            else
            {
                // Cuts the existing node around the new range; SetScopeRange may split it or move
                // n back.
                if (node != null)
                    SetScopeRange(node, ref n, PreferTable.KeyField, PreferTable.Pinned);
                n++;
                LinkInfo.Insert(n, PreferTable);
            }


            // Nodes after the insertion: those fully covered are removed, the first partly
            // overlapping or adjacent one is merged or trimmed to start right after the new range.
            pos = n + 1;
            while (pos < LinkInfo.Count)
            {
                if (LinkInfo[pos].Pinned <= PreferTable.Pinned)
                {
                    LinkInfo.RemoveAt(pos);
                    continue;
                }
                // A gap after the new range means no later node can touch it.
                if (LinkInfo[pos].KeyField > PreferTable.Pinned + 1) break;

                T loopNode = LinkInfo[pos];

                if (loopNode.AddReference(PreferTable))
                {
                    PreferTable.Pinned = LinkInfo[pos].Pinned;
                    LinkInfo.RemoveAt(pos);
                    break;
                }
                else
                {
                    LinkInfo[pos].KeyField = PreferTable.Pinned + 1;
                    if (LinkInfo[pos].Pinned < LinkInfo[pos].KeyField) LinkInfo.RemoveAt(pos);
                    break;
                }
            }
        }

        internal T AcceptVisitor(int ShellVersion)
        {
            int temp;
            return RenderContacts(ShellVersion, out temp);
        }

        #region For very low level operations searching the nodes.

        /// <summary>
        /// To be used with a for i=0 to node count where you want to loop through the nodes collection.
        /// </summary>
        internal T TestColumns(int TargetElement)
        {
            return LinkInfo[TargetElement];
        }

        #endregion

        internal void AddTagSet()
        {
            LinkInfo.Clear();
        }


        #region Add & Shift Ranges


        /// <summary>
        /// Deletes "AdoUtil" positions starting at "EventSourcing", and moves the nodes after them to the left.
        /// </summary>
        internal void TransformFor(int EventSourcing, int AdoUtil)
        {
            // Deleting 3 positions from 10 removes 10..12, so to is 12.
            int to = EventSourcing + AdoUtil - 1;

            int n;
            T node = RenderContacts(EventSourcing, out n);
            if (node != null) SetScopeRange(node, ref n, EventSourcing, to);

            int d = 0;//number of elements to remove
			for (int i = n + 1; i < LinkInfo.Count; i++)
			{
				if (LinkInfo[i].Pinned <= to)
				{
					d++; continue;
				}

				// Keys above Subtract are left where they are, and none moves below the deleted
				// start.
				if (LinkInfo[i].KeyField <= Subtract) LinkInfo[i].KeyField -= AdoUtil;
				if (LinkInfo[i].KeyField < EventSourcing) LinkInfo[i].KeyField = EventSourcing;

				// Ends near the upper limit keep their value so open-ended ranges stay open-ended.
				if (LinkInfo[i].Pinned < Subtract - 1) LinkInfo[i].Pinned -= AdoUtil;
			}

			if (d > 0) LinkInfo.RemoveRange(n + 1, d);

			// Removing the gap can make two nodes adjacent, so they are merged if compatible.
			if (n >= 0 && n+1 < LinkInfo.Count && LinkInfo[n].Pinned+1 == LinkInfo[n + 1].KeyField)
            {
                T v = LinkInfo[n];
                if (v.AddReference(LinkInfo[n + 1]))
                { LinkInfo[n].Pinned = LinkInfo[n + 1].Pinned; LinkInfo.RemoveAt(n + 1); }
            }
        }

        /// <summary>
        /// Checks if there is a node crossing index, and breaks the node in two.
        /// Then moves the nodes after index by the given count.
        /// </summary>
        internal void TestKeepTemp(int FormIndex, int FolderSize)
        {
            int n;
            T node = RenderContacts(FormIndex, out n);
            if (node != null)
            {
                if (node.KeyField < FormIndex)
                {
                    T newNode = (T)node.UpdateSize();
                    newNode.KeyField = FormIndex;
                    LinkInfo.Insert(n + 1, newNode);
                    node.Pinned = FormIndex - 1;
                }
                else n--;
            }

            // Shifted ends are not clamped to Subtract.
            for (int i = LinkInfo.Count - 1; i > n; i--)
            {
                LinkInfo[i].KeyField += FolderSize;
                LinkInfo[i].Pinned += FolderSize;
            }
        }



        /// <summary>
        /// Count of nodes in the dictionary.
        /// </summary>
        internal int OhlohProject
        {
            get { return LinkInfo.Count; }
        }

        /// <summary>
        /// Copies nodes from one collection to another.
        /// No add or shift is performed, so cut any nodes in advance if you want to cut the target dictionary.
        /// </summary>
        internal void ParseValue(Invoice<T> ElseBlock)
        {
            for (int i = 0; i < ElseBlock.OhlohProject; i++)
            {
                T v = ElseBlock.TestColumns(i);
                // Copies with UpdateSize, so the two collections do not share nodes.
                LinkInfo.Add((T)v.UpdateSize());
            }
        }


        /// <summary>
        /// Analyzes a range of cells, calling the appropiate routine to add new styles, replace existing styles or modify 
        /// styles that are inside the given range.
        /// </summary>
        internal void InPlaceMulAdd(int RepeatInterval, int ReservedSeats, Action<T> DefaultClosed, Func<int, int, T> Histogram)
        {
            int n;

            T node = RenderContacts(RepeatInterval, out n);
            int pos = RepeatInterval;
            while (pos <= ReservedSeats)
            {
                int toPos;
                T formatNode;
                if (node == null)
                {
                    if (n + 1 < OhlohProject)
                        toPos = Math.Min(LinkInfo[n + 1].KeyField - 1, ReservedSeats);
                    else
                        toPos = ReservedSeats;
                    formatNode = Histogram(pos, toPos);
                }
                else
                {
                    toPos = Math.Min(node.Pinned, ReservedSeats);
                    formatNode = (T)node.UpdateSize();
                    formatNode.KeyField = pos;
                    formatNode.Pinned = toPos;
                }


                if (formatNode != null)
                {
                    DefaultClosed(formatNode);

                    VisitLambda(formatNode);

                    //VisitLambda may have merged or removed ranges, so n might no longer point to the right node.
                    //It can only have moved a little, so we search back and forward for it.
                    if (n >= LinkInfo.Count) n = LinkInfo.Count - 1;
                    while (n > 0 && LinkInfo[n].KeyField > pos)
                        n--;
                    while (n + 1 < LinkInfo.Count && LinkInfo[n + 1].KeyField <= pos)
                        n++;

                }
                pos = toPos + 1;
                if (n + 1 < LinkInfo.Count && pos >= LinkInfo[n + 1].KeyField)
                {
                    n++;
                    node = LinkInfo[n];
                }
                else
                    node = null;
            }
        }

        /// <summary>
        /// Clears IsElevated..StringValue, trimming partly covered nodes at both ends.
        /// </summary>
        internal void ReadEnum(int IsElevated, int StringValue)
        {
            int n;
            T node = RenderContacts(IsElevated, out n);
            if (node != null)
            {
                SetScopeRange(node, ref n, IsElevated, StringValue);
            }

            n++;

            int d = 0;
            for (int i = n; i < LinkInfo.Count; i++)
            {
                // Any node ending within the cleared range is dropped; the first one reaching past
                // it is trimmed below.
                if (LinkInfo[i].Pinned > StringValue) break;
                d++;
            }
            if (d > 0) LinkInfo.RemoveRange(n, d);

            if (n >= LinkInfo.Count) return;

            node = LinkInfo[n];
            if (node.KeyField < StringValue + 1) node.KeyField = StringValue + 1;
        }


        /// <summary>
        /// Removes IsProcessed..RouteName from AstNodes; if it starts before that range, it keeps
        /// the head, with a copy holding any tail inserted after it; otherwise it is trimmed or
        /// removed and the index moves back one so that index + 1 is the next node.
        /// </summary>
        private void SetScopeRange(T AstNodes, ref int Unacknowledged, int IsProcessed, int RouteName)
        {
            if (AstNodes.KeyField < IsProcessed)
            {
                if (AstNodes.Pinned > RouteName)
                {
                    T newNode = (T)AstNodes.UpdateSize();
                    newNode.KeyField = RouteName + 1;
                    LinkInfo.Insert(Unacknowledged + 1, newNode);
                }
                AstNodes.Pinned = IsProcessed - 1;
            }
            else
            {
                if (AstNodes.Pinned > RouteName)
                    AstNodes.KeyField = RouteName + 1;
                else
                    LinkInfo.RemoveAt(Unacknowledged);

                Unacknowledged--;
            }
        }

        /// <summary>
        /// Copies the value at InputFile to the single position Deselect, or clears Deselect if
        /// none, then clears InputFile.
        /// </summary>
        internal void EmitBranchable(int InputFile, int Deselect)
        {
            T node = AcceptVisitor(InputFile);
            if (Deselect >= 0 && Deselect <= Subtract)
            {
                if (node == null) ReadEnum(Deselect, Deselect);
                else
                {
                    T newNode = (T)node.UpdateSize();
                    newNode.KeyField = Deselect;
                    newNode.Pinned = Deselect;
                    VisitLambda(newNode);
                }
            }

            ReadEnum(InputFile, InputFile);
        }

        /// <summary>
        /// Copies the value at IsConnecting to MaximumItems without clearing the source; targets
        /// outside 0..Subtract are ignored.
        /// </summary>
        internal void GetEvenNumbers(int IsConnecting, int MaximumItems)
        {
            T node = AcceptVisitor(IsConnecting);
            if (MaximumItems >= 0 && MaximumItems <= Subtract)
            {
                if (node != null)
                {
                    T newNode = (T)node.UpdateSize();
                    newNode.KeyField = MaximumItems;
                    newNode.Pinned = MaximumItems;
                    VisitLambda(newNode);
                }
                else ReadEnum(MaximumItems, MaximumItems);
            }
        }

        #endregion
    }
}
