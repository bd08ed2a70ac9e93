/*
 * Builds report tag evaluators and the data-table helpers they rely on. Each Migration subclass
 * checks its arguments in the constructor and then writes its result into the CaseLabel in
 * VisitBinary, setting Adapter to ClaimedIdLabel and Doers to the value. The evaluators produce a
 * computed cell reference, an HTML-typed value, a name-exists flag and a format check. The second
 * half holds disposable holders, a lookup cache keyed by arrays of values with a comparer that
 * converts them first, and VirtualDataTable wrappers. The wrappers pass calls through to an inner
 * table, cap row counts, or expose one row-position column or no columns at all.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Reference tag that yields a cell reference string; the argument count handled in the
	/// constructor decides whether VisitBinary builds the address from fixed offsets or from a
	/// named range.
	/// </summary>
	internal class RequestOnly: Migration
	{
        /// <summary>
        /// Row and column offsets, set only by the two-argument form and left at 0 otherwise.
        /// </summary>
        private readonly int EndDelta;
        private readonly int CopyData;
        /// <summary>
        /// Per-sheet anchors for the named range, indexed by the name's sheet index; it stays null
        /// in the offset form, and VisitBinary uses that null to tell the two forms apart.
        /// </summary>
        private readonly TCellAddress[] ItemTitle;
        private readonly string GenderFemale;
        /// <summary>
        /// Set only by the three-argument form; when true the row comes from the range alone and is
        /// emitted as absolute.
        /// </summary>
        private readonly bool MaximumParallelism;
        /// <summary>
        /// Column counterpart of MaximumParallelism, taken from the third argument.
        /// </summary>
        private readonly bool NullableOption;

        internal RequestOnly(ExcelFile Segment, TOneCellValue OptionFlip, string StringOrProperty, List<TRichString> CaptionText):
            base(StringOrProperty, TValueType.Ref, -1)
		{
            // One to three arguments are accepted; zero or more than three throws before any field
            // is set.
            if (CaptionText.Count <= 0)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, StringOrProperty);
            if (CaptionText.Count > 3)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, StringOrProperty);

            EndDelta = 0;
            CopyData = 0;
            ItemTitle = null;
            GenderFemale = string.Empty;
			if (CaptionText.Count == 1 || CaptionText.Count == 3)
            {
                GenderFemale = CaptionText[0].DetachDragDrop();

                // One slot per sheet plus slot 0. Every name whose text matches, ignoring case,
                // fills the slot of its own sheet index, so a name defined on several sheets gets
                // several anchors.
                ItemTitle = new TCellAddress[Segment.SheetCount + 1];
                bool found = false;
				for (int i = 1; i <= Segment.NamedRangeCount; i++)
				{
					TXlsNamedRange nr = Segment.GetNamedRange(i);
					if (String.Equals(GenderFemale,nr.Name, StringComparison.CurrentCultureIgnoreCase))
					{
                        ItemTitle[nr.NameSheetIndex] = new TCellAddress(Segment.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
                        found = true;
					}
				}
                // A name that matched no defined range throws here instead of failing later during
                // evaluation.
                if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, GenderFemale);

                if (CaptionText.Count == 3)
                {
                    // Each flag must be the formula TRUE or FALSE token, compared after trimming
                    // and ignoring case; any other text throws, and FALSE leaves the flag at its
                    // default of false.
                    string tagBool = CaptionText[1].DetachDragDrop().Trim();
                    if (string.Equals(tagBool, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) {MaximumParallelism = true;}
                    else if (!string.Equals(tagBool, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) 
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, tagBool, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));

                    tagBool = CaptionText[2].DetachDragDrop().Trim();
                    if (string.Equals(tagBool, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) {NullableOption = true;}
                    else if (!string.Equals(tagBool, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, tagBool, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
                    
                }
			}

			// In the two-argument form both arguments are numbers parsed with the invariant
			// culture and floored, so "2.7" gives 2 and "-0.5" gives -1.
			if (CaptionText.Count == 2)
			{
				double genId = 0;
				if (!MainForm.ResolveTypeRef(CaptionText[0].DetachDragDrop().Trim(), System.Globalization.CultureInfo.InvariantCulture, out genId))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, CaptionText[0].DetachDragDrop());
                EndDelta = (int)Math.Floor(genId);

				double otherGenId = 0;
				if (!MainForm.ResolveTypeRef(CaptionText[1].DetachDragDrop().Trim(), System.Globalization.CultureInfo.InvariantCulture, out otherGenId))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, CaptionText[1].DetachDragDrop());
                CopyData = (int)Math.Floor(otherGenId);
			}
		}

	    protected override void VisitBinary(int _rowOffset, int _colOffset, int _rows, int _cols, CaseLabel _functionResult)
	    {
            _functionResult.Adapter = ClaimedIdLabel;
            
            TCellAddress ret;

            // Offset form: row is _rowOffset + _rows + EndDelta + 1. For example, _rowOffset 3,
            // _rows 5 and EndDelta 2 give row 11; _colOffset 0, _cols 1 and CopyData 0 give column
            // 2.
            if (ItemTitle == null)
                ret = new TCellAddress(_rowOffset + _rows + EndDelta+1, _colOffset + _cols + CopyData+1);
            else
            {
                // The anchor for the active sheet is preferred, with slot 0 as the fallback; if
                // both slots are empty there is no anchor for this sheet and the tag throws.
                TCellAddress newGen = ItemTitle[_functionResult.CorFunction.ActiveSheet];
                if (newGen == null)
                    newGen = ItemTitle[0];

                if (newGen == null)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, GenderFemale);
                
                string baseRefSheet = string.Empty;
                // The sheet name is kept only when the anchor is on a different sheet from the one
                // being written, so same-sheet references stay unqualified.
                if (!string.Equals(newGen.Sheet, _functionResult.CorFunction.SheetName, StringComparison.CurrentCultureIgnoreCase)) baseRefSheet = newGen.Sheet;
                
                // A relative part moves with _rows or _cols: an anchor at row 4 with _rows 2 gives
                // row 6, while an absolute row stays at 4.
                int baseRow = MaximumParallelism ? 0 : _rows;
                int baseCol = NullableOption ? 0 : _cols;
                ret = new TCellAddress(baseRefSheet, baseRow + newGen.Row, baseCol + newGen.Col, MaximumParallelism, NullableOption);
            }

            // Doers receives the reference as text through CellRef.
            _functionResult.Doers = ret.CellRef;
	    }
	}

	/// <summary>
	/// HTML-valued tag whose only own work is to pick one of two ChromedEnpoint values, based on
	/// the constructor flag.
	/// </summary>
	internal class StackFieldExpr : Migration
	{
		private readonly ChromedEnpoint serializerType;
		internal StackFieldExpr(string _methodName, TOneCellValue _function, bool forSingleProperty):
			base(_methodName, TValueType.Html, -1)
		{
			if (forSingleProperty) serializerType = ChromedEnpoint.ReadOnlyS;
			else serializerType = ChromedEnpoint.DisplayName;
		}

		protected override void VisitBinary(int _rowOffset, int _colOffset, int _rows, int _cols, CaseLabel _functionResult)
		{
			// ColBegin is set first, and then the base implementation runs.
			_functionResult.ColBegin = serializerType;
			base.VisitBinary(_rowOffset, _colOffset, _rows, _cols, _functionResult);
		}
	}

	/// <summary>
	/// Boolean tag whose answer is fixed when the tag is built; VisitBinary ignores its position
	/// arguments and always returns the value computed in the constructor.
	/// </summary>
	internal class ConsumerInfo : Migration 
	{
        private readonly bool _isViewData;

		
		internal ConsumerInfo(TOneCellValue _functionResult, TRichString _parameters, TRichString _parameters2, PdbFile _authentication, FlexCelReport _preResolved, DefaultImpl _writes)
            : base(_parameters.ToString(), TValueType.Defined, -1)
		{
			List<TRichString> parms = new List<TRichString>();
			string formuf = _parameters.ToString();


			// OnReceiving fills parms from the two raw parameter texts: the first entry is the
			// name to test, and the optional second chooses global or local lookup.
			DenialReason.OnReceiving(_parameters, _parameters2, parms); 
		
			if (parms.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, formuf);
			if (parms.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, formuf);

			// Without a second argument the lookup is global; only the two defined keywords are
			// accepted, ignoring case.
			bool trueGlobal = true;
			if (parms.Count>=2)
			{
				string globalDef = parms[1].DetachDragDrop(); 
				if (string.Equals(globalDef, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase)) 
					trueGlobal = true;
				else if (string.Equals(globalDef, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase)) 
					trueGlobal = false;
				else
					FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, globalDef, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);

			}

            // The check runs once here, against the collections as they are at construction time.
            _isViewData = IsXhrView(parms[0].DetachDragDrop(), trueGlobal, _authentication, _preResolved, _writes);
		}

        protected override void VisitBinary(int _rowOffset, int _colOffset, int _rows, int _cols, CaseLabel _functionResult)
        {
            _functionResult.Adapter = ClaimedIdLabel;
            _functionResult.Doers = _isViewData;
        }

        /// <summary>
        /// A name without the dataset separator has anything after ParamDelim cut off. It is then
        /// looked up in the authentication collection and three report collections, and any hit
        /// returns true. A name containing the separator goes to ShowTaskTest.
        /// </summary>
        private static bool IsXhrView(string _parameter, bool logOnWs, PdbFile authentication, FlexCelReport preResolved, DefaultImpl _tokenWriteRows)
        {
            if (_parameter.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
            {
                string colRef = _parameter;
                int paramDelta = colRef.IndexOf(ReportTag.ParamDelim);
                string imageName = paramDelta < 0 ? colRef : colRef.Substring(0, paramDelta);
                ObjExpr imageSource = null;
                // Each report collection is skipped when preResolved is null, so with no report
                // only ProbeType is consulted.
                if (preResolved != null) imageSource = preResolved.DefaultRadius;

                ViewActions resSource = null;
                if (preResolved != null) resSource = preResolved.DevicesPath;
                GeoJsonFeature imgSource = null;
                if (preResolved != null) imgSource = preResolved.HasNothing;

                if (authentication.ProbeType != null && authentication.ProbeType.ContainsKey(imageName)) return true;
                if (resSource != null && resSource.ContainsKey(imageName)) return true;
                if (imageSource != null && imageSource.ContainsKey(imageName)) return true;
                if (imgSource != null && imgSource.ContainsKey(imageName)) return true;

                return false;
            }



            return ShowTaskTest(_parameter, logOnWs, _tokenWriteRows, preResolved);

        }

		/// <summary>
		/// The text is split at the last separator, so with two separators the dataset part keeps
		/// the first one and only the text after the last separator is the field name.
		/// </summary>
		private static bool ShowTaskTest(string _parameter, bool dsInsteadOfAnd, DefaultImpl writes, FlexCelReport preResolved)
		{
		    DefaultImpl _currentWriter= writes;

			int lastPoint = _parameter.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (lastPoint < 0) return false;

			string dsName = _parameter.Substring(0,lastPoint);
			string propName = _parameter.Substring(lastPoint+1);

			int paramDelta = propName.IndexOf(ReportTag.ParamDelim);
			string propName2 = paramDelta < 0 ? propName : propName.Substring(0,paramDelta);
	
				
			int res = -1;

			// Global lookup asks the report for the dataset by name. Local lookup walks the
			// SymbolStream chain from writes to the first entry whose FaqBlank matches dsName,
			// ignoring case, and asks its ChildObject for the field.
			if (dsInsteadOfAnd)
			{
				DockItem preResolvedRs = ShowStats(dsName, preResolved);
				if (preResolvedRs == null) return false; 
				res = preResolvedRs.NuSpec.GetColumn(propName2);
			}
			else
			{
				while (_currentWriter != null && !string.Equals(_currentWriter.FaqBlank, dsName, StringComparison.CurrentCultureIgnoreCase)) _currentWriter = _currentWriter.SymbolStream;
				if (_currentWriter == null || _currentWriter.ChildObject == null) return false;
				res = _currentWriter.ChildObject.FindLabel(propName2);
			}

			// These four special names count as present in any dataset once the dataset itself was
			// found; an unknown dataset has already returned false above.
			if (string.Equals(propName2, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(propName2, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(propName2, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(propName2, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;

			// An ordinary field exists only if the lookup gave a non-negative index.
			return (res >= 0);

		}

		private static DockItem ShowStats(string _parameter, FlexCelReport resp)
		{
			// With no report there is nothing to search, so the global lookup ends with null and
			// the caller returns false.
			if (resp == null) return null;
			return resp.GetLink(_parameter);
		}
	}

	/// <summary>
	/// Boolean tag that evaluates a second cell value and returns whether the PortFinder's
	/// ToSpinOrbitals accepts its text.
	/// </summary>
	internal class StreamPosition : Migration
	{
        private readonly TOneCellValue function;
        private readonly PortFinder errorStringBuilder;

		/// <summary>
		/// The constructor is private, so instances come only from AddHint; of the two cell values
		/// passed in, _function2 is the one stored.
		/// </summary>
		private StreamPosition(string _method, TOneCellValue _function, TOneCellValue _function2, PortFinder _errorStringBuilder):
			base(_method, TValueType.DefinedFormat, -1)
		{
			function = _function2;
			errorStringBuilder = _errorStringBuilder;
		}

		internal static StreamPosition AddHint(string _method, TOneCellValue _function, TOneCellValue _function2, PortFinder _errorStringBuilder)
		{
            return new StreamPosition(_method, _function, _function2, _errorStringBuilder);
		}

		protected override void VisitBinary(int _rowOffset, int _colOffset, int _rows, int _cols, CaseLabel _functionResult)
		{
            // A fresh CaseLabel collects the inner value, so the outer result is written only once
            // the boolean is known.
            CaseLabel _res = new CaseLabel();
			function.CanBeVolatile(_rowOffset, _colOffset, _rows, _cols, _res);
            bool codeBalance = errorStringBuilder.ToSpinOrbitals(_res.Doers.DetachDragDrop());
            _functionResult.Adapter = ClaimedIdLabel;
            _functionResult.Doers = codeBalance;
		}
	}

    /// <summary>
    /// Holds two arrays of cell values and a period. Dispose disposes every non-null entry and
    /// skips null arrays and null slots.
    /// </summary>
    internal class LoggingLevel:IDisposable
    {
        internal TOneCellValue[] resultText;
        internal int period;
        internal TOneCellValue[] filteredParameters;

        #region IDisposable Members

        public void Dispose()
        {
            if (resultText != null)
                foreach (TOneCellValue t in resultText)
                    if (t != null) t.Dispose();
            if (filteredParameters != null)
                foreach (TOneCellValue t in filteredParameters)
                    if (t != null) t.Dispose();

            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Pairs a DataView with the current row and the key that row was found for.
    /// </summary>
    internal class AndChainFilter:IDisposable
    {
        internal System.Data.DataView dv;
        internal System.Data.DataRowView curRow;
        internal object[] curKey;

        internal AndChainFilter(System.Data.DataView _dv)
        {
            dv = _dv;
        }

        /// <summary>
        /// True only when a key is stored and _key matches it element by element, with equal
        /// length, nulls matching only nulls and other values compared by Equals. For example, a
        /// stored {1, null} matches {1, null} but not {1, 0}.
        /// </summary>
        internal bool UrlForNew(object[] _key)
        {
            if (curKey == null) return false;
            if (_key == null || curKey.Length != _key.Length) return false;
            for (int i = 0; i < curKey.Length; i++)
            {
                if (curKey[i] == null)
                {
                    if (_key[i] != null) return false;
                }
                else if (!curKey[i].Equals(_key[i])) return false;
            }
            return true;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // dv is cleared after disposal, so a second Dispose does not touch the view again.
            if (dv != null) dv.Dispose();
            dv = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Keys are compared ordinally ignoring case, so "Orders" and "ORDERS" share one entry.
    /// </summary>
    internal sealed class GeoNearHits:Dictionary<string, AndChainFilter>
    {
        public GeoNearHits()
            : base(StringComparer.OrdinalIgnoreCase)
        {}

    }

    /// <summary>
    /// Caches lookup tables: for each lookup definition, a map from key values to the result value.
    /// </summary>
    internal class HttpMessage
    {
        /// <summary>
        /// Key arrays are compared by content through the shared SearchDetails comparer, not by
        /// array identity.
        /// </summary>
        private readonly Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> CacheData = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();

        private static readonly SearchDetails TopicsFilters = new SearchDetails();

        /// <summary>
        /// Callers check this before GetUriString, because Add there throws for a tag that is
        /// already cached.
        /// </summary>
        internal bool WriteCString(TLookupFieldDefinition tag)
        {
            return CacheData.ContainsKey(tag);
        }

        /// <summary>
        /// Reads the dataset from the first row to Eof. If two rows share a key, the later row's
        /// result wins. An empty dataset still stores an empty map, so later GetPoint calls return
        /// null instead of throwing.
        /// </summary>
        internal void GetUriString(VirtualDataTableState _dataSet, TLookupFieldDefinition tag)
        {
            Dictionary<object[], object> ld = new Dictionary<object[], object>(TopicsFilters);
            _dataSet.MoveFirst();

            while (!_dataSet.Eof())
            {
                object[] key = new object[tag.KeyFields.Length];
                for (int i = 0; i < key.Length; i++)
                    key[i] = _dataSet.GetValue(tag.KeyFields[i]);
                ld[key] = _dataSet.GetValue(tag.ResultField);

                _dataSet.CombinedAsset();
            }
            CacheData.Add(tag, ld);
        }

        /// <summary>
        /// The tag must already be loaded by GetUriString, since indexing CacheData throws
        /// KeyNotFoundException otherwise; a key that is not found returns null, the same as a
        /// stored null result.
        /// </summary>
        internal object GetPoint(TLookupFieldDefinition tag, object[] keys)
        {
            object ret;
            if (CacheData[tag].TryGetValue(keys, out ret)) return ret;
            return null;
        }
    }

    /// <summary>
    /// Compares key arrays by content after ConvertToAllowedObject normalizes each element, so
    /// elements that convert to the same object compare equal.
    /// </summary>
    internal class SearchDetails: IEqualityComparer<object[]>
    {
        #region IEqualityComparer<object[]> Members

        public bool Equals(object[] x, object[] y)
        {
            if (x.Length != y.Length) return false;
            for (int i = 0; i < x.Length; i++)
            {
                // The two-argument Equals here is object.Equals, which treats two nulls as equal
                // and otherwise calls Equals on the first value.
                if (!Equals(TExcelTypes.ConvertToAllowedObject(x[i], true), TExcelTypes.ConvertToAllowedObject(y[i], true))) return false;
            }

            return true;

        }

        public int GetHashCode(object[] obj)
        {
            // The hash is taken from the whole converted array through TestAsDateTime rather than
            // element by element.
            return PaymentItem.TestAsDateTime(TExcelTypes.ConvertToAllowedObject(obj, true));

        }
        #endregion
    }

    /// <summary>
    /// Table whose only column is the row-position column; its state is a Purchase built over this
    /// table.
    /// </summary>
    internal class RevertsSample:VirtualDataTable
    {
        internal string DetermineMode;

        [Borrower]
        internal Address CodeManage;
        internal int ReadNoLocation;

        public int ESCAPE;

        public RevertsSample(string _name,VirtualDataTable _parent, string GiveAndType, int TabWidth): base(_name,_parent)
        {
            DetermineMode = GiveAndType;
            ReadNoLocation = TabWidth;
        }

        public override System.Globalization.CultureInfo Locale 
        {
            get 
            { 
                // CodeManage must be set before Locale is read, or this access throws.
                return CodeManage.UndoPrimitives;
            }
        }

        public override VirtualDataTableState CreateState(string dataSetName, TMasterDetailLink[] visibleColumns, TSplitLink relation)
        {
            return new FlexCel.Core.Purchase(this);
        }

        public override int ColumnCount
        {
            get { return 1; }
        }

        /// <summary>
        /// A case-insensitive match gives index 0, and any other name gives -1, meaning the column
        /// does not exist.
        /// </summary>
        public override int GetColumn(string columnName)
        {
            if (String.Equals(columnName, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase))
                return 0;

            return -1;
        }

        /// <summary>
        /// With a single column, every index returns the same name.
        /// </summary>
        public override string GetColumnName(int Column)
        {
            return ReportTag.StrRowPosColumn;
        }

        public override string GetColumnCaption(int Column)
        {
            return ReportTag.StrRowPosColumn;
        }
    }

    /// <summary>
    /// Wraps another table and passes everything through to it, except that states from CreateState
    /// go through LongConstant with PaddingPattern as the row limit.
    /// </summary>
    internal class SpecBase:VirtualDataTable
	{
        internal VirtualDataTable Drawing;

        internal int PaddingPattern;

        public SpecBase(string _name, VirtualDataTable _parent, VirtualDataTable Debug, int LoggedInCountryMasteryId): base(_name,_parent)
        {
            Drawing = Debug;
            PaddingPattern = LoggedInCountryMasteryId;
        }

        public override System.Globalization.CultureInfo Locale 
        {
            get 
            { 
                return Drawing.Locale;
            }
        }

        public override VirtualDataTableState CreateState(string dataSetName, TMasterDetailLink[] visibleColumns, TSplitLink relation)
        { 
            return new LongConstant(this, PaddingPattern, Drawing.CreateState(dataSetName, visibleColumns, relation));
        }

        public override int ColumnCount 
        {
            get {
                return Drawing.ColumnCount;
            }
        }

        public override int GetColumn(string columnName)
        {
            return Drawing.GetColumn(columnName);
        }

        public override string GetColumnName(int Column)
        {
            return Drawing.GetColumnName(Column);

        }

        public override string GetColumnCaption(int Column)
        {
            return Drawing.GetColumnCaption(Column);
        }

        /// <summary>
        /// Filtered and distinct results are wrapped again, so the row limit carries over to
        /// derived tables.
        /// </summary>
        public override VirtualDataTable FilterData(string name, string filter)
        {
            return new SpecBase(name, this, Drawing.FilterData(name, filter),PaddingPattern);
        }

        public override VirtualDataTable GetDistinct(string name, int[] ReferrerVersions)
        {
            return new SpecBase(name, this, Drawing.GetDistinct(name, ReferrerVersions), PaddingPattern);
        }

        public override TRelation GetRelationWith(VirtualDataTable GraphQl)
        {
            return Drawing.GetRelationWith(GraphQl);
        }
    }

    /// <summary>
    /// State wrapper that caps the reported row counts at BoolError and passes reads, moves and
    /// master-record changes to the inner state.
    /// </summary>
    internal class LongConstant:VirtualDataTableState
	{
		private readonly VirtualDataTableState PackageFiles;
		private readonly int BoolError;

        public LongConstant(VirtualDataTable Top, int MaxVisibleStatements, VirtualDataTableState DocumentState)
            : base(Top)
		{
			PackageFiles = DocumentState;
			BoolError = MaxVisibleStatements;
		}

		public override int RowCount 
		{
			get 
			{
				// This is the minimum of the two: 10 inner rows with a limit of 3 report 3, and 2
				// inner rows report 2.
				if (PackageFiles.RowCount < BoolError) return PackageFiles.RowCount;
				return BoolError;
			} 
		}

        /// <summary>
        /// Reads are not limited, so the index reaches the inner state unchanged.
        /// </summary>
        public override object GetValue(int _index)
		{
			return PackageFiles.GetValue(_index);
		}


        public override object GetValue(int _rowIndex, int _columnIndex)
        {
            return PackageFiles.GetValue(_rowIndex, _columnIndex);
        }

        public override void MoveFirst()
		{
			PackageFiles.MoveCaretRight();
		}

		public override void MoveNext()
		{
			PackageFiles.CombinedAsset();
		}

        public override int Position
        {
            get
            {
                return PackageFiles.Position;
            }
        }

		public override void MoveMasterRecord(TMasterDetailLink[] filtrableColumns, TSplitLink relation)
		{
			PackageFiles.MoveMasterRecord(filtrableColumns, relation);
		}

        /// <summary>
        /// The filtered count gets the same cap as RowCount.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] visibleCols)
        {
            int res = PackageFiles.FilteredRowCount(visibleCols);
            if (res < BoolError) return res;
            return BoolError;
        }
	}

    /// <summary>
    /// Wraps another table like SpecBase, passing column and relation calls through and carrying
    /// three extra values into the AppBase state it creates.
    /// </summary>
    internal class PayBillDialog : VirtualDataTable
    {
        internal VirtualDataTable FixedSysString;

        internal int CharacterUpper;
        internal int ErrorType;
        internal object Improved;

        public PayBillDialog(string _name, VirtualDataTable _parent, VirtualDataTable Type, int ReadSize, int Param, object _onPublish)
            : base(_name, _parent)
        {
            FixedSysString = Type;
            CharacterUpper = ReadSize;
            ErrorType = Param;
            Improved = _onPublish;
        }

        

        public override CultureInfo Locale
        {
            get
            {
                return FixedSysString.Locale;
            }
        }

        public override VirtualDataTableState CreateState(string dataSetName, TMasterDetailLink[] visibleColumns, TSplitLink relation)
        {
            return new AppBase(this, CharacterUpper, ErrorType, Improved, FixedSysString.CreateState(dataSetName, visibleColumns, relation));
        }


        public override int ColumnCount
        {
            get { return FixedSysString.ColumnCount; }
        }

        public override int GetColumn(string name)
        {
            return FixedSysString.GetColumn(name);
        }

        public override string GetColumnName(int column)
        {
            return FixedSysString.GetColumnName(column);            
        }

        public override string GetColumnCaption(int column)
        {
            return FixedSysString.GetColumnCaption(column);
        }

        public override VirtualDataTable FilterData(string name, string filter)
        {
            // New wrappers keep the same three values, so filtered and distinct views behave like
            // the original.
            return new PayBillDialog(name, this, FixedSysString.FilterData(name, filter), CharacterUpper, ErrorType, Improved);
        }

        public override VirtualDataTable GetDistinct(string name, int[] Value)
        {
            return new PayBillDialog(name, this, FixedSysString.GetDistinct(name, Value), CharacterUpper, ErrorType, Improved);
        }

        public override TRelation GetRelationWith(VirtualDataTable SortOrders)
        {
            return FixedSysString.GetRelationWith(SortOrders);
        }
    }

    /// <summary>
    /// Table with no columns whose NameModel state receives Redundancies; any column lookup by name
    /// or index throws ErrInvalidColumn.
    /// </summary>
    internal class ScopeDocument : VirtualDataTable
    {
        internal int Redundancies;

        public ScopeDocument(string _name, VirtualDataTable _parent, int _noRetries)
            : base(_name, _parent)
        {
            Redundancies = _noRetries;
        }

        public override CultureInfo Locale
        {
            get
            {
                // There is no inner table to take a locale from, so the current culture is used.
                return CultureInfo.CurrentCulture;
            }
        }

        
        public override VirtualDataTableState CreateState(string dataSetName, TMasterDetailLink[] visibleColumns, TSplitLink relation)
        {
            return new NameModel(this, Redundancies);
        }

        public override int ColumnCount
        {
            get { return 0; }
        }

        public override int GetColumn(string colName)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, colName);
            return 0;
        }

        public override string GetColumnName(int Column)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Column);
            return string.Empty;
        }

        public override string GetColumnCaption(int Column)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Column);
            return string.Empty;
        }
    }

    /// <summary>
    /// Pairs a table state with an int row value.
    /// </summary>
    internal struct UsingStatement
    {
        public VirtualDataTableState AsyncAdvice;
        public int FetchDevices;

        public UsingStatement(VirtualDataTableState _state, int _curRow)
        {
            AsyncAdvice = _state;
            FetchDevices = _curRow;
        }
    }
}
