/*
 * Represents one named entry: an id (Starting), a builtin index and level, two flags, a category
 * and optional trailing bytes. An entry is built either from raw record bytes or through the
 * static factories, and ReadFor enforces the name rules. GetIdAsync writes record 0x0293 through
 * PlainStylizer, followed by an 0x0892 extension record when WillUse holds. WhenLoop and
 * InvokeCompiler compute sizes that must match exactly what GetIdAsync and MoveItem write.
 * NewThreadState suppresses all output.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class UsingNamespace : Shortie, IComparable<UsingNamespace>
	{
		#region Variables
		private string Group;
		internal int Starting;
		internal int SWithMeta = -1; // -1 = non builtin, >=0 builtin
		internal int Frequency = -1; //0 = inherited, >0 = will look for style. -1 non builtin
		/// <summary>
		/// Packed with GENERICINST and the builtin flag into the low byte of the flags word in
		/// MoveItem.
		/// </summary>
		internal bool IdentifierPart;
		internal bool GENERICINST;
		private TStyleCategory MockModule2;
		/// <summary>
		/// Trailing bytes taken from AddressType.KbQuestion and written at the end of the extension
		/// record. Null writes 4 zero bytes instead.
		/// </summary>
		internal byte[] ConditionFalse;
		internal bool NewThreadState;
		internal ThreadScope SigLock;
		#endregion

		#region Constructors
		internal UsingNamespace(string AsGuid, int ImExplicit, int RegistrantName, int LastExpr, bool OutputCache, bool PreviousPage, TStyleCategory RouteParam)
		{
			Group = UsingNamespace.EndDocument(AsGuid);
			Starting = ImExplicit;
			SWithMeta = RegistrantName;
			Frequency = LastExpr;
			IdentifierPart = OutputCache;
			GENERICINST = PreviousPage;
			MockModule2 = RouteParam;
		}

		internal UsingNamespace(int SelectLambda, byte[] OffLabel, CSharp718 TestMember, Encoding LoginCommand)
		{
			// Only the low 12 bits form the id. For example, 0x8015 gives 0x015 = 21, which
			// TestMember may then remap.
			Starting = BitConverter.ToUInt16(OffLabel, 0) & 0x0FFF; //ignore Flag lock and flag hide

			if (TestMember != null)
			{
				Starting = TestMember.DumpApiDocs(Starting);
			}

			// Bit 7 of byte 1 is bit 15 of the first word. Bytes 2 and 3 hold the builtin index
			// and level, with a level of 0xFF stored as -1. The name is produced by
			// HmacAlgorithms, not read from the bytes.
			if ((OffLabel[1] & 0x80) != 0) //built in
			{
				SWithMeta = (int)OffLabel[2];
				Frequency = (int)OffLabel[3];
				if (Frequency == 0xFF) Frequency = -1;
				Group = HmacAlgorithms.GetBit(OffLabel[2], OffLabel[3]);
				return;
			}

			SWithMeta = -1;
			Frequency = -1;
			// For a custom entry the name starts at offset 2. It is read with LoginCommand's
			// encoding when one is given.
			if (LoginCommand != null)
			{
				Group = SeatDifference.IsSameDate(false, OffLabel, 2, LoginCommand);
			}
			else
			{
				long LengthInChars;
				string str;
				SeatDifference.GetUriString(true, OffLabel, 2, false, 0, out str, out LengthInChars);
				Group = str;
			}
		}
		#endregion

		#region IComparable<UsingNamespace> Members

		public int CompareTo(UsingNamespace other)
		{
			// A null other sorts before this entry.
			if (other == null) return 1;
			return String.Compare(this.Name, other.Name, StringComparison.InvariantCultureIgnoreCase);
		}
		#endregion

		internal void GetLastError(AddressType IsXrds)
		{
			// Requires an exact, case-sensitive name match before copying anything.
			if (Group != IsXrds.ImageName) return;
			IdentifierPart = IsXrds.Verifier;
			GENERICINST = IsXrds.ExitKindToken;
			MockModule2 = (TStyleCategory)IsXrds.CodeValue1;
			// Byte 14 counts as the builtin index only when flag bit 0 is set. Otherwise the entry
			// becomes custom.
			if (IsXrds.CallZone)
				SWithMeta = IsXrds.PublicKeyToken;
			else
				SWithMeta = -1;

			ConditionFalse = IsXrds.KbQuestion;
		}

		#region Properties
		[Keep]
		internal string Name
		{
			get { return Group; }
			set
			{
				// Called only so that an invalid name throws. The value is then stored as given.
				UsingNamespace.EndDocument(value);
				Group = value;
			}
		}

        internal void Substitute(Customer Object2)
        {
            ThreadScope.CtorNullType(ref SigLock, Object2);
        }

		internal int StartKey
		{
			get
			{
				if (Frequency >= 0) return Frequency;
				return 0xFF;
			}
		}

		#endregion

		#region Static methods
		internal static UsingNamespace GetNextFolding(int DataWorkQ, int OpenIdChannel, int BirthDay)
		{
			// The checked cast throws when the category is outside 0..255.
			return new UsingNamespace(HmacAlgorithms.GetBit(checked((byte)DataWorkQ), BirthDay), OpenIdChannel, DataWorkQ, BirthDay, false, false, HmacAlgorithms.TestUnique(DataWorkQ));
		}

		internal static UsingNamespace VisitBinary(string CanonicalID, int AsDouble, bool Int32Value)
		{
			return new UsingNamespace(CanonicalID, AsDouble, -1, -1, Int32Value, false, TStyleCategory.Custom);
		}

		internal static UsingNamespace UnpackPointer(string SystemTitle,
			int Fullscreen,
			int IsEnum,
			int ResultPath,
			bool HistorySize,
			bool IsListening
			)
		{
			TStyleCategory category = HmacAlgorithms.TestUnique(IsEnum);
			String ActualName = UsingNamespace.IntParse(IsEnum, SystemTitle, ResultPath);

			return new UsingNamespace(ActualName, Fullscreen, IsEnum, ResultPath, HistorySize, IsListening, category);
		}

		internal static string EndDocument(string ShouldBeMapped)
		{
			FlxErr err;
			object[] par;
			String res = UsingNamespace.ReadFor(ShouldBeMapped, out err, out par);
			if (res == null) FlxMessages.ThrowException(err, par);
			return res;
		}

		internal static String MoveFocus(String ColumnTemplate)
		{
			FlxErr err;
			object[] par;
			return UsingNamespace.ReadFor(ColumnTemplate, out err, out par);
		}

		/// <summary>
		/// Null and empty names give ErrInvalidEmptyName, because FixParent is false for an empty
		/// string. Names over 255 characters give ErrNameTooLong with 255 as the parameter.
		/// Anything else is returned unchanged, and the error code is then meaningless.
		/// </summary>
		internal static String ReadFor(String CanUndo, out FlxErr BrokerID, out object[] Severity)
		{
			Severity = null;
			if (CanUndo == null)
			{
				BrokerID = FlxErr.ErrInvalidEmptyName;

				return null;
			}

			if (CanUndo.Length == 0 && !FixParent(CanUndo))
			{
				BrokerID = FlxErr.ErrInvalidEmptyName;

				return null;
			}

			if (CanUndo.Length > 255)
			{
				BrokerID = FlxErr.ErrNameTooLong;
				Severity = new object[]{255};

				return null;
			}

			BrokerID = FlxErr.ErrInternal;
			return CanUndo;
		}


		private static bool FixParent(string OtherSub)
		{
			return (OtherSub.Length == 1 && OtherSub[0] < 32);
		}
		#endregion

		#region Protected Methods
		protected override Shortie MovePrevious(MvxImageCache IsBoundary)
		{
			// MemberwiseClone is shallow, so the copy shares the ConditionFalse array.
			return (UsingNamespace)MemberwiseClone();
		}
		#endregion

		internal override int Collation
		{
			get	{ return 0x0293; }
		}

		internal bool FillText
		{
			get
			{
				// Builtin indexes 0 to 9 are written in the compact builtin form.
				return (SWithMeta >= 0 && SWithMeta <= 9);
			}
		}

		internal static string IntParse(int CartSuppliers, string QuotedName, int SomeValuefff)
		{
			if (CartSuppliers < 0) return QuotedName;
			return HmacAlgorithms.GetBit(checked((byte)CartSuppliers), SomeValuefff);
		}

		internal override void GetIdAsync(PlainStylizer StateUrl, ProdTypeB PropertyKeys, int FontWeight)
		{
			if (NewThreadState) return;

			int RecordLength = this.IsMember();
            // The record header uses the payload size from IsMember.
            StateUrl.InitAttributes(0x0293, checked((ushort)RecordLength));

			int FormatIndex = PropertyKeys.DataFromFake2[Starting];
            OpenIdStrings.ListAllGitAcls(FormatIndex);

			// The remapped id is OR'd with 0x8000 for compact builtins.
			int flags = (FillText ? 0x8000 : 0);
			StateUrl.MakeUsingScope(checked((ushort)(FormatIndex | flags)));

			if (FillText)
			{
				//Excel seems to save XF that are ready only without the parent. If so, upper byte will be 0xFF
				ushort ParentIndex = (FillText ? (ushort)SWithMeta : (ushort)0xFFFF);

				// The low byte is the builtin index. The high byte is the level for indexes 1 and
				// 2, and 0xFF otherwise. For example, index 2 at level 3 gives 0x0302.
				if (SWithMeta == 1 || SWithMeta == 2)
					ParentIndex |= (ushort)(StartKey << 8);
				else
					ParentIndex |= (ushort)0xFF00;


				StateUrl.MakeUsingScope(ParentIndex);
			}
			else
			{
				ESConsts rg = new ESConsts(EmailLU.TexCoords, Group, null, false);

				byte[] info = new byte[rg.SpreadSregToAX()];

				rg.ArrayToIList(info, 0, true);

				StateUrl.GetLastLine2(info, info.Length);
			}

			if (this.WillUse)
			{
				this.MoveItem(StateUrl);
			}
		}

		internal bool WillUse
		{
			get
			{
				return SWithMeta > 9 || ConditionFalse != null;
			}
		}


		private void MoveItem(PlainStylizer ShowBaseTypes)
		{
            // The extension holds the type repeated, 10 zero bytes, category and flags, level and
            // index, the name length and UTF-16 name, then the trailing bytes or 4 zeros.
            ShowBaseTypes.InitAttributes(0x0892, checked((ushort)this.OpeningBracket));
            ShowBaseTypes.MakeUsingScope(0x0892);
			ShowBaseTypes.GetLastLine2(new byte[10], 10);

			ShowBaseTypes.MakeUsingScope(checked((ushort)((int)(MockModule2) << 8 | (FlexCel.Core.LittleEndian.PackFlags(new bool[]{AreEquivalent(), IdentifierPart, GENERICINST})))));
			// unchecked: a custom entry has index -1 and level 0xFF, so the value is 0xFFFF.
			ShowBaseTypes.MakeUsingScope(unchecked((ushort)((StartKey << 8) | SWithMeta)));
			
			byte[] name = Encoding.Unicode.GetBytes(Group);
			ShowBaseTypes.MakeUsingScope(checked((ushort)(name.Length / 2)));
			ShowBaseTypes.GetLastLine2(name, name.Length);

			if (ConditionFalse != null)
			{
				ShowBaseTypes.GetLastLine2(ConditionFalse, ConditionFalse.Length);
			}
			else
			{
				ShowBaseTypes.AssertRegister(new byte[4], 0, 4);
			}
		}

		internal int Partitions
		{
			get
			{
				return this.OpeningBracket + 4;
			}
		}

		internal int OpeningBracket
		{
			get
			{
				// 18 fixed bytes (2+10+2+2+2) plus the name and trailing bytes. For example, the
				// name "Good" without trailing bytes gives 18 + 8 + 4 = 30. Partitions adds the
				// 4-byte header.
				int FontRecordLength = ConditionFalse == null? 4: ConditionFalse.Length;
				int n = Encoding.Unicode.GetByteCount(Group);
				return 18 + n + FontRecordLength;
			}
		}

		private int IsMember()
		{
			// Compact builtins take 4 bytes: the id word and the builtin word. Others take the id
			// word plus the encoded name.
			if (FillText) return 4;

			ESConsts rg = new ESConsts(EmailLU.TexCoords, Group, null, false);
			return 2 + rg.SpreadSregToAX();
		}

		internal override int WhenLoop()
		{
			if (NewThreadState) return 0;

			// Includes both 4-byte headers, whereas InvokeCompiler counts payloads only.
			int RecordLength = this.IsMember() + 4;
			return RecordLength + (this.WillUse ? Partitions : 0);
		}

		internal override int InvokeCompiler()
		{
			if (NewThreadState) return 0;

			int RecordLength = this.IsMember();
			return RecordLength + (this.WillUse ? OpeningBracket : 0);
		}

		public int IndexOfKey(object InnerStream)
		{
			UsingNamespace x = InnerStream as UsingNamespace;
			// Mirrors CompareTo for arguments of any type, with non-entries sorting first.
			if (x == null) return 1;
			return string.Compare(Name, x.Name, StringComparison.InvariantCultureIgnoreCase);
		}

		internal bool AreEquivalent()
		{
			return SWithMeta >= 0;
		}

	}
}
