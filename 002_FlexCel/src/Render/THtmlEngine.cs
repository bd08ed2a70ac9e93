using System;
using System.IO;
using System.Text;
using System.Globalization;
using FlexCel.Core;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

#if (MONOTOUCH || ANDROID || __UNIFIED__) 
using PointF = CoreGraphics.CGPoint;
using RectangleF = CoreGraphics.CGRect;
using SizeF = CoreGraphics.CGSize;
using Font = FlexCel.Core.FlxFont;
#else
#endif

namespace FlexCel.Render
{
	internal partial class THtmlEngine
	{
		private readonly double Scale;

		private THtmlVersion HtmlVersion;
		private readonly THtmlFileFormat FileFormat;
		private readonly TMimeWriter MimeWriter;
		public THtmlFixes Undefined;
		private const string HeadingClass = "flxHeading";
		private readonly string MemosAsPre;
		private const string MainTableClass = "flxmain_table";
		private const string BorderedTableClass = "flxmain_bordered_table";
		private readonly bool IncludeFileNameInCss;
		private readonly THidePrintObjects HideObjects;
		private readonly bool KeepTextOnOneLine;
		private readonly bool ImagesAsPng;
		private const int TestTypeObject = 2;
		private const string TwoDecimalsFormat = "0.##";
		private const string PointsFormatTail = ":0.##}pt";
		private readonly string CssPrefix;
		private readonly TUIColor HiddenIndicatorColor;
		private double ColWidthUnitsPerPoint;
		private double RowHeightUnitsPerPoint;
		internal double PrintScaleFactor = 1;
		private readonly bool ShowHiddenIndicators;
		internal ReplicaSetTag SerializeField;
		internal int NonSmoke;
		private readonly FlexCelHtmlExport HtmlExport;
		private string Rectification;
		private TXlsCellRange ExportedRange;
		private bool NotEmpty;
		private readonly bool CreatesXmlio;

		private readonly bool CompressWhiteSpace;
		private const double Second = 1.5;
		private readonly THtmlSpreadView SpreadView;
		private readonly bool CreateSpreadsheetML;

		private THtmlStyle CssVersion_
		{
			get
			{
				if (HtmlVersion == THtmlVersion.Html_32) return THtmlStyle.Simple;
				return THtmlStyle.Css;
			}
		}

		#region Names the other parts read these fields by
		private THtmlVersion b82f26fa09fd54808823af4956713508a => HtmlVersion;
		private string w1bcfb2b3f8f04f98a63e5d017094f482 => TestClass;
		private THidePrintObjects OctalInteger => HideObjects;
		private FlexCelHtmlExport ChainLinks => HtmlExport;
		private THtmlSpreadView bd22677c4f6594f0fa8797ebf7865cfa3 => SpreadView;
		private ReplicaSetTag ShowHelpJson => SerializeField;
		private THtmlStyle z16c5d4c1ae06494abc9948f2b59057d7 => CssVersion_;
		private THtmlFileFormat REFTYPE => FileFormat;
		private bool CHECKED => KeepTextOnOneLine;
		private static double SetEndOfFile(ExcelFile workbook, bool usePrintScale) => SendLiteral1(workbook, usePrintScale);
		private const string BlueChannel = TwoDecimalsFormat;
		private const string Indigo = PointsFormatTail;
		private const string TState = BorderedTableClass;
		private const string Pluralizer = MainTableClass;
		private const string PolyOuts = HeadingClass;
		private double HaveName => PrintScaleFactor;
		private TUIColor ErrorCallback => HiddenIndicatorColor;
		private string Indented { get { return Rectification; } set { Rectification = value; } }
		private const double Authenticators = Second;
		private string f0b41e7c59c654e6889c19dc26d252ae3 => HeadingAttributes;
		private string a4408699d05834596acc93b325a45a0d9 => ImgHyperLinkDisplay;
		#endregion

		/// <summary>
		/// CSS of the heading cells: the look that <see cref="HeadingAttributes"/> gives them in HTML 3.2.
		/// </summary>
		private const string OpenDefault = "background-color:#E7E7E7;text-align:center;border:1px solid black;";

		/// <summary>
		/// Width in points of the column of row headings, set by <see cref="FindHomeChain"/>.
		/// </summary>
		private double HeadingWidth;

		#region Options the export sets after creating the engine
		/// <summary>Named ranges that start at a cell get an anchor with their id.</summary>
		internal bool ErrorResult = true;
		/// <summary>Hyperlinks open in a new window.</summary>
		internal bool NewParameter;
		/// <summary>Images are written inside the page as data URIs instead of being saved.</summary>
		internal bool CreatedTables;
		/// <summary>In MHTML, images are linked by content id ("cid:") instead of by their location.</summary>
		internal bool StartNode;
		#endregion

		public THtmlEngine(string prefix, THtmlVersion version, THtmlFileFormat fileFormat, TMimeWriter mimeWriter, THidePrintObjects hideObjects, THtmlFixes undefined, bool keepTextOnOneLine, ReplicaSetTag reserveContainer, double scale, string memosAsPre, bool compressWhiteSpace, bool includeFileNameInCSS, bool imagesAsPng, TUIColor hiddenIndicatorColor, bool showHiddenIndicators, bool createSpreadsheetML, THtmlSpreadView view, FlexCelHtmlExport flexCelImgExport)
		{
			HtmlVersion = version;
			FileFormat = fileFormat;
			MimeWriter = mimeWriter;
			HideObjects = hideObjects;
			Undefined = undefined;
			CssPrefix = prefix;
			NonSmoke = 0;
			KeepTextOnOneLine = keepTextOnOneLine;
			SerializeField = reserveContainer;
			HtmlExport = flexCelImgExport;
			Scale = scale;
			MemosAsPre = memosAsPre;
			CompressWhiteSpace = compressWhiteSpace;
			ImagesAsPng = imagesAsPng;
			IncludeFileNameInCss = includeFileNameInCSS;
			HiddenIndicatorColor = hiddenIndicatorColor;
			ShowHiddenIndicators = showHiddenIndicators;
			CreateSpreadsheetML = createSpreadsheetML;
			SpreadView = view;
		}

		public void FindHomeChain(ExcelFile workbook)
		{
			PrintScaleFactor = SendLiteral1(workbook, CreateSpreadsheetML);
			ColWidthUnitsPerPoint = ExcelMetrics.ColMultDisplay(workbook) * 100 / 72 / PrintScaleFactor;
			RowHeightUnitsPerPoint = ExcelMetrics.RowMultDisplay(workbook) * 100 / 72 / PrintScaleFactor;
			// The heading width is in the units of column widths; with no width of its own (or one
			// measured from the font, which needs a graphics the HTML export has not) the default of
			// 920 that the page renderer (HtmlStylizer) uses is taken.
			HeadingWidth = Math.Round((workbook.HeadingColWidth > 0 ? workbook.HeadingColWidth : 920) / ColWidthUnitsPerPoint, 2);
		}

		internal static double SendLiteral1(ExcelFile workbook, bool designMode)
		{
			if (designMode && !workbook.PrintToFit)
			{
				return workbook.PrintScale / 100d;
			}

			return 1;
		}

		public THtmlVersion Version
		{
			get { return HtmlVersion; }
			set { HtmlVersion = value; }
		}

		public THtmlSpreadView View
		{
			get { return SpreadView; }
		}

		/// <summary>
		/// Prefix of the CSS classes the engine writes.
		/// </summary>
		internal string ClassPrefix
		{
			get { return CssPrefix; }
		}

		public static string TestValues(string value)
		{
			var result = new StringBuilder(value.Length + 10);
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] >= '0' && value[i] <= '9') result.Append(value[i]);
				else if ((value[i] >= 'A' && value[i] <= 'Z') || (value[i] >= 'a' && value[i] <= 'z')) result.Append(value[i]);
				else if (value[i] == '_') result.Append("__");
				else if (value[i] == ' ') result.Append("_x");
				else result.Append("_" + ((int)value[i]).ToString("X04", CultureInfo.InvariantCulture));
			}
			return result.ToString();
		}

		private string TestClass
		{
			get { return THtmlEntities.GetPinvokeMap(HtmlVersion); }
		}

		public void WriteNewEpoch(THtmlOutput h, string s)
		{
			if (MimeWriter == null)
			{
				h.Writer.Write(s);
				return;
			}
			MimeWriter.WriteQuotedPrintable(h.Writer, s);
		}

		public void ToThisAssembly(TextWriter sw, string lineOut)
		{
			if (MimeWriter == null)
			{
				sw.Write(lineOut);
				return;
			}
			MimeWriter.WriteQuotedPrintable(sw, lineOut);
		}

		public void StatusOnColon1(THtmlOutput h, string line)
		{
			WriteNewEpoch(h, line + "\r\n");
		}

		public void IsUsingLine(TextWriter sw, string lineOut)
		{
			ToThisAssembly(sw, lineOut + "\r\n");
		}


		private void RetrieveData(string value)
		{
			Rectification = value;
		}

		private void MakeParameters(THtmlOutput writer)
		{
			if (Rectification == null) StatusOnColon1(writer, "</table>");
		}

		private void ScrollUp(ExcelFile workbook, THtmlOutput writer, TXlsCellRange range, THtmlExportState captures, string trHtml)
		{ 
			if (Rectification != null)
			{
				StatusOnColon1(writer, Rectification);
				Rectification = null;
				GetEntry(workbook, writer, range, captures);
			}

			StatusOnColon1(writer, trHtml);
			NotEmpty = false;            
		}

		private void GetOutput(THtmlOutput writer)
		{
			if (!NotEmpty) WriteNewEpoch(writer, "<td></td>");
			StatusOnColon1(writer, "</tr>");
		}

		private void TestKeepTemp(THtmlOutput writer, string html)
		{
			NotEmpty = true;
			WriteNewEpoch(writer, html);
		}

		private bool QueryableGroup(ExcelFile workbook)
		{
			if (View.UseViewGridLinesAndHeadings) return workbook.ShowGridLines;
			return workbook.PrintGridLines;
		}

		private bool AtHourOfDay(ExcelFile workbook)
		{
			if (View.UseViewGridLinesAndHeadings) return workbook.ShowGridHeadings;
			return workbook.PrintHeadings;
		}

		private string MethodCallTest(ExcelFile workbook, TFlxFormat format, THtmlExportState section, bool throwOnNull)
		{
			TCssRule ite = Test1x2x2(workbook, section, format, section.YyTable);
			if (ite.Index < 0)
			{
				if (throwOnNull) FlxMessages.ThrowException(FlxErr.ErrInternal);
				return string.Empty;
			}

			return CssPrefix + ite.Index.ToString(CultureInfo.InvariantCulture);
		}

		private TCssRule Test1x2x2(ExcelFile workbook, THtmlExportState section, TFlxFormat format, TSheetSelector editMode)
		{
			TCssInformation a = section.OpenAlways;
			if (a != null && a.Url != null)
			{
				TCssRule r;
				if (a.OffsetComparer.InitLookup(format, PrintScaleFactor, out r)) return r;
				int oldSeries = a.OffsetComparer.a58923216f48a43c4a4c48b7906cde0a8;
				a.OffsetComparer.OnCollapsing(workbook, section.ProtectedField, format, HiddenIndicatorColor,
					 PrintScaleFactor);
				if (a.Data != null)
				{
					if (oldSeries == 0) TestBsonMinKey(a.Data, editMode, ValidateResult.GetStringIndex<string>(), ValidateResult.GetStringIndex<string>(), null);
					r = a.OffsetComparer[format, PrintScaleFactor];
					if (oldSeries < a.OffsetComparer.a58923216f48a43c4a4c48b7906cde0a8) TraceException(a.Data, r.Rule, r.Index);
					return r;
				}
			}

			if (section.Verisign.InitLookup(format, PrintScaleFactor, out var txr)) return txr;

			return new TCssRule(-1, string.Empty);
		}


		private string UnloadSymbols(ExcelFile workbook, int formatIndex, THtmlExportState section)
		{
			if (formatIndex <= 0) return string.Empty;

			return TestImageNull(workbook, workbook.GetFormat(formatIndex), section);
		}

		private string TestImageNull(ExcelFile workbook, TFlxFormat format, THtmlExportState section)
		{
			if (HtmlVersion == THtmlVersion.Html_32) return string.Empty;
			return "class='" + MethodCallTest(workbook, format, section, false) + "'";
		}

		private double RecognizeAlias(ExcelFile workbook, int col)
		{
			return Math.Round(workbook.GetColWidth(col, true) / ColWidthUnitsPerPoint, 2);
		}


		private double TestHelp(ExcelFile workbook, int fromCol, int toCol)
		{
			double difference = 0;
			for (int c = fromCol; c < toCol; c++)
			{
				difference += RecognizeAlias(workbook, c);
			}
			for (int c = fromCol - 1; c >= toCol; c--)
			{
				difference -= RecognizeAlias(workbook, c);
			}
			return difference;
		}

		private double GetLogger(ExcelFile workbook, int row)
		{
			return Math.Round(workbook.GetRowHeight(row, true) / RowHeightUnitsPerPoint, 2);
		}

		private double UseAlias(ExcelFile workbook, int fromRow, int toRow, out int emptyDiffRows)
		{
			double difference = 0;
			emptyDiffRows = 0;
			for (int i = fromRow; i < toRow; i++)
			{
				double tmp = GetLogger(workbook, i);
				difference += tmp;
				if (tmp > 0) emptyDiffRows++;
			}
			for (int i = fromRow - 1; i >= toRow; i--)
			{
				double tmp = GetLogger(workbook, i);
				difference -= tmp;
				if (tmp > 0) emptyDiffRows++;
			}
			return difference;
		}

		internal static string Escape1(string s, params object[] para)
		{
			return string.Format(CultureInfo.InvariantCulture, s, para);
		}

		private string LogEventTypes(int sign, ExcelFile workbook, THtmlExportState section, int row, int fromCol, TUISize size, ref int toCol, int processMaxColumnCount, double difference, out int colspan, out int FileText, out double FileLength)
		{
			colspan = 1;
			FileText = 1;
			int skipped = 0;
			FileLength = difference;
			object tmp = null;
			int index;
			do
			{
				index = processMaxColumnCount;
				if (fromCol + skipped + sign > 0 && fromCol + skipped < workbook.ColCountInRow(row))
				{
					index = workbook.ColFromIndex(row, fromCol + skipped + sign) - sign;
					int nextPassiveIndex = -1;
					tmp = workbook.GetCellValueIndexed(row, fromCol + skipped + sign, ref nextPassiveIndex);
					if (tmp == null) skipped = skipped + sign;
				}
			} while (index * sign < processMaxColumnCount * sign && tmp == null);
			if (index * sign > processMaxColumnCount * sign) index = processMaxColumnCount;

			if (sign > 0)
			{
				for (int to = toCol; to <= index; to++)
				{
					TXlsCellRange r = GetExportedMergedRange(row, to, section);
					if (r.RowCount > 1 || r.ColCount > 1)
					{
						index = to - 1;
						break;
					}
				}
			}
			else
			{
				for (int to = toCol; to >= index; to--)
				{
					TXlsCellRange r = GetExportedMergedRange(row, to, section);
					if (r.RowCount > 1 || r.ColCount > 1)
					{
						index = to + 1;
						break;
					}
				}
			}

			int f = toCol, s = FileText;

			while (f * sign < index * sign && size.Width > difference)
			{
				f = f + sign;
				s = s + 1;
				double max = RecognizeAlias(workbook, f);
				if (max > 0)
				{
					FileText = s;
					colspan++;
					toCol = f;
					difference += max;
				}
			}

			FileLength = difference;

			return colspan > 1 ? " colspan = '" + colspan.ToString() + "'" : string.Empty;
		}

		private string FindCandidates(ExcelFile workbook, THtmlExportState section, int row, int fromCol, TUISize size,
			 TFlxFormat format, ref int toCol, int processMinColumn, int processMaxColumnCount, double difference,
			 bool hideColumnsInBorders, out int colspan, out int adds, out double added,
			 TAlignSide index)
		{
			colspan = 1;
			adds = 1;
			added = difference;
			if (format.WrapText || !hideColumnsInBorders || format.ShrinkToFit) return string.Empty;
			if (HtmlVersion != THtmlVersion.Html_5 && KeepTextOnOneLine)
			{
				if (format.Rotation == 90 || format.Rotation == 180 || format.Rotation == 255)
					return string.Empty;
			}

			if (format.HAlignment != THFlxAlignment.left && format.HAlignment != THFlxAlignment.center &&
				 format.HAlignment != THFlxAlignment.right && format.HAlignment != THFlxAlignment.general) return string.Empty;

			bool rtl = workbook.SheetIsRightToLeft;
			TAlignSide i = RecognizeAsync(format.HAlignment, index);
			if (rtl)
			{
				if (i == TAlignSide.FastSerializer) i = TAlignSide.EndPoints;
				else if (i == TAlignSide.EndPoints) i = TAlignSide.FastSerializer;
			}

			if (i == TAlignSide.EndPoints)
			{
				int toPrevCol = toCol;
				return LogEventTypes(1, workbook, section, row, fromCol, size, ref toPrevCol, processMaxColumnCount, difference, out colspan, out adds, out added);
			}
			if (i == TAlignSide.FastSerializer)
			{
				return LogEventTypes(-1, workbook, section, row, fromCol, size, ref toCol, processMinColumn + 1, difference, out colspan, out adds, out added);
			}

			if (format.HAlignment == THFlxAlignment.center)
			{
                int prevToCol = toCol;
                return LogEventTypes(1, workbook, section, row, fromCol, size, ref prevToCol, processMaxColumnCount, difference, out colspan, out adds, out added);
            }
            return string.Empty;
		}

		private TAlignSide RecognizeAsync(THFlxAlignment h, TAlignSide h1)
		{
			switch (h)
			{
				case THFlxAlignment.general:
					return h1;
				case THFlxAlignment.center:
					return TAlignSide.SrcPtrs;
				case THFlxAlignment.right:
					return TAlignSide.FastSerializer;
				default:
					return TAlignSide.EndPoints;
			}
		}
	}
}
