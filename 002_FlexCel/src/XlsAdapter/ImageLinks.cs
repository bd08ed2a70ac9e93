/*
 * Reads values at fixed byte offsets of the SlotSym32 record data with GenerateNewId and writes
 * them with MakeVariable. Before reading or writing the record, HttpSession and RequiredList are
 * stored back so that zero or negative values become 1. A visibility setting is mapped onto bits
 * 0x01 and 0x04 of the value at offset 8.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ImageLinks: SlotSym32 
	{
		internal ImageLinks(int ShortName, byte[] IsObjectId, TriggerWrapper AssignmentsId): base(ShortName, IsObjectId, AssignmentsId){}
		internal ImageLinks() : base(61, new byte[]{0,0,0,0,249,81,71,49,56,0,0,0,0,0,1,0,88,2}, null)
		{
			
		}

		internal int CanRedo
		{
			// The short cast makes the value signed, so a stored 65535 reads as -1.
			get {return (short) GenerateNewId(0);}
			set {MakeVariable(0,  (ushort) value);}
		}

		internal int IsNestedPublic
		{
			get {return (short)GenerateNewId(2);}
			set {MakeVariable(2, (ushort)value);}
		}

		internal int HttpSession
		{
			get {return GetValidTypes(4);}
			set {MakeVariable(4, value);}
		}

		internal int RequiredList
		{
			get {return GetValidTypes(6);}
			set {MakeVariable(6, value);}
		}

		/// <summary>
		/// Returns the stored value, or 1 when it is zero or negative.
		/// </summary>
		int GetValidTypes(int Verifier)
		{
			int Dbl = GenerateNewId(Verifier);
			if (Dbl > 0) return Dbl;
			return 1;
		}

		internal int SetIsSpecified
		{
			get {return GenerateNewId(8);}
			set {MakeVariable(8, value);}
		}
		internal int InExpression
		{
			get {return GenerateNewId(10);}
			set 
			{MakeVariable(10, value);
				//Bias
				this.MakeVariable(12, 0);
				MakeVariable(14, 1);
			}
		}

		internal int ToolItem
		{
			get {
				return GenerateNewId(12);//FontWidth
			}
			set 
			{
				MakeVariable(12, value);
			}
		}

		internal int VerifyMD5
		{
			get {
				return GenerateNewId(14);//Font Height
			}
			set 
			{
				MakeVariable(14, value);
			}
		}

		internal int DownVotes
		{
			get {return GenerateNewId(16);}
			set {MakeVariable(16, value);}
		}

		internal override void ReadFields(GetResult QuotedName, ReadProcessor SomeString, int MaximumLength)
		{
			if (((int)SomeString.CheckPeriodMs & (int)FlexCel.Core.TExcludedRecords.SheetSelected) != 0) return; //Don't save this in the cache.
			// The self-assignments store the fallback of 1; byte 9 is then cleared before the base
			// reads.
			this.HttpSession = HttpSession;
			RequiredList = RequiredList;

			RPRealmUriSsl[9] = 0;
			base.ReadFields (QuotedName, SomeString, MaximumLength);
		}

		internal override void GetInstance(XTextWrapper IsPartialPart, int CheckedToken, BuilderKey ItemConverter)
		{
			HttpSession = HttpSession;
			RequiredList = RequiredList;

			// After the base writes, more output follows through the writer.
			base.GetInstance (IsPartialPart, CheckedToken, ItemConverter);
			IsPartialPart.TestElements(61);
			IsPartialPart.GetPinvokeMap(0);
			IsPartialPart.UpdateAnchors(RPRealmUriSsl, 10, 2);
		}

		internal QueryByCommand Accepted;

		internal void GetLines5(NegativeEnum AllowNullItems)
		{
			QueryByCommand.PushObject(ref this.Accepted, AllowNullItems);
		}

		/// <summary>
		/// Clears bits 0x01 and 0x04, then sets 0x01 for Hidden or 0x04 for VeryHidden; e.g. 0x07
		/// becomes 0x02 for Visible and 0x03 for Hidden. Other values change nothing.
		/// </summary>
		internal void WriteBytes(FlexCel.Core.TXlsSheetVisible SymDocuments)
		{
			switch (SymDocuments)
			{
				case FlexCel.Core.TXlsSheetVisible.Visible:
					this.SetIsSpecified &= ~0x05;
					return;

				case FlexCel.Core.TXlsSheetVisible.Hidden:
					this.SetIsSpecified = (this.SetIsSpecified & ~0x05) | 1;
					return;

				case FlexCel.Core.TXlsSheetVisible.VeryHidden:
					this.SetIsSpecified = (this.SetIsSpecified & ~0x05) | 4;
					return;
			}
		}
	}
}
