/*
 * Defines several report cell-value kinds, each deriving from OAuthStrings and passing its own
 * TValueType (Include, Formula, Ref, Html, DefinedFormat, SwapChartSeries) to the base
 * constructor. Each kind overrides PercentEncode to fill the MvxStoreSetup result object. Some set
 * a flag and then defer to the base, while others compute VarianceMask themselves. PersonRaw is
 * built by TestSetHint from include-tag parameters: it evaluates embedded expressions, gives the
 * report's OnGetInclude event a chance to supply data, and checks the static/dynamic and
 * row/column copy options. NamespaceInfo either parses one to three literal arguments at
 * construction or keeps them as expressions that are re-evaluated on each PercentEncode. Both
 * routes end in a TCellAddress.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Include value: it owns a TriggerType with the included data, plus two copy flags that are
	/// handed on together with that data.
	/// </summary>
	internal class PersonRaw : OAuthStrings
	{
		internal TriggerType FindPromoCode;
		/// <summary>
		/// Copy-rows flag, true for the rows or the rows-and-columns mode. FlushLocker is the
		/// matching columns flag.
		/// </summary>
		private readonly bool SourceLevel;
		private readonly bool FlushLocker;

        internal PersonRaw(string NameList, TOneCellValue NativeColor, TriggerType JobDataMap, bool ContentType, bool OnDeserialized):base(NameList, TValueType.Include, -1)
		{
			FindPromoCode = JobDataMap;
			SourceLevel = ContentType;
			FlushLocker = OnDeserialized;
		}


		/// <summary>
		/// Splits the tag parameters into a five-slot array. Slot 0 is the file name, slots 1 and 2
		/// feed the TriggerType, slot 3 holds the static/dynamic mode and slot 4 the copy mode.
		/// </summary>
		internal static PersonRaw TestSetHint(ExcelFile TypeFullName, MouseHover ShowRequestId, PanoramaTile Logging, FlexCelReport LocalInstance, TOneCellValue ResourceLoader, TRichString IsBsonSymbol, TRichString Confidence)
		{
			TRichString[] CallbackAfterConnect = new TRichString[5];
			AtomController.GetComplete(IsBsonSymbol, Confidence, CallbackAfterConnect, true);
			// Only the first three slots are required and may be expressions. Slots 3 and 4 are
			// read as plain text later, and null there means the default.
			for (int i = 0; i < 3; i++)
			{
				if (CallbackAfterConnect[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
				// A non-null result means the slot text is an expression. It is evaluated at
				// position 0,0,0,0, and the text of the result, converted with the current
				// culture, replaces the slot so later steps see a plain string.
				TOneCellValue TempInstance = AtomController.TestEndArray(CallbackAfterConnect[i].ToString(), TypeFullName, ShowRequestId, -1, Logging, LocalInstance);
				if (TempInstance != null)
				{
					MvxStoreSetup IsRelated75 = new MvxStoreSetup();
					TempInstance.GetFakeEvents(0, 0, 0, 0, IsRelated75);
					if (IsRelated75 != null) CallbackAfterConnect[i] = new TRichString(Convert.ToString(IsRelated75.VarianceMask, CultureInfo.CurrentCulture));
				}
			}


			// Slot 0 becomes the requested file name. The report's OnGetInclude handler may fill
			// IncludeData itself.
			GetIncludeEventArgs IsRelated73 = new GetIncludeEventArgs(TypeFullName, CallbackAfterConnect[0].ToString(), null);
			LocalInstance.OnGetInclude(IsRelated73);
			if (IsRelated73.IncludeData == null)
			{
				// No handler data, so TriggerType.JValueToString produces it from the event args
				// and the workbook.
				IsRelated73.IncludeData = TriggerType.JValueToString(IsRelated73, TypeFullName);
			}
			else
			{
				// When the handler supplied data, the TriggerType built below receives an empty
				// file name instead of the requested one.
				IsRelated73.FileName = string.Empty;
			}

			// An empty mode counts as dynamic. Any text other than StrStaticInclude or
			// StrDynamicInclude, compared case-insensitively, is reported as
			// ErrInvalidIncludeStatic.
			string IsRelated69 = (CallbackAfterConnect[3] == null)? string.Empty: CallbackAfterConnect[3].ToString(CultureInfo.InvariantCulture);
			bool IsRelated70 = string.Equals(IsRelated69, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			bool IsRelated71 = (IsRelated69.Length == 0 || string.Equals(IsRelated69, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase));
			if (!IsRelated70 && !IsRelated71) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, IsRelated69, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

			// An empty copy mode sets neither flag. For example, StrCopyCols gives rows=false and
			// cols=true, while StrCopyRowsAndCols sets both; any other text is reported as
			// ErrInvalidIncludeRowCol.
			string IsRelated68 = (CallbackAfterConnect[4] == null)? string.Empty: CallbackAfterConnect[4].ToString(CultureInfo.InvariantCulture);
			bool SchemaId = string.Equals(IsRelated68, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool TextEncoding = string.Equals(IsRelated68, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool ResourcePath = string.Equals(IsRelated68, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
			if (IsRelated68.Length > 0 && !SchemaId && !TextEncoding && !ResourcePath) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, IsRelated68, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

            return new PersonRaw(IsBsonSymbol.ToString(), ResourceLoader, new TriggerType(IsRelated73.IncludeData, CallbackAfterConnect[1].ToString(), AtomController.GoToDefinition(CallbackAfterConnect[2].ToString(), IsBsonSymbol.ToString()), Logging, Confidence.ToString(), LocalInstance.EmptySubject + 1, LocalInstance.IsDeleteRight(), IsRelated73.FileName, IsRelated70, LocalInstance), SchemaId || ResourcePath, TextEncoding || ResourcePath);
		}

		/// <summary>
		/// Releases the TriggerType only on managed disposal and nulls it so a repeat call does
		/// nothing. The base disposal runs in finally even if the inner Dispose throws.
		/// </summary>
		protected override void Dispose(bool IsDispose)
		{
			try
			{
				if (IsDispose)
				{
					if (FindPromoCode != null) FindPromoCode.Dispose();
					FindPromoCode = null;
				}
			}
			finally
			{
				base.Dispose(IsDispose);
			}
		}

		/// <summary>
		/// The base fills the result first. If the result carries an Emit1StreamId, an Immortal is
		/// queued with the included data, the first two coordinates each raised by one, and the two
		/// copy flags.
		/// </summary>
		protected override void PercentEncode(int AssignNext, int Counts, int InitializeOptions, int WebSiteName, MvxStoreSetup Constructor)
		{
			base.PercentEncode(AssignNext, Counts, InitializeOptions, WebSiteName, Constructor);
			if (Constructor.Emit1StreamId != null) Constructor.Emit1StreamId.AsOctal(new Immortal(FindPromoCode, AssignNext + 1, Counts + 1, SourceLevel, FlushLocker));
		}
	}


	/// <summary>
	/// Formula value that differs from the base only by marking the result as an inline string.
	/// </summary>
	internal class NancyHandler : OAuthStrings
	{
		internal NancyHandler(string DatePlaced, TOneCellValue Decimal2): base(DatePlaced, TValueType.Formula, -1)
		{
		}

		protected override void PercentEncode(int MemberType, int SourcesCallbackService, int DocumentType, int JWTName, MvxStoreSetup CreatedBy)
		{
			// Set before the base call so the base sees the flag while it fills the result.
			CreatedBy.InlineString = true;
			base.PercentEncode(MemberType, SourcesCallbackService, DocumentType, JWTName, CreatedBy);
		}
	}

	/// <summary>
	/// Ref value that resolves to a TCellAddress, either from a named range with optional absolute
	/// flags or from numeric row and column offsets.
	/// </summary>
	internal class NamespaceInfo : OAuthStrings
	{
		/// <summary>
		/// Row and column offsets from the two-number literal form. They stay 0 in the other forms.
		/// </summary>
		private readonly int OutputPolicy;
		private readonly int LastPrimitive;
		/// <summary>
		/// Anchor per sheet, indexed by NameSheetIndex. Slot 0 is the fallback read when the active
		/// sheet has no entry.
		/// </summary>
		private readonly TCellAddress[] LogLevels;
		private readonly string SourceSpec;
		private readonly bool EmailTypeUri;
		private readonly bool TextViewImpl;
		/// <summary>
		/// Holds the arguments as expressions. It is set only when an argument contains StrOpen,
		/// and it then overrides the literal fields.
		/// </summary>
		private readonly TOneCellValue[] CurrentAwaiter;

		internal NamespaceInfo(ExcelFile BlockStack, MouseHover FixedInstances, PanoramaTile FirstInWins, FlexCelReport JobHasFired, TOneCellValue AfterRequest, string IsDouble, List<TRichString> Queries)
			:base(IsDouble, TValueType.Ref, -1)
		{
			// Accepts one to three arguments; zero or more than three is reported as an error.
			if (Queries.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, IsDouble);
			if (Queries.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsDouble);

			OutputPolicy = 0;
			LastPrimitive = 0;
			LogLevels = null;
			SourceSpec = string.Empty;

			// A single argument containing StrOpen sends all arguments down the expression path,
			// so mixing literal and expression forms is not parsed piecemeal.
			if (CreateTeam(Queries))
			{
                CurrentAwaiter = TryGet(BlockStack, FixedInstances, FirstInWins, JobHasFired, Queries);
            }
			else
			{
				if (Queries.Count == 1 || Queries.Count == 3)
				{
					SourceSpec = FileInfoHelper.TestOneTwo(Queries[0]);
					// Sized SheetCount+1 so that every NameSheetIndex, plus slot 0, fits.
					LogLevels = new TCellAddress[BlockStack.SheetCount + 1];
					bool IsBr = false;

					// Named ranges are 1-based. Every match stores its own sheet slot, so a name
					// defined on several sheets fills several slots, and a later match with the
					// same NameSheetIndex overwrites an earlier one.
					for (int i = 1; i <= BlockStack.NamedRangeCount; i++)
					{
						TXlsNamedRange PropertyInfo = BlockStack.GetNamedRange(i);
						if (string.Equals(SourceSpec, PropertyInfo.Name, StringComparison.OrdinalIgnoreCase))
						{
							LogLevels[PropertyInfo.NameSheetIndex] = new TCellAddress(BlockStack.GetSheetName(PropertyInfo.SheetIndex), PropertyInfo.Top, PropertyInfo.Left, false, false);
							IsBr = true;
						}
					}

					if (!IsBr) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, SourceSpec);

					if (Queries.Count == 3)
					{
						string ResourcePath = FileInfoHelper.TestOneTwo(Queries[1]);
						EmailTypeUri = GetIndentation(ResourcePath);
						string RequestIndex = FileInfoHelper.TestOneTwo(Queries[2]);
						TextViewImpl = GetIndentation(RequestIndex);
					}
				}

				// Two arguments are row and column offsets, parsed with the invariant culture and
				// floored. For example, "2.7" gives 2 and "-0.5" gives -1.
				if (Queries.Count == 2)
				{
					double DataIsCorrect = 0.0;
					if (!CopyDataStruct.CreateResolved(FileInfoHelper.TestOneTwo(Queries[0]).Trim(), CultureInfo.InvariantCulture, out DataIsCorrect))
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FileInfoHelper.TestOneTwo(Queries[0]));

					OutputPolicy = (int)Math.Floor(DataIsCorrect);

					double TariffIsCorrect = 0.0;
					if (!CopyDataStruct.CreateResolved(FileInfoHelper.TestOneTwo(Queries[1]).Trim(), CultureInfo.InvariantCulture, out TariffIsCorrect))
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FileInfoHelper.TestOneTwo(Queries[1]));

					LastPrimitive = (int)Math.Floor(TariffIsCorrect);
				}
			}
		}

		/// <summary>
		/// Turns each argument into an evaluable value. DoneAsync returns the text and sets a
		/// position through ref, and both are passed to TestEndArray.
		/// </summary>
		private TOneCellValue[] TryGet(ExcelFile PreviewLink, MouseHover NoElement, PanoramaTile HasFields,
		                               FlexCelReport CacheControl, List<TRichString> OpenTime)
		{
			TOneCellValue[] IsWellTyped = new TOneCellValue[OpenTime.Count];
            
			for (int i = 0; i < OpenTime.Count; i++)
			{
				int LastQueues = -1;
				string ContainsOauthClientEvent = AtomController.DoneAsync(PreviewLink, OpenTime[i], ref LastQueues);
				IsWellTyped[i] = AtomController.TestEndArray(ContainsOauthClientEvent, PreviewLink, NoElement, LastQueues, HasFields, CacheControl);
			}

			return IsWellTyped;
		}

		/// <summary>
		/// Returns true at the first argument whose Value contains StrOpen, and false for none.
		/// </summary>
		private static bool CreateTeam(List<TRichString> IsFaulted)
		{
			for (int i = 0; i < IsFaulted.Count; i++) if (IsFaulted[i].Value.Contains(ReportTag.StrOpen)) return true;
			return false;
		}

		/// <summary>
		/// Routes this call through the same address computation as PercentEncode.
		/// </summary>
		protected override void UnmapSimple(int BagType, int ClosingBracket, int IsForwarder, int IsPaused, MvxStoreSetup MenuBar)
		{
			PercentEncode(BagType, ClosingBracket, IsForwarder, IsPaused, MenuBar);
		}

		protected override void PercentEncode(int Distance, int Headliner, int InnerStream, int AddressFamily, MvxStoreSetup AnyElement)
		{
			AnyElement.GatewayTimeout= InternalIpCmd;

			if (CurrentAwaiter != null)
			{
				AbstractMethod(Distance, Headliner, InnerStream, AddressFamily, AnyElement);
				return;
			}

			TCellAddress VarianceMask;
			if (LogLevels == null)
			{
				// Relative form: row = Distance + InnerStream + OutputPolicy + 1. For example, 3 +
				// 2 + 1 + 1 gives row 7, and the column is built the same way.
				VarianceMask = new TCellAddress(Distance + InnerStream + OutputPolicy + 1, Headliner + AddressFamily + LastPrimitive + 1);
			}
			else
			{
				// The active sheet's own anchor wins, then slot 0. If neither exists,
				// ErrInvalidRefTag is reported with the range name.
				TCellAddress ServerName = LogLevels[AnyElement.Chunks.ActiveSheet];
				if (ServerName == null) ServerName = LogLevels[0];
				if (ServerName == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, SourceSpec);

				string ApplicationUri = string.Empty;
				// The sheet name is kept only when the range lies on another sheet, so a reference
				// on the same sheet carries no sheet prefix.
				if (!string.Equals(ServerName.Sheet, AnyElement.Chunks.SheetName, StringComparison.OrdinalIgnoreCase))
				{
					ApplicationUri = ServerName.Sheet;
				}

				// An absolute flag drops the offset. For example, a range at row 5 with
				// InnerStream 10 gives row 5 when absolute and 15 when relative.
				int EdsResourceTypes = EmailTypeUri? 0: InnerStream;
				int SchemaCompatibilityLevel = TextViewImpl? 0: AddressFamily;

				VarianceMask = new TCellAddress(ApplicationUri, EdsResourceTypes + ServerName.Row, SchemaCompatibilityLevel + ServerName.Col, EmailTypeUri, TextViewImpl);
			}

			AnyElement.VarianceMask = VarianceMask;
		}

		/// <summary>
		/// One or three expressions mean the named-range form; two mean numeric offsets, as in the
		/// literal path.
		/// </summary>
		private void AbstractMethod(int RawDocument, int IsBuffering, int ListingContext, int DbTransaction, MvxStoreSetup Flushes)
		{
			if (CurrentAwaiter.Length == 1 || CurrentAwaiter.Length == 3)
			{
				GetWorkItem(CurrentAwaiter, RawDocument, IsBuffering, ListingContext, DbTransaction, Flushes);
				return;
			}

			GetSignature(RawDocument, IsBuffering, ListingContext, DbTransaction, Flushes);
		}

		/// <summary>
		/// Evaluates both expressions to integer offsets, then applies the same +1 formula as the
		/// relative literal form.
		/// </summary>
		private void GetSignature(int PaddingFactor, int Shopping, int BeginLine, int SourceValue, MvxStoreSetup LastExpr)
		{
			int IsBod = TestWhereBIsD(CurrentAwaiter[0], PaddingFactor, Shopping, BeginLine, SourceValue, LastExpr);
			int IsInCreateStackForProbe = TestWhereBIsD(CurrentAwaiter[1], PaddingFactor, Shopping, BeginLine, SourceValue, LastExpr);

			LastExpr.VarianceMask = new TCellAddress(PaddingFactor + BeginLine + IsBod + 1, Shopping + SourceValue + IsInCreateStackForProbe + 1);
		}

		/// <summary>
		/// Evaluates into a fresh result that shares MD5Hash. A numeric result is floored directly;
		/// otherwise its trimmed text is parsed with the invariant culture, so "3.9" gives 3, and
		/// non-numeric text is reported as ErrInvalidRefTag2.
		/// </summary>
		private static int TestWhereBIsD(TOneCellValue AllFoldings, int TraceOutput, int EpochPosition, int IsInReplace, int SpaManiPedi, MvxStoreSetup TargetElement)
		{
			double EchoIt;

			MvxStoreSetup IsFine = new MvxStoreSetup(TargetElement.MD5Hash);
			AllFoldings.GetFakeEvents(TraceOutput, EpochPosition, IsInReplace, SpaManiPedi, IsFine);
			int WasInTransporter;
			if (FlxUtils.IsValType(IsFine.VarianceMask, out EchoIt))
			{
				WasInTransporter = (int)Math.Floor(EchoIt);
			}
			else
			{
				if (!CopyDataStruct.CreateResolved(FileInfoHelper.TestOneTwo(IsFine.VarianceMask).Trim(), CultureInfo.InvariantCulture, out EchoIt)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FileInfoHelper.TestOneTwo(FileInfoHelper.TestOneTwo(IsFine.VarianceMask).Trim()));
				WasInTransporter = (int)Math.Floor(EchoIt);	
			}


			return WasInTransporter;
		}

		/// <summary>
		/// The first expression yields the range name. It is looked up with the active sheet first
		/// and then with 0, and if neither matches, ErrCantFindNamedRange is reported.
		/// </summary>
		private static void GetWorkItem(TOneCellValue[] StatusLine, int IsSized, int Department, int TenantName, int Annotations, MvxStoreSetup RunTrotterStep)
		{
			MvxStoreSetup GetEventInfo = new MvxStoreSetup(RunTrotterStep.MD5Hash);
			StatusLine[0].GetFakeEvents(IsSized, Department, TenantName, Annotations, GetEventInfo);
			
			TXlsNamedRange PropertyInfo = RunTrotterStep.Chunks.GetNamedRange(FileInfoHelper.TestOneTwo(GetEventInfo.VarianceMask), -1, RunTrotterStep.Chunks.ActiveSheet);
			if (PropertyInfo == null) PropertyInfo = RunTrotterStep.Chunks.GetNamedRange(FileInfoHelper.TestOneTwo(GetEventInfo.VarianceMask), -1, 0);
			if (PropertyInfo == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, FileInfoHelper.TestOneTwo(GetEventInfo.VarianceMask));

			bool IsBr = false;
			bool IsBc = false;
			// With only one expression both flags stay false, so the position offsets are always
			// added.
			if (StatusLine.Length == 3)
			{
				IsBr = GetArguments(StatusLine[1], IsSized, Department, TenantName, Annotations, RunTrotterStep);
				IsBc = GetArguments(StatusLine[2], IsSized, Department, TenantName, Annotations, RunTrotterStep);		
			}

			TCellAddress ServerName = new TCellAddress(RunTrotterStep.Chunks.GetSheetName(PropertyInfo.SheetIndex), PropertyInfo.Top, PropertyInfo.Left, false, false);

			string ApplicationUri = string.Empty;
			if (!string.Equals(ServerName.Sheet, RunTrotterStep.Chunks.SheetName, StringComparison.OrdinalIgnoreCase))
			{
				ApplicationUri = ServerName.Sheet;
			}

			int EdsResourceTypes = IsBr? 0: TenantName;
			int SchemaCompatibilityLevel = IsBc? 0: Annotations;

			RunTrotterStep.VarianceMask = new TCellAddress(ApplicationUri, EdsResourceTypes + ServerName.Row, SchemaCompatibilityLevel + ServerName.Col, IsBr, IsBc);
		}

		/// <summary>
		/// Evaluates one flag expression and reads its text as a TRUE/FALSE formula token.
		/// </summary>
		private static bool GetArguments(TOneCellValue StatusBarText, int RegisterMap, int IsTrue, int MailAddress, int IsDocumentType, MvxStoreSetup ViewportHeight)
		{
			MvxStoreSetup GetStatus = new MvxStoreSetup(ViewportHeight.MD5Hash);
			StatusBarText.GetFakeEvents(RegisterMap, IsTrue, MailAddress, IsDocumentType, GetStatus);
		
			return GetIndentation(FileInfoHelper.TestOneTwo(GetStatus.VarianceMask));
		}

		/// <summary>
		/// Trims the text and compares it case-insensitively with the TRUE and FALSE formula
		/// tokens, so " true " gives true. Any other text goes to ErrInvalidRefTag3.
		/// </summary>
		private static bool GetIndentation(string LogOnMode)
		{
			if (string.Equals(LogOnMode.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			else if (!string.Equals(LogOnMode.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, LogOnMode, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
			}
			return false;
		}

		/// <summary>
		/// Disposes each non-null argument expression on managed disposal. The base disposal runs
		/// in finally.
		/// </summary>
		protected override void Dispose(bool KeyValue)
		{
			try
			{
				if (KeyValue && CurrentAwaiter != null)
				for (int i = 0; i < CurrentAwaiter.Length; i++) if (CurrentAwaiter[i] != null) CurrentAwaiter[i].Dispose();
			}
			finally
			{
				base.Dispose(KeyValue);
			}
		}
	}

	/// <summary>
	/// Html value. The constructor flag chooses which TextLayer member is placed on the result
	/// before the base fills it.
	/// </summary>
	internal class MockRealm : OAuthStrings
	{
		private readonly TextLayer OpenId20;
		internal MockRealm(string Reduce, TOneCellValue HasWarnings, bool SecretColumn):base(Reduce, TValueType.Html, -1)
		{
			if (SecretColumn) OpenId20 = TextLayer.DaysOfMonth;
			else OpenId20 = TextLayer.CorStepper;
		}

		protected override void PercentEncode(int DataSubtypeId, int ExamplePrefix, int ContentType, int Bipart, MvxStoreSetup IsArbiterOnly)
		{
			IsArbiterOnly.TenGen = OpenId20;
			base.PercentEncode(DataSubtypeId, ExamplePrefix, ContentType, Bipart, IsArbiterOnly);
		}
	}

	/// <summary>
	/// DefinedFormat value. It evaluates one expression and stores a boolean answer from its
	/// ArrayPtr as the result.
	/// </summary>
	internal class RefsSample : OAuthStrings
	{
		private readonly TOneCellValue Aliases;
		private ArrayPtr KeysPerIndex;
		private RefsSample(string Passwd, TOneCellValue Counts, TOneCellValue DoFlowAnalysis, ArrayPtr RotationY):base(Passwd, TValueType.DefinedFormat, -1)
		{
			Aliases = DoFlowAnalysis;
			KeysPerIndex = RotationY;
		}


		internal static RefsSample CheckFloat(string Co2emission, TOneCellValue Permanant, TOneCellValue CurrentView, ArrayPtr IsMacro)
		{
			return new RefsSample(Co2emission, Permanant, CurrentView, IsMacro);
		}

		/// <summary>
		/// Evaluates Aliases, passes its text to KeysPerIndex.BeginReply, and writes that boolean
		/// into VarianceMask. The base PercentEncode is not called here.
		/// </summary>
		protected override void PercentEncode(int Tenant, int FormKey, int IsHoisted, int AddAnnotations, MvxStoreSetup GroupKeyword)
		{
            MvxStoreSetup IsOverwritable = new MvxStoreSetup();
            Aliases.GetFakeEvents(Tenant, FormKey, IsHoisted, AddAnnotations, IsOverwritable);
            bool WasInInit = KeysPerIndex.BeginReply(FileInfoHelper.TestOneTwo(IsOverwritable.VarianceMask));	
			GroupKeyword.GatewayTimeout = InternalIpCmd;
			GroupKeyword.VarianceMask = WasInInit;
		}
	}

	internal class ConnegMessage : OAuthStrings
	{
        private ConnegMessage(string CompensationId) : base(CompensationId, TValueType.SwapChartSeries, -1)
        {
        }

		/// <summary>
		/// Builds the value from ListType's string text alone.
		/// </summary>
		internal static OAuthStrings StartRPC(ExcelFile MovementType, MouseHover CreatedAt, int AddMethod, TOneCellValue KeyboardId, TRichString ListType, TRichString FormsService, PanoramaTile Int64Value, FlexCelReport FailureReason)
		{
			return new ConnegMessage(Convert.ToString((string)ListType, CultureInfo.CurrentCulture));
		}

		protected override void PercentEncode(int IsPublicAPI, int TotalTime, int WithTheSubject, int StreamRevision, MvxStoreSetup FindCoffeeShop)
		{
			// Set before the base call so the base fills a result that is already marked
			// GenericsOnly.
			FindCoffeeShop.GenericsOnly = true;
			base.PercentEncode(IsPublicAPI, TotalTime, WithTheSubject, StreamRevision, FindCoffeeShop);
		}
	}
}
