/*
 * Reads a record-based binary workbook stream and turns each record into calls on PostRequest,
 * rewriting several record layouts into other byte layouts along the way. The caller first sets
 * the encoding and creates the working collections with ResourceExists. It may then probe the
 * first record with ExitProcess, and afterwards reads records through WhenAnyDynamic, RemoveRecord
 * or GetPathForNode, each of which gets its payload from CreateMe. CreateMe reads the current
 * payload, reads the next header into Interactive.ElseBlock and, when continuation records follow,
 * chains them with GetAttribute. MovedII tracks the read position against the length snapshot
 * taken at construction, ConsoleWindow, FindEscape, LastMove and LastLineStartTo carry data from
 * one record to a later one, and MakePinnedType turns the collected LocationsBag entries into
 * workbook comments.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A helper class to read an Excel spreadsheet.
    /// </summary>
    internal class SuspensionHost : ManyTypRef
    {
        #region Variables

        /// <summary>
        /// Source stream. Payload and header reads go through HasModifier so that MovedII moves
        /// with them; SetLimit seeks it directly and advances MovedII by the same amount.
        /// </summary>
        private Stream FilterFormula;

        /// <summary>
        /// Gets the current code page being used by this reader.
        /// </summary>
		private Encoding Runat;

		/// <summary>
		/// Created by ResourceExists and null until then. ClearSetting hands it to
		/// Authenticator.DocumentBody, and ToHtmlString later calls GetImageData on each of its
		/// entries.
		/// </summary>
		private HostFactory StorageName;
        /// <summary>
        /// RemoveBuffer1 adds one Montgomery to it for each 0x17 record, and it is passed to every
        /// ClearSetting call, so entries added earlier are seen by later calls.
        /// </summary>
        private MiscExtensions IgnoreLimitTest;

		/// <summary>
		/// Set only when ResourceExists receives a non-null encoding. While it is true,
		/// BindSetIndex ignores code page records and WhenAnyDynamic leaves Runat alone.
		/// </summary>
		private bool SeqNum;
		/// <summary>
		/// Holds the CharSerializer of the last 0x5D record when its BasicQuerying result is
		/// TObjectType.Picture. The 0x7F branch passes it to ClaimsResponse and then clears it, and
		/// CreateMe clears it for any other record id, so it only reaches a 0x7F record that
		/// directly follows.
		/// </summary>
		private CharSerializer ConsoleWindow;
		/// <summary>
		/// ThrowExpr from the last 0x31 record, waiting for a following 0x45 record to set its
		/// KeyType. CreateMe keeps it only across records with id 0x45 or 0x32, and the 0x45 branch
		/// clears it after use.
		/// </summary>
		private ThrowExpr FindEscape;
        /// <summary>
        /// Set by ExitProcess from the second byte of the probed record (0x00 gives 2, 0x02 gives
        /// 3, 0x04 gives 4) and 0 until then. It is passed as the version to ClearSetting for
        /// 0x0221 and 0x0218 records.
        /// </summary>
        private int LayoutType;

        /// <summary>
        /// Value of the last 0x44 record. When it is above zero, IsLiteralMatch uses it in place of
        /// a 6-bit index equal to 0x3F.
        /// </summary>
        private int Permission;
        /// <summary>
        /// Running index for 0x1E and 0x41E records. It starts at 0 and is increased after each
        /// one, so every OuterDest gets the next number.
        /// </summary>
        private int TreePathId;
        /// <summary>
        /// Two BecomeMaster entries built by the first 0x43 record and held back. RemoveRecord
        /// posts and clears them at the start of its next call, before that call reads its own
        /// record.
        /// </summary>
        private BecomeMaster[] LastMove;

        /// <summary>
        /// Workbook that receives the comments in MakePinnedType and supplies RecoveryMode and
        /// ActiveFileName for 0x1E and 0x41E records.
        /// </summary>
        private ExcelFile GroupId;

        /// <summary>
        /// Header and payload of the record read by ExitProcess, with the header in bytes 0 to 3
        /// and the payload from byte 4. MDCTest2 copies the header from it; CreateMe takes the
        /// payload from it and sets it to null, and after that all reads come from the stream.
        /// </summary>
        private byte[] IsInPlace;
        /// <summary>
        /// Read position kept by hand. It starts at the stream position at construction and is
        /// advanced only by HasModifier and SetLimit; it is never read back from the stream.
        /// </summary>
        private long MovedII;

        /// <summary>
        /// Stream length taken once at construction. ThreadPoolType and AssertData compare MovedII
        /// against it, so they do not see later changes to the stream length.
        /// </summary>
        private long LicKeyString;
        /// <summary>
        /// Passed unchanged, together with UseCrypto, to every BecomeMaster this class creates.
        /// </summary>
        private DynamicUtils IsTemp;
        private NullIdentifier UseCrypto;

        /// <summary>
        /// LocationsBag entries from 0x1C records. Each is decoded with the encoding current at its
        /// record and becomes a comment only in MakePinnedType.
        /// </summary>
        private List<LocationsBag> LastLineStartTo;
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the stream and collaborators and snapshots the length and position.
        /// ResourceExists must run before ToHtmlString, MakePinnedType or any record that uses the
        /// collections, because it creates them.
        /// </summary>
        internal SuspensionHost(Stream source, Model7 aPanoramaTheme, EpochRecordDto aRecovery, ExcelFile aWorkbook, DynamicUtils aRecentFileManager, NullIdentifier aLevel, ExitCommand someTracking, PrepareFlags somePointer, ErrorCodes someFormula, SimpleJob2 someDebuggingMode)
            :base(aRecovery, aWorkbook, someTracking, aWorkbook.XlsBiffVersion, aPanoramaTheme, somePointer, someFormula, aWorkbook.SearchTerm, someDebuggingMode)
		{
			FilterFormula = source;
			GroupId = aWorkbook;
			IsTemp = aRecentFileManager;
			UseCrypto = aLevel;
            LicKeyString = FilterFormula.Length;
            MovedII = FilterFormula.Position;
            // Stays 0 until ExitProcess accepts a probed record.
            LayoutType = 0;
		}
		#endregion

		#region Overriden methods
        /// <summary>
        /// Chooses the text encoding and creates fresh collections; calling it again replaces the
        /// collections and drops anything already gathered. A null argument leaves SeqNum as it
        /// was, so an encoding passed in an earlier call still blocks code page records.
        /// </summary>
        public void ResourceExists(Encoding aActiveEncoding)
        {
			if (aActiveEncoding != null)
			{
				Runat = aActiveEncoding;
				SeqNum = true;
			}
			else
			{
				// Without a caller encoding, text is decoded with PixelOp.OnActionRedone(1252)
				// until a code page record reaches BindSetIndex.
				Runat = PixelOp.OnActionRedone(1252);
			}
			
            StorageName = new HostFactory();
			IgnoreLimitTest = new MiscExtensions();

            LastLineStartTo = new List<LocationsBag>();
        }

        /// <summary>
        /// Prepares formatData with TestCreateNull(true) and TestQuantize, then calls GetImageData
        /// with its ModulesFolder and Jobtype on every HostFactory entry. The count is read once,
        /// before the loop.
        /// </summary>
        internal override void ToHtmlString(SimpleJob2 formatData)
        {
            formatData.TestCreateNull(true);
            formatData.TestQuantize();

			int resultCount = StorageName.Count;
            for (int fIdx = 0; fIdx < resultCount; fIdx++)
            {
				StorageName[fIdx].GetImageData(formatData.ModulesFolder, formatData.Jobtype);
            }
        }

        /// <summary>
        /// Raises XlsErr.ErrInternal through WebApiConfig.BatchImpl; neither argument is used.
        /// </summary>
        internal override void BuildInQuery(int formatId, SimpleJob2 formatData)
        {
            WebApiConfig.BatchImpl(XlsErr.ErrInternal, new object[0]);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// True once MovedII has reached or passed the length snapshot.
        /// </summary>
        internal override bool ThreadPoolType
        {
            get { return MovedII >= LicKeyString; }
        }

        /// <summary>
        /// True when reading position more bytes would pass the end. With MovedII 100 and
        /// LicKeyString 104, a value of 4 gives 104 &gt; 104, which is false, so the read may go
        /// ahead; a value of 5 gives true.
        /// </summary>
        internal bool AssertData(int position)
        {
            return MovedII + position > LicKeyString;
        }

        /// <summary>
        /// Returns KnownInfo.GenerationId for every instance.
        /// </summary>
        public override KnownInfo Nearest
        {
            get { return KnownInfo.GenerationId; }
        }


        /// <summary>
        /// Reads count bytes through FooRegistry.FindOrderPage and then advances MovedII by count.
        /// Every read that must count toward the end-of-data checks has to come through here.
        /// </summary>
        private void HasModifier(Stream stream, byte[] destination, int offset, int count)
        {
            FooRegistry.FindOrderPage(stream, destination, offset, count);
			MovedII += count;
        }

        /// <summary>
        /// Probes the first record. It reads a 4-byte header and a 4- or 6-byte payload into
        /// IsInPlace, and accepts the record only if byte 0 is 9, byte 1 is 0x00, 0x02 or 0x04, and
        /// the value at byte 6 is 0x10. Bytes are consumed before each test, so a false return
        /// after the first read leaves the stream and MovedII past what was read. After a true
        /// return, MDCTest2 and CreateMe replay the record from IsInPlace.
        /// </summary>
        internal bool ExitProcess()
        {
            IsInPlace = new byte[8];
            // Uses the live Length and Position rather than the snapshot. Eight bytes cover the
            // header plus the shortest payload that is accepted.
            if (FilterFormula.Length - FilterFormula.Position < 8) return false; //last record in incomplete.
            
            HasModifier(FilterFormula, IsInPlace, 0, 4);
            // The value at header byte 2 is the payload length. Only 4 and 6 are accepted; any
            // other value returns false.
            int bofLength = SparkleLink.PrintInteger(IsInPlace, 2);
            switch(bofLength)
            {
                case 4:
                case 6:
                    // For length 6 the buffer grows from 8 to 10 bytes so that the payload fits
                    // after the 4 header bytes.
                    if (bofLength > 4)
                    {
                        Array.Resize(ref IsInPlace, bofLength + 4);
                    }

                    HasModifier(FilterFormula, IsInPlace, 4, bofLength);

                    if (IsInPlace[0] != 9) return false; //BOF not found.
                    
                    // The second byte selects LayoutType; any other value rejects the probe.
                    switch(IsInPlace[1])
                    {
                        case 0x00:
                            LayoutType = 2;
                            break;
                        case 0x02:
                            LayoutType = 3;
                            break;
                        case 0x04:
                            LayoutType = 4;
                            break;
                        default: return false;
                            
                    }

                    int xlsVersion = SparkleLink.PrintInteger(IsInPlace, 4);
                    if (LayoutType < 2) LayoutType = xlsVersion;
                    
                    // The value at byte 6 must be 0x10, otherwise the probe fails after LayoutType
                    // has already been changed.
                    if (SparkleLink.PrintInteger(IsInPlace, 6) != 0x10) return false;
                    
                    break;
                default:
                    return false;
            }
            return true;

        }  
        /// <summary>
        /// Supplies the current header in Interactive.ElseBlock. After a successful probe it writes
        /// 0x0809 as the id and copies the rest of the header, up to Interactive.ReadCallCount,
        /// from IsInPlace, so the probed record is replayed under that id whatever its own id was.
        /// Otherwise it reads 4 header bytes from the stream.
        /// </summary>
        internal override void MDCTest2()
        {
			if (IsInPlace != null)
            {
                SparkleLink.ReadImage(Interactive.ElseBlock, 0, 0x0809);
                Array.Copy(IsInPlace, 2, Interactive.ElseBlock, 2, Interactive.ReadCallCount - 2);
                return;
            }
			HasModifier(FilterFormula, Interactive.ElseBlock, 0, 4);
        }


		/// <summary>
		/// Runs the base step first. It then creates one comment per pending LocationsBag at its
		/// BytesPerRead and TitleProperty position, with DrawFrame as the text, autofitting the
		/// anchor with fixed factors before SetComment. Clearing the list afterwards keeps a second
		/// call from adding the same comments again.
		/// </summary>
		internal override void MakePinnedType()
		{
			base.MakePinnedType();
			foreach (LocationsBag tor in LastLineStartTo)
			{
				TCommentProperties props = TCommentProperties.CreateStandard(tor.BytesPerRead, tor.TitleProperty, GroupId);
				props.Anchor = GroupId.AutofitComment(tor.DrawFrame, 1.6, false, 1.2, 0, props.Anchor);
				GroupId.SetComment(tor.BytesPerRead, tor.TitleProperty, tor.DrawFrame, "", props);
			}
            LastLineStartTo.Clear();
		}

        /// <summary>
        /// Does nothing; maxEntryCount comes back unchanged.
        /// </summary>
        internal override void InitAttributes(PencilTool textFormat, ref int maxEntryCount)
		{
		}

        /// <summary>
        /// Unlike the other reads, this one moves the stream with Seek, so FilterFormula has to be
        /// seekable, and no bytes are copied into any buffer.
        /// </summary>
        internal override void SetLimit()
		{
            // Skips the pending payload by moving the stream, and the tracked position with it.
            FilterFormula.Seek(Interactive.MissingElement, SeekOrigin.Current);
            MovedII += Interactive.MissingElement;
		}

        /// <summary>
        /// Always returns false.
        /// </summary>
        internal override bool GetEndPoint()
		{
			return false;
		}

        /// <summary>
        /// Raises XlsErr.ErrInternal; the null return is reached only if BatchImpl returns.
        /// </summary>
        internal override ThisIsNoJoke EnterWriteLock()
        {
            WebApiConfig.BatchImpl(XlsErr.ErrInternal, new object[0]);
            return null;
        }

        /// <summary>
        /// Raises XlsErr.ErrInternal in the same way as EnterWriteLock.
        /// </summary>
        internal override MvxReference GetYFromValue()
        {
            WebApiConfig.BatchImpl(XlsErr.ErrInternal, new object[0]);
            return null;
        }

        /// <summary>
        /// Reads the current record without filling a DTOObject. It returns an MvxCoordinates only
        /// for id 0x0809 and null for any other id; in both cases the id is passed to
        /// PostRequest.OutputJson.
        /// </summary>
        internal override MvxCoordinates WhenAnyDynamic()
        {
            int recordId;
            byte[] buff;
            Input1Checker nextNextRecord;
            CreateMe(null, out recordId, out buff, out nextNextRecord);
            MvxCoordinates fileSharing = null;
            switch (recordId)
            {
                case 0x0809:
                    fileSharing = MvxCoordinates.ReadMeta();
                    // A first payload value of 0x0600 clears Runat, unless the caller fixed the
                    // encoding.
                    if (SparkleLink.PrintInteger(buff, 0) == 0x0600 && !SeqNum)
                    {
                        Runat = null;
                    }
                    break;
            }
            PostRequest.OutputJson(recordId);
            return fileSharing;
        }

        /// <summary>
        /// Main per-record step. It flushes held-back entries, reads the record through CreateMe
        /// (which fills oStart), dispatches on the id to a PostRequest call, and reports the id to
        /// OutputJson after the switch; ids that are not listed are read and dropped. allowSlowPath
        /// picks between two PostRequest targets for ids 0x0A, 0x3D, 0x12, 0x13, 0x92 and 0x5C.
        /// </summary>
        internal override void RemoveRecord(DTOObject oStart, bool allowSlowPath)
        {
			// Entries stored by the first 0x43 record go out here in array order, each slot nulled
			// before posting, so they follow that record's OutputJson call.
			if (LastMove != null)
			{
				for (int i = 0; i < LastMove.Length; i++)
				{
					if (LastMove[i] != null)
					{
						BecomeMaster f = LastMove[i];
						LastMove[i] = null;
						PostRequest.SetOffsets(f);
					}
				}
			}
			LastMove = null;
			
			int recordId;
            byte[] buff;
            Input1Checker nextRecord;
            // After this call, Interactive already holds the next header, and any continuation
            // records are chained in nextRecord.
            CreateMe(oStart, out recordId, out buff, out nextRecord);

            switch (recordId)
            {
                // When no further header fits, CreateMe sets the next id to 0x0A with length 0, so
                // the call after the last record lands here with an empty buffer.
                case 0x000A:
                    EventSourced e = new EventSourced(recordId, buff, nextRecord);
					if (allowSlowPath)
					{
						PostRequest.TagType(e);
					}
					else
					{
						PostRequest.DefineMethod(e);
					}

                    break;

                // Changes Runat for all later text, unless SeqNum is set.
                case 0x0042:
                    BindSetIndex(buff); 
                    break;
                    
                case 0x0060:
                    PostRequest.PostEntry();
                    break;

                // IsLiteralMatch fills oStart, and SwitchMode rebuilds the payload with the text
                // from offset 16 passed through ClearSetting. The ids 0x0206 and 0x0406 use
                // LogLevelTest and SetHandler with version 3 and 4.
                case 0x0006:
                    IsLiteralMatch(oStart, buff);
                    PostRequest.Combinator(oStart, DynamicLoader.WriteSByte(
						this.Operator, this.SwitchMode(buff, 16, this.Runat), this.NewText));
                    break;
                case 0x0206:
                    LogLevelTest(oStart, buff);
					PostRequest.Combinator(oStart, DynamicLoader.WriteSByte(
						this.Operator, this.SetHandler(buff, 16, this.Runat, 3), this.NewText));
                    break;
                case 0x0406:
                    LogLevelTest(oStart, buff);
					PostRequest.Combinator(oStart, DynamicLoader.WriteSByte(
						this.Operator, this.SetHandler(buff, 16, this.Runat, 4), this.NewText));
                    break;
                // Nothing is posted now; the entry is kept for MakePinnedType.
                case 0x001C:
                    LastLineStartTo.Add(new LocationsBag(buff, Runat));
                    break;
                // Posted under id 0x0221 after RoundToOdd rewrites the payload, so both ids reach
                // DefaultFor in the 0x0221 layout.
                case 0x0021:
                    PostRequest.DefaultFor(VectorParent.CreateMetaData(
						this.Operator, 0x0221, this.RoundToOdd(buff, 7, this.Runat), 
                        this.NewText));
                    break;
                // Uses LayoutType as the version, so the result depends on the probe done by
                // ExitProcess.
                case 0x0221:
					PostRequest.DefaultFor(VectorParent.CreateMetaData(
						this.Operator, 0x0221, this.TestInclude(buff, 8, this.Runat, LayoutType), 
                        this.NewText));
					break;
                // The ids 0x0001 and 0x0201 differ only in how oStart is filled; both post
                // DynamicProxy.ClusterSizeEnv.
                case 0x0001:
                    IsLiteralMatch(oStart, buff);
                    PostRequest.EnterMode(oStart, DynamicProxy.ClusterSizeEnv);
                    break;
                case 0x0201:
                    LogLevelTest(oStart, buff);
                    PostRequest.EnterMode(oStart, DynamicProxy.ClusterSizeEnv);
                    break;
                // SerializeArray drops byte 6 so that the 0x0005 payload matches the 0x0205
                // layout, which is passed as is. The ids 0x0003 and 0x0203 follow the same
                // pattern.
                case 0x0005:
                    IsLiteralMatch(oStart, buff);
                    PostRequest.EnterMode(oStart, new PanoramaDemo(SerializeArray(buff)));
                    break;
				case 0x0205:
					LogLevelTest(oStart, buff);
					PostRequest.EnterMode(oStart, new PanoramaDemo(buff));
					break;
                case 0x0003:
                    IsLiteralMatch(oStart, buff);
                    PostRequest.EnterMode(oStart, new TypeNameObject(SerializeArray(buff)));
                    break;
                case 0x0203:
                    LogLevelTest(oStart, buff);
                    PostRequest.EnterMode(oStart, new TypeNameObject(buff));
                    break;
                case 0x027E:
                    LogLevelTest(oStart, buff);
                    PostRequest.EnterMode(oStart, new V1Loader(buff));
                    break;
                case 0x0002:
                    IsLiteralMatch(oStart, buff);
                    // The integer at offset 7 is widened to double, and V1Loader.TestAmbiguous
                    // decides whether V1Loader or TypeNameObject receives it.
                    double streamType = SparkleLink.PrintInteger(buff, 7);
                    if (V1Loader.TestAmbiguous(streamType))
                    {
				        PostRequest.EnterMode(oStart, new V1Loader(streamType));
					} else
					{
						PostRequest.EnterMode(oStart, new TypeNameObject(streamType));
					}
                    break;
                // The id 0x0004 uses AwaitInForEach with offsets 6 and 7, and 0x0204 uses
                // CheckGuidMatch with offset 6; both post a BsonType.
                case 0x0004:
                    IsLiteralMatch(oStart, buff);
                    PostRequest.UpdatePosition(oStart, 
                        new BsonType(ArraySeq_bool.AwaitInForEach(false, buff, 0x6, 0x7, Runat)));
                    break;
                case 0x0204:
                    LogLevelTest(oStart, buff);
                    PostRequest.UpdatePosition(oStart, 
                        new BsonType(ArraySeq_bool.CheckGuidMatch(true, buff, 0x6, Runat)));
                    break;
                // The ids 0x0007 and 0x0207 differ only in the bool passed to GetBase (false and
                // true); both read from offset 0.
                case 0x0007:
                    PostRequest.OptionalQuery(oStart, new VersionedEvent(GetBase(false, buff, 0, Runat)));
                    break;
                case 0x0207:
                    PostRequest.OptionalQuery(oStart, new VersionedEvent(GetBase(true, buff, 0, Runat)));
					break;
                // Stored for IsLiteralMatch on later records; nothing is posted.
                case 0x0044:
                    Permission = SparkleLink.PrintInteger(buff, 0);
                    break;
                // While ArithmeticMask is still 0, the record expands into three entries.
                // BreakLease(true, true) is posted now, while BreakLease(false, true) and the
                // plain BreakLease(false, false) result are held in LastMove, and ArithmeticMask
                // rises by 3. Later 0x43 records post one converted entry, pass it to
                // BlobRequest.PrintToConsole and raise ArithmeticMask by 1.
                case 0x0043:
                    byte[] a1 = BreakLease(buff, false, false);
				    if (ArithmeticMask == 0)
                    {
                        byte[] a2 = BreakLease(buff, true, true);
						PostRequest.SetOffsets(new BecomeMaster(0xE0, a2, this.IsTemp, this.UseCrypto, this.RegisterType, this.Runat));
						ArithmeticMask++;

						LastMove = new BecomeMaster[2];
						byte[] a3 = BreakLease(buff, false, true);
                        LastMove[0] = new BecomeMaster(0xE0, a3, this.IsTemp, this.UseCrypto, this.RegisterType, this.Runat);
                        ArithmeticMask++;

                        LastMove[1] = new BecomeMaster(0xE0, a1, this.IsTemp, this.UseCrypto, this.RegisterType, this.Runat);
                        ArithmeticMask++;
						break;
					}
					PostRequest.SetOffsets(new BecomeMaster(0xE0, a1, this.IsTemp, this.UseCrypto, this.RegisterType, this.Runat));
					BlobRequest.PrintToConsole(a1, ref MaxBlockNumber);
					ArithmeticMask++;
                    break;
                // The id 0x00E0 is posted as is. The ids 0x0243 and 0x0443 are first rebuilt into
                // the same 16-byte layout by FindAllAs and PrepareMessage.
                case 0x00E0:
                    PostRequest.SetOffsets(new BecomeMaster(recordId, buff, this.IsTemp, this.UseCrypto, this.RegisterType, this.Runat));
					BlobRequest.PrintToConsole(buff, ref MaxBlockNumber);
					ArithmeticMask++;
                    break;
                case 0x0243:
                    byte[] xf3 = FindAllAs(buff);
                    PostRequest.SetOffsets(new BecomeMaster(0xE0, xf3, this.IsTemp, this.UseCrypto, this.RegisterType, this.Runat));
					BlobRequest.PrintToConsole(xf3, ref MaxBlockNumber);
					ArithmeticMask++;
                    break;
                case 0x0443:
                    byte[] xf4 = PrepareMessage(buff);
                    PostRequest.SetOffsets(new BecomeMaster(0xE0, xf4, this.IsTemp, this.UseCrypto, this.RegisterType, this.Runat));
					BlobRequest.PrintToConsole(xf4, ref MaxBlockNumber);
					ArithmeticMask++;
                    break;
                // Only 0x0031 keeps its ThrowExpr in FindEscape for a following 0x45 record;
                // 0x0231 posts without keeping it. Both go through WrapIntoQuotes, with the flag
                // telling the two layouts apart.
                case 0x0031:
                    FindEscape = new ThrowExpr(0x31, WrapIntoQuotes(buff, true), Runat);
					PostRequest.TestImageNull(FindEscape);
                    break;
                case 0x0231:
                    PostRequest.TestImageNull(new ThrowExpr(0x31, WrapIntoQuotes(buff, false), Runat));
                    break;
                // The value is mapped by GoSomewhere before TExcelColor.AddWrapper. It is ignored
                // unless a 0x31 record came directly before, apart from any 0x32 records in
                // between.
                case 0x0045:
                    if (FindEscape != null) FindEscape.KeyType = TExcelColor.AddWrapper(GoSomewhere(SparkleLink.PrintInteger(buff, 0)));
                    FindEscape = null;
                    break;
                // The text starts at offset 0 for 0x1E and at offset 2 for 0x41E, and each record
                // gets the next TreePathId.
                case 0x001E:
                    PostRequest.ReadBackward(new OuterDest(GetBase(false, buff, 0, Runat), TreePathId, GroupId.RecoveryMode, GroupId.ActiveFileName));
                    TreePathId++;
                    break;
                case 0x041E:
                    PostRequest.ReadBackward(new OuterDest(GetBase(false, buff, 2, Runat), TreePathId, GroupId.RecoveryMode, GroupId.ActiveFileName));
                    TreePathId++;
                    break;
                case 0x0293:
                    PostRequest.Nominate(new MixinMatch(recordId, buff, this.RegisterType, this.Runat));
                    break;
                case 0x0008:
                    PostRequest.TestOrderBy(oStart, new CancelRef(VerifyMatchIs(buff), RegisterType));
                    break;
                case 0x0208:
                    PostRequest.TestOrderBy(oStart, new CancelRef(buff, RegisterType));
                    break;
                // The ids 0x18 and 0x218 go through WhatIWantToDo and GetStreamEvent, which read
                // the same kinds of fields at different offsets.
                case 0x0018:
                    PostRequest.ThrowIfFrozen(WhatIWantToDo(0x18, buff));
                    break;
                case 0x0218:
                    PostRequest.ThrowIfFrozen(GetStreamEvent(0x18, buff));
                    break;
                // The ids 0x36 and 0x37 are rebuilt into the 16-byte 0x236 layout by CustomRelator
                // and AllChars3 and posted under id 0x236.
                case 0x0036:
                    PostRequest.WriteLabelList(BsonDefaults.GetJson(0x236,
                        this.CustomRelator(buff)));
                    break;
                case 0x0037:
                    PostRequest.WriteLabelList(BsonDefaults.GetJson(0x236,
                        this.AllChars3(buff)));
                    break;
                case 0x0236:
                    PostRequest.WriteLabelList(BsonDefaults.GetJson(recordId, buff));
                    break;
                // The ids 0x23E and 0x3E both post a StringCoda; for 0x3E, CollectNodes first
                // packs five flag bytes.
                case 0x023E:
                    PostRequest.AddNewLayer(GetDeepAlias(buff));
                    break;
                // CreateMe and GetAttribute absorb continuation records that follow another
                // record, so one reaching the dispatcher on its own raises ErrExcelInvalid.
                case 0x003C:
                    WebApiConfig.BatchImpl(XlsErr.ErrExcelInvalid, new object[0]);
                    break;
                case 0x0015:
                    PostRequest.ReadOffQueue(ArraySeq_bool.CheckGuidMatch(false, buff, 0, Runat));
                    break;

                case 0x0014:
                    PostRequest.IsSameType(ArraySeq_bool.CheckGuidMatch(false, buff, 0, Runat));
					break;
                case 0x2B:
                    PostRequest.TestRange(buff);
					break;
                case 0x26:
                    PostRequest.PhaseTwo(buff);
					break;
                case 0x27:
                    PostRequest.NameConflict2(buff);
					break;
                case 0x28:
                    PostRequest.CheckType(buff);
					break;
                case 0x29:
                    PostRequest.FormatTimeSpan(buff);
					break;
                // AddAssets rebuilds the payload into a 34-byte layout before ClassA is built.
                case 0xA1:
                    PostRequest.MoveTo(new ClassA(recordId, this.AddAssets(buff), nextRecord));
					break;
                case 0x2A:
                    PostRequest.EatWhitespace(buff);
					break;

                case 0x84:
                    PostRequest.IsXmlType(buff);
					break;

                case 0x83:
                    PostRequest.KillNode(buff);
					break;
                case 0x81:
                    PostRequest.RenderBody(buff);
					break;
				// Adds a name to IgnoreLimitTest instead of posting anything.
				case 0x17:
				    RemoveBuffer1(buff);
					break;
                case 0x8C:
                    PostRequest.Update3D(new InputTypeModel(recordId, buff, nextRecord));
					break;
                // TestSecond rebuilds the payload into an 18-byte layout, and allowSlowPath
                // chooses between OpenAssembly and AddParameter.
                case 0x3D:
                    if (allowSlowPath)
                    {
                        PostRequest.OpenAssembly(new ServiceBuilder(recordId, TestSecond(buff), nextRecord));
                    }
                    else
                    {
                        PostRequest.AddParameter(new ServiceBuilder(recordId, TestSecond(buff), nextRecord));
                    }
                    break;
                case 0x3E:
                    PostRequest.AddNewLayer(CollectNodes(buff));
                    break;
                case 0x41:
                    PostRequest.LoWord(new GoogleConsumer(recordId, buff));
					break;
                case 0x1D:
                    PostRequest.ReadTypeInfo(new FlexCel.Core.TFormulaParser(recordId, buff, nextRecord));
					break;
                case 0xA0:
                    PostRequest.MDCTest(new AtomicLong(recordId, buff, nextRecord));
					break;
                case 0x80:
					PostRequest.TestIsNumber(new MemberCore(recordId, buff, nextRecord));
					break;
                // The ids 0x1B and 0x1A both go through UnloadSymbols, which widens 2-byte entries
                // into 6-byte slots.
                case 0x1B:
                    PostRequest.ConstructedBy(new ObjectCreator(recordId, this.UnloadSymbols(buff), nextRecord));
					break;
                case 0x1A:
                    PostRequest.WithILRanges(new SimpleMessage(recordId, UnloadSymbols(buff), nextRecord));
					break;
                case 0x24:
                    // The id 0x24 is rebuilt by TestPolygon2D, flagged by PeekObject and posted as
                    // 0x7D. A native 0x7D record only gets the PeekObject flag.
                    byte[] a = TestPolygon2D(buff);
					PeekObject(ref a);
					PostRequest.DrawHandler(new EpochRecord(0x7D, a, this.RegisterType, nextRecord));
					break;
                // The first integer is passed along with the per-column values that OptimizeMacros
                // builds.
                case 0x20:
                    PostRequest.WithFlags(SparkleLink.PrintInteger(buff, 0), this.OptimizeMacros(buff));
					break;
                case 0x7D:
                    PeekObject(ref buff);
                    PostRequest.DrawHandler(new EpochRecord(recordId, buff, this.RegisterType, nextRecord));
                    break;
                case 0x55:
				    PostRequest.GetLocals(buff);
					break;
                case 0x99:
                    PostRequest.PossibleNames(buff);
					break;
                // EnsureCapacity reduces the payload to the 4-byte 0x225 layout.
                case 0x25:
                    PostRequest.TestQueryNin(new JsonSchemaNode(0x225, this.EnsureCapacity(buff), nextRecord));
					break;
                case 0x225:
                    PostRequest.TestQueryNin(new JsonSchemaNode(recordId, buff, nextRecord));
					break;
                
                case 0x2F:
                    WebApiConfig.BatchImpl(XlsErr.ErrNotSupportedEncryption, new object[0]);
                    break;

                case 0x12:
                    if (allowSlowPath)
                    {
                        PostRequest.GetOrder(new TaskEntry(recordId, buff, nextRecord));
                    }
                    else
                    {
                        PostRequest.RequestAsync(new TaskEntry(recordId, buff, nextRecord));
                    }
                    break;
            
                case 0x19:
                    PostRequest.Equality1(new ProcessRunner(recordId, buff, nextRecord));
					break;
                case 0x63:
                    PostRequest.CloneStream(new DelayedEvents(recordId, buff, nextRecord));
					break;
                case 0xDD:
                    PostRequest.WarningDisable(new ChildObject(recordId, buff, nextRecord));
					break;
                case 0x13:
					if (allowSlowPath)
					{
						PostRequest.ForKey(new CryptoUtility(recordId, buff, nextRecord));
					} else
					{
						PostRequest.IsOSSuspended(new CryptoUtility(recordId, buff, nextRecord));
					}
					break;
                case 0x86:
					PostRequest.GenericUri(new PosConverter(recordId, buff, nextRecord));
					break;
                case 0x92:
                    if (allowSlowPath)
                    {
                        PostRequest.RegisterLocal(new AssetBase(recordId, buff, nextRecord));
                    }
                    else
                    {
                        PostRequest.NthFrom(new AssetBase(recordId, buff, nextRecord));
                    }
                    break;
                // A fresh 112-byte zero buffer is used in place of the payload; only TextMarkers
                // comes from the record.
                case 0x5C:
                    OptsHelper v = new OptsHelper(recordId, new byte[112], null);
                    v.TextMarkers = GetBase(false, buff, 0, Runat);

                    if (allowSlowPath)
                    {
                        PostRequest.MakeReference(v);
                        break;
                    }
                    else
                    {
                        PostRequest.DemandAdmin(v);
                        break;
                    }
                case 0x5B:
					PostRequest.IsInstalled(new UriExtensions(recordId, 
						ArraySeq_bool.CheckGuidMatch(false, buff, 0x4, Runat), nextRecord));
					break;
                case 0x1AF:
				    PostRequest.DoInvoke(new JsonController(recordId, buff, nextRecord));
					break;
                case 0x1BC:
					PostRequest.SignOut(new CsvQuotingMode(recordId, buff, nextRecord));
					break;
                case 0x8D:
                    PostRequest.ResolveRVA(buff);
					break;
                case 0x22:
                    PostRequest.GetPropSig(buff);
					break;
                case 0x40:
                    PostRequest.BehaviorFor(buff);
					break;
                case 0x1B7:
                    PostRequest.SelectToken(buff);
					break;
                case 0x0E:
                    PostRequest.LoadVimRc1(buff);
					break;
                case 0x0D:
                    PostRequest.SetTimeout(buff);
					break;
                case 0x0C:
                    PostRequest.ToGraph(buff);
					break;

                case 0x0F:
                    PostRequest.EnumSignatures(buff);
					break;
                case 0x11:
                    PostRequest.CloseBrace(buff);
					break;
                case 0x10:
                    PostRequest.SetPermissions(buff);
					break;
                case 0x5F:
					PostRequest.RollbackTo(buff);
					break;
                case 0x82:
					PostRequest.ToDictionary(buff);
					break;
                // Every 0x5D record is posted, but only a picture is kept for a following 0x7F
                // record.
                case 0x5D:
                    CharSerializer oldConsoleWindow = new CharSerializer(buff, GroupId, nextRecord); 
					if (oldConsoleWindow.BasicQuerying() == TObjectType.Picture)
					{
						ConsoleWindow = oldConsoleWindow;
					}
					PostRequest.SetAssigned(oldConsoleWindow);
                    break;
                // ConsoleWindow is null here when the previous record was not a picture 0x5D; it
                // is cleared after use.
                case 0x7F:
					PostRequest.MinPowers(new ClaimsResponse(buff, ConsoleWindow, nextRecord));
					ConsoleWindow = null;
					break;
                case 0xAB:
					PostRequest.ClearInternal(buff);
					break;
            }
            // Runs for every id that gets through the switch, listed or not.
            PostRequest.OutputJson(recordId);

        }

        /// <summary>
        /// Consumes the current record only for its effect on oInfo and for reading the next
        /// header, and reports the id. It builds nothing and returns null.
        /// </summary>
        internal override MvxReference GetPathForNode(DTOObject oInfo)
        {
            int recordId;
            byte[] buff;
            Input1Checker nextRecord;
            CreateMe(oInfo, out recordId, out buff, out nextRecord);
            PostRequest.OutputJson(recordId);
            return null;
        }

        /// <summary>
        /// Reads the payload of the record whose header is already in Interactive, with id
        /// ToExpression and length MissingElement, and then reads the next header. The payload
        /// comes from IsInPlace if ExitProcess left one there, and from the stream otherwise. When
        /// a provider is set, the payload is passed through Counts.Provider.ComputeStats for every
        /// id except 0x809 and 0xE1. Continuation records after it come back as a chain in
        /// nextNextRecord, which is null when there are none.
        /// </summary>
        private void CreateMe(DTOObject oInfo, out int recordId, out byte[] buff, out Input1Checker nextNextRecord)
        {
            recordId = Interactive.ToExpression;

            buff = new byte[Interactive.MissingElement];
            // The probed record is replayed only once: its bytes from offset 4 onward are copied,
            // then the buffer is dropped.
            if (IsInPlace != null)
            {
                Array.Copy(IsInPlace, 4, buff, 0, buff.Length);
                IsInPlace = null;
            }
            else
            {
                HasModifier(FilterFormula, buff, 0, buff.Length);
            }
			
            nextNextRecord = null;

            if (Counts.Provider != null)
            {
                // The buffer returned by ComputeStats becomes the payload; FilterFormula.Position
                // minus the payload length gives the offset where the payload began.
                if (recordId != 0x809 && recordId != 0xE1)
                    buff = Counts.Provider.ComputeStats(buff, FilterFormula.Position - buff.Length, 0, buff.Length, buff.Length);
            }

            
            // TypeName takes the first two payload bytes as a UInt16 only when the payload is
            // longer than 2 bytes, so a payload of exactly 2 bytes gives 0. UsFill and JobMgr are
            // reset here and set again by IsLiteralMatch or LogLevelTest for the ids that call
            // them.
            if (oInfo != null)
            {
                if (buff.Length > 2)
                {
                    oInfo.TypeName = BitConverter.ToUInt16(buff, 0);
                }
                else
                {
                    oInfo.TypeName = 0;
                    
                }
                oInfo.UsFill = 0;
                oInfo.JobMgr = 0;
            }

            // The next header is read only if it fits before the length snapshot. Otherwise a fake
            // id 0x0A with length 0 is set, so the next read takes nothing from the stream.
            if (!AssertData(Interactive.ReadCallCount))
            {
                HasModifier(FilterFormula, Interactive.ElseBlock, 0, Interactive.ReadCallCount);
                // nextId is read back after the header bytes land in ElseBlock. Only 0x3C starts a
                // chain here, though GetAttribute then also absorbs several other ids.
                int nextId = Interactive.ToExpression;
                if (nextId == 0x3C) //Continue
                {
                    nextNextRecord = GetAttribute();
                }
            }
			else
			{
				Interactive.ToExpression = 0x0A; //to return a "EOF" in case we have not run Relax before EOF.
				Interactive.MissingElement = 0; //no more data.
			}

			// These two lines limit how far ConsoleWindow and FindEscape carry over. They run once
			// the new record's id is known, before RemoveRecord's switch can set either field
			// again.
			if (recordId != 0x7F) ConsoleWindow = null;
			if (recordId != 0x45 && recordId != 0x32) FindEscape = null;
        }

        /// <summary>
        /// Decodes a string from offset 0 with the current encoding and adds it to IgnoreLimitTest
        /// for later ClearSetting calls.
        /// </summary>
        private void RemoveBuffer1(byte[] data)
        {
            string name = ArraySeq_bool.ConvertToFloat(false, data, 0, Runat);
            this.IgnoreLimitTest.Add(new Montgomery(name));
        }

        /// <summary>
        /// Reads a column range from the first two values, then one 3-byte entry per column
        /// starting at offset 4. An entry whose low 6 bits are 0 leaves its slot at 0; other
        /// entries are raised by 2 and passed through RegisterType.SetJMCStatus when RegisterType
        /// is set. With bUsed 2 and eUsed 5 the array has 4 slots, and the loop reads columns 2, 3
        /// and 4 from offsets 4, 7 and 10.
        /// </summary>
        private int[] OptimizeMacros(byte[] data)
        {
            int bUsed = SparkleLink.PrintInteger(data, 0);
            int eUsed = SparkleLink.PrintInteger(data, 2);
            int[] colors = new int[eUsed - bUsed + 1];
            for (int col = bUsed; col < eUsed; col++)
            {
                int colPos = 4 + (col - bUsed) * 3;
                int mode = data[colPos] & 0x3F;
                if (mode > 0)
                {
                    mode += 2;
                    if (this.RegisterType != null)
                    {
                        mode = this.RegisterType.SetJMCStatus(mode);
                    }
                    colors[col - bUsed] = mode;
                }
            }

            return colors;
        }

        /// <summary>
        /// Maps 0x18 to 0x40 and 0x19 to 0x41 and returns every other value unchanged. It is
        /// applied to the 5-bit fields split out of 0x45, 0x243 and 0x443 payloads.
        /// </summary>
        private int GoSomewhere(int formula)
        {
            switch (formula)
            {
                case 0x18:
                    return 0x40;
                case 0x19:
                    return 0x41;
                default:
                    return formula;
            }
        }

        /// <summary>
        /// Builds an 18-byte buffer from the first 8 source bytes. Byte 8 is bit 0 of source byte 8
        /// with 0x38 set, byte 14 is 1, 0x258 goes at offset 16, and all other bytes are 0. The
        /// source needs at least 9 bytes.
        /// </summary>
        private byte[] TestSecond(byte[] data)
        {
            byte[] buff = new byte[16+2];
            Array.Copy(data, buff, 8);
            buff[8] = (byte)((data[8] & 0x01) | 0x38);
            buff[14] = 1;
            SparkleLink.ReadImage(buff, 16, 0x258); //600 DPI.

            return buff;
        }


        /// <summary>
        /// Builds a 34-byte buffer from the first 10 source bytes, plus the low 4 bits of the value
        /// at source offset 10 written at offset 10; the rest stays 0. A source value of 0x0123
        /// becomes 0x0003.
        /// </summary>
        private byte[] AddAssets(byte[] data)
        {
            byte[] buff = new byte[16 + 18];
            Array.Copy(data, buff, 10);
            SparkleLink.ReadImage(buff, 10, SparkleLink.PrintInteger(data, 10) & 0x000F);
            return buff;

        }

        /// <summary>
        /// Builds a 16-byte buffer from the first 8 source bytes. When byte 10 is 1 and the source
        /// has at least 18 bytes, the low 12 bits of the value at offset 16 go to offset 14;
        /// otherwise bytes 8 to 15 stay 0.
        /// </summary>
        private byte[] VerifyMatchIs(byte[] data)
        {
            byte[] buff = new byte[16];
            Array.Copy(data, 0, buff, 0, 8);
            if (data[10] == 1 && data.Length >= 18) SparkleLink.ReadImage(buff, 14, SparkleLink.PrintInteger(data, 16) & 0x0FFF);

            return buff;
        }

        /// <summary>
        /// Builds a 12-byte buffer with source bytes 0 and 1 at offsets 0 and 2 and the value at
        /// source offset 2 at offset 4; the rest is 0.
        /// </summary>
        private byte[] TestPolygon2D(byte[] data)
        {
            byte[] buff = new byte[]{data[0], 0, data[1], 0, 0, 0, 0, 0, 0, 0, 0, 0};
            SparkleLink.ReadImage(buff, 4, SparkleLink.PrintInteger(data, 2));
            return buff;
        }

        /// <summary>
        /// Converts a short payload into the 16-byte layout posted as 0xE0. Byte 0 is copied.
        /// Unless overridePosition is set, byte 2 takes the low 6 bits of source byte 2, and bits 3
        /// to 7 of source byte 3 set flags in bytes 10 to 14. Bits 6 and 7 of source byte 2 and
        /// boldedDefault are combined by SparkleLink.LineNumbers into the value at offset 4.
        /// RemoveRecord calls it with (false, false), (true, true) and (false, true).
        /// </summary>
        private byte[] BreakLease(byte[] data, bool boldedDefault, bool overridePosition)
        {
            byte[] buff = new byte[16];
            buff[0] = data[0];
            if (!overridePosition) buff[2] = (byte)(data[2] &0x3F);
            // With boldedDefault set, the value at offset 4 also gets 0xFFF0 added to the
            // LineNumbers terms.
            int space = boldedDefault? 0xFFF0: 0x0000;
            bool italicOverrides = (data[2] & 0x40) != 0;
            bool bOverrides = (data[2] & 0x80) != 0;

			SparkleLink.ReadImage(buff, 4, SparkleLink.LineNumbers(italicOverrides, 0) + SparkleLink.LineNumbers(bOverrides, 1) + SparkleLink.LineNumbers(boldedDefault, 2) + space);

            // Byte 6 keeps the low 3 bits of source byte 3 with 0x20 set, and bytes 7 to 9 are
            // fixed values.
            buff[6] = (byte)((data[3] & 0x07) | 0x20);
            buff[7] = 180; 
            buff[8] = 192;
            buff[9] = 32; 

            // Bit 7 of source byte 3 gives 0x11 at byte 10, otherwise 0. Byte 10 has to be set
            // before the sOverride step, which ORs into the value at offset 10.
            if (!overridePosition && ((data[3] & 0x80) != 0)) buff[10] = 0x11; else buff[10] = 0;

            // These are bits 3, 4, 5 and 6 of source byte 3. All are forced off when
            // overridePosition is true, so such calls leave bytes 10 to 14 at 0.
            bool boldOverride = !overridePosition && (data[3] & 0x08) != 0;
            bool underOverride = !overridePosition && (data[3] & 0x10) != 0;
            bool fstOverride = !overridePosition && (data[3] & 0x20) != 0;
            bool sOverride = !overridePosition && (data[3] & 0x40) != 0;
            
            // Sets bit 0x40 in the value at offset 10, then overwrites byte 11 with 0x80.
            if (sOverride)
            {
                SparkleLink.ReadImage(buff, 10, SparkleLink.PrintInteger(buff, 10) | 0x0040);
                buff[11] = 0x80;
            }

            if (fstOverride)
            {
                buff[12] |= 0x01;
                buff[13] |= 0x80;
            }

            if (boldOverride)
            {
                buff[12] |= 0x08;
                buff[14] |= 0x40;
            }

            if (underOverride)
            {
                buff[12] |= 0x40;
                buff[14] |= 0x20;

            }
            return buff;
        }

        /// <summary>
        /// Rebuilds a 0x243 payload into the 16-byte 0xE0 layout. Bytes 0 and 1 go to offsets 0 and
        /// 2, offset 4 combines the low 3 bits of byte 2 with the top 12 bits of the value at
        /// offset 4, bytes 6 and 7 are built from source bytes 4 and 3, and the two helpers unpack
        /// source bytes 6 to 11 into offsets 8 to 15.
        /// </summary>
        private byte[] FindAllAs(byte[] data)
        {
            byte[] buff = new byte[16];
            buff[0] = data[0];
            buff[2] = data[1];
            SparkleLink.ReadImage(buff, 4, (data[2] & 0x07) | (SparkleLink.PrintInteger(data, 4) & 0xFFF0));
            buff[6] = (byte)((data[4] & 0x0F) | 0x20);
            buff[7] = (byte)(data[3] & 0xFC);

            // GetCsrfToken must run before RemoveChunks. It ORs into byte 10, and RemoveChunks
            // then ORs more bits into the value at offset 10 without clearing it.
            GetCsrfToken(data, 6, buff);
            RemoveChunks(data, 8, buff);
            return buff;
        }


        /// <summary>
        /// Splits the 16 bits at source index into three fields: 6 bits from the first byte, 5 bits
        /// from bits 6 to 10 of the value, and 5 bits from the top of the second byte. The two
        /// 5-bit fields are remapped with GoSomewhere and packed at dest offset 8 (the second
        /// shifted left 7), and the 6-bit field is ORed into dest byte 10. A second byte of 0xC8
        /// gives 0xC8 &gt;&gt; 3 = 0x19, which is remapped to 0x41.
        /// </summary>
        private void GetCsrfToken(byte[] source, int index, byte[] dest)
        {
			int o1 = source[index] & 0x3F;
			int o2 = this.GoSomewhere((SparkleLink.PrintInteger(source, index) >> 6) & 0x1F);
			int o3 = this.GoSomewhere(source[index + 1] >> 3);

            SparkleLink.ReadImage(dest, 8, o2 | (o3 << 7));
            dest[10] |= (byte)o1;
        }


        /// <summary>
        /// Splits four source bytes into a 3-bit low part and a 5-bit high part each, remaps the
        /// high parts with GoSomewhere and scatters them over dest offsets 10, 12 and 14. A byte of
        /// 0xC2 gives low part 2 and high part 0x18, which is remapped to 0x40. Only offset 10
        /// keeps what was already there; offsets 12 and 14 are overwritten.
        /// </summary>
        private void RemoveChunks(byte[] source, int offset, byte[] dest)
        {
            int id1 = source[offset] & 0x0007;
            int col1 = this.GoSomewhere(source[offset] >> 3);

            int id2 = source[offset + 1] & 0x0007;
            int col2 = this.GoSomewhere(source[offset + 1] >> 3);

            int id3 = source[offset + 2] & 0x0007;
            int col3 = this.GoSomewhere(source[offset + 2] >> 3);

            int id4 = source[offset + 3] & 0x0007;
            int col4 = this.GoSomewhere(source[offset + 3] >> 3);

            SparkleLink.ReadImage(dest, 10, SparkleLink.PrintInteger(dest, 10) | (id3 << 6) | (col3 << 9));
            SparkleLink.ReadImage(dest, 12, id1 | (id2 << 3) | (id4 << 6) | (col1 << 9));
            SparkleLink.ReadImage(dest, 14, col2 | (col4 << 7));
        }


        /// <summary>
        /// Builds the same target layout as FindAllAs for 0x443 payloads. The value at source
        /// offset 2 is copied whole to offset 4, byte 6 takes the low 6 bits of source byte 4, and
        /// byte 7 joins the top 6 bits of source byte 5 with the top 2 bits of source byte 4 moved
        /// down. Source bytes 6 to 11 are unpacked as in FindAllAs.
        /// </summary>
        private byte[] PrepareMessage(byte[] data)
        {
            byte[] buff = new byte[16];
            buff[0] = data[0];
            buff[2] = data[1];
            SparkleLink.ReadImage(buff, 4, SparkleLink.PrintInteger(data, 2));
            buff[6] = (byte)((data[4] & 0x3F));
            buff[7] = (byte)((data[5] & 0xFC) | (data[4] >> 6));
            GetCsrfToken(data, 6, buff);
            RemoveChunks(data, 8, buff);
            return buff;
        }

        /// <summary>
        /// Widens a 0x31 payload (userNames true) or a 0x231 payload (false). The first 4 or 6
        /// bytes are kept and the remainder moves to offset 14, so the buffer grows by 10 or 8
        /// bytes. The value at offset 6 becomes 700 when bit 0 of the value at source offset 2 is
        /// set and 400 otherwise, and bit 2 sets byte 10 to 1. A 20-byte 0x31 payload gives 30
        /// bytes, with source bytes 4 to 19 at 14 to 29.
        /// </summary>
        private byte[] WrapIntoQuotes(byte[] data, bool userNames)
        {
            int fixDif = userNames ? 0 : 2;
            byte[] buff = new byte[data.Length + 10 - fixDif];
            Array.Copy(data, 0, buff, 0, 4 + fixDif);
            // Only the 0x31 layout lacks the value at offset 4, so it is filled with 8.
            if (userNames) SparkleLink.ReadImage(buff, 4, 8);

            Array.Copy(data, 4 + fixDif, buff, 14, data.Length - (4 + fixDif));
            int options = SparkleLink.PrintInteger(data, 2);
            if ((options & 0x01) != 0)
            {
                SparkleLink.ReadImage(buff, 6, 700);
            }
            else
            {
                SparkleLink.ReadImage(buff, 6, 400); 
            }

            if ((options & 0x04) != 0) buff[10] = 1;

            return buff;
	    }

		/// <summary>
		/// Returns 4 bytes: zero at offset 0 and the low 15 bits of the first source value at
		/// offset 2.
		/// </summary>
		private byte[] EnsureCapacity(byte[] data)
		{
			byte[] buff = new byte[4];
			SparkleLink.ReadImage(buff, 2, SparkleLink.PrintInteger(data, 0) & 0x7FFF);
			return buff;
		}
        
        /// <summary>
        /// Derives the entry count from the payload length as (length - 2) / 2 instead of reading
        /// it. Each 2-byte value goes into a 6-byte slot, with 255 four bytes further on. An 8-byte
        /// payload gives 3 entries and a 20-byte buffer, with values at 2, 8 and 14 and 255 at 6,
        /// 12 and 18.
        /// </summary>
        private byte[] UnloadSymbols(byte[] data)
        {
            int num = (data.Length - 2) / 2;
            byte[] buff = new byte[2 + 6*num];
            SparkleLink.ReadImage(buff, 0, num);
            for (int i = 0; i < num; i++)
            {
                SparkleLink.ReadImage(buff, 2 + i * 6, SparkleLink.PrintInteger(data, 2 + i * 2));
                SparkleLink.ReadImage(buff, 6 + i * 6, 255);
            }
            return buff;
        }

		/// <summary>
		/// Sets bit 0x02 in the value at offset 8, changing the buffer in place.
		/// </summary>
		private void PeekObject(ref byte[] buff)
		{
			SparkleLink.ReadImage(buff, 8, SparkleLink.PrintInteger(buff, 8) | 2);
		}

        #region Continues
        /// <summary>
        /// Collects the records that follow the current one into a linked chain and returns its
        /// head; CreateMe calls it when the next header has id 0x3C. Each pass reads the payload
        /// for the header already in Interactive and passes it through ComputeStats with the same
        /// exceptions as CreateMe. It then links the record with GetScans and reads the next
        /// header. The loop goes on while the next id is 0x3C, 0x812, 0x875, 0x87F, 0x43C or 0x89F,
        /// and the fake 0x0A set at end of data stops it.
        /// </summary>
        internal Input1Checker GetAttribute()
        {
            Input1Checker firstNextRecord = null;
            Input1Checker lastNextRecord = null;

            do
            {
                int recordId = Interactive.ToExpression;
                byte[] buff2 = new byte[Interactive.MissingElement];
                HasModifier(FilterFormula, buff2, 0, buff2.Length);

                if (Counts.Provider != null)
                {
                    if (recordId != 0x809 && recordId != 0xE1)
                        buff2 = Counts.Provider.ComputeStats(buff2, FilterFormula.Position - buff2.Length, 0, buff2.Length, buff2.Length);
                }

                // Each new record starts with no link of its own, and GetScans on the previous
                // tail appends it.
                Input1Checker nextRecord = new Input1Checker(recordId, buff2, null);
                if (firstNextRecord == null)
                {
                    firstNextRecord = nextRecord;
                    lastNextRecord = nextRecord;
                }
                else
                {
                    lastNextRecord.GetScans(nextRecord);
                    lastNextRecord = nextRecord;
                }

                if (!AssertData(Interactive.ReadCallCount))
                {
                    HasModifier(FilterFormula, Interactive.ElseBlock, 0, Interactive.ReadCallCount);
                }
				else
				{
					Interactive.ToExpression = 0x0A; //to return a "EOF" in case we have not run Relax before EOF.
					Interactive.MissingElement = 0; //no more data.
				}
				

            } while (Interactive.ToExpression == 0x3C || (Interactive.ToExpression == 0x812 || Interactive.ToExpression == 0x875 || Interactive.ToExpression == 0x87F || Interactive.ToExpression == 0x43C || Interactive.ToExpression == 0x89F));

            return firstNextRecord;
        }

        #endregion
		#region base. Records
        /// <summary>
        /// Passes its arguments unchanged to ArraySeq_bool.ConvertToFloat.
        /// </summary>
        private string GetBase(bool l3PSafer, byte[] bytes, int position, Encoding formatEncoding)
        {
            return ArraySeq_bool.ConvertToFloat( l3PSafer, bytes, position, formatEncoding);
        }

        /// <summary>
        /// Copies the values at offsets 0, 2 and 4 into a new StringCoda(false).
        /// </summary>
        private StringCoda GetDeepAlias(byte[] data)
        {
            StringCoda temp = new StringCoda(false);
            temp.RoutePrefixUrl = SparkleLink.PrintInteger(data, 0);
            temp.LogsEnabled = SparkleLink.PrintInteger(data, 2);
            temp.FCompGenx = SparkleLink.PrintInteger(data, 4);
            return temp;
        }

        /// <summary>
        /// Combines five flag bytes, where non-zero counts as true, into RoutePrefixUrl with
        /// SparkleLink.CancelDragDrop, and reads the other two values from offsets 5 and 7, so the
        /// fields line up with GetDeepAlias.
        /// </summary>
        private StringCoda CollectNodes(byte[] data)
        {
            StringCoda temp = new StringCoda(false);
            temp.RoutePrefixUrl = SparkleLink.CancelDragDrop(
                new bool[]{
                    data[0] != 0, 
                    data[1] != 0, 
                    data[2] != 0, 
                    data[3] != 0, 
                    data[4] != 0});
            temp.LogsEnabled = SparkleLink.PrintInteger(data, 5);
            temp.FCompGenx = SparkleLink.PrintInteger(data, 7);
            return temp;
        }

        /// <summary>
        /// Builds a 16-byte buffer from source bytes 0 to 6, with bit 0x08 set in byte 6, byte 7
        /// left at 0, and source bytes 8 to 15 after it. The source needs 16 bytes.
        /// </summary>
        private byte[] AllChars3(byte[] source) 
        {
            byte[] data = new byte[16];
            Array.Copy(source, data, 7); 
            data[6] |= 0x08; 
            Array.Copy(source, 8, data, 8, 8);

            return data;
        }

        /// <summary>
        /// Works like AllChars3, but sets bit 0x04 of byte 6 only when source byte 7 is non-zero
        /// and copies just source bytes 8 to 11, leaving 12 to 15 at 0.
        /// </summary>
        private byte[] CustomRelator(byte[] source) 
        {
            byte[] data = new byte[16];
            Array.Copy(source, data, 7); 

            if (source[7] != 0)
                data[6] |= 0x04; 

            Array.Copy(source, 8, data, 8, 4);

            return data;
        }

        /// <summary>
        /// Builds an Updated from a 0x18 payload. Bit 1 of byte 0 adds 0x08 to options, plus 0x02
        /// when byte 1 is 1; bit 2 adds 0x10; a built-in name adds 0x20. The name's length is in
        /// byte 3 and it starts at offset 5, and a definition whose length is in byte 4 follows it.
        /// With byte 0 = 0x06 and byte 1 = 0, options start as 0x18.
        /// </summary>
        private Updated WhatIWantToDo(int josId, 
            byte[] buff)
        {
            int options = 0;
            bool protectWb = (buff[0] & 0x02) != 0;
            bool forUpdates = (buff[1] == 1);
            if (protectWb)
            {
                options |= 0x08;
                if (forUpdates)
                {
                    options |= 0x02;
                }
            }
            if ((buff[0] & 0x04) != 0)
            {
                options |= 0x10;
            }
            // pass is filled from byte 2 as a one-character string only when bit 1 of byte 0 is
            // set and byte 1 is not 1.
            string pass = null;
            if (buff[2] != 0 && protectWb && !forUpdates)
            {
                pass = Convert.ToString((char)buff[2], CultureInfo.InvariantCulture);
            }

            int pos = 0;
            string sName = null;
            if (buff[3] > 0)
            {
                sName = ArraySeq_bool.TestDays(false, buff, 5, buff[3], Runat);
            }
            pos += buff[3];


            // Known names are replaced by a one-character code and flagged with 0x20 in options,
            // which later makes sid 0.
            if (this.MediaBubbling3(ref sName)) options |= 0x20;

            LoggingLevel item;
            // When nothing follows the name, the definition is empty and LoggingLevel receives
            // null.
            if (5 + pos >= buff.Length)
            {
                item = new LoggingLevel(null);
            }
            else
            {
                bool isExternalRef;
                bool isInternalRef;
                // The definition is read with version 2 whatever LayoutType holds, unlike in
                // GetStreamEvent.
                byte[] realDefined = this.ClearSetting(buff, 5 + pos, buff[4], 2, 0, Runat, 2, true);
                item = UIRequestTools.GetNeutralKey(Operator, -1, -1, realDefined, 2, SparkleLink.PrintInteger(realDefined, 0), true, NewText, out isExternalRef, out isInternalRef);
            }

            // sid is 0 when options has 0x20 set and -1 otherwise.
            int sid = InsertBefore(options) ? 0 : -1;
            return new Updated(josId, item, options, sName, pass, sid, null, null, null, null, null); 
        }

        /// <summary>
        /// Maps ten fixed names to the characters 0x00 to 0x09 in place and returns true. Any other
        /// name, including null, is left as is and gives false.
        /// </summary>
        private bool MediaBubbling3(ref string stringValue)
        {
            switch (stringValue)
            {
                case "Consolidate_Area":
                    stringValue = ((char)(0x00)).ToString();
                    return true;
                case "Auto_Open":
                    stringValue = ((char)(0x01)).ToString();
                    return true;
                case "Auto_Close":
                    stringValue = ((char)(0x02)).ToString();
                    return true;
                case "Extract":
                    stringValue = ((char)(0x03)).ToString();
                    return true;
                case "Database":
                    stringValue = ((char)(0x04)).ToString();
                    return true;
                case "Criteria":
                    stringValue = ((char)(0x05)).ToString();
                    return true;
                case "Print_Area":
                    stringValue = ((char)(0x06)).ToString();
                    return true;
                case "Print_Titles":
                    stringValue = ((char)(0x07)).ToString();
                    return true;
                case "Recorder":
                    stringValue = ((char)(0x08)).ToString();
                    return true;
                case "Data_Form":
                    stringValue = ((char)(0x09)).ToString();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds the same result as WhatIWantToDo, but from a 0x218 payload. Here options is byte
        /// 0 taken as is, pass comes from byte 2 whenever that byte is non-zero, the name starts at
        /// offset 6, the definition length is the value at offset 4, and LayoutType is passed as
        /// the version. Built-in names are not mapped, so sid depends only on bit 0x20 of byte 0.
        /// </summary>
        private Updated GetStreamEvent(int formatId, 
            byte[] buff)
        {
            int options = buff[0];
            string pass = null;
            if (buff[2] != 0)
            {
                pass = Convert.ToString((char)buff[2], CultureInfo.InvariantCulture);
            }
            int pos = 0;
            string sName = null;
            if (buff[3] > 0)
            {
                sName = ArraySeq_bool.TestDays(false, buff, 6, buff[3], Runat);
            }
            pos += buff[3];
            
            LoggingLevel item;
            if (6 + pos >= buff.Length)
            {
                item = new LoggingLevel(null);
            }
            else
            {
                bool isExternalRef;
                bool isInternalRef;
                byte[] realDefined = this.ClearSetting(buff, 6 + pos, SparkleLink.PrintInteger(buff, 4), 2, 0, Runat, LayoutType, true);
                item = UIRequestTools.GetNeutralKey(Operator, -1, -1, realDefined, 2, SparkleLink.PrintInteger(realDefined, 0), true, NewText, out isExternalRef, out isInternalRef);
            }

            int sid = InsertBefore(options) ? 0 : -1;
            return new Updated(formatId, item, options, sName, pass, sid, null, null, null, null, null); 
        }

        /// <summary>
        /// True when option bit 0x20 is set.
        /// </summary>
        private bool InsertBefore(int options)
        {
            return ((options & 0x20) != 0);
        }

        /// <summary>
        /// Passes the text, whose 1-byte length is at offset, through ClearSetting into a buffer
        /// whose processed part starts at 22. It then fills the first 15 bytes from source bytes 0
        /// to 5 and 7 to 15.
        /// </summary>
        private byte[] SwitchMode(byte[] data, int offset, Encoding encoding)
        {
            byte[] buff = this.ClearSetting(data, offset + 1, data[offset], 22, 20, encoding, 2, false);
            Array.Copy(data, buff, 6);
            Array.Copy(data, 7, buff, 6, 9); //Skips ixfe
            return buff;
        }


        /// <summary>
        /// Works like SwitchMode, except that the text length is a 2-byte value at offset, the text
        /// starts 2 bytes later, source bytes 0 to 15 are copied unchanged, and version is passed
        /// on.
        /// </summary>
        private byte[] SetHandler(byte[] data, int offset, Encoding formatEncoding, int version)
        {
            byte[] buff = this.ClearSetting(data, offset + 2, SparkleLink.PrintInteger(data, offset), 22, 20, formatEncoding, version, false);
            Array.Copy(data, buff, 16);
            return buff;
        }


        /// <summary>
        /// Passes the text, whose 1-byte length is at offset, through ClearSetting into a buffer
        /// whose processed part starts at 14, with the computed value at 12. Source bytes 0 to 6
        /// are copied in front.
        /// </summary>
        private byte[] RoundToOdd(byte[] data, int offset, Encoding formatEncoding )
        {
            byte[] buff =  this.ClearSetting(data, offset + 1, data[offset], 14, 12, formatEncoding, 2, false);
            Array.Copy(data, buff, 7);
            return buff;
        }

        /// <summary>
        /// Works like RoundToOdd, but with a 2-byte length at offset, version passed on, and source
        /// bytes 0 to 7 copied.
        /// </summary>
        private byte[] TestInclude(byte[] data, int offset, Encoding formatEncoding, int version)
        {
             byte[] buff = this.ClearSetting(data, offset + 2, SparkleLink.PrintInteger(data, offset), 14, 12, formatEncoding, version, false);
             Array.Copy(data, buff, 8);
            return buff;
        }


        /// <summary>
        /// Shared builder for the text-carrying layouts. Authenticator.DocumentBody processes data
        /// from offset to offset + inLength with the shared collections, encoding, version and
        /// aFooter. AppendSelector writes the UseCheckpoints-sized result at fontoffset, and
        /// UseCheckpoints minus MojePrezime is written at headeroffset; callers then fill the bytes
        /// in front. With fontoffset 22, UseCheckpoints 30 and MojePrezime 26, the buffer has 52
        /// bytes with 4 at offset 20.
        /// </summary>
        private byte[] ClearSetting(byte[] data, int offset, int inLength, int fontoffset, int headeroffset, Encoding formatEncoding, int version, bool aFooter)
        {
            Authenticator hs = new Authenticator();
            hs.DocumentBody(data, offset, offset + inLength, StorageName, IgnoreLimitTest, LeafOEM2.LastPunct, formatEncoding, version, aFooter);

            int newSize = hs.UseCheckpoints;
            byte[] buff = new byte[fontoffset + newSize ];
            hs.AppendSelector(buff, fontoffset);

            int paddingSize = newSize - hs.MojePrezime;
            SparkleLink.ReadImage(buff, headeroffset, paddingSize);

            return buff;
        }

		/// <summary>
		/// Drops byte 6: bytes 0 to 5 stay and bytes from 7 onward move down by one, so a 15-byte
		/// payload becomes 14 bytes. The payload needs at least 7 bytes.
		/// </summary>
		private byte[] SerializeArray(byte[] data)
		{
			byte[] buff = new byte[data.Length - 1];
			Array.Copy(data, 0, buff, 0, 6);
			Array.Copy(data, 7, buff, 6, data.Length - 7);
			return buff;
		}

        /// <summary>
        /// Used by the 0x02xx ids and 0x0406: UsFill comes from offset 2 and JobMgr from offset 4,
        /// mapped through RegisterType.SetJMCStatus when RegisterType is set. Without a DTOObject
        /// nothing happens.
        /// </summary>
        private void LogLevelTest(DTOObject oCommon, byte[] data)
        {
            if (oCommon == null) return;

            oCommon.UsFill = SparkleLink.PrintInteger(data, 2);
            oCommon.JobMgr = SparkleLink.PrintInteger(data, 4);
            if (this.RegisterType != null)
            {
                oCommon.JobMgr = this.RegisterType.SetJMCStatus(oCommon.JobMgr);
            }

        }

        /// <summary>
        /// Used by the older ids. UsFill comes from offset 2, and JobMgr is the low 6 bits of byte
        /// 4 plus 2, except that 0x3F is replaced by Permission + 2 when Permission is above 0.
        /// Byte 4 = 0x45 gives 5 + 2 = 7; byte 4 = 0x3F with Permission 20 gives 22. The result
        /// then goes through RegisterType.SetJMCStatus when RegisterType is set.
        /// </summary>
        private void IsLiteralMatch(DTOObject oCommon, byte[] data)
        {
            if (oCommon == null) return;

            oCommon.UsFill = SparkleLink.PrintInteger(data, 2);
            int val = data[4] & 0x3F;
            if (Permission > 0 && val == 0x3F)
            {
                oCommon.JobMgr = Permission + 2;
            }
            else
            {
                oCommon.JobMgr = val + 2;
            }
            if (this.RegisterType != null)
            {
                oCommon.JobMgr = this.RegisterType.SetJMCStatus(oCommon.JobMgr);
            }
        }




        /// <summary>
        /// Sets Runat from the code page value at offset 0, unless the caller fixed the encoding.
        /// 0x04B0 maps to Encoding.Unicode, 0x16F to PixelOp.TriggerKey, and 0x8000 and 0x8001 to
        /// PixelOp.OnActionRedone with 10000 and 1252. Any other value is passed to OnActionRedone
        /// as is.
        /// </summary>
        private void BindSetIndex(byte[] data)
        {
            if (SeqNum) return; //user CodePage prevails.
            int codePage = SparkleLink.PrintInteger(data, 0);
            switch (codePage)
            {
                case 0x04B0:
                    this.Runat = Encoding.Unicode;
                    break;
                case 0x16F:
                    this.Runat = PixelOp.TriggerKey;
                    break;
                case 0x8000:
                    this.Runat = PixelOp.OnActionRedone(10000);
                    break;
                case 0x8001:
                    this.Runat = PixelOp.OnActionRedone(1252);
                    break;
                default:
                    this.Runat = PixelOp.OnActionRedone(codePage);
                    break;
            }
        }

        #endregion
        #endregion
    }
}
