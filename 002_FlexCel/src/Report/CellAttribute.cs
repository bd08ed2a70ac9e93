/*
 * Builds the values for several report tags. Each class derives from TableResult, passes its own
 * TValueType to the base, and overrides SelectCalendar to fill the BarDto it receives. The
 * factories MoveOffsetTo and NotEncoded split the tag text with JToken.KeySet, match keywords
 * ignoring case, and parse expression parameters before they construct the object. EntryThisSym
 * and UniqueInput also hand a HostControl to ParentItem.CommitAll, built from the position they
 * receive plus one.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class CompileResult: TableResult
	{
        internal FlexCel.Core.UrlHelper XmlAttribute;
        
		private CompileResult(string GroupHeight, TOneCellValue CustomType, FLOAT10 NumberToReturn, FLOAT10 CallZone, TOneCellValue KnownTypeCode, TOneCellValue CollectionName) 
			: base(GroupHeight, TValueType.ImgFit, -1)
		{
			XmlAttribute = new FlexCel.Core.UrlHelper(NumberToReturn, CallZone, KnownTypeCode, CollectionName);
        }

		/// <summary>
		/// The first parameter takes the InRow keyword set, the second takes the InCol set, and the
		/// last two are parsed as expressions; absent ones stay NullHandle or null.
		/// </summary>
		internal static CompileResult MoveOffsetTo(ExcelFile Expiration, TransformToSsa NameComparer, AddressOne Command1, FlexCelReport SaveAs, TOneCellValue QueryTimeout, TRichString IsBoolean, TRichString TypeHandle)
		{
            FLOAT10 NewProps = FLOAT10.NullHandle;
            FLOAT10 TyleName = FLOAT10.NullHandle;
            TOneCellValue ByteOrder = null;
            TOneCellValue Manager = null;

            TRichString[] Props = new TRichString[] { null, null, null, null };

            // Slots that are still null after this call count as absent parameters.
            JToken.KeySet(IsBoolean, TypeHandle, Props, true);

            if (Props[0] != null)
                NewProps = CanSubstitute(Props[0].ToString());

            if (Props[1] != null)
                TyleName = ToSize(Props[1].ToString());
            

			// Each expression has its own index, which Donate fills through ref before it is
			// passed to ParseNew.
			int StartIndex = -1;
            int NextEntry = -1;

			if (Props[2] != null)
				ByteOrder = JToken.ParseNew(JToken.Donate(Expiration, Props[2], ref StartIndex), Expiration, NameComparer, StartIndex, Command1, SaveAs);


			if (Props[3] != null)
				Manager = JToken.ParseNew(JToken.Donate(Expiration, Props[3], ref NextEntry), Expiration, NameComparer, NextEntry, Command1, SaveAs);

			return new CompileResult(IsBoolean.ToString(), QueryTimeout, NewProps, TyleName, ByteOrder, Manager);
		}


        /// <summary>
        /// Blank text gives NullHandle. Otherwise the text must equal a keyword, ignoring case but
        /// not spaces, so "dontgrow" gives LazyTables while " DontGrow" reaches the error call with
        /// StrInRow as the hint.
        /// </summary>
        private static FLOAT10 CanSubstitute(string CustomMapper)
        {
            if (CustomMapper == null || CustomMapper.Trim().Length == 0) return FLOAT10.NullHandle;
            if (String.Equals(CustomMapper, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return FLOAT10.DocumentsList;
			if (String.Equals(CustomMapper, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return FLOAT10.LazyTables;
			if (String.Equals(CustomMapper, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return FLOAT10.ColumnBucket;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, CustomMapper, ReportTag.StrInRow);
			return FLOAT10.NullHandle;
        }

        /// <summary>
        /// Same as CanSubstitute, with StrInCol in place of StrInRow.
        /// </summary>
        private static FLOAT10 ToSize(string TenantName)
        {
            if (TenantName == null || TenantName.Trim().Length == 0) return FLOAT10.NullHandle;
            if (String.Equals(TenantName, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return FLOAT10.DocumentsList;
			if (String.Equals(TenantName, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return FLOAT10.LazyTables;
			if (String.Equals(TenantName, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return FLOAT10.ColumnBucket;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, TenantName, ReportTag.StrInCol);
			return FLOAT10.NullHandle;
        }

		/// <summary>
		/// LoopWhile is set before the base fills the rest of ScopeCompleted.
		/// </summary>
		protected override void SelectCalendar(int BackingField, int Customers, int FlowDirection, int ImageId, BarDto ScopeCompleted)
		{
			ScopeCompleted.LoopWhile = XmlAttribute;
			base.SelectCalendar(BackingField, Customers, FlowDirection, ImageId, ScopeCompleted);
		}
    }

	internal class EntryThisSym: TableResult
	{
		private ProfileFields IsRemote;

		internal EntryThisSym(string NamespaceUri, TOneCellValue CancelDelegate, ProfileFields IsDebugEnabled)
			: base(NamespaceUri, TValueType.DeleteCol, -1)
		{
			IsRemote = IsDebugEnabled;
		}

		/// <summary>
		/// When there is a ParentItem, a ProfileFields is posted, built from LastChangeDate plus
		/// one (5 gives 6) and the stored SnapshotTime and Receiving; the base runs either way.
		/// </summary>
		protected override void SelectCalendar(int IsSetter, int LastChangeDate, int DocumentType, int PartitionKey, BarDto FormName)
		{
			if (FormName.ParentItem != null)
			{
				ProfileFields InnerFormat = new ProfileFields(LastChangeDate + 1, IsRemote.SnapshotTime, IsRemote.Receiving);
				FormName.ParentItem.CommitAll(InnerFormat);
			}

			base.SelectCalendar(IsSetter, LastChangeDate, DocumentType, PartitionKey, FormName);
            
		}
    }

	internal class StorageChaser: TableResult
	{
		private CodedIndex InnerRule;

		/// <summary>
		/// The named data set is looked up through Creator.TestUpdateBy. No entry, or an entry with
		/// no OldReference, goes to ErrDataSetNotFoundInExpression; otherwise a CodedIndex is built
		/// over it.
		/// </summary>
		internal StorageChaser(string SecondsRunning, TOneCellValue AssetFilenames, string MTA2STA, int MainModule, FlexCelReport Creator) 
			: base(SecondsRunning, TValueType.FullDataSetCaptions, MainModule)
		{
			DbUtil DbADO = Creator.TestUpdateBy(MTA2STA);
			if (DbADO == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, MTA2STA, string.Empty);
			VirtualDataTable DataSetInfo = DbADO.OldReference;
			if (DataSetInfo == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, MTA2STA, string.Empty);
			InnerRule = new CodedIndex(MTA2STA, DataSetInfo, Creator.Idictionary, Creator.TheFilter, null, string.Empty, Creator);
		}

		/// <summary>
		/// The base runs first, so CurrentChain and OrderedStage are overwritten here. CurrentChain
		/// comes from Exactly only when IsSecondary is above zero and is null otherwise.
		/// </summary>
		protected override void SelectCalendar(int Artists, int InnerSteps, int CountChanging, int Frames, BarDto RenderResult)
		{
			base.SelectCalendar(Artists, InnerSteps, CountChanging, Frames, RenderResult);
			if (InnerRule.IsSecondary > 0)
				RenderResult.CurrentChain = InnerRule.Exactly(RenderResult.CastPattern);
			else
				RenderResult.CurrentChain = null;

			RenderResult.OrderedStage = InnerRule.IsSecondary;
		}

		/// <summary>
		/// InnerRule is released only on an explicit dispose. base.Dispose sits in finally, so it
		/// runs even if that call throws.
		/// </summary>
		protected override void Dispose(bool Website)
		{
			try
			{
				if (Website && InnerRule != null) InnerRule.Dispose();
			}
			finally
			{
				base.Dispose(Website);
			}
		}

	}

	internal class GsaslSession: TableResult
	{
		internal object AllDone;
		/// <summary>
		/// In a string, each carriage return is replaced by a space, so "a\r\nb" is kept as "a
		/// \nb"; other objects are stored as given.
		/// </summary>
		internal GsaslSession(string MainQueue, TOneCellValue LogWriter, object SQLite, int Timezone): base(MainQueue, TValueType.Property, Timezone)
		{
			object WriteStart = SQLite;
			string Str = WriteStart as string;
			if (Str != null && Str.IndexOf('\r') >= 0) WriteStart = Str.Replace('\r', ' ');

			AllDone = WriteStart;
		}

		/// <summary>
		/// Unlike the other classes here, this override does not call the base SelectCalendar.
		/// </summary>
		protected override void SelectCalendar(int LogOnMode, int IsInstance, int EncodedValue, int BlobEndpoint, BarDto MethodDefSig)
		{			
			MethodDefSig.CurrentChain = AllDone;
			MethodDefSig.LinkedIn = Invoker;
		}
	}

	internal class UniqueInput: TableResult
	{
        internal DataBuffer Chains;
		private bool Modifications;
		private bool Unresolved;
		internal UniqueInput(string UrlPath, TOneCellValue SampleSize, DataBuffer IsReadOnly, bool IsConditional, bool ReadBufferFull)
			: base(UrlPath, TValueType.Include, -1)
		{
            Chains = IsReadOnly;
			Modifications = IsConditional;
			Unresolved = ReadBufferFull;
		}


		/// <summary>
		/// Parses up to five include parameters, and the first three are required. Each is
		/// evaluated when ParseNew returns an expression, and its result replaces the text in
		/// current-culture form; a null from ParseNew keeps the literal text.
		/// </summary>
		internal static UniqueInput NotEncoded(ExcelFile UriFormatText, TransformToSsa CreditCard, AddressOne BlobString, FlexCelReport IsAmbiguous, TOneCellValue Relation, TRichString CommitStamp, TRichString LoggingRules)
		{
			TRichString[] Props = new TRichString[] {null, null, null, null, null};
			JToken.KeySet(CommitStamp, LoggingRules, Props, true);

			for (int i = 0; i < 3; i++ )
			{	
				if (Props[i] == null) 
					FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");

				TOneCellValue ValForm = JToken.ParseNew(Props[i].ToString(), UriFormatText, CreditCard, -1, BlobString, IsAmbiguous);
				if (ValForm != null)
				{
					BarDto Value = new BarDto();
					ValForm.PartialReset(0, 0, 0, 0, Value);
					if (Value != null)
						Props[i] = new TRichString(Convert.ToString(Value.CurrentChain, CultureInfo.CurrentCulture));
				}
			}
			
			// Props[0] is offered as the file name to the OnGetInclude handler. If the handler
			// leaves IncludeData null, DataBuffer.HasMoreData supplies the data; otherwise
			// FileName is emptied.
			GetIncludeEventArgs Arg = new GetIncludeEventArgs(UriFormatText, Props[0].ToString(), null);
			IsAmbiguous.OnGetInclude(Arg);
			if (Arg.IncludeData == null) Arg.IncludeData = DataBuffer.HasMoreData(Arg, UriFormatText);
			else Arg.FileName = string.Empty;

			// A blank fourth parameter means dynamic; besides that, only the static or dynamic
			// keyword is accepted.
			string StaticString = Props[3] == null? string.Empty: Props[3].ToString(CultureInfo.InvariantCulture);
			bool Static = string.Equals(StaticString, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			bool Dynamic = StaticString.Length == 0 || string.Equals(StaticString, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
			if (!Static && !Dynamic) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, StaticString, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);
			
			// A blank fifth parameter sets neither copy flag, and StrCopyRowsAndCols sets both.
			string RowColString = Props[4] == null? string.Empty: Props[4].ToString(CultureInfo.InvariantCulture);
			bool RowsOnly = string.Equals(RowColString, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool ColsOnly = string.Equals(RowColString, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool Both = string.Equals(RowColString, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
			if (RowColString.Length > 0 && !RowsOnly && !ColsOnly && !Both) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, RowColString, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

			return new UniqueInput(CommitStamp.ToString(), Relation, 
                new DataBuffer(Arg.IncludeData, Props[1].ToString(), 
                    JToken.GetBaseMethod(Props[2].ToString(),
                        CommitStamp.ToString()),
                    BlobString,                     
                    LoggingRules.ToString(),
                    IsAmbiguous.SubName + 1,
                    IsAmbiguous.ToTitleCase(),
                    Arg.FileName,  
                    Static,
                    IsAmbiguous
                    )
                , RowsOnly || Both, ColsOnly || Both);
		}
		
		/// <summary>
		/// Chains is nulled after disposing, so a second Dispose skips it.
		/// </summary>
		protected override void Dispose(bool InnerFormat)
		{
			try
			{
				if (InnerFormat)
				{
					if (Chains != null) Chains.Dispose();
					Chains = null;
				}

			}
			finally
			{
				base.Dispose(InnerFormat);
			}
		}

        /// <summary>
        /// After the base call, a NancySparkView with Chains and both copy flags is posted at
        /// Dispatcher plus one and EmailAddress plus one; for example, 4 and 2 give 5 and 3.
        /// </summary>
        protected override void SelectCalendar(int Dispatcher, int EmailAddress, int RemainingSeats, int IsOverridable, BarDto PersistCommit)
		{			
			base.SelectCalendar(Dispatcher, EmailAddress, RemainingSeats, IsOverridable, PersistCommit);
            if (PersistCommit.ParentItem != null) PersistCommit.ParentItem.CommitAll(
                new NancySparkView(Chains, Dispatcher + 1, EmailAddress + 1, 
                    Modifications, Unresolved));
        }
	}
}
