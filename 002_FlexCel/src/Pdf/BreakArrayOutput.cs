/*
 * Provides the building blocks of a sequence matcher over an indexed list of ushort values held by
 * a JsonSchemaNode. The rules either match fixed sequences or rewrite the value at position 0.
 * RecurExpr decides which values matching passes over: it uses a TypeManager to classify each
 * value and a ushort flag mask to pick which classes are passed over. ArrayAccess holds Language
 * entries, and each entry owns a list of LeafQuad rules. XmlAxisType and HtmlStylizer rewrite
 * position 0 directly, while Model5 and MongoOp try candidate sequences in order and report how
 * many positions the first match spans.
 */
using System;
using System.Runtime.Remoting;

namespace FlexCel.Pdf
{
    internal class Entity1
    {
    }

    internal class RecurExpr
    {
        /// <summary>
        /// Classifier consulted for every value; when it is null, IsClose never passes a value over
        /// and WriteObject is always false.
        /// </summary>
        public TypeManager Reply;

        /// <summary>
        /// Maps Folder through Reply to a BecomeShutdown value and returns true only for
        /// PackagesFile, Compressed and InsertSql, each gated by mask bit 2, 4 or 8 of
        /// ResponseCodec. LoadedPlugins, DoNotChange and unlisted classes are never passed over.
        /// For example, ResponseCodec 6 passes over PackagesFile and Compressed values but not
        /// InsertSql ones.
        /// </summary>
        public bool IsClose(ushort Folder, ushort ResponseCodec)
        {
            if (Reply == null) return false;
            switch ((BecomeShutdown)Reply.RefreshHandler(Folder))
            {
                case BecomeShutdown.LoadedPlugins:
                    return false;

                case BecomeShutdown.PackagesFile:
                    return (ResponseCodec & 2) != 0;
                
                case BecomeShutdown.Compressed:
                    return (ResponseCodec & 4) != 0;

                case BecomeShutdown.InsertSql:
                    return (ResponseCodec & 8) != 0;

                case BecomeShutdown.DoNotChange:
                    return false;
            }
            return false;
        }

        internal bool WriteObject(ushort LocalVarToken)
        {
            if (Reply == null) return false;
            // True only when Reply maps the value to 3.
            return Reply.RefreshHandler(LocalVarToken) == 3;
        }

    }

    /// <summary>
    /// Fixed-size table of CaptureNode entries that RemoveDocument creates all at once and
    /// FixHoleLinkage searches by key.
    /// </summary>
    internal class ListReader
    {
        private CaptureNode[] ReceiverMock;

        public int IncludeOutput
        {
            get
            {
                if (ReceiverMock == null) return 0;
                return ReceiverMock.Length;
            }
        }

        internal void RemoveDocument(int ItemCount)
        {
            ReceiverMock = new CaptureNode[ItemCount];
            for (int i = 0; i < ItemCount; i++)
            {
                ReceiverMock[i] = new CaptureNode();
            }
        }

        public CaptureNode this[int TestDatabase]
        {
            get
            {
                return ReceiverMock[TestDatabase];
            }
        }
        /// <summary>
        /// Linear search that returns the VS2010Solution of the first node whose FakeDnsDefault
        /// equals Hasher cast to uint. It returns null when nothing matches, and also before
        /// RemoveDocument has run, because IncludeOutput is then 0.
        /// </summary>
        public ushort[] FixHoleLinkage(FileWrapper Hasher)
        {
            for (int i = 0; i < IncludeOutput; i++)
            {
                if (ReceiverMock[i].FakeDnsDefault == (uint)Hasher) return ReceiverMock[i].VS2010Solution;
            }
            return null;
        }
    }

    /// <summary>
    /// Table of Language entries. GetMemberNames must run before the indexer is used, although
    /// SelectKeyword already reports 0 before that.
    /// </summary>
    internal class ArrayAccess
    {
        private Language[] LeftButton;

        public void GetMemberNames(int CanSetText)
        {
            LeftButton = new Language[CanSetText];
            for (int i = 0; i < CanSetText; i++)
            {
                LeftButton[i] = new Language();
            }
        }

        public int SelectKeyword
        {
            get
            {
                if (LeftButton == null) return 0;
                return LeftButton.Length;
            }
        }

        public Language this[int LastExpr]
        {
            get
            {
                return LeftButton[LastExpr];
            }
        }

    }

    /// <summary>
    /// One table entry: a list of LeafQuad rules plus two ushort values. PrimInterface sizes
    /// HasDefault and MapWithRemap4 fills its slots; slots that are never filled stay null.
    /// </summary>
    internal class Language
    {
        internal ushort AppendLink;

        internal ushort Unescaped;

        internal LeafQuad[] HasDefault;

        public void PrimInterface(int Invoked)
        {
            HasDefault = new LeafQuad[Invoked];
        }

        public void MapWithRemap4(int Cancelled, LeafQuad IgnoreAreaUrl)
        {
            HasDefault[Cancelled] = IgnoreAreaUrl;
        }

        /// <summary>
        /// True only when FaultedReason is true and AppendLink equals 8.
        /// </summary>
        public bool ProcessBuffers(bool FaultedReason)
        {
            return FaultedReason && AppendLink == 8;
        }
    }

    /// <summary>
    /// Base of all rules; subclasses override SetIsRequired, StaticCall or both. The base versions
    /// report no match, so a call a subclass does not override is simply passed by.
    /// </summary>
    internal abstract class LeafQuad
    {
        /// <summary>
        /// Upper bound on the nesting depth argument; ArrayIndexCast raises ErrTooManyNestedObjects
        /// once a depth exceeds it.
        /// </summary>
        public const int TokenSecret = 100;

        public virtual bool SetIsRequired(JsonSchemaNode AppConfig, ArrayAccess SecureTcpPort, int SimpleVersion, RecurExpr TheCookie, ushort CanDragDrop)
        {
            return false;
        }

        public virtual bool StaticCall(JsonSchemaNode InitialCatalog, ArrayAccess ArrowToken, int ToolName, int[] CanceledText, int PersistNull, RecurExpr InlineElement, ushort InitLocals)
        {
            return false;
        }
    }

    /// <summary>
    /// Rule that adds the fixed offset HttpOnlyToken to the value at position 0, provided
    /// ChangedSubject accepts that value.
    /// </summary>
    internal class XmlAxisType: CompoundAssign
    {
        public int HttpOnlyToken;

        public override bool SetIsRequired(JsonSchemaNode HasWarnings, ArrayAccess AllEndpoints, int Converted, RecurExpr SomeBoolean, ushort Include)
        {
            if (ChangedSubject.ReadForward(HasWarnings.RedirectToUrl(0)) < 0) return false;

            // The sum is truncated to ushort, so it wraps. Value 10 with offset 5 gives 15, but
            // value 2 with offset -3 gives -1, which is stored as 65535.
            HasWarnings.UpdateRecord(0, (ushort)(HasWarnings.RedirectToUrl(0) + HttpOnlyToken));
            return true;
        }
    }

    /// <summary>
    /// Rule that replaces the value at position 0 with the CommitTimeout entry at the index
    /// ChangedSubject returns for that value. IdsAreNamed must size the table before GetILLabel
    /// fills it.
    /// </summary>
    internal class HtmlStylizer: CompoundAssign
    {
        private int[] CommitTimeout;

        internal void IdsAreNamed(int JobStore)
        {
            CommitTimeout = new int[JobStore];
        }

        internal void GetILLabel(int EraseSelection, short CursorIds)
        {
            CommitTimeout[EraseSelection] = CursorIds;
        }

        public override bool SetIsRequired(JsonSchemaNode ShowArguments, ArrayAccess MasterStatus, int Multiline, RecurExpr IsAddOn, ushort BuildInfo)
        {
            int Memory = ChangedSubject.ReadForward(ShowArguments.RedirectToUrl(0));
            // A negative index means the value is not accepted. An index beyond the table is also
            // rejected rather than throwing.
            if (Memory < 0 || Memory >= CommitTimeout.Length) return false;
            // Stored shorts are cast to ushort, so an entry of -1 becomes 65535.
            ShowArguments.UpdateRecord(0, (ushort)CommitTimeout[Memory]);
            return true;
        }
    }

    /// <summary>
    /// Candidate sequence EndOfArray, paired with the value Vectors that is reported when it
    /// matches.
    /// </summary>
    internal struct Plugin
    {
        public ushort Vectors;
        public ushort[] EndOfArray;

        internal bool AsArraySegment(JsonSchemaNode WindowSettings, int IsBackground, RecurExpr TestCollection, ushort Mapping, out int Disallow)
        {
            Disallow = 0;

            // This uses the last position the sequence would need with no values passed over; any
            // passed-over values are only found by the loop below.
            if (WindowSettings.CronSchedule(IsBackground + EndOfArray.Length - 1)) return false; //It's too short to have a match.

            int count = 0; 
            // ci starts one before IsBackground because the loop advances it before reading. A
            // passed-over value moves ci on without consuming an element of EndOfArray, so a match
            // can span more positions than EndOfArray.Length.
            int ci = IsBackground - 1;
            while (count < EndOfArray.Length)
            {
                ci++;
                if (WindowSettings.CronSchedule(ci)) return false;
                ushort Vs = WindowSettings.RedirectToUrl(ci);
                if (TestCollection.IsClose(Vs, Mapping)) continue; //we always match a close
                if (EndOfArray[count] != Vs) return false;
                count++;
            }
            // Disallow counts the positions from IsBackground - 1 through ci. With IsBackground 1
            // and a two-element sequence matched at positions 1 and 2, Disallow is 2 - 1 + 2 = 3.
            // One passed-over value in between pushes ci to 3 and Disallow to 4, and an empty
            // sequence gives 1.
            Disallow = ci - IsBackground + 2;
            return true;
        }

        public Plugin(ushort[] OldState, ushort TrackingCommit)
        {
            Vectors = TrackingCommit;
            EndOfArray = OldState;
        }

    }

    /// <summary>
    /// Rule that picks a row of Plugin candidates by ChangedSubject's index for the value at
    /// position 0, then applies the first candidate that matches from position 1. Call MoveViewLeft
    /// first, then HandleWHidden for each row, then EnsureNoHoles for each slot.
    /// </summary>
    internal class Model5: CompoundAssign
    {
        private Plugin[][] DefaultCharSet;

        internal void MoveViewLeft(int BlobContext)
        {
            DefaultCharSet = new Plugin[BlobContext][];
        }

        internal void HandleWHidden(int LineTrackers, int SelectedIndex)
        {
            DefaultCharSet[LineTrackers] = new Plugin[SelectedIndex];
        }

        internal void EnsureNoHoles(int IsoDateLocal, int ShouldReset, ushort[] InternalHttpIp, ushort TypeUnderTest)
        {
            DefaultCharSet[IsoDateLocal][ShouldReset] = new Plugin(InternalHttpIp, TypeUnderTest);
        }

        public override bool SetIsRequired(JsonSchemaNode Session, ArrayAccess RemovePrefix, int Coolness, RecurExpr PreviousPath, ushort Nullreal)
        {
            int Memory = ChangedSubject.ReadForward(Session.RedirectToUrl(0));
            if (Memory < 0 || Memory >= DefaultCharSet.Length) return false;

            // Candidates are tried in stored order; the first match wins and later candidates are
            // not tried.
            Plugin[] order = DefaultCharSet[Memory];
            for (int i = 0; i < order.Length; i++)
            {
                int Disallow;
                if (order[i].AsArraySegment(Session, 1, PreviousPath, Nullreal, out Disallow))
                {
                    // The third argument counts position 0 plus the matched elements and excludes
                    // passed-over values, while Disallow counts every spanned position.
                    Session.ConstructType(0, Disallow, order[i].EndOfArray.Length + 1, order[i].Vectors, PreviousPath, Nullreal);
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Rule made of a required main sequence DoRTBootstrap, an optional preceding sequence
    /// Stacktrace and an optional following sequence TypeName, plus the Service links that run once
    /// it matches.
    /// </summary>
    internal class MongoOp
    {
        public ushort[] Stacktrace;

        public ushort[] DoRTBootstrap;
        public ushort[] TypeName;

        public BsonTrieNode[] Service;

        /// <summary>
        /// Matches DoRTBootstrap forward from LinkMetaData and Stacktrace backward starting at
        /// LinkMetaData - 2. It then matches TypeName forward from just after the last main
        /// position. With LinkMetaData 1, the backward reads start at position -1. Passed-over
        /// values consume no element in any of the three sequences.
        /// </summary>
        internal bool MakeRequest(JsonSchemaNode SortFly, int LinkMetaData, TypeManager Successors, TypeManager IsRejected, TypeManager DefaultWidth, bool Postfixes, RecurExpr IsDynamic, ushort RawValue, out int SpecialsBag)
        {
            SpecialsBag = 0;

            if (SortFly.CronSchedule(LinkMetaData + DoRTBootstrap.Length - 1)) return false; //It's too short to have a match.

            int count = 0;
            int ci = LinkMetaData - 1;
            while (count < DoRTBootstrap.Length)
            {
                ci++;
                if (SortFly.CronSchedule(ci)) return false;
                ushort Vs = SortFly.RedirectToUrl(ci);
                if (IsDynamic.IsClose(Vs, RawValue)) continue; //we always match a close
                // When Postfixes is set, each compared value is first mapped through the manager
                // for its sequence: IsRejected here, Successors for the preceding sequence and
                // DefaultWidth for the following one. A missing manager fails the whole match. The
                // pass-over test always uses the unmapped value.
                if (Postfixes)
                {
                    if (IsRejected == null) return false;
                    Vs = IsRejected.RefreshHandler(Vs);
                }
                if (DoRTBootstrap[count] != Vs) return false;
                count++;
            }

            if (Stacktrace != null)
            {
                count = 0;
                int cs = LinkMetaData - 1;
                while (count < Stacktrace.Length)
                {
                    cs--;
                    if (SortFly.CronSchedule(cs)) return false;
                    ushort Vs = SortFly.RedirectToUrl(cs);
                    if (IsDynamic.IsClose(Vs, RawValue)) continue; //we always match a close
                    if (Postfixes)
                    {
                        if (Successors == null) return false;
                        Vs = Successors.RefreshHandler(Vs);
                    }
                    if (Stacktrace[count] != Vs) return false;
                    count++;
                }
            }

            if (TypeName != null)
            {
                // Like the first check, this assumes no passed-over values in either forward
                // sequence.
                if (SortFly.CronSchedule(LinkMetaData + DoRTBootstrap.Length + TypeName.Length - 1)) return false; //It's too short to have a match.
                // Continues from ci, the last main position, so TypeName must follow the main
                // sequence directly, apart from passed-over values.
                int ci2 = ci;
                count = 0;
                while (count < TypeName.Length)
                {
                    ci2++;
                    if (SortFly.CronSchedule(ci2)) return false;
                    ushort Vs = SortFly.RedirectToUrl(ci2);
                    if (IsDynamic.IsClose(Vs, RawValue)) continue; //we always match a close
                    if (Postfixes)
                    {
                        if (DefaultWidth == null) return false;
                        Vs = DefaultWidth.RefreshHandler(Vs);
                    }
                    if (TypeName[count] != Vs) return false;
                    count++;
                }
            }

            // The span excludes the preceding and following sequences and counts only positions
            // LinkMetaData - 1 through the end of the main match, the same way
            // Plugin.AsArraySegment does.
            SpecialsBag = ci - LinkMetaData + 2;
            return true;
        }
    }

    /// <summary>
    /// Maps one ushort to another. It is used both to classify values for passing over and to remap
    /// values before comparison.
    /// </summary>
    internal abstract class TypeManager
    {
        internal abstract ushort RefreshHandler(ushort WriteCount);
    }
}
