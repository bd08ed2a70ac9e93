using System.Collections.Generic;
using FlexCel.Core;
using TPointF = FlexCel.Core.TPointF;
using HEventHandler = FlexCel.Core.HEventHandler;

#if FRAMEWORK30
#endif

namespace FlexCel.Render
{
	internal struct DateTimeEx
	{
		public readonly CV_real ForceDefault;
		public readonly TUIColor NameContainer;
		public readonly double IoDispatcher;
		public readonly string Terminating;
		
		public DateTimeEx(CV_real Diagnostics, TUIColor IsArray)
		{
			ForceDefault = Diagnostics;
			NameContainer = IsArray;
			IoDispatcher = 0;
			Terminating = null;
		}

		public DateTimeEx(CV_real NodeProvider, double TargetForm)
		{
			ForceDefault = NodeProvider;
			NameContainer = TUIColor.Empty;
			IoDispatcher = TargetForm;
			Terminating = null;
		}

		public DateTimeEx(CV_real Counter7, string RouteLength)
		{
			ForceDefault = Counter7;
			NameContainer = TUIColor.Empty;
			IoDispatcher = 0;
			Terminating = RouteLength;
		}

		public static bool operator ==(DateTimeEx CommandResult, DateTimeEx HasChildren) { return CommandResult.ForceDefault == HasChildren.ForceDefault && CommandResult.NameContainer == HasChildren.NameContainer && CommandResult.IoDispatcher == HasChildren.IoDispatcher && CommandResult.Terminating == HasChildren.Terminating; }
		public static bool operator !=(DateTimeEx CommandResult, DateTimeEx HasChildren) { return !(CommandResult == HasChildren); }
		public override bool Equals(object WhatsNearby) { return !(WhatsNearby is DateTimeEx) ? false : (DateTimeEx)WhatsNearby == this; }
		public override int GetHashCode()
		{
			int AnalysisModeP0 = Terminating == null ? 0 : Terminating.GetHashCode();
			return RgbFixture.Uncache(((int)ForceDefault).GetHashCode(), NameContainer.GetHashCode(), IoDispatcher.GetHashCode(), AnalysisModeP0);
		}


		internal string SetOffset()
		{
			switch(ForceDefault)
			{
				case CV_real.ComImport: return "offset";
				case CV_real.NewSlot: return "stop-color";
				case CV_real.Dynamic: return "stop-opacity";

				case CV_real.UriHttps: return "x";
				case CV_real.FieldMarshals: return "y";
				case CV_real.Extern: return "x1";
				case CV_real.SliceSize: return "y1";
				case CV_real.CssUrlRegex: return "x2";
				case CV_real.CheckLinked: return "y2";
				case CV_real.ParamCount: return "gradientTransform";
				case CV_real.PrefixElement: return "gradientUnits";
				case CV_real.ServerName: return "patternTransform";
				case CV_real.ExcludeAll: return "width";
				case CV_real.SourceSpanKey: return "height";
				case CV_real.CompleteOnEOF: return "patternUnits";
				case CV_real.CneHasValue: return "href";
				case CV_real.IsStatic: return "fill";
				case CV_real.LastPublished: return "fill-opacity";
				case CV_real.OldParameter: return "stroke-width";
				case CV_real.RetType: return "stroke";
				case CV_real.EndColor: return "stroke-opacity";
				case CV_real.KnownTypeTable: return "cx";
				case CV_real.HeadRequest: return "cy";
				case CV_real.EndOfDocument: return "r";
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
			}
		}

		internal string TestOrNoArgs()
		{
			if(ForceDefault == CV_real.CneHasValue) return "http://www.w3.org/1999/xlink";
			return null;
		}


		internal string ClearChanges()
		{
			switch(ForceDefault)
			{
				case CV_real.ComImport:
				case CV_real.Dynamic:
					
				case CV_real.UriHttps:
				case CV_real.FieldMarshals:
				case CV_real.Extern:
				case CV_real.SliceSize:
				case CV_real.CssUrlRegex:
				case CV_real.CheckLinked:
				case CV_real.ExcludeAll:
				case CV_real.SourceSpanKey:
				case CV_real.LastPublished:
				case CV_real.OldParameter:
				case CV_real.EndColor:
				case CV_real.KnownTypeTable:
				case CV_real.HeadRequest:
				case CV_real.EndOfDocument:
					return RequestTrace.ToTitleCase(IoDispatcher);

				case CV_real.NewSlot:
					
				case CV_real.IsStatic:
				case CV_real.RetType:
					return RequestTrace.EndOpWithCatch(NameContainer);

				case CV_real.ParamCount:
				case CV_real.PrefixElement:
				case CV_real.ServerName:
				case CV_real.CompleteOnEOF:
				case CV_real.CneHasValue:
					return Terminating;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
			}
		}
	}

	internal struct NewLineNode
	{
		public string PowerAssign;		
		public DateTimeEx[] NeedsIndent;

		public static bool operator ==(NewLineNode Validators, NewLineNode PreviousPath)
		{
			if(Validators.PowerAssign != PreviousPath.PowerAssign) return false;
			if(Validators.NeedsIndent.Length != PreviousPath.NeedsIndent.Length) return false;
			for(int i = 0; i < Validators.NeedsIndent.Length; i++)
			{
				if(Validators.NeedsIndent[i] != PreviousPath.NeedsIndent[i]) return false;
			}

			return true;
		}

		public static bool operator !=(NewLineNode Validators, NewLineNode PreviousPath) {return !(Validators == PreviousPath);}
		public override bool Equals(object CaretOffset) { return !(CaretOffset is NewLineNode) ? false : (NewLineNode)CaretOffset == this; }
		public override int GetHashCode()
		{
			int HwCompileTimeError = PowerAssign.GetHashCode();
			object[] hashItems = new object[NeedsIndent.Length];
			System.Array.Copy(NeedsIndent, hashItems, NeedsIndent.Length);
			int RawLength = RgbFixture.ParseNumberNaN(hashItems);

			return RgbFixture.Uncache(HwCompileTimeError, RawLength);
		}
	}


	internal struct StubAsset
	{
		readonly double BrowsersSeats;
		readonly bool Join;
		public StubAsset(double OrderDetails, bool Managed)
		{
			BrowsersSeats = OrderDetails;
			Join = Managed;
		}

		public bool Language {get {return Join;}}

        public double MinLength { get { return 5 * BrowsersSeats; } }
        public double CanThrow { get { return 11 * BrowsersSeats; } }
        public double Addresses { get { return 6 * BrowsersSeats; } }
        public double IsBackground { get { return 6 * BrowsersSeats; } }
        public double Contexts { get { return 5 * BrowsersSeats; } }
        public double CuisinesGerman { get { return 4.3 * BrowsersSeats; } }
		public double Counter1 { get { return 11 * BrowsersSeats; } }
		public double InQueryString { get { return 6.5 * BrowsersSeats; } }
		public double ClientType { get { return 3 * BrowsersSeats; } }
		public double Sources { get { return 6.5 * BrowsersSeats; } }
		public double WebMethod { get { return 1.5 * BrowsersSeats; } }
		public double UniversalTime { get { return 0 * BrowsersSeats; } }


		public double KeepDragging {get {return 0.8;}}
		
		#region Static Functions 

		public static TUIRectangle RemoveHwndHook(ref TUIRectangle IsNewSlot, double FullyTrusted)
		{
			double width = IsNewSlot.Width * FullyTrusted;
			
			return new TUIRectangle(IsNewSlot.X + IsNewSlot.Width * (1 - FullyTrusted) / 2, IsNewSlot.Y, width, IsNewSlot.Height / 2);
		}

		#endregion

	}

	internal sealed class LazyInit
	{
		internal readonly GroupBy GmailEventData;
		internal TUIRectangle BusyWatch;
		internal TUIRectangle Decimal128;
        internal TUIRectangle ColumnCalendar;
		internal readonly double Stopped;

		internal LazyInit(GroupBy ContentFormat, TUIRectangle MaxPageSize, TUIRectangle RemovePrefix, TUIRectangle LivePreview, double EndLocation)
		{
			GmailEventData = ContentFormat;
			BusyWatch = MaxPageSize;
			Decimal128 = RemovePrefix;
			ColumnCalendar = LivePreview;
			Stopped = EndLocation;
		}

		internal TUISize LoadLayout(FragmentData MaxTimeToLive, TUIFont Thumbsup, TransformData Brands) { return GmailEventData.EditableRoot(MaxTimeToLive, Thumbsup, Brands); }

        internal bool FindChildren(TextSegment DefaultModel, ref double PhysicalPaths, double TaskQueue)
        {
            if (DefaultModel != null && DefaultModel.NoWatiN)
            {
				if(DefaultModel.CallConvMask) PhysicalPaths = BusyWatch.Left + BusyWatch.Right - PhysicalPaths - TaskQueue;
                return true;
            }
            return false;
        }

        internal double EndOfLine1(TextSegment SourceBarValue, TextSegment LastLine, double Viewport, double ExtraData)
        {
            if (!FindChildren(SourceBarValue, ref Viewport, ExtraData)) FindChildren(LastLine, ref Viewport, ExtraData);
            return Viewport;
        }

        internal bool TestStringCtor(TextSegment NElectrons, ref double InSend, double IsVirtualCall)
        {
            if (NElectrons != null && !NElectrons.NoWatiN)
            {
                if(NElectrons.CallConvMask) InSend = BusyWatch.Top + BusyWatch.Bottom - InSend - IsVirtualCall;
                return true;
            }
            return false;
        }

        internal double AddMimeType(TextSegment AliasToken, TextSegment Extent, double Rotate180, double EventDate)
        {
            if (!TestStringCtor(AliasToken, ref Rotate180, EventDate)) TestStringCtor(Extent, ref Rotate180, EventDate);
            return Rotate180;
        }

        internal void GetConsumer(TextSegment Heading, TextSegment LoggingRules, ref TUIRectangle IsByReference)
        {
            IsByReference.X = EndOfLine1(Heading, LoggingRules, IsByReference.Left, IsByReference.Width);
            IsByReference.Y = AddMimeType(Heading, LoggingRules, IsByReference.Top, IsByReference.Height);
        }

		internal void Test1x1(TextSegment ListTypeIds, TextSegment HasVariables, ref TUIRectangle HasSymbols, ref double[] BufferState, ref double[] JobInstance, ConstSym InternalId, double SessionMode, double RequiredList)
		{
			double oldy = HasSymbols.Y;
			HasSymbols.Y = AddMimeType(ListTypeIds, HasVariables, HasSymbols.Y, HasSymbols.Height);
			for (int i = 0; i < JobInstance.Length; i++) JobInstance[i] += HasSymbols.Y - oldy;
			for (int i = 0; i < BufferState.Length; i++) BufferState[i] = EndOfLine1(ListTypeIds, HasVariables, BufferState[i], InternalId[i].TheResult * RequiredList - InternalId[i].InXmlMode * SessionMode);
			HasSymbols.X = EndOfLine1(ListTypeIds, HasVariables, HasSymbols.X, HasSymbols.Width);
		}

		internal void DeliverEvent(TextSegment IsFriend, TextSegment OpenFailed, TUIBrush HadErrors, TUIRectangle NumberOfHits) { GmailEventData.DoRound(HadErrors, EndOfLine1(IsFriend, OpenFailed, NumberOfHits.Left, NumberOfHits.Width), AddMimeType(IsFriend, OpenFailed, NumberOfHits.Top, NumberOfHits.Height), NumberOfHits.Width, NumberOfHits.Height); }
		internal void StringTest1(TextSegment HasAutoIncPK, TextSegment ImplicitAuth, TUIBrush IoTHubDeviceId, double IsHoisted, double BaseUri, double Culture, double TokenId) { GmailEventData.DoRound(IoTHubDeviceId, EndOfLine1(HasAutoIncPK, ImplicitAuth, IsHoisted, Culture), AddMimeType(HasAutoIncPK, ImplicitAuth, BaseUri, TokenId), Culture, TokenId); }
		internal void AddTarget(TextSegment NamespaceToken, TextSegment Nester, TUIPen Parents, TUIBrush TypeOfParsing, double Whatever, double SaveAll, double LoggedInUser, double PreferTable) { GmailEventData.CheckOut(Parents, TypeOfParsing, EndOfLine1(NamespaceToken, Nester, Whatever, LoggedInUser), AddMimeType(NamespaceToken, Nester, SaveAll, PreferTable), LoggedInUser, PreferTable); }

		internal void ToAssembly(TextSegment AvatarUrl, TextSegment ReadSymbols, TUIImage IndentBlocks, double ProcessedItems, double IsDateTime, double RawString, double IsConstant) { if (IndentBlocks != null) GmailEventData.SortChildren(IndentBlocks, new TUIRectangle(EndOfLine1(AvatarUrl, ReadSymbols, ProcessedItems, RawString),  AddMimeType(AvatarUrl, ReadSymbols, IsDateTime, IsConstant),  RawString,  IsConstant),  new TUIRectangle(0, 0, IndentBlocks.Width, IndentBlocks.Height), -1,  0,  0x10000,  0,  TUIColor.Empty, null); }
		internal void GetCookieName(TextSegment ConsumerId, TextSegment OldNode, TUIPen BuildLogger, double SomeString, double Precedence, double DropDatabase, double MaxDocuments) { GmailEventData.GetNestedType(BuildLogger, EndOfLine1(ConsumerId, OldNode, SomeString, 0), AddMimeType(ConsumerId, OldNode, Precedence, 0), EndOfLine1(ConsumerId, OldNode, DropDatabase, 0), AddMimeType(ConsumerId, OldNode, MaxDocuments, 0)); }

		internal void MarkAsReadTest(TextSegment SubTenantName, TextSegment IsGeneral, TUIPen DefaultStatus, TPointF[] Longitude)
		{
			TPointF[] Locations = Longitude;
			if ((SubTenantName != null && SubTenantName.CallConvMask) || (IsGeneral != null && IsGeneral.CallConvMask))
			{
				Locations = new TPointF[Longitude.Length];
				for (int j = 0; j < Longitude.Length; j++) Locations[j] = new TPointF(EndOfLine1(SubTenantName, IsGeneral, Longitude[j].X, 0), AddMimeType(SubTenantName, IsGeneral, Longitude[j].Y, 0));
			}
			GmailEventData.Test3x0(DefaultStatus, Locations);
		}

		internal void ChooseReader(TextSegment PausedReason, TextSegment SelectedIndex, TUIPen SeatName, TUIBrush FormattedPhone, TPointF[] IsWin32, bool IsManaged)
		{
			TPointF[] Locations = IsWin32;
			if ((PausedReason != null && PausedReason.CallConvMask) || (SelectedIndex != null && SelectedIndex.CallConvMask))
			{
				Locations = new TPointF[IsWin32.Length];
				for (int j = 0; j < IsWin32.Length; j++) Locations[j] = new TPointF(EndOfLine1(PausedReason, SelectedIndex, IsWin32[j].X, 0), AddMimeType(PausedReason, SelectedIndex, IsWin32[j].Y, 0));
			}
			GmailEventData.TestDate(SeatName, FormattedPhone, Locations, IsManaged);
		}

		internal void IsDotNet(TextSegment GotoToken, TextSegment KnownKeys, TUIPen StockCount, TUIBrush ContextFactory, TPointF[] Rating)
		{
			TPointF[] Locations = Rating;
			if ((GotoToken != null && GotoToken.CallConvMask) || (KnownKeys != null && KnownKeys.CallConvMask))
			{
				Locations = new TPointF[Rating.Length];
				for (int j = 0; j < Rating.Length; j++) Locations[j] = new TPointF(EndOfLine1(GotoToken, KnownKeys, Rating[j].X, 0), AddMimeType(GotoToken, KnownKeys, Rating[j].Y, 0));
			}
			GmailEventData.GetRecipients(StockCount, ContextFactory, Locations);
		}
	}

	internal class TextSegment
	{
		internal double Cuisine, Commiting, AstNamespaces, PayloadIndex;
		internal bool Secondary;
		internal bool NsSymbol;
		internal bool NoWatiN;

		internal double PasswordKey;
		internal double MethodTable;
		internal bool LastQpcValue;
		internal TFlxChartFont TimerDisabled;
		internal string Cancel, Stopping; 
		internal TAxisLineOptions ConfigsCmd;
		internal TAxisTickOptions XmlMetadata2;
		internal TAxisRangeOptions Alignment;
		internal bool Button2;
		internal bool CallConvMask;
		internal bool DebuggerHidden;
		internal bool TextboxResult;
		internal TDateUnits ChunkPool;
		internal TDateUnits EndOfLine, Updates;
		internal bool InterfaceImpl;
		internal bool NoLocal;
		internal TUIRectangle Prepare;
		internal object[] Overloads;
		internal TDataLabel Username;
		internal double? Bracket, ParseResponse, RootLocations, LineComment;
		public bool Popref, TcpEnvelope, Salary, HistogramInput, Reserved2;

		internal TextSegment(double IsOverride, double Picture, double Authors, double IsChildContext, bool Dependencies, bool LineStrings, bool CssRule, bool IsPassive)
		{
			Cuisine = IsOverride;
			Commiting = Picture;
			AstNamespaces = Authors;
			PayloadIndex = IsChildContext;

			Secondary = Dependencies;
			NoWatiN = LineStrings;
			NsSymbol = CssRule;
			NoLocal = IsPassive;
		}
	}

	internal class Model6
	{
		protected ExcelFile ApiLogger;
		protected GroupBy SendingLock;
		internal ExcelChart NotCapable;
		internal TUIRectangle Database, CommitByte, Keyvals;
		protected Negotiator MyRole;
		internal TChartOptions[] UserFollow;
		protected ValidFilter DefaultLines;
		protected double LoopLocalsVar;
		protected StubAsset EpochPosition;
		protected readonly bool AudioGreeting;

		internal Model6(Negotiator SequentialId, ExcelFile MaximumSize, GroupBy HasRows, ExcelChart IsLocked,
			TUIRectangle Values1, TUIRectangle Suspended, TUIRectangle Template,
			ValidFilter PrimaryColor, double HasFiles, TChartOptions[] EncryptedKey, bool IsPInvokeImpl, bool StatusCode)
		{
			MyRole = SequentialId;
			SendingLock = HasRows;
			NotCapable = IsLocked;
			Database = Values1;
			CommitByte = Suspended;
			Keyvals = Template;
			ApiLogger = MaximumSize;
			DefaultLines = PrimaryColor;
			LoopLocalsVar = HasFiles;
			UserFollow = EncryptedKey;
			EpochPosition = new StubAsset(HasFiles, IsPInvokeImpl);

			AudioGreeting = StatusCode;
		}
	}

	internal class BoolLiteral : List<TopicSender>
	{
		
	}
}
