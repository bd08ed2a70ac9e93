/*
 * Models opcodes that carry an id, a raw payload and an optional chained BindingInit. HexFixture
 * reads and writes little-endian fields at byte offsets in the payload. It writes a header with
 * the id and payload length, then the payload, then the chained record, and reports a size that
 * counts the same parts. BaseTableQuery builds id 519 from a string and contributes nothing to
 * writes or sizes. OrderDao is id 61 with an 18-byte default payload exposed as nine 16-bit
 * fields.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Base class for opcodes with optional data.
	/// </summary>
	internal class HexFixture : TheBuildMethod
	{
		/// <summary>
		/// The opcode id, written in the header and returned by RawValues.
		/// </summary>
		internal int HttpErrorMask;
		internal byte[] GrfStateBits;
		/// <summary>
		/// An optional record written and sized right after this one.
		/// </summary>
		internal BindingInit EntryGoto;

		internal HexFixture(int ProxyUrl, byte[] PossiblyEmpty, BindingInit DocComment)
		{
			HttpErrorMask = ProxyUrl;
			GrfStateBits = PossiblyEmpty;
			EntryGoto = DocComment;
		}

		#region Base class wrappers
		protected byte CloseFigure(int PresetBorder)
		{
			return GrfStateBits[PresetBorder];
		}

		/// <summary>
		/// Unsigned 16-bit little-endian read. For example, bytes 0x34, 0x12 give 0x1234, and 0xFF,
		/// 0xFF give 65535.
		/// </summary>
		protected int CreateMatch(int TheBool2)
		{
			return 	(ushort)(GrfStateBits[TheBool2] + (GrfStateBits[TheBool2+1] << 8));
		}
 
		/// <summary>
		/// Signed version of the same read: 0xFF, 0xFF gives -1.
		/// </summary>
		protected int ParseOneGate(int LastSendTime)
		{
			return unchecked((short)(GrfStateBits[LastSendTime] + (GrfStateBits[LastSendTime + 1] << 8)));
		}

		protected void TestDistinctId(int ShortcutKey, int LoginValidator)
		{
			FlexCel.Core.ChildDto.PopLast(GrfStateBits, ShortcutKey, LoginValidator);
		}

		protected long TestMapByte(int ServerVariable)
		{
			return FlexCel.Core.ChildDto.TestCredential(GrfStateBits, ServerVariable);
		}

		protected void InsertAsRight(int UrlCategory, long LuisServiceIds)
		{
			FlexCel.Core.ChildDto.AddAfterSelf(GrfStateBits, UrlCategory, LuisServiceIds);
		}

		/// <summary>
		/// Returns a copy of the slice, so changing it does not touch the payload. Array.Copy
		/// throws if the slice runs past the end.
		/// </summary>
		protected byte[] GetColumn(int AllowDropOrder, int IsAbsoluteUri)
		{
			byte[] b = new byte[IsAbsoluteUri];
			Array.Copy(GrfStateBits, AllowDropOrder, b, 0, IsAbsoluteUri);
			return b;
		}

		#endregion

		#region Properties
		internal int IsMain
		{
			get {return GrfStateBits.Length;}
		}
		#endregion

		internal override int RawValues
		{
			get {return HttpErrorMask;}
		}

		internal void GetBySubject(JReMatcher PreviewLink, byte[] IndentEnumBody)
		{
			// The checked casts throw OverflowException if the id or the payload length exceeds
			// 65535. The header goes before the data.
			checked{PreviewLink.DeserializeId((ushort)HttpErrorMask, (ushort)GrfStateBits.Length);}
			PreviewLink.GenericMethod(IndentEnumBody, IndentEnumBody.Length);
		}

		protected override TheBuildMethod TestEditRed(FakePolicy3 NodeProvider)
		{
			// MemberwiseClone is shallow, so the payload array is cloned separately to keep the
			// copy's byte edits apart. The chained record is copied through SearchWraps with the
			// same NodeProvider.
			HexFixture a = (HexFixture)this.MemberwiseClone();
			if(GrfStateBits!=null) a.GrfStateBits = (byte[])GrfStateBits.Clone();
			a.HttpErrorMask = HttpErrorMask;

			if (EntryGoto != null)
				a.EntryGoto = (BindingInit)TheBuildMethod.SearchWraps(EntryGoto, NodeProvider);

			return a;
		}

		internal override void FindTool(JReMatcher RawValue, CompletionData IntoVariable, int Poweroutput)
		{
			GetBySubject(RawValue, GrfStateBits);
			if (EntryGoto != null)
				EntryGoto.FindTool(RawValue, IntoVariable, Poweroutput);
		}

		internal override int GetIntProperty()
		{
			//4 bytes, opcode and args count
			int res = checked(GrfStateBits.Length + 4);
			// The chained record's own size, including its header, is added.
			if (EntryGoto != null) res = checked(res + EntryGoto.GetIntProperty());
			return res;
		}

		internal override int HistCount()
		{
			// Unlike GetIntProperty, this counts payload bytes only, without the 4-byte header.
			int res = GrfStateBits.Length;
			if (EntryGoto != null) res = checked(res + EntryGoto.HistCount());
			return res;
		}
	}


	/// <summary>
	/// Write, clone and both size methods are no-ops returning nothing or 0, so this record adds no
	/// bytes to output.
	/// </summary>
	internal class BaseTableQuery : HexFixture
	{
		internal BaseTableQuery(int Northing, byte[] ColonToken, BindingInit Maximize)
			: base(Northing, ColonToken, Maximize) {}

		internal BaseTableQuery(string RChevron)
			: base(519, null, null)
		{
			// The payload is sized by SpecAbsTests and then filled from offset 0 by TestFalseTrue.
			QnAMakerResult Writer = new QnAMakerResult(Attendee.DumpResponse, RChevron, null, false);
			GrfStateBits = new byte[Writer.SpecAbsTests()];
			Writer.TestFalseTrue(GrfStateBits, 0, true);
		}

		internal override void FindTool(JReMatcher CanAdd, CompletionData AddingSnapshot, int Formatters) {}
		protected override TheBuildMethod TestEditRed(FakePolicy3 ToolWindow)
		{
			return null;
		}

		internal override int GetIntProperty()
		{
			return 0;
		}

		internal override int HistCount()
		{
			return 0;
		}

		/// <summary>
		/// Rebuilds a string from this record, starting at payload offset 0.
		/// </summary>
		internal string RecordedLog()
		{
			HexFixture a = this;
			int ptgP = 0;
			return new QnAMakerResult(Attendee.DumpResponse, ref a, ref ptgP).TestModelXml;
		}
	}

	internal class OrderDao : HexFixture
	{
		internal UsingNamespace TableCalendars;

		internal OrderDao(int AllRules, byte[] DefaultLabel, BindingInit SpanColor) : 
			base(AllRules, DefaultLabel, SpanColor){}

		/// <summary>
		/// Id 61 with an 18-byte payload; offsets 0 to 16 hold the nine 16-bit fields below.
		/// </summary>
		internal OrderDao() : 
			base(61, new byte[] {0, 0, 0, 0, 0xF9, 0x51, 0x47, 0x31, 0x38, 0, 0, 0, 0, 0, 0x01, 0, 0x58, 0x02}, null){}

		internal int Surname
		{
			get {return unchecked((short)CreateMatch(0));}
			set {TestDistinctId(0, (ushort)value);}
		}
		internal int TypeArgument
		{
			get {return unchecked((short)CreateMatch(2));}
			set {TestDistinctId(2, (ushort)value);}
		}
		internal int LoadPalette
		{
			// A stored 0 reads as 1. CreateMatch never returns a negative, so 0 is the only value
			// replaced.
			get {return TrySetValue1(4);}
			set {TestDistinctId(4, value);}
		}
		internal int SkipLockedRows
		{
			get {return TrySetValue1(6);}
			set {TestDistinctId(6, value);}
		}

		private int TrySetValue1(int IsSane)
		{
			int theSheet = CreateMatch(IsSane);
			if (theSheet > 0) return theSheet;
			return 1;
		}

		internal int Workspaces
		{
			get {return CreateMatch(8);}
			set {TestDistinctId(8, value);}
		}
		internal int MidName
		{
			get {return CreateMatch(10);}
			// Setting this also resets offset 12 to 0 and offset 14 to 1, which are String3 and
			// LogUserName.
			set
			{
				TestDistinctId(10, value);

				TestDistinctId(12, 0);
				TestDistinctId(14, 1);
			}
		}
		internal int String3
		{
			get {return CreateMatch(12);}
			set {TestDistinctId(12, value);}
		}
		internal int LogUserName
		{
			get {return CreateMatch(14);}
			set {TestDistinctId(14, value);}
		}
		internal int InitLocals
		{
			get {return CreateMatch(16);}
			set {TestDistinctId(16, value);}
		}

		internal override void FindTool(JReMatcher Oridinal, CompletionData AdjustSubject, int RefundAmount)
		{
			// Records are skipped entirely when the SheetSelected flag is set in the excluded
			// records.
			if ((AdjustSubject.IdParent & TExcludedRecords.SheetSelected) == TExcludedRecords.SheetSelected) return;
			
			// These self-assignments store the normalized values, so a stored 0 becomes 1 in the
			// payload before writing. This is a lasting change to the record.
			LoadPalette = LoadPalette;
			SkipLockedRows = SkipLockedRows;
			// Byte 9 is the high byte of Workspaces at offset 8, so it is zeroed in the stored
			// payload before writing.
			GrfStateBits[9] = 0;
			base.FindTool(Oridinal, AdjustSubject, RefundAmount);
		}

		internal override void CallReset(OidGenerator IntoKeyword, int CompletionTime, WriteDelegate NextChar)
		{			
			// Same normalization as FindTool, applied before the base call.
			LoadPalette = LoadPalette;
			SkipLockedRows = SkipLockedRows;

			base.CallReset(IntoKeyword, CompletionTime, NextChar);
			IntoKeyword.ScheduleExpire(61);
			IntoKeyword.NoSemiColon2(0);
			// Passes the two payload bytes at offset 10, which is MidName.
			IntoKeyword.CountSnapshot(GrfStateBits, 10, 2);
		}

		internal void IsNewLine(CaseExpr FoundAsset)
		{
			UsingNamespace.MatchMethod(ref TableCalendars, FoundAsset);
		}
		internal void WordFromBlank(TXlsSheetVisible OnDeserialized)
		{
			switch (OnDeserialized)
			{
				case TXlsSheetVisible.Hidden:
					// The mask 0xFFFA clears bits 0 and 2. Hidden then sets bit 0 and VeryHidden
					// sets bit 2. For example, 0x0038 set to Hidden becomes 0x0039.
					Workspaces = (Workspaces & 0xFFFA) | 0x0001;
					break;
				case TXlsSheetVisible.VeryHidden:
					Workspaces = (Workspaces & 0xFFFA) | 0x0004;
					break;
				case TXlsSheetVisible.Visible:
					Workspaces = (Workspaces & 0xFFFA);
					break;
			}
		}
	}
}
