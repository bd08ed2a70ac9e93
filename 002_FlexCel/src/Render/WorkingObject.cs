/*
 * Supports HTML export by holding per-export state and turning cell formats into CSS. GsaslContext
 * bundles the collections and settings one export shares, including a RestFn that caches CSS style
 * blocks by zoom level and format. RestFn gives each distinct block text one index, which it
 * reuses when two formats produce the same text. EventMapTable.DrawEllipse builds those blocks
 * from a format's fill, font, alignment and wrap settings. CustomMap records rectangular cell
 * ranges per row so a range can later be found from a cell. JsonCodec and its subclasses write an
 * image, or any stream content, to a file and can tolerate one specific IOException when
 * overwriting.
 */
namespace FlexCel.Render
{
    internal class GsaslContext
    {
        public GsaslContext(TCssInformation ForShort, TSheetSelector SOption, FlexCel.Core.IHtmlFontEvent AccountHref, FlexCel.Core.TUIColor SubElementName)
        {
            Network = SOption;
            Iscarded = new KeySeq();
            AvailablePorts = new SqlObservable();
            IsKeywordRole = new Examples();
            Resource2 = new MenuButton();

            Atypes = new AXmlObject();

            BOOLEAN = AccountHref;

            if (ForShort == null)
            {
                BaseComparer = new TCssInformation(null, null);
            }
            else
            {
                BaseComparer = ForShort;
            }
            // The style cache is taken from BaseComparer rather than created here, so this context
            // and the CSS information object work on the same RestFn instance.
            InvertColors = BaseComparer.PhoneNumbers;
            ReadInsights = SubElementName;
            NumRefires = new IgeMacMenu();
        }


        internal KeySeq Iscarded;
        internal SqlObservable AvailablePorts;
        internal Examples IsKeywordRole;
        internal MenuButton Resource2;
        internal AXmlObject Atypes;

        internal RestFn InvertColors;
        internal TCssInformation BaseComparer;
        internal TSheetSelector Network;
        internal FlexCel.Core.IHtmlFontEvent BOOLEAN;
        internal FlexCel.Core.TUIColor ReadInsights;

        internal IgeMacMenu NumRefires;

        /// <summary>
        /// BackwardReader and Agent are not set by the constructor, so they stay null until
        /// assigned.
        /// </summary>
        internal CustomMap BackwardReader;

        internal PathPrepender Agent;
    }

    internal class Generics
    {
        /// <summary>
        /// Every argument is stored unchanged in a readonly field, so an instance is a fixed record
        /// of one item's values once built.
        /// </summary>
        internal Generics(int AsInt64, int reallocate, int filterService, int augend, string addPermission, bool Lowercase,
            bool Object2, int Counter2, FlexCel.Core.TUISize JsonEncode, FlexCel.Core.TPointF ReadRole, FlexCel.Core.TUIRectangle CDQUOTE, string HolidaysVaryByRegion,
            string OtherSorters, string destinationFile, int BuiltInClient, THtmlImageFormat  PreferredFormat, string InsertionTime)
        {
            ActionQueue = AsInt64;
            LocationResult = reallocate;
            OnSuccess = filterService;
            MaxValue = augend;
            ParentContext = addPermission;
            MinusAssign = Lowercase;
            YDisplayOffset = Object2;
            OpAssociations = Counter2;
            TypeResolver = JsonEncode;
            DoNotWrap = CDQUOTE;
            Hashtag = ReadRole;

            CustomList = HolidaysVaryByRegion;
            RelockedData = OtherSorters;
            AutoClass = destinationFile;
            ViewEngines = BuiltInClient;
            Colorizer= PreferredFormat;
            VisualLine = InsertionTime;
        }

        internal readonly int ActionQueue;
        internal readonly int LocationResult;
        internal readonly int OnSuccess;
        internal readonly int MaxValue;
        internal readonly string ParentContext;
        internal readonly bool MinusAssign;
        internal readonly bool YDisplayOffset;

        internal readonly int OpAssociations;
        internal readonly FlexCel.Core.TUISize TypeResolver;
        internal readonly FlexCel.Core.TUIRectangle DoNotWrap;
        internal readonly FlexCel.Core.TPointF Hashtag;

        internal readonly string CustomList;
        internal readonly string RelockedData;
        internal readonly string AutoClass;

        internal readonly int ViewEngines;
        internal readonly THtmlImageFormat Colorizer;
        internal readonly string VisualLine;
    }

    internal class IgeMacMenu 
    {
        /// <summary>
        /// Used as a set of keys: the stored value is always true and only whether a key is present
        /// matters.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, bool> FCompGenx = new System.Collections.Generic.Dictionary<int, bool>();

        internal bool RemoveDocument(int DBPassword, int LChevron)
        {
            // Returns true only when every key from DBPassword to DBPassword+LChevron-1 is
            // present; a count of zero or less skips the loop and returns true. For example, with
            // keys {5,6} stored, (5,2) returns true and (5,3) returns false because 7 is missing.
            for (int i = 0; i < LChevron; i++)
            {
                if (!FCompGenx.ContainsKey(DBPassword + i))
                {
                    // Only a single-key query records the missing key, so the first call for a key
                    // returns false and later calls for it return true; multi-key queries never
                    // add anything.
                    if (LChevron == 1)
                    {
                        FCompGenx.Add(DBPassword, true);
                    }
                    return false;
                }
            }
            return true;
        }
    }

    internal class SimpleFactory
    {
        internal SimpleFactory(int AnyRange, int isCyclic, string isList, bool rightApply, THtmlImageFormat UseableMethod, string writeMethod)
        {
            VimBufferImpl = AnyRange;
            Today = isCyclic;
            MyVidoop = isList;
            SignedResource = rightApply;
            SortByBuilder = UseableMethod;
            StartNode = writeMethod;
        }

        internal int VimBufferImpl;
        internal int  Today;
        internal string  MyVidoop;
        internal bool  SignedResource;
        internal THtmlImageFormat  SortByBuilder;
        internal string StartNode;
    }
    internal class SqlObservable : System.Collections.Generic.List<SimpleFactory>
    {
    }
    internal class Examples : System.Collections.Generic.List<DestinationFoo>
    {
    }

    internal class RestFn
    {
        internal RestFn()
        {
            // Zoom level is the outer key and format the inner one, because the same format yields
            // different CSS at different zoom levels (font size is scaled).
            ExtraTypha = new System.Collections.Generic.Dictionary<double,System.Collections.Generic.Dictionary<FlexCel.Core.TFlxFormat,EventMapTable>>();
            FontFamilies = new System.Collections.Generic.Dictionary<FlexCel.Core.TFlxFont, string>();
            _styleArray = new System.Collections.Generic.Dictionary<string,int>();
        }

        private System.Collections.Generic.Dictionary<double,System.Collections.Generic.Dictionary<FlexCel.Core.TFlxFormat,EventMapTable>> ExtraTypha;
        private System.Collections.Generic.Dictionary<FlexCel.Core.TFlxFont, string> FontFamilies;
        /// <summary>
        /// Maps each distinct CSS block text to its style index; its Count is the next free index.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, int> _styleArray;

        /// <summary>
        /// Gets the style of this format, or creates a new one, for this zoom level.
        /// </summary>
        /// <param name="Xls">File the format belongs to.</param>
        /// <param name="_fontEvent">Optional handler that can change the font family written.</param>
        /// <param name="_rowList">Format to convert.</param>
        /// <param name="_dbm">Background color used when the cell has no fill.</param>
        /// <param name="DisposalOption">Zoom level, used as index to a different set of styles.</param>
        public void GetVisualLine(FlexCel.Core.ExcelFile Xls, FlexCel.Core.IHtmlFontEvent _fontEvent, FlexCel.Core.TFlxFormat _rowList, FlexCel.Core.TUIColor _dbm, double DisposalOption)
        {
            // The inner dictionary for a zoom level is created on first use, with GeoClass as the
            // comparer that decides when two formats count as the same.
            System.Collections.Generic.Dictionary<FlexCel.Core.TFlxFormat, EventMapTable> formats;
            if(!ExtraTypha.TryGetValue(DisposalOption, out formats))
            {
                formats = new System.Collections.Generic.Dictionary<FlexCel.Core.TFlxFormat, EventMapTable>(new GeoClass());
                ExtraTypha.Add(DisposalOption, formats);
            }

            // A format already converted at this zoom level is left as it is, so repeated calls
            // for the same cell format cost only a lookup.
            if (formats.ContainsKey(_rowList)) return;
            string fontFamily;
            FlexCel.Core.TFlxFormat theFormat = _rowList;

            // The font family is worked out once per font and then reused at every zoom level.
            // Names containing a space are quoted, so Times New Roman becomes 'Times New Roman',
            // and the optional handler may then replace the family.
            if (!FontFamilies.TryGetValue(_rowList.Font, out fontFamily))
            {
                string fInit = _rowList.Font.Name;
                string finalFontFamily = fInit;
                if (fInit != null && fInit.IndexOf(' ') >= 0)
                {
                    finalFontFamily = "'" + fInit + "'";
                }
                // The event arguments receive the font of a clone rather than of the caller's
                // format. When the font was already cached, theFormat stays as _rowList itself.
                theFormat = (FlexCel.Core.TFlxFormat)_rowList.Clone();
                FlexCel.Core.HtmlFontEventArgs args = new FlexCel.Core.HtmlFontEventArgs(Xls, theFormat.Font, finalFontFamily);
                if (_fontEvent != null) _fontEvent.DoHtmlFont(args);
                fontFamily = args.FontFamily;
                FontFamilies.Add(_rowList.Font, fontFamily);
            }
            // The new style is given the next free index. The CSS text it builds includes the
            // zoom-scaled font size.
            EventMapTable convertedFormat = new EventMapTable(Xls, theFormat, _styleArray.Count, fontFamily, _dbm, DisposalOption);
            int oldNdx;
            // Two different formats can produce identical CSS text. The later one then takes the
            // earlier index, so only distinct text adds entries. For example, if format A was
            // stored as index 0 and B builds the same text, B is first given index 1 and then
            // reset to 0.
            if (_styleArray.TryGetValue(convertedFormat.IndentSize, out oldNdx)) //Try search back.
            {
                convertedFormat.FlushDelay = oldNdx;
            }
            else
            {
                _styleArray.Add(convertedFormat.IndentSize, convertedFormat.FlushDelay);
            }
            // The entry is keyed by the caller's format, not the clone, so later lookups with the
            // original format find it.
            formats.Add(_rowList, convertedFormat);
            return;
        }


        /// <summary>
        /// Gets a style from the style array, that corresponds to the specified format, and zoom level
        /// </summary>
        public EventMapTable this[FlexCel.Core.TFlxFormat format, double level] => ExtraTypha[level][format];
        internal bool Forward2( FlexCel.Core.TFlxFormat  format,  double  level, out  EventMapTable   style)
        {
            System.Collections.Generic.Dictionary<FlexCel.Core.TFlxFormat, EventMapTable> formats;
            // With no styles at this zoom level, a default EventMapTable is returned along with
            // false. Unlike the indexer above, which throws when a key is missing, this lookup
            // never throws for an unknown level or format.
            if(!ExtraTypha.TryGetValue(level, out formats))
            {
                style = new  EventMapTable();
                return false;
            }
            return formats.TryGetValue(format, out style);
        }

        /// <summary>
        /// returns quantity of formats to write.
        /// </summary>
        internal int ItemId => _styleArray.Count;
        /// <summary>
        /// Enumerates the distinct CSS block texts, each one once, whatever the number of formats
        /// or zoom levels that map to it.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> IsInitOnly => _styleArray.Keys;
        /// <summary>
        /// Gives the index stored for a CSS block text; text that was never added throws from the
        /// dictionary lookup.
        /// </summary>
        internal int OnPreviewKeyUp(string  HtmlClass) => _styleArray [HtmlClass];
    }

    internal struct EventMapTable : System.IComparable
    {
        public EventMapTable(FlexCel.Core.ExcelFile Eng, FlexCel.Core.TFlxFormat  format, int  flushDelay, string  htmlFamily, FlexCel.Core.TUIColor paletteBg, double  level)
        {
            FlushDelay = flushDelay;
            // Only the property lines and the closing brace are built here; the selector and
            // opening brace are not part of IndentSize.
            IndentSize = DrawEllipse(Eng, format, htmlFamily, paletteBg, level, false) + " }" + System.Environment.NewLine;
        }
        public EventMapTable(int _index, string Indentation)
        {
            FlushDelay = _index;
            IndentSize =Indentation;
        }

        internal static string DrawEllipse(FlexCel.Core.ExcelFile _outlineWidth, FlexCel.Core.TFlxFormat MinValue, string maxRelocation, FlexCel.Core.TUIColor BinLogger, double LoopCnt, bool XLen)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // A solid fill uses the pattern foreground color and any other pattern uses its
            // background color. With no fill, a background-color line is written only when a
            // default background was supplied, with the automatic color resolved against it.
            if (MinValue.FillPattern.Pattern == FlexCel.Core.TFlxPatternStyle.Solid)
            {
                AddConstructor(_outlineWidth, MinValue.FillPattern.FgColor, result, BinLogger);
            }
            else if (MinValue.FillPattern.Pattern == FlexCel.Core.TFlxPatternStyle.None)
            {
                if (!BinLogger.IsEmpty)
                {
                    AddConstructor(_outlineWidth, FlexCel.Core.TExcelColor.Automatic, result, BinLogger);
                }
            }
            else
            {
                AddConstructor(_outlineWidth, MinValue.FillPattern.BgColor, result, BinLogger);
            }

            CreateIterator(result, "  color:" + LiftedOperator.DoActivated(_outlineWidth, MinValue.Font.Color, FlexCel.Core.Colors.Black) + ";");

            result.Append("  font-size:");
            // Size20 is in twentieths of a point and is scaled by the zoom level. For example, 220
            // at zoom 1.5 gives 11 × 1.5 = "16.5pt". Invariant culture keeps the decimal point a
            // period, and "0.#" keeps at most one decimal.
            result.Append((MinValue.Font.Size20 / 20.0 * LoopCnt).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture));
            CreateIterator(result, "pt;");

            string bold = "normal";
            if ((MinValue.Font.Style & FlexCel.Core.TFlxFontStyles.Bold) != 0) bold = "bold";
            CreateIterator(result, "  font-weight:" + bold + ";");

            string italic = "normal";
            if ((MinValue.Font.Style & FlexCel.Core.TFlxFontStyles.Italic) != 0) italic = "italic";
            CreateIterator(result, "  font-style:" + italic + ";");

            CreateIterator(result, "  font-family:" + maxRelocation + ";");

            // General alignment, and any value without a case, stays as left.
            string hAlignment = "left";
            switch (MinValue.HAlignment)
            {
                case FlexCel.Core.THFlxAlignment.left: hAlignment = "left"; break;
                case FlexCel.Core.THFlxAlignment.center: hAlignment = "center"; break;
                case FlexCel.Core.THFlxAlignment.center_across_selection: hAlignment = "center"; break;
                case FlexCel.Core.THFlxAlignment.right:hAlignment = "right";	break;
                //The following is different from excel, but produces results that are more like we expect.
                case FlexCel.Core.THFlxAlignment.fill:
                case FlexCel.Core.THFlxAlignment.justify:
                case FlexCel.Core.THFlxAlignment.distributed:
                    hAlignment = "justify"; break;
            }
            // When XLen is true, general alignment writes no text-align line, so the alignment
            // comes from elsewhere; otherwise the line is always written.
            if (!XLen || MinValue.HAlignment != FlexCel.Core.THFlxAlignment.general)
                CreateIterator(result, "  text-align:"  +  hAlignment  +  ";");

            // Any vertical alignment without a case, such as justify, is written as top.
            string vAlignment = "top";
            switch(MinValue.VAlignment)
            {
                case FlexCel.Core.TVFlxAlignment.top: vAlignment = "top"; break;
                case FlexCel.Core.TVFlxAlignment.center: vAlignment = "middle"; break;
                case FlexCel.Core.TVFlxAlignment.bottom: vAlignment = "bottom";	break;
            }
            CreateIterator(result, "  vertical-align:"  +   vAlignment  +   ";");

            string whiteSpace = MinValue.WillWrap ? "normal" : "nowrap";
            CreateIterator(result, "  white-space:"  +  whiteSpace  +  ";");

            return result.ToString();
        }

        private static void AddConstructor(FlexCel.Core.ExcelFile Xls, FlexCel.Core.TExcelColor  color, System.Text.StringBuilder  formatStyle, FlexCel.Core.TUIColor NodeType)
        {
            FlexCel.Core.TUIColor cc = color.ToColor(Xls, NodeType);
            // A color that resolves to empty writes no line at all.
            if (cc.IsEmpty) return;
            CreateIterator(formatStyle, "  background-color:"  +  FlexCel.Core.THtmlColors.GetColor(cc)  +  ";");
        }

        private static void CreateIterator(System.Text.StringBuilder _messages, string   prop)
        {
            _messages.Append(prop);
            // Every property line ends with "\r\n" on every platform; only the closing line added
            // in the constructor uses Environment.NewLine.
            _messages.Append("\r\n");
        }

        #region IComparable Members

        public int CompareTo(object  obj)
        {
            // Anything that is not an EventMapTable, null included, compares as smaller than this
            // one.
            if (!(obj is EventMapTable))  return -1;
            EventMapTable style = (EventMapTable)obj;
            // Ordering uses only the CSS text, compared ordinally; the index does not affect it.
            return string.Compare(IndentSize, style.IndentSize, System.StringComparison.Ordinal);
        }

        #endregion

        internal int FlushDelay;
        internal string IndentSize;
    }

    internal class CustomMap
    {
        /// <summary>
        /// Holds one TraceTarget per key, each filled with the ranges that cover that row.
        /// </summary>
        internal System.Collections.Generic.Dictionary<int, TraceTarget> ConstantField;

        internal CustomMap()
        {
            ConstantField = new System.Collections.Generic.Dictionary<int,TraceTarget>();
        }

        /// <summary>
        /// Sets a link on an array of cells.
        /// </summary>
        internal void WriteEnd(int  FirstRow, int  FirstCol, int  LastRow, int  LastCol)
        {
            //Temporal validation. We don't want out of range values.
            if (LastRow < FirstRow || LastCol < FirstCol) return;
            // Single-cell ranges are never stored, which is why lookups that find nothing fall
            // back to a one-cell range.
            if (FirstRow == LastRow && FirstCol == LastCol) return; //ignore no cellranges.

            PostalCode hlink = new PostalCode(FirstRow, FirstCol, LastRow, LastCol);
            BitXor(hlink);
        }

        /// <summary>
        /// Tries to get the hyperlinks array for row 
        /// </summary>
        private bool MakeTypedRef( int csDir, out TraceTarget substr)
        {
            // Looks up one row's entry without creating it; callers that need one add it
            // themselves.
            return ConstantField.TryGetValue(csDir, out substr);
        }

        private void BitXor(PostalCode  InsensitiveBitArrayComparer)
        {
            PostalCode oldRange;
            do
            {
                oldRange = InsensitiveBitArrayComparer;
                // Each row the range spans gets an entry, created on first use, and the range is
                // passed by reference so the row's TraceTarget can change it.
                for (int row = InsensitiveBitArrayComparer.NameLabel; row <= InsensitiveBitArrayComparer.Conditional; row++)
                {
                    TraceTarget rowLinks;
                    if(!MakeTypedRef(row, out rowLinks)) 
                    {
                        rowLinks = new TraceTarget();
                        ConstantField.Add(row, rowLinks);
                    }
                    rowLinks.TestHsla(ref InsensitiveBitArrayComparer);
                }
            } while(oldRange != InsensitiveBitArrayComparer);
        }

        /// <summary>
        /// Inverse function of WriteEnd. Returns the bounds of this hyperlink array.
        /// </summary>
        internal FlexCel.Core.TXlsCellRange BindTo(int  _row, int  _col)
        {
            TraceTarget hrl;
            // With no stored entry, the result is the range holding only the requested cell.
            if(!MakeTypedRef(_col, out hrl))  return new FlexCel.Core.TXlsCellRange(_row, _col, _row, _col);
            return hrl.ToHttpCall(_row, _col);
        }
    }

    internal class SimpleProperty
    {
        internal SimpleProperty(NamedNode _contentHtml, THtmlImageFormat ContentMd5)
        {
            Customization = _contentHtml;
            LoggerType = ContentMd5;
        }

        /// <summary>
        /// Contains the picture, in Png or Gif format.
        /// </summary>
        internal NamedNode Customization;


        /// <summary>
        /// Format of the picture.
        /// </summary>
        internal THtmlImageFormat LoggerType;
    }

    internal class FragmentEffect : System.IDisposable
    {
        internal FragmentEffect(FlexCel.Core.TUIImage  image, bool dispose)
        {
            RequestHeaders = image;
            IfMatch = dispose;
        }

        private bool IfMatch;

        internal FlexCel.Core.TUIImage RequestHeaders;

        #region IDisposable Members

        public void Dispose()
        {
            // The image is disposed only when this wrapper was told it owns it. Clearing the
            // reference makes a second Dispose leave the image alone.
            if (IfMatch && RequestHeaders != null) RequestHeaders.Dispose();
            RequestHeaders = null;
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }

    internal abstract class JsonCodec
    {
        protected abstract void X86Module(System.IO.Stream newStream);
        internal void OpenWebsite(bool  ignoreError, bool  create, string fileName)
        {
            bool generate = false;
            try
            {
                // When create is false, CreateNew makes an existing file an error instead of
                // overwriting it.
                System.IO.FileMode FileMode = System.IO.FileMode.CreateNew;
                if (create) FileMode = System.IO.FileMode.Create;
                using (System.IO.FileStream fs = new System.IO.FileStream(fileName, FileMode, System.IO.FileAccess.Write, System.IO.FileShare.None))
                {
                    // The flag marks that the file was opened, so a failure while writing content
                    // is always rethrown; only failures to open the file can be swallowed.
                    generate = true;
                    X86Module(fs);
                }
            }
            catch (System.IO.IOException ex)
            {
                // The error is swallowed only when ignoreError and create are both true, the file
                // was never opened, InAnyState returns true and TestNull returns false. Otherwise
                // the original exception is rethrown with its stack. When it is swallowed, a
                // sharing-violation error is passed to TestSkip only if MimeType is true.
                if (!ignoreError || !create) throw;
                if (generate) throw;
                if (!FlexCel.Core.GeoJsonPoint.InAnyState()) throw;
                if (TestNull(ex)) throw;
                if (FlexCel.Core.FlexCelTrace.MimeType)
                    FlexCel.Core.FlexCelTrace.TestSkip(new FlexCel.Core.THtmlSaveSharingViolationError(ex.Message, fileName));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Security.SecuritySafeCritical]
        internal static bool TestNull(System.IO.IOException WebSiteName)
        {
            int HResult = 0;
            try
            {
                // If reading the HRESULT throws a SecurityException, HResult stays 0, the method
                // returns true and the caller rethrows the IOException.
                HResult = System.Runtime.InteropServices.Marshal.GetHRForException(WebSiteName);
            }
            catch (System.Security.SecurityException)
            {
            }

            // Returns false only for an HRESULT equal to this constant; that is the only case
            // OpenWebsite can swallow.
            return HResult != unchecked((int)0x80070020);
        }
    }
    internal class DHParameters : JsonCodec
    {
        private FlexCel.Core.TUIImage ExactArity;
        private THtmlImageFormat DefTag;
        internal DHParameters(FlexCel.Core.TUIImage NullableDate,    THtmlImageFormat ColorOutLow)
        {
            ExactArity = NullableDate;
            DefTag = ColorOutLow;
        }

        protected override void X86Module(System.IO.Stream Slider)
        {
            // The stored image is saved to the stream opened by OpenWebsite, in the format
            // LiftedOperator.OnViewDestroy returns for the stored format.
            ExactArity.Save(Slider, LiftedOperator.OnViewDestroy(DefTag));
        }
    }
    internal class ThreadIDHelper : JsonCodec
    {
        private System.Action<System.IO.Stream> Edges;
        internal ThreadIDHelper(System.Action<System.IO.Stream> ItemConverter)
        {
            Edges = ItemConverter;
        }
        protected override void X86Module(System.IO.Stream ClassName)
        {
            // The supplied delegate writes the whole content into the stream that OpenWebsite
            // opened, and the base class closes the file afterwards.
            Edges.Invoke(ClassName);
        }
    }
}
