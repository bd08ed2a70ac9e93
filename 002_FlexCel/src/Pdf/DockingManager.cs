/*
 * Builds the PDF font objects that a PDF writer uses for a UI font and writes both the text-state
 * operators and the font dictionaries for them. GetXmlContents picks the concrete font: a
 * replacement standard font, a KeyType for symbolic or specially flagged fonts, or a single-byte
 * TrueType StuffView, after license and embedding checks. While page text is written, TestClose,
 * LoadViewModel and GetMetadata share the pending-skew state, so the faux bold and italic that the
 * font data lacks are drawn with render modes and a sheared text matrix. At the end, OnComplete
 * reserves object ids and TestField writes the font dictionary, the descriptor and any embedded or
 * subset data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

using FlexCel.Core;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Base of every PDF font here: it holds the resource index used in "F&lt;n&gt;" names, the
	/// style, the owning font list in Backward, and the faux bold and italic state that persists
	/// between text runs.
	/// </summary>
	internal abstract class DockingManager 
	{
		#region Fields and Properties

		/// <summary>
		/// Number written after the font prefix, so that each font gets its own resource name on
		/// the page.
		/// </summary>
		protected int PositionInFile;
		protected string Property;
		protected TUIFontStyle Codec;
		protected bool MissingLog;
		/// <summary>
		/// Object id of the font dictionary; 0 until OnComplete reserves it the first time.
		/// </summary>
		protected int AclDelete;
		protected TPdfType RoSources;

		/// <summary>
		/// Cached fallback returned by GenShiftMask when it is called with a non-positive argument.
		/// </summary>
		[TimerScheduler, CategoryDto]
		protected DockingManager DisplayName;

		[Borrower]protected MethodRefSig Backward;
		/// <summary>
		/// Set by TestClose once the font has been selected on a page; the constructor clears it.
		/// </summary>
		internal bool PlusMe;

		protected abstract TUIFontStyle VisualColumn { get; }

		internal abstract Widget ReadEventsTill(JobBuilder IsPrimary, int ConsumerSecret, int AddressExample, bool Booking);

		public string Distance
		{
			get {return Property;}
		}
		#endregion

		/// <summary>
		/// Removes all spaces and then compares case-insensitively with eight standard names, so
		/// "Times New Roman" matches the TimesNewRoman token and "ARIAL" matches Arial.
		/// </summary>
		private static bool RawEquals(string ChangeSets)
		{
			ChangeSets=ChangeSets.Replace(" ", string.Empty);
			return
				string.Equals(ChangeSets, TPdfTokens.GetString(TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ChangeSets, TPdfTokens.GetString(TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ChangeSets, TPdfTokens.GetString(TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ChangeSets, TPdfTokens.GetString(TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ChangeSets, TPdfTokens.GetString(TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ChangeSets, TPdfTokens.GetString(TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase) ||
				string.Equals(ChangeSets, TPdfTokens.GetString(TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase)||
				string.Equals(ChangeSets, TPdfTokens.GetString(TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase);

		}

		/// <summary>
		/// A positive argument asks Backward for a new font on each call, with no caching. Zero or
		/// less creates the fallback once, keeps it in DisplayName and passes it to GetAllLayouts
		/// on each call. Without Backward the result is null, or whatever was cached before.
		/// </summary>
		protected DockingManager GenShiftMask(int Pathname)
		{
			if (Pathname > 0)
				return Backward != null ? Backward.AddDocument(Pathname, Codec, MissingLog) : null;

			if (DisplayName == null && Backward != null) DisplayName = Backward.AddDocument(Pathname, Codec, MissingLog);
			if (Backward != null && DisplayName != null) Backward.GetAllLayouts(DisplayName);
			return DisplayName;
		}


		/// <summary>
		/// Turns style flags into the text shown in the faux-style trace message; any flags other
		/// than Bold and Italic are ignored.
		/// </summary>
		private static string CollectMethods(TUIFontStyle IsEndTag)
		{
			if ((IsEndTag & TUIFontStyle.Bold) != 0)
			{
				if ((IsEndTag & TUIFontStyle.Italic) != 0)
					return "BoldItalic";
				else
					return "Bold";
			}
			else if ((IsEndTag & TUIFontStyle.Italic) != 0)
				return "Italic";
			else
				return "Regular";

		}

		/// <summary>
		/// Factory for the font object. Fonts that are replaced by a standard font return early
		/// with no font data loaded. If the license check asks for replacement, the method calls
		/// itself with the font named by IsGeneric.ArrangeCore() at the same size and style, and
		/// passes a fresh LeafVFTPath.Enqueue() instead of the caller's IsGeneric.
		/// </summary>
		internal static DockingManager GetXmlContents(TFontMapping OptionalValue, TUIFont CommandType, bool HasBody, int IsMultiline, TFontEmbed UsageTypes, TFontSubset MotionUtil, bool ManagedType,
			bool NotIgnored, TPdfType IsPartialOnly, ServerThread TaskQueue, CecilPdbAddin Sensitive, MethodRefSig DatetimeV2, LeafVFTPath IsGeneric)
		{

			// Only TypeOne output without HasBody can use standard fonts: ReplaceAllFonts replaces
			// any font, while ReplaceStandardFonts replaces only the names accepted by RawEquals.
			if (IsPartialOnly == TPdfType.TypeOne && !HasBody)
			{
				if (OptionalValue == TFontMapping.ReplaceAllFonts || (OptionalValue == TFontMapping.ReplaceStandardFonts && RawEquals(CommandType.Name)))
					return new SocketArgsPool(CommandType, IsMultiline, NotIgnored, DatetimeV2);
			}


			TUIFontStyle FauxStyle;
			// FauxStyle receives the style bits that the loaded font can't supply and that the
			// writer must therefore simulate.
			SpecialType ft = Sensitive.OnSizeChanged(CommandType, TaskQueue, MotionUtil == TFontSubset.Subset, IsPartialOnly, out FauxStyle);

			if (FauxStyle != 0 && FlexCelTrace.JsonResponses)
				FlexCelTrace.GetGetMethod(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, CommandType.Name, CollectMethods(FauxStyle)),  CommandType.Name, FauxStyle)) ;

			bool cantReplace;
			// These fonts always take the KeyType path and skip the embed decision and the
			// FontEmbed event below; the license check here uses the requested PDF type.
			if (HasBody || ft.MethodPtr.Detail())
			{
				NewDate(ft.MethodPtr,IsPartialOnly, CommandType.Name, IsGeneric.LoopUntil, out cantReplace);
				if (cantReplace) return GetXmlContents(OptionalValue, TUIFont.Create(IsGeneric.ArrangeCore(), CommandType.SizeInPoints, CommandType.Style), 
					HasBody, IsMultiline, UsageTypes, MotionUtil, ManagedType, NotIgnored, IsPartialOnly, TaskQueue, Sensitive, DatetimeV2, LeafVFTPath.Enqueue());
				
				return new KeyType(CommandType, IsMultiline, MotionUtil, ManagedType, NotIgnored, ft, FauxStyle, DatetimeV2);
			}

			// The font is embedded if that is forced by the setting, or if the font data's
			// RemoveMappings says so for this setting.
			bool embed = UsageTypes == TFontEmbed.Embed || ft.MethodPtr.RemoveMappings(UsageTypes);

			//Allow user intervention to change embedding

			if (TaskQueue.ReportError())
			{
				var e = new FontEmbedEventArgs(CommandType, embed);
				TaskQueue.OnPostHalt(e);
				embed = e.Embed;
			}

			// This comes after the event, so for any type other than TypeOne a handler can't turn
			// embedding off.
			if (IsPartialOnly != TPdfType.TypeOne) embed = true;

			cantReplace = false;

			// The license is checked only when the font will actually be embedded, so non-embedded
			// TypeOne fonts never throw or trace here.
			if (embed)
				NewDate(ft.MethodPtr, ft.DevicesPath, CommandType.Name, IsGeneric.LoopUntil, out cantReplace);

			if (cantReplace) return GetXmlContents(OptionalValue, TUIFont.Create(IsGeneric.ArrangeCore(), CommandType.SizeInPoints, CommandType.Style), 
				HasBody, IsMultiline, UsageTypes, MotionUtil, ManagedType, NotIgnored, IsPartialOnly, TaskQueue, Sensitive, DatetimeV2, LeafVFTPath.Enqueue());


			return new StuffView(CommandType, IsMultiline, embed, MotionUtil, ManagedType, NotIgnored, ft, FauxStyle, DatetimeV2);
		}

		/// <summary>
		/// Handles fonts whose data has Bookmark set to true; for anything else it returns with
		/// SourceTypes false. Replace asks the caller to substitute a font and traces a message.
		/// Ignore traces and continues only for TypeOne and throws for other types. Error, and any
		/// other value, throws ErrFontNotLicensed.
		/// </summary>
		private static void NewDate(UlongParser ErrorText, TPdfType CaretDisplay, string WaitingForLock, TUnlicensedFontAction SymDocuments, out bool SourceTypes)
		{
			SourceTypes = false;
			if (ErrorText.Bookmark != true) return;

			switch (SymDocuments)
			{
				case TUnlicensedFontAction.Replace:
					SourceTypes = true;
					if (FlexCelTrace.JsonResponses)
						FlexCelTrace.GetGetMethod(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, WaitingForLock), WaitingForLock));
					return;

				case TUnlicensedFontAction.Ignore:
					if (CaretDisplay != TPdfType.TypeOne) goto default;
					if (FlexCelTrace.JsonResponses)
						FlexCelTrace.GetGetMethod(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, WaitingForLock), WaitingForLock));
					return;

				case TUnlicensedFontAction.Error:
				default:
					FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, WaitingForLock);
					break;
			}
		}

		protected DockingManager(TUIFont Second, int Scheme, bool IsLast, MethodRefSig EpochId)
		{
			Property = Second.Name;
			MissingLog = IsLast;
			Codec = Second.Style;
			Backward = EpochId;
			PositionInFile = Scheme;

			PlusMe = false;
		}

		/// <summary>
		/// The trailing space keeps the "F&lt;n&gt;" name apart from the text that follows it. The
		/// object id is taken from RequestedUrl only once, so later calls reuse the same id.
		/// </summary>
		public virtual void OnComplete(RefundStatus StartCalled, TokenRegistry RequestedUrl)
		{
			//Take care when removing the space before the font. font names can contain an f, and we are calling an old font cs without a space before...
			MisfireJob.EscapesQuotes(StartCalled, TPdfTokens.GetString(TPdfToken.FontPrefix) + PositionInFile.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
			if (AclDelete <= 0) AclDelete = RequestedUrl.BindWhere();

			ListItemData.Require(StartCalled, AclDelete);
		}


		/// <summary>
		/// Selects this font at size KeyFile on the page. If the new state equals IsLifted, nothing
		/// is written and Behavior stays -1. Otherwise the font command is written, render-mode
		/// changes are added when NewAction is set, and IsLifted becomes the new state. Behavior is
		/// -1 when the render mode is left as it was, EventKind/35 when faux bold is switched on,
		/// and 0 when it is switched off.
		/// </summary>
		public void TestClose(RefundStatus FieldOfView, double KeyFile, ref TargetWithISet IsLifted, bool NewAction, out double Behavior)
		{
			PlusMe = true;
			Behavior = -1;
			string FontCommand = TPdfTokens.GetString(TPdfToken.FontPrefix) + PositionInFile.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + KeyFile.ScheduleTimer() + " " + TPdfTokens.GetString(TPdfToken.CommandFont);
			var NewMethod = new TargetWithISet(FontCommand, VisualColumn, KeyFile);
			if (IsLifted == NewMethod) return;

			MisfireJob.AddJobListener(FieldOfView, NewMethod.LogimelnoTrale);

			if (NewAction)
				LoadViewModel(FieldOfView, IsLifted, NewMethod, ref Behavior);

			IsLifted = NewMethod;
		}

		private void LoadViewModel(RefundStatus DefaultToken, TargetWithISet TypeInstance, TargetWithISet RequestCountry, ref double FormatterType)
		{
			// Faux bold uses text render mode 2 (fill and stroke); returning to normal text writes
			// mode 0. Example: a bold run whose EventKind is 14 writes "2 Tr" and sets
			// FormatterType to 0.4.
			bool isBold = (RequestCountry.LockSlim & TUIFontStyle.Bold) != 0;
			bool wasBold = (TypeInstance.LockSlim & TUIFontStyle.Bold) != 0;

			if (isBold)
			{
				// The mode is written again when EventKind changes, because the width value
				// returned depends on it.
				if (!wasBold || TypeInstance.EventKind != RequestCountry.EventKind)
				{
					MisfireJob.EscapesQuotes(DefaultToken, "2 ");
					MisfireJob.EscapesQuotes(DefaultToken, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
					MisfireJob.EscapesQuotes(DefaultToken, " ");
					FormatterType = RequestCountry.EventKind / 35.0;
				}

			}
			else if (wasBold)
			{
				MisfireJob.EscapesQuotes(DefaultToken, "0 ");
				MisfireJob.EscapesQuotes(DefaultToken, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
				MisfireJob.EscapesQuotes(DefaultToken, " ");
				FormatterType = 0;
			}
			// Italic has no operator of its own here. Polygons records whether the next
			// GetMetadata call must switch the text matrix to the sheared form (TimeoutPeriod),
			// back to the upright form (EndColumn), or only move (Diamond).
			TestModel = (RequestCountry.LockSlim & TUIFontStyle.Italic) != 0;

			if (((RequestCountry.LockSlim & TUIFontStyle.Italic) != 0) != ((TypeInstance.LockSlim & TUIFontStyle.Italic) != 0))
			{
				if (TestModel)
				{
					Polygons = TheConstructor.TimeoutPeriod;
				}
				else
				{
					Polygons = TheConstructor.EndColumn;
				}
			}
			else
				Polygons = TheConstructor.Diamond;

		}

		public abstract void TestField(RefundStatus SmartInterior, TokenRegistry InputItems);

		/// <summary>
		/// Places the next text run. After an italic change it writes an absolute text matrix at
		/// (Predicate, ElementType) and clears the pending change. Otherwise it writes a relative
		/// move from the previous point (FilteredItems, CreatingStream).
		/// </summary>
		public void GetMetadata(RefundStatus ColorInHigh, double Predicate, double ElementType, double FilteredItems, double CreatingStream)
		{
			double ItalicOffset;
			switch (Polygons)
			{
				case TheConstructor.TimeoutPeriod:
				case TheConstructor.EndColumn:
					MisfireJob.EscapesQuotes(ColorInHigh, HeaderMotion(Predicate, ElementType, Polygons == TheConstructor.TimeoutPeriod).SanitizeName(false));
					MisfireJob.AddJobListener(ColorInHigh, " " + TPdfTokens.GetString(TPdfToken.CommandTextMatrix));
					Polygons = TheConstructor.Diamond;
					break;


				default:
					// In the sheared matrix, x grows by 0.3 times y, so a vertical move of dy also
					// shifts x by 0.3·dy; subtracting that keeps columns aligned. Example: with dy
					// = 10, the x move is reduced by 3.
					ItalicOffset = TestModel ? -FirstPage * (ElementType - CreatingStream) : 0;
					MisfireJob.AddJobListener(ColorInHigh, (Predicate - FilteredItems + ItalicOffset).ScheduleTimer() + " " + (ElementType - CreatingStream).ScheduleTimer() + " " +TPdfTokens.GetString(TPdfToken.CommandTextMove));
					break;
			}
		}

		/// <summary>
		/// Matrix [1 0 c 1 x y] in which c = 0.3 slants glyphs for faux italic, and c = 0 gives an
		/// upright matrix.
		/// </summary>
		private double[] HeaderMotion(double BottomPadding, double ResponseNonce, bool AsOfUtc)
		{
			double italicOffset = AsOfUtc ? FirstPage : 0;
			return new[] { 1d, 0d, italicOffset, 1d, BottomPadding, ResponseNonce };
		}

		private const double FirstPage = .3;
		private TheConstructor Polygons;
		private bool TestModel;

		public abstract DockingManager TestFetchDBRef(int ValidationData, int DownloadPath);

		public abstract double UnsafePeek(JobBuilder ExpiredMessage, bool IsFire, int IdHack, int RenderResult);

		public abstract double Primitives1();
		public abstract double TestMapIdField();
		public abstract double StartNewTask();
		public abstract double ParseTestCase();
		public abstract double GetSentences1();

		public abstract double SafeGetTypes();
		public abstract double Input5();


		public bool UrlPath { get { return (Codec & TUIFontStyle.Italic) != 0; } }
		public bool BirthMonth { get { return (Codec & TUIFontStyle.Bold) != 0; } }

		/// <summary>
		/// True while an italic change is recorded but not yet written by GetMetadata.
		/// </summary>
		public bool GetDictionary()
		{
			return Polygons != TheConstructor.Diamond;
		}

	}

	/// <summary>
	/// Font backed by loaded font data in DirectCast. It provides metrics scaled to 1000 units,
	/// descriptor writing, the subset name prefix, glyph-level fallback lookup and splitting of
	/// text runs at pair adjustments.
	/// </summary>
	internal abstract class TargetUri : DockingManager
	{
		[Borrower]
		protected UlongParser DirectCast;
		[Borrower]
		protected HashSet<int> LockErr;
		[Borrower]
		protected SpecialType HasThis;

		protected bool CbLines;
		/// <summary>
		/// Style returned by VisualColumn and used both for the text state and for picking the
		/// subset name tag.
		/// </summary>
		protected TUIFontStyle HttpsProxy;

		public abstract byte[] RunGateCount();
		protected abstract byte[] CreateResult(string DayEntryHTML, int RelatedSymbols, int ElementNames);

		protected TargetUri(TUIFont MarginSize, int InlineCssFiles, bool ContainerPort, bool CacheDirectory, SpecialType PhotoId, TUIFontStyle ShowSpaces, MethodRefSig ForumId) :
			base(MarginSize, InlineCssFiles, CacheDirectory, ForumId)
		{
			CbLines = ContainerPort;
			HasThis = PhotoId;
			DirectCast = PhotoId.MethodPtr;
			LockErr = PhotoId.RxBool;
			RoSources = PhotoId.DevicesPath;
			HttpsProxy = ShowSpaces;
		}

		protected override TUIFontStyle VisualColumn
		{
			get
			{
				return HttpsProxy;
			}
		}

		public bool Nonces
		{
			get {return DirectCast != null && DirectCast.JustADouble;}
		}

		public bool HasBody
		{
			get {return DirectCast != null && DirectCast.AllFoldings;}
		}

		/// <summary>
		/// Builds the PDF name. When both flags are set, a six-letter tag and "+" come before the
		/// font name, as in "/ABGVAB+Name" for bold. The tag differs by style, so bold, italic and
		/// regular subsets of one font get different names.
		/// </summary>
		protected string StubBundle(bool Descendents, bool OverflowAction)
		{
			string fname = "/";
			if (OverflowAction && Descendents) fname += UpdateJobData();
			fname += DirectCast.VimData.IsSimpleEvent();
			return fname;
		}

		private string UpdateJobData()
		{
			if ((HttpsProxy & TUIFontStyle.Italic) != 0)
			{
				if ((HttpsProxy & TUIFontStyle.Bold) != 0)
					return "ABGVBI+";
				else
					return "ABGVAI+";
			}
			else if ((HttpsProxy & TUIFontStyle.Bold) != 0)
				return "ABGVAB+";
			else
				return "ABGVAA+";
		}

		/// <summary>
		/// Each metric is converted to glyph space by value × 1000 / InitialValue; for example,
		/// 1638 with an InitialValue of 2048 gives 799.8.
		/// </summary>
		public override double Primitives1()
		{
			return DirectCast.IdHack * 1000d / DirectCast.InitialValue;
		}
		public override double TestMapIdField()
		{
			return DirectCast.TestLogger * 1000d / DirectCast.InitialValue;
		}
		public override double StartNewTask()
		{
			return DirectCast.ChildObject * 1000d / DirectCast.InitialValue;
		}
		public override double ParseTestCase()
		{
			return DirectCast.IsMapReduce * 1000d / DirectCast.InitialValue;
		}
		public override double GetSentences1()
		{
			return DirectCast.Member5 * 1000d / DirectCast.InitialValue;
		}

		public override double SafeGetTypes()
		{
			return DirectCast.DataSize * 1000d / DirectCast.InitialValue;
		}
		public override double Input5()
		{
			return DirectCast.SearchFor * 1000d / DirectCast.InitialValue;
		}

		/// <summary>
		/// Writes the font descriptor as object Grocery. Font data that has neither flag set makes
		/// it throw. When LastChangeDate is set, the descriptor refers to an embedded font file
		/// (FontFile2 when Nonces is set, otherwise FontFile3); when IsFolded is also set, it
		/// refers to the CIDSet object HttpNotFound, which is then written through TestEmptyArray.
		/// StemV is always written as 80.
		/// </summary>
		protected void MediaBubbling3(RefundStatus IsEventBus, int Grocery, int HttpNotFound, int Charset, TokenRegistry FastDecode, bool LastChangeDate, bool IsFolded)
		{
			if (!Nonces && !HasBody)
			{
				PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, Distance);
			}
			ListItemData.ParseTo(FastDecode, IsEventBus, Grocery);
			BrowserFixture.ResumeTriggers(IsEventBus);			
			BrowserFixture.DeleteCore(IsEventBus, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
			BrowserFixture.Grouping4(IsEventBus, TPdfToken.FontNameName, StubBundle(LastChangeDate, IsFolded));
			string bbox = "" + TPdfTokens.GetString(TPdfToken.OpenArray) + DirectCast.ParentTreeView.OnNavigatedTo(DirectCast.InitialValue) + TPdfTokens.GetString(TPdfToken.CloseArray);
			BrowserFixture.Grouping4(IsEventBus, TPdfToken.FontBBoxName, bbox);
			BrowserFixture.ClearBit(IsEventBus, TPdfToken.FontAscentName, (int)Math.Round(DirectCast.TestLogger * 1000d / DirectCast.InitialValue));
			BrowserFixture.ClearBit(IsEventBus, TPdfToken.FontDescentName, (int)Math.Round(DirectCast.ChildObject * 1000d / DirectCast.InitialValue));
			BrowserFixture.ClearBit(IsEventBus, TPdfToken.CapHeightName, (int)Math.Round(DirectCast.Configuration * 1000d / DirectCast.InitialValue));
			BrowserFixture.Grouping4(IsEventBus, TPdfToken.ItalicAngleName, DirectCast.TextMarkers.TestForeignKey());
			BrowserFixture.ClearBit(IsEventBus, TPdfToken.StemVName, 80);
			BrowserFixture.ClearBit(IsEventBus, TPdfToken.FlagsName, DirectCast.ByteArray);

			if (LastChangeDate)
			{
				TPdfToken T2 = Nonces ? TPdfToken.FontFile2 : TPdfToken.FontFile3;
				BrowserFixture.Grouping4(IsEventBus, T2, ListItemData.NestedArray(HasThis.DeleteTemplate(IsEventBus, FastDecode)));
				if (IsFolded)
				{
					BrowserFixture.Grouping4(IsEventBus, TPdfToken.CIDSetName, ListItemData.NestedArray(HttpNotFound));
				}

			}
			BrowserFixture.ApplyDefaults(IsEventBus);
			ListItemData.GetNextBatch(IsEventBus);

			// Runs after the descriptor object is closed, so that anything it writes lands outside
			// the descriptor's dictionary.
			HasThis.HandleGrouping(IsEventBus, FastDecode, CbLines, StubBundle(LastChangeDate, IsFolded));

			if (LastChangeDate && IsFolded)
				TestEmptyArray(IsEventBus, FastDecode, HttpNotFound, Charset);
		}

		/// <summary>
		/// Writes the CIDSet stream as object SelectedFolder and its length as a separate object
		/// LocalVarToken. The length is the count of output bytes between the two positions read
		/// around the write, so it is known only after the stream has been written. TypeSpec is set
		/// to CbLines for the write and is restored in the finally block, even if the write throws.
		/// </summary>
		public void TestEmptyArray(RefundStatus RevertToSelf, TokenRegistry ScriptArgs, int SelectedFolder, int LocalVarToken)
		{
			byte[] InArray = RunGateCount();
			ListItemData.ParseTo(ScriptArgs, RevertToSelf, SelectedFolder);
			DocumentScript.TestGenerate(RevertToSelf, LocalVarToken, CbLines);

			long LengthPos0 = RevertToSelf.AfterMap;
			bool KF2Save = RevertToSelf.TypeSpec;
			try
			{
				RevertToSelf.TypeSpec = CbLines;
				RevertToSelf.WordBoundary5(InArray);
			}
			finally
			{
				RevertToSelf.TypeSpec = KF2Save;
			}
			long LengthPos1 = RevertToSelf.AfterMap;
			DocumentScript.TestQuartz558(RevertToSelf);
			ListItemData.GetNextBatch(RevertToSelf);
			ListItemData.ParseTo(ScriptArgs, RevertToSelf, LocalVarToken);
			MisfireJob.AddJobListener(RevertToSelf, (LengthPos1 - LengthPos0).ToString(System.Globalization.CultureInfo.InvariantCulture));
			ListItemData.GetNextBatch(RevertToSelf);
		}

		/// <summary>
		/// Returns this font if its data has the character. Otherwise it tries the fallback chain,
		/// raising the index by one at each step; the result is null once GenShiftMask returns
		/// null.
		/// </summary>
		public override DockingManager TestFetchDBRef(int StateValue, int BusyToolTip)
		{
			if (DirectCast.GetGenerator(StateValue))
				return this;
			DockingManager next = GenShiftMask(BusyToolTip);
			if (next != null)
				return next.TestFetchDBRef(StateValue, BusyToolTip + 1);
			return null;
		}

		/// <summary>
		/// When LuisServiceIds is set and there is at least one character, the run is cut wherever
		/// the pair of adjacent glyph indices is found in MouseDevice. Each piece carries the
		/// summed width of its glyphs and the pair value scaled by 1000 / InitialValue. The last
		/// piece has a pair value of 0. In all other cases one Widget with the width from
		/// UnsafePeek is returned.
		/// </summary>
		protected Widget IsDefined(JobBuilder Destination, int AllRules, int UserUrl, bool LuisServiceIds)
		{
			if (LuisServiceIds && UserUrl > 0)
			{
				DirectCast.BindAggregate();
				Widget lef=new Widget();
				int j = 0;
				double LGAcum = 0;

				int oldGind, LGind = DirectCast.NewLines(Destination.ShowTasks[AllRules], false, RoSources, LockErr);
				for (int i = 1; i < UserUrl; i++)
				{
					oldGind = LGind;
					LGind = DirectCast.NewLines(Destination.ShowTasks[AllRules + i], false, RoSources, LockErr);
					// Adds the width of the previous glyph; the current glyph's width is added on
					// the next pass, or after the loop for the last glyph.
					LGAcum += DirectCast.RenameProject(oldGind);

					uint SBind = DatabaseHelper.RunSingle(oldGind, LGind);

                    int Wx;
                    if (DirectCast.MouseDevice.TryGetValue(SBind, out Wx))
                    {
                        lef.AclMetaWrite.Add(new ReportPrinter(ProjectedList.TrySetMember(CreateResult(Destination.ShowTasks, AllRules + j, i - j)), 0, 0, LGAcum, Wx * 1000d / DirectCast.InitialValue, 0, 0));
                        // The next piece starts at character i, and its width sum starts again
                        // from zero.
                        j = i;
                        LGAcum = 0;
                    }
				}
				LGAcum += DirectCast.RenameProject(LGind);
				lef.AclMetaWrite.Add(new ReportPrinter(ProjectedList.TrySetMember(CreateResult(Destination.ShowTasks, AllRules + j, UserUrl - j)), 0, 0, LGAcum, 0, 0, 0));

				return lef;
			}
			else
				return new Widget(ProjectedList.TrySetMember(CreateResult(Destination.ShowTasks, AllRules, UserUrl)), UnsafePeek(Destination, LuisServiceIds, AllRules, UserUrl));
		}

	}

	/// <summary>
	/// Single-byte TrueType font: it tracks the range of codes used for FirstChar, LastChar and
	/// Widths, and collects a glyph bitmap when the font is both embedded and subset.
	/// </summary>
	internal class StuffView : TargetUri
	{
		private readonly bool OffColumnEnd;
		private readonly bool DataReplay;

		/// <summary>
		/// Lowest code used, or -1 while no text has been converted.
		/// </summary>
		protected int CountProperty;
		protected int LineNumber;

		/// <summary>
		/// Object ids for the descriptor, the CIDSet and the CIDSet length, reserved in OnComplete.
		/// </summary>
		private int MaxRetries;
		private int ConditionFalse;
		private int StateArray;

		/// <summary>
		/// Glyph bitmap with the highest bit first. The constructor sets bit 0, so glyph 0 is
		/// always marked.
		/// </summary>
		private readonly List<byte> GenericAll = new List<byte>();

		public StuffView(TUIFont Severity, int EventCategory, bool HResult, TFontSubset TypeMaps, bool TargetIdentity, bool FirstName, SpecialType IsClass, TUIFontStyle StreetNumber, MethodRefSig IsUnreachable)
			: base(Severity, EventCategory, TargetIdentity, FirstName, IsClass, StreetNumber, IsUnreachable)
		{
			OffColumnEnd = HResult;
			DataReplay = TypeMaps == TFontSubset.Subset;

			CountProperty = -1;
			LineNumber = 0;
			GenericAll.Add(128);
		}

		private static string WriteByte()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}

		private static string EventCallTest()
		{
			return TPdfTokens.GetString(TPdfToken.TrueTypeName);
		}

		/// <summary>
		/// Writes one width for each code from the first to the last code used; a gap inside that
		/// range still gets an entry. With no text at all, only code 0 is written.
		/// </summary>
		private void DoEdge2(RefundStatus ListDatabases)
		{
			MisfireJob.AddJobListener(ListDatabases, TPdfTokens.GetString(TPdfToken.WidthsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
			int first = (int)CountProperty;
			if (first < 0) first = 0;
			for (int i = first; i <= LineNumber; i++)
			{
				int IKey2 = EnumeratorSeq.TestCast((byte)i);
				MisfireJob.AddJobListener(ListDatabases, Math.Round(DirectCast.RenameProject(DirectCast.NewLines(IKey2, false, RoSources, LockErr))).ScheduleTimer());
			}
			MisfireJob.AddJobListener(ListDatabases, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		internal override Widget ReadEventsTill(JobBuilder FilePattern, int TestMode, int Exporter, bool SpaPackage3)
		{
			return IsDefined(FilePattern, TestMode, Exporter, SpaPackage3);
		}

		/// <summary>
		/// Converts the characters from Guilty up to Guilty + SyncRoot into single-byte codes and
		/// widens the first and last code range. Glyphs are marked in the bitmap only when the font
		/// is embedded and subset.
		/// </summary>
		protected override byte[] CreateResult(string ActiveElements, int Guilty, int SyncRoot)
		{
			byte[] Result = new byte[SyncRoot];
			for (int i = Guilty; i < Guilty + SyncRoot; i++)
			{
				int IKey1 = ActiveElements[i];
				byte IKey2 = EnumeratorSeq.MatchSingle(IKey1);
				Result[i - Guilty] = IKey2;
				if ((CountProperty < 0 || IKey2 < CountProperty)) CountProperty = IKey2;
				if (IKey2 > LineNumber) LineNumber = IKey2;
				if (OffColumnEnd && DataReplay)
				{
					int w = HasThis.GetEndOfDay(IKey1);
					IsOddWorks(w);
				}
			}
			return Result;
		}

		/// <summary>
		/// Sets bit glyph % 8 of byte glyph / 8, growing the list as needed. Example: glyph 10 sets
		/// 0x20 in byte 1.
		/// </summary>
		private void IsOddWorks(int HandlerDef)
		{
			int byteN = HandlerDef / 8;

			for (int i = GenericAll.Count; i <= byteN; i++)
				GenericAll.Add((byte)0);

			int bitN = HandlerDef % 8;
			GenericAll[byteN] |= (byte)(128 >> bitN);
		}

		public override double UnsafePeek(JobBuilder Column1, bool ExamplePrefix, int LoginName, int FirstChild)
		{
			int[] xorPos = new int[FirstChild];
			bool[] stringPass = new bool[FirstChild];
			for (int i = 0; i < FirstChild; i++) xorPos[i] = DirectCast.NewLines(Column1.ShowTasks[LoginName + i], true, RoSources, LockErr);
			return DirectCast.CheckNotNull(xorPos, ExamplePrefix, stringPass);
		}


		/// <summary>
		/// The ids are reserved only on the first call; the CIDSet and length ids are needed only
		/// for embedded subsets.
		/// </summary>
		public override void OnComplete(RefundStatus ExampleUrl, TokenRegistry Whitespace)
		{
			base.OnComplete(ExampleUrl, Whitespace);

			if (MaxRetries <= 0)
			{
				MaxRetries = Whitespace.BindWhere();
				if (DataReplay && OffColumnEnd)
				{
					ConditionFalse = Whitespace.BindWhere();
					StateArray = Whitespace.BindWhere();
				}
			}
		}

		/// <summary>
		/// Writes the font dictionary as object AclDelete and then the descriptor. OnComplete must
		/// run first, because the ids it reserves are used here. Widths are written after FirstChar
		/// and LastChar, and they come from the same range.
		/// </summary>
		public override void TestField(RefundStatus Milestone, TokenRegistry MemberProvider)
		{
			ListItemData.ParseTo(MemberProvider, Milestone, AclDelete);
			BrowserFixture.ResumeTriggers(Milestone);			
			BrowserFixture.DeleteCore(Milestone, TPdfToken.TypeName, TPdfToken.FontName);
			BrowserFixture.Grouping4(Milestone, TPdfToken.SubtypeName, EventCallTest());
			BrowserFixture.Grouping4(Milestone, TPdfToken.BaseFontName, StubBundle(OffColumnEnd, DataReplay));

			//Symbolic font doesn't need encoding dictionary
			if (!DirectCast.Detail()) BrowserFixture.Grouping4(Milestone, TPdfToken.EncodingName, WriteByte());

			long firstc = (long)CountProperty;
			if (firstc < 0) firstc = 0;
			BrowserFixture.Grouping4(Milestone, TPdfToken.FirstCharName, firstc.IsClosureType());
			BrowserFixture.Grouping4(Milestone, TPdfToken.LastCharName, ((long)LineNumber).IsClosureType());
			BrowserFixture.Grouping4(Milestone, TPdfToken.FontDescriptorName, ListItemData.NestedArray(MaxRetries));
			DoEdge2(Milestone);
			BrowserFixture.ApplyDefaults(Milestone);
			ListItemData.GetNextBatch(Milestone);
			Milestone.GetSymReader(MemberProvider);
			MediaBubbling3(Milestone, MaxRetries, ConditionFalse, StateArray, MemberProvider, OffColumnEnd, DataReplay);
		}

		/// <summary>
		/// Pads the bitmap so that it reaches byte ReturnPort() / 8, then returns a copy; existing
		/// bits are kept.
		/// </summary>
		public override byte[] RunGateCount()
		{
			int WSize = HasThis.ReturnPort() / 8;
			for (int i = GenericAll.Count; i <= WSize; i++) GenericAll.Add((byte)0);

			return GenericAll.ToArray();
		}
	}
}
