/*
 * Builds and evaluates report values that read from data sources: dataset fields, row counts and
 * positions, caption lookups, fixed values, keyed lookups, user-defined function calls, and
 * aggregates that scan a dataset (sum, average, min, max, count, and string concatenation). Most
 * classes are built by a static factory that parses the tag text, usually through AsyncStepOut,
 * which splits a dataset name, a column and an optional parameter. Later each class fills a
 * DataApi with its value and TValueType in its Dictionary1 override. Fields marked Borrower point
 * at objects owned elsewhere and are not disposed here, while compiled expressions and SeatCreated
 * instances that a class builds are disposed in its Dispose override. The aggregates walk the data
 * with AddCollection, GetHandle, RangeOfNumbers and GetRight, and an optional filter expression
 * can skip records.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region NetworkUser
	/// <summary>
	/// Reads one dataset value at the current record. LinkRegex holds the column code: -1 for the
	/// row count, -2 for the row position, 0 together with TValueType.FullDataSet for a
	/// whole-dataset value, or a real column index.
	/// </summary>
	internal class NetworkUser : SystemTime
	{
		/// <summary>
		/// Borrowed dataset; it is not disposed by this class.
		/// </summary>
		[Borrower]
		private readonly BsonBinaryType Organization;
		private readonly int LinkRegex;
		/// <summary>
		/// Extra index used only for full-dataset values; OnNextFork sets it from
		/// DefaultModel.Intersects and passes 0 otherwise.
		/// </summary>
		private readonly int LabelWidget;

		private NetworkUser(string Processes, TOneCellValue CanRemove,  BsonBinaryType InternalName, int AutoShowDelay, int ProcessedItems, TValueType PreviewLink, int OldPassword) : base(Processes, PreviewLink, ProcessedItems) 
		{
			Organization = InternalName;
			LinkRegex = AutoShowDelay;
			LabelWidget = OldPassword;
		}

		/// <summary>
		/// Searches the MyName.Deselect list, which holds datasets registered by OnNextFork, for
		/// the first entry whose Quality matches Subscriptions ignoring case. Entries without a
		/// DefaultModel are skipped, and null is returned when nothing matches or when MyName or
		/// its list is null.
		/// </summary>
		internal static BsonBinaryType Reorder(BsonBinaryType MyName, string Subscriptions)
		{
			if (MyName == null || MyName.Deselect == null) return null;

			for (int i = 0; i < MyName.Deselect.IndexValue; i++)
			{
				BsonBinaryType DataMap = MyName.Deselect[i];
				if (DataMap == null || DataMap.DefaultModel == null) continue;
				if (string.Equals(DataMap.Quality, Subscriptions, StringComparison.OrdinalIgnoreCase)) return DataMap;
			}

			return null;
		}

		/// <summary>
		/// Splits a reference into a dataset name (ArrivalTime), a column (MessagesSent) and the
		/// rich text after the parameter delimiter (StartTimeUtc). With no separator,
		/// SelectedFolder decides between raising ErrMemberNotFound and returning the whole text as
		/// the name.
		/// </summary>
		internal static void AsyncStepOut(TRichString DateProperty, out string ArrivalTime, out string MessagesSent, out TRichString StartTimeUtc, bool SelectedFolder)
		{
			string a = DateProperty.ToString();
			int StartOfNotation = 0;
			int SubPathStart = a.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

			// Names wrapped in StrDbStart and StrDbEnd may hold the separator themselves, so
			// PeekTriggers strips the markers and moves SubPathStart to the separator that follows
			// them. StartOfNotation counts the removed characters.
			PeekTriggers(ReportTag.DbSeparator, ref a, ref SubPathStart, ref StartOfNotation);

			if (SubPathStart < 0)
			{
				if (!SelectedFolder) FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, a);
				ArrivalTime = a;
				MessagesSent = null;				
				StartTimeUtc = null;
				return;
			}

			ArrivalTime = a.Substring(0, SubPathStart);
			// From here on, indexes are relative to the text after the separator.
			string p = a.Substring(SubPathStart + 1);
			int PropStart = p.IndexOf(ReportTag.ParamDelim);
			PeekTriggers(ReportTag.ParamDelim.ToString(), ref p, ref PropStart, ref StartOfNotation);
			
			MessagesSent = (PropStart < 0) ? p : p.Substring(0, PropStart);
			// The parameter is cut from the original rich text so its formatting is kept, which is
			// why removed marker characters are added back. With no markers, a two-letter name, a
			// three-letter column and then the delimiter, SubPathStart is 2 and PropStart is 3, so
			// the parameter starts at 0 + 2 + 1 + 3 + 1 = 7.
			StartTimeUtc = (PropStart < 0) ? null : DateProperty.Substring(StartOfNotation + SubPathStart + 1 + PropStart + 1);
		}

		/// <summary>
		/// When ActionName starts with StrDbStart and contains StrDbEnd directly followed by
		/// DisplayText, both markers are removed. IndentSize is then recomputed for the shortened
		/// text. For one-character markers around a two-letter name, the end marker is found at 3,
		/// the separator ends up at 3 - 1 - 1 + 1 = 2, and RequestDate grows by 2.
		/// </summary>
		private static void PeekTriggers(string DisplayText, ref string ActionName, ref int IndentSize, ref int RequestDate)
		{
			if (ActionName.StartsWith(ReportTag.StrDbStart))
			{
				int end = ActionName.IndexOf(ReportTag.StrDbEnd + DisplayText, StringComparison.Ordinal);
				if (end > 0)
				{
					ActionName = ActionName.Remove(end, ReportTag.StrDbEnd.Length);
					ActionName = ActionName.Substring(ReportTag.StrDbStart.Length);
					IndentSize = end - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1;
					RequestDate += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
					return;
				}

				// The whole text is a wrapped name with no separator after it, so the markers are
				// stripped and IndentSize becomes -1 to report that no separator is present.
				if (ActionName.EndsWith(ReportTag.StrDbEnd))
				{
					ActionName = ActionName.Substring(ReportTag.StrDbStart.Length, ActionName.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length);
					IndentSize = -1;
					RequestDate += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
				}
			}
		}


		/// <summary>
		/// Parses a field tag and picks the value object for it: a caption mapper, a row count, a
		/// row position, a full-dataset value, a plain column, or, when the column cannot be
		/// resolved but a parameter follows, a value compiled from that parameter. CharValue allows
		/// a dataset that is not in the current range to be created on demand.
		/// </summary>
		internal static SystemTime OnNextFork(ExcelFile HasLayoutInfo, NonceDataTable TestAnswers, int IsSized, 
			TOneCellValue Release, TRichString Column1, BsonBinaryType Street1, int SomeProp, FlexCelReport NameSuffix, bool CharValue)
		{
			// The quotes are removed before splitting, so fullCaption holds the unquoted text used
			// in error messages and as the value's name.
			TRichString url = FlxUtils.UnQuoteRich(Column1, ReportTag.StrQuote);
			string fullCaption = url.ToString();
			string DataMap;
			string ColNameOrIndex;
			TRichString param;

			AsyncStepOut(url, out DataMap, out ColNameOrIndex, out param, false);

			// Caption requests, plain or with a dotted prefix, skip the dataset lookup entirely
			// because MyColumnMapper finds its own table by name.
			if (string.Equals(ColNameOrIndex,  ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) || 
				ColNameOrIndex.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
				return new MyColumnMapper(fullCaption, Release, DataMap, SomeProp, NameSuffix, ColNameOrIndex);

			BsonBinaryType DataSet = UsesFormatter(Street1, DataMap);

			if (string.Equals(ColNameOrIndex, ReportTag.StrRowCountColumn , StringComparison.OrdinalIgnoreCase))
			{
				// A row count may also refer to a dataset that is not an ancestor of the current
				// range, so the datasets registered in Street1.Deselect are tried next.
				if (DataSet == null || DataSet.DefaultModel == null) DataSet = Reorder(Street1, DataMap);
				if (DataSet == null || DataSet.DefaultModel == null)
				{
					ServiceSuspend AppContext = NameSuffix.InactiveIf(DataMap, fullCaption); 
					// A placeholder dataset spanning the single cell range 1,1 is created from the
					// named source. It is added to Street1.Deselect so that later tags can find it
					// through Reorder instead of creating it again.
					DataSet = new BsonBinaryType(JProperty.ReadStartArray(NameSuffix), AppContext.BusyTimeout(Street1, NameSuffix.TheHttpContext, NameSuffix.FHasSetJmp), Street1, new TXlsCellRange(1, 1, 1, 1), DataMap, NativeJob.FJobStore, false, DataMap, false);
					if (Street1 != null) Street1.Deselect.GetSourceFile(DataSet);
				}
			
				return new NetworkUser(fullCaption, Release, DataSet, -1, SomeProp, TValueType.DataSet, 0);
			}
		

			if (DataSet == null || DataSet.DefaultModel == null)
			{
				if (CharValue)
				{
					ServiceSuspend AppContext = NameSuffix.InactiveIf(DataMap, fullCaption);
					DataSet = new BsonBinaryType(JProperty.ReadStartArray(NameSuffix), AppContext.BusyTimeout(Street1, NameSuffix.TheHttpContext, NameSuffix.FHasSetJmp), Street1, new TXlsCellRange(1, 1, 1, 1), DataMap, NativeJob.FJobStore, false, DataMap, false);
					// As in the row-count branch, it is registered only where Street1 is set.
					if (Street1 != null) Street1.Deselect.GetSourceFile(DataSet);
				}
			}
			

			bool GetRowPosition = string.Equals(ColNameOrIndex, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
			
			bool IsFullDataSet = string.Equals(ColNameOrIndex, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) ||
					ColNameOrIndex.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);

			int ColNumber = -1;

			// ReadAttribulte gives a negative number when the column does not exist; the
			// row-position and full-dataset names are accepted anyway.
			if (DataSet != null && DataSet.DefaultModel != null) ColNumber = DataSet.DefaultModel.ReadAttribulte(ColNameOrIndex);

			if (DataSet == null || DataSet.DefaultModel == null || (ColNumber < 0 && !GetRowPosition && !IsFullDataSet))
			{
				// The checks go from the broadest failure to the narrowest: missing dataset,
				// dataset without a model, then unknown column.
				if (param == null)
				{
					if (DataSet == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, DataMap, fullCaption);
					if (DataSet.DefaultModel == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, fullCaption);
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ColNameOrIndex, DataSet.DefaultModel.ClientApp);
				}

				// The parameter text is compiled as an expression and wrapped instead of a field
				// read. IsSized is passed by reference into the compilation.
				return new SybevoEncoder(fullCaption, Release, ClassMapBase.CompileResults(HasLayoutInfo, param, ref IsSized).SafelyDispose(HasLayoutInfo, TestAnswers, IsSized, Street1, NameSuffix), SomeProp);
			}

			if (GetRowPosition) return new NetworkUser(fullCaption, Release, DataSet, -2, SomeProp, TValueType.DataSet, 0);
			// Full-dataset values keep column 0 and store the index from Intersects in
			// LabelWidget, which Dictionary1 then uses.
			if (IsFullDataSet) return new NetworkUser(fullCaption, Release, DataSet, 0, SomeProp, TValueType.FullDataSet, DataSet.DefaultModel.Intersects(ColNameOrIndex));

			return new NetworkUser(fullCaption, Release, DataSet, ColNumber, SomeProp, TValueType.DataSet, 0);
		}

		/// <summary>
		/// Walks the SubValue chain starting at CreatedDate and returns the first dataset whose
		/// Quality matches ignoring case. It returns null once the chain ends.
		/// </summary>
		private static BsonBinaryType UsesFormatter(BsonBinaryType CreatedDate, string Jobdatamap)
		{
			BsonBinaryType dataMap = CreatedDate;
			for (; dataMap != null; dataMap = dataMap.SubValue)
			{
				if (string.Equals(dataMap.Quality, Jobdatamap, StringComparison.OrdinalIgnoreCase)) break;
			}
			return dataMap;
		}



		protected override void Dictionary1(int UserUrl, int ZoomOut, int SlidingTimeout, int AsBsonValue, DataApi Browser)
		{
			int row = LinkRegex;
			// && binds tighter than ||, so the row is remapped either for a full-dataset value
			// with a non-negative column or for any FullDataSetCaptions value. The negative
			// row-count and row-position codes otherwise reach IAmSomeMethod unchanged.
			if (LinkRegex >= 0 && NetFxNotFound == TValueType.FullDataSet || NetFxNotFound == TValueType.FullDataSetCaptions) row = Organization.DefaultModel.SendFile(LinkRegex + Browser.IsPersistent, LabelWidget);
			object res = Organization.DefaultModel.IAmSomeMethod(row);
			string s = res as string;
			// Carriage returns inside text are turned into spaces before the value is stored.
			if (s != null && s.IndexOf('\r') >= 0) res = s.Replace('\r', ' ');
			if (NetFxNotFound == TValueType.FullDataSet) Browser.UselessOption1 = Organization.DefaultModel.MiLightPurple (LabelWidget);
			Browser.Visitor = res;
			Browser.VersionElement = NetFxNotFound;
		}

		internal override BsonBinaryType GetBlock() 
		{ 
			return Organization; 
		}
	}

	#endregion

	#region MyDataColumMapper

	/// <summary>
	/// Produces values for full-dataset caption requests. It builds and owns its own SeatCreated
	/// over the named table, and Packaging is the index returned by Intersects for the requested
	/// name.
	/// </summary>
	internal class MyColumnMapper : SystemTime 
	{		
		private readonly SeatCreated Admins;
		private readonly int Packaging;

		internal MyColumnMapper(string CorAppDomain2, TOneCellValue NumberOfYields, string UserSetupUrl, int Wanted, FlexCelReport ThisParam, string Squirrel) : base(CorAppDomain2, TValueType.FullDataSetCaptions, Wanted)
		{
			// A missing source and a source without a table raise the same error, with an empty
			// expression text.
			ServiceSuspend AppContext2 = ThisParam.GetIListCount(UserSetupUrl);
			if (AppContext2 == null)
				FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, UserSetupUrl, string.Empty);
			VirtualDataTable dataTable = AppContext2.ControlName;
			if (dataTable == null)
				FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, UserSetupUrl, string.Empty);
			Admins = new SeatCreated(UserSetupUrl, dataTable, ThisParam.TheHttpContext, ThisParam.FHasSetJmp, null, string.Empty, ThisParam);
			Packaging = Admins.Intersects(Squirrel);
		}

		protected override void Dictionary1(int GlobalLock, int IsRuntime, int DockItem, int GroupByAlias, DataApi SqlFilter)
		{
			// The base fills the common fields first; the count and the value are then replaced
			// below.
			base.Dictionary1(GlobalLock, IsRuntime, DockItem, GroupByAlias, SqlFilter);

			SqlFilter.UselessOption1 = Admins.MiLightPurple (Packaging);
			// A count of zero or less yields a null value rather than a read at IsPersistent.
			if (SqlFilter.UselessOption1 > 0)
				SqlFilter.Visitor = Admins.OnGetPing(Admins.SendFile(SqlFilter.IsPersistent, Packaging));
			else SqlFilter.Visitor = null;
		}

		/// <summary>
		/// Admins was created in the constructor, so it is disposed here. The finally block makes
		/// sure the base still disposes even if that call fails.
		/// </summary>
		protected override void Dispose(bool PaddingFactor)
		{
			try
			{
				if (PaddingFactor && Admins != null)
				{
					Admins.Dispose();
				}
			}
			finally
			{
				base.Dispose (PaddingFactor);
			}
		}
	}
	#endregion

	#region TokenHelpers

	/// <summary>
	/// Holds a fixed value computed once at construction and returns it unchanged every time it is
	/// evaluated.
	/// </summary>
	internal class TokenHelpers : SystemTime 
	{		
		internal object StateLoaded;
		
		internal TokenHelpers(string FriendlyName, TOneCellValue IsInUpdate, object Indexed, int NewImageHeight) : base(FriendlyName, TValueType.Property, NewImageHeight)
		{
			object innerIndexed = Indexed;
			string s = innerIndexed as string;
			if (s != null && s.IndexOf('\r') >= 0) innerIndexed = s.Replace('\r', ' ');
			StateLoaded = innerIndexed;
		}

		protected override void Dictionary1(int LongPrimitiveN, int TwitterSearch, int ByKeyword, int Substitution, DataApi Producers) 
		{
			Producers.Visitor = StateLoaded;
			Producers.VersionElement = NetFxNotFound;
		}
	}
	#endregion

	#region Metadata

	/// <summary>
	/// Looks up a value in another dataset by key. FdPinvokeImpl computes the key or keys for the
	/// current cell, ReturnCode is the borrowed lookup source, and RatioRE holds the key columns,
	/// the result column and the key names.
	/// </summary>
	internal class MetadataType : SystemTime 
	{		
		private readonly TOneCellValue FdPinvokeImpl;
		[Borrower]
		private readonly ServiceSuspend ReturnCode;
		private readonly TLookupFieldDefinition RatioRE;

		private MetadataType(string GeneratedCss, TOneCellValue InstanceCache, string ArchiveEvery, string ElseBlock, TOneCellValue Brands, string ImplClassName, int PairwiseUnique, FlexCelReport AppVirtualPath, string NonSerialized) : base(GeneratedCss, TValueType.Lookup, PairwiseUnique)
		{
			FdPinvokeImpl = Brands;
			// The source is found by name; NonSerialized is the full tag text used in the error
			// raised when it is missing.
			ReturnCode = AppVirtualPath.GetIListCount(ArchiveEvery);
			if (ReturnCode == null)
				FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, ArchiveEvery, NonSerialized);
			int ColNumber = ReturnCode.ControlName.GetColumn(ImplClassName);
			if (ColNumber < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ImplClassName, ArchiveEvery);
			RatioRE = new TLookupFieldDefinition(LogRoute(ReturnCode.ControlName, ElseBlock, ArchiveEvery), ColNumber, ElseBlock);
		}

		/// <summary>
		/// Turns a comma-separated list of key column names into column indexes, trimming spaces
		/// around each name. For example, "Id, Code" gives two indexes, and any unknown name raises
		/// ErrColumNotFound with the dataset name.
		/// </summary>
		private int[] LogRoute(VirtualDataTable FauxHomePath, string HttpServer, string TheInt1)
		{
			if (HttpServer == null) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
			string[] KeyNames = HttpServer.Split(new char[]{','});
			if (KeyNames.Length < 1) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
			int[] Keys = new int[KeyNames.Length];

			for (int i = 0; i < Keys.Length; i ++)
			{
				string KeyName = KeyNames[i].Trim();
				int ColNumber = FauxHomePath.GetColumn(KeyName);
				if (ColNumber < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, KeyName, TheInt1);
				Keys[i] = ColNumber;
			}

			return Keys;
		}

		/// <summary>
		/// Only the compiled key expression is owned here; ReturnCode is borrowed and left alone.
		/// </summary>
		protected override void Dispose(bool UpVotes)
		{
			try
			{
				if (UpVotes && FdPinvokeImpl != null)
				{
					FdPinvokeImpl.Dispose();
				}
			}
			finally
			{
				base.Dispose (UpVotes);
			}
		}

		/// <summary>
		/// Splits the tag parameters into four parts: lookup dataset, key column names, key value
		/// expression and result column. The third part is compiled into an expression, and the
		/// font of a run that starts at the first character is kept as the format index.
		/// </summary>
		internal static MetadataType RaiseTick(ExcelFile TokenSecret, NonceDataTable ExpectedUser, BsonBinaryType DefaultRadius, FlexCelReport CatchToken, TOneCellValue KeyRemapMode, TRichString SmtpPassword, TRichString SegmentCount)
		{
			TRichString[] sParams = new TRichString[4];

			int XFIndex = -1;
			ClassMapBase.GetFrom(SmtpPassword, SegmentCount, sParams);

			int ParentFontIndex = -1;
			if (SmtpPassword.RTFRunCount > 0 && SmtpPassword.RTFRun(0).FirstChar == 0) ParentFontIndex = SmtpPassword.RTFRun(0).FontIndex;

			return new MetadataType(SmtpPassword.ToString(), KeyRemapMode, sParams[0].ToString(), sParams[1].ToString(), ClassMapBase.CompileResults(TokenSecret, sParams[2].Trim(), ref XFIndex).SafelyDispose(TokenSecret, ExpectedUser, XFIndex, DefaultRadius, CatchToken), sParams[3].ToString(), ParentFontIndex, CatchToken,  SmtpPassword.ToString());
		}

		protected override void Dictionary1(int MyAddress, int ByteProperty, int IsShadowing, int VenuePage, DataApi InXmlMode)
		{
			InXmlMode.VersionElement = NetFxNotFound;
			// A separate DataApi receives the key value so that evaluating the key does not
			// overwrite the caller's result; it shares only PackManager.
			DataApi cellVal = new DataApi(InXmlMode.PackManager);

			FdPinvokeImpl.ReferenceClass(MyAddress, ByteProperty, IsShadowing, VenuePage, cellVal);
			object o = null;
			// A key expression that yields an array supplies several keys at once, which matches a
			// list of several key columns; a single value is wrapped into a one-element array.
			object[] Keys = cellVal.Visitor as object[];

			if (Keys != null) o = ReturnCode.ControlName.Lookup(RatioRE, Keys, ReturnCode.HasClrType);
			else  o = ReturnCode.ControlName.Lookup(RatioRE, new object[]{cellVal.Visitor}, ReturnCode.HasClrType);

			if (o == null)
			{
				InXmlMode.Visitor = null;
				return;
			}

			object res = o;
			string s = res as string;
			if (s != null && s.IndexOf('\r') >= 0) res = s.Replace('\r', ' ');
			InXmlMode.Visitor = res;
		}
	}
	#endregion

	#region functions
	#region UserFunction

	/// <summary>
	/// Calls a user-defined function. It evaluates each argument expression in VECTOR and passes
	/// the results to the borrowed function in References.
	/// </summary>
	internal class RequestSpec : SystemTime 
	{
		[Borrower]
		internal TFlexCelUserFunction References;
		internal TOneCellValue[] VECTOR;
        
		internal RequestSpec(string HasRootClass, TOneCellValue ExtraParam, TFlexCelUserFunction PreviousPath, TOneCellValue[] IsUnique, int FormattingType) : base(HasRootClass, TValueType.Array, FormattingType)
		{
			if (PreviousPath == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
			References = PreviousPath;
			VECTOR = IsUnique;
		}

		/// <summary>
		/// Splits the argument text into separate arguments and compiles each one. XFIndex is
		/// shared by reference across all compilations, so an argument can see the format index
		/// left by the previous one.
		/// </summary>
		internal static RequestSpec AddToBookmarks(ExcelFile Values5, NonceDataTable LengthLength, BsonBinaryType SubscriptionId, FlexCelReport IsTrue, TFlexCelUserFunction CompiledRegex,  TOneCellValue Confidence, TRichString IsTraceEnabled, TRichString NotMapped2, int ReturnToUrl)
		{
			List<TRichString> Arguments = new List<TRichString>();

			int XFIndex = -1;
			ClassMapBase.OnSwitchMode(IsTraceEnabled, NotMapped2, Arguments);

			TOneCellValue[] args = new TOneCellValue[Arguments.Count];
			for (int i = 0; i < args.Length; i++)
			{
				args[i] = ClassMapBase.CompileResults(Values5, Arguments[i], ref XFIndex).SafelyDispose(Values5, LengthLength, XFIndex, SubscriptionId, IsTrue);
			}
			
			return new RequestSpec(IsTraceEnabled.ToString(), Confidence, CompiledRegex, args, ReturnToUrl);
		}

		/// <summary>
		/// The argument expressions were compiled by AddToBookmarks and are owned here; null
		/// entries are skipped.
		/// </summary>
		protected override void Dispose(bool HandlerName)
		{
			try
			{
				if (HandlerName)
				{
					foreach (TOneCellValue o in VECTOR)
					{
						if (o != null) o.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose (HandlerName);
			}
		}

		protected override void Dictionary1(int MapPathsToWeb, int IsWin32, int ViewBag, int HasChildNodes, DataApi AsDateTime) 
		{
			// cellVal is reused for every argument, so it is cleared and reloaded from the caller
			// before each evaluation.
			object[] vals = new object[VECTOR.Length];
			DataApi cellVal = new DataApi();

			for (int i = 0; i < vals.Length; i ++)
			{
				cellVal.PagingEnabled();
				cellVal.UselessOption1 = AsDateTime.UselessOption1;
				cellVal.IsPersistent = AsDateTime.IsPersistent;
				cellVal.PackManager = AsDateTime.PackManager;
				VECTOR[i].ReferenceClass(MapPathsToWeb, IsWin32, ViewBag, HasChildNodes, cellVal);
				vals[i] = cellVal.Visitor;
				// An argument that reports a positive UselessOption1 passes it and its
				// IsPersistent back to the caller. When several arguments do this, the last one
				// wins.
				if (cellVal.UselessOption1 > 0) 
				{
					AsDateTime.UselessOption1 = cellVal.UselessOption1;
					AsDateTime.IsPersistent = cellVal.IsPersistent;
				}
			}

			AsDateTime.Visitor = References.Evaluate(vals);
			AsDateTime.VersionElement = NetFxNotFound;

		}
	}
	#endregion
	#region Aggregates

	/// <summary>
	/// Shared base for aggregates over a dataset. LastName is the field index, or -1 when Graph
	/// supplies the value, and ReplyIndex is the borrowed dataset. Graph is an optional value
	/// expression, LicenseLines an optional filter, and Reflect the text passed to the error raised
	/// for a non-boolean filter.
	/// </summary>
	internal abstract class FormInput : SystemTime 
	{
		protected int LastName;
		[Borrower]
		protected BsonBinaryType ReplyIndex;
		protected TypeExpr Graph;
		protected TypeExpr LicenseLines;
		protected string Reflect;


		protected FormInput(string ReferenceCount, TOneCellValue MobilePhone,  BsonBinaryType ParentProperty, int HandlerEnd, TypeExpr Personal,
			TypeExpr IsByteArray, string IsCData, TValueType DBHost) : base(ReferenceCount, DBHost, -1)
		{
			LastName = HandlerEnd;
			ReplyIndex = ParentProperty;
			Graph = Personal;
			LicenseLines = IsByteArray;
			Reflect = IsCData;
		}

		/// <summary>
		/// When a value expression exists it is evaluated at the current position; otherwise the
		/// field is read from the current record.
		/// </summary>
		[return:Alias("TCellValue")]
		protected object AddChild(SeatCreated VerifiedEmail, int Escalate, int SomeField2, int OhlohProject, int EndCount, DataApi ShortValue)
		{
			if (Graph != null)
				return Graph.WrappedLines(Escalate, SomeField2, OhlohProject, EndCount, ShortValue.PackManager, ShortValue.IsPersistent);

			int row = Logical1(ShortValue);
			return VerifiedEmail.IAmSomeMethod(row);
			}

		/// <summary>
		/// A non-negative field index is shifted by IsPersistent, for example 3 + 2 = 5; negative
		/// codes are returned as they are.
		/// </summary>
		protected int Logical1(DataApi Positions)
		{
			if (LastName >= 0) return LastName + Positions.IsPersistent;
			return LastName;
		}

		/// <summary>
		/// Returns true when the current record must be skipped, that is, when the filter evaluates
		/// to false. With no filter nothing is skipped, and a result that is not a boolean raises
		/// an error.
		/// </summary>
		protected bool IsClose(SeatCreated Supplier,  int ProfileName, int LinkMetaData, int RawContent, int PathExample, DataApi OAuthTokens)
		{
			if (LicenseLines == null) return false;
				if (!LicenseLines.WrappedLines(ProfileName, LinkMetaData, RawContent, PathExample, OAuthTokens.PackManager, OAuthTokens.IsPersistent).TypeLayout(out bool b)) 
					FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, Reflect);
			return !b;
			}
	}

	/// <summary>
	/// Computes Sum, Average, Max, Min or Count over the dataset. ShiftLeft is the workbook's 1904
	/// date setting, used when converting values to numbers.
	/// </summary>
	internal class SimpleFunction : FormInput
	{
		private readonly TAggregateType NoSpecInt;
		/// <summary>
		/// Holds the last computed result set by Delete1.
		/// </summary>
		private object DefaultMode;
		private bool CbRange;
		private readonly bool ShiftLeft;
		private SimpleFunction(string WatermarkText, TOneCellValue ImExplicit,  BsonBinaryType ExportedTypes, int LBraceToken, TypeExpr DBPassword,
			TypeExpr NameToken, string CuisinesGerman, TAggregateType Statuses, TValueType Object1, bool ElementNames) :
			base(WatermarkText, ImExplicit,   ExportedTypes, LBraceToken, DBPassword, NameToken, CuisinesGerman,Object1 )
		{
			NoSpecInt = Statuses;
			ShiftLeft = ElementNames;
		}

		/// <summary>
		/// Tag parameters are the aggregate name, the dataset and column, an optional value
		/// expression and an optional filter. When an expression is given, the column part of the
		/// reference is optional.
		/// </summary>
		internal static SystemTime LoadPlugins(ExcelFile SnapshotAge, NonceDataTable SeatTypeId, int FromAssetPath, TOneCellValue EnumValue,  TRichString PrimalityTest,
			TRichString CommentUri, BsonBinaryType LoggingRules, FlexCelReport YesterdayLower)
		{
			TRichString[] sParams = new TRichString[4];
			ClassMapBase.TestSkip(PrimalityTest, CommentUri, sParams, true);

			TAggregateType NumDefault = LogError(CustomLanguage.GetSecondaries(sParams[0]));

			string MapDefault;
			string ColNameOrIndex;
			TRichString param;
			NetworkUser.AsyncStepOut(sParams[1], out MapDefault, out ColNameOrIndex, out param, sParams[2] != null);

			BsonBinaryType DataSet = YesterdayLower.TypeSupported(LoggingRules, MapDefault, PrimalityTest);

			TypeExpr Personal = null;
			if (sParams[2] != null && sParams[2].ToString().Trim().Length > 0)
				Personal = new TypeExpr(sParams[2].ToString(), SnapshotAge, DataSet, YesterdayLower, SeatTypeId);
			TypeExpr IsByteArray = null;
			if (sParams[3] != null && sParams[3].ToString().Trim().Length > 0)
				IsByteArray = new TypeExpr(sParams[3].ToString(), SnapshotAge, DataSet, YesterdayLower, SeatTypeId);

			int FieldNumber = -1;
			// A field index is resolved only when there is no value expression.
			if (Personal == null) FieldNumber = DataSet.DefaultModel.PortInUse(ColNameOrIndex);

			return new SimpleFunction(Convert.ToString((string)PrimalityTest, CultureInfo.CurrentCulture),
				EnumValue, DataSet, FieldNumber, Personal, IsByteArray, CustomLanguage.GetSecondaries(sParams[2]), NumDefault, TValueType.Aggregate, SnapshotAge.OptionsDates1904);
		}

		/// <summary>
		/// Maps the aggregate name to its type ignoring case; any other name raises
		/// ErrInvalidAggParameter. The final return is reached only if that call returns.
		/// </summary>
		private static TAggregateType LogError(string Caching)
		{
			if (string.Equals(Caching, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase))
				return TAggregateType.Sum;
			if (string.Equals(Caching, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase))
				return TAggregateType.Average;
			if (string.Equals(Caching, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase))
				return TAggregateType.Max;
			if (string.Equals(Caching, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase))
				return TAggregateType.Min;
			if (string.Equals(Caching, ReportTag.StrAggCount, StringComparison.OrdinalIgnoreCase))
				return TAggregateType.Count;

			FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, CustomLanguage.GetSecondaries(Caching));
			return TAggregateType.Sum;

		}
		
		protected override void Dictionary1(int NextTableName, int TypeProperty, int SpaRoom7, int VisualColumn, DataApi IsVector)
		{
			IsVector.VersionElement = NetFxNotFound;
		
			if (Test1Key())
			{
				IsVector.Visitor = DefaultMode;
				return;
			}

			SeatCreated SC = ReplyIndex.DefaultModel;

			// With no expression and no filter, the model may answer directly through Substitute2,
			// which avoids scanning the records.
			if (Graph == null && LicenseLines == null && SC.Substitute2(NoSpecInt, Logical1(IsVector), out var v))
			{
				IsVector.Visitor = v;
				Delete1(IsVector.Visitor);
				return;
			}
		

			double res = 0;

			// Rows are scanned from the start; every pass through the loop ends in GetRight,
			// including the passes that continue early.
			SC.AddCollection();
			SC.GetHandle();
			int N = 0;
			bool emptyData = true;
			while (!SC.RangeOfNumbers())
			{
				try
				{

					// A continue inside the try still runs the finally block, so skipped records
					// also advance the scan.
					if (IsClose(SC, NextTableName, TypeProperty, SpaRoom7, VisualColumn, IsVector)) continue;

					double v2 = 0;

					if (NoSpecInt != TAggregateType.Count)
					{
						object w = AddChild(SC, NextTableName, TypeProperty, SpaRoom7, VisualColumn, IsVector);
						if (w.DeferPaging()) continue;
						// A value that cannot be converted to a number stops the scan at once and
						// returns ErrNum.
						if (!w.Assignment(out v2, ShiftLeft)) { IsVector.Visitor = TFlxFormulaErrorValue.ErrNum; return; }
					}

					// N counts only the records that were accepted, which is what Average divides
					// by.
					N++;
					switch (NoSpecInt)
					{
						case TAggregateType.Count:
							res++;
							break;
						case TAggregateType.Sum:
						case TAggregateType.Average:
							res += v2;
							break;
						case TAggregateType.Min:
							// Min and Max take the first accepted value as the starting point.
							// With no accepted records they return 0, the initial value of res.
							if (emptyData) { res = v2; emptyData = false;}
							if (v2 < res) res = v2;
							break;
						case TAggregateType.Max:
							if (emptyData) { res = v2; emptyData = false;}
							if (v2 > res) res = v2;
							break;
						default: continue;

					}

				}
				finally
				{
					SC.GetRight();
				}
			}

			if (NoSpecInt == TAggregateType.Average)
			{
				// Average over no records gives ErrDiv0. For example, values 2, 4 and 9 sum to 15,
				// and 15 / 3 = 5.
				if (N <= 0)
				{
					IsVector.Visitor = TFlxFormulaErrorValue.ErrDiv0;
					Delete1(IsVector.Visitor);
					return;
				}
				res = res / N;
			}

			IsVector.Visitor = res;

			Delete1(IsVector.Visitor);
		}

		

		private bool Test1Key()
		{
			return false;
		}

		/// <summary>
		/// Stores the result and marks it as computed.
		/// </summary>
		private void Delete1(object UniqueID)
		{
			DefaultMode = UniqueID;
			CbRange = true;
		}
	}

	#endregion

	#region FileUtils

	/// <summary>
	/// Concatenates the values of all matching records, separated by StandardScheme.
	/// </summary>
	internal class FileUtils : FormInput 
	{		
        private readonly string StandardScheme;

		private FileUtils(string ShowLogo, TOneCellValue SomeList,  BsonBinaryType AfterMap, int ShowEmailIndex, TypeExpr SubNarf,
			TypeExpr FoldersPath, string BindingParser, string TokenGenerator, TValueType ExcludePaths) : base(ShowLogo, SomeList,  AfterMap, ShowEmailIndex, SubNarf, FoldersPath, BindingParser, ExcludePaths) 
		{
            StandardScheme = TokenGenerator;
		}

		internal static SystemTime PositionMenu(ExcelFile DateType, NonceDataTable WrappedNode, int IsSkip, TOneCellValue MappingStore, TRichString Queries, TRichString LastExtent, BsonBinaryType IsShuttingDown, FlexCelReport RecurringId)
		{
			TRichString[] sParams = new TRichString[4];
			ClassMapBase.TestSkip(Queries, LastExtent, sParams, true);

			string MapDefault;
			string ColNameOrIndex;
			TRichString param;
			NetworkUser.AsyncStepOut(sParams[0], out MapDefault, out ColNameOrIndex, out param, sParams[2] != null);

			// Tag parameters are the dataset and column, the separator, an optional value
			// expression and an optional filter. A missing separator defaults to a single space.
			string valueSep = sParams[1] == null ? " " : Convert.ToString((string)ClassMapBase.PutTimeout(sParams[1]), CultureInfo.InvariantCulture);

			BsonBinaryType DataSet = RecurringId.TypeSupported(IsShuttingDown, MapDefault, Queries);

			TypeExpr Personal = null;
			if (sParams[2] != null && sParams[2].ToString().Trim().Length > 0)
				Personal = new TypeExpr(sParams[2].ToString(), DateType, DataSet, RecurringId, WrappedNode);
			TypeExpr IsByteArray = null;
			if (sParams[3] != null && sParams[3].ToString().Trim().Length > 0)
				IsByteArray = new TypeExpr(sParams[3].ToString(), DateType, DataSet, RecurringId, WrappedNode);

			int FieldNumber = -1;
			if (Personal == null) FieldNumber = DataSet.DefaultModel.PortInUse(ColNameOrIndex);
			return new FileUtils(Convert.ToString((string)Queries, CultureInfo.CurrentCulture),
				MappingStore, DataSet, FieldNumber, Personal, IsByteArray, CustomLanguage.GetSecondaries(sParams[2]), valueSep, TValueType.Aggregate);
		}

		protected override void Dictionary1(int ParentElement, int IsToken, int SelectKeyword, int CloseAll, DataApi HasPInvokeInfo) 
		{
			HasPInvokeInfo.VersionElement = NetFxNotFound;

			SeatCreated SC = ReplyIndex.DefaultModel;
			SC.AddCollection();
			SC.GetHandle();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			bool first = true;
			while (!SC.RangeOfNumbers())
			{
				try
				{

					if (IsClose(SC, ParentElement, IsToken, SelectKeyword, CloseAll, HasPInvokeInfo)) continue;

					object sVal = AddChild(SC, ParentElement, IsToken, SelectKeyword, CloseAll, HasPInvokeInfo);
					// Values flagged by DeferPaging and null values are left out and do not add a
					// separator.
					if (sVal.DeferPaging() || sVal == null) continue;

					// The separator goes before every item except the first, so values a, b and c
					// with ", " give "a, b, c".
					if (!first && StandardScheme != null) sb.Append(StandardScheme);
					sb.Append(sVal.ToString());
					first = false;

				}
				finally
				{
					SC.GetRight();
				}
			}

			// With no accepted records the result is an empty string.
			HasPInvokeInfo.Visitor = sb.ToString();
		
		}
	}
	#endregion

	#endregion
}
