/*
 * Adapts drawing, clipping, image, hyperlink and tagging calls to a PdfWriter held for the
 * object's lifetime, mostly by forwarding each call with its arguments unchanged. Alongside it
 * keeps two pieces of state. The first records whether a clip has been applied since the last
 * SaveState, so a later clip can restore that state before intersecting a new region. The second
 * is a running counter that numbers tagged content and is used only when the tag mode is Text.
 * ParseAsset creates a black brush, a white brush and a black pen, and BinaryFold disposes them.
 */
using System;
using FlexCel.Core;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	internal class InputTypeModel: CommentBug
	{
		readonly PdfWriter FormattedText;
		/// <summary>
		/// The clip rectangle applied last by ReportError, so that a repeated request for the same
		/// rectangle can be skipped; it is reset to Empty after any other kind of clip.
		/// </summary>
		private FlexCel.Core.TUIRectangle FirstTimestamp = TUIRectangle.Empty;
		/// <summary>
		/// True once a clip has been intersected into the writer's state; ReportError and IfDelete
		/// then restore and re-save the state to drop it.
		/// </summary>
		bool KeepCommit = false;
		Configurations Public = new Configurations();
		private TUIBrush WindowsCE;
		private TUIBrush Notifications;
		private TUIPen NoOptimization;
		/// <summary>
		/// Counter handed to TagContentBegin as the number of each non-artifact tag; it rises by
		/// one per such tag, and FixSemicolon resets it to zero.
		/// </summary>
		private int IsOriginalFile = 0;
		readonly TTagMode IsEnumerated;
		readonly ResponseTypes PreviewPlace;

		internal InputTypeModel(PdfWriter Following, TTagMode SelectKeyword, ResponseTypes ExplicitWidth)
		{
			this.FormattedText = Following;
			IsEnumerated = SelectKeyword;
			PreviewPlace = ExplicitWidth;
		}

		public void ParseAsset()
		{
			WindowsCE = TUISolidBrush.Create(Colors.Black);
			Notifications = TUISolidBrush.Create(Colors.White);
			NoOptimization = TUIPen.Create(Colors.Black);
		}

		/// <summary>
		/// Null-safe and repeatable: each resource is disposed only if present and then set to
		/// null, so a second call does nothing. After this, Repeat, InMainThread and TopExpression
		/// return null until ParseAsset runs again.
		/// </summary>
		public void BinaryFold()
		{
			if(WindowsCE != null)
			{
				WindowsCE.Dispose();
			}
			WindowsCE = null;
			if(Notifications != null)
			{
				Notifications.Dispose();
			}
			Notifications = null;
			if(NoOptimization != null)
			{
				NoOptimization.Dispose();
			}
			NoOptimization = null;
		}

		public static TUIRectangle CollectEvents(TPaperDimensions AreChanged)
		{
			// The factor is 1, so the rectangle starts at the origin and matches the paper size,
			// e.g. 595 by 842 stays 595 by 842.
			double X = 1;
			double Y = X;

			return new TUIRectangle(0, 0, AreChanged.Width * X, AreChanged.Height * Y);
		}

		public TUIRectangle UserAgent
		{
			get { return CollectEvents(FormattedText.PageSize); }
		}

		public void ReadLongString(double CurrentRuleSet, double MessageId, double HandlerEnd)
		{
			FormattedText.Rotate(CurrentRuleSet, MessageId, HandlerEnd);
		}

		public void EndOfWord5(double KeyFile, double Executor)
		{
			FormattedText.ScaleBy(KeyFile, Executor);
		}

		public void TryHandleUndo(double ShortName, double Deselect, double HasStackTrace, double SeatInfoId)
		{
			FormattedText.ScaleBy(ShortName, Deselect, HasStackTrace, SeatInfoId);
		}

		public TPointF ParseBuffer(TPointF WindowCommands)
		{
			return FormattedText.Transform(WindowCommands);
		}

		public TPointF LoadEditText(TPointF LastLineNumber, double[] RunningVersion)
		{
			return FormattedText.Transform(LastLineNumber, RunningVersion);
		}

		public void AssertValid()
		{
			FormattedText.SaveState();
		}

		public void BeforeSelf()
		{
			FormattedText.RestoreState();
		}

		public double[] FlattenImage()
		{
			return FormattedText.GetMatrix();
		}

		/// <summary>
		/// Draws the text at the given x position. When Completed is true it moves the caller's x
		/// past the text by its measured width: x 10 plus width 25 gives 35, so the next piece
		/// starts right after this one.
		/// </summary>
		public void DuplicateToken(ProfilingLevel ReadWriteProp, TUIFont CreatedForm, TUITextDecoration FailureReason, TUIBrush Underscores, ref double SomeStrings, double BaseText, bool Completed, double Collection, SharpTreeView Coefficient)
		{
			FormattedText.DrawString(ReadWriteProp.ExpectedOutput, CreatedForm, FailureReason, Underscores, SomeStrings, BaseText);

			if (Completed)
				SomeStrings += TestSetTwice(ReadWriteProp, CreatedForm, new TPointF(SomeStrings, BaseText), Coefficient).Width;
		}

		/// <summary>
		/// Same as DuplicateToken, but the pen is passed on to DrawString as well; ShowModuleName
		/// controls whether the ref x position advances.
		/// </summary>
		public void RunAll(ProfilingLevel LoadedJobs, TUIFont CanRemove, TUITextDecoration RetryToolTip, TUIPen JsonEncode, TUIBrush Constructor, ref double IsPrimary, double Decimal2, bool ShowModuleName, double TextContent, SharpTreeView WithHeader)
		{
			FormattedText.DrawString(LoadedJobs.ExpectedOutput, CanRemove, RetryToolTip, JsonEncode, Constructor, IsPrimary, Decimal2);

			if (ShowModuleName)
				IsPrimary += TestSetTwice(LoadedJobs, CanRemove, new TPointF(IsPrimary, Decimal2), WithHeader).Width;
		}

		public double NextStage(double OldReference, TFlxReadingOrder ImageUrl)
		{
			return OldReference;
		}

		public TUISize TestSetTwice(ProfilingLevel CanToggle, TUIFont InvalidXri, TPointF LogOnType, SharpTreeView CssClass)
		{
			return FormattedText.MeasureString(CanToggle.ExpectedOutput, InvalidXri);
		}

		/// <summary>
		/// For null or empty text it measures ProfilingLevel.Atypes with the same font and then
		/// zeroes the width. The result keeps that text's height but takes no horizontal space.
		/// </summary>
		public TUISize StartWebHost(ProfilingLevel Function, TUIFont SecureTcpPort, SharpTreeView SelectedFont)
		{
			if (Function.ExpectedOutput == null || Function.ExpectedOutput.Length == 0)
			{
				TUISize S = CloseBrace(ProfilingLevel.Atypes, SecureTcpPort, SelectedFont);
				S.Width = 0;
				return S;
			}

			return CloseBrace(Function, SecureTcpPort, SelectedFont);
		}

		public TUISize CloseBrace(ProfilingLevel ResultUrl, TUIFont VisibleFlag, SharpTreeView Attendee)
		{
			return FormattedText.MeasureString(ResultUrl.ExpectedOutput, VisibleFlag);
		}

		public double GetItem(TUIFont QueueCount)
		{
			return FormattedText.FontDescent(QueueCount);
		}

		public double EndOfWord7(TUIFont InLock)
		{
			return FormattedText.FontLinespacing(InLock);
		}

		public void Replace7(TUIPen InternalName, TPointF[] SmtpPort)
		{
			if (InternalName == null) return;
			FormattedText.DrawLines(InternalName, SmtpPort);
		}

		public void AsUInt32Test(TUIBrush Object2, TUIRectangle RemoteEndPoint)
		{
			if(Object2 == null) return;
			FormattedText.FillRectangle(Object2, RemoteEndPoint.X, RemoteEndPoint.Y, RemoteEndPoint.Width, RemoteEndPoint.Height);
		}

		/// <summary>
		/// A null brush does nothing. With no clipping style it fills the rectangle. Otherwise it
		/// only clips to the rectangle, excluding it when the style is Exclude. It then marks the
		/// state as clipped with an Empty rectangle, so the next ReportError cannot skip its clip.
		/// </summary>
		public void OnDragOver(TUIBrush LastMessage, TUIRectangle StaticProperty, TClippingStyle Value2fff)
		{
			if (LastMessage == null) return;
			if(Value2fff == TClippingStyle.None)
			{
				FormattedText.FillRectangle(LastMessage, StaticProperty.X, StaticProperty.Y, StaticProperty.Width, StaticProperty.Height);
				return;
			}

			if(LastMessage != null)
			{
				FormattedText.ClipRectangle(StaticProperty.X, StaticProperty.Y, StaticProperty.Width, StaticProperty.Height, Value2fff == TClippingStyle.Exclude);
				FindField(true, TUIRectangle.Empty);
			}
		}

		public void SetParamProps(TUIBrush RemovedText, double AddNewLines, double CanRedo, double BarValue2, double BearerToken)
		{
			if(RemovedText == null) return;
			FormattedText.FillRectangle(RemovedText, AddNewLines, CanRedo, BarValue2, BearerToken);
		}

		public void ImportScope(TUIPen OpenImpl, double HttpContext, double BreakAfter, double AccessorRemove, double OffLabel)
		{
			if(OpenImpl == null) return;
			FormattedText.DrawRectangle(OpenImpl, HttpContext, BreakAfter, AccessorRemove, OffLabel);
		}

		public void OpenStreamCore(TUIPen FidOrder, TUIBrush ParsedOperator, double VariableType, double AuthorAge, double PresetValues, double TestClient)
		{
			FormattedText.DrawAndFillRectangle(FidOrder, ParsedOperator, VariableType, AuthorAge, PresetValues, TestClient);
		}

		public void VerifyMatches(TUIPen Friction, TUIBrush AttemptedValue, TPointF[] MethodInfos)
		{
			SyncUp(Friction, AttemptedValue, MethodInfos, TClippingStyle.None);
		}

		public void SyncUp(TUIPen Recoverable, TUIBrush RenderContext, TPointF[] Standalone, TClippingStyle Representation)
		{
			OperatorPlus(Recoverable, RenderContext, new TPointF[][]{Standalone}, Representation);
		}

		/// <summary>
		/// With no clipping style the beziers are drawn and filled. Otherwise they become the clip
		/// path only when the brush is not null, and the state is marked as clipped.
		/// </summary>
		public void OperatorPlus(TUIPen CapturedScopes, TUIBrush LogOnToolTip, TPointF[][] MainWindowBusy, TClippingStyle GenerationId)
		{
			if(GenerationId == TClippingStyle.None)
			{
				FormattedText.DrawAndFillMultiBeziers(CapturedScopes, LogOnToolTip, MainWindowBusy);
				return;
			}

			if(LogOnToolTip != null)
			{
				FormattedText.ClipMultiBeziers(GenerationId == TClippingStyle.Exclude, MainWindowBusy);
				FindField(true, TUIRectangle.Empty);
			}
		}

		public void RangesChanged(TUIPen AllocSize, TUIBrush DoIndent, TPointF[] Desription)
		{
			HIWORD(AllocSize, DoIndent, Desription, TClippingStyle.None);
		}

		/// <summary>
		/// Polygon counterpart of OperatorPlus: it draws and fills, or clips and marks the state as
		/// clipped, under the same rules.
		/// </summary>
		public void HIWORD(TUIPen Extent, TUIBrush IsUnrealized, TPointF[] IsFinal, TClippingStyle SourceMember)
		{
			if (SourceMember == TClippingStyle.None)
			{
				FormattedText.DrawAndFillPolygon(Extent, IsUnrealized, IsFinal);
				return;
			}

			if(IsUnrealized != null)
			{
				FormattedText.ClipPolygon(IsFinal, SourceMember == TClippingStyle.Exclude);
				FindField(true, TUIRectangle.Empty);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public void Grouping4(TUIImage Effects, TUIRectangle DocumentType, TUIRectangle ResponseStatus, long IsInvalid, int Regular, int LastDocument, int WriterSettings, TUIColor JoinKeyword, Stream MaxSideLength)
		{
			// Convert.ToInt32 rounds, so a source of width 0.4 counts as 0 and nothing is drawn.
			if(Convert.ToInt32(ResponseStatus.Width) <= 0 || Convert.ToInt32(ResponseStatus.Height) <= 0) return;

			// The image must be rebuilt if any of these arguments differs from its neutral value
			// (0, 65536, 0, Empty). It must also be rebuilt if a non-JPEG image comes with an
			// index other than -1.
			bool RedOpacity = Regular != 0 || LastDocument != 65536 || WriterSettings !=0 || JoinKeyword != TUIColor.Empty;
			RedOpacity = RedOpacity || Effects.RawFormat != TXlsImgType.Jpeg && IsInvalid != -1;

			// Fast path: nothing needs changing and the source rectangle covers the whole image
			// from its origin. The original image is then drawn with its stream, index and JPEG
			// flag.
			if (!RedOpacity && ResponseStatus.Top == 0 && ResponseStatus.Left == 0 && ResponseStatus.Width == Effects.Width && ResponseStatus.Height == Effects.Height)
			{
				FormattedText.DrawImage(Effects, DocumentType, MaxSideLength, IsInvalid, Effects.RawFormat == TXlsImgType.Jpeg);
				return;
			}


			// The derived image is disposed when the block ends. If PortInUse returns null, the
			// original image is drawn instead.
			using (TUIImage MayChange = Effects.PortInUse(ResponseStatus, IsInvalid, Regular, LastDocument, WriterSettings, JoinKeyword, RedOpacity))
			{
				if (MayChange == null)
				{
					FormattedText.DrawImage(Effects, DocumentType, MaxSideLength, IsInvalid, Effects.RawFormat == TXlsImgType.Jpeg);
					return;
				}

				bool Loading = Effects.RawFormat == TXlsImgType.Jpeg;
				// A rebuilt image has no backing stream, so it goes in with a null stream and
				// index -1. The JPEG flag still follows the original's format.
				FormattedText.DrawImage(MayChange, DocumentType, null, -1, Loading);
			}

		}

		public void TestAsGuid(TUIPen DrawFrame, double SubProperty1, double Backend, double AllNames, double MaxLocal)
		{
			if (DrawFrame == null) return;
			FormattedText.DrawLine(DrawFrame, SubProperty1, Backend, AllNames, MaxLocal);
		}

		/// <summary>
		/// Sole writer of the clip-tracking pair: the flag says a clip is active and the rectangle
		/// identifies it.
		/// </summary>
		private void FindField(bool ReleaseDate, TUIRectangle InferenceScore)
		{
			KeepCommit = ReleaseDate;
			FirstTimestamp = InferenceScore;
		}

		/// <summary>
		/// Intersects with no prior restore, so clips accumulate. The stored rectangle is cleared
		/// so that a later ReportError re-clips.
		/// </summary>
		public void DeleteBlobImpl(TUIRectangle AmountChanged)
		{
			FormattedText.IntersectClipRegion(AmountChanged);
			FindField(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Skips the work when the same non-empty rectangle is already the active clip. If another
		/// clip is active, restoring and re-saving returns to the last saved state first, so the
		/// new rectangle replaces the old clip instead of narrowing it. This needs a matching
		/// SaveState earlier on the writer.
		/// </summary>
		public void ReportError(TUIRectangle EmailAddress)
		{
			if(FirstTimestamp != TUIRectangle.Empty && FirstTimestamp == EmailAddress) return;
			if(KeepCommit)
			{
				FormattedText.RestoreState();
				FormattedText.SaveState();
			}
			FormattedText.IntersectClipRegion(EmailAddress);
			FindField(true, EmailAddress);
		}

		/// <summary>
		/// Removes any tracked clip the same way ReportError does, then clears both tracking
		/// fields; with no active clip it does nothing.
		/// </summary>
		public void IfDelete()
		{
			if (!KeepCommit) return;
			FormattedText.RestoreState();
			FormattedText.SaveState();
			FindField(false, TUIRectangle.Empty);
		}

		public void PathIsRoot()
		{
			FormattedText.SaveState();
		}

		public void AutoFromLoMdHi()
		{
			FormattedText.RestoreState();
		}

		/// <summary>
		/// Shared properties for every comment added by MsgtryPkg: a square type, a note icon, 0,
		/// white and black.
		/// </summary>
		static readonly TPdfCommentProperties AutoHideSize = new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);
		public void GenerateValue(double HResult, double Projector, double ExternToken, double Helper, string ShowExpander, string PrimitiveValue)
		{
			try
			{
				FormattedText.Hyperlink(HResult, Projector, ExternToken, Helper, ShowExpander);
			}
			catch (FormatException ex)
			{
				// Only a FormatException from Hyperlink is caught; any other exception still
				// reaches the caller. It is traced only when FlexCelTrace.ChunksCount is true.
				if (FlexCelTrace.ChunksCount)
				{
					FlexCelTrace.NewLines2(new TMalformedUrlError(ex.Message, ShowExpander));
				}
				//If there is a problem in the URI, keep going without the hiperlink.
			}
		}

		public void ToHtmlString(double AreaUrl, double TraceEventType, double StartMode, double Branch, int VisualColumn, double Picture, double ToolName)
		{
			FormattedText.Hyperlink(AreaUrl, TraceEventType, StartMode, Branch, VisualColumn, Picture, ToolName);
		}

		public void MsgtryPkg(double TokenValidator, double UserId, double ByKeyword, double FalseExpr, string CorModule)
		{
			FormattedText.Comment(TokenValidator, UserId, ByKeyword, FalseExpr, CorModule, AutoHideSize);
		}

		/// <summary>
		/// Tagging happens only in Text mode. The tag takes the current counter value, and so does
		/// the optional RaiseEvent callback, before the counter rises.
		/// </summary>
		public void TestBadInsert(int IsSharedKey, int ValueInt)
		{
			if (IsEnumerated != TTagMode.Text) return;

			FormattedText.TagContentBegin("P", IsOriginalFile, null);
			if (PreviewPlace != null) PreviewPlace.RaiseEvent(IsSharedKey, ValueInt, IsOriginalFile);
			IsOriginalFile++;
		}

		public void GetMonthNumber(Subscribe IsInitOnly, string Section)
		{
			if (IsEnumerated != TTagMode.Text) return;

			// Some cases open a tag numbered from the counter and advance it; only two of these
			// also report through AddMessageImpl. The Artifact cases pass -1 with attached top,
			// bottom or left pagination attributes and leave the counter unchanged. Values not
			// listed open no tag.
			switch (IsInitOnly)
			{
				case Subscribe.BestFitMask:
					FormattedText.TagContentBegin(MemberRefProps.EvaluateAs(IsInitOnly), IsOriginalFile, null);
					if (PreviewPlace != null) PreviewPlace.AddMessageImpl(IsOriginalFile, Section, IsInitOnly);
					IsOriginalFile++;
					break;
				case Subscribe.LogicalOr:
					FormattedText.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;
				case Subscribe.KeywordList:
					FormattedText.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
					break;
				case Subscribe.DarkBlue: //P
					FormattedText.TagContentBegin("P", IsOriginalFile, null);
					IsOriginalFile++;
					break;
				case Subscribe.NoCodec:
					FormattedText.TagContentBegin(MemberRefProps.EvaluateAs(IsInitOnly), IsOriginalFile, null);
					if (PreviewPlace != null) PreviewPlace.AddMessageImpl(IsOriginalFile, Section, IsInitOnly);
					IsOriginalFile++;
					break;
				case Subscribe.VersionName:
					FormattedText.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;
				case Subscribe.EventAddition:
					FormattedText.TagContentBegin("Artifact", -1, "/Attached[/Left]/Subtype/Header/Type/Pagination");
					break;
				case Subscribe.HasNothing: 
					FormattedText.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;
			}
		}

		/// <summary>
		/// Closes the tag opened by TestBadInsert or GetMonthNumber, and only in Text mode.
		/// </summary>
		public void ToDictionaries()
		{
			if (IsEnumerated != TTagMode.Text) return;
			FormattedText.TagContentEnd();
			return;

		}

		public void FixSemicolon()
		{
			IsOriginalFile = 0;
		}

		public void RemoveItemRec(int NewReference, int Details)
		{
			// Records a count relative to the tag counter. With the counter at 12 and Details 5,
			// the index gets 7. Index 0 also stores Details itself in ConferenceId.
			if (IsEnumerated != TTagMode.Text) return;

			if (NewReference == 0)
			{
				Public.ConferenceId = Details;
			}
			Public[NewReference] = IsOriginalFile - Details;
		}

		public int Millis
		{
			get { return IsOriginalFile; }
		}

		public TUIBrush Repeat
		{
			get { return WindowsCE; }
		}

		public TUIBrush InMainThread
		{
			get { return Notifications; }
		}

		public TUIPen TopExpression
		{
			get { return NoOptimization; }
		}

		/// <summary>
		/// Constant false.
		/// </summary>
		public bool Deletejob
		{
			get { return false; }
		}
	}
}
