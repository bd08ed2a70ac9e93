using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
namespace FlexCel.Pdf
{
    /// <summary>
    /// Pairs an int with a TPaperDimensions value, both fixed at construction.
    /// </summary>
    internal class JsonOutput
    {
        internal int MessageView;
        internal TPaperDimensions Select;
        internal JsonOutput(int TraceLog, TPaperDimensions HttpsRequired) { MessageView = TraceLog; Select = HttpsRequired; }
    }
    internal class AfterMapAction : RelationType
    {
        /// <summary>
        /// Writes nothing when VaryBy is negative. Otherwise it opens an object under the cached
        /// id, writes one DocMDPName entry holding VaryBy in LinearStraight.OnClear form, and
        /// closes the object.
        /// </summary>
        internal void GetSourceFile(GenClass Compiler, DtoModel SizeOnDisk, int VaryBy)
        {
            if (IsNullableInt(Compiler, SizeOnDisk, VaryBy) < 0) return;
            if (VaryBy < 0) return;
            LinearStraight.RenameFile(SizeOnDisk, Compiler, Enabled);
            RelationType.GetRouteInfo(Compiler);
            RelationType.TrySettingId(Compiler, TPdfToken.DocMDPName, LinearStraight.OnClear(VaryBy));
            RelationType.DecompileEvent(Compiler);
            LinearStraight.ChooseNextTest(Compiler);
        }
        /// <summary>
        /// Returns -1 for a negative DBUserName and leaves the cache alone. Otherwise it asks
        /// SomeProp for an id only on the first successful call and returns that same id on every
        /// later call, even when a different DtoModel is passed.
        /// </summary>
        internal int IsNullableInt(GenClass UsingAliases, DtoModel SomeProp, int DBUserName)
        {
            if (DBUserName < 0) return -1;
            if (Enabled < 0)
                Enabled = SomeProp.GetCallstack();
            return Enabled;
        }
        /// <summary>
        /// -1 means no id has been taken yet; IsNullableInt replaces it once.
        /// </summary>
        private int Enabled = -1;
    }
    /// <summary>
    /// Base for items that write two objects. ParseLineRange opens the outer object and writes its
    /// fixed entries, plus a nested AP dictionary whose N entry refers to the id in DontCare. It
    /// leaves the outer object open, so a subclass's DoParse can add entries before calling
    /// Test2x0x0. Test2x0x0 closes the outer object and then writes the second object under
    /// DontCare.
    /// </summary>
    internal abstract class GdkExtensions : RelationType
    {
        /// <summary>
        /// Id of the outer object, set by ConvertIndexer and used by ParseLineRange. ConvertIndexer
        /// must run first, or the object is written under the field's default 0.
        /// </summary>
        internal int RunAs;
        /// <summary>
        /// Id of the second object. SourceFor sets it and SetDeleteRole reuses it, so SetDeleteRole
        /// relies on SourceFor having run earlier in the same write.
        /// </summary>
        internal int DontCare;
        /// <summary>
        /// The four coordinates are written twice. All four go to the Rect entry through ArrayFor,
        /// read as Left, Top, Right and Bottom. Only the last two go to the BBox, after 0 and 0,
        /// through WriteHeap, read as Left, Top, Width and Height.
        /// </summary>
        internal double HasPaddingLeft;
        internal double BlockComment;
        internal double EqualsArray;
        internal double IListOfT;
        internal abstract void DoParse(GenClass RemainingSeats, DtoModel OriginalItems, HealthDTO PaddingLeft);
        protected GdkExtensions(double WhileToken, double FontWeight,
            double IsFrozen, double TestStreamName)
        {
            HasPaddingLeft = WhileToken;
            BlockComment = FontWeight;
            EqualsArray = IsFrozen;
            IListOfT = TestStreamName;
        }
        /// <summary>
        /// Fetches a new id on every call and does not cache it, unlike
        /// AfterMapAction.IsNullableInt. Callers should call it once per write and rely on RunAs
        /// afterwards.
        /// </summary>
        internal virtual int ConvertIndexer(DtoModel PostComments)
        {
            RunAs = PostComments.GetCallstack();
            return RunAs;
        }
        protected void ParseLineRange(GenClass InvalidDSig, DtoModel DeleteLayer)
        {
            LinearStraight.RenameFile(DeleteLayer, InvalidDSig, RunAs);
            RelationType.GetRouteInfo(InvalidDSig);
            // The boolean argument true makes ArrayFor wrap the four numbers in the OpenArray and
            // CloseArray tokens.
            RelationType.MyHandler(InvalidDSig, TPdfToken.TypeName, TPdfToken.AnnotName);
            RelationType.TrySettingId(InvalidDSig, TPdfToken.RectName, VenueSearch.ArrayFor(
                new TUIRectangle(HasPaddingLeft, BlockComment, EqualsArray, IListOfT), true));
            DateTime TimeZone = BsonInt64.GetDiagnostic();

            RelationType.TrySettingId(InvalidDSig, TPdfToken.MName, BsonInt64.BuildRoute(TimeZone));
            RelationType.ClearImpl(InvalidDSig, TPdfToken.FName, 4);
            RelationType.MyHandler(InvalidDSig, TPdfToken.BorderName, TPdfToken.Border0);
            // Must come last here: SourceFor writes a nested dictionary and closes only that one,
            // leaving the outer object open for the caller.
            SourceFor(InvalidDSig, DeleteLayer);
        }
        private void SourceFor(GenClass Rulers, DtoModel EndTag)
        {
            // Takes the id here so the N entry written below can refer to it before SetDeleteRole
            // writes that object.
            DontCare = EndTag.GetCallstack();
            BitSet.AddKeyAndValue(Rulers, KnownInfo.Handles(TPdfToken.APName));
            RelationType.GetRouteInfo(Rulers);
            RelationType.TrySettingId(Rulers, TPdfToken.NName, LinearStraight.OnClear(DontCare));
            RelationType.DecompileEvent(Rulers);
        }
        protected void Test2x0x0(GenClass IndentBlocks, DtoModel KeyNonceStore)
        {
            // These two calls close the object that ParseLineRange left open. Only after that is
            // the second object started, because its RenameFile must not land inside the first.
            RelationType.DecompileEvent(IndentBlocks);
            LinearStraight.ChooseNextTest(IndentBlocks);
            SetDeleteRole(IndentBlocks, KeyNonceStore);
        }
        private void SetDeleteRole(GenClass BoundType, DtoModel IsArray)
        {
            LinearStraight.RenameFile(IsArray, BoundType, DontCare);
            RelationType.GetRouteInfo(BoundType);
            // The Length entry is written as 0 here; nothing in this class writes a stream body or
            // later length.
            RelationType.ClearImpl(BoundType, TPdfToken.LengthName, 0);
            RelationType.MyHandler(BoundType, TPdfToken.TypeName, TPdfToken.XObjectName);
            RelationType.MyHandler(BoundType, TPdfToken.SubtypeName, TPdfToken.FormName);
            RelationType.TrySettingId(BoundType, TPdfToken.BBoxName, VenueSearch.WriteHeap(
                new TUIRectangle(0, 0, EqualsArray, IListOfT), true));
            RelationType.DecompileEvent(BoundType);
            RemoveFlags.AssertConstant(BoundType);
            RemoveFlags.TakeShouldTake(BoundType);
            LinearStraight.ChooseNextTest(BoundType);
        }
    }
    /// <summary>
    /// Holds GdkExtensions items in insertion order. It lists their ids as one array and then
    /// writes each item's objects.
    /// </summary>
    internal class HttpSendPart
    {
        List<GdkExtensions> RxArrayMember;
        internal HttpSendPart() { RxArrayMember = new List<GdkExtensions>(); }
        private int IntProperty3 { get { return RxArrayMember.Count; } }
        /// <summary>
        /// Returns true whenever at least one item has been added. Only when the list is empty does
        /// it defer to IsStruct.FindWord1.
        /// </summary>
        internal bool PrepareCommand(RefSym IsStruct, int TypeUnderTest, int MatchCase)
        {
            if (IntProperty3 > 0) return true;
            return IsStruct.FindWord1(TypeUnderTest, MatchCase);
        }
        /// <summary>
        /// Builds an array of every item's id, separated by single spaces, followed by the string
        /// from Jobname.GetNextHi when that string is not empty. Example: two items and a non-empty
        /// extra string give OpenArray, id1, space, id2, space, extra, CloseArray. With no items
        /// and an empty extra string it returns an empty string, so the caller can omit the entry.
        /// With no items but a non-empty extra string, the leading space is still added.
        /// </summary>
        internal string Clear1(GenClass ByNameLookup, DtoModel ChannelName, RefSym Jobname, int Polygons, int PublicAccess)
        {
            StringBuilder sb = new StringBuilder();
            int len = IntProperty3;
            for (int i = 0; i < len; i++)
            {
                // Calling ConvertIndexer here also stores each item's RunAs. Call this before
                // HeaderValueFor so a later DoParse that uses ParseLineRange writes under the id
                // listed here.
                int del = RxArrayMember[i].ConvertIndexer(ChannelName);
                if (i > 0)
                    sb.Append(" ");
                sb.Append(LinearStraight.OnClear(del));
            }
            string cs = Jobname.GetNextHi(ByNameLookup, ChannelName, Polygons, PublicAccess);
            if (cs.Length > 0)
            {
                sb.Append(" ");
                sb.Append(cs);
            }
            if (sb.Length == 0) return string.Empty;

            return KnownInfo.Handles(TPdfToken.OpenArray) + sb.ToString() + KnownInfo.Handles(TPdfToken.CloseArray);
        }
        /// <summary>
        /// Calls DoParse on every item in the same order their ids were listed by Clear1.
        /// </summary>
        internal void HeaderValueFor(GenClass Secondary, DtoModel ElseBlock, HealthDTO InvalidEmail)
        {
            int len = IntProperty3;
            for (int i = 0; i < len; i++)
            {
                RxArrayMember[i].DoParse(Secondary, ElseBlock, InvalidEmail);
            }
        }
        internal void TestTwoMinKeys(GdkExtensions ProjectContent) { RxArrayMember.Add(ProjectContent); }
    }
    /// <summary>
    /// Immutable set of five values for one attachment. The constructor parameter order differs
    /// from the field order: the last parameter fills Layouts.
    /// </summary>
    internal struct FrameRelSym
    {
        public readonly TPdfAttachmentDataProviderDelegate Layouts;
        public readonly string EnabledName;
        public readonly DateTime CachedElements;
        public readonly string Prepare;
        public readonly TPdfAttachmentKind HasCurrent;
        public FrameRelSym(string DebugMode, string Authorization, DateTime OriginalEvent,
            TPdfAttachmentKind TypeOfToken, TPdfAttachmentDataProviderDelegate SomeField1)
        {
            Layouts = SomeField1;
            EnabledName = DebugMode;
            Prepare = Authorization;
            CachedElements = OriginalEvent;
            HasCurrent = TypeOfToken;
        }
    }
    internal class MINMAXINFO : Dictionary<string, string>
    {
    }
    internal static class VenueSearch
    {
        /// <summary>
        /// Clamps the value to plus or minus 4,000,000 and then prints at most four decimals, with
        /// '.' as the separator whatever the current culture. Examples: 1234.56789 becomes
        /// "1234.5679", 2.0 becomes "2", and 5,000,000 becomes "4000000".
        /// </summary>
        public static string SetCursor(double IsCustom)
        {
            if (IsCustom > 4000000) IsCustom = 4000000;
            if (IsCustom < -4000000) IsCustom = -4000000;

            return IsCustom.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Same formatting as SetCursor but without the clamp, so values beyond 4,000,000 keep
        /// their size.
        /// </summary>
        public static string ReadCustomMod(double RotationX)
        {
            return RotationX.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
        }
        public static string GetEmptyString(long LockObject)
        {
            return LockObject.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Scales each channel by 1/255 and prints the three results separated by spaces. Example:
        /// R=255, G=128, B=0 gives "1 0.502 0".
        /// </summary>
        public static string GetIntValue(TUIColor FrameworkName)
        {
            return SetCursor(FrameworkName.R / 255.0) + " " + SetCursor(FrameworkName.G / 255.0) + " " + SetCursor(FrameworkName.B / 255.0);
        }
        /// <summary>
        /// Writes the rectangle's edges in the order Left Top Right Bottom. When ZoomToWindow is
        /// true, the result is wrapped in the array tokens.
        /// </summary>
        public static string ArrayFor(TUIRectangle Clients, bool ZoomToWindow)
        {
            StringBuilder sb = new StringBuilder();
            if (ZoomToWindow) sb.Append(KnownInfo.Handles(TPdfToken.OpenArray));
            sb.Append(SetCursor(Clients.Left));
            sb.Append(" ");
            sb.Append(SetCursor(Clients.Top));
            sb.Append(" ");
            sb.Append(SetCursor(Clients.Right));
            sb.Append(" ");
            sb.Append(SetCursor(Clients.Bottom));
            if (ZoomToWindow) sb.Append(KnownInfo.Handles(TPdfToken.CloseArray));
            return sb.ToString();
        }
        /// <summary>
        /// Like ArrayFor, but the last two numbers are the rectangle's Width and Height instead of
        /// its right and bottom edges.
        /// </summary>
        public static string WriteHeap(TUIRectangle HasOperators, bool DateTimeNull)
        {
            StringBuilder sb = new StringBuilder();
            if (DateTimeNull) sb.Append(KnownInfo.Handles(TPdfToken.OpenArray));
            sb.Append(SetCursor(HasOperators.Left));
            sb.Append(" ");
            sb.Append(SetCursor(HasOperators.Top));
            sb.Append(" ");
            sb.Append(SetCursor(HasOperators.Width));
            sb.Append(" ");
            sb.Append(SetCursor(HasOperators.Height));
            if (DateTimeNull) sb.Append(KnownInfo.Handles(TPdfToken.CloseArray));
            return sb.ToString();
        }
        /// <summary>
        /// Joins the values with single spaces and no trailing separator, each clamped and rounded
        /// by SetCursor. Example: {0, 1, 0.5} gives "0 1 0.5". An empty array gives only the array
        /// tokens, or an empty string when NotNullOne is false. A null array throws
        /// NullReferenceException, so callers check for null first.
        /// </summary>
        public static string ReadBsonType(double[] QueryResult, bool NotNullOne)
        {
            StringBuilder sb = new StringBuilder();
            if (NotNullOne) sb.Append(KnownInfo.Handles(TPdfToken.OpenArray));
            for (int i = 0; i < QueryResult.Length; i++)
            {
                sb.Append(SetCursor(QueryResult[i]));
                if (i < QueryResult.Length - 1)
                    sb.Append(" ");
            }
            if (NotNullOne) sb.Append(KnownInfo.Handles(TPdfToken.CloseArray));
            return sb.ToString();
        }
        /// <summary>
        /// Integer version of ReadBsonType: exact values with invariant culture, no rounding or
        /// clamping.
        /// </summary>
        public static string ForwardChar2(int[] Confidence, bool IsBuiltIn)
        {
            StringBuilder sb = new StringBuilder();
            if (IsBuiltIn) sb.Append(KnownInfo.Handles(TPdfToken.OpenArray));
            for (int i = 0; i < Confidence.Length; i++)
            {
                sb.Append(GetEmptyString(Confidence[i]));
                if (i < Confidence.Length - 1)
                    sb.Append(" ");
            }
            if (IsBuiltIn) sb.Append(KnownInfo.Handles(TPdfToken.CloseArray));
            return sb.ToString();
        }
        /// <summary>
        /// Writes two uppercase hex digits per byte, optionally wrapped in angle brackets. Example:
        /// {0x0A, 0xFF} gives "&lt;0AFF&gt;". The capacity of 2n+4 covers the digits and both
        /// brackets.
        /// </summary>
        public static string AsInt32(byte[] SourceValue, bool Ordinal)
        {
            StringBuilder sb = new StringBuilder(SourceValue.Length * 2 + 4);
            if (Ordinal) sb.Append("<");
            for (int i = 0; i < SourceValue.Length; i++)
            {
                sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X2}", SourceValue[i]);
            }
            if (Ordinal) sb.Append(">");
            return sb.ToString();
        }
    }
    internal static class LinesRenderer
    {
        /// <summary>
        /// One lookup object shared by all callers. Every call to it goes through the lock on
        /// Transformer.
        /// </summary>
        static GuidSerializer Alignment4 = new GuidSerializer();
        private static object Transformer = new object();
        /// <summary>
        /// Only the lookup is inside the lock; converting its result to bytes happens outside it.
        /// Returns null when the lookup finds no name.
        /// </summary>
        public static byte[] GetCommands(TUIFont SupportedTypes, string FormName)
        {
            string FontName = null;
            lock (Transformer)
            {
                FontName = Alignment4.FontFaceMixin(FormName, SupportedTypes.Name, SupportedTypes.Style);
            }
            if (FontName != null) return Nonnegative(FontName);
            return null;
        }
        public static byte[] Nonnegative(string SelectKeyword)
        {
            return ArglistAccess.GetUnmanaged(SelectKeyword);
        }

    }
    internal class CacheOptions : ObjectUtils
    {
        /// <summary>
        /// Taken from the constructor's Charset argument. Together with PocoProperty it decides
        /// whether the extra ids and the subset bit set are used.
        /// </summary>
        bool ClassSym;
        /// <summary>
        /// True only when the font is written as TFontSubset.Subset.
        /// </summary>
        bool PocoProperty;
        /// <summary>
        /// Bit set stored most significant bit first, eight positions per byte. The constructor's
        /// initial 128 marks position 0.
        /// </summary>
        List<byte> Subsystems = new List<byte>();
        /// <summary>
        /// Lowest byte recorded by FromAll, or -1 if none yet. Lifetime holds the highest byte
        /// recorded, starting at 0.
        /// </summary>
        protected int Watches;
        protected int Lifetime;
        /// <summary>
        /// Ids taken lazily in SetHtml: HasMeta for the FontDescriptor entry, and the other two
        /// only when the font is a subset and ClassSym is true. Zero or less counts as not yet
        /// taken.
        /// </summary>
        int HasMeta = 0;
        int JustADouble = 0;
        int GripSize = 0;

        public CacheOptions(TUIFont HasMarshalInfo, int ScheduledItems, bool
            Charset, TFontSubset NonSerialized, bool InnerText, bool IsWrapper,
            NullProcessor ProfileValues, TUIFontStyle LineStrings, ListDependency Drawable
            ) : base(HasMarshalInfo, ScheduledItems, InnerText, IsWrapper, ProfileValues, LineStrings, Drawable)
        {
            ClassSym = Charset;
            PocoProperty = NonSerialized == TFontSubset.Subset;
            Watches = -1;
            Lifetime = 0;
            Subsystems.Add(128);
        }
        private static string AddBorder()
        {
            return KnownInfo.Handles(TPdfToken.WinAnsiEncodingName);
        }
        private static string SlashName()
        {
            return KnownInfo.Handles(TPdfToken.TrueTypeName);
        }
        /// <summary>
        /// Writes one rounded width for each byte from max(Watches, 0) through Lifetime inclusive.
        /// Example: Watches=32 and Lifetime=34 give three widths. If nothing was recorded, one
        /// width is written, for byte 0.
        /// </summary>
        private void GetDoubleValue(GenClass MultipleEntry)
        {
            BitSet.GetTextRun(MultipleEntry, KnownInfo.Handles(TPdfToken.WidthsName) + " " + KnownInfo.Handles(TPdfToken.OpenArray));
            int t;
            if (Watches < 0) t = 0;
            else t = Watches;
            for (int i = t; i <= Lifetime; i++)
            {
                int del = MongoDefaults.IsAmbiguous((byte)i);
                BitSet.GetTextRun(MultipleEntry, VenueSearch.SetCursor(Math.Round(RecursionDepth.GetCodeBlocks(RecursionDepth.AssignTest(del, false)))));
            }
            BitSet.GetTextRun(MultipleEntry, KnownInfo.Handles(TPdfToken.CloseArray));
        }
        internal override byte[] TestCInt64Id(string MappedId)
        {
            return MongoDefaults.KeepRetrying(MappedId);
        }
        /// <summary>
        /// Characters that GetContext resolves to another non-null object are measured by that
        /// object one at a time. Those characters are marked in Width2 with code 0, and their
        /// widths are added separately. All other characters are mapped with AssignTest and
        /// measured together by PrimType.
        /// </summary>
        public override double Default(string DetailColumn)
        {
            double Result = 0;

            int[] cids = new int[DetailColumn.Length];
            bool[] Width2 = new bool[DetailColumn.Length];
            for (int i = 0; i < DetailColumn.Length; i++)
            {
                RoundingMode t = GetContext(DetailColumn[i], 0);
                if ((object)t != (object)this && t != null)
                {
                    Result += t.Default(new string(DetailColumn[i], 1));
                    Width2[i] = true;
                    cids[i] = 0;
                    continue;
                }
                cids[i] = RecursionDepth.AssignTest(DetailColumn[i], true);
            }
            return Result + RecursionDepth.PrimType(cids, Width2);
        }

        /// <summary>
        /// Maps each character with AssignTest(c, false) and hands the string and its codes to
        /// UnscheduleJob, keeping their positions aligned.
        /// </summary>
        public override InflectorRule[] Ascending(string DefaultFlags)
        {
            int[] cids = new int[DefaultFlags.Length];
            for (int i = 0; i < DefaultFlags.Length; i++)
            {
                cids[i] = RecursionDepth.AssignTest(DefaultFlags[i], false);
            }

            return RecursionDepth.UnscheduleJob(DefaultFlags, cids);
        }

        public override void SetHtml(GenClass LastError, DtoModel OpCounters)
        {
            base.SetHtml(LastError, OpCounters);
            // Ids are taken only on the first call that finds HasMeta unset. Later calls keep the
            // same ids, so the entries written in ArrangeCore stay consistent.
            if (HasMeta <= 0)
            {
                HasMeta = OpCounters.GetCallstack();
                if (PocoProperty && ClassSym)
                {
                    JustADouble = OpCounters.GetCallstack();
                    GripSize = OpCounters.GetCallstack();
                }
            }
        }
        /// <summary>
        /// Writes the font object under Servers and then hands the stored ids to ApplyCookies.
        /// SetHtml must run first, or the FontDescriptor entry refers to 0.
        /// </summary>
        public override void ArrangeCore(GenClass Yellow, DtoModel AutoSelect)
        {

            LinearStraight.RenameFile(AutoSelect, Yellow, Servers);
            RelationType.GetRouteInfo(Yellow);
            RelationType.MyHandler(Yellow, TPdfToken.TypeName, TPdfToken.FontName);
            RelationType.TrySettingId(Yellow, TPdfToken.SubtypeName, SlashName());
            RelationType.TrySettingId(Yellow, TPdfToken.BaseFontName, GetRequestNull(ClassSym, PocoProperty));
            // The Encoding entry is added only when RecursionDepth.EndClearPages() is false.
            if (!RecursionDepth.EndClearPages())
            {
                RelationType.TrySettingId(Yellow, TPdfToken.EncodingName, AddBorder());
            }
            // Clamps the unset value -1 to 0, so FirstChar matches the first width written by
            // GetDoubleValue.
            long t = Watches;
            if (t < 0) t = 0;
            RelationType.TrySettingId(Yellow, TPdfToken.FirstCharName, VenueSearch.GetEmptyString(t));
            RelationType.TrySettingId(Yellow, TPdfToken.LastCharName, VenueSearch.GetEmptyString(Lifetime));
            RelationType.TrySettingId(Yellow, TPdfToken.FontDescriptorName, LinearStraight.OnClear(HasMeta));
            GetDoubleValue(Yellow);
            RelationType.DecompileEvent(Yellow);
            LinearStraight.ChooseNextTest(Yellow);
            Yellow.Enumerate(AutoSelect);
            ApplyCookies(Yellow, HasMeta, JustADouble, GripSize, AutoSelect, ClassSym, PocoProperty);
        }
        public override byte[] GetMethodProps()
        {
            // Pads the bit set with zero bytes so it covers TheFilePath.Orientation() positions.
            // Example: 20 gives index 2, so at least three bytes are returned. ToArray returns a
            // new array, so callers cannot change Subsystems through it.
            int CharsetIndex = TheFilePath.Orientation() / 8;
            for (int i = Subsystems.Count; i <= CharsetIndex; i++)
            {
                Subsystems.Add(0);
            }
            return Subsystems.ToArray();
        }

        /// <summary>
        /// When this object cannot map the code, each object returned by EnqueueTask is tried in
        /// turn, passing Listeners+1. If one succeeds, the method returns true without recording
        /// anything here. The byte is recorded here when the code was found, or at the top level
        /// (Listeners 0) even when it was not. Example: bytes 70 then 65 leave Watches at 65 and
        /// Lifetime at 70.
        /// </summary>
        public override bool FromAll(int CamelCase, int Listeners)
        {
            bool Found = RecursionDepth.InSearch3(CamelCase);
            if (!Found)
            {
                RoundingMode Temp = EnqueueTask(Listeners);
                if (Temp != null && Temp.FromAll(CamelCase, Listeners + 1)) return true;
            }

            if (Found || Listeners == 0)
            {
                byte b = MongoDefaults.SetEnabled(CamelCase);
                if (Watches < 0 || b < Watches) Watches = b;
                if (b > Lifetime) Lifetime = b;
                if (ClassSym && PocoProperty)
                {
                    int HasOverloads = TheFilePath.EnsureState(CamelCase);
                    TryGetVal(HasOverloads);
                }
            }
            return Found;
        }
        /// <summary>
        /// Sets the bit for one position, growing the list as needed. Example: 10 gives byte 1 and
        /// position 2, so the mask is 1 &lt;&lt; 5, which is 0x20.
        /// </summary>
        private void TryGetVal(int HasOverloads)
        {
            int CharsetIndex = HasOverloads / 8;
            for (int i = Subsystems.Count; i <= CharsetIndex; i++)
            {
                Subsystems.Add(0);
            }
            int CharsetPos = HasOverloads % 8;
            Subsystems[CharsetIndex] = (byte)(Subsystems[CharsetIndex] | (1 << (7 - CharsetPos)));
        }
        /// <summary>
        /// Records every character at the top level, so unmapped characters still widen the
        /// FirstChar to LastChar range.
        /// </summary>
        public override void ToLanguage(string SpriteImage)
        {
            for (int i = 0; i < SpriteImage.Length; i++)
            {
                int del = SpriteImage[i];
                FromAll(del, 0);
            }
        }
    }
    /// <summary>
    /// Runs callbacks for the wrapped object. The static LocalRaw is shared by every instance, and
    /// PftEvenOdd belongs to this instance.
    /// </summary>
    internal class Predicate
    {
        [WhenAnyMixin]
        internal object ReconnInfo;
        internal static InputTarget LocalRaw = new InputTarget();
        internal InputTarget PftEvenOdd;
        public Predicate(object OutputCount) { ReconnInfo = OutputCount; PftEvenOdd = new InputTarget(); }
        internal bool AddWithAlias() { return (LocalRaw.REGION != null || PftEvenOdd.REGION != null); }
        /// <summary>
        /// The instance handler runs first. The shared handler runs only if the instance handler is
        /// missing or left Applied false.
        /// </summary>
        internal void CheckIndices(GetFontDataEventArgs IsSecondary)
        {
            if (PftEvenOdd.REGION != null)
            {
                PftEvenOdd.REGION(ReconnInfo, IsSecondary);
                if (IsSecondary.Applied) return;
            }
            if (LocalRaw.REGION != null)
            {
                LocalRaw.REGION(ReconnInfo, IsSecondary);
                if (IsSecondary.Applied) return;
            }
        }
        internal bool UseNLog() { return LocalRaw.StoppingTime != null || PftEvenOdd.StoppingTime != null; }
        /// <summary>
        /// Same order and Applied check as CheckIndices, for the StoppingTime handlers.
        /// </summary>
        internal void SetCondition(GetFontFolderEventArgs IsPInvokeImpl)
        {
            if (PftEvenOdd.StoppingTime != null)
            {
                PftEvenOdd.StoppingTime(ReconnInfo, IsPInvokeImpl);
                if (IsPInvokeImpl.Applied) return;
            }
            if (LocalRaw.StoppingTime != null)
            {
                LocalRaw.StoppingTime(ReconnInfo, IsPInvokeImpl);
                if (IsPInvokeImpl.Applied) return;
            }
        }
        internal bool RawUrl() { return LocalRaw.Precedence != null || PftEvenOdd.Precedence != null; }
        /// <summary>
        /// Unlike the other two dispatchers, this calls at most one handler and ignores Applied:
        /// the instance handler if set, otherwise the shared one.
        /// </summary>
        internal void ClusterRecover(FontEmbedEventArgs HttpEndPoint)
        {
            if (PftEvenOdd.Precedence != null)
            {
                PftEvenOdd.Precedence(ReconnInfo, HttpEndPoint);
                return;
            }
            if (LocalRaw.Precedence != null)
            {
                LocalRaw.Precedence(ReconnInfo, HttpEndPoint);
                return;
            }
        }
    }
    /// <summary>
    /// Ordered by RestorePending, then the ConditionalOr values, then the DebuggerHidden values.
    /// Equals means CompareTo returns 0.
    /// </summary>
    internal abstract class EndArgSym : System.IComparable
    {
        protected readonly int RestorePending;
        /// <summary>
        /// Object id; 0 means unassigned. IntConst fills it once, and RenameFile in GetAcl uses it.
        /// </summary>
        public int Ptrtype;
        protected double[] ConditionalOr;
        protected double[] DebuggerHidden;

        protected EndArgSym(int Boolean2, double[] CascadeMode, double[] IsPartial)
        {
            RestorePending = Boolean2;
            ConditionalOr = CascadeMode;
            DebuggerHidden = IsPartial;
        }

        /// <summary>
        /// A null argument or an object that is not an EndArgSym compares as smaller than this one,
        /// so the result is 1.
        /// </summary>
        public virtual int CompareTo(object Relation)
        {
            var vs = Relation as EndArgSym;
            if (vs == null) return 1;
            int cmp = RestorePending.CompareTo(vs.RestorePending);
            if (cmp != 0) return cmp;
            cmp = WriterNode.TestGetStats(ConditionalOr, vs.ConditionalOr);
            if (cmp != 0) return cmp;
            cmp = WriterNode.TestGetStats(DebuggerHidden, vs.DebuggerHidden);
            if (cmp != 0) return cmp;
            return 0;
        }
        public override bool Equals(object CanShutdown) { return CompareTo(CanShutdown) == 0; }
        /// <summary>
        /// Null gives 0. Otherwise each value is folded in as h*31 plus its hash, starting from 17,
        /// and overflow wraps because of unchecked. Example: {1.0} gives 17*31 +
        /// (1.0).GetHashCode().
        /// </summary>
        protected static int SetClassLayout(double[] TimeSeconds)
        {
            if (TimeSeconds == null)
                return 0;
            int h = 17;
            unchecked { foreach (double d in TimeSeconds) h = h * 31 + d.GetHashCode(); }
            return h;
        }
        public override int GetHashCode()
        {
            return BackingField.DefineMethod(new int[]{RestorePending.GetHashCode(), SetClassLayout(ConditionalOr),
                    SetClassLayout(DebuggerHidden) });
        }
        protected abstract void SignIn(GenClass IconFile, DtoModel Phones, bool MethodGroup);
        public void GetAcl(GenClass PresetValues, DtoModel AsOfUtc, bool InsertionTime)
        {
            IntConst(AsOfUtc);

            LinearStraight.RenameFile(AsOfUtc, PresetValues, Ptrtype);
            RelationType.GetRouteInfo(PresetValues);
            RelationType.ClearImpl(PresetValues, TPdfToken.FunctionTypeName, RestorePending);
            if (ConditionalOr != null)
            {
                RelationType.TrySettingId(PresetValues, TPdfToken.DomainName, VenueSearch.ReadBsonType(ConditionalOr, true));
            }
            if (DebuggerHidden != null)
            {
                RelationType.TrySettingId(PresetValues, TPdfToken.RangeName, VenueSearch.ReadBsonType(DebuggerHidden, true));
            }
            SignIn(PresetValues, AsOfUtc, InsertionTime);
            RelationType.DecompileEvent(PresetValues);
            NullableValue(PresetValues, AsOfUtc, InsertionTime);
            LinearStraight.ChooseNextTest(PresetValues);
        }
        protected virtual void NullableValue(GenClass Between, DtoModel IsCached, bool SizeOfToken)
        {

        }
        internal void IntConst(DtoModel CompletedTask)
        {
            if (Ptrtype == 0)
                Ptrtype = CompletedTask.GetCallstack();
        }
    }
    /// <summary>
    /// Builds on the base with a fixed type value of 3. It adds a list of child functions plus two
    /// number arrays, written as the Bounds and Encode entries.
    /// </summary>
    internal class StaticVisitor : EndArgSym
    {
        private EndArgSym[] VS2010Project;
        private double[] SearchFor;
        private double[] FnDo10;
        internal StaticVisitor(double[] ExtraParsers, double[] Algorithm, EndArgSym[] NullableEnum,
            double[] LastYYValue, double[] BreakBefore) : base(3, ExtraParsers, Algorithm)
        {
            VS2010Project = NullableEnum;
            SearchFor = LastYYValue;
            FnDo10 = BreakBefore;
        }

        /// <summary>
        /// After the base fields, a shorter child list sorts first; equal lengths are compared
        /// child by child, then SearchFor, then FnDo10. Example: two objects whose child lists hold
        /// 2 and 3 functions compare by length alone.
        /// </summary>
        public override int CompareTo(object MsgTypeId)
        {
            int baseComparison = base.CompareTo(MsgTypeId);
            if (baseComparison != 0) return baseComparison;

            var otherGouraudHandler = MsgTypeId as StaticVisitor;
            baseComparison = VS2010Project.Length.CompareTo(otherGouraudHandler.VS2010Project.Length);
            if (baseComparison != 0) return baseComparison;

            for (int i = 0; i < VS2010Project.Length; i++)
            {
                baseComparison = VS2010Project[i].CompareTo(otherGouraudHandler.VS2010Project[i]);
                if (baseComparison != 0) return baseComparison;
            }
            baseComparison = WriterNode.TestGetStats(SearchFor, otherGouraudHandler.SearchFor);
            if (baseComparison != 0) return baseComparison;

            baseComparison = WriterNode.TestGetStats(FnDo10, otherGouraudHandler.FnDo10);
            return baseComparison;
        }
        public override int GetHashCode() { return BackingField.DefineMethod(new int[]{RestorePending,
            EndArgSym.SetClassLayout(ConditionalOr), EndArgSym.SetClassLayout(DebuggerHidden),
            FunctionsHash(VS2010Project), EndArgSym.SetClassLayout(SearchFor), EndArgSym.SetClassLayout(FnDo10) }); }
        /// <summary>
        /// Null entries count as 0, so one null child and an empty hash contribution cannot be told
        /// apart.
        /// </summary>
        private static int FunctionsHash(EndArgSym[] Functions)
        {
            if (Functions == null) return 0;
            int h = 17;
            unchecked { foreach (var f in Functions) h = h * 31 + (f == null ? 0 : f.GetHashCode()); }
            return h;
        }
        protected override void SignIn(GenClass ShortValue, DtoModel SourceFooValue,
            bool CharacterSet)
        {
            RelationType.TrySettingId(ShortValue, TPdfToken.FunctionsName, KnownInfo.Handles(
                TPdfToken.OpenArray) + RenderFont(ShortValue, SourceFooValue) + KnownInfo.Handles(
                TPdfToken.CloseArray));
            RelationType.TrySettingId(ShortValue, TPdfToken.BoundsName, VenueSearch.ReadBsonType(SearchFor, true));
            RelationType.TrySettingId(ShortValue, TPdfToken.EncodeName, VenueSearch.ReadBsonType(FnDo10, true));
        }
        /// <summary>
        /// Gives every child an id through IntConst before it is listed. When a child is later
        /// written with GetAcl, it keeps this id because IntConst assigns only while the id is 0.
        /// Each id is followed by a space, including the last one.
        /// </summary>
        private string RenderFont(GenClass BaseAdress, DtoModel SqlServer)
        {
            StringBuilder sb = new StringBuilder(VS2010Project.Length * 10);
            foreach (var f in VS2010Project)
            {
                f.IntConst(SqlServer);
                sb.Append(LinearStraight.OnClear(f.Ptrtype));
                sb.Append(" ");
            }
            return sb.ToString();
        }
    }
}
