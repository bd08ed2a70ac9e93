/*
 * Reads and writes a conditional formatting rule record whose body starts at byte 12 of the record
 * data. AddAll walks the bytes in order: rule type and comparison, two formula lengths, the
 * formatting block through NanoContainer.CanDrop, the formulas, flags and priority, then
 * kind-specific rule data through ReadRuleData and its helpers. TestFeeze builds the same layout
 * from a ChannelCurve. Writing uses two passes: WriteRuleData and each Write helper first run with
 * a null buffer to measure, then with the real buffer, so each helper must move pos by the same
 * amount in both passes.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using System.Resources;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Drawing.Imaging;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
	///<summary>
	///5.26.1 CF12 – Conditional Formatting RuleExtensions
	///This record specifies rule properties for conditional formatting rules added to a sheet through X14 extension in an Office Open XML file
	///</summary>
	internal class MasterInfo: InPlaceControl
	{
		#region Constructors
		public MasterInfo(int id, byte[] data, Facebook cFile): base(id, data, cFile){}
		#endregion

		#region Methods
		/// <summary>
		/// Builds a ChannelCurve from the record bytes, or returns null for IndexRebuild and for
		/// any type not listed. CellIs, Expression and TopN rules first hand a new WriteCommit to
		/// cfList and take cfList.PropertyList - 1 as their index; color scales, data bars and icon
		/// sets take -1 and get their own settings object instead.
		/// </summary>
		internal ChannelCurve AddAll(MemberAccess cfList, ArrayShape fontList, MvxTraceLevel sheet, FlexCel.Core.TypeRankPair nameTables, IndexEventArgs parseContext)
		{
			// Bytes 12 and 13 hold the rule type and comparison; bytes 14-15 and 16-17 hold the
			// lengths of the first and second formula, two bytes each.
			int pos = 12;

			AboutDialog TemplType = (AboutDialog)IsWarnEnabled[pos];
			pos++;

			TConditionType rt = (TConditionType)IsWarnEnabled[pos];
			pos++;

			int cf1Len = ProcessConnect(pos);
			pos += 2;

			int cf2Len = ProcessConnect(pos);
			pos += 2;

			ChannelCurve cf = null;

			switch (TemplType)
			{
				case AboutDialog.IndexRebuild:
					return null;
				case AboutDialog.SegCod:
					cfList.IListRemoveAt(new WriteCommit());
					cf = new ChannelCurve(TConditionalFormatKind.CellIs, string.Empty, cfList.PropertyList - 1, 0, true);
					// Only CellIs rules keep the comparison from byte 13; TestFeeze likewise fills
					// that byte only for CellIs.
					cf.Prepayment = rt;
					break;
				case AboutDialog.Negative:
					cfList.IListRemoveAt(new WriteCommit());
					cf = new ChannelCurve(TConditionalFormatKind.Expression, string.Empty, cfList.PropertyList - 1, 0, true);
					break;
				case AboutDialog.NavPage3:
					cfList.IListRemoveAt(new WriteCommit());
					cf= new ChannelCurve(TConditionalFormatKind.TopN, string.Empty, cfList.PropertyList - 1, 0, true);
					break;
				case AboutDialog.T2CommitPos:
					cf = new ChannelCurve(TConditionalFormatKind.ColorScale, string.Empty, -1, 0, true);
					cf.LPTStr = new ProxyData();
					break;
				case AboutDialog.KeptRecords:
					cf = new ChannelCurve(TConditionalFormatKind.DataBar, string.Empty, -1, 0, true);
					cf.RandomGuid = new FlexCel.Core.FakePolicy3();
					break;
				case AboutDialog.Callbacks:
					cf = new ChannelCurve(TConditionalFormatKind.IconSet, String.Empty, -1, 0, true);
					cf.HandoffPending = new GreenFunction();
					break;	
				default:
					return null;
			}

			if (cf == null) return null;

			// CanDrop reads the formatting block after the header and moves pos past it, so the
			// formulas start where it leaves pos.
			NanoContainer.CanDrop(fontList, IsWarnEnabled, cf, ref pos, cfList);

			BuildConfig cxg = new BuildConfig();
			// A zero length leaves Convertor null. Example: cf1Len 5 and cf2Len 0 parse the five
			// bytes at pos and leave MediaElement null.
			cf.Convertor = cf1Len == 0 ? null : cxg.TestMix(sheet, -1, -1, IsWarnEnabled, pos, cf1Len, true, nameTables);
			pos += cf1Len;
			cf.MediaElement = null;
			if (cf2Len > 0)
			{
				BuildConfig cyg = new BuildConfig();
				cf.MediaElement = cyg.TestMix(sheet, -1, -1, IsWarnEnabled, pos, cf2Len, true, nameTables);
				pos += cf2Len;
			}

			// A further two-byte length follows the formulas, and a nonzero value replaces
			// Convertor with the formula after it. When cf.ForType() is true, TestFeeze writes
			// zeros in bytes 14-17 and puts the first formula here, so this slot is how such rules
			// get it back.
			int priority = ProcessConnect(pos);
			pos +=2;
			if (priority > 0)
			{
				BuildConfig cfg = new BuildConfig();
				cf.Convertor = cfg.TestMix(sheet, -1, -1, IsWarnEnabled, pos, priority, true, nameTables);
				pos += priority;
			}

			// Bit 0x02 of this byte sets TailBits; TestFeeze writes the byte as 1 plus that bit.
			cf.TailBits = (IsWarnEnabled[pos] & 2) != 0;
			pos++;

			cf.FakeDnsCmd = ProcessConnect(pos);
			pos += 2;

			DockBarItem stopIfTrue = (DockBarItem)ProcessConnect(pos);
			pos += 2;

			// A length byte follows, and when it is 16 ForService reads the 16 bytes after it. In
			// both cases pos skips the length byte and as many bytes as it states, so blocks of
			// other sizes are stepped over unread.
			if (IsWarnEnabled[pos] == 16)
			{
				NanoContainer.ForService(IsWarnEnabled, cf, stopIfTrue, pos + 1);
			}

			pos += 1 + IsWarnEnabled[pos];

			// Rule data is optional; a record that ends here keeps the defaults set in the switch.
			if (pos < IsWarnEnabled.Length)
				ReadRuleData(TemplType, cf, ref pos, sheet, nameTables, parseContext);
			
			return cf;
		}


		/// <summary>
		/// Reads the kind-specific block at pos and mirrors the matching Write helper; CellIs and
		/// Expression rules have no block.
		/// </summary>
		private void ReadRuleData(AboutDialog cfType, ChannelCurve cf, ref int pos, MvxTraceLevel sheet, FlexCel.Core.TypeRankPair nameTables, IndexEventArgs parseContext)
		{
			switch (cfType)
			{
				case AboutDialog.T2CommitPos:
					// Skips three bytes and reads the color count. It then skips that byte and two
					// more, which WriteColorScale fills with the count again and the value 3.
					pos = pos + 3 ;
					int colorCount = IsWarnEnabled[pos];
					pos = pos + 3;

					// All thresholds come first, then all colors, in the order of the two loops in
					// WriteColorScale.
					ReadColorScale(colorCount, cf.LPTStr.FirstEvent.Chain, ref pos, sheet, nameTables, parseContext);
					ReadColorScaleIntervals(colorCount,cf.LPTStr.FirstEvent.CurrentScope, ref pos);
					return;
				case AboutDialog.KeptRecords:
					// After three skipped bytes, bit 0x01 of the flag byte selects RightToLeft and
					// a clear bit 0x02 sets ModFlags, the same encoding WriteDataBar uses.
					pos = pos + 3;
					if ((IsWarnEnabled[pos] & 1) == 0) 
						cf.RandomGuid.Timeoutable = TDataBarDirection.Context;
					else 
						cf.RandomGuid.Timeoutable = TDataBarDirection.RightToLeft;
					
					cf.RandomGuid.ModFlags =  (IsWarnEnabled[pos] & 2) == 0;
					pos++;
					cf.RandomGuid.Writers = IsWarnEnabled[pos];
					pos++;
					cf.RandomGuid.LogicalTime = IsWarnEnabled[pos];
					pos++;
					// The color spans 16 bytes, laid out as WriteColor writes them: a 4-byte kind,
					// a 4-byte value and an 8-byte tint.
					cf.RandomGuid.JobTitle.FillColor = (TExcelColor.AddActionFor(IsWarnEnabled, pos, pos + 8, pos + 4, pos + 4, false, -1));
					pos = pos + 16;
					// Exactly two thresholds are read, and the flags set after them are fixed
					// rather than read from the record.
					cf.RandomGuid.Pragma.GetStreamHead(ReadStatusConditionalFormat(ref pos, sheet, nameTables, parseContext));
					cf.RandomGuid.Pragma.GetStreamHead(ReadStatusConditionalFormat(ref pos, sheet, nameTables, parseContext));
					cf.RandomGuid.C0Table = true;
					cf.RandomGuid.CodeSettings = true;
					cf.RandomGuid.RedirectUrl = true;
					cf.RandomGuid.ReferenceStart = TDataBarAxisPosition.None;
					return;
				case AboutDialog.NavPage3:
					// The first two bytes give the block length, and pos jumps by that length
					// after the flags. For the block WriteAboveAverage writes, the length is 4, so
					// pos ends 6 bytes past the start.
					int formulaLen = ProcessConnect(pos);
					pos = pos + 2;
					// A clear bit 0x01 sets Prepared and bit 0x02 sets NoLock; ThreadId is read
					// from the two bytes after the flag byte.
					cf.Prepared = (IsWarnEnabled[pos + 1] & 1) == 0;
					cf.NoLock = (IsWarnEnabled[pos + 1] & 2) != 0;
					cf.ThreadId = ProcessConnect(pos + 2);
					pos = pos + formulaLen;
					return;
				case AboutDialog.Callbacks:
					// The icon count is the fourth byte. The next byte holds the icon set one
					// lower than its TCondFmtIconSet value, so a stored 0 gives value 1.
					int iconCount = IsWarnEnabled[pos + 3];
					pos = pos + 4;
					cf.HandoffPending.SentBytesTotal = (TCondFmtIconSet)(IsWarnEnabled[pos] + 1);
					pos++;

					// A clear bit 0x01 sets AuthKey and bit 0x04 sets Array1, as WriteIconSet
					// writes them.
					cf.HandoffPending.AuthKey = (IsWarnEnabled[pos] & 1) == 0;
					cf.HandoffPending.Array1 = (IsWarnEnabled[pos] & 4) != 0;
					pos++;

					ReadIconSet(iconCount, cf.HandoffPending.NoResponse, ref pos, sheet, nameTables, parseContext);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Each threshold is followed by an 8-byte double that is skipped here; WriteColorScale
		/// stores the threshold position there.
		/// </summary>
		private void ReadColorScale(int colorCount, MyRequestModel cfvo, ref int pos, MvxTraceLevel sheet, FlexCel.Core.TypeRankPair nameTables, IndexEventArgs parseContext)
		{
			for (int i = 0; i < colorCount; i++)
			{
				cfvo.GetStreamHead(ReadStatusConditionalFormat(ref pos, sheet, nameTables, parseContext));
				pos = pos + 8 ;
			}
		}


		/// <summary>
		/// Each entry spans 24 bytes: an 8-byte double that is skipped, then a 16-byte color.
		/// </summary>
		private void ReadColorScaleIntervals(int colorCount, FlexCel.Core.TConditionalFormatColorList color, ref int pos)
		{
			for (int i = 0; i < colorCount; i++)
			{
				pos = pos + 8;
				color.Add(TExcelColor.AddActionFor(IsWarnEnabled, pos , pos + 8, pos + 4, pos + 4, false, -1));
				pos = pos + 16;
			}
		}


		/// <summary>
		/// Each threshold is followed by five bytes. A first byte equal to 1 sets LicenseLines on
		/// the threshold just added.
		/// </summary>
		private void ReadIconSet(int iconCount, MyRequestModel cfvo, ref int pos, MvxTraceLevel sheet, FlexCel.Core.TypeRankPair nameTables, IndexEventArgs parseContext)
		{
			for (int i = 0; i < iconCount; i++)
			{
				cfvo.GetStreamHead(ReadStatusConditionalFormat(ref pos, sheet, nameTables, parseContext));
				cfvo[cfvo.TheImage - 1].LicenseLines = IsWarnEnabled[pos] == 1;
				pos = pos + 5;
			}
		}


		/// <summary>
		/// Reads a type byte and a two-byte formula length, then the formula when the length is
		/// nonzero. With length zero, every type except Min, Max, AutoMin and AutoMax stores an
		/// 8-byte double, which becomes a one-token expression; Min and Max store no value and keep
		/// null.
		/// </summary>
		private ActionManager ReadStatusConditionalFormat(ref int pos, MvxTraceLevel sheet, FlexCel.Core.TypeRankPair nameTables, IndexEventArgs parseContext)
		{
			TCfvoType cfvoType = GetCfvoType(IsWarnEnabled[pos]);
			pos++;

			MemberBookmark value = null;
			int formulaLen = ProcessConnect(pos);
			pos = pos + 2;

			if (formulaLen > 0)
			{
				BuildConfig s = new BuildConfig();
				s.ParseBarrier(parseContext);
				value = s.TestMix(sheet, -1, -1, IsWarnEnabled, pos, formulaLen, false, nameTables);
				pos = pos + formulaLen;
			} 
			else
			{
				if (cfvoType != TCfvoType.Min && cfvoType != TCfvoType.Max && cfvoType != TCfvoType.AutoMin && cfvoType != TCfvoType.AutoMax)
				{
					double val = BitConverter.ToDouble(IsWarnEnabled, pos);

					value = new MemberBookmark(new LeafUOct[] {new BaseContext(val) });
					pos = pos + 8;
				}
			}

			bool gte = true;
			// Only a non-null value is checked with TestSetByName, and the result is passed on as
			// hasIncorrectType.
			bool hasIncorrectType = value != null && TypeInfoSpecs.TestSetByName(value, false);
			return new ActionManager(gte, cfvoType, value, hasIncorrectType);
		}

		/// <summary>
		/// Any byte not listed, such as 0x06, is read as Num.
		/// </summary>
		private TCfvoType GetCfvoType(byte b)
		{
			switch (b)
			{
				case 0x01:
					return TCfvoType.Num;
				case 0x02:
					return TCfvoType.Min;
				case 0x03:
					return TCfvoType.Max;
				case 0x04:
					return TCfvoType.Percent;
				case 0x05:
					return TCfvoType.Percentile;
				case 0x07:
					return TCfvoType.Formula;
				default:
					return TCfvoType.Num;
			}
		}

		#region Writing
		/// <summary>
		/// Builds the full record for cf and returns its size in recordLen; when byRange is true it
		/// only computes the size and returns null. Formatting comes from the strings entry at
		/// cf.GetAgeButton when that index is in range; otherwise firstCf stays null and no
		/// optional formatting parts are counted.
		/// </summary>
		public static byte[] TestFeeze(FlexCel.Core.TypeRankPair xfToIDs, MemberAccess strings, ChannelCurve cf, LoggingLevel rgchFormatSettings, MvxTraceLevel sheet, IFlexCelPalette palette16, bool byRange, out int recordLen)
		{
			recordLen = 0;

			byte[] cf1 = null;
			byte[] cf2 = null;

			int cf1Len = 0;
			int cf2Len = 0;
            // CellIs rules write their own two formulas. Other kinds except TopN get one formula
            // from SomeSettings.GetNameForSize, and TopN writes none.
            if (cf.MachineKeyImpl == TConditionalFormatKind.CellIs)
            {
                if (cf.Convertor != null)
                    cf1 = MvxImageCache.MapAliases(sheet, cf.Convertor, HomeEndpoint.Tparams, out cf1Len);
                if (cf.MediaElement != null) 
                    cf2 = MvxImageCache.MapAliases(sheet, cf.MediaElement, HomeEndpoint.Tparams, out cf2Len);
            }
            else
            {
                MemberBookmark together = null;
                if (cf.MachineKeyImpl != TConditionalFormatKind.TopN)
                    together = SomeSettings.GetNameForSize(cf, xfToIDs, rgchFormatSettings[0]);

                if (together != null) cf1 = MvxImageCache.MapAliases(sheet, together, HomeEndpoint.Tparams, out cf1Len);
            }

			WriteCommit firstCf = null;
			bool hasIterativeFunction = false;
			bool hasCachedFunction = false;
			bool hasInitFunction = false;
			bool hasPreFunction = false;
			if (cf.GetAgeButton >= 0 && cf.GetAgeButton < strings.PropertyList)
			{
				firstCf = strings[cf.GetAgeButton];
				hasIterativeFunction = firstCf.IteratorScopes != null;
				hasCachedFunction = firstCf.BlankBuffer != null && !firstCf.BlankBuffer.IsEmpty;
				hasInitFunction = firstCf.Initial != null && !firstCf.Initial.IsEmpty;
				hasPreFunction = !firstCf.Folder.IsEmpty;
			}


			// extraLen is the size of the formatting block. It is built from the parts present in
			// firstCf, adjusted by NanoContainer.ToInts, and GetContructor writes it at that size.
			int extraLen = 0;
			if (cf1 != null) recordLen += cf1.Length;
			if (cf2 != null) recordLen += cf2.Length;

			if (hasIterativeFunction) extraLen += GetIterativeFunctionLength(firstCf);
			if (hasCachedFunction) extraLen += 118;
			if (hasInitFunction) extraLen += 8;
			if (hasPreFunction) extraLen += 4;

			extraLen = NanoContainer.ToInts(firstCf, extraLen);
			// 18 covers the 12-byte header, type, comparison and both formula lengths. 2 is the
			// later formula length. 6 is the flag byte, FakeDnsCmd, priority and the marker byte
			// 16. The final 16 is the block SetupName fills. A null buffer makes WriteRuleData
			// measure without writing.
			recordLen += 18 + extraLen + 2 + 6 + 16 + WriteRuleData(sheet, cf, null, 0);


			if (byRange) return null;

			byte[] ret = new byte[recordLen];
			FlexCel.Core.HexFixture.OnLeaveScript(ret, 0, 0x87A);				//Id
			
			int pos = 8 + 4;

			ret[pos] = (byte)GetCfType(cf.MachineKeyImpl);		//Type
			pos++;
			if (cf.MachineKeyImpl == TConditionalFormatKind.CellIs) 
				ret[pos] = (byte)(int)cf.Prepayment;
			pos++;

			// When ForType is true, bytes 14-17 stay zero and the first formula's length is
			// written after the formatting instead. The later pos += 2 runs only in the other
			// case, so both paths use the same number of bytes, and TailBits is written only in
			// the other case.
			bool requiresInvertedIf = cf.ForType();
			if (cf1 != null && !requiresInvertedIf)
				FlexCel.Core.HexFixture.OnLeaveScript(ret, pos, cf1Len);

			pos += 2;

			if (cf2 != null && !requiresInvertedIf)
				FlexCel.Core.HexFixture.OnLeaveScript(ret, pos, cf2Len);
			pos += 2;

			pos = NanoContainer.GetContructor(palette16, firstCf, hasIterativeFunction, hasCachedFunction, hasInitFunction, hasPreFunction, extraLen, ret, pos);

			if (requiresInvertedIf)
			{
				FlexCel.Core.HexFixture.OnLeaveScript(ret, pos, cf1Len);
				pos += 2;
			}

			if (cf1 != null)
			{
				Array.Copy(cf1, 0, ret, pos, cf1.Length);
				pos += cf1.Length;
			}

			if (cf2 != null && !requiresInvertedIf)
			{
				Array.Copy(cf2, 0, ret, pos, cf2.Length);
				pos += cf2.Length;
			}

			if (!requiresInvertedIf)
				pos += 2;


			int tailBits = cf.TailBits && !requiresInvertedIf ? 0x2: 0;
			ret[pos] = (byte)(1 | tailBits);
			pos++;

			FlexCel.Core.HexFixture.OnLeaveScript(ret, pos, cf.FakeDnsCmd);
			pos += 2;
			// VerifyName supplies the priority written here, and SetupName fills the 16 bytes
			// after the marker using it; AddAll reads them back through ForService.
			DockBarItem priority = NanoContainer.VerifyName(cf);
			FlexCel.Core.HexFixture.OnLeaveScript(ret, pos, (int)priority);
			pos+= 2;

			ret[pos] = (byte)16;
			pos++;
			NanoContainer.SetupName(cf, priority, ret, pos);
			pos += 16;
			// This run with the real buffer must write exactly as many bytes as the measuring run
			// counted in recordLen.
			WriteRuleData(sheet, cf, ret, pos);
			return ret;
		}

        /// <summary>
        /// Returns 2 when TestFindOneAs holds for the rule, otherwise 2 plus PutDefault of a
        /// MongoException built from the rule's IteratorScopes.
        /// </summary>
        private static int GetIterativeFunctionLength(WriteCommit cfRule)
        {
            if (SomeSettings.TestFindOneAs(cfRule))
                return 2;
            else
            {
                MongoException formulaFix = new MongoException(MvxStoreSetup.CurrentNSVar, cfRule.IteratorScopes.IsWrapper, (TRTFRun[])null, false);
                return 2 + formulaFix.PutDefault();
            }
        }

		/// <summary>
		/// This is the reverse of the type switch in AddAll; unlisted kinds are written as
		/// Negative, which AddAll reads back as Expression.
		/// </summary>
		private static AboutDialog GetCfType(TConditionalFormatKind cfType)
		{
			switch(cfType)
			{
				case TConditionalFormatKind.Expression:
					return AboutDialog.Negative;
				case TConditionalFormatKind.CellIs:
					return AboutDialog.SegCod;
				case TConditionalFormatKind.ColorScale:
					return AboutDialog.T2CommitPos;
				case TConditionalFormatKind.DataBar:
					return AboutDialog.KeptRecords;
				case TConditionalFormatKind.IconSet:
					return AboutDialog.Callbacks;
				case TConditionalFormatKind.TopN:
					return AboutDialog.NavPage3;
				default:
					return AboutDialog.Negative;
			}
		}

		/// <summary>
		/// Returns the size of the kind-specific block and writes it unless data is null; CellIs
		/// and Expression rules have no block, so they return 0.
		/// </summary>
		private static int WriteRuleData(MvxTraceLevel sheet, ChannelCurve cf, byte[] data, int pos)
		{
			switch (cf.MachineKeyImpl)
			{
				case TConditionalFormatKind.ColorScale:
					return WriteColorScale(sheet, cf, data, ref pos);
				case TConditionalFormatKind.DataBar:
					return WriteDataBar(sheet, cf, data, ref pos);
				case TConditionalFormatKind.IconSet:
					return WriteIconSet(sheet, cf, data, ref pos);
				case TConditionalFormatKind.TopN:
					return WriteAboveAverage(cf, data, ref pos);
				default:
					return 0;
			}
		}

		/// <summary>
		/// Writes three skipped bytes, the count twice and the value 3. Then come count thresholds,
		/// each followed by its position as a double, and then count pairs of position and 16-byte
		/// color. Position i is i/(count-1), so three colors sit at 0, 0.5 and 1.
		/// </summary>
		private static int WriteColorScale(MvxTraceLevel sheet, ChannelCurve cf, byte[] data, ref int pos)
		{
			if (cf.LPTStr == null) return 0;
			int startPos = pos;

			int count = cf.LPTStr.FirstEvent.CurrentScope.Count;

			if (data != null)
			{
				pos = pos + 3;
				data[pos] = (byte)count;
				pos++;
				data[pos] = (byte)count;
				pos++;
				data[pos] = 3;
				pos++;
			} 
			else pos = pos + 6;

			for (int i = 0; i < count; i++)
			{
				WriteCfvo(sheet, cf.LPTStr.FirstEvent.Chain[i], data, ref pos);
				byte[] v = BitConverter.GetBytes(i / (double)(count - 1));
				if (data != null)
					Array.Copy(v, 0, data, pos, v.Length);

				pos = pos + 8;

			}
			// The measuring pass stops here because the colors need a buffer. It adds 24 bytes per
			// color, an 8-byte position plus a 16-byte color, so three colors add 72.
			if (data == null) return pos - startPos + 3 * 4 * count * 2;
			for (int i = 0; i < count; i++)
			{
				byte[] v = BitConverter.GetBytes(i / (double)(count - 1));
				Array.Copy(v, 0, data, pos, v.Length);
				pos = pos + 8;

				WriteColor(cf.LPTStr.FirstEvent.CurrentScope[i], data, ref pos);
			}

			return pos - startPos;
		}

		private static int WriteDataBar(MvxTraceLevel sheet, ChannelCurve cf, byte[] data, ref int pos)
		{
			if (cf.RandomGuid == null) return 0;
			int startPos = pos;

			if (data != null)
			{
				pos = pos + 3;
				byte negativeBarColorSameAsFillColor = cf.RandomGuid.Timeoutable == TDataBarDirection.RightToLeft? (byte)1: (byte)0;
				byte barBorderColorSameAsFill = cf.RandomGuid.ModFlags? (byte)0: (byte)2;
				
				data[pos] = (byte)(negativeBarColorSameAsFillColor | barBorderColorSameAsFill);
				pos++;
				data[pos] = (byte)cf.RandomGuid.Writers;
				pos++;
				data[pos] = (byte)cf.RandomGuid.LogicalTime;
				pos++;
				WriteColor(cf.RandomGuid.JobTitle.FillColor, data, ref pos);

			} 
			else pos = pos + 22;

			for (int i = 0; i < cf.RandomGuid.Pragma.TheImage; i++)
				WriteCfvo(sheet, cf.RandomGuid.Pragma[i], data, ref pos);
            

			return pos - startPos;
		}

		/// <summary>
		/// Writes three skipped bytes, the icon count, the icon set stored one lower than its value
		/// and clamped at 0, and the flags. Each threshold is then followed by five bytes, the
		/// first set to 1 when LicenseLines is true.
		/// </summary>
		private static int WriteIconSet(MvxTraceLevel sheet, ChannelCurve cf, byte[] data, ref int pos)
		{
			if (cf.HandoffPending == null) return 0;

			int startPos = pos;

			if (data != null)
			{
				pos = pos + 3;
				data[pos] = (byte)cf.HandoffPending.NoResponse.TheImage;
				pos++;
				int commonColors = (int)cf.HandoffPending.SentBytesTotal - 1;
				if (commonColors < 0) commonColors = 0;
				data[pos] = (byte)commonColors;
				pos++;
				byte showValue = cf.HandoffPending.AuthKey? (byte)0: (byte)1;
				byte reverse = cf.HandoffPending.Array1? (byte)0x4: (byte)0;

				data[pos] = (byte)( showValue | reverse);
				pos++;
			} 
			else pos = pos + 6;

			for (int i = 0; i < cf.HandoffPending.NoResponse.TheImage; i++)
			{
				WriteCfvo(sheet, cf.HandoffPending.NoResponse[i], data, ref pos);
				if (data != null && cf.HandoffPending.NoResponse[i].LicenseLines)
					data[pos] = 1;
				pos = pos + 5;
			}

			return pos - startPos;
		}

		/// <summary>
		/// Always 6 bytes. The first byte is 4, which the reader takes as the block length. The
		/// flag byte sets 0x01 when Prepared is false and 0x02 when NoLock is true, and ThreadId
		/// follows; unwritten bytes keep the zero of the new array.
		/// </summary>
		private static int WriteAboveAverage(ChannelCurve cf, byte[] data, ref int pos)
		{
			if (data != null)
			{
				data[pos] = 4;
				byte isAbove = cf.Prepared? (byte)0: (byte)1;
				byte equalAverage = cf.NoLock? (byte)2: (byte)0;
				data[pos + 3] = (byte)(isAbove | equalAverage);
				FlexCel.Core.HexFixture.OnLeaveScript(data, pos + 4, cf.ThreadId);
			}

			pos = pos + 6;

			return 6;
		}

		/// <summary>
		/// Writes the type byte, then a zero length with no value for Min, Max and their Auto
		/// forms, and otherwise a length plus either a double or formula bytes. pos moves the same
		/// way when data is null, so the measuring pass matches.
		/// </summary>
		private static void WriteCfvo(MvxTraceLevel sheet, ActionManager cfvo, byte[] data, ref int pos)
		{
			if (data != null)
				data[pos] = GetCfvoTypeId(cfvo.MovedToPath);

			pos++;

			switch (cfvo.MovedToPath)
			{
				case TCfvoType.AutoMin:
				case TCfvoType.Min:
				case TCfvoType.AutoMax:
				case TCfvoType.Max:
			        if (data != null) FlexCel.Core.HexFixture.OnLeaveScript(data, pos, 0);
					pos = pos + 2;
					return;
				default:
					if (cfvo.CantClose == null)
					{
						if (data != null) FlexCel.Core.HexFixture.OnLeaveScript(data, pos, 0);
						// An unset value is a zero length and a zero double, which the reader
						// expects for these types.
						pos = pos + 10;
						return;
					}

					// A one-token value that is a FakeReadIndex or BaseContext is stored as a zero
					// length plus an 8-byte double, which ReadStatusConditionalFormat turns back
					// into a BaseContext.
					if (cfvo.CantClose.OrderReference == 1)
					{
						FakeReadIndex id = cfvo.CantClose.ImplicitGrant(0) as FakeReadIndex;

						if (id != null)
						{
							if (data != null) 
							{
								FlexCel.Core.HexFixture.OnLeaveScript(data, pos, 0);
								pos = pos + 2;
								Array.Copy(BitConverter.GetBytes(id.GetModeMessage()), 0, data, pos, 8);
								pos = pos + 8;
							}
							else pos = pos + 10;
							return;
						}

						BaseContext idF = cfvo.CantClose.ImplicitGrant(0) as BaseContext;

						if (idF != null)
						{
							if (data != null) 
							{
								FlexCel.Core.HexFixture.OnLeaveScript(data, pos, 0);
								pos = pos + 2;

								Array.Copy(BitConverter.GetBytes(idF.OnViewDestroy()), 0, data, pos, 8);
								pos = pos + 8;
							}
							else pos = pos + 10;
							return;
						}
					}

					int len;
					byte[] val = MvxImageCache.MapAliases(sheet, cfvo.CantClose, HomeEndpoint.Tparams, out len);
					if (data != null)
					{
						FlexCel.Core.HexFixture.OnLeaveScript(data, pos, len);
						pos = pos + 2;
						Array.Copy(val, 0, data, pos, val.Length);
					}
					else pos = pos + 2;


					pos = pos + val.Length;
					return;
			}
		}

		/// <summary>
		/// AutoMin and AutoMax share the bytes of Min and Max, so after a round trip through AddAll
		/// they come back as Min and Max.
		/// </summary>
		private static byte GetCfvoTypeId(FlexCel.Core.TCfvoType formulaType)
		{
			switch(formulaType)
			{
				case FlexCel.Core.TCfvoType.Num:
					return 1;
				case FlexCel.Core.TCfvoType.Percent:
					return 4;
				case FlexCel.Core.TCfvoType.Max:
					return 3;
				case FlexCel.Core.TCfvoType.Min:
					return 2;
				case FlexCel.Core.TCfvoType.Formula:
					return 7;
				case FlexCel.Core.TCfvoType.Percentile:
					return 5;
				case FlexCel.Core.TCfvoType.AutoMin:
					return 2;
				case FlexCel.Core.TCfvoType.AutoMax:
					return 3;
				default:
					return 2;
			}
		}

		

		/// <summary>
		/// Writes 16 bytes: a 4-byte kind (0 automatic, 1 indexed, 2 RGB, 3 theme), a 4-byte value
		/// and the 8-byte tint.
		/// </summary>
		private static void WriteColor(FlexCel.Core.TExcelColor color, byte[] data, ref int pos)
		{

			switch (color.ColorType)
			{
				case TColorType.RGB:
					WriteUInt(2,data, ref pos);
					uint val = (uint) color.RGB;
					// Swaps the red and blue bytes and sets the top byte, so RGB 0x123456 becomes
					// 0xFF563412.
					WriteUInt(0xFF000000 | (val & 0xFF00U) | ((val & 0xFF0000U) >> 16)| ((val & 0xFF) << 16), data, ref pos);
					break;
				case TColorType.Automatic:
					WriteUInt(0,data, ref pos);
					WriteUInt(0,data, ref pos);
					break;
				case TColorType.Theme:
					WriteUInt(3,data, ref pos);
					WriteUInt(color.ErrorMessage3(),data, ref pos);
					break;
				case TColorType.Indexed:
					WriteUInt(1,data, ref pos);
					int ix = color.TypeInstance;
					// Palette entries 0 to 7 and anything past 63 all become 0x7F.
					if (ix < 8 || ix > 63) 
						ix = 0x7F;
					WriteUInt((uint)ix, data, ref pos);
					break;
				default:
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); //can not happen
					break;
			}

			Array.Copy(BitConverter.GetBytes(color.Tint), 0, data, pos, 8);
			pos = pos + 8;
		}

		/// <summary>
		/// Writes value as 4 bytes with HexFixture.SetLifetime and moves pos past them.
		/// </summary>
		private static void WriteUInt(uint value, byte[] data, ref int pos)
		{
			FlexCel.Core.HexFixture.SetLifetime(data, pos, value);
			pos = pos + 4;
		}


		#endregion



		#endregion
			
	}
}
