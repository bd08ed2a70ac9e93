/*
 * Adapts a PdfWriter to a drawing-surface interface. Most methods forward their arguments to the
 * writer, and many skip the call when the pen or brush is null. Clipping methods record whether a
 * clip is active and which rectangle set it. This lets a new clip undo the old one by restoring
 * the saved graphics state instead of intersecting again. In Full tag mode, content is wrapped in
 * tagged blocks numbered by a counter that Logical3 resets. Images are passed through untouched
 * when no change is asked for, and rebuilt otherwise.
 */
using System;
using FlexCel.Core;
using FlexCel.Pdf;
namespace FlexCel.Render
{
	internal class WeirdEndPoint : GuidGenerator
	{
		/// <summary>
		/// Rectangle applied by the last LongMinValue clip. It is Empty when the active clip came
		/// from another method or was dropped, so LongMinValue never skips on it.
		/// </summary>
		private TUIRectangle FirstWindows = TUIRectangle.Empty;

		private PdfWriter TheTuple;
		/// <summary>
		/// True while a clip applied since the last restore is in effect. The next clip change must
		/// then restore the writer state to remove it first.
		/// </summary>
		private bool Setupv1;
		private TUIBrush Ranges;
		private TUIBrush EventsXml;
		private TUIPen StartNode;
		/// <summary>
		/// Number handed to the next tagged block, and advanced after each one that uses it.
		/// </summary>
		private int DefaultRadius2;
		/// <summary>
		/// Every tagging method returns at once unless this is TTagMode.Full.
		/// </summary>
		private readonly TTagMode TestScopes;
		private TypeMapFactory Escape;
		/// <summary>
		/// Shared appearance for every comment written by NoEndComment: a square note built with
		/// white and black colors.
		/// </summary>
		private static readonly TPdfCommentProperties IteratorScopes = new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);

		private JProperty AllSpec = new JProperty();

		internal WeirdEndPoint(PdfWriter AccountKey, TTagMode Caching, TypeMapFactory HttpSession)
		{
			TheTuple = AccountKey;
			TestScopes = Caching;
			Escape = HttpSession;
		}

		/// <summary>
		/// Creates the brush and pen objects returned by the properties at the end. Until this runs
		/// those properties return null.
		/// </summary>
		public void FindToken()
		{
			Ranges = TUISolidBrush.Create(Colors.Black);
			EventsXml = TUISolidBrush.Create(Colors.White);
			StartNode = TUIPen.Create(Colors.Black);

		}

		/// <summary>
		/// Each object is set to null after disposal, so calling this twice, or before FindToken,
		/// disposes nothing twice.
		/// </summary>
		public void DispatchTo()
		{
			if (Ranges != null) Ranges.Dispose();
			Ranges = null;

			if (EventsXml != null) EventsXml.Dispose();
			EventsXml = null;

			if (StartNode != null) StartNode.Dispose();
			StartNode = null;

		}

		/// <summary>
		/// The scale is fixed at 1, so the result is the paper size placed at the origin. For
		/// example, a 595 by 842 page gives (0, 0, 595, 842).
		/// </summary>
		public static TUIRectangle FreeLibrary(TPaperDimensions Longitude)
		{
			double Scale = 1;
			double ScaleY = Scale;
			return new TUIRectangle(0, 0, Longitude.Width * Scale, Longitude.Height * ScaleY);
		}

		public TUIRectangle Navigate
		{
			get
			{
				return FreeLibrary(TheTuple.PageSize);
			}
		}

		public void TrueAndFalse(double ParseUseMaster, double TagCacheData, double StartTags)
		{
			TheTuple.Rotate(ParseUseMaster, TagCacheData, StartTags);
		}

		public void PutIfAbsent(double LightColor, double ChannelType)
		{
			TheTuple.ScaleBy(LightColor, ChannelType);
		}

		public TPointF MatchEvaluator(TPointF LogEvent)
		{
			return TheTuple.Transform(LogEvent);
		}

		public void TestQueryNotIn()
		{
			TheTuple.SaveState();
		}

		public void SimpleEdit1()
		{
			TheTuple.RestoreState();
		}

		public double[] CreateSeed()
		{
			return TheTuple.GetMatrix();
		}

		public void GetTagsFull(string ShouldShow, TUIFont KeyString, TUIBrush AllFolders, double ShowHelp, double IncludeNdc,
		TFlxReadingOrder IsCData)
		{
			TheTuple.DrawString(ShouldShow, KeyString, AllFolders, ShowHelp, IncludeNdc);
		}

		public void StringAndNull(string AllowDocking, TUIFont AcceptWildcard, TUIPen TotalAmount, TUIBrush Predecessors, double PhotoId, double Localities,
		TFlxReadingOrder Namespaces)
		{
			TheTuple.DrawString(AllowDocking, AcceptWildcard, TotalAmount, Predecessors, PhotoId, Localities);

		}

		public TUISize OnPrepared(string VerticalOffset, TUIFont CastType, TPointF ParentControls)
		{
			return TheTuple.MeasureString(VerticalOffset, CastType);
		}

		/// <summary>
		/// For empty or null text, "Mg" is measured so the height is a real line height, while the
		/// width is forced to 0.
		/// </summary>
		public TUISize GetSqlName(string PreRequest, TUIFont CatchType)
		{
			if (PreRequest == null || PreRequest.Length == 0)
			{
				TUISize S = ReadLineInfo("Mg", CatchType);
				S.Width = 0;
				return S;
			}
			return ReadLineInfo(PreRequest, CatchType);
		}

		public TUISize ReadLineInfo(string ExampleText, TUIFont IsPrimary)
		{
			return TheTuple.MeasureString(ExampleText, IsPrimary);
		}

		public double TwoPartial(TUIFont UnderlyingType)
		{
			return TheTuple.FontDescent(UnderlyingType);
		}

		public double MapAliases(TUIFont Integer)
		{
			return TheTuple.FontLinespacing(Integer);
		}


		public void AddExtension(TUIPen CachedChunks, TPointF[] ToolItem)
		{
			if (CachedChunks == null) return;
			TheTuple.DrawLines(CachedChunks, ToolItem);
		}



		public void CanInlineInto(TUIBrush HasInput, TUIRectangle OptAttributes)
		{
			if (HasInput == null) return;
			TheTuple.FillRectangle(HasInput, OptAttributes.X, OptAttributes.Y, OptAttributes.Width, OptAttributes.Height);
		}


		/// <summary>
		/// With None the rectangle is filled. Any other style clips to it instead, with Exclude
		/// keeping the outside. The clip is then marked active with no remembered rectangle.
		/// </summary>
		public void ScrollToLine(TUIBrush InternalId, TUIRectangle IsCompiling, TClippingStyle AreaUrl)
		{
			if (InternalId == null) return;
			switch (AreaUrl)
			{
				case TClippingStyle.None:
					TheTuple.FillRectangle(InternalId, IsCompiling.X, IsCompiling.Y, IsCompiling.Width, IsCompiling.Height);
					break;

				default:
					if (InternalId != null)
					{
						TheTuple.ClipRectangle(IsCompiling.X, IsCompiling.Y, IsCompiling.Width, IsCompiling.Height, AreaUrl == TClippingStyle.Exclude);
						LineDown2(true, TUIRectangle.Empty);
					}
					break;
			}
		}


		public void CheckedResolve(TUIBrush StepRanges, double Dashes, double WindowTitle, double ResponseNonce, double BucketColumn)
		{
			if (StepRanges == null) return;
			TheTuple.FillRectangle(StepRanges, Dashes, WindowTitle, ResponseNonce, BucketColumn);
		}


		public void SetServiceName(TUIPen IsCompound, double LParToken, double AcceptUrl, double AutoIndexId, double TimeLocked)
		{
			if (IsCompound == null) return;
			TheTuple.DrawRectangle(IsCompound, LParToken, AcceptUrl, AutoIndexId, TimeLocked);
		}

		public void HandleRequest(TUIPen Scalar, TUIBrush ForumId, double Checksum, double InternalTcpIp,
		double ExcludedDates, double Aliases)
		{
			TheTuple.DrawAndFillRectangle(Scalar, ForumId, Checksum, InternalTcpIp, ExcludedDates, Aliases);
		}

		public void CreateLayout(TUIPen HasAwait, TUIBrush InMemorySize, TPointF[] ReadSymbols)
		{
			ConstructUri(HasAwait, InMemorySize, ReadSymbols, TClippingStyle.None);
		}

		/// <summary>
		/// With None the curves are stroked and filled. Otherwise they become a clip path, but only
		/// when a brush is given, and the clip is marked active.
		/// </summary>
		public void ConstructUri(TUIPen ChainIndex, TUIBrush TraceLog, TPointF[] TargetKeyword, TClippingStyle DataTokens)
		{
			switch (DataTokens)
			{
				case TClippingStyle.None:
					TheTuple.DrawAndFillBeziers(ChainIndex, TraceLog, TargetKeyword);
					break;

				default:
					if (TraceLog != null)
					{
						TheTuple.ClipBeziers(TargetKeyword, DataTokens == TClippingStyle.Exclude);
						LineDown2(true, TUIRectangle.Empty);
					}
					break;
			}
		}

		public void TestBookmark(TUIPen LocalFileName, TUIBrush MessageCounter, TPointF[] IsPublished)
		{
			WrapAccessor(LocalFileName, MessageCounter, IsPublished, TClippingStyle.None);
		}

		/// <summary>
		/// Same scheme as ConstructUri, applied to a polygon.
		/// </summary>
		public void WrapAccessor(TUIPen CanUndo, TUIBrush IsCheckable, TPointF[] Permissions, TClippingStyle HasEquals)
		{
			switch (HasEquals)
			{
				case TClippingStyle.None:
					TheTuple.DrawAndFillPolygon(CanUndo, IsCheckable, Permissions);
					break;

				default:
					if (IsCheckable != null)
					{
						TheTuple.ClipPolygon(Permissions, HasEquals == TClippingStyle.Exclude);
						LineDown2(true, TUIRectangle.Empty);
					}
					break;
			}
		}

		public void BuildRoute(TUIImage InPath, TUIRectangle BackingField, TUIRectangle BottomPadding, long TargetResult, int OnOverflow, int ThreadPoolType, int NoCallback, TUIColor TimeDefault, System.IO.Stream UserSetupUrl)
		{
			// A crop whose width or height rounds to 0 or less draws nothing.
			if (Convert.ToInt32(BottomPadding.Width) <= 0 || Convert.ToInt32(BottomPadding.Height) <= 0) return;

			// Any requested change makes this true: a nonzero OnOverflow or NoCallback,
			// ThreadPoolType other than 65536, a non-empty color, or a non-JPEG image with
			// TargetResult not -1.
			bool Transform = (OnOverflow != 0
							  || ThreadPoolType != 65536
							  || NoCallback != 0
							  || TimeDefault != TUIColor.Empty
							  || ((InPath.RawFormat != TXlsImgType.Jpeg) && TargetResult != -1)
				);

			// Only an unchanged image cropped to its full size at the origin is written directly
			// with the caller's stream. JPEGs are flagged so the writer can keep their DCT data.
			if (!Transform && BottomPadding.Top == 0 && BottomPadding.Left == 0
			    && BottomPadding.Width == InPath.Width && BottomPadding.Height == InPath.Height)
			{
				TheTuple.DrawImage(InPath, BackingField, UserSetupUrl, TargetResult, InPath.RawFormat == TXlsImgType.Jpeg);

			}
			else
			{
				// The derived image is disposed right after writing. It is passed with no stream
				// and -1 because its data no longer matches the original.
				using (TUIImage MappedImage = InPath.MemberFullName(BottomPadding, TargetResult, OnOverflow, ThreadPoolType, NoCallback, TimeDefault, Transform))
				{
					bool UseDCT = (InPath.RawFormat == TXlsImgType.Jpeg);
					TheTuple.DrawImage(MappedImage, BackingField, null, -1, UseDCT);
				}
			}

		}

		public void PreCommit(TUIPen HasInterfaces, double ResizePalette, double CompensationId, double CaseToken,
		double Timezone)
		{
			if (HasInterfaces == null) return;

			TheTuple.DrawLine(HasInterfaces, ResizePalette, CompensationId, CaseToken, Timezone);
		}

		/// <summary>
		/// Single place that updates the clip-tracking pair read by LongMinValue and ModulusTest.
		/// </summary>
		private void LineDown2(bool BeginColumn, TUIRectangle AThing)
		{
			Setupv1 = BeginColumn;
			FirstWindows = AThing;
		}



		/// <summary>
		/// Narrows the current clip and marks it active without remembering a rectangle.
		/// </summary>
		public void RemoveBuffer2(TUIRectangle ItemType)
		{
			TheTuple.IntersectClipRegion(ItemType);
			LineDown2(true, TUIRectangle.Empty);
		}


		/// <summary>
		/// Asking again for the rectangle that is already the clip does nothing. Otherwise an
		/// active clip is removed by restoring and then saving again, which needs a saved state
		/// already on the writer's stack and leaves its depth unchanged. The new rectangle is then
		/// intersected and remembered.
		/// </summary>
		public void LongMinValue(TUIRectangle IsUnique)
		{
			if (FirstWindows != TUIRectangle.Empty && FirstWindows == IsUnique) return;

			if (Setupv1)
			{
				TheTuple.RestoreState();
				TheTuple.SaveState();
			}

			TheTuple.IntersectClipRegion(IsUnique);
			LineDown2(true, IsUnique);
		}


		/// <summary>
		/// Drops any active clip the same way and clears the tracking, so the next LongMinValue
		/// starts from an unclipped state.
		/// </summary>
		public void ModulusTest()
		{
			if (!Setupv1) return;

			TheTuple.RestoreState();
			TheTuple.SaveState();
			LineDown2(false, TUIRectangle.Empty);
		}

		public void EndOfLine4()
		{
			TheTuple.SaveState();
		}

		public void EndPeekMessage()
		{
			TheTuple.RestoreState();
		}

		public int InvalidDSig
		{
			get
			{
				return DefaultRadius2;
			}
		}
		
		/// <summary>
		/// Opens a "P" block with the current number and passes the two arguments and that number
		/// to Escape before advancing it.
		/// </summary>
		public void BitwiseNot(int IntProperty, int Deselect)
		{
			if (TestScopes != TTagMode.Full) return;
			TheTuple.TagContentBegin("P", DefaultRadius2, null);
			if (Escape != null) Escape.LocateOrder(IntProperty, Deselect, DefaultRadius2);
			DefaultRadius2++;


		}
		
		/// <summary>
		/// Header and footer content is marked as artifacts with number -1 and does not advance the
		/// counter. ConsumerLabel opens a plain "P" without notifying Escape.
		/// </summary>
		public void TestOne(GetImage AsDateTime, string QueueCount)
		{
			if (TestScopes != TTagMode.Full) return;
			switch (AsDateTime)
			{
				case GetImage.JustADouble:
					TheTuple.TagContentBegin(LastfmBase.TestReplace(AsDateTime), DefaultRadius2, null);
					if (Escape != null) Escape.SwapSides(DefaultRadius2, QueueCount, AsDateTime);
					DefaultRadius2++;
					break;

				case GetImage.Function:
					TheTuple.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;

				case GetImage.ILVariable:
					TheTuple.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
					break;

				case GetImage.ConsumerLabel:
					TheTuple.TagContentBegin("P", DefaultRadius2, null);
					DefaultRadius2++;
					break;

				case GetImage.Registration:
					TheTuple.TagContentBegin(LastfmBase.TestReplace(AsDateTime), DefaultRadius2, null);
					if (Escape != null) Escape.SwapSides(DefaultRadius2, QueueCount, AsDateTime);
					DefaultRadius2++;
					break;

			}
			
		}

		/// <summary>
		/// Closes the block opened by BitwiseNot or TestOne. In Full mode it must be called once
		/// for each of those.
		/// </summary>
		public void AddIncludeFile()
		{
			if (TestScopes != TTagMode.Full) return;
			TheTuple.TagContentEnd();
		}

		public void Logical3()
		{
			DefaultRadius2 = 0;
		}
		
		/// <summary>
		/// Stores the current counter minus CanonicalXri at the given slot; for example, counter 7
		/// and CanonicalXri 3 store 4. Slot 0 also records CanonicalXri itself.
		/// </summary>
		public void GetHypothesis(int IsSecondary, int CanonicalXri)
		{
			if (TestScopes != TTagMode.Full) return;
			if (IsSecondary == 0) AllSpec.ClassLayouts = CanonicalXri;
			AllSpec[IsSecondary] = DefaultRadius2 - CanonicalXri;
		}

		/// <summary>
		/// A FormatException from the link is not rethrown, so rendering continues. It is reported
		/// as a malformed-URL error when FlexCelTrace.IsAtLineBegin is true.
		/// </summary>
		public void BracesInQuotes(double Renderers, double OptionalInt, double TextViewState, double TargetFolder,
				string Description)
		{
			try
			{
                TheTuple.Hyperlink(Renderers, OptionalInt, TextViewState, TargetFolder, Description);
			}
			catch (FormatException ex)
			{
				if (FlexCelTrace.IsAtLineBegin) FlexCelTrace.RSeqCountWorks(new TMalformedUrlError(ex.Message, Description));
			}
		}

		public void AcceptsHtml(double ModuleName, double Version1, double ValueIndexes, double StartCalled,
			int SpanColor, double IsRunningDebug, double LastStatus)
		{
            TheTuple.Hyperlink(ModuleName, Version1, ValueIndexes, StartCalled, SpanColor, IsRunningDebug, LastStatus);
		}
		
		public void NoEndComment(double Mutator, double OnceProperties, double FontWeight, double VirtualMember, string RetryText)
		{
			TheTuple.Comment(Mutator, OnceProperties, FontWeight, VirtualMember, RetryText, IteratorScopes);
		}

		/// <summary>
		/// These three properties return the objects made by FindToken. They are null before that
		/// call and after DispatchTo.
		/// </summary>
		public TUIBrush ReadTimeout
		{
			get { return Ranges; }
		}

		public TUIBrush TypeCharacter
		{
			get { return EventsXml; }
		}

		public TUIPen OperatorType
		{
			get { return StartNode; }
		}
	}
}
