/*
 * Represents a record made of a main formula (ReqArity, held by the base class), two optional
 * extra formulas and an optional EditingMode value. Analyze writes the record, and GuessAstType
 * must count the same parts in the same way, so the two change together. Each override in the
 * debug region runs the base step and then repeats it on the token list of each extra formula that
 * is present. The two static factories build new records and store a 2-byte length equal to the
 * main formula's size plus the record data length.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A Formatting record with a main formula and two optional extra formulas.
	/// </summary>
	internal class FormattingMode: ThreadSym32
	{
		/// <summary>
		/// First optional extra formula; null means absent, and every member checks for null before
		/// using it.
		/// </summary>
		private readonly WithClause EngineWrapper;
		private readonly WithClause AlteredText;
		/// <summary>
		/// Optional value; Rollback copies it through TestNotSize, and TransformUri returns it as
		/// is.
		/// </summary>
		private readonly FlexCel.Core.EditingMode OnStarted;

		/// <summary>
		/// The main formula and both byte arrays go to the base constructor; the extra formulas and
		/// the EditingMode value are stored as given.
		/// </summary>
		public FormattingMode(GetGuidFunc DebugMode, WithClause IdHack, WithClause EndTag, WithClause YesterdayLower, byte[] TenantId, byte[] HookFormSubmit, FlexCel.Core.EditingMode AllNames)
			: base(DebugMode, IdHack, TenantId, HookFormSubmit)
		{
			this.EngineWrapper = EndTag;
			this.AlteredText = YesterdayLower;
			this.OnStarted = AllNames;
		}

		internal FlexCel.Core.EditingMode TransformUri()
		{
			return OnStarted;
		}

		/// <summary>
		/// Writes the record to the workbook.
		/// </summary>
		internal override void Analyze(PlainStylizer ByteProperty, ProdTypeB ModuleType, int WideSpaceWidth)
		{
			// The checked cast throws OverflowException if ExactBinding does not fit in a ushort.
			ByteProperty.MakeUsingScope(checked((ushort)ExactBinding));
			// Refreshes the length held in LocalCount before LocalCount is written, so the written
			// value matches the current formula sizes.
			this.UnmapProperty(WideSpaceWidth);

			if (LocalCount != null) ByteProperty.GetLastLine2(LocalCount, LocalCount.Length);
			// The main formula is written between LocalCount and ActiveEvals; the extra formulas
			// follow in order.
			ReqArity.DoDecompile(ByteProperty, ModuleType); if (ActiveEvals != null) ByteProperty.GetLastLine2(ActiveEvals, ActiveEvals.Length);
			if (EngineWrapper != null) EngineWrapper.DoDecompile(ByteProperty, ModuleType);
			if (AlteredText != null) AlteredText.DoDecompile(ByteProperty, ModuleType);
		}

		/// <summary>
		/// Returns the data size of this record when written to a file, not including the record header.
		/// </summary>
		internal override int GuessAstType()
		{
			int repairStorageLength = LocalCount == null ? 0 : LocalCount.Length; int repairMessageLength = ActiveEvals == null ? 0 : ActiveEvals.Length;
			// Mirrors Analyze: 2 bytes for ExactBinding plus every written part. Example:
			// LocalCount 2, ActiveEvals 12, main formula 5, no extras gives 2 + 2 + 12 + 5 = 21.
			return checked(2 + repairStorageLength + repairMessageLength + ReqArity.IsReplica() + (EngineWrapper == null ? 0 : EngineWrapper.IsReplica()) + (AlteredText == null ? 0 : AlteredText.IsReplica()));
		}

		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		internal override AzureADHeader Rollback()
		{
			// The copy gets its own formulas through GetFieldSig, its byte arrays through
			// FailureSupport and its EditingMode value through TestNotSize.
			WithClause rotatedClause = (this.EngineWrapper == null) ? null : this.EngineWrapper.GetFieldSig();
			WithClause shiftedClause = (this.AlteredText == null) ? null : this.AlteredText.GetFieldSig();
			return new FormattingMode(this.ExactBinding, this.ReqArity.GetFieldSig(), rotatedClause, shiftedClause, AzureADHeader.FailureSupport(this.LocalCount), AzureADHeader.FailureSupport(this.ActiveEvals), TestNotSize());
		}

		private FlexCel.Core.EditingMode TestNotSize()
		{
			// A null value stays null in the copy; otherwise the copy holds the result of
			// IsFailed.
			if (this.OnStarted == null) return null;
			return this.OnStarted.IsFailed();
		}

		#region Debug Members

		internal override bool StopTimer()
		{
			if (base.StopTimer()) return true;
			// True if the base check, or either extra formula's tokens checked with false, report
			// true.
			if (this.EngineWrapper != null && CompileSass.HasValidClaims(this.EngineWrapper.Maximumspeed, false)) return true;
			if (this.AlteredText != null && CompileSass.HasValidClaims(this.AlteredText.Maximumspeed, false)) return true;
			return false;
		}

		internal override void ParseGitConfig(int SqlFilter, int SubJoinQuery, MvxImageCache CanRedo)
		{
			base.ParseGitConfig(SqlFilter, SubJoinQuery, CanRedo);
			// The extra formulas get the fixed range (0, 0, -1, -1) here, while GetLocalVarSig
			// passes the caller's range.
			if (this.EngineWrapper != null) CompileSass.ExitThread(this.EngineWrapper.Maximumspeed, new TXlsCellRange(0, 0, -1, -1), -1, -1, 0, 0, SqlFilter, SubJoinQuery, CanRedo, true, null);
			if (this.AlteredText != null) CompileSass.ExitThread(this.AlteredText.Maximumspeed, new TXlsCellRange(0, 0, -1, -1), -1, -1, 0, 0, SqlFilter, SubJoinQuery, CanRedo, true, null);
		}

		internal override void GetLocalVarSig(TXlsCellRange IsGuid, int Rating, int ThreadPoolSize, MvxImageCache IsOnce)
		{
			base.GetLocalVarSig(IsGuid, Rating, ThreadPoolSize, IsOnce);
			if (this.EngineWrapper != null) CompileSass.ExitThread(this.EngineWrapper.Maximumspeed, IsGuid, -1, -1, Rating, ThreadPoolSize, 0, 0, IsOnce, true, null);
			if (this.AlteredText != null) CompileSass.ExitThread(this.AlteredText.Maximumspeed, IsGuid, -1, -1, Rating, ThreadPoolSize, 0, 0, IsOnce, true, null);
		}

		internal override void TryReadFirst(TXlsCellRange CreatedType, int MyselfConst, int LoadedScripts, MvxImageCache NameSuffix)
		{
			base.TryReadFirst(CreatedType, MyselfConst, LoadedScripts, NameSuffix);
			// Unlike the other overrides, the extra formulas use AwaitAwait here rather than
			// ExitThread.
			if (this.EngineWrapper != null) CompileSass.AwaitAwait(this.EngineWrapper.Maximumspeed, CreatedType, -1, -1, MyselfConst, LoadedScripts, NameSuffix, null);
			if (this.AlteredText != null) CompileSass.AwaitAwait(this.AlteredText.Maximumspeed, CreatedType, -1, -1, MyselfConst, LoadedScripts, NameSuffix, null);

		}

		internal override void BindCommand(string CompiledType, string PrivateRead)
		{
			base.BindCommand(CompiledType, PrivateRead);
			if (this.EngineWrapper != null) this.EngineWrapper.Maximumspeed.SetData(CompiledType, PrivateRead);
			if (this.AlteredText != null) this.AlteredText.Maximumspeed.SetData(CompiledType, PrivateRead);
		}

		internal override void InitMembers(MvxImageCache Referrer)
		{
			base.InitMembers(Referrer);
			if (this.EngineWrapper != null) CompileSass.OnAnyFailure(this.EngineWrapper.Maximumspeed, Referrer);
			if (this.AlteredText != null) CompileSass.OnAnyFailure(this.AlteredText.Maximumspeed, Referrer);
		}

		internal override void FixAllTypes(GcStats SourceCodeLine)
		{
			base.FixAllTypes(SourceCodeLine);
			if (this.EngineWrapper != null) CompileSass.RoundUp(this.EngineWrapper.Maximumspeed, SourceCodeLine);
			if (this.AlteredText != null) CompileSass.RoundUp(this.AlteredText.Maximumspeed, SourceCodeLine);
		}
		#endregion

		internal override TCellAddress OutputJson2(ExcelFile Gearboxratios)
		{
			// Returns null when the first extra formula is absent or its PostComments is 0.
			if (this.EngineWrapper == null || this.EngineWrapper.Maximumspeed.PostComments == 0) return null;
			return this.EngineWrapper.TestGreen(Gearboxratios);
		}

		internal override TCellAddressRange CreateFromType(ExcelFile NeedTime)
		{
			// When the main formula qualifies, the range comes from it; otherwise it comes from
			// the second extra formula.
			if (NestedStruct)
			{
				if (this.ReqArity == null) return null;
				return this.ReqArity.FilterEndpoint(NeedTime);
			}

			if (this.AlteredText == null || this.AlteredText.Maximumspeed.PostComments == 0) return null;
			return this.AlteredText.FilterEndpoint(NeedTime);
		}

		public bool NestedStruct
		{
			get
			{
				// This is true only for a main formula with exactly one token of type THorizontalPageBreakList
				// or NLogger.
				if (ReqArity == null || ReqArity.Maximumspeed == null || ReqArity.Maximumspeed.PostComments != 1) return false;
				// PostComments is 1 at this point, so index 0 is the only token.
				ProjectFile p = ReqArity.Maximumspeed.Equality2(0);
				return (p is THorizontalPageBreakList) || (p is NLogger);
			}
		}

		/// <summary>
		/// Returns the first extra formula's token list, or null when that formula is absent.
		/// </summary>
		internal FlexCel.Core.ChangePassword AddFormField()
		{
			if (this.EngineWrapper == null) return null;
			return this.EngineWrapper.Maximumspeed;
		}

		internal FlexCel.Core.ChangePassword IsDigit1()
		{
			if (this.AlteredText == null) return null;
			return this.AlteredText.Maximumspeed;
		}

		/// <summary>
		/// Does nothing when the first extra formula is absent.
		/// </summary>
		internal void FetchHostKey(FlexCel.Core.ChangePassword CustomType)
		{
			if (this.EngineWrapper != null) this.EngineWrapper.AddAssemblies(CustomType);
		}

		internal void CreateJToken(FlexCel.Core.ChangePassword SegmentsCount)
		{
			if (this.AlteredText != null) this.AlteredText.AddAssemblies(SegmentsCount);
		}


		#region BIFF Record Functions

		internal void GetHomeFolder(bool TypeToValidate)
		{
			// Gives the second extra formula a new token list when the flag is true, and the first
			// one otherwise; an absent target formula means no change.
			FlexCel.Core.ChangePassword cp = new FlexCel.Core.ChangePassword(PersonalInfo.ToHttpCall<NotFound>());
			if (TypeToValidate) CreateJToken(cp);
			else FetchHostKey(cp);
		}
		#endregion

		#region Private Methods
		protected override void UnmapProperty(int MaxEvents)
		{
			int referrerSize = 0;
			if (this.EngineWrapper != null) referrerSize += this.EngineWrapper.IsReplica();
			if (this.AlteredText != null) referrerSize += this.AlteredText.IsReplica();

			// Stores main formula size + extra formula sizes + ActiveEvals length at offset 0.
			// Example: 5 + 3 + 4 + 12 = 24.
			FlexCel.Core.LittleEndian.SetUInt16(LocalCount, 0, ReqArity.IsReplica() + referrerSize + ActiveEvals.Length);
		}
		#endregion

		internal static AzureADHeader PartialCycle2(string KeyMaker, FlexCel.Core.EditingMode PropertyB, WithClause IsResolved, WithClause ADouble)
		{
			byte[] ms = null;
			// A null or empty string leaves ms null, so the new main formula gets no extra bytes.
			if (!string.IsNullOrEmpty(KeyMaker))
			{
				ESConsts s = new ESConsts(EmailLU.SuspendResume, KeyMaker, (TRTFRun[])null, false);
				int length = s.SpreadSregToAX();
				// The text length is stored in the single byte ms[1], so it cannot exceed 255.
				if (length > 255) XlsMessages.ThrowException(XlsErr.ErrInternal);
				// Three leading bytes come before the text, and the total is padded to an even
				// size. Example: length 6 gives 9, rounded up to 10.
				int totalLength = length + 3;
				if ((totalLength % 2) != 0) ++totalLength;

				ms = new byte[totalLength];
				// The text is written from offset 3, after the bytes that are set next.
				s.ArrayToIList(ms, 3, false);

				ms[0] = 3; ms[1] = (byte)length;
			}

			// The main formula has a single StructInfo(0, 0) token, with ms as its second
			// argument.
			WithClause user = new WithClause(new FlexCel.Core.ChangePassword(new NotFound[] { new StructInfo(0, 0) }), ms);

			byte[] recordData = new byte[12];
			byte[] lengthData = new byte[2];
			// Length equals the main formula's size plus the 12 data bytes, which are left all
			// zero.
			FlexCel.Core.LittleEndian.SetUInt16(lengthData, 0, user.IsReplica() + recordData.Length);

			return new FormattingMode(GetGuidFunc.CtUnion, user, IsResolved, ADouble, lengthData, recordData, PropertyB);
		}

		internal static AzureADHeader AddNullValue(WithClause SearchPattern)
		{
			// Builds a record with only the given main formula: no extra formulas and no
			// EditingMode value. Its length counts the formula size plus this data array.
			byte[] recordData = PersonalInfo.ToHttpCall<byte>();
			byte[] lengthData = new byte[2];
			FlexCel.Core.LittleEndian.SetUInt16(lengthData, 0, SearchPattern.IsReplica() + recordData.Length);

			return new FormattingMode(GetGuidFunc.CtUnion, SearchPattern, null, null, lengthData, recordData, null);
		}
	}
}
