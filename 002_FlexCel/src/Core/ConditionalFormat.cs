/*
 * Holds data for building object properties. It has a record that pairs a cell address with rich
 * text and a direction string, and a dictionary from LeafBArray keys to object properties with a
 * side table of those records by integer. It also has a settings holder that writes its values
 * onto a TObjectProperties, and a tree node that copies itself recursively.
 * LockQueueInfo.ForAllSettings applies ReadInt, then Aliases, then TxtPassword, so a later step
 * can overwrite fields an earlier one set.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class ProxyDetector
    {
        /// <summary>
        /// Upper left corner
        /// </summary>
        public TCellAddress HeadRequest;

        /// <summary>
        /// Rule
        /// </summary>
        public TRichString Machine;

        /// <summary>
        /// Direction where this applies
        /// </summary>
        public string LastPaletteDir;

        public ProxyDetector(TCellAddress IsInt64, TRichString BufferState, string UpperBound)
        {
            HeadRequest = IsInt64;
            Machine = BufferState;
            LastPaletteDir = UpperBound;
        }
    }

    internal class ColorPoint : Dictionary<LeafBArray, TObjectProperties>
    {
        public Dictionary<int, ProxyDetector> WuQuantizer = new Dictionary<int, ProxyDetector>();
    }

    internal class LockQueueInfo
    {
        /// <summary>
        /// Set once in the constructor; when true, ForAllSettings skips copying the five text and
        /// flag fields below.
        /// </summary>
        public readonly bool Coloring;
        public int FrameIndex;

        public EditingMode TheOutputCache;

        public string ReadInt;

        public string CheckpointByte;
        public string LPWStr;
        public string UuidLegacy;
        public bool RootRole;
        public bool CanRead;

        public BsonString Aliases;
        public TrieNode TxtPassword;

        public LockQueueInfo(bool NewMember)
        {
            Coloring = NewMember;
        }

        /// <summary>
        /// ShapeName stays unchanged when ReadInt is null or empty. Without TxtPassword, an object
        /// whose type is still Undefined becomes Picture; with it, DefineMethods chooses the type.
        /// </summary>
        internal void ForAllSettings(TObjectProperties OperationType)
        {
            if (!string.IsNullOrEmpty(ReadInt)) OperationType.ShapeName = ReadInt;
            if (Aliases != null) Aliases.MergeOrigins(OperationType);
            if (TxtPassword != null) TxtPassword.DefineMethods(OperationType);
            else if (OperationType.NotInScriipt.ObjectType == TObjectType.Undefined) OperationType.NotInScriipt.ObjectType = TObjectType.Picture;

            if (!Coloring)
            {
                OperationType.WorkProfile = CheckpointByte;
                OperationType.CodeGen = LPWStr;
                OperationType.CellSize = UuidLegacy;
                OperationType.OrderHelper = RootRole;
                OperationType.SuspensionHost = CanRead;
            }
        }
    }

    internal class EditingMode
    {
        internal byte[] UrlModifier;
        internal string TargetNames;
        internal CorSymVarFlag DiskName;

        internal List<EditingMode> Subscribers = new List<EditingMode>();

        /// <summary>
        /// Returns a deep copy: the byte array goes into a new array and each child is copied by
        /// recursion, so changes to the copy's bytes or child list don't reach this instance, while
        /// TargetNames and DiskName are assigned directly.
        /// </summary>
        internal EditingMode IsFailed()
        {
            EditingMode Result = new EditingMode();

            if (UrlModifier != null)
            {
                Result.UrlModifier = new byte[UrlModifier.Length];
                Array.Copy(UrlModifier, Result.UrlModifier, Result.UrlModifier.Length);
            }
 
            Result.TargetNames = TargetNames;
            Result.DiskName = DiskName;

            // A null Subscribers list yields a copy with an empty list, since the new instance
            // creates its own.
            if (Subscribers != null)
            {
                for (int i = 0; i < Subscribers.Count; i = checked(i + 1))
                {
                    Result.Subscribers.Add(Subscribers[i].IsFailed());
                }
            }

            return Result;
        }
    }
}
