/*
 * Drawing calls arrive through the LocalBinding members of StateMachine, which passes them on to a
 * PdfWriter. The calls cover shapes, text, images, transforms, graphics-state saves, clipping,
 * hyperlinks, comment annotations and tagged-PDF marked content. StateMachine also remembers
 * whether a clip is active and which rectangle it used, so it can drop or reuse that clip with a
 * restore/save pair. ClassWithTitle mirrors coordinates inside its MapRaw bounds, using the flags
 * of up to two SparkleGit objects, before passing shapes and images to a LocalBinding. Call
 * ToSteps before reading the default brush and pen properties, and GetLastEpoch to dispose them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	#region StateMachine
	/// <summary>
	/// Owns three default drawing objects and the clip and tag state described in the field
	/// comments; every other member passes its work to the PdfWriter given to the constructor.
	/// </summary>
	internal class StateMachine: LocalBinding
	{
		private PdfWriter HttpService;
        /// <summary>
        /// True while a clip set through this class may still be in force. ComputeFlags and
        /// GetWatermark then restore and save the state to get rid of it.
        /// </summary>
        private bool InsertOrMerge;
		private TUIBrush OldAdapter;
		private TUIBrush AdditionalInfo;
		private TUIPen SpinOutGamma;

		/// <summary>
		/// Next marked-content id for tagged output. It is incremented after each structure tag and
		/// reset to 0 by JoinScopes.
		/// </summary>
		private int Strategy;
		private readonly TTagMode Commits;
        private WindowsNewLine RuleType;
		
        /// <summary>
        /// Rectangle of the last clip set by GetWatermark. It is Empty when the last clip was not a
        /// plain rectangle, so GetWatermark's same-rectangle shortcut cannot apply.
        /// </summary>
        private TUIRectangle Triggers = TUIRectangle.Empty;
        private MemberName LastName = new MemberName();
		
		internal StateMachine(PdfWriter ReleaseDate, TTagMode Between, WindowsNewLine AcceptChanges)
		{
			HttpService = ReleaseDate;
			Commits = Between;
			RuleType = AcceptChanges;
		}
 
		/// <summary>
		/// Creates the black brush, white brush and black pen returned by PaddingFactor, DotToken
		/// and MessageLog; these stay null until this runs.
		/// </summary>
		public void ToSteps()
		{
			OldAdapter = TUISolidBrush.Create(Colors.Black);
			AdditionalInfo = TUISolidBrush.Create(Colors.White);
			SpinOutGamma = TUIPen.Create(Colors.Black);
		}

		/// <summary>
		/// Disposes the three defaults and sets each to null, so a second call does nothing and the
		/// properties return null afterwards.
		/// </summary>
		public void GetLastEpoch()
		{
			if (OldAdapter != null) OldAdapter.Dispose();
			OldAdapter=null;
			if (AdditionalInfo != null) AdditionalInfo.Dispose();
			AdditionalInfo=null;
			if (SpinOutGamma != null) SpinOutGamma.Dispose();
			SpinOutGamma=null;
		}

		/// <summary>
		/// Scale is fixed at 1, so an A4-sized page gives a rectangle of (0, 0, Width, Height) in
		/// the same units as the paper dimensions.
		/// </summary>
		public static TUIRectangle SetTypeface(TPaperDimensions Greeting)
		{
			double ScaleX = 1;
			double ScaleY = ScaleX;
			return new TUIRectangle(0, 0, Greeting.Width * ScaleX, Greeting.Height * ScaleY);
		}

		public TUIRectangle RegistrantName
		{
			get 
			{
				return SetTypeface(HttpService.PageSize);
			}
		}

        public void GetLoginUrl(double AsBsonArray, double PositionMode, double RouteName)
		{
			HttpService.Rotate(AsBsonArray, PositionMode, RouteName);
		}
        public void TestInstance(double OtherIds, double Surrounding)
		{
			HttpService.ScaleBy(OtherIds, Surrounding);
		}

        public void BindCommand(double InputBuilders, double MD5Checksum, double Attendee, double TagSets)
		{
			HttpService.ScaleBy(InputBuilders, MD5Checksum, Attendee, TagSets);
		}

        public TPointF ProcessLogin(TPointF AllMemberMaps)
		{
			return HttpService.Transform(AllMemberMaps);
		}
        public TPointF CanDrag(TPointF NLogDir, double[] ParameterCount)
		{
			return HttpService.Transform(NLogDir, ParameterCount);
		}

		public void AddAttribute()
		{
			HttpService.SaveState();
		}

		public void ImportLessFile() 
		{
			HttpService.RestoreState();
		}

		public double[] FixRootDest()
		{
			return HttpService.GetMatrix();
		}

        /// <summary>
        /// Draws the text at (IsXrds, MoveLayerDown). When FloatValue is set, IsXrds moves right by
        /// the measured width so the next call continues on the same line. For example, x = 10 and
        /// a width of 25 leave IsXrds at 35.
        /// </summary>
        public void GetLog(NumberExpr SendCalls, TUIFont TitlebarHeight, TUITextDecoration JoinKeyword, TUIBrush Address2, ref double IsXrds, double MoveLayerDown, bool FloatValue, double TimeDelta, ParentType PreviousPath)
		{
			HttpService.DrawString((string)SendCalls.RetType, TitlebarHeight, JoinKeyword, Address2, IsXrds, MoveLayerDown);
			if (FloatValue) IsXrds += SetAutoIncPK(SendCalls, TitlebarHeight, new TPointF(IsXrds, MoveLayerDown), PreviousPath).Width;
		}

        /// <summary>
        /// Same as GetLog but also passes a pen to DrawString. When OperationType is set,
        /// ExternAlias is advanced by the measured text width.
        /// </summary>
        public void Project(NumberExpr ImageSource, TUIFont DivisibleBy, TUITextDecoration FormattingType, TUIPen ParseUseMaster, TUIBrush County, ref double ExternAlias, double Reputation, bool OperationType, double VisualTop, ParentType PartitionKey)
		{
			HttpService.DrawString((string)ImageSource.RetType, DivisibleBy, FormattingType, ParseUseMaster, County, ExternAlias, Reputation);
			if (OperationType) ExternAlias += SetAutoIncPK(ImageSource, DivisibleBy, new TPointF(ExternAlias, Reputation), PartitionKey).Width;
		}

		/// <summary>
		/// Returns the value unchanged; the reading order is not used.
		/// </summary>
		public double MakeGeneric(double Guilty, TFlxReadingOrder CaseSensitive)
		{
			return Guilty;
		}

        /// <summary>
        /// Only the text and font reach MeasureString; the point and ParentType arguments have no
        /// effect on the size.
        /// </summary>
        public TUISize SetAutoIncPK(NumberExpr NavigateBack, TUIFont NumberToTake, TPointF HttpForbidden, ParentType HandlerFactory)
		{
			return HttpService.MeasureString((string)NavigateBack.RetType, NumberToTake);
		}

        /// <summary>
        /// For null or empty text, the fixed NumberExpr.EventMessage is measured instead and its
        /// width is set to 0. The caller still gets a line height for the font, with no horizontal
        /// extent.
        /// </summary>
        public TUISize VisitMember(NumberExpr IsFriend, TUIFont TextEditor, ParentType OriginalBar)
		{
			if (IsFriend.RetType == null || IsFriend.RetType.Length == 0) 
			{
				var ret = Dequeue(NumberExpr.EventMessage, TextEditor, OriginalBar);
				ret.Width = 0;
				return ret;
			}
			return Dequeue(IsFriend, TextEditor, OriginalBar);
		}

        public TUISize Dequeue(NumberExpr IsLiteral, TUIFont ItemType, ParentType RequestFormat)
		{
			return HttpService.MeasureString((string)IsLiteral.RetType, ItemType);
		}

        public double ListAll(TUIFont ErrorReason)
		{
			return HttpService.FontDescent(ErrorReason);
		}

        public double GetRecordCount(TUIFont PrimaryAddress)
		{
			return HttpService.FontLinespacing(PrimaryAddress);
		}

        /// <summary>
        /// A null pen means no outline, so nothing is drawn.
        /// </summary>
        public void KeepCursor(TUIPen ReflectionName, TPointF[] CorType)
		{
			if (ReflectionName == null) return;
			HttpService.DrawLines(ReflectionName, CorType);
		}

        public void Unregister(TUIBrush FillColor, TUIRectangle Brightness)
		{
			if (FillColor == null) return;
			HttpService.FillRectangle(FillColor, Brightness.X, Brightness.Y, Brightness.Width, Brightness.Height);
		}

        /// <summary>
        /// With no clipping style this fills the rectangle. Otherwise it intersects the clip with
        /// the rectangle, or excludes it when the style is Exclude, and marks a clip as active with
        /// no remembered rectangle. A null brush skips both.
        /// </summary>
        public void ArrayBoolean(TUIBrush BaseUrl, TUIRectangle TestCollection, TClippingStyle FormIndex)
		{
			if (BaseUrl == null) return;
            if (FormIndex == TClippingStyle.None)
            {
                HttpService.FillRectangle(BaseUrl, TestCollection.X, TestCollection.Y, TestCollection.Width, TestCollection.Height);
                return;
            }
            if (BaseUrl != null)
            {
                HttpService.ClipRectangle(TestCollection.X, TestCollection.Y, 
                    TestCollection.Width, TestCollection.Height, FormIndex == TClippingStyle.Exclude);
                GetCaptureNode(true, TUIRectangle.Empty);
            }
		}

        public void CreateImpl(TUIBrush IsoDateLocal, double CacheFilename, double CamelCased, double EnumProperty, double Value1)
		{
			if (IsoDateLocal == null) return;
			HttpService.FillRectangle(IsoDateLocal, CacheFilename, CamelCased, EnumProperty, Value1);
		}

        public void EnterBlock(TUIPen JoinVariable, double OrderOfLoading, double CommandText, double BrokerID, double BlockStack)
		{
			if (JoinVariable == null) return;
			HttpService.DrawRectangle(JoinVariable, OrderOfLoading, CommandText, BrokerID, BlockStack);
		}

        public void CreateCache(TUIPen FilterString, TUIBrush LoggedInUser, double ValueInt, double Endpoints, double BusyTimeout, double IsPartial)
		{
			HttpService.DrawAndFillRectangle(FilterString, LoggedInUser, ValueInt, Endpoints, BusyTimeout, IsPartial);
		}

        public void AddBehavior(TUIPen CatchClauses, TUIBrush ConditionType, TPointF[] DeletedCount)
		{
			SetupPut(CatchClauses, ConditionType, DeletedCount, TClippingStyle.None);
		}

        public void SetupPut(TUIPen PressAnyKey, TUIBrush IsRecurContext, TPointF[] MaximumLength, TClippingStyle BaseString)
		{
            GetDataFields(PressAnyKey, IsRecurContext, new TPointF[][] { MaximumLength }, BaseString);
		}

        /// <summary>
        /// The four arrays of a single call go to one multi-Bezier operation. In clip mode the path
        /// is used only when a brush is given, as with the rectangle and polygon versions.
        /// </summary>
        public void GetDataFields(TUIPen TabCount, TUIBrush PossiblyEmpty, TPointF[][] SslSettings, TClippingStyle Amount)
		{
            if (Amount == TClippingStyle.None)
            {
                HttpService.DrawAndFillMultiBeziers(TabCount, PossiblyEmpty, SslSettings);
                return;
            }
			if (PossiblyEmpty != null)
			{
                HttpService.ClipMultiBeziers(Amount == TClippingStyle.Exclude, SslSettings);
				GetCaptureNode(true, TUIRectangle.Empty);
			}
		}

        public void EmitCleanup(TUIPen IsStarted, TUIBrush ExpectedUser, TPointF[] ReadEncoding)
		{
            OnTextEntered(IsStarted, ExpectedUser, ReadEncoding, TClippingStyle.None);
		}

        /// <summary>
        /// Polygon counterpart of GetDataFields: with no clipping style it draws and fills;
        /// otherwise a non-null brush makes the polygon a clip region.
        /// </summary>
        public void OnTextEntered(TUIPen OptionValues, TUIBrush NameStyle, TPointF[] ShowBaseTypes, TClippingStyle BusyToolTip)
		{
            if (BusyToolTip == TClippingStyle.None)
            {
                HttpService.DrawAndFillPolygon(OptionValues, NameStyle, ShowBaseTypes);
                return;
            }
			if (NameStyle != null)
			{
                HttpService.ClipPolygon(ShowBaseTypes, BusyToolTip == TClippingStyle.Exclude);
				GetCaptureNode(true, TUIRectangle.Empty);
			}
		}

        /// <summary>
        /// Width and height pass through Convert.ToInt32, which rounds, so a crop 0.4 units wide
        /// becomes 0 and nothing is drawn.
        /// </summary>
        public void SetRawPosition(TUIImage Weights, TUIRectangle IsFromFile, TUIRectangle FailureReason, long CountChanging, int PublishedDate, int EllipseOffset, int WhiteSpaceText, TUIColor AutoScroll, Stream IndexName)
		{
			if (Convert.ToInt32(FailureReason.Width) <= 0 || Convert.ToInt32(FailureReason.Height) <= 0) return;

			// Any value that differs from the no-change values tested here means the image must be
			// processed before drawing. So does a non-JPEG image with CountChanging other than -1,
			// because && binds tighter than ||.
			bool ShouldBlend =PublishedDate != 0 || EllipseOffset != 65536 || WhiteSpaceText != 0 || AutoScroll != TUIColor.Empty;
			ShouldBlend = ShouldBlend || Weights.RawFormat != TXlsImgType.Jpeg && CountChanging != -1;

			// With no processing and a crop that starts at 0,0 and matches the image size, the
			// original image is written directly. The source stream is passed along for possible
			// reuse.
			if (!ShouldBlend && FailureReason.Top == 0 && FailureReason.Left == 0 && 
				FailureReason.Width == Weights.Width && FailureReason.Height == Weights.Height)
			{
				HttpService.DrawImage(Weights, IsFromFile, IndexName, CountChanging, Weights.RawFormat == TXlsImgType.Jpeg);
				return;
			}

			// GetConstant builds a cropped or blended copy. It is disposed when the block ends,
			// after DrawImage has used it.
			using(TUIImage Im = Weights.GetConstant(FailureReason, CountChanging, PublishedDate, EllipseOffset, WhiteSpaceText, AutoScroll, ShouldBlend))
			{
				if (Im == null) 
				{
					//This should never happen, but we use it as a fallback.
					HttpService.DrawImage(Weights, IsFromFile, IndexName, CountChanging, Weights.RawFormat == TXlsImgType.Jpeg);
					return;
				}

				bool IsJpeg = Weights.RawFormat == TXlsImgType.Jpeg;
				// The processed copy is written without a source stream and with -1, so the writer
				// cannot reuse the original bytes. The JPEG flag still comes from the source
				// image.
				HttpService.DrawImage(Im, IsFromFile, null, -1, IsJpeg);
			}
		}

        public void CreateToolBar(TUIPen InvalidDSig, double SomeCoolValue, double BinaryNull, double NamespaceURI, double ExtentWidth)
		{
			if (InvalidDSig == null) return;
			HttpService.DrawLine(InvalidDSig, SomeCoolValue, BinaryNull, NamespaceURI, ExtentWidth);
		}

		/// <summary>
		/// Records the clip flag and the clip rectangle together, so the two always change at the
		/// same time.
		/// </summary>
		private void GetCaptureNode(bool OpenTime, TUIRectangle AccessorFirst)
		{
            InsertOrMerge = OpenTime;
            Triggers = AccessorFirst;
		}

		/// <summary>
		/// The clip is intersected unconditionally. The remembered rectangle is left Empty, so a
		/// later GetWatermark with any rectangle will reset the state rather than skip.
		/// </summary>
		public void GetTextLine(TUIRectangle SkipFinally)
		{

			HttpService.IntersectClipRegion(SkipFinally);

			GetCaptureNode(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Skips work when the same non-empty rectangle is already the clip. Otherwise it drops any
		/// earlier clip with a restore/save pair and then intersects with the new rectangle. The
		/// pair relies on a state having been saved earlier, for example through ToDictionaries;
		/// without it RestoreState has nothing to return to.
		/// </summary>
		public void GetWatermark(TUIRectangle IsNative)
		{
			if (Triggers != TUIRectangle.Empty && Triggers == IsNative) return;

            if (InsertOrMerge) 
			{
				HttpService.RestoreState();
				HttpService.SaveState();
			}

			HttpService.IntersectClipRegion(IsNative);
			GetCaptureNode(true, IsNative);
		}

		/// <summary>
		/// Undoes an active clip by restoring the saved state and saving it again, so the next
		/// reset has a copy to return to. It then clears the clip flag and rectangle.
		/// </summary>
		public void ComputeFlags()
		{
            if (!InsertOrMerge) return;

            HttpService.RestoreState();
            HttpService.SaveState();

            GetCaptureNode(false, TUIRectangle.Empty);
		}

		public void ToDictionaries()
		{
			HttpService.SaveState();
		}
		public void FindAndRemove() 
		{
			HttpService.RestoreState();
		}

        /// <summary>
        /// A FormatException from the writer is caught, so a bad link does not stop rendering. When
        /// FlexCelTrace.MenuBar is set, the error is reported as a TMalformedUrlError carrying the
        /// exception message and the link text.
        /// </summary>
        public void GetStoryboard(double Orderer, double IsDisabled, double Basename, double Resize, string TheTextBox, string ZoomCollection)
		{
			try
			{
				HttpService.Hyperlink(Orderer, IsDisabled, Basename, Resize, TheTextBox);
			}
			catch(FormatException ex)
			{
				if (FlexCelTrace.MenuBar) FlexCelTrace.Defiddler(new TMalformedUrlError(ex.Message, TheTextBox));
			}
		}

        public void Unnormalize(double Prepend, double BeepCount, double IsInDesignTool, double ExpiresColumn, int HasExited, double IncludeLinks, double MapPathsToWeb)
		{
			HttpService.Hyperlink(Prepend, BeepCount, IsInDesignTool, ExpiresColumn, HasExited, IncludeLinks, MapPathsToWeb);
		}

        /// <summary>
        /// Every comment uses the shared WithoutSuffix properties: a square note with white and
        /// black colours.
        /// </summary>
        public void CreateText(double Responses, double RemovalLength, double CurrentSchemas, double KeyboardId, string LChevronToken)
		{
			HttpService.Comment(Responses, RemovalLength, CurrentSchemas, KeyboardId, LChevronToken, WithoutSuffix);
		}

		/// <summary>
		/// Only in tagged mode: opens a "P" structure tag with the current id and lets RuleType, if
		/// given, record the id, then advances the counter. For example, ids 0, 1 and 2 are used by
		/// three calls after JoinScopes.
		/// </summary>
		public void NDCTopTestTest(int FormatProvider, int CanSetText)
		{
			if (Commits != TTagMode.Tagged) return;
			HttpService.TagContentBegin("P", Strategy, null);
			if (RuleType!=null) RuleType.TestEnUs(FormatProvider, CanSetText, Strategy);
			Strategy++;

		}

		/// <summary>
		/// Structure tags take the next id and advance the counter. Artifact tags use -1 and a
		/// fixed attribute string for their position, and do not change the counter. Event values
		/// not listed here open nothing.
		/// </summary>
		public void VerifyProtocol(RecordedEvent IsThreadSafe, string DownloadedPath)
		{			
			if (Commits != TTagMode.Tagged) return;
			switch(IsThreadSafe)
			{
				case RecordedEvent.InOptions:
					HttpService.TagContentBegin(DocumentType.ReadBlob(IsThreadSafe), Strategy, null);
					if (RuleType != null) RuleType.FillFromStatic(Strategy, DownloadedPath, IsThreadSafe);
					Strategy++;
					return;
				case RecordedEvent.DraggingState:
					HttpService.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					return;
				case RecordedEvent.NestedAssembly:
					HttpService.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
					return;
				case RecordedEvent.ScriptContent:
					HttpService.TagContentBegin("P", Strategy, null);
					Strategy++;
					return;
				case RecordedEvent.HexInteger:
					HttpService.TagContentBegin(DocumentType.ReadBlob(IsThreadSafe), Strategy, null);
					if (RuleType != null) RuleType.FillFromStatic(Strategy, DownloadedPath, IsThreadSafe);
					Strategy++;
					return;
				case RecordedEvent.DbTransaction:
					HttpService.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					return;
				case RecordedEvent.PostIncrement:
					HttpService.TagContentBegin("Artifact", -1, "/Attached[/Left]/Subtype/Header/Type/Pagination");
					return;
				case RecordedEvent.UniqueColors:
					HttpService.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					return;
			}
		}
		/// <summary>
		/// Closes the current marked-content sequence; in untagged mode it does nothing, matching
		/// the begin calls.
		/// </summary>
		public void DoEmit()
		{
			if (Commits != TTagMode.Tagged) return;
			HttpService.TagContentEnd();
		}

		public void JoinScopes()
		{
			Strategy = 0;
		}

		/// <summary>
		/// In tagged mode it stores, at index Relation, how many ids back from the current counter
		/// a group started. For example, a counter of 10 and SourceBarValue 3 store 7. Index 0 also
		/// records SourceBarValue in IsSingleton.
		/// </summary>
		public void TestHour(int Relation, int SourceBarValue)
		{
			if (Commits != TTagMode.Tagged) return;
			if (Relation == 0) LastName.IsSingleton = SourceBarValue;
			LastName[Relation] = Strategy - SourceBarValue;
		}

		public int ExternToken
		{
			get{return Strategy;}
		}

		public TUIBrush PaddingFactor
		{
			get {return OldAdapter;}
		}

		public TUIBrush DotToken
		{
			get {return AdditionalInfo;}
		}

		public TUIPen MessageLog
		{
			get {return SpinOutGamma;}
		}


		/// <summary>
		/// Always false for this class.
		/// </summary>
		public bool Documents
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Shared by every CreateText call; it is static and read-only, so all comments look the
		/// same.
		/// </summary>
		private static readonly TPdfCommentProperties WithoutSuffix = new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);
	}
	#endregion

	#region ClassWithTitle

	/// <summary>
	/// Mirrors coordinates within MapRaw. A SparkleGit whose Assignment is true controls the
	/// horizontal axis, one whose Assignment is false controls the vertical axis, and PushedToken
	/// says whether that axis is reversed. Results go to FileSearch.
	/// </summary>
	internal sealed class ClassWithTitle
	{
		internal LocalBinding FileSearch;
		internal TUIRectangle MapRaw;
		internal TUIRectangle Handler2Mock;

		internal ClassWithTitle(LocalBinding DebuggeeState, TUIRectangle ConverterType, TUIRectangle HasAwait)
		{
			FileSearch = DebuggeeState;
			MapRaw = ConverterType;
			Handler2Mock = HasAwait;
		}

		#region Helper Functions
		internal TUISize TestPrimary(NumberExpr ExitFlag, TUIFont Fulltrack, ParentType IsInt32)
		{
			return FileSearch.Dequeue(ExitFlag, Fulltrack, IsInt32);
		}

		/// <summary>
		/// Applies only to a non-null SparkleGit with Assignment set, and returns true even if no
		/// mirroring was needed. When reversed, x becomes Left + Right - x - size. For example,
		/// with Left 0, Right 100, x 10 and size 20, the new x is 70.
		/// </summary>
		internal bool CreateSibling(SparkleGit Integer, ref double HmacLength, double DefaultSize)
		{
			if (Integer != null && Integer.Assignment)
			{
				if (Integer.PushedToken) HmacLength = MapRaw.Left + MapRaw.Right - HmacLength - DefaultSize;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Tries the first SparkleGit and asks the second only if the first does not control the
		/// horizontal axis, so at most one mirroring happens.
		/// </summary>
		internal double OpenWriteAsync(SparkleGit SourceValue, SparkleGit ExpirationDate, double SnapshotAge, double IsConstructor)
		{
			if (!CreateSibling(SourceValue, ref SnapshotAge, IsConstructor)) CreateSibling(ExpirationDate, ref SnapshotAge, IsConstructor);
			return SnapshotAge;
		}

		/// <summary>
		/// Vertical counterpart of CreateSibling. It applies to a non-null SparkleGit with
		/// Assignment false, and y becomes Top + Bottom - y - size when reversed.
		/// </summary>
		internal bool ToStream(SparkleGit InlineElement, ref double FullUrl, double IsSubClass)
		{
			if (InlineElement != null && !InlineElement.Assignment)
			{
				if (InlineElement.PushedToken) FullUrl = MapRaw.Top + MapRaw.Bottom - FullUrl - IsSubClass;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Vertical version of OpenWriteAsync: the first SparkleGit that controls the vertical axis
		/// decides, and the second is used only as a fallback.
		/// </summary>
		internal double GenerateInc(SparkleGit ShowLines, SparkleGit SQLite, double StateReason, double Repeat)
		{
			if (!ToStream(ShowLines, ref StateReason, Repeat)) ToStream(SQLite, ref StateReason, Repeat);
			return StateReason;
		}

		/// <summary>
		/// Moves the rectangle's position and keeps its width and height, so the mirrored box
		/// covers the same area on the opposite side.
		/// </summary>
		internal void LoadMembers(SparkleGit HasPublicKey, SparkleGit IntoKeyword, ref TUIRectangle MarkerColor)
		{
			MarkerColor.X = OpenWriteAsync(HasPublicKey, IntoKeyword, MarkerColor.Left, MarkerColor.Width);
			MarkerColor.Y = GenerateInc(HasPublicKey, IntoKeyword, MarkerColor.Top, MarkerColor.Height);
		}

		/// <summary>
		/// Y is mirrored first so every Precedence entry can be shifted by the same vertical
		/// change. Each AccountName entry is then mirrored using a width from ResponseUri[i], so
		/// ResponseUri needs at least as many entries as AccountName. X is mirrored last.
		/// </summary>
		internal void ReadSemantics(SparkleGit CalendarBase, SparkleGit LastExtentSize, ref TUIRectangle Translation, ref double[] AccountName, ref double[] Precedence, KeywordEntry ResponseUri, double RawOptions, double YieldToken)
		{
			double oldY = Translation.Y;
			Translation.Y = GenerateInc(CalendarBase, LastExtentSize, Translation.Y, Translation.Height);
			for (int i = 0; i < Precedence.Length; i++) Precedence[i] = Precedence[i] +Translation.Y - oldY;
			for (int i = 0; i < AccountName.Length; i++)
				AccountName[i] = OpenWriteAsync(CalendarBase, LastExtentSize, AccountName[i], ResponseUri[i].AuthRequest * YieldToken - ResponseUri[i].CacheName * RawOptions);
			Translation.X = OpenWriteAsync(CalendarBase, LastExtentSize, Translation.X, Translation.Width);
		}

		/// <summary>
		/// Fills the rectangle at its mirrored position with its original size; a null brush is
		/// handled by CreateImpl.
		/// </summary>
		internal void LOWORD(SparkleGit ServiceBus, SparkleGit IsEndOfStream, TUIBrush ShowHelp, TUIRectangle VirtualPaths)
		{
			FileSearch.CreateImpl(ShowHelp, OpenWriteAsync(ServiceBus, IsEndOfStream, VirtualPaths.Left, VirtualPaths.Width), GenerateInc(ServiceBus, IsEndOfStream, VirtualPaths.Top, VirtualPaths.Height), VirtualPaths.Width, VirtualPaths.Height);
		}

		internal void Search2(SparkleGit LocalTime, SparkleGit Timezone, TUIBrush Dimensions, double ConferenceName, double Recover, double KeyMap, double RawDocuments)
		{
			FileSearch.CreateImpl(Dimensions, OpenWriteAsync(LocalTime, Timezone, ConferenceName, KeyMap), GenerateInc(LocalTime, Timezone, Recover, RawDocuments), KeyMap, RawDocuments);
		}

		internal void IsDataReader(SparkleGit NumberScanned, SparkleGit DateOfBirth, TUIPen CanSeek, TUIBrush PrevTokenKind, double IsAbsolute, double CurrentPage, double Asserts, double Matching)
		{
			FileSearch.CreateCache(CanSeek, PrevTokenKind, OpenWriteAsync(NumberScanned, DateOfBirth, IsAbsolute, Asserts), GenerateInc(NumberScanned, DateOfBirth, CurrentPage, Matching), Asserts, Matching);
		}

		/// <summary>
		/// Draws the whole image into the mirrored target box. With StateMachine's SetRawPosition,
		/// the -1, 0, 65536, 0 and Empty arguments mean no processing, and a crop equal to the
		/// image size sends the image straight to DrawImage.
		/// </summary>
		internal void NoMoreSegments(SparkleGit IsDead, SparkleGit RequiresSSL, TUIImage NewToken, double Authenticate, double IsMetaData, double PrimitiveValue, double Truncated)
		{
			if (NewToken == null) return;
			FileSearch.SetRawPosition(NewToken, new TUIRectangle(OpenWriteAsync(IsDead, RequiresSSL, Authenticate,PrimitiveValue), GenerateInc(IsDead, RequiresSSL, IsMetaData, Truncated), PrimitiveValue, Truncated), new TUIRectangle(0, 0, NewToken.Width, NewToken.Height), -1, 0, 65536, 0, TUIColor.Empty, null);
		}

		/// <summary>
		/// Each endpoint is mirrored with size 0, so a line from x 10 to x 30 inside bounds 0 to
		/// 100 becomes one from 90 to 70.
		/// </summary>
		internal void CompareFloat(SparkleGit InExpression, SparkleGit AddAnnotations, TUIPen SqlServer, double LevelOrdinal, double SnapshotTime, double UnitPrice, double OpenConnection)
		{
			FileSearch.CreateToolBar(SqlServer, OpenWriteAsync(InExpression, AddAnnotations, LevelOrdinal,0), GenerateInc(InExpression, AddAnnotations, SnapshotTime,0), OpenWriteAsync(InExpression, AddAnnotations, UnitPrice,0), GenerateInc(InExpression, AddAnnotations, OpenConnection,0));
		}

		/// <summary>
		/// Points are copied into a new array only when either SparkleGit is reversed, so the
		/// caller's array is never changed. Each point is mirrored with size 0 before the unclipped
		/// Bezier draw.
		/// </summary>
		internal void WriteHeap(SparkleGit OuterSelector, SparkleGit RotationX, TUIPen SessionType, TUIBrush BsonType, TPointF[] LetKeyword)
		{
			TPointF[] FillPoints = LetKeyword;
			if (OuterSelector != null && OuterSelector.PushedToken || RotationX != null && RotationX.PushedToken)
			{
				FillPoints = new TPointF[LetKeyword.Length];
				for (int i = 0; i < LetKeyword.Length; i++) FillPoints[i] = new TPointF(OpenWriteAsync(OuterSelector, RotationX, LetKeyword[i].X, 0), GenerateInc(OuterSelector, RotationX, LetKeyword[i].Y, 0));
			}
			FileSearch.AddBehavior(SessionType, BsonType, FillPoints);
		}

		/// <summary>
		/// Same point mirroring as WriteHeap, but the result is drawn and filled as a polygon
		/// through EmitCleanup.
		/// </summary>
		internal void TestTwoCs(SparkleGit IsWarnEnabled, SparkleGit Flags64, TUIPen NavPage3, TUIBrush VersionMinor, TPointF[] AverageRating)
		{
			TPointF[] FillPoints = AverageRating;
			if (IsWarnEnabled != null && IsWarnEnabled.PushedToken || Flags64 != null && Flags64.PushedToken)
			{
				FillPoints = new TPointF[AverageRating.Length];
				for (int i = 0; i < AverageRating.Length; i++) FillPoints[i] = new TPointF(OpenWriteAsync(IsWarnEnabled, Flags64, AverageRating[i].X, 0), GenerateInc(IsWarnEnabled, Flags64, AverageRating[i].Y, 0));
			}
			FileSearch.EmitCleanup(NavPage3, VersionMinor, FillPoints);
		}

		/// <summary>
		/// Same point mirroring, drawn as connected lines through KeepCursor, which draws nothing
		/// when the pen is null.
		/// </summary>
		internal void BuildRegEx(SparkleGit IntProperty1, SparkleGit RangeStop, TUIPen CorAppDomain2, TPointF[] ClientCorrId)
		{
			TPointF[] DrawPoints = ClientCorrId;
			if (IntProperty1 != null && IntProperty1.PushedToken || RangeStop != null && RangeStop.PushedToken)
			{
				DrawPoints = new TPointF[ClientCorrId.Length];
				for (int i = 0; i < ClientCorrId.Length; i++) DrawPoints[i] = new TPointF(OpenWriteAsync(IntProperty1, RangeStop, ClientCorrId[i].X, 0), GenerateInc(IntProperty1, RangeStop, ClientCorrId[i].Y, 0));
			}
			FileSearch.KeepCursor(CorAppDomain2, DrawPoints);
		}
		#endregion
	}
	#endregion

    #region SparkleGit
    /// <summary>
    /// ClassWithTitle reads Assignment as the axis choice and PushedToken as the reversal flag. The
    /// constructor sets four numbers and four flags; PushedToken and the other fields keep their
    /// defaults until assigned directly.
    /// </summary>
    internal class SparkleGit
	{
		internal double DrainSessions;
		internal double PrimitiveList;
		internal double Resolving;
		internal double DeleteName;
		internal bool LogicOr;
		internal bool FlashKey;
		internal bool Assignment;
		internal double InTransit;
		internal double WrittenPos;
		internal bool TotalCommits;
		internal TFlxChartFont ProtectionNone;
		internal string FinalState;
		internal string DeleteLine;
		internal TAxisLineOptions BinderFlags;
		internal ChartWallFillOptions FCVTCIL;
		internal TAxisTickOptions LinkHtml;
		internal TAxisRangeOptions NEButton;
		internal bool FastSerializer;

		internal bool PushedToken;
		internal bool AcceptCharset;
        internal bool StreamMetadata;
		internal DisplayModel GetKeywordRole;
		internal DisplayModel GrayOut;
		internal DisplayModel CurrentKey;
		internal bool NoInstruction;
        internal bool DwHighDateTime;
		internal object[] Unnecessary;
		internal TDataLabel LoadedPlugins;
        
		internal SparkleGit(double Secure, double PropertyList, double LargeImage, double DataSize, bool IsInstance, bool InitString, bool AutoPostBack, bool IsImported)
		{
			DrainSessions = Secure;
			PrimitiveList = PropertyList;
			Resolving = LargeImage;
			DeleteName = DataSize;
			LogicOr = IsInstance;
			Assignment = InitString;
			FlashKey = AutoPostBack;
            DwHighDateTime = IsImported;
		}
	}
	#endregion

    #region GroupByBuilder
    /// <summary>
    /// Holds the references and values given to its constructor; members not marked internal are
    /// only visible to this class and its subclasses.
    /// </summary>
    internal class GroupByBuilder
	{
		protected ExcelFile ThePredicate;
		protected LocalBinding ToolbarRight;
		internal ExcelChart PlatformTags;
		protected TUIRectangle Contacts;
		protected NewLineNode InternalIpCmd;
		internal TChartOptions[] LazyTables;
		protected Watcher ShowCmd;
		protected double LPWStr;
		internal GroupByBuilder(NewLineNode ConferenceCode, ExcelFile AllEvents1, LocalBinding PublicProperty, ExcelChart CaseLabels, TUIRectangle AppDomainID, Watcher Dialect, double InsertColumns, TChartOptions[] IndexCounters)
		{
			InternalIpCmd = ConferenceCode;
			ToolbarRight = PublicProperty;
			PlatformTags = CaseLabels;
			Contacts = AppDomainID;
			ThePredicate = AllEvents1;
			ShowCmd = Dialect;
			LPWStr = InsertColumns;
			LazyTables = IndexCounters;
		}
	}
	#endregion

	#region Helper Types
	/// <summary>
	/// A list type for NullHttp items that adds no members of its own.
	/// </summary>
	internal class Procedure: List<NullHttp>
	{
	}
    #endregion

}
