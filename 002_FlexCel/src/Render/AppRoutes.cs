/*
 * Draws onto a PdfWriter on behalf of an abstract drawing surface. Most overrides forward
 * coordinates, pens, brushes, text and images to the writer in a single call, and most of the
 * drawing calls return early when given a null pen or brush. The clip methods share two fields, a
 * flag that a clip is active and the last rectangle clipped to, and they update both through
 * NoCache. Create2DArray and HashPublicKey remove a clip by calling RestoreState and then
 * SaveState, so a SaveState must already have been issued before clipping starts. Tagging calls
 * write marked content only when the tag mode is not None, and they number tagged content with a
 * counter that LocateCommand resets.
 */
using System;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;


namespace FlexCel.Render
{
	internal class AppRoutes: CountDownLatch
	{
		/// <summary>
		/// True once a clip has been applied to the writer's state, so the next clip change or
		/// HashPublicKey must restore the saved state to drop it.
		/// </summary>
		private bool AwaySessions;
		[Borrower]
		private readonly PdfWriter Snapshots;
		/// <summary>
		/// One shared appearance, passed to every comment annotation that ResolveCore writes.
		/// </summary>
		private static readonly TPdfCommentProperties Pixels = new (TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);
		/// <summary>
		/// Id for the next tagged block; it is used, then incremented, reset to 0 by LocateCommand
		/// and exposed as DoIndent.
		/// </summary>
		private int ResizePos;
		/// <summary>
		/// Fixed at construction; None turns every tagging method into a no-op.
		/// </summary>
		private readonly TTagMode AsyncBody;
		[Borrower]
		private readonly StubAdapter RetryContent;
		/// <summary>
		/// Rectangle last intersected by Create2DArray; other clip operations and HashPublicKey set
		/// it to Empty, so the next Create2DArray applies its rectangle again.
		/// </summary>
		private TUIRectangle CallConvWinapi = TUIRectangle.Empty;

		internal AppRoutes(PdfWriter second, TTagMode initialValue, StubAdapter homePath)
		{
			Snapshots = second;
			AsyncBody = initialValue;
			RetryContent = homePath;
		}

		/// <summary>
		/// Both scale factors are 1, so the result is the paper size placed at the origin, for
		/// example 595 by 842 gives (0, 0, 595, 842).
		/// </summary>
		public static TUIRectangle AddSyntaxError(TPaperDimensions isPreserveSig)
		{
			const double actualResolutionY = 1;
			const double actualResolutionX = actualResolutionY;
			return new TUIRectangle(0, 0, isPreserveSig.Width * actualResolutionX, isPreserveSig.Height * actualResolutionY);
		}

		public override TUIRectangle CountChanged => CallConvWinapi;


		public override void MakeTypedRef(double txtBuffer, double languagesNeeded, double isBookFormat)
		{
			Snapshots.Rotate(txtBuffer, languagesNeeded, isBookFormat);
		}

		public override void SafeGetTypes(double x, double y)
		{
			Snapshots.ScaleBy(x, y);
		}

		public override void FromStrings(double tokenValue, double showSpaces, double currentType, double falseStatement)
		{
			Snapshots.ScaleBy(tokenValue, showSpaces, currentType, falseStatement);
		}

		public override TPointF AddPInvokeInfo([ThingDto] TPointF locktype)
		{
			return Snapshots.Transform(locktype);
		}

		public override TPointF CreateCaret(TPointF topLeft, double[] matrix)
		{
			return Snapshots.Transform(topLeft, matrix);
		}

		public override double[] ToBigInteger()
		{
			return Snapshots.GetMatrix();
		}

		public override void AddRepository(NodeType originalString, TUIFont font, TUITextDecoration textDecoration, TUIBrush txtBrush, ref double x, double y, bool ignoreEmptyFormat, double lineWidth, EnumHelper kf)
		{
			Snapshots.DrawString((string)originalString.SetupRequired, font, textDecoration, txtBrush, x, y);
			// The ref x carries the pen position back to the caller, so consecutive calls with
			// ignoreEmptyFormat set place runs side by side.
			if (ignoreEmptyFormat) x += IsIPv6Loopback(originalString, font, new TPointF(x,y), kf).Width;
		}

		public override void VisitRepeat(NodeType originalString, TUIFont font, TUITextDecoration textDecoration, TUIPen txtPen, TUIBrush txtBrush, ref double x, double y, bool ignoreEmptyFormat, double lineWidth, EnumHelper kf)
		{
			Snapshots.DrawString((string)originalString.SetupRequired, font, textDecoration, txtPen, txtBrush, x, y, lineWidth);
			if (ignoreEmptyFormat) x += IsIPv6Loopback(originalString, font, new TPointF(x,y), kf).Width;
		}

		/// <summary>
		/// Reading order has no effect here; the width comes back unchanged.
		/// </summary>
		public override double RunTask(double width, TFlxReadingOrder readingOrder)
		{
			return width;
		}
		public override TUISize IsIPv6Loopback(NodeType s, TUIFont f, TPointF isDead, EnumHelper kf)
		{
			return Snapshots.MeasureString((string)s.SetupRequired, f);
		}

		public override TUISize IsDigit2(NodeType s, TUIFont f, EnumHelper kf)
		{
			// For null or empty text, the height comes from measuring NodeType.SaveFinished in the
			// same font and the width is forced to 0, so an empty line still takes vertical space.
			if (s.SetupRequired == null || s.SetupRequired.Length == 0) 
			{
				var ret = TestAddressOf(NodeType.SaveFinished, f, kf);
				ret.Width = 0;
				return ret;
			}

			return TestAddressOf(s, f, kf);
		}

		public override TUISize TestAddressOf(NodeType s, TUIFont f, EnumHelper kf)
		{
			return Snapshots.MeasureString((string)s.SetupRequired, f);
		}

		public override double TestNormal(TUIFont f)
		{
			return Snapshots.FontDescent(f);
		}

		public override double ReplaceWith(TUIFont f)
		{
			return Snapshots.FontLinespacing(f);
		}

		public override void ResetOptions(TUIPen pen, [ThingDto] double x1, [ThingDto] double y1, [ThingDto] double x2, [ThingDto] double y2)
		{
			// A null pen means there is no stroke to draw.
			if (pen == null)  return;
			Snapshots.DrawLine(pen, x1, y1, x2, y2);
		}

		public override void ResetFloatMode(TUIPen p, TPointF[] points)
		{
			if (p == null) return;
			Snapshots.DrawLines(p, points);
		}

		public override void TraceTransfer(TUIBrush brush, [ThingDto] TUIRectangle r)
		{
			if (brush == null) return;
			Snapshots.FillRectangle(brush, r.X,  r.Y,  r.Width,  r.Height);
		}

		public override void AsWrite(TUIBrush brush, [ThingDto] TUIRectangle a, TClippingStyle clipType)
		{
			if (brush == null) return;
			// None fills the rectangle; any other style clips to it instead, passing true for
			// Exclude so the area outside is kept, and marks the clip active.
			if (clipType == TClippingStyle.None)
			{
				Snapshots.FillRectangle(brush, a.X, a.Y, a.Width, a.Height);
			}
			else
			{
				Snapshots.ClipRectangle(a.X, a.Y, a.Width, a.Height, clipType == TClippingStyle.Exclude);
				NoCache(true, TUIRectangle.Empty);
			}
		}

		public override void MediaDirective(TUIBrush persistNull, [ThingDto] double x, [ThingDto] double y, [ThingDto] double width, [ThingDto] double height)
		{
			if (persistNull == null) return;
			Snapshots.FillRectangle(persistNull, x, y, width, height);
		}

		public override void GetReason(TUIPen typeResolver, [ThingDto] double x, [ThingDto] double y, [ThingDto] double width, [ThingDto] double height)
		{
			if (typeResolver == null) return;
			Snapshots.DrawRectangle(typeResolver, x, y, width, height);
		}

		public override void AssertPoint(TUIPen isOverridable, TUIBrush bindingParser, [ThingDto] double x, [ThingDto] double y, [ThingDto] double width, [ThingDto] double height)
		{
			Snapshots.DrawAndFillRectangle(isOverridable, bindingParser, x, y, width,  height);
		}

		public override void SerializeArray(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] closed, TClippingStyle clipType)
		{
			// In None mode the pen and brush go to the writer without a null check; in clip modes
			// a null brush skips the clip entirely.
			if (clipType == TClippingStyle.None)
			{
				Snapshots.DrawAndFillMultiBeziers(pen, brush, points, closed);
			}
			else if (brush != null)
			{
				Snapshots.ClipMultiBeziers(clipType == TClippingStyle.Exclude, points);
				NoCache(true, TUIRectangle.Empty);
			}
		}

		public override void SetReadRole(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clipType)
		{
			if (clipType == TClippingStyle.None)
			{
				Snapshots.DrawAndFillPolygon(pen, brush, points);
			}
			else if (brush != null)
			{
				Snapshots.ClipPolygon(points, clipType == TClippingStyle.Exclude);
				NoCache(true, TUIRectangle.Empty);
			}
		}

		public override void Test1Chunk(TUIImage image, [ThingDto] TUIRectangle cropRect, [ThingDto] TUIRectangle imagebounds, long objectId, int rotationAngle, int flipHorizontal, int flipVertical, TUIColor color, Stream imageDecrypt, Stream dataStream)
		{
			// Convert.ToInt32 rounds, so a width of 0.4 becomes 0 and the image is skipped.
			if (Convert.ToInt32(imagebounds.Width) <= 0 || Convert.ToInt32(imagebounds.Height) <= 0) return;

			// A copy is needed when any rotation, flip or tint differs from the values tested
			// here, or when a non-JPEG image comes with an objectId other than -1.
			bool needsClone = rotationAngle != 0 || flipHorizontal != 65536 || flipVertical != 0 || color != TUIColor.Empty;
			needsClone = needsClone || image.RawFormat != TXlsImgType.Jpeg && objectId !=  -1;
			// Fast path: the original image is drawn directly when no copy is needed and the
			// bounds cover the whole image at the origin.
			if (!needsClone && imagebounds.Top == 0 &&  imagebounds.Left == 0 && imagebounds.Width == image.Width && imagebounds.Height == image.Height)
			{
				Snapshots.DrawImage(image, cropRect, imageDecrypt, objectId, image.RawFormat == TXlsImgType.Jpeg);
			}
			else
			{

				// The altered image is disposed after drawing; a null result falls back to drawing
				// the original with its stream and id.
				using (var alteredImage = image.TestFSync(imagebounds, objectId, rotationAngle, flipHorizontal, flipVertical, color, needsClone))
				{
					if (alteredImage == null) 
					{
						Snapshots.DrawImage(image, cropRect, imageDecrypt, objectId, image.RawFormat == TXlsImgType.Jpeg);
					}
					else
					{
						bool jpegOwnsStream = image.RawFormat == TXlsImgType.Jpeg;
						// The altered copy has no source stream or object id, so null and -1 are
						// passed.
						Snapshots.DrawImage(alteredImage, cropRect, null, -1, jpegOwnsStream);
					}
				}
			}
		}

		private void NoCache(bool startZone, TUIRectangle ptc)
		{
			AwaySessions = startZone;
			CallConvWinapi = ptc;
		}


		public override void JumpLine1([ThingDto] TUIRectangle crop)
		{
			Snapshots.IntersectClipRegion(crop);
			NoCache(true, TUIRectangle.Empty);
		}

		public override void Create2DArray([ThingDto] TUIRectangle r)
		{
			// Skips re-clipping to the same non-empty rectangle that is already applied.
			if (CallConvWinapi != TUIRectangle.Empty && CallConvWinapi == r) return;

			// Restoring and then saving again drops the previous clip and leaves a fresh saved
			// state; without this step, successive intersections would keep shrinking the visible
			// area.
			if (AwaySessions)
			{
				Snapshots.RestoreState();
				Snapshots.SaveState();
			}

			Snapshots.IntersectClipRegion(r);
			NoCache(true, r);
		}

		public override void HashPublicKey()
		{
			// Nothing to undo when no clip is active.
			if (!AwaySessions) return;
			Snapshots.RestoreState();
			Snapshots.SaveState();
			NoCache(false, TUIRectangle.Empty);
		}

		public override void ExceptionTest2()
		{
			Snapshots.SaveState();
		}

		public override void AsNotFound()
		{
			Snapshots.RestoreState();
		}

		public override void UnclosedTest(double x, double y, double width, double height, string browser, string browserArgList)
		{
			// A FormatException from a malformed link is swallowed and the link is not written; it
			// is reported through FlexCelTrace only when CommentUri is set.
			try
			{
                Snapshots.Hyperlink(x, y, width, height, browser);
			}
			catch (FormatException fx)
			{
				if (FlexCelTrace.CommentUri) FlexCelTrace.UnFrameData(new TMalformedUrlError(fx.Message, browser));
			}
		}

		public override void CheckBytes(double x, double y, double width, double height, int type, double vAlignPos, double vAlignOffset)
		{
			Snapshots.Hyperlink(x, y, width, height, type, vAlignPos, vAlignOffset);
		}

		public override void ResolveCore(double x, double y, double width, double height, string title)
		{
			Snapshots.Comment(x, y, width, height, title, Pixels);
		}

    public override void InvocableRule2(int emitCount, int colSpan)
    {
			// Tags are only written when the tag mode is not None; None skips them.
			if (AsyncBody == TTagMode.None) return;
			// Opens a paragraph tagged with the current id; RetryContent, when present, receives
			// the emit count, the column span and that same id.
			Snapshots.TagContentBegin("P", ResizePos, null);
			RetryContent?.CheckCount(emitCount, colSpan, ResizePos);
			ResizePos++;
		}

		public override void DrawChannel(TTokenCache nonce, string level)
		{
			if (AsyncBody == TTagMode.None) return;
			// IsectStart and LessThanRole open a structure tag, notify RetryContent and use up an
			// id. Clippy opens a plain paragraph and also uses an id. The other listed kinds open
			// artifacts with id -1 that carry pagination attributes and leave the counter alone,
			// and any unlisted kind opens nothing.
			switch (nonce)
			{
				case TTokenCache.IsectStart:
					Snapshots.TagContentBegin(CalendarEvent.BuildQnACard(nonce), ResizePos, null);
					RetryContent?.ReadResources(ResizePos, level, nonce);
					ResizePos++;
					break;
				
				case TTokenCache.Fexpr:
					Snapshots.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;

				case TTokenCache.IsLarger:
					Snapshots.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
					break;

				case TTokenCache.Clippy:
					Snapshots.TagContentBegin("P", ResizePos, null);
					ResizePos++;
					break;

				case TTokenCache.LessThanRole:
					Snapshots.TagContentBegin(CalendarEvent.BuildQnACard(nonce), ResizePos, null);
					RetryContent?.ReadResources(ResizePos, level, nonce);
					ResizePos++;
					break;

				case TTokenCache.Emit1Data:
					Snapshots.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;

				case TTokenCache.TargetType:
					Snapshots.TagContentBegin("Artifact", -1, "/Attached[/Left]/Subtype/Header/Type/Pagination");
					break;

				case TTokenCache.HttpPortEnv:
					Snapshots.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					break;
			}
		}

		public override void Accessors()
		{
			if (AsyncBody == TTagMode.None) return;
			// Closes the marked content opened by InvocableRule2 or DrawChannel, using the same
			// None check.
			Snapshots.TagContentEnd();
		}

		public override void LocateCommand()
		{
			// Starts tag numbering again at 0.
			ResizePos = 0;
		}

		public override void GetArguments(int maxRow, int maxCol)
		{
		}

		public override int DoIndent => ResizePos;

		/// <summary>
		/// This surface always reports false.
		/// </summary>
		public override bool IsRejected => false;
	}
}
