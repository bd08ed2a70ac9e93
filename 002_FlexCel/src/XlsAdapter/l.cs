/*
 * Reads and writes binary records for header and footer settings, and holds several small record
 * and token classes built on shared base types. NormalBlendOp parses a record into a
 * THeaderAndFooter and a target looked up by id. It also computes the size those settings need and
 * writes them back as fixed fields followed by up to four strings, in the same order the reader
 * expects. Other classes write fixed-size records (a clamped double, a 2-byte flag), split a byte
 * array into a chain of records of at most 0x2020 bytes, merge list entries into the entries they
 * point to, and expose fields at fixed offsets of a record's data. NancyHost stores a boolean or
 * an error constant as two bytes and serializes, clones and documents it.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.IO;
using System.Text;
using System;

namespace FlexCel.XlsAdapter
{
internal class NormalBlendOp : CsvQuotingMode
{
    #region Helper Methods
    /// <summary>
    /// Fills Values5 and ParsedName from a raw record. When ExecutingQuery.GetPrecision finds no
    /// target for the id, ParsedName is null and Values5 keeps its defaults.
    /// </summary>
    internal static void GetLockObject(byte[] Supported, PlainBrush ExecutingQuery, out THeaderAndFooter Values5, out DissocFn ParsedName)
    {
        Values5 = new THeaderAndFooter();
        ParsedName = null;
        byte[] TypePath = new byte[16];
        if (Supported.Length < 29) return;
        // The 16 bytes at offset 12 form the id used to look up the target and byte 28 holds the
        // flags; a record shorter than 29 bytes yields default settings and a null target.
        Array.Copy(Supported, 12, TypePath, 0, 16);

        Guid HeaderID = new Guid(TypePath);
        ParsedName = ExecutingQuery.GetPrecision(HeaderID);
        // An unknown id stops here, so the flags and strings keep the values of a new
        // THeaderAndFooter.
        if (ParsedName == null) return;
        byte flags = Supported[28];
        // Bit 1 marks different even pages, 2 a different first page, 4 scaling with the document
        // and 8 aligning with margins. EmitWriteField packs the same four booleans in this order
        // through QueryBinder.GetLCID.
        Values5.DiffEvenPages = (flags & 1) != 0;
        Values5.DiffFirstPage = (flags & 2) != 0;
        Values5.ScaleWithDoc = (flags & 4) != 0;
        Values5.AlignMargins = (flags & 8) != 0;

        long EvenHeaderL = 0;
        long EvenFooterL = 0;
        string S = null;
        // The four character counts sit at offsets 30, 32, 34 and 36 and the string data begins at
        // 38, so strings are read only when the data goes past that point.
        if (Supported.Length > 38)
        {
            if (Values5.DiffEvenPages)
            {
                int cch = QueryBinder.ChainMatches(Supported, 30);
                if (cch > 0)
                {
                    // Strings are stored back to back from offset 38. Each call reports the bytes
                    // it consumed through its last out value, which shifts where the next string
                    // starts. For example, an even header taking 10 bytes puts the even footer at
                    // 48.
                    ColorFixture.TestListOfT(true, Supported, 38, false, cch, out S, out EvenHeaderL);
                    Values5.EvenHeader = S;
                }
                cch = QueryBinder.ChainMatches(Supported, 32);
                if (cch > 0)
                {
                    ColorFixture.TestListOfT(true, Supported, 38 + (int)EvenHeaderL, false, cch, out S, out EvenFooterL);
                    Values5.EvenFooter = S;
                }
            }

            // When even pages are not flagged, EvenHeaderL and EvenFooterL stay 0, so the
            // first-page strings are read from offset 38 onward.
            if (Values5.DiffFirstPage)
            {
                long FirstHeaderL = 0;
                int cch = QueryBinder.ChainMatches(Supported, 34);
                if (cch > 0)
                {
                    ColorFixture.TestListOfT(true, Supported, 38 + (int)(EvenHeaderL + EvenFooterL), false, cch, out S, out FirstHeaderL);
                    Values5.FirstHeader = S;
                }

                long FirstFooterL = 0;
                cch = QueryBinder.ChainMatches(Supported, 36);
                if (cch > 0)
                {
                    ColorFixture.TestListOfT(true, Supported, 38 + (int)(EvenHeaderL + EvenFooterL + FirstHeaderL), false, cch, out S, out FirstFooterL);
                    Values5.FirstFooter = S;
                }
            }
        }
    }
    #endregion Helper Methods

    public NormalBlendOp()
    {
    }

    #region Operator composition

    /// <summary>
    /// Returns the byte size MutexProtector reports for s, or 0 for null or empty. Strings over 255
    /// characters are first passed to MonoSymbolFile.TryDequeue with ErrHeaderFooterStringTooLong.
    /// </summary>
    private static int IsApplicable(string s)
    {

        if (s == null || s.Length == 0) return 0;
        if (s.Length > 255) MonoSymbolFile.TryDequeue(XlsErr.ErrHeaderFooterStringTooLong, s, 255);

        MutexProtector w = new MutexProtector(ToolBarItem.StateReadOnly, s, null, false);
        return w.GenAccess();
    }

    /// <summary>
    /// ScaleWithDoc counts as the default when true, so a record is needed only when some flag
    /// differs from false, false, true, false.
    /// </summary>
    internal static bool GetStartOffset(THeaderAndFooter Values)
    {
        return (Values.DiffEvenPages || Values.DiffFirstPage || Values.AlignMargins || !Values.ScaleWithDoc);
    }

    /// <summary>
    /// 42 is the 38 fixed bytes EmitWriteField writes plus 4 more, which EmitWriteField subtracts
    /// before passing the length to CreateBrowser. Example: DiffFirstPage set and no strings gives
    /// 42 here and 38 as the data length.
    /// </summary>
    internal static int AddUndefine(THeaderAndFooter Values)
    {

        if (!GetStartOffset(Values)) return 0;

        int ret = 42 + IsApplicable(Values.EvenHeader) + IsApplicable(Values.EvenFooter) +
            IsApplicable(Values.FirstHeader) + IsApplicable(Values.FirstFooter);

        return ret;
    }

    /// <summary>
    /// Returns the encoded bytes of s and its character count in cch; null or empty gives an empty
    /// array and 0. The character count, not the byte length, is what goes into the counts the
    /// reader takes from offsets 30 to 36.
    /// </summary>
    private static byte[] AddFieldRVA(string s, out int cch)
    {
        cch = 0;
        if (s == null || s.Length == 0) return new byte[0];
        if (s.Length > 255) MonoSymbolFile.TryDequeue(XlsErr.ErrHeaderFooterStringTooLong, s, 255);

        MutexProtector w = new MutexProtector(ToolBarItem.StateReadOnly, s, null, false);

        cch = w.TrackingList.Length;

        byte[] Ret = new byte[w.GenAccess()];
        w.TestLightness(Ret, 0);
        return Ret;
    }

    /// <summary>
    /// Writes nothing when GetStartOffset reports default settings. The field order fixes the
    /// offsets GetLockObject reads: 2 bytes of 0x089C and 10 zero bytes put the 16-byte id at 12,
    /// the flags at 28, the four counts at 30 to 36 and the strings from 38.
    /// </summary>
    internal static void EmitWriteField(XrdElement stream, Guid id, THeaderAndFooter Values)
    {
        if (!GetStartOffset(Values)) return;

        int dataLen = AddUndefine(Values);
        if (dataLen > 0) dataLen -= 4;

        stream.CreateBrowser(0x089C, (ushort)dataLen);

        stream.WriteSByte(0x089C);
        stream.FromHex(new byte[10], 10);
        stream.FromHex(id.ToByteArray(), 16);

        int Flags = QueryBinder.GetLCID(new bool[] { Values.DiffEvenPages, Values.DiffFirstPage, Values.ScaleWithDoc, Values.AlignMargins });
        stream.WriteSByte((ushort)Flags);

        int cchEvenHeader;
        int cchEvenFooter;
        int cchFirstHeader;
        int cchFirstFooter;

        // All four strings are encoded before any is written because their counts must be written
        // first.
        var HeaderEven = AddFieldRVA(Values.EvenHeader, out cchEvenHeader);
        var FooterEven = AddFieldRVA(Values.EvenFooter, out cchEvenFooter);
        var HeaderFirst = AddFieldRVA(Values.FirstHeader, out cchFirstHeader);
        var FooterFirst = AddFieldRVA(Values.FirstFooter, out cchFirstFooter);

        stream.WriteSByte((ushort)cchEvenHeader);
        stream.WriteSByte((ushort)cchEvenFooter);
        stream.WriteSByte((ushort)cchFirstHeader);
        stream.WriteSByte((ushort)cchFirstFooter);

        // Strings follow in the same order as their counts, matching the offsets GetLockObject
        // adds up while reading.
        stream.FromHex(HeaderEven, HeaderEven.Length);
        stream.FromHex(FooterEven, FooterEven.Length);
        stream.FromHex(HeaderFirst, HeaderFirst.Length);
        stream.FromHex(FooterFirst, FooterFirst.Length);

    }
    #endregion
}

internal abstract class Lifted : FakeViewModel
{
    protected Lifted()
    {
        //Static only
    }

    /// <summary>
    /// Writes an 8-byte double record under Code. Negative values write nothing, and values above
    /// 49 are stored as 49.
    /// </summary>
    protected static void FloatToInteger(OwinHttpWriter Code, XrdElement XLS, double Bold)
    {
        if (Bold < 0) return;
        if (Bold > 49) Bold = 49;

        XLS.CreateBrowser((ushort)Code, 8);
        XLS.FromHex(BitConverter.GetBytes(Bold), 8);
    }

    /// <summary>
    /// Matches FloatToInteger: 0 bytes for a negative size, otherwise 12, which is the 8-byte
    /// double plus 4.
    /// </summary>
    internal static int OpenScope(double Size)
    {
        if (Size < 0) return 0;
        return 4 + 2 + 2 + 4;
    }
}


internal class DbUtil : Lifted
{
    internal static void BasicDefault(XrdElement XLS, double Size)
    {
        // Writes Size as a double record under code DecimalCtorInt, within the limits applied by
        // FloatToInteger.
        FloatToInteger(OwinHttpWriter.DecimalCtorInt, XLS, Size);
    }
}

internal class PropertyHelper : CleanupExpired
{
    internal PropertyHelper(int EffectType, byte[] Attributes, EmbedLevel LinkType)
        : base(EffectType, Attributes, LinkType)
    {
    }

    /// <summary>
    /// Splits PCLPath into pieces of at most 0x2020 bytes: the first becomes a record of type 77
    /// and each later piece a type 60 record chained after it. Example: 0x5000 bytes give 0x2020 in
    /// the type 77 record, then 0x2020 and 0x0FC0 in two type 60 records. An empty array gives one
    /// type 77 record with empty data.
    /// </summary>
    internal static PropertyHelper SafeCombine(byte[] PCLPath)
    {
        PropertyHelper Brush = null;
        using (MemoryStream TreeviewItems = new MemoryStream(PCLPath))
        {
            byte[] Chunk = GetAliasOrName(TreeviewItems);

            Brush = new PropertyHelper(77, Chunk, null);
            EmbedLevel LastPixel = null;

            while (TreeviewItems.Position < TreeviewItems.Length)
            {
                Chunk = GetAliasOrName(TreeviewItems);

                // The first continuation hangs directly off Brush through YouTube. Each later one
                // is passed to GetPosition on LastPixel, and LastPixel then moves to its YouTube.
                if (LastPixel == null)
                {
                    LastPixel = new EmbedLevel(60, Chunk, null);
                    Brush.YouTube = LastPixel;
                }
                else
                {
                    LastPixel.GetPosition(new EmbedLevel(60, Chunk, null));
                    LastPixel = LastPixel.YouTube;
                }
            }
        }
        return Brush;
    }

    private static byte[] GetAliasOrName(MemoryStream Items)
    {
        // Takes whatever is left in the stream when that is under 0x2020 bytes, so the last piece
        // can be shorter than the others.
        byte[] Chunk = new byte[Math.Min(0x2020, Items.Length - Items.Position)];
        Items.Read(Chunk, 0, Chunk.Length);
        return Chunk;
    }
}



internal abstract class TypeOf : CsvQuotingMode
{
    /// <summary>
    /// True only when the buffer holds at least 2 bytes and QueryBinder.ChainMatches reads 1 at
    /// offset 0. Null or shorter buffers give false.
    /// </summary>
    internal static bool VerifyISeqCons(byte[] Buffer)
    {
        if (Buffer == null || Buffer.Length < 2) return false;

        return QueryBinder.ChainMatches(Buffer, 0) == 1;
    }

    /// <summary>
    /// 6 bytes: the 2-byte value that NoBaseMembers and RequestType write, plus 4.
    /// </summary>
    internal static int InEqualityTest()
    {
        return 2 + 4;
    }

    protected TypeOf()
    {
        //Static Only
    }

}

internal class NoBaseMembers : TypeOf
{
    /// <summary>
    /// Writes record 0x5F with a 2-byte value of 1 when FromObject is set and 0 otherwise.
    /// </summary>
    internal static void ReadMethod(XrdElement data, bool FromObject)
    {
        data.CreateBrowser(0x5F, 2);
        if (FromObject) data.WriteSByte(1);
        else data.WriteSByte(0);
    }

}

internal class RequestType : TypeOf
{
    /// <summary>
    /// Same layout as NoBaseMembers.ReadMethod but under record code 0x82.
    /// </summary>
    internal static void RunInThread(XrdElement data, bool Control)
    {
        data.CreateBrowser((int)0x82, 2);
        if (Control) data.WriteSByte(1);
        else data.WriteSByte(0);
    }
}

internal class BsonDefaults : CleanupExpired
{
    internal BsonDefaults(int WorkbookType, byte[] Section, EmbedLevel DownValue)
        : base(WorkbookType, Section, DownValue)
    {
    }
}


    internal class CommandMargin : CleanupExpired
    {
        internal CommandMargin(int CellFormatIndex, byte[] S, EmbedLevel CellRange)
            : base(CellFormatIndex, S, CellRange)
        {
        }

        /// <summary>
        /// Returns true only for the twelve OwinHttpWriter codes listed. Any other value, including
        /// one with no enum member, gives false.
        /// </summary>
        internal static bool Polygon(int OptBits)
        {
            switch ((OwinHttpWriter)OptBits)
            {

                case OwinHttpWriter.Expander:
                case OwinHttpWriter.UNQUOTE:
                case OwinHttpWriter.UnknownError:
                case OwinHttpWriter.GenericsOnly:
                case OwinHttpWriter.TimerPeriod:
                case OwinHttpWriter.LoopEntryPoint:
                case OwinHttpWriter.PoolDisposed:
                case OwinHttpWriter.CmapType:
                case OwinHttpWriter.GroupCommon:
                case OwinHttpWriter.WordStart:
                case OwinHttpWriter.OnSave:
                case OwinHttpWriter.OrderHelper:
                    return true;
                default: return false;
            }
        }
    }

    /// <summary>
    /// Holds a boolean or an error constant in two bytes. When UriNoScheme is 0, LastWriteDate is a
    /// boolean (nonzero is true); any other UriNoScheme means LastWriteDate holds a
    /// TFlxFormulaErrorValue.
    /// </summary>
    internal class NancyHost : CapturedKind
    {
        #region Private Members

        internal byte LastWriteDate;
        internal byte UriNoScheme;

        /// <summary>
        /// Reads the value from byte 6 and the kind from byte 7, so b must hold at least 8 bytes.
        /// </summary>
        internal NancyHost(byte[] b)
        {
            LastWriteDate = b[6];
            UriNoScheme = b[7];
        }

        internal NancyHost(bool rawNumber)
        {
            UriNoScheme = 0;
            if (rawNumber) LastWriteDate = 1;
            else LastWriteDate = 0;
        }

        internal NancyHost(TFlxFormulaErrorValue e)
        {
            UriNoScheme = 1;
            LastWriteDate = (byte)e;
        }

        internal NancyHost(byte TotalTime, byte Caption)
        {
            LastWriteDate = TotalTime;
            UriNoScheme = Caption;
        }

        #endregion


        #region Miscellaneous
        internal override int DbConnection
        {
            get
            {
                return 517;
            }
        }

        internal override byte TestReIndex()
        {
            return 5;
        }

        #endregion

        #region Token


        /// <summary>
        /// Values that are not members of TFlxFormulaErrorValue fall back to ErrNA, so any stored
        /// byte still maps to an error value.
        /// </summary>
        private static TFlxFormulaErrorValue NonJsonPartial(int Period)
        {
            if (!Enum.IsDefined(typeof(TFlxFormulaErrorValue), Period)) return TFlxFormulaErrorValue.ErrNA;
            return (TFlxFormulaErrorValue)Period;
        }
        /// <summary>
        /// Returns a boxed bool for boolean tokens and a TFlxFormulaErrorValue otherwise.
        /// FormulaParser and AssignedCtor are not used.
        /// </summary>
        internal override object GetHttpVerb(FancyWriter FormulaParser, ref Accessibility AssignedCtor)
        {
            if (UriNoScheme == 0)
            {
                if (LastWriteDate == 0) return false;
                return true;
            }
            return NonJsonPartial(LastWriteDate);
        }

        /// <summary>
        /// Error tokens return 0 with Name set to Error. Boolean tokens return 1 or 0 with Name set
        /// to Bool and TimeKeeper set to 255.
        /// </summary>
        internal override double VolatileRead(out TCellType Name, out TFlxFormulaErrorValue TimeKeeper)
        {
            if (UriNoScheme != 0)
            {
                TimeKeeper = NonJsonPartial(LastWriteDate);
                Name = TCellType.Error;
                return 0;
            }

            TimeKeeper = (TFlxFormulaErrorValue)255;
            Name = TCellType.Bool;
            if (LastWriteDate == 0) return 0;
            return 1;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Copies both bytes onto the clone made by the base class, so the clone keeps the same
        /// kind and value.
        /// </summary>
        protected override ThreadIDHelper FinilizeStatus(TwoSettings PreviousItem)
        {
            NancyHost Ret = (NancyHost)base.FinilizeStatus(PreviousItem);
            Ret.UriNoScheme = UriNoScheme;
            Ret.LastWriteDate = LastWriteDate;
            return Ret;
        }
        #endregion ICloneable Members

        #region ISerializable Members

        /// <summary>
        /// Writes the value byte and then the kind byte, the same 2 bytes TestSelectMany writes and
        /// VisitTypeIs adds to the base size.
        /// </summary>
        internal override void TestMinKey(XrdElement Stream, UnCheckedExpr Control, int SerializeOnImport)
        {
            byte[] b = new byte[2];
            b[0] = LastWriteDate;
            b[1] = UriNoScheme;
            Stream.FromHex(b, 2);
        }

        internal override void TestSelectMany(StreamAccess Stream, int TargetPath, ResponseTypes ISubstitutionExps)
        {
            byte[] b = new byte[2];
            b[0] = LastWriteDate;
            b[1] = UriNoScheme;
            Stream.UpdateValue(b, 0, 2);
        }

        #endregion

        #region IRpnCheckType Members
        /// <summary>
        /// The 2 extra bytes are the value and kind written by TestMinKey.
        /// </summary>
        internal override int VisitTypeIs()
        {
            return base.VisitTypeIs() + 2;
        }
        #endregion

        #region IDocumentation Members

        /// <summary>
        /// Writes the type under key "t" ("b" or "e") and the value under "v". A boolean writes the
        /// test LastWriteDate == 1; an error writes its text from TFormulaMessages.ErrString.
        /// </summary>
        internal override void GetMotion(LazyInit Documenter, int Option, Generics InvokeTargetName, SendOverHttp Overlay)
        {
            if (UriNoScheme == 0)
            {
                Documenter.VariadicArgs2("t", "b");
                Documenter.BeforeTest("v", LastWriteDate == 1);
            }
            else
            {
                Documenter.VariadicArgs2("t", "e");
                Documenter.FormCulture("v", TFormulaMessages.ErrString(NonJsonPartial(LastWriteDate)));
            }
        }

        #endregion

    }

    internal class AlphaFunction : TableRequest
    {
        internal AlphaFunction(int Reserved, byte[] Part, EmbedLevel SurveyID)
            : base(Reserved, Part, SurveyID)
        {
        }

        /// <summary>
        /// Reads the element at offset 4 of the record data.
        /// </summary>
        internal int SmtpPort
        {
            get
            {
                return VisitElement(4);
            }
        }
    }



    /// <summary>
    /// Keeps an ordered list of CorMethodAttr items with add, remove, indexed access and a count.
    /// </summary>
    internal class Emitter
    {
        #region Private Members

        protected System.Collections.Generic.List<CorMethodAttr> Transformer;

        #endregion

        #region Constructors

        internal Emitter()
        {
            Transformer = new System.Collections.Generic.List<CorMethodAttr>();
        }

        #endregion

        #region Public Properties

        internal void IsBetween(CorMethodAttr O)
        {
            Transformer.Add(O);
        }

        internal void Quoted2(CorMethodAttr O)
        {
            Transformer.Remove(O);
        }

        protected void AfterStart(CorMethodAttr O, int i)
        {
            Transformer[i] = O;
        }

        internal CorMethodAttr this[int i]
        {
            set { AfterStart(value, i); }
            get { return Transformer[i]; }
        }

        internal int RouteLength
        { get { return Transformer.Count; } }
        #endregion

        #region Methods
        /// <summary>
        /// Walks a snapshot from the last item down. An item whose AddMenuItem gives another valid
        /// index j is passed to all[j].UnlockUser and removed from the list. Going backwards leaves
        /// list positions below i unchanged, so RemoveAt(i) still removes all[i]. Example: with
        /// three items where item 2 reports 0, item 0 receives item 2 and the list shrinks to two.
        /// </summary>
        public void StopReaders()
        {
            CorMethodAttr[] all = Transformer.ToArray();
            for (int i = all.Length - 1; i >= 0; i--)
            {
                int j = all[i].AddMenuItem();
                if (j >= 0 && j < all.Length && j != i)
                {
                    all[j].UnlockUser(all[i]);
                    Transformer.RemoveAt(i);
                }
            }
        }
        #endregion
    }



    internal class FooScreenModel : CleanupExpired
    {
        #region Private Members
        /// <summary>
        /// Optional mapper used by JoinKeyword; when it is null, the raw value is returned.
        /// </summary>
        private InsertedNode GetterBuilder;
        #endregion Private Members

        #region Constructor
        internal FooScreenModel(int NameFlags, byte[] S, InsertedNode SchemeBuilder, EmbedLevel ChainBuilder)
            : base(NameFlags, S, ChainBuilder)
        {
            GetterBuilder = SchemeBuilder;
        }
        #endregion Constructor

        #region Public Members

        /// <summary>
        /// The six values are read at offsets 0, 2, 4, 6, 8 and 10, ending at the 12 bytes HasFiles
        /// reports.
        /// </summary>
        internal int NewPassword
        {
            get
            {
                return VisitElement(0);
            }
        }

        internal int GroupHeight
        {
            get
            {
                return VisitElement(4 - 2);
            }
        }

        internal int WriterList
        {
            get
            {
                return VisitElement(4);
            }
        }

        /// <summary>
        /// Passes the value at offset 6 through GetterBuilder.InitFromBundle when a mapper was
        /// given.
        /// </summary>
        internal int JoinKeyword
        {
            get
            {
                if (GetterBuilder == null)
                {
                    return VisitElement(4 + 2);
                }
                return GetterBuilder.InitFromBundle(VisitElement(4 + 2));
            }
        }

        internal int HistorySize
        {
            get
            {
                return VisitElement(4 + 4);
            }
        }

        internal int IsBsonArray
        {
            get
            {
                return VisitElement(4 + 4 + 2);
            }
        }

        internal static int HasFiles
        {
            get
            {
                return 4 + 4 + 2 + 2;
            }
        }

        #endregion Public Members
    }

    /// <summary>
    /// Record 0x85 whose data holds a value from offset 0, a field at 4 whose bytes 4 and 5 are
    /// also exposed one by one, and a string from offset 6.
    /// </summary>
    internal class AddWriter : CleanupExpired
    {

        #region Private Members

        internal string TheCookieValue;
        #endregion


        internal AddWriter(int ThreadIndex, byte[] S, EmbedLevel Node)
            : base(ThreadIndex, S, Node)
        {
        }



        /// <summary>
        /// Builds the data as 6 fixed bytes plus the encoded Value: DataA at 0, Code at 4, then the
        /// string at 6.
        /// </summary>
        internal AddWriter(long DataA, int Code, string Value)
            : base(0x85, new byte[0], null)
        {
            MutexProtector w = new MutexProtector(ToolBarItem.Utf8NoPreamble, Value, null, false);
            BargeWaitTicks = new byte[6 + w.GenAccess()]; ;

            GetNextChunk(0, DataA);
            MapWithRemap4(4, Code);
            w.TestLightness(BargeWaitTicks, 6);
        }

        /// <summary>
        /// Uses 0 for the value at offset 0 and keeps pFieldType in TheCookieValue.
        /// </summary>
        internal AddWriter(int SendTimeout, string Value, string pFieldType)
            : this(0, SendTimeout, Value)
        {
            TheCookieValue = pFieldType;
        }

        /// <summary>
        /// Shares bytes 4 and 5 with TypeToValidate and PublishedDate, so writing through one view
        /// changes the others.
        /// </summary>
        internal int InStandbyMode
        {
            set
            {
                MapWithRemap4(4, value);
            }

            get
            {
                return VisitElement(4);
            }

        }

        internal byte TypeToValidate
        {
            get
            {
                return BargeWaitTicks[4];
            }
            set
            {
                BargeWaitTicks[4] = value;
            }
        }

        internal byte PublishedDate
        {
            get
            {
                return BargeWaitTicks[5];
            }
            set
            {
                BargeWaitTicks[5] = value;
            }
        }



        internal void AddFormField(long NumNums)
        {
            GetNextChunk(0, NumNums);
        }

        /// <summary>
        /// Setting replaces everything after the first 6 bytes with the new encoding and keeps the
        /// fixed fields. Getting decodes the string that starts at offset 6.
        /// </summary>
        internal string Product
        {
            set
            {

                MutexProtector w = new MutexProtector(ToolBarItem.Utf8NoPreamble, value, null, false);
                byte[] NewB = new byte[6 + w.GenAccess()];
                Array.Copy(BargeWaitTicks, 0, NewB, 0, 6);
                BargeWaitTicks = NewB;
                w.TestLightness(BargeWaitTicks, 6 + 0);
            }

            get
            {
                int i = 6;
                CleanupExpired x = this;
                MutexProtector w = new MutexProtector(ToolBarItem.Utf8NoPreamble, ref x, ref i);
                return w.TrackingList;
            }
        }

        /// <summary>
        /// Writes the header with the full data length, then writes the first 4 bytes through
        /// GetEndOffset and the rest, from offset 4, through MatchStloc.
        /// </summary>
        internal override void TestMinKey(XrdElement MatchToken, UnCheckedExpr Control, int IndexMonitor)
        {
            MatchToken.CreateBrowser((ushort)HttpEndpoint, (ushort)BargeWaitTicks.Length);

            byte[] b = new byte[4];
            Array.Copy(BargeWaitTicks, 0, b, 0, 4);
            MatchToken.GetEndOffset(b, b.Length);
            MatchToken.MatchStloc(BargeWaitTicks, 4, BargeWaitTicks.Length - 4);
        }

        /// <summary>
        /// After the base output, a record whose byte 5 is 0 also writes 133, 0 and the Product
        /// string. 133 equals 0x85, the code set by the constructor.
        /// </summary>
        internal override void TestSelectMany(StreamAccess EventKey, int TargetPath, ResponseTypes ISubstitutionExps)
        {
            base.TestSelectMany(EventKey, TargetPath, ISubstitutionExps);
            if (PublishedDate != 0) return;

            EventKey.AddTypeMember(133);
            EventKey.AddTypeMember(0);
            EventKey.WriteComment(Product);
        }

        /// <summary>
        /// Reads back the value stored at offset 0 by the constructor or by AddFormField.
        /// </summary>
        internal long GetILLabel()
        {
            return AfterUninstall(0);
        }

    }


}
