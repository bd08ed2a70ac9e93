/*
 * Reads, adjusts and writes two kinds of worksheet records, both derived from SetUpFixture.
 * BuilderBase holds a name, a parsed formula (a CommandScript), a flags word, a sheet index, four
 * optional strings and an optional comment. It is built from raw bytes, from a TXlsNamedRange or
 * from plain values, and its formula tokens are moved through TTableTotalsFunction. FileReader
 * holds two rows, two columns, an options word and two row/column pairs, and shifts them when
 * cells are inserted or moved. In both classes IndexOf must equal the body length IsMinima writes,
 * because that length goes into the header written first.
 */
using System;
using System.Runtime.CompilerServices;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Record that keeps a name, its formula and the strings attached to it. FieldDef is kept as
	/// the stored sheet value minus one. Formula errors raised as ETokenException are turned into
	/// ErrBadName errors that carry the name and the token.
	/// </summary>
	internal class BuilderBase : SetUpFixture
	{
		#region Private Fields

		/// <summary>
		/// Record identifier returned by WaitingForLock and written first in IsMinima; it is 24 for
		/// every instance not built from raw bytes.
		/// </summary>
		private readonly int Chain;
        /// <summary>
        /// One character taken from byte 2 of the raw data, or null when that byte is 0; IsMinima
        /// writes it only when it is a single ASCII letter.
        /// </summary>
        internal readonly string WcfAccessToken;
		/// <summary>
		/// Formula tokens; set to new CommandScript(null) when the raw data ends before the
		/// formula.
		/// </summary>
		internal CommandScript BtnDock;
		/// <summary>
		/// Name text; read it through IsUnicodeClass, which turns null into an empty string.
		/// </summary>
		private string OrderBys;
		/// <summary>
		/// Raw value minus one, so a stored 0 becomes -1; IsMinima writes FieldDef + 1 back.
		/// </summary>
		internal int MdFinal;

		/// <summary>
		/// Flags word read from offset 0 and exposed as ADateTime.
		/// </summary>
		private readonly int DeclaringClass;
		internal int FieldDef;
		/// <summary>
		/// These four optional strings have their lengths at bytes 10 to 13 of the raw data and are
		/// read and written in this order.
		/// </summary>
		internal readonly string MaxWorkingSet;
		internal readonly string IsectStart;
		internal readonly string StringToValue;
		internal readonly string ExactBinding;

		/// <summary>
		/// Comment text; when it is non-empty, IsMinima writes a second record (2196) and
		/// OnEndRequest counts its size.
		/// </summary>
		private string GeneratedCode;
		#endregion //Private Fields 

		#region Constructors

		/// <summary>
		/// The raw layout is a 14-byte fixed part followed by the name, the formula and up to four
		/// strings. position counts the bytes used after the fixed part. For example, a name that
		/// consumes 6 bytes and a formula length of 20 make MaxWorkingSet start at 14 + 26 = 40.
		/// </summary>
		private BuilderBase(ViewModel3 HookFormSubmit, int EnableSsl, byte[] FireTimestamp, OpenIdButton ResponseText)
		{
			Chain = EnableSsl;

			DeclaringClass = MergeResult.RunAndWait(FireTimestamp, 0);

		    // A zero byte means no character, so WcfAccessToken stays null.
		    if (FireTimestamp[2] != 0)
                WcfAccessToken = Convert.ToString((char)FireTimestamp[2], System.Globalization.CultureInfo.InvariantCulture);

			long SsAlign = 0;
			int position = 0;

			// Byte 3 holds the name length. The amount RegisterCache reports in SsAlign is added
			// to position so the formula is read after the name.
			if (FireTimestamp[3] > 0)
			{
				ThingService.RegisterCache(false, FireTimestamp, 14, true, FireTimestamp[3], out OrderBys, out SsAlign);
			}
			position += (int)SsAlign;

            // When the fixed part and the name already reach the end of the data, there are no
            // formula bytes to parse.
            if (14 + position >= FireTimestamp.Length) BtnDock = new CommandScript(null);
            else
            {
                bool DependsOn, HasSurplus;
                BtnDock = TTableTotalsFunction.RemoveItemsAt(HookFormSubmit, -1, -1, FireTimestamp, 14 + position, MergeResult.RunAndWait(FireTimestamp, 4), true, ResponseText, out DependsOn, out HasSurplus);
            }

            // The formula length at offset 4 is added even when the formula was not parsed, so the
            // later length checks still start past it.
            position += MergeResult.RunAndWait(FireTimestamp, 4);
			FieldDef = MergeResult.RunAndWait(FireTimestamp, 8) - 1;

			// Each optional string is read only when bytes remain and its length byte is above
			// zero; otherwise the field stays null.
			if (14 + position < FireTimestamp.Length)
			{
				if (FireTimestamp[10] > 0)
				{
					ThingService.RegisterCache(false, FireTimestamp, 14 + position, true, FireTimestamp[10], out MaxWorkingSet, out SsAlign);
					position += (int)SsAlign;
				}
			}


			if (14 + position < FireTimestamp.Length)
			{
				if (FireTimestamp[11] > 0)
				{
					ThingService.RegisterCache(false, FireTimestamp, 14 + position, true, FireTimestamp[11], out IsectStart, out SsAlign);
					position += (int)SsAlign;
				}
			}

			if (14 + position < FireTimestamp.Length)
			{
				if (FireTimestamp[12] > 0)
				{
					ThingService.RegisterCache(false, FireTimestamp, 14 + position, true, FireTimestamp[12], out StringToValue, out SsAlign);
					position += (int)SsAlign;
				}
			}

			if (14 + position < FireTimestamp.Length)
			{
				if (FireTimestamp[13] > 0)
				{
					ThingService.RegisterCache(false, FireTimestamp, 14 + position, true, FireTimestamp[13], out ExactBinding, out SsAlign);
					position += (int)SsAlign;
				}
			}
		}

		/// <summary>
		/// Factory for the byte-parsing constructor.
		/// </summary>
		internal static BuilderBase NormalCurve(ViewModel3 JsonResponses, int OAuthVersion, byte[] CanvasSize, OpenIdButton SeatName)
		{
			return new BuilderBase(JsonResponses, OAuthVersion, CanvasSize, SeatName);
		}
		
		/// <summary>
		/// Builds from a TXlsNamedRange: it copies the flags, sheet index, name and comment, and
		/// takes the formula from SizeRequest. WcfAccessToken and the four optional strings stay
		/// null.
		/// </summary>
		internal BuilderBase(TXlsNamedRange FindNews, ExcelFile Inventory, MongoIndex StatsPeriodSec)
		{
			Chain = 24;
			BtnDock = FindNews.SizeRequest(Inventory, 0);
			DeclaringClass = FindNews.OptionFlags;
			FieldDef = FindNews.NameSheetIndex;
			OrderBys = FindNews.Name;
			GeneratedCode = FindNews.Comment;
		}

		/// <summary>
		/// Sets every field directly; the factories and both copy methods go through here.
		/// </summary>
		internal BuilderBase(int InDocument, CommandScript MessageFactory, int Partitions, string TokenUri, string EmitCount, int Issued, string AverageRating, string TopLeftPoint, string Percent, string AmountChanged, string AutoPostBack)
		{
			Chain = InDocument;
			BtnDock = MessageFactory;
			DeclaringClass = Partitions;
			OrderBys = TokenUri;
		    WcfAccessToken = EmitCount;
			FieldDef = Issued;
			MaxWorkingSet = AverageRating;
			IsectStart = TopLeftPoint;
			StringToValue = Percent;
			ExactBinding = AmountChanged;
			GeneratedCode = AutoPostBack;
		}
		#endregion //Constructors 

		#region Methods

		/// <summary>
		/// Makes a record with an empty formula, flags 0 and the given name and sheet index.
		/// </summary>
		internal static BuilderBase ValidateNull(string ContinueToken, int IsFooBarred)
		{
			CommandScript rform = new CommandScript(null);
			return new BuilderBase(24, rform, 0, ContinueToken, null, IsFooBarred, null, null, null, null, null);
		}

		/// <summary>
		/// Position ends up as the flags value (DeclaringClass): 11 with the error-token formula,
		/// 14 with an empty one. PrivateSetter is true for both, since 11 &amp; 10 = 10 and 14
		/// &amp; 10 = 10.
		/// </summary>
		internal static BuilderBase GetDTToken(string MenuOrder, bool NeedDetail)
		{
			CommandScript rform;
			int Position = 14;
			if (NeedDetail)
			{
				rform = new CommandScript(new FlexCel.Core.TParsedToken[] { new LoadExample(TFlxFormulaErrorValue.ErrName)});
				Position = 11;
			}
			else
			{
				rform = new CommandScript(null);
			}

			return new BuilderBase(24, rform, Position, MenuOrder, null, -1, null, null, null, null, null);
		}

		internal override int WaitingForLock 
		{ 
			get { return Chain; }
		}

		/// <summary>
		/// Moves the sheet index by IsNotPublic when it is at or after RecurMismatch; 0xFFFF is
		/// left unchanged. For example, FieldDef 3 with RecurMismatch 2 and IsNotPublic 1 becomes
		/// 4. A result above 65531 raises ErrTooManySheets, and an int overflow raises
		/// OverflowException.
		/// </summary>
		internal void GetObject(int RecurMismatch, int IsNotPublic)
		{
			if (FieldDef != 0xFFFF && FieldDef >= RecurMismatch)
			{
				FieldDef = checked(FieldDef + IsNotPublic);
				if (FieldDef > 65531) XlsMessages.ThrowException(XlsErr.ErrTooManySheets, FieldDef, 65531);
			}
		}

		/// <summary>
		/// Runs HashStream over the formula tokens and translates ETokenException into ErrBadName
		/// naming this record.
		/// </summary>
		private void PushAllWrapped(TXlsCellRange Spaces, int CompensationId, int EmailLink, int IsCount, int Reviews, HorzJoinRec SourceTypes)
		{
			try
			{
				TTableTotalsFunction.HashStream(BtnDock, Spaces, -1, -1, CompensationId, EmailLink, IsCount, Reviews, SourceTypes, true, null);
			}
			catch (ETokenException e)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadName, IsUnicodeClass, e.Token);
			}
		}

		/// <summary>
		/// Passes the offsets as the first pair and zeros as the second.
		/// </summary>
		internal void Copy4b(TXlsCellRange VisualLength, int Siblings, int SpecialVersion, HorzJoinRec ExternalTcpIp)
		{
			PushAllWrapped(VisualLength, Siblings, SpecialVersion, 0, 0, ExternalTcpIp);
		}

		/// <summary>
		/// Uses TXlsCellRange(0, 0, -1, -1) with zeros for the first offsets and the given values
		/// as the second pair.
		/// </summary>
		internal void AddPolygons(int LastChild, int ServerVersion, HorzJoinRec LastEventId)
		{
			PushAllWrapped(new TXlsCellRange(0, 0, -1, -1), 0, 0, LastChild, ServerVersion, LastEventId);
		}

		/// <summary>
		/// Same error translation as PushAllWrapped, around MethodTests.
		/// </summary>
		private void ExitThread(TXlsCellRange WhiteSpaceText, int DataUnitType, int LeftExpression, HorzJoinRec IsListCreated)
		{
			try
			{
				TTableTotalsFunction.MethodTests(BtnDock, WhiteSpaceText, -1, -1, DataUnitType, LeftExpression, IsListCreated, null);
			}
			catch (ETokenException e)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadName, IsUnicodeClass, e.Token);
			}
		}

		internal void WriteTrace(TXlsCellRange NumberOfErrors, int Tomorrow, int HasWidget, HorzJoinRec KnownTypeCode)
		{
			ExitThread(NumberOfErrors, Tomorrow, HasWidget, KnownTypeCode);
		}

		internal void TestMinute(string Coffeescript, string FinallyToken)
		{
			BtnDock.PrintHashCode(Coffeescript, FinallyToken);
		}

		/// <summary>
		/// Same error translation, around AddCheckpoint.
		/// </summary>
		internal void TryGetKey(TrackedSegment ColorInHigh)
		{
			try
			{
				TTableTotalsFunction.AddCheckpoint(BtnDock, ColorInHigh);
			}
			catch (ETokenException e)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadName, IsUnicodeClass, e.Token);
			}
		}

		/// <summary>
		/// Sets FieldDef and shifts the formula on the object EmitEmbedded returns, then hands that
		/// object back.
		/// </summary>
		internal BuilderBase ParseInclude(int FavoriteTeams, int CallZone, int Operands, HorzJoinRec SequenceID)
		{
			BuilderBase a = (BuilderBase)SetUpFixture.EmitEmbedded(this, SequenceID);
			a.FieldDef = FavoriteTeams;
			a.AddPolygons(CallZone, Operands, SequenceID);
			return a;
		}

		/// <summary>
		/// If HasSet returns non-null, nothing is written after the base data. Otherwise it writes
		/// 24, the low flag bit, the name length in characters, the extra-data length, the sheet
		/// index, the UTF-16 name and then the extra bytes.
		/// </summary>
		internal override void AddCandidates(BackingField IsEditing, int Sensitive, InsertPosition ErrorText)
		{
			base.AddCandidates(IsEditing, Sensitive, ErrorText);

			FakeEndpoint OldArray = new FakeEndpoint();
			int SecondaryOrder;
			if (OldArray.HasSet(StreamPosition.TestMinutes(ErrorText.DoubleColon.AccessCode, BtnDock, Authentication.HtmlMeta, out SecondaryOrder), 0, ErrorText.DoubleColon, ErrorText.DoubleColon.Buffers) != null) return;

			IsEditing.ShowEmailList(24);
			IsEditing.ValidateXml((ushort)(ADateTime & 1)); //Flags
			byte[] SheetBytes = System.Text.Encoding.Unicode.GetBytes(IsUnicodeClass);
			checked
			{
				// UTF-16 uses two bytes per character, so a 10-character name gives 20 bytes >> 1
				// = 10. In this checked block, a name over 255 characters throws OverflowException
				// on the byte cast.
				IsEditing.ShowEmailList((byte)(SheetBytes.Length >> 1)); //SheetName Length
				int FormCollection = OldArray.IsShuttingDown;
				IsEditing.ValidateXml((ushort)FormCollection);

				// FieldDef -1 gives 0, which is then written as 0xffff; FieldDef 65535 overflows
				// the checked ushort cast.
				ushort CellDocument = (ushort)(FieldDef + 1);
				if (CellDocument == 0) CellDocument = 0xffff;
				IsEditing.ValidateXml(CellDocument); //SheetIndex

				IsEditing.ReadStringInfo(SheetBytes, 0, SheetBytes.Length); //SheetName

				// The buffer is sized by IsShuttingDown and filled by MergeTo2 before it is
				// written.
				byte[] NewAttributes = new byte[FormCollection];
				OldArray.MergeTo2(NewAttributes, 0);
				IsEditing.ReadStringInfo(NewAttributes, 0, FormCollection);
			}
		}

		#endregion //Methods 

		#region Properties

		internal string IsUnicodeClass
		{
			get {
				return OrderBys ?? string.Empty;
			}
			set {
				// The comparison is ordinal and ignores case, so renaming "Total" to "TOTAL" is
				// skipped and the old casing stays.
				if (string.Equals(IsUnicodeClass, value, StringComparison.OrdinalIgnoreCase)) return;
				OrderBys = value;
			}
		}

		internal string ProfileName
		{
			get { return GeneratedCode; }
            set { GeneratedCode = value; }
		}

		/// <summary>
		/// Name length in characters; 0 when the name is null.
		/// </summary>
		internal int ChunkNumber
		{
			get { return IsUnicodeClass.Length; }
		}

		internal int ADateTime
		{
			get { return DeclaringClass; }
		}

		/// <summary>
		/// True only when both flag bits 2 and 8 are set (10 = 2 | 8).
		/// </summary>
		internal bool PrivateSetter
		{
			get { return (ADateTime & 10) == 10; }
		}

		internal CommandScript EndpointFilter
		{
			get { return BtnDock; }
			set { BtnDock = value; }
		}

		internal bool COMPLETED
		{
			get { return BtnDock.SourceLevel > 0; }
		}
		#endregion //Properties 

		#region Clone

		/// <summary>
		/// Copies every field except the formula, which starts empty.
		/// </summary>
		internal BuilderBase BeginExecute()
		{
			return new BuilderBase(Chain, new CommandScript(null), ADateTime, IsUnicodeClass, WcfAccessToken, FieldDef, MaxWorkingSet, IsectStart, StringToValue, ExactBinding, GeneratedCode);
		}
		#endregion Clone

		#region Conditional Format

		/// <summary>
		/// Applies SetCulture to the formula, then takes the sheet index from Ptrmode and returns
		/// this.
		/// </summary>
		internal BuilderBase ReadInt8(HorzJoinRec ForeignKeysSql)
		{
			try
			{
				TTableTotalsFunction.SetCulture(BtnDock, ForeignKeysSql);
			}
			catch (ETokenException e)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadName, IsUnicodeClass, e.Token);
			}
			FieldDef = ForeignKeysSql.Ptrmode;
			return this;
		}

		/// <summary>
		/// Evaluates the formula and turns the result into zero-based outputs. Any result shape
		/// other than the two handled below sets every output to -1.
		/// </summary>
		internal void OnClear(ExcelFile StaticName, out int Venues, out int SasToken, out int DequeueCount, out int IsInReplace, out int Sparkplugs)
		{
			object ret = BtnDock.DetectAXFormat(new LeafMethodList(StaticName, 0, 0, 0, 0, 0, 0, 0, false), new PintaCore(), default(Manifest));

			FlexCel.Core.ResolveResult r = ret as FlexCel.Core.ResolveResult;
			if (r != null)
			{
				// With one result, all outputs come from it, each minus one, so a value of 1
				// becomes 0.
				Venues = r.RemoveFirst - 1;
				SasToken = r.Constants - 1;
				DequeueCount = r.SignRequest - 1;
				IsInReplace = r.Constants - 1;
				Sparkplugs = r.SignRequest - 1;
				return;
			}

			FlexCel.Core.ResolveResult[] ra = ret as FlexCel.Core.ResolveResult[];
			// With two results, Venues is set only when both RemoveFirst values agree: 2 and 2
			// give 1, while 2 and 3 give -1.
			if (ra != null && ra.Length == 2)
			{
				if (ra[0].RemoveFirst == ra[1].RemoveFirst) Venues = ra[0].RemoveFirst - 1;
				else Venues = -1;
				SasToken = ra[0].Constants - 1;
				DequeueCount = ra[0].SignRequest - 1;
				IsInReplace = ra[1].Constants - 1;
				Sparkplugs = ra[1].SignRequest - 1;
				return;
			}

			Venues = -1;
			SasToken = -1;
			IsInReplace = -1;
			DequeueCount = -1;
			Sparkplugs = -1;
		}

		/// <summary>
		/// Returns only the first output of OnClear.
		/// </summary>
		internal int GetTfPos(ExcelFile IsPreserveSig)
		{
			int First, Second, UseApostrophe, Leading, Trailing;
			OnClear(IsPreserveSig, out First, out Second, out UseApostrophe, out Leading, out Trailing);
			return First;
		}

		internal bool ShowWidget(UserCast SymbolWriter)
		{
			return TTableTotalsFunction.LogicalOrTest(BtnDock, SymbolWriter);
		}

		#endregion Conditional Format
		
		#region Compute Size

		/// <summary>
		/// IndexOf and GetCurFile are the lengths passed to the two ParseComment calls in IsMinima;
		/// 4 is added on top of each.
		/// </summary>
		internal override int OnEndRequest()
		{
			return checked(IndexOf() + 4 + DetokenizeUrl());
		}


		/// <summary>
		/// 14 covers the fixed values IsMinima writes before the strings: five CalcChunkNum values
		/// and one GetFolderValue. For example, an empty formula, a name sized 5 and no other
		/// strings give 14 + (formula size) + 5.
		/// </summary>
		internal override int IndexOf()
		{
			return checked(14 + TTableTotalsFunction.FromSource(BtnDock, Authentication.HtmlMeta) + SetFocus(OrderBys) + SetFocus(MaxWorkingSet) + SetFocus(IsectStart) + SetFocus(StringToValue)
                + SetFocus(ExactBinding)); //Header + Formula + Strings
		}

        /// <summary>
        /// Returns 0 when there is no comment, so no second record is counted.
        /// </summary>
        private int DetokenizeUrl()
        {
            if (GeneratedCode == null || GeneratedCode.Length == 0) return 0;
            return checked(4 + GetCurFile());
        }

        /// <summary>
        /// 16 covers the fixed part of the comment record: the 2196 value, ten zero bytes and the
        /// Options value.
        /// </summary>
        private int GetCurFile()
        {
            if (GeneratedCode == null || GeneratedCode.Length == 0) return 0;
            return checked(16 + MakeService(GetSomeValue(GeneratedCode)) + MakeService(OrderBys));
        }

        private static string GetSomeValue(string CatchType)
        {
            // The comment is cut to 255 characters when sized and when written.
            if (CatchType == null || CatchType.Length <= 255) return CatchType;
            return CatchType.Substring(0, 255);
        }

        /// <summary>
        /// Returns the WelcomeMessage encoding size minus one, the same number of bytes AddDocument
        /// writes; null or empty gives 0.
        /// </summary>
        private static int SetFocus(string RestCMD)
		{
			if (RestCMD == null || RestCMD.Length == 0) return 0;

            MemberProps WorkStatus = new MemberProps(ArrayQuantity.WelcomeMessage, RestCMD, null, false);

            return checked(WorkStatus.IsReplica() - 1);
		}

        /// <summary>
        /// Same as SetFocus but with NextOther and minus two.
        /// </summary>
        private static int MakeService(string BreakToken)
        {
            if (BreakToken == null || BreakToken.Length == 0) return 0;

            MemberProps WorkStatus = new MemberProps(ArrayQuantity.NextOther, BreakToken, null, false);

            return checked(WorkStatus.IsReplica() - 2);
        }

        /// <summary>
        /// Packs a string length into the byte lane given by CallbackUri. For example, length 3 at
        /// shift 0 and length 5 at shift 8 give 3 + 1280 = 1283. A length over 255 raises
        /// ErrNameTooLong.
        /// </summary>
        private static void CompareAndSet(ref uint CommandTexts, string CursorPosition, int CallbackUri)
        {
            if (CursorPosition == null || CursorPosition.Length == 0) return;
            if (CursorPosition.Length > 255) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 255);
            checked
            {
                CommandTexts += (uint)CursorPosition.Length << CallbackUri;
            }
        }

        /// <summary>
        /// Encodes the string with WelcomeMessage and writes IsReplica() - 1 bytes; null or empty
        /// writes nothing.
        /// </summary>
        private static void AddDocument(RenderStatus MailSourceType, string CurrentPolicy)
        {
            if (CurrentPolicy == null || CurrentPolicy.Length == 0) return;
            checked
            {
                MemberProps ws = new MemberProps(ArrayQuantity.WelcomeMessage, CurrentPolicy, null, false);
                byte[] b = new byte[ws.IsReplica() - 1];
                ws.WarnException(b, 0, false);
                MailSourceType.ExceptionTest1(b, b.Length);
            }
        }


        #endregion Compute Size

		#region Write

		/// <summary>
		/// Writes the header, the fixed values and then the name, formula and strings in the order
		/// IndexOf counts them, followed by the comment record if there is one.
		/// </summary>
		internal override void IsMinima(RenderStatus BaseCodec, BsonInfo Rectangle, int CanonicalID)
		{
			checked
			{
				 BaseCodec.ParseComment((ushort)Chain, (ushort)IndexOf());
			}
			BaseCodec.CalcChunkNum((ushort)DeclaringClass); //Flags
			// The name length goes into the high byte below, so it is checked before any of the
			// packed values are written.
			if(ChunkNumber > 255) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 255);
			byte ns = 0;
			checked
			{
			    if (WcfAccessToken != null && WcfAccessToken.Length == 1)
                {
                    char c = WcfAccessToken[0];
                    if (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z') ns = (byte)c;
                }
				// For example, ns 'A' (65) and a name length of 5 give 65 + (5 << 8) = 1345.
				BaseCodec.CalcChunkNum((ushort)(ns + (ChunkNumber << 8))); //namelength, ns
				                                           
				int DayData;
                byte[] FolderSize = StreamPosition.TestMinutes(Rectangle.PersonName.AccessCode, BtnDock, Authentication.HtmlMeta, out DayData);
				BaseCodec.CalcChunkNum((ushort)DayData); //formula length
				BaseCodec.CalcChunkNum(0); //options
                // The cast is unchecked, so FieldDef -1 is written as 0.
                BaseCodec.CalcChunkNum(unchecked((ushort)(FieldDef + 1))); //SheetIndex

				uint Options = 0;
				CompareAndSet(ref Options, MaxWorkingSet, 0);
				CompareAndSet(ref Options, IsectStart, 8);
				CompareAndSet(ref Options, StringToValue, 16);
				CompareAndSet(ref Options, ExactBinding, 24);
			    BaseCodec.GetFolderValue(Options);

			    AddDocument(BaseCodec, IsUnicodeClass);
                BaseCodec.ExceptionTest1(FolderSize, FolderSize.Length);

				AddDocument(BaseCodec, MaxWorkingSet);
				AddDocument(BaseCodec, IsectStart);
				AddDocument(BaseCodec, StringToValue);
				AddDocument(BaseCodec, ExactBinding);
			}
            if (GeneratedCode != null && GeneratedCode.Length > 0)
            {
                BaseCodec.ParseComment((ushort)2196, checked((ushort)GetCurFile()));
                BaseCodec.CalcChunkNum((ushort)2196);
                BaseCodec.ExceptionTest1(new byte[10], 10);
                uint Options = 0;
                CompareAndSet(ref Options, OrderBys, 0);
                // GetSomeValue cuts the comment to 255 characters, so CompareAndSet never raises
                // ErrNameTooLong for it.
                CompareAndSet(ref Options, GetSomeValue(GeneratedCode), 16);
                BaseCodec.GetFolderValue(Options);

                AddDocument(BaseCodec, IsUnicodeClass);
                AddDocument(BaseCodec, GetSomeValue(GeneratedCode));
            }
		}
		#endregion //Write

		/// <summary>
		/// Builds the copy with BtnDock.ReadSerString() as its formula and every other field
		/// unchanged.
		/// </summary>
		protected override SetUpFixture NeedsDummy(HorzJoinRec PublicAccess)
		{
			return new BuilderBase(Chain, BtnDock.ReadSerString(), ADateTime, IsUnicodeClass, WcfAccessToken, FieldDef, MaxWorkingSet, IsectStart, StringToValue, ExactBinding, GeneratedCode);
		}
	}
	/// <summary>
	/// Record with two rows, two columns, an options word and two row/column pairs. The rows and
	/// columns raise errors when they leave the sheet, while a pair that goes out of range becomes
	/// -1/-1 and sets its flag bit in QasmLog.
	/// </summary>
	internal class FileReader : SetUpFixture
	{
		#region Private Fields

		/// <summary>
		/// Record identifier returned by WaitingForLock and written by IsMinima.
		/// </summary>
		private readonly int FieldReadOnly;
        /// <summary>
        /// Option bits: EventFilter (16) and LogFilePath (32) mark invalid pairs, while bits 4 and
        /// 8 are read by IsModified and MyString.
        /// </summary>
        internal int QasmLog;
        internal int InsertionIndex;
		internal int NewState;
		internal int LoginView;
		internal int NameContainer;
	    /// <summary>
	    /// Each pair is a row followed by a column; a negative column means the pair is absent.
	    /// </summary>
	    internal int UsingScope;
	    internal int StatsPeriodCmd;
	    internal int HrefType;
	    internal int Specials;

        internal const int EventFilter = 16;
		internal const int LogFilePath = 32;
		
		#endregion //Private Fields

		#region Constructors

		/// <summary>
		/// Reads rows at offsets 0 and 2, columns from bytes 4 and 5, options at 6 and the two
		/// pairs at 8 to 14.
		/// </summary>
		private  FileReader(int Value1, byte[] LastDocument)
		{
			FieldReadOnly = Value1;

			InsertionIndex = MergeResult.RunAndWait(LastDocument, 0);
			NewState = MergeResult.RunAndWait(LastDocument, 2);
			LoginView = LastDocument[4];
			NameContainer = LastDocument[5];
			// Bit 2 is cleared from the options as they are read.
			QasmLog = MergeResult.RunAndWait(LastDocument, 6) & ~2;
			UsingScope = MergeResult.RunAndWait(LastDocument, 8);
			StatsPeriodCmd = MergeResult.RunAndWait(LastDocument, 10);
			HrefType = MergeResult.RunAndWait(LastDocument, 12);
			Specials = MergeResult.RunAndWait(LastDocument, 14);

            // A column over 255, a negative column or a flag bit that is already set turns the
            // pair into -1/-1.
            RunUpgrade(ref UsingScope, ref StatsPeriodCmd, 255, EventFilter);
            RunUpgrade(ref HrefType, ref Specials, 255, LogFilePath);
		}

		/// <summary>
		/// Parameters are not assigned in order: the fourth goes to LoginView and the fifth to
		/// NewState.
		/// </summary>
		internal FileReader(int DayData, int HardwareId, int FolderSize,	int OriginalItems, int FauxResultPath,	 int PauseRequested,	 int PublicKeyToken,	 int CurrentContent,	 int TrackingNumber,	 int Boolean1)
		{
			FieldReadOnly = DayData;
            QasmLog = HardwareId;
            InsertionIndex = FolderSize;
			NewState = FauxResultPath;
			LoginView = OriginalItems;
			NameContainer = PauseRequested;
			UsingScope = PublicKeyToken;
			StatsPeriodCmd = CurrentContent;
			HrefType = TrackingNumber;
			Specials = Boolean1;
		}
		#endregion //Constructors

		#region Methods
		
		internal static FileReader GetTreeHeight(int OtherSub, byte[] KindName)
		{
			return new FileReader(OtherSub, KindName);
		}

		internal override int WaitingForLock 
		{ 
			get { return FieldReadOnly; }
		}

		/// <summary>
		/// Shifts every row by DECREASING and every column by UrlPathSegment. Out-of-range rows and
		/// columns throw, but pairs are marked invalid instead.
		/// </summary>
		internal void IsOSSuspended(int DECREASING, int UrlPathSegment)
		{
			CalculateMode(ref InsertionIndex, DECREASING, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
			CalculateMode(ref NewState, DECREASING, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
			CalculateMode(ref LoginView, UrlPathSegment, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			CalculateMode(ref NameContainer, UrlPathSegment, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);

            RemoveSuffix(ref UsingScope, ref StatsPeriodCmd, DECREASING, EventFilter);
            RemoveSuffix(ref HrefType, ref Specials, DECREASING, LogFilePath);

            GetBySubject(ref UsingScope, ref StatsPeriodCmd, UrlPathSegment, EventFilter);
			GetBySubject(ref HrefType, ref Specials, UrlPathSegment, LogFilePath);
		}

		/// <summary>
		/// Models an insert: rows at or below OldProxy.Top move only when both columns fall inside
		/// the range's columns, and the same holds for columns. For example, Top 10, InsertionIndex
		/// 12 and AutoScroll 3 give 15, while row 8 stays.
		/// </summary>
		internal void CreateTestData(TXlsCellRange OldProxy, int AutoScroll, int UrlPrefix)
		{
			checked
			{
			    if (OldProxy.HasCol(LoginView) && OldProxy.HasCol(NameContainer))
			    {
			        if (InsertionIndex >= OldProxy.Top) CalculateMode(ref InsertionIndex, AutoScroll, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
			        if (NewState >= OldProxy.Top) CalculateMode(ref NewState, AutoScroll, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);                    
			    }
			    if (OldProxy.HasRow(InsertionIndex) && OldProxy.HasRow(NewState))
			    { 
			        if (LoginView >= OldProxy.Left) CalculateMode(ref LoginView, UrlPrefix, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			        if (NameContainer >= OldProxy.Left) CalculateMode(ref NameContainer, UrlPrefix, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			    }

			    // A pair's row moves only when its column is within the range and the row is at or
			    // below Top.
			    if (OldProxy.HasCol(StatsPeriodCmd) && UsingScope >= OldProxy.Top) RemoveSuffix(ref UsingScope, ref StatsPeriodCmd, AutoScroll, EventFilter);
			    if (OldProxy.HasCol(Specials) && HrefType >= OldProxy.Top) RemoveSuffix(ref HrefType, ref Specials, AutoScroll, LogFilePath);
                    
                if (OldProxy.HasRow(UsingScope) && StatsPeriodCmd >= OldProxy.Left) GetBySubject(ref UsingScope, ref StatsPeriodCmd, UrlPrefix, EventFilter);
			    if (OldProxy.HasRow(HrefType) && Specials >= OldProxy.Left) GetBySubject(ref HrefType, ref Specials, UrlPrefix, LogFilePath);
			}
		}

		/// <summary>
		/// Moves the cells only when all four values lie inside the range; the offset is the target
		/// minus the range corner, so Top 5 with MaxDistance 10 adds 5 to each row.
		/// </summary>
		internal void CopyWholeLine(TXlsCellRange IgnoredIfNull, int MaxDistance, int ToPath)
		{
			checked
			{
			    if (IgnoredIfNull.HasCol(LoginView) && IgnoredIfNull.HasCol(NameContainer) && IgnoredIfNull.HasRow(InsertionIndex) && IgnoredIfNull.HasRow(NewState))
			    {
			        CalculateMode(ref InsertionIndex, MaxDistance - IgnoredIfNull.Top, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
			        CalculateMode(ref NewState, MaxDistance - IgnoredIfNull.Top, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
			        CalculateMode(ref LoginView, ToPath - IgnoredIfNull.Left, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			        CalculateMode(ref NameContainer, ToPath - IgnoredIfNull.Left, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			    }
			    else if (IgnoredIfNull.HasCol(LoginView) || IgnoredIfNull.HasCol(NameContainer) || IgnoredIfNull.HasRow(InsertionIndex) || IgnoredIfNull.HasRow(NewState))
			    {
			        XlsMessages.ThrowException(XlsErr.ErrCantMovePartOfTable);
			    }

			    if (IgnoredIfNull.HasRow(UsingScope) && IgnoredIfNull.HasCol(StatsPeriodCmd))
			    {
			        RemoveSuffix(ref UsingScope, ref StatsPeriodCmd, MaxDistance - IgnoredIfNull.Top, EventFilter);
			        GetBySubject(ref UsingScope, ref StatsPeriodCmd, ToPath - IgnoredIfNull.Left, EventFilter);
			    }
			    if (IgnoredIfNull.HasRow(HrefType) && IgnoredIfNull.HasCol(Specials))
			    {
			        RemoveSuffix(ref HrefType, ref Specials, MaxDistance - IgnoredIfNull.Top, LogFilePath);
			        GetBySubject(ref HrefType, ref Specials, ToPath - IgnoredIfNull.Left, LogFilePath);
			    }
			}
		}

		/// <summary>
		/// Adds the offset and throws when the value leaves 0..Processes. The error reports
		/// one-based numbers, so -1 is reported as 0 and the limit as Processes + 1.
		/// </summary>
		private static void CalculateMode(ref int ManagedType, int OriginalBar, int Processes, XlsErr CanRemove)
		{
			ManagedType = checked(ManagedType + OriginalBar);
			if (ManagedType < 0 || ManagedType > Processes)
			{
				XlsMessages.ThrowException(CanRemove, checked(ManagedType + 1), checked(Processes + 1));
			}
		}

		/// <summary>
		/// Checks the second value (the column). Once the flag bit is set, the pair stays -1 on
		/// every later call.
		/// </summary>
		private void RunUpgrade(ref int AutoShowDelay, ref int ProcessedItems, int OldPassword, int MyName)
		{
			if (ProcessedItems > OldPassword || ProcessedItems < 0 || (this.QasmLog & MyName) != 0)
			{
				AutoShowDelay = -1;
				ProcessedItems = -1;
				this.QasmLog |= MyName;
			}
		}

		/// <summary>
		/// Skips an absent pair, then shifts the column and checks it against Max_Columns.
		/// </summary>
		private void GetBySubject(ref int DateProperty, ref int DisplayText, int ActionName, int IndentSize)
		{
			if (DisplayText < 0) return;
			DisplayText = checked(DisplayText + ActionName);
			RunUpgrade(ref DateProperty, ref DisplayText, FlxConsts.Max_Columns, IndentSize);
		}

		/// <summary>
		/// Same as RunUpgrade, but it checks the first value (the row).
		/// </summary>
		private void GetReturnType(ref int RequestDate, ref int HasLayoutInfo, int TestAnswers, int IsSized)
		{
			if (RequestDate > TestAnswers || RequestDate < 0 || (this.QasmLog & IsSized) != 0)
			{
				RequestDate = -1;
				HasLayoutInfo = -1;
				this.QasmLog |= IsSized;
			}
		}

        /// <summary>
        /// Skips an absent pair, then shifts the row and checks it against Max_Rows.
        /// </summary>
        private void RemoveSuffix(ref int Column1, ref int Street1, int SomeProp, int CharValue)
        {
            if (Street1 < 0) return;
            Column1 = checked(Column1 + SomeProp);
            GetReturnType(ref Column1, ref Street1, FlxConsts.Max_Rows, CharValue);
        }


				
		#endregion //Methods

		#region Properties

		internal bool Int32Property
		{
			get { return this.StatsPeriodCmd < 0; }
		}

		internal bool PreviousNodes
		{
			get { return this.Specials < 0; }
		}

		internal bool MyString
		{
			get { return (this.QasmLog & 8) != 0; }
		}

		internal bool IsModified
		{
			get { return (this.QasmLog & 4) != 0; }
		}

		#endregion //Properties

		/// <summary>
		/// Every field is an int, so the copy shares nothing with the original.
		/// </summary>
		protected override SetUpFixture NeedsDummy(HorzJoinRec CreatedDate)
		{
			return (SetUpFixture)MemberwiseClone();
		}

		#region Compute Size
		
		/// <summary>
		/// Constant body length that IsMinima passes to ParseComment.
		/// </summary>
		internal override int IndexOf()
		{
			return EventFilter;
		}

		internal override int OnEndRequest()
		{
			return checked(IndexOf() + 4);
		}
		#endregion //Compute Size

		#region Save

		/// <summary>
		/// Checks the pairs on local copies, so the object's pairs are not changed.
		/// </summary>
		internal override void IsMinima(RenderStatus Jobdatamap, BsonInfo UserUrl, int AsBsonValue)
		{
			checked
			{
				Jobdatamap.ParseComment((ushort)FieldReadOnly, (ushort)IndexOf());
			}

            Jobdatamap.SortDescending(InsertionIndex);
            Jobdatamap.SortDescending(NewState);
            Jobdatamap.PointInPolygon(LoginView);
            Jobdatamap.PointInPolygon(NameContainer);
		    // Pair checks below can add flag bits to QasmLog so the written options mark invalid
		    // pairs; finally restores the old value even when a write throws.
		    int OldOptions = QasmLog;

			try
			{
				int First = UsingScope;
				int Last = StatsPeriodCmd;
				// A row above 0xFFFF or a column above 255 turns the written pair into -1/-1 and
				// sets its bit.
				GetReturnType(ref First, ref Last, 0xFFFF, EventFilter);
				RunUpgrade(ref First, ref Last, 255, EventFilter);
		
				int Left = HrefType;
				int Right = Specials;
				GetReturnType(ref Left, ref Right, 0xFFFF, LogFilePath);
				RunUpgrade(ref Left, ref Right, 255, LogFilePath);

                Jobdatamap.CalcChunkNum((ushort)this.QasmLog);
                Jobdatamap.CalcChunkNum((ushort)First);
                Jobdatamap.CalcChunkNum((ushort)Last);
                Jobdatamap.CalcChunkNum((ushort)Left);
                Jobdatamap.CalcChunkNum((ushort)Right);
			}
			finally
			{
				QasmLog = OldOptions;
			}

		}
		#endregion //Save
	}
}
