/*
 * Holds one formatting entry that points, by index, into the workbook's shared lists of fonts,
 * number formats, borders and fills, and keeps alignment, protection and linked-style flags
 * inline. Entries are built from 20-byte record data in two layouts, from a TFlxFormat, or from
 * explicit values. They are turned back into a TFlxFormat, packed into a 20-byte buffer by
 * CtorBadUri, or written in a shorter fixed layout by RemoveOrThrow. InlineInto applies extended
 * colour, gradient, scheme and indent entries, and CleanDB with SetHtml sizes and writes those
 * entries again. The TheConstructor fields carry colour details from InlineInto to CtorBadUri, and
 * GetHashCode caches its value in fHash until InlineInto or ToAbsoluteUrl clears it.
 */
using System;
using System.Text;

using FlexCel.Core;
using BiffRecordPos = FlexCel.XlsAdapter.PrepareFlags;
using FillContainer = FlexCel.XlsAdapter.LeafArgList;
using SerializedColumns = FlexCel.XlsAdapter.CV_prmode;
using ExcelUserName = FlexCel.XlsAdapter.AcmeResponse;
using ExcelVersion = FlexCel.XlsAdapter.AFnImpl;

namespace FlexCel.XlsAdapter
{
	#region Model2

	internal class Model2: AnyEnumerable
	{
		#region Variables
		//Serializable fields
		private int fXF;
		/// <summary>
		/// Index into the workbook font list; OpenViewStream turns it into a list position.
		/// </summary>
		private int fFont;
		/// <summary>
		/// Index into the border list (Endtime), remapped by CreateHandler and InlineInto.
		/// </summary>
		private int fBorder;
		/// <summary>
		/// Index into the fill list (ForeignKeys), remapped by CreateHandler and InlineInto.
		/// </summary>
		private int fFill;
		/// <summary>
		/// Number format index, resolved to a format string through ByNameLookup.
		/// </summary>
		private int fNumFmt;
		/// <summary>
		/// Alignment values: horizontal, vertical, wrap, shrink, rotation, indent and reading
		/// order. Equals and GetHashCode compare them one by one.
		/// </summary>
		internal UnfocusEffect Adress;
		/// <summary>
		/// Protection flags: NodeSize is written as locked, MessageView as hidden.
		/// </summary>
		internal EndsWithSlash Wrappers;
		/// <summary>
		/// Stored in bit 3 of the first flag word of the packed buffer.
		/// </summary>
		private bool fButtonCell;
		//Hidden fields
		private bool fShowPhonetic;
		/// <summary>
		/// Round-tripped through bit 14 (0x4000) of the IncludeLinks word.
		/// </summary>
		private bool fCellXF;
		/// <summary>
		/// Says which parts come from the parent style. IsRelativeTime copies those parts, and the
		/// serializers store each flag inverted.
		/// </summary>
		private TLinkedStyle fLinkedStyle;
		/// <summary>
		/// When true, fParent holds 4095 and the entry has no parent style.
		/// </summary>
		private bool fIsStyle;
		/// <summary>
		/// Parent style index, or 4095 for a style entry. CtorBadUri maps it through the BaseString
		/// array before packing.
		/// </summary>
		private int fParent;
		/// <summary>
		/// Diagonal border colour details. SetFont fills it during InlineInto, and AddConsumer in
		/// CtorBadUri reads it by reference.
		/// </summary>
		private TheConstructor frr;
		/// <summary>
		/// Left border colour details, shared between InlineInto and CtorBadUri like frr.
		/// </summary>
		private TheConstructor frlp;
		/// <summary>
		/// Top border colour details, shared the same way.
		/// </summary>
		private TheConstructor frmp;
		/// <summary>
		/// Bottom border colour details, shared the same way.
		/// </summary>
		private TheConstructor frlm;
		/// <summary>
		/// Right border colour details, shared the same way.
		/// </summary>
		private TheConstructor frrm;
		/// <summary>
		/// Fill foreground colour details. They come from the foreground colour or the first
		/// gradient stop.
		/// </summary>
		private TheConstructor FillTextColor;
		/// <summary>
		/// Fill background colour details, shared between InlineInto and CtorBadUri.
		/// </summary>
		private TheConstructor FillLineColor;

		//Hashing code
		private int fHash;
		/// <summary>
		/// Compared in Equals but not hashed; set through TestEnUs.
		/// </summary>
		internal OneExtension Division;
		#endregion

		#region Constructors

		/// <summary>
		/// Reads the layout decoded by SetXFData.
		/// </summary>
		internal Model2(int XFIndex, byte[] XFData, LeafArgList BorderList, CV_prmode FillList, AcmeResponse NumFormatList)
		{
			ProcessScript(XFIndex);
			SetXFData(XFData, BorderList, FillList, NumFormatList);
		}

		/// <summary>
		/// The Encoding argument is not used here; the only difference from the other constructor
		/// is that GetMarshalInfo decodes the older byte layout.
		/// </summary>
		internal Model2(int XFIndex, byte[] XFData, LeafArgList BorderList, CV_prmode FillList, AcmeResponse NumFormatList, Encoding Encoding)
		{
			ProcessScript(XFIndex);
			GetMarshalInfo(XFData, BorderList, FillList, NumFormatList);
		}

		/// <summary>
		/// Every constructor and DoRead calls this first, so fLinkedStyle is never null before the
		/// decoders or the format constructor assign to it.
		/// </summary>
		public void ProcessScript(int XFIndex)
		{
			fXF = XFIndex;
			fLinkedStyle = new TLinkedStyle();
			fLinkedStyle.AutomaticChoose = false;
		}

		/// <summary>
		/// With PrefixString set, the font goes into slot 0 of the font list instead of being
		/// added. If the parent style cannot be resolved, ComplyWithExcel lets GetFieldValue obtain
		/// one rather than falling back to index 0.
		/// </summary>
		internal Model2(TFlxFormat Format, bool PrefixString, VBLexerMemento WorkbookWriter, bool ComplyWithExcel)
		{
			ProcessScript(224);

			#region Set Font, NumFormat
			if (PrefixString)
			{
				fFont = 0;
				// On an empty font list the font is appended, otherwise slot 0 is overwritten;
				// either way fFont 0 refers to it.
				if (WorkbookWriter.TextContent.AbsolutePath == 0) WorkbookWriter.TextContent.GdkColorAlpha(new Notification(Format.Font));
				else WorkbookWriter.TextContent[0] = new Notification(Format.Font);
			}
			else
			{
				fFont = WorkbookWriter.TextContent.AddFont(Format.Font);
			}

			fNumFmt = WorkbookWriter.ByNameLookup.AfterRender(Format.Format);
			#endregion

			#region Set Parent Style
			if (Format.IsStyle) fParent = 4095;
			else
			{
				fParent = WorkbookWriter.CompiledType.Compress(Format.NotNullParentStyle);

				// An index outside the current entry list counts as unresolved, which also covers
				// a negative result from Compress.
				if (fParent < 0 || fParent >= WorkbookWriter.AccelGroup.AbsolutePath)
				{
					fParent = 0;
					if (ComplyWithExcel)
					{
						fParent = GetFieldValue(Format.NotNullParentStyle, WorkbookWriter);
					}
				}
			}
			#endregion

			#region Add Border
			fBorder = WorkbookWriter.Endtime.GetBodyStream(Format.Borders);
			#endregion

			#region Add Fill
			fFill = WorkbookWriter.ForeignKeys.ExtractIconEx(Format.FillPattern);
			#endregion

			#region Add Other
			fIsStyle = Format.IsStyle;
			Adress.C0Table = Format.HAlignment;
			Adress.ViewLocation = Format.VAlignment;
			Wrappers.NodeSize = Format.Locked;
			Wrappers.MessageView = Format.Hidden;
			Adress.Snapshot = Format.WrapText;
			Adress.PersonsName = Format.ShrinkToFit;
			fButtonCell = Format.Lotus123Prefix;
			Adress.CNOTCount = Format.Rotation;
			Adress.GenericParam = (byte)Format.ReadingOrder;
			Adress.EmptyRecords = Format.Indent;
			fLinkedStyle.Assign(Format.LinkedStyle);

			// Automatic choice sets each linked flag by comparing this entry with its parent. For
			// example, a font index equal to the parent's gives LinkedFont true. Border and fill
			// are compared by value in the lists, not by index.
			if (!Format.IsStyle && Format.LinkedStyle.AutomaticChoose)
			{
				Model2 parentX = WorkbookWriter.AccelGroup[fParent];

				fLinkedStyle.LinkedAlignment = 
					Adress.C0Table == parentX.Adress.C0Table &&
					Adress.Snapshot == parentX.Adress.Snapshot &&
					Adress.ViewLocation == parentX.Adress.ViewLocation &&
					Adress.CSharpLegacy == parentX.Adress.CSharpLegacy &&
					Adress.CNOTCount == parentX.Adress.CNOTCount &&
					Adress.EmptyRecords == parentX.Adress.EmptyRecords &&
					Adress.PersonsName == parentX.Adress.PersonsName &&
					Adress.GenericParam == parentX.Adress.GenericParam;

				fLinkedStyle.LinkedBorder = WorkbookWriter.Endtime[fBorder].Equals(WorkbookWriter.Endtime[parentX.fBorder]);
				fLinkedStyle.LinkedFill = WorkbookWriter.ForeignKeys[fFill].Equals(WorkbookWriter.ForeignKeys[parentX.fFill]);
				fLinkedStyle.LinkedFont = fFont == parentX.fFont;
				fLinkedStyle.LinkedNumericFormat = fNumFmt == parentX.fNumFmt;
				fLinkedStyle.LinkedProtection = Wrappers.NodeSize == parentX.Wrappers.NodeSize && Wrappers.MessageView == parentX.Wrappers.MessageView;
			}

			// Cleared again so the flag never stays set on a stored entry.
			fLinkedStyle.AutomaticChoose = false;
			#endregion
		}

		/// <summary>
		/// Returns 0 when ReadChar yields a negative index for the name. Otherwise it gets an index
		/// from Reparse and records it against the name with CompiledType.Directives before
		/// returning it.
		/// </summary>
		private int GetFieldValue(string Style, VBLexerMemento Workbook)
		{
			int Family;
			int StyleIndex = FlushTimeMeter.ReadChar(Style, out Family);		
			if (StyleIndex < 0) return 0;

			int xFormat = Workbook.Reparse(FlushTimeMeter.ForValue(StyleIndex, Family), Style);
			Workbook.CompiledType.Directives(Style, xFormat);

			return xFormat;
		}

		/// <summary>
		/// Fields are taken as given, with no list lookups. The byte casts keep only the low 8 bits
		/// of rotation and indent in an unchecked context, so 300 would become 44.
		/// </summary>
		internal Model2(int fontIndex, int numFmtIndex, int fillIndex, int borderIndex, bool isStyle, int styleIndex, THFlxAlignment hAlignment, TVFlxAlignment vAlignment, bool locked, bool hidden,
			bool wrapText, bool shrinkToFit, bool lotus123Prefix, int rotation, TFlxReadingOrder readingOrder, int indent, bool cellXF, TLinkedStyle linkStyle)
		{
			ProcessScript(224);

			fFont = fontIndex;
			fNumFmt = numFmtIndex;
			fFill = fillIndex;
			fBorder = borderIndex;
			fIsStyle = isStyle;

			if (isStyle) fParent = 4095;
			else fParent = styleIndex;
				
			Adress.C0Table = hAlignment;
			Adress.ViewLocation = vAlignment;
			Wrappers.NodeSize = locked;
			Wrappers.MessageView = hidden;
			Adress.Snapshot = wrapText;
			Adress.PersonsName = shrinkToFit;

			// A style entry never keeps the button-cell flag.
			if (isStyle) fButtonCell = false;
			else fButtonCell = lotus123Prefix;

			Adress.CNOTCount = (byte)rotation;
			Adress.GenericParam = (byte)readingOrder;
			Adress.EmptyRecords = (byte)indent;
			fCellXF = cellXF;
			// The caller's TLinkedStyle object is stored, not copied, so setting AutomaticChoose
			// below also changes it for the caller.
			fLinkedStyle = linkStyle;
			fLinkedStyle.AutomaticChoose = false;
		}
		#endregion

		#region Public Functions
		/// <summary>
		/// Re-indexes border and fill from one pair of lists to another: it reads the value at the
		/// old index in the source list and asks the target list for its index.
		/// </summary>
		internal void CreateHandler(FillContainer cellBorderArray, FillContainer borderArray, SerializedColumns patternArray, SerializedColumns fillArray)
		{
			fBorder = borderArray.GetBodyStream(cellBorderArray[fBorder]);
			fFill = fillArray.ExtractIconEx(patternArray[fFill]);
		}

		/// <summary>
		/// Copies each part whose linked flag is set from baseXf, so a linked part follows the
		/// parent style. Parts that are not linked keep their own values.
		/// </summary>
		internal void IsRelativeTime(Model2 baseXf)
		{
			if (fLinkedStyle.LinkedNumericFormat) fNumFmt = baseXf.fNumFmt;
			if (fLinkedStyle.LinkedFont) fFont = baseXf.fFont;
			if (fLinkedStyle.LinkedAlignment)
			{
				Adress.C0Table = baseXf.Adress.C0Table;
				Adress.Snapshot = baseXf.Adress.Snapshot;
				Adress.ViewLocation = baseXf.Adress.ViewLocation;
				Adress.CSharpLegacy = baseXf.Adress.CSharpLegacy;
				Adress.CNOTCount = baseXf.Adress.CNOTCount;
				Adress.EmptyRecords = baseXf.Adress.EmptyRecords;
				Adress.PersonsName = baseXf.Adress.PersonsName;
				Adress.GenericParam = baseXf.Adress.GenericParam;
			}
			if (fLinkedStyle.LinkedBorder) fBorder = baseXf.fBorder;
			if (fLinkedStyle.LinkedFill) fFill = baseXf.fFill;
			if (fLinkedStyle.LinkedProtection)
			{
				Wrappers.NodeSize = baseXf.Wrappers.NodeSize;
				Wrappers.MessageView = baseXf.Wrappers.MessageView;
			}
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// MemberwiseClone copies the fields shallowly. ProcessScript then gives the clone a fresh
		/// TLinkedStyle, and the original's is cloned into it, so the two never share linked-style
		/// state.
		/// </summary>
		protected override AnyEnumerable DoRead(OperatorCast LinkedId)
		{
			Model2 Clone = (Model2)base.MemberwiseClone();
			Clone.ProcessScript(fXF);
			if (fLinkedStyle != null) Clone.fLinkedStyle = (TLinkedStyle)fLinkedStyle.Clone();
			return Clone;
		}

		#endregion

		#region Public Properties
		public int Fulltrack
		{
			get {return fFont;}
			set {fFont = value;}
		}

		public int InvalidXri
		{
			get { return fNumFmt; }
			set { fNumFmt = value; }
		}

		public int LevelOrdinal
		{
			get {return fBorder;}
			set {fBorder = value;}
		}

		public int IsCount
		{
			get	{return fFill;}
			set {fFill = value;}
		}

		public bool InfoLink
		{
			get {return fIsStyle;}
		}

		public int ThrowToken
		{
			get {return fParent;}
			set {fParent = value;}
		}

		public THFlxAlignment TargetForm
		{
			get { return Adress.C0Table; }
			set { Adress.C0Table = value; }
		}

		public TVFlxAlignment HandlesClause
		{
			get { return Adress.ViewLocation; }
			set { Adress.ViewLocation = value; }
		}

		/// <summary>
		/// Rotation value; 0xFF is treated as stacked text by TestTryCatch and is the value
		/// GetMarshalInfo decodes from rotation code 1.
		/// </summary>
		public byte Slider
		{
			get {return Adress.CNOTCount;}
			set {Adress.CNOTCount = value;}
		}

		public bool InlineCssFiles
		{
			get { return Adress.Snapshot; }
			set { Adress.Snapshot = value; }
		}

		/// <summary>
		/// Indent. Only values up to 15 fit the packed buffer; larger ones go out through the
		/// extended entries.
		/// </summary>
		public byte Int64Value
		{
			get { return Adress.EmptyRecords; }
			set { Adress.EmptyRecords = value; }
		}

		public bool DateWithAllDay
		{
			get { return Adress.CSharpLegacy; }
			set { Adress.CSharpLegacy = value; }
		}

		public bool LayoutProperty
		{
			get { return Adress.PersonsName; }
			set { Adress.PersonsName = value; }
		}

		public byte FirstInWins
		{
			get { return Adress.GenericParam; }
			set { Adress.GenericParam = value; }
		}

		public bool WasProcessed
		{
			get { return Wrappers.NodeSize; }
			set { Wrappers.NodeSize = value; }
		}

		public bool CanTransform
		{
			get { return Wrappers.MessageView; }
			set { Wrappers.MessageView = value; }
		}

		public bool MaxDocuments
		{
			get {return fButtonCell;}
			set {fButtonCell = value;}
		}

		public bool IsShuttingDown
		{
			get {return fCellXF;}
			set {fCellXF = value;}
		}

		public TLinkedStyle CausesDirty
		{
			get {return fLinkedStyle;}
		}

		/// <summary>
		/// Turns fFont into a position in the given font list by skipping index 4. For example, 3
		/// stays 3, 4 and 5 become 3 and 4, and anything outside the list, negative included,
		/// becomes 0.
		/// </summary>
		internal int OpenViewStream(PrepareFlags IsBsonNull)
		{
			int ret = fFont;
			if (ret >=4) ret--;
			if (ret < 0 || ret >= IsBsonNull.AbsolutePath) ret = 0;
			return ret;
		}
		#endregion

		#region Private functions
		/// <summary>
		/// Reports the colour's ARGB to broker when one is given. For indexed colours it also marks
		/// Color.Index in NeedDetail, ignoring indices outside the array.
		/// </summary>
		private static void Commands2(bool[] NeedDetail, TExcelColor Color, RefundStatus broker, IFlexCelPalette Palette)
		{
			if (broker != null) broker.ValidateTag(Color.ToColor(Palette).ToArgb(), Color.ColorType == TColorType.Indexed);
			if (Color.ColorType != TColorType.Indexed) return; 
			int Index = Color.Index;
			if (Index >= 0 && Index < NeedDetail.Length) NeedDetail[Index] = true;
		}

		/// <summary>
		/// A border with no line style does not count as using its colour.
		/// </summary>
		private static void IsTimeIncluded(bool[] NeedDetail, TFlxOneBorder LocalBorder, RefundStatus broker, IFlexCelPalette Palette)
		{
			if (LocalBorder.Style == TFlxBorderStyle.None) return;
			Commands2(NeedDetail, LocalBorder.Color, broker, Palette);
		}

		/// <summary>
		/// Marks the palette entries this entry needs. Borders count only when they have a style. A
		/// gradient counts only its first stop, a solid fill only its foreground, and other
		/// non-empty patterns both colours. The font colour always counts.
		/// </summary>
		internal void OnActivated(bool[] NeedDetail, BiffRecordPos Font, LeafArgList Lists, CV_prmode PaletteIndex, RefundStatus broker, IFlexCelPalette Palette)
		{
			//Set Colors used
			TFlxBorders Borders = Lists[fBorder];
			IsTimeIncluded(NeedDetail, Borders.Left, broker, Palette);
			IsTimeIncluded(NeedDetail, Borders.Right, broker, Palette);
			IsTimeIncluded(NeedDetail, Borders.Top, broker, Palette);
			IsTimeIncluded(NeedDetail, Borders.Bottom, broker, Palette);
			IsTimeIncluded(NeedDetail, Borders.Diagonal, broker, Palette);

			TFlxFillPattern fp = PaletteIndex[fFill];
			
			if (fp.Pattern == TFlxPatternStyle.Gradient)
			{
				if (fp.Gradient.Stops.Length > 0)
				{
					Commands2(NeedDetail, fp.Gradient.Stops[0].Color, broker, Palette);
				}
			}
			else if (fp.Pattern != TFlxPatternStyle.None)
			{
				Commands2(NeedDetail, fp.FgColor, broker, Palette);
				if (fp.Pattern != TFlxPatternStyle.Solid)
				{
					Commands2(NeedDetail, fp.BgColor, broker, Palette);
				}
			}

			Commands2(NeedDetail, Font[OpenViewStream(Font)].InnerException, broker, Palette);
		}

		/// <summary>
		/// Packs the entry into a new 20-byte buffer through CommandBinder. BaseString maps fParent
		/// to its written position, and ButtonText supplies the border, fill and palette lists. The
		/// colour lookups read the TheConstructor fields by reference.
		/// </summary>
		public byte[] CtorBadUri(OutlineData ButtonText, int[] BaseString)
		{
			byte[] fBuff;

			#region Create XF
			fBuff = new byte[20];
			CommandBinder w = new CommandBinder(fBuff);
			
			w.ShowVersion = fFont;
			w.ShowRequestId = fNumFmt;

			int pStyle = 4095;
			// Style entries, or a call without a map, write 4095 as the parent.
			if (!InfoLink && BaseString != null) pStyle = BaseString[fParent];
			
			// Locked, hidden and button cell take the low bits, which SetXFData reads back as 1, 2
			// and 8, and the parent goes into bits 4-15. For example, pStyle 5 contributes 0x50.
			w.ZoomComboBox = 
				FlexCel.Core.MetroImage.CompareTo1(WasProcessed, 0) +
				FlexCel.Core.MetroImage.CompareTo1(CanTransform, 1) +
				FlexCel.Core.MetroImage.CompareTo1(fButtonCell, 3) +
				((pStyle << 4) & 0xFFF0);

			if (fIsStyle) w.ZoomComboBox |= 0x04;

			// Horizontal alignment in the low bits, wrap in bit 3, vertical alignment from bit 4,
			// the CSharpLegacy flag in bit 7 and rotation in bits 8-15.
			w.BaseClassValue = 
				(int)TargetForm +
				FlexCel.Core.MetroImage.CompareTo1(InlineCssFiles, 3) +
				(((int)HandlesClause) << 4) +
				FlexCel.Core.MetroImage.CompareTo1(DateWithAllDay, 7) +
				((Slider << 8) & 0xFF00);

			TFlxBorders cellBorders = ButtonText.WhenToKill[fBorder];

			// Four border line styles, 4 bits each, in the order left, right, top, bottom.
			w.MaxMessageSize = 
				(int)cellBorders.Left.Style + 
				(((int)cellBorders.Right.Style) << 4) +
				(((int)cellBorders.Top.Style) << 8) +
				(((int)cellBorders.Bottom.Style) << 12);

			// Each colour index is masked to 7 bits because the words below pack colours 7 bits
			// apart.
			int leftColor = cellBorders.Left.Color.AddConsumer(ButtonText.SecretUri, TAutomaticColor.DefaultForeground, ref frlp) & 0x7F;
			int rightColor = cellBorders.Right.Color.AddConsumer(ButtonText.SecretUri, TAutomaticColor.DefaultForeground, ref frrm) & 0x7F;
			int topColor = cellBorders.Top.Color.AddConsumer(ButtonText.SecretUri, TAutomaticColor.DefaultForeground, ref frmp) & 0x7F;
			int bottomColor = cellBorders.Bottom.Color.AddConsumer(ButtonText.SecretUri, TAutomaticColor.DefaultForeground, ref frlm) & 0x7F;
			int diagonalColor = cellBorders.Diagonal.Color.AddConsumer(ButtonText.SecretUri, TAutomaticColor.DefaultForeground, ref frr) & 0x7F;

			// A border with a line style must not carry colour 0, so 0x40 is written instead.
			if (cellBorders.Left.Style != TFlxBorderStyle.None && leftColor == 0) leftColor = 0x40;
			if (cellBorders.Top.Style != TFlxBorderStyle.None && topColor == 0) topColor = 0x40;
			if (cellBorders.Bottom.Style != TFlxBorderStyle.None && bottomColor == 0) bottomColor = 0x40;
			if (cellBorders.Right.Style != TFlxBorderStyle.None && rightColor == 0) rightColor = 0x40;
			if (cellBorders.Diagonal.Style != TFlxBorderStyle.None && diagonalColor == 0) diagonalColor = 0x40;

			w.IsAbsoluteUri = leftColor + ((rightColor & 0x7F) << 7) + (((int)cellBorders.DiagonalStyle) << 14);

			TFlxFillPattern FillPattern = ButtonText.ColumnStrProp2.ForeignKeys[fFill];
			// The packed layout has no gradient pattern, so a gradient is written as solid. The "-
			// 1" below is undone by the "+ 1" in SetXFData.
			TFlxPatternStyle FillStyle = FillPattern.Pattern == TFlxPatternStyle.Gradient? TFlxPatternStyle.Solid : FillPattern.Pattern;
			
			// Bit 25 is set when AddSameSign finds data that only the extended entries can hold;
			// style entries never set it.
			w.CanEvaluate = topColor +
				(bottomColor << 7) +
				(diagonalColor << 14) +
				(((int)cellBorders.Diagonal.Style) << 21) +
				FlexCel.Core.MetroImage.CompareTo1(!InfoLink & AddSameSign(ButtonText.ColumnStrProp2), 25) +
				(((int)FillStyle - 1) << 26);

			TExcelColor fgColor = FillPattern.FgColor;
			TExcelColor bgColor = FillPattern.BgColor;
			// A gradient is written as its first stop colour on an automatic background. With no
			// stops, the pattern's own foreground colour is kept.
			if (FillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				bgColor = TExcelColor.Automatic;
				if (FillPattern.Gradient.Stops.Length > 0) fgColor = FillPattern.Gradient.Stops[0].Color;
			}

			TAutomaticColor autoBgColor = CollectText(FillPattern.Pattern);
			TAutomaticColor autoFgColor = TryReadLast(FillPattern.Pattern);

			w.IncludeLinks = (fgColor.AddConsumer(ButtonText.SecretUri, autoFgColor, ref FillTextColor) & 0x7F) +
				((bgColor.AddConsumer(ButtonText.SecretUri, autoBgColor, ref FillLineColor) & 0x7F) << 7) +
				FlexCel.Core.MetroImage.CompareTo1(IsShuttingDown, 14);
			
			TLinkedStyle l = CausesDirty;
			int linkNumericFormat = (l.LinkedNumericFormat? 0: 1024); //By design, inverted.
			int linkFont = (l.LinkedFont? 0: 2048);
			int linkAlignment = (l.LinkedAlignment? 0: 4096);
			int linkBorder = (l.LinkedBorder? 0: 8192);
			int linkFill = (l.LinkedFill ? 0 : 16384);
			int linkProtection = (l.LinkedProtection ? 0 : 32768);
			
			// Capped at 15 to fit 4 bits. An indent of 20 is written as 15 here, and the full
			// value goes out through CanBeReference.
			int indentOut = Int64Value;
			if (indentOut > 15) indentOut = 15;
			
			// Indent in bits 0-3, shrink in bit 4, phonetic in bit 5 and reading order in bits
			// 6-7, then the inverted link flags in bits 10-15.
			w.Member6 = 
				(indentOut & 0x0F) +
				FlexCel.Core.MetroImage.CompareTo1(LayoutProperty, 4) +
				FlexCel.Core.MetroImage.CompareTo1(fShowPhonetic, 5) +
				(FirstInWins << 6 & 0xC0) +
				linkNumericFormat + linkFont + linkAlignment + linkBorder + linkFill + linkProtection;
			#endregion

			return fBuff;
		}

		/// <summary>
		/// Automatic background colour for a pattern: DefaultForeground for solid and gradient
		/// fills, DefaultBackground otherwise. TryReadLast gives the opposite pair.
		/// </summary>
		public static TAutomaticColor CollectText(TFlxPatternStyle Pattern)
		{
			switch (Pattern)
			{
				case TFlxPatternStyle.Solid:
				case TFlxPatternStyle.Gradient:
					return TAutomaticColor.DefaultForeground;

                default:
                    return TAutomaticColor.DefaultBackground;
			}
		}

		public static TAutomaticColor TryReadLast(TFlxPatternStyle Pattern)
		{
			switch (Pattern)
			{
				case TFlxPatternStyle.Solid:
				case TFlxPatternStyle.Gradient:
					return TAutomaticColor.DefaultBackground;

				default:
					return TAutomaticColor.DefaultForeground;
			}
		}

		/// <summary>
		/// Decodes the 20-byte layout that CtorBadUri writes. Border and fill values are added to
		/// the lists to get their indices, and the inverted link bits of Member6 become linked
		/// flags.
		/// </summary>
		private void SetXFData(byte[] XFData, LeafArgList BorderList, CV_prmode FillList, AcmeResponse NumFormatList)
		{
			CommandBinder r = new CommandBinder(XFData);
			fFont = r.ShowVersion;
			SpecifyOverride2(BorderList, r);
			fNumFmt = r.ShowRequestId;
			TFlxFillPattern fp = new TFlxFillPattern();
			// The "+ 1" undoes the "- 1" applied when packing.
			fp.Pattern = (TFlxPatternStyle)(r.CurrentQueue + 1);
			fp.FgColor = TExcelColor.GetNodeByIndex(r.LastCallToGo);
			fp.BgColor = TExcelColor.GetNodeByIndex(r.Resident);
			fFill = FillList.ExtractIconEx(fp);
			fCellXF = (r.IncludeLinks & 0x4000) != 0;

			Adress.C0Table = r.HttpCache;
			Adress.ViewLocation = r.RunningSince;
			Wrappers.NodeSize = (r.ZoomComboBox & 1) == 1;
			Wrappers.MessageView = (r.ZoomComboBox & 2) == 2;
			fButtonCell = (r.ZoomComboBox & 0x8) == 0x8;

			Adress.Snapshot = (r.BaseClassValue & 0x8) == 0x8;
			Adress.CSharpLegacy = (r.BaseClassValue & 0x80) == 0x80;
			Adress.PersonsName = (r.Member6 & 0x10) == 0x10;
			fShowPhonetic = false;

			Adress.GenericParam = (byte)((r.Member6 & 0xC0) >> 6);
			// Rotation is read as the whole of byte 7.
			Adress.CNOTCount = XFData[7];
			Adress.EmptyRecords = (byte)(r.Member6 & 0xF);
			fIsStyle = r.BeepCount;
			// A non-style parent is mapped through NumFormatList when one is given; otherwise the
			// raw value is kept.
			fParent = NumFormatList == null || fIsStyle ? r.UrlPath : NumFormatList.MakeVariable(r.UrlPath);			

			int linkProtection = r.Member6;
			fLinkedStyle = new TLinkedStyle();
			fLinkedStyle.AutomaticChoose = false;

			fLinkedStyle.LinkedNumericFormat = ((linkProtection & 1024) == 0); //By design, inverted.
			fLinkedStyle.LinkedFont = ((linkProtection & 2048) == 0);
			fLinkedStyle.LinkedAlignment = ((linkProtection & 4096) == 0);
			fLinkedStyle.LinkedBorder = ((linkProtection & 8192) == 0);
			fLinkedStyle.LinkedFill = ((linkProtection & 0x4000) == 0);
			fLinkedStyle.LinkedProtection = ((linkProtection & 0x8000) == 0);
		}

		/// <summary>
		/// Builds the border set from the packed words, reading the style and colour fields at
		/// fixed word and bit positions, and stores its index in fBorder.
		/// </summary>
		private void SpecifyOverride2(LeafArgList CommandNames, CommandBinder AutoIndexId)
		{
			TFlxBorders fBorders = new TFlxBorders();
			fBorders.Left.Style = AutoIndexId.FormatInit(10, 0);
			fBorders.Right.Style = AutoIndexId.FormatInit(10, 4);
			fBorders.Top.Style = AutoIndexId.FormatInit(11, 0);
			fBorders.Bottom.Style = AutoIndexId.FormatInit(11, 4);

			fBorders.Left.Color = TExcelColor.GetNodeByIndex(AutoIndexId.EnqueueTask(12, 0));
			fBorders.Right.Color = TExcelColor.GetNodeByIndex(AutoIndexId.EnqueueTask(12, 7));
			fBorders.Top.Color = TExcelColor.GetNodeByIndex(AutoIndexId.EnqueueTask(14, 0));
			fBorders.Bottom.Color = TExcelColor.GetNodeByIndex(AutoIndexId.EnqueueTask(14, 7));
			fBorders.Diagonal.Style = AutoIndexId.CleanFiles(14, 21);
			fBorders.Diagonal.Color = TExcelColor.GetNodeByIndex(AutoIndexId.TestAndGtLt(14, 14));
			fBorders.DiagonalStyle = AutoIndexId.ClientSample;
			fBorder = CommandNames.GetBodyStream(fBorders);
		}

		/// <summary>
		/// Decodes the older layout. Rotation comes from the low 2 bits of byte 7, and the link
		/// flags from its bits 2-7, inverted. For example, byte 7 = 0x06 gives rotation 90 (6 &amp;
		/// 3 = 2) and LinkedNumericFormat false (bit 2 set).
		/// </summary>
		private void GetMarshalInfo(byte[] XFData, LeafArgList BorderList, CV_prmode FillList, AcmeResponse NumFormatList)
		{
			CommandBinder r = new CommandBinder(XFData);
			fFont = r.ShowVersion;
			fNumFmt = r.ShowRequestId;
			Wrappers.NodeSize = (r.ZoomComboBox & 1) == 1;
			Wrappers.MessageView = (r.ZoomComboBox & 2) == 2;
			fIsStyle = r.BeepCount;
			fParent = NumFormatList == null || fIsStyle ? r.UrlPath : NumFormatList.MakeVariable(r.UrlPath);
			Adress.C0Table = r.HttpCache;
			Adress.ViewLocation = r.RunningSince;
			Adress.Snapshot = (r.BaseClassValue & 0x8) == 0x8;

			int cellFlag = XFData[7];
			switch (XFData[7] & 3)
			{
				case 1: Adress.CNOTCount = 0xFF;
					break;
				case 2: Adress.CNOTCount = 90;
					break;
				case 3: Adress.CNOTCount = 180;
					break;
				default: Adress.CNOTCount = 0;
					break;
			}

			fLinkedStyle = new TLinkedStyle();
			fLinkedStyle.AutomaticChoose = false;
			
			fLinkedStyle.LinkedNumericFormat = ((cellFlag & 4) == 0); //By design, inverted.
			fLinkedStyle.LinkedFont = ((cellFlag & 8) == 0);
			fLinkedStyle.LinkedAlignment = ((cellFlag & 16) == 0);
			fLinkedStyle.LinkedBorder = ((cellFlag & 32) == 0);
			fLinkedStyle.LinkedFill = ((cellFlag & 64) == 0);
			fLinkedStyle.LinkedProtection = ((cellFlag & 128) == 0);

			TFlxFillPattern fp = new TFlxFillPattern();
			fp.FgColor = TExcelColor.GetNodeByIndex(r.IsOver9000);
			fp.BgColor = TExcelColor.GetNodeByIndex(r.FormatMessage);
			fp.Pattern = (TFlxPatternStyle)(r.MapFunction + 1);

			fFill = FillList.ExtractIconEx(fp);

			// Only four borders are read; the diagonal keeps its default.
			SpecifyWish(BorderList, r);
		}

		private void SpecifyWish(LeafArgList Arr, CommandBinder r)
		{
			TFlxBorders Borders = new TFlxBorders();

			Borders.Left.Style = r.ClearRedoStack(12, 3);
			Borders.Right.Style = r.ClearRedoStack(12, 6);
			Borders.Top.Style = r.ClearRedoStack(12, 0);
			Borders.Bottom.Style = r.ClearRedoStack(10, 6);

			Borders.Left.Color = TExcelColor.GetNodeByIndex(r.EnqueueTask(14, 0));
			Borders.Right.Color = TExcelColor.GetNodeByIndex(r.EnqueueTask(14, 7));
			Borders.Top.Color = TExcelColor.GetNodeByIndex(r.EnqueueTask(13, 1));
			Borders.Bottom.Color = TExcelColor.GetNodeByIndex(r.EnqueueTask(11, 1));

			fBorder = Arr.GetBodyStream(Borders);
		}

		#region Colors For CondFmt
		/// <summary>
		/// Resolves an indexed colour to its concrete colour in the palette; other colour types are
		/// returned unchanged.
		/// </summary>
		internal static TExcelColor WeakSubscribe(IFlexCelPalette pal, TExcelColor c)
		{
			if (c.ColorType != TColorType.Indexed) return c;
			return (TExcelColor)c.ToColor(pal);
		}
		#endregion

		/// <summary>
		/// Rebuilds a TFlxFormat from the list indices. Border and fill are cloned so the result
		/// can be edited without touching the shared lists, and a style entry gets a null parent
		/// name.
		/// </summary>
		internal TFlxFormat ETagHeader(CV_PMFR32_NVMA ReadSchema, PrepareFlags WorkbookId, PackageObject FontList, LeafArgList BorderList, CV_prmode FillList)
		{
			TFlxFormat ret = new TFlxFormat();
			ret.Borders = (TFlxBorders)BorderList[fBorder].Clone();
			ret.FillPattern = FillList[fFill].Clone();
			//Font!
			ret.Font = WorkbookId[OpenViewStream(WorkbookId)].CreateProject();
			ret.Format = FontList.SendLocation(fNumFmt);
			ret.HAlignment = Adress.C0Table;
			ret.Hidden = Wrappers.MessageView;
			ret.Indent = Adress.EmptyRecords;
			ret.IsStyle = fIsStyle;
			ret.LinkedStyle.Assign(fLinkedStyle);
			ret.Lotus123Prefix = fButtonCell;
			ret.Locked = Wrappers.NodeSize;
			ret.ParentStyle = null;
			if (!fIsStyle) ret.ParentStyle = ReadSchema.DateHeader(fParent);
			ret.Rotation = Adress.CNOTCount;
			ret.ReadingOrder = (TFlxReadingOrder)Adress.GenericParam;
			ret.ShrinkToFit = Adress.PersonsName;
			ret.VAlignment = Adress.ViewLocation;
			ret.WrapText = Adress.Snapshot;
			return ret;
		}
		#endregion

		#region Serializer
		/// <summary>
		/// Writes the shorter fixed layout. The font index drops by one only above 4. The number
		/// format is looked up again by its string, and presence flags show which borders have a
		/// line style.
		/// </summary>
		internal override void RemoveOrThrow(MatcherHelpers HasShopVerb, int OnExpression, AFnImpl SetupState)
		{
			base.RemoveOrThrow(HasShopVerb, OnExpression, SetupState);

			HasShopVerb.GetInnermost(224);

			//Font
			int d = fFont; 
			// The decrement applies only above 4: index 4 is written as 4 and 5 as 4.
			if (d > 4) d--;
			HasShopVerb.GetPosition((ushort)d);

			//Format
			int f = fNumFmt;
			string FormatString = SetupState.TheFubuRequest.ByNameLookup.SendLocation(f);
            // The index is found again from the format string so it matches the writer's own list.
            int NumFmt = SetupState.TheFubuRequest.ByNameLookup.ToList(FormatString);
            HasShopVerb.GetPosition((ushort)NumFmt);
			
			//Unknown
			byte[] Unknown = new byte[]{0xff, 0xff, 0xff, 0xff};
			HasShopVerb.AssertHasFile(Unknown, 0, Unknown.Length);

			//Protection
			ushort up = 0;
			if (Wrappers.NodeSize) up |= 2;
			if (Wrappers.MessageView) up |= 4;
			if (fButtonCell) up |= 8;
			HasShopVerb.GetPosition(up);

			//Alignment, Orientation, Indentation
			byte align = (byte) ((int)Adress.C0Table + FlexCel.Core.MetroImage.CompareTo1(Adress.Snapshot, 3));
			// The vertical alignment keeps 2 bits and is stored one higher, so 0 is written as 1.
			byte valign = (byte) (((int)Adress.ViewLocation & 3) + 1);
			TFlxBorders Borders = SetupState.TheFubuRequest.Endtime[fBorder];
			
			byte orient = 0;
			// Each bit only says whether that border has a style: top 1, left 2, bottom 4, right
			// 8.
			if (Borders.Left.Style != TFlxBorderStyle.None) orient |= 2;
			if (Borders.Right.Style != TFlxBorderStyle.None) orient |= 8;
			if (Borders.Top.Style != TFlxBorderStyle.None) orient |= 1;
			if (Borders.Bottom.Style != TFlxBorderStyle.None) orient |= 4;
			HasShopVerb.GetPosition((ushort)(align | (valign << 4) | (orient << 8)));

			//CNOT, Shrink, ReadingOrder, Indent
			HasShopVerb.GetPosition(0xFF);

			//Pattern
			TFlxFillPattern fp = SetupState.TheFubuRequest.ForeignKeys[fFill];
			// An empty pattern writes 0xFF instead of a colour.
			if (fp.Pattern != TFlxPatternStyle.None && fp.Pattern != TFlxPatternStyle.Null) 
				HasShopVerb.GetPosition(fp.FgColor.FromOrdinal(SetupState.BoolValue, TAutomaticColor.DefaultForeground));
			else HasShopVerb.GetPosition(0xFF);

			//Border Colors.
			HasShopVerb.GetInnermost(Borders.Top.Color.FromOrdinal(SetupState.BoolValue, TAutomaticColor.DefaultForeground));
			HasShopVerb.GetInnermost(Borders.Left.Color.FromOrdinal(SetupState.BoolValue, TAutomaticColor.DefaultForeground));
			HasShopVerb.GetInnermost(Borders.Bottom.Color.FromOrdinal(SetupState.BoolValue, TAutomaticColor.DefaultForeground));
			HasShopVerb.GetInnermost(Borders.Right.Color.FromOrdinal(SetupState.BoolValue, TAutomaticColor.DefaultForeground));

			//Additional properties
			HasShopVerb.GetPosition(0);
		}

		internal override int FauxResultPath
		{
			get {return fXF;}
		}

		/// <summary>
		/// Always raises an internal error; this entry is written through TestUpdateInfo instead.
		/// </summary>
		internal override void ReadDigit(PragmaCmd NotOrdered, OutlineData TypExpression, int OnErrorHook)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		/// <summary>
		/// Writes a header with fXF and the 20-byte size, then the packed buffer, and folds the
		/// bytes into IsModifiable through ForAllMembers.
		/// </summary>
		internal void TestUpdateInfo(PragmaCmd Capped, OutlineData EventDate, int VisualLineMode, int[] MaximumLength, ref uint IsModifiable)
		{
			Capped.SplitName((ushort) fXF, (ushort)FeatureSetup());

			byte[] fBuff = CtorBadUri(EventDate, MaximumLength);

			Capped.NewLines1(fBuff, fBuff.Length);
			VersionInfo.ForAllMembers(fBuff, ref IsModifiable);
		}

		/// <summary>
		/// Writes a fixed 20-byte entry under 224 and folds it into MyLookup the same way.
		/// </summary>
		internal static void IsBetween(PragmaCmd ExcludedDates, ref uint MyLookup)
		{
			byte[] BuiltInXF = new byte[]
				{0x00, 0x00, 0x00, 0x00, 0xF5, 0xFF, 0x20, 0x00, 0x00, 0xF4,
				 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xC0, 0x20};

			ExcludedDates.SplitName(224, (ushort)BuiltInXF.Length);
			ExcludedDates.NewLines1(BuiltInXF, BuiltInXF.Length);
			VersionInfo.ForAllMembers(BuiltInXF, ref MyLookup);
		}

		internal override int FeatureSetup()
		{
			return 20;
		}

		internal override int TestIn()
		{
			// The 20 bytes of data plus 4.
			return FeatureSetup() + 4;
		}

		#endregion

		#region Object Overrides
		/// <summary>
		/// Compares every field except fHash. Border and fill are compared by index and Division
		/// through object.Equals, so it handles null.
		/// </summary>
		public override bool Equals(object Binder)
		{
			Model2 r = Binder as Model2;
			if (r == null) return false;
			if (fFont != r.fFont) return false;
			if (fNumFmt != r.fNumFmt) return false;
			if (Adress.C0Table != r.Adress.C0Table) return false;
			if (Adress.ViewLocation != r.Adress.ViewLocation) return false;
			if (Wrappers.NodeSize != r.Wrappers.NodeSize) return false;
			if (Wrappers.MessageView != r.Wrappers.MessageView) return false;
			if (Adress.Snapshot != r.Adress.Snapshot) return false;
			if (Adress.PersonsName != r.Adress.PersonsName) return false;
			if (fButtonCell != r.fButtonCell) return false;
			if (Adress.CNOTCount != r.Adress.CNOTCount) return false;
			if (Adress.CSharpLegacy != r.Adress.CSharpLegacy) return false;
			if (Adress.GenericParam != r.Adress.GenericParam) return false;
			if (fShowPhonetic != r.fShowPhonetic) return false;
			if (fCellXF != r.fCellXF) return false;
			if (Adress.EmptyRecords != r.Adress.EmptyRecords) return false;
			if (fIsStyle != r.fIsStyle) return false;
			if (fParent != r.fParent) return false;
			if (fFill != r.fFill) return false;
			if (!fLinkedStyle.Equals(r.fLinkedStyle)) return false;
			if (fBorder != r.fBorder) return false;

			if (!object.Equals(this.Division, r.Division)) return false;
			return true;
		}

		/// <summary>
		/// Hashes a subset of the fields Equals compares, so equal entries hash alike. A computed
		/// hash of 0 is not cached and is recomputed on each call.
		/// </summary>
		public override int GetHashCode()
		{
			if (fHash != 0) return fHash;

			fHash =
				FlexCel.Core.ReadDirection.GetMsgTypeId(fFont.GetHashCode(), fBorder.GetHashCode(), fNumFmt.GetHashCode(), Adress.C0Table.GetHashCode(), Adress.ViewLocation.GetHashCode(), Wrappers.NodeSize.GetHashCode(), Wrappers.MessageView.GetHashCode(),
				Adress.Snapshot.GetHashCode(), Adress.PersonsName.GetHashCode(), fButtonCell.GetHashCode(), Adress.CNOTCount.GetHashCode(),
				Adress.CSharpLegacy.GetHashCode(), Adress.GenericParam.GetHashCode(), fCellXF.GetHashCode(), Adress.EmptyRecords.GetHashCode(),
				fFill.GetHashCode(), fLinkedStyle.GetHashCode(), fIsStyle.GetHashCode(), fParent.GetHashCode());
			return fHash;
		}
		#endregion

		#region Calculate XF for internal use
		#region USE_CONDFMT
		/// <summary>
		/// Reads the new colour from the entry's data and records the original colour's details in
		/// frr before returning the new colour.
		/// </summary>
		private static TExcelColor XmlAndHtml(TExcelColor Color, CV_special2 r, VBLexerMemento wb, ref TheConstructor frr)
		{
			TExcelColor olt = TExcelColor.TestSparse(r.GetStorage);
			SetFont(Color, wb, ref frr, olt);
			return olt;
		}

		#endregion

		/// <summary>
		/// Only an indexed original colour is recorded. The record holds the new colour, the
		/// palette version, the original's ARGB and OrderVersion, plus the theme colour when the
		/// new colour is a theme colour.
		/// </summary>
		private static void SetFont(TExcelColor Color, VBLexerMemento wb, ref TheConstructor frr, TExcelColor newColor)
		{
			if (Color.ColorType == TColorType.Indexed)
			{
				frr.NamePrompt = newColor;
				frr.Inited = wb.PersonType.GetColorPaletteVersion();
				frr.CreationDate = Color.ToColor(wb.PersonType).ToArgb();
				frr.RedChannel = Color.OrderVersion;

				if (newColor.ColorType == TColorType.Theme) frr.SelectionEnd = wb.PersonType.GetColorTheme(newColor.Theme);
			}
		}

		/// <summary>
		/// Applies each extended entry read from DataWorkQ, starting at offset 20. Borders are
		/// cloned first so the shared list entry is not edited; then border and fill are stored
		/// again, giving new indices. The cached hash is cleared first because these fields change.
		/// </summary>
		internal void InlineInto(ClientOptions DataWorkQ, VBLexerMemento CurLength)
		{
			fHash = 0;
			int Position = FeatureSetup();
			TFlxBorders Borders = (TFlxBorders)CurLength.Endtime[fBorder].Clone();
			TFlxFillPattern fp = CurLength.ForeignKeys[fFill];

			for (int i = 0; i < DataWorkQ.MethodFlags; i++)
			{
				CV_special2 rx = DataWorkQ.NullableValue(ref Position);
				switch (rx.Ldarga)
				{
					case AbortException.DataOffset:
						fp.FgColor = XmlAndHtml(fp.FgColor, rx, CurLength, ref FillTextColor);
						break;

					case AbortException.CUShort:
						fp.BgColor = XmlAndHtml(fp.BgColor, rx, CurLength, ref FillLineColor);
						break;

					case AbortException.DbName:
						// The foreground details are updated only when the gradient has at least
						// one stop.
						fp.Gradient = HumanGender.SetStrictMode(rx.GetStorage, 0);
						if (fp.Gradient != null && fp.Gradient.Stops.Length > 0)
						{
							SetFont(fp.FgColor, CurLength, ref FillTextColor, fp.Gradient.Stops[0].Color);
						}
						break;

					case AbortException.EmailPrompt:
						Borders.Top.Color = XmlAndHtml(Borders.Top.Color, rx, CurLength, ref frmp);
						break;

					case AbortException.Separators:
						Borders.Bottom.Color = XmlAndHtml(Borders.Bottom.Color, rx, CurLength, ref frlm);
						break;

					case AbortException.TokenExpired:
						Borders.Left.Color = XmlAndHtml(Borders.Left.Color, rx, CurLength, ref frlp);
						break;

					case AbortException.CurBufPages:
						Borders.Right.Color = XmlAndHtml(Borders.Right.Color, rx, CurLength, ref frrm);
						break;

					case AbortException.BookSearch:
						Borders.Diagonal.Color = XmlAndHtml(Borders.Diagonal.Color, rx, CurLength, ref frr);
						break;

					case AbortException.Hypotheses:
						Notification nf = CurLength.TextContent[OpenViewStream(CurLength.TextContent)];
						nf.EmitArrayStore(CurLength.TextContent, XmlAndHtml(nf.InnerException, rx, CurLength, ref nf.ForceOneLine));
						break;

					case AbortException.NameSpace:
						TFontScheme Scheme = TFontScheme.None;
						// 1 selects the major scheme, 2 the minor one, and any other value none,
						// the same codes VariadicArgs3d writes.
						switch (rx.GetStorage[0])
						{
							case 0x1: Scheme = TFontScheme.Major;
								break;
							case 0x2: Scheme = TFontScheme.Minor;
								break;
						}
						CurLength.TextContent[OpenViewStream(CurLength.TextContent)].TraceFailTest(CurLength.TextContent, Scheme);
						break;

					case AbortException.RcMonitor:
						Int64Value = (byte)FlexCel.Core.MetroImage.GenerateHmac(rx.GetStorage, 0);
						break;
				}
			}
			fBorder = CurLength.Endtime.GetKeyword(fBorder, Borders);
			fFill = CurLength.ForeignKeys.BodyAsXml(fFill, fp);
		}

		/// <summary>
		/// True for colours that are neither automatic nor indexed, which the packed buffer cannot
		/// hold.
		/// </summary>
		private static bool TestReset(TExcelColor FaultedMessage)
		{
			if (FaultedMessage.ColorType == TColorType.Automatic || FaultedMessage.ColorType == TColorType.Indexed) return false;
			return true;
		}

		/// <summary>
		/// Returns true when any colour, gradient, font scheme or indent over 15 needs the extended
		/// entries. It is never true for Excel2003 files.
		/// </summary>
		internal bool AddSameSign(VBLexerMemento UserID)
		{
			if (UserID.PersonType.XlsBiffVersion == TXlsBiffVersion.Excel2003) return false;
			if (TestReset(UserID.ForeignKeys[fFill].FgColor)) return true;
			if (TestReset(UserID.ForeignKeys[fFill].BgColor)) return true;
			if (UserID.ForeignKeys[fFill].Pattern == TFlxPatternStyle.Gradient) return true;

			if (TestReset(UserID.Endtime[fBorder].Top.Color)) return true;
			if (TestReset(UserID.Endtime[fBorder].Bottom.Color)) return true;
			if (TestReset(UserID.Endtime[fBorder].Left.Color)) return true;
			if (TestReset(UserID.Endtime[fBorder].Right.Color)) return true;
			if (TestReset(UserID.Endtime[fBorder].Diagonal.Color)) return true;

			if (TestReset(UserID.TextContent[OpenViewStream(UserID.TextContent)].InnerException)) return true;
			if (UserID.TextContent[OpenViewStream(UserID.TextContent)].Passives != 0) return true;

			if (Int64Value > 15) return true;
			return false;
		}

		/// <summary>
		/// Each colour that needs an entry adds one member and 20 bytes.
		/// </summary>
		public static void ApplyStatic(TExcelColor Color, ref int Size, ref int Members)
		{
			if (TestReset(Color))
			{
				Members += 1;
				Size += 20;
			}
		}
		/// <summary>
		/// Sizes the extended entries with every part switched on, using this entry's fill, border
		/// and font.
		/// </summary>
		internal int PrepareJsonp(VBLexerMemento GlobalLock)
		{
			int Members;

			Notification nf = GlobalLock.TextContent[this.OpenViewStream(GlobalLock.TextContent)];
			return CleanDB(GlobalLock.ForeignKeys[fFill], GlobalLock.Endtime[fBorder], nf.InnerException,
				nf.Passives, Int64Value, new TCondFmtApplyFill(true), new TFlxApplyBorders(true), true, true, true, out Members);
		}

		/// <summary>
		/// Returns the total byte size of the extended entries, or 0 when none is needed. A
		/// gradient adds 52 + 22 per stop, a font scheme 5 and an indent over 15 adds 6, and the 20
		/// bytes are added only when there are members. For example, one RGB foreground plus indent
		/// 20 gives 2 members and 20 + 6 + 20 = 46.
		/// </summary>
		internal static int CleanDB(TFlxFillPattern FillPattern, TFlxBorders Borders, TExcelColor FontColor,
			TFontScheme FontScheme, byte IndentValue, TCondFmtApplyFill Patterns, TFlxApplyBorders BorderUsed,
			bool Font, bool Align, bool XrdProtection, out int Members)
		{
			int Ret = 0;
			Members = 0;
			if (Patterns.FgColor) ApplyStatic(FillPattern.FgColor, ref Ret, ref Members);
			if (Patterns.BgColor) ApplyStatic(FillPattern.BgColor, ref Ret, ref Members);
			if (Patterns.Pattern && FillPattern.Gradient != null)
			{
				Members += 1;
				Ret += MakeJoinText(FillPattern.Gradient);
			}

			if (BorderUsed != null)
			{
				if (BorderUsed.Top) ApplyStatic(Borders.Top.Color, ref Ret, ref Members);
				if (BorderUsed.Bottom) ApplyStatic(Borders.Bottom.Color, ref Ret, ref Members);
				if (BorderUsed.Left) ApplyStatic(Borders.Left.Color, ref Ret, ref Members);
				if (BorderUsed.Right) ApplyStatic(Borders.Right.Color, ref Ret, ref Members);
				if (BorderUsed.Diagonal) ApplyStatic(Borders.Diagonal.Color, ref Ret, ref Members);
			}

			if (Font) ApplyStatic(FontColor, ref Ret, ref Members);

			if (Align && FontScheme != TFontScheme.None)
			{
				Members += 1;
				Ret += 5;
			}

			if (XrdProtection && IndentValue > 15)
			{
				Members += 1;
				Ret += 6;
			}

			if (Members == 0) return 0;

			return Ret + 20; //FXF Size.
		}

		private static int MakeJoinText(TExcelGradient Gradient)
		{
			int StopCount = Gradient.Stops == null ? 0 : Gradient.Stops.Length;
			return 52 + 22 * StopCount;
		}
		#endregion

		#region Calc Size

		internal void ReadToEnd(int IsExecuting, PragmaCmd PropertyChain, OutlineData BorderIterator)
		{
			Notification nf = BorderIterator.ColumnStrProp2.TextContent[OpenViewStream(BorderIterator.ColumnStrProp2.TextContent)];
			SetHtml(IsExecuting, PropertyChain, BorderIterator.ColumnStrProp2.ForeignKeys[fFill], BorderIterator.ColumnStrProp2.Endtime[fBorder],
				nf.InnerException, nf.Passives, Int64Value, true, new TCondFmtApplyFill(true), new TFlxApplyBorders(true), true, true, true);
		}

		/// <summary>
		/// Writes the entries in the same order and under the same conditions that CleanDB counts
		/// them, and writes nothing when there are no members. With SharedFormula a record header
		/// of the computed size and 12 zero bytes come first.
		/// </summary>
		internal static void SetHtml(int LongValue, PragmaCmd Base, TFlxFillPattern OtherXF, TFlxBorders BorderList, TExcelColor FontColor, TFontScheme FontScheme, byte IndentValue,
			bool SharedFormula, TCondFmtApplyFill PatternList, TFlxApplyBorders BorderUsed, bool Font, bool Align, bool XrdProtection)
		{
			int Members;
			int Size = CleanDB(OtherXF, BorderList, FontColor, FontScheme, IndentValue, PatternList, BorderUsed, Font, Align, XrdProtection, out Members);
			if (Members <= 0) return;

			if (SharedFormula)
			{
				Base.SplitName(2173, (ushort)Size);
				Base.DecodeRot13(2173);
				Base.NewLines1(new byte[12], 12);
			}
			Base.DecodeRot13((ushort) LongValue);

			Base.DecodeRot13(0);
			Base.DecodeRot13((ushort) Members);

			if (PatternList.FgColor) HasNoValue(Base, AbortException.DataOffset, OtherXF.FgColor);
			if (PatternList.BgColor) HasNoValue(Base, AbortException.CUShort, OtherXF.BgColor);
			if (PatternList.Pattern && OtherXF.Gradient != null) DrawRectangle(Base, OtherXF.Gradient);

			if (BorderUsed != null)
			{
				if (BorderUsed.Top) HasNoValue(Base, AbortException.EmailPrompt, BorderList.Top.Color);
				if (BorderUsed.Bottom) HasNoValue(Base, AbortException.Separators, BorderList.Bottom.Color);
				if (BorderUsed.Left) HasNoValue(Base, AbortException.TokenExpired, BorderList.Left.Color);
				if (BorderUsed.Right) HasNoValue(Base, AbortException.CurBufPages, BorderList.Right.Color);
				if (BorderUsed.Diagonal) HasNoValue(Base, AbortException.BookSearch, BorderList.Diagonal.Color);
			}
			if (Font) HasNoValue(Base, AbortException.Hypotheses, FontColor);
			if (Align) VariadicArgs3d(Base, FontScheme);
			if (XrdProtection) CanBeReference(Base, IndentValue);
		}

		/// <summary>
		/// Writes the gradient entry, its size from MakeJoinText, the type with its angle or
		/// rectangle, then each stop's colour, position and tint. Any other gradient type raises an
		/// internal error.
		/// </summary>
		private static void DrawRectangle(PragmaCmd RecordActionBytes, TExcelGradient EndpointFilter)
		{
			RecordActionBytes.DecodeRot13(6);
			RecordActionBytes.DecodeRot13((ushort) MakeJoinText(EndpointFilter));

			TGradientType GradientType = EndpointFilter.GradientType;
			switch (GradientType)
			{
				case TGradientType.Linear:
					TExcelLinearGradient lg = (TExcelLinearGradient) EndpointFilter;
					RecordActionBytes.DoSquare(0);
					RecordActionBytes.NewLines1(BitConverter.GetBytes(lg.RotationAngle), 8);
					RecordActionBytes.NewLines1(new byte[32], 32);

					break;

				case TGradientType.Rectangular:
					TExcelRectangularGradient rg = (TExcelRectangularGradient) EndpointFilter;
					RecordActionBytes.DoSquare(1);
					RecordActionBytes.NewLines1(new byte[8], 8);
					RecordActionBytes.NewLines1(BitConverter.GetBytes(rg.Left), 8);
					RecordActionBytes.NewLines1(BitConverter.GetBytes(rg.Right), 8);
					RecordActionBytes.NewLines1(BitConverter.GetBytes(rg.Top), 8);
					RecordActionBytes.NewLines1(BitConverter.GetBytes(rg.Bottom), 8);

					break;

				default:
					XlsMessages.ThrowException(XlsErr.ErrInternal);
					break;
			}

			if (EndpointFilter.Stops == null)
			{
				// Without stops only a zero count is written.
				RecordActionBytes.DoSquare(0);
				return;
			}
			RecordActionBytes.ReadIntAsync((uint)EndpointFilter.Stops.Length);

			for (int i = 0; i < EndpointFilter.Stops.Length; i++)
			{
				TExcelColor c = EndpointFilter.Stops[i].Color;
				switch (c.ColorType)
				{
					case TColorType.RGB:
						RecordActionBytes.DecodeRot13(0x2);
						uint rgb1 = (uint) c.RGB;
						// Sets alpha to 0xFF and swaps the red and blue bytes, so 0x00112233
						// becomes 0xFF332211.
						uint rgb = (0xFF000000) | (rgb1 & 0x0000FF00) | ((rgb1 & 0x00FF0000) >> 16) | ((rgb1 & 0xFF) << 16);
						RecordActionBytes.ReadIntAsync(rgb);
						break;

					case TColorType.Automatic:
						RecordActionBytes.DecodeRot13(0x0);
						RecordActionBytes.DoSquare(0);
						break;

					case TColorType.Theme:
						RecordActionBytes.DecodeRot13(0x3);
						RecordActionBytes.DoSquare(c.Splice());
						break;

					case TColorType.Indexed:
						RecordActionBytes.DecodeRot13(0x1);
						// Indexed colours are written as Index - 1 + 8, so index 1 becomes 8.
						RecordActionBytes.ReadIntAsync((uint)(c.Index-1 + 0x8));
						break;

					default:
						FlxMessages.ThrowException(FlxErr.ErrInvalidColorEnum, "Unknown");
						break;
				}

				RecordActionBytes.NewLines1(BitConverter.GetBytes(EndpointFilter.Stops[i].Position), 8);
				RecordActionBytes.NewLines1(BitConverter.GetBytes(c.Tint), 8);
			}
		}

		/// <summary>
		/// Writes only indents of 16 or more, matching the over-15 check in CleanDB, and caps them
		/// at 250, so 252 is written as 250.
		/// </summary>
		private static void CanBeReference(PragmaCmd OpenConnection, byte DaysFormat)
		{
			if (DaysFormat < 16) return;
			OpenConnection.DecodeRot13(15);
			OpenConnection.DecodeRot13(6);
			ushort up = DaysFormat; 
			if (up > 250) up = 250;
			OpenConnection.DecodeRot13(up);
		}

		private static void VariadicArgs3d(PragmaCmd ThreadStack, TFontScheme Scheme)
		{
			if (Scheme != TFontScheme.None)
			{
                ThreadStack.DecodeRot13(14);
                ThreadStack.DecodeRot13(5);
				switch (Scheme)
				{
					case TFontScheme.Minor:
						ThreadStack.NewLines1(new byte[]{0x02}, 1);
						break;
					case TFontScheme.Major:
						ThreadStack.NewLines1(new byte[]{0x01}, 1);
						break;
					default:
						ThreadStack.NewLines1(new byte[]{0x00}, 1);
						break;
				}
			}
		}

		/// <summary>
		/// Skips colours that TestReset rejects. Each entry written has its property id, 20, a
		/// colour type code, the tint, the value and two zero fields.
		/// </summary>
		private static void HasNoValue(PragmaCmd MaxServerCount, AbortException IsExtracted, TExcelColor Sprites)
		{
			if (!TestReset(Sprites)) return;
			MaxServerCount.DecodeRot13((ushort) IsExtracted);
			MaxServerCount.DecodeRot13(20);

			switch (Sprites.ColorType)
			{
				case TColorType.RGB:
					MaxServerCount.DecodeRot13(0x2);
					AndTest(MaxServerCount, Sprites);
					uint rgb1 = (uint) Sprites.RGB;
					uint rgb = (0xFF000000) | (rgb1 & 0x0000FF00) | ((rgb1 & 0x00FF0000) >> 16) | ((rgb1 & 0xFF) << 16);
					MaxServerCount.ReadIntAsync(rgb);
					break;

				case TColorType.Automatic:
					MaxServerCount.DecodeRot13(0x0);
					AndTest(MaxServerCount, Sprites);
					MaxServerCount.DoSquare(0);
					break;

				case TColorType.Theme:
					MaxServerCount.DecodeRot13(0x3);
					AndTest(MaxServerCount, Sprites);
					MaxServerCount.DoSquare(Sprites.Splice());
					break;

				case TColorType.Indexed:
					MaxServerCount.DecodeRot13(0x1);
					AndTest(MaxServerCount, Sprites);
					MaxServerCount.ReadIntAsync((uint)(Sprites.Index-1 + 0x8));
					break;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColorEnum, "Unknown");
					break;
			}

			MaxServerCount.DoSquare(0);
			MaxServerCount.DoSquare(0);
		}

		/// <summary>
		/// Clamps the tint to -1..1 and scales it by 32767 with Math.Round, which rounds halves to
		/// even. For example, 0.5 gives 16383.5, written as 16384. Negative values are written as
		/// their 16-bit two's complement.
		/// </summary>
		private static void AndTest(PragmaCmd IndexValue, TExcelColor IsMasterResult)
		{
			short tint;
			if (IsMasterResult.Tint > 1) tint = 32767;
			else if (IsMasterResult.Tint < -1) tint = -32767;
			else tint = (short)Math.Round(IsMasterResult.Tint * 32767);

			IndexValue.DecodeRot13((ushort) tint);
		}

		#endregion

		#region Dfx

		internal void TestEnUs(Assumes DateTimeLocal)
		{
			OneExtension.SetLineLength(ref Division, DateTimeLocal);
		}

        /// <summary>
        /// True when text wraps or either alignment is justify or distributed.
        /// </summary>
        public bool ToDoSynonym
        {
            get
            {
                return  InlineCssFiles || 
					    TargetForm == THFlxAlignment.justify ||
						HandlesClause == TVFlxAlignment.justify ||
						TargetForm == THFlxAlignment.distributed ||
					    HandlesClause == TVFlxAlignment.distributed;
            }
        }

	    /// <summary>
	    /// Clears the cached hash so the next GetHashCode recomputes it after the fields change.
	    /// </summary>
	    internal void ToAbsoluteUrl()
		{
			fHash = 0;
		}

		#region Alignment

		internal bool TestTryCatch(THFlxAlignment UserStateId)
		{
		    return (TargetForm == UserStateId) ||
					(InlineCssFiles) ||
					(TargetForm == THFlxAlignment.justify ||
					  HandlesClause == TVFlxAlignment.justify ||
					  TargetForm == THFlxAlignment.distributed ||
					  HandlesClause == TVFlxAlignment.distributed) ||
					  Slider == 0xFF;
		}
		#endregion
		#endregion
	}
	#endregion

}
