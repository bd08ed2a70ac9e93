/*
 * Writes a PDF's page tree, page objects, document information, link annotations and font objects
 * through TypeNameList and KeyMapping helpers. Logging collects one FieldAccessor per page as
 * Recycle is called and lets annotations be attached to the page added last. Test3Keys then writes
 * the tree object, followed by every page through Snippet.EndObject, whose Parent entry points
 * back at the tree id DevFabric. Fonts come from MyBinding.UnaryOperator, which loads file bytes
 * through the AtomicInteger cache and SetLeasedState's chain of sources, then picks a concrete
 * MyBinding subtype. Several writers share one call frame: KeyMapping.OnCodeChanged,
 * AnalyzeLambda, the entries, AddType, then KeyMapping.GetDialogUrl.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region internal classes

	/// <summary>
	/// Holds the pages of one document in Recycle order and writes the page tree; SegmentSize is
	/// the shared OpenIdTextBox that every added page is registered with, and most drawing calls
	/// are forwarded to it unchanged.
	/// </summary>
	internal class Logging: TypeNameList
	{		
        /// <summary>
        /// Pages in the order Recycle added them; position i is page number i + 1 for UploadFields
        /// and DelayBind, while the indexer takes the 0-based position.
        /// </summary>
        private List<FieldAccessor> JavaScript=new List<FieldAccessor>();
        /// <summary>
        /// Object id of the page-tree object, set by the constructor; written as the tree's own id
        /// and as every page's Parent reference.
        /// </summary>
        internal int DevFabric;

        private OpenIdTextBox SegmentSize;
        /// <summary>
        /// Next number OnOrderUpdated hands out; starts at 0 and grows by one for each page that
        /// receives a number.
        /// </summary>
        internal int InnerBehavior;

        #region Public Methods
        internal Logging(int ReferenceCount, string DisplayName, bool IsPublic, PartialInput IsMethodOwned)
        {
            SegmentSize = new OpenIdTextBox(DisplayName, IsPublic, IsMethodOwned);
            DevFabric = ReferenceCount;
        }

        /// <summary>
        /// Appends a page and registers its SessionCount with SegmentSize; the annotation methods,
        /// OnOrderUpdated and InsertAsLeft act on the page added last, so they must follow the
        /// matching Recycle call.
        /// </summary>
        internal void Recycle(int LocalVariable, int InvalidScheme, TPaperDimensions Counter9)
        {
            FieldAccessor p = new FieldAccessor(LocalVariable, new NestedSource(InvalidScheme, Counter9), new TcpMessage());
            JavaScript.Add(p);
            SegmentSize.DefWindowProc(p.SessionCount);

        }

        /// <summary>
        /// True when the 1-based page number is outside 1..Count: with 3 pages, 0 and 4 give true
        /// and 1 to 3 give false. An empty list makes every number out of range.
        /// </summary>
        internal bool UploadFields(int RetryText)
        {
            return RetryText < 1 || RetryText > JavaScript.Count;
        }

        /// <summary>
        /// Maps a 1-based page number to that page's FullLength, the id the page object is written
        /// with, so number 2 reads position 1. Out-of-range numbers raise ErrInvalidPageNumber with
        /// the number and the page count.
        /// </summary>
        internal int DelayBind(int FidOrder)
        {
            if (UploadFields(FidOrder)) PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, FidOrder, JavaScript.Count);
            return JavaScript[FidOrder - 1].FullLength;
        }

        /// <summary>
        /// Zero-based access with no range check of its own, unlike DelayBind.
        /// </summary>
        internal FieldAccessor this[int IsStartTag]
        {
            get
            {
                return JavaScript[IsStartTag];
            }
        }

        /// <summary>
        /// Writes the page-tree object with id DevFabric (Type Pages, Kids, Count, and Resources
        /// whose value comes from SegmentSize), then each page object in list order, then lets
        /// SegmentSize write what it still holds. Kids lists each page's FullLength, the same id
        /// Snippet.EndObject opens that page with, so both walks must use the same order.
        /// </summary>
        internal void Test3Keys(TraceTarget MyProperty, StringsFixture RemotePath, SystemMessage DirectDelegate)
        {
            KeyMapping.OnCodeChanged(RemotePath, MyProperty, DevFabric);
            AnalyzeLambda(MyProperty);
            RemoveMapFor(MyProperty, TPdfToken.TypeName, TPdfToken.PagesName);
            GetMemberType(MyProperty, RemotePath);
            ToTypeSystem(MyProperty, TPdfToken.CountName, JavaScript.Count);
            InfoFormat(MyProperty, FnMode.IsModule( TPdfToken.ResourcesName));
            SegmentSize.GenerateClass(MyProperty, RemotePath, true); 
            AddType(MyProperty);
            KeyMapping.GetDialogUrl(MyProperty);

            // The count is taken once and passed with each index, so every page knows its position
            // among ct pages. SegmentSize.VimTextBuffer travels by ref through all pages, so a
            // value changed while writing one page is seen by the next.
            int ct = JavaScript.Count;
            for (int i = 0; i < ct; i++)        
            {
                FieldAccessor p = JavaScript[i];
                
                Snippet.EndObject(MyProperty, DevFabric, p, DirectDelegate, RemotePath, i, ct, ref SegmentSize.VimTextBuffer);                
                // Runs after the page object is closed and receives this Logging, the type
                // WriteBuffer overrides take to resolve page numbers.
                p.IsOnlyOneWord.StepComplete(MyProperty, RemotePath, this);
            }
            SegmentSize.OtherOperators(MyProperty, RemotePath);
        }


        /// <summary>
        /// Writes Kids as an array of references, one per page in list order; an empty list gives
        /// an empty array.
        /// </summary>
        private void GetMemberType(TraceTarget IsReadyForSend, StringsFixture LocalName)
        {

            InfoFormat(IsReadyForSend, FnMode.IsModule( TPdfToken.KidsName) + " " + FnMode.IsModule( TPdfToken.OpenArray));
            for (int k = 0; k < JavaScript.Count; k++)
            {
                KeyMapping.PartialAction(IsReadyForSend, JavaScript[k].FullLength);
            }
            InfoFormat(IsReadyForSend, FnMode.IsModule( TPdfToken.CloseArray));
        }

        /// <summary>
        /// Both font lookups forward to SegmentSize; only this one passes an output target and a
        /// ref string through.
        /// </summary>
        internal MyBinding GetPosts(TraceTarget NextActionTime, TFontMapping SubProp, TUIFont Department, string OutputCount,
            TFontEmbed MyCookie, TFontSubset Numerator, bool EolMarker, TPdfType MinCount, HavingClause FindNextText, ref string Personal)
        {
            return SegmentSize.DecompileEvent(NextActionTime, SubProp, Department, OutputCount, MyCookie, Numerator, EolMarker, MinCount, FindNextText, ref Personal);
        }

        internal MyBinding ArrayToIList(TFontMapping ExplicitThis, TUIFont Truncated, string Employer,
            TFontEmbed SysInfo, TFontSubset Quality, bool TrueExpression, TPdfType Counter4, HavingClause AllHidden)
        {
            return SegmentSize.TrySetValue3(ExplicitThis, Truncated, Employer, SysInfo, Quality, TrueExpression, Counter4, AllHidden);
        }

        internal void ToInt32(TraceTarget IsFaulted, TUIImage KeepRule, Stream AddingSnapshot, long Browser, bool ForToken, TUIRectangle Initializer)
        {
            SegmentSize.GetChildren(IsFaulted, KeepRule, AddingSnapshot, Browser, ForToken, Initializer); 

        }

        /// <summary>
        /// Only the hatch style and foreground color of the brush are forwarded.
        /// </summary>
        internal void EndpointFor(TraceTarget AutoIndexId, TUIHatchBrush CanSplit)
        {
            SegmentSize.ThrowIfFrozen(AutoIndexId, CanSplit.HatchStyle, CanSplit.ForegroundColor);

        }

        /// <summary>
        /// Only the brush image is forwarded, with Policy passed on unchanged.
        /// </summary>
        internal void SetLineLength(TraceTarget TextBrush, TUITextureBrush AssemblyId, double[] Policy)
        {
            SegmentSize.LogMessage(TextBrush, AssemblyId.Image, Policy);
        }

        /// <summary>
        /// Fills with a linear gradient. When either end stop is not fully opaque and CodeString is
        /// true, a grayscale mask built from the end alphas is set first; the color gradient is
        /// drawn in every case. Only stops 0 and Count-1 are checked, so a partly transparent
        /// middle stop alone adds no mask, and at least one stop must exist.
        /// </summary>
        internal void GetCommitPoint(TraceTarget IsBsonArray, TUILinearGradientBrush IsTableEntity, TUIRectangle StatusValue, TUIRectangle IsExtracted, string EpochNumber)
        {
            TUIColorBlend cb = IsTableEntity.InterpolationColors;
            int iLast = cb.Count - 1;
            if (cb[0].Color.A != 255 || cb[iLast].Color.A != 255)
            {
                if (IsBsonArray.CodeString)
                {
                    TUIColorBlend cba = new TUIColorBlend(2);
                    // Each gray level equals that stop's alpha: a first stop with alpha 128
                    // becomes gray (128,128,128) at position 0, and a last stop with alpha 255
                    // becomes level 255 at position 1.
                    cba[0] = new TUIGradientStop(0, TUIColor.FromArgb(cb[0].Color.A, cb[0].Color.A, cb[0].Color.A));
                    cba[1] = new TUIGradientStop(1, TUIColor.FromArgb(cb[iLast].Color.A, cb[iLast].Color.A, cb[iLast].Color.A));
                    FetchResponse fp = SegmentSize.UrlPolicy(ColorFixture.IsIndented, cba, StatusValue, StatusValue.Location, IsExtracted, EpochNumber);
                    // The mask takes effect through GetILOffset with the constant 255 and the
                    // CommandSetAlphaBrush token, before the color draw below.
                    GetILOffset(IsBsonArray, 255, TPdfToken.CommandSetAlphaBrush, fp.AddSubClassMap(), ValueParser.GetLink(StatusValue, true));
                }
            }

            // Uses the original blend cb, not the gray mask blend.
            SegmentSize.GetPosition(IsBsonArray, ColorFixture.IsIndented, cb, StatusValue, StatusValue.Location, IsExtracted, EpochNumber);
        }


        /// <summary>
        /// Same masking rule as GetCommitPoint, for path gradients; the mask and the color draw
        /// are both centered on RequestQueue.
        /// </summary>
        internal void InitClass(TraceTarget DotToken, TUIPathGradientBrush CommandScript, TUIRectangle ActualName, TUIRectangle MidName, TPointF RequestQueue, string IsTryCast)
        {
            TUIColorBlend cb = CommandScript.InterpolationColors;
            int iLast = cb.Count - 1;
            if (cb[0].Color.A != 255 || cb[iLast].Color.A != 255)
            {
                if (DotToken.CodeString)
                {
                    TUIColorBlend cba = new TUIColorBlend(2);
                    cba[0] = new TUIGradientStop(0, TUIColor.FromArgb(cb[0].Color.A, cb[0].Color.A, cb[0].Color.A));
                    cba[1] = new TUIGradientStop(1, TUIColor.FromArgb(cb[iLast].Color.A, cb[iLast].Color.A, cb[iLast].Color.A));
                    // Differs from GetCommitPoint only in using ColorFixture.EqualityMask and
                    // passing RequestQueue where the linear case passes the rectangle's Location.
                    FetchResponse fp = SegmentSize.UrlPolicy(ColorFixture.EqualityMask, cba, ActualName, RequestQueue, MidName, IsTryCast);
                    GetILOffset(DotToken, 255, TPdfToken.CommandSetAlphaBrush, fp.AddSubClassMap(), ValueParser.GetLink(ActualName, true));
                }
            }

            SegmentSize.GetPosition(DotToken, ColorFixture.EqualityMask, cb, ActualName, RequestQueue, MidName, IsTryCast);
        }

        /// <summary>
        /// Forwards to SegmentSize.EventAppeared; the gradient methods use it to set the alpha
        /// brush once a mask exists.
        /// </summary>
        internal void GetILOffset(TraceTarget ImportsClauses, int Runtime, TPdfToken ArrayRank, CurvesDialog BeepCount, string LogMessages)
        {
            SegmentSize.EventAppeared(ImportsClauses, Runtime, ArrayRank, BeepCount, LogMessages); 
        }

        /// <summary>
        /// Attaches a WarningMessage built from these values to the page added last; does nothing
        /// when no page exists yet.
        /// </summary>
        internal void Unindent(double InternalTcpIp, double ImplClassName, double Member6, double SendFailureIn, string IsFire)
        {
            if (JavaScript.Count <= 0) return;
            JavaScript[JavaScript.Count - 1].IsOnlyOneWord.AssertInBounds(new WarningMessage(InternalTcpIp, ImplClassName, Member6, SendFailureIn, IsFire));
        }

        /// <summary>
        /// Attaches a JsonArray page link to the page added last; does nothing when no page exists
        /// yet.
        /// </summary>
        internal void TestToBson(double Quoting, double InnerStream, double TargetElement, double FullText, int AllModifiers, double ResponseType, double CartSuppliers)
        {
            if (JavaScript.Count <= 0) return;
            JavaScript[JavaScript.Count - 1].IsOnlyOneWord.AssertInBounds(new JsonArray(Quoting, InnerStream, TargetElement, FullText, AllModifiers, ResponseType, CartSuppliers));
        }

        /// <summary>
        /// Attaches an AbstractParser built from these values and PrevTokenKind to the page added
        /// last; does nothing when no page exists yet.
        /// </summary>
        internal void TestLessThan(double Discard, double HasCreatorMaps, double Exporter, double CodeValue2, string OptionName, TPdfCommentProperties PrevTokenKind)
        {
            if (JavaScript.Count <= 0) return;
            JavaScript[JavaScript.Count - 1].IsOnlyOneWord.AssertInBounds(new AbstractParser(Discard, HasCreatorMaps, Exporter, CodeValue2, OptionName, PrevTokenKind));
        }

        /// <summary>
        /// SystemMessage.RevertToSelf turns the signature and the page count into a 0-based
        /// position, and the page there is returned.
        /// </summary>
        internal FieldAccessor BuildEventBus(TPdfSignature ArrowVisible)
        {
            int iid = SystemMessage.RevertToSelf(ArrowVisible, JavaScript.Count); 
            return JavaScript[iid];
        }

        /// <summary>
        /// Gives the page added last the next InnerBehavior number, only once: a page whose
        /// EntityNotFound is already 0 or more keeps it. With InnerBehavior at 2, the first call
        /// sets 2 and moves the counter to 3, and a repeat on the same page changes nothing.
        /// Requires at least one page.
        /// </summary>
        internal void OnOrderUpdated()
        {
            if (JavaScript[JavaScript.Count - 1].EntityNotFound >= 0) return;
            JavaScript[JavaScript.Count - 1].EntityNotFound = InnerBehavior;
            InnerBehavior++;
        }

        public int CompletedTask
        {
            get
            {
                return JavaScript.Count;
            }
        }



        /// <summary>
        /// Sets ConferenceDao on the page added last; requires at least one page.
        /// </summary>
        internal void InsertAsLeft(int RegisterMap)
        {
            JavaScript[JavaScript.Count - 1].ConferenceDao = RegisterMap;
        }

        #endregion
    }

    internal static class Snippet
    {
        /// <summary>
        /// Writes one page object with id Params.FullLength: Type Page, Parent pointing at tree id
        /// ServiceBus, Contents pointing at Params.Corrupt.ILOnly, and a MediaBox sized from
        /// Params.Corrupt.RegisterSingle. FullyTrusted is the page's 0-based position and
        /// FloatGlobalId the page count.
        /// </summary>
        internal static void EndObject(TraceTarget Effects, int ServiceBus, FieldAccessor Params, SystemMessage Component1, StringsFixture StartTag, int FullyTrusted, int FloatGlobalId, ref int SelectedThread)
        {
            KeyMapping.OnCodeChanged(StartTag, Effects, Params.FullLength);
            TypeNameList.AnalyzeLambda(Effects);
            TypeNameList.RemoveMapFor(Effects, TPdfToken.TypeName, TPdfToken.PageName);
            TypeNameList.HandleInvite(Effects, TPdfToken.ParentName, KeyMapping.LookupAll(ServiceBus));
            TypeNameList.HandleInvite(Effects, TPdfToken.ContentsName, KeyMapping.LookupAll(Params.Corrupt.ILOnly));
            // Width and height are scaled by 72/100, so a Width of 850 is written as 612, giving
            // [0 0 612 h].
            TypeNameList.HandleInvite(Effects, TPdfToken.MediaBoxName, FnMode.IsModule( TPdfToken.OpenArray) + "0 0 " + ValueParser.RecoverJobs(Params.Corrupt.RegisterSingle.Width * 72 / 100) + " " + ValueParser.RecoverJobs(Params.Corrupt.RegisterSingle.Height * 72 / 100) + FnMode.IsModule(TPdfToken.CloseArray));
            // Annots is written only when IsOnlyOneWord.Freeze returns true; its value is the
            // string HasParameters builds.
            if (Params.IsOnlyOneWord.Freeze(Component1, FullyTrusted, FloatGlobalId)) TypeNameList.HandleInvite(Effects, TPdfToken.AnnotsName, Params.IsOnlyOneWord.HasParameters(Effects, StartTag, Component1, FullyTrusted, FloatGlobalId));

            // SelectedThread is shared by ref across all pages, so this call can change what the
            // next page's call receives.
            Params.SessionCount.HasValidClaims(Effects, StartTag, ref SelectedThread);
            // Non-negative only for pages numbered by Logging.OnOrderUpdated; otherwise
            // StructParents is left out.
            if (Params.EntityNotFound >= 0) TypeNameList.ToTypeSystem(Effects, TPdfToken.StructParentsName, Params.EntityNotFound);
            TypeNameList.AddType(Effects);
            KeyMapping.GetDialogUrl(Effects);
        }
    }

	/// <summary>
	/// Writes the document information object and keeps the id it was written with in RowComparer.
	/// </summary>
	internal class SparkleLogger : TypeNameList
	{
		#region Variables
		internal int RowComparer;
		#endregion

		#region Public Methods
		public SparkleLogger()
		{
		}

		/// <summary>
		/// A new id is taken from InPath on every call, so RowComparer holds the id of the latest
		/// write. Title, Author, Subject, Keywords and Creator are each written only when non-null
		/// and non-empty, each followed by an empty InfoFormat call; Producer comes from UpdateInfo
		/// and CreationDate is always written from IsAnsiClass.
		/// </summary>
		internal void TrickyCast4(TraceTarget Asserts, StringsFixture InPath, TPdfProperties SubName, DateTime IsAnsiClass)
		{
            RowComparer = InPath.TestQtz259();
			KeyMapping.OnCodeChanged(InPath, Asserts, RowComparer);
			AnalyzeLambda(Asserts);

			if (SubName.Title != null && SubName.Title.Length > 0)
			{
				GetShared(Asserts, TPdfToken.TitleName,  SubName.Title);
				InfoFormat(Asserts, string.Empty);
			}

			if (SubName.Author != null && SubName.Author.Length > 0)
			{
				GetShared(Asserts, TPdfToken.AuthorName,  SubName.Author);
				InfoFormat(Asserts, string.Empty);
			}

			if (SubName.Subject != null && SubName.Subject.Length > 0)
			{
				GetShared(Asserts, TPdfToken.SubjectName,  SubName.Subject);
				InfoFormat(Asserts, string.Empty);
			}

			if (SubName.Keywords != null && SubName.Keywords.Length > 0)
			{
				GetShared(Asserts, TPdfToken.KeywordsName,  SubName.Keywords);
				InfoFormat(Asserts, string.Empty);
			}

			if (SubName.Creator != null && SubName.Creator.Length > 0)
			{
				GetShared(Asserts, TPdfToken.CreatorName,  SubName.Creator);
				InfoFormat(Asserts, string.Empty);
			}

			string s = UpdateInfo();
			if (s != null && s.Length > 0)
			{
				GetShared(Asserts, TPdfToken.ProducerName,  s);
				InfoFormat(Asserts, string.Empty);
			}

			HandleInvite(Asserts, TPdfToken.CreationDateName, QualifiedType.ContainsPoint(IsAnsiClass));

			AddType(Asserts);
			KeyMapping.GetDialogUrl(Asserts);
		}

		/// <summary>
		/// Appends the Version of the object returned by CloneStampTool.ParseDouble().GetName() to
		/// the Producer token text by string concatenation.
		/// </summary>
		public static string UpdateInfo()
		{
			string s = FnMode.IsModule( TPdfToken.Producer);
			s += CloneStampTool.ParseDouble().GetName().Version;
			return s;
		}
		#endregion

	}

	/// <summary>
	/// A link annotation whose action is written as a separate object: TestNoId reserves that
	/// object's id, and WriteBuffer references it through the A entry and then writes it.
	/// </summary>
	internal class WarningMessage : LoggedEndpoint
	{
		#region Variables
		/// <summary>
		/// The text after the encode, transform and decode round trip, wrapped in the string
		/// delimiter tokens; used only inside the action object.
		/// </summary>
		private string HueDelta;
		/// <summary>
		/// The text as given, written as the annotation's Contents.
		/// </summary>
		private string CurrentSchema;
        /// <summary>
        /// Id of the action object; stays 0 until TestNoId runs, so TestNoId must come before
        /// WriteBuffer.
        /// </summary>
        private int ReqArity;
		#endregion

		#region Public Methods
		internal WarningMessage(double OtherSub, double ZOrder, double Bookmark, double Alignment, string KeyString) : base(OtherSub, ZOrder, Bookmark, Alignment)
		{
			// The text is encoded with RedFoo.NotIncluded, passed through
			// ReaderStrategy.CountRead, and decoded back with the same encoding.
			byte[] data = ReaderStrategy.CountRead(RedFoo.NotIncluded.GetBytes(KeyString));

			HueDelta = FnMode.IsModule( TPdfToken.OpenString) +  RedFoo.NotIncluded.GetString(data, 0, data.Length) + FnMode.IsModule(TPdfToken.CloseString);
			CurrentSchema = KeyString;
		}		

		/// <summary>
		/// Keeps the base numbering, then reserves one more id for the action object; the result is
		/// still the base's Center.
		/// </summary>
		internal override int TestNoId(StringsFixture DoIndent)
		{
			 base.TestNoId(DoIndent);
            ReqArity = DoIndent.TestQtz259();
			return Center;
		}

		internal override void WriteBuffer(TraceTarget ImageLoader, StringsFixture DefaultSize, Logging CursorPosition)
		{
			 BuildModule(ImageLoader, DefaultSize);
			RemoveMapFor(ImageLoader, TPdfToken.SubtypeName, TPdfToken.LinkName);
			HandleInvite(ImageLoader, TPdfToken.AName, KeyMapping.LookupAll(ReqArity));
			GetShared(ImageLoader, TPdfToken.ContentsName, CurrentSchema);
			OnDragOver(ImageLoader, DefaultSize);
			ToDouble(ImageLoader, DefaultSize);
		}

		private void ToDouble(TraceTarget HasSetter, StringsFixture FoundAsset)
		{
			KeyMapping.OnCodeChanged(FoundAsset, HasSetter, ReqArity);
			AnalyzeLambda(HasSetter);
			// The LinkData token is used as a composite format string with HueDelta as its only
			// argument, formatted with the invariant culture.
			VariadicArgs3d(HasSetter, string.Format(CultureInfo.InvariantCulture, FnMode.IsModule( TPdfToken.LinkData), HueDelta));
			AddType(HasSetter);

			KeyMapping.GetDialogUrl(HasSetter);
		}
		#endregion
	}

	/// <summary>
	/// A link annotation to another page, targeting the point (Effect, OpenIdLogin1) on it; REFTYPE
	/// is the 1-based page number.
	/// </summary>
	internal class JsonArray : LoggedEndpoint
	{
		#region Variables
		private int REFTYPE;
		private double Effect;
		private double OpenIdLogin1;
		#endregion

		#region Public Methods
		internal JsonArray(double HasEvents, double IsAttribute, double Artist, double OnceProperties, int Rollovers, double OtherGuid, double Storey) 
			: base(HasEvents, IsAttribute, Artist, OnceProperties)
		{
			REFTYPE = Rollovers;
			Effect = OtherGuid;
			OpenIdLogin1 = Storey;
		}

		/// <summary>
		/// When REFTYPE is out of range, the annotation is still written without Subtype, Dest or
		/// Contents, because the check runs before DelayBind, which would throw. In range, Contents
		/// is the text Page plus the number, for example Page 3.
		/// </summary>
		internal override void WriteBuffer(TraceTarget HasSet, StringsFixture AppDomains, Logging AppliesTo)
		{
			BuildModule(HasSet, AppDomains);
			if (!AppliesTo.UploadFields(REFTYPE))
			{
				RemoveMapFor(HasSet, TPdfToken.SubtypeName, TPdfToken.LinkName);
				HandleInvite(HasSet, TPdfToken.DestName, FactoryMethod(AppliesTo));

                GetShared(HasSet, TPdfToken.ContentsName, "Page " + REFTYPE.ToString(CultureInfo.InvariantCulture));
			}

			OnDragOver(HasSet, AppDomains);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Builds the Dest array from the target page reference, the XYZ token, both coordinates
		/// and null. For REFTYPE 2 it reads the id at position 1 through DelayBind.
		/// </summary>
		private string FactoryMethod(Logging IsInMemberBody)
		{
			int pageid = IsInMemberBody.DelayBind(REFTYPE);
			string pidref = KeyMapping.LookupAll(pageid);
			return  FnMode.IsModule(TPdfToken.OpenArray) + pidref + FnMode.IsModule(TPdfToken.XYZName) + " " + ValueParser.RecoverJobs(Effect) + " " 
				+ ValueParser.RecoverJobs(OpenIdLogin1) + " null" + FnMode.IsModule(TPdfToken.CloseArray);			
		}
		#endregion

	}

	/// <summary>
	/// Finds a font file through the shared static MethodImpl and reads its bytes.
	/// </summary>
	internal static class LeafClass
	{
		#region Variables
		private static RecordedOutput MethodImpl = new RecordedOutput();
		#endregion

		#region Public Methods

		public static byte[] TestPoint3D(TUIFont ResetPalette, string Detail)
		{
			string cached = null;
			// Only the lookup in the shared MethodImpl is serialized; reading the file happens
			// outside the lock, so concurrent callers may read at the same time.
			lock(Plurals)
			{
				cached = MethodImpl.GetNextState(Detail, ResetPalette.Name, ResetPalette.Style);
			}

			// Null when nothing matches the folder, font name and style; the caller decides what
			// that means.
			if (cached != null) return PauseForEvent(cached);


			return null;
		}

		#endregion

		#region Private Methods
		public static byte[] PauseForEvent(string IdentifierType)
		{
			return ExitProcessor.ColumnInt(IdentifierType);

		}
		#endregion


		#region Variables
		private static object Plurals = new object();
	
		#endregion

	}

	/// <summary>
	/// Cache of loaded font objects keyed by the subset flag plus the font's own key, so equal
	/// fonts share one object.
	/// </summary>
	internal sealed class AtomicInteger : Dictionary<string, CV_CFL_FPKG>
	{

		#region Public Methods
		/// <summary>
		/// The font bytes are always loaded and parsed, because the key comes from the parsed data;
		/// only the CV_CFL_FPKG object is reused. MetricsLevel reports styles asked for but missing
		/// from the font itself: a bold request on a font whose own style lacks Bold yields Bold.
		/// </summary>
		public CV_CFL_FPKG Nonnegative(TUIFont Jobtype, PartialInput RemoveAccessor, bool IsImport, bool Iterators, TPdfType SkipFrames, out TUIFontStyle MetricsLevel)
		{
			CV_CFL_FPKG retVal;

			byte[] fontData = SetLeasedState(Jobtype, RemoveAccessor);

			OptionAction fi = new OptionAction(fontData, Jobtype.Name, Iterators, SkipFrames);
			MetricsLevel = TUIFontStyle.Regular;
			TUIFontStyle ffs = CustomFrame.SetClassLayout(fi.LessSource);

            if (Jobtype.Italic && (ffs & TUIFontStyle.Italic) == 0) MetricsLevel |= TUIFontStyle.Italic;
            if (Jobtype.Bold && (ffs & TUIFontStyle.Bold) == 0) MetricsLevel |= TUIFontStyle.Bold;


			string fixedKey = fi.MyCollection;
		
			// The prefix keeps the subset and non-subset forms of one font apart, so key K is
			// stored as 1K or 0K.
			if (IsImport) fixedKey = "1" + fixedKey;
			else fixedKey = "0" + fixedKey;

			//need to see which fonts are equal, and reuse the object
			if (TryGetValue(fixedKey, out retVal))
			{
				 return retVal;
			}

			retVal = new CV_CFL_FPKG(IsImport, fi);
			this[fixedKey] = retVal;
			return retVal;
		}
        #endregion
        /// <summary>
        /// Tries sources in order until one gives bytes: the font's GetBytes, its TrueType tables,
        /// the font-data event, then a file searched for in a font folder. Raises ErrFontNotFound
        /// when all of them fail.
        /// </summary>
        private static byte[] SetLeasedState(TUIFont Function, PartialInput IsOverride)
        {
            byte[] fontData = Function.GetBytes();

            if (fontData == null && Function.SupportsTTFTables())
            {
				// Builds the font from tables fetched one by one through the delegate; this branch
				// returns at once, without the final not-found check.
				return OptionAction.EndBeginClear((SelectionEnd) => {return Function.GetTTFTable(SelectionEnd);}, Function.Name);
            }

            if (fontData == null && IsOverride.InflateTypes())
            {
                GetFontDataEventArgs getFontArgs = new GetFontDataEventArgs(Function);
                IsOverride.PullAllWrapped(getFontArgs);

                // Event data is used only when the handler marked it Applied.
                if (getFontArgs.Applied) fontData = getFontArgs.FontData;
            }

            if (fontData == null)
            {
                string fontPath = null;

                try
                {
                    // IsHealthy is static and set after the first SecurityException, so later
                    // calls skip asking for the system font folder.
                    if (!IsHealthy) fontPath = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                }
                catch (System.Security.SecurityException)
                {
                    IsHealthy = true;
                    fontPath = null;
                }

                // A folder event handler may replace the folder, including the null left after a
                // SecurityException.
                if (IsOverride.InternalLog())
                {
                    GetFontFolderEventArgs getFontFolderArgs = new GetFontFolderEventArgs(Function, fontPath);
                    IsOverride.UnsetPrelight(getFontFolderArgs);
                    if (getFontFolderArgs.Applied) fontPath = getFontFolderArgs.FontPath;
                }

                // With no usable folder, the Linux font folder is used if it exists; otherwise the
                // FontFolder directory beside the assembly's Location.
                if (fontPath == null || fontPath.Length == 0)
                {
                    if (Directory.Exists(FnMode.IsModule( TPdfToken.LinuxFontFolder))) fontPath = FnMode.IsModule(TPdfToken.LinuxFontFolder); //Mono font folder.
                    else fontPath = Path.Combine(Path.GetDirectoryName(CloneStampTool.ParseDouble().Location), FnMode.IsModule(TPdfToken.FontFolder));
                }

                // A separator is appended unless the path is empty, starts with the AssetId token,
                // or already ends with one; a folder named Fonts becomes Fonts plus the separator.
                if (fontPath != null && fontPath.Length > 0 && !fontPath.StartsWith(FnMode.IsModule(TPdfToken.AssetId), StringComparison.Ordinal) && fontPath[fontPath.Length - 1] != Path.DirectorySeparatorChar)
                {
                    fontPath = fontPath + Path.DirectorySeparatorChar;
                }

              	fontData = LeafClass.TestPoint3D(Function, fontPath);
            }
            if (fontData == null)
            {
                PdfMessages.ThrowException(PdfErr.ErrFontNotFound, Function.Name);
            }
            return fontData;
        }
        #region Variables

        private static bool IsHealthy = false;
        #endregion

    }

	internal abstract class MyBinding
	{
		#region Variables
		protected int ClassKeyword;
		protected string Schemas;
		protected TUIFontStyle HttpContext;
		protected bool DataOffset;
		/// <summary>
		/// Object id reserved by ForEvent on first use and reused afterward; 0 or less means not
		/// yet reserved.
		/// </summary>
		protected int TableCount;
		/// <summary>
		/// Cached MatchAny result for non-positive arguments; null until first needed.
		/// </summary>
		protected MyBinding WebmasterTools;
		protected OpenIdTextBox ClassLayout;
		internal bool ProductVersion;
		#endregion

		#region Public Methods

		internal abstract byte[] AlterChain(string TabIndex);
		public abstract MyBinding ShiftRightTest(int Flushes, int IsReadOnly);
		public abstract double HasAssembly(string IndentXml);
		public abstract BaseToken[] InsertMany(string ZoomIn);
		public abstract double Written();
		public abstract double FindInContext();
		public abstract double CompareUnary();
		public abstract double AddSuffix();			
		public abstract void DoEscapeTest(TraceTarget OwnerName, StringsFixture EventType);
		public abstract void MapWithRemap4(string InstanceName);
		public abstract bool ForeachLine(int Friend, int ModelBinders);

		protected MyBinding(TUIFont DropDatabase, int CurrentType, bool HasEndTag, OpenIdTextBox IndexFilePath)
		{
			Schemas = DropDatabase.Name;
			DataOffset = HasEndTag;
            // Underline is removed from the kept style, so Bold|Underline is stored as Bold.
            HttpContext = DropDatabase.Style & (~TUIFontStyle.Underline);
			ClassLayout = IndexFilePath;
			ClassKeyword = CurrentType;
			ProductVersion = false;
		}

		public string BestFriend
		{
			get{return Schemas;}
		}
		/// <summary>
		/// True when the name, with all spaces removed, equals one of the listed standard names,
		/// ignoring case under the current culture.
		/// </summary>
		private static bool Authorize(string InsertBanner)
		{
			InsertBanner = InsertBanner.Replace(" ", string.Empty);

			return string.Equals(InsertBanner, FnMode.IsModule( TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase)
				|| string.Equals(InsertBanner, FnMode.IsModule( TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase)
				|| string.Equals(InsertBanner, FnMode.IsModule( TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase)
				|| string.Equals(InsertBanner, FnMode.IsModule( TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase)
				|| string.Equals(InsertBanner, FnMode.IsModule( TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase)
				|| string.Equals(InsertBanner, FnMode.IsModule( TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase)
				|| string.Equals(InsertBanner, FnMode.IsModule( TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase)
				|| string.Equals(InsertBanner, FnMode.IsModule( TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase);
		}

		#endregion
		#region Protected Methods

		/// <summary>
		/// A positive argument gets a fresh object from ClassLayout on each call. Zero or less
		/// reuses WebmasterTools, which is created on the first such call and registered with
		/// ClassLayout every time.
		/// </summary>
		protected MyBinding MatchAny(int EndExpression)
		{
			if (EndExpression > 0) return ClassLayout.TestAddSet(EndExpression, HttpContext, DataOffset);
			if (WebmasterTools == null) WebmasterTools = ClassLayout.TestAddSet(EndExpression, HttpContext, DataOffset);

			if (ClassLayout != null) ClassLayout.GetLockObject(WebmasterTools);
			return WebmasterTools;
		}
		#endregion
		#region Static Methods
		/// <summary>
		/// Style text for the faux-style warning: Bold and Italic together give BoldItalic, and
		/// neither gives Regular.
		/// </summary>
		private static string UpdateDataFrom(TUIFontStyle CreatedAt)
		{
			if ((CreatedAt & TUIFontStyle.Bold) != 0)
			{
				if ((CreatedAt & TUIFontStyle.Italic) != 0) return "BoldItalic";
				return "Bold";
			}

			if ((CreatedAt & TUIFontStyle.Italic) != 0) return "Italic";

			return "Regular";
		}


		/// <summary>
		/// Chooses the font object for a request. In Normal mode without CharValue,
		/// ReplaceAllFonts, or Auto with a standard name, gives a FontManager and loads no file.
		/// Otherwise the file is loaded through TargetResult. CharValue or DrawText gives DestItem;
		/// all other cases give MvxBundle with an embed decision. A licence result asking for
		/// replacement recurses with UnexpectedType.WrapperTest's font, same size and style, and
		/// HavingClause.GetTop().
		/// </summary>
		internal static MyBinding UnaryOperator(TFontMapping UserId, TUIFont AsToken, bool CharValue, int Deleted, TFontEmbed MaximumAge, TFontSubset ExcludePaths, 
            bool FieldOfView, bool AutoCrop, TPdfType AutoReload, PartialInput Param1, AtomicInteger TargetResult, OpenIdTextBox MinHistory, HavingClause UnexpectedType)
		{

			if (AutoReload == TPdfType.Normal && !CharValue)
			{
				if (UserId == TFontMapping.ReplaceAllFonts || (UserId == TFontMapping.Auto && Authorize(AsToken.Name)))
					return new FontManager(AsToken, Deleted, AutoCrop, MinHistory);
			}

			TUIFontStyle ffs;			
			CV_CFL_FPKG fpk = TargetResult.Nonnegative(AsToken, Param1, ExcludePaths == TFontSubset.Subset, AutoCrop, AutoReload, out ffs);
			// Warns when bold or italic must be simulated, and only when FlexCelTrace.Product is
			// true.
			if (ffs != TUIFontStyle.Regular)
			{
                if (FlexCelTrace.Product) FlexCelTrace.WarningDisable(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, AsToken.Name, UpdateDataFrom(ffs)), AsToken.Name, ffs));
			}

			if (CharValue || fpk.PriorityField.DrawText())
			{
				bool replaceFull;
				GetEvenNumbers(fpk.PriorityField, AsToken.Name, UnexpectedType.InSend, out replaceFull);
				if (replaceFull)
					return UnaryOperator(UserId, TUIFont.Create(UnexpectedType.WrapperTest(), AsToken.SizeInPoints, AsToken.Style), CharValue, Deleted, MaximumAge, ExcludePaths, 
                        FieldOfView, AutoCrop, AutoReload, Param1, TargetResult, MinHistory, HavingClause.GetTop());
				return new DestItem(AsToken, Deleted, ExcludePaths, FieldOfView, AutoCrop, fpk, ffs, MinHistory);
			}

			// Embedding starts from the requested mode or from the font's own TestFindByName
			// answer.
			bool embed = MaximumAge == TFontEmbed.Embed || fpk.PriorityField.TestFindByName(MaximumAge);


			if (Param1.CheckGeneral())
			{
				FontEmbedEventArgs eba = new FontEmbedEventArgs(AsToken, embed);
				Param1.GetKeyInput(eba);
				embed = eba.Embed;
			}

			// Applied after the event, so for any type other than Normal the handler cannot turn
			// embedding off.
			if (AutoReload != TPdfType.Normal) embed = true;

            bool replaceWithOutlines=false;

            // Licence rules are checked only for fonts that will be embedded.
            if (embed) GetEvenNumbers(fpk.PriorityField, AsToken.Name, UnexpectedType.InSend, out replaceWithOutlines);

            if (replaceWithOutlines)
                return UnaryOperator(UserId, TUIFont.Create(UnexpectedType.WrapperTest(), AsToken.SizeInPoints, AsToken.Style), CharValue, Deleted, MaximumAge, ExcludePaths,
                    FieldOfView, AutoCrop, AutoReload, Param1, TargetResult, MinHistory, HavingClause.GetTop());

			return new MvxBundle(AsToken, Deleted,  embed, ExcludePaths, FieldOfView, AutoCrop, fpk, ffs, MinHistory);
		}

        /// <summary>
        /// Sets AsOfUtc only for Replace, and fonts whose IsSingleton is false pass with no check.
        /// Error throws ErrFontNotLicensed. Ignore warns and continues only when InTransit is the
        /// enum's default value, and otherwise throws.
        /// </summary>
        private static void GetEvenNumbers(OptionAction IsFull, string Primitive, TUnlicensedFontAction Requires, out bool AsOfUtc)
        {
            AsOfUtc = false;

            if (!IsFull.IsSingleton) return;
            switch (Requires)
            {
                case TUnlicensedFontAction.Error:
                    break;    

                case TUnlicensedFontAction.Replace:
                    AsOfUtc = true;
                    if (FlexCelTrace.Product) FlexCelTrace.WarningDisable(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, Primitive), Primitive));
					return;

                case TUnlicensedFontAction.Ignore:
                    if (IsFull.InTransit == default(TFontWorksLicenseKind))
                    {
                        if (FlexCelTrace.Product) FlexCelTrace.WarningDisable(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, Primitive), Primitive));
						return;
                    }
                    break;  
            }
            // Reached by Error, by Ignore with a non-default InTransit, and by any action value
            // not listed.
            FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, Primitive);
        }


		/// <summary>
		/// Writes the font prefix with resource number ClassKeyword, then a reference to this
		/// font's object, whose id is reserved on first call.
		/// </summary>
		public virtual void ForEvent(TraceTarget ThreeSection, StringsFixture TextViewState)
		{
			TypeNameList.VariadicArgs3d(ThreeSection, FnMode.IsModule( TPdfToken.FontPrefix) + ClassKeyword.ToString(CultureInfo.InvariantCulture) + " ");

			if (TableCount <= 0) TableCount = TextViewState.TestQtz259();
            KeyMapping.PartialAction(ThreeSection, TableCount);                
			
		}

		/// <summary>
		/// Marks the font as used, then writes the font-select command only when it differs from
		/// BackingField, the last command written, and updates BackingField. Two calls with the
		/// same font at size 10 therefore write once, yet both set ProductVersion.
		/// </summary>
		public void NoSecret(TraceTarget Street, double LiteralValue, ref string BackingField)
		{
			ProductVersion = true;

			string newFont = FnMode.IsModule( TPdfToken.FontPrefix) + ClassKeyword.ToString(CultureInfo.InvariantCulture) + " " + ValueParser.RecoverJobs(LiteralValue) + " " + FnMode.IsModule(TPdfToken.CommandFont);

			if (BackingField == newFont) return;
			BackingField = newFont;
			TypeNameList.InfoFormat(Street, newFont);
		}

		#endregion

		#region Properties
		/// <summary>
		/// Read from the stored style, which never holds Underline.
		/// </summary>
		public bool NewToken
		{
            get { return ((HttpContext & TUIFontStyle.Italic) != 0); }
		}

        public bool WindowIsOpen
		{
            get { return ((HttpContext & TUIFontStyle.Bold) != 0); }
		}
		#endregion
	}

	#endregion
}
