/*
 * Builds parts of PDF output: the tagged structure tree (root, parent tree, role map and per-page
 * parent arrays), bookkeeping for table and figure tags, the bfchar/bfrange body of a ToUnicode
 * CMap, graphics-state objects with an optional soft mask, and small helpers for glyph widths,
 * font flags and scaled boxes. Every PDF keyword comes from ObjectPool, which loads one string per
 * TPdfToken from resources once. KeyedAuto gathers cell counts and figure entries while a page is
 * drawn, then TestPublic asks an IPdfPageTagger such as AMapEntry for tag ids and adds one content
 * tag per item. AMapEntry keeps which tag owns each marked-content index, so SafeGetValue can
 * write the page's parent array. TriggerKey.LookupLabel reserves object ids before writing the
 * root that references them, then writes the parent tree and role map.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Globalization;
using System.Resources;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Page tagger that records, for each marked-content index on a page, the structure tag id that
    /// owns it, so that the page's parent-tree array can be written afterwards by SafeGetValue.
    /// </summary>
    internal class AMapEntry :CV_prmode,  IPdfPageTagger
    {
        #region Variables & Properties
        /// <summary>
        /// Written as the Pg entry of every content tag this instance adds. It is the value given
        /// as Caching at construction.
        /// </summary>
        private readonly int EnvVar1Value;
        /// <summary>
        /// Index is the marked-content index (AInteger) and value is the owning tag id (StartTag).
        /// Slots never assigned hold -1.
        /// </summary>
        private readonly List<int> Ldelema;
        #endregion

        #region Public Functions
        public AMapEntry(ResolveFlags StartsWithAny, SetChannel Translation, TriggerKey Direction, int Caching): base(StartsWithAny, Translation, Direction)
        {
            EnvVar1Value = Caching;
            Ldelema = new List<int>();
        }

        /// <summary>
        /// The delegate handed to GetTagsFull writes K as the marked-content index and Pg from
        /// EnvVar1Value. The list then grows to reach AInteger. Example: with Count 2 and AInteger
        /// 4, indices 2, 3 and 4 are added as -1, then index 4 is set to StartTag. A second call
        /// with the same AInteger overwrites the earlier tag id.
        /// </summary>
        public void AddContentTag(int StartTag, int Source, int AInteger, string AreaUrl, string GroupKeyword)
        {
            GetTagsFull(StartTag, Source, AreaUrl, GroupKeyword, delegate
            {
                BadJob2.CultureService(OneByteOpCode, TPdfToken.KName, AInteger);
                BadJob2.GetReadLock(OneByteOpCode, TPdfToken.PgName, BytesFormatter.CreateHasher(EnvVar1Value));
            });

            for (int i = Ldelema.Count; i <= AInteger; i++)
            {
                Ldelema.Add(-1);
            }
            Ldelema[AInteger] = StartTag;
        }

        /// <summary>
        /// Returns -1 and writes nothing when no tag was recorded. Otherwise the number from
        /// PipeConnected.ToGdkPoint is passed to AddNullType and is also the return value. The
        /// object written there holds one array entry per index, in index order.
        /// </summary>
        internal int SafeGetValue()
        {
            if (Ldelema.Count <= 0) return -1;

            int LineHeight = PipeConnected.ToGdkPoint();
            BytesFormatter.AddNullType(PipeConnected, OneByteOpCode, LineHeight);
            LocationRegion.BuildOptions(OneByteOpCode, ObjectPool.TryRemoveRule(TPdfToken.OpenArray));
            foreach (int t in Ldelema)
            {
                // Negative slots are indices AddContentTag never set, written as the NullText
                // token so later positions keep their places.
                if (t < 0)
                {
                    LocationRegion.PushBack(OneByteOpCode, ObjectPool.TryRemoveRule(TPdfToken.NullText));
                }
                else
                {
                    BytesFormatter.Test3655Case2(OneByteOpCode, t);
                }
            }

            LocationRegion.PushBack(OneByteOpCode, ObjectPool.TryRemoveRule(TPdfToken.CloseArray));
            BytesFormatter.MatchString(OneByteOpCode);

            return LineHeight;
        }
        
        #endregion
    }

	/// <summary>
	/// Role-map writer handed to IPdfTagActions.DefineRoles. Each pair goes to the stream in
	/// GetCache as two names with no space between them, so AddRole("Chart", "Figure") writes
	/// "/Chart/Figure".
	/// </summary>
	internal class EqualAdapter: IPdfRoleTag
	{
        #region Variables & Properties
        [Borrower]
        private readonly ResolveFlags GetCache;
        #endregion

        #region Public Functions
        public EqualAdapter(ResolveFlags ContentMD5)
        {
            GetCache = ContentMD5;
        }

        public void AddRole(string PostField, string OnErrorHook)
        {
            LocationRegion.PushBack(GetCache, "/" + PostField + "/" + OnErrorHook);
        }
        #endregion
    }

    /// <summary>
    /// Holds the structure root object id and the ids of the root's kids, and writes the root, the
    /// parent tree and the role map in one pass.
    /// </summary>
    internal  class TriggerKey
    {
        /// <summary>
        /// Stays -1 until BuildAnyQuery reserves an id, which is then reused for the rest of the
        /// document.
        /// </summary>
        private int FromParameter = -1;
        /// <summary>
        /// Kid ids added through ToHexString, kept in insertion order with duplicates, and written
        /// as the root's K entry by JobDeleted.
        /// </summary>
        private readonly List<int> Geometry = new List<int>(); 
                  
        /// <summary>
        /// Order matters: the root object refers to the parent tree and the role map, so their ids
        /// (NumArray, TableEndpoint) are reserved through ToGdkPoint before the root closes. Only
        /// then are those two objects written under the reserved ids. Describe runs before anything
        /// else and DefaultSort runs last.
        /// </summary>
        public void LookupLabel(ResolveFlags EventDate, SetChannel ZoomCollection, FilteringRule MyCollection, IPdfTagActions CharacterSet)
        {
            #region Buffer>
            EventDate.Describe(ZoomCollection);
            #endregion

            #region Catalog
            BuildAnyQuery(ZoomCollection); 
            BytesFormatter.AddNullType(ZoomCollection, EventDate, FromParameter); 
            BadJob2.IsNextToMargin(EventDate);
            JobDeleted(EventDate, Geometry);
            #endregion

            #region Nums
            int NumArray = ZoomCollection.ToGdkPoint();
            #endregion

            #region ParentTree
            int TableEndpoint;
            // ParentTreeNextKey is written as IndexHint + 1, so an IndexHint of 5 writes 6.
            GetExpecting(EventDate, ZoomCollection, NumArray, MyCollection.IndexHint + 1);
            #endregion

            #region StructTreeRoot
            // Reserved now for the role map, whose reference PeekMessages writes inside the root
            // before ReadEntry writes the object itself.
            TableEndpoint = ZoomCollection.ToGdkPoint();
            PeekMessages(EventDate, ZoomCollection, TableEndpoint);
            BadJob2.MatchArguments(EventDate, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
            BadJob2.OnReconnecting(EventDate);
            BytesFormatter.MatchString(EventDate);
            #endregion

            #region Nums
            WithDefault(EventDate, ZoomCollection, NumArray, MyCollection);
            #endregion

            #region IDs like StructTreeRoot
            ReadEntry(EventDate, ZoomCollection, TableEndpoint, CharacterSet);
            #endregion

            #region Trailer
            EventDate.DefaultSort(ZoomCollection);
            #endregion
        }

        /// <summary>
        /// Writes the K entry: nothing for null or empty input, "K id" for one element, "K [ids]"
        /// for several. Each id is written one step late, when the next one arrives, so the last
        /// one is written after the loop. Trace for {3, 7, 9}: the first pass writes K, the second
        /// writes "[" and 3, the third writes 7, and after the loop 9 and "]" follow. For {5}: K, a
        /// space, then 5.
        /// </summary>
        internal static void JobDeleted(ResolveFlags RChevronToken, IEnumerable<int> Antonym)
        {
            if (Antonym == null) return;

            int i = 0;
            int last = 0;
            foreach (int k in Antonym)
            {
                if (i == 0)
                {
                    LocationRegion.BuildOptions(RChevronToken, ObjectPool.TryRemoveRule(TPdfToken.KName));
                }
                if (i > 0)
                {
                    if (i == 1)
                    {
                        LocationRegion.BuildOptions(RChevronToken, ObjectPool.TryRemoveRule(TPdfToken.OpenArray));
                    }
                    LocationRegion.PushBack(RChevronToken, BytesFormatter.CreateHasher(last));
                }
                last = k;
                i++;
            }

            if (i == 1) LocationRegion.BuildOptions(RChevronToken, " ");
            if (i > 0) LocationRegion.BuildOptions(RChevronToken, BytesFormatter.CreateHasher(last));
            if (i > 1) LocationRegion.BuildOptions(RChevronToken, ObjectPool.TryRemoveRule(TPdfToken.CloseArray));
        }

        /// <summary>
        /// Writes the ParentTree reference to object TableEndpoint and the ParentTreeNextKey value
        /// Models into the root dictionary.
        /// </summary>
        private void GetExpecting(ResolveFlags COMPLETED, SetChannel Value3, int TableEndpoint, int Models)
        {
            BadJob2.GetReadLock(COMPLETED, TPdfToken.ParentTreeName, BytesFormatter.CreateHasher(TableEndpoint));
            BadJob2.CultureService(COMPLETED, TPdfToken.ParentTreeNextKeyName, Models);
        }

        /// <summary>
        /// Writes the parent tree object under id IdleWaitTime as a Nums array of key and value
        /// pairs, visiting entries 0 to IsDocumentType - 1 of AutoFlush in order. Each key is an
        /// invariant-culture integer followed by a space, and each value comes from
        /// CreateHasher(ReadOnlyField).
        /// </summary>
        private void WithDefault(ResolveFlags AddToDo, SetChannel ReadTimeout, int IdleWaitTime, FilteringRule AutoFlush)
        {
            BytesFormatter.AddNullType(ReadTimeout, AddToDo, IdleWaitTime);
            BadJob2.IsNextToMargin(AddToDo);

            LocationRegion.BuildOptions(AddToDo, ObjectPool.TryRemoveRule(TPdfToken.NumsName));
            LocationRegion.BuildOptions(AddToDo, ObjectPool.TryRemoveRule(TPdfToken.OpenArray));
            for (int i = 0; i < AutoFlush.IsDocumentType; i++)
            {
                HashSet t = AutoFlush[i];
                // Entries with a negative key or a negative value are left out of the array.
                if (t.Components >= 0 && t.ReadOnlyField >= 0)
                {
                    LocationRegion.BuildOptions(AddToDo, t.Components.ToString(CultureInfo.InvariantCulture) + " ");
                    LocationRegion.PushBack(AddToDo, BytesFormatter.CreateHasher(t.ReadOnlyField));
                }
            }

            LocationRegion.BuildOptions(AddToDo, ObjectPool.TryRemoveRule(TPdfToken.CloseArray));
            BadJob2.OnReconnecting(AddToDo);

            BytesFormatter.MatchString(AddToDo);
        }

        private void PeekMessages(ResolveFlags SourceLevel, SetChannel IsEverAssigned, int ExpirationTime)
        {
            BadJob2.GetReadLock(SourceLevel, TPdfToken.RoleMapName, BytesFormatter.CreateHasher(ExpirationTime));
        }

        /// <summary>
        /// The role map object is opened under the id reserved in LookupLabel. DefineRoles fills it
        /// through an EqualAdapter bound to the same stream, between IsNextToMargin and
        /// OnReconnecting.
        /// </summary>
        private void ReadEntry(ResolveFlags NumberOfHits, SetChannel Authors, int InputItems, IPdfTagActions ContentMd5)
        {
            BytesFormatter.AddNullType(Authors, NumberOfHits, InputItems);
            BadJob2.IsNextToMargin(NumberOfHits);
            ContentMd5.DefineRoles(new EqualAdapter(NumberOfHits));
            BadJob2.OnReconnecting(NumberOfHits);

            BytesFormatter.MatchString(NumberOfHits);
        }

        #region Write
        /// <summary>
        /// Reserves the root id on the first call only. Any later call, before or during
        /// LookupLabel, gets the same number.
        /// </summary>
        internal int BuildAnyQuery(SetChannel InnerRule)
        {
            if (FromParameter < 0) FromParameter = InnerRule.ToGdkPoint();
            return FromParameter;
        }
        #endregion

        /// <summary>
        /// Appends a kid id for the root's K entry. Order is kept and duplicates are not removed.
        /// </summary>
        internal void ToHexString(int Ascending)      
        {
            Geometry.Add(Ascending);
        }
    }

	internal  class MultiIndexBase
	{
		public int Correct;
        #region Public Functions


        public int this[int IsNull]
        {
            get
            {

                return 0;
            }
            set
            {

            }
        }
        #endregion

	}

    /// <summary>
    /// One entry gathered by KeyedAuto.OnClearToolBar: a marked-content index, a string that
    /// TestPublic passes as the last argument of AddContentTag, and a kind that Difference turns
    /// into a tag name.
    /// </summary>
    internal class ChunkedSeq
    {
        #region Variables & Properties
        public readonly int ShortInlineI;
        public readonly string DecrementRole;
        public readonly AttributedNode DelayInMs;


        public string Difference { get { return OnStateChanged(DelayInMs); } }
        #endregion

        #region Public Functions
        public ChunkedSeq(int PresetValues, string WrappedProxy, AttributedNode DotToken)
        {
            ShortInlineI = PresetValues;
            DecrementRole = WrappedProxy;
            DelayInMs = DotToken;
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// ServerProxy maps to "Chart", and every other value maps to "Figure".
        /// </summary>
        public static string OnStateChanged(AttributedNode AsLocalTime)
        {
            switch (AsLocalTime)
            {
                case AttributedNode.ServerProxy: return "Chart";
                default: return "Figure";
            }
        }
        #endregion

    }

    /// <summary>
    /// Per-page collector. Test1Chunk counts cells per row as they are drawn, OnClearToolBar stores
    /// figure entries, and TestPublic turns both into content tags on an IPdfPageTagger.
    /// </summary>
    internal class KeyedAuto
    {
        #region Variables & Properties
        /// <summary>
        /// Figure entries, tagged in insertion order by TestPublic.
        /// </summary>
        private readonly List<ChunkedSeq> BooleanUpper = new List<ChunkedSeq>();
        /// <summary>
        /// Cell count per row, indexed by row minus Outlining.
        /// </summary>
        private readonly List<int> Timestamp = new List<int>();
        /// <summary>
        /// Row of the first counted cell, -1 before any.
        /// </summary>
        private int Outlining = -1;
        /// <summary>
        /// Marked-content index of the first counted cell. Every later cell must follow it with no
        /// gap.
        /// </summary>
        private int NumLdloca = -1;
        /// <summary>
        /// Number of cells counted so far. This is also the number of cell tag ids TestPublic
        /// reserves.
        /// </summary>
        private int PageLocation;
        #endregion

        #region Public Functions
        internal void OnClearToolBar(int TheTextBox, string PositionTagger, AttributedNode DeletedSize)
        {
            BooleanUpper.Add(new ChunkedSeq(TheTextBox, PositionTagger, DeletedSize));
        }

        /// <summary>
        /// The first call fixes the base row and base index. Later calls throw an internal error
        /// unless GenericList equals NumLdloca + PageLocation and the row is not below the base
        /// row. Example: the call (4, _, 10) sets NumLdloca 10 and Outlining 4, with Timestamp [1].
        /// The call (6, _, 11) then gives Timestamp [1, 0, 1]. A following call with index 13
        /// throws, since 10 + 2 is 12.
        /// </summary>
        internal void Test1Chunk(int ExportedTypes, int Subtotal, int GenericList)
        {
            if (PageLocation == 0)
            {
                NumLdloca = GenericList;
                Outlining = ExportedTypes;
            }
            else
            {
                if (NumLdloca + PageLocation != GenericList) FlxMessages.ThrowException(FlxErr.ErrInternal);
                if (ExportedTypes < Outlining) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            PageLocation++;
            // Pads with zeros so rows that had no cells between counted rows keep their slot.
            for (int i = Timestamp.Count; i <= ExportedTypes - Outlining; i++)
            {
                Timestamp.Add(0);
            }
            Timestamp[ExportedTypes - Outlining]++;
        }

        /// <summary>
        /// When FauxPrefixPath is set, reserves one block of PageLocation ids and hands out cell
        /// tags row by row. Marked-content indices run from NumLdloca, and each tag's parent is
        /// GetElementKey() + Outlining - 1 + row. Example: Timestamp [2, 0, 1], RowFirstTag 100 and
        /// NumLdloca 10 give tags 100 and 101 for indices 10 and 11, nothing for row 1, and tag 102
        /// for index 12. Figure tags follow under RegisterLink, and their id block goes to
        /// EnsureNoHoles.
        /// </summary>
        internal void TestPublic(LeafUQuad Markdown, IPdfPageTagger ParentId)
        {
            int FirstTag;
            if (Markdown.FauxPrefixPath)
            {
                int RowFirstTag = ParentId.GetObjectIds(PageLocation);
                int Tag = 0;
                for (int row = 0; row < Timestamp.Count; row++)
                {
                    Markdown.FromCategory(RowFirstTag + Tag, Outlining + row, Timestamp[row]);
                    for (int col = 0; col < Timestamp[row]; col++)
                    {
                        ParentId.AddContentTag(RowFirstTag + Tag, Markdown.GetElementKey() + Outlining - 1 + row, NumLdloca + Tag, "TD", null);
                        Tag++;
                    }
                }
            }

            // Used as the first of BooleanUpper.Count consecutive ids, since the loop below tags
            // FirstTag + i.
            FirstTag = ParentId.GetObjectIds(BooleanUpper.Count);
            for (int i = 0; i < BooleanUpper.Count; i++)
            {
                ParentId.AddContentTag(FirstTag + i, Markdown.RegisterLink, BooleanUpper[i].ShortInlineI,
                                       BooleanUpper[i].Difference, BooleanUpper[i].DecrementRole);
            }

            Markdown.EnsureNoHoles(new BotStrings(FirstTag, BooleanUpper.Count));
        }
        #endregion
    }

    /// <summary>
    /// A run of ids: first id Ckfinite and length BoolPrimitive. EntryElement.TrySend expands it to
    /// Ckfinite through Ckfinite + BoolPrimitive - 1.
    /// </summary>
    internal struct BotStrings
    {
        #region Variables & Properties
        public readonly int Ckfinite;
        public readonly int BoolPrimitive;
        #endregion

        public BotStrings(int AccessorFirst, int OptionalList)
        {
            Ckfinite = AccessorFirst;
            BoolPrimitive = OptionalList;
        }
    }

    /// <summary>
    /// Table structure for one sheet. Table tags start at JobtypeField, one for each of UserFollow
    /// chunks. Row tags start at AllPluginTypes, one per slot of ModeRaw. Th32ModuleID rows go into
    /// each table chunk.
    /// </summary>
    internal class EntryElement
    {
        #region Variables & Properties
        public readonly int JobtypeField;
        public readonly int UserFollow;
        public readonly int AllPluginTypes;
        /// <summary>
        /// One slot per row, holding the runs of cell tag ids added by GetJobKeys. A slot stays
        /// null while its row has no cells.
        /// </summary>
        private readonly List<BotStrings>[] ModeRaw;
        public readonly int Th32ModuleID;
        #endregion

        #region Public Functions
        public EntryElement(int SourceColumn, int Jobname, int AutoPostBack, int SuggestedState, bool HasArglist)
        {
            JobtypeField = SourceColumn;
            UserFollow = Jobname;
            AllPluginTypes = AutoPostBack;
            ModeRaw = new List<BotStrings>[SuggestedState];
            
            Th32ModuleID = MinAggregate(HasArglist);
        }
        #endregion
        
        #region Internal Functions
        /// <summary>
        /// Row r gets tag AllPluginTypes + r under table JobtypeField + r / Th32ModuleID, and its
        /// kids are its cell runs. Each table chunk gets its rows and sits under Goodbye. Example:
        /// with 8000 rows per chunk and 20000 rows, row 8500 goes under JobtypeField + 1. With
        /// int.MaxValue every row divides to 0 and lands in the first table.
        /// </summary>
        internal void BuildHeader(int Goodbye, IPdfTagger SecretType)
        {
            int RowCount=TestEditHue();
            for (int row=0; row<RowCount;row++)
            {
                SecretType.AddStructTag(AllPluginTypes + row, JobtypeField + row/Th32ModuleID, TrySend(row), "TR", null);
            }

            for (int col = 0; col < UserFollow; col++)
            {
                SecretType.AddStructTag(JobtypeField + col, Goodbye, SeqReturnsASeq(RowCount, col), "Table", null);
            }
            
        }

        private int TestEditHue()
        {
            return this.ModeRaw.Length;        
        }

        /// <summary>
        /// Yields nothing for a row whose slot is null.
        /// </summary>
        private IEnumerable<int> TrySend(int IsCovariant)
        {
            List<BotStrings> Values = ModeRaw[IsCovariant];
            if (Values != null)
            {
                foreach (BotStrings R in Values)
                {
                    for (int i = 0; i < R.BoolPrimitive; i++)
                    {
                        yield return R.Ckfinite + i;
                    }
                }                
            }
            
        }

        /// <summary>
        /// Yields the row tags of chunk AbsoluteUrl, capped at Median rows. Example: 20000 rows,
        /// 8000 per chunk, chunk 2 gives a cap of 24000 cut to 20000, so rows 16000 to 19999 are
        /// yielded.
        /// </summary>
        private IEnumerable<int> SeqReturnsASeq(int Median, int AbsoluteUrl)
        {
            int xMaxRow = (AbsoluteUrl + 1) * this.Th32ModuleID;
            if (xMaxRow > Median) xMaxRow = Median;
            for (int i = AbsoluteUrl * this.Th32ModuleID; i < xMaxRow; i++)
            {
                yield return AllPluginTypes + i;
            }
        }

        /// <summary>
        /// IsDestructor is a 1-based row number, so row 1 uses slot 0. The slot's list is made on
        /// first use, then the run (JobHasFired, Printer) is appended.
        /// </summary>
        internal void GetJobKeys(int JobHasFired, int IsDestructor, int Printer)
        {
            if (ModeRaw[IsDestructor - 1] == null) ModeRaw[IsDestructor - 1] = new List<BotStrings>();
            ModeRaw[IsDestructor - 1].Add(new BotStrings(JobHasFired, Printer));
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// 8000 rows per table chunk when the flag is set. Otherwise int.MaxValue keeps every row
        /// in one chunk.
        /// </summary>
        internal static int MinAggregate(bool ViewFactory)
        {
            if (ViewFactory) return 8000;
            return int.MaxValue;
        }

        #endregion
    }

    /// <summary>
    /// Table of keyword texts, one per TPdfToken, indexed by the token's integer value.
    /// </summary>
    internal static class  ObjectPool
    {
        #region Variables & Properties
        /// <summary>
        /// Filled once by the static initializer, and shared by every writer in this file.
        /// </summary>
        private static readonly string[] WriteLog = Authenticate();

		internal static readonly string RemoteEndPoint = '\n'.ToString();

		#endregion

        #region Public Functions
        public static string TryRemoveRule(TPdfToken IsFriend)
        {
            return WriteLog[(int)IsFriend];
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Each enum name is looked up in the "FlexCel.Pdf.pdftokens" resources.
        /// ResourceManager.GetString returns null for a missing name. The array has 338 slots, so
        /// every TPdfToken value must be below 338.
        /// </summary>
        private static string[] Authenticate()
        {
            ResourceManager rm = new ResourceManager("FlexCel.Pdf.pdftokens", TFontFileIndex.TestTwelve());
            Array TKName = AsyncSemaphore.TestGuid(typeof(TPdfToken));

            string[] ret = new string[338];
            foreach (TPdfToken TK in TKName)
			{
				string S = rm.GetString(TK.ToString());
				ret[(int)TK] = S;
			}
			return ret;
		}
		#endregion
	}

    /// <summary>
    /// Sortable copy of a collection of ints. CV_LineSection uses it to walk its keys in ascending
    /// order.
    /// </summary>
    internal class Input1 : List<int>
    {
        internal Input1(ICollection<int> Venues)
            : base(Venues)
		{
		}
    }

	/// <summary>
	/// One mapped value: a first code in Bounds and optional further codes in Disposed. BestFriend
	/// is the total count, and WriteBson(0) returns Bounds while WriteBson(n) returns Disposed[n -
	/// 1]. Example: Bounds 5 and Disposed {7, 9} give BestFriend 3 and WriteBson(2) = 9.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct MemberRefProps
	{
        #region Variables & Properties
        public readonly int Bounds;
		public readonly int[] Disposed;
        public int BestFriend { get { if (Disposed == null) return 1; else return 1 + Disposed.Length; } }
		#endregion

		#region Public Functions
		public MemberRefProps(int Unvalidated)
		{
			Bounds = Unvalidated;
			Disposed = null;
		}

		public MemberRefProps(int TargetElement, int[] ExpiresIn)
		{
			Bounds = TargetElement;
			Disposed = ExpiresIn;
		}
		#endregion

		#region Internal Functions
		internal int WriteBson(int IsMetaData)
		{
			if (IsMetaData == 0) return Bounds;

			return Disposed[IsMetaData - 1];
		}


		#endregion
	}

    /// <summary>
    /// Collects key-to-value mappings and renders them as the bfchar and bfrange sections of a
    /// ToUnicode CMap.
    /// </summary>
    internal class CV_LineSection
    {
        #region Private Functions

        /// <summary>
        /// Uppercase hex, at least four digits, in angle brackets: 0x41 becomes "&lt;0041&gt;". A
        /// packed surrogate pair from SetElementName gives eight digits.
        /// </summary>
        private static string SetSelected(int ExceptionInfo)
        {
            return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", ExceptionInfo);
        }
		#endregion

        #region Variables & Properties
        private readonly Dictionary<int, MemberRefProps> YieldBreak;
        #endregion

        #region Public Functions
        public CV_LineSection() 
		{
			YieldBreak = new Dictionary<int, MemberRefProps>();
        }

		/// <summary>
		/// Key 0 is always stored as a mapping to 0 and replaces any earlier entry, whatever
		/// EllipseOffset holds. For any other key the first mapping wins and later ones are
		/// ignored.
		/// </summary>
		public void UserSetupUrl(int GoToFileReturn, MemberRefProps EllipseOffset)
		{
			if (GoToFileReturn == 0)
			{
                YieldBreak[0] = new MemberRefProps(0);
			}
			else
			{
				if (YieldBreak.ContainsKey(GoToFileReturn)) return;
				YieldBreak[GoToFileReturn] = EllipseOffset;
			}
		}


        /// <summary>
        /// Walks the sorted keys and groups consecutive ones into runs that never cross a multiple
        /// of 256. Runs of two or more keys go to bfrange, and single keys go to bfchar. The bfchar
        /// section is written before the bfrange section, each preceded by its count. An empty map
        /// returns an empty string.
        /// </summary>
        public string GetTokenName()
        {
            StringBuilder sbCid = new StringBuilder();
            StringBuilder sbSid = new StringBuilder();

            Input1 Keys = new Input1(YieldBreak.Keys);
            Keys.Sort();
            if (Keys.Count <= 0) return string.Empty;

            int cidRange = 0;
            int sidRange = 0;

            int i = Convert.ToInt32(Keys[0], CultureInfo.InvariantCulture);
            int last = i;

            MemberRefProps lastCid = this.YieldBreak[i];
            bool lastCid1Byte = true;

            for (int k = 1; k <= Keys.Count; k++)
            {
                // The extra pass with k == Keys.Count uses codepoint = last, which can never
                // extend the run, so the final run is always written out.
                int codepoint = k == Keys.Count ? last : Keys[k];
                MemberRefProps cid = k == Keys.Count ? new MemberRefProps(0) : YieldBreak[codepoint];

                // True when both values are single codes, this one is the previous one plus one,
                // and neither the value nor the key has a low byte of 0. Such a run can be written
                // as one start value.
                bool c1BytePlusOne = cid.Disposed == null && lastCid.Disposed == null && cid.Bounds == lastCid.Bounds + 1 && (cid.Bounds & 0xFF) != 0 && (codepoint & 0xFF) != 0;

                // A run grows while keys are consecutive and stay in one 256 block. It also grows
                // if it is already in array form, if it still has at most three keys, or if the
                // values keep going up by one. Example: keys 10 to 12 mapped to 20, 21, 50 become
                // one array range. Keys 10 to 13 mapped to 20, 21, 22, 50 close at 13 as
                // "<000A><000C><0014>".
                if (last + 1 == codepoint && (codepoint & 0xFF) != 0 && ((!lastCid1Byte || codepoint - i < 3) || c1BytePlusOne))
                {
                    last = codepoint;
                    // Once the run falls back to array form it stays there until the run is
                    // written.
                    if (lastCid1Byte) lastCid1Byte = c1BytePlusOne;
                    lastCid = cid;
                    continue;
                }


                // A run longer than one key becomes a bfrange line. A lone key becomes a bfchar
                // line.
                if (i < last)
                {
                    sbCid.Append(SetSelected(i));
                    sbCid.Append(SetSelected(last));
                    if (lastCid1Byte)
                    {
                        // Only the first key's value is written. The range form implies the
                        // following values.
                        sbCid.Append(SetSelected(SetElementName(YieldBreak[i].Bounds)));
                    }
                    else
                    {
                        sbCid.Append(ObjectPool.TryRemoveRule(TPdfToken.OpenArray));
                        for (int j = i; j <= last; j++)
                        {
                            sbCid.Append(LogException(YieldBreak[j]));
                        }
                        sbCid.Append(ObjectPool.TryRemoveRule(TPdfToken.CloseArray));
                    }
                    sbCid.Append("\n");
                    cidRange++;
                }
                else
                {
                    sbSid.Append(SetSelected(i));
                    sbSid.Append(LogException(YieldBreak[i]));
                    sbSid.Append("\n");
                    sidRange++;
                }
                last = codepoint;
                i = codepoint;

                // Every new run starts as a candidate for the single-start-value form.
                lastCid1Byte = true;
                lastCid = cid;
            }


            string Ret = string.Empty;
            if (sidRange > 0)
            {
                Ret = Ret + sidRange.ToString(CultureInfo.InvariantCulture) + " " + ObjectPool.TryRemoveRule(TPdfToken.beginbfchar) + "\n" + sbSid.ToString() + ObjectPool.TryRemoveRule(TPdfToken.endbfchar) + "\n";
            }
            if (cidRange > 0)
            {
                Ret = Ret + cidRange.ToString(CultureInfo.InvariantCulture) + " " + ObjectPool.TryRemoveRule(TPdfToken.beginbfrange) + "\n" + sbCid.ToString() + ObjectPool.TryRemoveRule(TPdfToken.endbfrange) + "\n";
            }

            return Ret;
        }

        /// <summary>
        /// UTF-16 form of a code point. Values below 0x10000 are returned unchanged, and larger
        /// ones become a surrogate pair with the high unit in the upper 16 bits. Example: 0x1F600
        /// minus 0x10000 is 0xF600, giving 0xD800 + 0x3D and 0xDC00 + 0x200, so 0xD83DDE00.
        /// </summary>
        private static int SetElementName(int EpochId)
        {
            if (EpochId < 0x00010000) return EpochId;          

            EpochId -= 0x00010000;
            return ((0xD800 + (EpochId / 0x00000400)) << 16) + (0xDC00 + (EpochId % 0x00000400));

        }

        /// <summary>
        /// A single code is written as one hex string. Several codes are joined into one string
        /// without separators, so Bounds 0x66 with Disposed {0x69} gives "&lt;00660069&gt;". More
        /// than 254 extra codes throws.
        /// </summary>
        private static string LogException(MemberRefProps ConstructorMap)
        {
            if (ConstructorMap.Disposed == null) return SetSelected(SetElementName(ConstructorMap.Bounds));

            if (ConstructorMap.Disposed.Length > 254) PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);
            
            StringBuilder sb = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "<{0:X4}", SetElementName(ConstructorMap.Bounds)));
            for (int i = 0; i < ConstructorMap.Disposed.Length; i++)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}", SetElementName(ConstructorMap.Disposed[i])));
            }
            sb.Append(">");

            return sb.ToString();
        }

        internal bool WithAttribute(int AliasToken)
        {
            return YieldBreak.ContainsKey(AliasToken);
        }
        #endregion
    }

    /// <summary>
    /// One graphics-state entry: a resource name built from GStatePrefix and Authorizor, a value of
    /// Persistence / 255 under token NotADateTime, and an optional soft mask whose form content is
    /// FamANDAssem.SecParent.
    /// </summary>
    internal class TokenReader : IComparable
    {
        #region Private Functions
        private readonly int Authorizor;
        /// <summary>
        /// Object id reserved on the first NotOutputJson2 call. AddKnownType writes under this id,
        /// so NotOutputJson2 has to run first.
        /// </summary>
        private int MockConsole;
        private VenuesResponse FamANDAssem;
        private readonly string BundlePath;
        /// <summary>
        /// Id of the mask form object, reserved in AddKnownType and reused by AfterRender.
        /// </summary>
        private int ConsumerKey;
        private readonly int Persistence;
        private readonly TPdfToken NotADateTime;
        #endregion

        #region Public Functions
        public TokenReader(int ILOffset, int CommandType, TPdfToken CallLocation, VenuesResponse LanguageVendor, string EmailHash)
        {
            Authorizor = ILOffset;
            Persistence = CommandType;
            NotADateTime = CallLocation;
            FamANDAssem = LanguageVendor;
            BundlePath = EmailHash;

        }

        /// <summary>
        /// Writes the resource name followed by the Commandgs token.
        /// </summary>
        public void TestAsDateTime(ResolveFlags FilteredItems)
        {
            LocationRegion.PushBack(FilteredItems, LinkedId + " " + ObjectPool.TryRemoveRule(TPdfToken.Commandgs));
        }

        /// <summary>
        /// Writes the resource name and the object id. The id is reserved only while MockConsole is
        /// still 0 or less, so later calls reuse it.
        /// </summary>
        public void NotOutputJson2(ResolveFlags RealObject, SetChannel Extensions)
        {
            LocationRegion.BuildOptions(RealObject, LinkedId + " ");
            if (MockConsole <= 0)
            {
                MockConsole = Extensions.ToGdkPoint();
            }
            BytesFormatter.Test3655Case2(RealObject, MockConsole);
        }


        public string LinkedId { get { return ObjectPool.TryRemoveRule(TPdfToken.GStatePrefix) + Authorizor.ToString(CultureInfo.InvariantCulture); } }

        public void AddKnownType(ResolveFlags Sensitive, SetChannel SimpleVersion)
        {
            BytesFormatter.AddNullType(SimpleVersion, Sensitive, MockConsole);
            BadJob2.IsNextToMargin(Sensitive);
            BadJob2.MatchArguments(Sensitive, TPdfToken.TypeName, TPdfToken.ExtGStateName);
            // The value is scaled to the range 0 to 1 before FromNewFormat, so a Persistence of
            // 128 gives about 0.502.
            BadJob2.GetReadLock(Sensitive, NotADateTime, OperationType.FromNewFormat(Persistence / 255.0));

            if (FamANDAssem.SecParent != null)
            {
                // The G entry of the mask needs the form's id now, although the form object is
                // written only later.
                ConsumerKey = SimpleVersion.ToGdkPoint();
                LocationRegion.PushBack(Sensitive, ObjectPool.TryRemoveRule(TPdfToken.SMaskName));
                BadJob2.IsNextToMargin(Sensitive);
                BadJob2.MatchArguments(Sensitive, TPdfToken.TypeName, TPdfToken.MaskName);
                BadJob2.MatchArguments(Sensitive, TPdfToken.SName, TPdfToken.LuminosityName);
                LocationRegion.BuildOptions(Sensitive, ObjectPool.TryRemoveRule(TPdfToken.GName) + " ");
                BytesFormatter.Test3655Case2(Sensitive, ConsumerKey);
                BadJob2.OnReconnecting(Sensitive);
            }

            BadJob2.OnReconnecting(Sensitive);
            BytesFormatter.MatchString(Sensitive);

            // The form object is written only after MatchString has closed the graphics-state
            // object.
            if (FamANDAssem.SecParent != null)
            {
                AfterRender(Sensitive, SimpleVersion); //G Object
            }
        }

        /// <summary>
        /// Length is the character count of SecParent. A Resources entry is written only when the
        /// V20TypeUris delegate is set, using whatever text it returns. SecParent itself is written
        /// between RemapNormal and DecodeRot13.
        /// </summary>
        public void AfterRender(ResolveFlags DotLocation, SetChannel ThreadExecutor)
        {
            BytesFormatter.AddNullType(ThreadExecutor, DotLocation, ConsumerKey);
            BadJob2.IsNextToMargin(DotLocation);
            BadJob2.CultureService(DotLocation, TPdfToken.LengthName, FamANDAssem.SecParent.Length);
            BadJob2.MatchArguments(DotLocation, TPdfToken.TypeName, TPdfToken.XObjectName);
            BadJob2.MatchArguments(DotLocation, TPdfToken.SubtypeName, TPdfToken.FormName);
            BadJob2.GetReadLock(DotLocation, TPdfToken.BBoxName, BundlePath);
            LocationRegion.PushBack(DotLocation, ObjectPool.TryRemoveRule(TPdfToken.GroupName));
            BadJob2.IsNextToMargin(DotLocation);
            BadJob2.MatchArguments(DotLocation, TPdfToken.CSName, TPdfToken.DeviceGrayName);
            BadJob2.MatchArguments(DotLocation, TPdfToken.SName, TPdfToken.TransparencyName);
            BadJob2.OnReconnecting(DotLocation);
            if (FamANDAssem.V20TypeUris != null)
            {
                LocationRegion.PushBack(DotLocation, ObjectPool.TryRemoveRule(TPdfToken.ResourcesName));
                BadJob2.IsNextToMargin(DotLocation);
                LocationRegion.BuildOptions(DotLocation, FamANDAssem.V20TypeUris(DotLocation, ThreadExecutor));
                BadJob2.OnReconnecting(DotLocation);
            }
            BadJob2.OnReconnecting(DotLocation);
            NaiveUriRouter.RemapNormal(DotLocation);
            LocationRegion.BuildOptions(DotLocation, FamANDAssem.SecParent);
            NaiveUriRouter.DecodeRot13(DotLocation);
            BytesFormatter.MatchString(DotLocation);
        }
        #endregion
        #region IComparable Members

        /// <summary>
        /// Ordering is by value, then token, then mask content and bounding box ordinally; any object of another
        /// type sorts first.
        /// </summary>
        public int CompareTo(object IsEmptyTag)
        {
            // Authorizor, MockConsole and ConsumerKey take no part in the comparison, so two
            // instances that differ only in name or reserved ids compare equal.
            TokenReader g = IsEmptyTag as TokenReader;
            if (g == null) return -1;

            int res = Persistence.CompareTo(g.Persistence);
            if (res != 0) return res;
            res = ((int)NotADateTime).CompareTo((int)g.NotADateTime);
            if (res != 0) return res;
            res = String.Compare(FamANDAssem.SecParent, g.FamANDAssem.SecParent, StringComparison.Ordinal);
            if (res != 0) return res;
            res = String.Compare(BundlePath, g.BundlePath, StringComparison.Ordinal);
            if (res != 0) return res;
            return 0;
        }

        #endregion
    }

    /// <summary>
    /// Pairs a string array with an int. FetchDBRef turns flag bits into a style: 0x40000 adds Bold
    /// and 0x40 adds Italic, so 0x40040 gives Bold | Italic and 0 gives Regular.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct ProcessHelper
    {
        private const int ForceBoldFlag = 0x40000;
        private const int ItalicFlag = 0x40;

        public string[] IdConvention;
        public int EventXml;

        public ProcessHelper(string[] NoCallback, int Mobile)
        {
            IdConvention = NoCallback;
            EventXml = Mobile;
        }

        internal static TUIFontStyle FetchDBRef(int Repeatinterval)
        {
            TUIFontStyle Ret = TUIFontStyle.Regular;

            if ((Repeatinterval & ForceBoldFlag) != 0)
                Ret |= TUIFontStyle.Bold;

            if ((Repeatinterval & ItalicFlag) != 0)
                Ret |= TUIFontStyle.Italic;

            return Ret;
        }
    }

    /// <summary>
    /// Per-glyph record that sorts by Scalar alone. An object of any other type sorts before it.
    /// </summary>
    internal class APMWithTimeout : System.IComparable
    {
        internal uint YammerUserCode; // total
        internal uint Scalar; // GID
        internal uint MonitorEnter;  // average width
        internal uint AclMetaRead; // sidebearing

        internal uint Creators;    	//actualized (exist into the glyph).

        internal APMWithTimeout(uint NodeView, uint CommitCalled, uint Origin, uint FieldDirection, uint RequestHeaders)
        {
            YammerUserCode = NodeView;
            Scalar = CommitCalled;
            MonitorEnter = Origin;
            AclMetaRead = FieldDirection;
            Creators = RequestHeaders;
        }

        #region IComparable Members

        public int CompareTo(object UploadDate)
        {
            APMWithTimeout g = UploadDate as APMWithTimeout;
            if (g == null) return -1;

            return Scalar.CompareTo(g.Scalar);
        }

        #endregion
    }

    /// <summary>
    /// List of glyph records that Sort orders by Scalar through APMWithTimeout.CompareTo.
    /// </summary>
    internal sealed class FakeTableIndex : List<APMWithTimeout>
    {
    }

    /// <summary>
    /// Dictionary whose constructor only passes the initial capacity on.
    /// </summary>
    internal sealed class BlackVal : Dictionary<int, int>
    {
        #region Constructors

        internal BlackVal(int Datetime)
            : base(Datetime)
        {
        }

        #endregion
    }

    /// <summary>
    /// Four integer coordinates. CanAccess scales each by 1000 / Postal and truncates toward zero.
    /// </summary>
    internal struct StreamAccess
    {
        internal int PhoneNumber;
        internal int CaseBlocks;
        internal int Schedulers;
        internal int CursorIds;

        internal StreamAccess(int ResolvedLinkTo, int MinLevel, int SetOnly, int IsInteger)
        {
            PhoneNumber = ResolvedLinkTo;
            Schedulers = SetOnly;
            CaseBlocks = MinLevel;
            CursorIds = IsInteger;
        }

	    /// <summary>
	    /// Example: with Postal 2048, 1024 gives 500 and -100 gives -48, since -48.83 truncates
	    /// toward zero. The four numbers are joined by single spaces in field order.
	    /// </summary>
	    internal string CanAccess(int Postal)
	    {
            return ((int)(PhoneNumber * 1000.0 / Postal)).ToString(CultureInfo.InvariantCulture) + " " +
			   ((int)(CaseBlocks * 1000.0 / Postal)).ToString(CultureInfo.InvariantCulture) + " " +
               ((int)(Schedulers * 1000.0 / Postal)).ToString(CultureInfo.InvariantCulture) + " " +
               ((int)(CursorIds * 1000.0 / Postal)).ToString(CultureInfo.InvariantCulture);
        }
    }
}
