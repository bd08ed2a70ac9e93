/*
 * Gathers the lookup state that an HTML export of a workbook needs, and builds CSS for cell
 * formats. THtmlExportState bundles the helpers. CommandBus holds per-cell command lists,
 * SqlCeColumn indexes hyperlinks and their in-workbook targets, ImageService groups named ranges
 * by top-left cell, and EpochManager turns formats into numbered CSS rules via SomeClass and the
 * MvxFileStore comparer. MSBuildHost and FatalException write the output file and may swallow a
 * sharing-violation error. BuildsSample collects PDF structure tags one sheet at a time and closes
 * them under a single "Workbook" root at teardown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Per-export container. Most helpers are created empty here and filled later by the export.
    /// SubMissing and VimTextBuffer are not set by the constructor, so they stay null until
    /// something assigns them.
    /// </summary>
    class THtmlExportState
    {
        #region Variables
        internal CommandBus AddMore;
        internal LevelsEffect SubSub;
        internal FavoriteSite GcRequested;
        internal SqlCeColumn EncMap;
        internal ResultHelper Aggregates;
        /// <summary>
        /// Not created here: it is read from Localizer, so it shares that object's MaskType
        /// instance.
        /// </summary>
        [FlexCel.Core.Borrower]
        internal EpochManager CopyList;
        internal TCssInformation Localizer;
        /// <summary>
        /// Holds the selector passed to the constructor as is; this class never creates its own.
        /// </summary>
        [FlexCel.Core.Borrower]
        internal TSheetSelector FireOnceNow;
        internal IHtmlFontEvent SetState;
        internal FlexCel.Core.TUIColor Dario;
        internal FlowBranching Employees;
        internal NulloBehavior VimTextBuffer;
        internal ImageService SubMissing;
        #endregion
        #region Constructors

        /// <summary>
        /// A null DbPath is replaced by a fresh TCssInformation(null, null), so Localizer is never
        /// null when construction ends and CopyList can always be read from it.
        /// </summary>
        public THtmlExportState(TCssInformation DbPath, TSheetSelector Persistence, IHtmlFontEvent EpochNumber, FlexCel.Core.TUIColor NewLine)
        {
            FireOnceNow = Persistence;

            AddMore =  new CommandBus();
            SubSub =  new LevelsEffect();
            GcRequested =  new FavoriteSite();
            EncMap =  new SqlCeColumn();
            Aggregates =  new ResultHelper();
            SetState =  EpochNumber;
            if (DbPath == null)
            {
                Localizer =  new TCssInformation(null, null);
            }
            else
            {
                Localizer = DbPath;
            }
            CopyList = Localizer?.MaskType;

            Dario = NewLine;
            Employees = new FlowBranching();
        }
        #endregion
    }
    
    
    /// <summary>
    /// Immutable bundle of values set once in the constructor. CommandBus stores these under cell
    /// keys.
    /// </summary>
    class FooCommand
    {
        internal readonly int TheThirdChain;
        internal readonly int IsProcessing;
        internal readonly int UnexpectedEOF;
        internal readonly int JsonEncoded;
        internal readonly string GetMethod;
        internal readonly bool Inputs;
        internal readonly bool PreviousTasks;
        internal readonly int TabControl;
        internal readonly FlexCel.Core.TUISize CommandDeploy;
        internal readonly FlexCel.Core.TUIRectangle Completion;
        internal readonly FlexCel.Core.TPointF Event9;
        internal readonly string StopOnEof;
        internal readonly string FailFace;
        internal readonly string MiniWeb;
        internal readonly int GetStoreAction;
        internal readonly THtmlImageFormat StandAloneSig;
        internal readonly string PrivateMeta;

        /// <summary>
        /// The arguments do not follow field order: TryToken (the point) goes to Event9 and
        /// SpeechKey (the rectangle) goes to Completion, so check the mapping when adding a
        /// parameter.
        /// </summary>
        internal FooCommand(int XrdElements, int MojePrezime, int CommandName, int SpaRoom11, string TriggerKey, bool Factories, bool Changed, int RegisterText, FlexCel.Core.TUISize ExampleUrl, FlexCel.Core.TPointF TryToken, FlexCel.Core.TUIRectangle SpeechKey, string Counter1, string DefaultCreator, string Mapped, int InsideBehavior, THtmlImageFormat Window, string WrappedObject)
        {
            TheThirdChain = XrdElements; IsProcessing = MojePrezime; UnexpectedEOF = CommandName; JsonEncoded = SpaRoom11; GetMethod = TriggerKey; Inputs = Factories; PreviousTasks = Changed; TabControl = RegisterText; CommandDeploy = ExampleUrl; Completion = SpeechKey; Event9 = TryToken; StopOnEof = Counter1; FailFace = DefaultCreator; MiniWeb = Mapped; GetStoreAction = InsideBehavior; StandAloneSig = Window; PrivateMeta = WrappedObject;
        }
    }
    /// <summary>
    /// Maps a key built from a row/column pair by FakeScheduler.DrawBorder to every FooCommand
    /// added for that cell.
    /// </summary>
    class CommandBus : Dictionary<long, FooCommand[]>
    {
        /// <summary>
        /// Appends UseRegex to the array for the cell. A new array one slot longer is built and
        /// stored in its place, so an array fetched earlier by a caller is never changed.
        /// Duplicates are kept, in the order they were added.
        /// </summary>
        public void GetArgCount(int ObjectIdType, int ArrayLength, FooCommand UseRegex)
        {
            long chkMapType = FakeScheduler.DrawBorder(ObjectIdType, ArrayLength);

            if (TryGetValue(chkMapType, out FooCommand[] fc))
            {
                FooCommand[] t = new FooCommand[fc.Length + 1];
                Array.Copy(fc, 0, t, 0, fc.Length);
                t[fc.Length] = UseRegex;
                fc = t;
            }
            else
            {
                fc = new FooCommand[] { UseRegex };
            }

            this[chkMapType] = fc;
        }

        /// <summary>
        /// Scans a block of Ethnicity rows by HasGetHashCode columns, starting at (OwnerEmail,
        /// IconFile). Each hit is stored at its offset inside the block. The 2D array is allocated
        /// only at the first hit, so an empty block, or a zero size, returns false with DateType
        /// null. Example: origin (5,2), size 2x3, one entry at (6,4) fills DateType[1,2].
        /// </summary>
        public bool OutputJson3(int OwnerEmail, int IconFile, int Ethnicity, int HasGetHashCode, out FooCommand[,][] DateType)
        {
            DateType = null;
            for (int i = 0; i < Ethnicity; i++)
            {
                for (int j = 0; j < HasGetHashCode; j++)
                {
                    if (TryGetValue(FakeScheduler.DrawBorder(OwnerEmail + i, IconFile + j), out FooCommand[] fc))
                    {
                        // Lazy allocation keeps blocks with no commands from costing an array.
                        DateType ??= new FooCommand[Ethnicity, HasGetHashCode][];

                        DateType[i, j] = fc;
                    }
                }
            }

            return DateType != null;
        }
    }
    /// <summary>
    /// Plain holder filled by its constructor. Note that the last argument, IsMissing, goes to
    /// CommandList.
    /// </summary>
    class NodeLocation
    {
        internal int StickyVisible;
        internal int Hypothesis;
        internal string SignedStart;
        internal string CommandList;
        internal bool LineStrings;
        internal THtmlImageFormat AcceptCharset;

        internal NodeLocation(int JobDataMap, int MoveLayerDown, string InStream, bool TypeKeyword, THtmlImageFormat IsMethodOwned, string IsMissing)
        {
            StickyVisible = JobDataMap; Hypothesis = MoveLayerDown; SignedStart = InStream; LineStrings = TypeKeyword; AcceptCharset = IsMethodOwned; CommandList = IsMissing;

        }
    }
    /// <summary>
    /// Maps the top-left cell key of each hyperlink in the exported range to its hyperlink index.
    /// The two private sets record which cells and which named ranges are targets of in-workbook
    /// links pointing at the exported sheet.
    /// </summary>
    class SqlCeColumn : Dictionary<long, int>
    {
        private readonly HashSet<FlexCel.Core.TCellAddress> Recovering = new HashSet<FlexCel.Core.TCellAddress>();
        private readonly HashSet<string> OutputEncoding = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Call before GenVar or BindThenBy, since those only read the sets filled here. Only links
        /// whose top-left cell lies inside RouteType get a dictionary entry, but links anywhere on
        /// the active sheet are still scanned for targets. Going downward, when two links share a
        /// top-left cell the lower index is written last and wins.
        /// </summary>
        internal void SetMetaInfo(FlexCel.Core.ExcelFile FinallyBlock, FlexCel.Core.TXlsCellRange RouteType)
        {
            string LinkedId = FinallyBlock.SheetName;
            for (int i = FinallyBlock.HyperLinkCount; i > 0; i--)
            {
                var range = FinallyBlock.GetHyperLinkCellRange(i);
                if (range.Top >= RouteType.Top && range.Top <= RouteType.Bottom
                    && range.Left >= RouteType.Left && range.Left <= RouteType.Right)
                {
                    this[FakeScheduler.DrawBorder(range.Top, range.Left)] = i;
                }
                ExtractIconEx(FinallyBlock, i, LinkedId);
            }

            // A light clone is switched between sheets so the caller's ActiveSheet is left alone.
            // Links on other sheets are still checked against the exported sheet's name, so any
            // sheet linking into it marks the target.
            ExcelFile xls2 = FinallyBlock.LightClone();
            for (int sheet = 1; sheet <= xls2.SheetCount; sheet++)
            {
                if (sheet == FinallyBlock.ActiveSheet) continue;
                xls2.ActiveSheet = sheet;

                for (int i = xls2.HyperLinkCount; i > 0; i--)
                {
                    ExtractIconEx(xls2, i, LinkedId);
                }
            }
        }
        /// <summary>
        /// Only CurrentWorkbook links with a non-empty TextMark count. A plain cell reference is
        /// kept only when its sheet equals LinkedId, ignoring case. Anything else is tried as a
        /// defined name, and its encoded key goes to OutputEncoding.
        /// </summary>
        private void ExtractIconEx(ExcelFile Levels, int ChildObject, string LinkedId)
        {
            var h = Levels.GetHyperLink(ChildObject);
            if (h.LinkType == THyperLinkType.CurrentWorkbook)
            {
                if (!string.IsNullOrEmpty(h.TextMark))
                {
                    var a = new FlexCel.Core.TCellAddress();
                    if (a.TrySetCellRef(h.TextMark))
                    {
                        if (string.Equals(a.Sheet, LinkedId, StringComparison.OrdinalIgnoreCase))
                        {
                            // Stored with the sheet in upper case and both absolute flags false.
                            // GenVar matches exactly, so callers must build the address the same
                            // way.
                            this.Recovering.Add(new FlexCel.Core.TCellAddress(a.Sheet.ToUpperInvariant(), a.Row, a.Col, false, false));
                        }
                    }
                    else
                    {
                        if (TryParseEnum(Levels, h.TextMark, out string sheet, out _))
                        {
                            this.OutputEncoding.Add(sheet);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Exact set lookup, so the argument must use an upper-case sheet name and non-absolute
        /// flags to match the entries made by ExtractIconEx.
        /// </summary>
        internal bool GenVar(FlexCel.Core.TCellAddress Commands)
        {
            return this.Recovering.Contains(Commands);
        }


        /// <summary>
        /// Turns text into an identifier using only ASCII letters, digits and underscores. A
        /// literal '_' becomes "__" and any other char becomes "_" + its UTF-16 code in hex + "_",
        /// so escapes cannot clash with real underscores. Example: "My Sheet" gives "My_20_Sheet",
        /// and "a_b" gives "a__b".
        /// </summary>
        private static string GetFlags(string FailCounter)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < FailCounter.Length; i++)
            {
                var Plebs = FailCounter[i];
                if (Plebs >= '0' && Plebs <= '9')
                {
                    sb.Append(Plebs);
                }
                else if (Plebs >= 'A' && Plebs <= 'Z')
                {
                    sb.Append(Plebs);
                }
                else if (Plebs >= 'a' && Plebs <= 'z')
                {
                    sb.Append(Plebs);
                }
                else if (Plebs == '_')
                {
                    sb.Append("__");
                }
                else
                {
                    sb.Append("_");
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)Plebs);
                    sb.Append("_");
                }
            }

            return sb.ToString();
        }
        /// <summary>
        /// Because GetFlags escapes '-' as "_2D_", the single "-" joining the two parts is
        /// unambiguous, so distinct (sheet, name) pairs give distinct keys.
        /// </summary>
        internal static string GetMethodProps(string HasConstraints, string IsSpecialName)
        {
            return GetFlags(HasConstraints) + "-" + GetFlags(IsSpecialName);
        }
        /// <summary>
        /// Builds a key for a cell: the encoded sheet, "-", the column text from
        /// TCellAddress.EncodeColumn, then the row in invariant digits.
        /// </summary>
        internal static string Handles(string BaseCodec, int ResponseUri, int SomeBoolean)
        {
            return GetFlags(BaseCodec) + "-" + FlexCel.Core.TCellAddress.EncodeColumn(SomeBoolean) + ResponseUri.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when the named range (ModFlags sheet, ExplainEndKey name) was recorded as a link
        /// target by SetMetaInfo.
        /// </summary>
        internal bool BindThenBy(string ModFlags, string ExplainEndKey)
        {
            return this.OutputEncoding.Contains(GetMethodProps(ModFlags, ExplainEndKey));
        }

        internal bool TryParseEnum(FlexCel.Core.ExcelFile DeviceInfo, string MissingElement, out string NIndexesWas, out string Copyright)
        {
            Copyright = "";
            NIndexesWas = null;
            if (!FlexCel.Core.TCellAddress.TryParseSheet(MissingElement, out Copyright, out string Noob)) return false;

            TXlsNamedRange nr;

            if (string.IsNullOrEmpty(Copyright))
            {
                nr = DeviceInfo.GetNamedRange(Noob, -1, DeviceInfo.ActiveSheet);
                nr ??= DeviceInfo.GetNamedRange(Noob, -1, 0);
            }
            else
            {
                int is1 = DeviceInfo.GetSheetIndex(Copyright, false);
                // An unknown sheet name gives an index outside 1..SheetCount, so it fails here
                // instead of reaching GetNamedRange.
                if (is1 < 1 || is1 > DeviceInfo.SheetCount) return false;
                nr = DeviceInfo.GetNamedRange(Noob, -1, is1);
            }
            if (nr == null) return false;

            // A global name whose range is not tied to a sheet is rejected, since no sheet name
            // can be built for the key.
            if (nr.SheetIndex < 1 || nr.SheetIndex > DeviceInfo.SheetCount) return false;
            Copyright = DeviceInfo.GetSheetName(nr.SheetIndex);
            NIndexesWas = GetMethodProps(Copyright, Noob);
            return true;
        }
    }
    /// <summary>
    /// Groups user-defined, sheet-bound named ranges by their (sheet, top, left) corner, so the
    /// export can find every name anchored at a cell.
    /// </summary>
    class ImageService : Dictionary<_Instance, TXlsNamedRange[]>
    {
        /// <summary>
        /// Built-in names and names with no sheet (SheetIndex 0 or less) are skipped. Walking from
        /// the last index down means each array lists names in descending index order. The resized
        /// array is stored back, because Array.Resize replaces the reference.
        /// </summary>
        internal void TestPopFirst(ExcelFile SecretKey)
        {
            for (int i = SecretKey.NamedRangeCount; i > 0; i--)
            {
                TXlsNamedRange nr = SecretKey.GetNamedRange(i);
                if (nr.BuiltIn) continue;
                if (nr.SheetIndex <= 0) continue;

                _Instance p = new _Instance(nr.SheetIndex, nr.Top, nr.Left);

                if (TryGetValue(p, out var list))
                {
                    System.Array.Resize(ref list, list.Length + 1);
                    list[list.Length - 1] = nr;
                    this[p] = list;
                }
                else
                {
                    this[p] = new[] { nr };
                }

            }
        }
    }
    /// <summary>
    /// Caches CSS rules per scale and format. IntentProperty maps a scale to formats, compared only
    /// on CSS-relevant fields. Rethrow caches the font-family text per font. ChunkRecs maps each
    /// distinct CSS text to the id of the first rule that produced it.
    /// </summary>
    class EpochManager
    {
        private readonly Dictionary<double, Dictionary<TFlxFormat, SomeClass>> IntentProperty;
        private readonly Dictionary<TFlxFont, string> Rethrow;
        private readonly Dictionary<string, int> ChunkRecs;

        internal EpochManager()
        {
            IntentProperty = new Dictionary<double, Dictionary<TFlxFormat, SomeClass>>();
            Rethrow = new Dictionary<TFlxFont, string>();
            ChunkRecs = new Dictionary<string, int>();
        }

        /// <summary>
        /// Registers a format at the given scale if not yet there. The font family is worked out
        /// once per font: names with a space are single-quoted, then the DoHtmlFont handler may
        /// replace it. Identical CSS reuses an id. Example: the first format gets id 0. A second
        /// format with the same CSS text also gets 0, and ChunkRecs stays at 1. The next distinct
        /// one gets id 1.
        /// </summary>
        public void CreateValue(ExcelFile BeginRegex, IHtmlFontEvent Outputs, TFlxFormat Operands, FlexCel.Core.TUIColor DeleteRole, double ParentId)
        {
            if (!IntentProperty.TryGetValue(ParentId, out Dictionary<TFlxFormat, SomeClass> fo))
            {
                fo = new Dictionary<TFlxFormat, SomeClass>(new MvxFileStore());
                IntentProperty.Add(ParentId, fo);
            }
            // Equality here uses MvxFileStore, so formats that differ only in unrelated properties
            // map to the same entry.
            if (fo.ContainsKey(Operands)) return;

            TFlxFormat f = Operands;
            // make sure the font name is safe to use in HTML
            if (!Rethrow.TryGetValue(Operands.Font, out string fName))
            {
                string fFont = Operands.Font.Name;
                string quotedFont = fFont;
                if (fFont != null && fFont.IndexOf(' ') >= 0)
                {
                    quotedFont = "'" + fFont + "'";
                }

                // The clone is handed to the event, so a handler that changes the font does not
                // alter the caller's format. When the font is already cached, the original is
                // used, because no handler runs.
                f = (TFlxFormat)Operands.Clone();
                var fe = new HtmlFontEventArgs(BeginRegex, f.Font, quotedFont);
                Outputs?.DoHtmlFont(fe);
                fName = fe.FontFamily;
                Rethrow.Add(Operands.Font, fName);
            }

            SomeClass fi = new SomeClass(BeginRegex, f, ChunkRecs.Count, fName, DeleteRole, ParentId);
            // ChunkRecs.Count was used as the tentative id, so a new CSS text gets the next id in
            // sequence and a repeat takes the stored one.
            if (ChunkRecs.TryGetValue(fi.ViewEngineHost, out int i2))
            {
                fi.ChunkId = i2;
            }
            else
            {
                ChunkRecs.Add(fi.ViewEngineHost, fi.ChunkId);
            }
            fo.Add(Operands, fi);
        }

        /// <summary>
        /// Throws KeyNotFoundException if the scale or format was never passed to CreateValue. Use
        /// SetupInsert when presence is not certain.
        /// </summary>
        public SomeClass this[TFlxFormat IsGroupJoin, double DotLocation]
        {
            get
            {
                return IntentProperty[DotLocation][IsGroupJoin];
            }
        }


        /// <summary>
        /// Non-throwing lookup: an unknown scale or format returns false with a default SomeClass.
        /// </summary>
        internal bool SetupInsert(TFlxFormat ParentProperty, double Unfold, out SomeClass IsShuttingDown)
        {
            if (!IntentProperty.TryGetValue(Unfold, out Dictionary<TFlxFormat, SomeClass> fo))
            {
                IsShuttingDown = default;
                return false;
            }
            return fo.TryGetValue(ParentProperty, out IsShuttingDown);
        }

        /// <summary>
        /// Number of distinct CSS rule texts, which is also the next id CreateValue would assign.
        /// </summary>
        internal int SetIsSpecified => ChunkRecs.Count;
        public System.Collections.Generic.IEnumerable<string> BooleanValue => ChunkRecs.Keys;

        /// <summary>
        /// Throws if the CSS text was never registered.
        /// </summary>
        internal int Repeat1(string Primitive)
        {
            return ChunkRecs[Primitive];
        }
    }
    /// <summary>
    /// Compares formats only on what OnEndRead writes to CSS: fill, font color, size, style and
    /// name, alignments and wrap. Other format differences are ignored, so such formats share one
    /// rule.
    /// </summary>
    class MvxFileStore : IEqualityComparer<TFlxFormat>
    {
        #region IEqualityComparer Members

        /// <summary>
        /// Two solid fills match on foreground color. Two non-solid fills must both be None or both
        /// be patterned, and match on background color, so different pattern kinds with the same
        /// background count as equal.
        /// </summary>
        public bool Equals(TFlxFormat Transport, TFlxFormat UselessOption2)
        {
            if (Transport.FillPattern.Pattern == TFlxPatternStyle.Solid)
            {
                if (UselessOption2.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
                if (Transport.FillPattern.FgColor != UselessOption2.FillPattern.FgColor) return false;
            }
            else
            {
                if (UselessOption2.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
                if ((Transport.FillPattern.Pattern == TFlxPatternStyle.None) != (UselessOption2.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
                if (Transport.FillPattern.BgColor != UselessOption2.FillPattern.BgColor) return false;
            }
            if (Transport.Font.Color != UselessOption2.Font.Color) return false;
            if (Transport.Font.Size20 != UselessOption2.Font.Size20) return false;
            if (Transport.Font.Style != UselessOption2.Font.Style) return false;
            if (Transport.Font.Name != UselessOption2.Font.Name) return false;
            if (Transport.HAlignment != UselessOption2.HAlignment) return false;
            if (Transport.VAlignment != UselessOption2.VAlignment) return false;
            if (Transport.WillWrap != UselessOption2.WillWrap) return false;

            return true;
        }

        /// <summary>
        /// Hashes the same fields Equals compares, taking FgColor for solid fills and BgColor
        /// otherwise, so formats that are equal always hash alike.
        /// </summary>
        public int GetHashCode(TFlxFormat AssemblyId)
        {
            return PaymentItem.TestAsDateTime(new object[] {
					AssemblyId.FillPattern.Pattern == TFlxPatternStyle.Solid ? AssemblyId.FillPattern.FgColor : AssemblyId.FillPattern.BgColor,
					AssemblyId.Font.Color, AssemblyId.Font.Size20, (int)AssemblyId.Font.Style, AssemblyId.Font.Name,
					(int)AssemblyId.HAlignment, (int)AssemblyId.VAlignment, AssemblyId.WillWrap});
        }
        #endregion
    }
    /// <summary>
    /// A CSS rule: its numeric id and its declaration text. The text built from a format ends with
    /// " }" and a newline, so only the opening part is left to the writer.
    /// </summary>
    struct SomeClass : IComparable
    {
        internal int ChunkId;
        internal string ViewEngineHost;

        public SomeClass(ExcelFile CommandText, TFlxFormat AppInfo, int FileSuffix, string AddToDo, FlexCel.Core.TUIColor CacheFilename, double BodyEnd)
        {
            ChunkId = FileSuffix;
            ViewEngineHost = OnEndRead(CommandText, AppInfo, AddToDo, CacheFilename, BodyEnd, false) + " }" + Environment.NewLine;
        }

        public SomeClass(int ExecutablePath, string CancelAdjust)
        {
            ChunkId = ExecutablePath;
            ViewEngineHost = CancelAdjust;
        }

        /// <summary>
        /// Writes one declaration per line, each ended by "\r\n". Font size is Size20 in twentieths
        /// of a point times the scale CompleteCalled, written with one decimal. Example: Size20 220
        /// at scale 1.5 gives 16.5pt. With SymbolStream true, general alignment writes no
        /// text-align, leaving it open. Otherwise general falls back to left.
        /// </summary>
        internal static string OnEndRead(ExcelFile NavigateBack, TFlxFormat YieldToken, string BaseIdentifier, FlexCel.Core.TUIColor NavPage2, double CompleteCalled, bool SymbolStream)
        {
            StringBuilder cssVal = new StringBuilder();
            // Solid fills use the foreground color, other patterns the background color. No fill
            // writes a background only when NavPage2 is set, resolving the automatic color against
            // it.
            if (YieldToken.FillPattern.Pattern == TFlxPatternStyle.Solid) CreateSession(NavigateBack, YieldToken.FillPattern.FgColor, cssVal, NavPage2);
            else if (YieldToken.FillPattern.Pattern == TFlxPatternStyle.None)
            {
                if (!NavPage2.IsEmpty) CreateSession(NavigateBack, FlexCel.Core.TExcelColor.Automatic, cssVal, NavPage2);
            }
            else CreateSession(NavigateBack, YieldToken.FillPattern.BgColor, cssVal, NavPage2);

            WriteMsg(cssVal, "  color:" + SQLiteCommand.GetMaximaPair(NavigateBack, YieldToken.Font.Color, FlexCel.Core.Colors.Black) + ";");

            cssVal.Append("  font-size:");
            cssVal.Append((YieldToken.Font.Size20 / 20d * CompleteCalled).ToString("0.#", CultureInfo.InvariantCulture));
            WriteMsg(cssVal, "pt;");

            string fontWeight = (YieldToken.Font.Style & TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
            WriteMsg(cssVal, "  font-weight:" + fontWeight + ";");

            string fontStyle = (YieldToken.Font.Style & TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
            WriteMsg(cssVal, "  font-style:" + fontStyle + ";");

            WriteMsg(cssVal, "  font-family:" + BaseIdentifier + ";");

            string hAlign = "left";
            switch (YieldToken.HAlignment)
            {
                case THFlxAlignment.left:
                    hAlign = "left";
                    break;
                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    hAlign = "center";
                    break;
                case THFlxAlignment.right:
                    hAlign = "right";
                    break;
                case THFlxAlignment.fill:
                case THFlxAlignment.justify:
                case THFlxAlignment.distributed:
                    hAlign = "justify";
                    break;
                case THFlxAlignment.general:
                    break;
                default:
                    break;
            }
            if (!SymbolStream || YieldToken.HAlignment != THFlxAlignment.general)
            {
                WriteMsg(cssVal, "  text-align:" + hAlign + ";");
            }

            // Justify and distributed vertical alignment have no CSS match here and fall back to
            // top.
            string vAlign = "top";
            switch (YieldToken.VAlignment)
            {
                case TVFlxAlignment.top:
                    vAlign = "top";
                    break;
                case TVFlxAlignment.center:
                    vAlign = "middle";
                    break;
                case TVFlxAlignment.bottom:
                    vAlign = "bottom";
                    break;
                case TVFlxAlignment.justify:
                    break;
                case TVFlxAlignment.distributed:
                    break;
                default:
                    break;
            }
            WriteMsg(cssVal, "  vertical-align:" + vAlign + ";");

            string wrap = YieldToken.WillWrap ? "normal" : "nowrap";
            WriteMsg(cssVal, "  white-space:" + wrap + ";");

            return cssVal.ToString();
        }

        /// <summary>
        /// The color is resolved against the workbook and the default ListType. An empty result
        /// writes nothing.
        /// </summary>
        private static void CreateSession(ExcelFile NeedDuration, TExcelColor AnotherThing, StringBuilder TileHeight, FlexCel.Core.TUIColor ListType)
        {
            FlexCel.Core.TUIColor c = AnotherThing.ToColor(NeedDuration, ListType);
            if (c.IsEmpty) return;

            WriteMsg(TileHeight, "  background-color:" + THtmlColors.GetColor(c) + ";");
        }
        private static void WriteMsg(StringBuilder Exists, string PInvokeInfo)
        {
            Exists.Append(PInvokeInfo);
            Exists.Append("\r\n");
        }

        #region IComparable Members

        /// <summary>
        /// Orders rules by their CSS text with an ordinal comparison. Anything that is not a
        /// SomeClass sorts as -1.
        /// </summary>
        public int CompareTo(object SubNarf)
        {
            if (!(SubNarf is SomeClass fi)) return -1;
            return string.Compare(ViewEngineHost, fi.ViewEngineHost, StringComparison.Ordinal);
        }

        #endregion
    }
    /// <summary>
    /// Four-int value type. Note that FullSystemPath goes to Resource3 and ExitCode to Search, not
    /// in field order.
    /// </summary>
    struct MvxException : IComparable
    {
        #region Variables
        internal int VimBufferImpl;
        internal int Search;
        internal int Resource3;
        internal int HttpMethod;
        #endregion

        #region Constructors
        public MvxException(int IsDeclared, int FullSystemPath, int ExitCode, int FaultedMessage)
        {
            VimBufferImpl = IsDeclared;
            Resource3 = FullSystemPath;
            Search = ExitCode;
            HttpMethod = FaultedMessage;
        }
        #endregion

        #region IComparable implementation

        /// <summary>
        /// Ordering uses only VimBufferImpl, while equality uses all four fields, so two values can
        /// compare as 0 and still be unequal.
        /// </summary>
        public int CompareTo(object PossiblyEmpty)
        {
            if (!(PossiblyEmpty is MvxException)) return -1;
            MvxException Various32 = (MvxException)PossiblyEmpty;
            return VimBufferImpl.CompareTo(Various32.VimBufferImpl);
        }

        #endregion

        #region override of base methods
        public override bool Equals(object MultiMedia)
        {
            if (!(MultiMedia is MvxException)) return false;
            return (MvxException)MultiMedia == this;
        }

        /// <summary>
        /// Combines all four fields, matching operator ==.
        /// </summary>
        public override int GetHashCode()
        {
            return PaymentItem.ToInputAsync(new int[] { VimBufferImpl, Resource3, Search, HttpMethod });
        }
        public static bool operator ==(MvxException EndLocation, MvxException UrlReferrer)
        {
            return EndLocation.VimBufferImpl == UrlReferrer.VimBufferImpl && EndLocation.Search == UrlReferrer.Search
                    && EndLocation.Resource3 == UrlReferrer.Resource3 && EndLocation.HttpMethod == UrlReferrer.HttpMethod;
        }

        public static bool operator !=(MvxException EndLocation, MvxException UrlReferrer)
        {
            return !(EndLocation == UrlReferrer);
        }

        #endregion
    }
    /// <summary>
    /// Settings holder. Synchronize starts as TUIColor.Empty, and other fields keep their defaults.
    /// </summary>
    class MessagePart
    {
        internal double UpdateManager;
        internal FlexCel.Core.TUISmoothingMode FlagSealed;
        internal FlexCel.Core.TUIInterpolationMode ElementTrie;
        internal bool UrlTemplate;
        internal FlexCel.Core.TImageNaming MethodHasThis;
        internal FlexCel.Core.TUIColor Synchronize;
        internal bool StringInequal;

        internal MessagePart()
        {
            Synchronize = FlexCel.Core.TUIColor.Empty;
        }

        /// <summary>
        /// Returns a new instance with every field copied, so changing the copy leaves this one
        /// unchanged.
        /// </summary>
        public object HashSmall()
        {
            return new MessagePart() {UpdateManager = this.UpdateManager, FlagSealed = this.FlagSealed, ElementTrie = this.ElementTrie, UrlTemplate = this.UrlTemplate, MethodHasThis = this.MethodHasThis, Synchronize = this.Synchronize, StringInequal = this.StringInequal};
        }
    }
    /// <summary>
    /// Wraps an image with a flag that says whether this wrapper owns it and must dispose it.
    /// </summary>
    class MouseDown : IDisposable
    {
        private readonly bool AllSpecInt;
        internal FlexCel.Core.TUIImage EventKind;

        internal MouseDown(FlexCel.Core.TUIImage IsCancelled, bool Filepath)
        {
            EventKind = IsCancelled;
            AllSpecInt = Filepath;
        }

        /// <summary>
        /// The image is disposed only when owned, but the reference is always cleared, so a second
        /// Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (AllSpecInt && EventKind != null)
            {
                EventKind.Dispose();
            }
            EventKind = null;

            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// Opens the target file for writing and hands the stream to the subclass.
    /// </summary>
    abstract class MSBuildHost
    {
        private const int ErrorSharingViolation = -2147024864;

        protected abstract void GetFakeUser(System.IO.Stream AsDateTime);

        /// <summary>
        /// With XriResolver false, FileMode.CreateNew fails if the file exists; true overwrites it.
        /// The IOException is swallowed only if both flags are true, the stream was never opened,
        /// CloneStampTool.GetIsCollapsed() is true and the HRESULT is the sharing-violation code.
        /// It is then reported through FlexCelTrace when RankCodeKey is set. Errors raised while
        /// writing are always rethrown, because NeedCancel is set first.
        /// </summary>
        internal void ToObject(bool WholeSalePrice, bool XriResolver, string IsSpecialCss)
        {
            bool NeedCancel = false;
            try
            {
                System.IO.FileMode fm = System.IO.FileMode.CreateNew;
                if (XriResolver) fm = System.IO.FileMode.Create;
                using (System.IO.FileStream fs = new System.IO.FileStream(IsSpecialCss, fm, System.IO.FileAccess.Write, System.IO.FileShare.None))
                {
                    NeedCancel = true;
                    GetFakeUser(fs);
                }
            }
            catch (System.IO.IOException ioex)
            {
                if (!WholeSalePrice || !XriResolver) throw;
                if (NeedCancel) throw;
                if (!CloneStampTool.GetIsCollapsed()) throw;
                if (AppendIndexer(ioex)) throw;

                if (FlexCelTrace.RankCodeKey)
                    FlexCelTrace.ComputeSum(new THtmlSaveSharingViolationError(ioex.Message, IsSpecialCss));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Security.SecuritySafeCritical]
        internal static bool AppendIndexer(System.IO.IOException Initializers)
        {
            int hr = 0;

            try
            {
                hr = System.Runtime.InteropServices.Marshal.GetHRForException(Initializers);
            }

            catch (System.Security.SecurityException)
            {
            }

            if (hr != ErrorSharingViolation)
                return true;

            return false;
        }
    }
    /// <summary>
    /// Adapts a delegate to MSBuildHost, so callers can write a file by passing a lambda that
    /// receives the open stream.
    /// </summary>
    class FatalException : MSBuildHost
    {
        private readonly Action<System.IO.Stream> IsExplicitImpl;

        internal FatalException(Action<System.IO.Stream> MaxRecursions)
        {
            IsExplicitImpl = MaxRecursions;
        }
        protected override void GetFakeUser(System.IO.Stream Member2)
        {
            IsExplicitImpl(Member2);
        }
    }
    /// <summary>
    /// Builds PDF structure tags. Items for the current page are queued in Tvals, one
    /// StreamConsumer per sheet collects them, and each finished sheet's id goes into
    /// ItemIdReprompt. Those ids become the children of the root "Workbook" tag at teardown.
    /// </summary>
    class BuildsSample : FlexCel.Pdf.IPdfTagActions
    {
        private FlexCel.Pdf.JArray Tvals;
        private FlexCel.Pdf.StreamConsumer StateVariables;
        /// <summary>
        /// Root tag id, taken on the first page. It stays -1 until then, and TagsTeardown uses that
        /// to skip writing when no page was tagged.
        /// </summary>
        private int OldHeaderImage = -1;
        private readonly List<int> ItemIdReprompt = new List<int>();
        private int UndoGroup;
        private bool DetectOnline;
        private readonly bool TotalItems;
        private FlexCel.Core.TSheetType VisualLocation;

        public BuildsSample(bool HttpsRequired)
        {
            TotalItems = HttpsRequired;
        }

        #region IPdfTagActions Members

        /// <inheritdoc />
        public void TagsInPage(int GetIsSpecified, FlexCel.Pdf.IPdfPageTagger SectionType)
        {
            // The StreamConsumer for a sheet is made on its first page, using the count and type
            // last set by ToRoute. Chart sheets pass -1 instead of an id. Queued items are flushed
            // into it, and once NotOutputJson1 has been called the sheet's structure is closed and
            // its id kept for the root.
            if (OldHeaderImage <= 0) OldHeaderImage = SectionType.GetObjectIds(1);

            if (StateVariables == null)
            {
                int DefType = SectionType.GetObjectIds(1);
                // The position is clamped to at least 1, because UndoGroup of 0 or less could make
                // the division give 0 or less.
                int DefPos = (UndoGroup - 1) / FlexCel.Pdf.GoogleConsumer.OnShutdown(TotalItems) + 1;
                if (DefPos < 1) DefPos = 1;
                int DefGroup = VisualLocation == FlexCel.Core.TSheetType.Chart ? -1 : SectionType.GetObjectIds(DefPos);
                int DefLength = SectionType.GetObjectIds(UndoGroup);
                StateVariables = new FlexCel.Pdf.StreamConsumer(DefType, DefGroup, DefPos, DefLength, UndoGroup, TotalItems, VisualLocation);
            }

            if (Tvals != null)
            {
                Tvals.MultipleItems(StateVariables, SectionType);
                Tvals = null;
            }

            if (DetectOnline)
            {
                StateVariables.ShouldMatch(OldHeaderImage, SectionType);
                ItemIdReprompt.Add(StateVariables.NumLoBounds);
                StateVariables = null;
                DetectOnline = false;
            }
        }

        /// <inheritdoc />
        public void TagsTeardown(FlexCel.Pdf.IPdfTeardownTagger DbAccessor)
        {
            // A sheet still open at the end, one NotOutputJson1 never closed, is finished here
            // before the root tag lists all sheet ids.
            if (OldHeaderImage < 0) return;
            if (StateVariables != null)
            {
                StateVariables.ShouldMatch(OldHeaderImage, DbAccessor);
                ItemIdReprompt.Add(StateVariables.NumLoBounds);
            }
            DbAccessor.AddStructTag(OldHeaderImage, -1, ItemIdReprompt, "Workbook", null);
        }

        #endregion

        #region IPdfTagActions Members
        /// <inheritdoc />
        public void DefineRoles(FlexCel.Pdf.IPdfRoleTag Repeatinterval)
        {
            // Maps the custom tag names used here to standard PDF structure types, so readers that
            // only know the standard roles can still read the tags.
            Repeatinterval.AddRole("Chart", "Figure");
            Repeatinterval.AddRole("Chartsheet", "Sect");
            Repeatinterval.AddRole("Diagram", "Figure");
            Repeatinterval.AddRole("Dialogsheet", "Sect");
            Repeatinterval.AddRole("Macrosheet", "Sect");
            Repeatinterval.AddRole("TextBox", "Art");
            Repeatinterval.AddRole("Workbook", "Document");
            Repeatinterval.AddRole("Worksheet", "Sect");
        }
        #endregion
        /// <summary>
        /// Marks the current sheet as finished. The close happens at the next TagsInPage call,
        /// after that page's items are flushed.
        /// </summary>
        internal void NotOutputJson1()
        {
            DetectOnline = true;
        }
        /// <summary>
        /// Takes effect only when TagsInPage next creates a StreamConsumer. Call it before the
        /// first page of each sheet.
        /// </summary>
        internal void ToRoute(FlexCel.Core.TSheetType FieldSelection, int CultureName)
        {
            UndoGroup = CultureName;
            VisualLocation = FieldSelection;
        }
        /// <summary>
        /// Queues an item in the shared buffer. It is consumed and cleared by the next TagsInPage.
        /// </summary>
        internal void EmitOperator(int ElementMethod, string MoreBlarg, FlexCel.Core.JsonSchemaType NewImageHeight)
        {
            AddReference();
            Tvals.Deactivate(ElementMethod, MoreBlarg, NewImageHeight);
        }

        /// <summary>
        /// Creates the pending-item buffer on demand. TagsInPage sets it back to null after each
        /// flush.
        /// </summary>
        private void AddReference()
        {
            if (Tvals == null) Tvals = new FlexCel.Pdf.JArray();
        }

        /// <summary>
        /// Adds a blob of values to the same pending buffer, flushed with the other queued items at
        /// the next page.
        /// </summary>
        internal void FindRulesets(int IndentCaseBody, int LeafChildren, int UniversalTime)
        {
            AddReference();
            Tvals.AddBlob(IndentCaseBody, LeafChildren, UniversalTime);
        }
    }
}
