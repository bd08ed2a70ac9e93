/*
 * Writes a tagged-PDF structure tree root with its K, ParentTree and RoleMap entries, and holds
 * the helper state it uses: table and row tag grouping, chart or figure role names, and a
 * name-keyed set of attachment entries. LoginFixture reserves object ids from a BinderWrapper,
 * writes the root dictionary that points at those ids, and only then writes the ParentTree and
 * RoleMap objects themselves. GuidParser gathers per-row id ranges and hands them to an IPdfTagger
 * as TR and Table tags, splitting rows across tables in fixed-size chunks. DiscardReader keeps
 * attachment entries keyed by file name and returns those names as sorted UTF-16 byte keys.
 */
namespace FlexCel.Pdf
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Runtime;
    using System.Text;
    #region FlexCel Namespace
    using FlexCel.Core;
    using FlexCel.Render;
    #endregion FlexCel Namespace

    /// <summary>
    /// Writes the structure tree root object and its two dependent objects; the root's own id and
    /// the list of top-level kids are gathered before GetMemberList runs.
    /// </summary>
    internal class LoginFixture
    {
        /// <summary>
        /// Cached id of the root object; -1 means no id has been requested yet.
        /// </summary>
        private int SubProperName = -1;
        /// <summary>
        /// Ids of the top-level structure elements, written as the root's K entry in the order they
        /// were added.
        /// </summary>
        private List<int> FinallyScope = new List<int>();
        /// <summary>
        /// Asks FileSearch for an id only on the first call, so every later call returns the same
        /// id.
        /// </summary>
        internal int ExecuteNext(BinderWrapper TrueStatement)
        {
            if (SubProperName < 0) SubProperName = TrueStatement.FileSearch();
            return SubProperName;
        }

        /// <summary>
        /// Duplicates are not filtered, so adding an id twice writes it twice in K.
        /// </summary>
        internal void DisableTimer(int FormValues)
        {
            FinallyScope.Add(FormValues);
        }

        public LoginFixture()
        {
        }

        /// <summary>
        /// Both dependent ids are reserved before the root dictionary is closed, because the root
        /// must refer to them by id; their objects can only be written once the root object has
        /// ended.
        /// </summary>
        public void GetMemberList(OwinConstants Postfixes, BinderWrapper JobStore, SnippetElement BaseString, IPdfTagActions IsReusable)
        {
            Postfixes.SetForeground(JobStore);
            
            ExecuteNext(JobStore);
            FooRegistry.ShowStats(JobStore, Postfixes, SubProperName);

            AnyActionMatch.GetLocalCount(Postfixes);
            ValueFor(Postfixes, FinallyScope);

            
            //ParentTree
            int ParentTreeId = JobStore.FileSearch();
            // ParentTreeNextKey is one more than Field100, so a Field100 of 41 writes 42.
            GetDoubleValue(Postfixes, JobStore, ParentTreeId, BaseString.Field100 + 1);
            
            
            //RoleMap
            int RoleMapId = JobStore.FileSearch();
            SerializeList(Postfixes, JobStore, RoleMapId);
            AnyActionMatch.ScanChildren(Postfixes, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
            
            AnyActionMatch.EndObject(Postfixes);
            FooRegistry.SkipsComments(Postfixes);
            
            //ParentTree
            AppendRecordTo(Postfixes, JobStore, ParentTreeId, BaseString);

            //RoleMap
            TestGroupJoin(Postfixes, JobStore, RoleMapId, IsReusable);

            Postfixes.ReadSemantics(JobStore);   //Close after creating the pages.
        }
        
        
        /// <summary>
        /// Writes nothing when the sequence is null or empty, a single bare value for one id, and
        /// an array for two or more. For {5,7,9}: K is written for 5, "[" and 5 are written when 7
        /// arrives, 7 is written when 9 arrives, then 9 and "]" are written after the loop. For
        /// {5}: K, a space, then 5.
        /// </summary>
        internal static void ValueFor(OwinConstants OrderOfLoading, IEnumerable<int> JobFiles)
        {
            if (JobFiles == null) return;

            int TotalVals = 0;
            int Val = 0;

            foreach (var v in JobFiles)
            {
                // Each value is written one step late, so the last one can be told apart and
                // written without KeySet.
                if (TotalVals == 0) ConcreteObject.SplitScopes(OrderOfLoading, TPdfTokens.GetString(TPdfToken.KName));
                if (TotalVals > 0)
                {
                    if (TotalVals == 1) ConcreteObject.SplitScopes(OrderOfLoading, TPdfTokens.GetString(TPdfToken.OpenArray));
                    ConcreteObject.KeySet(OrderOfLoading, FooRegistry.BindCommand(Val));
                }
                Val = v;
                TotalVals++;
            }

            if (TotalVals == 1) ConcreteObject.SplitScopes(OrderOfLoading, " ");

            if (TotalVals > 0) ConcreteObject.SplitScopes(OrderOfLoading, FooRegistry.BindCommand(Val));

            if (TotalVals > 1) ConcreteObject.SplitScopes(OrderOfLoading, TPdfTokens.GetString(TPdfToken.CloseArray));
        }

        private void GetDoubleValue(OwinConstants TestMember, BinderWrapper NumberToReturn, int IsVirtualCall, int IsFriend)
        {
            AnyActionMatch.CreateBaseName(TestMember, TPdfToken.ParentTreeName, FooRegistry.BindCommand(IsVirtualCall));
            AnyActionMatch.ClassNameTest(TestMember, TPdfToken.ParentTreeNextKeyName, IsFriend);
        }

        /// <summary>
        /// Writes the ParentTree number tree as one flat Nums array of key and reference pairs,
        /// taken from the first SeatInfoId entries of IsInstance.
        /// </summary>
        private void AppendRecordTo(OwinConstants BlockStack, BinderWrapper SelectionEnd, int DummyParameter, SnippetElement IsInstance)
        {
            FooRegistry.ShowStats(SelectionEnd, BlockStack, DummyParameter);
            AnyActionMatch.GetLocalCount(BlockStack);
            ConcreteObject.SplitScopes(BlockStack, TPdfTokens.GetString(TPdfToken.NumsName));
            ConcreteObject.SplitScopes(BlockStack, TPdfTokens.GetString(TPdfToken.OpenArray));

            for (int i = 0; i < IsInstance.SeatInfoId; i++)
            {
                XmlBamlNode Attr = IsInstance[i];
                // Entries with a negative key or a negative target are skipped, so that pair is
                // absent from Nums.
                if (Attr.OnlyChild >= 0 && Attr.ServerInfo >= 0)
                {
                    // Invariant culture keeps the key in plain ASCII digits whatever the current
                    // locale is.
                    ConcreteObject.SplitScopes(BlockStack, Attr.OnlyChild.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
                    ConcreteObject.KeySet(BlockStack, FooRegistry.BindCommand(Attr.ServerInfo));
                }
            }

            ConcreteObject.SplitScopes(BlockStack, TPdfTokens.GetString(TPdfToken.CloseArray));
            AnyActionMatch.EndObject(BlockStack);
            FooRegistry.SkipsComments(BlockStack);
        }
        
        private void SerializeList(OwinConstants CallbackUrl, BinderWrapper HasTypes, int LifetimeEvent)
        {
            AnyActionMatch.CreateBaseName(CallbackUrl, TPdfToken.RoleMapName, FooRegistry.BindCommand(LifetimeEvent));
        }
        /// <summary>
        /// The role mappings come from the IPdfTagActions caller through a Model3 built on the same
        /// stream, and are written between the object header and its end.
        /// </summary>
        private void TestGroupJoin(OwinConstants NoInlining, BinderWrapper IsIdentity, int AsBsonMaxKey, IPdfTagActions CausesDirty)
        {
            FooRegistry.ShowStats(IsIdentity, NoInlining, AsBsonMaxKey);
            AnyActionMatch.GetLocalCount(NoInlining);
            CausesDirty.DefineRoles(new Model3(NoInlining));
            AnyActionMatch.EndObject(NoInlining);
            FooRegistry.SkipsComments(NoInlining);
        }
    }
    class Router3 { public int Flickr; public int this[int ServerHi] { get { return 0; } set { } } }
    /// <summary>
    /// Pairs a number and a text with a ScopeFixture kind; the role name is derived from the kind
    /// on every read.
    /// </summary>
    internal class LeafFriendCls
    {
        public readonly int PreReplica;
        public readonly string LastChange;
        public readonly ScopeFixture DivAssign;
        public LeafFriendCls(int FalseExpr, string ImportFromFile, ScopeFixture IsMatch) { PreReplica = FalseExpr; LastChange = ImportFromFile; DivAssign = IsMatch;}
        
        public string IntoVariable { get { return BuildRoute(DivAssign); } }


        /// <summary>
        /// Five ScopeFixture values map to "Chart"; every other value, including any added later,
        /// falls back to "Figure".
        /// </summary>
        public static string BuildRoute(ScopeFixture AsRegex)
        {
            switch (AsRegex)
            {
                case ScopeFixture.Emit1StreamId:
                case ScopeFixture.ValueSize:
                case ScopeFixture.TableNotFound:
                case ScopeFixture.Filename:
                case ScopeFixture.MinValue: return "Chart";
            }

            return "Figure";
        }
    }
    /// <summary>
    /// One contiguous id range: TheFiles is the first id and BackwardReader is how many ids follow
    /// from it.
    /// </summary>
    internal struct ProxyDetector
    {
        public readonly int TheFiles;
        public readonly int BackwardReader;

        public ProxyDetector(int IsPreserveSig, int IsAutoClass) { TheFiles = IsPreserveSig; BackwardReader = IsAutoClass;}
    }

    /// <summary>
    /// Tracks table rows and their cell id ranges, then tags them so that each table holds at most
    /// ForwardRef rows.
    /// </summary>
    class GuidParser
    {
        public readonly int Subtraction;
        public readonly int ModeImpl;
        public readonly int CSByte;
        /// <summary>
        /// One slot per row; a slot stays null until OnReceiving adds a range for that row.
        /// </summary>
        private List<ProxyDetector>[] Radius;
        /// <summary>
        /// Maximum number of rows per table: 8000, or Int32.MaxValue so that all rows fit in one
        /// table.
        /// </summary>
        public readonly int ForwardRef;

        /// <summary>
        /// Row r gets id CSByte + r and parent Subtraction + r / ForwardRef. With ForwardRef 8000
        /// and 20000 rows, rows 0 to 7999 go under table 0, 8000 to 15999 under table 1, and 16000
        /// to 19999 under table 2. Each table i gets the Annotations parent and the row ids from
        /// its own chunk.
        /// </summary>
        internal void AddEnumMembers(int Annotations, IPdfTagger NewScreenshot)
        {
            int HeaderRows = TestCNoId();
            for (int r = 0; r< HeaderRows; r++) NewScreenshot.AddStructTag(CSByte + r, Subtraction + r / ForwardRef, BlobEquals(r), "TR", null);
            for (int i = 0; i < ModeImpl; i++) NewScreenshot.AddStructTag(Subtraction + i, Annotations, NameEndsWith(HeaderRows, i), "Table", null);
        }

        public GuidParser(int Counts, int HasChanged, int Indexed, int ListStore, bool TypeExpression)
        {
            Subtraction = Counts;
            ModeImpl = HasChanged;
            CSByte = Indexed;
            Radius = new List<ProxyDetector>[ListStore];
            ForwardRef = WriteAclRoles(TypeExpression);
        }



        private int TestCNoId()
        {
            return Radius.Length;
        }

        /// <summary>
        /// This is a lazy iterator, so Radius is read when the tagger enumerates it, not when
        /// AddEnumMembers runs. A row with no ranges yields nothing.
        /// </summary>
        private IEnumerable<int> BlobEquals(int Pipeline)
        {
            var Local_CellsInRow = Radius[Pipeline];

            if (Local_CellsInRow == null) yield break;

            foreach (var Local_rng in Local_CellsInRow)
            {
                int Local_i = 0;
                while (Local_i < Local_rng.BackwardReader)
                {
                    yield return Local_rng.TheFiles + Local_i;
                    Local_i++;
                }
            }
        }
 
        private IEnumerable<int> NameEndsWith(int RenderResult, int Details)
        {
            // The chunk end is capped at the row count, so the last table gets only the rows that
            // remain; a table index past the rows yields nothing.
            int Local_xMaxRow = (Details + 1) * ForwardRef; if (Local_xMaxRow > RenderResult) Local_xMaxRow = RenderResult;

            int Local_i = Details * ForwardRef;
            while (Local_i < Local_xMaxRow)
            {
                yield return CSByte + Local_i;
                Local_i++;
            }
        }

        /// <summary>
        /// GridFSSettings is a 1-based row number, valid from 1 to the ListStore given to the
        /// constructor; the range starts at Member4 and covers Enabled ids.
        /// </summary>
        internal void OnReceiving(int Member4, int GridFSSettings, int Enabled)
        {
            if (Radius[GridFSSettings - 1] == null) Radius[GridFSSettings - 1] = new List<ProxyDetector>();
            Radius[GridFSSettings - 1].Add(new ProxyDetector(Member4, Enabled));
        }

        internal static int WriteAclRoles(bool DarkColor)
        {
            if (DarkColor) return 8000;
            return Int32.MaxValue;
        }
    }
    /// <summary>
    /// Holds attachment entries keyed by file name only, so two paths that end in the same name
    /// replace each other.
    /// </summary>
    class DiscardReader
    {
        private Dictionary<string, QueryWrapper> Opcode = new Dictionary<string, QueryWrapper>();

        /// <summary>
        /// Each key is encoded as UTF-16BE with a leading byte order mark, which is how PDF text
        /// strings are stored, and the result is sorted with SparkleAbout.
        /// </summary>
        internal MethodTreeNode[] SplitHelper()
        {
            MethodTreeNode[] Local_Ret = new MethodTreeNode[Sources];
            int Local_RetPos = 0;
            foreach (string Local_Key in Opcode.Keys)
            {
                Local_Ret[Local_RetPos] = new MethodTreeNode(System.Text.Encoding.BigEndianUnicode.GetBytes("\uFEFF" + Local_Key), Local_Key);
                Local_RetPos++;
            }
            Array.Sort<MethodTreeNode>(Local_Ret, new SparkleAbout());
            return Local_Ret;
        }

        public int Sources { get { return Opcode.Count; } }

        /// <summary>
        /// Throws KeyNotFoundException for a name that was never added.
        /// </summary>
        public QueryWrapper this[string HttpServer] { get { return Opcode[HttpServer]; } }

        /// <summary>
        /// The directory part of SampleSize is dropped before it is used as the key.
        /// </summary>
        internal void LoadStopped(string SampleSize, string CacheFilename, string IsUnique, DateTime HandlerFactory, TPdfAttachmentKind RoutePrefixUrl, TPdfAttachmentDataProviderDelegate IsShutdown)
        {
            Opcode[Path.GetFileName(SampleSize)] = new QueryWrapper(CacheFilename, IsUnique, HandlerFactory, RoutePrefixUrl, IsShutdown);
        }

        /// <summary>
        /// Removes every entry, so Sources drops back to zero.
        /// </summary>
        internal void AddSnapshot()
        {
            Opcode.Clear();
        }
    }
    internal enum PongMessage
    {
        Bookmark,
        BestFitMask,
        Launch,
        MaxGeneration,
        Disposed,
        GrfMode,
    }
}

namespace FlexCel.Render
{
    using FlexCel.Core;

    internal enum BsonInfo
    {
        Enabled,
        RenamedField,
        EqualTo,
        VisualLocation,
        CModOpt,
    }
    internal enum CoffGroupSym
    {
        ReceiverMock,
        FakeHost,
        LastTop,
        Creators,
        Regions,
        LogsJson,
        Emit3Data,
        DbPathDescr,
        ResponseCache,
        CallConvMask,
        StateArray,
        MaxChars,
    }
    internal enum DockGroup
    {
        RecordedText,
        VersionName,
        AdditionMask,
    }
    internal enum FakeContext
    {
        QuitRequested,
        TfPos2,
        CommandBus,
    }
    /// <summary>
    /// Lays out a rectangle for a cell range with its anchor, and adjusts two rectangles in place
    /// through ref parameters.
    /// </summary>
    interface HoganCompiler
    {
        void SimpleEdit2(int IsEndElement, int Bindings, XmlExtensions Recover, ArrayComparer AnotherInt, ref TUIRectangle Subscriptions, ref TUIRectangle WindowIsOpen);
        TUIRectangle ReadFlyweight(TXlsCellRange AllocSize, TUIRectangle Install, TClientAnchor Recovering);
    }
    internal enum MyIdSerializer
    {
        Counts,
        ExternalHttp,
        NAMESPACE,
        NameComparer,
    }
    internal enum SparkleRepo
    {
        Popref,
        SentAsyncs,
        IsAtEnd,
    }
}

namespace FlexCel.Report
{
    /// <summary>
    /// Both members are negative, so they cannot collide with any non-negative index.
    /// </summary>
    internal enum ContainsADest
    {
        TfPos1 = -1,
        AnchorTree = -2
    }
    internal enum Instance2
    {
        IsInChar,
        ResponseMock,
        IsJson,
        ShardRouter,
        OrderByClause,
        StartLocation,
        /// <summary>
        /// Numbering jumps here, so UnexpectedEOF takes the value 1001.
        /// </summary>
        EntityTooLarge = 1000,
        UnexpectedEOF,
    }
    internal enum RealTimer 
    {
        Dereference,
        UselessOption1,
        DwBuild,
        TsmapSize,
        WindowsNT,
    }
}
