/*
 * Converts custom table styles to and from a packed form. In that form each style section is a
 * section size plus an index into the list of formats in TCustomTableStyleData.Value4.
 * DocFileBuilder holds the style name, the pivot-table and table usage flags, and one optional
 * ScopedCulture per TTableStyleType value. RequestStart fills it from an existing style,
 * AnotherAction adds entries one at a time, and ProcessWrites rebuilds a TCustomTableStyle.
 * ScopedCulture packs a section's font, fill and borders into a registered entry and later copies
 * that entry back onto a TTableFormat, so reading and writing need the same TCustomTableStyleData.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class DocFileBuilder
    {
        internal readonly string KeyColumns;
        internal readonly bool NextOther;
        internal readonly bool ToDoTask;
        /// <summary>
        /// Number of non-null slots in Alignment3. AnotherAction, RequestStart and GetResolver keep
        /// it in step, and MetadataType exposes it.
        /// </summary>
        private int TcpEndpoint;
        /// <summary>
        /// Holds one slot per TTableStyleType value, indexed by the enum's integer value; a null
        /// slot means the style has no section of that type.
        /// </summary>
        private readonly ScopedCulture[] Alignment3 = new ScopedCulture[Address.CreateStore(typeof(TTableStyleType)).Length];
   

        public DocFileBuilder(string Nester, bool HandlesClause, bool ListStore)
        {
            KeyColumns = Nester;
            NextOther = HandlesClause;
            ToDoTask = ListStore;
            TcpEndpoint = 0;
        }

        public int MetadataType => TcpEndpoint;

        /// <summary>
        /// Adds a section entry at most once per type. A negative format index, a type outside the
        /// array or an already filled slot makes the call a no-op, so the first value wins. For
        /// example, two calls for the same type with indexes 3 and 5 keep 3 and leave the count at
        /// 1.
        /// </summary>
        internal void AnotherAction(TTableStyleType RequiredList, int NaughtyStuff, int IssuedUtc)
        {
            if (IssuedUtc < 0) return;
            if ((int)RequiredList < 0 || (int)RequiredList >= Alignment3.Length) return;
            if (Alignment3[(int)RequiredList] != null) return;
  
            Alignment3[(int)RequiredList] = new ScopedCulture(RequiredList, NaughtyStuff, IssuedUtc);
            TcpEndpoint++;
        }

        /// <summary>
        /// Returns the slot capacity, not the number of filled sections; MetadataType gives that
        /// count.
        /// </summary>
        internal int DrawText()
        {
            return Alignment3.Length;
        }

        /// <summary>
        /// Returns null for a type that has no section. The type is used directly as an array
        /// index, so a value outside the array throws IndexOutOfRangeException.
        /// </summary>
        internal ScopedCulture TestDayOfWeek(TTableStyleType XrdElements)
        {
            return Alignment3[(int)XrdElements];
        }

        /// <summary>
        /// Creates sections only for filled slots, so the rebuilt style has no section for a type
        /// whose slot is null here. IndexValue must be the data the format indexes were registered
        /// in.
        /// </summary>
        internal TCustomTableStyle ProcessWrites(TCustomTableStyleData IndexValue)
        {
            TCustomTableStyle ts = new TCustomTableStyle();
            ts.Name = KeyColumns;
            ts.CanBeUsedAsPivotTable = NextOther;
            ts.CanBeUsedAsTable = ToDoTask;

            for (int i = 0; i < Address.CreateStore(typeof(TTableStyleType)).Length; i++)
            {
                if (Alignment3[i] != null)
                {
                    ts.CreateSection((TTableStyleType)i);
                    Alignment3[i].BaseCtorCall(ts[(TTableStyleType)i], IndexValue);
                }
            }
            return ts;
        }

        /// <summary>
        /// Registers each present section's format in BeginRegexType and counts the non-null
        /// results. NoMagic returns null for a missing section, which leaves that slot empty.
        /// </summary>
        internal static DocFileBuilder RequestStart(TCustomTableStyle SubName, TCustomTableStyleData BeginRegexType)
        {
            DocFileBuilder ti = new DocFileBuilder(SubName.Name, SubName.CanBeUsedAsPivotTable, SubName.CanBeUsedAsTable);
            for (int i = 0; i < Address.CreateStore(typeof(TTableStyleType)).Length; i++)
            {
                TTableStyleType dt = (TTableStyleType)i;
                ti.Alignment3[i] = ScopedCulture.NoMagic(dt, SubName[dt], BeginRegexType);

                if (ti.Alignment3[i] != null)
                    ti.TcpEndpoint++;
            }
            return ti;
        }

        /// <summary>
        /// Copies each entry into a new ScopedCulture under a new name, keeping the usage flags and
        /// the filled-section count of this instance.
        /// </summary>
        internal DocFileBuilder GetResolver(string KeyContainer)
        {
            DocFileBuilder ti = new DocFileBuilder(KeyContainer, NextOther, ToDoTask);
            for (int i = 0; i < Alignment3.Length; i++)
            {
                if (Alignment3[i] != null)
                    ti.Alignment3[i] = Alignment3[i].MoveCaretDown2();

                ti.TcpEndpoint = TcpEndpoint;
            }

            return ti;

        }   

       
    }

    /// <summary>
    /// One table-style section in packed form: its type, its SectionSize and the position of its
    /// format in Value4.
    /// </summary>
    internal class ScopedCulture
    {
        internal readonly TTableStyleType RequestContext;
        internal readonly int GenericExecute;
        internal readonly int FlushLocker;

        public ScopedCulture(TTableStyleType HasInput, int ShowExpander, int ByNameLookup)
        {
            RequestContext = HasInput;
            GenericExecute = ShowExpander;
            FlushLocker = ByNameLookup;
        }

        public ScopedCulture MoveCaretDown2()
        {
            return new ScopedCulture(RequestContext, GenericExecute, FlushLocker);
        }

        /// <summary>
        /// A missing section gives null, and DocFileBuilder treats null as an absent slot.
        /// </summary>
        internal static ScopedCulture NoMagic(TTableStyleType IsOnce, TCustomTableStyleSection Addresses, TCustomTableStyleData IsPublic)
        {
            if (Addresses == null) return null;
            return new ScopedCulture(IsOnce, Addresses.SectionSize, AssertMapping(Addresses.Format, IsPublic));
        }

        /// <summary>
        /// Builds the lookup entry from the format. Fill is taken from any non-null format, but
        /// font and borders only when HasFontBlock or HasBorderBlock is set, so those parts stay
        /// null otherwise and AddRight later skips them. A null format yields an empty entry. The
        /// returned value is the index OnAttached gives for the entry.
        /// </summary>
        private static int AssertMapping(TTableFormat JoinExpression, TCustomTableStyleData ServerTimeout)
        {
            HtmlHelpers tas = new HtmlHelpers();
            if (JoinExpression != null)
            {
                if (JoinExpression.HasFontBlock)
                {
                    // The font name "." and size 0 are placeholders. The name and size apply flags
                    // are set to false below, so only color, style and underline carry meaning.
                    tas.DataFromFake2 = new TFlxFont(".", 0, JoinExpression.Font.Color, JoinExpression.Font.Style, JoinExpression.Font.Underline, 0, 0, TFontScheme.None);
                    
                    tas.PreActions = new TFlxApplyFont();
                    tas.PreActions.Name = false;
                    tas.PreActions.Size20 = false;
                    tas.PreActions.Color = JoinExpression.ApplyFont.Color;
                    tas.PreActions.StyleEx = TestJoin(JoinExpression.ApplyFont.BoldAndItalic, JoinExpression.ApplyFont.Strikeout);
                    tas.PreActions.Underline = JoinExpression.ApplyFont.Underline;
                }
                tas.SegmentChunks = new TCondFmtApplyFill(JoinExpression.ApplyFill.Pattern, JoinExpression.ApplyFill.FgColor, JoinExpression.ApplyFill.BgColor);
                tas.CLSCompliant = JoinExpression.Fill.Clone();

                if (JoinExpression.HasBorderBlock)
                {
                    tas.PrefixElement = new TFlxApplyBorders();
                    tas.CallNum = new TFlxBorders();

                    tas.PrefixElement.Top = JoinExpression.ApplyBorders.Top;
                    tas.CallNum.Top = JoinExpression.Borders.Top;
                    tas.PrefixElement.Left = JoinExpression.ApplyBorders.Left;
                    tas.CallNum.Left = JoinExpression.Borders.Left;
                    tas.PrefixElement.Bottom = JoinExpression.ApplyBorders.Bottom;
                    tas.CallNum.Bottom = JoinExpression.Borders.Bottom;
                    tas.PrefixElement.Right = JoinExpression.ApplyBorders.Right;
                    tas.CallNum.Right = JoinExpression.Borders.Right;
                    // Inside vertical and horizontal borders, with their apply flags, go into a
                    // separate AppBase object, which AddRight reads back with the same pairing.
                    tas.SetOnly = new AppBase();
                    tas.SetOnly.HideBySig = JoinExpression.ApplyBorders.InsideVertical;
                    tas.SetOnly.ViewEngineHost = JoinExpression.Borders.InsideVertical;
                    tas.SetOnly.SegmentLength = JoinExpression.ApplyBorders.InsideHorizontal;
                    tas.SetOnly.SearchTextBox = JoinExpression.Borders.InsideHorizontal;
                }
            }
            return ServerTimeout.Value4.OnAttached(tas, out _);
        }

        /// <summary>
        /// Maps the table format's single BoldAndItalic flag onto both style bits: (true, true)
        /// gives Bold | Italic | StrikeOut, and (false, false) gives None.
        /// </summary>
        private static TFlxFontStyles TestJoin(bool GuidValue, bool DefaultFilter)
        {
            TFlxFontStyles ret = TFlxFontStyles.None;

            if (GuidValue) ret |= TFlxFontStyles.Bold | TFlxFontStyles.Italic;
            if (DefaultFilter) ret |= TFlxFontStyles.StrikeOut;

            return ret;
        }

        /// <summary>
        /// Writes the format and then SectionSize onto the given section, which ProcessWrites has
        /// just created.
        /// </summary>
        internal void BaseCtorCall(TCustomTableStyleSection NullableInt, TCustomTableStyleData ChildRules)
        {
            AddRight(FlushLocker, NullableInt.Format, ChildRules);
            NullableInt.SectionSize = GenericExecute;
        }

        private static void AddRight(int BucketColumn, TTableFormat Flatten, TCustomTableStyleData IncludeDeleted)
        {
            // A negative index means no stored format, so the section's format is left unchanged.
            if (BucketColumn < 0) return;
            HtmlHelpers tf = IncludeDeleted.Value4[BucketColumn];

            // Each block is written only when both its apply part and its value part exist, which
            // matches the parts AssertMapping filled.
            if (tf.PreActions != null && tf.DataFromFake2 != null)
            {
                Flatten.ApplyFont.Color = tf.PreActions.Color;
                Flatten.Font.Color = tf.DataFromFake2.Color;

                Flatten.ApplyFont.BoldAndItalic = tf.PreActions.ResolveAlias();
                Flatten.ApplyFont.Strikeout = tf.PreActions.HasStyleStrikeout();
                Flatten.Font.Style = tf.DataFromFake2.Style;

                Flatten.ApplyFont.Underline = tf.PreActions.Underline;
                Flatten.Font.Underline = tf.DataFromFake2.Underline;
            }

            // Fill is copied only when present, because an entry stored for a null format has none.
            if (tf.SegmentChunks != null && tf.CLSCompliant != null)
            {
                Flatten.ApplyFill = new TTableApplyFill(tf.SegmentChunks.Pattern, tf.SegmentChunks.FgColor, tf.SegmentChunks.BgColor);
                Flatten.Fill = tf.CLSCompliant.Clone();
            }

            if (tf.PrefixElement != null && tf.CallNum != null)
            {
                Flatten.ApplyBorders.Left = tf.PrefixElement.Left;
                Flatten.Borders.Left = tf.CallNum.Left;
                Flatten.ApplyBorders.Right = tf.PrefixElement.Right;
                Flatten.Borders.Right = tf.CallNum.Right;
                Flatten.ApplyBorders.Top = tf.PrefixElement.Top;
                Flatten.Borders.Top = tf.CallNum.Top;
                Flatten.ApplyBorders.Bottom = tf.PrefixElement.Bottom;
                Flatten.Borders.Bottom = tf.CallNum.Bottom;
                // AssertMapping sets SetOnly together with PrefixElement and CallNum, so it is
                // read here under the same condition.
                Flatten.ApplyBorders.InsideVertical = tf.SetOnly.HideBySig;
                Flatten.Borders.InsideVertical = tf.SetOnly.ViewEngineHost;
                Flatten.ApplyBorders.InsideHorizontal = tf.SetOnly.SegmentLength;
                Flatten.Borders.InsideHorizontal = tf.SetOnly.SearchTextBox;
            }
        }
    }
}
