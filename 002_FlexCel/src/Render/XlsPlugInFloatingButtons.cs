/*
 * Renders a rectangular block of worksheet cells into an image, measures the page area a sheet
 * needs, and lays out rich text by measuring it, wrapping it into lines and drawing it block by
 * block. The static entry points each create a fresh PluginFixture, call SetArguments, do their
 * work in a try block and always call EmitAttribute in finally, so each call starts from clean
 * per-instance state. TestOne sets up shared fields from the workbook, draws cells row by row onto
 * a canvas and then adds links, comments and optional headers. MonoSymbolFile wraps text into
 * lines by measuring candidate substrings. PersonElement and CloneContext are LayoutRenderer
 * callbacks that measure and draw one rich-text block at a time.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Globalization;
using System;




		#region XlsPlugin

namespace FlexCel.Render
{
		#region PluginFixture

internal partial class PluginFixture : Conference
{
	/// <summary>
	/// Adds a clickable area for each hyperlink that overlaps the given cell range, placed relative
	/// to the image rectangle whose top-left matches the range's top-left cell.
	/// </summary>
	private void UnscheduleJob(TXlsCellRange SiteBase, TUIRectangle Fulltrack)
	{
		// Hidden hyperlinks produce no link areas at all.
		if ((CenterThumb & THidePrintObjects.Hyperlynks) != 0) return;
		BlockIdPrefix.LoopHyperLinks(SiteBase, false, delegate(THyperLink DeviceId, TXlsCellRange FormattedPhone)
		{
			// Clips the link's cell range to the rendered range; a link spanning A1:D4 drawn over
			// B2:C3 keeps only B2:C3.
			int Left = Math.Max(FormattedPhone.Left, SiteBase.Left);
			int Right = Math.Min(FormattedPhone.Right, SiteBase.Right);
			
			int Top = Math.Max(FormattedPhone.Top, SiteBase.Top);
			int Bottom = Math.Min(FormattedPhone.Bottom, SiteBase.Bottom);
			
			// An empty intersection (Left > Right or Top > Bottom) means the link lies outside the
			// range; links of type CurrentWorkbook are left out and get no clickable area.
			if (Left <= Right && Top <= Bottom && (DeviceId.LinkType != THyperLinkType.CurrentWorkbook))
			{
				// Append and EnqueueCall measure the span between two column or row indexes, so
				// the offset runs from the range start to the link start and the size spans Left
				// through Right inclusive (hence Right + 1). Backslashes in the URL are turned
				// into forward slashes.
				NeverVerify.AddHyperlink(Fulltrack.Left + Append(SiteBase.Left, Left),
					Fulltrack.Top + EnqueueCall(SiteBase.Top, Top), 
					Append(Left, checked(Right + 1)), 
					EnqueueCall(Top, checked(Bottom + 1)),
					DeviceId.FullUrl.Replace('\\', '/'),
					DeviceId.Hint);
			}
		});
	}
	
	/// <summary>
	/// Adds a comment area for every cell comment inside the range, sized to the full merged area
	/// of its cell clipped to the range.
	/// </summary>
	private void MoveToFront(TXlsCellRange Northing, TUIRectangle TokenLength)
	{
		if ((CenterThumb & THidePrintObjects.Comments) != 0) return;

		// Rows past the last row that holds comments are never visited, even when the range goes
		// further down.
		int maxRow = Math.Min(Northing.Bottom, BlockIdPrefix.CommentRowCount());
		for (int r = Northing.Top; r <= maxRow; r++)
		{
			// Comment indexes in a row are 1-based, running from 1 to CommentCountRow(r)
			// inclusive.
			for (int ic = 1; ic <= BlockIdPrefix.CommentCountRow(r); ic++)
			{
				TRichString rs = BlockIdPrefix.GetCommentRow(r, ic);
				int c = BlockIdPrefix.GetCommentRowCol(r, ic);
				// Comments whose column falls outside the range are skipped before the merged
				// bounds are looked up.
				if (c < Northing.Left || c > Northing.Right) continue;
				// A comment on a merged cell covers the whole merged block, which can extend
				// beyond the range and is clipped below.
				TXlsCellRange merged = BlockIdPrefix.CellMergedBounds(r, c);
				
				int Left = Math.Max(merged.Left, Northing.Left);
				int Right = Math.Min(merged.Right, Northing.Right);
				
				int Top = Math.Max(merged.Top, Northing.Top);
				int Bottom = Math.Min(merged.Bottom, Northing.Bottom);

				if (Left <= Right && Top <= Bottom)
				{
					NeverVerify.AddComment(TokenLength.Left + Append(Northing.Left, Left),
						TokenLength.Top + EnqueueCall(Northing.Top, Top), 
						Append(Left, checked(Right + 1)), 
						EnqueueCall(Top, checked(Bottom + 1)),
						rs.ToString(CultureInfo.CurrentCulture));
				}
			}
		}
	}

	/// <summary>
	/// Draws the cells from rows AllowForking..SuccessThreshold and columns
	/// RepetitionConstraints..SaverFunctions into a new image and returns it. IonikStyle scales the
	/// image against ChunkRecs, and DistributionList turns on the NextStage pass drawn with
	/// smoothing off. WorkflowView adds the final ResetClip, ParseBooleanOr and GetChunkFor passes,
	/// and IsEmailType keeps the background transparent.
	/// </summary>
	private TUIImage TestOne(ExcelFile GrossLiteralStringParse, int AllowForking, int RepetitionConstraints, int SuccessThreshold, int SaverFunctions, bool DistributionList, double IonikStyle, TUISmoothingMode TypecatSignature, TUIInterpolationMode FootnoteNumber, bool ExportTime, bool WorkflowView, bool IsEmailType, Viewport IssueSearch)
	{
	    EllipseOffset = GrossLiteralStringParse;

		TXlsCellRange range = new TXlsCellRange(AllowForking, RepetitionConstraints, SuccessThreshold, SaverFunctions);
		GetEndPoint(range, 0, 1);
		GetJobKeys(range, 0);

		InMeasure = GrossLiteralStringParse.PrintGridLines;
        OuterJoined = BlockIdPrefix.PrintBlackAndWhite;
		MdPinvokeImpl = BlockIdPrefix.SheetIsRightToLeft;
		RgbTable = GrossLiteralStringParse.ShowFormulaText;
		// Gridline color from the workbook, with light gray used as the fallback passed to
		// ToColor.
		CommentRegEx = GrossLiteralStringParse.GridLinesColor.ToColor(EllipseOffset, Colors.LightGray);

		// Size of the whole range, measured from its first row and column up to the cell after the
		// last one.
		TUIRectangle baseBounds = new TUIRectangle(0, 0, Append(RepetitionConstraints, checked(SaverFunctions + 1)), EnqueueCall(AllowForking, checked(SuccessThreshold + 1)));

		// Example: a range 500 units wide with IonikStyle equal to ChunkRecs gives a 500-pixel
		// image; doubling IonikStyle doubles it to 1000. The checked cast throws on overflow
		// rather than wrapping.
		int imWidth = checked((int)Math.Round(baseBounds.Width * IonikStyle / ChunkRecs));
		int imHeight = checked((int)Math.Round(baseBounds.Height * IonikStyle / ChunkRecs));

		// White is used only when DistributionList is on and IsEmailType is off; otherwise the
		// image starts with an empty color.
		TUIColor transp = (DistributionList && !IsEmailType) ? Colors.White : TUIColor.Empty;

        using (TUIGraphicsCreator graphCreator = TUIGraphicsCreator.Create(IonikStyle, TypecatSignature, ExportTime, FootnoteNumber, transp, imWidth, imHeight))
		{
			NeverVerify = graphCreator.GetCanvas();
			NeverVerify.CreateSFormat();
			try
			{
				TUIRectangle partRect = new TUIRectangle(0, 0, baseBounds.Width + 1, baseBounds.Height + 1);
			    // IsEvaluator is paired with WriteDateTime in the finally block below, so it is
			    // undone even if drawing throws.
			    IpBoth.IsEvaluator(range);
			    try
			    {
			        TUIRectangle pageRect = new TUIRectangle(0, 0, 0, 0);
			        // NextStage runs with smoothing off, and the try/finally restores the caller's
			        // smoothing mode before cells are drawn.
			        if (DistributionList)
			        {
			            graphCreator.SmoothingMode = TUISmoothingMode.None;
			            try
                        {
			                NextStage(range, partRect);
                        }
			            finally
			            {
			                graphCreator.SmoothingMode = TypecatSignature;
			            }
			        }

			        WithClause cells = new WithClause();
			        for (int r = AllowForking; r <= SuccessThreshold; r++)
			        {
			            // Rows of zero height are skipped entirely and do not advance the Y
			            // position, so hidden rows take no space in the image.
			            if (BlockIdPrefix.GetRowHeight(r, true) != 0)
			            {
			                pageRect.Height = ToUInt(r);
			                for (int c = RepetitionConstraints; c <= SaverFunctions; c++)
			                {
			                    pageRect.Width = ExactInference(c);
			                    // Cells for which CancelAsync returns true are not drawn, but X
			                    // still moves past their width so later columns stay aligned.
			                    if (!CancelAsync(r, c))
			                    {
			                        ParseType(c, r, c, r, pageRect, baseBounds, cells, true, false, DtoType.Thoroughfare, IssueSearch);
			                    }
			                    // X walks across the columns of the current row; it is reset to 0
			                    // and Y moves down one row height after each row.
			                    pageRect.X += pageRect.Width;
			                }

			                pageRect.X = 0;
			                pageRect.Y += pageRect.Height;
			            }
			        }

			        // ResetClip first clears any clipping left by the cell drawing, then
			        // GetChunkFor is called twice on the same FindAllByTask, first with false and
			        // then with true.
			        if (WorkflowView)
			        {
                        NeverVerify.ResetClip();

			            ParseBooleanOr(range, baseBounds, cells, out double splitSize, out double headerSize, false);

			            FindAllByTask ib = new FindAllByTask(BlockIdPrefix, NeverVerify, EncryptionKey, FlagSynthetic, THidePrintObjects.None,
			                UnknownSender, NextActionTime, this, baseBounds, ResetUser);

			            GetChunkFor(range, baseBounds, ib, false);
			            GetChunkFor(range, baseBounds, ib, true);
			        }
                }
			    finally
			    {
                    IpBoth.WriteDateTime();
                }
			}
			finally
			{
				NeverVerify.DestroySFormat();
			}
            // The image is taken from the creator before the using block disposes it.
            return graphCreator.UnlockImage();
		}
	}

	/// <summary>
	/// Static entry point that renders a cell range to an image on a new fixture. FlagSynthetic
	/// must be set before SetArguments runs, and the viewport is always Viewport.GlobalIgnore.
	/// </summary>
	public static TUIImage AddData(ExcelFile DataProperty, int MaxMessageSize, int NextTableName, int RegEx, int PackagesId, bool AutoDetect, double KeyPrefix, TUISmoothingMode CheckResponse, TUIInterpolationMode CheckScriptSignature, bool IndexFlags, double ResultCode, bool AnswerDay, bool DomainJoin)
	{
		PluginFixture xif = new PluginFixture();
		xif.FlagSynthetic = ResultCode;
		xif.SetArguments();
		try
		{
            return xif.TestOne(DataProperty, MaxMessageSize, NextTableName, RegEx, PackagesId, AutoDetect, KeyPrefix, CheckResponse, CheckScriptSignature, IndexFlags, AnswerDay, DomainJoin, Viewport.GlobalIgnore);
		}
		finally
		{
			xif.EmitAttribute();
		}

	}
	
	/// <summary>
	/// Returns the size a printed page needs for the given cell range: the width and height of the
	/// first range returned by GetFFuncType, plus the print margins converted to points when
	/// AddFilters is true.
	/// </summary>
	public static TUIRectangle NoFocusMessage(ExcelFile AddBulkHeadersSpecifyCollection, int AddTextAfterSelector, int DataSecret, int ConnectingMessage, int RouteEngineBuilder, bool AddFilters)
	{
		PluginFixture xif = new PluginFixture();
        using (DisposeMethod lockInfo = new DisposeMethod())
        {
            xif.UpdateTag(lockInfo.LastStatement);
            xif.EllipseOffset = AddBulkHeadersSpecifyCollection;
            xif.SetArguments();
            try
            {
                TXlsCellRange cr = new TXlsCellRange(AddTextAfterSelector, DataSecret, ConnectingMessage, RouteEngineBuilder);
                TXlsCellRange[] visibleCr = xif.GetFFuncType(cr);
                // Only the first element is used, so GetFFuncType is expected to return at least
                // one range here.
                TXlsCellRange v = visibleCr[0];
                xif.GetEndPoint(v, 0, 1);
                xif.GetJobKeys(v, 0);
                Friend d = xif.AsReadCommand(v);

                TUIRectangle customSizeBR = CreateFSM(AddBulkHeadersSpecifyCollection);
                TUIRectangle customSize = xif.DelayedRaise(customSizeBR);

                xif.WriteJsonDates(v, customSizeBR, customSize, d);

                double w = 0;
                double h = 0;
                if (AddFilters)
                {
                    TXlsMargins Margins = AddBulkHeadersSpecifyCollection.GetPrintMargins();
                    // Margins are in inches; times 72 gives points. Horizontal margins are added
                    // to the width and vertical ones to the height.
                    w = (Margins.Left + Margins.Right) * 72;
                    h = (Margins.Top + Margins.Bottom) * 72;
                }

                // The size runs from the first to the last cell of v inclusive; with no margins w
                // and h stay 0.
                return new TUIRectangle(0, 0, checked(w + xif.Append(v.Left, v.Right + 1)), checked(h + xif.EnqueueCall(v.Top, v.Bottom + 1)));
            }
            finally
            {
                xif.EmitAttribute();
            }
        }
	}

	/// <summary>
	/// Lays out every range from GetFFuncType in two passes. The first pass prepares each range and
	/// finds the smallest FlagSynthetic value among them. The second pass calls EndResize on each
	/// range with that shared minimum.
	/// </summary>
	internal static void StatusMessage7(ExcelFile ErrorMessage, int ArchiveName, TUIRectangle CapitalizedDistinct, TUIRectangle UseHandler, int BidirectionalMap)
	{
		PluginFixture xif = new PluginFixture();
        using (DisposeMethod lockInfo = new DisposeMethod())
        {
            xif.UpdateTag(lockInfo.LastStatement);
            xif.EllipseOffset = ErrorMessage;
            xif.SetArguments();
            try
            {
                TXlsCellRange[] cr = xif.GetFFuncType(new TXlsCellRange(-1, -1, -1, -1));

                // An empty page rectangle falls back to the paper size, and an empty UseHandler
                // falls back to the page rectangle.
                if (CapitalizedDistinct.Width <= 0 || CapitalizedDistinct.Height <= 0) CapitalizedDistinct = CreateFSM(ErrorMessage);
                if (UseHandler.Width <= 0 || UseHandler.Height <= 0) UseHandler = CapitalizedDistinct;

                int i = 0;
                double MinDPI = -1;
                foreach (TXlsCellRange v in cr)
                {
                    Friend d = xif.AsReadCommand(v);
                    xif.PackagesFile = UseHandler;
                    xif.GetEndPoint(v, i, cr.Length);
                    xif.GetJobKeys(v, i);
                    TUIRectangle customSize = xif.DelayedRaise(CapitalizedDistinct);
                    xif.SyncDownBase();
                    xif.WriteJsonDates(v, CapitalizedDistinct, customSize, d);
                    // MinDPI starts at -1 as a "not set" marker, so the first range always sets
                    // it; after that only smaller values replace it.
                    if (MinDPI < 0 || xif.FlagSynthetic < MinDPI) MinDPI = xif.FlagSynthetic;

                    i = checked(i + 1);
                }

                // If GetFFuncType returned no ranges, MinDPI is still -1 and an internal error is
                // thrown rather than calling EndResize with no value.
                if (MinDPI < 0) FlxMessages.ThrowException(FlxErr.ErrInternal);

                // The second pass needs the final MinDPI, which is only known once every range has
                // been through the first loop.
                i = 0;
                foreach (TXlsCellRange v in cr)
                {
                    xif.EndResize(ArchiveName, CapitalizedDistinct, UseHandler, BidirectionalMap, v, i, cr.Length, MinDPI);
                    i = checked(i + 1);
                }
            }
            finally
            {
                xif.EmitAttribute();
            }
        }
	}

	/// <summary>
	/// Returns the paper size as a rectangle at the origin, turned to match the print orientation.
	/// </summary>
	internal static TUIRectangle CreateFSM(ExcelFile InSubquery)
	{
		TPaperDimensions paperSize = InSubquery.PrintPaperDimensions;
		// Landscape swaps the sides; paper 100 wide by 200 high becomes 200 wide by 100 high.
		if (InSubquery.PrintLandscape)
		{
			double w = paperSize.Width;
			paperSize.Width = paperSize.Height;
			paperSize.Height = w;
		}
		return new TUIRectangle(0, 0, paperSize.Width, paperSize.Height);
	}

	/// <summary>
	/// MemberwiseClone makes a shallow copy, so reference-type fields are shared between the clone
	/// and the original.
	/// </summary>
	internal PluginFixture TestCInt64Id()
	{
		return (PluginFixture)MemberwiseClone();
	}
}
#endregion

#region Friend

/// <summary>
/// Holds a start and end index for each of two dimensions and counts how many of them fall before a
/// given limit.
/// </summary>
internal class Friend
{
	internal int AnswerProperty;
	internal int ReleaseExecute;
	internal int Pixels;
	internal int IgnoreIfNull;

	internal Friend(int IndentLevel, int KeysAsRegexs, int ClientId, int AdapterType)
	{
		AnswerProperty = IndentLevel;
		ReleaseExecute = KeysAsRegexs;
		Pixels = ClientId;
		IgnoreIfNull = AdapterType;
	}

	/// <summary>
	/// Clamps the stored end to the last valid index below IsMono; an end of 10 with a limit of 6
	/// gives 5.
	/// </summary>
	internal int QueryOnEmit(int IsMono)
	{
		return Math.Min(ReleaseExecute, checked(IsMono - 1));
	}

	internal int Center(int AspectRatio)
	{
		return Math.Min(IgnoreIfNull, checked(AspectRatio - 1));
	}

	/// <summary>
	/// Counts the indexes from AnswerProperty to the clamped end, inclusive; with AnswerProperty 2,
	/// ReleaseExecute 10 and limit 6 the end is 5 and the count is 4. A clamped end before the
	/// start gives 0.
	/// </summary>
	internal int Remember(int TravelTime)
	{
		int ei = QueryOnEmit(TravelTime);
		if (ei >= AnswerProperty) return checked(ei - AnswerProperty + 1);
		return 0;
	}

	internal int EnsureIsZero(int EndRegexType)
	{
		int ej = Center(EndRegexType);
		if (ej >= Pixels) return checked(ej - Pixels + 1);
		return 0;
	}
}
#endregion

#region AttrSlotSym

/// <summary>
/// Orders cell ranges for sorting, with null ranges placed before all others.
/// </summary>
internal class AttrSlotSym : IComparer<TXlsCellRange>
{
	private readonly bool FdPinvokeImpl;

	public AttrSlotSym(bool NameList)
	{
		FdPinvokeImpl = NameList;
	}

	public int Compare(TXlsCellRange Superposition, TXlsCellRange VisualLines)
	{
		if (Superposition == null)
		{
			if (VisualLines == null) return 0;
			return -1;
		}
		if (VisualLines == null) return 1;

		int res;
		// With the flag on, ranges sort by column first and then by row; with it off, by row and
		// then by column.
		if (FdPinvokeImpl)
		{
			res = Superposition.Left.CompareTo(VisualLines.Left);
			if (res != 0) return res;
		}

		res = Superposition.Top.CompareTo(VisualLines.Top);
		if (res != 0) return res;


		return Superposition.Left.CompareTo(VisualLines.Left);
	}
}

#endregion

#region InsertFlags

/// <summary>
/// Pairs a cell range with the rectangle it occupies.
/// </summary>
internal class InsertFlags
{
	internal TUIRectangle ReqTimedOut;
	internal TXlsCellRange SystemCore;

	public InsertFlags(TXlsCellRange WithException, TUIRectangle Posted)
	{
		ReqTimedOut = Posted;
		SystemCore = WithException;
	}
}

#endregion

#region PersonElement
/// <summary>
/// LayoutRenderer that only measures: it takes rich-text blocks one at a time and adds up their
/// total width, tallest height and largest descent, without drawing anything.
/// </summary>
internal class PersonElement : LayoutRenderer
{
	private TTextAndUnicodeInfo LogFactory;
	private IFlxGraphics PassedCount;
	private TUIFont InitialStart;
	private OAuthReporting DarkResource;

	private double GetByOid;
	private double DocA1;

	/// <summary>
	/// AttachToByte holds the largest offset reported by BaseCtorCall and BitwiseAndRole the
	/// smallest; both start at 0, so the first stays &gt;= 0 and the second &lt;= 0.
	/// </summary>
	private double AlreadyExists = 0;
	private double SetKeywordRole = 0;
	private double AttachToByte = 0;
	private double BitwiseAndRole = 0;

	public PersonElement(TTextAndUnicodeInfo WasProcessed, IFlxGraphics VenuePage, TUIFont Issued,  OAuthReporting Descrption, double WholeWords, double CheckpointTag)
	{
		LogFactory = WasProcessed;
		DocA1 = CheckpointTag;
		DarkResource = Descrption;
		PassedCount = VenuePage;
		InitialStart = Issued;
		GetByOid = WholeWords;
	}
	
	/// <summary>
	/// Measures one text block and adds it to the running totals; a null font means the block uses
	/// the base font.
	/// </summary>
	public void PutBlockAsync(string MoveLayerDown, TFlxFont CurLength)
	{
		TTextAndUnicodeInfo aLine = new TTextAndUnicodeInfo((TRichString)MoveLayerDown, LogFactory.DefinedReadingOrder());

		// Blocks in the base font add their width and may raise the height, but do not touch the
		// offsets or descent.
		if (CurLength == null)
		{
			TUISize size = PassedCount.MeasureStringEmptyHasHeight(aLine, InitialStart, null);
			AlreadyExists += size.Width;
			SetKeywordRole = Math.Max(SetKeywordRole, size.Height);
			return;
		}
		
		Model3 fsh = new Model3(CurLength.Style);
			
		TUIFont fi = DarkResource.ImportLessFile(CurLength, DocA1 * fsh.ConsoleOutName);

        SetModuleName(PassedCount, ref AttachToByte, ref BitwiseAndRole, ref fsh, fi);

		TUISize tSize = PassedCount.MeasureStringEmptyHasHeight(aLine, fi, null);
		
		AlreadyExists += tSize.Width;
		// BitwiseAndRole is <= 0, so subtracting it makes the height larger; a block 12 high with
		// a smallest offset of -3 counts as 15.
		SetKeywordRole = Math.Max(SetKeywordRole, tSize.Height - BitwiseAndRole);
		// The descent kept is the largest font descent plus offset seen across all blocks,
		// starting from the value passed to the constructor.
		GetByOid = Math.Max(GetByOid, PassedCount.FontDescent(fi) + fsh.BaseCtorCall(PassedCount, fi));
	}

    /// <summary>
    /// Widens the running maximum and minimum with this block's BaseCtorCall offset.
    /// </summary>
    private static void SetModuleName(IFlxGraphics AskForDuration, ref double ViewModelPath, ref double Immortal, ref Model3 HighestSeqNo, TUIFont CodeSize)
    {
        double fTop = HighestSeqNo.BaseCtorCall(AskForDuration, CodeSize);
        if (fTop > ViewModelPath) ViewModelPath = fTop;
        if (fTop < Immortal) Immortal = fTop;
    }

	/// <summary>
	/// The total height adds the largest positive offset to the tallest block, so shifted text
	/// still fits.
	/// </summary>
	public TUISize GetUsername()
	{
		return new TUISize(AlreadyExists, SetKeywordRole + AttachToByte);
	}

	public double WriteInt64()
	{
		return GetByOid;
	}
}

#endregion
#region MonoSymbolFile

internal static class MonoSymbolFile
{
	/// <summary>
	/// Changes ActiveDocument to the number of characters from Operations that fit within
	/// ByteBuffer width, starting from the count passed in. If that count already fits, it is left
	/// unchanged.
	/// </summary>
	internal static void BindInt(IFlxGraphics FixedInstances, OAuthReporting ErrorsCount, double TagName, TTextAndUnicodeInfo IsUnrealized,
		TUIFont RequiresAmount, double ByteBuffer, int Operations, ref int ActiveDocument)
	{
        double width = ReplaceItem(FixedInstances, ErrorsCount, TagName, RequiresAmount, IsUnrealized.Substring(Operations, ActiveDocument), out _).Width;
        if (width > ByteBuffer)
		{
			// First guess by proportion: 40 characters measuring 200 wide against a limit of 100
			// gives 20, never less than 1; ShowInTopPane then adjusts the count in place.
			ActiveDocument = Math.Max(checked((int)Math.Round(ActiveDocument * ByteBuffer / width)), 1);
			PosConverter.ShowInTopPane(IsUnrealized.Text.Value, Operations, ref ActiveDocument);

            width = ReplaceItem(FixedInstances, ErrorsCount, TagName, RequiresAmount, IsUnrealized.Substring(Operations, ActiveDocument), out _).Width;
            if (width > ByteBuffer)
			{
                // The guess is still too wide, so characters are removed one at a time until it
                // fits or only one is left.
                while (ActiveDocument > 1 && width > ByteBuffer)
				{
					ActiveDocument = checked(ActiveDocument - 1);
					PosConverter.SegmentEquals(IsUnrealized.Text.Value, Operations, ref ActiveDocument);
                    width = ReplaceItem(FixedInstances, ErrorsCount, TagName, RequiresAmount, IsUnrealized.Substring(Operations, ActiveDocument), out _).Width;
				}
			}
			else
			{
                // The guess fits, so characters are added one at a time; a longer count is kept
                // only while its width stays strictly below the limit.
                while (width < ByteBuffer)
				{
					int testParams = checked(ActiveDocument + 1);
					PosConverter.ShowInTopPane(IsUnrealized.Text.Value, Operations, ref testParams);
                    width = ReplaceItem(FixedInstances, ErrorsCount, TagName, RequiresAmount, IsUnrealized.Substring(Operations, testParams), out _).Width;
                    if (width < ByteBuffer) ActiveDocument = testParams;
				}
			}
		}
	}

    /// <summary>
    /// Splits the text into lines that fit within AllMemberMaps width, storing each line in Devices
    /// and its descent in TimeoutDefault. RawUrl returns the widest line width and the sum of all
    /// line heights. Both lists are cleared first, so they only hold this call's lines.
    /// </summary>
    internal static void TearDown(IFlxGraphics Logger, OAuthReporting MaxRedirects, double TheImage, TTextAndUnicodeInfo RParToken,
		TUIFont ExplicitHeight, double AllMemberMaps, MiscExtensions Devices, out TUISize RawUrl, bool DroppedDups, FirstChrome TimeoutDefault, TAdaptativeFormats Predecessor)
	{
		Devices.Clear();
		TimeoutDefault.Clear();

		int start = 0;
		int lineEnd = 0;
		string s = RParToken.Text.Value;
 		RawUrl = new TUISize(0, 0);

		// A width of zero or less, or empty text, returns no lines and a zero size.
		if (AllMemberMaps <= 0 || s.Length <= 0) return;

		do
		{
			// charCount is the length of the current paragraph, up to the next '\n' or the end of
			// the text.
			int nl = s.IndexOf('\n', start);
			int charCount = checked(s.Length - start);
			if (nl >= 0)
            {
                charCount = checked(nl - start);
            }

			// With DroppedDups on, each line holds a single unit as adjusted by ShowInTopPane,
			// without fitting by width.
			if (DroppedDups)
            {
                lineEnd = 1;
                PosConverter.ShowInTopPane(s, start, ref lineEnd);
            }
			else
			{
				lineEnd = charCount;
				// At least one character is always put on a line, so the loop keeps moving even
				// when one character is wider than the limit.
				BindInt(Logger, MaxRedirects, TheImage, RParToken, ExplicitHeight, AllMemberMaps, start, ref lineEnd);
                if (lineEnd <= 0) lineEnd = 1;

                PosConverter.ShowInTopPane(s, start, ref lineEnd);

			    int max = lineEnd;
			    int min = 1;
                PosConverter.ShowInTopPane(s, start, ref min);
				// When the cut falls inside a word, this looks back for a break character no
				// further than min. If none is found the word is split at the cut.
				if (lineEnd < charCount && lineEnd > 0 && !GetBlobStorage(s[checked(start + lineEnd)]))
				{
					int lineEnd2 = lineEnd;
					while (lineEnd2 >= min)
					{
						lineEnd2 = checked(lineEnd2 - 1);
						if (GetBookmark(s[checked(start + lineEnd2)]))
						{
							lineEnd = lineEnd2;
							break;
						}
					}
				}
				while (lineEnd < max && GetBookmark(s[checked(start + lineEnd)])) lineEnd = checked(lineEnd + 1);
					
				//This is needed if the character that doesn't fit in the text is a space.
				while (lineEnd < charCount && GetBlobStorage(s[checked(start + lineEnd)])) lineEnd = checked(lineEnd + 1);
			}

			// The line never runs past the paragraph end, even when trailing spaces moved lineEnd
			// further.
			int substrCount = Math.Min(charCount, lineEnd);

			Devices.Add(new OuterDest(RParToken.Substring(start, substrCount), true, 0, 0, TAdaptativeFormats.TrickyCast6(Predecessor, start, substrCount)));

			// Geolocator is set when a line ends in a character that is not whitespace and the
			// next character is not a newline, which happens when a line breaks without a space.
			if (checked(start + substrCount - 1 >= 0 && start + substrCount < RParToken.Length
                && !GetBlobStorage(s[checked(start + substrCount - 1)]) 
                && s[checked(start + substrCount)] != '\n'))
			{
				Devices.Geolocator = true;
			}

			// A line ended by a newline is marked with MinusAssign false, and start moves one
			// extra place so the newline is not copied into the next line.
			if (checked(start + lineEnd < s.Length) && s[checked(start + lineEnd)] == '\n')
			{
				Devices[checked(Devices.Count - 1)].MinusAssign = false;
				//the CR\LF line end do not have to be trimmed or the line will scape at the page border.
				if (checked(start + lineEnd < s.Length - 1) && s[start] != '\n') start = checked(start + 1);
			}

            // The last line of the text is also marked with MinusAssign false.
            if (checked(lineEnd + start) >= s.Length)
            {
                Devices[checked(Devices.Count - 1)].MinusAssign = false;
            }

			start = checked(start + lineEnd);

			double cenw = 0;
			TTextAndUnicodeInfo tr = Devices[checked(Devices.Count - 1)].BadSignature;
			TUISize sr = ReplaceItem(Logger, MaxRedirects, TheImage, ExplicitHeight, tr, out cenw);
			// Empty lines measure zero height, so the height of TTextAndUnicodeInfo.M is used
			// instead to keep blank lines visible.
			if (sr.Height == 0)
			{
				sr.Height = ReplaceItem(Logger, MaxRedirects, TheImage, ExplicitHeight, TTextAndUnicodeInfo.M, out _).Height;
			}

			TUISize trsr = sr;
			// Trailing spaces are left out of the width stored on the line, but the untrimmed
			// width still counts toward RawUrl.Width.
			if (tr != null && tr.Length > 0 && tr.ToString()[checked(tr.Length - 1)] == ' ')
			{
				trsr = ReplaceItem(Logger, MaxRedirects, TheImage, ExplicitHeight, tr.RightTrim(), out _);
			}

            Devices[checked(Devices.Count - 1)].WordNavigator = trsr.Width;
			Devices[checked(Devices.Count - 1)].Sub2ProperName = sr.Height;
			
			TimeoutDefault.Add(cenw);

            if (RawUrl.Width < sr.Width)
            {
                RawUrl.Width = sr.Width;
            }

			RawUrl.Height += sr.Height;

		}
		while (start < s.Length);
	}

	/// <summary>
	/// Characters after which a line may break: hyphen, tab, space and the other listed Unicode
	/// spaces and zero-width characters. U+2007, the figure space, is excluded.
	/// </summary>
	private static bool GetBookmark(char SettingName)
	{
        if (SettingName is '-' or '\t' or ' ' or '\u1680')
        {
            return true;
        }

        if (SettingName is >= '\u2000' and <= '\u200A' and not '\u2007')
        {
            return true;
        }

        if (SettingName is '\u205F' or '\u3000' or '\u180E')
        {
            return true;
        }

        if (SettingName is >= '\u200B' and <= '\u200D')
        {
            return true;
        }

        return false;
	}

	/// <summary>
	/// The same set as GetBookmark but without the hyphen; these are the characters that count as
	/// whitespace when a line is cut and trimmed.
	/// </summary>
	private static bool GetBlobStorage(char Sensors)
    {
        if (Sensors is '\t' or ' ' or '\u1680')
        {
            return true;
        }
        
        if (Sensors is >= '\u2000' and <= '\u200A' and not '\u2007')
        {
            return true;
        }

        if (Sensors is '\u205F' or '\u3000' or '\u180E')
        {
            return true;
        }

        if (Sensors is >= '\u200B' and <= '\u200D')
        {
            return true;
        }

        return false;
    }
	
	/// <summary>
	/// Measures rich text and returns its size, with the largest descent in MaximumItems. Plain
	/// text with no rich runs is measured directly in one call, while rich text is measured block
	/// by block through PersonElement.
	/// </summary>
	internal static TUISize ReplaceItem(IFlxGraphics Combine, OAuthReporting MethodToken, double UserQuestion, TUIFont StatusValue, TTextAndUnicodeInfo MsgTypeId, out double MaximumItems)
	{
		double descent = Combine.FontDescent(StatusValue);
		if (MsgTypeId.Text.RTFRunCount == 0)
		{
			MaximumItems = descent;
			return Combine.MeasureStringEmptyHasHeight(MsgTypeId, StatusValue, null);
		}

		if (MsgTypeId.Text.RTFRun(0).FirstChar == 0) descent = 0; //When measuring a string we have to emulate a "\t"+string to get the real height. If we start with a numrun, we don't have to force it.
		PersonElement textM = new PersonElement(MsgTypeId, Combine, StatusValue, MethodToken, descent, UserQuestion);
		MsgTypeId.UnicodeBreak(true, textM);
		MaximumItems = textM.WriteInt64();
		return textM.GetUsername();
	}
}

#endregion

#region CloneContext

/// <summary>
/// LayoutRenderer that draws each rich-text block in its own font and color, lining all blocks up
/// on a shared baseline.
/// </summary>
internal class CloneContext : LayoutRenderer
{
	private ExcelFile NoContent;
	private IFlxGraphics TotalRecived;
	private OAuthReporting SEMICOLON;

	private double Singletons;
	private TUITextDecoration DebuggerError;
	private double Todoist;
	private double AppendLink;

	private double KeyGenerator;
	private double SnOmapFromSrc;

	private TTextAndUnicodeInfo BreakSession;
	private double Emit3Data;

	private double PreIncrement;
	private TUIFont Lexical;
	private TUIBrush ShowToDo;

	private Func<TExcelColor, TUIColor> IndexName;
	public CloneContext(ExcelFile ServiceType, IFlxGraphics Version1, OAuthReporting EventSourcing, 
		double ContentFormat, TUITextDecoration SenderFactory, double DownVotes, double ParsedValue,
		double KeystoreName, double AXFormats, TTextAndUnicodeInfo IsEnum, double DbTransaction,
		double EventType, TUIFont UserMapper, TUIBrush Precedence, Func<TExcelColor, TUIColor> ClientPassword)
	{
		NoContent = ServiceType;
		TotalRecived = Version1;
		SEMICOLON = EventSourcing;
		Singletons = ContentFormat;
		DebuggerError = SenderFactory;
		Todoist = DownVotes;
		AppendLink = ParsedValue;

		KeyGenerator = KeystoreName;
		SnOmapFromSrc = AXFormats;

		BreakSession = IsEnum;
		Emit3Data = DbTransaction;

		PreIncrement = EventType;
		Lexical = UserMapper;
		ShowToDo = Precedence;
		IndexName = ClientPassword;
	}

	/// <summary>
	/// Draws one text block; a null font means the block uses the base font, decoration and brush.
	/// </summary>
	public void PutBlockAsync(string MaxMessageSize, TFlxFont NextTableName)
	{
		TTextAndUnicodeInfo aLine = new TTextAndUnicodeInfo((TRichString)MaxMessageSize, BreakSession.DefinedReadingOrder());

		if (NextTableName == null)
		{
			TotalRecived.DrawString(aLine, Lexical, DebuggerError, ShowToDo, ref Todoist, KeyGenerator + SnOmapFromSrc - (Emit3Data - TotalRecived.FontDescent(Lexical)),
				true, AppendLink, (TUIInfo)null);
			return;
		}
		
		Model3 fsh = new Model3(NextTableName.Style);
			
		// Font size combines the zoom in Singletons, the Model3 scale and PreIncrement.
		TUIFont fi = SEMICOLON.ImportLessFile(NextTableName, Singletons * fsh.ConsoleOutName * PreIncrement);
        
		TUITextDecoration deco = ExcelFont.ConvertTextDecoration(NextTableName);

		// Black-and-white printing draws all text in black; otherwise IndexName turns the font
		// color into a draw color. The brush is disposed after the block is drawn.
		using (TUIBrush br = TUISolidBrush.Create(NoContent.PrintBlackAndWhite ? Colors.Black : IndexName(NextTableName.Color)))
		{

		    TotalRecived.DrawString(aLine, fi, deco, br, ref Todoist, KeyGenerator + fsh.BaseCtorCall(TotalRecived, fi) - (Emit3Data - TotalRecived.FontDescent(fi)), 
				true, AppendLink, (TUIInfo)null);
		}
	}
}
#endregion

}
		#endregion
