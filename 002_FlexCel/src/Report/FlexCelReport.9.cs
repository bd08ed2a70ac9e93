/*
 * Holds helper types for report generation. TypeDefProps and ProdTypeA record a pending range
 * deletion and remove it from an ExcelFile at offsets taken from a BsonToken, updating an
 * MsfDirectory as they go. NancyContext collects ParentPrivate items and applies offsets to each
 * one once. Most of the remaining ThemeManager and FieldGatherer subclasses override FindPreferred
 * to write their own parsed settings into the ReaderStrategy they receive (fit data, delete
 * coordinates, column widths, autofit defaults). Most of them then call the base. MessageOpcode
 * extends a formula parser so that report tags inside a formula are parsed into cell values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using FlexCel.Pdf;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// Base for a stored deletion: a chunk kind plus two coordinates. Subclasses decide in Destroy
	/// how the range is removed.
	/// </summary>
	abstract class TypeDefProps : StubQueryPager
	{
		/// <summary>
		/// Chunk kind; IsMainAssembly derives the insert mode from it.
		/// </summary>
		internal TFChunk StatsStorage;
		/// <summary>
		/// Set from the constructor's aCol argument and read back through Ascending.
		/// </summary>
		protected int FieldMap;
		/// <summary>
		/// Set from the constructor's aRow argument and read back through SizeOnDisk.
		/// </summary>
		protected int EventPtr;

		/// <summary>
		/// Implementations delete their range shifted by the offsets in p and record the change in
		/// rowShift.
		/// </summary>
		internal abstract void Destroy(ExcelFile xls, BsonToken p, MsfDirectory rowShift);
		internal TypeDefProps(TFChunk quotedStringFlags, int aCol, int aRow)
		{
			StatsStorage = quotedStringFlags;
			FieldMap = aCol;
			EventPtr = aRow;
		}

		/// <summary>
		/// Maps the chunk kind to a TFlxInsertMode. Placeholder and every kind not listed fall
		/// through to ShiftRowDown.
		/// </summary>
		internal TFlxInsertMode IsMainAssembly
		{
			get
			{
				switch (StatsStorage)
				{
					case TFChunk.Foreground: return TFlxInsertMode.ShiftColRight;
					case TFChunk.WithoutSource: return TFlxInsertMode.ShiftRangeDown;
					case TFChunk.VECTOR: return TFlxInsertMode.ShiftRangeRight;
					case TFChunk.PopReceipt: return TFlxInsertMode.NoneRight;
					case TFChunk.Permanent: return TFlxInsertMode.NoneDown;
					case TFChunk.Placeholder:
					default: return TFlxInsertMode.ShiftRowDown;
				}
			}
		}

		public int Ascending { get { return FieldMap; } }
		public int SizeOnDisk { get { return EventPtr; } }
	}

	/// <summary>
	/// Deletion spanning Ascending to ProgramEnd at the single position SizeOnDisk. Its kind is
	/// fixed to VECTOR, so IsMainAssembly gives ShiftRangeRight.
	/// </summary>
	class ProdTypeA : TypeDefProps
	{
		/// <summary>
		/// Far end of the span, matched against Ascending; both are shifted by p.Gen1ItemsCount
		/// when deleted.
		/// </summary>
		internal int ProgramEnd;

		internal ProdTypeA(int aRow, int aCol, int aRow2)
			: base(TFChunk.VECTOR, aCol, aRow)
		{
			ProgramEnd = aRow2;
		}

		internal override void Destroy(ExcelFile xls, BsonToken p, MsfDirectory rowShift)
		{
			// Both ends are moved by Gen1ItemsCount and the fixed position by Isrestrict. For
			// example, Ascending 3, ProgramEnd 7, SizeOnDisk 2 with offsets 10 and 1 removes the
			// range (13, 3, 17, 3).
			xls.DeleteRange(new TXlsCellRange(Ascending + p.Gen1ItemsCount, SizeOnDisk + p.Isrestrict, ProgramEnd + p.Gen1ItemsCount, SizeOnDisk + p.Isrestrict), TFlxInsertMode.ShiftRangeRight);

			// Reports a change of -1 over the same shifted span to rowShift, then lowers its
			// EmailTextBox count by one, so rowShift matches the deletion just made.
			rowShift.GetEndOffset(-1, Ascending + p.Gen1ItemsCount, ProgramEnd + p.Gen1ItemsCount, p.Gen1ItemsCount);
			rowShift.EmailTextBox--;
		}
	}

	/// <summary>
	/// Collection of ParentPrivate items that receives offsets in batches. Each item is adjusted by
	/// Prepend exactly once, whenever it is added.
	/// </summary>
	class NancyContext : IEnumerable<ParentPrivate>
	{
		/// <summary>
		/// Holds what NotSupported returns for each added item, in insertion order.
		/// </summary>
		List<ParentPrivate> ResultSet;
        /// <summary>
        /// Index of the first item not yet passed through Prepend.
        /// </summary>
        int STRINGTABLE;

		internal NancyContext()
			: base()
		{
			ResultSet = new List<ParentPrivate>();
            STRINGTABLE = 0;
 		}

		/// <summary>
		/// Stores the value returned by URL.NotSupported(), not URL itself.
		/// </summary>
		internal void MergeImpl(ParentPrivate URL)
		{
            ResultSet.Add(URL.NotSupported());
 		}

		/// <summary>
		/// Applies the offsets only to items added since the previous call, then moves the marker
		/// to the end. Example: marker 3 and 5 items, so items 3 and 4 get InitObj3 and the marker
		/// becomes 5. A second call with nothing new does nothing.
		/// </summary>
		internal void Prepend(int Gen0Offset, int Gen1Offset)
		{
            int Count = ResultSet.Count;
            for (int i = STRINGTABLE; i < Count; i++)
            {
                ResultSet[i].InitObj3(Gen0Offset, Gen1Offset);
            }
            STRINGTABLE = Count;
        }

		/// <summary>
		/// Both enumerators walk every stored item, including those not yet adjusted by Prepend.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return ResultSet.GetEnumerator();
		}

		#region IEnumerable<ParentPrivate> Members

		IEnumerator<ParentPrivate> IEnumerable<ParentPrivate>.GetEnumerator()
		{
			return ResultSet.GetEnumerator();
		}

		#endregion
	}

	/// <summary>
	/// Three size settings; only CaseSensitive is range-checked.
	/// </summary>
	class ClassOrStruct
	{
		private double fontWidthTenths;
		private double imageWidthTenths;
		private bool isNormal;

		#region Properties

		/// <summary>
		/// Negative values are stored as 0, so -3 reads back as 0. Zero and positive values are
		/// kept as given.
		/// </summary>
		public double CaseSensitive
		{
			get
			{
				return fontWidthTenths;
			}
			set
			{
				if (value < 0)
				{
					fontWidthTenths = 0;
					return;
				}
				fontWidthTenths = value;
			}
		}

		public double EndCharacters
		{
			get
			{
				return imageWidthTenths;
			}
			set
			{
				imageWidthTenths = value;
			}
		}

		public bool MaxRedirects
		{
			get
			{
				return isNormal;
			}
			set
			{
				isNormal = value;
			}
		}
		#endregion

		/// <summary>
		/// Assigns through the properties so the constructor argument is clamped the same way.
		/// </summary>
		internal ClassOrStruct(double fontWidthTenths, double imageWidthTenths, bool isNormal)
		{
			CaseSensitive = fontWidthTenths;
			EndCharacters = imageWidthTenths;
			MaxRedirects = isNormal;
		}
	}

	/// <summary>
	/// Width and height kinds plus optional expressions giving their values; built by Flattening.
	/// </summary>
	class TypedValue
	{
		internal SetContentType MaxBlockSize;
		internal SetContentType HTRIGHT;
		internal TOneCellValue ClientCallback;
		internal TOneCellValue Numeric;

		internal TypedValue(SetContentType widthType, SetContentType heightType, TOneCellValue widthValue, TOneCellValue heightValue)
		{
			this.MaxBlockSize = widthType;
			this.HTRIGHT = heightType;
			this.ClientCallback = widthValue;
			this.Numeric = heightValue;
		}

		/// <summary>
		/// Evaluates the expression with all four offsets at 0 against xls and converts the
		/// ExternalHttp result to a double using the current culture. A null expression yields 0,
		/// and a string result must parse in that culture or Convert throws.
		/// </summary>
		internal static double ClickHandler(ExcelFile xls, TOneCellValue forField)
		{
			if (forField == null) return 0;
			ReaderStrategy ReaderStrategy = new ReaderStrategy();
			ReaderStrategy.LocationResult = xls;
			forField.TestFindModulo(0, 0, 0, 0, ReaderStrategy);
			return Convert.ToDouble(ReaderStrategy.ExternalHttp, System.Globalization.CultureInfo.CurrentCulture);
		}
	}

	static class SyncStatus
	{
		/// <summary>
		/// Splits value on every ordinal occurrence of separator. A null value, a null separator or
		/// an empty separator gives an empty array.
		/// </summary>
		internal static string[] YieldChars(string value, string separator)
		{
			if (value == null || separator == null || separator.Length == 0) return new string[0];
			List<string> ret = new List<string>();

			// Start of the next piece. The loop ends once p reaches the end of value, so a
			// trailing separator adds no empty piece. "a,b" gives ["a","b"], "a," gives ["a"],
			// "a,,b" gives ["a","","b"], and "" gives [""].
			int p = 0;
			while (true)
			{
				int idx = value.IndexOf(separator, p, StringComparison.Ordinal);
				if (idx < 0) idx = value.Length;

				ret.Add(value.Substring(p, idx - p));
				p = idx + separator.Length;
				if (p >= value.Length) break;
			}

			return ret.ToArray();
		}
	}

	/// <summary>
	/// Autofit settings for a whole report. The defaults match what MvxBindingMode uses for an
	/// empty factor, size and fit mode.
	/// </summary>
	class AllocStatus
	{
		internal PanoramaTile InnerBehavior;
		internal double EventsXml;
		internal int FIsAggregated;
		internal bool Chunk0;
		internal TAutofitMerged SaveId;

		internal AllocStatus()
		{
			// TfPos is the value SimpleUri checks for before switching to AssemblyInfo.
			this.InnerBehavior = PanoramaTile.TfPos;
			// Multiplier, 1 meaning unchanged; MvxBindingMode stores its percentage divided by 100
			// here.
			this.EventsXml = 1;
			this.Chunk0 = true;
			this.SaveId = TAutofitMerged.OnLastCell;
		}
	}
	/// <summary>
	/// Plain holder for three integers set once by the constructor.
	/// </summary>
	class GridFile
	{
		internal int Prepare;
		internal int Symwriter;
		internal int TypeDict;
		internal GridFile(int bindingMode, int doNotSaveHtml, int fileChunks)
		{
			this.Prepare = bindingMode;
			this.Symwriter = doNotSaveHtml;
			this.TypeDict = fileChunks;
		}
	}

	/// <summary>
	/// Name-keyed table using ordinal case-insensitive comparison, so "Sum" and "SUM" are one key
	/// and Add with both throws.
	/// </summary>
	sealed class ListBlobEntry : Dictionary<string, TFlexCelUserFunction>
	{
		public ListBlobEntry()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	/// <summary>
	/// Same case-insensitive keying as ListBlobEntry, for FoldingSection values.
	/// </summary>
	sealed class StopBuilder : Dictionary<string, FoldingSection>
	{
		public StopBuilder() : base(StringComparer.OrdinalIgnoreCase)
		{ }
	}

    /// <summary>
    /// Formula parser that also accepts report tags. Tags are turned into cell values using the
    /// given row source, report and handler.
    /// </summary>
    class MessageOpcode : RgbFunction
    {
        private MsfDirectory enumerablebyrow;
        private FlexCelReport fc;
        private MisfireHandler runSubReports;

        internal MessageOpcode(ExcelFile workbook, string expression, MsfDirectory sheetOrRowSource, FlexCelReport fc, MisfireHandler runSubReports)
            : base(workbook, workbook.ActiveSheet, false, expression, true)
        {
            // Set before any parsing happens.
            this.Tabbed = 65535;
            this.enumerablebyrow = sheetOrRowSource;
            this.fc = fc;
            this.runSubReports = runSubReports;
        }

        /// <summary>
        /// Tries the base handling first. Otherwise it reads ahead and, if the text begins with a
        /// report tag, replaces that whole tag with one parsed token.
        /// </summary>
        protected override bool AppRelative(char p)
        {
            if (base.AppRelative(p)) return true;

            // Position saved before the lookahead so it can be handed to TryStart when no tag is
            // found.
            int EncodablePos = this.UrlRegex;
            ConvertFinally();
            string s = this.Weather;

            int EndPos = 0;
            // The text must be strictly longer than the open and close markers together, so a bare
            // open-close pair is not taken as a tag.
            if (s.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && s.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
            {
                // Sets EndPos to the index where the tag ends. Characters 0 through EndPos are the
                // tag text passed to FindTypeOrNull.
                ErrorDialog.ObjectEvents(s, ref EndPos, true);
                TOneCellValue startNode = ErrorDialog.FindTypeOrNull(s.Substring(0, EndPos + 1), IsInfoEnabled, this.runSubReports, -1, enumerablebyrow, fc);

                for (int i = 0; i < EndPos+1; i++)
                    UpdateTitle(); //Update position without parsing.

                // Pushes the parsed tag as a single token and tells the caller the character was
                // consumed.
                SetSetting(new FlexCel.Core.PersonOne(startNode));
                return true;
            }

            // No tag: passes the saved position to TryStart and reports no match.
            TryStart(EncodablePos);
            return false;
        }
    }

    /// <summary>
    /// Fixed value that is written into the strategy as is. Unlike its siblings, it does not call
    /// the base FindPreferred.
    /// </summary>
    class HttpCache : ThemeManager
    {
        internal object StringInequal;

        internal HttpCache(TOneCellValue isSearchRoot, object value) 
            : base("Constant", TValueType.Const, -1)
		{
			StringInequal = value;
        }
        protected override void FindPreferred(int Gen0Since, int Gen1Since, int Gen0InsertMode, int Gen1InsertMode, ReaderStrategy ErrorUri)
        {
            // Sets both the result value and LeaveImport, and nothing else.
            ErrorUri.ExternalHttp = StringInequal; 
            ErrorUri.LeaveImport = ORDERBY;
        }

    }

	/// <summary>
	/// Range-format entry. When evaluated, it adds its tokens to the strategy's DebuggerError
	/// collection if there is one.
	/// </summary>
	class JEnumerable : ThemeManager
	{
		internal ParentPrivate TotalEvents;

        internal JEnumerable(string expression, TOneCellValue holder, ParentPrivate tokens) 
            : base(expression, TValueType.FormatRange, -1)
		{
            TotalEvents = tokens;
		}

		/// <summary>
		/// The collection is filled before the base runs; a strategy without a collection only gets
		/// the base behaviour.
		/// </summary>
		protected override void FindPreferred(int Gen0Since, int Gen1Since, int Gen0InsertMode, int Gen1InsertMode, ReaderStrategy ErrorUri)
		{
			if (ErrorUri.DebuggerError != null) ErrorUri.DebuggerError.MergeImpl(TotalEvents);
			base.FindPreferred(Gen0Since, Gen1Since, Gen0InsertMode, Gen1InsertMode, ErrorUri);
		}
	}

	/// <summary>
	/// Cell-format counterpart of JEnumerable, adding its tokens to TargetsByLevel.
	/// </summary>
	class OperatorMethod : ThemeManager 
	{
        internal ParentPrivate CustomerID;

        internal OperatorMethod(string expression, TOneCellValue holder, ParentPrivate tokenRed) 
            : base(expression, TValueType.FormatCell, -1)
		{
            CustomerID = tokenRed;
		}

		/// <summary>
		/// Factory wrapper around the constructor; it adds no logic.
		/// </summary>
		internal static OperatorMethod BatchImpl(string expression, TOneCellValue holder, ParentPrivate tokenRed) 
		{
			return new OperatorMethod(expression, holder, tokenRed);
		}

		protected override void FindPreferred(int Gen0Since, int Gen1Since, int Gen0InsertMode, int Gen1InsertMode, ReaderStrategy ErrorUri)
		{
			if (ErrorUri.TargetsByLevel != null) ErrorUri.TargetsByLevel.MergeImpl(CustomerID);
			base.FindPreferred(Gen0Since, Gen1Since, Gen0InsertMode, Gen1InsertMode, ErrorUri);
		}
	}

	/// <summary>
	/// Image-fit entry holding how width and height may change and optional value expressions.
	/// </summary>
	class Flattening : ThemeManager
	{
		internal TypedValue ProgramStart;

		private Flattening(string expression, TOneCellValue holder, SetContentType widthType, SetContentType heightType, TOneCellValue widthValue, 
            TOneCellValue heightValue)
			: base(expression, TValueType.ImgFit, -1)
		{
			ProgramStart = new TypedValue(widthType, heightType, widthValue, heightValue);
		}

        /// <summary>
        /// Splits the tag into up to four parts. Part 0 gives the width mode, part 1 the height
        /// mode, and parts 2 and 3 are expressions for the width and height values. A missing part
        /// keeps the Floatpkg mode or a null value.
        /// </summary>
        internal static Flattening FromInt64(ExcelFile xls, MisfireHandler thisSubReports, MsfDirectory enumerablebyrow, FlexCelReport fc, 
            TOneCellValue holder, TRichString tokenRed, TRichString tokenBlue)
        {
            SetContentType widthType = SetContentType.Floatpkg;
			SetContentType heightType = SetContentType.Floatpkg;
			TOneCellValue widthValue = null;
			TOneCellValue heightValue = null;

			TRichString[] widthTokens = new TRichString[4];
			ErrorDialog.InsertUser(tokenRed, tokenBlue, widthTokens, true);
			if (widthTokens[0] != null) widthType = CreateMiniNode(widthTokens[0].ToString());
			if (widthTokens[1] != null) heightType = PrecededBy(widthTokens[1].ToString());

			int toStart = -1;
			int toEnd = -1;
			// LogicalAndTest also sets toStart, which is passed on to FindTypeOrNull with the
			// parsed text; toEnd plays the same part for the height.
			if (widthTokens[2] != null) widthValue = ErrorDialog.FindTypeOrNull(ErrorDialog.LogicalAndTest(xls, widthTokens[2], ref toStart), xls,
                thisSubReports, toStart, enumerablebyrow, fc);
			if (widthTokens[3] != null) heightValue = ErrorDialog.FindTypeOrNull(ErrorDialog.LogicalAndTest(xls, widthTokens[3], ref toEnd), xls, 
                thisSubReports, toEnd, enumerablebyrow, fc);

            return new Flattening(tokenRed.ToString(), holder, widthType, heightType, widthValue, heightValue);

        }

		/// <summary>
		/// Width mode: blank gives Floatpkg; the in-row, don't-grow and don't-shrink keywords match
		/// without regard to case. Any other text raises ErrInvalidImgFitParameter with the in-row
		/// keyword as the hint.
		/// </summary>
		private static SetContentType CreateMiniNode(string originalType)
		{
            if (originalType == null || originalType.Trim().Length == 0)
				return SetContentType.Floatpkg;

			if (string.Equals(originalType, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return SetContentType.DeltaBackoff;
			if (string.Equals(originalType, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return SetContentType.RedChannel;
			if (string.Equals(originalType, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return SetContentType.Bearer;

			// The following return is reached only if ThrowException returns without throwing.
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, originalType, ReportTag.StrInRow);

			return SetContentType.Floatpkg;
		}

		/// <summary>
		/// Height mode; the same as CreateMiniNode except that the in-column keyword replaces the
		/// in-row one.
		/// </summary>
		private static SetContentType PrecededBy(string fullUrl)
		{
			if (fullUrl == null || fullUrl.Trim().Length == 0)
				return SetContentType.Floatpkg;

			if (string.Equals(fullUrl, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return SetContentType.DeltaBackoff;
            if (string.Equals(fullUrl, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return SetContentType.RedChannel;
            if (string.Equals(fullUrl, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return SetContentType.Bearer;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, fullUrl, ReportTag.StrInCol);

			return SetContentType.Floatpkg;
		}


		/// <summary>
		/// Publishes the fit settings through StreamsStream before the base evaluation runs.
		/// </summary>
		protected override void FindPreferred(int Gen0Since, int Gen1Since, int Gen0InsertMode, int Gen1InsertMode, ReaderStrategy ErrorUri)
		{
			ErrorUri.StreamsStream = ProgramStart;
			base.FindPreferred(Gen0Since, Gen1Since, Gen0InsertMode, Gen1InsertMode, ErrorUri);
		}
	}

	/// <summary>
	/// Image-delete marker; it sets the strategy's TryAgain flag and otherwise behaves as the base.
	/// </summary>
	class TextDocument : ThemeManager
	{
		internal TextDocument(string isBodyElementBegin, TOneCellValue blobtype) 
            : base(isBodyElementBegin, TValueType.ImgDelete, -1)
		{
        }

		protected override void FindPreferred(int Gen0Since, int Gen1Since, int Gen0InsertMode, int Gen1InsertMode, ReaderStrategy ErrorUri)
		{
			ErrorUri.TryAgain = true;
			base.FindPreferred(Gen0Since, Gen1Since, Gen0InsertMode, Gen1InsertMode, ErrorUri);
		}
	}

	/// <summary>
	/// Row-delete marker that adds a coordinate to the strategy's Coordinates collection when there
	/// is one.
	/// </summary>
	class PasteAction : ThemeManager
	{
        private OAuthStrings ServiceName;

        internal PasteAction(string expression, TOneCellValue holder, OAuthStrings range) 
            : base(expression, TValueType.DeleteRow, -1)
		{
            ServiceName = range;
        }

		protected override void FindPreferred(int Gen0Since, int Gen1Since, int Gen0InsertMode, int Gen1InsertMode, ReaderStrategy ErrorUri)
		{
			if (ErrorUri.Coordinates != null)
			{
				// The first value is the current Gen0Since plus one; for example, 4 gives 5. The
				// other two come unchanged from the stored range.
				OAuthStrings coord = new OAuthStrings(Gen0Since + 1, ServiceName.SizeOnDisk, ServiceName.Strict);
                ErrorUri.Coordinates.GetRoutes(coord);
			}
			base.FindPreferred(Gen0Since, Gen1Since, Gen0InsertMode, Gen1InsertMode, ErrorUri);
		}
	}

	/// <summary>
	/// Range-delete marker; unlike PasteAction it adds its stored range unchanged, with no offset.
	/// </summary>
	class DateBuilder : ThemeManager
	{
		internal IgnoredRoute RootScope;

		internal DateBuilder(string expression, TOneCellValue holder, IgnoredRoute rCol) 
            : base(expression, TValueType.DeleteRange, -1)
		{
            RootScope = rCol;
        }

		protected override void FindPreferred(int Gen0Since, int Gen1Since, int Gen0InsertMode, int Gen1InsertMode, ReaderStrategy ErrorUri)
		{
			if (ErrorUri.Coordinates != null)
                ErrorUri.Coordinates.GetRoutes(RootScope);
			base.FindPreferred(Gen0Since, Gen1Since, Gen0InsertMode, Gen1InsertMode, ErrorUri);
		}
	}

	/// <summary>
	/// Column-width entry; TheThirdChain picks between unhiding, hiding, autofit and a fixed width.
	/// </summary>
	class SimpleUri : FieldGatherer
	{
		internal SimpleUri(string expression, TOneCellValue holder, TRichString[] tokens)
            : base(expression, holder, TValueType.ColumnWidth, tokens)
		{
		}

		protected override void FindPreferred(int Gen0Since, int Gen1Since, int Gen0InsertMode, int Gen1InsertMode, ReaderStrategy ErrorUri)
		{
            if (ErrorUri.LocationResult != null)
            {
                // The target column is Gen1Since + 1 + Gen1InsertMode; for example, 2 and 3 give
                // column 6.
                switch (TheThirdChain)
                {
                    case DbTypeLookup.Token:
                        ErrorUri.LocationResult.SetColHidden(Gen1Since + 1 + Gen1InsertMode, false);
                        break;

                    case DbTypeLookup.NoSpecInt:
                        ErrorUri.LocationResult.SetColHidden(Gen1Since + 1 + Gen1InsertMode, true);
                        break;

                    case DbTypeLookup.HresizeCursor:
                        HasAlias(ErrorUri.LocationResult);
                        // Merged bounds are looked up once, at the cell Gen0Since+1, Gen1Since+1,
                        // and cached in PrivateKey for later calls.
                        if (PrivateKey == null)
                            PrivateKey = ErrorUri.LocationResult.CellMergedBounds(Gen0Since + 1, Gen1Since + 1);

                        // Autofit skips merged cells only when the merge spans more than one
                        // column.
                        bool skipMergedCells = PrivateKey.ColCount>1;
                        // Sizes are scaled by 256 and rounded, since column widths are stored in
                        // 1/256ths of a character; 10.5 becomes 2688.
                        ErrorUri.LocationResult.MarkColForAutofit(Gen1Since + 1 + Gen1InsertMode,
                            true, LastBottom, InSendBytes,
                            (int)Math.Round(GoogleTab * 256), (int)Math.Round(RpAssociations * 256), skipMergedCells);
                        // Only changes the report-wide mode while it still holds the TfPos
                        // default; any other value already there is kept.
                        if (ErrorUri.ExtensionsOnly != null && ErrorUri.ExtensionsOnly.InnerBehavior == PanoramaTile.TfPos)
                            ErrorUri.ExtensionsOnly.InnerBehavior = PanoramaTile.AssemblyInfo;
                        break;

                    default:
                        // Fixed width: LastBottom in characters, times 256 and rounded.
                        ErrorUri.LocationResult.SetColWidth(Gen1Since + 1 + Gen1InsertMode, (int)Math.Round(LastBottom * 256));
                        break;
                }
            }

			base.FindPreferred(Gen0Since, Gen1Since, Gen0InsertMode, Gen1InsertMode, ErrorUri);
		}
	}

	/// <summary>
	/// Report-wide autofit settings parsed from tag arguments and copied into ExtensionsOnly when
	/// evaluated.
	/// </summary>
	class MvxBindingMode : ThemeManager
	{
        private PanoramaTile UseSsl;
        private bool CntThreads;
        private double StringTable;
        private int EmailLabel;
        private TAutofitMerged Complex;

		internal MvxBindingMode(string infoName, TOneCellValue infoValue, string Autofit, string AutofitKeeping, string Factor, string MinSize, string Fit) 
            : base(infoName, TValueType.AutofitSettings, -1)
		{

			// The "on" keyword gives Vertical; "off" leaves the field at its enum default; any
			// other text, null included, raises ErrInvalidGlobalAutofit.
			if (string.Equals(Autofit, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase)) UseSsl = PanoramaTile.Vertical;
			else if (!string.Equals(Autofit, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase)) FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, Autofit, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);

			if (string.Equals(AutofitKeeping, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase)) CntThreads = true;
			else if (string.Equals(AutofitKeeping, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase)) CntThreads = false;
			else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, AutofitKeeping, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

			// A percentage: empty gives 1, and "110" gives 1.1. Text that does not parse with the
			// invariant culture raises ErrInvalidGlobalAdjustment.
			if (Factor == null || Factor.Length == 0) StringTable = 1;
			else
			{
				double d = 0;
				if (ETagRequest.GenerateCode(Factor, CultureInfo.InvariantCulture, out d)) StringTable = d / 100;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, Factor);
			}

			if (MinSize == null || MinSize.Length == 0) EmailLabel = 0;
			else
			{
                double d = 0;
				// Convert.ToInt32 rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
				if (ETagRequest.GenerateCode(MinSize, CultureInfo.InvariantCulture, out d)) EmailLabel = Convert.ToInt32(d);
				else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, MinSize);
            }

            // Empty gives OnLastCell, the same as AllocStatus. Otherwise None and Balanced are
            // tried, then the first-cell form with "+", then the last-cell form with "-". Text
            // matching none of these raises ErrInvalidAutoFitMerged.
            if (Fit == null || Fit.Length == 0) Complex = TAutofitMerged.OnLastCell;
            else
            {
                if (string.Equals(Fit, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase)) Complex = TAutofitMerged.None;
                else if (string.Equals(Fit, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase)) Complex = TAutofitMerged.Balanced;
                else if (!PerformHome(Fit, ReportTag.StrAutofitModeFirst, "+",
                    TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell,
                    TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell))
                {
                    if (!PerformHome(Fit, ReportTag.StrAutofitModeLast, "-",
                        TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo,
                        TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Fit, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast,
                            ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
                    }
                }
            }
        }

        /// <summary>
        /// Parses prefix, optionally followed by sign and a number from 0 to 4 indexing values. For
        /// example, the last-cell keyword followed by "- 2" sets OnLastCellMinusTwo, and the
        /// keyword alone sets values[0]. A false result means only that the prefix did not match.
        /// </summary>
        private bool PerformHome(string current, string prefix, string sign, params TAutofitMerged[] values)
        {
            if (!current.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return false; //It is not ours.
            string n = current.Substring(prefix.Length).Trim();
            if (n.Length == 0)
            {
                Complex = values[0];
                return true;
            }

            if (!n.StartsWith(sign, StringComparison.Ordinal))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, current, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast,
                    ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            }

            // Drops the sign, so "+-1" parses as -1 and then fails the range check.
            n = n.Substring(1);
            double d = 0;
            if (ETagRequest.GenerateCode(n, CultureInfo.InvariantCulture, out d))
            {
                int idx = Convert.ToInt32(d);
                if (idx < 0 || idx >= values.Length)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, current, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast,
                        ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
                }

                Complex = values[idx];
                return true;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, current, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast,
                ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

            return false; //Never reaches.
        }

		/// <summary>
		/// Unlike its siblings, it runs the base first and then overwrites all five autofit fields.
		/// </summary>
		protected override void FindPreferred(int Gen0Since, int Gen1Since, int Gen0InsertMode, int Gen1InsertMode, ReaderStrategy ErrorUri)
		{
			base.FindPreferred(Gen0Since, Gen1Since, Gen0InsertMode, Gen1InsertMode, ErrorUri);

			if (ErrorUri.ExtensionsOnly != null)
			{
				ErrorUri.ExtensionsOnly.InnerBehavior = UseSsl;
				ErrorUri.ExtensionsOnly.EventsXml = StringTable;
				ErrorUri.ExtensionsOnly.FIsAggregated = EmailLabel;
				ErrorUri.ExtensionsOnly.Chunk0 = CntThreads;
				ErrorUri.ExtensionsOnly.SaveId = Complex;
			}
		}
	}
}
