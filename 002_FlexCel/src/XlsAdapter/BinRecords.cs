/*
 * Picture records and drawing bookkeeping records that register themselves with shared containers
 * when built or cloned, and unregister when removed. TextTool and Model8 each fill a single slot
 * (CSByte.QueriedType, PopupDefault.LocalRaw) and throw if a second instance arrives. MetricsLevel
 * entries are counted through a 32-bit value at offset 24 of their data, raised and lowered by
 * 1-based index through TextTool. MetricsLevel also maps its first data byte to an image type and
 * writes the image to a stream after skipping a computed header. FindAllCommand takes a fresh id
 * from Model8 when cloned and swaps its type bits temporarily while saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics.CodeAnalysis;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region TextTool
	internal class TextTool: LinearClamped
	{
		internal TextTool(RopeTextReader ReadEncoding, GlowData Downloadurl, MongoMessage SubName, LinearClamped UpdateMD5)
			: base (ReadEncoding, Downloadurl, SubName, UpdateMD5)
		{
			OnExited();
		}

		/// <summary>
		/// Registers this instance as the only one in CSByte.QueriedType; if the slot is already
		/// taken it throws ErrBStoreDuplicated, so the previous instance must be released through
		/// SetAlignment first.
		/// </summary>
		private void OnExited()
		{
			if (CSByte.QueriedType == null)
			{
				CSByte.QueriedType = this;
			}
			else
			{
				XlsMessages.ThrowException(XlsErr.ErrBStoreDuplicated);
			}
		}

		protected override MvxBindingMode Interrupt(int FooValue, int HasDefault, MongoMessage IsSynchronized, GlowData MessageFactory, CreateBug SpaceAsPlus)
		{
			TextTool Result = (TextTool)base.Interrupt(FooValue, HasDefault, IsSynchronized, MessageFactory, SpaceAsPlus);
			// A clone registers itself too, so cloning into a container that already holds one
			// throws.
			Result.OnExited();
			return Result;
		}

		internal override void SetAlignment()
		{
			base.SetAlignment();
			// The slot is cleared only after the base removal, so a new instance can register
			// afterwards.
			CSByte.QueriedType = null;
		}


		internal void TestOkZero(int FixedToken)
		{
			// The index is 1-based: 0 or anything above the entry count throws, and index 3
			// touches SignRequest[2]. The call adds one to that entry's count.
			if (FixedToken < 1 || FixedToken > SignRequest.IdProperty) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			((MetricsLevel)(SignRequest[FixedToken - 1])).SetCapped();
		}

		internal void ConfigureProxy(int OldPassword)
		{
			// Same 1-based check; the entry's count drops by one, and it may be removed when it
			// reaches zero.
			if (OldPassword < 1 || OldPassword > SignRequest.IdProperty) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			((MetricsLevel)(SignRequest[OldPassword - 1])).TestAndNull();
		}

		internal void SpinCpu()
		{
			// Renumbers every entry as position + 1, so the indexes passed to TestOkZero and
			// ConfigureProxy match positions again after entries move.
			for (int i = 0; i < SignRequest.IdProperty; ++i) ((MetricsLevel)(SignRequest[i])).TState = i + 1;
		}

		internal override void ParseFile(MessageOpcode Assemblies, AMapEntry HeadRevision, LeafFriendCls IsSpecialCss)
		{
			base.ParseFile(Assemblies, HeadRevision, IsSpecialCss);
		}
		
		public int NewStartDate {get {return SignRequest.IdProperty;}}
	}
	#endregion

	#region MetricsLevel
	internal struct AccessDialect
	{
		/// <summary>
		/// Converted image data, only stored when a conversion is needed.
		/// </summary>
		internal byte[] LinePos;

		/// <summary>
		/// Image type of the data in LinePos.
		/// </summary>
		internal TXlsImgType EmptyTypes;

		/// <summary>
		/// The byte array is copied into a new array so a clone never shares the buffer; a null
		/// array stays null.
		/// </summary>
		public AccessDialect InNamespace()
		{
			AccessDialect Result = new AccessDialect();

			Result.EmptyTypes = EmptyTypes;
			if (LinePos != null) 
			{
				Result.LinePos = new byte[LinePos.Length];
				LinePos.CopyTo(Result.LinePos, 0);
			}

			return Result;
		}
	}

	internal class MetricsLevel: ScriptPipeline
	{
		/// <summary>
		/// The slot index for this blip.
		/// </summary>
		internal int TState;

		internal TCellAddressRange AllVisualLines;
		
		/// <summary>
		/// Store Image Data in Fbse
		/// </summary>
		private AccessDialect BaseTypes;
	
		internal MetricsLevel(RopeTextReader Factories, GlowData Sources, MongoMessage OnFailure, LinearClamped InExpression)
			: base (Factories, Sources, OnFailure, InExpression)
		{
		}	

		/// <summary>
		/// Runs at most once: if converted data already exists it returns at once. For Tiff or Gif
		/// it writes the raw image to a memory stream and stores what TypeIcon.CheckMinSizes
		/// returns, together with its type. Other types leave LinePos null, so ParseFile and
		/// StartSTATask fall through to the base.
		/// </summary>
		private void Action1()
		{
			if (BaseTypes.LinePos != null) return;
			if (PerformTest() == TXlsImgType.Tiff || PerformTest() == TXlsImgType.Gif) //we will convert these images to png for interop improvements.
			{
				using (MemoryStream Ms = new MemoryStream())
				{
					TXlsImgType T;
					TestSerialize2(TheMimetypes, Ms, out T);
					BaseTypes.LinePos = TypeIcon.CheckMinSizes(Ms.ToArray(), out BaseTypes.EmptyTypes);
				}
			}
		}

		internal void SetCapped()
		{
			// Adds one to the 32-bit count at offset 24 of the data.
			FlexCel.Core.ByteArrayOps.AddUInt32(TheMimetypes, 24, 1);
		}

		internal void TestAndNull()
		{
			FlexCel.Core.ByteArrayOps.AddUInt32(TheMimetypes, 24, -1);
			// At zero the entry is taken out of the registered TextTool's GroupKeyword; with no
			// TextTool registered nothing more happens.
			if (Member3 == 0)
			{
				if (CSByte.QueriedType != null) CSByte.QueriedType.GroupKeyword.InitProperties(this);
			}
		}

		internal override void ParseFile(MessageOpcode MinusOne, AMapEntry IsResuming, LeafFriendCls ListenPrefixes)
		{
			Action1();
			if (BaseTypes.LinePos != null)
			{
				// A temporary entry is built from the converted bytes. If it would need converting
				// again, ErrInternal is thrown, so conversion never recurses.
				MetricsLevel Copy = LeafSTMember.PointsEqual(BaseTypes.LinePos, BaseTypes.EmptyTypes, CSByte, PopupDefault);
				if (Copy.BaseTypes.LinePos != null) FlxMessages.ThrowException(FlxErr.ErrInternal);

				// The temporary entry gets this entry's count, so the written record keeps the
				// real count.
				FlexCel.Core.ByteArrayOps.SetUInt32(Copy.TheMimetypes, 24, Member3);
				Copy.ParseFile(MinusOne, IsResuming, ListenPrefixes);
				return;
			}
			base.ParseFile(MinusOne, IsResuming, ListenPrefixes);
		}

		internal override long StartSTATask()
		{
			Action1();
			if (BaseTypes.LinePos != null)
			{
				// The size comes from the same temporary entry, so it matches what ParseFile
				// writes.
				MetricsLevel Copy = LeafSTMember.PointsEqual(BaseTypes.LinePos, BaseTypes.EmptyTypes, CSByte, PopupDefault);
				if (Copy.BaseTypes.LinePos != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
				return Copy.StartSTATask();
			}
			return base.StartSTATask();
		}

		protected override MvxBindingMode Interrupt(int WhiteSpaceText, int SiteUrl, MongoMessage MyAddress, GlowData IsChecked, CreateBug DataUnitType)
		{
			MetricsLevel Result  = (MetricsLevel)base.Interrupt(WhiteSpaceText, SiteUrl, MyAddress, IsChecked, DataUnitType);
			// A clone starts at count 0 and gains counts as references to it are added; converted
			// data is deep-copied.
			FlexCel.Core.ByteArrayOps.SetUInt32(Result.TheMimetypes, 24, 0);
			Result.BaseTypes = BaseTypes.InNamespace();
			return Result;
		}
		#region Set
		internal long Member3 {get {return FlexCel.Core.ByteArrayOps.GetUInt32(TheMimetypes, 24);}}
		#endregion Set

		/// <summary>
		/// Orders entries: a null argument returns -1, then smaller Level3 sorts first, then bytes
		/// 2 to 17, then the bytes after the variable header. Bytes 18 to 35 are skipped, including
		/// the count at offset 24, so entries that differ only in count compare equal.
		/// </summary>
		internal override int ParseObject(MvxBindingMode UserSetupUrl)
		{
			if (UserSetupUrl == null) return -1;

			if (Level3 < UserSetupUrl.Level3) return -1;
			if (Level3 > UserSetupUrl.Level3) return 1;

			MetricsLevel B = (MetricsLevel)UserSetupUrl;

			//We compare remaining properties
			for (int i = 2; i < 18; ++i)
			{
				if (TheMimetypes[i] < B.TheMimetypes[i]) return -1;
				if (TheMimetypes[i] > B.TheMimetypes[i]) return 1;
			}

			//We compare the rest of the transform
			return Switches(TheMimetypes, B.TheMimetypes);
		}
		
		/// <summary>
		/// Starts at 36 plus the length in byte 33 and runs to the end of the first array.
		/// ParseObject calls it only after Level3 has matched.
		/// </summary>
		static private int Switches(byte[] SystemTitle, byte[] TypeParsers)
		{
			for (int i = 36 + GetInstruction(SystemTitle); i < SystemTitle.Length; ++i)
			{
				if (SystemTitle[i] < TypeParsers[i]) return -1;
				if (SystemTitle[i] > TypeParsers[i]) return 1;
			}

			return 0;
		}

		internal void ReadJson(byte[] IsClass, RopeTextReader RawOptions, Stream TableMappings)
		{
			// The parts must add up to Level3 exactly, or ErrInternal is thrown. With byte 33 = 0,
			// ProcessedItems = 10 and a 100-byte stream, Level3 must be 146.
			if (36 + GetInstruction(TheMimetypes) + TableMappings.Length + RawOptions.ProcessedItems != Level3) XlsMessages.ThrowException(XlsErr.ErrInternal);

			// Layout: the header bytes start at 0, OriginalObject starts at 36 + n, and the stream
			// contents follow it (at 46 in the example).
			IsClass.CopyTo(TheMimetypes, 0);
			RawOptions.OriginalObject.CopyTo(TheMimetypes, 36 + GetInstruction(TheMimetypes));
			Sh.Read(TableMappings, TheMimetypes, 36 + GetInstruction(TheMimetypes) + RawOptions.ProcessedItems, (int)TableMappings.Length);
			
			ProtectThunk = Level3;
		}

		internal void StartScript(Stream FillSelection, out TXlsImgType TextContent)
		{
			TestSerialize2(TheMimetypes, FillSelection, out TextContent);
		}

		internal TXlsImgType PerformTest()
		{
			return FinilizeStatus(TheMimetypes);
		}

        public static void TestSerialize2(byte[] Surname, Stream ChildSpaces, out TXlsImgType ByteValue)
		{
			ByteValue = FinilizeStatus(Surname);
			SwitchOverBool(Surname, 36 + GetInstruction(Surname), ChildSpaces, ByteValue);
		}

		/// <summary>
		/// Byte 33 holds the length of the variable part that follows the fixed 36 bytes.
		/// </summary>
		static private byte GetInstruction(byte[] ThirdOne)
		{
			return ThirdOne[33];
		}

		static private TXlsImgType FinilizeStatus(byte[] IsEventBus)
		{
			// An unmatched first byte gives Unknown, which SwitchOverBool then copies with the
			// 16-byte header size.
			switch ((Widget)IsEventBus[0])
			{
				case Widget.PutRequest:
					return TXlsImgType.Emf;

				case Widget.JoinMeeting:
					return TXlsImgType.Wmf;

				case Widget.ProvRsaFull:
					return TXlsImgType.Jpeg;

				case Widget.Event4:
					return TXlsImgType.Png;

				case Widget.QueryHost:
					return TXlsImgType.Bmp;

				case Widget.IfRange:
					return TXlsImgType.Gif;

				case Widget.RoSources:
					return TXlsImgType.Tiff;

				default:
					return TXlsImgType.Unknown;
			}
		}

        public static void SwitchOverBool(byte[] ValueIndexes, int ProductName, Stream TypeLoadHelper, TXlsImgType RawDocuments)
		{
			// A null stream writes nothing, so callers can pass null and still get the image type
			// back.
			if (TypeLoadHelper == null) return;

			int ExtraHeaderSize = 16;
			if (RawDocuments == TXlsImgType.Jpeg || RawDocuments == TXlsImgType.Png || RawDocuments == TXlsImgType.Bmp || RawDocuments == TXlsImgType.Gif || RawDocuments == TXlsImgType.Tiff)
			{
				ExtraHeaderSize = 17;
			}

			// For Png starting at 36, HeaderPos = 36 + 8 + 17 = 61, and it becomes 77 if the id
			// below matches.
			int HeaderPos = ProductName + 8 + ExtraHeaderSize;
			// The low four bits are masked off before the id is compared with the per-type values.
			int Id = FlexCel.Core.ByteArrayOps.GetUInt16(ValueIndexes, ProductName) & 0xFFF0;
			switch (RawDocuments)
			{
				case TXlsImgType.Emf:
					if (Id == 0x3D50)
						HeaderPos += 16;
					break;

				case TXlsImgType.Wmf:
					if (Id == 0x2170) //wmf
						HeaderPos += 16;
					break;

				case TXlsImgType.Jpeg:
					if ((Id == 0x46B0) || (Id == 0x6E30)) //JPG, JPG+EXIF
						HeaderPos += 16;
					break;

				case TXlsImgType.Png:
					if (Id == 0x6E10)
						HeaderPos += 16;
					break;

				case TXlsImgType.Bmp:
					if (Id == 0x7A90)
						HeaderPos += 16;
					break;

				case TXlsImgType.Pict:
					if (Id == 0x5430)
						HeaderPos += 16;
					break;

				case TXlsImgType.Tiff:
					if (Id == 0x6E50)
						HeaderPos += 16;	
					break;
			}

			if (RawDocuments == TXlsImgType.Bmp)
			{
				byte[] BmpHeader = new byte[14];
				FlexCel.Core.ByteArrayOps.SetUInt16(BmpHeader, 0, 0x4D42); //BM.
				// The file size field is 14 plus every byte from HeaderPos to the end.
				FlexCel.Core.ByteArrayOps.SetUInt32(BmpHeader, 2, (uint)(14 + ValueIndexes.Length - HeaderPos));
				
				int DibSize = FlexCel.Core.ByteArrayOps.GetUInt16(ValueIndexes, HeaderPos);
				// A header size of 12 or less takes the path with 3-byte palette entries. With
				// BitCount 8: 12 + 3 * 256 = 780, so the written offset is 794.
				if (DibSize <= 12)
				{
					int BitCount = FlexCel.Core.ByteArrayOps.GetUInt16(ValueIndexes, HeaderPos + 10);
					int LocalDataID = BitCount;
					int ColorSize = 3;

					if (BitCount < 16)
						DibSize += ColorSize * (1 << LocalDataID);
				}
				else
				{
					// Larger headers use 4-byte entries. The palette count comes from offset 30,
					// or from BitCount when that is zero and below 24. For a 40-byte, 8-bit header
					// with count 0: 40 + 4 * 256 = 1064, so the offset is 1078.
					int BitCount = FlexCel.Core.ByteArrayOps.GetUInt16(ValueIndexes, HeaderPos + 14);
					int ColorUsed = FlexCel.Core.ByteArrayOps.GetUInt16(ValueIndexes, HeaderPos + 12);
					int LocalDataID = FlexCel.Core.ByteArrayOps.GetUInt16(ValueIndexes, HeaderPos + 30);

					if (LocalDataID == 0 && BitCount < 24) LocalDataID = BitCount; 
					
					int ColorSize = 4;

					if (BitCount < 16)
						DibSize += ColorSize * (1 << LocalDataID);
					else if (ColorUsed != 0 && LocalDataID > 0)
						DibSize += ColorSize * (1 << LocalDataID);
				}

				FlexCel.Core.ByteArrayOps.SetUInt16(BmpHeader, 10, 14 + DibSize);

				TypeLoadHelper.Write(BmpHeader, 0, BmpHeader.Length);
			}

			//Remove wmf header from image if available
			if (RawDocuments == TXlsImgType.Wmf)
			{
                // Wmf and Emf go through HoganCompiler.RenderClouds, with the flag telling them
                // apart; every other type is copied from HeaderPos to the end.
                HoganCompiler.RenderClouds(ValueIndexes, HeaderPos, TypeLoadHelper, false);
			}
            else if (RawDocuments == TXlsImgType.Emf)
            {
                HoganCompiler.RenderClouds(ValueIndexes, HeaderPos, TypeLoadHelper, true);
            }
			//Copy the image
			else
			{
				TypeLoadHelper.Write(ValueIndexes, HeaderPos, ValueIndexes.Length - HeaderPos);
			}
		}
	}
	#endregion


	#region Model8
	internal class Model8: ScriptPipeline
	{
		internal Model8(RopeTextReader NumberOfFiles, GlowData ElseToken, MongoMessage RenderResult, LinearClamped TokenResponse)
			: base (NumberOfFiles, ElseToken, RenderResult, TokenResponse)
		{
			CreateEventA();
		}

		/// <summary>
		/// Registers this instance as the only one in PopupDefault.LocalRaw and throws
		/// ErrDgDuplicated if one is already there.
		/// </summary>
		private void CreateEventA()
		{
			if (PopupDefault.LocalRaw == null)
			{
				PopupDefault.LocalRaw = this;
			}
			else
			{
				XlsMessages.ThrowException(XlsErr.ErrDgDuplicated) ;			
			}
		}

		internal Model8(long Value5, int PrimaryKey, long ExternalTcpIp, GlowData DocumentHeight, MongoMessage SomeBool, LinearClamped BindingContext)
			: base (new RopeTextReader(PrimaryKey << 4, 0x0000F008, 8), DocumentHeight, SomeBool, BindingContext)
		{
			CreateEventA();
			// Offset 0 holds a count and offset 4 holds ExternalTcpIp + 1; PrimaryKey is shifted
			// into the upper bits of the record header.
			FlexCel.Core.ByteArrayOps.SetUInt32(TheMimetypes, 0, Value5);
			FlexCel.Core.ByteArrayOps.SetUInt32(TheMimetypes, 4, ExternalTcpIp + 1);
			ProtectThunk = Level3;
		}

		internal override void SetAlignment()
		{
			// The ChunkHeader entry is released before the base removal, and the slot is cleared
			// last.
			CSByte.ChunkHeader.GetFakeContext(ReadTypeName());
			base.SetAlignment();
			PopupDefault.LocalRaw = null;
		}

		protected override MvxBindingMode Interrupt(int IsByRef, int AsByteArray, MongoMessage ServiceCtor, GlowData Localities, CreateBug FindCoffeeShop)
		{
			Model8 Result  = (Model8)base.Interrupt(IsByRef, AsByteArray, ServiceCtor, Localities, FindCoffeeShop);
			Result.CreateEventA();
			// A clone resets the count at offset 0 and takes a new RecordId and block value from
			// ChunkHeader. Because FindAllCommand clones call SeqReturnsSelf on LocalRaw, this
			// clone must exist before they are made.
			FlexCel.Core.ByteArrayOps.SetUInt32(Result.TheMimetypes, 0, 0);
			int RecordId;
			long BlockCount;
			Result.CSByte.ChunkHeader.StackAnalysis(out RecordId, out BlockCount);
			Result.Documentation = (RecordId << 4);
			FlexCel.Core.ByteArrayOps.SetUInt32(Result.TheMimetypes, 4, BlockCount + 1);
			return Result;
		}

		/// <summary>
		/// Adds one to the count at offset 0, asks ChunkHeader for an id starting from the last one
		/// stored at offset 4, and stores the answer so the next call carries on from it.
		/// </summary>
		internal long SeqReturnsSelf() 
		{
			FlexCel.Core.ByteArrayOps.AddUInt32(TheMimetypes, 0, 1);

			long PrimaryKey = FlexCel.Core.ByteArrayOps.GetUInt32(TheMimetypes, 4);
			long Result = CSByte.ChunkHeader.InputText(ReadTypeName(), PrimaryKey);

			FlexCel.Core.ByteArrayOps.SetUInt32(TheMimetypes, 4, Result);

			return Result;
		}

		internal void GDCTest()
		{
			// Lowers the count and tells ChunkHeader that this record's entry lost one use.
			FlexCel.Core.ByteArrayOps.AddUInt32(TheMimetypes, 0, -1);

			CSByte.ChunkHeader.DeleteDefault(ReadTypeName());
		}	
	}
	#endregion

	#region FindAllCommand
	internal class FindAllCommand: ScriptPipeline
	{
		internal FindAllCommand(RopeTextReader BufferedOutput, GlowData ExitToken, MongoMessage SecretLength, LinearClamped BlockStack)
			: base(BufferedOutput, ExitToken, SecretLength, BlockStack)
		{
			IsWhiteSpace();
		}

		private void IsWhiteSpace()
		{
			// Registers with the Plugin if one exists, and links itself into ShiftLeftRole when
			// that is present.
			if (PopupDefault.Plugin != null) PopupDefault.Plugin.DoResolveCore(this);
			if (ShiftLeftRole != null)((PdbLines)ShiftLeftRole).PTableFile = this;
		}	

		/// <summary>
		/// Create a new shape, with no text or anything.
		/// </summary>
		/// <param name="Employee"></param>
		internal FindAllCommand(long Employee)
            : base(null, null, null, null)
		{
			// The base gets nulls, so nothing registers, and this four-byte buffer holds only the
			// id at offset 0.
			TheMimetypes = new byte[4];
			ToPath = Employee;
		}

		internal FindAllCommand(int MyCookie, long BadExtension, GlowData CountryRegion, MongoMessage PackingJsFile, LinearClamped EventType, bool AnIEnumerable, bool ExternToken, bool EmailContent, bool QueryUrl, bool HasAwait, bool CityType)
			: base (new RopeTextReader(MyCookie, 0x0000F00A, 8), CountryRegion, PackingJsFile, EventType)
		{
			IsWhiteSpace();
			ToPath = BadExtension;

			// Each bool sets one bit; AnIEnumerable and HasAwait together give 0x0201.
			int Flags = 0;

			if (AnIEnumerable) Flags |= 0x0001;
			if (ExternToken) Flags |= 0x0002; 
			if (EmailContent) Flags |= 0x0004;
			if (CityType) Flags |= 0x0100;
			if (HasAwait) Flags |= 0x0200;
			if (QueryUrl) Flags |= 0x0800;

			FlexCel.Core.ByteArrayOps.SetUInt32(TheMimetypes, 4, Flags);
			// The data is eight bytes: the id at offset 0 and the flags at offset 4.
			ProtectThunk = 8;
		}
	

		/// <summary>
		/// Undoes the registrations: lowers the Model8 count, notifies RelocCrc, drops the id from
		/// Plugin, unlinks from ShiftLeftRole and passes the id to PostActions.
		/// </summary>
		internal override void SetAlignment()
		{
			base.SetAlignment();
			if (PopupDefault.LocalRaw != null) PopupDefault.LocalRaw.GDCTest();
			if (PopupDefault.RelocCrc != null) PopupDefault.RelocCrc.ReplaceChar1(this);

			int Id1;
			if (PopupDefault.Plugin != null && PopupDefault.Plugin.TestGuid(ToPath, out Id1)) PopupDefault.Plugin.TestNotEmpty(Id1);

			if (ShiftLeftRole != null) ((PdbLines)ShiftLeftRole).PTableFile = null;

			if (PopupDefault.PostActions != null) PopupDefault.PostActions.JobsResumed(ToPath);
		}

		protected override MvxBindingMode Interrupt(int FoundAsset, int Attendance, MongoMessage IsEndTag, GlowData BirthDay, CreateBug ThrowToken)
		{
			FindAllCommand Result = (FindAllCommand)base.Interrupt(FoundAsset, Attendance, IsEndTag, BirthDay, ThrowToken);
			Result.IsWhiteSpace();
			// PopupDefault.LocalRaw must already be set here, since the new id comes from its
			// SeqReturnsSelf.
			Result.ToPath = Result.PopupDefault.LocalRaw.SeqReturnsSelf();
			return Result;
		}

		#region Set
		internal long ToPath
		{
			get {return FlexCel.Core.ByteArrayOps.GetUInt32(TheMimetypes, 0);}
			set {FlexCel.Core.ByteArrayOps.SetUInt32(TheMimetypes, 0, (long)value);}
		}

		internal long HasDynamic
		{
			get {return FlexCel.Core.ByteArrayOps.GetUInt32(TheMimetypes, 4);}
			set {FlexCel.Core.ByteArrayOps.SetUInt32(TheMimetypes, 4, (long)value);}
		}

		internal TShapeType IsDisplayClass
		{
			get {return (TShapeType)(Documentation >> 4);}
			set 
			{
				// The type sits above the low four bits, which are kept: value 5 with
				// Documentation 0x0002 gives 0x0052.
				Documentation = ((int)value << 4) | (Documentation & 0x0F);
			}
		}
		#endregion Set

		internal override void ParseFile(MessageOpcode WriteWindow, AMapEntry IsFamily, LeafFriendCls SequenceNumber)
		{
			int Documentation = this.Documentation;
			long HasDynamic = this.HasDynamic;
			try
			{
				// Types of 1000 and above are written with other values: RightArrow as 0xD0,
				// Trapezoid2007 as 0x80 with flag bit 128 toggled, and any other as 0.
				if ((int)IsDisplayClass >= 1000)
				{
					switch(IsDisplayClass)
					{
						case TShapeType.RightArrow:
							this.Documentation = (this.Documentation & 0x0F) | 0xD0;
							break;

						case TShapeType.Trapezoid2007:
							this.Documentation = (this.Documentation & 0x0F) | 0x80;
							if ((this.HasDynamic & 128) == 0)
							{
								this.HasDynamic |= 128;
							}
							else
							{
								this.HasDynamic &= ~(long)128;

							}
							break;

						default:
							this.Documentation &= (0x0F);	
							break;
						
					}
				}
				base.ParseFile(WriteWindow, IsFamily, SequenceNumber);
			}
			finally
			{
				// The finally block restores both fields even when the base write throws.
				this.Documentation = Documentation;
				this.HasDynamic = HasDynamic;
			}
		}
	}
	#endregion

	#region BuildFormat
	internal struct TransformData
	{
		public TBlipTransformList AXSchemaOrg;

		public FlexCel.Core.ULongConstant GrayOut;

		public TSVGBlip BreakTargets;

		public String[] Alignment;


        /// <summary>
        /// Deep copy of each member; null members stay null.
        /// </summary>
        public TransformData GetCtorTypes()
		{
			TransformData Result = new TransformData();
			Result.AXSchemaOrg = null;
			if (this.AXSchemaOrg != null) Result.AXSchemaOrg = this.AXSchemaOrg.Clone();

			Result.GrayOut = null;
			// GrayOut is copied through its own SendCommand.
			if (this.GrayOut != null) Result.GrayOut = this.GrayOut.SendCommand();

			Result.BreakTargets = this.BreakTargets == null ? null : this.BreakTargets.Clone();

			Result.Alignment = null;
			if (this.Alignment != null)
			{
				Result.Alignment = new String[this.Alignment.Length];
				// A new array is made; the strings in it are shared with the source.
				Alignment.CopyTo(Result.Alignment, 0);
			}

			return Result;
		}
	}
	#endregion
}
