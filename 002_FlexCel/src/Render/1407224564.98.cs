/*
 * Holds the per-export state for rendering a sheet range and the lookup tables built before
 * writing cells. AssemblyToken bundles the workbook, target name, sheet, ranges and a
 * StatementList. The StatementList creates its tables and takes its IndentType from the CSS
 * information it receives or creates. Future and MultiFn index cell data by a long key built by
 * LeafReal64.IndentLine from a row and a column. IndentType gives each distinct cell format one
 * FileWrapper, using MvxWpfSetup to decide which formats count as equal, and gives equal CantClose
 * strings one shared number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Carries the inputs of one export: workbook, file name, sheet number, ranges, the shared
    /// StatementList and a flag.
    /// </summary>
    internal class AssemblyToken
    {
        internal ExcelFile CreationDate;
        internal int Pushr4;

        internal TXlsCellRange[] StandardValues;
        internal StatementList CorFunction;

        internal string Negation;
        internal bool StatCount;

     
        internal AssemblyToken(ExcelFile _xls, string _fileName, int _sheet, TXlsCellRange[] _ranges, StatementList _exportData, bool _option)
        {
            this.CreationDate = _xls;
            this.Negation = _fileName;
            this.Pushr4 = _sheet;
            this.StandardValues = _ranges;
            this.CorFunction = _exportData;
            this.StatCount = _option;
        }

        /// <summary>
        /// The HelpOption is built from the writer passed in and the stored file name, so the name
        /// must be set before this call.
        /// </summary>
        internal HelpOption ParseName(TextWriter gridTextWriter)
        {
            HelpOption resultPageHelp = new HelpOption(gridTextWriter, Negation);
            return resultPageHelp;
        }
    
    }
    /// <summary>
    /// Shared tables for one export, created empty here and filled later through their own methods.
    /// </summary>
    internal class StatementList
    {
        internal Future StateMouseOver;
        internal AnnotationList StopReading;
        internal ScriptConsole MfcIndex;
        internal MultiFn TokenCookieKey;
        internal UsingScope KeyFilter;
        internal IndentType WrappedCommand;
        internal TCssInformation BaseTp;
        internal TSheetSelector StreamAndCsv;

        internal IHtmlFontEvent RoundtripKind;
        internal TUIColor Detail;

        internal GradientType Flash;
        internal UpdateQuery Contains;

        



        public StatementList(TCssInformation _css, TSheetSelector _sheetSelector, IHtmlFontEvent _fontEvent, TUIColor _backgroundColor)
        {
            this.StreamAndCsv = _sheetSelector;
            this.StateMouseOver = new Future();
            this.StopReading = new AnnotationList();
            this.MfcIndex = new ScriptConsole();
            this.TokenCookieKey = new MultiFn();
            this.KeyFilter = new UsingScope();

            this.RoundtripKind = _fontEvent;
            // With no CSS information passed, a default one is built from two nulls, so BaseTp and
            // WrappedCommand are never null after the constructor.
            if (_css == null)
                BaseTp = new TCssInformation(null, null);
            else
                BaseTp = _css;

            // WrappedCommand is the same IndexType object as the CSS information's AttemptTwice,
            // so formats registered through either reference land in one table.
            this.WrappedCommand = BaseTp.AttemptTwice;

            this.Detail = _backgroundColor;

        }
    }

    /// <summary>
    /// Plain record of values for one image or hotspot; the constructor copies each argument into
    /// one field. _hotSize goes to Template and _customRotate to NoGrip.
    /// </summary>
    internal class PredefinedType
    {
        internal int FileNames;
        internal int OrderedStage;

        internal int Horizontal;
        internal int ThreadPattern;

        internal string Processors; 

        internal bool HistoryPointer;
        internal bool ParentHost;

        internal int HttpForm;
        internal TUISize PARTIAL;

        internal TUIRectangle NoGrip;
        internal TPointF Template;

        internal string DockBarTop;
        internal string BaseComparer;

        internal int CurrentSchema;
        internal THtmlImageFormat ContentCanvas;
        internal string PluginName;

    
        internal PredefinedType(int _locationFormat, int _coords, int _px, int _py, string _shape, bool _useMap,
           bool _isHotspot, int _index, TUISize _origSize, TPointF _hotSize, TUIRectangle _customRotate, 
            string _overSrc, string _hrefParameters, int _mouseOverIndex, THtmlImageFormat _imageFormat,
            string _filename)
            {
                FileNames = _locationFormat;
                OrderedStage = _coords;
                Horizontal = _px;
                ThreadPattern = _py;

                Processors = _shape;

                HistoryPointer = _useMap;
                ParentHost = _isHotspot;

                HttpForm = _index;
                PARTIAL = _origSize;

                NoGrip = _customRotate;
                Template = _hotSize;

                DockBarTop = _overSrc;
                BaseComparer = _hrefParameters;
                CurrentSchema = _mouseOverIndex;
                this.ContentCanvas = _imageFormat;
                this.PluginName = _filename;
            }
    }

    /// <summary>
    /// Maps a cell key to every PredefinedType attached to that cell, in the order they were added.
    /// </summary>
    internal class Future : System.Collections.Generic.Dictionary<long, PredefinedType[]>
    {
        /// <summary>
        /// Appends by copying into an array one element longer. For example, a key holding 2
        /// entries gets a new array of 3 with PostField last. A key not yet present gets a
        /// one-element array.
        /// </summary>
        public void EmitGetVar(int LineId, int Upsert, PredefinedType PostField)
        {
            long k = LeafReal64.IndentLine(LineId, Upsert);
            PredefinedType[] preds;
            if (this.TryGetValue(k, out preds))
            {
                PredefinedType[] resp = new PredefinedType[preds.Length + 1];
                Array.Copy(preds, 0, resp, 0, preds.Length);
                resp[preds.Length] = PostField;
                preds = resp;
            }
            else
            {
                preds = new PredefinedType[1];
                preds[0] = PostField;
            }

            this[k] = preds;
        }

        /// <summary>
        /// Scans a block of Visitor rows by InSend columns starting at (IsImport, JobInstance). The
        /// result array is allocated only when the first hit is found. With no hits, or with zero
        /// rows or columns, it stays null and the method returns false.
        /// </summary>
        public bool PutBlockAsync(int IsImport, int JobInstance, int Visitor, int InSend, out PredefinedType[,][] IsInstance)
        {
            IsInstance = null;

            for (int i = 0; i < Visitor; i++)
                for (int j = 0; j < InSend; j++)
                {
                    PredefinedType[] preds;
                    if (this.TryGetValue(LeafReal64.IndentLine(IsImport + i, JobInstance + j), out preds))
                    {
                        if (IsInstance == null)
                            IsInstance = new PredefinedType[Visitor, InSend][];

                        // Indices are relative to the block start; for example a hit at
                        // (IsImport+1, JobInstance+2) is stored at [1, 2], and cells without
                        // entries stay null.
                        IsInstance[i, j] = preds;
                    }
                }

            return (IsInstance != null);
        }
    }

    /// <summary>
    /// Plain record of a result's number, count, text, anchoring flag, image format and URL text.
    /// </summary>
    internal class SnippetType
    {
        internal int CallVirt;
        internal int Maximize;

        internal string Decimal64;
        internal string ErrorCodeQuery;

        internal bool ConversionDict; 

        internal THtmlImageFormat ModifierMask;


        internal SnippetType(int _resultID, int _numResults, string _resultText, bool _anchored, THtmlImageFormat _imageFormat, string _urlText)
        {
            CallVirt = _resultID;
            Maximize = _numResults;

            Decimal64 = _resultText;
            ConversionDict = _anchored;


            ModifierMask = _imageFormat;
            ErrorCodeQuery = _urlText;

        }
    }

    /// <summary>
    /// Plain record of header or footer content, its position, merge flag, image format and URL.
    /// </summary>
    internal class MediumNode
    {
        internal THeaderAndFooterPos Decorator;
        internal string CurrentList;

        internal string LiteralDate;
        internal bool NullableRole;
        internal THtmlImageFormat Feature;


        internal MediumNode(THeaderAndFooterPos _position, string _content, bool _merged, THtmlImageFormat _imageFormat, string _url)
        {
            this.Decorator = _position;
            this.CurrentList = _content;
            this.NullableRole = _merged;
            this.Feature = _imageFormat;
  
            // The URL is stored separately from the content, in LiteralDate.
            LiteralDate = _url;
        }
    }

    /// <summary>
    /// Maps a cell key to the 1-based hyperlink index whose range starts at that cell.
    /// </summary>
    internal class MultiFn : Dictionary<long, int>
    {
        internal void GenerateKind(ExcelFile xls, TXlsCellRange range)
        {
            // Runs from the last hyperlink down to 1. When two hyperlinks start on the same cell,
            // the lower index is written last and wins.
            for (int i = xls.HyperLinkCount; i > 0; i--)
            {
                TXlsCellRange r = xls.GetHyperLinkCellRange(i);
                // Only the top-left corner is tested, so a hyperlink that begins outside the range
                // but covers part of it is not recorded.
                if (r.Top >= range.Top && r.Top <= range.Bottom && r.Left >= range.Left && r.Left <= range.Right)
                {
                    this[LeafReal64.IndentLine(r.Top, r.Left)] = i;
                }
            }
        }
    }

    /// <summary>
    /// Caches formats for output. uiControls holds one FileWrapper per format under the MvxWpfSetup
    /// comparer, elementCache holds the resolved family per font, and fontIndex holds a number per
    /// distinct CantClose string.
    /// </summary>
    internal class IndentType
    {
        private Dictionary<TFlxFormat, FileWrapper> uiControls;
        private Dictionary<TFlxFont, string> elementCache;
        private Dictionary<string, int> fontIndex;

        internal IndentType()
        {
            this.uiControls = new Dictionary<TFlxFormat, FileWrapper>(new MvxWpfSetup());
            this.elementCache = new Dictionary<TFlxFont, string>();
            this.fontIndex = new Dictionary<string, int>();

        }

        public void AlreadyTracked(ExcelFile Xls, IHtmlFontEvent FontEvent, TFlxFormat Fmt, TUIColor ParentColor)
        {
            // Formats that the comparer considers equal to one already registered are skipped, so
            // the first format seen decides the FileWrapper.
            if (this.uiControls.ContainsKey(Fmt)) return;

            string fontFamily;
            if (!elementCache.TryGetValue(Fmt.Font, out fontFamily))
            {
                string emsPrint = Fmt.Font.Name;
                string cssFontFamily = emsPrint;
                // Names with a space are wrapped in single quotes, for example Times New Roman
                // becomes 'Times New Roman'. A null name passes through unchanged.
                if (emsPrint != null && emsPrint.IndexOf(' ') >= 0) cssFontFamily = "'" + emsPrint + "'";
                HtmlFontEventArgs e = new HtmlFontEventArgs(Xls, Fmt.Font, cssFontFamily);
                // The event may replace the family text. Its result is cached per font, so the
                // event fires at most once per font.
                if (FontEvent != null) FontEvent.DoHtmlFont(e);
                fontFamily = e.FontFamily;
                elementCache.Add(Fmt.Font, fontFamily);
            }
            // The current fontIndex count is passed before any add, so a new string receives the
            // next number, starting at 0.
            FileWrapper f = new FileWrapper(Xls, Fmt, this.fontIndex.Count, fontFamily, ParentColor);

            int ind;
            // A CantClose string seen before reuses its stored number, so formats that produce the
            // same string share one entry.
            if (this.fontIndex.TryGetValue(f.CantClose, out ind))
            {
                f.RemoveButton = ind;
            }
            else
            {
                this.fontIndex.Add(f.CantClose, f.RemoveButton);
            }
            this.uiControls.Add(Fmt, f);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a format not yet passed to AlreadyTracked; TryGetHistory
        /// is the non-throwing form.
        /// </summary>
        public FileWrapper this[TFlxFormat fmt]
        {
            get
            {
                return this.uiControls[fmt];
            }

        }

        internal bool TryGetHistory(TFlxFormat fmt, out FileWrapper result)
        {
            return this.uiControls.TryGetValue(fmt, out result);
        }

        /// <summary>
        /// Number of distinct CantClose strings registered so far.
        /// </summary>
        internal int DelegateToken
        {
            get
            {
                return (this.fontIndex.Count);
            }
        }
        public IEnumerable<string> MapPath
        {
            get
            {
                return this.fontIndex.Keys;
            }

        }

        /// <summary>
        /// Throws KeyNotFoundException when the string was never registered.
        /// </summary>
        internal int OnCreated(string cssClass)
        {
            return fontIndex[cssClass];
        }
    }

    /// <summary>
    /// Treats two formats as equal when the visible fill, font and alignment match. Any other
    /// TFlxFormat members are ignored.
    /// </summary>
    internal class MvxWpfSetup : IEqualityComparer<TFlxFormat>
    {
        public bool Equals(TFlxFormat x, TFlxFormat y)
        {
            // For a solid fill only the foreground colour matters. For other fills, both must be
            // None or both not None, and the background colours must match. Two different
            // non-solid patterns with the same background colour therefore count as equal.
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
        public int GetHashCode(TFlxFormat fmt)
        {
            // Hashes the same fill colour that Equals compares, FgColor for solid and BgColor
            // otherwise, so equal formats always hash alike.
            int fillColor = fmt.FillPattern.Pattern == TFlxPatternStyle.Solid ? fmt.FillPattern.FgColor : fmt.FillPattern.BgColor;
            return AXUtilities.SpecAdd(new object[] { fillColor, fmt.Font.Color, fmt.Font.Size20, (int)fmt.Font.Style,
                fmt.Font.Name, (int)fmt.HAlignment, (int)fmt.VAlignment, fmt.WillWrap});
        }
    }
}
