/*
 * Sends drawing, text, image, hyperlink and comment commands to a PdfWriter, mostly by passing
 * each AutoHideBox override straight to the matching writer call. Rotation, scaling and point
 * transforms also go to the writer, so the current matrix lives in the writer's graphics state and
 * not here. Clipping is tracked by ClipSaved and CurrentClip: every clip sets ClipSaved, and
 * SearchMulti and GetCommitPoint drop an earlier clip with a RestoreState followed by SaveState,
 * so they depend on a state having been saved through ParseDecimal before the clip was set. When
 * TagMode is Full, OnMouseClick and AnchorDeleted open marked content numbered from NextTagId,
 * InvocableRule closes it, and UrlForNew starts the numbering again at zero.
 */
using System;
using System.IO;
using System.Drawing.Drawing2D;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	#region Tail8
	/// <summary>
	/// Canvas that writes to a PDF page; the companion of the measuring canvas, which receives the
	/// same calls but only records extents.
	/// </summary>
	internal class LeafChar : AutoHideBox
	{
		/// <summary>
		/// Target of every output call; it is passed in by the constructor and never created here.
		/// </summary>
		[Borrower]
		private readonly PdfWriter Pdf;

		/// <summary>
		/// True once a clip has been applied to the writer's graphics state and not yet removed;
		/// SearchMulti and GetCommitPoint read it to decide whether a restore is needed first.
		/// </summary>
		private bool ClipSaved;
		/// <summary>
		/// Rectangle last set by SearchMulti, or Empty when the active clip came from any other
		/// shape, so SearchMulti can skip only when the clip is one it set itself.
		/// </summary>
		private TUIRectangle CurrentClip = TUIRectangle.Empty;
		/// <summary>
		/// Id given to the next numbered marked-content block; each numbered open adds one,
		/// UrlForNew sets it back to 0, and Acknowledged exposes it.
		/// </summary>
		private int NextTagId;

		private readonly TTagMode TagMode;
		/// <summary>
		/// May be null; tagged content is still opened in that case, but its id is not registered
		/// anywhere.
		/// </summary>
		[Borrower] private readonly TopicSender TagTree;

		internal LeafChar(PdfWriter HasArglist, TTagMode Intents, TopicSender MetaReadRole)
		{
			Pdf = HasArglist;

			TagMode = Intents;
			TagTree = MetaReadRole;
		}

		/// <summary>
		/// Page rectangle at the origin in paper units, since both factors are 1; for example a 612
		/// by 792 paper gives (0, 0, 612, 792).
		/// </summary>
		public static TUIRectangle CreateMatch(TPaperDimensions TargetElement)
		{
			double Factor = 1;
			double FactorY = Factor;

			return new TUIRectangle(0, 0, TargetElement.Width * Factor, TargetElement.Height * FactorY);
		}

		#region Misc
		/// <summary>
		/// Empty unless the active clip was set by SearchMulti.
		/// </summary>
		public override TUIRectangle IsEditable
		{
			get
			{
				return CurrentClip;
			}
		}

		public override void CreateCodeWiki(double GrandChild, double AccessorFirst, double ValueIUser)
		{
			Pdf.Rotate(GrandChild, AccessorFirst, ValueIUser);
		}
		
		public override void Recalculate(double Forwarders, double DataSubtype)
		{
			Pdf.ScaleBy(Forwarders, DataSubtype);
		}

		public override void Inclusive(double BlobString, double RandomGuid, double ReadBufferFull, double Contexts)
		{
			Pdf.ScaleBy(BlobString, RandomGuid, ReadBufferFull, Contexts);
		}

		public override TPointF BeginRemoval([MemberMapBase] TPointF TimeLocked)
		{
			return Pdf.Transform(TimeLocked);
		}

		public override TPointF TestWhereBNot(TPointF WindowIsOpen, double[] GlobalId)
		{
			return Pdf.Transform(WindowIsOpen, GlobalId);
		}

		public override double[] AddProfile()
		{
			return Pdf.GetMatrix();
		}

		#endregion

		#region Text

		/// <summary>
		/// Draws the text with its baseline at (TextContent, Frontbrakes). When PolicyUrl is true,
		/// the x position is moved past the measured width so the next run follows on: x = 10 and
		/// width 25 give 35.
		/// </summary>
		public override void NotOutputJson1(DefRangeSym UseDBLocks, TUIFont PageLocation, TUITextDecoration Entities, TUIBrush QueryResult, ref double TextContent, double Frontbrakes, bool PolicyUrl, double DefaultIntent, Shorthand ScrollViewer)
		{
			Pdf.DrawString((string)UseDBLocks.TripleDot, PageLocation, Entities, QueryResult, TextContent, Frontbrakes);
			
			if (PolicyUrl)
			{
				TextContent += ToFullPath(UseDBLocks, PageLocation, new TPointF(TextContent, Frontbrakes), ScrollViewer).Width;
			}
		}
		#endregion

		#region Metrics

		/// <summary>
		/// Same as NotOutputJson1, but also passes a pen so the glyphs can be outlined; the advance
		/// is computed the same way from MeasureString.
		/// </summary>
		public override void ToTypeSystem(DefRangeSym MsDateUtc, TUIFont ImportAction, TUITextDecoration DefaultTitle, TUIPen Compiler, TUIBrush Value2fff, ref double PluralName, double SwitchListType, bool Checkpoint, double KeyVals, Shorthand ByteCount)
		{
			Pdf.DrawString((string)MsDateUtc.TripleDot, ImportAction, DefaultTitle, Compiler, Value2fff, PluralName, SwitchListType);
			
			if (Checkpoint)
			{
				PluralName += ToFullPath(MsDateUtc, ImportAction, new TPointF(PluralName, SwitchListType), ByteCount).Width;
			}
		}

		/// <summary>
		/// Returns the x coordinate unchanged; the reading order has no effect on this canvas.
		/// </summary>
		public override double AddOptional(double IsMainAssembly, TFlxReadingOrder UselessOption1)
		{
			return IsMainAssembly;
		}

		public override TUISize ToFullPath(DefRangeSym Allocation, TUIFont IsModified, TPointF RangeStop, Shorthand TypeCount)
		{
			return Pdf.MeasureString((string)Allocation.TripleDot, IsModified);
		}

		/// <summary>
		/// Null or empty text is measured as DefRangeSym.NegativeOne so the result still has the
		/// font's height, and its width is then forced to 0 so it adds no horizontal advance.
		/// </summary>
		public override TUISize TestInstance(DefRangeSym CellEditor, TUIFont Birthday, Shorthand Backend)
		{
			if (CellEditor.TripleDot == null || CellEditor.TripleDot.Length == 0)
			{
				var Result = TransformLock(DefRangeSym.NegativeOne, Birthday, Backend);
				Result.Width = 0;
				return Result;
			}

			return TransformLock(CellEditor, Birthday, Backend);
		}

		public override TUISize TransformLock(DefRangeSym CurrentObject, TUIFont DetailTable, Shorthand MaxValueCount)
		{
			return Pdf.MeasureString((string)CurrentObject.TripleDot, DetailTable);
		}

		public override double ApplyFilter(TUIFont FileFound)
		{
			return Pdf.FontDescent(FileFound);
		}

		public override double RunTask(TUIFont SomeList)
		{
			return Pdf.FontLinespacing(SomeList);
		}
		#endregion

		#region Z-Order

		/// <summary>
		/// A null pen draws nothing; the same rule holds for the other single-pen and single-brush
		/// overrides below.
		/// </summary>
		public override void TestLength8(TUIPen Changing, [MemberMapBase] double HRefType, [MemberMapBase] double Declarators, [MemberMapBase] double Hometown, [MemberMapBase] double ParentSpaceId)
		{
			if (Changing == null)
			{
				return;
			}
			else
			{
				Pdf.DrawLine(Changing, HRefType, Declarators, Hometown, ParentSpaceId);
			}
		}

		public override void BuildTree(TUIPen MarkerColor, TPointF[] CanRedo)
		{
			if (MarkerColor == null)
			{
				return;
			}
			else
			{
				Pdf.DrawLines(MarkerColor, CanRedo);
			}
		}
		
		/// <summary>
		/// One instance shared by every comment this class writes: a square note with white and
		/// black colors.
		/// </summary>
		private static readonly TPdfCommentProperties CommentProperties = new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);

		public override void GetEndOfRun(TUIBrush AString, [MemberMapBase] TUIRectangle IsPublished)
		{
			if (AString == null)
			{
				return;
			}
			else
			{
				Pdf.FillRectangle(AString, IsPublished.X, IsPublished.Y, IsPublished.Width, IsPublished.Height);
			}
		}

		/// <summary>
		/// With TClippingStyle.None the rectangle is filled. Otherwise nothing is painted: the
		/// rectangle becomes the clip, inverted when the style is Exclude. The clip is then
		/// recorded as saved with no rectangle, so a later SearchMulti on the same area will not be
		/// skipped.
		/// </summary>
		public override void LoadTestModule(TUIBrush NavPage2, [MemberMapBase] TUIRectangle AssertUser, TClippingStyle SendCalls)
		{
			if (NavPage2 == null)
			{
				return;
			}

			if (SendCalls == TClippingStyle.None)
			{
				Pdf.FillRectangle(NavPage2, AssertUser.X, AssertUser.Y, AssertUser.Width, AssertUser.Height);
			}
			else
			{
				Pdf.ClipRectangle(AssertUser.X, AssertUser.Y, AssertUser.Width, AssertUser.Height, SendCalls == TClippingStyle.Exclude);
				SetClipState(true, TUIRectangle.Empty);
			}
		}

		public override void FromObjectRaw(TUIBrush IsoDateUtc, [MemberMapBase] double Rating, [MemberMapBase] double Touched, [MemberMapBase] double IsInt32, [MemberMapBase] double MainToolBar)
		{
			if (IsoDateUtc == null)
			{
				return;
			}
			else
			{
				Pdf.FillRectangle(IsoDateUtc, Rating, Touched, IsInt32, MainToolBar);
			}
		}

		public override void ReadAux(TUIPen Multiply, [MemberMapBase] double FoundAsset, [MemberMapBase] double UsingScopes, [MemberMapBase] double SourceValue, [MemberMapBase] double IsEndElement)
		{
			if (Multiply == null)
			{
				return;
			}
			else
			{
				Pdf.DrawRectangle(Multiply, FoundAsset, UsingScopes, SourceValue, IsEndElement);
			}
		}

		public override void IndexExists(TUIPen Dashes, TUIBrush OpenFailed, [MemberMapBase] double AddinManager, [MemberMapBase] double StringProperty, [MemberMapBase] double InsertBanner, [MemberMapBase] double PackageName)
		{
			Pdf.DrawAndFillRectangle(Dashes, OpenFailed, AddinManager, StringProperty, InsertBanner, PackageName);
		}

		/// <summary>
		/// With no clipping style the paths are stroked and filled. Otherwise they only clip, and
		/// only when a brush is given; a null brush leaves the clip unchanged.
		/// </summary>
		public override void GetVisualChild(TUIPen Behaviors, TUIBrush JsonSerializer, TPointF[][] RangeStart, bool[] HandlePadding, TClippingStyle SecondaryMail)
		{
			if (SecondaryMail == TClippingStyle.None)
			{
				Pdf.DrawAndFillMultiBeziers(Behaviors, JsonSerializer, RangeStart, HandlePadding);
			}
			else
			{
				if (JsonSerializer != null)
				{
					Pdf.ClipMultiBeziers(SecondaryMail == TClippingStyle.Exclude, RangeStart);
					SetClipState(true, TUIRectangle.Empty);
				}
			}
		}

		/// <summary>
		/// Polygon version of GetVisualChild, with the same rules for clipping and for a null
		/// brush.
		/// </summary>
		public override void RelativeUrls(TUIPen IgnoreIfNull, TUIBrush EscapeChar, TPointF[] Transient, TClippingStyle PointerAddress)
		{
			if (PointerAddress == TClippingStyle.None)
			{
				Pdf.DrawAndFillPolygon(IgnoreIfNull, EscapeChar, Transient);
			}
			else
			{
				if (EscapeChar != null)
				{
					Pdf.ClipPolygon(Transient, PointerAddress == TClippingStyle.Exclude);
					SetClipState(true, TUIRectangle.Empty);
				}
			}
		}

		/// <summary>
		/// Image drawing. A crop whose width or height rounds to 0 or less draws nothing.
		/// </summary>
		public override void VerifyNotRegex(TUIImage SemicolonToken, [MemberMapBase] TUIRectangle Counter6, [MemberMapBase] TUIRectangle Truncated, long SpecialVersion, int StagedEvents, int ItemsRemoved, int Conditions, TUIColor OwnerName, Stream CollectionType, Stream UserUrl)
		{
			if (Convert.ToInt32(Truncated.Width) <=0 || Convert.ToInt32(Truncated.Height) <= 0) return;
			
			// Processing is needed if StagedEvents or Conditions is nonzero, if ItemsRemoved
			// differs from 0x10000, if a color is given, or if a non-JPEG image comes with a
			// SpecialVersion other than -1.
			bool Virtualize = StagedEvents != 0 || ItemsRemoved != 0x10000 || Conditions != 0 || OwnerName != TUIColor.Empty;
			Virtualize = Virtualize || (SemicolonToken.RawFormat != TXlsImgType.Jpeg && SpecialVersion != -1);
			
			// Fast path: with no processing and a crop covering the whole image, the source image
			// and its stream go to the writer unchanged.
			if (!Virtualize && Truncated.Top == 0 && Truncated.Left == 0 && Truncated.Width == SemicolonToken.Width && Truncated.Height == SemicolonToken.Height)
			{
				Pdf.DrawImage(SemicolonToken, Counter6, CollectionType, SpecialVersion, SemicolonToken.RawFormat == TXlsImgType.Jpeg);				
			}
			else
			{
				// PreProcess may return null, and the original is then drawn as is. A processed
				// image is drawn without the source stream and with -1, keeping the JPEG flag of
				// the source; the using block disposes it after drawing.
				using (var Scaled = SemicolonToken.PreProcess(Truncated, SpecialVersion, StagedEvents, ItemsRemoved, Conditions, OwnerName, Virtualize))
				{
					if (Scaled == null)
					{
						Pdf.DrawImage(SemicolonToken, Counter6, CollectionType, SpecialVersion, SemicolonToken.RawFormat == TXlsImgType.Jpeg);
					}
					else
					{
						bool Jpeg = SemicolonToken.RawFormat == TXlsImgType.Jpeg;
						Pdf.DrawImage(Scaled, Counter6, null, -1, Jpeg);
					}
				}
			}
		}

		/// <summary>
		/// Single place that updates the clip fields, keeping ClipSaved and CurrentClip in step.
		/// </summary>
		private void SetClipState(bool Saved, TUIRectangle Clip)
		{
			ClipSaved = Saved;
			CurrentClip = Clip;
		}

		/// <summary>
		/// Intersects the active clip with the rectangle, so the clip can only shrink. The
		/// rectangle is not remembered because the clip is no longer equal to it.
		/// </summary>
		public override void FinalCleanup([MemberMapBase] TUIRectangle TargetResult)
		{
			Pdf.IntersectClipRegion(TargetResult);
			SetClipState(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Replaces the clip rather than stacking clips. If a clip is active, restore and then save
		/// return to the pre-clip state while keeping a saved state for the next restore. Setting A
		/// and then B clips to B, not to A intersected with B. Asking for the current rectangle
		/// again does nothing.
		/// </summary>
		public override void SearchMulti([MemberMapBase] TUIRectangle UserMapper)
		{
			if (CurrentClip != TUIRectangle.Empty && CurrentClip == UserMapper) return;
			if (ClipSaved)
			{
				Pdf.RestoreState();
				Pdf.SaveState();
			}
			
			Pdf.IntersectClipRegion(UserMapper);
			SetClipState(true, UserMapper);
		}
		#endregion

		#region Result

		/// <summary>
		/// Removes any clip by returning to the saved state, then saves again so later restores
		/// remain balanced; it does nothing when no clip is active.
		/// </summary>
		public override void GetCommitPoint()
		{
			if (!ClipSaved) return;
			Pdf.RestoreState();
			Pdf.SaveState();
			SetClipState(false, TUIRectangle.Empty);
		}

		/// <summary>
		/// Pushes the writer's graphics state, which includes the matrix and clip; it must be
		/// paired with AddToTextView.
		/// </summary>
		public override void ParseDecimal()
		{
			Pdf.SaveState();
		}

		public override void AddToTextView()
		{
			Pdf.RestoreState();
		}

		/// <summary>
		/// A URL that the writer rejects with FormatException is dropped, so the page is still
		/// written without that link. The error is reported only when FlexCelTrace.SubProperty1 is
		/// true.
		/// </summary>
		public override void GetProfile(double MockDatabase, double OptionOne, double AsBsonNull, double ToolWindow, string Offset, string InnerScheduler)
		{
			try
			{
				Pdf.Hyperlink(MockDatabase, OptionOne, AsBsonNull, ToolWindow, Offset);
			}
			catch (System.FormatException Ex)
			{
				if (FlexCelTrace.SubProperty1)
				{
					FlexCelTrace.TestLengthTwo(new TMalformedUrlError(Ex.Message, Offset));
				}
			}
		}

		public override void VisitChildren(double Values5, double Expires, double AssetsDir, double UserAgent, int ValueInt, double RestartMessage, double PairwiseUnique)
		{
			Pdf.Hyperlink(Values5, Expires, AssetsDir, UserAgent, ValueInt, RestartMessage, PairwiseUnique);
		}

		/// <summary>
		/// Adds a note annotation over the given area using the shared CommentProperties.
		/// </summary>
		public override void CollectText(double Probability, double MinifyOutput, double ResultString, double Deselect, string Restart)
		{
			Pdf.Comment(Probability, MinifyOutput, ResultString, Deselect, Restart, CommentProperties);
		}
		#region Tagged Pdf
		/// <summary>
		/// Only in full tag mode: opens a paragraph block with the next id, registers that id with
		/// the tag tree together with the two integers, and then advances the id.
		/// </summary>
		public override void OnMouseClick(int UselessOption2, int CurrentIndent)
		{
			if (TagMode != TTagMode.Full) return;

			Pdf.TagContentBegin("P", NextTagId, null);
			if (TagTree != null)
			{
				TagTree.GetProxyType(UselessOption2, CurrentIndent, NextTagId);
			}
			NextTagId++;
		}

		/// <summary>
		/// Only in full tag mode. Visuals and TableNotFound open a numbered block whose tag comes
		/// from SparkleAbout and register it with HasGet. Oldest3 opens a numbered paragraph
		/// without registering it. The pagination values open an unnumbered Artifact (id -1)
		/// attached to the top, bottom or left edge. Any other value opens nothing.
		/// </summary>
		public override void AnchorDeleted(PUTAttribute Operands, string HasGet)
		{
			if (TagMode != TTagMode.Full) return;

			switch (Operands)
			{
				case PUTAttribute.Visuals:
					Pdf.TagContentBegin(SparkleAbout.FindDetail(Operands), NextTagId, null);
					if (TagTree != null)
					{
						TagTree.SetWithBuffer(NextTagId, HasGet, Operands);
					}
					NextTagId++;
					break;

				case PUTAttribute.IsDropped:
					Pdf.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;

				case PUTAttribute.CryptoPassword:
					Pdf.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
					break;

				case PUTAttribute.Oldest3:
					Pdf.TagContentBegin("P", NextTagId, null);
					NextTagId++;
					break;

				case PUTAttribute.TableNotFound:
					Pdf.TagContentBegin(SparkleAbout.FindDetail(Operands), NextTagId, null);
					if (TagTree != null)
					{
						TagTree.SetWithBuffer(NextTagId, HasGet, Operands);
					}
					NextTagId++;
					break;

				case PUTAttribute.SplitSeparator:
					Pdf.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;

				case PUTAttribute.ReleaseAccess:
					Pdf.TagContentBegin("Artifact", -1, "/Attached[/Left]/Subtype/Header/Type/Pagination");
					break;

				case PUTAttribute.ProtectThunk:
					Pdf.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;

				default:
					return;
			}
		}


		/// <summary>
		/// Closes the most recently opened marked content, only in full tag mode.
		/// </summary>
		public override void InvocableRule()
		{
			if (TagMode != TTagMode.Full) return;
			Pdf.TagContentEnd();
		}

		/// <summary>
		/// Restarts tag numbering.
		/// </summary>
		public override void UrlForNew()
		{
			NextTagId = 0;
		}

		public override void OnHelp(int CamelCase, int RootUrl)
		{
			var Mode = TagMode;
		}

		public override int Acknowledged
		{
			get
			{
				return NextTagId;
			}
		}
		#endregion
		/// <summary>
		/// This canvas always reports false.
		/// </summary>
		public override bool IdCodeKey
		{
			get
			{
				return false;
			}
		}

		#endregion
	}
	#endregion
}
