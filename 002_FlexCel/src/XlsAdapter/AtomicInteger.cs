/*
 * Defines record types built on ScriptPipeline and MvxBindingMode that carry a payload after the
 * base data. Association gets its payload bytes from the abstract CreateUrl and writes them in
 * ParseFile. When the room left in the output (ExtractOrderBy minus PropertyA) is smaller than the
 * payload length Level3, it splits the payload across several writes. Its constructor and
 * MockDataRecord's Interrupt register the record with PopupDefault.Percentile and point the
 * PdbLines in ShiftLeftRole back at it, and SetAlignment undoes both. MockDataRecord's payload is
 * two 32-bit values, read from raw bytes through AddTask and written back as eight bytes.
 */
using System.Data.Common;
using System.Linq.Expressions;

namespace FlexCel.XlsAdapter
{
	internal class AtomicInteger : ScriptPipeline
	{
		#region Lifetime
		internal AtomicInteger(RopeTextReader AuthForm, GlowData IParams, MongoMessage MaybeMore, LinearClamped Mapping): 
			base(AuthForm, IParams, MaybeMore, Mapping)
		{}

				/// <summary>
				/// Builds its own RopeTextReader from fixed arguments instead of taking one, then
				/// stores a constant table in TheMimetypes.
				/// </summary>
				internal AtomicInteger(GlowData StartColumns, MongoMessage InternalFrame, LinearClamped Response) :
			base(new RopeTextReader(64, 61726, 16), StartColumns, InternalFrame, Response)
		{
			byte[] tmp = new byte[]
				{
					13, 0, 0, 8,
					12, 0, 0, 8,
					23, 0, 0, 8,
					0xf7, 0, 0, 16
				};
			TheMimetypes = tmp;		
			ProtectThunk = Level3;

		}
		#endregion

	}

	/// <summary>
	/// Base for records whose payload, produced by CreateUrl, adds Level3 bytes to the size from
	/// StartSTATask and to the totals from MyMethod.
	/// </summary>
	internal abstract class Association: MvxBindingMode 
	{
		#region Variables

		internal int BottomFiller;
		internal int SingleNodeWeb;
		#endregion

		#region Lifetime

		/// <summary>
		/// ParseFile copies Level3 bytes from the returned array, so it must be at least that long.
		/// </summary>
		internal abstract byte[] CreateUrl(OutputCache Translated);

		internal Association(RopeTextReader Bin, GlowData Supplementary, MongoMessage NamesAndPrefixes, LinearClamped SupplementaryPacked) : 
			base(Bin, Supplementary, NamesAndPrefixes, SupplementaryPacked)
		{
            // Called here so that every new record is linked as soon as it exists.
            OnCancel();
        }

        /// <summary>
        /// Registers this record with Percentile when one exists, and makes the PdbLines in
        /// ShiftLeftRole refer back to it; ShiftLeftRole must be a PdbLines or the cast throws.
        /// </summary>
        protected void OnCancel()
        {
            if (PopupDefault.Percentile != null)
                PopupDefault.Percentile.DoResolveCore(this);

            if (ShiftLeftRole != null)
                ((PdbLines)ShiftLeftRole).TokenProvider = this;
        }

        /// <summary>
        /// Reverses OnCancel: the record is removed through TestProjection and the back reference
        /// is cleared.
        /// </summary>
        internal override void SetAlignment()
        {
            base.SetAlignment();
            if (PopupDefault.Percentile != null)
                PopupDefault.Percentile.TestProjection(this);

            if (ShiftLeftRole != null)
                ((PdbLines)ShiftLeftRole).TokenProvider = null;
        }

		#endregion

		#region Public Methods
		internal virtual bool KeyIsValid(bool Mask, int key, int SessionSpan, int OwnerFilesCount, int TypeCharacter, out bool Stylizer)
		{
			Stylizer = false;
			return false;
		}

		internal virtual bool SetShowDiskLoc(int Pos, int To, int AddInIndex, int ShapeXmls)
		{
			return false;
		}

		internal virtual void NewTestEvent(OutputCache OpenLocalFile)
		{
		}

		internal virtual void InYear(OutputCache LastLength)
		{
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Reads a 16-bit little-endian value at To and To+1, capped at MaxLength; bytes 0x34, 0x12
		/// give 0x1234 = 4660, returned unless MaxLength is smaller.
		/// </summary>
		private static int InsertCalendar(byte[] TheData, int To, int MaxLength)
		{
			int v = checked(TheData[To] + (TheData[To + 1] << 8));
			if (v >  MaxLength)
				return MaxLength;
			return v;

		}

		/// <summary>
		/// Reads a 32-bit little-endian value into a long, capped at GetNew; the top byte is
		/// widened to long first because 0xFF shifted left by 24 would be negative as an int.
		/// </summary>
		private static uint EscapeUnicode(byte[] UseJoin, int ExtActionCode, uint GetNew)
		{
			long v = checked(UseJoin[ExtActionCode] + (UseJoin[ExtActionCode + 1] << 8) + (UseJoin[ExtActionCode + 2] << 16) + ((long) UseJoin[ExtActionCode + 3] << 24));
			if (v > (uint) GetNew)
				return GetNew;

			return checked((uint) v);
		}

		/// <summary>
		/// Offsets below ProtectThunk leave AsyncHttpServer unchanged; others are taken relative to
		/// ProtectThunk. With ProtectThunk 4 and GetProcessId 6, NeedFind[2..3] is read, but only
		/// if RecLength is at least 4.
		/// </summary>
		protected void CreatePointer(ref int AsyncHttpServer, byte[] NeedFind, int GetProcessId, int Persistence, int RecLength)
		{
			if (GetProcessId < ProtectThunk)
				return;
			// Plus 2 because two bytes are read from this offset.
			int ArraysToCallOnAssemblyUnload = checked(GetProcessId - ProtectThunk + 2);

			if (ArraysToCallOnAssemblyUnload > RecLength)
				return;

			AsyncHttpServer = InsertCalendar(NeedFind, checked(GetProcessId - ProtectThunk), Persistence);
		}

		/// <summary>
		/// Same rule as CreatePointer for a four-byte value; Stop keeps its old value when the
		/// offset is too small or the bytes do not fit.
		/// </summary>
		protected void AddTask(ref uint Stop, byte[] CompanySchema, int ToSkip, uint MoveAhead, int MaxLongEnough)
		{
			if (ToSkip < ProtectThunk)
				return;
			// Plus 4 because four bytes are read from this offset.
			int Xpos = checked(ToSkip - ProtectThunk + 4);

			if (Xpos > MaxLongEnough)
				return;

			Stop = EscapeUnicode(CompanySchema, checked(ToSkip - ProtectThunk), MoveAhead);
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Example: with Level3 = 8 and 5 bytes of room, the first pass writes tmp[0..4] and leaves
		/// dataLen at 3. If those 3 then fit, the final write starts at 8 - 3 = 5.
		/// </summary>
		internal override void ParseFile(MessageOpcode SwapValues, AMapEntry SendMessage, LeafFriendCls FirstLBwd)
		{
			base.ParseFile(SwapValues, SendMessage, FirstLBwd);

			byte[] tmp = CreateUrl(SendMessage.IsEnumeration);

			if (Level3 > 0)
			{
				int dataLen = Level3;
				// The room left is recomputed on every pass, because each write moves PropertyA.
				while (dataLen > checked(FirstLBwd.ExtractOrderBy() - SwapValues.PropertyA))
				{
					int toCopy = checked((int) (FirstLBwd.ExtractOrderBy() - SwapValues.PropertyA));
					EntireBuffer(SwapValues, SendMessage, FirstLBwd);
					SwapValues.SetExpandedSql(tmp, checked(Level3 - dataLen), toCopy);
					dataLen = checked(dataLen - toCopy);
				}
				
				EntireBuffer(SwapValues, SendMessage, FirstLBwd);
				SwapValues.SetExpandedSql(tmp, checked(Level3 - dataLen), dataLen);
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// The size includes the Level3 payload bytes on top of what the base reports.
		/// </summary>
		internal override long StartSTATask()
		{
			return checked (base.StartSTATask() + Level3);
		}
		#endregion

		#region Methods
		internal override void MyMethod(FlexCel.Core.ExcelFile BufSize, ref int CursorOrigin, ref int LowBoundWrap, ref int BinaryReference, LeafFriendCls IncludeBundle, int OffsetStart, int DirectRef)
		{
			base.MyMethod (BufSize, ref CursorOrigin, ref LowBoundWrap, ref BinaryReference, IncludeBundle, OffsetStart, DirectRef);
			// Runs after the base so the payload length is added to the counters the base has
			// already set.
			MakeReference(ref CursorOrigin, Level3, ref LowBoundWrap, IncludeBundle, OffsetStart, DirectRef);
		}
		#endregion

		#region clone
		public virtual bool ClassInit()
		{
			return false;
		}
		#endregion

	}

	/// <summary>
	/// A mock data record. This is a fake record to test correct behavior of unsupported records.
	/// </summary>
	internal class MockDataRecord: Association
	{
		#region Variables
		/// <summary>
		/// Stored from the anchor's Width and serialized at offset 0.
		/// </summary>
		private uint ContactsCreate;
		/// <summary>
		/// Stored from the anchor's Height and serialized at offset 4.
		/// </summary>
		private uint VisualBuffer;
		#endregion

		#region Lifetime

		internal MockDataRecord(RopeTextReader CurrentObjRow, GlowData CurrentSourceData, MongoMessage SourcePrevie, LinearClamped CurrentSourceUpdated)
			: base(CurrentObjRow, CurrentSourceData,SourcePrevie, CurrentSourceUpdated)
		{}

		internal MockDataRecord(FlexCel.Core.THeaderOrFooterAnchor CtxtMenuEntryName, RopeTextReader Therefore,  GlowData TextExportFile, MongoMessage FixedID, LinearClamped Multi):

			base(Therefore, TextExportFile, FixedID, Multi)
		{
			// The checked casts throw OverflowException for a negative Width or Height.
			ContactsCreate = checked((uint) CtxtMenuEntryName.Width);
			VisualBuffer = checked((uint) CtxtMenuEntryName.Height);	
			ProtectThunk = Level3;
			
		}
		#endregion

		#region Public Methods
		internal FlexCel.Core.THeaderOrFooterAnchor ReadUndefined()
		{
			return new FlexCel.Core.THeaderOrFooterAnchor(ContactsCreate, VisualBuffer);
		}

		protected override MvxBindingMode Interrupt(int CreateXmlString, int GetSafeModePath, MongoMessage UpdateSqlPropertyStylesRs, GlowData FingerPrint, CreateBug PopulateCopyKeyBindings)
		{
			// base.Interrupt must return a MockDataRecord here, or the cast throws.
			MockDataRecord r = (MockDataRecord) base.Interrupt(CreateXmlString, GetSafeModePath, UpdateSqlPropertyStylesRs, FingerPrint, PopulateCopyKeyBindings);

			// Links the copy rather than the source; the next line assigns without a null check,
			// so the copy must have a ShiftLeftRole.
			r.OnCancel();

			((PdbLines) r.ShiftLeftRole).TokenProvider = r;

			return r;
		}
		#endregion

		#region Properties
		internal void FindUnique(FlexCel.Core.THeaderOrFooterAnchor GetPropertyName)
		{
			ContactsCreate = checked((uint) GetPropertyName.Width);
			VisualBuffer = checked((uint) GetPropertyName.Height);
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// The layout matches AddEnvelope, which reads the same two values back from offsets 0 and
		/// 4; Pid is not used.
		/// </summary>
		internal override byte[] CreateUrl(OutputCache Pid)
		{
			byte[] Result = new byte[8];

			FlexCel.Core.ByteArrayOps.SetUInt32(Result, 0, ContactsCreate);
			FlexCel.Core.ByteArrayOps.SetUInt32(Result, 0X04, VisualBuffer);

			return Result;
		}
		#endregion

		#region IComparable Members

		/// <summary>
		/// Any object that is not a MockDataRecord sorts before this one; otherwise the order is
		/// the base order, then width, then height.
		/// </summary>
		internal override int ParseObject(MvxBindingMode MaxY)
		{
			MockDataRecord e = MaxY as MockDataRecord;
			if (e == null) return -1;
			int result = base.ParseObject(MaxY);
			if (result != 0) return result;
			result = ContactsCreate.CompareTo(e.ContactsCreate);
			if (result != 0) return result;
			result = VisualBuffer.CompareTo(e.VisualBuffer);
			if (result != 0) return result;
			return 0;
		}
		#endregion

		#region Methods
		/// <summary>
		/// uint.MaxValue means no cap is applied. A value whose four bytes fall outside the array,
		/// or whose offset is below ProtectThunk, keeps its previous value.
		/// </summary>
		internal override void AddEnvelope(byte[] createdFromData)
		{
			int Tmp = createdFromData.Length;
			AddTask(ref ContactsCreate, createdFromData, 0, uint.MaxValue, Tmp);
			AddTask(ref VisualBuffer, createdFromData, 4, uint.MaxValue, Tmp);
		}
		#endregion

	}

}
