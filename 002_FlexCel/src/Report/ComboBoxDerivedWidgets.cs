/*
 * Defines the value kinds a report template expression can hold, each a ComboBoxWidget subclass.
 * Every concrete class overrides MediaMixin1 to fill a RangeSlider with its value when the report
 * evaluates a cell. Factory methods such as UpdateName, MaxDepth and SetTimeRange split tag text
 * into parameters and resolve data set names and columns against the report. They also compile
 * nested parameter expressions through Slink32 before construction, so missing data sets or
 * columns are reported through FlxMessages.ThrowException while the template is parsed. At
 * evaluation time the result goes into the slider's RelationalMask. Widgets that own a nested
 * expression or data view dispose it with themselves.
 */
using System;

namespace FlexCel.Report
{
	/// <summary>
	/// Wraps a fixed value given at construction and reports it, with the Const type, on every
	/// evaluation.
	/// </summary>
	internal class CultureChange : ComboBoxWidget
	{
		internal object NewBsonInt32;

		internal CultureChange(TOneCellValue GlobalCache, object FalseStatement):base ("Constant", TValueType.Const, -1)
		{
			NewBsonInt32 = FalseStatement;
		}

		override protected void MediaMixin1(int Absolute3, int CanUndo, int BaseName, int BaseUrl, RangeSlider CacheDir)
		{
			CacheDir.RelationalMask = NewBsonInt32;
			CacheDir.CheckRed = ColonAssign;
		}

	}
}

namespace FlexCel.Report
{
	/// <summary>
	/// Carries a cell format that is handed to the slider's CmapIndex before the base writes its
	/// value; when CmapIndex is null the format is not applied for that evaluation.
	/// </summary>
	internal class ClassWithTitle : ComboBoxWidget
	{
		internal DisableAll BlobsElement;

		internal ClassWithTitle(string PhysicalPath, TOneCellValue CSVX, DisableAll DefaultChecked):base (PhysicalPath, TValueType.FormatCell, -1)
		{
			BlobsElement = DefaultChecked;
		}

		internal static ClassWithTitle TranslateSkip(string ThisProp, TOneCellValue PointValue, DisableAll DefaultChecked)
		{
			return new ClassWithTitle(ThisProp, PointValue, DefaultChecked);
		}
		override protected void MediaMixin1(int HasMethods, int HasConstant, int PrintingPage, int MessageCount, RangeSlider DeleteAccessor)
		{
			if (DeleteAccessor.CmapIndex != null) DeleteAccessor.CmapIndex.AssignValue(BlobsElement);
			base.MediaMixin1 (HasMethods, HasConstant, PrintingPage, MessageCount, DeleteAccessor);
		}
	}
}

namespace FlexCel.Report
{
	/// <summary>
	/// Image-size tag that keeps a CommandBinder built from two numbers. When the first parameter
	/// is an expression, the binder is rebuilt on each evaluation from that expression's result.
	/// </summary>
	internal class CheckboxAuto : ComboBoxWidget
	{
		internal CommandBinder BoolPrimitiveN;
		private TOneCellValue ObjectToID;

		private CheckboxAuto(string MyString, TOneCellValue IsFolded, double PostProperty, double AsRegex, bool IsFire, TOneCellValue FilteredItems):base (MyString, TValueType.ImgSize, -1)
		{
			BoolPrimitiveN = new CommandBinder(PostProperty, AsRegex, IsFire);
			ObjectToID = FilteredItems;
		}

		internal static CheckboxAuto MaxDepth(FlexCel.Core.ExcelFile ParamTypes, CsrfFixture WebsiteUrl, IndexBased SearchPattern, FlexCelReport ImageId, TOneCellValue RoleName, FlexCel.Core.TRichString Counter6, FlexCel.Core.TRichString Visitor)
		{
			bool NoParams = false;
			TOneCellValue FirstExpression = null;
			double FirstValue = 0;
			double SecondValue = 0;

			// Missing or blank parameters set NoParams, which becomes the binder's third argument,
			// and both numbers stay 0.
			if (Visitor == null || Visitor.ToString().Trim().Length == 0)
			{
				NoParams = true;
			}
			else
			{
				FlexCel.Core.TRichString[] rParms = new FlexCel.Core.TRichString[2];
				Slink32.ReceiveNull(Counter6, Visitor, rParms);

				int iValue;
				// A first parameter that parses as an integer is used as a literal. Anything else
				// is compiled as an expression, and FirstValue stays 0.
				if (FlexCel.Core.FoldingMargin.ToColorBgra(rParms[0].ToString(), out iValue))
				{
					FirstValue = iValue;
				}
				else
				{
					int iRowPos = -1;
					FirstExpression = Slink32.OnStateChange(Slink32.SetStaticType(ParamTypes, rParms[0], ref iRowPos), ParamTypes, WebsiteUrl, iRowPos, SearchPattern, ImageId);
				}

				// The second parameter must be numeric in the invariant culture, or this throws.
				SecondValue = Convert.ToDouble(rParms[1].ToString(), System.Globalization.CultureInfo.InvariantCulture);
			}

			return new CheckboxAuto(Counter6.ToString(), RoleName, FirstValue, SecondValue, NoParams, FirstExpression);
		}

		override protected void MediaMixin1(int HasMethods, int IsEmptyElement, int CanonicalID, int IsDefType, RangeSlider IsHoisted)
		{
			if (ObjectToID != null)
			{
				RangeSlider ValueSlider = new RangeSlider();
				ObjectToID.SeekRandomly(HasMethods, IsEmptyElement, CanonicalID, IsDefType, ValueSlider);
				// The expression result is converted to int with the current culture and becomes
				// the first binder argument; the other two arguments are read back from the binder
				// built at parse time.
				IsHoisted.MethodMapKey = new CommandBinder(Convert.ToInt32(ValueSlider.RelationalMask, System.Globalization.CultureInfo.CurrentCulture), BoolPrimitiveN.Address2, BoolPrimitiveN.LocalEndPoint);
			}
			else
			{
				IsHoisted.MethodMapKey = BoolPrimitiveN;
			}
			base.MediaMixin1 (HasMethods, IsEmptyElement, CanonicalID, IsDefType, IsHoisted);
		}
	}
}

namespace FlexCel.Report
{
	/// <summary>
	/// Passes its StatsContainer to the slider's Labeled object, when there is one, before the base
	/// writes the value.
	/// </summary>
	class RootNamespace : ComboBoxWidget
	{
		internal StatsContainer Objmodel;

		internal RootNamespace(string WarningKind, TOneCellValue PackageFile, StatsContainer ImpossibleThese):base (WarningKind, TValueType.DeleteRange, -1)
		{
			Objmodel = ImpossibleThese;
		}

		override protected void MediaMixin1(int Annotations7, int ServicePoint, int Name1, int InstanceMember, RangeSlider ViewData)
		{
			if (ViewData.Labeled != null) ViewData.Labeled.ToUint(Objmodel);
			base.MediaMixin1 (Annotations7, ServicePoint, Name1, InstanceMember, ViewData);
		}
	}

}

namespace FlexCel.Report
{
	/// <summary>
	/// Reads one field of a data set. CoreCallback holds the column index found at parse time, or
	/// -1 for the row-count column, -2 for the row-position column and 0 for the full data set.
	/// </summary>
	class FilterItems : ComboBoxWidget
	{
        private IndexBased BarData;
		private int CoreCallback;

        private FilterItems(string PhysicalPath, TOneCellValue PointValue, IndexBased BarData, int RunDefaults, int DriftCast, TValueType ContiguousRead)
            : base(PhysicalPath, ContiguousRead, DriftCast)
		{
			this.BarData = BarData;
			this.CoreCallback = RunDefaults;
		}

		/// <summary>
		/// Searches only the direct children in RichParams22.CurrentSchema, matching the name
		/// case-insensitively in the current culture. It returns the first match that has a
		/// SlidingTimeout, or null.
		/// </summary>
		internal static IndexBased AsyncStepOver(IndexBased RichParams22, string Text7)
		{
			if (RichParams22 == null || RichParams22.CurrentSchema == null) return null;
			for (int iIndx=0; iIndx < RichParams22.CurrentSchema.Altitude; iIndx++)
			{
				IndexBased rDependant = RichParams22.CurrentSchema[iIndx];
				if (rDependant != null && rDependant.SlidingTimeout != null && String.Equals(rDependant.AdditionalKeys, Text7, StringComparison.CurrentCultureIgnoreCase)) 
				{
					return rDependant;
				}
			}
			return null;
		}


		/// <summary>
		/// Splits a tag into data set name, field and optional parameters. Syntax gets the text
		/// before the first DbSeparator and Literal the text after it up to the first ParamDelim.
		/// EnglishName gets what follows as rich text, so its formatting is kept. Example: with the
		/// separator at index 4 and the delimiter at index 6 of the remainder, the parameters start
		/// at 4+1+6+1 = 12; each +1 skips one character.
		/// </summary>
		internal static void SerializeArray(FlexCel.Core.TRichString WCard, out string Syntax, out string Literal, out FlexCel.Core.TRichString EnglishName, bool FullNamePattern)
		{
			string sSource = WCard.ToString();
			int iDtPos= sSource.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

			if (iDtPos < 0)
			{
			    // Without a separator the text is an error, unless FullNamePattern accepts it as a
			    // bare data set name; field and parameters are then null.
			    if (!FullNamePattern) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMemberNotFound, sSource);
			    Syntax = sSource;
                Literal = null;
                EnglishName = null;
                return;
			}


			Syntax = sSource.Substring (0, iDtPos);

			string sRest = sSource.Substring(iDtPos+1);

			int iPrms=sRest.IndexOf(ReportTag.ParamDelim);
			Literal= iPrms < 0 ? sRest: sRest.Substring(0, iPrms);
            EnglishName = iPrms < 0 ? null : WCard.Substring(iDtPos + 1 + iPrms + 1);
		}

        internal static ComboBoxWidget UpdateName(FlexCel.Core.ExcelFile CachedImage, CsrfFixture EmailAddresses, int RepeatPeriod, TOneCellValue DummyValue, FlexCel.Core.TRichString Report21, IndexBased Read3bite, int CSVNumber, FlexCelReport TableRow, bool NoRecord)
        {
            // The tag is converted with CreateIfNeeded using the StrQuote marker before it is
            // split. RptString keeps the plain text, which serves as the widget name and in error
            // messages.
            FlexCel.Core.TRichString rt = (FlexCel.Core.TRichString)FlexCel.Core.GeoJsonPoint.CreateIfNeeded((string)Report21, ReportTag.StrQuote);

            string RptString = rt.ToString();
            string Syntax;
            string Literal;
            FlexCel.Core.TRichString rhRow;

            SerializeArray(rt, out Syntax, out Literal, out rhRow, false);
            // Full-data-set captions are handled before any data set lookup, so they never reach
            // the checks below.
            if (String.Equals(Literal, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return new BlockContext(RptString, DummyValue, Syntax, CSVNumber, TableRow);

            // Walks from Read3bite along the Forename chain looking for a data set with this name.
            IndexBased rdsDs = FindWord3(Read3bite, Syntax);

            if (String.Equals(Literal, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
            {
                // A row-count request also accepts a matching child data set. If none is found
                // with a SlidingTimeout, a dynamic data set with a 1x1 range is created and
                // registered under Read3bite, so the count can still be read.
                if (rdsDs == null || rdsDs.SlidingTimeout == null) rdsDs = AsyncStepOver(Read3bite, Syntax);
                if (rdsDs == null || rdsDs.SlidingTimeout == null)
                {
                    ChainsawTarget trDynamicData = TableRow.AddIndexer(Syntax, RptString);
						rdsDs = new IndexBased(ArraySeq_int.GetMetadata(TableRow), trDynamicData.HasDefinition(Read3bite, TableRow.FieldsBuilder,TableRow.SecExHdlr), Read3bite, new FlexCel.Core.TXlsCellRange(1, 1, 1, 1), Syntax, NewLineFinder.QueueHash, false, Syntax, false);
                    Read3bite.CurrentSchema.SetEndpoint(rdsDs);
                }
                return new FilterItems(RptString, DummyValue, rdsDs, -1, CSVNumber, TValueType.DataSet);
            }

            if (rdsDs == null || rdsDs.SlidingTimeout == null)
            {

                // Only with NoRecord is a missing data set created here; otherwise the failure is
                // handled by the checks below.
                if (NoRecord)
                {

                    ChainsawTarget trDynamicData = TableRow.AddIndexer(Syntax, RptString);

                        rdsDs = new IndexBased(ArraySeq_int.GetMetadata(TableRow), trDynamicData.HasDefinition(Read3bite, TableRow.FieldsBuilder, TableRow.SecExHdlr), Read3bite, new FlexCel.Core.TXlsCellRange(1, 1, 1, 1), Syntax, NewLineFinder.QueueHash, false, Syntax, false);
                    Read3bite.CurrentSchema.SetEndpoint(rdsDs);
                }
            }


            bool bIsRowPos = String.Equals(Literal, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
            bool bIsFullDs = String.Equals(Literal, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);
            int iRowPos = -1;
            // Present gives the column index of Literal, or a negative value when the data set has
            // no such column.
            if (rdsDs != null && rdsDs.SlidingTimeout != null) iRowPos = rdsDs.SlidingTimeout.Present(Literal);

            // A missing data set or column is an error only when the tag has no parameters. Errors
            // are checked in order: no data set, no SlidingTimeout, unknown column. With
            // parameters, the tag becomes an UnassignSeat built from the compiled parameter
            // expression, with rdsDs as its data set context.
            if (rdsDs == null || rdsDs.SlidingTimeout == null || (iRowPos < 0 && !bIsRowPos && !bIsFullDs))
            {
                if (rhRow == null) 
                {
                    if (rdsDs == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrDataSetNotFoundInExpression, Syntax, RptString);
                    if (rdsDs.SlidingTimeout == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrDataSetNotInRange, RptString);
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, Literal, rdsDs.SlidingTimeout.NextMarker);
                }

                return new UnassignSeat(RptString, DummyValue, Slink32.OnStateChange(Slink32.SetStaticType(CachedImage, rhRow, ref RepeatPeriod), CachedImage, EmailAddresses, RepeatPeriod, rdsDs, TableRow), CSVNumber);
            }

            // Reserved indices mark the special fields: -2 for row position, and 0 with the
            // FullDataSet type for the whole set; other fields keep their real column index.
            if (bIsRowPos) return new FilterItems(RptString, DummyValue, rdsDs, -2, CSVNumber, TValueType.DataSet);
            if (bIsFullDs) return new FilterItems(RptString, DummyValue, rdsDs, 0, CSVNumber, TValueType.FullDataSet);

            return new FilterItems(RptString, DummyValue, rdsDs, iRowPos, CSVNumber, TValueType.DataSet);
        }

        /// <summary>
        /// Returns the first data set on the Forename chain, starting with Read3bite itself, whose
        /// AdditionalKeys equals Syntax ignoring case in the current culture; it returns null when
        /// the chain ends without a match.
        /// </summary>
        private static IndexBased FindWord3(IndexBased Read3bite, string Syntax)
        {
            IndexBased rdsDs = Read3bite;

            while (rdsDs != null)
            {
                if (String.Equals(rdsDs.AdditionalKeys, Syntax, StringComparison.CurrentCultureIgnoreCase)) break;
                rdsDs = rdsDs.Forename;
            }
            return rdsDs;
        }

		override protected void MediaMixin1(int MovedItems, int AllFields4, int EventArgs, int Scores, RangeSlider FilteredItems)
		{
			int Row = CoreCallback;
			// For a FullDataSet widget, CoreCallback is 0, so output row 5 reads from
			// OnLeaveScript(0 + 5). Other widgets pass CoreCallback itself (a column index, -1 or
			// -2) to BackpatchSize.
			if (CoreCallback >= 0 && ColonAssign == TValueType.FullDataSet || ColonAssign == TValueType.FullDataSetCaptions)
			{
				Row = BarData.SlidingTimeout.OnLeaveScript(CoreCallback + FilteredItems.ObjectTypes);
			}

			object ovValue = BarData.SlidingTimeout.BackpatchSize(Row);
            string sValue = ovValue as string;
            // Each carriage return in a string value becomes a space; the lookup widget below
            // applies the same rule.
            if (sValue != null && sValue.IndexOf('\r') >= 0)
            {
                ovValue = sValue.Replace('\r',' ');
            }


			// Only full-data-set widgets copy the data set's Fragment value into IsAdded.
			if (ColonAssign == TValueType.FullDataSet) 
				FilteredItems.IsAdded = BarData.SlidingTimeout.Fragment;

			FilteredItems.RelationalMask = ovValue;
			FilteredItems.CheckRed = ColonAssign;
		}

		override internal IndexBased OutputJson2()
        {
			return BarData;
		}
	}
}

namespace FlexCel.Report
{
	/// <summary>
	/// Backs the full-data-set-captions tag with its own Behavior1 view over the data set named
	/// ChildNodes; this widget owns that view and disposes it.
	/// </summary>
	class BlockContext : ComboBoxWidget
	{
        private Behavior1 TextFormat;

        internal BlockContext(string SelectedItems, TOneCellValue Cursor3, string ChildNodes, int QuickIndex, FlexCelReport IndexVal4)
            : base(SelectedItems, TValueType.FullDataSetCaptions, QuickIndex)
		{
            ChainsawTarget Thisptr16 = IndexVal4.ReaderSkip(ChildNodes);

			// A missing entry and an entry without a table raise the same data-set-not-found
			// error, with an empty expression text.
			if (Thisptr16 == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrDataSetNotFoundInExpression, ChildNodes, string.Empty);
			VirtualDataTable ds = Thisptr16.Param1;
            if (ds == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrDataSetNotFoundInExpression, ChildNodes, string.Empty);


			Behavior1 nmBookmarkExpression = new Behavior1(ChildNodes, ds, IndexVal4.FieldsBuilder, IndexVal4.SecExHdlr, null, string.Empty, IndexVal4);
			this.TextFormat = nmBookmarkExpression;
		}

		override protected void MediaMixin1(int FirstProp11, int FormattedMessage, int CbName, int ParamObject, RangeSlider DirectionSkip)
		{
			base.MediaMixin1 (FirstProp11, FormattedMessage, CbName, ParamObject, DirectionSkip);
            // With a positive Fragment, the current row is mapped through OnLeaveScript and
            // TryWithKey supplies the value; otherwise the value is null. IsAdded receives
            // Fragment in both cases.
            if (TextFormat.Fragment > 0)
            {
                DirectionSkip.RelationalMask = TextFormat.TryWithKey(TextFormat.OnLeaveScript(DirectionSkip.ObjectTypes));
            }
            else
            {
                DirectionSkip.RelationalMask = null;
            }
			DirectionSkip.IsAdded = TextFormat.Fragment;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// base.Dispose runs in finally, so the base is released even if disposing the view
				// throws.
				if (disposing && TextFormat != null) 
				{
					TextFormat.Dispose();
				}
			}
			finally
			{
				base.Dispose (disposing);
			}		
		}
	}

}

namespace FlexCel.Report
{
	/// <summary>
	/// Lookup tag that matches a key expression's value(s) against key columns of a named data set
	/// and returns the result column. The data set and all columns are resolved once, at
	/// construction, and throw if missing.
	/// </summary>
	class FacebookGraph : ComboBoxWidget
	{
		private TOneCellValue UserID;
		private ChainsawTarget VarStr;
        private TLookupFieldDefinition ArrayStr45;

		private FacebookGraph(string FormatSource1, TOneCellValue VarInt, string QuickTitle, string UnexpectedType, TOneCellValue ErrorShadow, string HttpForbidden, int SimpleIndex, FlexCelReport CodeModel, string BeginProject) : base (FormatSource1, TValueType.Lookup, SimpleIndex)
		{
			UserID = ErrorShadow;
			VarStr = CodeModel.ReaderSkip(QuickTitle);

			if (VarStr == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrDataSetNotFoundInExpression, QuickTitle, BeginProject);
			int iParm42Col = VarStr.Param1.GetColumn(HttpForbidden);

			if (iParm42Col < 0)  FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, HttpForbidden, QuickTitle);
			ArrayStr45 = new TLookupFieldDefinition(GetPixel(VarStr.Param1, UnexpectedType, QuickTitle), iParm42Col, UnexpectedType);
		}

		/// <summary>
		/// Turns a comma-separated list of key column names into indices, trimming each name. For
		/// example, "Id, Code" gives the indices of Id and Code in that order; an unknown name
		/// throws ErrColumNotFound together with CurrentTerm.
		/// </summary>
		private int[] GetPixel(VirtualDataTable Thisptr16, string HttpError, string CurrentTerm)
		{
			if (HttpError == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrEmptyKeyNames);

			string[] fields = HttpError.Split(new char[] {','});
			if (fields.Length < 1) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrEmptyKeyNames);

			int[] ret = new int[fields.Length];
			for (int i=0; i<ret.Length; i++)
			{
				string s = fields[i].Trim();
                int icol = Thisptr16.GetColumn(s);
				if (icol < 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, s, CurrentTerm);
				ret[i] = icol;
			}
			return ret;
		}

		protected override void Dispose(bool disposing)
		{
            try
            {
                if (disposing && UserID != null)
                {
                    UserID.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
		}

		/// <summary>
		/// Expects four parameters in order: data set name, key column list, key value expression
		/// and result column. The key expression is trimmed and compiled against DefaultMessage.
		/// The font index of a rich-text run starting at character 0, or else -1, goes to the base.
		/// </summary>
		internal static FacebookGraph SetTimeRange(FlexCel.Core.ExcelFile ImageSignalValue, CsrfFixture AppId1, IndexBased DefaultMessage, FlexCelReport Address3, TOneCellValue IgnoreLock, FlexCel.Core.TRichString ImportType, FlexCel.Core.TRichString Mapping21)
		{
            int iRowPos = -1;
			FlexCel.Core.TRichString[] rParms = new FlexCel.Core.TRichString[4];
			Slink32.ReceiveNull(ImportType, Mapping21, rParms);

			int iFontIndex = -1;
			if (ImportType.RTFRunCount > 0 && ImportType.RTFRun(0).FirstChar == 0)
			{
				iFontIndex = ImportType.RTFRun(0).FontIndex;
			}
			
			return new FacebookGraph(ImportType.ToString(), IgnoreLock, rParms[0].ToString(), rParms[1].ToString(), Slink32.OnStateChange(Slink32.SetStaticType(ImageSignalValue, rParms[2].Trim(), ref iRowPos), ImageSignalValue, AppId1, iRowPos, DefaultMessage, Address3), rParms[3].ToString(), iFontIndex, Address3, ImportType.ToString());
		}

		override protected void MediaMixin1(int FirstProp11, int FirstDay, int CommandEventArgs, int ClientKey, RangeSlider MiddleName21)
		{
			MiddleName21.CheckRed = this.ColonAssign;
			// The key expression is evaluated into a fresh slider that shares ResolveAll, so the
			// caller's slider keeps its own values.
			RangeSlider CvAmount1 = new RangeSlider(MiddleName21.ResolveAll);
			this.UserID.SeekRandomly(FirstProp11, FirstDay, CommandEventArgs, ClientKey, CvAmount1);
			object oValue=null;

			// An array result supplies one value per key column; any other result is wrapped as a
			// single key.
			object[] oArrayValues = CvAmount1.RelationalMask as object[];

			if (oArrayValues != null)
			{
				oValue = VarStr.Param1.Lookup(ArrayStr45, oArrayValues, VarStr.IsPolymorphic);
			}
			else
			{
				oValue = VarStr.Param1.Lookup(ArrayStr45, new object[] {CvAmount1.RelationalMask}, VarStr.IsPolymorphic);
			}

            // A lookup with no match gives a null value, not an error.
            if (oValue == null)
            {
                MiddleName21.RelationalMask = null;
                return;
            }

            object oRet = oValue;
            string sValue = oRet as string;
            if (sValue != null && sValue.IndexOf('\r') >= 0)
            {
                oRet = sValue.Replace('\r', ' ');
            }

            MiddleName21.RelationalMask = oRet;
		}

	}
}

namespace FlexCel.Report
{
	/// <summary>
	/// Shared state for widgets that evaluate over data set rows. FallbackBinder is a column index,
	/// and negative values pass through unchanged. FixedSysString is an optional formula used
	/// instead of reading the column, and CntUsage an optional filter formula. File3 names the
	/// expression in filter errors.
	/// </summary>
	internal abstract class MapObserver : ComboBoxWidget
	{
		protected int FallbackBinder;
		protected IndexBased HASHSET;
		protected BitSet FixedSysString;
		protected BitSet CntUsage;
		protected string File3;

		protected MapObserver(string HandleSize, TOneCellValue TimeStamp, IndexBased OriginalXri, int ServicePoint, BitSet TextVersion, BitSet ToolName, string HoistedReturn, TValueType OnFound) : base(HandleSize, OnFound, -1)
		{
			FallbackBinder = ServicePoint;
			HASHSET = OriginalXri;
			FixedSysString = TextVersion;
			CntUsage = ToolName;
			File3 = HoistedReturn;
		}

		protected object DependsOnMsmq(Behavior1 ProfileName, int CanWrite, int PropertyChain, int OrderbyToken, int TheGuid1, RangeSlider WriteSymbols)
		{
			if (FixedSysString != null)
			{
				// When a value formula exists, it is evaluated at the given position with the
				// slider's ResolveAll and current row, and no column is read.
				return FixedSysString.ExecuteInLock(CanWrite, PropertyChain, OrderbyToken, TheGuid1, WriteSymbols.ResolveAll, WriteSymbols.ObjectTypes);
			}

			int iRow = CleanMessage(WriteSymbols);
			return ProfileName.BackpatchSize(iRow);
		}

		protected int CleanMessage(RangeSlider SetupState)
		{
			// Non-negative values are offset by the slider's current row, so 3 with ObjectTypes 5
			// gives 8; negative markers are returned unchanged.
			if (FallbackBinder >= 0) return FallbackBinder + SetupState.ObjectTypes;
			return FallbackBinder;
		}

		protected bool SetMethod(Behavior1 PreviousPath, int NumberToSkip, int HttpGone, int SendFailureIn, int NextChar, RangeSlider AppliesTo)
		{
			// Without a filter formula the result is false.
			if (CntUsage == null) return false;

			bool bResult;
			// The filter result must convert to a boolean through RoundTrip. The method returns
			// the negation, so it returns true when the filter evaluates to false; a non-boolean
			// result raises ErrAggFilterMustReturnABooleanValue.
			if (FlexCel.Core.AccessDialect.RoundTrip(CntUsage.ExecuteInLock(NumberToSkip, HttpGone, SendFailureIn, NextChar, AppliesTo.ResolveAll, AppliesTo.ObjectTypes), out bResult))
			{
				return !bResult;
			}

			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrAggFilterMustReturnABooleanValue, File3);
			return false;
		}
	}
}
