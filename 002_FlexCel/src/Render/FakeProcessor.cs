using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

#if (COMPACTFRAMEWORK || SILVERLIGHT)
using MissingMemberException = System.MissingFieldException;
#endif

#if MONOTOUCH
using FlexCel.MonoTouch;
#elif COCOA
using FlexCel.Cocoa;
#elif MONODROID
using FlexCel.MonoDroid;
#elif SILVERLIGHT
using FlexCel.Silverlight;
#elif BUILDXLFLASHRENDER || BUILDXLSVGRENDER || BUILDXLWPFRENDER
using System.Windows;
using FileAccess = System.IO.FileAccess;
using FlexCel.Dds;
using System.Windows.Threading;
using FlexCel.Xlsx;
#else
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
#endif

namespace FlexCel.Render
{
    class FakeProcessor
    {
        internal MvxReference Register;

        internal FakeOutputNode NotResolved;

        internal PTableHeader CallConvMask;

        internal JToken Release;

        internal IsPixel DatabaseName;
        internal BitVector16 Reflect;
        internal TCssInformation IsRolledBack;

        internal TSheetSelector IsLink;
        internal IHtmlFontEvent Deleted;
        internal TUIColor UpdateInterval;
        internal FieldProps StartTime;

        internal RunProjections NoPeriod;

        internal RopeCacheEntry Rolling;

        public FakeProcessor(TCssInformation cellXfList, TSheetSelector wbGlobals, IHtmlFontEvent onMissingFont, TUIColor gridLineColor)
        {
            this.IsLink = wbGlobals;
            this.Register = new MvxReference();
            this.NotResolved = new FakeOutputNode();
            this.CallConvMask = new PTableHeader();
            this.Release = new JToken();
            this.DatabaseName = new IsPixel();
            this.Deleted = onMissingFont;

            if (cellXfList == null)
                this.IsRolledBack = new TCssInformation(null, null);
            else
                this.IsRolledBack = cellXfList;

            this.Reflect = this.IsRolledBack.CtorReader;
            this.UpdateInterval = gridLineColor;
            this.StartTime = new FieldProps();
        }
    }

    class ArraySeq_int
    {
        internal int PatchString;
        internal int NodeId;
        internal int ResourceVersion;
        internal int AutoLoader;
        internal string ErrorLog;
        internal bool ContextFirst;
        internal bool AsBoolean;
        internal int MatchId;

        internal TUISize PathBad;
        internal TUIRectangle NameBad;
        internal TPointF RadiusBottomright;
        internal string SavedPath;
        internal string FileEntry;
        internal string SeatTypeId;
        internal int IsSameAsCache;
        internal THtmlImageFormat BoolNull;
        internal string CryptoId;

        internal ArraySeq_int(int source, int target, int formatX, int formatY, string fgColor, bool isNull,
            bool sourceIsNull, int scriptRelation,
            TUISize pathBad, TPointF radiusBottomright, TUIRectangle nameBad,
            string savedPath, string enforceMask, string sourcePath,
            int indexForeign, THtmlImageFormat boolNull, string cryptoId)
        {
            this.PatchString = source;
            this.NodeId = target;
            this.ResourceVersion = formatX;
            this.AutoLoader = formatY;
            this.ErrorLog = fgColor;
            this.ContextFirst = isNull;
            this.AsBoolean = sourceIsNull;
            this.MatchId = scriptRelation;

            this.PathBad = pathBad;
            this.NameBad = nameBad;
            this.RadiusBottomright = radiusBottomright;
            this.SavedPath = savedPath;
            this.FileEntry = enforceMask;
            this.SeatTypeId = sourcePath;
            this.IsSameAsCache = indexForeign;
            this.BoolNull = boolNull;
            this.CryptoId = cryptoId;
        }
    }

    class MvxReference : Dictionary<long, ArraySeq_int[]>
    {
        public void LoggerTest(int row, int col, ArraySeq_int info)
        {
            long pos = PausedReason.ToDictionaries(row, col);

            ArraySeq_int[] current;
            if (base.TryGetValue(pos, out current))
            {
                ArraySeq_int[] arr = new ArraySeq_int[current.Length + 1];
                Array.Copy(current, 0, arr, 0, current.Length);
                arr[current.Length] = info;
                current = arr;
            }
            else
            {
                current = new ArraySeq_int[1];
                current[0] = info;
            }

            base[pos] = current;
        }

        public bool TestOneAddress(int row, int col, int rowCount, int columnCount, out ArraySeq_int[,][] arr)
        {
            arr = null;
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    ArraySeq_int[] current;
                    if (base.TryGetValue(PausedReason.ToDictionaries(row + i, col + j), out current))
                    {
                        if (arr == null) arr = new ArraySeq_int[rowCount, columnCount][];
                        arr[i, j] = current;
                    }
                }
            }

            return arr != null;
        }
    }
    class FieldProps
    {
        private Dictionary<int, bool> rows = new Dictionary<int, bool>();

        public FieldProps()
        {
        }

        internal bool ValidateMonth(int sheetIndex, int rowCount)
        {
            for (int i = 0; i < rowCount; i++)
            {
                if (!rows.ContainsKey(sheetIndex + i))
                {
                    if (rowCount == 1) rows.Add(sheetIndex, true);

                    return false;
                }
            }

            return true;
        }
    }
    class AssignSeat
    {
        internal int MatchId;
        internal int Properties;
        internal string ResourceUri;
        internal string SeatTypeId;
        internal bool IsElementEnd;
        internal THtmlImageFormat BoolNull;

        internal AssignSeat(int matchId, int properties, string resourceUri, bool isElementEnd, THtmlImageFormat boolNull, string seatTypeId)
        {
            this.MatchId = matchId;
            this.Properties = properties;
            this.ResourceUri = resourceUri;
            this.IsElementEnd = isElementEnd;
            this.BoolNull = boolNull;
            this.SeatTypeId = seatTypeId;
        }
    }
    class FakeOutputNode : List<AssignSeat>
    {
        public FakeOutputNode()
        {
        }
    }

    class PTableHeader : List<FormatFlags>
    {

        public PTableHeader()
        {
        }
    }

    class JToken : Dictionary<long, int>
    {
        private HashSet<TCellAddress> happyPafCounter = new HashSet<TCellAddress>();
        private HashSet<string> case_oneof = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public JToken()
        {
        }

        internal void AppendText(ExcelFile xls, TXlsCellRange tableRange)
        {
            string currentSheet = xls.SheetName;
            for (int i = xls.HyperLinkCount; i > 0; i--)
            {
                TXlsCellRange r = xls.GetHyperLinkCellRange(i);
                if (r.Top >= tableRange.Top && r.Top <= tableRange.Bottom && r.Left >= tableRange.Left && r.Left <= tableRange.Right)
                {
                    base[PausedReason.ToDictionaries(r.Top, r.Left)] = i;
                }

                ReadFromXml(xls, i, currentSheet);
            }

            ExcelFile lightXls = xls.LightClone();
            for (int i = 1; i <= lightXls.SheetCount; i++)
            {
                if (i == xls.ActiveSheet) continue;
                lightXls.ActiveSheet = i;
                for (int j = lightXls.HyperLinkCount; j > 0; j--)
                {
                    ReadFromXml(lightXls, j, currentSheet);
                }
            }
        }

        private void ReadFromXml(ExcelFile xls, int hyperLink, string currentActiveSheet)
        {
            THyperLink h = xls.GetHyperLink(hyperLink);
            if (h.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(h.TextMark))
            {
                TCellAddress cell = new TCellAddress();
                if (cell.TrySetCellRef(h.TextMark))
                {
                    if(string.Equals(cell.Sheet, currentActiveSheet, StringComparison.OrdinalIgnoreCase))
                        happyPafCounter.Add(new TCellAddress(cell.Sheet.ToUpperInvariant(), cell.Row, cell.Col, false, false));
                }
                else
                {
                    string key, tableName;
                    if (TestAddSet(xls, h.TextMark, out key, out tableName))
                        case_oneof.Add(key);
                }
            }
        }

        internal bool GetMantissa(TCellAddress cell)
        {
            return happyPafCounter.Contains(cell);
        }

        private static string MultipleTags(string id)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < id.Length; i++)
            {
                char c = id[i];
                if (c >= '0' && c <= '9') sb.Append(c);
                else if (c >= 'A' && c <= 'Z') sb.Append(c);
                else if (c >= 'a' && c <= 'z') sb.Append(c);
                else if (c == '_')
                {
                    sb.Append("__");
                }
                else
                {
                    sb.Append("_");
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (UInt16)c);
                    sb.Append("_");
                    continue;
                }
            }
            return sb.ToString();
        }

        internal static string CanUse(string sheetName, string tableName)
        {
            return MultipleTags(sheetName) + "-" + MultipleTags(tableName);
        }

        internal static string LoadGuidStream(string sheetName, int row, int column)
        {
            return MultipleTags(sheetName) + "-" + TCellAddress.EncodeColumn(column) +  row.ToString(CultureInfo.InvariantCulture);
        }


        internal bool HandleSkip(string sheetName, string cellReference)
        {
            return this.case_oneof.Contains(CanUse(sheetName, cellReference));
        }

        internal bool TestAddSet(ExcelFile xls, string address, out string result, out string sheet)
        {
            sheet = string.Empty;
            result = null;
            string col;

            if (!TCellAddress.TryParseSheet(address, out sheet, out col)) return false;
            TXlsNamedRange nr;
            if (string.IsNullOrEmpty(sheet))
            {
                nr = xls.GetNamedRange(col, -1, xls.ActiveSheet);
                if (nr == null) nr = xls.GetNamedRange(col, -1, 0);
            }
            else
            {
                int sheetIndex = xls.GetSheetIndex(sheet, false);
                if (sheetIndex < 1 || sheetIndex > xls.SheetCount) return false;
                nr = xls.GetNamedRange(col, -1, sheetIndex);
            }

            if (nr == null) return false;

            if (nr.SheetIndex < 1 || nr.SheetIndex > xls.SheetCount) return false;
            sheet = xls.GetSheetName(nr.SheetIndex);
            result = CanUse(sheet, col);
            return true;
        }
    }

    class RopeCacheEntry : Dictionary<FakeResolver, TXlsNamedRange[]>
    {
        public RopeCacheEntry()
        {
        }

        /// <summary>
        /// Collects the non built-in named ranges of xls, grouped by sheet and top-left cell.
        /// </summary>
        /// <param name="xls">The workbook to reload.</param>
        internal void Reload(ExcelFile xls)
        {
            for (int i = xls.NamedRangeCount; i > 0; i--)
            {
                TXlsNamedRange nr = xls.GetNamedRange(i);
                if (!nr.BuiltIn && nr.SheetIndex > 0) //nr.SheetIndex may actually be (-1) on some defined names.
                {
                    FakeResolver outIndex = new FakeResolver(nr.SheetIndex, nr.Top, nr.Left);
                    TXlsNamedRange[] ranges;

                    if (base.TryGetValue(outIndex, out ranges))
                    {
                        Array.Resize<TXlsNamedRange>(ref ranges, ranges.Length + 1);
                        ranges[ranges.Length - 1] = nr;
                        base[outIndex] = ranges;
                    }
                    else
                    {
                        base[outIndex] = new TXlsNamedRange[] { nr };
                    }
                }
            }
        }
    }
    class BitVector16
    {
        Dictionary<double, Dictionary<TFlxFormat, ArgumentHelper>> formatsByScale;
        Dictionary<TFlxFont, string> fontFamilies;
        Dictionary<string, int> classPositions;

        internal BitVector16()
        {
            this.formatsByScale = new Dictionary<double, Dictionary<TFlxFormat, ArgumentHelper>>();
            this.fontFamilies = new Dictionary<TFlxFont, string>();
            this.classPositions = new Dictionary<string, int>();
        }

        public void CreateAsync(ExcelFile excelFile, IHtmlFontEvent onMissingFont, TFlxFormat iFormat, TUIColor autoColor, double documentResolutionScale)
        {
            Dictionary<TFlxFormat, ArgumentHelper> dic;
            if (!formatsByScale.TryGetValue(documentResolutionScale, out dic))
            {
                dic = new Dictionary<TFlxFormat, ArgumentHelper>(new JsonMode());
                formatsByScale.Add(documentResolutionScale, dic);
            }

            if (dic.ContainsKey(iFormat)) return;

            string newFontName;
            TFlxFormat newFormat = iFormat;

            if (!fontFamilies.TryGetValue(iFormat.Font, out newFontName))
            {
                string fontName = iFormat.Font.Name;
                string fontNameEq = fontName;
                if (fontName != null && fontName.IndexOf(' ') >= 0)
                {
                    fontNameEq = "'" + fontName + "'";
                }
                newFormat = (TFlxFormat)iFormat.Clone();
                HtmlFontEventArgs e = new HtmlFontEventArgs(excelFile, newFormat.Font, fontNameEq);
                if (onMissingFont != null) onMissingFont.DoHtmlFont(e);
                newFontName = e.FontFamily;
                fontFamilies.Add(iFormat.Font, newFontName);
            }

            ArgumentHelper sch = new ArgumentHelper(excelFile, newFormat, classPositions.Count, newFontName, autoColor, documentResolutionScale);
            int sameClassPos;
            if (classPositions.TryGetValue(sch.ClassName, out sameClassPos))
            {
                sch.CompPos = sameClassPos;
            }
            else
            {
                classPositions.Add(sch.ClassName, sch.CompPos);
            }

            dic.Add(iFormat, sch);
        }

        internal bool SetChildByRole(TFlxFormat iFormat, double documentResolutionScale, out ArgumentHelper result)
        {
            Dictionary<TFlxFormat, ArgumentHelper> dic;
            if (!formatsByScale.TryGetValue(documentResolutionScale, out dic))
            {
                result = new ArgumentHelper();
                return false;
            }

            return dic.TryGetValue(iFormat, out result);
        }

        internal int ToolLayer
        {
            get { return this.classPositions.Count; }
        }

        public IEnumerable<string> TypeAttr
        {
            get { return this.classPositions.Keys; }
        }

        internal int BuildRequest(string className)
        {
            return this.classPositions[className];
        }

        public ArgumentHelper this[TFlxFormat style, double documentResolutionScale]
        {
            get
            {
                return this.formatsByScale[documentResolutionScale][style];
            }
        }
    }

    class JsonMode : IEqualityComparer<TFlxFormat>
    {
        public JsonMode()
        {
        }

        #region IEqualityComparer<TFlxFormat> Members

        public bool Equals(TFlxFormat x, TFlxFormat y)
        {
            if (x.FillPattern.Pattern == TFlxPatternStyle.Solid)
            {
                if (y.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
                if (x.FillPattern.FgColor != y.FillPattern.FgColor) return false;
            }
            else
            {
                if (y.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
                if ((x.FillPattern.Pattern == TFlxPatternStyle.None) != (y.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
                if (x.FillPattern.BgColor != y.FillPattern.BgColor) return false;
            }

            if (x.Font.Color != y.Font.Color) return false;
            if (x.Font.Size20 != y.Font.Size20) return false;
            if (x.Font.Style != y.Font.Style) return false;
            if (x.Font.Name != y.Font.Name) return false;

            if (x.HAlignment != y.HAlignment) return false;
            if (x.VAlignment != y.VAlignment) return false;
            if (x.WillWrap != y.WillWrap) return false;

            return true;
        }

        public int GetHashCode(TFlxFormat obj)
        {
            return HtmlTagOutput.ViewEngines(obj.FillPattern.Pattern == TFlxPatternStyle.Solid ? obj.FillPattern.FgColor : obj.FillPattern.BgColor,
                obj.Font.Color, obj.Font.Size20, (int)obj.Font.Style, obj.Font.Name,
                (int)obj.HAlignment, (int)obj.VAlignment, obj.WillWrap);
        }

        #endregion
    }

    struct ArgumentHelper : IComparable
    {
        internal int CompPos; //this is a number that identifies the class css uniquely.
        internal string ClassName;

        public ArgumentHelper(ExcelFile workbook, TFlxFormat format, int writerNum, string fontName, TUIColor autoColor, double documentResolutionScale)
        {
            CompPos = writerNum;
            ClassName = AtomDollar1(workbook, format, fontName, autoColor, documentResolutionScale);
        }

        internal static string AtomDollar1(ExcelFile workbook, TFlxFormat format, string fontName, TUIColor autoColor, double documentResolutionScale)
        {
            StringBuilder sb = new StringBuilder();

            if (format.FillPattern.Pattern == TFlxPatternStyle.Solid)
            {
                AsExpando(workbook, format.FillPattern.FgColor, sb, autoColor);
            }
            else if (format.FillPattern.Pattern == TFlxPatternStyle.None)
            {
                if (!autoColor.IsEmpty) AsExpando(workbook, TExcelColor.Automatic, sb, autoColor);
            }
            else
            {
                AsExpando(workbook, format.FillPattern.BgColor, sb, autoColor);
            }

            GetPointer(sb, "  color:" + UpdateHelper.CreateHost(workbook, format.Font.Color, Colors.Black) + ";");
            sb.Append("  font-size:");
            sb.Append((format.Font.Size20 / 20d * documentResolutionScale).ToString("0.#", CultureInfo.InvariantCulture));
            GetPointer(sb, "pt;");

            string fontStyle = (format.Font.Style & TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
            GetPointer(sb, "  font-weight:" + fontStyle + ";");

            string italicStyle = (format.Font.Style & TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
            GetPointer(sb, "  font-style:" + italicStyle + ";");

            GetPointer(sb, "  font-family:" + fontName + ";");

            string textAlign = "left";
            switch (format.HAlignment)
            {
                case THFlxAlignment.general:
                    break;
                case THFlxAlignment.left:
                    textAlign = "left";
                    break;
                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    textAlign = "center";
                    break;
                case THFlxAlignment.right:
                    textAlign = "right";
                    break;
                case THFlxAlignment.fill:
                case THFlxAlignment.justify:
                case THFlxAlignment.distributed:
                    textAlign = "justify";
                    break;
            }
            GetPointer(sb, "  text-align:" + textAlign + ";");

            string vAlign = "top";
            switch (format.VAlignment)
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
            GetPointer(sb, "  vertical-align:" + vAlign + ";");
            string wrap = format.WillWrap ? "normal" : "nowrap";
            GetPointer(sb, "  white-space:" + wrap + ";");

            GetPointer(sb, " }");

            return sb.ToString();
        }

        private static void AsExpando(ExcelFile workbook, TExcelColor alpha, StringBuilder sb, TUIColor automatic)
        {
            TUIColor color = alpha.ToColor(workbook, automatic);

            if (color.IsEmpty) return;


            GetPointer(sb, "  background-color:" + THtmlColors.GetColor(color) + ";");
        }

        private static void GetPointer(StringBuilder sb, string output)
        {
            sb.Append(output);
            sb.Append("\r\n");
        }

        public int CompareTo(object obj)
        {
            if (!(obj is ArgumentHelper)) return -1;
            ArgumentHelper sch = (ArgumentHelper)obj;
            return string.Compare(ClassName, sch.ClassName, StringComparison.Ordinal);
        }
    }



    #pragma warning disable 1591
    class RunProjections
    {
        internal Dictionary<int, Preferences> MethodMap;

        internal RunProjections()
        {
            this.MethodMap = new Dictionary<int, Preferences>();
        }

        internal void FinalCleanup(int firstRowOut, int firstColOut, int lastRowOut, int lastColOut)
        {
            if (lastRowOut < firstRowOut || lastColOut < firstColOut) return;
            if (firstRowOut == lastRowOut && firstColOut == lastColOut) return;

            MyWrapper p = new MyWrapper(firstRowOut, firstColOut, lastRowOut, lastColOut);
            ReadConstant(p);
        }

        private bool RawChildValues(int currentRow, out Preferences xlArea)
        {
            return this.MethodMap.TryGetValue(currentRow, out xlArea);
        }

        private void ReadConstant(MyWrapper p)
        {
            MyWrapper oldP;
            do
            {
                oldP = p;

                for (int row = p.WindowState; row <= p.ActiveObjects; row++)
                {
                    Preferences xlArea;
                    if (!RawChildValues(row, out xlArea))
                    {
                        xlArea = new Preferences();
                        MethodMap.Add(row, xlArea);
                    }

                    xlArea.GetFrameType(ref p);
                }
            } while (oldP != p);
        }

        internal TXlsCellRange UnsafePeek(int row, int col)
        {
            Preferences xlArea;
            if (!RawChildValues(col, out xlArea)) return new TXlsCellRange(row, col, row, col);
            return xlArea.AlterChain(row, col);
        }
    }
    
    class BsonString : ICloneable
    {
        internal double BuffPosition;

        internal TUISmoothingMode FireMethod;

        internal TUIInterpolationMode Paths;

        internal bool TableCryptoKey;
        internal TImageNaming IgnoredField;

        internal TUIColor ForceLogLevel;

        internal bool IdPropertyName;
        internal BsonString()
        {
            this.ForceLogLevel = TUIColor.Empty;
        }

        #region ICloneable Members

        public object Clone()
        {
            return new BsonString()
            {
                BuffPosition = this.BuffPosition,
                FireMethod = this.FireMethod,
                Paths = this.Paths,
                TableCryptoKey = this.TableCryptoKey,
                IgnoredField = this.IgnoredField,

                ForceLogLevel = this.ForceLogLevel,

                IdPropertyName = this.IdPropertyName
            };
        }

        #endregion
    }

    class AssemblyInfo : IDisposable
    {
        bool ShouldDispose;
        internal TUIImage MapSize;

        internal AssemblyInfo(TUIImage stampTo, bool cropIntoPieces)
        {
            this.MapSize = stampTo;
            this.ShouldDispose = cropIntoPieces;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (ShouldDispose && this.MapSize != null) MapSize.Dispose();
            MapSize = null;
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
