/*
 * Holds a cell or style format record: indexes into the shared font, number-format, border and
 * fill tables, plus alignment, protection and linked-style flags. A record is built from a BIFF8
 * or BIFF5 byte block, from a TFlxFormat, or from values that are already resolved, and ToTimeSpan
 * turns it back into a TFlxFormat. On save, NewString packs the fields into the 20-byte payload
 * that AddDependency writes. LastSearch2, DoMiter and SetOffset decide whether an extended record
 * is needed for colours, gradients, font scheme and indents, size it and write it. AskUser reads
 * that extended data back, and the colorExt fields carry colour detail between reading and
 * writing. Equals and a cached GetHashCode compare records, and PreOrder clears the cache.
 */
using System;
using System.Text;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	///<summary>
	///Contains all information about a cell or style format record.
	///</summary>
	internal class ParentType: CSharpLanguage
	{
		/// <summary>
		/// Record id returned by Access and written by AddDependency. The byte-reading constructors
		/// take it from the caller; the others pass 0xE0.
		/// </summary>
		private int recordId;
		/// <summary>
		/// Indexes into the font, border, fill and number-format tables held in the globals. The
		/// record stores indexes, not copies, so formats with equal indexes share one table entry.
		/// </summary>
		private int fontIndex;
		private int borderIndex;
		private int fillIndex;
		private int formatIndex;
		/// <summary>
		/// Backing store for the alignment properties: DBProvider, PropertyNotSet, CanSeek,
		/// MaxServerCount, LoggingRules, FillSelection, ReleaseNotes and CaretOffset.
		/// </summary>
		internal PolyFillType IsNullable;
		/// <summary>
		/// Backing store for the locked and hidden flags exposed as IsBoundary and IsDeclared.
		/// </summary>
		internal DarkenFunction SourceBinding;
		private bool lotus123Prefix;
		/// <summary>
		/// ReadBiff8 sets this to false. NewString packs it at bit 5, and Equals and GetHashCode
		/// include it.
		/// </summary>
		private bool reservedBit;
		/// <summary>
		/// Read from mask 0x4000 of DeleteRole in ReadBiff8 and written back at bit 14 of the same
		/// word by NewString.
		/// </summary>
		private bool fromFile;
		private TLinkedStyle linkedStyle;
		private bool isStyle;
		/// <summary>
		/// Index of the parent style record. Styles use 0xFFF instead.
		/// </summary>
		private int parentIndex;
		/// <summary>
		/// Cached hash code. 0 means it has not been computed yet.
		/// </summary>
		private int hashCache;
		/// <summary>
		/// Extended colour details, one per fill and border colour. AskUser fills them through
		/// SaveColorExt, and NewString passes them by reference to AsExpando.
		/// </summary>
		private QueryConstants fgColorExt;
		private QueryConstants bgColorExt;
		private QueryConstants leftColorExt;
		private QueryConstants topColorExt;
		private QueryConstants rightColorExt;
		private QueryConstants bottomColorExt;
		private QueryConstants diagonalColorExt;
		/// <summary>
		/// Passed by reference to GenericArg.SoftWait in CheckDisposed and compared in Equals.
		/// </summary>
		internal GenericArg OldOffset;

		#region Constructors
		/// <summary>
		/// Builds the record from a BIFF8 payload. ReadBiff8 registers the borders and fill in the
		/// given tables and keeps only their indexes.
		/// </summary>
		internal ParentType(int id, byte[] data, FakeResolver borders, Transfer fills, RegularTimeout xfMap)
		{
			EmitThis(id);
			ReadBiff8(data, borders, fills, xfMap);
		}

		/// <summary>
		/// Builds the record from a BIFF5 payload through ReadBiff5.
		/// </summary>
		internal ParentType(int id, byte[] data, FakeResolver borders, Transfer fills, RegularTimeout xfMap, System.Text.Encoding encoding)
		{
			EmitThis(id);
			ReadBiff5(data, borders, fills, xfMap);
		}

		/// <summary>
		/// Initializes an empty format.
		/// </summary>
		public void EmitThis(int id)
		{
			// Every constructor calls this first. ResetBarrier also calls it on a clone so the
			// clone gets its own TLinkedStyle instead of the one MemberwiseClone shares.
			recordId = id;
			linkedStyle = new TLinkedStyle();
			linkedStyle.AutomaticChoose = false;
		}

		/// <summary>
		/// Converts a TFlxFormat into table indexes in globals, adding font, format, border and
		/// fill entries there. When LinkedStyle.AutomaticChoose is set on a cell format, each
		/// linked flag is computed by comparing the new values with the parent style record.
		/// AutomaticChoose is then cleared so the stored flags stay fixed.
		/// </summary>
		internal ParentType(TFlxFormat fmt, bool isDefaultFormat, OrderSeat globals, bool addStyles)
		{
			EmitThis(0xE0);
			// The default format owns font slot 0. It appends its font when the table is empty and
			// otherwise overwrites slot 0, rather than adding a new font.
			if (isDefaultFormat)
			{
				fontIndex = 0;
				if (globals.IsCheckable.PrivateWrite == 0) globals.IsCheckable.UnloadModule(new TimerData(fmt.Font));
				else globals.IsCheckable[0] = new TimerData(fmt.Font);
			}
			else
			{
				fontIndex = globals.IsCheckable.AddFont(fmt.Font);
			}
			formatIndex = globals.GetIsSpecified.ExcludeTypes(fmt.Format);

			// Styles have no parent. 0xFFF is the same marker NewString writes for them.
			if (fmt.IsStyle) 
				parentIndex = 0xFFF;
			else
			{
				parentIndex = globals.AccountName.ParsePostValue(fmt.NotNullParentStyle);

				// A parent name that doesn't resolve to an existing record falls back to record 0,
				// unless addStyles lets AddExtFont create the style. For example, an index equal
				// to TabIndex.PrivateWrite is out of range and takes this path.
				if (parentIndex < 0 || parentIndex >= globals.TabIndex.PrivateWrite)
				{
					parentIndex = 0;
					if (addStyles) parentIndex = AddExtFont(fmt.NotNullParentStyle, globals);				
				}
			}
			borderIndex = globals.DbMetadata.GenerateSecret(fmt.Borders);
			fillIndex = globals.ArgTypes.DateOf(fmt.FillPattern);
			isStyle = fmt.IsStyle;
			DBProvider = fmt.HAlignment;
			PropertyNotSet = fmt.VAlignment;
			IsBoundary = fmt.Locked;
			IsDeclared = fmt.Hidden;
			MaxServerCount = fmt.WrapText;
			ReleaseNotes = fmt.ShrinkToFit;
			lotus123Prefix = fmt.Lotus123Prefix;
			CanSeek = fmt.Rotation;
			CaretOffset = (byte)fmt.ReadingOrder;
			LoggingRules = fmt.Indent;

			linkedStyle.Assign(fmt.LinkedStyle);
			if (!fmt.IsStyle && fmt.LinkedStyle.AutomaticChoose)
			{
				// The parent is looked up only after parentIndex has been settled above, so it
				// always points at an existing record.
				ParentType parent = globals.TabIndex[parentIndex];

				linkedStyle.LinkedAlignment = DBProvider == parent.DBProvider && MaxServerCount == parent.MaxServerCount &&
					PropertyNotSet == parent.PropertyNotSet && FillSelection == parent.FillSelection && CanSeek == parent.CanSeek && 
					LoggingRules == parent.LoggingRules && ReleaseNotes == parent.ReleaseNotes && CaretOffset == parent.CaretOffset;

				// Borders and fills are compared by content, so two different indexes holding
				// equal values still count as linked. Font and number format are compared by index
				// only.
				linkedStyle.LinkedBorder = globals.DbMetadata[borderIndex].Equals(globals.DbMetadata[parent.borderIndex]);

				linkedStyle.LinkedFill =  globals.ArgTypes[fillIndex].Equals(globals.ArgTypes[parent.fillIndex]);				

				linkedStyle.LinkedFont = fontIndex == parent.fontIndex;

				linkedStyle.LinkedNumericFormat = formatIndex == parent.formatIndex;

				linkedStyle.LinkedProtection = IsBoundary == parent.IsBoundary && IsDeclared == parent.IsDeclared;
			}
			linkedStyle.AutomaticChoose = false;
		}

		/// <summary>
		/// Resolves a style name through RuntimeVersion.PartialAction. A negative result means the
		/// name can't be resolved, and record 0 is used. Otherwise ParseFontStyle creates the
		/// record, and the name and new index are stored in AccountName, the same table the
		/// constructor searches with ParsePostValue. The next lookup of that name then finds it.
		/// </summary>
		private int AddExtFont(string ExtFont, OrderSeat globals)
		{
			int idx;
			int r = RuntimeVersion.PartialAction(ExtFont, out idx);
			if (r < 0) return 0;
			int Ret = globals.ParseFontStyle(RuntimeVersion.ProcessBundles(r, idx), ExtFont);
			globals.AccountName.SetSerializer(ExtFont, Ret);
			return Ret;
		}


		/// <summary>
		/// Builds a record from values already resolved to table indexes. For styles, the parent
		/// index is forced to 0xFFF and the Lotus prefix is cleared, whatever was passed. Rotation
		/// and indent are truncated to a byte, so 300 becomes 44. The TLinkedStyle object is kept
		/// rather than copied, so the caller's instance also gets AutomaticChoose cleared.
		/// </summary>
		internal ParentType(
			int basefont,
			int numfmt,
			int fill,
			int border,
			bool isstyle,
			int xfi,
			THFlxAlignment halign,
			TVFlxAlignment valign,
			bool lock_,
			bool hidden,
			bool wrap,
			bool shrink,
			bool lotus123,
			int rotation,
			TFlxReadingOrder readingorder,
			int indent,
			bool fromfile,
			TLinkedStyle ls)
		{
			EmitThis(0xE0);
			this.fontIndex = basefont;
			this.formatIndex = numfmt;
			this.fillIndex = fill;
			this.borderIndex = border;
			
			this.isStyle = isstyle;
			if (isstyle) this.parentIndex = 0xFFF;
			else this.parentIndex = xfi;
						
			this.DBProvider = halign;
			this.PropertyNotSet = valign;
			this.IsBoundary = lock_;
			this.IsDeclared = hidden;
			this.MaxServerCount = wrap;

			this.ReleaseNotes = shrink;
			if (isstyle) this.lotus123Prefix = false;
			else this.lotus123Prefix = lotus123;
			this.CanSeek = (byte)rotation;
			this.CaretOffset = (byte)readingorder;
			this.LoggingRules = (byte)indent;
			this.fromFile = fromfile;

			linkedStyle = ls;
			linkedStyle.AutomaticChoose = false;
		}

		/// <summary>
		/// Moves the border and fill indexes from one pair of tables to another. It fetches each
		/// entry from the source table and stores the index the destination table returns for it.
		/// The indexes must still refer to the source tables when this runs.
		/// </summary>
		internal void InfoException(FakeResolver sourceBorders, FakeResolver destBorders, Transfer sourceFills, Transfer destFills)
		{
			borderIndex = destBorders.GenerateSecret(sourceBorders[borderIndex]);
			fillIndex = destFills.DateOf(sourceFills[fillIndex]);
		}

		/// <summary>
		/// Copies each group whose link flag is set from parent, so a cell format picks up its
		/// style's values. Unlinked groups keep their own values. Borders, fills, fonts and number
		/// formats are copied as indexes.
		/// </summary>
		internal void OnMouseHover(ParentType parent)
		{
			if (linkedStyle.LinkedNumericFormat) formatIndex = parent.formatIndex;
			if (linkedStyle.LinkedFont) fontIndex = parent.fontIndex;
			if (linkedStyle.LinkedAlignment)
			{
				DBProvider = parent.DBProvider;
				MaxServerCount = parent.MaxServerCount;
				PropertyNotSet = parent.PropertyNotSet;
				FillSelection = parent.FillSelection;
				CanSeek = parent.CanSeek;
				LoggingRules = parent.LoggingRules;
				ReleaseNotes = parent.ReleaseNotes;
				CaretOffset = parent.CaretOffset;
			}
			if (linkedStyle.LinkedBorder) borderIndex = parent.borderIndex;
			if (linkedStyle.LinkedFill) fillIndex = parent.fillIndex;
			if (linkedStyle.LinkedProtection)
			{
				IsBoundary = parent.IsBoundary;
				IsDeclared = parent.IsDeclared;
			}
		}

		/// <summary>
		/// Makes a shallow copy with MemberwiseClone. EmitThis then gives the copy a fresh
		/// TLinkedStyle, and the original's link flags are cloned into it, so changing link flags
		/// on the copy leaves this record untouched.
		/// </summary>
		protected override CSharpLanguage ResetBarrier(FloorFixture context)
		{
			ParentType result = (ParentType)MemberwiseClone();
			result.EmitThis(recordId);
			if (linkedStyle != null) result.linkedStyle = (TLinkedStyle)linkedStyle.Clone();
			return result;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Index to font record.
		/// </summary>
		public int BytesSent
		{
			get
			{
				return fontIndex;
			}
			set
			{
				fontIndex = value;
			}
		}

		/// <summary>
		/// Index to the parent style XF record.
		/// </summary>
		public int UpdateDelay
		{
			get
			{
				return parentIndex;
			}
			set
			{
				parentIndex = value;
			}
		}

		/// <summary>
		/// Index to number format record.
		/// </summary>
		public int IntProperty
		{
			get
			{
				return formatIndex;
			}
			set
			{
				formatIndex = value;
			}
		}

		/// <summary>
		/// Index to border record.
		/// </summary>
		public int HasConstant
		{
			get
			{
				return borderIndex;
			}
			set
			{
				borderIndex = value;
			}
		}

		/// <summary>
		/// Index to fill record.
		/// </summary>
		public int ReferenceCount
		{
			get
			{
				return fillIndex;
			}
			set
			{
				fillIndex = value;
			}
		}

		/// <summary>
		/// True if this format is a style.
		/// </summary>
		public bool AFloat
		{
			get 
			{
				return isStyle;
			}
		}
		
		/// <summary>
		/// Horizontal alignment.
		/// </summary>
		public THFlxAlignment DBProvider
		{
			get
			{
				return IsNullable.AsyncWriter;
			}
			set
			{
				IsNullable.AsyncWriter = value;
			}
		}

		/// <summary>
		/// Vertical alignment.
		/// </summary>
		public TVFlxAlignment PropertyNotSet
		{
			get
			{
				return IsNullable.InRemoval;
			}
			set
			{
				IsNullable.InRemoval = value;
			}
		}

		/// <summary>
		/// Text rotation.
		/// </summary>
		public byte CanSeek
		{
			get
			{
				return IsNullable.Opcast;
			}
			set
			{
				IsNullable.Opcast = value;
			}
		}
		
		/// <summary>
		/// Text is wrapped.
		/// </summary>
		public bool MaxServerCount
		{
			get
			{
				return IsNullable.SubLoaders;
			}
			set
			{
				IsNullable.SubLoaders = value;
			}
		}

		/// <summary>
		/// Indent of cell text.
		/// </summary>
		public byte LoggingRules
		{
			get
			{
				return IsNullable.WithSource;
			}
			set
			{
				IsNullable.WithSource = value;
			}
		}

		/// <summary>
		/// Kept in IsNullable. NewString packs it with mask 0x80, ReadBiff8 reads it back, and it
		/// counts as part of the alignment group when linking.
		/// </summary>
		public bool FillSelection
		{
			get
			{
				return IsNullable.MultiPolygon;
			}
			set
			{
				IsNullable.MultiPolygon = value;
			}
		}

		/// <summary>
		/// Text is shrinked to fit in the cell.
		/// </summary>
		public bool ReleaseNotes
		{
			get
			{
				return IsNullable.PriorityClass;
			}
			set
			{
				IsNullable.PriorityClass = value;
			}
		}

		/// <summary>
		/// Reading order.
		/// </summary>
		public byte CaretOffset
		{
			get
			{
				return IsNullable.GROUPS;
			}
			set
			{
				IsNullable.GROUPS = value;
			}
		}

		/// <summary>
		/// Cell is locked.
		/// </summary>
		public bool IsBoundary
		{
			get
			{
				return SourceBinding.WriterBus;
			}
			set
			{
				SourceBinding.WriterBus = value;
			}
		}

		/// <summary>
		/// Cell is hidden.
		/// </summary>
		public bool IsDeclared
		{
			get
			{
				return SourceBinding.PageBlobValue;
			}
			set
			{
				SourceBinding.PageBlobValue = value;
			}
		}

		/// <summary>
		/// True if text is written in Lotus 123 syntax.
		/// </summary>
		public bool PrimitiveValue
		{
			get
			{
				return lotus123Prefix;
			}
			set
			{
				lotus123Prefix = value;
			}
		}

		/// <summary>
		/// Round-trips through bit 14 of the fill-colour word: ReadBiff8 reads mask 0x4000 and
		/// NewString writes it back.
		/// </summary>
		public bool IsFromFile
		{
			get
			{
				return fromFile;
			}
			set
			{
				fromFile = value;
			}
		}

		/// <summary>
		/// Which parts of the format are linked to the parent style.
		/// </summary>
		public TLinkedStyle CanInvoke
		{
			get
			{
				return linkedStyle;
			}
		}
		#endregion

		#region Utils
		/// <summary>
		/// Returns the inner array index, given a cellFormat array index.
		/// </summary>
		internal int PushComments(NLogHttpModule fonts)
		{
			// Indexes of 4 and above drop by one before the font list is used: 3 stays 3, 4
			// becomes 3 and 5 becomes 4. Any result outside the font list falls back to 0, so
			// lookups stay in range.
			int ix = fontIndex;
			if (ix >= 4) ix--;
			if(ix < 0 || ix >= fonts.PrivateWrite)
				ix = 0;
			
			return ix;
		}
		#endregion

		#region Write Data Methods
		/// <summary>
		/// Reports the colour's ARGB to colorList, when one is given, together with whether it is
		/// indexed. For indexed colours it also marks the palette slot. Indexes outside usedColors
		/// are ignored.
		/// </summary>
		private static void MarkUsedColor(bool[] usedColors, TExcelColor c, FacebookIdName colorList, IFlexCelPalette palette)
		{
			if (colorList != null)
				colorList.VisitSource(c.ToColor(palette).ToArgb(), c.ColorType == TColorType.Indexed);

			if (c.ColorType != TColorType.Indexed) return;
			int i = c.Index;
			if (i >= 0 && i < usedColors.Length) usedColors[i] = true;	
		}

		private static void MarkUsedBorderColor(bool[] usedColors, TFlxOneBorder border, FacebookIdName colorList, IFlexCelPalette palette)
		{
			// A border with no style is skipped, whatever colour it carries.
			if (border.Style == TFlxBorderStyle.None) return;
			MarkUsedColor(usedColors, border.Color, colorList, palette);
		}

		/// <summary>
		/// Marks every colour the format uses: the five border colours, the fill colours and the
		/// font colour, resolved through PushComments.
		/// </summary>
		internal void Piratize(bool[] usedColors, NLogHttpModule fonts, FakeResolver borders, Transfer fills, FacebookIdName colorList, IFlexCelPalette palette)
		{
			TFlxBorders b = borders[borderIndex];
			MarkUsedBorderColor(usedColors, b.Left, colorList, palette);
			MarkUsedBorderColor(usedColors, b.Right, colorList, palette);
			MarkUsedBorderColor(usedColors, b.Top, colorList, palette);
			MarkUsedBorderColor(usedColors, b.Bottom, colorList, palette);
			MarkUsedBorderColor(usedColors, b.Diagonal, colorList, palette);

			TFlxFillPattern f = fills[fillIndex];

			// A gradient contributes only its first stop, and a solid fill only its foreground.
			// Other non-empty patterns contribute both colours, and no fill contributes none.
			if (f.Pattern == TFlxPatternStyle.Gradient)
			{
				if (f.Gradient.Stops.Length > 0)
					MarkUsedColor(usedColors, f.Gradient.Stops[0].Color, colorList, palette);
			}
			else if (f.Pattern != TFlxPatternStyle.None)
			{
				MarkUsedColor(usedColors, f.FgColor, colorList, palette);
				if (f.Pattern != TFlxPatternStyle.Solid)
					MarkUsedColor(usedColors, f.BgColor, colorList, palette);			
			}
			MarkUsedColor(usedColors, fonts[PushComments(fonts)].SelectedIndex, colorList, palette);
		}

		/// <summary>
		/// Packs the record into a 20-byte payload through SessionFixture setters. styleMap
		/// translates parentIndex into the index used in the saved file. If styleMap is null, or
		/// the record is a style, the parent is written as 0xFFF.
		/// </summary>
		public byte[] NewString(MarkerBookmark saveData, int[] styleMap)
		{
			byte[] data = new byte[20];
			SessionFixture bw = new SessionFixture(data);
			bw.Insertions = fontIndex;
			bw.FidOrder = formatIndex;

			int ib = 0xFFF;
			if (!AFloat && styleMap != null) ib = styleMap[parentIndex];

			// Packs the locked, hidden and Lotus flags, which ReadBiff8 reads back with masks 1, 2
			// and 8. Mask 4 marks a style, and the parent index fills bits 4–15 after masking with
			// 0xFFF0, so a style's 0xFFF becomes 0xFFF0.
			bw.Member5 =
				QValue.GetStatusAsync(IsBoundary, 0) +
				QValue.GetStatusAsync(IsDeclared, 1) +
				QValue.GetStatusAsync(lotus123Prefix, 3) +
				((ib << 4) & 0xFFF0);

			if (isStyle) bw.Member5 |= 4;

			// Horizontal alignment takes the low bits, vertical alignment starts at bit 4 and
			// rotation fills bits 8–15. Wrap and FillSelection are packed where ReadBiff8 reads
			// them back with masks 8 and 0x80.
			bw.PrivateRead =
				((int)DBProvider) +
				QValue.GetStatusAsync(MaxServerCount, 3) +
				((int)PropertyNotSet << 4) +
				QValue.GetStatusAsync(FillSelection, 7) +
				((CanSeek << 8) & 0xFF00);
			
			// Four bits per border style, in the order left, right, top, bottom from bit 0.
			TFlxBorders borders = saveData.IsProtocol[borderIndex];
			bw.ToolBar =
				((int)borders.Left.Style) +
				((int)borders.Right.Style << 4) +
				((int)borders.Top.Style << 8) +
				((int)borders.Bottom.Style << 12);

			// AsExpando turns each colour into a palette index, with its colorExt passed by
			// reference. Only the low seven bits are kept, so 0x85 becomes 5.
			int coll = (borders.Left.Color.AsExpando(saveData.AllFactories, TAutomaticColor.DefaultForeground, ref leftColorExt) & 0x7F);
			int cor = (borders.Right.Color.AsExpando(saveData.AllFactories, TAutomaticColor.DefaultForeground, ref rightColorExt)  & 0x7F);
			int colt = (borders.Top.Color.AsExpando(saveData.AllFactories, TAutomaticColor.DefaultForeground, ref topColorExt) & 0x7F);
			int colb = (borders.Bottom.Color.AsExpando(saveData.AllFactories, TAutomaticColor.DefaultForeground, ref bottomColorExt) & 0x7F);
			int cold = (borders.Diagonal.Color.AsExpando(saveData.AllFactories, TAutomaticColor.DefaultForeground, ref diagonalColorExt) & 0x7F);

			// A drawn border whose colour masks to 0 is written as 64 instead.
			if (borders.Left.Style != TFlxBorderStyle.None && coll == 0) coll = 64;
			if (borders.Top.Style != TFlxBorderStyle.None && colt == 0) colt = 64;
			if (borders.Bottom.Style != TFlxBorderStyle.None && colb == 0) colb = 64;
			if (borders.Right.Style != TFlxBorderStyle.None && cor == 0) cor = 64;
			if (borders.Diagonal.Style != TFlxBorderStyle.None && cold == 0) cold = 64;


			// Left colour in bits 0–6, right colour in bits 7–13, and the diagonal kind from bit
			// 14.
			bw.BsonNull =
				coll +
				(cor << 7) +			
				((int)borders.DiagonalStyle << 14);


			TFlxFillPattern FillPattern = saveData.PostDecrement.ArgTypes[fillIndex];
			// Gradients are written as solid. The pattern is stored minus one, matching the +1
			// that ReadBiff8 and ReadBiff5 add when reading.
			TFlxPatternStyle fillpatt = FillPattern.Pattern == TFlxPatternStyle.Gradient? TFlxPatternStyle.Solid: FillPattern.Pattern;

			// Bit 25 is set only for cell formats that LastSearch2 says need extended data. Styles
			// never set it.
			bw.SimpleValue =
				colt +
				(colb << 7) +
				(cold << 14) +
				((int)borders.Diagonal.Style << 21) +
				QValue.GetStatusAsync(!AFloat && LastSearch2(saveData.PostDecrement), 25) +
				(((int)fillpatt - 1) << 26);


			TExcelColor fillc1 = FillPattern.FgColor;
			TExcelColor fillc2 = FillPattern.BgColor;
			// For a gradient, the foreground written is the first stop's colour when there is one,
			// and the background is automatic.
			if (FillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				fillc2 = TExcelColor.Automatic;
				if (FillPattern.Gradient.Stops.Length > 0) fillc1 = FillPattern.Gradient.Stops[0].Color;
			}

			// FormatMessage and MakePost return opposite automatic defaults. For Solid or
			// Gradient, the foreground resolves with DefaultBackground and the background with
			// DefaultForeground. For any other pattern it is the reverse.
			TAutomaticColor t1 = FormatMessage(FillPattern.Pattern);
			TAutomaticColor t2 = MakePost(FillPattern.Pattern);

			bw.DeleteRole =
				(fillc1.AsExpando(saveData.AllFactories, t2, ref fgColorExt) & 0x7F) + 
				((fillc2.AsExpando(saveData.AllFactories, t1, ref bgColorExt) & 0x7F) << 7) +
				QValue.GetStatusAsync(fromFile, 14);

			TLinkedStyle LinkedStyle = linkedStyle;

			// Each link flag that is off sets one bit, from 0x400 through 0x8000. ReadBiff8 reads
			// the same masks and treats a clear bit as linked.
			int xfInfo = LinkedStyle.LinkedNumericFormat ? 0 : 0x400;
			int fontInfo = LinkedStyle.LinkedFont ? 0 : 0x800;
			int alignInfo = LinkedStyle.LinkedAlignment ? 0 : 0x1000;
			int borderInfo = LinkedStyle.LinkedBorder ? 0 : 0x2000;
			int fillInfo = LinkedStyle.LinkedFill ? 0 : 0x4000;
			int protectInfo = LinkedStyle.LinkedProtection ? 0 : 0x8000;

			int l = LoggingRules;
			// The field has four bits, so indent 20 is written as 15. LastSearch2 then returns
			// true, and WriteIndent stores the full value in the extended record.
			if (l > 15) l = 15;

			bw.OneTimeMode =
				(l & 0xF) +
				QValue.GetStatusAsync(ReleaseNotes, 4) +
				QValue.GetStatusAsync(reservedBit, 5) +
				((CaretOffset << 6) & 0xC0) +
				xfInfo + fontInfo + alignInfo + borderInfo + fillInfo + protectInfo;

			return data;
		}

		public static TAutomaticColor FormatMessage(TFlxPatternStyle pattern)
		{
			switch(pattern)
			{
				case TFlxPatternStyle.Solid:
				case TFlxPatternStyle.Gradient:
					return TAutomaticColor.DefaultForeground;

				default:
					return TAutomaticColor.DefaultBackground ;
			}
		}
		public static TAutomaticColor MakePost(TFlxPatternStyle pattern)
		{
			switch(pattern)
			{
				case TFlxPatternStyle.Solid:
				case TFlxPatternStyle.Gradient:
					return TAutomaticColor.DefaultBackground;

				default:
					return TAutomaticColor.DefaultForeground;
			}
		}
		#endregion

		#region READ Data Methods
		/// <summary>
		/// Reads a BIFF8 payload field by field, mirroring the packing in NewString. The border set
		/// and fill are rebuilt as objects, registered in the shared tables, and only their indexes
		/// are kept.
		/// </summary>
		private void ReadBiff8(byte[] data, FakeResolver borders, Transfer fills, RegularTimeout xfMap)
		{
			SessionFixture bi = new SessionFixture(data);

			fontIndex = bi.Insertions;
			ReadBiff8Borders(borders, bi);

			formatIndex = bi.FidOrder;

			TFlxFillPattern ff;
			ff = new TFlxFillPattern();
			// The stored pattern is one less than the enum value, so 1 is added back here.
			ff.Pattern = ((TFlxPatternStyle)(bi.ResponseUri + 1));
			ff.FgColor = TExcelColor.MaybeDestroy(bi.ObjectsToParse);
			ff.BgColor = TExcelColor.MaybeDestroy(bi.UniqueKey);
			fillIndex = fills.DateOf(ff);

			fromFile = (bi.DeleteRole & 0x4000) != 0;
			
			DBProvider = bi.ResultString;
			PropertyNotSet = bi.LockTime;
			IsBoundary = (bi.Member5 & 1) == 1;
			IsDeclared = (bi.Member5 & 2) == 2;
			lotus123Prefix = (bi.Member5 & 8) == 8;
			MaxServerCount = (bi.PrivateRead & 8) == 8;
			FillSelection = (bi.PrivateRead & 0x80) == 0x80;
			ReleaseNotes = (bi.OneTimeMode & 0x10) == 0x10;
			reservedBit = false;
			CaretOffset = (byte)((bi.OneTimeMode & 0xC0) >> 6);
			// Rotation is read straight from byte 7 of the raw array rather than through the
			// reader.
			CanSeek = data[7];
			LoggingRules = (byte)(bi.OneTimeMode & 0xF);

			isStyle = bi.Permissions;
			// A cell format's parent index is translated through xfMap when a map is given.
			// Styles, or a null map, keep the raw value.
			parentIndex = xfMap == null || isStyle?bi.Declaration: xfMap.BlobTypeHeader(bi.Declaration);

			int flags = bi.OneTimeMode ;
			// Replaces the TLinkedStyle that EmitThis created with one built from the payload's
			// link bits.
			linkedStyle = new TLinkedStyle();
			linkedStyle.AutomaticChoose = false;
			linkedStyle.LinkedNumericFormat = (flags & 0x400) == 0;
			linkedStyle.LinkedFont = (flags & 0x800) == 0; 
			linkedStyle.LinkedAlignment = (flags & 0x1000) == 0; 
			linkedStyle.LinkedBorder = (flags & 0x2000) == 0; 
			linkedStyle.LinkedFill = (flags & 0x4000) == 0; 
			linkedStyle.LinkedProtection =  (flags & 0x8000) == 0;

		}

		/// <summary>
		/// Assembles one TFlxBorders from the payload's bit fields and keeps only the index that
		/// GenerateSecret returns for it.
		/// </summary>
		private void ReadBiff8Borders(FakeResolver borders, SessionFixture brb)
		{
			TFlxBorders b = new TFlxBorders();

			b.Left.Style = brb.FixType(10, 0); 
			b.Right.Style = brb.FixType(10, 4);
			b.Top.Style =brb.FixType(11, 0);
			b.Bottom.Style = brb.FixType(11, 4);
			b.Left.Color = TExcelColor.MaybeDestroy(brb.GetPersistNull(12, 0)); 
			b.Right.Color = TExcelColor.MaybeDestroy(brb.GetPersistNull(12, 7)); 
			b.Top.Color = TExcelColor.MaybeDestroy(brb.GetPersistNull(14, 0)); 
			b.Bottom.Color = TExcelColor.MaybeDestroy(brb.GetPersistNull(14, 7));
			b.Diagonal.Style = brb.IsStoreToArray(14, 21);
			b.Diagonal.Color = TExcelColor.MaybeDestroy(brb.AllHeaders(14, 14));
			b.DiagonalStyle = brb.SubNarf;

			borderIndex = borders.GenerateSecret(b);
		}

		/// <summary>
		/// Reads the older BIFF5 layout. Byte 7 of the raw data carries both the rotation code in
		/// its low two bits and the six link flags in bits 2 to 7.
		/// </summary>
		private void ReadBiff5(byte[] data, FakeResolver borders, Transfer fills, RegularTimeout xfMap)
		{
			SessionFixture reader = new SessionFixture(data);
			fontIndex = reader.Insertions;
			formatIndex = reader.FidOrder;

			IsBoundary = (reader.Member5 & 1) == 1;
			IsDeclared = (reader.Member5 & 2) == 2;
			isStyle = reader.Permissions;
			parentIndex = (xfMap == null || isStyle)?reader.Declaration: xfMap.BlobTypeHeader(reader.Declaration);

			DBProvider = reader.ResultString;
			PropertyNotSet = reader.LockTime;
			MaxServerCount = (reader.PrivateRead & 8) == 8;
			byte orientation = data[7];


			// Example: orientation 0x06 gives code 2, so rotation is 90. Its mask-4 bit is also
			// set, so the number format is not linked.
			switch (orientation & 3)
			{
				case 1: CanSeek = 255; break;
				case 2: CanSeek = 90; break;
				case 3: CanSeek = 180; break;
				default: CanSeek = 0; break;
			}

			linkedStyle = new TLinkedStyle();
			linkedStyle.AutomaticChoose = false;
			linkedStyle.LinkedNumericFormat = (orientation & 4) == 0;
			linkedStyle.LinkedFont = (orientation & 8) == 0;
			linkedStyle.LinkedAlignment = (orientation & 16) == 0;
			linkedStyle.LinkedBorder = (orientation & 32) == 0;
			linkedStyle.LinkedFill = (orientation & 64) == 0;
			linkedStyle.LinkedProtection = (orientation & 128) == 0;

			TFlxFillPattern ff = new TFlxFillPattern();
			ff.FgColor = TExcelColor.MaybeDestroy(reader.LogOutput);
			ff.BgColor = TExcelColor.MaybeDestroy(reader.TargetKeyword);
			ff.Pattern = ((TFlxPatternStyle)(reader.RenewalDate + 1));
			fillIndex = fills.DateOf(ff);

			ReadBiff5Borders(borders, reader);

		}

		/// <summary>
		/// Builds the BIFF5 border set. The diagonal is not read here and keeps the TFlxBorders
		/// default.
		/// </summary>
		private void ReadBiff5Borders(FakeResolver borders, SessionFixture brt)
		{
			TFlxBorders b = new TFlxBorders();
			b.Left.Style = brt.HighlightUpTo(12, 3);
			b.Right.Style = brt.HighlightUpTo(12, 6);
			b.Top.Style = brt.HighlightUpTo(12, 0);
			b.Bottom.Style = brt.HighlightUpTo(10, 6);
			b.Left.Color = TExcelColor.MaybeDestroy(brt.GetPersistNull(14, 0));		
			b.Right.Color = TExcelColor.MaybeDestroy(brt.GetPersistNull(14, 7));
			b.Top.Color = TExcelColor.MaybeDestroy(brt.GetPersistNull(13, 1));
			b.Bottom.Color = TExcelColor.MaybeDestroy(brt.GetPersistNull(11, 1));

			borderIndex = borders.GenerateSecret(b);
		}

		internal static TExcelColor ReadOperator(IFlexCelPalette palette, TExcelColor color)
		{
			// Only indexed colours are resolved through the palette; any other colour is returned
			// unchanged.
			if (color.ColorType != TColorType.Indexed) return color;
			return (TExcelColor)color.ToColor(palette);
		}

		/// <summary>
		/// Rebuilds a standalone TFlxFormat. Borders and fill are cloned from the shared tables so
		/// the caller can edit them without affecting other records. The parent style is looked up
		/// only for cell formats; styles get null.
		/// </summary>
		internal TFlxFormat ToTimeSpan(JsonPosition styles, NLogHttpModule fonts, JConstructor formats, FakeResolver borders, Transfer fills)
		{
			TFlxFormat result = new TFlxFormat();
			
			result.Borders = (TFlxBorders)borders[borderIndex].Clone();
			result.FillPattern = fills[fillIndex].Clone();
			result.Font = fonts[PushComments(fonts)].SendDelete();
			result.Format = formats.ReadFatSection(formatIndex);
			
			result.HAlignment = DBProvider;
			result.Hidden = IsDeclared;
			result.Indent = LoggingRules;
			result.IsStyle = isStyle;
			result.LinkedStyle.Assign(linkedStyle);
			result.Lotus123Prefix = lotus123Prefix;
			result.Locked = IsBoundary;
			result.ParentStyle = null;
			if (!isStyle) result.ParentStyle = styles.FindInnerType(parentIndex);
			result.Rotation = CanSeek;
			result.ReadingOrder = (TFlxReadingOrder)CaretOffset;
			result.ShrinkToFit = ReleaseNotes;
			result.VAlignment = PropertyNotSet;
			result.WrapText = MaxServerCount;
		
			return result;
		}
		#endregion

		#region Record writing
		/// <summary>
		/// Writes the record in another layout through ThingTwo. It writes id 0xE0, the font, a
		/// remapped format index, four 0xFF bytes, protection, alignment with border flags, and
		/// then fill and border colours.
		/// </summary>
		internal override void InitializeAll(ThingTwo writer, int size, PowFunction context)
		{
			base.InitializeAll(writer, size, context);
			writer.InvokeToString(0xE0);
			int font = fontIndex;
			// Here only indexes above 4 drop by one, so 5 becomes 4 and 4 stays 4, unlike
			// PushComments.
			if (font > 4) font--;
			writer.ArrayFields((ushort)font);
			string fmt = context.MaxAuthAge.GetIsSpecified.ReadFatSection(formatIndex);
			// The value written is what TraceException returns for the format string, not
			// formatIndex itself.
			writer.ArrayFields((ushort)context.MaxAuthAge.GetIsSpecified.TraceException(fmt));
			byte[] filler = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
			writer.Within(filler, 0, filler.Length);

			// Protection masks in this layout are 2 for locked, 4 for hidden and 8 for Lotus,
			// unlike NewString's 1, 2 and 8.
			ushort protection = 0;
			if (IsBoundary) protection |= 2;
			if (IsDeclared) protection |= 4;
			if (lotus123Prefix) protection |= 8;
			writer.ArrayFields(protection);

			byte hAlign = (byte)((int)DBProvider + QValue.GetStatusAsync(MaxServerCount, 3));
			// Vertical alignment keeps its two low bits plus one, so a value of 2 is written as 3.
			byte vAlign = (byte)(((int)PropertyNotSet & 3) + 1);
			TFlxBorders borders = context.MaxAuthAge.DbMetadata[borderIndex];
			byte borderFlags = 0;
			// Border presence flags go in the high byte: top 1, left 2, bottom 4, right 8.
			if (borders.Left.Style != TFlxBorderStyle.None) borderFlags |= 2;
			if (borders.Right.Style != TFlxBorderStyle.None) borderFlags |= 8;
			if (borders.Top.Style != TFlxBorderStyle.None) borderFlags |= 1;
			if (borders.Bottom.Style != TFlxBorderStyle.None) borderFlags |= 4;
			writer.ArrayFields((ushort)(hAlign | vAlign << 4 | borderFlags << 8));
			writer.ArrayFields(0xFF);

			TFlxFillPattern fill = context.MaxAuthAge.ArgTypes[fillIndex];
			// A fill colour is written only for a real pattern. None and Automatic write 0xFF.
			if (fill.Pattern != TFlxPatternStyle.None && fill.Pattern != TFlxPatternStyle.Automatic)
				writer.ArrayFields(fill.FgColor.TestMaxUtc(context.IsEmptyTag, TAutomaticColor.DefaultForeground));
			else
				writer.ArrayFields(0xFF);

			writer.InvokeToString(borders.Top.Color.TestMaxUtc(context.IsEmptyTag, TAutomaticColor.DefaultForeground));
			writer.InvokeToString(borders.Left.Color.TestMaxUtc(context.IsEmptyTag, TAutomaticColor.DefaultForeground));
			writer.InvokeToString(borders.Bottom.Color.TestMaxUtc(context.IsEmptyTag, TAutomaticColor.DefaultForeground));
			writer.InvokeToString(borders.Right.Color.TestMaxUtc(context.IsEmptyTag, TAutomaticColor.DefaultForeground));
			writer.ArrayFields(0);
		}

		internal override int Access
		{
			get
			{
				return recordId;
			}
		}

		/// <summary>
		/// Always throws. This record is written through AddDependency, which takes the style map
		/// and checksum that this signature lacks.
		/// </summary>
		internal override void UpdateJobData(LeafCmplx64 writer, MarkerBookmark saveData, int row)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		/// <summary>
		/// Writes the record id and Notify's length, then the NewString payload, and folds the
		/// payload into checksum.
		/// </summary>
		internal void AddDependency(LeafCmplx64 writer, MarkerBookmark saveData, int row, int[] styleMap, ref uint checksum)
		{
			writer.AllTriggers((ushort)recordId, (ushort)Notify());
			byte[] data = NewString(saveData, styleMap);
			writer.UnApply(data, data.Length);
			EngineFactory.NoLevelsTest(data, ref checksum);
		}

		/// <summary>
		/// Writes a constant 20-byte payload under id 0xE0 and folds it into the checksum the same
		/// way AddDependency does.
		/// </summary>
		internal static void PartialScope(LeafCmplx64 writer, ref uint checksum)
		{
			byte[] data = new byte[] { 0, 0, 0, 0, 0xF5, 0xFF, 0x20, 0, 0, 0xF4, 0, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0x20 };
			writer.AllTriggers(0xE0, (ushort)data.Length);
			writer.UnApply(data, data.Length);
			EngineFactory.NoLevelsTest(data, ref checksum);
		}

		/// <summary>
		/// Must equal the size of the array NewString builds.
		/// </summary>
		internal override int Notify()
		{
			return 20;
		}

		/// <summary>
		/// Notify's 20 plus 4, 24 bytes in all.
		/// </summary>
		internal override int TestNotEmpty()
		{
			return Notify() + 4;
		}
		#endregion

		#region IEquatable<ParentType> Members

		/// <summary>
		/// Compares field by field. Table entries are compared by index, not content, so equal
		/// borders at different indexes make the records differ. The colorExt fields and hashCache
		/// are not compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			ParentType t = obj as ParentType;
			if (t == null) return false;

			if (fontIndex != t.fontIndex) return false;
			if (formatIndex != t.formatIndex) return false;

			if (DBProvider != t.DBProvider) return false;
			if (PropertyNotSet != t.PropertyNotSet) return false;
			if (IsBoundary != t.IsBoundary) return false;
			if (IsDeclared != t.IsDeclared) return false;
			if (MaxServerCount != t.MaxServerCount) return false;
			if (ReleaseNotes != t.ReleaseNotes) return false;
			if (lotus123Prefix != t.lotus123Prefix) return false;
			if (CanSeek != t.CanSeek) return false;
			if (FillSelection != t.FillSelection) return false;
			if (CaretOffset != t.CaretOffset) return false;
			if (reservedBit != t.reservedBit) return false;
			if (LoggingRules != t.LoggingRules) return false;
			if (fromFile != t.fromFile) return false;
			if (isStyle != t.isStyle) return false;
			if (parentIndex != t.parentIndex) return false;
			if (fillIndex != t.fillIndex) return false;
			if (!linkedStyle.Equals(t.linkedStyle)) return false;
			if (borderIndex != t.borderIndex) return false;
			if (!Object.Equals(OldOffset, t.OldOffset)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			// A computed hash of 0 can't be told apart from "not computed", so it is recomputed on
			// every call. Every value hashed here is also checked by Equals, so equal records hash
			// equally. Setters don't clear the cache; PreOrder and AskUser do.
			if (hashCache != 0) return hashCache;
			hashCache = FindAllCommand.CheckIsFaulted(new int[]
				{
					fontIndex.GetHashCode(),
					borderIndex.GetHashCode(),
					formatIndex.GetHashCode(),

					DBProvider.GetHashCode(),
					PropertyNotSet.GetHashCode(),
					IsBoundary.GetHashCode(),
					IsDeclared.GetHashCode(),
					MaxServerCount.GetHashCode(),
					ReleaseNotes.GetHashCode(),
					lotus123Prefix.GetHashCode(),
					CanSeek.GetHashCode(),
					FillSelection.GetHashCode(),
					CaretOffset.GetHashCode(),
					reservedBit.GetHashCode(),
					LoggingRules.GetHashCode(),
					fromFile.GetHashCode(),
					fillIndex.GetHashCode(),
					linkedStyle.GetHashCode(),
					isStyle.GetHashCode(),
					parentIndex.GetHashCode()
				});

			return hashCache;
		}
		#endregion

		#region Extended format

		private static TExcelColor ReadColorExt(TExcelColor c, MediaFixture prop, OrderSeat globals, ref QueryConstants colorExt)
		{
			// Builds the colour from the property data. When the current colour is indexed,
			// SaveColorExt records details of it in colorExt. The new colour is returned.
			TExcelColor ret = TExcelColor.AddToLog(prop.HtmlFeedCodec);

			SaveColorExt(c, globals, ref colorExt, ret);
			return ret;
		}

		private static void SaveColorExt(TExcelColor c, OrderSeat globals, ref QueryConstants colorExt, TExcelColor extColor)
		{
			// Only indexed colours are recorded. The entry stores the extended colour, the palette
			// version, the ARGB the index resolves to now, MinSize, and the theme colour when the
			// extended colour is a theme one. Other colour types leave colorExt unchanged.
			if(c.ColorType == TColorType.Indexed)
			{
				colorExt.AutoShowFrame = extColor;
				colorExt.Widget = globals.KeepDragging.GetColorPaletteVersion();
				colorExt.Accessor = (c.ToColor(globals.KeepDragging)).ToArgb();
				colorExt.CurrentHandler = c.MinSize;
				if(extColor.ColorType == TColorType.Theme)
				{
					colorExt.UtcNow = globals.KeepDragging.GetColorTheme(extColor.Theme);
				}
			}
		}

		/// <summary>
		/// Applies one extended-format record. Each property replaces a fill, border or font
		/// colour, the gradient, the font scheme or the indent. Borders are edited on a clone and
		/// the fill on a local, and both are then stored back through UpdateIndices and
		/// StartNewTask, which set the indexes anew. This is why the hash cache is cleared first.
		/// </summary>
		internal void AskUser(TFChunkManager extRecord, OrderSeat globals)
		{
			hashCache = 0;
			// Starts at the base payload size and is passed by reference to WriteTrace for each
			// property.
			int recordSize = 20;
			TFlxBorders b = (TFlxBorders)globals.DbMetadata[borderIndex].Clone();
			TFlxFillPattern f = globals.ArgTypes[fillIndex];
			

			for (int i = 0; i < extRecord.PointerAddress; i++)
			{				

				MediaFixture prop = extRecord.WriteTrace(ref recordSize);
				MemberMapBase id = prop.FnDo17;
				switch (id)
				{
					case MemberMapBase.Accepted:
						f.FgColor = ReadColorExt(f.FgColor, prop, globals, ref fgColorExt);
						break;
					case MemberMapBase.MockAdapter:
						f.BgColor = ReadColorExt(f.BgColor, prop, globals, ref bgColorExt);
						break;
					case MemberMapBase.FIsAggregate:
						f.Gradient = LogReaderUtils.FakeContacts(prop.HtmlFeedCodec, 0);
						// A gradient with no stops leaves fgColorExt unchanged.
						if (f.Gradient.Stops.Length < 1) break;
						SaveColorExt(f.FgColor, globals, ref fgColorExt, f.Gradient.Stops[0].Color);
						break;
					case MemberMapBase.NameTerminator:
						b.Top.Color = ReadColorExt(b.Top.Color, prop, globals, ref topColorExt);
						break;
					case MemberMapBase.DefaultPooled:
						b.Bottom.Color = ReadColorExt(b.Bottom.Color, prop, globals, ref bottomColorExt);
						break;
					case MemberMapBase.TheHttpRequest:
						b.Left.Color = ReadColorExt(b.Left.Color, prop, globals, ref leftColorExt);
						break;
					case MemberMapBase.DbghdrSize:
						b.Right.Color = ReadColorExt(b.Right.Color, prop, globals, ref rightColorExt);
						break;
					case MemberMapBase.PosixSemantics:
						b.Diagonal.Color = ReadColorExt(b.Diagonal.Color, prop, globals, ref diagonalColorExt);
						break;
					case MemberMapBase.FJobDetail:
						// The font colour is changed on the font table entry that PushComments
						// selects, through BehaviorToEnd.
						TimerData tf = globals.IsCheckable[PushComments(globals.IsCheckable)];
						tf.BehaviorToEnd(globals.IsCheckable, ReadColorExt(tf.SelectedIndex, prop, globals, ref tf.AnalyzedMethod)); 
						break;                    
					case MemberMapBase.Input:
						TFontScheme ot = TFontScheme.None;
						// First byte 1 gives Major, 2 gives Minor, and anything else gives None.
						switch (prop.HtmlFeedCodec[0])
						{
							case 1:
								ot = TFontScheme.Major;
								break;
							case 2:
								ot = TFontScheme.Minor;
								break;
						}
						globals.IsCheckable[PushComments(globals.IsCheckable)].Compress(globals.IsCheckable, ot);
						break;
					case MemberMapBase.PairSplitter:
						LoggingRules = (byte)QValue.Test1x0x0(prop.HtmlFeedCodec, 0);
						break;
					default:
						break;

				}
			}
			borderIndex = globals.DbMetadata.UpdateIndices(borderIndex, b);
			fillIndex = globals.ArgTypes.StartNewTask(fillIndex, f);
		}

		private static bool NeedsColorExt(TExcelColor c)
		{
			// Automatic and indexed colours fit the base payload. Any other colour type, such as
			// RGB or theme, needs an extended property.
			if (c.ColorType == TColorType.Automatic || c.ColorType == TColorType.Indexed) return false;
			return true;
		}

		/// <summary>
		/// Returns true if the format needs an extended format record.
		/// </summary>
		internal bool LastSearch2(OrderSeat globals)
		{
			// Saving as Excel2003 never writes extended data. Otherwise, any fill, border or font
			// colour that needs it, a gradient fill, a font scheme or an indent above 15 makes
			// this true.
			if (globals.KeepDragging.XlsBiffVersion == TXlsBiffVersion.Excel2003) return false;

			if ((NeedsColorExt(globals.ArgTypes[fillIndex].FgColor))) return true;
			if ((NeedsColorExt(globals.ArgTypes[fillIndex].BgColor))) return true;
			if (globals.ArgTypes[fillIndex].Pattern == TFlxPatternStyle.Gradient) return true;

			if (NeedsColorExt(globals.DbMetadata[borderIndex].Top.Color)) return true;
			if (NeedsColorExt(globals.DbMetadata[borderIndex].Bottom.Color)) return true;
			if (NeedsColorExt(globals.DbMetadata[borderIndex].Left.Color)) return true;
			if (NeedsColorExt(globals.DbMetadata[borderIndex].Right.Color)) return true;
			if (NeedsColorExt(globals.DbMetadata[borderIndex].Diagonal.Color)) return true;
			if (NeedsColorExt(globals.IsCheckable[PushComments(globals.IsCheckable)].SelectedIndex)) return true;
			if (globals.IsCheckable[PushComments(globals.IsCheckable)].CamelCased != TFontScheme.None) return true;
			if (LoggingRules > 15) return true;

            return false;
		}


		public static void MinPowers(TExcelColor color, ref int size, ref int count)
		{
			// Each colour that needs extended data adds one property of 20 bytes.
			if(NeedsColorExt(color))
			{
				count+=1;
				size+=20;
			}
		}

		internal int DoMiter(OrderSeat globals)
		{
			int tot, wc;

			// The font's colour and scheme come from the entry PushComments selects.
			TimerData font = globals.IsCheckable[PushComments(globals.IsCheckable)];

			// Sizes the extended record with every part enabled. The result is 0 when nothing
			// needs extended data.
			tot = OnChanged( globals.ArgTypes[fillIndex], globals.DbMetadata[borderIndex], font.SelectedIndex, font.CamelCased,
				LoggingRules, new TCondFmtApplyFill(true), new TFlxApplyBorders(true), true, true, true, out wc);	

			return tot;
		}

		/// <summary>
		/// Returns the extended record size and, in wc, the property count. Sizes are 20 per
		/// colour, 52 plus 22 per stop for a gradient, 5 for a font scheme and 6 for an indent,
		/// plus 20 once when anything is present. For example, an RGB foreground with indent 20
		/// gives wc 2 and a size of 20 + 6 + 20 = 46. WriteCss writes exactly these properties.
		/// </summary>
		internal static int OnChanged(TFlxFillPattern fill, TFlxBorders borders, TExcelColor fontColor, TFontScheme fontScheme,
			byte indent, TCondFmtApplyFill applyFill, TFlxApplyBorders applyBorders, bool applyFontColor, bool applyFontScheme, bool applyIndent, out int wc)
		{
			int res = 0;
			wc = 0;
			if (applyFill.FgColor) MinPowers(fill.FgColor, ref res, ref wc);
			if (applyFill.BgColor) MinPowers(fill.BgColor, ref res, ref wc);
			// The gradient counts whenever Gradient isn't null, regardless of the pattern.
			if (applyFill.Pattern && fill.Gradient != null) 
			{
				wc+=1;
				res += GradientExtSize(fill.Gradient);
			}

			if (applyBorders != null)
			{
				if (applyBorders.Top) MinPowers(borders.Top.Color, ref res, ref wc);
				if (applyBorders.Bottom) MinPowers(borders.Bottom.Color, ref res, ref wc);
				if (applyBorders.Left) MinPowers(borders.Left.Color, ref res, ref wc);
				if (applyBorders.Right) MinPowers(borders.Right.Color, ref res, ref wc);
				if (applyBorders.Diagonal) MinPowers(borders.Diagonal.Color, ref res, ref wc);
			}
			if (applyFontColor) MinPowers(fontColor, ref res, ref wc);
			if (applyFontScheme && fontScheme != TFontScheme.None) { wc += 1; res += 5; }
			if (applyIndent && indent > 15) { wc += 1; res += 6; }

			if (wc == 0) return 0;
			return res + 20;
		}

		private static int GradientExtSize(TExcelGradient gradient)
		{
			// Example: two stops give 52 + 44 = 96. Null Stops count as zero stops.
			int stops = gradient.Stops == null ? 0 : gradient.Stops.Length;
			return 52 + stops * 22;
		}


		internal void SetOffset(int xfIndex, LeafCmplx64 writer, MarkerBookmark saveData)
		{
			// Writes this record's extended data from its own table entries, with a header and
			// every part enabled.
			TimerData font = saveData.PostDecrement.IsCheckable[PushComments(saveData.PostDecrement.IsCheckable)];
			WriteCss(xfIndex, writer, saveData.PostDecrement.ArgTypes[fillIndex], saveData.PostDecrement.DbMetadata[borderIndex],
				font.SelectedIndex, font.CamelCased, LoggingRules, true, new TCondFmtApplyFill(true), new TFlxApplyBorders(true), true, true, true);
		}

		internal static void WriteCss(int xfIndex, LeafCmplx64 writer, TFlxFillPattern fill, TFlxBorders borders, TExcelColor fontColor,
			TFontScheme fontScheme, byte indent, bool writeHeader, TCondFmtApplyFill applyFill, TFlxApplyBorders applyBorders, bool applyFontColor, bool applyFontScheme, bool applyIndent)
		{
			int ret;
			int Size = OnChanged(fill, borders, fontColor, fontScheme, indent, applyFill, applyBorders, applyFontColor, applyFontScheme, applyIndent, out ret);
			// Nothing is written when OnChanged counts no property. Each writer below skips
			// exactly the cases OnChanged doesn't count, so the header size matches the bytes
			// written.
			if (ret <= 0) return;

			if (writeHeader)
			{
				// The header is id 0x087D with the size from OnChanged, then the id again and 12
				// zero bytes.
				writer.AllTriggers(0x087D, (ushort)Size);
				writer.DefineParam(0x087D);
				writer.UnApply(new byte[12], 12);
			}
			// The body starts with xfIndex, a zero and the property count.
			writer.DefineParam((ushort)xfIndex);
			writer.DefineParam(0);
			writer.DefineParam((ushort)ret);

			if (applyFill.FgColor) WriteColorExt(writer, MemberMapBase.Accepted, fill.FgColor);
			if (applyFill.BgColor) WriteColorExt(writer, MemberMapBase.MockAdapter, fill.BgColor);

			if (applyFill.Pattern && fill.Gradient != null) WriteGradient(writer, fill.Gradient);
		
			if (applyBorders != null)
			{
				if (applyBorders.Top) WriteColorExt(writer, MemberMapBase.NameTerminator, borders.Top.Color);
				if (applyBorders.Bottom) WriteColorExt(writer, MemberMapBase.DefaultPooled, borders.Bottom.Color);
				if (applyBorders.Left) WriteColorExt(writer, MemberMapBase.TheHttpRequest, borders.Left.Color);
				if (applyBorders.Right) WriteColorExt(writer, MemberMapBase.DbghdrSize, borders.Right.Color);
				if (applyBorders.Diagonal) WriteColorExt(writer, MemberMapBase.PosixSemantics, borders.Diagonal.Color);
			}

			if (applyFontColor) WriteColorExt(writer, MemberMapBase.FJobDetail, fontColor);
			if (applyFontScheme) WriteFontScheme(writer, fontScheme);
			if (applyIndent) WriteIndent(writer, indent);
		}

		/// <summary>
		/// Writes property 6 with its size from GradientExtSize. Kind 0 is linear, followed by the
		/// angle and 32 zero bytes. Kind 1 is rectangular, followed by 8 zero bytes and the four
		/// edges. Then come the stop count and each stop's colour, position and tint.
		/// </summary>
		private static void WriteGradient(LeafCmplx64 writer, TExcelGradient gradient)
		{
			writer.DefineParam(6);
			writer.DefineParam((ushort)GradientExtSize(gradient));
			TGradientType t = gradient.GradientType;
			switch(t)
			{
				case TGradientType.Linear:
					TExcelLinearGradient lg = (TExcelLinearGradient)gradient;
					writer.PutConvention(0);
					writer.UnApply(BitConverter.GetBytes(lg.RotationAngle), 8);
					writer.UnApply(new byte[4 * 8], 4 * 8);
					break;
				case TGradientType.Rectangular:
					TExcelRectangularGradient rg = (TExcelRectangularGradient)gradient;
					writer.PutConvention(1);
					writer.UnApply(new byte[8], 8);
					writer.UnApply(BitConverter.GetBytes(rg.Left), 8);
					writer.UnApply(BitConverter.GetBytes(rg.Right), 8);
					writer.UnApply(BitConverter.GetBytes(rg.Top), 8);
					writer.UnApply(BitConverter.GetBytes(rg.Bottom), 8);
					break;
				default:
					CurvesData.EnsureValue(XlsErr.ErrInternal);
					break;
			}
			
			// Null Stops writes a zero count, and no stops follow.
			if (gradient.Stops == null) 
			{
				writer.PutConvention(0);
				return;
			}
			writer.StackAnalysis((uint)gradient.Stops.Length);
			for (int i = 0; i < gradient.Stops.Length; i++)
			{
				TExcelColor c = gradient.Stops[i].Color;

				TColorType ct = c.ColorType;
				switch (ct)
				{
					case TColorType.RGB:
						writer.DefineParam(2);
						uint unscaledRGB = (uint)c.RGB;
						// Swaps red and blue and sets the top byte to 0xFF, so RGB 0x112233
						// becomes 0xFF332211.
						uint bgrbgr = 0xFF000000 | (unscaledRGB  & 0x00FF00) | ((unscaledRGB  & 0xFF0000) >> 16) | ((unscaledRGB  & 0xFF) << 16);
						writer.StackAnalysis(bgrbgr);
						break;
					case TColorType.Automatic:
						writer.DefineParam(0);
						writer.PutConvention(0);
						break;
					case TColorType.Theme:
						writer.DefineParam(3);
						writer.StackAnalysis((uint)c.Theme);
						break;
					case TColorType.Indexed:
						writer.DefineParam(1);
						// Indexed colours are written with an offset of 7, so index 1 is written
						// as 8.
						writer.StackAnalysis((uint)(c.Index - 1 + 8));
						break;
				}

				
				writer.UnApply(BitConverter.GetBytes(gradient.Stops[i].Position), 8);
				writer.UnApply(BitConverter.GetBytes(c.Tint), 8);
			}

		}

		private static void WriteIndent(LeafCmplx64 writer, byte indent)
		{
			// Only indents of 16 and above are written, as property 15 with length 6. The value is
			// capped at 250, so 255 is written as 250.
			if (indent < 0x10) return;
			writer.DefineParam(15);
			writer.DefineParam(6);
			ushort l = indent;
			if (l > 250) l = 250;
			writer.DefineParam(l);
		}

		private static void WriteFontScheme(LeafCmplx64 writer, TFontScheme scheme)
		{
			// Writes property 14 with length 5 and one value byte: 1 for Major and 2 for Minor.
			if(scheme == TFontScheme.None) return;
			writer.DefineParam(14);
			writer.DefineParam(5);
			switch(scheme)
			{
				case TFontScheme.Minor:
					writer.UnApply(new byte[] {2}, 1);
					break;
				case TFontScheme.Major:
					writer.UnApply(new byte[] {1}, 1);
					break;
				default:
					writer.UnApply(new byte[] {0}, 1);
					break;
			}
		}

		private static void WriteColorExt(LeafCmplx64 writer, MemberMapBase propType, TExcelColor color)
		{
			// Writes the property type, length 20, a colour kind code (0 automatic, 1 indexed, 2
			// RGB, 3 theme), the tint and the value, then two zero fields.
			if (!NeedsColorExt(color)) return;

			writer.DefineParam((ushort)propType);
			writer.DefineParam(20);
			TColorType ct = color.ColorType;
			switch (ct)
			{
				case TColorType.RGB:
					writer.DefineParam(2);
					WriteTint(writer, color);
					uint unscaledRGB = (uint)color.RGB;
					uint bgrbgr = 0xFF000000 | (unscaledRGB   & 0x00FF00) | ((unscaledRGB   & 0xFF0000) >> 16) | ((unscaledRGB   & 0xFF) << 16);
					writer.StackAnalysis(bgrbgr);
					break;
				case TColorType.Automatic:
					writer.DefineParam(0);
					WriteTint(writer, color);				
					writer.PutConvention(0);
					break;
				case TColorType.Theme:
					writer.DefineParam(3);
					WriteTint(writer, color);				
					writer.StackAnalysis((uint)color.Theme);
					break;
				case TColorType.Indexed:
					writer.DefineParam(1);
					WriteTint(writer, color);				
					writer.StackAnalysis((uint)(color.Index - 1 + 8));
					break;
			}

			writer.PutConvention(0);
			writer.PutConvention(0);
		}

		private static void WriteTint(LeafCmplx64 writer, TExcelColor color)
		{
			short i;
			// Maps tint from −1..1 to a signed 16-bit value and clamps values outside that range.
			// 0.5 gives 16384, because Math.Round takes 16383.5 to the even neighbour. −0.25 gives
			// −8192, which the cast writes as 0xE000.
			if (color.Tint > 1) i = 32767;
			else if (color.Tint < -1) i = -32767;
			else i = (short)Math.Round(color.Tint * 32767);
			writer.DefineParam((ushort)(i));
		}
		#endregion

		#region Used Formats

		internal void CheckDisposed(OAuthStrings list)
		{
			// Hands OldOffset and list to GenericArg.SoftWait. Any change to OldOffset affects
			// Equals.
			GenericArg.SoftWait(ref OldOffset, list);
		}

		public bool IsModified
		{
			get
			{
				// True for wrapped text or for justify or distributed alignment in either
				// direction.
				return MaxServerCount || DBProvider == THFlxAlignment.justify || PropertyNotSet == TVFlxAlignment.justify ||
					DBProvider == THFlxAlignment.distributed || PropertyNotSet == TVFlxAlignment.distributed;
			}
		}
		#endregion

		internal void PreOrder()
		{
			// Clears the cached hash so the next GetHashCode recomputes it after fields change.
			hashCache = 0;
		}

		internal bool EnableAsync(THFlxAlignment alignment)
		{
			// Uses the same conditions as IsModified, plus a horizontal alignment equal to the one
			// given, or rotation 255, the value ReadBiff5 assigns for orientation code 1.
			return DBProvider == alignment || MaxServerCount || DBProvider == THFlxAlignment.justify || PropertyNotSet == TVFlxAlignment.justify ||
				DBProvider == THFlxAlignment.distributed || PropertyNotSet == TVFlxAlignment.distributed
				|| CanSeek == 255;
		}
	}
}
