/*
 * Maps 16-bit codes to table positions and builds the text of a PDF array from one number per
 * code. AfterPipeline is the lookup contract. SingletonCache answers it with a binary search over
 * a sorted array of codes. ActionCallBase answers it with a binary search over sorted code ranges,
 * where each range carries the result for its first code. TimeSpanUnits gathers the numbers, and
 * StubFile groups runs of equal values into array syntax. QuitValue keeps a key-to-position
 * dictionary that can be inverted into an array, reduced to its largest key, or copied into an
 * Artist.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class AfterPipeline
    {
        /// <summary>
        /// Returns a non-negative position for a code that is found; the subclasses return a
        /// negative number when it is not.
        /// </summary>
        public abstract int SetReadRole(ushort ForToken);
    }

    #region Sorted lists
    /// <summary>
    /// Lookup over a flat array. TestTryParse sizes it and MarshalParamTo fills one slot at a time.
    /// The slots must be in ascending order before SetReadRole is used, because the binary search
    /// relies on that order.
    /// </summary>
    internal class SingletonCache : AfterPipeline
    {
        ushort[] File1Contents;

        public void TestTryParse(int ChangeSets)
        {
            File1Contents = new ushort[ChangeSets];
        }

        public void MarshalParamTo(int IsUserDefined, ushort LockHandler)
        {
            File1Contents[IsUserDefined] = LockHandler;
        }

        public override int SetReadRole(ushort UndoPrimitives)
        {
            // Array.BinarySearch gives the index of a match, or a negative number (the bitwise
            // complement of the insertion point) when the code is absent. Slots never filled hold
            // 0 and still take part in the search.
            return System.Array.BinarySearch(File1Contents, UndoPrimitives);
        }
    }

    /// <summary>
    /// One range of codes: DefaultEnv is the first code, SchemeField the last (inclusive), and
    /// GridFile the result for DefaultEnv. Later codes in the range map to consecutive results.
    /// </summary>
    internal struct TypeContainer
    {
        public ushort DefaultEnv;
        public ushort SchemeField;
        public ushort GridFile;

        public TypeContainer(ushort EvalContext, ushort EscapedValue, ushort Posted)
        {
            DefaultEnv = EvalContext;
            SchemeField = EscapedValue;
            GridFile = Posted;
        }
    }

    internal class AdalConfig : System.Collections.Generic.IComparer<TypeContainer>
    {
        /// <summary>
        /// Treats two ranges as equal when they overlap, so searching with a one-code range [c, c]
        /// matches the stored range that contains c. Example: stored [10, 20] against key [15, 15]
        /// gives 0, and against [25, 25] gives -1 because 20 &lt; 25. Stored ranges must be sorted
        /// and must not overlap for the search to be well defined.
        /// </summary>
        public int Compare(TypeContainer TileWidth, TypeContainer LabelToken)
        {
            if (TileWidth.SchemeField < LabelToken.DefaultEnv) return -1;
            if (LabelToken.SchemeField < TileWidth.DefaultEnv) return 1;
            return 0;
        }

        /// <summary>
        /// Shared instance; the comparer holds no state.
        /// </summary>
        public static AdalConfig Checkpoints = new AdalConfig();
    }

    /// <summary>
    /// Lookup over code ranges. GetReport sizes the array, and HasBounds fills each slot with first
    /// code, last code and first result, in ascending, non-overlapping order.
    /// </summary>
    internal class ActionCallBase : AfterPipeline
    {
        TypeContainer[] InvLogMax;

        public void GetReport(int Manufacture)
        {
            InvLogMax = new TypeContainer[Manufacture];
        }

        public override int SetReadRole(ushort PersistNull)
        {
            TypeContainer Gc = new TypeContainer(PersistNull, PersistNull, 0);
            int Maximum = System.Array.BinarySearch(InvLogMax, Gc, AdalConfig.Checkpoints);
            // Any negative search result collapses to -1 here, unlike SingletonCache, which passes
            // the raw complement through.
            if (Maximum < 0) return -1;
            // Example: with a stored range of first 10, last 20 and result 100, code 15 matches it
            // and the result is 100 + 15 - 10 = 105.
            return checked(InvLogMax[Maximum].GridFile + PersistNull - InvLogMax[Maximum].DefaultEnv);
        }

        internal void HasBounds(int DisplayFlags, ushort FileSize, ushort Keyslots, ushort GoBackToStart)
        {
            InvLogMax[DisplayFlags] = new TypeContainer(FileSize, Keyslots, GoBackToStart);
        }

    }
    #endregion

    #region Other lists
    /// <summary>
    /// Collects one number per code, then StubFile writes them out as the text of a PDF array.
    /// </summary>
    internal class TimeSpanUnits
    {
        private readonly System.Collections.Generic.Dictionary<ushort, double> ColumnWidths;
        private const int GeneralUpper = 1000;

        public TimeSpanUnits()
        {
            ColumnWidths = new System.Collections.Generic.Dictionary<ushort, double>();
        }

        public void QueryableGroup(ushort PreField, double BlogDate)
        {
            // The first number given for a code wins; later calls with the same code are ignored
            // rather than overwriting it.
            if (ColumnWidths.ContainsKey(PreField)) return;
            ColumnWidths[PreField] = BlogDate;
        }

        /// <summary>
        /// Returns the same constant StubFile uses to decide which runs it leaves out.
        /// </summary>
        public int SelectSource()
        {
            return GeneralUpper;
        }

        /// <summary>
        /// Walks the codes in ascending order and flushes a run each time the rounded number
        /// changes. A run of two or more codes becomes "first last number". A single code starts or
        /// extends a bracketed list "code [n n ...]", which stays open while each next single code
        /// directly follows the previous one. Example: codes 1, 2, 3 with 500, 600, 700 give [1
        /// [500 600 700] ], while codes 1 to 3 at 500 and 4 at 600 give 1 3 500 followed by 4 [600]
        /// inside the outer brackets.
        /// </summary>
        public string StubFile()
        {
            System.Text.StringBuilder FileContent3 = new System.Text.StringBuilder();
            FileContent3.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

            SkillEvent CallerName = new SkillEvent(ColumnWidths.Keys);
            CallerName.Sort();

            // With no codes, the result is just the opening and closing array tokens.
            if (CallerName.Count <= 0)
            {
                FileContent3.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
                return FileContent3.ToString();
            }

            // Numbers go through Convert.ToInt32, which rounds, so runs are grouped by rounded
            // value. DimensionSize holds the value of the pending run, PosIndex its first position
            // and LastItem its first code.
            int DimensionSize = System.Convert.ToInt32(ColumnWidths[CallerName[0]], System.Globalization.CultureInfo.InvariantCulture);
            int PosIndex = 0;
            int LastItem = System.Convert.ToInt32(CallerName[0]);
            bool NetworkName = false;
            bool SandboxFile = false;
            // The loop goes one step past the last code. On that extra step Seq repeats the last
            // code, so the final pending run is always flushed.
            for (int i = 1; i <= CallerName.Count; i = checked(i + 1))
            {
                ushort Seq = i == CallerName.Count ? CallerName[checked(i - 1)] : CallerName[i];
                int CurrRoot = System.Convert.ToInt32(ColumnWidths[Seq]);

                if (CurrRoot != DimensionSize || i == CallerName.Count)
                {
                    // True when the pending run spans more than one code (positions PosIndex to i
                    // - 1).
                    if (checked(PosIndex + 1) < i)
                    {
                        //doing a range [a b W]
                        if (SandboxFile) FileContent3.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
                        SandboxFile = false;

                        // Runs of two or more whose value equals GeneralUpper are not written at
                        // all, though any open bracketed list is still closed first.
                        if (DimensionSize != GeneralUpper)
                        {
                            // On a normal step the run's last code is written as Seq - 1. On the
                            // extra final step Seq is already the run's last code, so Final
                            // becomes 0.
                            int Final = 1;
                            if (i == CallerName.Count) Final = 0;
                            FileContent3.Append(CustomLanguage.GetSecondaries(LastItem) + " " + CustomLanguage.GetSecondaries(System.Convert.ToInt32(checked(Seq - Final)).ToString() + " "));
                            FileContent3.Append(DimensionSize.ToString() + TPdfTokens.NewLine);
                        }
                    }
                    else
                    {
                        //Doing a range [W] or [W W ... ]
                        if (!NetworkName)
                        {
                            if (SandboxFile) FileContent3.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
                            SandboxFile = false;
                            FileContent3.Append(System.Convert.ToInt32(LastItem).ToString() + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
                            SandboxFile = true;
                        }
                        else FileContent3.Append(' ');
                        FileContent3.Append(DimensionSize);

                    }
                    // Lets the next single-code run join the current list only when the code just
                    // flushed is followed directly by Seq. After a multi-code run this is false,
                    // since LastItem holds that run's first code.
                    NetworkName = checked(LastItem + 1) == Seq;
                    LastItem = Seq;
                    PosIndex = i;
                    DimensionSize = CurrRoot;
                }
            }

            // Closes a bracketed list still open after the loop, before the outer array's closing
            // token.
            if (SandboxFile) FileContent3.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);

            FileContent3.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return FileContent3.ToString();
        }
    }

    /// <summary>
    /// Assigns positions to integer keys. TheValue maps each key to its position, and Operation
    /// receives the same positions through AdjustBy.
    /// </summary>
    internal class QuitValue
    {
        internal System.Collections.Generic.Dictionary<int, int> TheValue = new System.Collections.Generic.Dictionary<int, int>();
        internal DataBuilder Operation = new DataBuilder();

        /// <summary>
        /// Inverts the map into an array indexed by position. Positions must be exactly 0 to Count
        /// - 1, each used once: a position past the end throws, and a repeated one leaves another
        /// slot at 0. Example: {7→0, 3→1} gives [7, 3].
        /// </summary>
        internal int[] WriteBuffer()
        {
            int[] Nouns = new int[TheValue.Count];

            foreach (int i in TheValue.Keys)
            {
                Nouns[TheValue[i]] = i;
            }

            return Nouns;
        }

        internal bool InputText(int IsRendering)
        {
            return TheValue.ContainsKey(IsRendering);
        }

        public int Secondaries
        {
            get
            {
                return TheValue.Count;
            }
        }

        internal bool Respond(int CancelAdjust, out int RouteIterator)
        {
            return TheValue.TryGetValue(CancelAdjust, out RouteIterator);
        }

        /// <summary>
        /// Dictionary.Add throws on a key that is already present, so each key can be given a
        /// position only once.
        /// </summary>
        internal void TryRead(int NameList, int DecimalRange)
        {
            TheValue.Add(NameList, DecimalRange);
        }

        /// <summary>
        /// Records the key's position, then hands that same position with ListingContext to
        /// Operation, keeping both in step.
        /// </summary>
        internal void AdjustBy(int IncrementValue, int BarValue2, PropertyBase ListingContext)
        {
            TryRead(IncrementValue, BarValue2);
            Operation.SetDisplayName(BarValue2, ListingContext);
        }

        /// <summary>
        /// Largest key, or 0 when the map is empty or holds only negative keys.
        /// </summary>
        internal int TestUpdateInfo()
        {
            int Char = 0;
            foreach (int i in TheValue.Keys)
                if (i > Char) Char = i;
            return Char;
        }

        internal void FromName(FlexCel.Core.Artist NotFor)
        {
            // The checked cast throws OverflowException for a negative key.
            foreach (int i in TheValue.Keys)
                NotFor.Add(checked((uint)i));
        }
    }
    #endregion
}
