/*
 * Builds the value nodes that report tags turn into. Each subclass hands a TValueType to its base
 * class and overrides TestDateLocal, which gets four ints and an AssemblyEx. Some subclasses act
 * on targets the AssemblyEx carries, such as row heights, hidden rows, page breaks and delete
 * markers, and then defer to the base. Others write their result into BorderFrame and
 * PossibleTypes. The static factories split tag text into dataset, field and parameter parts,
 * resolve datasets and columns, and return the matching node. Nested TOneCellValue expressions are
 * evaluated through SetPassword into a separate AssemblyEx, whose BorderFrame is then read back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Report{
	/// <summary>
	/// Node of type FormatRange that gives its stored MockHelper to the MyOpenId target, when one
	/// is present, before the base step runs.
	/// </summary>
	internal class BaseCalendar: Flattening
	{
		internal MockHelper IgnoreFinal;

		internal BaseCalendar(string SaveAll, TOneCellValue ProjectType, MockHelper BindingContext)
			: base(SaveAll, TValueType.FormatRange, -1)
		{
			IgnoreFinal = BindingContext;

		}

		protected override void TestDateLocal(int Compiler, int CurrentSchemas, int HasClrType, int ResultType, AssemblyEx UseSsl)
		{
			// Without a MyOpenId target the MockHelper is not handed on, but the base step still
			// runs.
			if (UseSsl.MyOpenId != null) UseSsl.MyOpenId.Separator1(IgnoreFinal);
			base.TestDateLocal(Compiler, CurrentSchemas, HasClrType, ResultType, UseSsl);
		}
	}

	/// <summary>
	/// Node of type ImgDelete; it only raises the TokenSecret flag on the shared AssemblyEx and
	/// leaves the rest to the base step.
	/// </summary>
	internal class BundlesHelper: Flattening
	{
		internal BundlesHelper(string SaveAll, TOneCellValue ProjectType)
			: base(SaveAll, TValueType.ImgDelete, -1)
		{
		}

		protected override void TestDateLocal(int Capped, int IsNullableType, int Valuefff, int SyncingFolder, AssemblyEx ResultString)
		{
			ResultString.TokenSecret = true;
			base.TestDateLocal (Capped, IsNullableType, Valuefff, SyncingFolder, ResultString);
		}
	}

	/// <summary>
	/// Node of type DeleteRow that passes a PluginLoader to the SourcePathVar target.
	/// </summary>
	internal class SampleWcf2 : Flattening
	{
        private PluginLoader  Clauses;

        internal SampleWcf2(string Ordinal, TOneCellValue NumberOfHits, PluginLoader NewImageHeight)
			: base(Ordinal, TValueType.DeleteRow, -1)
		{
            Clauses = NewImageHeight;
		}


		protected override void TestDateLocal(int ProviderHelper, int TrueStatement, int OrderbyToken, int IsAddOn, AssemblyEx PresetValues)
		{
			if (PresetValues.SourcePathVar != null)
			{
                // A new PluginLoader is built on each call. It takes the first int argument plus
                // one and copies the other two values from the stored one, so with ProviderHelper
                // 4 it receives 5.
                PluginLoader Srta = new PluginLoader(ProviderHelper+1, Clauses.FontSize, Clauses.Ldvirtftn);
			    PresetValues.SourcePathVar.SetMargins(Srta);
			}
			base.TestDateLocal (ProviderHelper, TrueStatement, OrderbyToken, IsAddOn, PresetValues);
		}
	}

	/// <summary>
	/// Node of type DeleteRange that passes its stored DropModel unchanged to the SourcePathVar
	/// target.
	/// </summary>
	internal class TimerType: Flattening
	{
		internal DropModel CopyFailed;

		internal TimerType(string CloseInput, TOneCellValue SubProperty2, DropModel RegisterMap)
			: base(CloseInput, TValueType.DeleteRange, -1)
		{
            CopyFailed = RegisterMap;
		}

		protected override void TestDateLocal(int CatchToken, int TraceLevel, int FoldingManager, int RouteResolver, AssemblyEx IsEditable)
		{
            if (IsEditable.SourcePathVar != null)
            {
                IsEditable.SourcePathVar.SetMargins(CopyFailed);
            }
			base.TestDateLocal (CatchToken, TraceLevel, FoldingManager, RouteResolver, IsEditable);
		}
	}



	/// <summary>
	/// Node of type RowHeight that acts on the workbook in AwaitCapable according to GitBranchName.
	/// </summary>
	internal class Global : IntersectNode
	{
		internal Global(string DBProvider, TOneCellValue ImageSource, TRichString[] IsReuseSlot) : base(DBProvider, ImageSource, TValueType.RowHeight, IsReuseSlot)
		{
		}

		protected override void TestDateLocal(int OnExpression, int IsPositive, int SnapshotTime, int ByExpressions, AssemblyEx ResponseText)
		{
			if(ResponseText.AwaitCapable != null)
			{
				// Each branch targets the same row: the first argument plus one plus the third.
				// With OnExpression 4 and SnapshotTime 2 that is row 7.
				switch(GitBranchName)
				{
					case FakeRouteCache.HasThis:
						ResponseText.AwaitCapable.SetRowHidden(OnExpression + 1 + SnapshotTime, false);
						break;
					case FakeRouteCache.FlagFrozen:
						ResponseText.AwaitCapable.SetRowHidden(OnExpression + 1 + SnapshotTime, true);
						break;
					case FakeRouteCache.TheDescription:
						// In the autofit branch, the merged bounds are taken once from the cell at
						// the first and second arguments plus one, without the third-argument
						// offset, and cached in RequestFormat for later calls.
						OutputType(ResponseText.AwaitCapable);

						if (base.RequestFormat == null)
						{ 
							base.RequestFormat = ResponseText.AwaitCapable.CellMergedBounds(OnExpression + 1, IsPositive + 1);
						}

						// A merge covering more than one row sets MergedRange, so
						// MarkRowForAutofit receives true for that case.
						bool MergedRange = base.RequestFormat.RowCount > 1;
						// ClaimedId and LastRead are multiplied by 20 and rounded before being
						// passed, so 12.5 becomes 250.
						ResponseText.AwaitCapable.MarkRowForAutofit(OnExpression + 1 + SnapshotTime, true, DatabaseName, Senders, (int)Math.Round(ClaimedId * 20d), (int)Math.Round(LastRead * 20d), MergedRange);
						// MdAbstract is filled with ArrayProvider.PartitionKey only while it is
						// still 0, so a value set earlier is kept.
						if (ResponseText.RBrace != null && ResponseText.RBrace.MdAbstract == 0) ResponseText.RBrace.MdAbstract = ArrayProvider.PartitionKey;

						break;

					default:
						// Any other GitBranchName sets a fixed height of DatabaseName times 20,
						// rounded, so 15 gives 300.
						ResponseText.AwaitCapable.SetRowHeight(OnExpression + 1 + SnapshotTime, (int)Math.Round(DatabaseName * 20d));
						break;
				}
			}
			base.TestDateLocal (OnExpression, IsPositive, SnapshotTime, ByExpressions, ResponseText);
		}


	}

	/// <summary>
	/// Node of type HPageBreak; it breaks at the first argument plus one plus the third.
	/// </summary>
	internal class BaseJob: Flattening
	{
        internal BaseJob(string Secondaries, TOneCellValue OldProxy)
            : base(Secondaries, TValueType.HPageBreak, -1)
		{
		}

		protected override void TestDateLocal(int HostScreen, int Handled, int AreaUrl, int TestMember, AssemblyEx CaretBrush)
		{
			if (CaretBrush.AwaitCapable != null) CaretBrush.AwaitCapable.InsertHPageBreak(HostScreen + 1 + AreaUrl, true);
			base.TestDateLocal (HostScreen, Handled, AreaUrl, TestMember, CaretBrush);
		}
	}

	/// <summary>
	/// Node of type VPageBreak; unlike BaseJob it uses the second and fourth arguments, so ShowIcon
	/// 2 and GroupBy 1 break at 4.
	/// </summary>
	internal class AFunction: Flattening
	{
        internal AFunction(string RegexValidator, TOneCellValue VarCallsites)
            : base(RegexValidator, TValueType.VPageBreak, -1)
		{
		}

		protected override void TestDateLocal(int PadCharacter, int ShowIcon, int ResponseFlag, int GroupBy, AssemblyEx Pathname)
		{
			if (Pathname.AwaitCapable != null) Pathname.AwaitCapable.InsertVPageBreak(ShowIcon + 1 + GroupBy, true);
			base.TestDateLocal (PadCharacter, ShowIcon, ResponseFlag, GroupBy, Pathname);
		}
	}


	/// <summary>
	/// Node that reads one column, or a whole record, from a dataset; GetStackValue is its only way
	/// of being built.
	/// </summary>
	internal class CircularList: Flattening
	{
		/// <summary>
		/// Dataset the value is read from; GetHTML returns it.
		/// </summary>
		private BrowserFixture LineNumberSize;
		/// <summary>
		/// Column index passed to HexDigit. GetStackValue sets -1 for the row-count field, -2 for
		/// the row-position field and 0 for the full dataset.
		/// </summary>
		private int Running;
		#region Auxiliary Functions
		private CircularList(string Breakpoints, TOneCellValue AfterRequest, BrowserFixture WriteConcern, int Authority, int SwitchToken, TValueType Parents)
			:base(Breakpoints, Parents, SwitchToken)
		{
			LineNumberSize = WriteConcern;
			Running = Authority;
		}

        /// <summary>
        /// Searches the IsSecondary collection of the given dataset for an entry with a matching
        /// name, compared case-insensitively in the current culture. Entries that are null or have
        /// no IsComplex are skipped. Returns null when the input is null or nothing matches.
        /// </summary>
        internal static BrowserFixture RemoveBuffer1(BrowserFixture ArgumentCount, string BaseCodec)
        {
            if (ArgumentCount == null || ArgumentCount.IsSecondary == null) return null;

            for (int i = 0; i < ArgumentCount.IsSecondary.RelativeUrl; i++)
            {
                BrowserFixture dr = ArgumentCount.IsSecondary[i];
                if (dr == null || dr.IsComplex == null) continue;

                if (string.Equals(dr.ScrollOffset, BaseCodec, StringComparison.CurrentCultureIgnoreCase)) return dr;
            }
            return null;
        }

		/// <summary>
		/// Splits tag text at the first DbSeparator into dataset name and remainder, then splits
		/// the remainder at the first ParamDelim into field name and parameters. The parameters are
		/// cut from the rich string, so their formatting survives.
		/// </summary>
		internal static void WriteLeb128(TRichString SalePrice, out string IsPointer, out string VimHost, out TRichString Uptime, bool ForumId)
		{
			string Field = SalePrice.ToString();
			int PosDB = Field.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

			if (PosDB < 0) 
			{
				// With no separator and ForumId false, this reports a missing member; with ForumId
				// true, the whole text is taken as the dataset name.
				if (!ForumId) FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, Field);

				IsPointer = Field;
				VimHost = null;
				Uptime = null;
				return;
			}

			IsPointer = Field.Substring(0, PosDB);
			string RestOfField = Field.Substring(PosDB + 1);

			int PosParam = RestOfField.IndexOf(ReportTag.ParamDelim);
			VimHost = (PosParam < 0)? RestOfField : RestOfField.Substring(0, PosParam);
			// The offsets assume each separator is one character. With PosDB 6 and PosParam 5, the
			// parameters start at 6+1+5+1 = 13.
			Uptime = (PosParam < 0)? null : SalePrice.Substring(PosDB + 1 + PosParam + 1);
		}

        /// <summary>
        /// Factory that turns a dataset-dot-field tag into a node. The full-captions field gives a
        /// ClusterInfoDto, a known column or special field gives a CircularList, and anything else
        /// that carries parameters is evaluated as a function into a DailyCalendar.
        /// </summary>
        internal static Flattening GetStackValue(ExcelFile Jobdatamap, TImageHAlign ReturnTo, int SessionId, TOneCellValue AggregateId, TRichString Extract, BrowserFixture ExplicitHeight, int UserMapper, FlexCelReport OPIdentifier, bool LocalName)
		{
			string Name = Extract.ToString();
			string DataSetName;
			string FieldName;
			TRichString Rest;

			WriteLeb128(Extract, out DataSetName, out FieldName, out Rest, false);

            if (string.Equals(FieldName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
            {
                return new ClusterInfoDto(Name, AggregateId, DataSetName, UserMapper, OPIdentifier);
            }
			
            // The dataset is first searched up the CanGet chain, by name and case-insensitively.
            BrowserFixture        Dataset        = ExplicitHeight;

            while (Dataset != null && !string.Equals(Dataset.ScrollOffset, DataSetName, StringComparison.CurrentCultureIgnoreCase)) Dataset = Dataset.CanGet;

			if (string.Equals(FieldName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
			{
				//Even if we don't find the ds, this could still work, because it can be part of the session.
				
				if (Dataset == null  || Dataset.IsComplex == null)
                    Dataset = RemoveBuffer1(ExplicitHeight, DataSetName);

                // If neither the chain nor the IsSecondary search finds it, a dataset is built
                // from the schema RunElevated returns. It is passed to ReadGuid on the same
                // IsSecondary collection that RemoveBuffer1 searches.
                if (Dataset == null || Dataset.IsComplex == null)
                {
                    var Schema = OPIdentifier.RunElevated (DataSetName, Name);
                    Dataset = new BrowserFixture(ValueParser.IsKnownPath(OPIdentifier), Schema.Concat(ExplicitHeight, OPIdentifier.IsIdentity, OPIdentifier.Contains), ExplicitHeight, new TXlsCellRange(1, 1, 1, 1), DataSetName, Instance2.UnexpectedEOF, false, DataSetName, false);
                    ExplicitHeight.IsSecondary.ReadGuid(Dataset);
                }
				// The row-count field never looks up a column and uses -1.
				return new CircularList(Name, AggregateId, Dataset, -1, UserMapper, TValueType.DataSet);
			}

			if (Dataset == null  || Dataset.IsComplex == null)
			{
                // Other fields only build a missing dataset when LocalName is set; otherwise the
                // error checks further down deal with it.
                if (LocalName)
                {
                    var Schema = OPIdentifier.RunElevated (DataSetName, Name);
                    Dataset = new BrowserFixture(ValueParser.IsKnownPath(OPIdentifier), Schema.Concat(ExplicitHeight, OPIdentifier.IsIdentity, OPIdentifier.Contains), ExplicitHeight, new TXlsCellRange(1, 1, 1, 1), DataSetName, Instance2.UnexpectedEOF, false, DataSetName, false);
                    if (ExplicitHeight != null) ExplicitHeight.IsSecondary.ReadGuid(Dataset);
                }
			}
						
			bool ColPos = string.Equals(FieldName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
			bool FullDs = string.Equals(FieldName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);

			int Column = -1;

			// Column stays -1 when there is no dataset or range to look the field up in.
			if (Dataset != null && Dataset.IsComplex != null)
				Column = Dataset.IsComplex.ReadChars(FieldName);
			
			// The function path is taken when the dataset or its range is missing, or when the
			// field is neither a real column nor one of the two special names.
			if (Dataset == null || Dataset.IsComplex == null || (Column < 0 && !ColPos && !FullDs))
			{
				// Without parameters this cannot be a function. The checks go from dataset to
				// range to column, so the most basic missing piece is the one reported.
				if (Rest == null)
				{
					if (Dataset == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, DataSetName, Name);	
					if (Dataset.IsComplex == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, Name);	
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, FieldName, Dataset.IsComplex.FileChunks);
				}
			
				//Not found, is a function.

				TOneCellValue Parameters = FakeSettings.GetValue2(FakeSettings.CreateVim(Jobdatamap, Rest, ref SessionId), Jobdatamap, ReturnTo, SessionId, ExplicitHeight, OPIdentifier);
				// The parameters are parsed with the shared SessionId, which CreateVim may change
				// by reference.
				return new DailyCalendar(Name, AggregateId, Parameters, UserMapper);
			}

			// The special fields are tested before the plain column, so they win even if a real
			// column has the same name.
			if (ColPos)	return new CircularList(Name, AggregateId, Dataset, -2, UserMapper, TValueType.DataSet);
			if (FullDs)	return new CircularList(Name, AggregateId, Dataset, 0, UserMapper, TValueType.FullDataSet);
			return new CircularList(Name, AggregateId, Dataset, Column, UserMapper, TValueType.DataSet);
		}
		#endregion

		/// <summary>
		/// Reads one value from the dataset's current data and stores it with this node's type. The
		/// base step is not called.
		/// </summary>
		protected override void TestDateLocal(int Nullreal, int Alignment, int DequeueCount, int Member2, AssemblyEx IsOperator)
		{
            int Wing = Running;
			// && binds tighter than ||, so FullDataSetCaptions always adds the offset, while
			// FullDataSet adds it only for a non-negative column. With Running 0 and UriTemplate
			// 3, column 3 is read.
			if (Running >= 0 && MainWindow == TValueType.FullDataSet || MainWindow == TValueType.FullDataSetCaptions)
				Wing = Running + IsOperator.UriTemplate;
			
			object Val = LineNumberSize.IsComplex.HexDigit(Wing);
			string StrVal = Val as string;
			// Carriage returns in string values become spaces, so "a\r\nb" is stored as "a \nb".
			if (StrVal != null && StrVal.IndexOf('\r') >= 0)
			{
				Val = StrVal.Replace('\r', ' ');
			}

			// For the full dataset, Interface also receives the dataset's Invoked value.
			if (MainWindow == TValueType.FullDataSet)
			{
				IsOperator.Interface = LineNumberSize.IsComplex.Invoked;
			}

			IsOperator.BorderFrame = Val;
			IsOperator.PossibleTypes = MainWindow;
		}


		internal override BrowserFixture GetHTML()
		{
			return LineNumberSize;
		}
	}

	/// <summary>
	/// Lookup node: evaluates a key expression, then searches a second dataset for the matching
	/// record and reads a column from it.
	/// </summary>
	internal class HavingClause: Flattening
	{
		/// <summary>
		/// Key expression; it is owned by this node and released in Dispose.
		/// </summary>
		private TOneCellValue Acquired;
		private int ClientCallback;
		/// <summary>
		/// Dataset searched by the lookup, resolved by name in the constructor.
		/// </summary>
		DockedPane StateMouseOver;
		string CbParams;

		#region Auxiliary Functions
		/// <summary>
		/// Resolves the dataset and column up front, so a bad name is reported when the tag is
		/// parsed rather than when a cell is filled.
		/// </summary>
		private HavingClause(string IsCSSHack, TOneCellValue IsVector, string ExamplePrefix, string BatchSize, TOneCellValue FormIndex, string IsShiftMasked, int ExpiresColumn, FlexCelReport Amount, string Encodings) 
			:base(IsCSSHack, TValueType.Lookup, ExpiresColumn)
		{

			Acquired = FormIndex;

			StateMouseOver = Amount.SetSelected(ExamplePrefix);
			if (StateMouseOver == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, ExamplePrefix, Encodings);
			ClientCallback = StateMouseOver.MessageBuilder.GetColumn(IsShiftMasked);
			if (ClientCallback < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, IsShiftMasked, ExamplePrefix);

			CbParams = BatchSize;
		}

		/// <summary>
		/// Acquired is released only on an explicit dispose, and the base dispose runs even if that
		/// throws.
		/// </summary>
		protected override void Dispose(bool Person)
		{
			try
			{
				if (Person && Acquired != null) Acquired.Dispose();
			}
			finally
			{
				base.Dispose(Person);
			}
		}

        /// <summary>
        /// Factory that splits the parameters into four parts. Part 0 names the dataset, part 1 is
        /// passed to Lookup, part 2 is parsed as the key expression and part 3 names the column to
        /// read.
        /// </summary>
        internal static HavingClause TryGetHeader(ExcelFile SigningHost, TImageHAlign IsUndecided, BrowserFixture ConditionType, FlexCelReport CloseOutput, TOneCellValue Mscorlib, TRichString Int64Property, TRichString RefireCount)
		{
			TRichString[] FromString = new TRichString[4];
			int FormatId = -1;
			FakeSettings.TestCInt64Id(Int64Property, RefireCount, FromString);

			int    RelUrl       = -1;
			// If the first rich-text run starts at character 0, its font index goes to the base;
			// otherwise -1 is used.
			if (Int64Property.RTFRunCount > 0) {
				if (Int64Property.RTFRun(0).FirstChar == 0)
				{
					RelUrl = Int64Property.RTFRun(0).FontIndex;
				}
			}
			return new HavingClause (Int64Property.ToString(), Mscorlib, FromString [0].ToString (), FromString [1].ToString (), FakeSettings.GetValue2 (FakeSettings.CreateVim (SigningHost, FromString [2], ref FormatId), SigningHost, IsUndecided, FormatId, ConditionType, CloseOutput), FromString [3].ToString (), RelUrl, CloseOutput, Int64Property.ToString ());
		}
		#endregion

		/// <summary>
		/// The key is evaluated into a separate AssemblyEx that shares Alterations, so the key's
		/// own result does not overwrite this cell's fields.
		/// </summary>
		protected override void TestDateLocal(int MsgTypeId, int JobStoreClass, int CausesDirty, int GlobalReadLock, AssemblyEx Repeatcount)
		{
            Repeatcount.PossibleTypes = MainWindow;
            AssemblyEx PopupBar = new AssemblyEx(Repeatcount.Alterations);
			Acquired.SetPassword(MsgTypeId, JobStoreClass, CausesDirty, GlobalReadLock, PopupBar);
			object Dbr = null;
			// A key that evaluates to an array is passed as several key values; any other result
			// is wrapped as a single key.
			object[] VList = PopupBar.BorderFrame as object[];
			if (VList != null)
			{
				Dbr = StateMouseOver.MessageBuilder.Lookup(ClientCallback, CbParams, VList);
			}
			else
			{
				Dbr = StateMouseOver.MessageBuilder.Lookup(ClientCallback, CbParams, new object[] {PopupBar.BorderFrame});
			}

			// When no record matches, the cell value is set to null.
			if (Dbr == null)
			{
                Repeatcount.BorderFrame = null;
			}
			else
			{
				object Env = Dbr;
				string Esc = Env as string;
				if (Esc != null && Esc.IndexOf('\r') >= 0)
				{
					Env = Esc.Replace('\r', ' ');
				}

                Repeatcount.BorderFrame = Env;
			}

		}
	}

	/// <summary>
	/// Aggregate node that joins the values of one dataset field across all its records into one
	/// string.
	/// </summary>
	internal class MiniWeb : TcpServiceType
    {
		/// <summary>
		/// Text placed between joined values; it defaults to a single space.
		/// </summary>
		private string Antialias;

		#region Auxiliary Functions

		private MiniWeb(string IncrementValue, TOneCellValue IsConstant, BrowserFixture LocalInstance, int NewState, Lifted CssRule, Lifted AsDateTime, string IsWin32, string AXFormats, TValueType GuidValue)
			: base(IncrementValue, IsConstant, LocalInstance, NewState, CssRule, AsDateTime, IsWin32, GuidValue)
		{
			Antialias = AXFormats;
		}

        /// <summary>
        /// Factory for the aggregate tag. Part 0 is dataset-dot-field, part 1 is the delimiter
        /// expression, and parts 2 and 3 are optional text for Lifted. A fresh dataset is always
        /// built from the RunElevated schema.
        /// </summary>
        internal static Flattening AddTerminal(ExcelFile InKeyword, TImageHAlign Counter8, int VerifiedEmail, TOneCellValue Authenticator, TRichString MessageHandler, TRichString KeyUpdates, BrowserFixture ExitFlag, FlexCelReport ModeKind)
		{
			TRichString[] FromString = new TRichString[4];

			FakeSettings.HashStream(MessageHandler, KeyUpdates, FromString, true);
			
			string DataSetName;
			string FieldName;
			TRichString Rest;

			// A missing dataset separator is accepted only when part 2 is present.
			CircularList.WriteLeb128(FromString[0], out DataSetName, out FieldName, out Rest, FromString[2] != null);

			// The delimiter expression is evaluated and converted with the invariant culture.
			string Delimiter = (FromString[1] == null) ? " " : Convert.ToString(FakeSettings.IsValueType(FromString[1]), CultureInfo.InvariantCulture);
            DockedPane Schema = ModeKind.RunElevated (DataSetName, FromString [0].ToString());
            BrowserFixture     Dataset    = new BrowserFixture(ValueParser.IsKnownPath(ModeKind), Schema.Concat(ExitFlag, ModeKind.IsIdentity, ModeKind.Contains), ExitFlag, new TXlsCellRange(1, 1, 1, 1), DataSetName, Instance2.UnexpectedEOF, false, DataSetName, false);
            if (ExitFlag != null) ExitFlag.IsSecondary.ReadGuid(Dataset);

			Lifted Prefix = null;
			if (FromString[2] != null && FromString[2].ToString().Trim().Length > 0)
			{
				Prefix = new Lifted(FromString[2].ToString(), InKeyword, Dataset, ModeKind, Counter8);
			}

			Lifted Postfix = null;
			if (FromString[3] != null && FromString[3].ToString().Trim().Length > 0) 
			{
				Postfix = new Lifted(FromString[3].ToString(), InKeyword, Dataset, ModeKind, Counter8);
			}

			int Column = -1;
			// With a prefix expression present, no column is looked up and -1 is passed.
			if (Prefix == null) Column = Dataset.IsComplex.GetLine(FieldName);

			return new MiniWeb(Convert.ToString((string)MessageHandler, CultureInfo.CurrentCulture), Authenticator, Dataset, Column, Prefix, Postfix, GeoJsonObject.ResetSelection(FromString[2]), Delimiter, TValueType.Aggregate);
		}

		#endregion

		/// <summary>
		/// Walks every record of the dataset and appends each non-null value, inserting the
		/// delimiter only between values that are kept.
		/// </summary>
		protected override void TestDateLocal(int SelectedFont, int CalendarBase, int CurrentPalette, int IsEditing, AssemblyEx CryptoKeyStore)
		{
            CryptoKeyStore.PossibleTypes = MainWindow;
			HasBytes FocusVal = Bounds.IsComplex;
			FocusVal.GetTwoArgs();

			StringBuilder Result = new StringBuilder();
			bool First = true;

			// For values a, null and b with delimiter ", ", the result is "a, b". Skipped records
			// add no delimiter.
			while (!FocusVal.ToUInt32())
			{
				try
				{
                    if (AsJsonBytes(FocusVal, SelectedFont, CalendarBase, CurrentPalette, IsEditing, CryptoKeyStore))
					{
						continue;
					}
                    object Val = CreateNullable(FocusVal, SelectedFont, CalendarBase, CurrentPalette, IsEditing, CryptoKeyStore);
					// Values rejected by Derived.Remove1 are skipped just like nulls.
					if (Derived.Remove1(Val) || Val == null)
					{
						continue;
					}

					if (!First && Antialias != null) Result.Append(Antialias);
					Result.Append(Val.ToString());
					First = false;
				}
				finally
				{
					// ByteArrays is called in finally, so each continue still moves to the next
					// record; otherwise the loop would not move on.
					FocusVal.ByteArrays();
				}
			}
            CryptoKeyStore.BorderFrame = Result.ToString();
		}


	}

	/// <summary>
	/// Array node: evaluates each parameter expression and stores the results as an object array.
	/// </summary>
	internal class Clipper: Flattening
	{
		internal TOneCellValue[] HashProv;

		internal Clipper(string IsVariadic, TOneCellValue HasSecurity, TOneCellValue[] OnceProp)
			: base(IsVariadic, TValueType.Array, -1)
		{
			HashProv = OnceProp;
		}

        internal static Clipper ConvertToInt(ExcelFile QueueId, TImageHAlign RefNum, BrowserFixture IsXrds, FlexCelReport AnyChar, TOneCellValue StatusBarText, TRichString Relation, TRichString XamlSource)
		{
			List<TRichString> FromString = new List<TRichString>();
			// FormatId is passed by reference from one part to the next, so a change made while
			// parsing one part carries into the next.
			int FormatId = -1;
			FakeSettings.OpenDefault(Relation, XamlSource, FromString);

			TOneCellValue[] Arr = new TOneCellValue[FromString.Count];
			for (int i = 0; i < Arr.Length; i++)
			{
				Arr[i] = FakeSettings.GetValue2(FakeSettings.CreateVim(QueueId, FromString[i], ref FormatId), QueueId, RefNum, FormatId, IsXrds, AnyChar);
			}
			
			return new Clipper(Relation.ToString(), StatusBarText, Arr);
		}
		/// <summary>
		/// With no parameters, the cell value becomes an empty array.
		/// </summary>
		protected override void TestDateLocal(int IsReturnValue, int TableName, int StorageSize, int KeysAsStrings, AssemblyEx TranslationKey)
		{
			object[] VList = new object[HashProv.Length];
            AssemblyEx PopupBar = new AssemblyEx();
			for (int i = 0; i < VList.Length; i++)
			{
                // The scratch AssemblyEx is reset before each element, so no field from one
                // element leaks into the next. Alterations is restored because each element
                // evaluates in the caller's context.
                PopupBar.AsStream();
                PopupBar.Alterations=TranslationKey.Alterations;
                HashProv[i].SetPassword(IsReturnValue, TableName, StorageSize, KeysAsStrings, PopupBar);
                VList[i] = PopupBar.BorderFrame;
			}

            TranslationKey.BorderFrame = VList;
            TranslationKey.PossibleTypes = MainWindow;
		}
	}

	/// <summary>
	/// Evaluate node that hands the four arguments, Alterations and UriTemplate to its Lifted
	/// expression and stores the result.
	/// </summary>
	internal class ChromeManager: Flattening
	{
		private Lifted IterationCode;
		internal ChromeManager(string AllModes, TOneCellValue ABoolean, Lifted PublicKeyToken) : base(AllModes, TValueType.Evaluate, -1)
		{
			IterationCode = PublicKeyToken;
		}

		protected override void TestDateLocal(int Database, int ItemsInflight, int UrlPathSegment, int Domain, AssemblyEx ClientState)
		{
            ClientState.BorderFrame = IterationCode.FormatSpeed(Database, ItemsInflight, UrlPathSegment, Domain, ClientState.Alterations, ClientState.UriTemplate);
            ClientState.PossibleTypes = MainWindow;
 		}
	}


}
