/*
 * Parses a binary property-set stream into a map from property id to typed value. The stream has a
 * 28-byte header and a table of 20-byte section entries. After that, one section holds (id,
 * offset) pairs that point at typed values. EnumModuleRefs must run first: it fills RightWidth,
 * Dropdown and Percent, which ResetDatabase, GetTemplate and PathFor then use. BeginRead
 * separately re-reads section 0 and patches two date properties in place. VkKeyScanEx turns a
 * stored value into text and a custom property type, and AssemblyEx just carries four strings.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal class Composer
	{
        /// <summary>
        /// Maps property id to a NodeWrapper whose EtagElement holds the type tag and ErrorLabel
        /// the value. It is cleared at the start of each EnumModuleRefs and filled by TestCount and
        /// SetDeleteRole.
        /// </summary>
        public UIRequest RightWidth;
		/// <summary>
		/// Raw 28-byte header from RegisterCache; the section count is the uint at byte 24, and
		/// PathFor writes these bytes back unchanged.
		/// </summary>
		private byte[] Dropdown;
		/// <summary>
		/// One 20-byte entry per section as read by AssignNoValue; the section offset is the uint
		/// at byte 16, after a 16-byte block.
		/// </summary>
		private byte[][] Percent;

		internal Composer()
		{
			RightWidth = new UIRequest();
		}

		/// <summary>
		/// Reads the header into Dropdown and checks two things: the first four bytes must equal FE
		/// FF 00 00, and the section count at byte 24 must be at least one. Otherwise it signals
		/// ErrInvalidPropertySector through WebApiConfig.BatchImpl.
		/// </summary>
		private void RegisterCache(PathIsNull SmtpPassword)
		{
			Dropdown = new byte[7 * 4];
			SmtpPassword.SetVerbose(Dropdown, Dropdown.Length);
			byte[] ExpectedHeader = new byte[]{254, 255, 0, 0};
			for (int CurrItem = 0; CurrItem < ExpectedHeader.Length; CurrItem++)
			{
				if (ExpectedHeader[CurrItem] != Dropdown[CurrItem])
					WebApiConfig.BatchImpl(XlsErr.ErrInvalidPropertySector); //Byte Order Mark must be 0xFEFF or 0xFFFE
			}
			if (FlexCel.Core.SparkleLink.BuildNotQuery(Dropdown, 6 * 4) < 1)
				WebApiConfig.BatchImpl(XlsErr.ErrInvalidPropertySector); //There must be at least one section.
		}

		/// <summary>
		/// Reads every section entry, not just the wanted one, so PathFor can write the whole table
		/// back, then seeks to the offset of section Quotes. Returns false before reading any entry
		/// when Quotes is out of range, e.g. Quotes 2 with 2 sections.
		/// </summary>
		private bool AssignNoValue(PathIsNull OriginalString, int Quotes)
		{
			var SectionCount = (int)FlexCel.Core.SparkleLink.BuildNotQuery(Dropdown, 6 * 4);
			if (Quotes >= SectionCount) return false;

			Percent = new byte[SectionCount][];
			for (int CurrSec = 0; CurrSec < SectionCount; CurrSec++)
			{
				Percent[CurrSec] = new byte[16 + 4];
				OriginalString.SetVerbose(Percent[CurrSec], Percent[CurrSec].Length);
			}

			long SecOffset = FlexCel.Core.SparkleLink.BuildNotQuery(Percent[Quotes], 16);
			OriginalString.RegisterSender(SecOffset);
			return true;
		}

		/// <summary>
		/// Replaces raw string payloads with text decoded using the code page in RogueProperty:
		/// Int32JsonToken via WriteLiteralTo and FieldRVATable via LocateView. An object[] is
		/// converted element by element in place, recursing into nested arrays with type -1; any
		/// other value returns the same wrapper.
		/// </summary>
		private NodeWrapper BuildArc(NodeWrapper IsUnix, FlexCel.Core.HostName RogueProperty)
		{
			var Arr = IsUnix.ErrorLabel as object[]; //Can't be 2d or it will return null
			if (Arr != null)
			{
				for (int I = 0; I < Arr.Length; ++I)
					Arr[I] = BuildArc(new NodeWrapper(-1, Arr[I]), RogueProperty).ErrorLabel;

				return new NodeWrapper(IsUnix.EtagElement, Arr);
			}

			var DelayedImg = IsUnix.ErrorLabel as Int32JsonToken;
			if (DelayedImg != null) return new NodeWrapper(IsUnix.EtagElement, DelayedImg.WriteLiteralTo(RogueProperty));

			var PrpD = IsUnix.ErrorLabel as FieldRVATable;
			if (PrpD != null) return new NodeWrapper(IsUnix.EtagElement, PrpD.LocateView(RogueProperty));

			return IsUnix;
		}

		/// <summary>
		/// Reads the section at the current position: an 8-byte head with the property count at
		/// byte 4, then one 8-byte (id, offset) pair per property. Offsets are relative to the
		/// section start HeaderPos, so each read seeks to HeaderPos plus offset, in the order
		/// Array.Sort gives SubDest2.
		/// </summary>
		private void SetDeleteRole(PathIsNull IntProperty3, bool StreamsToSend)
		{
			long HeaderPos = IntProperty3.ActiveEvals;
			var Buff = new byte[8];
			IntProperty3.SetVerbose(Buff, Buff.Length);

			var SortedOffsets = new SubDest2[FlexCel.Core.SparkleLink.PrintInteger(Buff, 4)];

			for (int I = 0; I < SortedOffsets.Length; ++I)
			{
				IntProperty3.SetVerbose(Buff, 2 * 4);
				SortedOffsets[I].StartColor = (uint)FlexCel.Core.SparkleLink.ComputeDt(Buff, 0);
				SortedOffsets[I].Retargetable = (uint)FlexCel.Core.SparkleLink.ComputeDt(Buff, 4);
			}
			Array.Sort(SortedOffsets);

			long CodePagePos = -1;
            for(int I = 0; I < SortedOffsets.Length; ++I)
            {
				IntProperty3.RegisterSender(SortedOffsets[I].Retargetable + HeaderPos);
				// Ids 12 and 13 are skipped when StreamsToSend is true and every other id is read;
				// for id 0, TestCount only records its position in CodePagePos.
				switch(SortedOffsets[I].StartColor)
				{
					case 12:
					case 13:
						if (!StreamsToSend) TestCount(IntProperty3, SortedOffsets[I].StartColor, ref CodePagePos);
						break;
					default:
						TestCount(IntProperty3, SortedOffsets[I].StartColor, ref CodePagePos);
						break;
				}
			}


			// Strings are kept raw until here because the code page property (id 1) can come after
			// them in the stream, and GetTemplate can only pick it once every property has been
			// read.
			var StaticSystemWhitespaceChars = GetTemplate();
			// Id 0 is parsed last, as a list of numbered names via NotOfType, and stored under key
			// 0 with type -1 so BuildArc decodes it like the rest.
			if (CodePagePos >= 0)
			{
				IntProperty3.ActiveEvals = CodePagePos;
				RightWidth.Add(0, new NodeWrapper(-1, NotOfType(IntProperty3, StaticSystemWhitespaceChars)));
			}

			// Keys are copied first so the map is not modified while its own key collection is
			// being enumerated.
			uint[] Keys = new uint[RightWidth.Count];
			RightWidth.Keys.CopyTo(Keys, 0);
			foreach (uint S in Keys)
			{
				RightWidth[S] = BuildArc(RightWidth[S], StaticSystemWhitespaceChars);
			}
		}

		/// <summary>
		/// Builds the code page used to decode strings from the value under id 1, or 1252 when that
		/// id is absent; the result is meaningful only after properties have been read.
		/// </summary>
		public FlexCel.Core.HostName GetTemplate()
		{
			int DefaultCodePage = 1252; //If we don't find a CodePage we will use Windows-1252.
			NodeWrapper OtxrfCodePage;
			if (RightWidth.TryGetValue(1, out OtxrfCodePage))
            {
				DefaultCodePage = Convert.ToInt32(OtxrfCodePage.ErrorLabel, System.Globalization.CultureInfo.CurrentCulture);
			}

			return new FlexCel.Core.HostName(DefaultCodePage);

		}

		/// <summary>
		/// Reads one property at the current position: a 4-byte type tag, then the value via
		/// GetEventLog, added under id Chrome. For Chrome 0 nothing is read; the position is kept
		/// in DateTime2 so SetDeleteRole can parse it once the code page is known.
		/// </summary>
		private void TestCount(PathIsNull MessageOrdinal, uint Chrome, ref long DateTime2)
		{
			byte[] buff = new byte[4];
			if (Chrome == 0)
			{
				DateTime2 = MessageOrdinal.ActiveEvals;
				return;
			}

			MessageOrdinal.SetVerbose(buff, buff.Length);
			int dataType = FlexCel.Core.SparkleLink.ComputeDt(buff, 0);
			if (Chrome == 1 && dataType == 2) dataType = 18; //A CodePage stored as Int16 is read as unsigned.

			object value = GetEventLog(MessageOrdinal, dataType);
			RightWidth.Add(Chrome, new NodeWrapper(dataType, value));
		}

		/// <summary>
		/// Decodes one value of type tag IsRendering from the current position. Bit 0x1000 marks a
		/// vector: a 4-byte count, then that many values of the base type, returned as object[].
		/// Otherwise the low byte picks the layout, and an unknown tag returns null without reading
		/// anything.
		/// </summary>
		private object GetEventLog(PathIsNull Expired, int IsRendering)
		{

			byte[] buff;
			if ((IsRendering & 0x1000) != 0) //If it is a vector, we will treat it as an array, doesn't matter of what type.
			{
				buff = new byte[4];
				Expired.SetVerbose(buff, buff.Length);
				object[] OtxresArray = new object[FlexCel.Core.SparkleLink.ComputeDt(buff, 0)];
				for (int I = 0; I < OtxresArray.Length; I++)
				{
					OtxresArray[I] = GetEventLog(Expired, (IsRendering & (~0x1000)));
				}
				return OtxresArray;
			}

			switch((EnumerableShim)(IsRendering & 0xFF))
			{
				case EnumerableShim.ClaimedXri:
					return null;

				case EnumerableShim.ThirdEventId:
					buff = new byte[2];
					Expired.SetVerbose(buff, buff.Length);
					return BitConverter.ToInt16(buff, 0);

				case EnumerableShim.HandledEof:
					buff = new byte[2];
					Expired.SetVerbose(buff, buff.Length);
					return (int)BitConverter.ToUInt16(buff, 0);

				case EnumerableShim.Addend:
					buff = new byte[4];
					Expired.SetVerbose(buff, buff.Length);
					return FlexCel.Core.SparkleLink.ComputeDt(buff, 0);

				case EnumerableShim.QuarterBlock:
					buff = new byte[4];
					Expired.SetVerbose(buff, buff.Length);
					return BitConverter.ToSingle(buff, 0);

				case EnumerableShim.Level:
					buff = new byte[8];
					Expired.SetVerbose(buff, buff.Length);
					return BitConverter.ToDouble(buff, 0);

				case EnumerableShim.PositionEvent:
					buff = new byte[8];
					Expired.SetVerbose(buff, buff.Length);
					return FlexCel.Core.SimpleObject.NaturalPaging(BitConverter.ToInt64(buff, 0));

				// Stored as a double OLE date; a value that cannot be converted gives
				// DateTime.MinValue, and a valid one loses its time of day.
				case EnumerableShim.CtDifference:
					buff = new byte[8];
					Expired.SetVerbose(buff, buff.Length);
					DateTime dt;
					if (!FlexCel.Core.FlxDateTime.TryFromOADate(BitConverter.ToDouble(buff, 0), false, out dt))
						return DateTime.MinValue;
					return dt.Date;

				// The length counts a trailing terminator: a length of 6 reads 5 bytes, then steps
				// past one more. Lengths of 0 or 1 return an empty string rather than an
				// Int32JsonToken.
				case EnumerableShim.FakeDnsEntries:
					buff = new byte[4];
					Expired.SetVerbose(buff, buff.Length);
					var BufferSize = (uint)FlexCel.Core.SparkleLink.BuildNotQuery(buff, 0);
					if (BufferSize <= 1) return string.Empty;
					var Buffer = new byte[BufferSize - 1];
					Expired.SetVerbose(Buffer, Buffer.Length);

					Expired.RegisterSender(Expired.ActiveEvals + 1); //Skip Eos
					return new Int32JsonToken(Buffer, false);

				case EnumerableShim.Sessions:
					buff = new byte[2];
					Expired.SetVerbose(buff, buff.Length);
					return BitConverter.ToInt16(buff, 0) != 0;

				// This type carries its own 4-byte type tag before the value, so the method
				// recurses with that inner tag.
				case EnumerableShim.Policies:
					buff = new byte[4];
					Expired.SetVerbose(buff, buff.Length);
					var SubDataType = FlexCel.Core.SparkleLink.ComputeDt(buff, 0);
					return GetEventLog(Expired, SubDataType);

				case EnumerableShim.ResultSegment:
					buff = new byte[8];
					Expired.SetVerbose(buff, buff.Length);
					return BitConverter.ToInt64(buff, 0);

                case EnumerableShim.JavaScript:
					buff = new byte[4];
					Expired.SetVerbose(buff, buff.Length);
					var BufferSizeStr = (uint)FlexCel.Core.SparkleLink.BuildNotQuery(buff, 0);
					if (BufferSizeStr <= 1) return string.Empty;
					var BufferStr = new byte[BufferSizeStr - 1];
					Expired.SetVerbose(BufferStr, BufferStr.Length);

					Expired.RegisterSender(Expired.ActiveEvals + 1); //Skip Eos
					return new Int32JsonToken(BufferStr, false);

                // Two bytes per character: a length of 4 reads 6 bytes and skips a 2-byte
                // terminator, with the token flag set to true.
                case EnumerableShim.SpecificName:
					buff = new byte[4];
					Expired.SetVerbose(buff, buff.Length);
					var BufferSizeStr2 = (uint)FlexCel.Core.SparkleLink.BuildNotQuery(buff, 0);
					if (BufferSizeStr2 <= 1) return string.Empty;
					var BufferStr2 = new byte[(BufferSizeStr2 - 1) * 2];
					Expired.SetVerbose(BufferStr2, BufferStr2.Length);

					Expired.RegisterSender(Expired.ActiveEvals + 2); //Skip eos.
					return new Int32JsonToken(BufferStr2, true);

                case EnumerableShim.ChildNode:
					buff = new byte[sizeof(long)];
					Expired.SetVerbose(buff, buff.Length);
					return DateTime.FromFileTimeUtc(BitConverter.ToInt64(buff, 0));

                // The length is the exact byte count with no terminator, so zero gives an empty
                // array.
                case EnumerableShim.IsSubscribed:
					buff = new byte[4];
					Expired.SetVerbose(buff, buff.Length);
					var BufferSizeBlob = (uint)FlexCel.Core.SparkleLink.BuildNotQuery(buff, 0);
					if (BufferSizeBlob <= 0) return new byte[0];
					var BufferBlob = new byte[BufferSizeBlob];
					Expired.SetVerbose(BufferBlob, BufferBlob.Length);
					return BufferBlob;
			}
			return null;
		}

		/// <summary>
		/// Reads the list kept under id 0: a 4-byte count, then for each entry a uint id and a
		/// length that includes the terminator. Character width is 2 when AutoCrop.CurrentView is
		/// set, else 1; e.g. length 5 at width 2 reads 8 bytes and skips 2, and a length of 0 or 1
		/// gives an empty token.
		/// </summary>
		private static object[] NotOfType(PathIsNull Version1, FlexCel.Core.HostName AutoCrop)
		{
			byte[] intBuff = new byte[4];
			Version1.SetVerbose(intBuff, intBuff.Length);
			var ARetVal = new object[FlexCel.Core.SparkleLink.ComputeDt(intBuff, 0)];

			for (int I = 0; I < ARetVal.Length; I++)
			{
				var RetVal = new FieldRVATable();

				Version1.SetVerbose(intBuff, intBuff.Length);
				RetVal.PrevPos = (uint)FlexCel.Core.SparkleLink.BuildNotQuery(intBuff, 0);

				Version1.SetVerbose(intBuff, intBuff.Length);
				int Length = FlexCel.Core.SparkleLink.ComputeDt(intBuff, 0);
				if (Length <= 1) //check for at least trailing 0 which will always be there
					RetVal.Corrupt = new Int32JsonToken(new byte[0], false);
				else
				{
					bool IsUnicode = AutoCrop != null && AutoCrop.CurrentView;
					int AutoCropWidth = IsUnicode ? 2 : 1;

					var Buffer = new byte[(Length - 1) * AutoCropWidth];
					Version1.SetVerbose(Buffer, Buffer.Length);

					Version1.RegisterSender(Version1.ActiveEvals + AutoCropWidth); //Skip 0.

					RetVal.Corrupt = new Int32JsonToken(Buffer, IsUnicode);
				}
				ARetVal[I] = RetVal;
			}

			return ARetVal;
		}

		/// <summary>
		/// Main read path: clears earlier results, validates the header, then parses section
		/// StaticProperty. BindingContext true leaves ids 12 and 13 unread, and when the section
		/// does not exist the map stays empty.
		/// </summary>
		internal void EnumModuleRefs(PathIsNull BaseTimeUtc, bool BindingContext, int StaticProperty)
		{
			RightWidth.Clear();
			RegisterCache(BaseTimeUtc);

			if (!AssignNoValue(BaseTimeUtc, StaticProperty)) return; //No sections!

			SetDeleteRole(BaseTimeUtc, BindingContext);
		}

		/// <summary>
		/// Returns the stored value for a property id, or null when the id is absent; strings are
		/// already decoded by SetDeleteRole.
		/// </summary>
		internal object ResetDatabase(uint PoolCount)
		{
			NodeWrapper RetWr;
			if (RightWidth.TryGetValue(PoolCount, out RetWr))
				return RetWr.ErrorLabel;

			return null;
		}

		internal void TestIsColor(PathIsNull Operands)
		{
			PathFor(Operands);
		}

		/// <summary>
		/// Writes back the header and the section table kept from the last read, in stream order.
		/// Dropdown and Percent are only set by RegisterCache and AssignNoValue, so a read must
		/// come first.
		/// </summary>
		internal void PathFor(PathIsNull CacheHits)
		{
			CacheHits.AddKeywords(Dropdown, Dropdown.Length);
            for (int NumSecs = (int)FlexCel.Core.SparkleLink.BuildNotQuery(Dropdown, 6 * 4), CurrSec = 0; CurrSec < NumSecs; CurrSec++)
            {
				CacheHits.AddKeywords(Percent[CurrSec], Percent[CurrSec].Length);
            }
        }

		/// <summary>
		/// Re-reads section 0 and, for ids 13 and 12, replaces the stored date with DateTime1 or
		/// TheGuid2 when ReadTimeout or IsConstructor allow it. The two ids are visited in
		/// increasing offset order, and an offset left at 0 means the id was not found.
		/// </summary>
		internal void BeginRead(PathIsNull ElementMethod, DateTime TheGuid2, DateTime DateTime1, bool IsConstructor, bool ReadTimeout)
		{
			RegisterCache(ElementMethod);
			AssignNoValue(ElementMethod, 0);
			long HeaderPos = ElementMethod.ActiveEvals;
			byte[] buff = new byte[8];
			ElementMethod.SetVerbose(buff, buff.Length);
			int NumProps = FlexCel.Core.SparkleLink.PrintInteger(buff, 4);

			uint ApplicationName = 0;
			uint CompanyName = 0;

			for (int I = 0; I < NumProps; I++)
			{
				ElementMethod.SetVerbose(buff, 2 * 4);
				var ID = FlexCel.Core.SparkleLink.ComputeDt(buff, 0);
				switch(ID)
				{
					case 13:
						ApplicationName = (uint)FlexCel.Core.SparkleLink.ComputeDt(buff, 4);
						break;

					case 12:
						CompanyName = (uint)FlexCel.Core.SparkleLink.ComputeDt(buff, 4);
						break;
				}
			}

			if (ApplicationName < CompanyName)
			{
				WriteNew(ElementMethod, DateTime1, ReadTimeout, HeaderPos, ApplicationName);
				WriteNew(ElementMethod, TheGuid2, IsConstructor, HeaderPos, CompanyName);
			}
			else
			{
				WriteNew(ElementMethod, TheGuid2, IsConstructor, HeaderPos, CompanyName);
				WriteNew(ElementMethod, DateTime1, ReadTimeout, HeaderPos, ApplicationName);
			}
		}

		/// <summary>
		/// Seeks to section start plus offset and reads the 4-byte type tag. Only when the tag is
		/// 64 does it hand the 8-byte UTC FILETIME of BreakToken to TestNewDateYMD. A disabled
		/// write or an offset of 0 does nothing.
		/// </summary>
		private static void WriteNew(PathIsNull IsPrivate, DateTime BreakToken, bool ScheduledAt, long LeaseDuration, uint ExternalHttpIp)
		{
			if (!ScheduledAt) return;
			if (ExternalHttpIp > 0)
			{
				IsPrivate.RegisterSender(ExternalHttpIp + LeaseDuration);
				byte[] dataBuff = new byte[4];
				IsPrivate.SetVerbose(dataBuff, dataBuff.Length);
				if (FlexCel.Core.SparkleLink.ComputeDt(dataBuff, 0) == 64)
				{
					byte[] ft = BitConverter.GetBytes(BreakToken.ToFileTimeUtc());
					IsPrivate.TestNewDateYMD(ft);
				}
			}
		}

		/// <summary>
		/// Turns a stored value into text plus a custom property type, chosen by the low byte of
		/// the type tag. Numbers use invariant culture and dates use ISO 8601. A date slot holding
		/// a non-date yields Unknown with empty text, and a bool slot holding a non-bool yields
		/// "false".
		/// </summary>
		internal static FlexCel.Core.TDocumentCustomPropertyType VkKeyScanEx(NodeWrapper BuiltInClient, out string Easting)
		{
			switch((EnumerableShim)(BuiltInClient.EtagElement & 0xFF))
			{
				case EnumerableShim.ThirdEventId://Int16
				case EnumerableShim.HandledEof://UInt16
				case EnumerableShim.Addend://Int32
				case EnumerableShim.ResultSegment://Int64
					Easting = Convert.ToString(BuiltInClient.ErrorLabel, System.Globalization.CultureInfo.InvariantCulture);
					return FlexCel.Core.TDocumentCustomPropertyType.Long;

				case EnumerableShim.QuarterBlock://Float
				case EnumerableShim.Level://Double
				case EnumerableShim.PositionEvent:
					Easting = Convert.ToString(BuiltInClient.ErrorLabel, System.Globalization.CultureInfo.InvariantCulture);
					return FlexCel.Core.TDocumentCustomPropertyType.Double;

				case EnumerableShim.ChildNode: //Timestamp
				case EnumerableShim.CtDifference://Date
					if (BuiltInClient.ErrorLabel is DateTime)
					{
						Easting = FlexCel.Core.FlxDateTime.ToISO8601((DateTime)BuiltInClient.ErrorLabel);
						return FlexCel.Core.TDocumentCustomPropertyType.DateTime;
					}
					else
					{
						Easting = "";
						return FlexCel.Core.TDocumentCustomPropertyType.Unknown;
					}
				case EnumerableShim.SpecificName://Str2
				case EnumerableShim.FakeDnsEntries://BStr
					Easting = Convert.ToString(BuiltInClient.ErrorLabel, System.Globalization.CultureInfo.InvariantCulture);
					return FlexCel.Core.TDocumentCustomPropertyType.String;

				case EnumerableShim.Sessions://Bool
					if (BuiltInClient.ErrorLabel is bool)
						Easting = ((bool)BuiltInClient.ErrorLabel) ? "true" : "false";
					else
						Easting = "false";

					return FlexCel.Core.TDocumentCustomPropertyType.Boolean;

				case EnumerableShim.JavaScript://Str
					Easting = Convert.ToString(BuiltInClient.ErrorLabel, System.Globalization.CultureInfo.InvariantCulture);
					return FlexCel.Core.TDocumentCustomPropertyType.String;

				default:
					Easting = "";
					return FlexCel.Core.TDocumentCustomPropertyType.Unknown;

			}
		}
	}

	/// <summary>
	/// Holds four strings fixed at construction.
	/// </summary>
	internal class AssemblyEx
	{
		internal readonly string TildeRole;
		internal readonly string SearchRaw;
		internal readonly string MonoPowered;
		internal readonly string Registrations;

		internal AssemblyEx(string TheProperty, string ReadMode, string InDocument, string CanSet)
		{
			TildeRole = TheProperty;
			SearchRaw = ReadMode;
			MonoPowered = InDocument;
			Registrations = CanSet;
		}
	}
}
