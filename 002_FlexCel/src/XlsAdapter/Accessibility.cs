/*
 * Holds one defined name: its flags, optional shortcut letter, sheet scope, parsed formula, four
 * extra strings and a description. A name is read from a record byte array or from a
 * TXlsNamedRange, or built directly. The formula can be moved, relocated or evaluated when sheets
 * and cells change, and failures are reported as bad-name errors. The name is written back as a
 * 14-byte header followed by text and formula. When a description exists, a second record with id
 * 2196 is written after it. AddQueryInput and AddHours must give exactly the byte counts that
 * CreateAllman writes, because they are used as record sizes.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Accessibility
	internal class Accessibility: FakeModel
	#region IAccessibility Members
	{
		#region private
		private readonly int MockDbCommand; //for xls is is always 24, but it could change in future
		internal TypeParser NewSym;
		private string ASSIGN;
		internal int Idxtype;
		private readonly int BitwiseOrRole;
		internal readonly string DisposeMe;
		internal int FlagNone; //When this flags is != 0 it is an ixals of the sheet a naem belongs to.
		internal readonly string NewBodyPos; // for names (macros)
		internal readonly string PreIncrement; //for names
		internal readonly string TheTag; //for names
		internal readonly string HalfBlock; //for names
		private string ExitLabel; //for names

		/// <summary>
		/// Reads the byte layout that CreateAllman writes. Offset 0 holds the flags, byte 2 the
		/// shortcut, byte 3 the name length, offset 4 the formula length and offset 8 the sheet
		/// index plus 1. Bytes 10 to 13 hold the lengths of the four extra strings, and the text
		/// starts at byte 14.
		/// </summary>
		private Accessibility(HelperResult IsShuttingDown, int Favicon, byte[] Combiner, ToUnixTime BuildInfo)
		{
			MockDbCommand = Favicon;
			BitwiseOrRole = Combiner.TryGetOneEntry(0);

			// A zero byte means there is no shortcut, so DisposeMe stays null.
			if (Combiner[2]!=0) DisposeMe = Convert.ToString((char)Combiner[2], System.Globalization.CultureInfo.InvariantCulture);
			long NameCharsRead = 0;
			int CurPos=0;
			if (Combiner[3]>0)
			{
				GeoNearResult.FlipBit(false, Combiner,14, true, Combiner[3], out ASSIGN, out NameCharsRead);
			}
			// CurPos counts the bytes already consumed after the 14-byte header. It must include
			// the name before the formula is located.
			CurPos += (int)NameCharsRead;

			// If the record ends right after the name, the name gets an empty formula instead of
			// being parsed past the end of the array.
			if (14 + CurPos >= Combiner.Length)
			{
				NewSym = new TypeParser(null);
			}
			else
			{
				bool TookPlace;
				bool NonRef3D;
				NewSym = EnumHelper.StoreTrigger(IsShuttingDown, -1, -1, Combiner, 14 + CurPos, Combiner.TryGetOneEntry(4), true, BuildInfo, out TookPlace, out NonRef3D);
			}
			// The formula length from the header is added even if no formula was parsed, so later
			// offsets stay aligned with the record.
			CurPos += Combiner.TryGetOneEntry(4);
			// A stored 0 becomes -1, and CreateAllman adds 1 again when writing. Stored 3 becomes
			// index 2.
			FlagNone = Combiner.TryGetOneEntry(8) - 1;

			// Each extra string is read only if its length byte is nonzero and bytes remain. A
			// string that is missing or cut off stays null rather than causing a read past the
			// end.
			if (14 + CurPos < Combiner.Length && Combiner[10] > 0) //Extended fields
			{
				GeoNearResult.FlipBit(false, Combiner, 14 + CurPos, true, Combiner[10], out NewBodyPos, out NameCharsRead);
				CurPos += (int)NameCharsRead;
			}
			if (14 + CurPos < Combiner.Length && Combiner[11] > 0)
			{
				GeoNearResult.FlipBit(false, Combiner, 14 + CurPos, true, Combiner[11], out PreIncrement, out NameCharsRead);
				CurPos += (int)NameCharsRead;
			}
			if (14 + CurPos < Combiner.Length && Combiner[12] > 0)
			{
				GeoNearResult.FlipBit(false, Combiner, 14 + CurPos, true, Combiner[12], out TheTag, out NameCharsRead);
				CurPos += (int)NameCharsRead;
			}
			if (14 + CurPos < Combiner.Length && Combiner[13] > 0)
			{
				GeoNearResult.FlipBit(false, Combiner, 14 + CurPos, true, Combiner[13], out HalfBlock, out NameCharsRead);
				CurPos += (int)NameCharsRead;
			}
		}

		internal static Accessibility Support(HelperResult NameSuffix, int HttpBadGateway, byte[] ResponseUri, ToUnixTime ResizePalette)
		{
			return new Accessibility(NameSuffix, HttpBadGateway, ResponseUri, ResizePalette);
		}

		/// <summary>
		/// Takes the public named-range description and parses its formula against BaseText. The
		/// shortcut and the extra strings stay null.
		/// </summary>
		internal Accessibility(TXlsNamedRange ScopeVariables, ExcelFile BaseText, QueryOperator ArgTypes)
		{
			MockDbCommand = 24;
			NewSym = ScopeVariables.WithHeaders(BaseText, 0);
			BitwiseOrRole = ScopeVariables.OptionFlags;
			FlagNone = ScopeVariables.NameSheetIndex;
			ASSIGN = ScopeVariables.Name;
			ExitLabel = ScopeVariables.Comment;
		}

		internal Accessibility(int PreComments, TypeParser EndpointFilter, int SomeProperty, string EmptyMember, string Durable, int NoInlining, string RotationX, string CanTimeout, string CastTypeToken, string SchemaProvider, string AreChanged)
		{
			MockDbCommand = PreComments;
			NewSym = EndpointFilter;
			BitwiseOrRole = SomeProperty;
			ASSIGN = EmptyMember;
			DisposeMe = Durable;
			FlagNone = NoInlining;
			NewBodyPos = RotationX;
			PreIncrement = CanTimeout;
			TheTag = CastTypeToken;
			HalfBlock = SchemaProvider;
			ExitLabel = AreChanged;
		}


		/// <summary>
		/// Builds a name with an empty formula and zero flags, scoped to the given sheet index.
		/// </summary>
		internal static Accessibility DoResolveBase(string HttpConflict, int AnythingElse)
		{
			TypeParser Val= new TypeParser(null);

			return new Accessibility(24, Val, 0, HttpConflict, null, AnythingElse, null, null, null, null, null);
		}

		/// <summary>
		/// When AsDouble is true, the formula holds a single #NAME? error and the flags are 11
		/// instead of 14.
		/// </summary>
		internal static Accessibility IsArrayImpl(string FastModInsert, bool AsDouble)
		{
			TypeParser Val;
			int NameFlags = 14;
			if (AsDouble)
			{
				Val = new TypeParser(new AReference[] { new LeafBitfield(TFlxFormulaErrorValue.ErrName)});
				NameFlags = 11;
			}
			else
				Val = new TypeParser(null);

			return new Accessibility(24, Val, NameFlags, FastModInsert, null, -1, null, null, null, null, null);
		}

		internal override int IsArray 
		{
			get {return MockDbCommand;}
		}

		/// <summary>
		/// Shifts the sheet scope when sheets are inserted at or before it. Workbook-scoped names
		/// (-1) are below any position and are untouched. Example: scope 3, insert 2 sheets at 2,
		/// scope becomes 5. A result above 65531 is reported as too many sheets.
		/// </summary>
		internal void RequiresClaims(int ToolWindow, int PublicKeyToken)
		{
			if (FlagNone == 0xFFFF||FlagNone<ToolWindow) return;
			FlagNone += PublicKeyToken;
			if (FlagNone > 65531) GenericWriter.AddRepository(XlsErr.ErrTooManySheets, FlagNone, 65531);
		}


		/// <summary>
		/// Shared by GenProtoFull and AssertLog. A token that cannot be adjusted is reported as a
		/// bad-name error carrying the name and the token instead of propagating.
		/// </summary>
		private void AsText(TXlsCellRange Touched, int WriterList, int OriginalItems, int Between, int LastRecord, SetContentType ExportedTypes)
		{
			try
			{
				EnumHelper.Substitute10(NewSym, Touched, -1, -1, WriterList, OriginalItems, Between, LastRecord, ExportedTypes, true, null); //throws EInvalidRef
			}
			catch (ETokenException e)
			{
				GenericWriter.AddRepository(XlsErr.ErrBadName, Arbiters, e.Token);
			}
		}


		internal void GenProtoFull(TXlsCellRange LastYYValue, int SkipLockedRows, int CommitStamp, SetContentType MethodFlags)
		{
			AsText(LastYYValue, SkipLockedRows, CommitStamp, 0, 0, MethodFlags);
		}

		internal void AssertLog(int TestStream, int ParentControl, SetContentType WithException)
		{
			// The range (0,0,-1,-1) and the zero offsets in the other slots mean only the last two
			// offset arguments move the formula.
			AsText(new TXlsCellRange(0,0,-1,-1), 0, 0, TestStream, ParentControl, WithException);
		}

		private void UnexpectedEnd(TXlsCellRange BackTitle, int Localization, int CaseLabels, SetContentType HasText)
		{
			try
			{
				EnumHelper.X64Module(NewSym, BackTitle, -1, -1, Localization, CaseLabels, HasText, null);
			}
			catch (ETokenException e)
			{
				GenericWriter.AddRepository(XlsErr.ErrBadName, Arbiters, e.Token);
			}
		}

		internal void ReadUTF8String(TXlsCellRange Decimal1, int Jobtype, int Invoked, SetContentType ListingContext)
		{
			UnexpectedEnd(Decimal1, Jobtype, Invoked, ListingContext);
		}

		internal void TrickyCast4(string ScheduledAt, string SimpleValue)
		{
			NewSym.CreateWindow(ScheduledAt, SimpleValue);
		}

		internal void StaticCall(ManyTypRef ImExplicit)
		{
			try
			{
				EnumHelper.NodeToEnd(NewSym, ImExplicit); //throws EInvalidRef
			}
			catch (ETokenException e)
			{
				GenericWriter.AddRepository(XlsErr.ErrBadName, Arbiters, e.Token);
			}
		}

		/// <summary>
		/// Works on a clone, not on this instance. The clone gets the new sheet scope before its
		/// formula is adjusted.
		/// </summary>
		internal Accessibility NoCallback(int RouteIterator, int IsFreeOfCharge, int PurgingStorage, SetContentType EventEntryHTML)
		{
			Accessibility Result = (Accessibility)FakeModel.ValidateString(this, EventEntryHTML);
			Result.FlagNone = RouteIterator;
			Result.AssertLog(IsFreeOfCharge, PurgingStorage, EventEntryHTML);
			return Result;
		}

		/// <summary>
		/// Writes the name as a defined-name entry after the base data. If the formula cannot be
		/// converted for the target, SetRequestSync returns non-null and nothing after the base
		/// data is written.
		/// </summary>
		internal override void DoBuildToolBar(WithSym32 HandlesClause, int MimeType, PathIsEmpty ConditionType)
		{
			base.DoBuildToolBar (HandlesClause, MimeType, ConditionType);

			TargetRuntime FormulaText = new TargetRuntime();
			int FormulaLen;

			byte[] Result = StubAdapter.GetIssues(ConditionType.IsEnumeration.ReadRole, NewSym, StringEmitter.OwinVersion, out FormulaLen);
			if (FormulaText.SetRequestSync(Result, 0, ConditionType.IsEnumeration, ConditionType.IsEnumeration.MinVersion)!=null) return;
			HandlesClause.Prepare(24);
			HandlesClause.TestBsonMinKey((ushort)(TokenIssuer & 0x01));
			
			byte[] ShortArbiters = Encoding.Unicode.GetBytes(Arbiters);
			// Encoding.Unicode uses 2 bytes per character, so halving the byte count gives the
			// name length in characters, written as a single byte.
			HandlesClause.Prepare((byte)(ShortArbiters.Length / 2));
			int FormulaTextLength = FormulaText.CurrentEntries;
			HandlesClause.TestBsonMinKey((ushort)FormulaTextLength);

			//ixals=0 is reserved (refers to an own reference, it can't be an external one).
			//So to get the correct iSheet we need to add 1 to the index.
			UInt16 iSheet = (UInt16)(FlagNone + 1);
			// A workbook-scoped name has FlagNone -1, which becomes 0. A value of 0xFFFF wraps to
			// 0 in the unchecked cast. Both are written as 0xFFFF, and scope 2 is written as 3.
			if (iSheet == 0) iSheet = 0xFFFF;
			HandlesClause.TestBsonMinKey(iSheet);

			HandlesClause.SetObject(ShortArbiters,0, ShortArbiters.Length);
			
			// The formula bytes are copied out of FormulaText only after its length has been
			// written ahead of the name.
			byte[] ConsumeQueue = new byte[FormulaTextLength];
			FormulaText.TryGetMethod(ConsumeQueue, 0);
			
			HandlesClause.SetObject(ConsumeQueue, 0, FormulaTextLength);
		}



		/// <summary>
		/// Never returns null, even for names read with no text.
		/// </summary>
		internal string Arbiters
		{
			get
			{
				if (ASSIGN == null) return string.Empty; //when reading \0 will be translated to string.empty. We want names to be non-null, and this should have no overhead, as it will only create an object when needed.
				return ASSIGN;
			}
			set
			{
				// A value that differs only in letter case keeps the existing spelling.
				if (string.Equals(Arbiters, value, StringComparison.OrdinalIgnoreCase)) return;
				ASSIGN = value;
			}
		}

		internal string RotateCW
		{
			get {return ExitLabel;}
			set {ExitLabel = value;}
		}

		internal int PreviousUrl
		{
			// The name length in characters. CreateAllman refuses anything above 255.
			get {return Arbiters.Length;}
		}

		internal int TokenIssuer
		{
			get {return BitwiseOrRole;}
		}

		/// <summary>
		/// True only when both the 0x02 and 0x08 bits are set in the flags.
		/// </summary>
		internal bool FillSelection 
		{
			get {return (TokenIssuer & 0x0A) == 0x0A;}
		}

		internal TypeParser CopyMerged
		{
			set {NewSym = value;}
			get {return NewSym;}
		}

		internal bool ShouldBeMapped 
		{
			get
			{
				return NewSym.HoistedThis > 0;
			}
		}

		/// <summary>
		/// Copies every field except the formula, which is replaced by an empty one.
		/// </summary>
		internal Accessibility MixedGeneric()
		{
			Accessibility Ret = new Accessibility(MockDbCommand, new TypeParser(null), TokenIssuer, Arbiters, DisposeMe, FlagNone, NewBodyPos, PreIncrement, TheTag, HalfBlock, ExitLabel);
			return Ret;
		}

		/// <summary>
		/// Unlike NoCallback, this changes and returns this same instance. The sheet scope is
		/// replaced by UserValidator.DarkColor even when the formula adjustment failed and was
		/// reported.
		/// </summary>
		internal Accessibility MatchLastAndBr(SetContentType UserValidator)
		{
			try
			{
				EnumHelper.ApplyAndSwap(NewSym, UserValidator); //throws EInvalidRef
			}
			catch (ETokenException e)
			{
				GenericWriter.AddRepository(XlsErr.ErrBadName, Arbiters, e.Token);
			}

			FlagNone = UserValidator.DarkColor;

			return this;
		}

		/// <summary>
		/// Evaluates the formula with an all-zero context, so only absolute references resolve.
		/// Every returned value is decremented by 1; for example, WindowState 3 gives CopiedFiles
		/// 2. A single reference fills both corners from the same values. A pair fills the first
		/// corner from item 0 and the second from item 1, and gives CopiedFiles -1 when the two
		/// differ in WindowState. Any other result sets all five outputs to -1.
		/// </summary>
		internal void RightBalance(ExcelFile IsOptional, out int CopiedFiles, out int ScopeCompleted, out int RawBytes, out int Religion, out int Exporter)
		{
			object X = NewSym.SetBackground(new TypeContainer(IsOptional, 0, 0, 0,0,0,0,0,false), new Wrapper(), default(MockDataReader)); //Do not make relative or we could not get it repaired.

			EventReaderEof AbsoluteReference = X as EventReaderEof;
			if (AbsoluteReference != null)
			{
				CopiedFiles = AbsoluteReference.WindowState - 1;
				ScopeCompleted = AbsoluteReference.OmitDebugInfo - 1;
				RawBytes = AbsoluteReference.ScrollViewport - 1;
				Religion = AbsoluteReference.OmitDebugInfo - 1;
				Exporter = AbsoluteReference.ScrollViewport - 1;
				return;
			}
			EventReaderEof[] SimpleRef = X as EventReaderEof[];
			if (SimpleRef!= null && SimpleRef.Length == 2)
			{
				if (SimpleRef[0].WindowState == SimpleRef[1].WindowState) CopiedFiles = SimpleRef[0].WindowState-1;
				else CopiedFiles = -1;
				ScopeCompleted = SimpleRef[0].OmitDebugInfo-1;
				RawBytes = SimpleRef[0].ScrollViewport-1;
				Religion = SimpleRef[1].OmitDebugInfo-1;
				Exporter = SimpleRef[1].ScrollViewport-1;
				return;
			}

			CopiedFiles = -1;
			ScopeCompleted = -1;
			Religion = -1;
			RawBytes = -1;
			Exporter = -1;
		}

		/// <summary>
		/// Returns only the first output of RightBalance, which is -1 when the formula does not
		/// resolve to one reference or the pair disagrees.
		/// </summary>
		internal int SimpleFieldGet(ExcelFile CurrentPalette)
		{
			int FormAngle;
			int StylesToActiveDoc;
			int DesignTextToText;
			int StyleName;
			int EndpointSlot;

			RightBalance(CurrentPalette, out FormAngle, out StylesToActiveDoc, out DesignTextToText, out StyleName, out EndpointSlot);

			return FormAngle;
		}

		internal bool CtorGoodXri(CharConstant IsUnknownBang)
		{
			return EnumHelper.IsAssignable(NewSym, IsUnknownBang);
		}

		/// <summary>
		/// The total size of both records: the name record body, 4 header bytes of the description
		/// record, and its body. The description part is 0 when there is no description.
		/// </summary>
		internal override int GetNewOffset()
		{
			return AddQueryInput() + 4 + TwoIndexReg();
		}

		/// <summary>
		/// 14 header bytes, plus the formula size, plus the encoded size of the name and of each
		/// extra string. These are the same parts, in the same order, that CreateAllman writes.
		/// </summary>
		internal override int AddQueryInput()
		{
			return 14 + EnumHelper.GDCTest2(NewSym, StringEmitter.OwinVersion)
			+ VerticalText(ASSIGN)
			+ VerticalText(NewBodyPos)
			+ VerticalText(PreIncrement)
			+ VerticalText(TheTag)
			+ VerticalText(HalfBlock);
		}
		private int TwoIndexReg()
		{
			if (ExitLabel == null || ExitLabel.Length == 0) return 0;

			return 4 + AddHours();
		}

		/// <summary>
		/// 16 = 2 bytes for the repeated id 2196, 10 reserved bytes and 4 bytes of length flags,
		/// followed by the description (cut to 255 characters) and the name.
		/// </summary>
		private int AddHours()
		{
			if (ExitLabel == null || ExitLabel.Length == 0) return 0;


			return 16 + Phones(SendPackage(RotateCW)) + Phones(Arbiters);
		}

		/// <summary>
		/// Strings longer than 255 characters are truncated to their first 255; null and shorter
		/// strings pass through unchanged.
		/// </summary>
		private static string SendPackage(string WhenEmpty)
		{
			if (WhenEmpty == null || WhenEmpty.Length <= 255) return WhenEmpty;
			return WhenEmpty.Substring(0, 255);
		}

		/// <summary>
		/// Subtracts 1 to match PersistNull, which writes ReadBackward()-1 bytes for the same
		/// string, so the computed size equals the written size. Null or empty strings take no
		/// space.
		/// </summary>
		private int VerticalText(string TimeDelta)
		{
			if (TimeDelta == null || TimeDelta.Length == 0) return 0;
			MergeEntity MergeText = new MergeEntity(CssResponse.Parmcount, TimeDelta, null, false); 
			return MergeText.ReadBackward()-1;
		}

		
		private int Phones(string ChildRules)
		{
			if (ChildRules == null || ChildRules.Length == 0) return 0;
			MergeEntity MergeText = new MergeEntity(CssResponse.SiteUrl, ChildRules, null, false); 
			return MergeText.ReadBackward()-2;
		}

		/// <summary>
		/// Packs a string's character count into the byte or word starting at bit MergePolicy. For
		/// example, lengths 2 at shift 0 and 3 at shift 16 give 2 | 3&lt;&lt;16. Strings over 255
		/// characters throw.
		/// </summary>
		private void VisitText(ref uint IsOneInteger, string IsExecuting, int MergePolicy)
		{
			if (IsExecuting == null || IsExecuting.Length == 0) return;
			if (IsExecuting.Length > 255) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 255);
			IsOneInteger |= (uint)IsExecuting.Length << MergePolicy;
		}
		private static void PersistNull(Consts Repositories, string LoadedAssembly)
		{
			if (LoadedAssembly == null||LoadedAssembly.Length == 0) return;
			MergeEntity MergeText = new MergeEntity(CssResponse.Parmcount, LoadedAssembly, null, false); 
			byte[] Merged = new byte[MergeText.ReadBackward()-1]; //-1 because we already have the extra byte in the incoming data.
			MergeText.ReadBString(Merged, 0, false);
			Repositories.MinimumMaximum(Merged, Merged.Length);
		}

		/// <summary>
		/// Writes the 14-byte header: flags, shortcut plus name length (name length in the high
		/// byte), formula length, a zero word, sheet scope plus 1, and four extra-string length
		/// bytes. These are followed by the name, the formula and the four extra strings, in the
		/// order AddQueryInput counts them.
		/// </summary>
		internal override void CreateAllman(Consts ABoolean, RunStrategy Coefficient, int TableEndpoint)
		{
			ABoolean.GetOperator((UInt16)MockDbCommand, (UInt16)AddQueryInput());
			ABoolean.IListAdd((UInt16)BitwiseOrRole);
			if (PreviousUrl > 255) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 255);
			byte ShortKey = 0;
			// Only a single ASCII letter is kept as the shortcut; anything else is written as 0.
			if (DisposeMe != null && DisposeMe.Length == 1)
			{
				char c = DisposeMe[0];
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z')) ShortKey = (byte)c;
			}
				ABoolean.IListAdd((UInt16)(ShortKey + (PreviousUrl << 8)));

			int PosFormula;
			byte[] Upd = StubAdapter.GetIssues(Coefficient.ExternalHttp.ReadRole, NewSym, StringEmitter.OwinVersion, out PosFormula);
			ABoolean.IListAdd((UInt16)PosFormula);
			ABoolean.IListAdd(0);
			ABoolean.IListAdd((UInt16) (FlagNone + 1));

			//Extended fields here
			UInt32 shortFlags = 0;
			VisitText(ref shortFlags, this.NewBodyPos, 0);
			VisitText(ref shortFlags, this.PreIncrement, 8);
			VisitText(ref shortFlags, this.TheTag, 16);
			VisitText(ref shortFlags, this.HalfBlock, 24);

			ABoolean.NotNull(shortFlags);
			PersistNull(ABoolean, Arbiters);
			ABoolean.MinimumMaximum(Upd, Upd.Length);
			PersistNull(ABoolean, this.NewBodyPos);
			PersistNull(ABoolean, this.PreIncrement);
			PersistNull(ABoolean, this.TheTag);
			PersistNull(ABoolean, this.HalfBlock);

			//Description
			if (ExitLabel != null && ExitLabel.Length > 0) 
			{
				// The description record is sized by AddHours. It repeats its own id, then has 10
				// reserved bytes, then flags holding the name length in the low word and the
				// truncated description length in the high word.
				ABoolean.GetOperator(2196, (UInt16)AddHours());
				ABoolean.IListAdd(2196);
				ABoolean.MinimumMaximum(new byte[10], 10); //Reserved bytes.
				UInt32 flags = 0;
				VisitText(ref flags, this.ASSIGN, 0);
				VisitText(ref flags, SendPackage(this.ExitLabel), 16);
				ABoolean.NotNull(flags);
				PersistNull(ABoolean, Arbiters);
				PersistNull(ABoolean, SendPackage(ExitLabel));
			}
		}

		/// <summary>
		/// Same field copy as MixedGeneric, but it keeps the formula through NewSym.ReplaceChar4()
		/// instead of starting empty.
		/// </summary>
		protected override FakeModel FindUser(SetContentType ConsumedData)
		
		{
			Accessibility Result = new Accessibility(MockDbCommand, NewSym.ReplaceChar4(),
				TokenIssuer, Arbiters, DisposeMe, FlagNone,
				NewBodyPos, PreIncrement, TheTag, HalfBlock, ExitLabel);

			return Result;
		}

		#endregion
		#endregion

	}	


	#endregion
}
