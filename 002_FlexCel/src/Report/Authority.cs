/*
 * Compiles a formula string against a workbook and evaluates it again and again for different cell
 * positions, sharing one mutable evaluation state. Authority makes sure the text starts with the
 * formula start token and parses it with JsonTextWriter. That parser turns each embedded report
 * tag into a WhenAnyMixin token that wraps a parsed TOneCellValue. Each evaluation writes its
 * position arguments into the shared Purchase state before calling TestAsDouble on the compiled
 * result. The OAuthStrings subclasses below each copy their own setting into an MvxStoreSetup when
 * their PercentEncode runs, then mostly defer to the base class.
 */
using FlexCel.Core;
using System;
using System.Globalization;

namespace FlexCel.Report
{
	internal class Authority
	{
		/// <summary>
		/// Compiled form of the formula, produced once by the constructor and reused by every
		/// evaluation.
		/// </summary>
		private readonly CodeMappings LogsDescr;
		/// <summary>
		/// Single evaluation state that IsRunning and RoundingNeeded overwrite on each call, so
		/// calls on one instance must not overlap.
		/// </summary>
		private readonly FlexCel.Core.Purchase NewState;

		#region Constructor
		internal Authority(string PathResolver, ExcelFile ResizeWithGrip, PanoramaTile Endpoint, FlexCelReport JobTitle, MouseHover InstanceType)
		{
			// A null formula is passed on unchanged; any other text gets the start token prepended
			// once, so input with or without it parses the same way.
			if (PathResolver != null && !PathResolver.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
				PathResolver = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + PathResolver;

			JsonTextWriter p = new JsonTextWriter(ResizeWithGrip, PathResolver, Endpoint, JobTitle, InstanceType);

			// Built once against the active sheet with zeroed positions; the real positions are
			// filled in per call.
			NewState = new FlexCel.Core.Purchase(ResizeWithGrip, ResizeWithGrip.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
			NewState.Thens = true;
			p.SerializeUTC();
			LogsDescr = p.HasReaders();
		}
		#endregion

		#region IFormulaParser Members

		/// <summary>
		/// Evaluates the formula at the given position and reduces the result to a bool.
		/// </summary>
		internal bool IsRunning(int ReadOnlyProxy, int CartIdReprompt, int BaseAddTask, int SelectColumns, BirthDate LockHandler, int CountryType)
		{
			NewState.AllowContinue = ReadOnlyProxy;
			NewState.TypeForwarder = CartIdReprompt;
			NewState.Packed = BaseAddTask;
			NewState.NoSpecInt = SelectColumns;
			NewState.QueueNotFound = LockHandler;
			NewState.AuthSvc = CountryType;

			object value = LogsDescr.TestAsDouble(NewState, new CaseLabel(), default(TheConstructor));
			bool result;
			// A value that already holds a bool is returned as is.
			if (FlxUtils.IsValType(value, out result))
				return result;

			// Error values, numbers and null all count as false rather than being converted, so a
			// numeric 1 still yields false.
			if (value is TFlxFormulaErrorValue || value is double || value == null)
				return false;

			// Any other value, such as a string, goes through Convert.ToBoolean with the current
			// culture and throws if it cannot be converted.
			return Convert.ToBoolean(value, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Same state setup as IsRunning, but the raw evaluation result is returned without any
		/// conversion.
		/// </summary>
		[return: Alias("TFormulaValue")]
		internal object RoundingNeeded(int ServerTimeout, int OldReference, int HasChildren, int SecretType, BirthDate FooterView, int IndentEnumBody)
		{
			NewState.AllowContinue = ServerTimeout;
			NewState.TypeForwarder = OldReference;
			NewState.Packed = HasChildren;
			NewState.NoSpecInt = SecretType;
			NewState.AuthSvc = IndentEnumBody;
			NewState.QueueNotFound = FooterView;

			return LogsDescr.TestAsDouble(NewState, new CaseLabel(), default(TheConstructor));
		}

		/// <summary>
		/// Walks the compiled tokens looking for the first embedded tag whose value contains an
		/// entry of type DataSet; returns that value, or null if no such tag exists.
		/// </summary>
		internal TOneCellValue GetOSThreadId()
		{
			int precedentCount = LogsDescr.PutBuffer();
			try
			{
				LogsDescr.TestPassword();
				while (!LogsDescr.GetFlashPolicy())
				{
					if (LogsDescr.XmlInputIs() is WhenAnyMixin w)
					{
						TOneCellValue r = w.CreateEndNode();
						for (int i = 0; i < r.MonthlyToken; i++) if (r[i].InternalIpCmd == TValueType.DataSet) return r;
					}
				}
			}
			finally
			{
				// The value from PutBuffer is always handed back here, even on an early return or
				// an exception.
				LogsDescr.GetBlobRequest(precedentCount);
			}
			return null;
		}
		#endregion //IFormulaParser Members
	}


	/// <summary>
	/// Formula token wrapping a report tag value parsed from inside a formula, so the tag can be
	/// evaluated like an ordinary reference.
	/// </summary>
	internal class WhenAnyMixin : HistoryPad
	{
		private readonly TOneCellValue CreatedMocks;

		#region Constructor
		internal WhenAnyMixin(TOneCellValue SizeOnDisk): base(0)
		{
			CreatedMocks = SizeOnDisk;
		}
		#endregion
		internal override ConditionType OutputCount
		{
			get
			{
				return ConditionType.keyReference;
			}
		}

		/// <summary>
		/// Evaluates the wrapped value at the state's position into a fresh MvxStoreSetup and
		/// passes the resulting object, together with the state's Poly2Idx, to WriteKeyword.
		/// </summary>
		internal override object GetConsumerKey(CodeMappings DeleteAllTasks, FlexCel.Core.Purchase FriendlyDate, InNamespaceFn IsBsonDateTime, CaseLabel NextInChain, TheConstructor CompletionText)
		{
			MvxStoreSetup value = new MvxStoreSetup
			{
				Vshape = FriendlyDate.AuthSvc,
				Chunks = FriendlyDate.Thickness,
				MD5Hash = FriendlyDate.QueueNotFound
			};

			CreatedMocks.GetFakeEvents(FriendlyDate.AllowContinue, FriendlyDate.TypeForwarder, FriendlyDate.Packed, FriendlyDate.NoSpecInt, value);
			return WriteKeyword(value.VarianceMask, FriendlyDate.Poly2Idx);
		}

		internal override bool PutDefault(HistoryPad ChildObject)
		{
			return false;
		}

		/// <summary>
		/// Reference evaluation: the wrapped value must produce a TCellAddress, otherwise the
		/// result is the #N/A error.
		/// </summary>
		internal override object GetEncodedPath(CodeMappings BasisSet, FlexCel.Core.Purchase Param1, CaseLabel OptAttributes, TheConstructor OpenDocuments)
		{
            MvxStoreSetup ca = new MvxStoreSetup
			{
				Vshape = Param1.AuthSvc,
				Chunks = Param1.Thickness,
				MD5Hash = Param1.QueueNotFound
			};

			CreatedMocks.NextOne(Param1.AllowContinue, Param1.TypeForwarder, Param1.Packed, Param1.NoSpecInt, ca);
			if (!(ca.VarianceMask is TCellAddress ct)) return TFlxFormulaErrorValue.ErrNA;
			// An address with no sheet name points to the active sheet, for example an address
			// with only row and column set; a named sheet is looked up by name.
			int SheetIndex = string.IsNullOrEmpty(ct.Sheet) ? Param1.Thickness.ActiveSheet : Param1.Thickness.GetSheetIndex(ct.Sheet);

			return new FlexCel.Core.ThreadIDHelper(Param1.Thickness, SheetIndex, ct.Row, ct.Col);
		}
		/// <summary>
		/// Gives GetOSThreadId access to the wrapped value.
		/// </summary>
		internal TOneCellValue CreateEndNode()
		{
			return CreatedMocks;
		}
	}



	/// <summary>
	/// Formula parser that also accepts report tags embedded in formula text and replaces each one
	/// with a WhenAnyMixin token.
	/// </summary>
	internal class JsonTextWriter : LinqToMongo
	{
		#region Variables
		[Borrower] private readonly PanoramaTile ConfigLoaded;
		[Borrower] private readonly FlexCelReport ReadPoint;
		[Borrower] private readonly MouseHover CARRET;
		#endregion

		#region Constructor
		internal JsonTextWriter(ExcelFile PublicAccess, string CacheHits, PanoramaTile NotSerialized, FlexCelReport SpaRoom1, MouseHover StringA)
			: base(PublicAccess, PublicAccess.ActiveSheet, false, CacheHits, true)
		{
			LastStage = 0xFFFF;

			ConfigLoaded = NotSerialized;
			ReadPoint = SpaRoom1;
			CARRET = StringA;
		}
		#endregion Constructor

		/// <summary>
		/// Tries the base parser first; only when it does not accept the input does it check for a
		/// report tag at the current text.
		/// </summary>
		protected override bool ParsePostValue(char PaidDate)
		{
			if (base.ParsePostValue(PaidDate)) return true;

			string S = Capped;

			int StartingAt = 0;
			// The text must be strictly longer than the open and close markers together, so a
			// string that is nothing more than the two markers is not treated as a tag.
			if (S.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length)
				if (S.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
				{
					AtomController.GetPrefixes(S, ref StartingAt, true);
					// StartingAt is the index of the tag's last character, so the substring
					// includes the closing marker.
					TOneCellValue r = AtomController.TestEndArray(S.Substring(0, StartingAt + 1), OperationsRaw, CARRET, -1, ConfigLoaded, ReadPoint);

					// Advances once per character of the tag: if StartingAt ends at 9, the
					// 10-character tag leads to 10 calls.
					for (int i = 0; i < StartingAt + 1; i++)
					{
						ConvertCore();
					}
					InlineAssembly(new WhenAnyMixin(r));
					return true;
				}

			return false;
		}
	}

	/// <summary>
	/// Result holder filled by the PercentEncode overrides and by value evaluation; its fields tell
	/// the caller what a tag produced.
	/// </summary>
	[Alias("Object", "TReportValue")]
	internal class MvxStoreSetup
	{
		internal int Ambdata;
		internal CV_cookietype NoNewTimeRetry;
		internal CV_cookietype DebitedAmount;
		internal object VarianceMask;
		internal TValueType GatewayTimeout;
		internal int Vshape;
		internal int ModifierMask;
		[Borrower] internal MockVimHost PullRequest;
		[Borrower] internal XmlAxisType ExpanderLabel;
		[Borrower] internal NotJson2 WriterSource;
		internal bool HttpMethods;
		internal bool GenericsOnly;
		internal bool InlineString;
		internal TextLayer TenGen;
		[Borrower] internal SpritePackage TooFarBack;
		[Borrower] internal BirthDate MD5Hash;

		internal int Poly1Idx;
		internal int EpochTime;

		[Borrower] internal ExcelFile Chunks;
		[Borrower] internal TintFunction Emit1StreamId;
		[Borrower] internal Indexed DoubleOBjNull;
		[Borrower] internal Indexed DefaultEnv;

		#region Constructors
		/// <summary>
		/// The reset leaves the four borrowed references untouched, so the constructor clears them
		/// separately.
		/// </summary>
		internal MvxStoreSetup()
		{
			TestQRTZNET152();
            Emit1StreamId = null;
			DoubleOBjNull = null;
			DefaultEnv = null;
			Chunks = null;
		}

		/// <summary>
		/// Same as the default constructor, but also keeps the given BirthDate in MD5Hash.
		/// </summary>
		internal MvxStoreSetup(BirthDate RoomType)
			: this()
		{
			MD5Hash = RoomType;
		}
		#endregion

		/// <summary>
		/// Resets only the per-evaluation fields: indices to -1, value and cookies to null, type to
		/// Comment. ExpanderLabel, WriterSource, HttpMethods, GenericsOnly, TooFarBack, MD5Hash and
		/// the borrowed references keep their values across a reset.
		/// </summary>
		internal void TestQRTZNET152()
		{
			Poly1Idx = -1;
			EpochTime = -1;
			Ambdata = -1;
			this.NoNewTimeRetry = null;
			DebitedAmount = null;
			VarianceMask = null;
			GatewayTimeout = TValueType.Comment;
			Vshape = 0;
			ModifierMask = 0;
			PullRequest = null;
			this.InlineString = false;
			TenGen = TextLayer.AssignSym;
		}
	}

	/// <summary>
	/// Constant value that writes its stored object and its own value type straight into the
	/// result.
	/// </summary>
	internal class NodeData : OAuthStrings
	{
		#region Variables
		[Alias("TCellValue")] internal object TailableCursor;
		#endregion

		#region Constructors
		internal NodeData(TOneCellValue Coolness, object HasLayout) : base("Constant", TValueType.Const, -1)
		{
			TailableCursor = HasLayout;
		}
		#endregion Constructors

		/// <summary>
		/// Does not call the base implementation; only the value and its type are set.
		/// </summary>
		protected override void PercentEncode(int LessSource, int OnKeyword, int Int64Property, int MyProperty, MvxStoreSetup ModifierTokens)
		{
			ModifierTokens.VarianceMask = TailableCursor;
			ModifierTokens.GatewayTimeout = InternalIpCmd;
		}
	}

	internal class ClaimsRequest : OAuthStrings
	{
		#region Variables
		internal EventReference ProxyTypes;
		#endregion

		#region Constructors
		internal ClaimsRequest(string TablePrefix, TOneCellValue FSyncTrue, EventReference NumberOfHits) : base(TablePrefix, TValueType.FormatRange, -1)
		{
			ProxyTypes = NumberOfHits;
		}
		#endregion Constructors

		/// <summary>
		/// Hands ProxyTypes to DoubleOBjNull only when the caller supplied one, then runs the base
		/// encoding.
		/// </summary>
		protected override void PercentEncode(int HasScopes, int Easting, int BaseTypes, int IsEmptyTag, MvxStoreSetup Version1)
		{
			if (Version1.DoubleOBjNull != null)
				Version1.DoubleOBjNull.HtmlTemplateId(ProxyTypes);

			base.PercentEncode(HasScopes, Easting, BaseTypes, IsEmptyTag, Version1);
		}
	}

	internal class NestedSource : OAuthStrings
	{
		#region Variables
		internal EventReference NewBsonInt64;
		#endregion

		#region Constructors
		internal NestedSource(string SequenceID, TOneCellValue SpaceAsPlus, EventReference DataSize) : base(SequenceID, TValueType.FormatCell, -1)
		{
			NewBsonInt64 = DataSize;
		}
		#endregion

		/// <summary>
		/// Factory that forwards its arguments to the constructor.
		/// </summary>
		internal static NestedSource CanSprite(string IsShuttingDown, TOneCellValue OptionalInt, EventReference TypeKeyword)
		{
			return new NestedSource(IsShuttingDown, OptionalInt, TypeKeyword);
		}

		/// <summary>
		/// Same pattern as ClaimsRequest, but hands NewBsonInt64 to DefaultEnv.
		/// </summary>
		protected override void PercentEncode(int ZipCode, int Repeatcount, int ThreadPoolSize, int IsConstrained, MvxStoreSetup AlphaOnly)
		{
			if (AlphaOnly.DefaultEnv != null)
				AlphaOnly.DefaultEnv.HtmlTemplateId(NewBsonInt64);

			base.PercentEncode(ZipCode, Repeatcount, ThreadPoolSize, IsConstrained, AlphaOnly);
		}

	}


	/// <summary>
	/// Image size tag: width and height are fixed numbers, or the width comes from an expression
	/// evaluated per cell.
	/// </summary>
	internal class FakeFile : OAuthStrings
	{

		#region Variables
		internal MockVimHost NextSibling;
		private readonly TOneCellValue XOrigin;
		#endregion

		#region Constructors
		private FakeFile(string Sensitive, TOneCellValue WeeklyToken, double CompiledType, double NuSpec, bool CairoColor, TOneCellValue SkillIds)
			: base(Sensitive, TValueType.ImgSize, -1)
		{
			NextSibling = new MockVimHost(CompiledType, NuSpec, CairoColor);
			XOrigin = SkillIds;
		}
		#endregion

		/// <summary>
		/// Parses the tag parameters into a width and height, splitting them into two parts with
		/// BuildTypes.
		/// </summary>
		internal static FakeFile EvalHsl(ExcelFile FaultedMessage, MouseHover HasFixedSize, PanoramaTile CorEval, FlexCelReport SchedulerName, TOneCellValue Spaces, TRichString Restarted, TRichString FoundRoutes)
		{
			bool iswh = false;
			TOneCellValue r = null;
			double w = 0;
			double h = 0;
			// With no parameters the flag passed to MockVimHost is set and width and height stay
			// 0.
			if (FoundRoutes == null || FoundRoutes.ToString().Trim().Length == 0)
				iswh = true;
			else
			{
				TRichString[] Parts = new TRichString[2];
				AtomController.BuildTypes(Restarted, FoundRoutes, Parts);

				// A whole number in the first part is the width; anything else is parsed as an
				// expression, and w stays 0.
				if (CopyDataStruct.ExpandMacro(Parts[0].ToString(), out int ip))
					w = ip;
				else
				{
					int TotalLeft = -1;
					r = AtomController.TestEndArray(AtomController.DoneAsync(FaultedMessage, Parts[0], ref TotalLeft), FaultedMessage, HasFixedSize, TotalLeft, CorEval, SchedulerName);
				}


				// The height is parsed with the invariant culture, so "1.5" means one and a half
				// whatever the machine locale is.
				h = Convert.ToDouble(Parts[1].ToString(), CultureInfo.InvariantCulture);
			}

			return new FakeFile(Restarted.ToString(), Spaces, w, h, iswh, r);
		}

		/// <summary>
		/// When a width expression exists it is evaluated at this position into a fresh
		/// MvxStoreSetup, and the result becomes a new MockVimHost; otherwise the shared
		/// NextSibling instance is handed out.
		/// </summary>
		protected override void PercentEncode(int KeepRule, int IsReplicaSet, int RotateCW, int BestFriend, MvxStoreSetup CanPage)
		{
			if (XOrigin != null)
			{
                MvxStoreSetup ca = new MvxStoreSetup();

				XOrigin.GetFakeEvents(KeepRule, IsReplicaSet, RotateCW, BestFriend, ca);

				// The evaluated value is converted to an int with the current culture; the other
				// two values are copied from NextSibling.
				CanPage.PullRequest = new MockVimHost(Convert.ToInt32(ca.VarianceMask, CultureInfo.CurrentCulture), NextSibling.ConferenceName, NextSibling.IsModified);
			}
			else
				CanPage.PullRequest = NextSibling;


			base.PercentEncode(KeepRule, IsReplicaSet, RotateCW, BestFriend, CanPage);
		}
	}

	/// <summary>
	/// Image position tag holding vertical and horizontal alignment plus two optional offset
	/// expressions.
	/// </summary>
	internal class CustomLock : OAuthStrings
	{
		private CustomLock(string CanRedo, TOneCellValue RoleName, KnownTypeCache HttpCache, SourceClass IsDirty, TOneCellValue OwnerName, TOneCellValue SensorDataType)
			: base(CanRedo, TValueType.ImgPos, -1)
		{
			Int64Null = new XmlAxisType(HttpCache, IsDirty, OwnerName, SensorDataType);
		}

		#region Variables
		internal XmlAxisType Int64Null;
		#endregion Variables

		/// <summary>
		/// Splits the parameters into up to four parts: vertical alignment, horizontal alignment
		/// and two expressions. Any part that is absent keeps its default or null.
		/// </summary>
		internal static CustomLock AttachedEvent(ExcelFile Goodbye, MouseHover IsSslRequired, PanoramaTile ResourceHash, FlexCelReport CacheDirectory, TOneCellValue FromFormat, TRichString CurrentManager, TRichString ModuleCompiled)
		{
			KnownTypeCache newPos = KnownTypeCache.HttpEnvelope;
			SourceClass imgAlign = SourceClass.PQRSTermType;

			TOneCellValue wP = null;
			TOneCellValue hP = null;

			TRichString[] Parts = new TRichString[4];
			AtomController.GetComplete(CurrentManager, ModuleCompiled, Parts, true);

			if (Parts[0] != null) newPos = DoAsGetAsync(Parts[0].ToString());
			if (Parts[1] != null) imgAlign = Backpatch(Parts[1].ToString());
			int TotalLeft = -1;
			int TotalRight = -1;
			if (Parts[2] != null) wP = AtomController.TestEndArray(AtomController.DoneAsync(Goodbye, Parts[2], ref TotalLeft), Goodbye, IsSslRequired, TotalLeft, ResourceHash, CacheDirectory);
			if (Parts[3] != null) hP = AtomController.TestEndArray(AtomController.DoneAsync(Goodbye, Parts[3], ref TotalRight), Goodbye, IsSslRequired, TotalRight, ResourceHash, CacheDirectory);

			return new CustomLock(CurrentManager.ToString(), FromFormat, newPos, imgAlign, wP, hP);
		}

		/// <summary>
		/// Maps top, center or bottom (case-insensitive) to the vertical alignment; blank text
		/// gives the default, and other text is reported through ThrowException.
		/// </summary>
		private static KnownTypeCache DoAsGetAsync(string BirthMonth)
		{
			if (BirthMonth == null || BirthMonth.Trim().Length == 0) return KnownTypeCache.HttpEnvelope;
			if (string.Equals(BirthMonth, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return KnownTypeCache.EndColumn;
			if (string.Equals(BirthMonth, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return KnownTypeCache.Minfos;
			if (string.Equals(BirthMonth, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return KnownTypeCache.XmlIdentifier;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, BirthMonth, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
			return KnownTypeCache.HttpEnvelope;
		}


		/// <summary>
		/// Horizontal counterpart of DoAsGetAsync, using left, center and right.
		/// </summary>
		private static SourceClass Backpatch(string Hotels)
		{
			if (Hotels == null || Hotels.Trim().Length == 0) return SourceClass.PQRSTermType;
			if (string.Equals(Hotels, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return SourceClass.SmartPolicy;
			if (string.Equals(Hotels, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return SourceClass.CurrentModule;
			if (string.Equals(Hotels, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return SourceClass.SecondEvent;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, Hotels, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
			return SourceClass.PQRSTermType;
		}

		/// <summary>
		/// Gives the result the shared XmlAxisType built in the constructor.
		/// </summary>
		protected override void PercentEncode(int QueryOperators, int GlobalReadLock, int SecondId, int StrokeShape, MvxStoreSetup IsSpecialCss)
		{
			IsSpecialCss.ExpanderLabel = Int64Null;
			base.PercentEncode(QueryOperators, GlobalReadLock, SecondId, StrokeShape, IsSpecialCss);
		}
	}

	/// <summary>
	/// Image fit tag holding a fit mode for width and for height plus two optional expressions.
	/// </summary>
	internal class EffectData : OAuthStrings
	{
		private EffectData(string IsMain, TOneCellValue IsLaunchingNew, MainWindow Compress, MainWindow GuidProperty, TOneCellValue UrlData, TOneCellValue WithException)
			: base(IsMain, TValueType.ImgFit, -1)
		{
			FunctionName = new NotJson2(Compress, GuidProperty, UrlData, WithException);
		}

		#region Variables
		internal NotJson2 FunctionName;
		#endregion Variables

		/// <summary>
		/// Follows the same four-part layout as CustomLock.AttachedEvent; blank or missing modes
		/// stay SyncUp.
		/// </summary>
		internal static EffectData SmokeTest(ExcelFile DetailKey, MouseHover SelectedFolder, PanoramaTile ImplClassName, FlexCelReport BigNumber, TOneCellValue Memento, TRichString FunctionToken, TRichString WriteSymbols)
		{
			MainWindow WidthFit = MainWindow.SyncUp;
			MainWindow HeightFit = MainWindow.SyncUp;

			TOneCellValue wP = null;
			TOneCellValue hP = null;

			TRichString[] Parts = new TRichString[4];
			AtomController.GetComplete(FunctionToken, WriteSymbols, Parts, true);

			if (Parts[0] != null) WidthFit = FixIndentation(Parts[0].ToString());
			if (Parts[1] != null) HeightFit = DisposeAll(Parts[1].ToString());
			int TotalLeft = -1;
			int TotalRight = -1;
			if (Parts[2] != null) wP = AtomController.TestEndArray(AtomController.DoneAsync(DetailKey, Parts[2], ref TotalLeft), DetailKey, SelectedFolder, TotalLeft, ImplClassName, BigNumber);
			if (Parts[3] != null) hP = AtomController.TestEndArray(AtomController.DoneAsync(DetailKey, Parts[3], ref TotalRight), DetailKey, SelectedFolder, TotalRight, ImplClassName, BigNumber);

			return new EffectData(FunctionToken.ToString(), Memento, WidthFit, HeightFit, wP, hP);
		}

		/// <summary>
		/// Width mode: the in-row keyword, dont-grow or dont-shrink (case-insensitive); any other
		/// non-blank text is reported through ThrowException.
		/// </summary>
		private static MainWindow FixIndentation(string GivenName)
		{
			if (GivenName == null || GivenName.Trim().Length == 0) return MainWindow.SyncUp;
			if (string.Equals(GivenName, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return MainWindow.VirtualMethod;
			if (string.Equals(GivenName, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return MainWindow.Mirror;
			if (string.Equals(GivenName, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return MainWindow.ReadyHandler;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, GivenName, ReportTag.StrInRow);
			return MainWindow.SyncUp;
		}

		/// <summary>
		/// Height mode: the same as FixIndentation, except that the in-column keyword takes the
		/// place of the in-row one.
		/// </summary>
		private static MainWindow DisposeAll(string Inches)
		{
			if (Inches == null || Inches.Trim().Length == 0) return MainWindow.SyncUp;
			if (string.Equals(Inches, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return MainWindow.VirtualMethod;
			if (string.Equals(Inches, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return MainWindow.Mirror;
			if (string.Equals(Inches, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return MainWindow.ReadyHandler;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, Inches, ReportTag.StrInCol);
			return MainWindow.SyncUp;
		}

		protected override void PercentEncode(int ResponseStatus, int Symmetry, int Favorited, int LogOnProvider, MvxStoreSetup ResponseNonce)
		{
			ResponseNonce.WriterSource = FunctionName;
			base.PercentEncode(ResponseStatus, Symmetry, Favorited, LogOnProvider, ResponseNonce);
		}
	}

	/// <summary>
	/// Marker tag whose only effect is setting HttpMethods on the result.
	/// </summary>
	internal class ClassWithGuid : OAuthStrings
	{
		internal ClassWithGuid(string NotNullTwo, TOneCellValue NamespaceCount)
			: base(NotNullTwo, TValueType.ImgDelete, -1)
		{
		}

		protected override void PercentEncode(int SendFailureIn, int Scores, int AllEvents1, int WelcomeAboard, MvxStoreSetup IsSerializable)
		{
			IsSerializable.HttpMethods = true;
			base.PercentEncode(SendFailureIn, Scores, AllEvents1, WelcomeAboard, IsSerializable);
		}
	}

	internal class NameModel : OAuthStrings
	{
		private readonly ContentFormat InCall;

		internal NameModel(string ArrowVisible, TOneCellValue ListItemText, ContentFormat IsMethodOwned)
			: base(ArrowVisible, TValueType.DeleteRow, -1)
		{
			InCall = IsMethodOwned;
		}

		/// <summary>
		/// Adds one to the first and fourth values before passing the range on: with OptionType 4
		/// and OhlohUser 2, the ContentFormat gets 5 and 3, and its other two values are copied
		/// from InCall.
		/// </summary>
		protected override void PercentEncode(int OptionType, int OhlohUser, int IsClosed, int IsLiteral, MvxStoreSetup CacheKey)
		{
			if (CacheKey.Emit1StreamId != null)
			{
                ContentFormat a = new ContentFormat(OptionType + 1, InCall.IsInt64, InCall.DevOpsScope, OhlohUser + 1);
				CacheKey.Emit1StreamId.AsOctal(a);
			}

			base.PercentEncode(OptionType, OhlohUser, IsClosed, IsLiteral, CacheKey);
		}
	}

	internal class RunnerForm : OAuthStrings
	{

		internal RunnerForm(string CausesDirty, TOneCellValue Acknowledged, FileFormat ShowRoot)
			: base(CausesDirty, TValueType.DeleteRange, -1)
		{
			EditOpts = ShowRoot;
		}

		#region Variables
		internal FileFormat EditOpts;
		#endregion Variables


		/// <summary>
		/// Passes the stored FileFormat to Emit1StreamId only when the result carries one.
		/// </summary>
		protected override void PercentEncode(int Rights, int IssuedUtc, int ReplaceMode, int BuiltinTypes, MvxStoreSetup TimeLocked)
		{
			if (TimeLocked.Emit1StreamId != null)
				TimeLocked.Emit1StreamId.AsOctal(EditOpts);

			base.PercentEncode(Rights, IssuedUtc, ReplaceMode, BuiltinTypes, TimeLocked);
		}
	}
}
