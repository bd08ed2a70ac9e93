/*
 * Holds one string, parsed from a record or built from text and runs, and writes it out in chunked
 * records. GetFdgRules lays the string into a caller-owned buffer and calls ForWriter to flush a
 * full buffer and start a new chunk. When a writer is present, it also records where the string
 * landed. With a null writer, the same pass only advances positions and sums totalSize. A
 * reference count, raised by BuildList and lowered by GetPoints4, tracks how many users share the
 * instance, and cell output writes ThreadBound instead of the text.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal sealed class XshdRuleSet : LocalSym, IComparable 
	{
		/// <summary>
		/// Number of current holders. CtorNullType adds one, ReadBinary removes one, and Accepts
		/// reads it.
		/// </summary>
		int refCount;
        private readonly TypeSearchMode str;

		internal XshdRuleSet(ref WebApiConfig record, ref int pos)
		{
			str = new TypeSearchMode(ToolBoxPad.TooBig, ref record, ref pos);
		}

		internal XshdRuleSet(string text, TRTFRun[] runs, bool forceWide)
		{
			str = new TypeSearchMode(ToolBoxPad.TooBig, text, runs, forceWide);
		}

        public TypeSearchMode CurrentPage
		{
			get { return str;}
		}

		/// <summary>
		/// ResolverType and CatchScope are set by GetFdgRules only when a writer is present.
		/// </summary>
		internal long ResolverType = 0;
		internal ushort CatchScope = 0;
		/// <summary>
		/// Value that both ScrollDown and ForKey write for the cell in place of the text.
		/// </summary>
		internal uint ThreadBound = 0;

		internal void CtorNullType()
		{
			refCount++;
		}

		internal void ReadBinary()
		{
			refCount--;
		}

		internal int Accepts
		{
			get
			{
				return refCount;
			}
		}            

		/// <summary>
		/// Flushes the current chunk. It stores pos - 4 as the 16-bit size at buffer[2], passes
		/// bytes 0-1 and 2-3 as two 16-bit header values, writes bytes 4 to pos, and sets the id
		/// bytes to 0x3C for the next chunk. Without a writer only totalSize grows; in both cases
		/// pos resets to 4, just past the header.
		/// </summary>
		private static void ForWriter(MongoUtils writer, byte[] buffer, ref int pos, ref long streamPos, ref long totalSize)
		{
			if (writer != null)
			{
				FlexCel.Core.Preferences.InsertAt(buffer, 2, pos - 4);
				writer.Diamond((UInt16)(((Int32)buffer[0]) + (((Int32)buffer[1]) << 8)), (UInt16)(((Int32)buffer[2]) +  (((Int32)buffer[3]) << 8)));
				writer.CalculateSize(buffer, 4, pos - 4);
				streamPos = writer.MemberContext;
				FlexCel.Core.Preferences.InsertAt(buffer, 0, 0x3C);
				buffer[4] = 0;
				buffer[5] = 0;
			}
			totalSize += pos;
			pos = 4;
		}

        private static void GetBounds(byte[] data, MongoUtils writer, byte[] buffer, ref int pos, ref long streamPos, ref long totalSize)
		{
			int done = 0;
			while (done < data.Length)
			{
				// Room is rounded down to a multiple of 4. For example, 10 free bytes give room 8,
				// so 12 data bytes go out as 8, a flush, then 4.
				int room = ((buffer.Length - pos) / 4) * 4;
				
				//We want to be sure we arent splitting a Sst in the middle of the unicode value
				//or lie about the number of runs
				int chunk = Math.Min(data.Length - done, room); 
				Array.Copy(data, done, buffer, pos, chunk);
				pos += chunk;
				done += chunk;
				if (done < data.Length)
				{
					ForWriter(writer, buffer, ref pos, ref streamPos, ref totalSize);
				}
			}
		}
        
		/// <summary>
		/// Writes length, options, optional run count and extra length, then characters, runs and
		/// extra bytes, flushing through ForWriter whenever the buffer fills.
		/// </summary>
		internal void GetFdgRules(MongoUtils writer, byte[] buffer, ref int pos, ref long streamPos, ref long totalSize)
		{
			int available = buffer.Length - pos;
			// With fewer than 32 free bytes it flushes first, so the header of at most 9 bytes and
			// the first characters share a chunk.
			if (available < 4 + 28)
			{
				ForWriter(writer, buffer, ref pos, ref streamPos, ref totalSize);
				available = buffer.Length - pos;
			}
			if (writer != null)
			{
				// ResolverType is the absolute start of the string; CatchScope is its distance
				// from streamPos, the position saved at the last flush, cut to 16 bits.
				ResolverType = pos + writer.MemberContext;
				CatchScope = (ushort)(ResolverType - streamPos);
			}

			int len = str.CompletionData.Length;
			if (len < 0 || len > 32767)
				XlsMessages.ThrowException(XlsErr.ErrStringTooLong, str.CompletionData, 32767);

			if (writer != null) FlexCel.Core.Preferences.InsertAt(buffer, pos, len);
			pos += 2;
			// Remembers the options byte so bit 0 can be changed for each chunk.
			int optionsPos = pos;
			buffer[pos] = str.Verify;
			pos++;

			if (str.Int64N)
			{
				// Sessionless holds 4 bytes per run, so its length shifted right by 2 is the run
				// count.
				if (writer != null) FlexCel.Core.Preferences.InsertAt(buffer, pos, str.Sessionless.Length >> 2);
				pos += 2 ;
			}

			if (str.NewSaltLength)
			{
				if (writer != null) FlexCel.Core.Preferences.EnforceMerge(buffer, pos, str.StubFullUrl.Length);
				pos += 4;
			}

			int charPos = 0;
			while (charPos < len)
			{
				// Each pass fits as many characters as the free space allows. With 10 free bytes
				// and 8 characters left, byteChars 8 beats wideChars 5. If the third character is
				// above 0xFF, byteChars drops to 2 and 5 wide characters are written instead.
				available = buffer.Length - pos;
				int byteChars = Math.Min(len - charPos, available);
                
				int wideChars = Math.Min(len - charPos, available / 2);
				// In Compressed mode the scan is skipped, so byteChars is never below wideChars
				// and every chunk takes the 1-byte branch.
				if (str.WriteState != StringMode.Compressed)
				{
					for (int k = 0; k < byteChars; k++)
					{
						if (str.CompletionData[charPos + k] > 0xFF)
						{
							byteChars = k;
							break;
						}
					}
				}
				if (byteChars >= wideChars)
				{
					// Clears bit 0 to mark this chunk as 1-byte characters; the other branch sets
					// it for 2-byte characters.
					buffer[optionsPos] &= unchecked((1 << 0) ^ 0xff);
					if (writer != null)
					{
						for (int idx = 0; idx < byteChars; idx++)
						{
							buffer[pos++] = (byte)str.CompletionData[charPos + idx];
						}
					}
					else pos += byteChars;

					charPos += byteChars;
					if (charPos < len)
					{
						// A continued chunk gets its own options byte at the reset pos, just after
						// the header.
						ForWriter(writer, buffer, ref pos, ref streamPos, ref totalSize);
						optionsPos = pos;
						pos++;
					}
				}
				else
				{
					buffer[optionsPos] |= (1 << 0);

					if (writer != null)
					{
						for (int idx = 0; idx < wideChars; idx++)
						{
							FlexCel.Core.Preferences.InsertAt(buffer, pos, str.CompletionData[charPos + idx]);
							pos += 2;
						}
					}
					else pos += wideChars * 2;

					charPos += wideChars;
					if (charPos < len)
					{
						ForWriter(writer, buffer, ref pos, ref streamPos, ref totalSize);
						optionsPos = pos;
						pos++;
					}
				}
			}
			// Run bytes and extra bytes follow the text, and GetBounds splits them only at 4-byte
			// boundaries.
			if (str.Int64N)
			{
				GetBounds(str.Sessionless, writer, buffer, ref pos, ref streamPos, ref totalSize);
			}
			if (str.NewSaltLength)
			{
				GetBounds(str.StubFullUrl, writer, buffer, ref pos, ref streamPos, ref totalSize);
			}
		}

		/// <summary>
		/// Orders by options byte, then ordinal text, then run bytes, then extra bytes. Any object
		/// that is not an XshdRuleSet gives -1.
		/// </summary>
		public int CompareTo(object obj)
		{
			XshdRuleSet a = obj as XshdRuleSet;
			if (a == null) return -1;

			int r = str.Verify.CompareTo(a.str.Verify);
			if (r != 0) return r;

			r = String.Compare(str.CompletionData, a.str.CompletionData, StringComparison.Ordinal);
			if (r != 0) return r;

			r = FlexCel.Core.Preferences.IsValidName(str.Sessionless, a.str.Sessionless);
			if (r != 0) return r;

			r = FlexCel.Core.Preferences.IsValidName(str.StubFullUrl, a.str.StubFullUrl);
			if (r != 0) return r;

			return 0;
		}

		public override bool Equals(object obj)
		{
			XshdRuleSet other = obj as XshdRuleSet;
			if (other == null) return false;
            
			return (str.Equals(other.str));
		}

		public override int GetHashCode()
		{
			return (str.GetHashCode());
		}

		#region Overrides

		internal override int CuisinesGerman
		{
			get
			{
				return 253;
			}
		}

		internal override void ScrollDown(MongoUtils writer, CV_PMFR32_NVMA anchor, int anchorMime)
		{
			writer.ReadResources(ThreadBound);
		}

		internal override byte ReducedFrom()
		{
			return 4;
		}

        internal override void ParseDecimal(MedianData streamWriter, int hdrBmp, Router1 dateProperty)
		{
			CreateWikiPage(streamWriter, hdrBmp, str.CompletionData, dateProperty);
		}

		internal static void CreateWikiPage(MedianData writer, int userCultureStructure, string descriptorValue, Router1 dateProperty)
		{
			if (descriptorValue == null) descriptorValue = "";

			// Null becomes empty, and the text is cut to 255 characters before SplitName.
			if (descriptorValue.Length > 255) descriptorValue = descriptorValue.Substring(0, 255);

			writer.SplitName(descriptorValue);
		}
        
		internal override void ForKey(Repeat msg, int exceptionMessage, Placemark paramsRegistry, ConsoleTable connectionStringMap)
        {
            msg.ExitSilent("t", "s");
            msg.NameForType("v", ThreadBound);
        }

        internal override int LengthWorks()
		{
			return 4 + base.LengthWorks();
		}

        /// <summary>
        /// Returns this same instance with one more reference instead of a copy; GetPoints4 takes
        /// the reference back.
        /// </summary>
        protected override LogOnModel BuildList(CoreTick n)
		{
			CtorNullType();
			return this;
		}

		internal override void GetPoints4()
		{
			ReadBinary();
			base.GetPoints4();
		}

        internal override object TestSetMaxSize(MockSocket ok, ref ResourceLoader qq)
		{
			// Non-empty run bytes give a TRichString; otherwise the plain text is returned.
			if (str.Sessionless != null && str.Sessionless.Length > 0)
				return new TRichString(str.CompletionData, str.Sessionless, ok.ValueIUser.Participant);
			else
				return str.CompletionData;
		}

        internal override double JobContinue(out TCellType TCellType, out TFlxFormulaErrorValue fe)
		{
			TCellType = TCellType.String;
			fe = TFlxFormulaErrorValue.ErrNA;
			// Gives 0 for null or empty text and 1 otherwise.
			return String.IsNullOrEmpty(str.CompletionData) ? 0 : 1;
		}

		#endregion
	}
}
