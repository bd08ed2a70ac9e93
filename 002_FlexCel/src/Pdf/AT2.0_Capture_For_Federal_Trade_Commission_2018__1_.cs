/*
 * Writes pieces of a PDF file through shared writer helpers, and supplies the helpers those
 * writers use. StagedTask wraps an optional signature in a HelloJob and writes a dictionary with
 * Fields and SigFlags entries. MiniLexer and its two subclasses write function objects, and
 * MatchData writes a tiling pattern that paints one image. BehaviorSearch passes font events first
 * to per-instance handlers and then to static ones shared by every instance. PdbFileHeader sums
 * scaled widths and pair values and splits text at pair entries, and Process formats a time as a
 * PDF date. Object numbers are reserved lazily from a MemberCache, so a number can be handed out
 * before its object is written.
 */
namespace FlexCel.Pdf
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using FlexCel.Core;

    #region PdfSignature
    /// <summary>
    /// Carries an optional signature and a HelloJob built from it; the object number starts at -1
    /// and the flags value at 0, which becomes 3 once a signature is added.
    /// </summary>
    internal class StagedTask : NullableEnums
    {
        /// <summary>
        /// -1 until ScavengeChunks first reserves a number; after that StoreNonce and later calls
        /// reuse the same value.
        /// </summary>
        private int LengthLimit;
        /// <summary>
        /// Value written under SigFlags; stays 0 when no signature was given.
        /// </summary>
        private int WButton;
        private HelloJob OriginalPanel;
        private TPdfSignature InXmlTag;

        public StagedTask(TPdfSignature IntRange)
        {
            LengthLimit = -1;
            WButton = 0;
            OriginalPanel = new HelloJob();

            InXmlTag = IntRange;



            // With a null signature nothing is added to OriginalPanel and the flags stay 0.
            if (InXmlTag != null)
            {
                OriginalPanel.VisitCaseLabel(new HttpResponse(InXmlTag));
                WButton = 3;
            }
        }

        /// <summary>
        /// Returns -1 while OriginalPanel's IsOver9000 is zero or less, without touching the cache;
        /// otherwise it reserves a number from ExplicitHeight on the first call and returns that
        /// same number on every later call, even if a different cache is passed.
        /// </summary>
        internal int ScavengeChunks(MemberCache ExplicitHeight)
        {
            if (OriginalPanel.IsOver9000 <= 0) return -1;
            if (LengthLimit < 0) LengthLimit = ExplicitHeight.CheckNotNull();
            return LengthLimit;
        }

        /// <summary>
        /// Writes the object under the number from ScavengeChunks: a dictionary holding the Fields
        /// text OriginalPanel produces (flag false) and SigFlags. TDivEx runs only after CreateNode
        /// has ended this object, so whatever it writes comes after it.
        /// </summary>
        internal void StoreNonce(NodeWrapper Interfaces, MemberCache IsPointer, NumberState IsOneInteger)
        {
            if (OriginalPanel.IsOver9000 <= 0) return;

            // Called for its side effect: it fills LengthLimit before TimeInsert uses it.
            ScavengeChunks(IsPointer);

            VBLexerMemento.TimeInsert(IsPointer, Interfaces, LengthLimit);
            NoEndComment(Interfaces);

            WriteRaw(Interfaces, TPdfToken.FieldsName, OriginalPanel.AllEvents(Interfaces, IsPointer, false));
            HeaderMotion(Interfaces, TPdfToken.SigFlagsName, WButton);

            EvalComplete(Interfaces);
            VBLexerMemento.CreateNode(Interfaces);
            OriginalPanel.TDivEx(Interfaces, IsPointer, IsOneInteger);
        }

        /// <summary>
        /// Converts the signature's 1-based page to a 0-based index and clamps it into the
        /// document. Invisible signatures go on the first page; a page of 0 or a page past the end
        /// lands on the last page. For example, with 5 pages, Page 3 gives 2, while Page 0 or Page 9
        /// gives 4.
        /// </summary>
        internal static int Replace7(TPdfSignature ThreadName, int PauseSession)
        {
            int page = 0;
            TPdfVisibleSignature sig = ThreadName as TPdfVisibleSignature;

            if (sig != null)
            {
                page = sig.Page - 1;
            }

            // With PauseSession 0 this yields -1.
            if (page < 0 || page >= PauseSession) page = PauseSession - 1;
            return page;
        }

        /// <summary>
        /// Returns OriginalPanel's text with its flag set to true, but only on the page the
        /// signature lands on; every other page gets an empty string. With 5 pages and an invisible
        /// signature, only BlargPlus3 = 0 gets text.
        /// </summary>
        internal String SkipFormatter(NodeWrapper LineHeight, MemberCache ViewType, int BlargPlus3, int MasterTable)
        {
            if (Replace7(InXmlTag, MasterTable) != BlargPlus3) return string.Empty;
            return OriginalPanel.AllEvents(LineHeight, ViewType, true);
        }

        /// <summary>
        /// Same page test as SkipFormatter; on the matching page the answer comes from
        /// OriginalPanel.IsBaseEvent, on any other page it is false.
        /// </summary>
        internal bool WrapPong(int Sublocation, int JoinConditions)
        {
            int annotPage = Replace7(InXmlTag, JoinConditions);
            if (annotPage != Sublocation) return false;
            return OriginalPanel.IsBaseEvent();
        }
        internal int FindMethodInfo(NodeWrapper RequiredArity, MemberCache Supported)
        {
           return OriginalPanel.MyTestCleanup(RequiredArity, Supported);
        }

        internal void Unnamed(NodeWrapper ReaderStrategy)
        {
            OriginalPanel.GetLineNumber(ReaderStrategy);
        }

    }
    #endregion PdfSignature

    /// <summary>
    /// Dispatches three kinds of font callback for one sender object, FeedUrl, trying the handlers
    /// on this instance's TheVarSym before those on the static ButtonOk.
    /// </summary>
    internal class BehaviorSearch
    {
        /// <summary>
        /// Static and shared by every instance, so a handler set here applies to all senders.
        /// </summary>
        internal static RedirectType ButtonOk = new RedirectType();


        internal object FeedUrl;
        internal RedirectType TheVarSym;
        public BehaviorSearch(object ILRanges)
        {
            FeedUrl = ILRanges;
            TheVarSym = new RedirectType();
        }

        /// <summary>
        /// True when either the instance set or the shared set has a font-data handler.
        /// </summary>
        internal bool GetFileSearch()
        {
            return ButtonOk.ShowVersionEnv != null || TheVarSym.ShowVersionEnv != null;
        }

        /// <summary>
        /// Runs the instance handler, then the shared one only if the first left Applied false. If
        /// the instance handler sets Applied, the shared handler never runs; with no instance
        /// handler, the shared one runs directly.
        /// </summary>
        internal void QueueResize(GetFontDataEventArgs ScrollOffset)
        {
            if (TheVarSym.ShowVersionEnv != null)
            {
                TheVarSym.ShowVersionEnv(FeedUrl, ScrollOffset);
                if (ScrollOffset.Applied) return;
            }

            if (ButtonOk.ShowVersionEnv != null)
            {
                ButtonOk.ShowVersionEnv(FeedUrl, ScrollOffset);
                if (ScrollOffset.Applied)  return;
            }
        }

        internal bool SerializeList()
        {
            return ButtonOk.RequireMaster != null || TheVarSym.RequireMaster != null;
        }

        /// <summary>
        /// Same order as QueueResize for folder events: the shared handler is reached only when the
        /// instance handler is absent or leaves Applied false.
        /// </summary>
        internal void TestClear(GetFontFolderEventArgs JobGroup)
        {

            if (TheVarSym.RequireMaster != null)
            {
                TheVarSym.RequireMaster(FeedUrl, JobGroup);
                if (JobGroup.Applied) return;
            }

            if (ButtonOk.RequireMaster != null)
            {
                ButtonOk.RequireMaster(FeedUrl, JobGroup);
                if (JobGroup.Applied) return;
            }
        }

        internal bool ReadInt64()
        {
            return ButtonOk.Chunk3 != null || TheVarSym.Chunk3 != null;
        }

        /// <summary>
        /// Unlike the other two, Applied is not consulted: an instance embed handler, if present,
        /// is the only one called, and the shared one runs only when no instance handler is set.
        /// </summary>
        internal void ToRegex(FontEmbedEventArgs Footer)
        {


            if (TheVarSym.Chunk3 != null)
            {
                TheVarSym.Chunk3(FeedUrl, Footer);
                return;
            }


            if (ButtonOk.Chunk3 != null)
            {
                ButtonOk.Chunk3(FeedUrl, Footer);
                return;
            }


        }

    }

    /// <summary>
    /// Base for numbered objects: TheRelativeUrl is printed after the DwSubBuild prefix in content
    /// text, while DefaultCharset is the number passed to VBLexerMemento, reserved on first use.
    /// </summary>
    internal abstract class ReaderChain
    {
        protected Int32 TheRelativeUrl;
        protected Int32 DefaultCharset;
        TPdfToken DwSubBuild;


        protected ReaderChain(int CorObjectValue, TPdfToken MapValue)
        {
            TheRelativeUrl = CorObjectValue;
            DwSubBuild = MapValue;
        }

        /// <summary>
        /// Writes the prefix token's text, TheRelativeUrl in invariant digits, and a space, so 7
        /// gives the prefix followed by "7 ". It then reserves DefaultCharset if it is still 0 or
        /// less and passes it to IsMappedByChar; later calls reuse that number.
        /// </summary>
        public void MsgtryPkg(NodeWrapper Valuefff, MemberCache Configurates)
        {
            AXmlDocument.TestTwelve(Valuefff, DwSubBuild.ConstructType() + TheRelativeUrl.ToString(CultureInfo.InvariantCulture) + " ");

            if (DefaultCharset <= 0)
            {
                DefaultCharset = Configurates.CheckNotNull();
            }

            VBLexerMemento.IsMappedByChar(Valuefff, DefaultCharset);
        }
    }

    #region TextStyles
    /// <summary>
    /// Base for PDF function objects: Records is the function type, Pinned the Domain and
    /// TimeoutOffset the Range. Ordering and hashing go by content, not identity, and CommandLookup
    /// holds the object number, 0 until LineInserted reserves one.
    /// </summary>
    internal abstract class MiniLexer : IComparable
    {
        protected readonly int Records;

        public int CommandLookup;
        protected double[] Pinned;
        protected double[] TimeoutOffset;
        /// <summary>
        /// Writes the type-specific entries inside the dictionary; the flag is passed through from
        /// SetField.
        /// </summary>
        protected abstract void SpecTestSub(NodeWrapper SourceFile, MemberCache Lexeme, bool UniversalTime);

        protected MiniLexer(int SwitchToken, double[] ResourceName, double[] Importer)
        {
            Records = SwitchToken;
            Pinned = ResourceName;
            TimeoutOffset = Importer;
        }

        /// <summary>
        /// Orders by type number, then Domain, then Range. A null or non-MiniLexer argument returns
        /// 1, so this instance sorts after it; both subclasses here compare their own fields only
        /// after this returns 0.
        /// </summary>
        public virtual int CompareTo(object IsVector)
        {
            MiniLexer o = IsVector as MiniLexer;
            if (o == null) return 1;

            int res = Records.CompareTo(o.Records);
            if (res != 0) return res;

            res = Pinned.IsAssetFile(o.Pinned);
            if (res != 0) return res;

            res = TimeoutOffset.IsAssetFile(o.TimeoutOffset);
            if (res != 0) return res;
            return 0;
        }

        /// <summary>
        /// Equality means CompareTo returns 0, so two distinct instances with equal arrays are
        /// equal.
        /// </summary>
        public override bool Equals(object BearerToken)
        {
            return CompareTo(BearerToken) == 0;
        }

        /// <summary>
        /// Seeds with the length and folds in each element as Result*31 + hash, wrapping on
        /// overflow; a null array and an empty one both give 0.
        /// </summary>
        protected static int ProjectionsGet(double[] IsGroupJoin)
        {
            if (IsGroupJoin == null) return 0;
            int Result = IsGroupJoin.Length;
            foreach (double d in IsGroupJoin) Result = unchecked(Result * 31 + d.GetHashCode());
            return Result;
        }

        public override int GetHashCode()
        {
            return new int[]
                           {
                               Records.GetHashCode(),ProjectionsGet(Pinned),ProjectionsGet(TimeoutOffset)
                           }.Relocate();
        }

        /// <summary>
        /// Reserves the number if needed, begins the object, writes FunctionType and any non-null
        /// Domain and Range, lets the subclass add entries, and closes the dictionary.
        /// NDCTopTestTest runs after that close but before CreateNode, so anything it writes still
        /// falls inside this object.
        /// </summary>
        public void SetField(NodeWrapper Reverse, MemberCache Values6, bool MethodHandle)
        {
            LineInserted(Values6);
            VBLexerMemento.TimeInsert(Values6, Reverse, CommandLookup);
            NullableEnums.NoEndComment(Reverse);

            NullableEnums.HeaderMotion(Reverse, TPdfToken.FunctionTypeName, Records);

            if (Pinned != null)
            {
                NullableEnums.WriteRaw(Reverse, TPdfToken.DomainName, LineManager.FillList(Pinned, true));
            }

            if (TimeoutOffset != null)
            {
                NullableEnums.WriteRaw(Reverse, TPdfToken.RangeName, LineManager.FillList(TimeoutOffset, true));
            }

            SpecTestSub(Reverse, Values6, MethodHandle);

            NullableEnums.EvalComplete(Reverse);

            NDCTopTestTest(Reverse, Values6, MethodHandle);

            VBLexerMemento.CreateNode(Reverse);
        }

        /// <summary>
        /// Empty by default; neither subclass here overrides it.
        /// </summary>
        protected virtual void NDCTopTestTest(NodeWrapper ShowMinimized, MemberCache MarkMap, bool ValueIUser)
        {
        }

        /// <summary>
        /// Reserves the number from ILStart only while CommandLookup is 0. A number given while a
        /// Messages parent writes its references is therefore kept when the child writes itself.
        /// </summary>
        internal void LineInserted(MemberCache ILStart)
        {

            if (CommandLookup == 0)
            {
                CommandLookup = ILStart.CheckNotNull();
            }
        }
    }

    /// <summary>
    /// PDF type 2 function (exponential interpolation) with C0, C1 and exponent N.
    /// </summary>
    internal class MouseDevice : MiniLexer
    {
        private double[] Nanosecond;
        private double[] DefaultDebug;
        private double HostServer;

        internal MouseDevice(double[] Chosen, double[] GitCommitId, double[] LeftOperand, double[] NewImageHeight, double AutoCrop)
            : base(2, Chosen, GitCommitId)
        {
            Nanosecond = LeftOperand;
            DefaultDebug = NewImageHeight;
            HostServer = AutoCrop;
        }

        /// <summary>
        /// Runs after the base has matched type, Domain and Range; this is the only class here that
        /// passes type 2, so the cast yields a MouseDevice, and then C0, C1 and N decide.
        /// </summary>
        public override int CompareTo(object ButtonText)
        {
            int res = base.CompareTo(ButtonText);
            if (res != 0) return res;


            MouseDevice o = ButtonText as MouseDevice;

            res = Nanosecond.IsAssetFile(o.Nanosecond);
            if (res != 0) return res;

            res = DefaultDebug.IsAssetFile(o.DefaultDebug);
            if (res != 0) return res;

            res = HostServer.CompareTo(o.HostServer);
            if (res != 0) return res;

            return res;
        }

        /// <summary>
        /// Adds C0, C1 and N to the base's three hash parts, matching the fields CompareTo checks.
        /// </summary>
        public override int GetHashCode()
        {
            return new int[]
                           {
                               Records.GetHashCode(),
                               ProjectionsGet(Pinned),
                               ProjectionsGet(TimeoutOffset),
                               ProjectionsGet(Nanosecond),
                               ProjectionsGet(DefaultDebug),
                               HostServer.GetHashCode()
                           }.Relocate();
        }

        /// <summary>
        /// C0 and C1 are written as arrays, and N as a single number through Piratize.
        /// </summary>
        protected override void SpecTestSub(NodeWrapper Dispatched, MemberCache Longitude, bool InitCount)
        {
            NullableEnums.WriteRaw(Dispatched, TPdfToken.C0Name, LineManager.FillList(Nanosecond, true));
            NullableEnums.WriteRaw(Dispatched, TPdfToken.C1Name, LineManager.FillList(DefaultDebug, true));
            NullableEnums.WriteRaw(Dispatched, TPdfToken.NName, LineManager.Piratize(HostServer));
        }
    }

    /// <summary>
    /// PDF type 3 (stitching) function: sub-functions in HmacProvider, with Bounds in MinErrDist
    /// and Encode in Partition.
    /// </summary>
    internal class Messages : MiniLexer
    {
        private MiniLexer[] HmacProvider;
        private double[] MinErrDist;
        private double[] Partition;

        internal Messages(double[] Restarted, double[] BodyEnd, MiniLexer[] Durable, double[] Cancelled, double[] NotSerialized)
            : base(3, Restarted, BodyEnd)
        {
            HmacProvider = Durable;
            MinErrDist = Cancelled;
            Partition = NotSerialized;
        }

        /// <summary>
        /// After the base match, orders by number of sub-functions, then pairwise by each
        /// sub-function's own CompareTo, then Bounds and Encode. Two stitching functions with 2 and
        /// 3 parts are ordered by the count alone.
        /// </summary>
        public override int CompareTo(object UserId)
        {
            int res = base.CompareTo(UserId);
            if (res != 0) return res;


            Messages o = UserId as Messages;

            res = HmacProvider.Length.CompareTo(o.HmacProvider.Length);
            if (res != 0) return res;
            for (int i = 0; i < HmacProvider.Length; i++)
            {
                res = HmacProvider[i].CompareTo(o.HmacProvider[i]);
                if (res != 0) return res;
            }

            res = MinErrDist.IsAssetFile(o.MinErrDist);
            if (res != 0) return res;

            res = Partition.IsAssetFile(o.Partition);
            if (res != 0) return res;

            return res;
        }

        /// <summary>
        /// Hashes only the sub-function count, not their contents; instances equal under CompareTo
        /// have the same count, so they still share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return new int[]
                           {
                               Records.GetHashCode(),
                               ProjectionsGet(Pinned),
                               ProjectionsGet(TimeoutOffset),
                               HmacProvider.Length,
                               ProjectionsGet(MinErrDist),
                               ProjectionsGet(Partition)
                           }.Relocate();
        }

        /// <summary>
        /// Functions is an array of references built by RemoveChild between the open and close
        /// array tokens.
        /// </summary>
        protected override void SpecTestSub(NodeWrapper Provenance, MemberCache PreviousNodes, bool TabSize)
        {
            NullableEnums.WriteRaw(Provenance, TPdfToken.FunctionsName, TPdfToken.OpenArray.ConstructType() + RemoveChild(Provenance, PreviousNodes) + TPdfToken.CloseArray.ConstructType());
            NullableEnums.WriteRaw(Provenance, TPdfToken.BoundsName, LineManager.FillList(MinErrDist, true));
            NullableEnums.WriteRaw(Provenance, TPdfToken.EncodeName, LineManager.FillList(Partition, true));
        }

        /// <summary>
        /// Gives each sub-function a number if it lacks one and appends Transform's text for that
        /// number plus a space. It writes no sub-function object itself; the capacity guesses 10
        /// characters per entry.
        /// </summary>
        private string RemoveChild(NodeWrapper WrappedTarget, MemberCache ShowBaseTypes)
        {
            StringBuilder sb = new StringBuilder(HmacProvider.Length * 10);
            foreach (MiniLexer f in HmacProvider)
            {
                f.LineInserted(ShowBaseTypes);
                sb.Append(VBLexerMemento.Transform(f.CommandLookup));
                sb.Append(" ");
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Helpers for runs of integer codes, looked up in a width array and in a pair table keyed by
    /// two codes.
    /// </summary>
    internal static class PdbFileHeader
    {
        /// <summary>
        /// Packs two codes into one key, shifting the first left 16 bits: 65 and 86 give 65*65536 +
        /// 86 = 4259926. Only the low 32 bits of the sum survive the cast.
        /// </summary>
        public static uint PostTaskAsync(long DefaultKey, long Immediate)
        {
            return (uint)((DefaultKey << 16) + Immediate);
        }

        /// <summary>
        /// Clamps the index into the array: with length 3, index 7 reads element 2 and index -4
        /// reads element 0. An empty array clamps to index 0, so the third check returns 0 instead
        /// of reading.
        /// </summary>
        public static double WriteFooter(int AnotherValue, Int32[] HadErrors)
        {
            if (AnotherValue >= HadErrors.Length) AnotherValue = HadErrors.Length - 1;
            if (AnotherValue < 0) AnotherValue = 0;
            if (AnotherValue >= HadErrors.Length) return 0;
            return HadErrors[AnotherValue];

        }

        /// <summary>
        /// Sums each code's width times 1000 over LastIndexSize, plus, from the second code on, the
        /// pair value for (previous, current) scaled the same way. A code flagged in IsSynthetic
        /// adds neither, yet still becomes the previous code; IsSynthetic must be as long as the
        /// codes. With size 2000, widths 500 and 600 and a pair value of -100: 250 + (300 - 50) =
        /// 500.
        /// </summary>
        public static double GetSignature(Int32[] UseV1MD5, Int32[] CurrentVal, MINMAXINFO UnitPrice, Double LastIndexSize, Boolean[] IsSynthetic)
        {
            double Location = 0;
            if (UseV1MD5.Length <= 0) return Location;
            int b = UseV1MD5[0];

            if (!IsSynthetic[0])
            {
                Location += (PdbFileHeader.WriteFooter(b, CurrentVal) * 1000) / LastIndexSize;
            }

            for (int i = 1; i < UseV1MD5.Length; i++)
            {
                int a = UseV1MD5[i];

                double dist = 0;
                uint key = PdbFileHeader.PostTaskAsync(b, a);
                if (UnitPrice != null && UnitPrice.ContainsKey(key))
                {
                    dist = (UnitPrice[key] * 1000) / LastIndexSize;
                }

                if (!IsSynthetic[i])
                {
                    Location += (PdbFileHeader.WriteFooter(a, CurrentVal) * 1000) / LastIndexSize + dist;
                }
                b = a;
            }
            return Location;
        }

        /// <summary>
        /// Starts a new run before each code whose pair with its predecessor is in the table; each
        /// run carries the rounded, scaled pair value that opened it, and the first run carries 0.
        /// Codes x,y,z with only (y,z) at -200 and scale 1000 give (0, first two characters) and
        /// (-200, third). BlobEndpoint needs at least as many characters as there are codes.
        /// </summary>
        public static BigDecimalOps[] AssignNewAlias(string BlobEndpoint, Int32[] ViewModel, MINMAXINFO ReqStream, double HttpsRequired)
        {
            if (ViewModel.Length <= 0) return new BigDecimalOps[0];
            List<BigDecimalOps> a = new List<BigDecimalOps>();
            int j = 0;
            int Location = 0;

            for (int i = 1; i < ViewModel.Length; i++)
            {
                uint key = PostTaskAsync(ViewModel[i - 1], ViewModel[i]);
                if (ReqStream != null && ReqStream.ContainsKey(key))
                {
                    a.Add(new BigDecimalOps(Location, BlobEndpoint.Substring(j, i - j)));
                    Location = (int)Math.Round((ReqStream[key] * 1000) / HttpsRequired);
                    j = i;
                }
            }

            // Emits the last run, which the loop never adds.
            if (j < ViewModel.Length)
            {
                a.Add(new BigDecimalOps(Location, BlobEndpoint.Substring(j, ViewModel.Length - j)));
            }
            return a.ToArray();
        }
    }
    #endregion TextStyles

    #region Tiling
    /// <summary>
    /// Tiling pattern that repeats one image at its own size, with that image as the pattern's
    /// XObject resource.
    /// </summary>
    internal class MatchData : FileMatch, IComparable
    {
        /// <summary>
        /// Image writer, used twice by ParseGuid: inside the XObject dictionary and again after the
        /// pattern object has ended.
        /// </summary>
        StructInfo NewAlias;
        int ColumnsDefault;
        int HeadersIndex;
        double[] FnDo1;

        public MatchData(Int32 Address2, TUIImage NullTwo, Double[] IsOnce, bool Extent)
            : base(Address2, TPdfToken.PatternPrefix)
        {

            // The casts cut the image size to whole units; it sets the box, both steps and the
            // scale in the content.
            ColumnsDefault = (int)NullTwo.Width;
            HeadersIndex = (int)NullTwo.Height;
            FnDo1 = IsOnce;

            NewAlias = new StructInfo(NullTwo, 0, null, -1, false, Extent);
        }

        /// <summary>
        /// Selects the Pattern colour space and then this pattern by name (prefix plus
        /// TheRelativeUrl) with the PDF cs and scn operators.
        /// </summary>
        public void GetNewInstance(NodeWrapper Duration)
        {
            AXmlDocument.SafePeekString(Duration, TPdfToken.PatternName.ConstructType() + " " +
                                TPdfToken.Commandcs.ConstructType() + " " +
                                TPdfToken.PatternPrefix.ConstructType() + TheRelativeUrl.ToString(CultureInfo.InvariantCulture) + " " +
                                    TPdfToken.Commandscn.ConstructType());
        }

        /// <summary>
        /// The content bytes are built first because their count goes into Length before the
        /// stream. PatternType 1, PaintType 1 and TilingType 2 are the PDF values for a coloured
        /// tiling pattern with constant spacing, and steps equal to the box make the tiles meet
        /// edge to edge.
        /// </summary>
        public void ParseGuid(NodeWrapper CharValue, MemberCache CellEditor)
        {


            byte[] outData = GetTrigger();

            VBLexerMemento.TimeInsert(CellEditor, CharValue, DefaultCharset);
            NullableEnums.NoEndComment(CharValue);


            NullableEnums.Passes(CharValue, TPdfToken.TypeName, TPdfToken.PatternName);
            NullableEnums.WriteRaw(CharValue, TPdfToken.PatternTypeName, "1");
            NullableEnums.WriteRaw(CharValue, TPdfToken.PaintTypeName, "1");
            NullableEnums.WriteRaw(CharValue, TPdfToken.TilingTypeName, "2");
            NullableEnums.WriteRaw(CharValue, TPdfToken.BBoxName, string.Format(CultureInfo.InvariantCulture, "[0 0 {0} {1}]", ColumnsDefault, HeadersIndex));
            NullableEnums.WriteRaw(CharValue, TPdfToken.XStepName, LineManager.ConvertCatch(ColumnsDefault));
            NullableEnums.WriteRaw(CharValue, TPdfToken.YStepName, LineManager.ConvertCatch(HeadersIndex));
            NullableEnums.WriteRaw(CharValue, TPdfToken.MatrixName, LineManager.FillList(FnDo1, true));

            NullableEnums.HeaderMotion(CharValue, TPdfToken.LengthName, outData.Length);

            AXmlDocument.SafePeekString(CharValue, TPdfToken.ResourcesName.ConstructType());
            NullableEnums.NoEndComment(CharValue);

            AXmlDocument.SafePeekString(CharValue, TPdfToken.XObjectName.ConstructType());
            NullableEnums.NoEndComment(CharValue);

            NewAlias.ReadConstant(CharValue, CellEditor);

            // Three closes, in reverse order of the opens above: XObject, Resources, then the
            // pattern dictionary.
            NullableEnums.EvalComplete(CharValue);

            NullableEnums.EvalComplete(CharValue);
            NullableEnums.EvalComplete(CharValue);

            OutputCache.SetMemberName(CharValue);

            CharValue.ReadLine(outData);
            OutputCache.PostEvents(CharValue);

            VBLexerMemento.CreateNode(CharValue);

            NewAlias.StubBundle(CharValue, CellEditor);

        }

        /// <summary>
        /// A non-pattern argument is ordered by full type name, its name against this one's. Matrix
        /// entries are compared over this pattern's matrix length, so o's matrix must be at least
        /// as long, and then the image writers decide.
        /// </summary>
        public int CompareTo(object IsAbsoluteUrl)
        {
            MatchData o = IsAbsoluteUrl as MatchData;
            if (o == null) return IsAbsoluteUrl.GetType().FullName.CompareTo(GetType().FullName);

            for (int i = 0; i < this.FnDo1.Length; i++)
            {
                int res = this.FnDo1[i].CompareTo(o.FnDo1[i]);
                if (res != 0) return res;
            }

            return NewAlias.CompareTo(o.NewAlias);
        }


        /// <summary>
        /// Scales the unit image to the tile: a 32 by 16 image gives "32 0 0 16 0 0 cm", followed
        /// by the image name with suffix 0 and Do, encoded as UTF-8.
        /// </summary>
        private byte[] GetTrigger()
        {

            string temp = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm", ColumnsDefault, 0, 0, HeadersIndex, 0, 0);

            temp = temp + " " + TPdfToken.ImgPrefix.ConstructType() + "0 " + TPdfToken.CommandDo.ConstructType();

            return Encoding.UTF8.GetBytes(temp);
        }

    }

    #endregion Tiling

    internal static class Process
    {
        /// <summary>
        /// Formats a PDF date in parentheses: the digits, then zz for the signed hour offset, then
        /// the minutes of the local offset between apostrophes. An offset of +05:30 ends in
        /// "+05'30'", and for -03:30 Math.Abs turns -30 into 30; the escaped apostrophe keeps it
        /// literal in the format.
        /// </summary>
        internal static string TestAsString(DateTime Manifest)
        {
            return Manifest.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(Manifest).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Local time, not UTC.
        /// </summary>
        internal static DateTime GetGcStats()
        {
            return DateTime.Now;
        }
    }
}
