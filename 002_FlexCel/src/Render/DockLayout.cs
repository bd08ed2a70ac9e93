/*
 * Passes drawing, measuring, clipping, hyperlink, comment and tagging calls from the StatsStorage
 * interface on to a PdfWriter, keeping a little state of its own. The pen and brushes are created
 * by GetILCode and released by CheckObject, so the RemovedItems, IndexBounds and Counter getters
 * return null outside that window. An active clip is tracked by a flag and the last clipped
 * rectangle. AppendSelector and AllowAccess remove an earlier clip by restoring the writer's
 * graphic state and saving it again, so a state must have been saved before any clip is applied.
 * Tagging calls act only in full tag mode and number each tagged content item with a running
 * counter.
 */
using System;

using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Report;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;



namespace FlexCel.Render
{
	/// <summary>
	/// Adapter that draws into a <see cref="PdfWriter"/>.
	/// </summary>
    internal class DockLayout : StatsStorage
    {
        #region Static Members
        /// <summary>
        /// A single square comment style with a note icon and white and black colors, used by
        /// UpdateRegistry for every comment it adds.
        /// </summary>
        private static readonly TPdfCommentProperties SourceProperty = new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);

		#endregion

		#region Private Members
        /// <summary>
        /// The tag mode is fixed at construction. BuildDoc, IsInRole, ClearBundles and TestToBson
        /// return at once unless it is Full.
        /// </summary>
        private readonly FlexCel.Pdf.TTagMode UpdateUrl;
        private PdfWriter GetField;
		/// <summary>
		/// True once a clip has been applied to the writer's state and not yet removed;
		/// AppendSelector and AllowAccess read it to decide whether to restore first.
		/// </summary>
		private bool NameSymbolPat = false;
		/// <summary>
		/// The rectangle last clipped by AppendSelector, or Empty when the active clip came from
		/// another call. It lets a repeated clip to the same rectangle be skipped.
		/// </summary>
		private TUIRectangle BlendMode = TUIRectangle.Empty;

        private TUIBrush MimeType = null;
        private TUIBrush LaunchCount = null;
        private TUIPen LicenseFile = null;

		/// <summary>
		/// Maps the indexes passed to TestToBson to content counts.
		/// </summary>
		private StreamAcl ManualEncoding = new StreamAcl();
		/// <summary>
		/// The running number given to each tagged content item. Content tags advance it, header
		/// and footer artifacts do not, and CheckDateTime resets it.
		/// </summary>
		private int LastAccessed = 0;
		/// <summary>
		/// An optional listener told about each numbered tag; every use checks it for null.
		/// </summary>
		private SafeRaise NavPage2;

		#endregion

		#region Constructors
        internal DockLayout(PdfWriter ArrayLength, FlexCel.Pdf.TTagMode PrecedingQuery, SafeRaise WarningsCount)
		{
            GetField = ArrayLength;
            UpdateUrl = PrecedingQuery;
			NavPage2 = WarningsCount;
		}		
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Creates the black brush, white brush and black pen that the RemovedItems, IndexBounds
		/// and Counter getters return.
		/// </summary>
		public void GetILCode()
		{
            MimeType = TUISolidBrush.Create(Colors.Black);
            LaunchCount = TUISolidBrush.Create(Colors.White);
            LicenseFile = TUIPen.Create(Colors.Black);
		}

		/// <summary>
		/// Each object is disposed only if present and then set to null, so a second call, or a
		/// call before GetILCode, finds nothing to dispose.
		/// </summary>
		public void CheckObject()
		{
            if (MimeType != null) MimeType.Dispose();
            MimeType = null;

            if (LaunchCount != null) LaunchCount.Dispose();
            LaunchCount = null;

            if (LicenseFile != null) LicenseFile.Dispose();
            LicenseFile = null;
		}

		#endregion
		
		#region Public Size Properties
        /// <summary>
        /// The scale factor is 1, so the result is the paper size placed at the origin. A paper of
        /// 595 by 842 gives (0, 0, 595, 842).
        /// </summary>
        public static TUIRectangle HandleDeleted(TPaperDimensions BaseText)
        {
            double ToCalendarType = 1;
            double ReplaceURI = ToCalendarType;
            return new TUIRectangle(0, 0, BaseText.Width * ToCalendarType, BaseText.Height * ReplaceURI);
        }

		/// <summary>
		/// Holds the <see cref="TUIRectangle">Clip Rectangle</see> for a PDF canvas.
		/// </summary>
		public TUIRectangle EndKey
		{
			get
			{
                // This is computed on every read from the writer's current page size, so it
                // follows any change of page size.
                return HandleDeleted(GetField.PageSize);
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a transformation method to the current graphic state matrix.
		/// </summary>
		/// <remarks>
		/// Transformations are accumulated in the current matrix until <see cref="AutoFormatter()">Restore State</see> is called.
		/// </remarks>
		public void GetFakeUrl(double UndoPrimitives,double EscapedValue,double RawUrl)
		{
			GetField.Rotate(UndoPrimitives,EscapedValue,RawUrl);
		}

		/// <summary>
		/// Adds a transformation method to the current graphic state matrix.
		/// </summary>
		/// <remarks>
		/// Transformations are accumulated in the current matrix until <see cref="AutoFormatter()">Restore State</see> is called.
		/// </remarks>
		public void IsRunningOnMac(double AcceptUrl,double ColorOutHigh)
		{
			GetField.ScaleBy(AcceptUrl,ColorOutHigh);
		}
		
		/// <summary>
		/// Transforms the given point according to the current graphic state.
		/// </summary>
		public TPointF AssertDynamic(TPointF InnerException)
		{
			return GetField.Transform(InnerException);
		}

		/// <summary>
		/// Saves the current graphic state of the canvas.
		/// </summary>
		/// <remarks>
		/// Make sure that every call to <b>IsUpperCase</b> has a matching call to <see cref="AutoFormatter()">Restore State</see>.
		/// </remarks>
		public void IsUpperCase()
		{
			GetField.SaveState();
		}

		/// <summary>
		/// Restores to the last graphic state of the canvas.
		/// </summary>
		/// <remarks>
		/// Make sure that every call to <see cref="IsUpperCase()">Save State</see> has a matching call to <b>AutoFormatter</b>.
		/// </remarks>
		public void AutoFormatter()
		{
			GetField.RestoreState();
		}

		/// <summary>
		/// Gets the current transformation matrix.
		/// </summary>
		public double[] EnsurePositive()
		{
			return GetField.GetMatrix();
		}

		/// <summary>
		/// Renders a piece of text using the given parameters.
		/// </summary>
        public void SkipIf(string HttpSession, TUIFont NameTable, TUIBrush SelectedThread, double CacheKey, double IsDeclared, TFlxReadingOrder CtorParams)
		{
			GetField.DrawString(HttpSession,NameTable,SelectedThread,CacheKey,IsDeclared);
		}

        public void GetMemberNames(string NumberToTake, TUIFont LockHandler, TUIPen LastWarning, TUIBrush RenderThreads, double ItemBox, double StartKey, TFlxReadingOrder SourceCodeLine)
        {
            GetField.DrawString(NumberToTake, LockHandler, LastWarning, RenderThreads, ItemBox, StartKey);
        }

        public TUISize PrintHashCode(string CreatedForm, TUIFont KeysPerIndex, TPointF CurrentFrame)
		{
			return GetField.MeasureString(CreatedForm,KeysPerIndex);
		}

        public TUISize GetIndexOf(string TheInt2, TUIFont AlsoInPath)
		{
			// Empty or null text is measured as "Mg" with the width then set to zero. The caller
			// still gets the font's line height, while the text takes no horizontal room.
			if (TheInt2 == null || TheInt2.Length == 0)
			{
				TUISize SizeT1 = LayoutWidgets("Mg", AlsoInPath);
				SizeT1.Width = 0;
				return SizeT1;
			}
			return LayoutWidgets(TheInt2, AlsoInPath);
		}

        public TUISize LayoutWidgets(string ServerInstance, TUIFont WorkerThreads)
		{
			return GetField.MeasureString(ServerInstance,WorkerThreads);
		}
		
        public double SetDefault(TUIFont Translator)
		{
			return GetField.FontDescent(Translator);
		}

        public double DefineMethods(TUIFont EventMinute)
		{
			return GetField.FontLinespacing(EventMinute);
		}

        public void GetEvent(TUIPen AllNames, TPointF[] ItemsMoved)
		{
			// A null pen means nothing is drawn; the fill and line methods below treat a null pen
			// or brush the same way.
			if (AllNames == null) return;
			GetField.DrawLines(AllNames,ItemsMoved);
		}

        public void NumberFromText(TUIBrush InternalTcpIp, TUIRectangle BuildNumber)
        {
            if (InternalTcpIp == null) return;
            GetField.FillRectangle(InternalTcpIp, BuildNumber.X, BuildNumber.Y, BuildNumber.Width, BuildNumber.Height);
        }

        public void GetLoginUrl(TUIBrush CurrentPolicy, TUIRectangle UserAgent, TClippingStyle NextRowKey)
        {
            if (CurrentPolicy == null) return;
            // With no clipping style the rectangle is filled. Otherwise the rectangle becomes a
            // clip area, excluded when the style is Exclude, nothing is painted, and the clip flag
            // is set so the next AppendSelector or AllowAccess restores the state first.
            switch (NextRowKey)
            {
                case TClippingStyle.None:
                    GetField.FillRectangle(CurrentPolicy, UserAgent.X, UserAgent.Y, UserAgent.Width, UserAgent.Height);
                    break;
                default:
                    if (CurrentPolicy != null)
                    {
                        GetField.ClipRectangle(UserAgent.X, UserAgent.Y, UserAgent.Width, UserAgent.Height, NextRowKey == TClippingStyle.Exclude);
                        UpdateVisible(true, TUIRectangle.Empty);
                    }
                    break;
            }
        }

        public void AsMapped(TUIBrush CurrentProcess, double EncodedMacKey, double BeginRegexType, double TokenAccessKey, double CustomerName)
        {
            if (CurrentProcess == null) return;
            GetField.FillRectangle(CurrentProcess, EncodedMacKey, BeginRegexType, TokenAccessKey, CustomerName);
        }

        public void GetExtensions(TUIPen CopyId, double CorEval, double Documentation, double AppDomainID, double HasEquals)
        {
			if (CopyId  == null) return;
			GetField.DrawRectangle(CopyId,CorEval,Documentation,AppDomainID,HasEquals);
		}

		public void AnimateHide(TUIPen InStandbyMode,TUIBrush KeyNonceStore,double TheString2,double Entities,double TargetKeyword,double IsHoisted)
		{
			GetField.DrawAndFillRectangle(InStandbyMode,KeyNonceStore,TheString2,Entities,TargetKeyword,IsHoisted);
		}

        public void MDCTest(TUIPen ThisVariable, TUIBrush ExplainEndKey, TPointF[] ModeKind)
        {
            ReadModules(ThisVariable, ExplainEndKey, ModeKind, TClippingStyle.None);
        }

        public void ReadModules(TUIPen Factories, TUIBrush BusyToolTip, TPointF[] Employee, TClippingStyle IsCheckable)
        {
            // The single point list is wrapped as a one-path array so it can share SetRange's
            // multi-path code.
            SetRange(Factories, BusyToolTip, new TPointF[][] { Employee }, IsCheckable);
        }

        public void SetRange(TUIPen SharedSet, TUIBrush UniversalTime, TPointF[][] NativeType, TClippingStyle RestCMD)
        {
            // As in GetLoginUrl, None draws and fills the paths. Any other style clips to them,
            // but only when a brush is given; with a null brush the clip is left unchanged.
            switch (RestCMD)
            {
                case TClippingStyle.None:
                    GetField.DrawAndFillMultiBeziers(SharedSet, UniversalTime, NativeType);
                    break;
                default:
                    if (UniversalTime != null)
                    {
                        GetField.ClipMultiBeziers(RestCMD == TClippingStyle.Exclude, NativeType);
                        UpdateVisible(true, TUIRectangle.Empty);
                    }
                    break;
            }
        }

        public void GetFakeUser(TUIPen Chrome, TUIBrush ActionMethod, TPointF[] CategoryName)
        {
            Unmap1(Chrome, ActionMethod, CategoryName, TClippingStyle.None);
        }

        public void Unmap1(TUIPen TimeReporter, TUIBrush AllAfter, TPointF[] CornerRadius, TClippingStyle FormatterType)
        {
            switch (FormatterType)
            {
                case TClippingStyle.None:
                    GetField.DrawAndFillPolygon(TimeReporter, AllAfter, CornerRadius);
                    break;
                default:
                    // A clip is applied only when a brush is given, the same as in SetRange.
                    if (AllAfter != null)
                    {
                        GetField.ClipPolygon(CornerRadius, FormatterType == TClippingStyle.Exclude);
                        UpdateVisible(true, TUIRectangle.Empty);
                    }
                    break;
            }
        }

        public void WithHeaders(TUIImage ViewType, TUIRectangle TokenValidator, TUIRectangle MarkerType, long Secondary, int DomainWildcard, int OnceProperties, int Documents, TUIColor ByteCount, System.IO.Stream IsSparse)
        {
            // If the source rectangle rounds to a width or height of zero or less, nothing is
            // drawn.
            if (Convert.ToInt32(MarkerType.Width) <= 0 || Convert.ToInt32(MarkerType.Height) <= 0) return;

            // A transformed copy is needed when any adjustment is asked for: a non-zero
            // DomainWildcard or Documents, an OnceProperties other than 65536, a non-empty color,
            // or a non-JPEG image with a Secondary other than -1.
            bool HasTransformation =  DomainWildcard != 0 || OnceProperties != 65536 || Documents != 0 || ByteCount != TUIColor.Empty;
            HasTransformation = HasTransformation || (ViewType.RawFormat != TXlsImgType.Jpeg && Secondary != -1);
            // With no adjustment and a source rectangle that covers the whole image, the original
            // image is drawn together with its stream.
            if (!HasTransformation && MarkerType.Top == 0 && MarkerType.Left == 0 && MarkerType.Width == ViewType.Width && MarkerType.Height == ViewType.Height)
            {
                GetField.DrawImage(ViewType, TokenValidator, IsSparse, Secondary, ViewType.RawFormat == TXlsImgType.Jpeg); //we don't need to make a copy of the image  
            }
            else
            {
                using (TUIImage SetInteger = ViewType.SetDropDups(MarkerType, Secondary, DomainWildcard, OnceProperties, Documents, ByteCount, HasTransformation))
                {
                    // When SetDropDups returns null, the original image is drawn instead. The copy
                    // it returns is disposed by the using block once it has been drawn.
                    if (SetInteger == null) GetField.DrawImage(ViewType, TokenValidator, IsSparse, Secondary, ViewType.RawFormat == TXlsImgType.Jpeg);
                    else
                    {
                        bool IsRef = ViewType.RawFormat == TXlsImgType.Jpeg;
                        // The derived image is drawn without the original stream and with -1 in
                        // place of Secondary, while the JPEG flag still follows the original
                        // format.
                        GetField.DrawImage(SetInteger, TokenValidator, null, -1, IsRef);
                    }
                }
            }
        }


        public void ModeEncoding(TUIPen FileFound, double IsRejected, double PassedModules, double UseCheckpoints, double ShowRoot)
        {
			if (FileFound == null) return;
			GetField.DrawLine(FileFound,IsRejected,PassedModules,UseCheckpoints,ShowRoot);
		}

        private void UpdateVisible(bool PageRanges, TUIRectangle MTA2STA)
		{
			NameSymbolPat = PageRanges;
			BlendMode = MTA2STA;
		}

        public void BeforeMethod(TUIRectangle Country)
        {
            // Clip regions can only be narrowed. The flag is set with an Empty rectangle, so a
            // later AppendSelector never treats this clip as the same rectangle and skips it.
            GetField.IntersectClipRegion(Country);
            UpdateVisible(true, TUIRectangle.Empty);
        }

        public void AppendSelector(TUIRectangle ExtraData)
		{
			// If the same non-empty rectangle is already the active clip, nothing is done. Two
			// calls in a row for the same cell rectangle therefore intersect only once.
			if (BlendMode != TUIRectangle.Empty && BlendMode == ExtraData) return;

			// An active clip can only be removed by returning to the saved state. The state is
			// saved again at once so the next restore still has a state to return to.
			if (NameSymbolPat)
			{
				GetField.RestoreState();
				GetField.SaveState();
			}
			GetField.IntersectClipRegion(ExtraData);
			UpdateVisible(true, ExtraData);
		}

		public void AllowAccess()
		{
			// Removes the active clip the same way AppendSelector does and clears the flag. It
			// does nothing when no clip is active.
			if (!NameSymbolPat) return;

			GetField.RestoreState();
            GetField.SaveState();
            UpdateVisible(false, TUIRectangle.Empty);
		}

		public void AssertCode()
		{
			GetField.SaveState();
		}

		public void Test2x1x1()
		{
			GetField.RestoreState();
		}

		public void ReleaseChunk(double AnotherThing, double TextSnapshot, double IsHealthy, double SessionId, string IsImplicit, string MasterColumn)
		{

			try
			{
                // If the writer throws a FormatException for this link, the exception is caught.
                // When FlexCelTrace.CollectionType is set, it is reported as a malformed URL error
                // with the link text, and drawing goes on without the link.
                GetField.Hyperlink(AnotherThing, TextSnapshot, IsHealthy, SessionId, IsImplicit);			
			}
			catch (FormatException f)
			{
				if (FlexCelTrace.CollectionType) FlexCelTrace.GetUnvisited(new TMalformedUrlError(f.Message, IsImplicit));
			}
		}

		public void IndexerGetter(double Transient, double Creates, double BuiltinType, double RotateCCW, int HttpMethods, double SiteBase, double Value1)
		{
			GetField.Hyperlink(Transient, Creates, BuiltinType, RotateCCW, HttpMethods, SiteBase, Value1);
		}

        public void UpdateRegistry(double EpochPosition, double CanvasSize, double EnableRunAs, double Modulo, string InpcProperty)
		{
			// Every comment uses the shared SourceProperty style.
			GetField.Comment(EpochPosition,CanvasSize,EnableRunAs,Modulo,InpcProperty, SourceProperty);
		}

		public void BuildDoc(int RunCount, int VimBuffer)
		{
			if (UpdateUrl != FlexCel.Pdf.TTagMode.Full) return;
			// Opens a paragraph tag with the current number, passes both values and that number to
			// the listener, and then advances the counter.
			GetField.TagContentBegin("P", LastAccessed, null);
			if (NavPage2 != null) NavPage2.QueryOnEmit(RunCount, VimBuffer, LastAccessed);
			LastAccessed++;
			return;
		}

        public void IsInRole(IsEvent Param2, string SomeField1)
		{
			if (UpdateUrl != FlexCel.Pdf.TTagMode.Full) return;

			// For CryptoPassword and TestModelJson, the tag name comes from
			// PropertyMap.CheckBadFlags and the listener is told. VarianceMask and Postpend mark
			// header and footer pagination artifacts with -1 and leave the counter alone.
			// IgnoreCase opens a numbered paragraph without telling the listener. Any other value
			// opens nothing.
			switch (Param2)
			{
				case IsEvent.CryptoPassword:
					GetField.TagContentBegin(PropertyMap.CheckBadFlags(Param2), LastAccessed, null);
                    if (NavPage2 != null) NavPage2.CheckTimeout(LastAccessed, SomeField1, Param2);
					LastAccessed++;
					break;
				case IsEvent.VarianceMask:
					GetField.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;
				case IsEvent.Postpend:
					GetField.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
					break;
				case IsEvent.IgnoreCase:
					GetField.TagContentBegin("P", LastAccessed, null);
					LastAccessed++;
					break;
				case IsEvent.TestModelJson:
					GetField.TagContentBegin(PropertyMap.CheckBadFlags(Param2), LastAccessed, null);
					if (NavPage2 != null) NavPage2.CheckTimeout(LastAccessed, SomeField1, Param2);
					LastAccessed++;
					break;
			}
			return;
		}

		public void ClearBundles()
		{
			if (UpdateUrl != FlexCel.Pdf.TTagMode.Full) return;
			// Closes the currently open tag in the writer, and only in full tag mode.
			GetField.TagContentEnd();
		}

		public void CheckDateTime()
		{
			LastAccessed = 0;
		}

		public void TestToBson(int AutoCreate, int RememberMeText)
		{
			if (UpdateUrl != FlexCel.Pdf.TTagMode.Full) return;

			// Index 0 also stores the offset in ClassMap. Each index then stores the current count
			// minus the offset: with 12 items numbered and an offset of 2, the index maps to 10.
			if (AutoCreate == 0) ManualEncoding.ClassMap = RememberMeText;
			ManualEncoding[AutoCreate] = LastAccessed - RememberMeText;
		}

		public int Bundles
		{
			// The number of content items numbered since the last CheckDateTime.
			get { return LastAccessed; }
		}

        public TUIBrush RemovedItems
        {
            get
            {
                return MimeType;
            }
        }

        public TUIBrush IndexBounds
        {
            get
            {
                return LaunchCount;
            }
        }

        public TUIPen Counter
        {
            get
            {
                return LicenseFile;
            }
        }

		#endregion
	}
}
