/*
 * Holds one cell or style format as indices into the workbook's font, number format, border and
 * fill lists, plus alignment, protection and parent-linking flags. The constructors fill it from
 * one of two 20-byte record layouts (WriteSchema or ResolveBase), from a TFlxFormat resolved
 * against TWorkbookGlobals, or from explicit values. SplitAfter turns it back into a TFlxFormat.
 * PostConvention packs the fields into 20 bytes, which Substitute3 writes, and SaveToPxl writes a
 * shorter layout. WhenAny applies extended properties that replace colours, gradient, font scheme
 * and indent. GetHashCode caches its result until WhenAny or Comeback clears it.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TXFRecord: TBaseRecord
	{
		#region Stored values
		private int fontIndex; //This is an index for the FONT record.
		private int numberFormat; //This is an index for the FORMAT record.
		private int borderIndex; //This is an index for the BORDERS record.
		private int fillPatternIndex; //Fill pattern.
		/// <summary>
		/// Holds the value passed to TestParse. RecordId returns it, and Substitute3 writes it as
		/// the record id.
		/// </summary>
		private int lastVersion;

		/// <summary>
		/// Backs HAlignment, VAlignment, Rotation, WrapText, Indent, JustifyLastLine, ReadingOrder
		/// and ShrinkToFit.
		/// </summary>
		internal ArraySeq_short alignment;
		/// <summary>
		/// Backs Locked and Hidden.
		/// </summary>
		internal TXFProtection protection;
		private bool lotus123Prefix;
		/// <summary>
		/// Only ever set to false in this file. PostConvention packs it into bit 5 of
		/// ddBranchLookups, and Equals and GetHashCode both use it.
		/// </summary>
		private bool mergeCell;
		private bool isStyle;
		/// <summary>
		/// Index into StyleFormats for cell formats. Styles always store 4095 here.
		/// </summary>
		private int parentStyleIndex;
		/// <summary>
		/// Says which groups (number format, font, alignment, border, fill, protection) follow the
		/// parent style. It is replaced by a fresh instance in TestParse, so every constructor
		/// starts from a new one.
		/// </summary>
		private TLinkedStyle formatLinking = null;

		/// <summary>
		/// Read from and written to bit 14 of linkType, so a value read in one round trip is kept
		/// on save.
		/// </summary>
		private bool xlsxEdited = false;
		/// <summary>
		/// Zero means not computed yet. A hash that really computes to zero is therefore recomputed
		/// on every call.
		/// </summary>
		private int cachedHashCode;

		/// <summary>
		/// These caches are passed by ref to ReadIdent in PostConvention. EnterCallback fills them
		/// when WhenAny replaces an indexed colour.
		/// </summary>
		private FlexCel.Core.ReadWrite fgColorCache;
		private FlexCel.Core.ReadWrite bgColorCache;
		private FlexCel.Core.ReadWrite leftColorCache;
		private FlexCel.Core.ReadWrite topColorCache;
		private FlexCel.Core.ReadWrite rightColorCache;
		private FlexCel.Core.ReadWrite bottomColorCache;
		private FlexCel.Core.ReadWrite diagonalColorCache;

		/// <summary>
		/// Filled by TryInvoke. Equals compares it, but GetHashCode leaves it out.
		/// </summary>
		internal TKeptXmlElementList extensionBits;
		#endregion

		#region Properties
		/// <summary>
		/// The setters of these properties store the value only and do not reset cachedHashCode.
		/// Call Comeback after changing a record whose hash may already have been taken.
		/// </summary>
		public int FontIndex
		{
			get{return fontIndex;}
			set
			{
				fontIndex = value;
			}
		}
		/// <summary>The index of the FONT record (<see cref="FontIndex"/>), as a table reads the font of the first cell format.</summary>
		internal int yc42126c9d1c94c3e96f2b151516f3df7 => fontIndex;
		public int NumberFormat
		{
			get{return numberFormat;}
			set
			{
				numberFormat = value;
			}
		}
		public int BorderIndex
		{
			get{return borderIndex;}
			set
			{
				borderIndex = value;
			}
		}
		public int FillPatternIndex
		{
			get{return fillPatternIndex;}
			set
			{
				fillPatternIndex = value;
			}
		}
		public bool IsStyle
		{
			get{return isStyle;}
		}
		public int ParentStyleIndex
		{
			get{return parentStyleIndex;}
			set
			{
				parentStyleIndex = value;
			}
		}
		/// <summary>
		/// These alignment properties and the two protection ones read and write parts of the
		/// alignment and protection fields, not fields of their own.
		/// </summary>
		public THFlxAlignment HAlignment 
		{
			get{return alignment.InternalSet;}
			set{alignment.InternalSet = value;}
		}
		public TVFlxAlignment VAlignment 
		{
			get{return alignment.TagCache;}
			set{alignment.TagCache = value;}
		}
		public byte Rotation
		{
			get {return alignment.Lambda;}
			set {alignment.Lambda = value;}
		}
		public bool WrapText
		{
			get { return alignment.DbMutex;}
			set {alignment.DbMutex = value;}
		}
		public byte Indent
		{
			get {return alignment.TheHash;}
			set {alignment.TheHash = value;}
		}
		public bool JustifyLastLine
		{
			get { return alignment.Sizeof;}
			set {alignment.Sizeof = value;}
		}

		public byte ReadingOrder
		{
			get {return alignment.HaveEmail;}
			set {alignment.HaveEmail = value;}
		}
		public bool ShrinkToFit
		{
			get { return alignment.Baseline;}
			set {alignment.Baseline = value;}
		}
		public bool Locked
		{
			get { return protection.LoopLabelVar;}
			set {protection.LoopLabelVar = value;}
		}
		public bool Hidden
		{
			get { return protection.Hidden;}
			set {protection.Hidden = value;}
		}
		public bool Lotus123Prefix
		{
			get {return lotus123Prefix;}
			set {lotus123Prefix = value;}
		}
		/// <summary>
		/// Exposes xlsxEdited, which PostConvention packs into bit 14 of linkType.
		/// </summary>
		public bool UEdited
		{
			get {return xlsxEdited;}
			set {xlsxEdited= value;}
		}
		public TLinkedStyle LinkedStyle
		{
			get {return formatLinking;}
		}
		#endregion

		#region Names the xlsx writer (TXlsxWriter) reads the cell format by
		/// <summary>The alignment (<see cref="alignment"/>).</summary>
		internal ArraySeq_short Alignment => alignment;
		/// <summary>The protection (<see cref="protection"/>).</summary>
		internal TXFProtection Protection => protection;
		/// <summary>The kept extLst of the xf element (<see cref="extensionBits"/>).</summary>
		internal TKeptXmlElementList IdSourceElement => extensionBits;
		/// <summary>Which parts of the parent style the format takes (<see cref="LinkedStyle"/>).</summary>
		internal TLinkedStyle ArgList => formatLinking;
		/// <summary>The index of the number format (<see cref="NumberFormat"/>).</summary>
		internal int FormatIndex => numberFormat;
		/// <summary>The index of the number format (<see cref="NumberFormat"/>), as the writer finds the date formats by.</summary>
		internal int p2de9ba60a6ce4ff79022b368dda508c8 => numberFormat;
		/// <summary>The index of the fill (<see cref="FillPatternIndex"/>).</summary>
		internal int FillIndex => fillPatternIndex;
		/// <summary>The parent style (<see cref="ParentStyleIndex"/>).</summary>
		internal int ParentXf => parentStyleIndex;
		/// <summary>The quotePrefix attribute (<see cref="Lotus123Prefix"/>).</summary>
		internal bool QuotePrefix => lotus123Prefix;
		/// <summary>The pivotButton attribute, which the xlsx reader (TXlsxReader.FormatsColorsAndTableStyles.cs) keeps in <see cref="UEdited"/>.</summary>
		internal bool PivotButton => xlsxEdited;
		#endregion

		/// <summary>
		/// Decodes the layout read by WriteSchema. TestParse must run first so that WriteSchema's
		/// fresh TLinkedStyle is not overwritten.
		/// </summary>
		internal TXFRecord(int size, byte[] b, TBorderList Borders, ReturnStrings FillPatterns, TXFIndexMap Formats)
		{
			TestParse(size);
			WriteSchema(b, Borders, FillPatterns, Formats);
		}

		/// <summary>
		/// Decodes with ResolveBase, whose bit positions for rotation, linking flags, fill and
		/// borders differ from WriteSchema's.
		/// </summary>
		internal TXFRecord(int size, byte[] b, TBorderList Borders, ReturnStrings FillPatterns,  TXFIndexMap Formats, System.Text.Encoding encoding)
		{
			TestParse(size);
			ResolveBase(b, Borders, FillPatterns, Formats);
		}

		/// <summary>
		/// Every constructor calls this first, and DoCopy calls it on the copy. It sets the record
		/// id and gives the record its own TLinkedStyle with AutomaticChoose cleared.
		/// </summary>
		public void TestParse(int size)
		{
			lastVersion = size;
			formatLinking = new TLinkedStyle();
			formatLinking.AutomaticChoose = false;
		}

		/// <summary>
		/// Builds a record from a TFlxFormat. The font, number format, border and fill are each
		/// turned into indices in the lists of xf, and the parent style is looked up by name. The
		/// default format always uses font 0 and overwrites that entry, or adds it if the list is
		/// empty.
		/// </summary>
		internal TXFRecord(TFlxFormat format, bool isDefaultFormat, TWorkbookGlobals xf, bool addParentStyle)
		{
			TestParse(224);
			if (isDefaultFormat) 
			{
				fontIndex = 0;
				if (xf.FontList.Count == 0)
				{
					xf.FontList.Teardown(new TFontRecord(format.Font));
				}
				else
				{
					xf.FontList[0] = new TFontRecord(format.Font);
				}
			}
			else 
			{
				fontIndex = xf.FontList.AddFont(format.Font);
			}

			// The number format text is turned into an index through xf.Formats.
			numberFormat = xf.Formats.TimeDecode(format.Format);
			if (format.IsStyle) 
			{ 
				parentStyleIndex = 4095;
			}
			else
			{
				// A negative result, or one past the end of StyleFormats, means the name gave no
				// usable style. The code below then falls back to style 0.
				parentStyleIndex = xf.StyleNames.InvokeGcm(format.NotNullParentStyle);

				if (parentStyleIndex < 0 ||	parentStyleIndex >= xf.StyleFormats.Count)
				{
					parentStyleIndex = 0;
					if (addParentStyle)
					{
						// Only with addParentStyle is the missing style created. Otherwise the
						// format keeps parent 0.
						parentStyleIndex = EmitReadField(format.NotNullParentStyle, xf);
					}
				}
			}

			borderIndex = xf.Borders.BuildSchema(format.Borders);
			fillPatternIndex = xf.Fills.AcceptsHtml(format.FillPattern);
			isStyle = format.IsStyle;
			HAlignment = format.HAlignment;
			VAlignment = format.VAlignment;
			Locked = format.Locked;
			Hidden = format.Hidden;
			WrapText = format.WrapText;
			ShrinkToFit = format.ShrinkToFit;
			Lotus123Prefix = format.Lotus123Prefix;
			// The checked casts throw OverflowException when rotation or reading order fall
			// outside 0 to 255, rather than silently wrapping.
			Rotation = checked((byte)format.Rotation);
			ReadingOrder = checked((byte) format.ReadingOrder);
			Indent = format.Indent;
			formatLinking.Assign(format.LinkedStyle);
			// With AutomaticChoose, each group counts as linked exactly when it equals the
			// parent's value. The parent must already be in StyleFormats at parentStyleIndex.
			if (!format.IsStyle && format.LinkedStyle.AutomaticChoose)
			{
				TXFRecord parent = xf.StyleFormats[parentStyleIndex];
				formatLinking.LinkedAlignment = (HAlignment == parent.HAlignment) && (WrapText == parent.WrapText) && (VAlignment == parent.VAlignment) &&
					(JustifyLastLine == parent.JustifyLastLine) && (Rotation == parent.Rotation) && (Indent == parent.Indent) && (ShrinkToFit == parent.ShrinkToFit) &&
					(ReadingOrder == parent.ReadingOrder);
				
				formatLinking.LinkedBorder = xf.Borders[borderIndex].Equals(xf.Borders[parent.borderIndex]);
				formatLinking.LinkedFill = xf.Fills[fillPatternIndex].Equals(xf.Fills[parent.fillPatternIndex]);
				formatLinking.LinkedFont = fontIndex == parent.fontIndex;
				formatLinking.LinkedNumericFormat = numberFormat == parent.numberFormat;
				formatLinking.LinkedProtection = (Locked == parent.Locked) && (Hidden == parent.Hidden);
			}
			// Cleared again after the automatic pass, so the stored linking always holds fixed
			// flags.
			formatLinking.AutomaticChoose = false;

		}

		/// <summary>
		/// Parses the style name into a number and an extra value through
		/// UnCheckedExpr.RegisterVar. A negative number returns style 0. Otherwise xf.ReadEndArray
		/// gives the style index for both values, and the name is registered against that index in
		/// StyleNames.
		/// </summary>
		private static int EmitReadField(string parentCell, TWorkbookGlobals xf)
		{
			int fmtExp = 0;
			int currentFormat = UnCheckedExpr.RegisterVar(parentCell, out fmtExp);
			if (currentFormat < 0) return 0;

			int actualStyle = xf.ReadEndArray(UnCheckedExpr.AddServer(currentFormat, fmtExp), parentCell);
			xf.StyleNames.GetLines2(parentCell, actualStyle);
			return actualStyle;
		}

		/// <summary>
		/// Builds a record from explicit values. For styles, the parent is forced to 4095 and
		/// Lotus123Prefix to false, whatever was passed. Indent, rotation and reading order above
		/// 255 throw in the checked casts.
		/// </summary>
		internal TXFRecord(int fontIndex, int numberFormat, int fillPatternIndex, int borderIndex, bool isStyle, int parentStyleIndex, THFlxAlignment hAlignment, TVFlxAlignment vAlignment, bool  locked, bool hidden,
			bool wrapText, bool shrinkToFit, bool lotus123Prefix, int rotation, TFlxReadingOrder readingOrder, int indent, bool xlsxEdited, TLinkedStyle formatLinking)
		{
			TestParse(224);
			this.fontIndex = fontIndex;
			this.numberFormat = numberFormat;
			this.borderIndex = borderIndex;
			this.isStyle = isStyle;
			if (isStyle) this.parentStyleIndex = 4095;                                    
			else this.parentStyleIndex = parentStyleIndex;
			this.fillPatternIndex = fillPatternIndex;
			this.HAlignment = hAlignment;
			this.VAlignment = vAlignment;
			this.Locked = locked;
			this.Hidden = hidden;
			this.WrapText = wrapText;
			this.ShrinkToFit = shrinkToFit;
			if (isStyle) this.Lotus123Prefix = false;                                     
			else this.Lotus123Prefix = lotus123Prefix;
			this.Rotation = checked((byte)rotation);
			this.ReadingOrder = checked((byte)readingOrder);
			this.Indent = checked((byte)indent);
			this.xlsxEdited = xlsxEdited;
			// The caller's TLinkedStyle is stored as given, and the next line clears its
			// AutomaticChoose, which the caller also sees.
			this.formatLinking = formatLinking;
			formatLinking.AutomaticChoose = false;
		}

		/// <summary>
		/// Remaps both indices from one set of lists to another. Borders and dataFormats are the
		/// source lists. FillPatterns and dataFormatsHtml are the destinations whose indices are
		/// stored.
		/// </summary>
		internal void LoadScript(TBorderList Borders, TBorderList FillPatterns, ReturnStrings dataFormats, ReturnStrings dataFormatsHtml)
		{
			borderIndex = FillPatterns.BuildSchema(Borders[borderIndex]);
			fillPatternIndex = dataFormatsHtml.AcceptsHtml(dataFormats[fillPatternIndex]);
		}

		/// <summary>
		/// Copies each linked group from the given parent record, so a group that follows the
		/// parent takes the parent's current values. Unlinked groups keep their own values.
		/// </summary>
		internal void PrepareEmit(TXFRecord xf)
		{
			if (formatLinking.LinkedNumericFormat)
			{
				numberFormat = xf.numberFormat;
			}
			if (formatLinking.LinkedFont)
			{
				fontIndex = xf.fontIndex;
			}
			if (formatLinking.LinkedAlignment)
			{
				HAlignment = xf.HAlignment;
				WrapText = xf.WrapText;
				VAlignment = xf.VAlignment;
				JustifyLastLine = xf.JustifyLastLine;
				Rotation = xf.Rotation;
				Indent = xf.Indent;
				ShrinkToFit =xf.ShrinkToFit;
				ReadingOrder = xf.ReadingOrder;
			}
			if (formatLinking.LinkedBorder)
			{
				borderIndex = xf.borderIndex;
			}
			if (formatLinking.LinkedFill)
			{
				fillPatternIndex = xf.fillPatternIndex;
			}
			if (formatLinking.LinkedProtection)
			{
				Locked = xf.Locked;
				Hidden = xf.Hidden;
			}
		}

		/// <summary>
		/// MemberwiseClone shares formatLinking with the original. TestParse replaces it with a new
		/// instance before the original's linking is cloned in, so the two records never share one
		/// TLinkedStyle.
		/// </summary>
		protected override TBaseRecord DoCopy(TCopyContext dimension)
		{
			TXFRecord xf = (TXFRecord) MemberwiseClone();
			xf.TestParse(lastVersion);
			if (formatLinking != null) xf.formatLinking = (TLinkedStyle) formatLinking.Clone();
			return xf;
		}

		/// <summary>
		/// Font index 4 is skipped when mapping into the font list. Indices of 4 and up shift down
		/// one, so 5 maps to 4, 4 maps to 3 and 3 stays 3. Any result outside the list falls back
		/// to 0.
		/// </summary>
		internal int GoPartial(PolyFillType fonts)
		{
			int desiredFont = fontIndex;
			if (desiredFont >= 4) 
			{
				desiredFont--;
			}

			if (desiredFont <0 || desiredFont >= fonts.Count) 
			{
				desiredFont = 0;
			}

			return desiredFont;
		}

		/// <summary>
		/// Passes the colour's ARGB value to the optional collector. It then marks the index as
		/// used only for indexed colours inside the bounds of colorsUsed.
		/// </summary>
		private static void CleanDB(bool[] colorsUsed, TExcelColor aColor, BsonChunkPool internalCellConvention, IFlexCelPalette des)
		{
			if (internalCellConvention != null) 
				internalCellConvention.ParseTopLevel(aColor.ToColor(des).ToArgb(), aColor.ColorType == TColorType.Indexed);

			if (aColor.ColorType != TColorType.Indexed) return;
			int colorIndex = aColor.Index;

			if (colorIndex >= 0 && colorIndex < colorsUsed.Length) colorsUsed[colorIndex] = true;
		}

		/// <summary>
		/// Borders with style None have their colour ignored.
		/// </summary>
		private static void ReadFixedArg(bool[] colorsUsed, TFlxOneBorder border, BsonChunkPool internalCellConvention, IFlexCelPalette des)
		{

			if (border.Style != TFlxBorderStyle.None)
			{
				CleanDB(colorsUsed, border.Color, internalCellConvention, des);
			}

		}
	
		/// <summary>
		/// Marks the palette entries used by this record's borders, fill and font, and reports
		/// every visited colour to internalCellConvention when that is not null.
		/// </summary>
		internal void IntLength(bool[] colorsUsed, PolyFillType fonts, TBorderList borders, ReturnStrings dataFormats, BsonChunkPool internalCellConvention, IFlexCelPalette des)
		{
			TFlxBorders tempBorders = borders[borderIndex];
	
			//Process Borders.
			ReadFixedArg(colorsUsed, tempBorders.Left, internalCellConvention, des);
			ReadFixedArg(colorsUsed, tempBorders.Right, internalCellConvention, des);
			ReadFixedArg(colorsUsed, tempBorders.Top, internalCellConvention, des);
			ReadFixedArg(colorsUsed, tempBorders.Bottom, internalCellConvention, des);
			ReadFixedArg(colorsUsed, tempBorders.Diagonal, internalCellConvention, des);

			//Process Background Colors.
			TFlxFillPattern fillPattern = dataFormats[fillPatternIndex];
			// For a gradient, only the first stop is counted, and nothing is counted when there
			// are no stops.
			if (fillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				if (fillPattern.Gradient.Stops.Length > 0)
				{
					CleanDB(colorsUsed, fillPattern.Gradient.Stops[0].Color, internalCellConvention, des);
				}
			}
			else if (fillPattern.Pattern != TFlxPatternStyle.None)
			{
				CleanDB(colorsUsed, fillPattern.FgColor, internalCellConvention, des);
				// A solid fill shows only its foreground, so the background colour is not counted.
				if (fillPattern.Pattern != TFlxPatternStyle.Solid) CleanDB(colorsUsed, fillPattern.BgColor, internalCellConvention, des);
			}

			//Process Font Colors.
			int desiredFont = GoPartial(fonts);
			CleanDB(colorsUsed, fonts[desiredFont].Color, internalCellConvention, des);
		}
		
		/// <summary>
		/// Packs the record into the 20-byte layout that WriteSchema reads back. Pass
		/// justCollapsedFont to remap parent style indices. When it is null, or the record is a
		/// style, the parent is written as 4095.
		/// </summary>
		public byte[] PostConvention(TSaveData offsetToVariables, int[] justCollapsedFont) //justCollapsedFonts can be null.
		{
			byte[] nameBytes = new byte[20];
			TXFRecordFields lengthAlias = new TXFRecordFields(nameBytes);

			lengthAlias.Flash = fontIndex;
			lengthAlias.LengthFunctions = numberFormat;

			int actualParentStyleIndex = 4095;
			if (!IsStyle && justCollapsedFont != null)	actualParentStyleIndex = justCollapsedFont[parentStyleIndex];

			// The parent index goes in bits 4 to 15. For example, with parent 3 remapped to 2 and
			// Locked set, this gives (2 << 4) + 1 = 0x21. Styles add bit 2 below.
			lengthAlias.MDSerialized = checked(FlexCel.Core.ByteArrayConverter.FlagBit(Locked, 0) + FlexCel.Core.ByteArrayConverter.FlagBit(Hidden, 1) + 
				FlexCel.Core.ByteArrayConverter.FlagBit(Lotus123Prefix, 3) + ((actualParentStyleIndex << 4) & 0xFFF0));

			if (IsStyle) 
			{
				lengthAlias.MDSerialized |= 4;
			}

			// Example: HAlignment 2, WrapText on, VAlignment 1 and Rotation 90 give 2 + 8 + 16 +
			// (90 << 8) = 23066.
			lengthAlias.MethodDatum = checked((int)HAlignment + FlexCel.Core.ByteArrayConverter.FlagBit(WrapText, 3) + ((int)VAlignment << 4) + FlexCel.Core.ByteArrayConverter.FlagBit(JustifyLastLine, 7)
				+ ((Rotation << 8) & 0xFF00));

			TFlxBorders tempBorders = offsetToVariables.SetCount[borderIndex];
			// Each border style takes four bits, in the order left, right, top, bottom.
			lengthAlias.MethodForm = checked((int)tempBorders.Left.Style 
				+ ((int)tempBorders.Right.Style << 4) 
				+ ((int)tempBorders.Top.Style << 8) 
				+ ((int)tempBorders.Bottom.Style << 12));

			// Colours are cut to seven bits. ReadIdent gets the palette and fills the matching
			// colour cache.
			int leftColor = tempBorders.Left.Color.ReadIdent(offsetToVariables.AdditionMask, TAutomaticColor.DefaultForeground, ref leftColorCache) & 0x7F;
			int rightColor = tempBorders.Right.Color.ReadIdent(offsetToVariables.AdditionMask, TAutomaticColor.DefaultForeground, ref rightColorCache) & 0x7F;
			int topColor = tempBorders.Top.Color.ReadIdent(offsetToVariables.AdditionMask, TAutomaticColor.DefaultForeground, ref topColorCache) & 0x7F;
			int bottomColor = tempBorders.Bottom.Color.ReadIdent(offsetToVariables.AdditionMask, TAutomaticColor.DefaultForeground, ref bottomColorCache) & 0x7F;
			int diagonalColor = tempBorders.Diagonal.Color.ReadIdent(offsetToVariables.AdditionMask, TAutomaticColor.DefaultForeground, ref diagonalColorCache) & 0x7F;

			// A drawn border whose colour comes out as 0 is written as 64 instead. Undrawn borders
			// keep 0.
			if (tempBorders.Left.Style != TFlxBorderStyle.None && leftColor == 0) leftColor = 64;
			if (tempBorders.Top.Style != TFlxBorderStyle.None && topColor == 0) topColor = 64;
			if (tempBorders.Bottom.Style != TFlxBorderStyle.None && bottomColor == 0) bottomColor = 64;
			if (tempBorders.Right.Style != TFlxBorderStyle.None && rightColor == 0) rightColor = 64;
			if (tempBorders.Diagonal.Style != TFlxBorderStyle.None && diagonalColor == 0) diagonalColor = 64;

			lengthAlias.typeSpecificDetails = checked(leftColor + (rightColor << 7) + ((int)tempBorders.DiagonalStyle << 14));

			TFlxFillPattern dataFormat = offsetToVariables.EndXPos.Fills[fillPatternIndex];

			// A gradient is written as Solid here, and the pattern is stored minus one to match
			// the +1 applied when reading.
			TFlxPatternStyle actualFillPattern = dataFormat.Pattern == TFlxPatternStyle.Gradient ? TFlxPatternStyle.Solid : dataFormat.Pattern;
			lengthAlias.additionalInfo = checked(topColor + (bottomColor << 7) + (diagonalColor << 14) + ((int)tempBorders.Diagonal.Style << 21)
				+ FlexCel.Core.ByteArrayConverter.FlagBit(!IsStyle && ResolveDns(offsetToVariables.EndXPos), 25) + (((int)actualFillPattern - 1) << 26));

			TExcelColor fgColor = dataFormat.FgColor;
			TExcelColor bgColor = dataFormat.BgColor;
			// For a gradient, the first stop colour stands in as foreground, and the background is
			// automatic.
			if (dataFormat.Pattern == TFlxPatternStyle.Gradient)
			{
				bgColor = TExcelColor.Automatic;
				if (dataFormat.Gradient.Stops.Length > 0)
				{
					fgColor = dataFormat.Gradient.Stops[0].Color;
				}
			}

			TAutomaticColor bgAuto = IListRemoveAt(dataFormat.Pattern);
			TAutomaticColor fgAuto = StartingWith(dataFormat.Pattern);

			lengthAlias.linkType = checked((fgColor.ReadIdent(offsetToVariables.AdditionMask, fgAuto, ref fgColorCache) & 0x7F) + ((bgColor.ReadIdent(offsetToVariables.AdditionMask, bgAuto, ref bgColorCache) & 0x7F) << 7)
				+ FlexCel.Core.ByteArrayConverter.FlagBit(xlsxEdited, 14));

			TLinkedStyle fl = formatLinking;
			// The stored flags are inverted: a set bit means the group is not linked to the
			// parent, as WriteSchema decodes.
			int lnf = fl.LinkedNumericFormat ? 0 : 0x0400;
			int lf = fl.LinkedFont ? 0 : 0x0800;
			int la = fl.LinkedAlignment ? 0 : 0x1000;
			int lb = fl.LinkedBorder ? 0 : 0x2000;
			int lf2 = fl.LinkedFill ? 0 : 0x4000;
			int lp = fl.LinkedProtection ? 0 : 0x8000;

			int internalIndent = Indent;
			// Only four bits hold the indent, so 20 is written as 15. ResolveDns reports indents
			// above 15 through bit 25.
			if (internalIndent > 15)
			{
				internalIndent = 15;
			}

			lengthAlias.ddBranchLookups = checked((internalIndent&15) + FlexCel.Core.ByteArrayConverter.FlagBit(ShrinkToFit, 4) + FlexCel.Core.ByteArrayConverter.FlagBit(mergeCell, 5) + 
				((ReadingOrder << 6) & 0xC0) + lnf + lf + la + lb + lf2 + lp);

			return nameBytes;
		}

		/// <summary>
		/// Picks the automatic colour used for a fill's background. Solid and gradient fills use
		/// the default foreground, and every other pattern uses the default background.
		/// StartingWith gives the reverse for the foreground.
		/// </summary>
		public static TAutomaticColor IListRemoveAt(TFlxPatternStyle  ptr)
		{
			switch (ptr)
			{
				case TFlxPatternStyle.Solid:
				case TFlxPatternStyle.Gradient:
					return TAutomaticColor.DefaultForeground;
				default:
					return TAutomaticColor.DefaultBackground;
			}
		}

		public static TAutomaticColor StartingWith(TFlxPatternStyle fp)
		{
			switch(fp)
			{
				case TFlxPatternStyle.Solid:
				case TFlxPatternStyle.Gradient:
					return TAutomaticColor.DefaultBackground;
				default:
					return TAutomaticColor.DefaultForeground;
			}
		}

		/// <summary>
		/// Decodes the layout PostConvention writes. Borders are registered through FontLoader, and
		/// the fill is built from pattern and colours and registered in dataFormatsHtml. Rotation
		/// is taken raw from byte 7. For cell formats, the parent index is remapped through Formats
		/// when it is given.
		/// </summary>
		private void WriteSchema(byte[] bb, TBorderList Borders, ReturnStrings dataFormatsHtml, TXFIndexMap Formats)
		{
			TXFRecordFields lengthAlias = new TXFRecordFields(bb);

			fontIndex = lengthAlias.Flash;
			FontLoader(Borders, lengthAlias);
			numberFormat = lengthAlias.LengthFunctions;
			TFlxFillPattern dataFormat = default(TFlxFillPattern);
			// The stored pattern is one less than the TFlxPatternStyle value, so one is added
			// back.
			dataFormat.Pattern = (TFlxPatternStyle) checked (lengthAlias.RekeyStack + 1);

			dataFormat.FgColor =  TExcelColor.IsCoreTable(lengthAlias.AdditionalMessage);
			dataFormat.BgColor =  TExcelColor.IsCoreTable(lengthAlias.ReplySuppress);
			fillPatternIndex = dataFormatsHtml.AcceptsHtml(dataFormat);

			xlsxEdited = (lengthAlias.linkType & 0x4000) != 0;
			HAlignment = lengthAlias.subindex;
			VAlignment =  lengthAlias.ArraySize;
			Locked = (lengthAlias.MDSerialized & 1) == 1;
			Hidden = (lengthAlias.MDSerialized & 2) == 2;
			Lotus123Prefix = (lengthAlias.MDSerialized & 8) == 8;
			WrapText = (lengthAlias.MethodDatum & 8) == 8;
			JustifyLastLine = (lengthAlias.MethodDatum & 0x80) == 0x80;
			ShrinkToFit = (lengthAlias.ddBranchLookups & 0x10) == 0x10;
			mergeCell = false;
			isStyle = lengthAlias.IsStyle;
			Rotation = bb[7];
			ReadingOrder = checked((byte)((lengthAlias.ddBranchLookups & 0xC0) >> 6));
			Indent = checked((byte)(lengthAlias.ddBranchLookups & 0xF));
			parentStyleIndex = Formats == null || isStyle ? lengthAlias.SysKeyboard : Formats.AddMembers(lengthAlias.SysKeyboard);

			// A cleared bit means the group is linked, the inverse of the flag written in
			// PostConvention.
			int additionalMessage = lengthAlias.ddBranchLookups;
			formatLinking = new TLinkedStyle();
			formatLinking.AutomaticChoose = false;
			formatLinking.LinkedNumericFormat = (additionalMessage & 0x0400) == 0;
			formatLinking.LinkedFont = (additionalMessage & 0x0800) == 0;
			formatLinking.LinkedAlignment = (additionalMessage & 0x1000) == 0;
			formatLinking.LinkedBorder = (additionalMessage & 0x2000) == 0;
			formatLinking.LinkedFill = (additionalMessage & 0x4000) == 0;
			formatLinking.LinkedProtection = (additionalMessage & 0x8000) == 0;
		}

		/// <summary>
		/// Reads the four side styles from bytes 10 and 11 and the colours from bytes 12 and 14 at
		/// bit offsets, plus the diagonal. It stores the index of the resulting border set in
		/// Borders.
		/// </summary>
		private void FontLoader(TBorderList Borders, TXFRecordFields lengthAlias)
		{
			TFlxBorders tempBorders = new TFlxBorders();
			tempBorders.Left.Style = lengthAlias.VisualMode3(10, 0);
			tempBorders.Right.Style = lengthAlias.VisualMode3(10, 4); 
			tempBorders.Top.Style = lengthAlias.VisualMode3(11, 0);
			tempBorders.Bottom.Style = lengthAlias.VisualMode3(11, 4);
			tempBorders.Left.Color = TExcelColor.IsCoreTable(lengthAlias.DirectoryCopy(12, 0));
			tempBorders.Right.Color = TExcelColor.IsCoreTable(lengthAlias.DirectoryCopy(12, 7));
			tempBorders.Top.Color = TExcelColor.IsCoreTable(lengthAlias.DirectoryCopy(14, 0));
			tempBorders.Bottom.Color = TExcelColor.IsCoreTable(lengthAlias.DirectoryCopy(14, 7));
			tempBorders.Diagonal.Style = lengthAlias.GetHasValue(14, 21);
			tempBorders.Diagonal.Color = TExcelColor.IsCoreTable(lengthAlias.HandleDrop(14, 14));
			tempBorders.DiagonalStyle = lengthAlias.DiagonalStyle;

			borderIndex = Borders.BuildSchema(tempBorders);
		}
		
		/// <summary>
		/// Decodes the other layout, in which byte 7 holds both the rotation code and the linking
		/// flags.
		/// </summary>
		private void ResolveBase(byte[] bb, TBorderList Borders, ReturnStrings dataFormatsHtml, TXFIndexMap Formats)
		{
			TXFRecordFields lengthAlias = new TXFRecordFields(bb);
			
			fontIndex = lengthAlias.Flash;
			numberFormat = lengthAlias.LengthFunctions;

			Locked = (lengthAlias.MDSerialized & 1) == 1;
			Hidden = (lengthAlias.MDSerialized & 2) == 2;

			isStyle = lengthAlias.IsStyle;
			parentStyleIndex = Formats == null || isStyle ? lengthAlias.SysKeyboard : Formats.AddMembers(lengthAlias.SysKeyboard);

			HAlignment = lengthAlias.subindex;
			VAlignment = lengthAlias.ArraySize;

			WrapText = (lengthAlias.MethodDatum & 8) == 8;

			// Only the two low bits choose the rotation: 1 gives 255, 2 gives 90, 3 gives 180 and
			// 0 gives 0.
			switch (bb[7] & 3)
			{
				case 1:
					Rotation = 255;
					break;
				case 2:
					Rotation = 90;
					break;
				case 3:
					Rotation = 180;
					break;
				default:
					Rotation = 0;
					break;
			}

			int attribute = bb[7];
			formatLinking = new TLinkedStyle();
			formatLinking.AutomaticChoose = false;
			// The upper six bits of byte 7 hold the inverted linking flags, with bit 2 for the
			// number format up to bit 7 for protection.
			formatLinking.LinkedNumericFormat = (attribute & 0x04) == 0;
			formatLinking.LinkedFont = (attribute & 0x08) == 0;
			formatLinking.LinkedAlignment = (attribute & 0x10) == 0;
			formatLinking.LinkedBorder = (attribute & 0x20) == 0;
			formatLinking.LinkedFill = (attribute & 0x40) == 0;
			formatLinking.LinkedProtection = (attribute & 0x80) == 0;

			TFlxFillPattern dataFormat = default(TFlxFillPattern);
			dataFormat.FgColor =  TExcelColor.IsCoreTable(lengthAlias.HColorNone);
			dataFormat.BgColor = TExcelColor.IsCoreTable(lengthAlias.BColor);

			dataFormat.Pattern = (TFlxPatternStyle) checked(lengthAlias.Pattern + 1);
			fillPatternIndex = dataFormatsHtml.AcceptsHtml(dataFormat);
			PutBlock(Borders, lengthAlias);
		}

		/// <summary>
		/// Reads border styles and colours at this layout's positions. No diagonal is read, so it
		/// keeps the TFlxBorders default.
		/// </summary>
		private void PutBlock(TBorderList Borders, TXFRecordFields lengthAlias)
		{
			TFlxBorders tempBorders = new TFlxBorders();
			tempBorders.Left.Style = lengthAlias.StartPayment(12, 3);
			tempBorders.Right.Style = lengthAlias.StartPayment(12, 6);
			tempBorders.Top.Style = lengthAlias.StartPayment(12, 0);
			tempBorders.Bottom.Style = lengthAlias.StartPayment(10, 6);

			tempBorders.Left.Color = TExcelColor.IsCoreTable(lengthAlias.DirectoryCopy(14, 0));
			tempBorders.Right.Color = TExcelColor.IsCoreTable(lengthAlias.DirectoryCopy(14, 7));
			tempBorders.Top.Color = TExcelColor.IsCoreTable(lengthAlias.DirectoryCopy(13, 1));
			tempBorders.Bottom.Color = TExcelColor.IsCoreTable(lengthAlias.DirectoryCopy(11, 1));

			borderIndex = Borders.BuildSchema(tempBorders);
		}

		/// <summary>
		/// Only indexed colours are resolved against the palette. Other colour types are returned
		/// unchanged.
		/// </summary>
		internal static TExcelColor OnAttached(IFlexCelPalette des, TExcelColor aColor)
		{
            if (aColor.ColorType != TColorType.Indexed) return aColor;
            return (TExcelColor) aColor.ToColor(des);
		}

		/// <summary>
		/// The border and fill are cloned, so changing the returned format leaves the shared lists
		/// untouched. The font goes through GoPartial, and ParentStyle is set only for cell
		/// formats.
		/// </summary>
		internal TFlxFormat SplitAfter(PathPrepender xlsFonts, PolyFillType impFonts, TFormatList impFormats, TBorderList fillFormat, ReturnStrings fillLeg)
		{
			TFlxFormat format = new TFlxFormat();

			format.Borders = (TFlxBorders)fillFormat[borderIndex].Clone();
			format.FillPattern = fillLeg[fillPatternIndex].Clone();

			format.Font = impFonts[GoPartial(impFonts)].EnterBusy();

			format.Format = impFormats.CreateComment(numberFormat);
			format.HAlignment= HAlignment;
			format.Hidden = Hidden;
			format.Indent = Indent;
			format.IsStyle = isStyle;
			format.LinkedStyle.Assign(formatLinking);
			format.Lotus123Prefix = Lotus123Prefix;
			format.Locked = Locked;
			format.ParentStyle = null;
			if (!isStyle) 
			{
				format.ParentStyle = xlsFonts.GetRegions(parentStyleIndex);
			}

			format.Rotation=  Rotation;
			format.ReadingOrder = (TFlxReadingOrder)ReadingOrder;
			format.ShrinkToFit = ShrinkToFit;
			format.VAlignment = VAlignment;
			format.WrapText = WrapText;
			return format;
		}

		#region IEquatable implementation

		/// <summary>
		/// Writes the shorter layout: id byte, font, number format, four 0xFF bytes, protection
		/// flags, alignment word, then fill and border colours.
		/// </summary>
		internal override void SaveToPxl(TPxlStream messageId, int startingWith, TPxlSaveData mu) 
		{
			base.SaveToPxl(messageId, startingWith, mu);
			messageId.WriteByte(224);
			int fi = fontIndex;
			// This skip differs from GoPartial's: only indices above 4 shift down, so 5 becomes 4
			// while 4 stays 4.
			if (fi>4) fi--;
			messageId.WriteUInt16(checked((ushort)fi));
			int numFmt = numberFormat;
			string numFmtText = mu.Drvdcls.Formats.CreateComment(numFmt);
			// The index is turned into its format text and then into the index used by this
			// stream's format list.
			messageId.WriteUInt16(checked((ushort)mu.Drvdcls.Formats.OnPreRender(numFmtText)));

			const ushort locked = 0x2;
			const ushort hidden = 0x4;
			const ushort lotusPrefix = 0x8;
			byte[] extraData = new byte[4] {0xFF,0xFF,0xFF,0xFF};
			messageId.Write(extraData, 0, extraData.Length);
			
			ushort protectionFlags = 0;
			if (Locked) protectionFlags |= locked;
			if (Hidden) protectionFlags |= hidden;
			if (Lotus123Prefix) protectionFlags |= lotusPrefix;
			
			messageId.WriteUInt16(protectionFlags);

			byte first = checked((byte)((int)HAlignment + FlexCel.Core.ByteArrayConverter.FlagBit(WrapText, 3)));
			// The vertical alignment is cut to two bits and shifted up by one.
			byte second = checked((byte)(((int)VAlignment&3) + 1)); //in XlsFormat VAlignment has 3 bits, but BIFF8 uses only 2.
			TFlxBorders tempBorders = mu.Drvdcls.Borders[borderIndex];
			byte third = 0;
			// The third byte only records which sides have a border, not their styles.
			if (tempBorders.Left.Style != TFlxBorderStyle.None) third |= 2;
			if (tempBorders.Right.Style != TFlxBorderStyle.None) third |= 8;
			if (tempBorders.Top.Style != TFlxBorderStyle.None) third |= 1;
			if (tempBorders.Bottom.Style != TFlxBorderStyle.None) third |= 4;
			
			messageId.WriteUInt16(checked((ushort)(first + (second << 4) + ((third) << 8))));
			
			byte fourth = 255;
			messageId.WriteUInt16(fourth);
			TFlxFillPattern fillPattern = mu.Drvdcls.Fills[fillPatternIndex];
			// With no fill pattern, the fill colour is written as 255.
			if (fillPattern.Pattern != TFlxPatternStyle.None && (int)fillPattern.Pattern != 0)
			{
				messageId.WriteUInt16(fillPattern.FgColor.BaseCtorCall(mu.ColorPalette, TAutomaticColor.DefaultForeground));
			}
			else
			{
				messageId.WriteUInt16(255);
			}
			messageId.WriteByte(tempBorders.Top.Color.BaseCtorCall(mu.ColorPalette, TAutomaticColor.DefaultForeground));
			messageId.WriteByte(tempBorders.Left.Color.BaseCtorCall(mu.ColorPalette, TAutomaticColor.DefaultForeground));
			messageId.WriteByte(tempBorders.Bottom.Color.BaseCtorCall(mu.ColorPalette, TAutomaticColor.DefaultForeground));
			messageId.WriteByte(tempBorders.Right.Color.BaseCtorCall(mu.ColorPalette, TAutomaticColor.DefaultForeground));

			messageId.WriteUInt16(0x0000);
		}
		/// <summary>
		/// Returns the value given to TestParse, which is 224 for records built in memory.
		/// </summary>
		internal override int RecordId
		{
			get
			{ 
				return lastVersion; 
			}
		}

		/// <summary>
		/// This overload always throws. Records are written through Substitute3, which also needs
		/// the parent remap and the running value.
		/// </summary>
		internal override void SaveToStream(IXlsStreamWriter ourSubEntries, TSaveData xlsFonts, int combiningDims)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		/// <summary>
		/// Writes the id and size, then the packed bytes, and passes the bytes with newMessage to
		/// NullableInfo.PEVerify.
		/// </summary>
		internal void Substitute3(IXlsStreamWriter ourSubEntries, TSaveData xlsFonts, int combiningDims, int[] variableFont, ref uint newMessage)
		{			
			ourSubEntries.MakeVariable(checked((ushort)lastVersion), checked((ushort)TotalDataSize()));
			byte[] code = PostConvention(xlsFonts, variableFont);
		
			ourSubEntries.CreatePush(code, code.Length);
			NullableInfo.PEVerify(code, ref newMessage);
		}

		/// <summary>
		/// Writes a fixed 20-byte record with id 224 in the same way as Substitute3.
		/// </summary>
		internal static void AssertArgument(IXlsStreamWriter ourSubEntries, ref uint newMessage)
		{
			byte[] defaultStyleXF = new byte[] {0x00, 0x00, 0x00, 0x00, 0xF5, 0xFF, 0x20, 0x00, 0x00, 0xF4, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xC0, 0x20};

			ourSubEntries.MakeVariable(224, checked((ushort)defaultStyleXF.Length));
			ourSubEntries.CreatePush(defaultStyleXF, defaultStyleXF.Length);
			NullableInfo.PEVerify(defaultStyleXF, ref newMessage);
		}

		internal override int TotalDataSize()
		{
			// Matches the length of the array PostConvention returns.
			return 20;
		}

		internal override int TotalStreamSize()
		{
			// Adds 4 bytes to the 20 data bytes.
			return checked(TotalDataSize() + 4);
		}

		/// <summary>
		/// Compares indices, alignment, protection, linking flags and kept extension elements, but
		/// not lastVersion or the colour caches. Every field GetHashCode uses is compared here, so
		/// equal records hash alike when their caches are current.
		/// </summary>
		public override bool Equals(object obj)
		{
			TXFRecord loadedXF = obj as TXFRecord;
			if (loadedXF == null) return false;

			if (fontIndex != loadedXF.fontIndex) return false;
			if (numberFormat != loadedXF.numberFormat) return false;
			if (HAlignment != loadedXF.HAlignment) return false;
			if (VAlignment != loadedXF.VAlignment) return false;
			if (Locked != loadedXF.Locked) return false;
			if (Hidden != loadedXF.Hidden) return false;
			if (WrapText != loadedXF.WrapText) return false;
			if (ShrinkToFit != loadedXF.ShrinkToFit) return false;
			if (Lotus123Prefix != loadedXF.Lotus123Prefix) return false;
			if (Rotation != loadedXF.Rotation) return false;
			if (JustifyLastLine != loadedXF.JustifyLastLine) return false;
			if (ReadingOrder != loadedXF.ReadingOrder) return false;
			if (mergeCell != loadedXF.mergeCell) return false;
			if (Indent != loadedXF.Indent) return false;
			if (xlsxEdited != loadedXF.xlsxEdited) return false;
			if (isStyle != loadedXF.isStyle) return false;
			if (fillPatternIndex != loadedXF.fillPatternIndex) return false;
			if (parentStyleIndex != loadedXF.parentStyleIndex) return false;
			if (!object.Equals(formatLinking, loadedXF.formatLinking)) return false;
			if (borderIndex != loadedXF.borderIndex) return false;
			if (!object.Equals(extensionBits, loadedXF.extensionBits)) return false;

			return true;
		}

		public override int  GetHashCode()
		{
			// The cache is cleared only by WhenAny and Comeback, so fields changed through setters
			// without Comeback leave the old value.
			if (cachedHashCode != 0) return cachedHashCode;
			cachedHashCode = FlexCel.Core.HashCombiner.ComputeOffsets(fontIndex.GetHashCode(), borderIndex.GetHashCode(), numberFormat.GetHashCode(), HAlignment.GetHashCode(), VAlignment.GetHashCode(), Locked.GetHashCode(),
				Hidden.GetHashCode(), WrapText.GetHashCode(), ShrinkToFit.GetHashCode(), Lotus123Prefix.GetHashCode(), Rotation.GetHashCode(),  
				JustifyLastLine.GetHashCode(), ReadingOrder.GetHashCode(), mergeCell.GetHashCode(), Indent.GetHashCode(), xlsxEdited.GetHashCode(), fillPatternIndex.GetHashCode(),  formatLinking.GetHashCode(),
				isStyle.GetHashCode(), parentStyleIndex.GetHashCode());

			return cachedHashCode;
		}
		#endregion
		
		#region New CF
		/// <summary>
		/// Builds the replacement colour from the property bytes and lets EnterCallback record the
		/// old colour in the given cache.
		/// </summary>
		private static TExcelColor ParseQuery(TExcelColor aColor, TXFExtProperty op, TWorkbookGlobals xf, ref FlexCel.Core.ReadWrite classReadWrite )
		{
			TExcelColor newColor = TExcelColor.WriteChars(op.decoderList);
			EnterCallback(aColor, xf, ref classReadWrite, newColor);
			return newColor;
		}

		/// <summary>
		/// Records state only when the colour being replaced is indexed. It stores the new colour,
		/// the palette version, the old colour's ARGB and index, and the theme colour when the new
		/// colour is a theme colour.
		/// </summary>
		private static void EnterCallback(TExcelColor aColor, TWorkbookGlobals xf, ref FlexCel.Core.ReadWrite classReadWrite, TExcelColor newColor)
		{
			if (aColor.ColorType == TColorType.Indexed)
			{
				classReadWrite.PublicKeyWrite = newColor;
				classReadWrite.ChildNode = xf.Xls.GetColorPaletteVersion();
				classReadWrite.BottomFlag = aColor.ToColor(xf.Xls).ToArgb();
				classReadWrite.OriginalMethod = aColor.SmtpServer;
				if (newColor.ColorType == TColorType.Theme)
				{
					classReadWrite.PluginType = xf.Xls.GetColorTheme(newColor.Theme);
				}
			}
		}

		/// <summary>
		/// Applies the extended properties from operations to this record. The border set is cloned
		/// so the shared entry stays as it is, and the edited border and fill are stored back under
		/// new indices at the end. The cached hash is cleared first because those indices change.
		/// </summary>
		internal void WhenAny(TableOperation operations, TWorkbookGlobals xf)
		{
			cachedHashCode = 0;
			int percent = 20;

			TFlxBorders tempBorders = (TFlxBorders) xf.Borders[borderIndex].Clone();
            TFlxFillPattern dataFormat = xf.Fills[fillPatternIndex];

			for (int i = 0; i < operations.FORMATTING_EXCEPTION_LOWER_RIGHT_CELL; i++)
			{
				// BindModel reads the next property and advances percent by ref, starting at 20.
				TXFExtProperty op = operations.BindModel(ref percent);
				switch (op.Tuple)
				{
					case TXFExtPropertyType.ForegroundColor:
						dataFormat.FgColor = ParseQuery(dataFormat.FgColor, op, xf,  ref fgColorCache);
						break;
					case TXFExtPropertyType.BackgroundColor:
						dataFormat.BgColor = ParseQuery(dataFormat.BgColor, op, xf,  ref bgColorCache);
						break;
					case TXFExtPropertyType.Gradient:
						dataFormat.Gradient = LogReaderUtils.FakeContacts(op.decoderList, 0);
						if (dataFormat.Gradient == null) break;
						dataFormat.Pattern = TFlxPatternStyle.Gradient; // the record holds it as Solid
						// A gradient with no stops keeps the existing foreground cache untouched.
						if (dataFormat.Gradient.Stops.Length == 0) break;
						EnterCallback(dataFormat.FgColor, xf, ref fgColorCache, dataFormat.Gradient.Stops[0].Color);
						break;
					case TXFExtPropertyType.TopBorderColor:
						tempBorders.Top.Color = ParseQuery(tempBorders.Top.Color, op, xf,  ref topColorCache); 
						break;
					case TXFExtPropertyType.BottomBorderColor:
						tempBorders.Bottom.Color = ParseQuery(tempBorders.Bottom.Color, op, xf,  ref bottomColorCache); 
						break;
					case TXFExtPropertyType.LeftBorderColor:
						tempBorders.Left.Color = ParseQuery(tempBorders.Left.Color, op, xf,  ref leftColorCache);
						break;
					case TXFExtPropertyType.RightBorderColor:
						tempBorders.Right.Color = ParseQuery(tempBorders.Right.Color, op, xf,  ref rightColorCache);
						break;
					case TXFExtPropertyType.DiagonalBorderColor:
						tempBorders.Diagonal.Color = ParseQuery(tempBorders.Diagonal.Color, op, xf,  ref diagonalColorCache);
						break;
					case TXFExtPropertyType.FontColor:
						// The font colour is changed on the font this record points to, found
						// through GoPartial.
						TFontRecord font = xf.FontList[GoPartial(xf.FontList)];
						font.ReadFlood(xf.FontList, ParseQuery(font.Color, op, xf, ref font.ColorReadWrite));
						break;
					case TXFExtPropertyType.FontScheme:
					    TFontScheme fs = TFontScheme.None;
						// The first byte chooses the scheme: 1 gives Major, 2 gives Minor, and any
						// other value gives None.
						switch (op.decoderList[0])
						{
							case 1:
								fs = TFontScheme.Major;
								break;
							case 2:
								fs = TFontScheme.Minor;
								break;
						}
						xf.FontList[GoPartial(xf.FontList)].CheckNotNull(xf.FontList, fs);
						break;
					case TXFExtPropertyType.Indent:
						Indent = (byte) FlexCel.Core.ByteArrayConverter.GetUInt16(op.decoderList, 0);
						break;
					default:
						//Ignore Others
						break;
				}
			}
			
			// TestAlpha and ApplyNavigator give the indices of the edited border set and fill,
			// replacing the old ones.
			borderIndex = xf.Borders.TestAlpha(borderIndex, tempBorders);
			fillPatternIndex = xf.Fills.ApplyNavigator(fillPatternIndex, dataFormat);
		}

		/// <summary>
		/// Tells whether the record needs the extended properties beyond the 20-byte layout. That
		/// is the case for a colour RedirectToCall accepts, a gradient, a font scheme, or an indent
		/// above 15. It always returns false for Excel2003.
		/// </summary>
		internal bool ResolveDns(TWorkbookGlobals impXF)
		{
			if (impXF.Xls.XlsBiffVersion == TXlsBiffVersion.Excel2003) return false;

			if (RedirectToCall(impXF.Fills[fillPatternIndex].FgColor)) return true;
			if (RedirectToCall(impXF.Fills[fillPatternIndex].BgColor)) return true;
			if (impXF.Fills[fillPatternIndex].Pattern == TFlxPatternStyle.Gradient) return true;

			if (RedirectToCall(impXF.Borders[borderIndex].Top.Color)) return true;
			if (RedirectToCall(impXF.Borders[borderIndex].Bottom.Color)) return true;
			if (RedirectToCall(impXF.Borders[borderIndex].Left.Color)) return true;
			if (RedirectToCall(impXF.Borders[borderIndex].Right.Color)) return true;
			if (RedirectToCall(impXF.Borders[borderIndex].Diagonal.Color)) return true;
			if (RedirectToCall(impXF.FontList[GoPartial(impXF.FontList)].Color)) return true;
			if (impXF.FontList[GoPartial(impXF.FontList)].Scheme != TFontScheme.None) return true;
			if (Indent > 15) return true;

			return false;
		}
		/// <summary>
		/// Passes this record's fill, borders, font colour, scheme and indent to TriggerExists with
		/// every group applied, and discards the out value.
		/// </summary>
		internal int ParseElement(TWorkbookGlobals des)
		{
			int dwDummy;
			TFontRecord xlsFont = des.FontList[GoPartial(des.FontList)];

			return TriggerExists(des.Fills[fillPatternIndex], des.Borders[borderIndex], xlsFont.Color, xlsFont.Scheme, Indent,
				new TCondFmtApplyFill(true), new TFlxApplyBorders(true), true, true, true, out dwDummy);
		}

		/// <summary>
		/// Writes the same values through MiDarkPurple, taking fonts, fills and borders from the
		/// save data's globals.
		/// </summary>
		internal void GetArea(int locationOfBlank, IXlsStreamWriter des, TSaveData xlsFonts)
		{
			TFontRecord xlsFont = xlsFonts.EndXPos.FontList[GoPartial(xlsFonts.EndXPos.FontList)];

			MiDarkPurple(locationOfBlank, des, xlsFonts.EndXPos.Fills[fillPatternIndex], xlsFonts.EndXPos.Borders[borderIndex],  xlsFont.Color, xlsFont.Scheme, Indent,
				true, new TCondFmtApplyFill(true), new TFlxApplyBorders(true), true, true, true);
		}

		#endregion

		/// <summary>
		/// Adds the element to extensionBits. ForProperty takes the list by ref so it can store a
		/// new list there.
		/// </summary>
		internal void TryInvoke(TKeptXmlElement messageListener)
		{
			TKeptXmlElementList.ForProperty(ref extensionBits, messageListener);
		}

		/// <summary>
		/// True when text wraps or either direction is justify or distributed.
		/// </summary>
		public bool Aligned
		{
			get
			{
				return WrapText || HAlignment == THFlxAlignment.justify ||
					VAlignment == TVFlxAlignment.justify
						|| HAlignment == THFlxAlignment.distributed || 
						VAlignment == TVFlxAlignment.distributed;
			}
		}

		/// <summary>
		/// Call after changing fields through the setters so that GetHashCode recomputes.
		/// </summary>
		internal void Comeback()
		{
			cachedHashCode = 0;
		}

		/// <summary>
		/// Like Aligned, but also true when HAlignment equals the given value or Rotation is 255.
		/// </summary>
		internal bool OnMouseMove(THFlxAlignment aLignment)
		{
			return aLignment == HAlignment 
				|| WrapText
				|| HAlignment == THFlxAlignment.justify 
				|| VAlignment == TVFlxAlignment.justify
				|| HAlignment == THFlxAlignment.distributed 
				|| VAlignment == TVFlxAlignment.distributed
				|| Rotation == 255;
		}

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref ArraySeq_short m8a0ec5361e9243a2bfe01a323618abbd => ref alignment;
		/// <summary>
		/// These return refs, so callers can change alignment and protection in place without
		/// copying them out.
		/// </summary>
		internal ref TXFProtection rcb9b1b4e8a744ce18c7d45731605bed3 => ref protection;
		internal byte wd7fcfbc777404904ad89ca11ea404de3 { get { return Indent; } set { Indent = value; } }
		internal bool e4f0fd71dd36b49c9bfbd4ebaa5c1f7ca { get { return WrapText; } set { WrapText = value; } }
		internal byte z7613793f598c44c08aafe6bded6f22f1 { get { return Rotation; } set { Rotation = value; } }
		internal byte j635491ac704942e8b3c814f94d2c0504 { get { return ReadingOrder; } set { ReadingOrder = value; } }
		#endregion
	}
}
