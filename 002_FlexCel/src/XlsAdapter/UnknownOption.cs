/*
 * Indexes FloatAuto items in two ways. By BlobType, case-insensitively, items sit in chains of
 * RealInput nodes so duplicate names are kept. By the long from InsertItemsAt, items sit in an id
 * map, except that items whose id is negative when added wait in IdlePool. StopService moves those
 * waiting items into the id map before each id lookup or removal, so an id assigned later is still
 * found. Name lookups succeed only when exactly one item has the name.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class UnknownOption
    {
        /// <summary>
        /// Head node per name; further items with that name hang off Initobj.
        /// </summary>
        private Dictionary<string, RealInput> EpochTime;
        private Dictionary<long, FloatAuto> TailLength;
        /// <summary>
        /// Items added while InsertItemsAt was negative.
        /// </summary>
        private List<FloatAuto> IdlePool;

        public UnknownOption()
        {
            EpochTime = new Dictionary<string, RealInput>(StringComparer.OrdinalIgnoreCase);
            TailLength = new Dictionary<long, FloatAuto>();
            IdlePool = new List<FloatAuto>();
        }

        internal void ToSByte(FloatAuto GroupByAlias)
        {
            long Ax = GroupByAlias.InsertItemsAt();
            // A negative id is not stored yet; StopService retries it later.
            if (Ax < 0)
            {
                IdlePool.Add(GroupByAlias);
                return;
            }
            TailLength[Ax] = GroupByAlias;
        }

        /// <summary>
        /// Items with null or empty BlobType are not indexed by name. A duplicate is linked right
        /// after the head, so the head stays the first item added.
        /// </summary>
        internal void SetILMap(FloatAuto ScriptArgs)
        {
            if (string.IsNullOrEmpty(ScriptArgs.BlobType)) return;

            RealInput NewNode = new RealInput();
            NewNode.InstanceField = ScriptArgs;
            RealInput OldNode;
            if (EpochTime.TryGetValue(ScriptArgs.BlobType, out OldNode))
            {
                NewNode.Initobj = OldNode.Initobj;
                OldNode.Initobj = NewNode;
                return;
            }
            NewNode.Initobj = null;
            EpochTime.Add(ScriptArgs.BlobType, NewNode);
        }

        internal void ResetPassword(long AccessorRemove)
        {            
            StopService();
            TailLength.Remove(AccessorRemove);
        }
        
        /// <summary>
        /// Unlinks CanBeSet from its name chain by reference identity. Removing the head replaces
        /// the dictionary entry with the next node, or drops the name if no node follows.
        /// </summary>
        internal void ToVendor(FloatAuto CanBeSet)
        {
            StopService();

            if (CanBeSet == null || string.IsNullOrEmpty(CanBeSet.BlobType)) return;
            RealInput Head;
            if (!EpochTime.TryGetValue(CanBeSet.BlobType, out Head)) return;

            RealInput Node = Head;
            RealInput Prev = null;
            while (Node != null)
            {
                if (ReferenceEquals(Node.InstanceField, CanBeSet)) break;
                Prev = Node;
                Node = Node.Initobj;
            }
            if (Node == null) return;

            if (Prev != null)
            {
                Prev.Initobj = Node.Initobj;
            }
            else
            {
                RealInput NewNext = Node.Initobj;
                EpochTime.Remove(CanBeSet.BlobType);
                if (NewNext != null) EpochTime.Add(CanBeSet.BlobType, NewNext);
            }
        }

        private void StopService()
        {
            foreach (var Many in IdlePool)
            {
                long Ax = Many.InsertItemsAt();
                // An id still equal to -1 at this point raises an internal error instead of being
                // stored.
                if (Ax == -1)
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);

                TailLength[Ax] = Many;
            }
            IdlePool.Clear();
        }

        /// <summary>
        /// Returns "@" plus the name when exactly one item has it; null when the name is absent or
        /// shared.
        /// </summary>
        internal string Create2(string PreviousNodes)
        {
            if (PreviousNodes == null) return null;
            RealInput node;
            if (!EpochTime.TryGetValue(PreviousNodes, out node)) return null;
            if (node.Initobj != null) return null;
            return "@" + PreviousNodes;
        }

        internal FloatAuto IdSelectors(string Commands)
        {
            RealInput node;
            if (!EpochTime.TryGetValue(Commands, out node)) return null;
            if (node.Initobj != null) return null;
            return node.InstanceField;
        }

        internal FloatAuto AsCharacter(string Greeting)
        {
            StopService();
            long Ax;
            // MapWithRemap3 turns Greeting into an id; null results if that conversion or the
            // lookup fails.
            if (!FlexCel.Core.ArglistAccess.MapWithRemap3(Greeting, out Ax)) return null;
            FloatAuto Result;
            if (!TailLength.TryGetValue(Ax, out Result)) return null;
            return Result;
        }

        internal FloatAuto FormatRange(long Jobgroup)
        {
            StopService();
            FloatAuto Result;
            if (!TailLength.TryGetValue(Jobgroup, out Result)) return null;
            return Result;
        }
    }
}
