/*
 * Defines report tag objects that are built from a tag's text and later run through a FutureDate
 * override that gets four integer offsets and a TextMarker. Static factories split the tag
 * parameters with MvxViewModel helpers and compile sub-expressions through
 * DoSend(ComRelease(...)). Some tags only set fields on the marker (image fit, image delete, auto
 * page breaks). Others queue rows or ranges through Prepend, or act on the output ExcelFile in
 * DefaultRadius2 by hiding, sizing or autofitting rows, merging cells and inserting page breaks.
 * The lookup, user-function array and aggregate tags instead compute a value and leave it in the
 * marker's WriteLong.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// ImgFit tag: holds four parsed fit settings and passes them to the marker on every FutureDate
	/// call.
	/// </summary>
	sealed class GdkExtensions: GeoJsonObject
	{
		/// <summary>
		/// Set once in the constructor from the two direction options and the two compiled
		/// sub-expressions.
		/// </summary>
		internal ClusterInfoDto LastCall;

		private GdkExtensions(string RequestBody, TOneCellValue ContainerPath, OperatorInfo ArrayLength, OperatorInfo Jobtype, TOneCellValue AsBsonNull, TOneCellValue Longitude)
			: base(RequestBody, TValueType.ImgFit, -1)
		{
			LastCall = new ClusterInfoDto(ArrayLength, Jobtype, AsBsonNull, Longitude);
		}

		/// <summary>
		/// Splits the tag arguments into four slots. Slots 0 and 1 are parsed as row and column fit
		/// options, and slots 2 and 3 are compiled into cell expressions. A slot left null keeps
		/// ReturnLabel or a null expression.
		/// </summary>
		internal static GdkExtensions CharArray(ExcelFile AsRegex, OPWrapper2 RotateZoom, ModuleTable CurrentObject, FlexCelReport InvalidScheme, TOneCellValue ActualPolicies, TRichString ActualSize, TRichString KeepConnection)
		{
			OperatorInfo ParseJSON = OperatorInfo.ReturnLabel;
			OperatorInfo ResolveLibrary = OperatorInfo.ReturnLabel;
			TOneCellValue StartsWith = null;
			TOneCellValue AllowExtension = null;

			TRichString[] FirstRun = new TRichString[4];
			MvxViewModel.TestGetMore(ActualSize, KeepConnection, FirstRun, true);

			if (FirstRun[0] != null)
			{
				ParseJSON = Percent1(FirstRun[0].ToString());
			}
			if (FirstRun[1] != null)
			{
				ResolveLibrary = SetResult(FirstRun[1].ToString());
			}

			// Each expression gets its own index variable, because ComRelease writes to it and
			// DoSend reads it back.
			int idx2 = -1;
			int idx3 = -1;
			if (FirstRun[2] != null)
			{
				StartsWith = MvxViewModel.DoSend(MvxViewModel.ComRelease(AsRegex, FirstRun[2], ref idx2), AsRegex, RotateZoom, idx2, CurrentObject, InvalidScheme);
			}
			if (FirstRun[3] != null)
			{
				AllowExtension = MvxViewModel.DoSend(MvxViewModel.ComRelease(AsRegex, FirstRun[3], ref idx3), AsRegex, RotateZoom, idx3, CurrentObject, InvalidScheme);
			}

			return new GdkExtensions(ActualSize.ToString(), ActualPolicies, ParseJSON, ResolveLibrary, StartsWith, AllowExtension);
		}

		/// <summary>
		/// Maps the row option, compared ignoring case. Null or blank gives ReturnLabel; StrInRow,
		/// StrDontGrow and StrDontShrink map to their values. Any other text raises
		/// ErrInvalidImgFitParameter, and the final return runs only if ThrowException returns.
		/// </summary>
		static OperatorInfo Percent1(string FirstRun)
		{
			if (FirstRun == null || FirstRun.Trim().Length == 0)
				return OperatorInfo.ReturnLabel;
			if (string.Equals(FirstRun, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return OperatorInfo.FirstCheckIn;
			if (string.Equals(FirstRun, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return OperatorInfo.AbandonMessage;
			if (string.Equals(FirstRun, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return OperatorInfo.FakeDnsEntries;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, FirstRun, ReportTag.StrInRow);
			return OperatorInfo.ReturnLabel;
		}

		/// <summary>
		/// Same mapping as Percent1, except the column option uses StrInCol in place of StrInRow,
		/// and the error names StrInCol.
		/// </summary>
		static OperatorInfo SetResult(string BaseAddress)
		{
			if (BaseAddress == null || BaseAddress.Trim().Length == 0)
				return OperatorInfo.ReturnLabel;
			if (string.Equals(BaseAddress, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return OperatorInfo.FirstCheckIn;
			if (string.Equals(BaseAddress, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return OperatorInfo.AbandonMessage;
			if (string.Equals(BaseAddress, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return OperatorInfo.FakeDnsEntries;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, BaseAddress, ReportTag.StrInCol);
			return OperatorInfo.ReturnLabel;
		}
	
		/// <summary>
		/// RightBound is assigned before delegating, so the settings are already on the marker when
		/// base.FutureDate runs.
		/// </summary>
		protected override void FutureDate(int ReceivedEvents, int RawBytes, int Product, int DownloadedPath, TextMarker ReadEncoding)
		{
			ReadEncoding.RightBound = LastCall;
			base.FutureDate(ReceivedEvents, RawBytes, Product, DownloadedPath, ReadEncoding);
		}
	}
	
	/// <summary>
	/// ImgDelete tag: its only effect is to set CheckPeriodMs on the marker before base.FutureDate
	/// runs.
	/// </summary>
	sealed class StartReader: GeoJsonObject
	{
		internal StartReader(string Decimal2, TOneCellValue SourcePath)
			: base(Decimal2, TValueType.ImgDelete, -1)
		{
		}
		
		protected override void FutureDate(int Arbiters, int BindableWidth, int IsAttribute, int AggregateType, TextMarker Writes)
		{
			Writes.CheckPeriodMs = true;
			base.FutureDate(Arbiters, BindableWidth, IsAttribute, AggregateType, Writes);
		}
	}

	/// <summary>
	/// DeleteRow tag: queues a row description on the marker's Prepend list, if there is one.
	/// </summary>
	sealed class StartCore: GeoJsonObject
	{
		/// <summary>
		/// Template for the queued entry; only its CurrentTokens and NormalSched are copied into
		/// each new entry.
		/// </summary>
		UserInfo AllSpecInt;

		internal StartCore(string RawUrl, TOneCellValue IsAbstract, UserInfo CurrentType)
			: base(RawUrl, TValueType.DeleteRow, -1)
		{
			AllSpecInt = CurrentType;
		}

		protected override void FutureDate(int CurrentPath, int CairoColor, int IncrementValue, int MsDateUtc, TextMarker SourceFilePath)
		{
			if (SourceFilePath.Prepend != null)
			{
				// Both offsets are shifted by one, so CurrentPath 4 and CairoColor 0 produce an
				// entry with 5 and 1. A new object is built on each call, so queued entries do not
				// share state.
				UserInfo RowData = new UserInfo(CurrentPath + 1, AllSpecInt.CurrentTokens, AllSpecInt.NormalSched, CairoColor + 1);
				SourceFilePath.Prepend.BitwiseOrTest(RowData);
			}
			base.FutureDate(CurrentPath, CairoColor, IncrementValue, MsDateUtc, SourceFilePath);
		}
	}

	/// <summary>
	/// DeleteRange tag: queues its stored range on Prepend unchanged, without applying the row or
	/// column offsets.
	/// </summary>
	sealed class Promise : GeoJsonObject
	{
		internal ControlColor ElseIf;

		internal Promise(string Ascending, TOneCellValue SASToken, ControlColor IsSprite)
			: base(Ascending, TValueType.DeleteRange, -1)
		{
			ElseIf = IsSprite;
		}

		protected override void FutureDate(int CountChanged, int MarkerType, int AnIEnumerable, int RegisterValue, TextMarker IsVirtualCall)
		{
			if (IsVirtualCall.Prepend != null)
			{
				IsVirtualCall.Prepend.BitwiseOrTest(ElseIf);
			}
			base.FutureDate(CountChanged, MarkerType, AnIEnumerable, RegisterValue, IsVirtualCall);
		}
	}

	/// <summary>
	/// RowHeight tag. The CharSerializer base holds the parsed arguments, and CreateFSM picks one
	/// of show, hide, autofit or fixed height for the target row.
	/// </summary>
	sealed class ShadeFunction: CharSerializer
	{
		internal ShadeFunction(String IsThreadSafe, TOneCellValue BookName, TRichString[] Issuer, ExcelFile IsNotPublic, OPWrapper2 ImportAction, ModuleTable UniqueColumns, FlexCelReport IListProperty)
			: base(IsThreadSafe, BookName, TValueType.RowHeight, Issuer, IsNotPublic, ImportAction, UniqueColumns, IListProperty)
		{
		}

		protected override void FutureDate(int SessionMode, int VersionFile, int AnimalProperty, int Usings, TextMarker LBracketToken)
		{
			// Without an output file nothing is changed on a sheet, but base.FutureDate still
			// runs.
			if (LBracketToken.DefaultRadius2 != null)
			{
				switch (CreateFSM(SessionMode, VersionFile, AnimalProperty, Usings))
				{
					// The target row is SessionMode + 1 + AnimalProperty. InitIntegrity unhides it
					// and IsInString hides it.
					case QueryOptions.InitIntegrity:
						LBracketToken.DefaultRadius2.SetRowHidden(SessionMode + 1 + AnimalProperty, false);
						break;
					case QueryOptions.IsInString:
						LBracketToken.DefaultRadius2.SetRowHidden(SessionMode + 1 + AnimalProperty, true);
						break;
					case QueryOptions.ProtectedField:
						// The merged bounds are looked up once, at SessionMode + 1 and VersionFile
						// + 1 without AnimalProperty, and are reused from DockBarLeft on later
						// calls.
						if (DockBarLeft == null) DockBarLeft = LBracketToken.DefaultRadius2.CellMergedBounds(SessionMode + 1, VersionFile + 1);
						// WL is true when the merged area spans more than one row.
						bool WL = DockBarLeft.RowCount > 1;
						double DW;
						double DH;
						SendRunnerPage(SessionMode, VersionFile, AnimalProperty, Usings, out DW, out DH);

						// The two sizes from SendRunnerPage are multiplied by 20 and rounded, so
						// 12.5 becomes 250.
						LBracketToken.DefaultRadius2.MarkRowForAutofit(SessionMode + 1 + AnimalProperty,
							true,
							BindToObject(SessionMode, VersionFile, AnimalProperty, Usings),
							KillOperation(SessionMode, VersionFile, AnimalProperty, Usings),
							(int)Math.Round(DW * 20), (int)Math.Round(DH * 20),
							WL);
						// SomeUtcTime is set only while it is still 0, so the first autofit
						// request sets it and later requests keep that value.
						if (LBracketToken.MaxChars != null && LBracketToken.MaxChars.SomeUtcTime == 0)
						{
							LBracketToken.MaxChars.SomeUtcTime = MyControl.CchBuffer;
						}
						break;

					default:
						// Fixed height: the CheckCache value is scaled by 20 and rounded, so 15
						// becomes 300.
						LBracketToken.DefaultRadius2.SetRowHeight(SessionMode + 1 + AnimalProperty, (int)Math.Round(CheckCache(SessionMode, VersionFile, AnimalProperty, Usings) * 20));
						break;
				}
			}
			base.FutureDate(SessionMode, VersionFile, AnimalProperty, Usings, LBracketToken);
		}
	}

	/// <summary>
	/// MergeRange tag. The merged area comes either from a named range found at construction or
	/// from an expression that is evaluated on each call into a name or a cell reference.
	/// </summary>
	sealed class ProjectionMode: GeoJsonObject
	{
		/// <summary>
		/// Top, left, bottom and right bounds, relative to the offsets received in FutureDate. They
		/// start at 0.
		/// </summary>
		int GroupSelection = 0;
		int NotMaster = 0;
		int GetterRole = 0;
		int OnStopped = 0;

		/// <summary>
		/// Stays null when the name resolved in the template, and then the bounds never change.
		/// </summary>
		TOneCellValue Hierarchy = null;

		internal ProjectionMode(ExcelFile ActivityType, OPWrapper2 ClosingBracket, ModuleTable BackgroundFill, FlexCelReport PreField, string VirtualPaths, TOneCellValue StatusUrl, string WithHeader)
			: base(VirtualPaths, TValueType.MergeRange, -1)
		{
			// If the name resolves in the template file, its bounds are stored and no expression
			// is compiled.
			if (GetDatabase(ActivityType, WithHeader)) return;
			int idx1 = -1;
			Hierarchy = MvxViewModel.DoSend(MvxViewModel.ComRelease(ActivityType, new TRichString(WithHeader), ref idx1), ActivityType, ClosingBracket, idx1, BackgroundFill, PreField);
		}

		/// <summary>
		/// Looks the name up on the active sheet, then with sheet argument 0. On success it
		/// overwrites all four bounds and returns true; on failure it leaves them as they were.
		/// </summary>
		bool GetDatabase(ExcelFile MessageCounter, string Locale)
		{
			TXlsNamedRange AmQM = MessageCounter.GetNamedRange(Locale, -1, MessageCounter.ActiveSheet);
			if (AmQM == null) AmQM = MessageCounter.GetNamedRange(Locale, -1, 0);
			if (AmQM != null)
			{
				GroupSelection = AmQM.Top;
				NotMaster = AmQM.Left;
				GetterRole = AmQM.Bottom;
				OnStopped = AmQM.Right;
				return true;
			}
			return false;
		}

		protected override void FutureDate(int DateTimeField, int MemberNames, int Salary, int IncludeNdc, TextMarker ListDatabases)
		{
			if (Hierarchy != null)
			{
				TextMarker ItemModified = new TextMarker();
				// The expression is evaluated with 0 for the last two offsets, and its result is
				// converted to text in c.
				Hierarchy.ReceiveMessage(DateTimeField, MemberNames, 0, 0, ItemModified);
				string c = SparkleConfig.GetColumnsTest(ItemModified.WriteLong);
				// Text that names a range in the output file is applied by GetDatabase. Otherwise
				// the text is parsed as a reference, which happens only when an output file
				// exists.
				if (ListDatabases.DefaultRadius2 != null && !GetDatabase(ListDatabases.DefaultRadius2, c))
				{
					// The text is split on the range separator, so "A1:B3" gives two corners and
					// "C5" gives one. Any other count raises ErrInvalidRef.
					string[] Range = c.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
					if (Range == null || (Range.Length != 2 && Range.Length != 1))
						FlxMessages.ThrowException(FlxErr.ErrInvalidRef, c);

					TCellAddress First = new TCellAddress(Range[0]);
					GroupSelection = First.Row;
					NotMaster = First.Col;

					// With a single part, First is reused, so bottom-right equals top-left and the
					// merged area is one cell.
					if (Range.Length > 1) First = new TCellAddress(Range[1]);
					GetterRole = First.Row;
					OnStopped = First.Col;
				}
			}

			if (ListDatabases.DefaultRadius2 != null)
			{
				// The bounds are shifted by Salary rows and IncludeNdc columns. For example, top
				// 2, left 3, bottom 4, right 5 with Salary 10 and IncludeNdc 0 merges rows 12 to
				// 14 and columns 3 to 5.
				ListDatabases.DefaultRadius2.MergeCells(
					GroupSelection + Salary,
					NotMaster + IncludeNdc,
					GetterRole + Salary,
					OnStopped + IncludeNdc);
			}

			base.FutureDate(DateTimeField, MemberNames, Salary, IncludeNdc, ListDatabases);
		}
	}

	/// <summary>
	/// HPageBreak tag: inserts a horizontal break at row Recoverable + 1 + EndColumn when an output
	/// file exists.
	/// </summary>
	sealed class PhoneNumber: GeoJsonObject
	{
		internal PhoneNumber(string RunningSince, TOneCellValue Surrounding)
			: base(RunningSince, TValueType.HPageBreak, -1)
		{
		}

		protected override void FutureDate(int Recoverable, int IsDeferred, int EndColumn, int FilterChain, TextMarker ResponseNonce)
		{
			if (ResponseNonce.DefaultRadius2 != null) ResponseNonce.DefaultRadius2.InsertHPageBreak(Recoverable + 1 + EndColumn, true);
			base.FutureDate(Recoverable, IsDeferred, EndColumn, FilterChain, ResponseNonce);
		}
	}

	/// <summary>
	/// AutoPageBreaks tag. Worker holds the percent argument (default 20) and ThrowSym the scale
	/// argument (default 95); both are checked to lie in 0 to 100.
	/// </summary>
	sealed class BinaryPixelOp: GeoJsonObject
	{
		int ThrowSym;
		int Worker;

		internal BinaryPixelOp(string IsLinkMetaData, TOneCellValue FieldType, string CastType, string ErrorSubcode)
			: base(IsLinkMetaData, TValueType.AutoPageBreaks, -1)
		{
			Worker = Disconnect(CastType, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			ThrowSym = Disconnect(ErrorSubcode, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

		/// <summary>
		/// Null or empty text gives the default. Other text is parsed with the invariant culture
		/// and truncated, so "33.7" gives 33. Unparseable text or a result outside 0 to 100, such
		/// as "150", raises the given error.
		/// </summary>
		static int Disconnect(string ExportedTypes, int CamelCased, FlxErr LockOwners)
		{
			int Attributes = -1;
			if (ExportedTypes == null || ExportedTypes.Length == 0)
			{
				Attributes = CamelCased;
			}
			else
			{
				double d = 0;
				if (ArgumentHelper.ParseJSON(ExportedTypes, CultureInfo.InvariantCulture, out d))
				{
					Attributes = (int)d;
				}
				else FlxMessages.ThrowException(LockOwners, ExportedTypes);
			}
			if (Attributes < 0 || Attributes > 100)
				FlxMessages.ThrowException(LockOwners, ExportedTypes);

			return Attributes;
		}

		/// <summary>
		/// Accepts at most two arguments, and more raises ErrTooMuchArgs. Missing arguments are
		/// passed as null, so the constructor falls back to the defaults.
		/// </summary>
		internal static BinaryPixelOp TestEditHue(TRichString ResolvedLinkTo, TOneCellValue TimeDelta, TRichString NewImageWidth)
		{
			List<TRichString> ArgumentList = new List<TRichString>();
			MvxViewModel.ApplyOpacity(ResolvedLinkTo, NewImageWidth, ArgumentList);
			if (ArgumentList.Count > 2)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ResolvedLinkTo);

			string percent = (ArgumentList.Count < 1) ? null : SparkleConfig.GetColumnsTest(ArgumentList[0]);
			string scale = (ArgumentList.Count < 2) ? null : SparkleConfig.GetColumnsTest(ArgumentList[1]);

			return new BinaryPixelOp(ResolvedLinkTo.ToString(), TimeDelta, percent, scale);
		}

		protected override void FutureDate(int InnerValidator, int KeyRemapMode, int FinalValue, int ReturnTo, TextMarker EmptyTemplate)
		{
			base.FutureDate(InnerValidator, KeyRemapMode, FinalValue, ReturnTo, EmptyTemplate);
			// Assigned after base.FutureDate returns, so these two values are the ones left on the
			// marker.
			EmptyTemplate.CodeView = Worker;
			EmptyTemplate.LiveQueue = ThrowSym;
		}
	}

	/// <summary>
	/// Lookup tag. Evaluates a key expression, finds the matching record in a named report table
	/// and returns one column of it.
	/// </summary>
	sealed class BinarySubtype: GeoJsonObject
	{
		/// <summary>
		/// Compiled key expression, owned by this object and disposed with it.
		/// </summary>
		TOneCellValue Flash;
		/// <summary>
		/// Table found by name through the report. Its Printer does both the column lookups and the
		/// record lookups.
		/// </summary>
		NewExpr Base64LineSize;
		/// <summary>
		/// Holds the indexes of the key columns and of the result column, together with the key
		/// list text.
		/// </summary>
		TLookupFieldDefinition Variance;


		/// <summary>
		/// IsAssembly is the table name, Layout the key column list and CodeColumn the result
		/// column. A missing table or result column raises an error that names the tag text.
		/// </summary>
		BinarySubtype(string CurrentOS, TOneCellValue ILRanges, string IsAssembly, string Layout, TOneCellValue OverflowAction, string CodeColumn, int OpenDocuments, FlexCelReport StrokeShape, string IsShutdown)
			: base(CurrentOS, TValueType.Lookup, OpenDocuments)
		{
			Flash = OverflowAction;
			Base64LineSize = StrokeShape.VisitGetItem(IsAssembly);
			if (Base64LineSize == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, IsAssembly, IsShutdown);

			int Properties = Base64LineSize.Printer.GetColumn(CodeColumn);
			if (Properties < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, CodeColumn, IsAssembly);

			Variance = new TLookupFieldDefinition(ResumeTriggers(Base64LineSize.Printer, Layout, IsAssembly), Properties, Layout);
		}

		/// <summary>
		/// Splits the comma-separated key names, trims each one and resolves it to a column index,
		/// so "Id, Year" gives two indexes in that order. A null list or an unknown column raises
		/// an error.
		/// </summary>
		int[] ResumeTriggers(VirtualDataTable ShowSelection, string Inputs, string ScrolledWindow)
		{
			if (Inputs == null) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
			string[] MergePoint = Inputs.Split(',');
			if (MergePoint.Length < 1) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

			int[] BinaryDecimal = new int[MergePoint.Length];
			for (int i = 0; i < BinaryDecimal.Length; i++)
			{
				String Say = MergePoint[i].Trim();
				int Trigger = ShowSelection.GetColumn(Say);
				if (Trigger < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Say, ScrolledWindow);
				BinaryDecimal[i] = Trigger;
			}
			return BinaryDecimal;
		}

		/// <summary>
		/// The key expression is disposed only when disposing is true. base.Dispose runs in
		/// finally, so it still runs if that call throws.
		/// </summary>
		protected override void Dispose(bool IsCovariant)
		{
			try
			{
				if (IsCovariant)
				{
					if (Flash != null) Flash.Dispose();
				}
			}
			finally
			{
				base.Dispose(IsCovariant);
			}
		}

		/// <summary>
		/// Argument slots are table, key columns, key expression and result column, and all four
		/// are dereferenced. If the tag's first rich-text run starts at character 0, its font index
		/// is passed as the third base argument; otherwise -1 is passed.
		/// </summary>
		internal static BinarySubtype FindWord3(ExcelFile AcceptChanges, OPWrapper2 Headliner, ModuleTable RuntimeValue, FlexCelReport TreeNodes, TOneCellValue SegmentCount, TRichString OnFailure, TRichString SomeCoolValue)
		{
			TRichString[] FirstRun = new TRichString[4];
			int idx4 = -1;
			MvxViewModel.GetPrevious(OnFailure, SomeCoolValue, FirstRun);

			int i1_1 = -1;
			if (OnFailure.RTFRunCount > 0 && OnFailure.RTFRun(0).FirstChar == 0)
			{
				i1_1 = OnFailure.RTFRun(0).FontIndex;
			}

			return new BinarySubtype(
			  OnFailure.ToString(),
				SegmentCount,
				FirstRun[0].ToString(),
				FirstRun[1].ToString(),
				MvxViewModel.DoSend(
				  MvxViewModel.ComRelease(AcceptChanges, FirstRun[2].Trim(), ref idx4), AcceptChanges, Headliner, idx4, RuntimeValue, TreeNodes),
				FirstRun[3].ToString(),
				i1_1,
				TreeNodes,
				OnFailure.ToString());
		}

		/// <summary>
		/// Evaluates the key into a separate marker that shares SpinInLow. An object[] result is
		/// used as a multi-column key, and any other result is wrapped into a one-element key. This
		/// override does not call base.FutureDate.
		/// </summary>
		protected override void FutureDate(int OpCounters, int RecoveryResult, int AsOfUtc, int UserHeaders, TextMarker IsForwardRef)
		{
			IsForwardRef.IsShadowing = Backward;

			TextMarker RowData = new TextMarker(IsForwardRef.SpinInLow);
			Flash.ReceiveMessage(OpCounters, RecoveryResult, AsOfUtc, UserHeaders, RowData);

			object result = null;
			object[] key = RowData.WriteLong as object[];

			if (key != null) result = Base64LineSize.Printer.Lookup(Variance, key, Base64LineSize.AddedItems);
			else result = Base64LineSize.Printer.Lookup(Variance, new object[] { RowData.WriteLong }, Base64LineSize.AddedItems);

			// No matching record leaves null as the result.
			if (result == null) { IsForwardRef.WriteLong = null; return; }
			object sr = result;
			string s1 = result as string;
			// Carriage returns in string results become spaces, so "a\r\nb" becomes "a \nb".
			if (s1 != null && s1.IndexOf('\r') >= 0)
				sr = s1.Replace('\r', ' ');

			IsForwardRef.WriteLong = sr;
		}


	}

	/// <summary>
	/// Array tag. Evaluates each argument expression and passes the collected values to a user
	/// function.
	/// </summary>
	sealed class MetadataTable: GeoJsonObject
	{
		internal TFlexCelUserFunction Ldloca;
		internal TOneCellValue[] Expanded;

		internal MetadataTable(string IncludeMdc,
		  TOneCellValue ContentVisible, TFlexCelUserFunction PurgingStorage, TOneCellValue[] AstNodes, int AreaName)
			: base(IncludeMdc, TValueType.Array, AreaName)
		{
			// A missing user function is rejected when the tag is built, not when it is evaluated.
			if (PurgingStorage == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
			Ldloca = PurgingStorage;
			Expanded = AstNodes;
		}

		/// <summary>
		/// Compiles each split argument into an expression. idx2 is declared once, so each
		/// ComRelease call starts from the value left by the call before it.
		/// </summary>
		internal static MetadataTable AllChars1(ExcelFile MaxDistance, OPWrapper2 Hometown, ModuleTable HasFixedSize, FlexCelReport ExcludePaths, TFlexCelUserFunction HoistedThis, TOneCellValue ShowVersion, TRichString Values3, TRichString ShellVersion, int MD5Checksum)
		{
			List<TRichString> SwitchImpl = new List<TRichString>();
			int idx2 = -1;
			MvxViewModel.ApplyOpacity(Values3, ShellVersion, SwitchImpl);

			TOneCellValue[] FallbackMatchers = new TOneCellValue[SwitchImpl.Count];
			for (int i = 0; i < FallbackMatchers.Length; i++)
			{
				FallbackMatchers[i] =
				  MvxViewModel.DoSend(MvxViewModel.ComRelease(MaxDistance, SwitchImpl[i], ref idx2), MaxDistance, Hometown, idx2, HasFixedSize, ExcludePaths);
			}

			return new MetadataTable(Values3.ToString(), ShowVersion, HoistedThis, FallbackMatchers, MD5Checksum);
		}

		/// <summary>
		/// Disposes each non-null argument expression when disposing is true, with base.Dispose in
		/// finally.
		/// </summary>
		protected override void Dispose(bool JoinIdentifier)
		{
			try
			{
				if (JoinIdentifier)
				{
					foreach (TOneCellValue dtf in Expanded)
					{
						if (dtf != null) dtf.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(JoinIdentifier);
			}

		}

		protected override void FutureDate(int DependencyType, int IsCaptured, int BundleInit, int IsModifiable, TextMarker Centimeters)
		{
			object[] FetchProps = new object[Expanded.Length];
			TextMarker Latn = new TextMarker();

			// One marker is reused. It is reset and then given the caller's Minutes, Token and
			// SpinInLow before each argument is evaluated.
			for (int i = 0; i < FetchProps.Length; i++)
			{
				Latn.TestAddSet();
				Latn.Minutes = Centimeters.Minutes;
				Latn.Token = Centimeters.Token;
				Latn.SpinInLow = Centimeters.SpinInLow;

				Expanded[i].ReceiveMessage(DependencyType, IsCaptured, BundleInit, IsModifiable, Latn);
				FetchProps[i] = Latn.WriteLong;
				// A positive Minutes from an argument, together with its Token, is copied back to
				// the caller. Because the marker is reseeded from the caller each time, later
				// arguments start from those updated values.
				if (Latn.Minutes > 0)
				{
					Centimeters.Minutes = Latn.Minutes;
					Centimeters.Token = Latn.Token;
				}
			}
			Centimeters.WriteLong = Ldloca.Evaluate(FetchProps);
			Centimeters.IsShadowing = Backward;
		}
	}

	/// <summary>
	/// Base for aggregate tags. TimeoutState is a column index, or -1 when a value expression is
	/// used. PlusAssign is the value expression, ReadQuery is the filter expression, and ColumnCode
	/// is the text named in filter errors.
	/// </summary>
	abstract class Driver: GeoJsonObject
	{
		protected int TimeoutState = 0;
		protected ModuleTable ValueSize;
		protected OffOnConverter PlusAssign;
		protected OffOnConverter ReadQuery;
		protected string ColumnCode;

		protected Driver(String Attendee, TOneCellValue ShippingCode, ModuleTable IsFolded, int LevelOrdinal, OffOnConverter Downloadurl, OffOnConverter CacheKey, string MultiMedia, TValueType FileID)
			: base(Attendee, FileID, -1)
		{
			TimeoutState = LevelOrdinal;
			ValueSize = IsFolded;
			PlusAssign = Downloadurl;
			ReadQuery = CacheKey;
			ColumnCode = MultiMedia;
		}

		/// <summary>
		/// Uses the value expression when there is one; otherwise it reads the column at
		/// CreateFunction's index from the current record.
		/// </summary>
		protected object Activated(ListReader Projects, int Int32Null, int NextActionTime, int AcceptTypes, int BsonType, TextMarker RollbackCalled)
		{
			if (PlusAssign != null)
			{
				return PlusAssign.Test2798(Int32Null, NextActionTime, AcceptTypes, BsonType, RollbackCalled.SpinInLow, RollbackCalled.Token);
			}
			int drcP = CreateFunction(RollbackCalled);
			return Projects.ValidateHex(drcP);
		}

		/// <summary>
		/// A non-negative index is shifted by the marker's Token, so 3 with Token 2 gives 5. A
		/// negative index such as -1 is returned unchanged.
		/// </summary>
		protected int CreateFunction(TextMarker SwitchSections)
		{
			if (TimeoutState >= 0) return TimeoutState + SwitchSections.Token;
			return TimeoutState;
		}

		/// <summary>
		/// Returns true when the current record should be skipped. With no filter nothing is
		/// skipped, and a filter result of false skips the record. A result that is not a boolean
		/// raises ErrAggFilterMustReturnABooleanValue.
		/// </summary>
		protected bool TestReIndex(ListReader FormIndex, int FloatProperty, int CacheEnabled, int CompensationId, int ByteProperty, TextMarker IsRecurContext)
		{
			if (ReadQuery == null) return false;
			bool DataTypes;
			if (GetResult.FetchChildren(ReadQuery.Test2798(FloatProperty, CacheEnabled, CompensationId, ByteProperty, IsRecurContext.SpinInLow, IsRecurContext.Token), out DataTypes))
			{
				return !DataTypes;
			}
			FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, ColumnCode);
			return false;
		}
	}

	/// <summary>
	/// Aggregate tag that computes Sum, Average, Max or Min over the records of a data source,
	/// optionally filtered.
	/// </summary>
	sealed class FancyWriter: Driver
	{
		TAggregateType TypeDef;
		/// <summary>
		/// Holds the last result stored by MatchArguments, and Confirmed records that one has been
		/// stored.
		/// </summary>
		object AssemblyTable;
		bool Confirmed = false;
		/// <summary>
		/// Taken from the file's OptionsDates1904 and passed to each value conversion.
		/// </summary>
		bool Factories = false;

		FancyWriter(String HttpsRequired, TOneCellValue AsBsonDocument, ModuleTable Siblings, int RecordCount, OffOnConverter RangeStop, OffOnConverter KeyVals, string ConnectionPool, TAggregateType Uptime, TValueType SuperProp, bool LastWarning)
			: base(HttpsRequired, AsBsonDocument, Siblings, RecordCount, RangeStop, KeyVals, ConnectionPool, SuperProp)
		{
			TypeDef = Uptime;
			Factories = LastWarning;
		}

		/// <summary>
		/// Slot 0 names the aggregate and slot 1 gives the source and column names. Slot 2 becomes
		/// the value expression and slot 3 the filter, and each is kept only when it is not blank.
		/// </summary>
		internal static GeoJsonObject Polygon(ExcelFile IsoDateUtc, OPWrapper2 IsUnknownBang, int BestCandidate, TOneCellValue SizeOfToken, TRichString RawImage, TRichString Performers, ModuleTable OverloadedData, FlexCelReport Deletetrigger)
		{
			TRichString[] FirstRun = new TRichString[4];
			MvxViewModel.TestGetMore(RawImage, Performers, FirstRun, true);

			TAggregateType AeEL = IsRegistered(SparkleConfig.GetColumnsTest(FirstRun[0]));

			string FactoryType1;
			string SqlType;
			TRichString Foo;
			UnfocusEffect.EnumAddition(FirstRun[1], out FactoryType1, out SqlType, out Foo, FirstRun[2] != null);

			ModuleTable Idx9 = Deletetrigger.Prefers(OverloadedData, FactoryType1, (string)RawImage);
			OffOnConverter FilterTypes = null;
			if (FirstRun[2] != null && FirstRun[2].ToString().Trim().Length > 0)
				FilterTypes = new OffOnConverter(FirstRun[2].ToString(), IsoDateUtc, Idx9, Deletetrigger, IsUnknownBang);

			OffOnConverter ListFormat = null;
			if (FirstRun[3] != null && FirstRun[3].ToString().Trim().Length > 0)
				ListFormat = new OffOnConverter(FirstRun[3].ToString(), IsoDateUtc, Idx9, Deletetrigger, IsUnknownBang);

			int idx4 = -1;
			// A column index is resolved only when there is no value expression; otherwise it
			// stays -1.
			if (FilterTypes == null) idx4 = Idx9.Whatever.TrickyCast5(SqlType);

			return new FancyWriter(Convert.ToString((string)RawImage, System.Globalization.CultureInfo.CurrentCulture), SizeOfToken, Idx9, idx4, FilterTypes, ListFormat, SparkleConfig.GetColumnsTest(FirstRun[2]), AeEL, TValueType.Aggregate, IsoDateUtc.OptionsDates1904);
		}

		/// <summary>
		/// Compares ignoring case against the four aggregate names. Anything else raises
		/// ErrInvalidAggParameter.
		/// </summary>
		static TAggregateType IsRegistered(string BreakBefore)
		{
			if (string.Equals(BreakBefore, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
			if (string.Equals(BreakBefore, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
			if (string.Equals(BreakBefore, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
			if (string.Equals(BreakBefore, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;

			FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, SparkleConfig.GetColumnsTest(BreakBefore));
			return TAggregateType.Sum;
		}

		protected override void FutureDate(int SecondaryColor, int SortDirection, int Sprites, int HasInput, TextMarker IsCacheValid)
		{
			IsCacheValid.IsShadowing = Backward;
			if (IsInteger())
			{
				IsCacheValid.WriteLong = AssemblyTable;
				return;
			}

			ListReader drc = ValueSize.Whatever;
			double? db;

			// Fast path: with no value expression and no filter, the source may compute the
			// aggregate itself. A null result from it becomes a null cell value.
			if (PlusAssign == null && ReadQuery == null && drc.BarDock(TypeDef, CreateFunction(IsCacheValid), out db))
			{
				if (!db.HasValue) IsCacheValid.WriteLong = null;
				else IsCacheValid.WriteLong = db.Value;
				MatchArguments(IsCacheValid.WriteLong);
				return;
			}

			double dd = 0;
			// UpdateBehavior starts the scan and NameParameter ends it. ValueFor runs in finally,
			// so every continue and early return still advances the source.
			drc.UpdateBehavior();
			int count = 0;
			bool First = true;
			while (!drc.NameParameter())
			{
				try
				{
					if (TestReIndex(drc,
						SecondaryColor, SortDirection, Sprites, HasInput, IsCacheValid)) continue;

					double data;
					object renv = Activated(drc,
						SecondaryColor, SortDirection, Sprites, HasInput, IsCacheValid);
					// Values for which DistinctBy returns true are skipped and not counted.
					if (ArgumentHelper.DistinctBy(renv)) continue;

					// A value that does not convert to a number gives #NUM! at once, without
					// calling MatchArguments.
					if (!GetResult.TagToType(renv, out data, Factories))
					{
						IsCacheValid.WriteLong = TFlxFormulaErrorValue.ErrNum;
						return;
					}

					count++;
					switch (TypeDef)
					{
						case TAggregateType.Sum:
						case TAggregateType.Average:
							dd += data;
							break;
						case TAggregateType.Min:
							// First seeds Min and Max with the first counted value, so the values
							// 5, 2 and 9 give a Min of 2 and a Max of 9.
							if (First)
							{
								dd = data;
								First = false;
							}
							if (data < dd) dd = data;
							break;
						case TAggregateType.Max:
							if (First)
							{
								dd = data;
								First = false;
							}
							if (data > dd) dd = data;
							break;
					}
				}
				finally
				{
					drc.ValueFor();
				}
			}

			// Average divides the sum by the count, so 12 over 3 records gives 4, and no counted
			// records gives #DIV/0!. Sum, Min and Max with no records give 0.
			if (TypeDef == TAggregateType.Average)
			{
				if (count <= 0)
				{
					IsCacheValid.WriteLong = TFlxFormulaErrorValue.ErrDiv0;
					MatchArguments(IsCacheValid.WriteLong);
					return;
				}
				dd /= count;
			}
			IsCacheValid.WriteLong = dd;
			MatchArguments(IsCacheValid.WriteLong);
		}

		bool IsInteger()
		{
			return false;
		}

		/// <summary>
		/// Stores the result and sets Confirmed.
		/// </summary>
		void MatchArguments(object ManagedType)
		{
			AssemblyTable = ManagedType;
			Confirmed = true;
		}
	}
}
