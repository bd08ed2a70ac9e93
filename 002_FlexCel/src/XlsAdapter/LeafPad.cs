/*
 * Reads and writes one binary conditional-format rule record. MaybeClrType walks the bytes in
 * DirtyBaseText from offset 12 and builds a RestHelper of the matching TConditionalFormatKind. It
 * fills in the rule's formulas, flags and formatting, then reads the kind-specific tail through
 * GetAreaUrl and its helpers. The static Test2x2x0 goes the other way and turns a RestHelper into
 * a new byte array with the same layout. Its helpers run in two modes: with a null buffer they
 * only advance the position and return a length, and with a buffer they write, so the array can be
 * sized before it is filled. Reader and writer must keep every byte offset in step.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class LeafPad: OAuthToken
	{
	public LeafPad(int BiffRecordPos, byte[] BiffData, DebuggerObject CurMacro): base (BiffRecordPos, BiffData, CurMacro)
		{
		}
		/// <summary>
		/// Reads the fixed part of the record and returns the new rule, or null for kind bytes it
		/// does not handle. The layout is: offset 12 kind, 13 template type, 14 and 16 the two
		/// 16-bit formula lengths. So base_pos is 18 when the formatting block starts.
		/// </summary>
		internal RestHelper MaybeClrType(MenuButton CondFmtCollection, AddressTwo FmtRow, IndexMap dir, FlexCel.Core.EmailAdapter lOk, ValueResolver tx)
		{

			int base_pos = 12;
			LeafEnum CondFmtType = (LeafEnum)DirtyBaseText[base_pos];
			base_pos++;

			bool loaded = true;

			TConditionType TemplateType= (TConditionType)DirtyBaseText[base_pos];
			base_pos++;

			int ConditionLength1 = GetThisValue(base_pos);
			base_pos += 2;
			int ConditionLength2 = GetThisValue(base_pos);
			base_pos += 2;


			RestHelper cf = null;

			switch (CondFmtType)
			{
				case LeafEnum.ColumnsDefault:
					return null;

				// For the three kinds that carry their own formatting, UpdateRules is called with
				// a fresh DirtyFlagMap and the rule gets RestCMD - 1 as its formatting index. The
				// other three kinds pass -1 and get an empty settings object that GetAreaUrl fills
				// later.
				case LeafEnum.SingleNodeJs:
					CondFmtCollection.UpdateRules(new DirtyFlagMap());
					cf = new RestHelper(TConditionalFormatKind.CellIs, "", CondFmtCollection.RestCMD - 1, 0, loaded);
					// Only CellIs keeps the template byte.
					cf.MonitorExit = TemplateType;
					break;


				case LeafEnum.HalfBlock:
					CondFmtCollection.UpdateRules(new DirtyFlagMap());
					cf = new RestHelper(TConditionalFormatKind.Expression, "", CondFmtCollection.RestCMD - 1, 0, loaded);
					break;

				case LeafEnum.JobType:
					CondFmtCollection.UpdateRules(new DirtyFlagMap());
					cf = new RestHelper(TConditionalFormatKind.TopN, "", CondFmtCollection.RestCMD - 1, 0, loaded);
					break;

				case LeafEnum.DisplayOrder:
					cf = new RestHelper(TConditionalFormatKind.ColorScale, "", -1, 0, loaded);
					cf.OriginName = new FloatAuto();
					break;

				case LeafEnum.MasterName:
					cf = new RestHelper(TConditionalFormatKind.DataBar, "", -1, 0, loaded);
					cf.CssSettings = new NestedEnum();
					break;

				case LeafEnum.EventAccepted:
					cf = new RestHelper(TConditionalFormatKind.IconSet, "", -1, 0, loaded);
					cf.FieldInits = new ModelObject();
					break;

				default:
					return null; //unknown rule
			}

			if (cf == null) 
			{
				return null;
			}

			// EndUpdate reads the formatting block and moves base_pos past it through the ref
			// argument, so every formula offset below depends on it.
			ProviderHelper.EndUpdate(FmtRow, DirtyBaseText, cf, ref base_pos, CondFmtCollection);


			OrderPlaced parser = new OrderPlaced();
			// A zero length leaves the first formula null; the formula bytes start right after the
			// formatting block and run for ConditionLength1 bytes.
			cf.Overridable = ConditionLength1 == 0? null: parser.FindToken(dir, -1, -1, DirtyBaseText, base_pos, ConditionLength1, true, lOk);
			base_pos += ConditionLength1;


			cf.Timestamps = null;
			if (ConditionLength2 > 0)
			{
				OrderPlaced parser2 = new OrderPlaced();
				cf.Timestamps = parser2.FindToken(dir, -1, -1, DirtyBaseText, base_pos, ConditionLength2, true, lOk);
				base_pos += ConditionLength2;
			}

			// A third 16-bit length follows the two formulas; when it is nonzero, its formula
			// replaces Overridable. Test2x2x0 puts the first formula here when TestTimeZone is
			// true, leaving both header lengths zero.
			int extra_len = GetThisValue(base_pos);
			base_pos += 2;
			if (extra_len > 0) 
			{
				OrderPlaced p =new OrderPlaced();
				cf.Overridable = p.FindToken(dir, -1, -1, DirtyBaseText, base_pos, extra_len, true, lOk);
				base_pos += extra_len;
			}

			// Only bit 2 of this flag byte is kept; Test2x2x0 always sets bit 0 as well.
			cf.AuthSvc = ((DirtyBaseText[base_pos] & 2) != 0);
			base_pos++;
			
			cf.BehaviorGraph = GetThisValue(base_pos);
			base_pos +=2;
			
			EventModel ptgLockType = (EventModel)GetThisValue(base_pos);
			base_pos +=2;

			// The byte at base_pos is both a marker and a length: 16 means a 16-byte block follows
			// for AddAlias to read. The step below skips 1 plus that byte, so a 16 moves base_pos
			// on by 17.
			if (DirtyBaseText[base_pos] == 16) //stack free at end.
			{
				ProviderHelper.AddAlias(DirtyBaseText, cf, ptgLockType, base_pos + 1);
			}

			base_pos += 1 + DirtyBaseText[base_pos];


            // The kind-specific tail is read only when bytes remain after the stack-free block.
            if (base_pos < DirtyBaseText.Length) GetAreaUrl(CondFmtType, cf, ref base_pos, dir, lOk, tx);


			return cf;
		}

		/// <summary>
		/// Reads the tail for ColorScale, DataBar, TopN and IconSet; any other kind has none and
		/// base_pos is left where it was.
		/// </summary>
		private void GetAreaUrl(LeafEnum CondFmtType, RestHelper cf, ref int base_pos, IndexMap dir, FlexCel.Core.EmailAdapter lOk, ValueResolver tx)
		{
			switch (CondFmtType)
			{
				// Three bytes are skipped to reach the count byte. The second skip of 3 passes the
				// count, its copy and the fixed byte 3 that HasClaim writes. The cfvo entries come
				// first, then the colors.
				case LeafEnum.DisplayOrder:
					base_pos += 3;
					int num_vals = DirtyBaseText[base_pos];
					base_pos += 3;
					ADelete(num_vals, cf.OriginName.DefaultCharSet.BindName, ref base_pos, dir, lOk, tx);
					StopAnimation(num_vals, cf.OriginName.DefaultCharSet.TextBox, ref base_pos);
					break;

				case LeafEnum.MasterName:
					base_pos += 3;
					// Bit 0 clear gives Context and set gives RightToLeft; bit 1 clear makes
					// Display true. MoveArea writes the same bits back.
					if ((DirtyBaseText[base_pos] & 0x00000001) == 0) cf.CssSettings.InlineKeyword = TDataBarDirection.Context;
					else cf.CssSettings.InlineKeyword = TDataBarDirection.RightToLeft;
					cf.CssSettings.Display = ((DirtyBaseText[base_pos] & 0x00000002) == 0);
					base_pos++;
					cf.CssSettings.SetupModeLabel = DirtyBaseText[base_pos];
					base_pos++;
					cf.CssSettings.PythonLegacy = DirtyBaseText[base_pos];
					base_pos++;
					// The color takes 16 bytes (a 4-byte type code, a 4-byte value and an 8-byte
					// tint), the layout FormatStyle writes.
					cf.CssSettings.KeyboardMap.FillColor = FlexCel.Core.TExcelColor.VisitValue(DirtyBaseText, base_pos,  base_pos + 8, base_pos + 4, base_pos + 4, false, -1);
					base_pos += 16;

					// Two cfvo entries follow the color; ProvideDeletesId moves base_pos past each
					// one.
					cf.CssSettings.Processor.ResolveFile(ProvideDeletesId(ref base_pos, dir, lOk, tx));
					cf.CssSettings.Processor.ResolveFile(ProvideDeletesId(ref base_pos, dir, lOk, tx));

            // These settings are not stored in the bytes and get fixed values after every DataBar
            // read.
            cf.CssSettings.StandAlone=true;
            cf.CssSettings.Layers=true;
            cf.CssSettings.MarkToDo=true;
					cf.CssSettings.HashProv = TDataBarAxisPosition.None;
					break;
				// A 16-bit size comes first, and base_pos then jumps by it. CreateTestPlan writes
				// 4 as the size, the flags at +3 and a 16-bit value at +4. After the 2-byte size,
				// that puts the flags at base_pos + 1 and the value at base_pos + 2, so the whole
				// tail spans 6 bytes.
				case LeafEnum.JobType:
					int total_stages =GetThisValue(base_pos);
					base_pos += 2;
					cf.PingTimes = (DirtyBaseText[base_pos + 1] & 0x0001) == 0;
					cf.MultiThread = (DirtyBaseText[base_pos + 1] & 0x0002) != 0;
					cf.HttpTimeout = GetThisValue(base_pos + 2);
					base_pos += total_stages;
					break;
				// The icon count sits 3 bytes in. The set byte is stored one lower, so a stored 2
				// becomes TCondFmtIconSet value 3. A clear bit 0 sets ClientSecret, and a set bit
				// 2 sets Successors.
				case LeafEnum.EventAccepted:
					int num_icons = DirtyBaseText[base_pos + 3];
					base_pos += 4;
					cf.FieldInits.BasePriority = (TCondFmtIconSet)(DirtyBaseText[base_pos] + 1);
					base_pos++;
					cf.FieldInits.ClientSecret = ((DirtyBaseText[base_pos] & 0x00000001) == 0);
					cf.FieldInits.Successors = ((DirtyBaseText[base_pos] & 0x00000004) != 0);
					base_pos++;
					GetItems(num_icons, cf.FieldInits.TheDictionary, ref base_pos, dir, lOk, tx);
					break;
			}
		}

		/// <summary>
		/// Reads num_vals cfvo entries into Abs, each followed by 8 bytes that are skipped;
		/// HasClaim writes a position double in that slot.
		/// </summary>
		private void ADelete(int num_vals, DefaultModel Abs, ref int bpos, IndexMap dir, FlexCel.Core.EmailAdapter lOk, ValueResolver tx)
		{
			for (int i = 0; i < num_vals; i++)
			{
				Abs.ResolveFile(ProvideDeletesId(ref bpos, dir, lOk, tx));
				bpos += 8;
			}
		}

		/// <summary>
		/// Each color is preceded by an 8-byte value that is skipped and then takes 16 bytes, so
		/// every entry uses 24 bytes, the figure HasClaim adds per entry when measuring.
		/// </summary>
		private void StopAnimation(int Count, FlexCel.Core.TConditionalFormatColorList Colors, ref int bpos)
		{
			for (int i = 0; i < Count; i++)
			{
				bpos += 8;
				Colors.Add(FlexCel.Core.TExcelColor.VisitValue(DirtyBaseText, bpos,  bpos + 8, bpos + 4, bpos + 4, false, -1));
				bpos += 16;
			}
		}


		/// <summary>
		/// Each icon entry is a cfvo followed by 5 bytes. A first byte of 1 sets Keyword on the
		/// entry just added, found as the last one by RemovalLength.
		/// </summary>
		private void GetItems(int Count, DefaultModel Cf, ref int bpos, IndexMap dir, FlexCel.Core.EmailAdapter lOk, ValueResolver tx)
		{
			for (int i = 0; i < Count; i++)
			{
				Cf.ResolveFile(ProvideDeletesId(ref bpos, dir, lOk, tx));
				Cf[Cf.RemovalLength - 1].Keyword = (DirtyBaseText[bpos] == 1);
				bpos += 5;
			}
		}

		/// <summary>
		/// Reads one cfvo: a type byte, a 16-bit formula length, then the formula. When the length
		/// is zero and the type carries a value, an 8-byte double is read instead and wrapped as a
		/// one-token formula. Min, Max, AutoMin and AutoMax with zero length read nothing more and
		/// leave f null, so loaded is false.
		/// </summary>
		private HandlerImpl ProvideDeletesId(ref int bpos, IndexMap dir, FlexCel.Core.EmailAdapter lOk, ValueResolver tx)
		{
			TCfvoType cfvo_type = GetProvider(DirtyBaseText[bpos]);
			bpos++;

			BaseClass f = null;
			int ceParsedLen = GetThisValue(bpos);
			bpos += 2;

			if (ceParsedLen > 0)
			{
				OrderPlaced parser = new OrderPlaced();
				parser.ProcessBuffers(tx);
				f = parser.FindToken(dir, -1, -1, DirtyBaseText, bpos, ceParsedLen, false, lOk);
				bpos += ceParsedLen; 
			}
			else if (cfvo_type != TCfvoType.Min && cfvo_type != TCfvoType.Max && cfvo_type != TCfvoType.AutoMin && cfvo_type != TCfvoType.AutoMax)
			{
				double v = BitConverter.ToDouble(DirtyBaseText, bpos);
				f = new BaseClass(new CheckIdWindow[]{new PropertyCase(v)});
				bpos += 8;
			}
						
			bool isGoToCell = true;
			bool loaded = f != null && Channel.OnPreRender(f, false);	

			return new HandlerImpl(isGoToCell, cfvo_type, f, loaded);
		}

		/// <summary>
		/// Maps the stored type byte to TCfvoType; 0, 6 and any byte above 7 fall back to Num.
		/// TryGetValues is the reverse mapping.
		/// </summary>
		private TCfvoType GetProvider(byte b)
		{
			switch(b)
			{
				case 1:
					return TCfvoType.Num;
				case 2:
					return TCfvoType.Min;
				case 3:
					return TCfvoType.Max;
				case 4: 
					return TCfvoType.Percent;
				case 5:
					return TCfvoType.Percentile;
				case 7:
					return TCfvoType.Formula;
				default:
					return TCfvoType.Num; //bad data
			}
		}

		#region statics
		/// <summary>
		/// Builds the record bytes for CF, or, with GetLengths true, only computes their total in
		/// noLengthLen and returns null. The formatting entry is looked up in CondFmt by
		/// CF.DictionaryName.
		/// </summary>
		public static byte[] Test2x2x0(FlexCel.Core.EmailAdapter vmlDrawings, MenuButton CondFmt, RestHelper CF, TextResponse ColoWithCols, IndexMap dataBook, FlexCel.Core.IFlexCelPalette theme1, bool GetLengths, out int noLengthLen)
		{
			noLengthLen = 0;
			byte[] ptg1 = null;
			byte[] ptg2 = null;

			int ptg1Len = 0;
			int ptg2Len = 0;

			// CellIs rules write both stored formulas. Other kinds except TopN get one formula
			// from DropModel.FlushLog, using the first entry of ColoWithCols. TopN writes none.
			if (CF.Adress == FlexCel.Core.TConditionalFormatKind.CellIs)
			{
				if (CF.Overridable != null) 
				{
					ptg1 = CharacterInput.MakeUrl(dataBook, CF.Overridable, SimpleJob1.StateDeleted, out ptg1Len);
				}
				if (CF.Timestamps != null)
				{
					ptg2 = CharacterInput.MakeUrl(dataBook, CF.Timestamps, SimpleJob1.StateDeleted, out ptg2Len);
				}
			}
			else
			{
				BaseClass f = null;
				if (CF.Adress != FlexCel.Core.TConditionalFormatKind.TopN) f = DropModel.FlushLog(CF, vmlDrawings, ColoWithCols[0]);
				if (f != null) ptg1 = CharacterInput.MakeUrl(dataBook, f, SimpleJob1.StateDeleted, out ptg1Len);
			}

			DirtyFlagMap dxf = null;
			bool exceptionedDxf = false; bool customDxf = false; bool altDxf = false; bool extLst = false;

			// An index outside the CondFmt range, such as the -1 that MaybeClrType gives
			// ColorScale, DataBar and IconSet rules, leaves dxf null and all four parts off.
			if (CF.DictionaryName >= 0 && CF.DictionaryName < CondFmt.RestCMD)
			{
				dxf = CondFmt[CF.DictionaryName];
				exceptionedDxf = dxf.InvertEffect != null;
				customDxf = dxf.Analytics != null && !dxf.Analytics.IsEmpty;
				altDxf = dxf.Win32IconFile != null && !dxf.Win32IconFile.IsEmpty;
				extLst = !dxf.NestedPrivate.IsEmpty;
			}


			int dxfLen = 0;
			if (ptg1 != null) noLengthLen += ptg1.Length;
			if (ptg2 != null) noLengthLen += ptg2.Length;

			if (exceptionedDxf) dxfLen += DeletesDesc(dxf);
			// Fixed sizes for the optional formatting parts; AddMark then adjusts the total.
			if (customDxf) dxfLen += 118;
			if (altDxf) dxfLen += 2 + 6;
			if (extLst) dxfLen += 2 + 2;

			dxfLen = ProviderHelper.AddMark(dxf, dxfLen);


			// 12 header bytes and 6 for kind, template and the two lengths. Then come the
			// formatting block and 2 for the extra formula length. Then 6 for the flag byte,
			// BehaviorGraph, ptgLockType and the marker, 16 for the stack-free block and the tail
			// measured with a null buffer. A CellIs rule with 10- and 5-byte formulas comes to 57
			// plus what AddMark returns.
			noLengthLen += 12 + 6 + dxfLen + 2 + 6 + 16 + GuessAstType(dataBook, CF, null, 0);

			if (GetLengths) return null;

			byte[] newData = new byte[noLengthLen];
			// The record id goes at offset 0; the other bytes before offset 12 stay zero as
			// allocated.
			FlexCel.Core.ByteArrayOps.SetUInt16(newData, 0, 0x087A);


			int curPos = 12;
			newData[curPos] = (byte)DeleteCore(CF.Adress);
			curPos++;

			if (CF.Adress == FlexCel.Core.TConditionalFormatKind.CellIs)
			{
				newData[curPos] = (byte)CF.MonitorExit;
			}
			curPos++;

			// When TestTimeZone is true, the header lengths stay zero and ptg1 goes in the extra
			// formula slot right after the formatting block, where MaybeClrType reads extra_len.
			// In that case ptg2 is not written and the AuthSvc bit is left clear.
			bool conditionSwapped = CF.TestTimeZone();
			if (ptg1 != null && !conditionSwapped) FlexCel.Core.ByteArrayOps.SetUInt16(newData, curPos, ptg1Len);
			curPos +=2;
			if (ptg2 != null && !conditionSwapped) FlexCel.Core.ByteArrayOps.SetUInt16(newData, curPos, ptg2Len);
			curPos += 2; 
			// GetCookieName writes the formatting block and returns the position after it.
			curPos = ProviderHelper.GetCookieName(theme1, dxf, exceptionedDxf, customDxf, altDxf, extLst, dxfLen, newData, curPos);

			if (conditionSwapped) 
			{
				FlexCel.Core.ByteArrayOps.SetUInt16(newData, curPos, ptg1Len);
				curPos +=2;
			}

			if (ptg1 != null) 
			{
				Array.Copy(ptg1, 0, newData, curPos, ptg1.Length);
				curPos += ptg1.Length;
			}

			if (ptg2 != null && !conditionSwapped) 
			{
				Array.Copy(ptg2, 0, newData, curPos, ptg2.Length);
				curPos += ptg2.Length;
			}

			// Leaves the extra formula length zero when the formulas went into the normal slots.
			if (!conditionSwapped) curPos += 2;

			byte flags = (CF.AuthSvc && !conditionSwapped? (byte)2: (byte)0);
			newData[curPos] = (byte)(1 | flags);
			curPos ++;

			FlexCel.Core.ByteArrayOps.SetUInt16(newData, curPos, CF.BehaviorGraph);
			curPos +=2;
			
			EventModel ptgLockType = ProviderHelper.CharRight(CF);
			FlexCel.Core.ByteArrayOps.SetUInt16(newData, curPos, (int)ptgLockType);
			curPos +=2;

			//stack free at the end of formulas
			newData[curPos] = 16; //stack_free id
			curPos ++;

			// EnterIdle fills the 16 bytes after the marker; the marker value 16 is also the
			// length MaybeClrType skips.
			ProviderHelper.EnterIdle(CF, ptgLockType, newData, curPos);
			curPos += 16; //stack free len

			// Writes the same tail that was measured with a null buffer when noLengthLen was
			// computed.
			curPos += GuessAstType(dataBook, CF, newData, curPos);

			return newData;
		}

		/// <summary>
		/// Size of the exception formatting part: 2 when DropModel.ExistsById holds for dxf,
		/// otherwise 2 plus the length BatchSample reports for InvertEffect.Behaviors.
		/// </summary>
		private static int DeletesDesc(DirtyFlagMap dxf)
		{
			if (DropModel.ExistsById(dxf)) return 2;

			BatchSample lrdd = new BatchSample(PdbScope.VboxInputSpin, dxf.InvertEffect.Behaviors, null, false);
			return 2 + lrdd.GetHandleType();
		}

		/// <summary>
		/// Inverse of the kind switch in MaybeClrType; any unlisted kind is written as HalfBlock,
		/// the same byte as Expression.
		/// </summary>
		private static LeafEnum DeleteCore(FlexCel.Core.TConditionalFormatKind ft)
		{
			switch (ft)
			{
				case FlexCel.Core.TConditionalFormatKind.Expression:
					return LeafEnum.HalfBlock;

				case FlexCel.Core.TConditionalFormatKind.CellIs:
					return LeafEnum.SingleNodeJs;

				case FlexCel.Core.TConditionalFormatKind.ColorScale:
					return LeafEnum.DisplayOrder;

				case FlexCel.Core.TConditionalFormatKind.DataBar:
					return LeafEnum.MasterName;

				case FlexCel.Core.TConditionalFormatKind.IconSet:
					return LeafEnum.EventAccepted;

				case FlexCel.Core.TConditionalFormatKind.TopN:
					return LeafEnum.JobType;

				default:
					return LeafEnum.HalfBlock;
			}
		}

		/// <summary>
		/// Chooses the tail writer by kind. With newData null, each writer only advances curPos and
		/// returns the byte count. Expression and CellIs have no tail and give 0.
		/// </summary>
		private static int GuessAstType(IndexMap dir, RestHelper CF, byte[] newData, int curPos)
		{
			switch (CF.Adress)
			{
				case FlexCel.Core.TConditionalFormatKind.ColorScale:
					return HasClaim(dir, CF, newData, ref curPos);
				case FlexCel.Core.TConditionalFormatKind.DataBar:
					return MoveArea(dir, CF, newData, ref curPos);
				case FlexCel.Core.TConditionalFormatKind.IconSet:
					return EndpointForNew(dir, CF, newData, ref curPos);
				case FlexCel.Core.TConditionalFormatKind.TopN:
					return CreateTestPlan(CF, newData, ref curPos);
				default:
					return 0;
			}
		}


		/// <summary>
		/// Writes 6 header bytes with the count twice and the byte 3. Then, per entry, a cfvo and a
		/// double at i / (count - 1), so three entries get 0, 0.5 and 1. Then, per entry, the same
		/// double and a 16-byte color.
		/// </summary>
		private static int HasClaim(IndexMap ext, RestHelper CF, byte[] data, ref int pos)
		{
			if (CF.OriginName == null) return 0;

			int startpos = pos;
			int cantCols = CF.OriginName.DefaultCharSet.TextBox.Count;
			if (data != null)
			{
				pos += 3;
				data[pos] = (byte)cantCols;
				pos++;
				data[pos] = (byte)cantCols;
				pos++;
				data[pos] = 0x3;
				pos++;
			}
			else
			{
				pos += 6;
			}


			for (int i = 0; i < cantCols; i++)
			{
				WalkStack(ext, CF.OriginName.DefaultCharSet.BindName[i], data, ref pos);
				byte[] dval = BitConverter.GetBytes(i / (cantCols - 1.0));
				if (data != null) Array.Copy(dval, 0, data, pos, dval.Length);
				pos += 8;
			}

			// In measuring mode the second loop does not run, so its 8-byte double plus 16-byte
			// color is added as 24 per entry. Two entries whose cfvos take 11 bytes each give 6 +
			// 2 × 19 + 48 = 92.
			if (data == null) return pos - startpos + 24 * cantCols;

			for (int i = 0; i < cantCols; i++)
			{
				byte[] dval = BitConverter.GetBytes(i / (cantCols - 1.0));
				Array.Copy(dval, 0, data, pos, dval.Length);
				pos += 8;

                FormatStyle(CF.OriginName.DefaultCharSet.TextBox[i], data, ref pos);
			}

			return pos - startpos;
		}

		/// <summary>
		/// Three untouched bytes, a flag byte, two single bytes and a 16-byte color make the 22
		/// bytes counted when data is null. One cfvo follows per Processor entry.
		/// </summary>
		private static int MoveArea(IndexMap dir, RestHelper CF, byte[] data, ref int pos)
		{
			if (CF.CssSettings == null) return 0;

			int startpos = pos;
			if (data != null)
			{
				pos += 3;
				byte flags = (byte)(CF.CssSettings.InlineKeyword ==  TDataBarDirection.RightToLeft? (byte)0x1: (byte)0x0);
				flags |= (byte)(CF.CssSettings.Display? (byte)(0x0): (byte)(0x2));
				data[pos] = flags;
				pos++;
				data[pos] = (byte)CF.CssSettings.SetupModeLabel;
				pos++;
				data[pos] = (byte)CF.CssSettings.PythonLegacy;
				pos++;
				FormatStyle(CF.CssSettings.KeyboardMap.FillColor, data, ref pos);
			}
			else
			{
				pos += 22;
			}


			for (int i = 0; i < CF.CssSettings.Processor.RemovalLength; i++)
			{
				WalkStack(dir, CF.CssSettings.Processor[i], data, ref pos);
			}

			return pos - startpos;
		}

		/// <summary>
		/// Three untouched bytes, the icon count and the set value minus 1 (clamped at 0). Then a
		/// flag byte where bit 0 means ClientSecret is false and bit 2 means Successors. Then each
		/// icon's cfvo and 5 bytes whose first byte is 1 when Keyword is set.
		/// </summary>
		private static int EndpointForNew(IndexMap dir, RestHelper CF, byte[] data, ref int pos)
		{
			if (CF.FieldInits == null) return 0;

			int startpos = pos;
			if (data != null)
			{
				pos += 3;
				data[pos] = (byte)CF.FieldInits.TheDictionary.RemovalLength;
				pos++;
				int value = (int)CF.FieldInits.BasePriority - 1;
			if (value < 0) value = 0;
				data[pos] = (byte)value;
				pos++;
				byte flags = (byte)(CF.FieldInits.ClientSecret? (byte)(0x0): (byte)(0x1));
				flags |= (byte)(CF.FieldInits.Successors? (byte)(0x4): (byte)0);
				data[pos] = (byte)flags;
				pos ++;
			}
			else
			{
				pos += 6;
			}


			for (int i = 0; i < CF.FieldInits.TheDictionary.RemovalLength; i++)
			{
				WalkStack(dir, CF.FieldInits.TheDictionary[i], data, ref pos);
				if (data != null && CF.FieldInits.TheDictionary[i].Keyword) data[pos] = 1;
				pos += 5;
			}


			return pos - startpos;
		}

		/// <summary>
		/// The tail is always 6 bytes: 4 at pos, the flag byte at pos + 3 and HttpTimeout at pos +
		/// 4. In the flag byte, bit 0 is set when PingTimes is false and bit 1 when MultiThread is
		/// true. The 4 is the size the reader adds after its 2-byte read.
		/// </summary>
		private static int CreateTestPlan(RestHelper CF, byte[] data, ref int pos)
		{
			if (data != null)
			{
				data[pos] = 4; //new flags available
				byte flags = (byte)(CF.PingTimes? (byte)0x0: (byte)(0x1));
				flags |= (byte)(CF.MultiThread? (byte)(0x2): (byte)0);
				data[pos + 3] = (byte)flags;
				FlexCel.Core.ByteArrayOps.SetUInt16(data, pos + 4, CF.HttpTimeout);
			}

			pos += 6;
			return 6;
		}

		/// <summary>
		/// Writes or measures one cfvo: the type byte from TryGetValues, then a 16-bit length. Min,
		/// Max, AutoMin, AutoMax and entries without a formula write a zero length only. A formula
		/// whose Int16Property is 1 and whose first token is an ErrorPipeline or PropertyCase
		/// writes a zero length and an 8-byte double. Anything else writes the compiled formula
		/// after its length.
		/// </summary>
		private static void WalkStack(IndexMap dir, HandlerImpl e, byte[] data, ref int pos)
		{
			if (data != null) data[pos] = TryGetValues(e.ConfigNoLocal);
			pos++;
			TCfvoType i = e.ConfigNoLocal;
			if (i == TCfvoType.Min || i == TCfvoType.Max || i == TCfvoType.AutoMin || i == TCfvoType.AutoMax)
			{
				if (data != null) FlexCel.Core.ByteArrayOps.SetUInt16(data, pos, 0);
				pos += 2;
				return;
			}
			if (e.DomainLength == null)
			{
				if (data != null) FlexCel.Core.ByteArrayOps.SetUInt16(data, pos, 0);
				pos += 2;
				return;
			}

			if (e.DomainLength.Int16Property == 1)
			{
                FlexCel.Core.ErrorPipeline tterr = e.DomainLength.LongStringTest(0) as FlexCel.Core.ErrorPipeline;
				if (tterr != null)
				{
                    if (data != null)
                    {
                        FlexCel.Core.ByteArrayOps.SetUInt16(data, pos, 0);
                        pos += 2;
                        Array.Copy(BitConverter.GetBytes(tterr.AddOrOverwrite()), 0, data, pos, 8);
                        pos += 8;
                    }
                    else pos += 10;
					return;
				}

                FlexCel.Core.PropertyCase nerr = e.DomainLength.LongStringTest(0) as FlexCel.Core.PropertyCase;
				if (nerr != null)
				{
					if (data != null)
					{
                        FlexCel.Core.ByteArrayOps.SetUInt16(data, pos, 0);
						pos +=2;
						Array.Copy(BitConverter.GetBytes(nerr.ResetMode()), 0, data, pos, 8);
						pos +=8;					
					}
					else pos += 10;

					return;
				}
			}

			int formLen = 0;
			// formLen goes into the length field, while absFmla.Length moves the position on.
			byte[] absFmla = CharacterInput.MakeUrl(dir, e.DomainLength, SimpleJob1.StateDeleted, out formLen);
			if (data!=null)
			{
                FlexCel.Core.ByteArrayOps.SetUInt16(data, pos, formLen);
				pos += 2;
				Array.Copy(absFmla, 0, data, pos, absFmla.Length);
			}
			else pos += 2;
			pos += absFmla.Length;
		}

		/// <summary>
		/// Reverse of GetProvider. AutoMin and AutoMax are written with the Min and Max bytes, so
		/// they read back as Min and Max. Any other type also writes the Min byte.
		/// </summary>
		private static byte TryGetValues(TCfvoType type)
		{
			switch(type)
			{
				case TCfvoType.Num:
					return 1;
				case TCfvoType.Percent:
					return 4;
				case TCfvoType.Max:
					return 3;
				case TCfvoType.Min:
					return 2;
				case TCfvoType.Formula:
					return 7; 
				case TCfvoType.Percentile:
					return 5;
				case TCfvoType.AutoMin:
					return 2; //Min with no value
				case TCfvoType.AutoMax:
					return 3; //Max with no value.
				default:
					return 2; //Min but no value.
			}
		}

		/// <summary>
		/// Writes a 16-byte color: a 4-byte type code (0 automatic, 1 indexed, 2 RGB, 3 theme), a
		/// 4-byte value and an 8-byte tint double.
		/// </summary>
		private static void FormatStyle(FlexCel.Core.TExcelColor c, byte[] data, ref int pos)
		{
            switch (c.ColorType)
            {
                case FlexCel.Core.TColorType.RGB:
                    SetKeyColumn(2, data, ref pos);
                    uint w = unchecked((uint)c.RGB);
                    // Red and blue swap places and the top byte becomes 0xFF, so RGB 0x112233 is
                    // written as 0xFF332211.
                    SetKeyColumn(unchecked((uint)0xFF000000) | ((w & 0xFF00)) | ((w & 0xFF0000) >> 16) | ((w & 0xFF) << 16), data, ref pos); 

                    break;

                case FlexCel.Core.TColorType.Automatic:
                    SetKeyColumn(0, data, ref pos);
                    SetKeyColumn(0, data, ref pos);
                    break;

                case FlexCel.Core.TColorType.Theme:
                    SetKeyColumn(3, data, ref pos);
                    SetKeyColumn(c.SetMaxAge(), data, ref pos);
                    break;

                case FlexCel.Core.TColorType.Indexed:
                    SetKeyColumn(1, data, ref pos);
                   	int index = c.Iteration;
                    // Indexes below 8 or from 64 up are written as 127.
                    if (index < 8 || index >= 64) index = 127; //automatic
                    SetKeyColumn(unchecked((uint)index), data, ref pos); 
                    break;
                default:
                    // Any other color type goes to ThrowException with ErrExcelInvalid.
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    break;

            }
            Array.Copy(BitConverter.GetBytes(c.Tint), 0, data, pos, 8);
            pos += 8;
		}

        /// <summary>
        /// Writes a 32-bit value at pos and moves 4 bytes on. data is not checked for null, so only
        /// writing-mode callers use it.
        /// </summary>
        static void SetKeyColumn(uint register, byte[] data, ref int pos)
        {
			FlexCel.Core.ByteArrayOps.SetUInt32(data, pos, register);
            pos += 4;
        }
	
		#endregion statics
	}
}
