/*
 * Forwards a generic drawing interface to a PdfWriter: text, lines, rectangles, polygons, Bézier
 * paths, images, hyperlinks and comments each become one or two writer calls, and many of them
 * return early on a null pen or brush. Clipping is tracked in useBaseReader and clipRect. After a
 * clip is applied, a new clip or a reset restores and re-saves the writer's graphics state, which
 * needs a SaveState issued beforehand, for example through GetParents. When structureOutput is not
 * None, the tagging methods open and close marked content, numbering tagged items with structKey
 * and handing the same key to boxes.
 */
using System;
using System.IO;

using FlexCel.Pdf;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ComplexEntity: DockerOutline
    {
		[Borrower]
		private readonly PdfWriter pdfCanvas;
		/// <summary>
		/// True while a clip applied here is in force. Clips can only narrow the current region, so
		/// TestCtor and RunTask drop one by restoring and re-saving the graphics state.
		/// </summary>
		private bool useBaseReader = false;
		/// <summary>
		/// Rectangle of the last TestCtor clip. It is Empty after a shape, intersect or reset clip,
		/// so TestCtor never skips its work after those.
		/// </summary>
		private TUIRectangle clipRect = TUIRectangle.Empty;

		internal ComplexEntity(PdfWriter pdfCanvas, TTagMode structureOutput, BuildsSample boxes)
		{
			this.pdfCanvas = pdfCanvas;
			this.structureOutput = structureOutput;
			this.boxes = boxes;
		}

        /// <summary>
        /// Both scale factors are 1, so a 595 by 842 page gives the rectangle (0, 0, 595, 842).
        /// </summary>
        public static TUIRectangle CanResolve(TPaperDimensions pageSize)
        {
            double scaleY = 1;
            double scaleX = scaleY;

            return new TUIRectangle(0, 0, pageSize.Width * scaleX, pageSize.Height * scaleY);
        }

        public override TUIRectangle ValuePlusTwo => clipRect;

        public override void OnStateChanged(double x0, double y0, double x1)
		{
			pdfCanvas.Rotate(x0, y0, x1);
        }

		public override void HasClaims(double x0, double y0)
		{
			pdfCanvas.ScaleBy(x0, y0);
		}

		public override void Capitalize(double a, double b, double c, double d)
		{
			pdfCanvas.ScaleBy(a, b, c, d);
		}

        public override TPointF ResolveAsType([EventSpec]TPointF p)
		{
			return pdfCanvas.Transform(p);
		}

		public override TPointF DoSend(TPointF p, double[] Matrix)
		{
			return pdfCanvas.Transform(p, Matrix);
		}

		public override double[] GetStatus()
		{
			return pdfCanvas.GetMatrix();
		}

		public override void HeaderExpose(UnassignSeat s, TUIFont font, TUITextDecoration sf, TUIBrush brush, 
            ref double x, double y, bool ignoreSpaces, double extraSpace, MethodSpec spellCheckWord)
		{
			pdfCanvas.DrawString((string)s.PTable, font, sf, brush, x, y);
			// Only when ignoreSpaces is set does x move past the drawn text, by the width GetSlice
			// measures for it.
			if (ignoreSpaces)
			{
				x += GetSlice(s, font, new TPointF(x,y), spellCheckWord).Width;
			}
		}

		public override void GetBinder(UnassignSeat s, TUIFont font, TUITextDecoration sf, TUIPen pen, TUIBrush brush, 
            ref double x, double y, bool ignoreSpaces, double extraSpace, MethodSpec spellCheckWord)
		{
			pdfCanvas.DrawString((string)s.PTable, font, sf, pen, brush, x, y);
			if (ignoreSpaces)
			{
				x += GetSlice(s, font, new TPointF(x,y), spellCheckWord).Width;
			}
		}

		public override double AddTerminal(double w, TFlxReadingOrder readingOrder)
		{
			// Widths come back as given, whatever the reading order.
			return w;
		}

		public override TUISize GetSlice(UnassignSeat s, TUIFont Param1, TPointF p, MethodSpec stringFormat)
		{
			return pdfCanvas.MeasureString((string)s.PTable, Param1);

		}

		public override TUISize CheckColor(UnassignSeat s, TUIFont Param1, MethodSpec stringFormat)
		{
			// Null or empty text is measured as UnassignSeat.CbFrame so the result keeps the
			// height the writer reports for it, then the width is set to zero.
			if (s.PTable == null || s.PTable.Length == 0)
			{
				TUISize sz = GetNode(UnassignSeat.CbFrame, Param1, stringFormat);
				sz.Width = 0;
				return sz;
			}
			return GetNode(s, Param1, stringFormat);
		}

		public override TUISize GetNode(UnassignSeat s, TUIFont dockItem, MethodSpec storageFormat)
		{
			return pdfCanvas.MeasureString((string)s.PTable, dockItem);
		}

		public override double HandleChanged(TUIFont generateFilePath)
		{
			return pdfCanvas.FontDescent(generateFilePath);
		}

		public override double RunEmbedded(TUIFont connectionTimeMinutes)
		{
			return pdfCanvas.FontLinespacing(connectionTimeMinutes);
		}

		public override void IsMaxima(TUIPen stroke, [EventSpec] double x1, [EventSpec] double y1, [EventSpec] double x2, [EventSpec] double y2)
		{
			// A null pen means no outline, so nothing is drawn.
			if (stroke == null) return;
			pdfCanvas.DrawLine(stroke, x1, y1, x2, y2);
		}

		public override void IsBaseOf(TUIPen stroke, TPointF[] p)
		{
			if (stroke == null) return;
			pdfCanvas.DrawLines(stroke, p);
		}

		public override void MakeJoinText(TUIBrush brush, [EventSpec] TUIRectangle r)
		{
			if (brush == null) return;
			pdfCanvas.FillRectangle(brush, r.X, r.Y, r.Width, r.Height);
		}

		public override void MakeSafe(TUIBrush brush, [EventSpec] TUIRectangle r, TClippingStyle clipping)
		{
			if (brush == null) return;
			// Fill paints the rectangle; any other style turns it into a clip instead, with
			// Exclude keeping the area outside it.
			if (clipping == TClippingStyle.Fill)
			{
				pdfCanvas.FillRectangle(brush, r.X, r.Y, r.Width, r.Height);
			}

			else
			{
				pdfCanvas.ClipRectangle(r.X, r.Y, r.Width, r.Height, clipping == TClippingStyle.Exclude);
				// Storing Empty keeps TestCtor from treating a later rectangle as already in
				// force.
				SetClip(true, TUIRectangle.Empty);
			}
		}

		public override void GetSearchUrl(TUIBrush brush, [EventSpec] double x1, [EventSpec] double y1, [EventSpec] double x2, [EventSpec] double y2)
		{
			if (brush == null) return;
			pdfCanvas.FillRectangle(brush, x1, y1, x2, y2);
		}

		public override void OnDrop(TUIPen pen, [EventSpec] double x1, [EventSpec] double y1, [EventSpec] double x2, [EventSpec] double y2)
		{
			if (pen == null) return;
			pdfCanvas.DrawRectangle(pen, x1, y1, x2, y2);
		}

		public override void ObjectEquals(TUIPen stroke, TUIBrush brush, [EventSpec] double x1, [EventSpec] double y1, 
            [EventSpec] double x2, [EventSpec] double y2)
		{
			pdfCanvas.DrawAndFillRectangle(stroke, brush, x1, y1, x2, y2);
		}

		public override void TestElement(TUIPen pen, TUIBrush brush, TPointF[][] p, bool[] isBezier, TClippingStyle clipping)
		{
			// Fill draws and fills the paths in one call. The other styles only clip, and only
			// when a brush is given, so a null brush leaves the clip as it was.
			if (clipping == TClippingStyle.Fill)
			{
				pdfCanvas.DrawAndFillMultiBeziers(pen, brush, p, isBezier);
				return;
			}

			if (brush != null)
			{
				pdfCanvas.ClipMultiBeziers(clipping == TClippingStyle.Exclude, p);
				SetClip(true, TUIRectangle.Empty);
			}
		}

		public override void GetCommit(TUIPen pen, TUIBrush brush, TPointF[] p, TClippingStyle clipping)
		{
			// Same split as the Bézier case: with a clip style, a null brush changes nothing.
			if (clipping == TClippingStyle.Fill)
			{
				pdfCanvas.DrawAndFillPolygon(pen, brush, p);
				return;
			}

			if (brush != null)
			{
				pdfCanvas.ClipPolygon(p, clipping == TClippingStyle.Exclude);
				SetClip(true, TUIRectangle.Empty);
			}
		}

		public override void SetWithBuffer(TUIImage img, [EventSpec] TUIRectangle destRect,
			[EventSpec] TUIRectangle crop, Int64 pictid, int Brightness, int Contrast, int gamma, TUIColor recolor, Stream imageStream)
		{
			// Crop sizes are rounded to whole units first: a crop 0.4 wide rounds to 0 and nothing
			// is drawn.
			if (Convert.ToInt32(crop.Width) <= 0 || Convert.ToInt32(crop.Height) <= 0) return;

			// Any colour adjustment away from the values treated as neutral here (0, 65536, 0, no
			// recolor) forces a resample. So does a non-JPEG image whose picture id is not -1.
			bool tmpResample = Brightness != 0 || Contrast != 65536 || gamma != 0 || recolor != TUIColor.Empty;
			tmpResample = tmpResample || (img.RawFormat != TXlsImgType.Jpeg && pictid != -1);
			// The source stream is reused only when no resample is needed and the crop is the full
			// image starting at the top-left corner.
			if (!tmpResample && crop.Top == 0 && crop.Left == 0 && crop.Width == img.Width && crop.Height == img.Height)
			{
				pdfCanvas.DrawImage(img, destRect, imageStream, pictid, img.RawFormat == TXlsImgType.Jpeg);
				return;
			}

			using (TUIImage newImg = img.SetDefinition(crop, pictid, Brightness, Contrast, gamma, recolor, tmpResample))
			{
				// When SetDefinition yields no image, the original is drawn whole with its stream
				// and id.
				if (newImg == null)
				{
					pdfCanvas.DrawImage(img, destRect, imageStream, pictid, img.RawFormat == TXlsImgType.Jpeg);
				}
				else
				{
					bool isJpeg = img.RawFormat == TXlsImgType.Jpeg;
					// The derived image has no source stream, so the id passed is -1; the JPEG
					// flag still comes from the source format.
					pdfCanvas.DrawImage(newImg, destRect, null, -1, isJpeg);
				}
			}
		}

		/// <summary>
		/// One shared look for every comment ReadParameter writes: a square note with white and
		/// black colours.
		/// </summary>
		private static readonly TPdfCommentProperties OutputFile = new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);


		private void SetClip(bool useBaseReader, TUIRectangle clipRect)
		{
			this.useBaseReader = useBaseReader;
			this.clipRect = clipRect;
		}

		public override void ForeachLine([EventSpec] TUIRectangle nClip)
		{
			// Intersects without restoring, so this clip stacks on any earlier one until a
			// restore.
			pdfCanvas.IntersectClipRegion(nClip);
			SetClip(true, TUIRectangle.Empty);
		}

		public override void TestCtor([EventSpec] TUIRectangle nClip)
		{
			// Repeating the rectangle already in force does nothing: two calls with (0, 0, 100,
			// 50) clip once. An Empty clipRect never matches, so shape clips are always replaced.
			if (clipRect != TUIRectangle.Empty && clipRect == nClip) return;

			// Restoring drops the earlier clip; saving again leaves a state on the stack for the
			// next restore.
			if (useBaseReader)
			{
				pdfCanvas.RestoreState();
				pdfCanvas.SaveState();
			}
			pdfCanvas.IntersectClipRegion(nClip);
			SetClip(true, nClip);
		}

		public override void RunTask()
		{
			// Without an active clip there is nothing to undo, and the state stack stays
			// untouched.
			if (!useBaseReader) return;
			pdfCanvas.RestoreState();
			pdfCanvas.SaveState();
			SetClip(false, TUIRectangle.Empty);
		}

		public override void GetParents()
		{
			// Pairs with BuildEvent. The restore/save pairs in TestCtor and RunTask pop back to
			// the most recent saved state and push it again.
			pdfCanvas.SaveState();
		}

		public override void BuildEvent()
		{
			pdfCanvas.RestoreState();
		}

		public override void Finish(double x, double y, double Width, double Height, string text, 
            string NotesPath)
		{
			// A FormatException from the writer drops the link. If tracing is on, a malformed-URL
			// error with the text is reported, and drawing goes on.
			try
			{
				pdfCanvas.Hyperlink(x, y, Width, Height, text);
			}
			catch (FormatException ex)
			{
				if (FlexCelTrace.RankCodeKey) FlexCelTrace.ComputeSum(new TMalformedUrlError(ex.Message, text));
			}
		}

		public override void AfterScenario(double x, double y, double Width, double Height, 
            int target, double targetX, double targetY)
		{
			pdfCanvas.Hyperlink(x, y, Width, Height, target, targetX, targetY);
		}

		public override void ReadParameter(double fx, double fy, double Width, double Height, 
            string text)
		{
			pdfCanvas.Comment(fx, fy, Width, Height, text, OutputFile);
		}

		#region Boxes
		private readonly TTagMode structureOutput;
		[Borrower]
		private readonly BuildsSample boxes;

		/// <summary>
		/// Next marked-content id. Each tagged paragraph or box takes it and then increments it,
		/// while artifacts use -1 and take none.
		/// </summary>
		private int structKey = 0;

		public override void AlterRoute(int dataMinimum, int CountSecond)
		{
			// Tags are written only when structureOutput is not None, so every tagging method
			// shares this guard.
			if (structureOutput == TTagMode.None) return;

			// The key goes to the tag and to boxes before the increment: with structKey 3 both get
			// 3, and the next item gets 4.
			pdfCanvas.TagContentBegin("P", structKey, null);
			if (boxes != null) boxes.FindRulesets(dataMinimum, CountSecond, structKey);
			structKey++;
		}

		public override void GuidToString(JsonSchemaType boxType, string designName)
		{
			if (structureOutput == TTagMode.None) return;

			// Artifact kinds are tagged with -1 and use no key; kinds not listed open no tag at
			// all.
			switch (boxType)
			{
				default:
					return;

				case JsonSchemaType.TimerHandle:
					pdfCanvas.TagContentBegin(WorkerRole.MarkFoldStart(boxType), structKey, null);					
					if (boxes != null) boxes.EmitOperator(structKey, designName, boxType);
					structKey++;
					return;

				case JsonSchemaType.NotPublic:
					pdfCanvas.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					return;

				case JsonSchemaType.AutoShowFrame:
					pdfCanvas.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
					return;

				// Tagged as a plain paragraph with its own key but not reported to boxes.
				case JsonSchemaType.Secondary:
					pdfCanvas.TagContentBegin("P", structKey, null);
					structKey++;
					return;

				case JsonSchemaType.Soap11:
					pdfCanvas.TagContentBegin(WorkerRole.MarkFoldStart(boxType), structKey, null);
					if (boxes != null) boxes.EmitOperator(structKey, designName, boxType);
					structKey++;
					return;

				case JsonSchemaType.ReaderType:
					pdfCanvas.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					return;
				case JsonSchemaType.StatsLock:
					pdfCanvas.TagContentBegin("Artifact", -1, "/Attached[/Left]/Subtype/Header/Type/Pagination");
					return;
				case JsonSchemaType.InnerRegister:
					pdfCanvas.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
					return;
			}
		}

		public override void OnClosing()
		{
			if (structureOutput == TTagMode.None) return;

			// Closes the most recently opened marked content, so each call should follow a call
			// that opened a tag.
			pdfCanvas.TagContentEnd();
		}

		public override void FindOneAs()
		{
			// The next tagged item gets id 0 again.
			structKey = 0;
		}

		public override void GenerateValue(int RowIndex, int firstRowIndex)
		{
			if (structureOutput == TTagMode.None) return;

			// Row 0 also stores firstRowIndex. Every row stores the current key minus
			// firstRowIndex, so structKey 12 with firstRowIndex 10 stores 2.
			if (RowIndex == 0) commonRows.InternalCall = firstRowIndex;
			commonRows[RowIndex] = structKey - firstRowIndex;
		}

		/// <summary>
		/// Number of keys handed out since the last FindOneAs.
		/// </summary>
		public override int LogOnMode => structKey;

		public override bool Localization => false;

		private readonly FubuRegistry commonRows = new FubuRegistry();


		#endregion
	}
}
