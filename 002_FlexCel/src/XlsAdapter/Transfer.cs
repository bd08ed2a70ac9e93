/*
 * Reads a record-based input stream one record at a time and turns each payload into objects
 * handed to MemberContext, converting 8-bit strings along the way with a code page that the stream
 * itself can change. Each read method works from the record header already loaded in OnSuccess:
 * the id is in Friends and the payload length in AgeSpecified. It takes the payload, optionally
 * passes it through OVERRIDE.Defined, then loads the next header and gathers any following
 * continuation records into a linked chain. When ColorInHigh reports no more data, a zero-length
 * 0x0A header is faked so callers see a closing record. Comment records are queued per sheet index
 * and written into the ExcelFile only by WriteReloc.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

#region Imports for XML comments
using FlexCel.XlsAdapter;
#endregion

namespace FlexCel.XlsAdapter
{
    internal sealed class Transfer: VaryByResource
    {
        #region Variables   		

		/// <summary>
		/// Encoding for 8-bit strings in the payloads. Starts as globalEncoding or code page 1252,
		/// can be replaced by a 0x42 record, and can be set to null by Tilde1; GetCellEncoding and
		/// EncodingFromCharSet fall back to it.
		/// </summary>
		private Encoding CodePage;
		/// <summary>
		/// Passed to VarReader.ReadTextFrom on every ConvertString call, so it collects entries
		/// during string conversion; ValidateSecond later walks them.
		/// </summary>
		private readonly SettingAmount formulaCatalog;

		/// <summary>
		/// Comment records (0x1C) grouped by the StartElement value current when they were read;
		/// they are held here until WriteReloc applies them and clears the map.
		/// </summary>
		private readonly Dictionary<int, List<SingletonCache>> formulaComments = new Dictionary<int, List<SingletonCache>>();
		/// <summary>
		/// Per-reader cache from a resolved charset byte to its Encoding, so EncodingFromCharSet
		/// runs once per distinct charset.
		/// </summary>
		private readonly WorkerThread encodingCache;
		#endregion

		#region Properties
		[Borrower]
		internal HmacComparer Stream;
		[Borrower]
		internal BooleanExpr expr;
		[Borrower]
		internal WindowActions ParentWindow;
		[Borrower]
		private readonly ExcelFile finalStream;
		/// <summary>
		/// Picture object from the last 0x5D record, kept only while the very next record is 0x7F;
		/// GetClause clears it for any other id.
		/// </summary>
		private Service2 lastPicture;
		/// <summary>
		/// True only when the caller supplied globalEncoding; it stops ReadCodePage and Tilde1 from
		/// replacing that encoding.
		/// </summary>
		private readonly bool CodePageWasChanged;

		#endregion

		#region "Constructor"
        /// <summary>
        /// The base receives finalStream.MethodGroup along with the other arguments. Without a
        /// globalEncoding the code page starts at 1252 and stays open to change by the stream.
        /// </summary>
        internal Transfer(HmacComparer Stream, Magazine m, ChunkType chunkType, ExcelFile finalStream, BooleanExpr gExpr, 
            WindowActions Window, OrderStatusDto prms, TXlsBiffVersion BiffVersion, NodeHelper offset, TextSourceView leftTarget, Encoding globalEncoding, NumberState Formulas)
            :base(chunkType, finalStream, prms, BiffVersion, m,  offset, leftTarget, finalStream.MethodGroup, Formulas)
        {
            this.Stream = Stream;
            this.expr = gExpr;
            this.ParentWindow = Window;

            if (globalEncoding != null)
            {
				CodePage = globalEncoding;
				CodePageWasChanged = true;

            }
            else
            {
                CodePage = ArgModel.SetIsUsed(1252);
            }
            formulaCatalog = new SettingAmount();

			this.finalStream = finalStream;

			this.encodingCache = new WorkerThread(Identifiers);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the next record header into OnSuccess.IsSparse, the same call every read method
		/// uses to advance after a payload.
		/// </summary>
		internal override void SetRVA()
		{
			Stream.NoReturnValue(OnSuccess.IsSparse, OnSuccess.TypeInstance);
		}

		/// <summary>
		/// Looks up a stored position for index in state.Street1.CaretBrush and moves Stream there,
		/// so the next header read starts at that point.
		/// </summary>
		internal override void GetOptionParts(int index, NumberState state)
		{
			long nextPos = state.Street1.CaretBrush[index].BlockCopyChars();

			Stream.IsTimeIncluded(nextPos);
		}
		
		public override StartReader FlushCount
		{
			get {return StartReader.AnyOperand;}
		}

		#endregion

		#region RecordReader

		/// <summary>
		/// When Stream.TestSaveC(3) is true, the read methods stop loading headers and fake a
		/// zero-length 0x0A record instead.
		/// </summary>
		internal override bool ColorInHigh
		{
			get {return Stream.TestSaveC(3);}
		}

        /// <summary>
        /// Runs GetForeignKeys on every entry collected in formulaCatalog by earlier string
        /// conversions, so it must come after the records have been read.
        /// </summary>
        internal override void ValidateSecond(NumberState args)
		{
			for (int i = 0; i < formulaCatalog.Count; i++) 
			{
				formulaCatalog[i].GetForeignKeys(args.MemberCache, args.IsDefaultPort);
			}
		}

		/// <summary>
		/// Builds a singly linked chain of continuation records, starting with the record whose
		/// header is already loaded, and returns its head. Each payload is read (and transformed
		/// like any other), linked to the previous one through IsAjaxRequest, and the next header
		/// is loaded. The loop stops at the first header whose id is not one of the six listed. A
		/// faked 0x0A header ends it too, so an exhausted stream cannot loop.
		/// </summary>
		internal TSheetOptionsRecord GetLinePoints()
		{
            TSheetOptionsRecord first = null;
            TSheetOptionsRecord prev = null;

            bool nextRecord;
            do
            {
                int num = OnSuccess.Friends;

                byte[] prms = new byte[OnSuccess.AgeSpecified];
                Stream.NoReturnValue(prms, prms.Length);
                // Ids 0x809 and 0xe1 are always kept as read; for the rest, when OVERRIDE.Defined
                // is set, the payload is replaced by what ReadInt32 returns given the payload and
                // the stream offset where it began (Stream.Guilty minus its length).
                if (OVERRIDE.Defined != null && num != 0x809 && num != 0xe1)
                {
                    prms = OVERRIDE.Defined.ReadInt32(prms, (Stream.Guilty - prms.Length), 0, prms.Length, prms.Length);
                }

                // A continuation record gets no chain of its own; the third argument is null.
                TSheetOptionsRecord cur = new TSheetOptionsRecord(num, prms, null);
                if (first == null)
                {
                    first = cur;
                    prev = cur;
                }
                else
                {
                    prev.IsAjaxRequest(cur);
                    prev = cur;
                }

                nextRecord = !ColorInHigh;
                if (nextRecord)
                {
                    Stream.NoReturnValue(OnSuccess.IsSparse, OnSuccess.TypeInstance);
                }
                else
                {
                    OnSuccess.Friends = 0x0A;
                    OnSuccess.AgeSpecified = 0;
                }
            }
            while (OnSuccess.Friends == 0x3C
                || OnSuccess.Friends == 0x812
                || OnSuccess.Friends == 0x875
                || OnSuccess.Friends == 0x87F
                || OnSuccess.Friends == 0x43C
                || OnSuccess.Friends == 0x89F);

            return first;
		}

		/// <summary>
		/// Moves Stream past the payload of the current record without reading it, using the
		/// current position plus AgeSpecified.
		/// </summary>
		internal override void CaptureOfThis()
		{
			Stream.IsTimeIncluded(Stream.Guilty + OnSuccess.AgeSpecified);
		}

		#endregion

		#region SkipRecord

		/// <summary>
		/// Consumes one record while skipping a section and keeps a nesting count in level. A 0x809
		/// record is handed to target and raises level; a 0x0A record is handed to target and
		/// lowers it; every other id is read and dropped. Example: 0x809, some records, 0x809,
		/// 0x0A, 0x0A takes level from 0 to 1, 2, 1, 0. Because an exhausted stream yields a faked
		/// 0x0A, level still drops at the end.
		/// </summary>
		internal override void WhatIWantToDo(DestinationFoo target, ref int level)
		{
			int num = OnSuccess.Friends;

            byte[] prms = new byte[OnSuccess.AgeSpecified];
            Stream.NoReturnValue(prms, prms.Length);
            if (OVERRIDE.Defined != null && num != 0x809 && num != 0xe1)
            {
                prms = OVERRIDE.Defined.ReadInt32(prms, (Stream.Guilty - prms.Length), 0, prms.Length, prms.Length);
            }

			switch (num)
			{
				case 0x0A:
					target.GetRecipients(new FieldBase(num, prms, null));
					level--;
					break;
				
				case 0x809:
					target.GetRecipients(FormattingMode.TestMix(prms));
					level++;
					break;
			}

            bool nextRecord = !ColorInHigh;
            if (nextRecord)
            {
                Stream.NoReturnValue(OnSuccess.IsSparse, OnSuccess.TypeInstance);
            }
            else
            {
                OnSuccess.Friends = 0x0A;
                OnSuccess.AgeSpecified = 0;
            }
		}

		#endregion

		#region TRecordComponent

		/// <summary>
		/// This reader returns no object here; it signals ErrInternal through InputArg and returns
		/// null.
		/// </summary>
		internal override GuidController ModifyBy()
		{
			InputArg.TransformUri(XlsErr.ErrInternal);
			return null;
		}

		/// <summary>
		/// Reads one record and returns a FormattingMode only when its id is 0x809, otherwise null.
		/// MemberContext.SetDeleteRoles is told the id either way.
		/// </summary>
		internal override FormattingMode Tilde1()
		{
			int num;
			byte[] prms;
			TSheetOptionsRecord continues;
			GetClause(null, out num, out prms, out continues);

			FormattingMode result = null;
			if (num == 0x809)
			{
				result = FormattingMode.TestMix(prms);
				// When the first two 16-bit values of the payload are 0x600 and 0x5 and no
				// encoding was forced, CodePage becomes null. Later string reads then receive a
				// null encoding, and 0x41E records take their other constructor. A later 0x42
				// record can still set a code page again.
				if (FlexCel.Core.FakeRegistry.TestMapUInt16(prms, 0) == 0x600 && FlexCel.Core.FakeRegistry.TestMapUInt16(prms, 2) == 0x5 &&
                   !CodePageWasChanged)
				{
					CodePage = null;
				}
			}

            MemberContext.SetDeleteRoles(num);
			return result;			
		}

		/// <summary>
		/// As in ModifyBy, this reader has no result for this call and signals ErrInternal.
		/// </summary>
		internal override OneRowTable BoundLerp()
		{
			InputArg.TransformUri(XlsErr.ErrInternal);
			return null;
		}


		/// <summary>
		/// Reads one record through GetClause and dispatches it on its id to MemberContext,
		/// converting the payload first where the target expects another layout. For several ids
		/// firstTarget picks between two MemberContext methods. Ids with no case are read and
		/// otherwise dropped. SetDeleteRoles is called with the id after every record, handled or
		/// not.
		/// </summary>
		internal override void SetCursor(GenClass cell, bool firstTarget)
		{
			int num;
			byte[] prms;
			TSheetOptionsRecord continues;
			GetClause(cell, out num, out prms, out continues);
            switch (num)
            {
                case 0x0A:
                    FieldBase formulaInfo = new FieldBase(num, prms, null);

                    if (firstTarget)
                    {
                        MemberContext.TestAppend(formulaInfo);
                    }
                    else
                    {
                        MemberContext.TestPush(formulaInfo);
                    }

                    break;

                // A code page record changes CodePage for every string read after it, unless
                // globalEncoding was given.
                case 0x42:
                    ReadCodePage(prms);
                    break;

                case 0x60:
                    MemberContext.GetSpan();
                    break;

                // Both 0x06 and 0x406 hold a string whose length sits at offset 20. It is
                // re-encoded using the charset resolved from the 16-bit value at offset 4 before
                // UserInfo parses it.
                case 0x06:
                    ReadCellXF(cell, prms);
                    MemberContext.GetCountBasic(cell, UserInfo.ParseScopeSet(GoBack, ConvertStringAt(prms, 20, GetCellEncoding(prms, 4)), TypeKW));
                    break;

                case 0x406:
                    ReadCellXF(cell, prms);
                    MemberContext.GetCountBasic(cell, UserInfo.ExceptionTest3(GoBack, ConvertStringAt(prms, 20, GetCellEncoding(prms, 4)), TypeKW));
                    break;

                case 0x4BC:
                    MemberContext.OnClick(cell, ConvertStringAt(prms, 8, GetCellEncoding(prms, 4)));
                    break;

                // Queued, not applied: WriteReloc needs the ExcelFile to lay the comments out.
                // Records read while StartElement is negative are dropped.
                case 0x1C:
                    if (this.StartElement >= 0)
                    {
                        List<SingletonCache> cmts;
                        int i = this.StartElement;
                        if (!formulaComments.TryGetValue(i, out cmts))
                        {
                            cmts = new List<SingletonCache>();
                            formulaComments.Add(i, cmts);
                        }
                        cmts.Add(new SingletonCache(prms, CodePage));
                    }
                    
                    break;

                case 0x85:
                    MemberContext.ResolveUrl(new LessCompiler(FlexCel.Core.FakeRegistry.StartAttaching(prms, 0), FlexCel.Core.FakeRegistry.TestMapUInt16(prms, 4),
                         BsonCreatorMap.TestOutInline(false, prms, 6, CodePage)));
                    break;

                case 0x21:
                case 0x221:
                    MemberContext.ProcessAlpha(Applications.GenerateClass(GoBack, num, ConvertStringAt(prms, 12, CodePage), TypeKW));
                    break;

                case 0x201:
                    ReadCellXF(cell, prms);
                    MemberContext.LookupPrefix(cell, HtmlElement.GuidField);
                    break;

                case 0x205:
                    ReadCellXF(cell, prms);
                    MemberContext.LookupPrefix(cell, new SelectionLayer(prms));
                    break;

                case 0x203:
                    ReadCellXF(cell, prms);
                    MemberContext.LookupPrefix(cell, new IntegralSet(prms));
                    break;

                case 0xBE:
                    MemberContext.CanHandleType(cell, new SimpleProperty(num, prms, Identifiers, continues));
                    break;

                case 0xBD:
                    MemberContext.CanHandleType(cell, new FlexCel.Core.CompileSass(num, prms, Identifiers, continues));
                    break;

                case 0x27E:
                    ReadCellXF(cell, prms);
                    MemberContext.LookupPrefix(cell, new SomeSettings(prms));
                    break;

                case 0x207:
                    MemberContext.IsStartToken(cell, new ESConsts(ReadString(true, prms, 0, CodePage)));
                    break;

                // Besides handing the record over, this case updates FirstLineStart through
                // ReturnStrings.SetMaxSize and counts each 0xE0 record in GacEntries.
                case 0xE0:
                    MemberContext.CopyValue(new AddFunction(num, prms, expr, ParentWindow, Identifiers, CodePage));

                    ReturnStrings.SetMaxSize(prms, ref FirstLineStart);
                    GacEntries++;
                    break;

                case 0x87D:
                    MemberContext.Input7(new ContextImpl(prms, continues));
                    break;

                case 0x87C:
                    MemberContext.LengthIs60(new ReturnStrings(prms));
                    break;

                case 0x31:
                    MemberContext.Route7(new XshdElement(num, prms, CodePage));
                    break;

                // With no code page (see Tilde1) the raw payload is passed on. Otherwise the
                // string at offset 2 is decoded, with the 16-bit value at offset 0 and the
                // ExcelFile recovery mode and file name.
                case 0x41E:
                    if (CodePage == null)
                    {
                        MemberContext.GitXdgConfig(new FlexCel.Core.VdirInput(num, prms));
                    }
                    else
                    {
                        MemberContext.GitXdgConfig(new FlexCel.Core.VdirInput(ReadString(false, prms, 2, CodePage), FlexCel.Core.FakeRegistry.TestMapUInt16(prms, 0), this.finalStream.RecoveryMode, this.finalStream.ActiveFileName));
                    }
                    break;

                case 0x92:
                    if (firstTarget)
                    {
                        MemberContext.ConvertCatch(new CV_modifier(num, prms, continues));
                    }
                    else
                    {
                        MemberContext.OnProgramExit(new CV_modifier(num, prms, continues));
                    }
                    break;

                case 0x293:
                    MemberContext.TestMapIdField(new OptionContext(num, prms, Identifiers, CodePage));
                    break;

                case 0x892:
                    MemberContext.UpdateFoldings(new BaseTableQuery(num, prms, continues));
                    break;

                // The string starts at offset 6 and is decoded with the charset resolved from
                // offset 4.
                case 0x204:
                    ReadCellXF(cell, prms);
                    MemberContext.TestPushAll(cell, new OptionChanged(BsonCreatorMap.UnboxIfNeeded(true, prms, 6, GetCellEncoding(prms, 4))));
                    break;

                case 0xD6:
                    ReadCellXF(cell, prms);
                    MemberContext.ReadContents(cell, new FlexCel.Core.HttpBeginSend(ConvertRichString(prms)));
                    break;

                case 0x208:
                    MemberContext.Reload(cell, new CecilLoader(prms, Identifiers));
                    break;

                case 0x18:
                    MemberContext.ProcessWrite(CreateName(num, prms));
                    break;

                case 0x236:
                    MemberContext.ExpandCapacity(AMB_Settings.CreateIsTrue(num, prms));
                    break;

                // Reaching this id here means a continuation record with no record before it to
                // continue, so the input is reported invalid.
                case 0x3C:
                    InputArg.TransformUri(XlsErr.ErrExcelInvalid);
                    break;

                case 0x15:
                    MemberContext.Blacken(BsonCreatorMap.UnboxIfNeeded(false, prms, 0, CodePage));
                    break;

                case 0x14:
                    MemberContext.AddMemberMap(BsonCreatorMap.UnboxIfNeeded(false, prms, 0, CodePage));
                    break;

                case 0x2B:
                    MemberContext.CreateFileW(prms);
                    break;

                case 0x26:
                    MemberContext.FindFieldNode(prms);
                    break;

                case 0x27:
                    MemberContext.AddedOverload(prms);
                    break;

                case 0x28:
                    MemberContext.Prefers(prms);
                    break;

                case 0x29:
                    MemberContext.MAsync(prms);
                    break;

                case 0xA1:
                    MemberContext.RemovePair(new XshdSpan(num, prms, continues));
                    break;

                case 0x2A:
                    MemberContext.IsDuplicate(prms);
                    break;

                case 0x84:
                    MemberContext.CreatePlugin(prms);
                    break;

                case 0x83:
                    MemberContext.GenerateName(prms);
                    break;

                case 0x81:
                    MemberContext.SetProcedures(prms);
                    break;

                case 0xE5:
                    MemberContext.TextSpecBasics(new ElementAccess(num, prms, continues));
                    break;

                case 0x17:
                    IgnoreRecord(prms);
                    break;

                case 0x8C:
                    MemberContext.RemapStandard(new GradientType(num, prms, continues));
                    break;

                case 0x3D:
                    if (firstTarget)
                    {
                        MemberContext.EnumValueName(new CV_special2(num, prms, continues));
                    }
                    else
                    {
                        MemberContext.BinaryWrite(new CV_special2(num, prms, continues));
                    }
                    break;

                case 0x23E:
                    MemberContext.GetElementType(CreateWindowOptions(prms));
                    break;

                case 0x41:
                    MemberContext.IAmSomeMethod(new ProxyOptions(num, prms));
                    break;

                case 0x1D:
                    MemberContext.SignOut(new OuterDest(num, prms, continues));
                    break;

                case 0xA0:
                    MemberContext.DualIdentifier(new TDefaultRowHeightRecord(num, prms, continues));
                    break;

                case 0x80:
                    MemberContext.CommitAsync(new SimpleJob2(num, prms, continues));
                    break;

                case 0x61:
                    MemberContext.FindName(prms);
                    break;

                // Both page-break cases widen each 2-byte entry to the 6-byte form built by
                // ConvertPageBreaks before constructing the record.
                case 0x1B:
                    MemberContext.ReadBinary(new SC_ACTION(num, ConvertPageBreaks(prms), continues));
                    break;

                case 0x1A:
                    MemberContext.DrawPolygonal(new Unsubscribe(num, ConvertPageBreaks(prms), continues));
                    break;

                // Bit 0x02 is set in the options word at offset 8 before the record is built.
                case 0x7D:
                    SetOptionBit(ref prms);
                    MemberContext.SoftWait(new AadGroupMember(num, prms, Identifiers, continues));
                    break;

                case 0x55:
                    MemberContext.ComputeHeader(prms);
                    break;

                case 0x99:
                    MemberContext.TriggersFired(prms);
                    break;

                case 0x225:
                    MemberContext.ProcessPackage(new SimpleMessage(num, prms, continues));
                    break;

                case 0x1001:
                    MemberContext.Test3655Case3(prms);
                    break;

                // Input containing this id cannot be read; it is reported as
                // NotSupportedEncryption.
                case 0x2F:
                    InputArg.TransformUri(XlsErr.ErrNotSupportedEncryption);
                    break;

                case 0x12:
                    if (firstTarget)
                    {
                        MemberContext.MainTeardown(new OwinConstants(num, prms, continues));
                    }
                    else
                    {
                        MemberContext.AnchorPoint2(new OwinConstants(num, prms, continues));
                    }
                    break;

                case 0x19:
                    MemberContext.Test1x2(new FlexCel.Core.EventExpr(num, prms, continues));
                    break;

                case 0x63:
                    MemberContext.DoAutoArchive(new GoToStatement(num, prms, continues));
                    break;

                case 0xDD:
                    MemberContext.LoadFileData(new Notification(num, prms, continues));
                    break;

                case 0x13:
                    if (firstTarget)
                    {
                        MemberContext.GetAllTypeMaps(new FileUtil(num, prms, continues));
                    }
                    else
                    {
                        MemberContext.MetastreamOf(new FileUtil(num, prms, continues));
                    }
                    break;

                case 0x86:
                    MemberContext.GetCredentials(new FlexCel.Core.PolyFillType(num, prms, continues));
                    break;

                // The record is built on a fresh 112-byte buffer, not on prms; the only value
                // carried over from the payload is the string at offset 0, stored in NewPassword.
                case 0x5C:
                    StatusForDto access = new StatusForDto(num, new byte[112], null);
                    access.NewPassword = ReadString(false, prms, 0, CodePage);
                    if (firstTarget)
                    {
                        MemberContext.HashSettings(access);
                    }
                    else
                    {
                        MemberContext.AddOrderBy(access);
                    }
                    break;

                case 0x5B:
                    MemberContext.TestSpecDivide(new FlexCel.Core.DailyCalendar(num, BsonCreatorMap.UnboxIfNeeded(false, prms, 4, CodePage), continues));
                    break;

                case 0x1AF:
                    MemberContext.IsInputKey(new SecureData(num, prms, continues));
                    break;

                case 0x1BC:
                    MemberContext.MetaWraps(new DestObject(num, prms, continues));
                    break;

                case 0x8D:
                    MemberContext.StartPlugins(prms);
                    break;

                case 0x22:
                    MemberContext.RunOpenQasm(prms);
                    break;

                case 0x40:
                    MemberContext.IsDefined(prms);
                    break;

                case 0x1B7:
                    MemberContext.ArrayUInt(prms);
                    break;

                case 0x0E:
                    MemberContext.IntComplex(prms);
                    break;

                case 0xDA:
                    MemberContext.ExitCallback(new OAuthReporting(num, prms, continues));
                    break;

                case 0x0D:
                    MemberContext.ParseFile(prms);
                    break;

                case 0x0C:
                    MemberContext.GetNewOffset(prms);
                    break;

                case 0x0F:
                    MemberContext.AddOverload(prms);
                    break;

                case 0x11:
                    MemberContext.SendAsset(prms);
                    break;

                case 0x10:
                    MemberContext.CloseScope(prms);
                    break;

                case 0x5F:
                    MemberContext.HandleProvider(prms);
                    break;

                case 0x82:
                    MemberContext.BuildHelpCard(prms);
                    break;

                // Only pictures are remembered, so a 0x7F record right after a non-picture 0x5D
                // sees null.
                case 0x5D:
                    var picture = new Service2(prms, finalStream, continues);
                    if (picture.ErrorInImport2() == TObjectType.Picture)
                    {
                        lastPicture = picture;
                    }
                    MemberContext.DoSerialize(picture);
                    break;

                // lastPicture reaches here only when this record directly follows the 0x5D record
                // (GetClause clears it otherwise); it is then consumed.
                case 0x7F:
                    MemberContext.MissingColon(new XshdRegexType(prms, lastPicture, continues));
                    lastPicture = null;
                    break;

                case 0xAB:
                    MemberContext.SimpleNames(prms);
                    break;
            }

            MemberContext.SetDeleteRoles(num);
		}

		/// <summary>
		/// Consumes the record and notifies SetDeleteRoles; no value is produced.
		/// </summary>
		internal override OneRowTable ItemEqual1(GenClass cell)
		{
			int num;
			byte[] prms;
			TSheetOptionsRecord continues;
			GetClause(cell, out num, out prms, out continues);
			
			MemberContext.SetDeleteRoles(num);
			return null;
		}

		/// <summary>
		/// Shared first step of every record read. It takes id and payload from the loaded header,
		/// applies the OVERRIDE.Defined transform, resets the cell fields a later ReadCellXF may
		/// fill, loads the next header, and collects any continuation records that follow into
		/// continues. On an exhausted stream it fakes a zero-length 0x0A header instead.
		/// </summary>
		private void GetClause(GenClass cell, out int reqValue, out byte[] values, out TSheetOptionsRecord continues)
		{
			reqValue = OnSuccess.Friends;

            values = new byte[OnSuccess.AgeSpecified];
            Stream.NoReturnValue(values, values.Length);
			
			continues = null;
            if (OVERRIDE.Defined != null && reqValue != 0x809 && reqValue != 0xe1)
            {
                values = OVERRIDE.Defined.ReadInt32(values, (Stream.Guilty - values.Length), 0, values.Length, values.Length);
            }

			if (cell != null)
			{
				// Stencil takes the first 16-bit value only when more than two bytes are present;
				// a payload of exactly two bytes leaves it 0.
				if (values.Length > 2)
				{
					cell.Stencil = BitConverter.ToUInt16(values, 0);
				}
				else
				{
					cell.Stencil = 0;
				}

				cell.ImplicitRole = 0;
				cell.Nanosecond = 0;
			}

			bool nextRecord = !ColorInHigh;
           
            if (nextRecord)
            {
                Stream.NoReturnValue(OnSuccess.IsSparse, OnSuccess.TypeInstance);
				switch (OnSuccess.Friends)
				{
					case 0x3C:
					case 0x43C:
					case 0x812:
					case 0x875:
					case 0x87F:
					case 0x89F:
						continues = GetLinePoints();
						break;
				}
            }
            else
            {
                OnSuccess.Friends = 0x0A;
				OnSuccess.AgeSpecified = 0;
            }

			// This reset must run after the payload is taken but before the caller's switch, so a
			// 0x5D case can set lastPicture again for the record that follows.
			if (reqValue != 0x7F)
			{
				lastPicture = null;
			}
		}

		/// <summary>
		/// After the base step, writes every queued comment into finalStream, switching ActiveSheet
		/// to index plus one for each group. Example: comments queued under StartElement 2 are
		/// written with ActiveSheet 3. Each comment gets standard properties with an autofitted
		/// anchor, the queue is emptied, and the previous active sheet is restored if it changed.
		/// </summary>
		internal override void WriteReloc()
		{
			base.WriteReloc();
			int oldActiveSheet = finalStream.ActiveSheet;
            foreach (int sheet in formulaComments.Keys)
            {
                List<SingletonCache> cmts;
                if (formulaComments.TryGetValue(sheet, out cmts))
                {
                    finalStream.ActiveSheet = sheet + 1;
                    foreach (var cmt in cmts)
                    {
                        TCommentProperties prm = TCommentProperties.CreateStandard(cmt.TagKey, cmt.UserInitiated, finalStream);

                        //Autofit and expand comments.
                        prm.Anchor = finalStream.AutofitComment((TRichString)cmt.Months, 1.6, false, 1.2, 0, prm.Anchor);
                        finalStream.SetComment(cmt.TagKey, cmt.UserInitiated, cmt.Months, "", prm);
                    }
                }
            }
			formulaComments.Clear();
			if (finalStream.ActiveSheet != oldActiveSheet)
			{
				finalStream.ActiveSheet = oldActiveSheet;
			}
		}

		/// <summary>
		/// ORs 0x02 into the 16-bit value at offset 8, e.g. 0x0005 becomes 0x0007; the array is
		/// changed in place.
		/// </summary>
		private void SetOptionBit(ref byte[] data)
		{
			FlexCel.Core.FakeRegistry.TestArgb(data, 8, FlexCel.Core.FakeRegistry.TestMapUInt16(data, 8) | 0x02);
		}


		/// <summary>
		/// Sets the two cell fields from the 16-bit values at offsets 2 and 4; the second is mapped
		/// through Identifiers.EnableReadAll when Identifiers exists. A null cell is ignored.
		/// </summary>
		private void ReadCellXF(GenClass cell, byte[] data)
		{
			if (cell == null) return;

			cell.ImplicitRole = FlexCel.Core.FakeRegistry.TestMapUInt16(data, 2);
			cell.Nanosecond = FlexCel.Core.FakeRegistry.TestMapUInt16(data, 4);
			if (Identifiers != null)
			{
                cell.Nanosecond = Identifiers.EnableReadAll(cell.Nanosecond);
			}

		}

        /// <summary>
        /// Used for 0x17, whose payload is discarded.
        /// </summary>
        private void IgnoreRecord(byte[] data)
		{
        }

        /// <summary>
        /// Parses a 14-byte header followed by variable strings; profileName tracks how far past
        /// offset 14 the reader is. data[3] is the length of the first string and the 16-bit value
        /// at 4 the length of the expression after it. Bytes 10 to 13 give lengths of four more
        /// strings read in turn, each only if bytes remain and its length is nonzero. Example:
        /// data[3]=5, length 10, data[10]=3 puts the string at 14, the expression at 19 and the
        /// next string at 29.
        /// </summary>
        private FlexCel.Core.QueryLetClause CreateName(int recordId, byte[] data)
		{
			if (data.Length < 14)
			{
				InputArg.TransformUri(XlsErr.ErrExcelInvalid);
			}

			int cur = FlexCel.Core.FakeRegistry.TestMapUInt16(data, 0);
			string cluster = null;
			if(data[2] != 0)
			{
				cluster = Convert.ToString((char)data[2], CultureInfo.InvariantCulture);
			}

			int profileName = 0;
			string prof = null;
			if (data[3] > 0)
			{
				prof = BsonCreatorMap.ItemQuestion2(false, data, 14, data[3], CodePage);
			}
			profileName += data[3];		

			BlueFunction blip;
			// With no bytes left for the expression, a BlueFunction with null is used and the
			// offset is not advanced by the declared expression length.
			if (14 + profileName >= data.Length)
			{
				blip = new BlueFunction(null);
			}
			else
			{
				bool compressed, unicode;
				int len;
				byte[] picKey = ConvertString(data, 14 + profileName, FlexCel.Core.FakeRegistry.TestMapUInt16(data, 4), out len, CodePage);
				blip = Source1.GetNewEnum(GoBack, -1, -1, picKey, 14 + profileName, len, true, TypeKW, out compressed, out unicode);
				profileName += FlexCel.Core.FakeRegistry.TestMapUInt16(data, 4);
			}
			
			// The stored value is one-based; 0 becomes -1 here.
			int tag = FlexCel.Core.FakeRegistry.TestMapUInt16(data, 8) - 1;

			string fileString2 = null;
			if (14 + profileName < data.Length && data[10] > 0)
			{
				fileString2 = BsonCreatorMap.ItemQuestion2(false, data, 14 + profileName, data[10], CodePage);
				profileName += data[10];				
			}
			string fileString3 = null;
			if (14 + profileName < data.Length && data[11] > 0)
			{
				fileString3 = BsonCreatorMap.ItemQuestion2(false, data, 14 + profileName, data[11], CodePage);
				profileName += data[11];				
			}
			string fileString4 = null;
			if (14 + profileName < data.Length && data[12] > 0)
			{
				fileString4 = BsonCreatorMap.ItemQuestion2(false, data, 14 + profileName, data[12], CodePage);
				profileName += data[12];				
			}
			string fileString5 = null;
			if (14 + profileName < data.Length && data[13] > 0)
			{
				fileString5 = BsonCreatorMap.ItemQuestion2(false, data, 14 + profileName, data[13], CodePage);
				profileName += data[13];				
			}

			return new FlexCel.Core.QueryLetClause(recordId, blip, cur, prof, cluster, tag, fileString2, fileString3, fileString4, fileString5, null);
		}

		/// <summary>
		/// Copies the 16-bit values at offsets 0, 2 and 4 into the three fields.
		/// </summary>
		private ExistingArrays CreateWindowOptions(byte[] data)
		{
			return new ExistingArrays(false)
				{
					Member3 = FlexCel.Core.FakeRegistry.TestMapUInt16(data, 0), 
					Negative = FlexCel.Core.FakeRegistry.TestMapUInt16(data, 2), 
					DateOfBirthRow = FlexCel.Core.FakeRegistry.TestMapUInt16(data, 4)
				};
		}
		
		/// <summary>
		/// Handles a string whose 16-bit length sits at pos and whose characters follow at pos+2.
		/// It returns the bytes before the string plus the re-encoded string, with the length field
		/// at pos overwritten by the new length. Bytes after the original string are not carried
		/// over.
		/// </summary>
		private byte[] ConvertStringAt(byte[] data, int pos, Encoding encoding)
		{
			int newSize;
			byte[] newPropArray = ConvertString(data, pos + 2, FlexCel.Core.FakeRegistry.TestMapUInt16(data, pos), out newSize, encoding);
			FlexCel.Core.FakeRegistry.TestArgb(newPropArray, pos, newSize);
			return newPropArray;
		}

		/// <summary>
		/// Re-encodes len bytes at pos through VarReader using encoding, adding entries to
		/// formulaCatalog. The result is data[0..pos) followed by the converted text, sized pos
		/// plus AsDateTime. newLen is the bytes past pos minus BodyEnd.
		/// </summary>
		private byte[] ConvertString(byte[] data, int pos, int len, out int newLen, Encoding encoding)
		{
			VarReader s = new VarReader();
			s.ReadTextFrom(data, pos, pos + len, formulaCatalog, null, TwoFactorInput.PostcodeRow, encoding, 5, false);
			int strSizeDif = s.AsDateTime;
			byte[] newPropArray = new byte[pos + strSizeDif];

			Array.Copy(data, 0, newPropArray, 0, pos);

			s.TypeChar(newPropArray, pos);

			newLen = newPropArray.Length - pos - s.BodyEnd;
            
			return newPropArray;			
		}

		/// <summary>
		/// Resolves the encoding for the 16-bit charset value at pos, falling back to CodePage when
		/// the payload is too short to hold it. The value is reduced to a byte through the cache,
		/// looked up there, and computed and stored on a miss. Charsets that fall back to CodePage
		/// cache whatever CodePage was at their first lookup.
		/// </summary>
		private Encoding GetCellEncoding(byte[] data, int pos)
		{
			if (data == null || data.Length < pos + 2)
				return CodePage;
			byte cp8 = encodingCache.FixAllTypes(finalStream, FlexCel.Core.FakeRegistry.TestMapUInt16(data, pos));

			Encoding codePageEncoding;
			bool computed = encodingCache.UpdateIndices(cp8, out codePageEncoding);
			if (computed)
				return codePageEncoding;
			codePageEncoding = EncodingFromCharSet(cp8);
			encodingCache.MakeOptions(cp8, codePageEncoding);


			return codePageEncoding;
		}
	
	
		/// <summary>
		/// Maps a charset byte to a code page, e.g. 128 to 932 and 204 to 1251; 0 and any unlisted
		/// value give the current CodePage.
		/// </summary>
		private Encoding EncodingFromCharSet(byte charSet)
		{
			switch(charSet)
			{
				case 0:
					return CodePage;					
				case 128:
					return ArgModel.SetIsUsed(932);
				case 129:
					return ArgModel.SetIsUsed(949);
				case 134:
					return ArgModel.SetIsUsed(936);
				case 136:
					return ArgModel.SetIsUsed(950);
				case 161:
					return ArgModel.SetIsUsed(1253);
				case 162:
					return ArgModel.SetIsUsed(1254);
				case 177:
					return ArgModel.SetIsUsed(1255);
				case 178:
					return ArgModel.SetIsUsed(1256);
				case 186:
					return ArgModel.SetIsUsed(1257);
				case 204:
					return ArgModel.SetIsUsed(1251);
				case 238:
					return ArgModel.SetIsUsed(1250);
			}
			return CodePage;
		}

        /// <summary>
        /// Rebuilds a payload with 6 fixed bytes, a string with its 16-bit length at offset 6, a
        /// 1-byte run count, and runs of two 1-byte values each. The output keeps the 6 bytes and
        /// writes the string re-encoded by StopHost. It then adds the count as 16 bits and widens
        /// each run to two 16-bit values, 4 bytes per run. Example: string length 5 and 2 runs need
        /// at least 8+5+1+4=18 input bytes and produce 6+newFmlaLength+2+8 bytes.
        /// </summary>
        private byte[] ConvertRichString(byte[] data)
		{
			string s2 = BsonCreatorMap.TestOutInline(true, data, 6, GetCellEncoding(data, 4));
			StopHost errHandler = new StopHost(ImageActions.SkillModeAuth, s2, null, false);
			if (data.Length < 8)
			{
				InputArg.TransformUri(XlsErr.ErrExcelInvalid);
			}
			int oldFmlaLength = FlexCel.Core.FakeRegistry.TestMapUInt16(data, 6);
			if (data.Length < 8 + oldFmlaLength + 1)
			{
				InputArg.TransformUri(XlsErr.ErrExcelInvalid);
			}
			int tokens = data[8 + oldFmlaLength];
			if (data.Length < 8 + oldFmlaLength + 1 + tokens * 2)
			{
				InputArg.TransformUri(XlsErr.ErrExcelInvalid);
			}

			int newFmlaLength = errHandler.IsRLine();
			
			byte[] newPropArray = new byte[6 + newFmlaLength + 2 + 4 * tokens];
			Array.Copy(data, 0, newPropArray, 0, 6);
			errHandler.ProcessLine(newPropArray, 6);

			FlexCel.Core.FakeRegistry.TestArgb(newPropArray, 6 + newFmlaLength, tokens);
			for (int i = 0; i < tokens; i++)
			{
				FlexCel.Core.FakeRegistry.TestArgb(newPropArray, 6 + newFmlaLength + 2 + i * 4, data[8 + oldFmlaLength + 1 + i * 2]);
				FlexCel.Core.FakeRegistry.TestArgb(newPropArray, 6 + newFmlaLength + 2 + i * 4 + 2, data[8 + oldFmlaLength + 1 + i * 2 + 1]);
			}
			return newPropArray;
		}

        /// <summary>
        /// Drops the leading 16-bit count and derives the entry count from the length instead:
        /// (length-2)/2. Each 2-byte value becomes a 6-byte entry with the value at entry offset 0
        /// and 255 at entry offset 4. Example: an 8-byte payload gives 3 entries and a 20-byte
        /// result.
        /// </summary>
        private byte[] ConvertPageBreaks(byte[] data)
		{
			if (data.Length < 2)
			{
				InputArg.TransformUri(XlsErr.ErrExcelInvalid);
			}
			int tokens = (data.Length - 2)/2;
			
			byte[] newPropArray = new byte[2 + 6 * tokens];
			FlexCel.Core.FakeRegistry.TestArgb(newPropArray, 0, tokens);
			for (int i = 0; i < tokens; i++)
			{
				FlexCel.Core.FakeRegistry.TestArgb(newPropArray, 2 + i * 6, FlexCel.Core.FakeRegistry.TestMapUInt16(data, 2 + i * 2));
				FlexCel.Core.FakeRegistry.TestArgb(newPropArray, 6 + i * 6, 255);
			}
			return newPropArray;
		}
		
		private string ReadString(bool flag, byte[] data, int pos, Encoding encoding)
		{	
			return BsonCreatorMap.TestOutInline(flag, data, pos, encoding);
		}

        /// <summary>
        /// Sets CodePage from the 16-bit value at offset 0 unless globalEncoding was given. 367
        /// uses ArgModel.KbQuestion, 1200 uses Encoding.Unicode, 0x8000 maps to 10000 and 0x8001 to
        /// 1252. Any other value is used as the code page number directly, e.g. 1251.
        /// </summary>
        private void ReadCodePage(byte[] data)
		{			
			if(CodePageWasChanged) return;

			int cp32 = FlexCel.Core.FakeRegistry.TestMapUInt16(data, 0);
			switch (cp32)
			{
				case 367:
					CodePage = ArgModel.KbQuestion;
					return;
				case 1200:	//Unicode
					CodePage = Encoding.Unicode;
					return;
				case 0x8000:
					//Default Mac
					CodePage = ArgModel.SetIsUsed(10000);
					return;
				case 0x8001:
					CodePage = ArgModel.SetIsUsed(1252);
					return;
				default:
					CodePage = ArgModel.SetIsUsed(cp32);
					return;
			}	
		}	
		#endregion

	}
}
