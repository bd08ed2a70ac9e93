/*
 * Adapts an abstract drawing surface to a PDF writer and tracks clipping, content tagging and
 * coordinate mirroring on the way. TheLoadMethod forwards text, shape, image, link and comment
 * calls to its PdfWriter. It keeps a flag and a rectangle that say whether a clip is active, so it
 * can drop an old clip by restoring and re-saving graphics state before applying a new one. When
 * its tag mode is Full it wraps content in marked-content tags numbered by a running counter.
 * LogManager gives each distinct clip key (Derived) a stable name, and MemberIcon mirrors
 * rectangles and points inside a bounding box before handing them to a DbiDbgHdr.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	/// <summary>
	/// Clip bookkeeping relies on SaveState (TrimGenId) having been called before a clip is
	/// applied, since dropping a clip is done by RestoreState followed by SaveState.
	/// </summary>
	internal class TheLoadMethod: RootDialog
	{
		#region Variables
		[Borrower]
		private readonly PdfWriter VisualBuffer;
		/// <summary>
		/// Per-index map filled by CreateProfile; FSignaler keeps the value given for index 0.
		/// </summary>
		private readonly SimpleProperty IsTrue = new SimpleProperty();
		/// <summary>
		/// True once a clip has been applied since the last save/restore cycle; tells TimerTick and
		/// OnMouseMove that state must be restored to remove it.
		/// </summary>
		private bool RequestFormKey;
		/// <summary>
		/// Running id for marked-content tags; incremented after each numbered tag, reset by
		/// GetHistory, and exposed through MinRange.
		/// </summary>
		private int Ovlops;
		/// <summary>
		/// Rectangle of the clip set by TimerTick; Empty means no rectangle is known, so the next
		/// TimerTick always re-clips.
		/// </summary>
		private TUIRectangle Emit1Data = TUIRectangle.Empty;
		private readonly TTagMode Labelloc;
		[Borrower]
		private readonly ComplexItem SettingsStream;
		#endregion
		#region Init
		internal TheLoadMethod(PdfWriter Thumbnail, TTagMode PipelineItems, ComplexItem TestServer)
		{
			VisualBuffer = Thumbnail;
			Labelloc = PipelineItems;
			SettingsStream = TestServer;
		}
		#endregion

		#region CanHandle
		/// <summary>
		/// Builds a rectangle at the origin with the paper's width and height; with Factor 1, a 595
		/// by 842 paper gives (0, 0, 595, 842).
		/// </summary>
		public static TUIRectangle IsDone(TPaperDimensions Value1)
		{
			double Factor = 1;
			return new TUIRectangle(0, 0, Value1.Width * Factor, Value1.Height * Factor);
		}
		#endregion
		#region Overrides

		public override TUIRectangle FriendlyDate
		{
			get { return Emit1Data; }
		}

		public override void WaitForTimer(double ContactGroup, double Phrases, double StringVar)
		{
			VisualBuffer.Rotate(ContactGroup, Phrases, StringVar);
		}

		public override void IsInline(double PhrasePage, double QueuedPost)
		{
			VisualBuffer.ScaleBy(PhrasePage, QueuedPost);
		}

		public override void FileUpdated(double HasServerTimestamp, double DbIocpMaxConcurrency, double ToCA, double BoolValue)
		{
			VisualBuffer.ScaleBy(HasServerTimestamp, DbIocpMaxConcurrency, ToCA, BoolValue);
		}

		public override TPointF WriteLine(
			[EndpointToken]
			TPointF Value)
		{
			return VisualBuffer.Transform(Value);
		}

		public override TPointF GatherMethods(TPointF Value, double[] Matrix)
		{
			return VisualBuffer.Transform(Value, Matrix);
		}

		public override double[] ScriptName()
		{
			return VisualBuffer.GetMatrix();
		}

		/// <summary>
		/// Draws the text at (DriverClaim, ResultIt); when CombiApiRouteIde is set, DriverClaim is
		/// advanced by the measured width so the next run starts where this one ended, e.g. x 100
		/// plus width 42 gives 142.
		/// </summary>
		public override void ToType(ContinueOrigin Value, TUIFont Origin2, TUITextDecoration ImageFile, TUIBrush Origin1, ref double DriverClaim, double ResultIt, bool CombiApiRouteIde, double IsMapped, RestClient RelativeDirPath)
		{
			VisualBuffer.DrawString((string)Value.FnDo12, Origin2, 
				ImageFile, Origin1, DriverClaim, ResultIt);

			if (CombiApiRouteIde) DriverClaim += NormalizeLine(Value, Origin2, new TPointF(DriverClaim, ResultIt), RelativeDirPath).Width;
		}

		/// <summary>
		/// Same as ToType but also strokes with the pen; the x advance only happens when OpenParam
		/// is true.
		/// </summary>
		public override void Parens(ContinueOrigin AddMember, TUIFont AsString, TUITextDecoration Origin, TUIPen OutURL, TUIBrush CounterHelp, ref double SensorReading, double MultiString, bool OpenParam, double Isnull, RestClient Create)
		{
			VisualBuffer.DrawString((string)AddMember.FnDo12, AsString,
				Origin, OutURL, CounterHelp, SensorReading, MultiString);

			if (OpenParam) SensorReading += NormalizeLine(AddMember, AsString, new TPointF(SensorReading, MultiString), Create).Width;
		}

		/// <summary>
		/// Returns the input position unchanged whatever the reading order.
		/// </summary>
		public override double AssignAliases(double SkinPay, TFlxReadingOrder OutHandle)
		{
			return SkinPay;
		}

		/// <summary>
		/// Measurement only uses the text and font; the position and last argument are ignored.
		/// </summary>
		public override TUISize NormalizeLine(ContinueOrigin Value1, TUIFont ResultString, TPointF Accept, RestClient VarInit)
		{
			return VisualBuffer.MeasureString((string)Value1.FnDo12, ResultString);
		}

		public override TUISize TestIsString(ContinueOrigin Value, TUIFont NameType, RestClient ComplexMethod)
		{
			// For a null or empty rich string the shared ContinueOrigin.Operands value is measured
			// instead and its width set to 0, so the result still carries the font's line height.
			if (Value.FnDo12 == null || ((TRichString)Value.FnDo12).Length == 0)
			{
				TUISize Result = DoCreate(ContinueOrigin.Operands, NameType, ComplexMethod);
				Result.Width = 0;
				return Result;
			}

			return DoCreate(Value, NameType, ComplexMethod);
		}

		public override TUISize DoCreate(ContinueOrigin Value, TUIFont NameType, RestClient Visible)
		{
			return VisualBuffer.MeasureString((string)Value.FnDo12, NameType);
		}

		public override double ParseCRegTest(TUIFont HasDefaultRange)
		{
			return VisualBuffer.FontDescent(HasDefaultRange);
		}

		public override double MapType(TUIFont NameChanging)
		{
			return VisualBuffer.FontLinespacing(NameChanging);
		}

		/// <summary>
		/// A null pen means nothing to stroke, so the call is a no-op; the same null check guards
		/// the other single-purpose draw and fill methods.
		/// </summary>
		public override void AfterScenario(TUIPen LineOnly, [EndpointToken] double ParkedSize, [EndpointToken] double ParkedOrigin, [EndpointToken] double Size, [EndpointToken] double Origin)
		{
			if(LineOnly == null) return;

			VisualBuffer.DrawLine(LineOnly, ParkedSize, ParkedOrigin, Size, Origin);
		}

		public override void DeleteArea(TUIPen LineOnly, TPointF[] RvaPoint)
		{
			if(LineOnly == null) return;

			VisualBuffer.DrawLines(LineOnly, RvaPoint);
		}

		public override void FetchChildren(TUIBrush LineOnly, [EndpointToken] TUIRectangle RangeText)
		{
			if(LineOnly==null) return;

			VisualBuffer.FillRectangle(LineOnly, RangeText.X, RangeText.Y, RangeText.Width, RangeText.Height);
		}

		/// <summary>
		/// Inline fills the rectangle; any other style turns the rectangle into a clip, with
		/// Exclude inverting it, and marks the clip active with no known bounds so the next
		/// TimerTick re-clips.
		/// </summary>
		public override void ClearSkip(TUIBrush RealPath, [EndpointToken] TUIRectangle CompareToState, TClippingStyle JustName)
		{
			// With a null brush nothing is filled and nothing is clipped either.
			if(RealPath == null) return;
			if(JustName == TClippingStyle.Inline)
			{
				VisualBuffer.FillRectangle(RealPath, CompareToState.X, CompareToState.Y, CompareToState.Width, CompareToState.Height);
			}
			else
			{
				VisualBuffer.ClipRectangle(CompareToState.X, CompareToState.Y, CompareToState.Width, CompareToState.Height, JustName == TClippingStyle.Exclude);
				ReadTextUntil(true, TUIRectangle.Empty);
			}
		}

		public override void GenericUri(TUIBrush HasCustomTime, [EndpointToken] double AppName, [EndpointToken] double TestMethodName, [EndpointToken] double PortNumber, [EndpointToken] double OthName)
		{
			if(HasCustomTime == null) return;
			VisualBuffer.FillRectangle(HasCustomTime, AppName, TestMethodName, PortNumber, OthName);
		}

		public override void TestOrWithAll(TUIPen IsMandatoryProp, [EndpointToken] double LayoutString, [EndpointToken] double ConfigString, [EndpointToken] double PhoneNumber, [EndpointToken] double GroupToken)
		{
			if(IsMandatoryProp == null) return;
			VisualBuffer.DrawRectangle(IsMandatoryProp, LayoutString, ConfigString, PhoneNumber, GroupToken);
		}

		public override void IsNullOrBlank(TUIPen DeclType, TUIBrush LatLon, [EndpointToken] double CountyGnis, [EndpointToken] double ParserInstance, [EndpointToken] double ArgumentVals, [EndpointToken] double DbRefPath)
		{
			// No null check here; the pen and brush go to the writer as given.
			VisualBuffer.DrawAndFillRectangle(DeclType, LatLon, CountyGnis, ParserInstance, ArgumentVals, DbRefPath);
		}

		/// <summary>
		/// Inline draws and fills the bezier shapes; otherwise they become a clip path, skipped
		/// entirely when the brush is null.
		/// </summary>
		public override void LoadGeometry(TUIPen OptimizerSet, TUIBrush CalleeMethod, TPointF[][] Blocks, bool[] Compatibles, TClippingStyle ChangePropagation)
		{
			if(ChangePropagation == TClippingStyle.Inline)
			{
				VisualBuffer.DrawAndFillMultiBeziers(OptimizerSet, CalleeMethod, Blocks, Compatibles);
			}
			else
			{
				if(CalleeMethod == null) return;

				VisualBuffer.ClipMultiBeziers(ChangePropagation == TClippingStyle.Exclude, Blocks);
				ReadTextUntil(true, TUIRectangle.Empty);
			}
		}

		/// <summary>
		/// Polygon version of LoadGeometry: Inline draws and fills, other styles clip unless the
		/// brush is null.
		/// </summary>
		public override void BindLanguage(TUIPen DebugMethod, TUIBrush AreaToken, TPointF[] TablesAdapter, TClippingStyle RowToken)
		{
			if(RowToken == TClippingStyle.Inline)
			{
				VisualBuffer.DrawAndFillPolygon(DebugMethod, AreaToken, TablesAdapter);
			}
			else
			{
				if(AreaToken == null) return;

				VisualBuffer.ClipPolygon(TablesAdapter, RowToken == TClippingStyle.Exclude);
				ReadTextUntil(true, TUIRectangle.Empty);
			}
		}

		public override void HasNullCheck(TUIImage MobileField,
			[EndpointToken] TUIRectangle DataToken,
			[EndpointToken] TUIRectangle AreaList,
			long Lookup,
			int Complexes,
			int RichValue,
			int TokenEmail,
			TUIColor TableItem,
			Stream MethodCall
			)
		{
			// Convert.ToInt32 rounds, so a source width or height under 0.5 counts as zero and
			// nothing is drawn.
			if (Convert.ToInt32(AreaList.Width) <= 0 || Convert.ToInt32(AreaList.Height) <= 0) return;
			// Crps is true when any image adjustment differs from the values GetMvid passes as
			// defaults (0, 65536, 0, no colour), or when a non-JPEG image comes with a Lookup
			// other than -1.
			bool Crps = (((Complexes != 0) || (RichValue != 65536) || (TokenEmail != 0) || (TableItem != TUIColor.Empty))) || (MobileField.RawFormat != TXlsImgType.Jpeg && Lookup != -1);

			// Without adjustments and with a source rectangle covering the whole image, the
			// original image is drawn directly along with its stream and Lookup.
			if (!Crps && AreaList.Top == 0 && AreaList.Left == 0 && AreaList.Width == MobileField.Width && AreaList.Height == MobileField.Height)
			{
				VisualBuffer.DrawImage(MobileField, DataToken, MethodCall, Lookup, MobileField.RawFormat == TXlsImgType.Jpeg);
			}
			else
			{
				// Otherwise DoesNotMatch builds a cropped or adjusted copy; the using block
				// disposes it after drawing.
				using (TUIImage TempBmp = MobileField.DoesNotMatch(AreaList, Lookup, Complexes, RichValue, TokenEmail, TableItem, Crps))
				{
					// A null copy falls back to drawing the original image unchanged.
					if (TempBmp == null)
						VisualBuffer.DrawImage(MobileField, DataToken, MethodCall, Lookup, MobileField.RawFormat == TXlsImgType.Jpeg);
					else
					{
						bool Dibr = (MobileField.RawFormat == TXlsImgType.Jpeg);
						// The copy is drawn without the stream and with Lookup -1, while the JPEG
						// flag still comes from the source image's format.
						VisualBuffer.DrawImage(TempBmp, DataToken, null, -1, Dibr);
					}
				}
			}
		}

		/// <summary>
		/// Shared look for every comment added by Mandelbrot: square type, note icon, white and
		/// black colours.
		/// </summary>
		private static readonly TPdfCommentProperties HasErrors = new TPdfCommentProperties(
			TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);

		/// <summary>
		/// Records whether a clip is active and which rectangle it covers; every clip-changing
		/// method calls this.
		/// </summary>
		private void ReadTextUntil(bool RealFunctions, TUIRectangle MaxLevel)
		{
			RequestFormKey = RealFunctions;
			Emit1Data = MaxLevel;
		}

		/// <summary>
		/// Intersects the current clip with the rectangle and forgets the tracked bounds, so the
		/// next TimerTick will not skip its own clip.
		/// </summary>
		public override void AddCommand(
			[EndpointToken]
			TUIRectangle NameParameters)
		{
			VisualBuffer.IntersectClipRegion(NameParameters);
			ReadTextUntil(true, TUIRectangle.Empty);
		}

		public override void TimerTick(
			[EndpointToken]
			TUIRectangle Bounds)
		{
			// Skips the work only when the same non-empty rectangle is already the clip; a
			// repeated call with equal bounds leaves state untouched.
			if (Emit1Data == TUIRectangle.Empty || Emit1Data != Bounds)
			{
				// Restoring and then saving again returns to the last saved state, so the old clip
				// is dropped rather than intersected with the new one.
				if (RequestFormKey)
				{
					VisualBuffer.RestoreState();
					VisualBuffer.SaveState();
				}

				VisualBuffer.IntersectClipRegion(Bounds);
				ReadTextUntil(true, Bounds);
			}
		}

		/// <summary>
		/// Removes an active clip by restore-then-save and clears the tracking; when no clip is
		/// active it does nothing.
		/// </summary>
		public override void OnMouseMove()
		{
			if (!RequestFormKey) return;
			VisualBuffer.RestoreState();
			VisualBuffer.SaveState();
			ReadTextUntil(false, TUIRectangle.Empty);
		}

		public override void TrimGenId()
		{
			VisualBuffer.SaveState();
		}

		public override void TestGet()
		{
			VisualBuffer.RestoreState();
		}

		/// <summary>
		/// A FormatException from the writer, such as a malformed link, is swallowed; it is only
		/// reported through FlexCelTrace when tracing is enabled, and nothing is drawn.
		/// </summary>
		public override void CreateNode(
			double BlockSize, double TypeCharacteristics, double ProcessName, double LowerValue,
			string BaseRan, string HasSchemaUrl)
		{
			try
			{
				VisualBuffer.Hyperlink(BlockSize, TypeCharacteristics, ProcessName, LowerValue, BaseRan);
			}
			catch (FormatException Ex)
			{
				if (FlexCelTrace.JsonResponses) FlexCelTrace.GetGetMethod(new TMalformedUrlError(Ex.Message, BaseRan));
			}
		}

		public override void SpecTestSub(double BlockSize, double NameString, double SafeType, double PreviousHandler,
			int SuitePath, double Message, double TypeVa)
		{
			VisualBuffer.Hyperlink(BlockSize, NameString, SafeType, PreviousHandler, SuitePath, Message, TypeVa);
		}

		public override void Mandelbrot(double Thick1, double ShadowDelta, double TypePlaceholderName, double HelpMessage, string LdAndSource)
		{
			VisualBuffer.Comment(Thick1, ShadowDelta, TypePlaceholderName, HelpMessage, LdAndSource, HasErrors);
		}

		/// <summary>
		/// Opens a numbered "P" tag only in Full tag mode; the optional SettingsStream records the
		/// two ints against the id before the counter moves on.
		/// </summary>
		public override void CtorFull(int AMem, int ColourMethod)
		{
			if (Labelloc != TTagMode.Full) return;

			VisualBuffer.TagContentBegin("P", Ovlops, null);

			if (SettingsStream != null) SettingsStream.Rename(AMem, ColourMethod, Ovlops);
			Ovlops++;
		}

		public override void StaticMembers(ConstSym Ps, string FmtMethod)
		{
			if (Labelloc != TTagMode.Full) return;

			// Numbered cases use Ovlops as the tag id and increment it; the Artifact cases use id
			// -1 with attribute strings and leave the counter as it is; unlisted values open no
			// tag.
			switch (Ps)
			{
				case ConstSym.PhoneNumbers:
					VisualBuffer.TagContentBegin(FileCheckpoint.PatchAsync(Ps), Ovlops, null);
					if (SettingsStream != null) SettingsStream.IsNewLine(Ovlops, FmtMethod, Ps);
					Ovlops++;
					break;

				case ConstSym.NamingBuilder:
					VisualBuffer.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;

				case ConstSym.CodeRVA:
					VisualBuffer.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
					break;

				case ConstSym.PageBlob:
					VisualBuffer.TagContentBegin("P", Ovlops, null);
					Ovlops++;
					break;

				case ConstSym.PluginType:
					VisualBuffer.TagContentBegin(FileCheckpoint.PatchAsync(Ps), Ovlops, null);
					if (SettingsStream != null) SettingsStream.IsNewLine(Ovlops, FmtMethod, Ps);
					Ovlops++;
					break;

				case ConstSym.MockModule1:
					VisualBuffer.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;

				case ConstSym.IsReadMode:
					VisualBuffer.TagContentBegin("Artifact", -1, "/Attached[/Left]/Subtype/Header/Type/Pagination");
					break;

				case ConstSym.ConfirmEmail:
					VisualBuffer.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;

				default:
					break;
			}

		}

		/// <summary>
		/// Closes the tag opened by CtorFull or StaticMembers, again only in Full mode; a case that
		/// opened no tag still reaches this call.
		/// </summary>
		public override void ReadRetType()
		{
			if (Labelloc != TTagMode.Full) return;
			VisualBuffer.TagContentEnd();
		}

		public override void GetHistory()
		{
			Ovlops = 0;
		}

		/// <summary>
		/// Stores, per index, how far the counter has moved past the given base; for example Ovlops
		/// 7 and base 3 store 4.
		/// </summary>
		public override void CreateProfile(int AsyncExpandPointsCache, int StringToAllocate)
		{
			if (Labelloc != TTagMode.Full) return;

			if (AsyncExpandPointsCache == 0)
				IsTrue.FSignaler = StringToAllocate;

			IsTrue[AsyncExpandPointsCache] = Ovlops - StringToAllocate;
		}
		#endregion

		#region Overriden properties
		public override int MinRange
		{
			get
			{
				return Ovlops;
			}
		}

		/// <summary>
		/// Always false for this surface.
		/// </summary>
		public override bool ColumnNumber
		{
			get
			{
				return false;
			}
		}
		#endregion
	}
	/// <summary>
	/// Key for a clip path: the flag value plus one or more point arrays.
	/// </summary>
	internal struct Derived
	{
		public CV_PROCFLAGS INFINITE;
		public TPointF[][] RvaTarget;
		public TClippingStyle DisposeCalled;

		public Derived(CV_PROCFLAGS GoBackToStart, TClippingStyle IconForeground, TPointF[][] Customer)
		{
			INFINITE = GoBackToStart;
			DisposeCalled = IconForeground;
			RvaTarget = Customer;
		}

		/// <summary>
		/// Wraps a single point array as a one-element jagged array.
		/// </summary>
		public Derived(CV_PROCFLAGS ToolWindow, TClippingStyle LevelOrdinal, TPointF[] Subtype) : this(ToolWindow, LevelOrdinal,
			new TPointF[][] { Subtype })
		{
		}

		/// <summary>
		/// Compares the flag and then each inner array with !=, which for arrays is reference
		/// comparison, so two separately built arrays with equal points count as different;
		/// DisposeCalled is not compared.
		/// </summary>
		public static bool operator == (Derived ShowHelp, Derived Unvalidated)
		{
			if (ShowHelp.INFINITE != Unvalidated.INFINITE) return false;
			if (ShowHelp.RvaTarget.Length != Unvalidated.RvaTarget.Length) return false;
			for (int i = 0; i < ShowHelp.RvaTarget.Length; i++)
			{
				if (ShowHelp.RvaTarget[i] != Unvalidated.RvaTarget[i]) return false;
			}

			return true;
		}

		public static bool operator != (Derived ShowHelp, Derived Unvalidated)
		{
			return !(ShowHelp == Unvalidated);
		}

		/// <summary>
		/// Equality goes through the == operator, so it follows the same rules.
		/// </summary>
		public override bool Equals(object Inches)
		{
			if (!(Inches is Derived)) return false;
			return (Derived)Inches == this;
		}

		public override int GetHashCode()
		{

			// Combines a hash of the array set with the flag value, both of which == also
			// compares.
			return GsaslSession.AsTask(new int[]
			{
				GsaslSession.TurnOffLogging(RvaTarget),
				(int)INFINITE
			});
		}
	}

	/// <summary>
	/// Hands out one name per distinct clip key, so equal keys reuse the same name and new keys get
	/// the next number.
	/// </summary>
	internal class LogManager
	{
		private readonly string TargetChain;
		/// <summary>
		/// Key to 1-based number; StaticField holds the keys in the order they were first seen.
		/// </summary>
		private readonly Dictionary<Derived, int> OrderDao = new Dictionary<Derived, int>();
		private readonly List<Derived> StaticField = new List<Derived>();

		internal LogManager(string ForeachToken)
		{
			// A null prefix is treated as an empty prefix.
			if(ForeachToken == null) 
				TargetChain = "";
			else
				TargetChain = ForeachToken;
		}

		internal string ReDraw(Derived Directories)
		{
			if(OrderDao.TryGetValue(Directories, out int Key)) return OnNameChanging(Key);

			// A new key is appended first, so its number equals the new count: the first key gets
			// 1, the second 2.
			StaticField.Add(Directories);
			OrderDao[Directories] = StaticField.Count;
			return OnNameChanging(StaticField.Count);
		}

		/// <summary>
		/// Two-digit, zero-padded suffix: prefix "a" with 3 gives "aclip03", and 123 gives
		/// "aclip123".
		/// </summary>
		public string OnNameChanging(int ReadEmailIndex)
		{
			return TargetChain + "clip" + ReadEmailIndex.ToString("00");
		}

		public int Conferences
		{
			get {return StaticField.Count;}
		}

		/// <summary>
		/// Indexes the list from 0, so the key named with number n is at index n - 1.
		/// </summary>
		public Derived this[int IsBsonDateTime]
		{
			get
			{
				return StaticField[IsBsonDateTime];
			}
		}
	}

	/// <summary>
	/// Value key pairing a string with an array of graph items.
	/// </summary>
	internal struct AcceptJson
	{
		public string InsertUtil;
		public GraphVizGraph[] Compatibles;

		/// <summary>
		/// The string must match and each element pair must be equal under the element type's !=
		/// operator.
		/// </summary>
		public static bool operator == (AcceptJson AllDayLower, AcceptJson InvalidEmail)
		{
			if (AllDayLower.InsertUtil != InvalidEmail.InsertUtil) return false;
			if (AllDayLower.Compatibles.Length != InvalidEmail.Compatibles.Length) return false;
			for (int i = 0; i < AllDayLower.Compatibles.Length; i++)
			{
				if (AllDayLower.Compatibles[i] != InvalidEmail.Compatibles[i]) return false;
			}

			return true;
		}

		public static bool operator != (AcceptJson AllDayLower, AcceptJson InvalidEmail)
		{
			return !(AllDayLower == InvalidEmail);
		}

		public override bool Equals(object Fragment)
		{
			if (!(Fragment is AcceptJson)) return false;
			return (AcceptJson)Fragment == this;
		}

		public override int GetHashCode()
		{
			// The elements are copied into an object array, which is hashed together with the
			// string's hash.
			object[] hashItems = new object[Compatibles.Length];
			System.Array.Copy(Compatibles, hashItems, Compatibles.Length);
			return GsaslSession.AsTask(new int[]
			{
				InsertUtil.GetHashCode(),
				GsaslSession.TurnOffLogging(hashItems)
			});
		}
	}

	/// <summary>
	/// Wraps a DbiDbgHdr and mirrors coordinates inside UserUpdated before forwarding drawing calls
	/// to it.
	/// </summary>
	internal sealed class MemberIcon
	{
		internal readonly DbiDbgHdr SourceMember;

		internal TUIRectangle UserUpdated;
		internal TUIRectangle Proxy;
		internal TUIRectangle TypeRef;
	
		private readonly double FolderOpen;

		internal MemberIcon(DbiDbgHdr IsSingleLine, TUIRectangle BaseAdress, TUIRectangle IsInternal, TUIRectangle IsDead, double AppVirtualPath)
		{
			SourceMember = IsSingleLine;
			UserUpdated = BaseAdress;
			Proxy = IsInternal;
			TypeRef = IsDead;
			FolderOpen = AppVirtualPath;
		}

		internal TUISize FalseReturnsF(ContinueOrigin Shortened, TUIFont CommitStampEnd, RestClient EnumBraceStyle)
		{
			return SourceMember.DoCreate(Shortened, CommitStampEnd, EnumBraceStyle);
		}

		/// <summary>
		/// Handles the horizontal axis: an adapter with NoToken true claims it and, when FromDate
		/// is set, mirrors x inside UserUpdated; with Left 10, Right 110, x 20 and width 30 the
		/// result is 10 + 110 - 20 - 30 = 70.
		/// </summary>
		internal bool AllSentence(StubAdapter ReportedError, ref double ILRanges, double Relation)
		{
			if (ReportedError != null && ReportedError.NoToken)
			{
				if (ReportedError.FromDate) ILRanges = UserUpdated.Left + UserUpdated.Right - ILRanges - Relation;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The second adapter is consulted only when the first does not claim the horizontal axis,
		/// so at most one mirror is applied.
		/// </summary>
		internal double OpenQueryScope(StubAdapter IsDoubleColon, StubAdapter BooleanValue, double LayoutNames, double Layouts)
		{
			if (!AllSentence(IsDoubleColon, ref LayoutNames, Layouts)) AllSentence(BooleanValue, ref LayoutNames, Layouts);
			return LayoutNames;
		}

		/// <summary>
		/// Vertical counterpart of AllSentence: an adapter with NoToken false claims the y axis
		/// and, when FromDate is set, mirrors y between Top and Bottom.
		/// </summary>
		internal bool Filter2(StubAdapter SitePrecedence, ref double NoConflicts, double JoinVariable)
		{
			if (SitePrecedence != null && !SitePrecedence.NoToken)
			{
				if (SitePrecedence.FromDate) NoConflicts = UserUpdated.Top + UserUpdated.Bottom - NoConflicts - JoinVariable;

				return true;
			}

			return false;
		}

		/// <summary>
		/// As with OpenQueryScope, the second adapter is used only when the first does not claim
		/// the vertical axis.
		/// </summary>
		internal double FromStringTest(StubAdapter ExpiresIn, StubAdapter FieldDirection, double NextCommandId, double UniversalTime)
		{
			if (!Filter2(ExpiresIn, ref NextCommandId, UniversalTime)) Filter2(FieldDirection, ref NextCommandId, UniversalTime);
			return NextCommandId;
		}

		/// <summary>
		/// Mirrors both axes of the rectangle in place; width and height stay unchanged.
		/// </summary>
		internal void ArraySByte(StubAdapter ReportedError, StubAdapter LiteralText, ref TUIRectangle DefaultObject)
		{
			DefaultObject.X = OpenQueryScope(ReportedError, LiteralText, DefaultObject.Left, DefaultObject.Width);
			DefaultObject.Y = FromStringTest(ReportedError, LiteralText, DefaultObject.Top, DefaultObject.Height);
		}

		internal void CompareLambda(StubAdapter ServerTimeout, StubAdapter UnixEpoch, ref TUIRectangle UniqueID, ref double[] SecondaryMail, ref double[] Creator,
			FileScanJob Resident, double ToolItem, double Contact)
		{
			// Keeps the old y so the second array can be moved by the same vertical shift as the
			// rectangle.
			double old = UniqueID.Y;
			UniqueID.Y = FromStringTest(ServerTimeout, UnixEpoch, UniqueID.Y, UniqueID.Height);

			for (int i = 0; i < Creator.Length; i++)
			{
				Creator[i] += UniqueID.Y - old;
			}

			for (int i = 0; i < SecondaryMail.Length; i++)
			{
				// Each x is mirrored horizontally using a width taken from the matching Resident
				// entry; Resident must have an entry for each index of SecondaryMail.
				SecondaryMail[i] = OpenQueryScope(ServerTimeout, UnixEpoch, SecondaryMail[i], Resident[i].Parrot * Contact - Resident[i].TableTriggers * ToolItem);
			}

			UniqueID.X = OpenQueryScope(ServerTimeout, UnixEpoch, UniqueID.X, UniqueID.Width);
		}

		internal void ConvertMode(StubAdapter ResultType, StubAdapter IsOptional, TUIBrush FlyWeight, TUIRectangle TopExpression)
		{
			// Only the position is mirrored; the original width and height go to the fill call.
			SourceMember.GenericUri(FlyWeight, OpenQueryScope(ResultType, IsOptional, TopExpression.Left, TopExpression.Width),
				FromStringTest(ResultType, IsOptional, TopExpression.Top, TopExpression.Height), TopExpression.Width, TopExpression.Height);
		}

		internal void Benefits(StubAdapter GroupKeyword, StubAdapter LuisActionType, TUIBrush AsBsonValue, double BodyRegion, double SpaDuration, double Mention, double CaseToken)
		{
			SourceMember.GenericUri(AsBsonValue, OpenQueryScope(GroupKeyword, LuisActionType, BodyRegion, Mention), FromStringTest(GroupKeyword, LuisActionType, SpaDuration, CaseToken), Mention, CaseToken);
		}

		internal void GetNameForSize(StubAdapter ImportPaths, StubAdapter IsCompiling, TUIPen FinallyToken, TUIBrush Valufffff, double ReadState, double AdjustContent, double MetricsLevel, double LinesRenderer)
		{
			SourceMember.IsNullOrBlank(FinallyToken, Valufffff, OpenQueryScope(ImportPaths, IsCompiling, ReadState, MetricsLevel), FromStringTest(ImportPaths, IsCompiling, AdjustContent, LinesRenderer), MetricsLevel, LinesRenderer);
		}

		internal void GetMvid(StubAdapter KeysAsStrings, StubAdapter ServerVersion, TUIImage MojeIme, double IsImported, double SomeField1, double Candidates,
			double HandlerEnd)
		{
			// A null image draws nothing; otherwise the whole image is taken as the source, with
			// defaults that keep HasNullCheck on its no-adjustment path.
			if(MojeIme==null) return;
			SourceMember.HasNullCheck(MojeIme,
						new TUIRectangle(OpenQueryScope(KeysAsStrings, ServerVersion, IsImported, Candidates), FromStringTest(KeysAsStrings, ServerVersion, SomeField1, HandlerEnd), Candidates, HandlerEnd),
						new TUIRectangle(0, 0,MojeIme.Width, MojeIme.Height), -1, 0, 65536, 0, TUIColor.Empty, null);
		}

		internal void ContainsTime(StubAdapter OkCommand, StubAdapter NameChanged, TUIPen Something, double GotDefault, double AsString, double IconFile, double IsSslRequired)
		{
			// Each endpoint is mirrored as a point, using width and height 0.
			SourceMember.FieldTests(Something, OpenQueryScope(OkCommand, NameChanged, GotDefault, 0), FromStringTest(OkCommand, NameChanged, AsString, 0), OpenQueryScope(OkCommand, NameChanged, IconFile, 0), FromStringTest(OkCommand, NameChanged, IsSslRequired, 0));
		}

		internal void ArrayUInt(StubAdapter MojePrezime, StubAdapter IsNLogPresent, TUIPen Translator, TPointF[] ForeignKeys)
		{
			TPointF[] GetHint = ForeignKeys;
			// Points are copied and mirrored only when an adapter asks for mirroring; otherwise
			// the caller's array is passed on as it is.
			if ((MojePrezime != null && MojePrezime.FromDate) || (IsNLogPresent != null && IsNLogPresent.FromDate))
			{
				GetHint = new TPointF[ForeignKeys.Length];
				for (int i = 0; i < ForeignKeys.Length; i++)
				{
					GetHint[i] = new TPointF(OpenQueryScope(MojePrezime, IsNLogPresent, ForeignKeys[i].X, 0),
						FromStringTest(MojePrezime, IsNLogPresent, ForeignKeys[i].Y, 0));
				}
			}
			
			SourceMember.GetETag(Translator, GetHint);
		}

		internal void CanBuildFrom(StubAdapter CounterHelp, StubAdapter SensorReading, TUIPen AllModes, TUIBrush Create, TPointF[] OpenTime, bool Nearest)
		{
			TPointF[] ActiveComponent = OpenTime;
			if ((CounterHelp != null && CounterHelp.FromDate) || (SensorReading != null && SensorReading.FromDate))
			{
				ActiveComponent = new TPointF[OpenTime.Length];
				for (int i = 0; i < OpenTime.Length; i++)
				{
					ActiveComponent[i] = new TPointF(OpenQueryScope(CounterHelp, SensorReading, OpenTime[i].X, 0),
						FromStringTest(CounterHelp, SensorReading, OpenTime[i].Y, 0));
				}
			}

			SourceMember.LoadPackages(AllModes, Create, ActiveComponent, Nearest);
		}


		internal void StarRegister1(StubAdapter HasStrongName, StubAdapter EndRegexType, TUIPen IntRange, TUIBrush Padding, TPointF[] EmptyMember)
		{
			TPointF[] BuildMessageParts = EmptyMember;
			if ((HasStrongName != null && HasStrongName.FromDate) || (EndRegexType != null && EndRegexType.FromDate))
			{
				BuildMessageParts = new TPointF[EmptyMember.Length];
				for (int i = 0; i < EmptyMember.Length; i++)
				{
					BuildMessageParts[i] = new TPointF(OpenQueryScope(HasStrongName, EndRegexType, EmptyMember[i].X, 0),
						FromStringTest(HasStrongName, EndRegexType, EmptyMember[i].Y, 0));
				}
			}

			SourceMember.IfUrlEquals(IntRange, Padding, BuildMessageParts);
		}

		/// <summary>
		/// Forwards to the wrapped object's restore-state call; CreateTag below forwards to its
		/// save-state call.
		/// </summary>
		public void SetUri()
		{
			SourceMember.TestGet();
		}

		public void CreateTag()
		{
			SourceMember.TrimGenId();
		}
	}
}
