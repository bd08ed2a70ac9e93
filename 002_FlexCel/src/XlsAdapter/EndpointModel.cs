/*
 * Holds one string-table entry: text with format data held in a BatchSample, a use count, and the
 * index and positions it gets when the table is saved. MapConstructor writes the entry into a
 * shared record buffer, splitting characters and trailing byte arrays across records through
 * DeleteTemplate when space runs out; a null writer turns the same code into a size count.
 * CompareTo gives the strict save order, while Equals and GetHashCode defer to the BatchSample so
 * equal entries share one dictionary key.
 */
using System;
    using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Stores a string with its format
	///</summary>	
	internal sealed class EndpointModel
		: OPWrapper1, IComparable
	{
		#region Private Members
		/// <summary>
		/// Use count, raised by IsTimeIncluded and SetPluralizer and lowered by TryReadString and
		/// ComposeEmail; DeletesEntity.IsShiftPressed drops entries at zero or below.
		/// </summary>
		private int Filetype;
		private readonly BatchSample SettingMatcher;
		/// <summary>
		/// Set only in a real write: PausedReason is the writer's PropertyA plus the entry's buffer
		/// position, and FirstOrder is its distance from the start of the current record;
		/// CreateForSpan writes both for sampled entries.
		/// </summary>
		internal long PausedReason;
		internal ushort FirstOrder;
		/// <summary>
		/// Index from DeletesEntity.AsSingleton, written as the cell value by GetProfile and
		/// FireIn; it stays 0 until the table is numbered.
		/// </summary>
		internal uint WriteFloat;
		#endregion

		public BatchSample IsReusable
		{
			get
			{
				return SettingMatcher;
			}
		}

		internal void IsTimeIncluded()
		{
			Filetype++;
		}

		internal void TryReadString()
		{
			Filetype--;
		}

		internal int UnsavedValue
		{
			get
			{
				return Filetype;
			}
		}

		#region Execute

		internal EndpointModel(ref OAuthToken CanAccept, ref int HttpForbidden)
		{
			SettingMatcher = new BatchSample(PdbScope.VboxInputSpin, ref CanAccept, ref HttpForbidden);			
		}

		internal EndpointModel(string CalculatedSize, TRTFRun[] IsPartialOnly, bool Recipients)
		{
			SettingMatcher = new BatchSample(PdbScope.VboxInputSpin, CalculatedSize, IsPartialOnly, Recipients);
		}
		#endregion

		#region Save
        /// <summary>
        /// Flushes the buffer: writes the body length, header and body, and takes the writer
        /// position as the new record start; following records use code 60, and bytes 4 and 5 are
        /// zeroed so a flag byte later placed at 4 starts clear.
        /// </summary>
        private static void DeleteTemplate(MessageOpcode OpCounters, byte[] WrappedTarget, ref int LifetimeEvent, ref long MetaReadRole, ref long LabelWidth)
		{
            if (OpCounters != null)
			{
				FlexCel.Core.ByteArrayOps.SetUInt16(WrappedTarget, 2, LifetimeEvent - 4);
				OpCounters.CharTest1((ushort)(WrappedTarget[0] + (WrappedTarget[1] << 8)), (ushort)(WrappedTarget[2] + (WrappedTarget[3] << 8)));
				OpCounters.SetExpandedSql(WrappedTarget, 4, LifetimeEvent - 4);
				MetaReadRole = OpCounters.PropertyA;
				FlexCel.Core.ByteArrayOps.SetUInt16(WrappedTarget, 0, 60);
				WrappedTarget[4] = 0;
				WrappedTarget[5] = 0;
			}
			// Runs with or without a writer: LabelWidth sums each flushed record's size, and pos
			// restarts after the header; e.g. flushing at pos 8200 adds 8200 and announces a body
			// of 8196.
			LabelWidth += LifetimeEvent;
			LifetimeEvent = 4;
		}

        private static void TestQuartz558(byte[] RawContent, MessageOpcode FirstInWins, byte[] NeedDetail, ref int IsApproved, ref long OsVersion, ref long Clustered)
		{
			int offs = 0; 
			while (offs < RawContent.Length)
			{
				// Free space is rounded down to a multiple of 4 to keep splits on 4-byte
				// boundaries; e.g. 10 free bytes copy 8, while under 4 copy none and only flush.
				int wk = ((NeedDetail.Length - IsApproved) / 4) * 4;
				int Length = Math.Min(RawContent.Length - offs, wk);
				Array.Copy(RawContent, offs, NeedDetail, IsApproved, Length);
				IsApproved += Length;
				offs += Length;

				if( offs < RawContent.Length)
				{
					DeleteTemplate(FirstInWins, NeedDetail, ref IsApproved, ref OsVersion, ref Clustered);
				}
			}
			
		}

        internal void MapConstructor(MessageOpcode Members, byte[] Address1, ref int BufferState, ref long FinalValue, ref long Collation)
		{
            int LeftSize = Address1.Length - BufferState;
			if (LeftSize < 32) //just in case we have QuotePrefix, type, lenght and a big string we preffer to continue in the next record.
			{
				DeleteTemplate(Members, Address1, ref BufferState, ref FinalValue, ref Collation);
				LeftSize = Address1.Length - BufferState;
			}

			if (Members != null) 
			{
				PausedReason = Members.PropertyA + BufferState;
				FirstOrder = (ushort)(PausedReason - FinalValue);
			}

			int Length = SettingMatcher.FixedValue.Length;
			if (Length < 0 || Length > 32767)
			{
				XlsMessages.ThrowException(XlsErr.ErrStringTooLong, SettingMatcher.FixedValue, 32767);
			}

			if (Members != null) 
			{
				FlexCel.Core.ByteArrayOps.SetUInt16(Address1, BufferState, (ushort)Length);
			}
			BufferState += 2;
			
			// Flag byte whose bit 0 tells 8-bit from 16-bit characters for the part that follows;
			// each continuation gets a new one.
			int controlPos = BufferState;

			Address1[BufferState] = SettingMatcher.LogsEnabled;
			BufferState++;

            if (SettingMatcher.CustomerId)
            {
                // ReqStream's length is stored in 4-byte units; the array itself follows the
                // characters.
                if (Members != null) FlexCel.Core.ByteArrayOps.SetUInt16(Address1, BufferState, (SettingMatcher.ReqStream.Length >> 2));
                BufferState += 2;
            }
		
            if (SettingMatcher.Morning)
            {
                if (Members != null) FlexCel.Core.ByteArrayOps.SetUInt32(Address1, BufferState, SettingMatcher.MethodType.Length);
                BufferState += 4;
            }		
				
			int offs = 0;
			while (offs < Length)
			{
				LeftSize = Address1.Length - BufferState;
				int writableChars = Math.Min(Length - offs, LeftSize);  //how many chars we can write at a time in the current record.
				int writableCharsUnicode = Math.Min(Length - offs, LeftSize / 2);  //how many chars we can write at a time in the current record.
				
				// Unless HttpCache is 1, the 8-bit count stops before the first char above 0xFF.
				if (SettingMatcher.HttpCache != 1)
				{
					for(int i = 0; i< writableChars; i++)
					{
						if (SettingMatcher.FixedValue[offs + i] > 0xff)
						{							
							writableChars = i;						
							break;
						}
					}
				}
				// E.g. with 100 free bytes and 300 chars left, 8-bit fits 100 against 50 as
				// 16-bit; a char above 0xFF at index 10 cuts 8-bit to 10, so 50 chars go as
				// 16-bit.
				if (writableChars >= writableCharsUnicode)   //we can write this as 8 bit AND it doesn't fit the current record as unicode, so get the best option.
				{
					Address1[controlPos] &= 0xFE;
					if (Members != null) 
						for (int i = 0; i < writableChars; i++)
						{
							Address1[BufferState] = (byte)SettingMatcher.FixedValue[offs + i];
							BufferState ++;
						}
					else BufferState += writableChars;

					offs += writableChars;
					// With characters left, flush and open a new flag byte at the start of the
					// next body, whose width the next pass chooses afresh.
					if (offs < Length) 
					{
						DeleteTemplate(Members, Address1, ref BufferState, ref FinalValue, ref Collation);
						controlPos = BufferState;
						BufferState++;
					}
				}
				else
				{
					Address1[controlPos] |= 1;

					if (Members != null) 
						for (int i = 0; i < writableCharsUnicode; i++)
						{
							FlexCel.Core.ByteArrayOps.SetUInt16(Address1, BufferState, (ushort)(SettingMatcher.FixedValue[offs + i]));
							BufferState += 2;
						}
					else BufferState += writableCharsUnicode * 2;
				
					offs += writableCharsUnicode;
					if (offs < Length)
					{
						DeleteTemplate(Members, Address1, ref BufferState, ref FinalValue, ref Collation);
						controlPos = BufferState;
						BufferState++;
					}
				}
			}

            // Trailing arrays come after all characters and are split by TestQuartz558.
            if (SettingMatcher.CustomerId) TestQuartz558(SettingMatcher.ReqStream, Members, Address1, ref BufferState, ref FinalValue, ref Collation);

            if (SettingMatcher.Morning) TestQuartz558(SettingMatcher.MethodType, Members, Address1, ref BufferState, ref FinalValue, ref Collation);
		}
		#endregion

		#region IComparable
		public int CompareTo(object FavoriteCheese)
		{
			EndpointModel BaseCollection = FavoriteCheese as EndpointModel;
			if (BaseCollection == null) return -1;

			// Orders by flag byte, then ordinal text, then ReqStream bytes, then MethodType bytes;
			// a non-entry argument makes this entry sort first.
			int c = SettingMatcher.LogsEnabled.CompareTo(BaseCollection.SettingMatcher.LogsEnabled);
			if (c != 0) return c;

			c = string.Compare(SettingMatcher.FixedValue, BaseCollection.SettingMatcher.FixedValue, StringComparison.Ordinal);
			if (c != 0) return c;
            c = FlexCel.Core.ByteArrayOps.CompareBytes(SettingMatcher.ReqStream, BaseCollection.SettingMatcher.ReqStream);
			if (c != 0) return c;

            c = FlexCel.Core.ByteArrayOps.CompareBytes(SettingMatcher.MethodType, BaseCollection.SettingMatcher.MethodType);
			if (c != 0) return c;

			return 0;
		}
		#endregion

		#region IEquatable<FormatString> Members
		public override bool Equals(object Iterators)
		{
            EndpointModel BaseCollection = Iterators as EndpointModel;
			if (BaseCollection == null) return false;

			return SettingMatcher.Equals(BaseCollection.SettingMatcher);
		}
		#endregion

		#region Overrides
		public override int GetHashCode()
		{
			return SettingMatcher.GetHashCode();
		}
		#endregion
		#region Overrides of OPWrapper1
		internal override int InterfaceName
		{
			get { return 253; }
		}

		internal override void GetProfile(MessageOpcode KeepFileOpen, AMapEntry InnerContent, int Profile)
		{
			// Writes the table index rather than the text, so AsSingleton must have numbered the
			// entry first.
			KeepFileOpen.BeginInvoke(WriteFloat);
		}

		internal override byte AddTab()
		{
			return 4;
		}

		internal override void FindAssemblies(DailyCalendar Threads, int InternalId, AttributeBlock LogUserName)
		{
			TaggedWarning(Threads, InternalId, SettingMatcher.FixedValue, LogUserName);
		}

		internal static void TaggedWarning(DailyCalendar CommandName, int XmlSerializer, string DefaultTitle, AttributeBlock IncludeMdc)
		{
			// Null becomes empty, and text over 255 chars is cut to its first 255; e.g. a 300-char
			// string passes 255.
			if (DefaultTitle == null) DefaultTitle = string.Empty;
			if (DefaultTitle.Length > 255) 
			{
				DefaultTitle = DefaultTitle.Substring(0, 255);
			}
			CommandName.TestPlugins(DefaultTitle);
		}

	
		internal override void FireIn(ViewRenderer MapValue, int LogPath, XrdsPublisher NewEventStatus, BlobHeapBuffer EncodedValue)
		{
			MapValue.RewindStream("t", "s");
			MapValue.SetTextEffects("v", WriteFloat);
		}

		internal override int GetTsiToken()
		{
			return 4 + base.GetTsiToken();
		}

		protected override ItemsSample SetPluralizer(CreateBug Attempts)
		{
			// Returns this instead of a copy, so all holders share one entry; the count rises here
			// and falls in ComposeEmail.
			IsTimeIncluded();
			return this;
		}

		internal override void ComposeEmail()
		{
			TryReadString();
			base.ComposeEmail();
		}

		internal override object VisitRuleSet(ShellService PaddingBottom, ref BotServices AuthorCountry)
		{
            if (SettingMatcher.ReqStream != null && SettingMatcher.ReqStream.Length != 0) return new TRichString(SettingMatcher.FixedValue, SettingMatcher.ReqStream, PaddingBottom.EncodeMessage.IsUnique);
			return SettingMatcher.FixedValue;
		}

		internal override double CheckExists(out TCellType IsDeclared, out TFlxFormulaErrorValue Member5)
		{
			IsDeclared = TCellType.String;
			Member5 = TFlxFormulaErrorValue.ErrNA;
			return string.IsNullOrEmpty(SettingMatcher.FixedValue) ? 0 : 1;
		}

		#endregion
	}
}
