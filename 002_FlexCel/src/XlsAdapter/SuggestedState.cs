/*
 * Converts between a conditional-format record held in the inherited TypeInfos byte array and a
 * Router3 object, in both directions. GetStackTrace reads the record from offset 12: kind,
 * operator, formula lengths, a formatting block, the formulas, flags, a 16-byte block, then
 * kind-specific extension data through ReadCfExData and its ReadXxx helpers. MvxWrap does the
 * reverse: it first totals the record size, returns only that size when calledFromFlxConverter is
 * set, and otherwise fills a new array in the same order. The WriteXxx helpers take a null data
 * array to mean measuring only. The same helpers run once to measure and once to write, so both
 * passes must advance the index by the same amounts.
 */
using System;
using System.Text;
using FlexCel.Core;
using FlexCel.XlsAdapter.Recalc;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Record wrapper whose raw bytes are read through the TypeInfos array inherited from
	/// TagsSample; each reader advances a shared index passed by ref.
	/// </summary>
	internal class SuggestedState: TagsSample
	{
		public SuggestedState(int recordId, byte[] recordData, ResolveResult headerInfo)
			: base(recordId, recordData, headerInfo)
		{

		}

		/// <summary>
		/// Builds a Router3 from the record, or returns null for TempDir and unknown kinds. Cell,
		/// expression and top-N kinds append an empty ToolBoxPad to dxfList and point at index
		/// FireTimestamp - 1, the last index below the bound MvxWrap checks against. The other
		/// kinds use -1 and get their own sub-object, filled later by ReadCfExData.
		/// </summary>
		internal Router3 GetStackTrace(SimpleVaryBy dxfList, MapObservable styleMap, FakeResolver globals, WebPair cellContext, ExpandCssUrls parseOptions)
		{
			// The reading position starts at 12, the same offset where MvxWrap starts writing the
			// kind byte.
			int i = 12;
			LinearStraight type = (LinearStraight)TypeInfos[i]; ++i;
			TConditionType conditionType = (TConditionType)TypeInfos[i]; ++i;
			// RemoveTrigger reads a two-byte value, which is why every call is followed by i += 2.
			int len1 = RemoveTrigger(i); i += 2;
			int len2 = RemoveTrigger(i); i += 2;

			Router3 t = null;
			switch (type)
			{
				case LinearStraight.TempDir:
					return null;
				case LinearStraight.TableNotFound:
					dxfList.Method1(new ToolBoxPad());
					// Only the cell-value kind keeps the operator byte; MvxWrap writes it back
					// only for this kind.
					t = new Router3(TConditionalFormatKind.CellIs, "", dxfList.FireTimestamp - 1, 0, true) {OpenFoldings = conditionType};
					break;
				case LinearStraight.FlushLocker:
					dxfList.Method1(new ToolBoxPad());
					t = new Router3(TConditionalFormatKind.Expression, "", dxfList.FireTimestamp - 1, 0, true);
					break;
				case LinearStraight.BuildClient:
					dxfList.Method1(new ToolBoxPad());
					t = new Router3(TConditionalFormatKind.TopN, "", dxfList.FireTimestamp - 1, 0, true);
					break;
				case LinearStraight.DarkResource:
					t = new Router3(TConditionalFormatKind.ColorScale, "", -1, 0, true) {SeqNoComparer = new Promise()};
					break;
				case LinearStraight.WTimeout:
					t = new Router3(TConditionalFormatKind.DataBar, "", -1, 0, true) {TheFolder = new Assign()};
					break;
				case LinearStraight.WordStart:
					t = new Router3(TConditionalFormatKind.IconSet, "", -1, 0, true) {Percentile = new Sensor()};
					break;
				default:
					return null;
			}


			if (t == null) return null;
			// Reads the formatting block into t, moving i past it by ref.
			HttpSend.GetXmlRoot(styleMap, TypeInfos, t, ref i, dxfList);

			// A zero len1 means no first formula; otherwise len1 bytes are parsed as one.
			t.General = len1 == 0 ? null : new FileInput().EscapeSlash(globals, -1, -1, TypeInfos, i, len1, true, cellContext);
			i += len1;

			t.UserDocument = null;
			if (len2 > 0)
			{
				t.UserDocument = new FileInput().EscapeSlash(globals, -1, -1, TypeInfos, i, len2, true, cellContext);
				i += len2;
			}

			// A third length follows the formulas; when positive it replaces General. MvxWrap's
			// vmlFormat branch writes zero leading lengths and puts the formula here, so a record
			// with len1 = 0 and len3 = 10 still yields General.
			int len3 = RemoveTrigger(i); i += 2;
			if (len3 > 0)
			{
				t.General = new FileInput().EscapeSlash(globals, -1, -1, TypeInfos, i, len3, true, cellContext);
				i += len3;
			}

			// Bit 0x02 of the flag byte; MvxWrap always sets bit 0x01 and adds 0x02 from
			// PreviousCount.
			t.PreviousCount = (TypeInfos[i] & 0x02) != 0; ++i;

			t.WindowsRuntime = RemoveTrigger(i); i += 2;

			ImageMetadata maxOrder = (ImageMetadata)RemoveTrigger(i); i += 2;

			// The next byte is the length of a following block; only when it is 0x10 (16 bytes, as
			// MvxWrap writes) is the block decoded, but it is skipped by its stated length either
			// way.
			if (TypeInfos[i] == 0x10)
			{
				HttpSend.ArrayOrder(TypeInfos, t, maxOrder, i + 1);
			}
			i += 1 + TypeInfos[i];

			// Extension data is optional: a record that ends here keeps the defaults set above.
			if (i < TypeInfos.Length)
				ReadCfExData(type, t, ref i, globals, cellContext, parseOptions);

			return t;
		}

		/// <summary>
		/// Reads the trailing kind-specific block, matching byte for byte what WriteColorScale,
		/// WriteDataBar, WriteTopN and WriteIconSet emit; cell and expression kinds have none.
		/// </summary>
		private void ReadCfExData(LinearStraight type, Router3 t, ref int i, FakeResolver globals, WebPair cellContext, ExpandCssUrls parseOptions)
		{
			switch (type)
			{
				case LinearStraight.DarkResource:
					// Skips three leading bytes; the count byte then read is followed by a second
					// count and a flag byte, which the next i += 3 passes over.
					i += 3;
					int l1 = TypeInfos[i]; i += 3;
					ReadColorScaleCfvos(l1, t.SeqNoComparer.WordSpan.MinBackoff, ref i, globals, cellContext, parseOptions);
					ReadColorScaleColors(l1, t.SeqNoComparer.WordSpan.Nickname, ref i);
					return;
				case LinearStraight.WTimeout:
					// After three skipped bytes comes a flag byte: bit 0x01 set means
					// right-to-left, and bit 0x02 clear makes Classtype true, the inverse of what
					// WriteDataBar encodes.
					i += 3;
					if ((TypeInfos[i] & 0x01) == 0)
						t.TheFolder.GitTokenRoot = TDataBarDirection.Context;
					else
						t.TheFolder.GitTokenRoot = TDataBarDirection.RightToLeft;
					t.TheFolder.Classtype = (TypeInfos[i] & 0x02) == 0;
					++i; 
					t.TheFolder.Shared = TypeInfos[i]; ++i;
					t.TheFolder.CaretDisplay = TypeInfos[i]; ++i;
					// The color occupies 16 bytes laid out as WriteColor writes them: a 4-byte
					// type at i, a 4-byte value at i + 4, and an 8-byte tint at i + 8.
					t.TheFolder.Implementing.FillColor = TExcelColor.WriteValue(TypeInfos, i, i + 8, i + 4, i + 4, false);
					i += 16;
					// Exactly two cfvos are read here, while WriteDataBar writes as many as
					// InnerInvoke holds.
					t.TheFolder.InnerInvoke.MakeSafe(ReadCfvo(ref i, globals, cellContext, parseOptions));
					t.TheFolder.InnerInvoke.MakeSafe(ReadCfvo(ref i, globals, cellContext, parseOptions));
					// These four settings are not read from the record; every data bar read from
					// it gets the same fixed values.
					t.TheFolder.ShuttingDown = true;
					t.TheFolder.InvertColors = true;
					t.TheFolder.TheHttpContext = true;
					t.TheFolder.OutIdx = TDataBarAxisPosition.None;
					return;
				case LinearStraight.BuildClient:
					// Traced against WriteTopN: the first two bytes hold 0x04 and a zero, so l2 =
					// 4; the flags sit at original offset + 3, Markers at + 4, and i ends 6 bytes
					// on.
					int l2 = RemoveTrigger(i); i += 2;
					// CurrentEncoder is true when bit 0x01 is clear; DarkGrayBrush follows bit
					// 0x02.
					t.CurrentEncoder = (TypeInfos[i + 1] & 0x01) == 0;
					t.DarkGrayBrush = (TypeInfos[i + 1] & 0x02) != 0;
					t.Markers = RemoveTrigger(i + 2);
					i += l2;
					return;
				case LinearStraight.WordStart:
					// The cfvo count sits three bytes in, matching WriteIconSet's three skipped
					// bytes before the count.
					int l3 = TypeInfos[i + 3];
					i += 4;
					// The stored icon set byte is one less than the enum value; WriteIconSet
					// subtracts one and clamps at zero, so byte 2 reads back as enum value 3.
					t.Percentile.Velocity = (TCondFmtIconSet)(TypeInfos[i] + 1); ++i;
					t.Percentile.DwHighDateTime = (TypeInfos[i] & 0x01) == 0;
					t.Percentile.FirstChance = (TypeInfos[i] & 0x04) != 0;
					++i;
					ReadIconSetCfvos(l3, t.Percentile.EnumScope, ref i, globals, cellContext, parseOptions);
					return;
			}
		}

		/// <summary>
		/// Each color-scale cfvo is followed by an 8-byte tint that is skipped on reading, since
		/// WriteColorScale derives tints from the position.
		/// </summary>
		private void ReadColorScaleCfvos(int colorCount, ScopeFixture cfvos, ref int i, FakeResolver globals, WebPair cellContext, ExpandCssUrls parseOptions)
		{
			for (int n = 0; n < colorCount; n++)
			{
				cfvos.MakeSafe(ReadCfvo(ref i, globals, cellContext, parseOptions));
				i += 8;
			}
		}

		/// <summary>
		/// Colors come after all cfvos, each preceded by an 8-byte tint and taking 16 bytes itself,
		/// 24 bytes per color as WriteColorScale counts.
		/// </summary>
		private void ReadColorScaleColors(int colorCount, TConditionalFormatColorList colors, ref int i)
		{
			for (int n = 0; n < colorCount; n++)
			{
				i += 8;
				colors.Add(TExcelColor.WriteValue(TypeInfos, i, i + 8, i + 4, i + 4, false));
				i += 16;
			}
		}

		private void ReadIconSetCfvos(int cfvoCount, ScopeFixture cfvos, ref int i, FakeResolver globals, WebPair cellContext, ExpandCssUrls parseOptions)
		{
			for (int n = 0; n < cfvoCount; n++)
			{
				cfvos.MakeSafe(ReadCfvo(ref i, globals, cellContext, parseOptions));
				// OptionalValue - 1 is the entry MakeSafe just added; the byte after the cfvo is 1
				// when VerFEMinor was set, and it plus four more bytes are skipped.
				cfvos[cfvos.OptionalValue-1].VerFEMinor = TypeInfos[i] == 1;
				i += 5;
			}
		}

		/// <summary>
		/// Reads one threshold: a type byte, a two-byte formula length, then either that many
		/// formula bytes or, for types other than Min and Max, an 8-byte double wrapped as a
		/// one-token formula. GetCfvoType never yields AutoMin or AutoMax, so from a record only
		/// Min and Max carry no value.
		/// </summary>
		private PaletteManager ReadCfvo(ref int i, FakeResolver globals, WebPair cellContext, ExpandCssUrls parseOptions)
		{
			TCfvoType type = GetCfvoType(TypeInfos[i]); ++i;
			DateFormat formula = null;
			int len = RemoveTrigger(i); i += 2;
			if (len > 0)
			{
				FileInput parser = new FileInput();
				parser.TogglePause(parseOptions);
				formula = parser.EscapeSlash(globals, -1, -1, TypeInfos, i, len, false, cellContext);
				i += len;
			}
			else if (type == TCfvoType.Min || type == TCfvoType.Max || type == TCfvoType.AutoMin || type == TCfvoType.AutoMax)
			{
			}
			else
			{
				double val = BitConverter.ToDouble(TypeInfos, i);
				formula = new DateFormat(new Nominator[] { new Something(val) });
				i += 8;

			}
			// The greater-or-equal flag is not stored in these bytes, so every cfvo read here gets
			// true.
			bool gte = true;

			bool formulaParens = formula != null && JobWrapper.MoreParens(formula, false);
			return new PaletteManager(gte, type, formula, formulaParens);
		}

		/// <summary>
		/// Maps the record's cfvo code to TCfvoType; any code not listed, 6 included, becomes Num.
		/// </summary>
		private TCfvoType GetCfvoType(byte biffType)
		{
			switch (biffType)
            {
				case 1: return TCfvoType.Num;
				case 2: return TCfvoType.Min;
				case 3: return TCfvoType.Max;
				case 4: return TCfvoType.Percent;
				case 5: return TCfvoType.Percentile;
				case 7: return TCfvoType.Formula;
				default: return TCfvoType.Num;
            }
		}

		/// <summary>
		/// Returns the encoded record, or null with only cfSize set when calledFromFlxConverter is
		/// true. cfSize counts the formulas, 18 header bytes (12 leading, kind, operator, two
		/// lengths), the formatting block, 2 for the third length, 6 for flag byte, two 16-bit
		/// values and the 0x10 length byte, 16 for that block, and the measured extension data.
		/// </summary>
		public static byte[] MvxWrap(WebPair cellContext, SimpleVaryBy dxfList, Router3 cf, UpdateOption cellRanges, FakeResolver globals, IFlexCelPalette palette, bool calledFromFlxConverter, out int cfSize)
		{
			cfSize = 0;

			byte[] cfFirst = null;
			byte[] cfSecond = null;
			int len1 = 0;
			int len2 = 0;
			
			// Cell-value rules store both operand formulas; other kinds get one expression from
			// the first range, except top-N, which has none.
			if (cf.Operator == TConditionalFormatKind.CellIs)
			{
				if (cf.General != null)
					cfFirst = ZoomBlurData.IsSimpleWord(globals, cf.General, GraphVizEdge.AlphaChannel, out len1);
				if (cf.UserDocument != null)
					cfSecond = ZoomBlurData.IsSimpleWord(globals, cf.UserDocument, GraphVizEdge.AlphaChannel, out len2);
			}
			else
			{
				DateFormat formExpression = null;
				if (cf.Operator != TConditionalFormatKind.TopN)
					formExpression = FindByCommand.GetPixelSize(cf, cellContext, cellRanges[0]);

				if (formExpression != null)
					cfFirst = ZoomBlurData.IsSimpleWord(globals, formExpression, GraphVizEdge.AlphaChannel, out len1);
			}

			ToolBoxPad fmt = null;
			bool diffDxf = false;
            bool txtDxf = false;
            bool numDxf = false;
            bool diffAlign = false;

            // A format block is encoded only when TYPEDBYREF is a valid index into dxfList;
            // otherwise fmt stays null and all four flags stay false.
            if (cf.TYPEDBYREF >= 0 && cf.TYPEDBYREF < dxfList.FireTimestamp)
			{
				fmt = dxfList[cf.TYPEDBYREF];
				diffDxf = fmt.Writable != null;
                txtDxf = (fmt.ButtonReset != null) && !fmt.ButtonReset.IsEmpty;
                numDxf = (fmt.Schema != null) && !fmt.Schema.IsEmpty;
                diffAlign = !fmt.InlineField.IsEmpty;
            }

			int rgbSize = 0;
			
			if (cfFirst != null) cfSize = cfSize + cfFirst.Length;
			if (cfSecond != null) cfSize = cfSize + cfSecond.Length;

			// Fixed part sizes: 118 bytes when ButtonReset is present and not empty, 8 for Schema,
			// 4 for alignment, and a font part sized by FontDxfSize.
			if (diffDxf) rgbSize += FontDxfSize(fmt);
            if (txtDxf) rgbSize += 118;
            if (numDxf) rgbSize += 8;
            if (diffAlign) rgbSize += 4;

            // LookupLabel receives fmt even when it is null and returns the final block size that
            // ReadPointers is later given.
            rgbSize = HttpSend.LookupLabel(fmt, rgbSize);

			// WriteCfExData with a null array only measures, so this call adds the extension size
			// without writing.
			cfSize = cfSize + 18 + rgbSize + 2 + 6 + 16 + WriteCfExData(globals, cf, null, 0);
			
			if (calledFromFlxConverter) return null;

			byte[] data = new byte[cfSize];
			{
                // Writes the two-byte value 2170 at offset 0; the bytes up to offset 12 are left
                // zero.
                OpenInput.NewOid(data, 0, 2170);

				int pos = 12;
				data[pos] = (byte)FromFlexCelCondition(cf.Operator); ++pos;
				if (cf.Operator == TConditionalFormatKind.CellIs)
				{
					data[pos] = (byte)cf.OpenFoldings;
				}
				++pos;
				

				// In the vmlFormat layout the two leading lengths stay zero, the second formula is
				// not copied, and len1 goes into the third-length slot after the formatting block,
				// where GetStackTrace reads it as len3.
				bool vmlFormat = cf.ReadSemantics();
				if (cfFirst != null && !vmlFormat)
				{
                    OpenInput.NewOid(data, pos, len1);
				}
				pos += 2;
				if (cfSecond != null  && !vmlFormat)
				{
                    OpenInput.NewOid(data, pos, len2);
				}
				pos += 2;
				
				// ReadPointers writes the formatting block and returns the position after it.
				pos = HttpSend.ReadPointers(palette, fmt, diffDxf, txtDxf, numDxf, diffAlign, rgbSize, data, pos);

				if (vmlFormat)
				{
                    OpenInput.NewOid(data, pos, len1);
					pos += 2;
				}
				if (cfFirst != null)
				{
					Array.Copy(cfFirst, 0, data, pos, cfFirst.Length);
					pos += cfFirst.Length;
				}

				if (cfSecond != null && !vmlFormat)
				{
					Array.Copy(cfSecond, 0, data, pos, cfSecond.Length);
					pos += cfSecond.Length;
				}

				// Leaves the zero third length that the 2 bytes in cfSize account for; the
				// vmlFormat branch already used those 2 bytes.
				if (!vmlFormat)
                    pos += 2;

				byte flags = cf.PreviousCount && !vmlFormat ? (byte)0x02 : (byte)0;

				// Bit 0x01 is always set; 0x02 carries PreviousCount outside the vmlFormat layout.
				data[pos] = (byte)(1 | flags); pos++;

                OpenInput.NewOid(data, pos, cf.WindowsRuntime);
				pos += 2;

				ImageMetadata maxOrder = HttpSend.FromComponents(cf);
                OpenInput.NewOid(data, pos, (int)maxOrder);
				pos += 2;

				// Length byte 0x10 and then 16 bytes, the block GetStackTrace decodes only when it
				// sees 0x10.
				data[pos] = 0x10; pos++;
				HttpSend.IEnumToArray(cf, maxOrder, data, pos); 
				pos += 16;

				// The same helper that measured the extension now writes it at pos.
				pos += WriteCfExData(globals, cf, data, pos);
			}
			return data;
		}


		/// <summary>
		/// A format for which CheckComImport holds takes 2 bytes; otherwise 2 plus the size
		/// CacheHelpers reports for its Writable part.
		/// </summary>
		private static int FontDxfSize(ToolBoxPad format)
		{
            if (FindByCommand.CheckComImport(format))
                return 2;

            CacheHelpers helper = new CacheHelpers(PpidGeneration.Personal, format.Writable.IsCacheValid, null, false);
			return 2 + helper.TranslatedAdd();
		}


		/// <summary>
		/// Inverse of the kind mapping in GetStackTrace; unknown kinds are written as expression
		/// rules.
		/// </summary>
		private static LinearStraight FromFlexCelCondition(TConditionalFormatKind t)
		{
			switch (t)
			{
				case TConditionalFormatKind.Expression:
					return LinearStraight.FlushLocker;
				case TConditionalFormatKind.CellIs:
					return LinearStraight.TableNotFound;
				case TConditionalFormatKind.ColorScale:
					return LinearStraight.DarkResource;
				case TConditionalFormatKind.DataBar:
					return LinearStraight.WTimeout;
				case TConditionalFormatKind.IconSet:
					return LinearStraight.WordStart;
				case TConditionalFormatKind.TopN:
					return LinearStraight.BuildClient;
				default:
					return LinearStraight.FlushLocker;
			}
		}


		/// <summary>
		/// Dispatches on the kind; a null data array means measure only. Cell and expression kinds
		/// have no extension and return 0.
		/// </summary>
		private static int WriteCfExData(FakeResolver globals, Router3 cf, byte[] data, int i)
		{
			switch (cf.Operator)
			{
				case TConditionalFormatKind.ColorScale:
					return WriteColorScale(globals, cf, data, ref i);
				case TConditionalFormatKind.DataBar:
					return WriteDataBar(globals, cf, data, ref i);
				case TConditionalFormatKind.IconSet:
					return WriteIconSet(globals, cf, data, ref i);
				case TConditionalFormatKind.TopN:
					return WriteTopN(cf, data, ref i);
				default:
					return 0;
			}
		}

        /// <summary>
        /// Returns 0 when there is no color-scale object. The header is three skipped bytes, the
        /// color count written twice and 0x03. Each cfvo gets a tint of j / (count - 1), so three
        /// colors get 0, 0.5 and 1.0.
        /// </summary>
        private static int WriteColorScale(FakeResolver globals, Router3 cf, byte[] data, ref int index)
		{
			if (cf.SeqNoComparer == null) return 0;
			int savedIndex = index;

			int colorsSize = cf.SeqNoComparer.WordSpan.Nickname.Count;
			const int colorSize = 24;

			if (data != null)
			{
                index = index + 3;
				data[index] = (byte)colorsSize; ++index; //Max
				data[index] = (byte)colorsSize; ++index; //Real
				data[index] = 0x03; ++index; //Colored
			}
			else
				index += 6;

			for (int j = 0; j < colorsSize; j++)
			{
                WriteCfvo(globals, cf.SeqNoComparer.WordSpan.MinBackoff[j], data, ref index);
				//Tint
				byte[] tint = BitConverter.GetBytes(((double)j / (colorsSize - 1)));
				if (data != null)
					Array.Copy(tint, 0, data, index, tint.Length);
				index += 8;
			}

			// In measuring mode the colors are not walked: each adds a fixed 24 bytes, an 8-byte
			// tint plus a 16-byte WriteColor entry.
			if (data == null) return index - savedIndex + colorsSize * colorSize;
			
			//Write colors after cfvos.
            for (int j = 0; j < colorsSize; j++)
			{
				//Tint
				byte[] tint = BitConverter.GetBytes(((double)j / (colorsSize - 1)));
				Array.Copy(tint, 0, data, index, tint.Length);
                index = index + 8;

                WriteColor(cf.SeqNoComparer.WordSpan.Nickname[j], data, ref index);
			}

			return index - savedIndex;
		}

        /// <summary>
        /// Header of 22 bytes: three skipped, flags, Shared, CaretDisplay and a 16-byte fill color;
        /// then every cfvo in InnerInvoke.
        /// </summary>
        private static int WriteDataBar(FakeResolver globals, Router3 cf, byte[] data, ref int index)
		{
			if (cf.TheFolder == null) return 0;
			int savedIndex = index;

			if (data != null)
			{
                index = index + 3;
				// Flag bit 0x01 marks right-to-left; 0x02 is set when Classtype is false, the
				// inverse of the reading side.
				byte flags1 = cf.TheFolder.GitTokenRoot == TDataBarDirection.RightToLeft ? (byte)0x01 : (byte)0;
				byte flags2 = cf.TheFolder.Classtype ? (byte)0x0 : (byte)0x02;

                data[index] = (byte)(flags1 | flags2); ++index;
                data[index] = (byte)cf.TheFolder.Shared; ++index;
                data[index] = (byte)cf.TheFolder.CaretDisplay; ++index;
                WriteColor(cf.TheFolder.Implementing.FillColor, data, ref index);
			}
			else
				index += 22;


			for (int j = 0; j < cf.TheFolder.InnerInvoke.OptionalValue; j++)
			{
				WriteCfvo(globals, cf.TheFolder.InnerInvoke[j], data, ref index);
			}
			return index - savedIndex;
		}

        /// <summary>
        /// Header of six bytes: three skipped, cfvo count, icon set byte and flags; each cfvo is
        /// followed by five bytes whose first is 1 when VerFEMinor is set.
        /// </summary>
        private static int WriteIconSet(FakeResolver globals, Router3 cf, byte[] data, ref int index)
        {
            if (cf.Percentile == null) return 0;
            int savedIndex = index;

            if (data != null)
            {
                index += 3;
                data[index] = (byte)cf.Percentile.EnumScope.OptionalValue; ++index;
                int icon = (int)cf.Percentile.Velocity - 1;
                // Stores the enum value minus one, clamped so a zero value still yields byte 0.
                if (icon < 0) icon = 0;
                data[index] = (byte)icon; ++index;

                byte flags1 = cf.Percentile.DwHighDateTime ? (byte)0 : (byte)0x01;
                byte flags2 = cf.Percentile.FirstChance ? (byte)0x04 : (byte)0;

                data[index] = (byte)(flags1 | flags2); ++index;
            }
            else
                index += 6;

            for (int j = 0; j < cf.Percentile.EnumScope.OptionalValue; j++)
            {
                WriteCfvo(globals, cf.Percentile.EnumScope[j], data, ref index);
                
                if (data != null && cf.Percentile.EnumScope[j].VerFEMinor)
                    data[index] = 1;
                index += 5;
            }
            return index - savedIndex;
            
        }

		/// <summary>
		/// Always six bytes: 0x04 at the start, flags at + 3, Markers at + 4; bit 0x01 is set when
		/// CurrentEncoder is false.
		/// </summary>
		private static int WriteTopN(Router3 cf, byte[] data, ref int index)
        {
            if (data != null)
            {
                data[index] = 0x04;
                byte flags = cf.CurrentEncoder ? (byte)0 : (byte)0x01;
                byte flags2 = cf.DarkGrayBrush ? (byte)0x02 : (byte)0;

                data[index + 3] = (byte)(flags | flags2);

                OpenInput.NewOid(data, index + 4, cf.Markers);
            }
            index = index + 6;
            
            return 6;
        }

		/// <summary>
		/// Writes a type byte and two-byte length, then the value. Min, Max and the auto types get
		/// length 0 and nothing more, as does a missing formula. A one-token numeric formula is
		/// written as length 0 plus its 8-byte double; anything else as encoded formula bytes.
		/// </summary>
		private static void WriteCfvo(FakeResolver globals, PaletteManager cfvo, byte[] data, ref int index)
		{
			if (data != null)
				data[index] = GetBiffCfvoType(cfvo.AlreadyUsed);

			++index;

			switch (cfvo.AlreadyUsed)
			{
				case TCfvoType.Min:
				case TCfvoType.Max:
				case TCfvoType.AutoMin:
				case TCfvoType.AutoMax:
					if (data != null)
                        OpenInput.NewOid(data, index, 0);
					index += 2;
					return;
			}

			if (cfvo.AdditionalArgs == null)
			{
				if (data != null)
                    OpenInput.NewOid(data, index, 0);
				index += 2;
				return;
			}

			if (cfvo.AdditionalArgs.SelectionLayer == 1)
            {
                SimpleFunction val = cfvo.AdditionalArgs.StartThread(0) as SimpleFunction;
                if (val != null) 
                {
                    if (data != null) 
                    {
                        OpenInput.NewOid(data, index, 0);
                        index += 2;
                        Array.Copy(BitConverter.GetBytes(val.ShortName()), 0, data, index, 2 * 4);
                        index += 2 * 4;
                    } 
                    else
                        index += 10;
                    return;
                }

                Something val2 = cfvo.AdditionalArgs.StartThread(0) as Something;
                if (val2 != null) 
                {
                    if (data != null) 
                    {
                        OpenInput.NewOid(data, index, 0);
                        index += 2;
                        Array.Copy(BitConverter.GetBytes(val2.BindTake()), 0, data, index, 2 * 4);
                        index += 2 * 4;
                    } 
                    else
                        index += 10;
                    return;
                }
            }
            int len;
            byte[] array = ZoomBlurData.IsSimpleWord(globals, cfvo.AdditionalArgs, GraphVizEdge.AlphaChannel, out len);
            if (data != null)
            {
                OpenInput.NewOid(data, index, len);
                index += 2;
                Array.Copy(array, 0, data, index, array.Length);
            } 
            else
                index += 2;
           // The formula bytes count in both modes, so measuring and writing advance equally.
           index = index + array.Length;
		}

		/// <summary>
		/// Inverse of GetCfvoType; the auto types and unknown values fall back to the Min or Max
		/// codes, so they read back as plain Min or Max.
		/// </summary>
		private static byte GetBiffCfvoType(TCfvoType t)
		{
			switch (t)
			{
				case TCfvoType.Num:
					return 0x01;
				case TCfvoType.Percent:
					return 0x04;
				case TCfvoType.Max:
					return 0x03;
				case TCfvoType.Min:
					return 0x02;
				case TCfvoType.Formula:
					return 0x07;
				case TCfvoType.Percentile:
					return 0x05;
				case TCfvoType.AutoMin:
					return GetBiffCfvoType(TCfvoType.Min);
				case TCfvoType.AutoMax:
					return GetBiffCfvoType(TCfvoType.Max);
				default:
					return GetBiffCfvoType(TCfvoType.Min);
			}
		}

		

		/// <summary>
		/// Writes 16 bytes: a 4-byte type code (RGB 2, automatic 0, theme 3, indexed 1), a 4-byte
		/// value and an 8-byte tint. Callers reach it only with a real array.
		/// </summary>
		private static void WriteColor(TExcelColor color, byte[] data, ref int index)
        {
            switch (color.ColorType) 
            {
                case TColorType.RGB:
                    WriteUInt32(2, data, ref index);
                    uint val3 = (uint)color.RGB;
                    // Swaps the low and high bytes and adds full alpha: 0x112233 becomes
                    // 0xFF332211.
                    WriteUInt32((0xFF000000u | ((val3 & 0xFF00u)) | ((val3 & 0xFF0000u) >> 16) | ((val3 & 0xFFu) << 16)), data, ref index);
                    break;
                case TColorType.Automatic:
                    WriteUInt32(0, data, ref index);                    
                    WriteUInt32(0, data, ref index);
                    break;
                case TColorType.Theme:
                    WriteUInt32(3, data, ref index);
                    WriteUInt32((uint)color.DoNotLog(), data, ref index);
                    break;
                case TColorType.Indexed:
                    WriteUInt32(1, data, ref index);   
                    
                    int val2 = color.GivenName;
                    // Index values outside 8 to 63 are written as 127.
                    if (val2 < 8 || val2 > 63) val2 = 127;
                    WriteUInt32((uint)val2, data, ref index);

                    break;
                default:
                    MapReader.JobsPaused(XlsErr.ErrExcelInvalid);
                    break;
            }
            //Tint
            Array.Copy(BitConverter.GetBytes(color.Tint), 0, data, index, 8);
            index = index + 8;
        }

		/// <summary>
		/// Writes value as four bytes at index through VerifyString and moves index past them.
		/// </summary>
		private static void WriteUInt32(uint value, byte[] data, ref int index)
        {
            OpenInput.VerifyString(data, index, value);
            index = index + 4;
        }
	}

	/// <summary>
	/// Record wrapper with only a constructor that passes its arguments to ModelWithGuid.
	/// </summary>
	internal class RevertsSample: ModelWithGuid
	{
		internal RevertsSample(int recordId, byte[] recordData, ResolveResult headerInfo)
			: base(recordId, recordData, headerInfo)
		{
		}
	}
}
