/*
 * Forwards drawing, clipping, image, hyperlink, comment and tagging calls to the PdfWriter that
 * the constructor receives, adding little logic of its own. The clipping methods keep a flag and
 * the last intersected rectangle. A clip is later undone by restoring and then re-saving the
 * writer's graphics state, so a SaveState must already be on the writer's stack before any clip is
 * applied. Tagging calls do nothing when the tag mode is Off. Otherwise they number marked content
 * with a running counter that WithOptions resets to zero. AnalysisMode hands out stable, prefixed
 * "clip" names for distinct keys, numbered in the order they are first seen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;


namespace FlexCel.Render
{
	internal class WhereQualifier : GroupBy
	{
		#region Privates

		/// <summary>
		/// Writer that receives every forwarded call; it is assigned only in the constructor.
		/// </summary>
		private PdfWriter CurrentChunk;
		/// <summary>
		/// True while a clip set through this class is active, so that AddUrlAcl and ExecuteActions
		/// know a RestoreState is needed to drop it.
		/// </summary>
		private bool LineFeed;
		private TUIBrush StringValue;
		private TUIBrush IsConfirmed;
        private TUIPen Macros;
		/// <summary>
		/// Rectangle last intersected by AddUrlAcl. It is set back to Empty by any other clip or by
		/// a reset, so only a repeat of that exact rectangle is skipped.
		/// </summary>
		private TUIRectangle TokenizeOnly = TUIRectangle.Empty;

		private readonly TTagMode Extension;
		private EntityResolver MessageNumber;

		/// <summary>
		/// Next marked-content id. It starts at 0 and is incremented by each numbered tag.
		/// </summary>
		private int NonceLength;
        /// <summary>
        /// Holds per-index offsets written by OnGotFocus.
        /// </summary>
        private MyEnum ClassMeta = new MyEnum();
		#endregion

		#region Constructors
        internal WhereQualifier(PdfWriter Max, TTagMode OtherBitOper, EntityResolver CallbackStyle)
        {
            CurrentChunk = Max;
            Extension = OtherBitOper;
            MessageNumber = CallbackStyle;
        }

		#endregion

		#region Overrides
        /// <summary>
        /// Creates a black brush, a white brush and a black pen. BitwiseOr disposes these and sets
        /// them back to null.
        /// </summary>
        public void GetJobKeys()
		{
			StringValue = TUISolidBrush.Create(Colors.Black);
			IsConfirmed = TUISolidBrush.Create(Colors.White);
			Macros = TUIPen.Create(Colors.Black);
        }

        public void BitwiseOr()
		{
			if (StringValue != null) StringValue.Dispose();
			StringValue = null;

			if (IsConfirmed != null) IsConfirmed.Dispose();
			IsConfirmed = null;

            if (Macros != null) Macros.Dispose();
            Macros = null;
		}

        /// <summary>
        /// The multiplier is 1, so the rectangle is the paper size in the same units with its
        /// origin at 0,0; for example, width 612 and height 792 give (0,0,612,792).
        /// </summary>
        public static TUIRectangle CustomMarshal2(TPaperDimensions TextArtifacts)
		{
			double mult = 1; // pt/px
			double scale = mult;
			return new TUIRectangle(0, 0, TextArtifacts.Width * mult, TextArtifacts.Height * scale);
        }

		public TUIRectangle Location
		{
			get
			{
                return CustomMarshal2(CurrentChunk.PageSize);
			}
		}

        public void UpdateReserved(double Ranges, double PreferedFont, double LiteralContent)
        {
            CurrentChunk.Rotate(Ranges, PreferedFont, LiteralContent);
		}

        public void TestComparing(double ConcatenationString, double RestoreMaximized)
        {
            CurrentChunk.ScaleBy(ConcatenationString, RestoreMaximized);
		}

        public TPointF GetLastError(TPointF AttributeId)
        {
            return CurrentChunk.Transform(AttributeId);
		}

        public TPointF TestAllNulls(TPointF ColumnValue, Double[] PrintImg)
        {
            return CurrentChunk.Transform(ColumnValue, PrintImg);
		}

        public void FindIdProperty()
		{
            CurrentChunk.SaveState();
		}

        public void SetWithBuffer()
		{
            CurrentChunk.RestoreState();
		}

        public Double[] Indexer()
		{
            return CurrentChunk.GetMatrix();
		}

        /// <summary>
        /// Draws the text at (DataProvider, Value). When Nim is true, it moves DataProvider right
        /// by the measured width so that the next run starts where this one ended; for example, x =
        /// 100 and a width of 30 leave x at 130.
        /// </summary>
        public void SetUnchecked(UrlStatus Request, TUIFont IpCount, TUITextDecoration GroupOption, TUIBrush Iscop, ref Double DataProvider, Double Value, Boolean Nim, Double LightColor, MockRealm Trigger)
        {
            CurrentChunk.DrawString((string)Request.ResponseStream, IpCount, GroupOption, Iscop, DataProvider, Value);

            if (Nim) DataProvider += AmbiguousType(Request, IpCount, new TPointF(DataProvider, Value), Trigger).Width;
		}


        /// <summary>
        /// Works like SetUnchecked but uses the writer overload that takes both a pen and a brush.
        /// </summary>
        public void WriteMembers(UrlStatus Op, TUIFont Text, TUITextDecoration ListOpenPrecatComment, TUIPen ByAct, TUIBrush Pen, ref Double IsHidden, Double Out, Boolean ImplodeAdd, Double Resolution, MockRealm Lines)
        {
            CurrentChunk.DrawString((string)Op.ResponseStream, Text, ListOpenPrecatComment, ByAct, Pen, IsHidden, Out);

            if (ImplodeAdd) IsHidden += AmbiguousType(Op, Text, new TPointF(IsHidden, Out), Lines).Width;
        }

        /// <summary>
        /// Returns the input unchanged; the reading order is not used.
        /// </summary>
        public Double ToBigInt(Double Blink, TFlxReadingOrder TextSource)
		{
			return Blink;
		}

        /// <summary>
        /// Only the text and font affect the result; the point and the last argument are ignored.
        /// </summary>
        public TUISize AmbiguousType(UrlStatus AssemblyVersion, TUIFont Points, TPointF OptionChildProperties, MockRealm VarGUID)
        {
            return CurrentChunk.MeasureString((string)AssemblyVersion.ResponseStream, Points);
		}

        /// <summary>
        /// For null or empty text, measures UrlStatus.Loaded with the same font and then sets the
        /// width to 0, so the caller still gets that measured height.
        /// </summary>
        public TUISize TryGetResult(UrlStatus Has, TUIFont OPIds, MockRealm MTools)
		{
			if (Has.ResponseStream == null || Has.ResponseStream.Length == 0)
			{
                TUISize s = TestCtor(UrlStatus.Loaded, OPIds, MTools);
				s.Width = 0;
				return s;
			}

            return TestCtor(Has, OPIds, MTools);
		}

        public TUISize TestCtor(UrlStatus Code2, TUIFont LookupId, MockRealm LogMsg)
        {
            return CurrentChunk.MeasureString((string)Code2.ResponseStream, LookupId);
		}

        public Double Optional(TUIFont IntVal)
        {
            return CurrentChunk.FontDescent(IntVal);
		}

        public Double Array2(TUIFont Query)
        {
            return CurrentChunk.FontLinespacing(Query);
		}

        /// <summary>
        /// A null pen means there is nothing to stroke, so the call is skipped without error.
        /// </summary>
        public void InsertMany(TUIPen Force, TPointF[] Payment)
        {
            if (Force == null) return;

            CurrentChunk.DrawLines(Force, Payment);
		}

        /// <summary>
        /// A null brush skips the fill.
        /// </summary>
        public void TrimFragment(TUIBrush Opt, TUIRectangle Indent)
        {
            if (Opt == null) return;

            CurrentChunk.FillRectangle(Opt, Indent.X, Indent.Y, Indent.Width, Indent.Height);
		}

        /// <summary>
        /// With clipping style None, the rectangle is filled. Otherwise it becomes a clip, inverted
        /// when the style is Exclude, and the clip is marked active with no remembered rectangle,
        /// so the next ExecuteActions or AddUrlAcl will restore state.
        /// </summary>
        public void IsOverridden(TUIBrush Regex, TUIRectangle ExecuteId, TClippingStyle Fingerprint)
        {
            if (Regex == null) return;

            if (Fingerprint == TClippingStyle.None)
            {
                CurrentChunk.FillRectangle(Regex, ExecuteId.X, ExecuteId.Y, ExecuteId.Width, ExecuteId.Height);
            }
            else
            {
                if (Regex != null)
                {
                    CurrentChunk.ClipRectangle(ExecuteId.X, ExecuteId.Y, ExecuteId.Width, ExecuteId.Height, Fingerprint == TClippingStyle.Exclude);
                    FindActions(true, TUIRectangle.Empty);
                }
            }
        }

        public void WaitForResult(TUIBrush Recurse, Double Fault, Double StringExpression, Double Web, Double Old)
        {
            if (Recurse == null) return;

            CurrentChunk.FillRectangle(Recurse, Fault, StringExpression, Web, Old);
        }

        /// <summary>
        /// A null pen skips the outline.
        /// </summary>
        public void ToCookie(TUIPen EntityDef, Double EntityOrder, Double StatusMessage, Double Explicit, Double LastEvalAttempt)
        {
            if (EntityDef == null) return;

            CurrentChunk.DrawRectangle(EntityDef, EntityOrder, StatusMessage, Explicit, LastEvalAttempt);
		}

        /// <summary>
        /// Passes the pen and brush to the writer without null checks of its own.
        /// </summary>
        public void TransformUri(TUIPen SectionName, TUIBrush OptionKeys, Double Items, Double Social, Double Destination, Double Url)
        {
            CurrentChunk.DrawAndFillRectangle(SectionName, OptionKeys, Items, Social, Destination, Url);
		}

        /// <summary>
        /// AdditionalDots calls BitNotTest, which calls SetTabLabel; each step wraps the single
        /// point array as a one-path set.
        /// </summary>
        public void AdditionalDots(TUIPen TraceReporterImpl, TUIBrush LhsList, TPointF[] InsertTo)
        {
            BitNotTest(TraceReporterImpl, LhsList, InsertTo, TClippingStyle.None);
		}

        public void BitNotTest(TUIPen ThirdPart, TUIBrush LogicError, TPointF[] LogSettings, TClippingStyle NextCol)
        {
            SetTabLabel(ThirdPart, LogicError, new TPointF[][] { LogSettings }, NextCol);
		}
        /// <summary>
        /// In clip mode, a null brush means no clip is applied and the clip state stays unchanged.
        /// </summary>
        public void SetTabLabel(TUIPen Cols, TUIBrush Rows, TPointF[][] Stream, TClippingStyle Rule)
        {
            if (Rule == TClippingStyle.None)
            {
                CurrentChunk.DrawAndFillMultiBeziers(Cols, Rows, Stream);
            }
            else
            {
                if (Rows != null)
                {
                    CurrentChunk.ClipMultiBeziers(Rule == TClippingStyle.Exclude, Stream);
                    FindActions(true, TUIRectangle.Empty);
                }
            }
        }
        public void TestGetOptions(TUIPen Par, TUIBrush Amount, TPointF[] Clear)
        {
            WriteElements(Par, Amount, Clear, TClippingStyle.None);
		}

        /// <summary>
        /// Same pattern as SetTabLabel, but applied to a single polygon.
        /// </summary>
        public void WriteElements(TUIPen ValueComp, TUIBrush MinPos, TPointF[] Before, TClippingStyle Size)
        {
            if (Size == TClippingStyle.None)
            {
                CurrentChunk.DrawAndFillPolygon(ValueComp, MinPos, Before);
            }
            else
            {
                if (MinPos != null)
                {
                    CurrentChunk.ClipPolygon(Before, Size == TClippingStyle.Exclude);
                    FindActions(true, TUIRectangle.Empty);
                }
            }
        }

        /// <summary>
        /// Skips images whose target width or height rounds to zero or less; for example, a width
        /// of 0.4 converts to 0 and nothing is drawn.
        /// </summary>
        public void AppendAction(TUIImage AutoNumberTriggerSort, TUIRectangle FilterVal, TUIRectangle Tester, Int64 Configuration, Int32 Start, Int32 DetectTest, Int32 StopTimerId, TUIColor ButtonName, Stream Id)
        {
			if (Convert.ToInt32(Tester.Width) <= 0 || Convert.ToInt32(Tester.Height) <= 0) return;

            // Seg becomes true when any crop or adjustment argument differs from its neutral
            // value: 0, 0x10000, 0, or an empty colour.
            Boolean Seg = Start != 0 || DetectTest != 0x10000 || StopTimerId != 0 || ButtonName != TUIColor.Empty;

			// A non-JPEG image with a Configuration other than -1 also forces processing.
			Seg = Seg || (AutoNumberTriggerSort.RawFormat != TXlsImgType.Jpeg && Configuration != unchecked(-1));
            // With no processing needed and a source rectangle that covers the whole image from
            // the origin, the original image and stream are drawn directly.
            if (!Seg && Tester.Top == 0 && Tester.Left == 0 && Tester.Width == AutoNumberTriggerSort.Width && Tester.Height == AutoNumberTriggerSort.Height)
            {
                CurrentChunk.DrawImage(AutoNumberTriggerSort, FilterVal, Id, Configuration, AutoNumberTriggerSort.RawFormat == TXlsImgType.Jpeg);
                return;
			}

            // TestSize builds a derived image, which the using block disposes after drawing. A
            // null result falls back to the original image.
            using (TUIImage im = AutoNumberTriggerSort.TestSize(Tester, Configuration, Start, DetectTest, StopTimerId, ButtonName, Seg))
            {
                if (im == null)
                {
                    CurrentChunk.DrawImage(AutoNumberTriggerSort, FilterVal, Id, Configuration, AutoNumberTriggerSort.RawFormat == TXlsImgType.Jpeg);
                    return;
                }

                bool isJpeg = AutoNumberTriggerSort.RawFormat == TXlsImgType.Jpeg;

                // The derived image is drawn with no stream and -1 in place of Configuration,
                // keeping the original's JPEG flag.
                CurrentChunk.DrawImage(im, FilterVal, (Stream)null, -1, isJpeg);
           }
        }


		
		public void GetJsonText(TUIPen IntPoint, Double SectionDef, Double Line, Double SourceVersion, Double PrecompJump)
		{
            // A null pen skips the line.
            if (IntPoint == null) return;

			CurrentChunk.DrawLine(IntPoint, SectionDef, Line, SourceVersion, PrecompJump);
		}

		/// <summary>
		/// Records whether a clip is active and which rectangle, if any, AddUrlAcl last applied.
		/// </summary>
		private void FindActions(Boolean Retriable, TUIRectangle SelectionName)
		{
			LineFeed = Retriable;
			TokenizeOnly = SelectionName;
		}

        /// <summary>
        /// Intersects the clip without remembering the rectangle, so a later AddUrlAcl is never
        /// skipped as a duplicate.
        /// </summary>
        public void CreateRouteUrl(TUIRectangle ProfileName)
        {
            CurrentChunk.IntersectClipRegion(ProfileName);
			FindActions(true, TUIRectangle.Empty);
		}

        /// <summary>
        /// Returns early when the same non-empty rectangle is already the clip. Otherwise, if a
        /// clip is active, restore and re-save drop it first, so the new rectangle replaces the old
        /// clip instead of narrowing it.
        /// </summary>
        public void AddUrlAcl(TUIRectangle FinalOptions)
        {
            if (TokenizeOnly != TUIRectangle.Empty && TokenizeOnly == FinalOptions) return;
            if (LineFeed)
            {
                CurrentChunk.RestoreState();
                CurrentChunk.SaveState();
            }

            CurrentChunk.IntersectClipRegion(FinalOptions);
			FindActions(true, FinalOptions);
		}

        /// <summary>
        /// Drops any active clip by restoring and re-saving, then clears the flag and the
        /// remembered rectangle.
        /// </summary>
        public void ExecuteActions()
        {
            if (LineFeed == false) return;
            CurrentChunk.RestoreState();
            CurrentChunk.SaveState();
            FindActions(false, TUIRectangle.Empty);
		}

        /// <summary>
        /// Same effect as FindIdProperty; callers pair it with IsClosureType.
        /// </summary>
        public void TestInt64Shell()
        {
            CurrentChunk.SaveState();
		}

        public void IsClosureType()
        {
            CurrentChunk.RestoreState();
		}

        /// <summary>
        /// A FormatException from the writer is swallowed, so drawing continues. It is reported to
        /// FlexCelTrace only when NoConflicts is true.
        /// </summary>
        public void GetPrevNode(Double After, Double Max, Double Extractbits, Double TimeFor, String The, String SectionIndexes)
        {
			try
			{
                CurrentChunk.Hyperlink(After, Max, Extractbits, TimeFor, The);
			}
			catch (FormatException ex)
			{
				if (FlexCelTrace.NoConflicts) FlexCelTrace.NodeStart(new TMalformedUrlError(ex.Message, The));
			}
		}

        public void WriteValues(Double OldValue, Double Pos, Double Member, Double StringJsonMeta, Int32 AttributeID, Double Reason, Double TargetAddress)
        {
            CurrentChunk.Hyperlink(OldValue, Pos, Member, StringJsonMeta, AttributeID, Reason, TargetAddress);
		}

        /// <summary>
        /// Every comment uses the shared Int64Null appearance.
        /// </summary>
        public void Compound(Double Constructor, Double LineNumber, Double LookupOptions, Double LineOffset, String OlapProperties)
		{
            CurrentChunk.Comment(Constructor, LineNumber, LookupOptions, LineOffset, OlapProperties, Int64Null);
		}

        /// <summary>
        /// Square comment, Note icon, 0.0, white and black, shared by all Compound calls.
        /// </summary>
        static readonly TPdfCommentProperties Int64Null = new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0.0d, Colors.White, Colors.Black);

        /// <summary>
        /// Opens a "P" tag under the current id, passes the two ints and that id to the resolver
        /// when one is set, and then consumes the id.
        /// </summary>
        public void OnDomainUnload(Int32 First, Int32 Same)
        {
			if (Extension == TTagMode.Off) return;

            CurrentChunk.TagContentBegin("P", NonceLength);
            if (MessageNumber != null) MessageNumber.PageCancelled(First, Same, NonceLength);
			NonceLength++;
		}

        public void AddTagSet(LevelsDialog Type, String Address)
        {
			if (Extension == TTagMode.Off) return;

			// Lpart and ValidateServer take their tag name from MySqlDialect.PrintByteArray,
			// notify the resolver and consume an id. MetaInfo opens "P" and consumes an id without
			// notifying. The remaining listed cases open Artifact tags with id -1 and consume no
			// id. Any other value opens nothing.
			switch (Type)
			{
				case LevelsDialog.Lpart:
                    CurrentChunk.TagContentBegin(MySqlDialect.PrintByteArray(Type), NonceLength);
					if (MessageNumber != null) MessageNumber.TrimEnd(NonceLength, Address, Type);
					NonceLength++;
					return;

                case LevelsDialog.OnNext:
                    CurrentChunk.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					return;

                case LevelsDialog.ResponseBytes:
                    CurrentChunk.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
					return;

                case LevelsDialog.MetaInfo:
                    CurrentChunk.TagContentBegin("P", NonceLength);
					NonceLength++;
					return;

                case LevelsDialog.ValidateServer:
                    CurrentChunk.TagContentBegin(MySqlDialect.PrintByteArray(Type), NonceLength);
					if (MessageNumber != null) MessageNumber.TrimEnd(NonceLength, Address, Type);
					NonceLength++;
					return;

                case LevelsDialog.Credential:
                    CurrentChunk.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					return;

                case LevelsDialog.Parse64:
                    CurrentChunk.TagContentBegin("Artifact", -1, "/Attached[/Left]/Subtype/Header/Type/Pagination");
					return;

                case LevelsDialog.Repository:
                    CurrentChunk.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					return;
			}
		}

		/// <summary>
		/// Closes the most recently opened tag; it is meant to follow OnDomainUnload or AddTagSet.
		/// </summary>
		public void ReadFor()
		{
			if (Extension == TTagMode.Off) return;
            CurrentChunk.TagContentEnd();
		}
		#endregion

        /// <summary>
        /// Resets the counter so that the next numbered tag gets id 0.
        /// </summary>
        public void WithOptions()
		{
			NonceLength = 0;
		}

        /// <summary>
        /// Index 0 also stores AllColumns in OnStopped. Each index records NonceLength minus
        /// AllColumns; for example, 12 and 5 store 7.
        /// </summary>
        public void OnGotFocus(Int32 ValuesCount, Int32 AllColumns)
        {
			if (Extension == TTagMode.Off) return; 

			if (ValuesCount == 0) ClassMeta.OnStopped = AllColumns;
			ClassMeta[ValuesCount] = NonceLength - AllColumns;
		}

		#region Properties

		public int ExpirationTime
		{
			get
			{
				return NonceLength;
			}
		}

		public TUIBrush LeftExpression
		{
			get { return StringValue;}
		}


        public TUIBrush ModeKind
		{
			get { return IsConfirmed;}
		}

        public TUIPen IgnoreProxy
		{
            get { return Macros; }
        }

		#endregion

		/// <summary>
		/// Always false.
		/// </summary>
		public bool CommitPosition
		{

			get
			{
				return false;
			}
		}

	}

    /// <summary>
    /// Pairs an int with a double array; it has no behaviour of its own.
    /// </summary>
    internal struct JoinConfig
    {
        public Int32 IOError; public Double[] RequestCodec;
        public JoinConfig(Int32 Symbols, Double[] PosValue)
        {
            IOError = Symbols;
            RequestCodec = PosValue;
        }
    }	

	internal class AnalysisMode
	{
		internal AnalysisMode(string AssetOption)
		{
			// A null prefix becomes an empty string, so names are never prefixed with null.
			if (AssetOption == null) { CaModified = "";	return; }
            CaModified = AssetOption;
        }

		#region Privates
        string CaModified;
        /// <summary>
        /// Maps each key to its 1-based number. The list below keeps keys in first-seen order, so a
        /// key's list index is its number minus one.
        /// </summary>
        Dictionary<UrlNewTarget, int> Stream = new Dictionary<UrlNewTarget, int>();
        List<UrlNewTarget> Iscarded = new List<UrlNewTarget>();
        #endregion

		#region Internal

        /// <summary>
        /// A key that has been seen before gets its stored number back. A new key is appended and
        /// takes the new count as its number. With prefix "F", keys A, B, A give "Fclip01",
        /// "Fclip02", "Fclip01".
        /// </summary>
        internal string OnAnyFailure(UrlNewTarget LeftProps)
        {
			int n;
			if (Stream.TryGetValue(LeftProps, out n))
			{
				return WriteSpecials(n);
			}
			Iscarded.Add(LeftProps);
			Stream[LeftProps] = Iscarded.Count;
			return WriteSpecials(Iscarded.Count);
		}


        /// <summary>
        /// Pads the number to at least two digits using invariant culture; 7 gives "clip07" and 100
        /// gives "clip100".
        /// </summary>
        public string WriteSpecials(Int32 ClassElement)
		{
			//Should be names that are unlikely to collide with user defined names
		    return CaModified + "clip" + ClassElement.ToString("00", CultureInfo.InvariantCulture);
		}
		#endregion

		#region Properties
        /// <summary>
        /// Number of distinct keys named so far.
        /// </summary>
        public int PreviousTool
		{
			get { return Iscarded.Count; }
		}

        /// <summary>
        /// The index is zero-based, so entry 0 is the key named with number 01.
        /// </summary>
        public UrlNewTarget this[int DetailLevel]
		{
			get {return Iscarded[DetailLevel];}
		}
		#endregion
	}
}
