/*
 * Holds one distinct string of the shared table: its content lives in a MetaWrapper, and a
 * reference count tracks how many users share the instance. WriteSection lays the string out in
 * record buffers, splits text, run and phonetic data across continuation records through
 * WithDialect, and stores the positions that the index record needs. CompareTo supplies the order
 * for sorted saves, while Equals and GetHashCode let the table find an equal instance. CModOpt
 * carries the index that FindKey and Close3 emit for cells.
 */
using System;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;

#pragma warning disable 1591 //Missing xmldoc comment
#pragma warning disable 419  // cref xml documentation comment for ambiguous reference

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Represents an immutable string in a ExcelFile. It's meant to save memory when a lot of cells have the same string.
	/// </summary>
	internal sealed class OAuthReporting: StringCoda, IComparable
	{
		private int RefCount;
		private readonly MetaWrapper PublicField;

		public MetaWrapper Severity
		{
			get {return PublicField;}
		}
		/// <summary>
		/// These locate this string's length field in the stream and within its record; they are
		/// set only when WriteSection has a stream.
		/// </summary>
		internal long SystemAssembly;
		internal ushort LastPoint;
		internal uint CModOpt; //Used during serialization. Not safe to use this field in any other situation!

		internal void ResolveView()
		{
			//This method isn't thread safe... We should run it only from the writer thread.
			RefCount++;
		}

		internal void IsWindow()
		{
			//This method isn't thread safe... We should run it only from the writer thread.
			RefCount--;
		}

		internal int UrlPrefix
		{
			get 
			{
				return RefCount;
			}
		}

		internal OAuthReporting(ref LayerManager Battery, ref int ColorOutLow)
		{
			PublicField = new MetaWrapper(TaskCheckpoint.SessionAware, ref Battery, ref ColorOutLow);
		}

		internal OAuthReporting(string IndentCaseBody, TRTFRun[] MessageFactory, bool DataSubtype)
		{
			PublicField = new MetaWrapper(TaskCheckpoint.SessionAware, IndentCaseBody, MessageFactory, DataSubtype);
		}

		/// <summary>
		/// With a stream, this writes the filled buffer as one record, takes the new stream
		/// position as the next record's start, sets the next type in bytes 0-1 and zeroes byte 4,
		/// which becomes the option byte of continued text. In all cases, the flushed size is added
		/// to RequestToken and writing resumes at 4, after the header.
		/// </summary>
		private static void WithDialect(ProductsModule NumberOfHits, byte[] OffsetTable, ref int OnFirstWrite, ref long ObjectsLoaded, ref long RequestToken)
		{
			if (NumberOfHits !=null)
			{
				KeyProcessor.FindFieldInfo(OffsetTable, 2, OnFirstWrite - 4);
				NumberOfHits.MiDarkBlue((ushort)(OffsetTable[0] + (OffsetTable[1] << 8)), (ushort)(OffsetTable[2] + (OffsetTable[3] << 8)));
				NumberOfHits.FromStringTest(OffsetTable, 4, OnFirstWrite - 4);
				ObjectsLoaded = NumberOfHits.SomeInt;
				KeyProcessor.FindFieldInfo(OffsetTable, 0, 60);
				OffsetTable[0 + 4] = 0;
				OffsetTable[1 + 4] = 0;
			}
            
			RequestToken += OnFirstWrite;
			OnFirstWrite = 4;
		}

		private static void IsDefaultValue(byte[] IsVariadic, ProductsModule PartitionKey, byte[] IsUnique, ref int IsInNativeCode, ref long ExplicitWidth, ref long MetadataType)
		{
			int n = 0;
			while (n < IsVariadic.Length)
			{
				// Copies only whole 4-byte units: with 10 bytes free and 12 to copy, 8 go now, the
				// buffer is flushed, and the last 4 follow.
				int Available32Bits = ((IsUnique.Length - IsInNativeCode) / 4) * 4;
				int CopyLength = Math.Min(IsVariadic.Length - n, Available32Bits); //align buffer to a 4 byte boundary.
				System.Array.Copy(IsVariadic, n, IsUnique, IsInNativeCode, CopyLength);
				IsInNativeCode += CopyLength;
				n += CopyLength;

				if (n < IsVariadic.Length) WithDialect(PartitionKey, IsUnique, ref IsInNativeCode, ref ExplicitWidth, ref MetadataType);	
			}
		}

		//WriteSection must save it's stuff in 40 bytes or less, as there should be enough room for this section.
		internal void WriteSection(ProductsModule BaseString, byte[] InvalidDSig, ref int TimeStamp, ref long PublicProperty, ref long NuSpec)
		{
			// Flushing below 32 free bytes keeps the header fields, at most 9 bytes, in one
			// record.
			int FreeBuffer = InvalidDSig.Length - TimeStamp; 
			if (FreeBuffer < 32)  //Preallocate some space in the write buffer between section and section.
			{
				WithDialect(BaseString, InvalidDSig, ref TimeStamp, ref PublicProperty, ref NuSpec);
				FreeBuffer = InvalidDSig.Length - TimeStamp;
			}
            
			if (BaseString != null)
			{
				// SomeInt is still the current record's start: position 12 in a record at 1000
				// gives 1012 and 12.
				SystemAssembly = BaseString.SomeInt + TimeStamp;
				LastPoint = (ushort)(SystemAssembly - PublicProperty);
			}

			int TextLength = PublicField.NoLocal.Length;

			if (TextLength < 0 || TextLength > 32767) 
				RESTCommand.GetSubSystem(XlsErr.ErrStringTooLong, PublicField.NoLocal, 32767);

			// Without a stream, fields are skipped but positions still advance, so sizes match a
			// real write.
			if (BaseString != null) KeyProcessor.FindFieldInfo(InvalidDSig, TimeStamp, TextLength); 
			TimeStamp += 2;

			int FlagPos = TimeStamp;
			InvalidDSig[TimeStamp] = PublicField.SetCookie;
			TimeStamp++;
			if (PublicField.LevelOrdinal) 
			{
				// Each run takes 4 bytes.
				if (BaseString != null) KeyProcessor.FindFieldInfo(InvalidDSig, TimeStamp, PublicField.Standard.Length >> 2);  
				TimeStamp += 2;
			}
			if (PublicField.SpaRoom14) 
			{
				if (BaseString != null) KeyProcessor.TestBlobSAS(InvalidDSig, TimeStamp, PublicField.Attempts.Length);  
				TimeStamp += 4;
			}
            
			int n = 0;
			while (n < TextLength)
			{
				FreeBuffer = InvalidDSig.Length - TimeStamp;
				int AvailableBytes = Math.Min(TextLength - n, FreeBuffer);
				// These are the characters that fit at one byte each and at two bytes each, so no
				// character is ever split.
				int AvailableChars = Math.Min(TextLength - n, FreeBuffer / 2);
                
				// When AdjustSubject is 1, the scan is skipped and the one-byte branch is always
				// taken.
				if (PublicField.AdjustSubject != 1)
				{
					//Search for an unicode char in what's left of the string.
					for (int i = 0; i < AvailableBytes; i++)
					{
						if (PublicField.NoLocal[n + i] > 0xff)
						{
							AvailableBytes = i;
							break;
						}
					}
				}

				// With 10 bytes free, ASCII text sends 10 characters as bytes; if the fourth
				// character is above 0xff, only 3 would fit, so 5 go as pairs. Bit 0 of the option
				// byte records the form.
				if (AvailableBytes >= AvailableChars) //Require that unicode are not split between segments.
				{
					InvalidDSig[FlagPos] &= unchecked((byte)~0x01);
					if (BaseString != null)
					{
						for (int i = 0; i < AvailableBytes; i++)
						{
							InvalidDSig[TimeStamp] = (byte)PublicField.NoLocal[n + i];
							TimeStamp++;
						}
					}
					else TimeStamp += AvailableBytes;

					n += AvailableBytes;

					if (n < TextLength) //there's more string to write
					{
						// The continuation record starts with its own option byte.
						WithDialect(BaseString, InvalidDSig, ref TimeStamp, ref PublicProperty, ref NuSpec);
						FlagPos = TimeStamp;
						TimeStamp++;
					}
				}
				else
				{
					InvalidDSig[FlagPos] |= 1;
					if (BaseString != null)
					{
						for (int i = 0; i < AvailableChars; i++)
						{
							KeyProcessor.FindFieldInfo(InvalidDSig, TimeStamp, PublicField.NoLocal[n + i]);
							TimeStamp += 2;
						}
					}
					else TimeStamp += AvailableChars * 2;

					n += AvailableChars;
                    
					if (n < TextLength) //there's more string to write
					{
						WithDialect(BaseString, InvalidDSig, ref TimeStamp, ref PublicProperty, ref NuSpec);
						FlagPos = TimeStamp;
						TimeStamp++;
					}
				}
				
			}

			//format runs
			if (PublicField.LevelOrdinal) IsDefaultValue(PublicField.Standard, BaseString, InvalidDSig, ref TimeStamp, ref PublicProperty, ref NuSpec);

			//Asian phonetics
			if (PublicField.SpaRoom14) IsDefaultValue(PublicField.Attempts, BaseString, InvalidDSig, ref TimeStamp, ref PublicProperty, ref NuSpec);
		}

		/// <summary>
		/// Any object that is not an OAuthReporting, null included, compares as greater than this
		/// instance.
		/// </summary>
		public int CompareTo(object ParameterCount)
		{
			OAuthReporting A = ParameterCount as OAuthReporting;
			if (A == null) return -1;

			int Result = PublicField.SetCookie.CompareTo(A.PublicField.SetCookie);
			if (Result != 0) return Result;

			Result = string.Compare(PublicField.NoLocal, A.PublicField.NoLocal, StringComparison.CurrentCulture);
			if (Result != 0) return Result;

			Result = KeyProcessor.EnumFields(PublicField.Standard, A.PublicField.Standard);
			if (Result != 0) return Result;

			Result = KeyProcessor.EnumFields(PublicField.Attempts, A.PublicField.Attempts);
			if (Result != 0) return Result;

			return 0;            
		}

		/// <summary>
		/// The shared table's deduplication relies on this equality and on the matching hash.
		/// </summary>
		public override bool Equals(object IndentChar)
		{
			OAuthReporting Other = IndentChar as OAuthReporting;
			if (Other == null) return false;
			return PublicField.Equals(Other.PublicField);
		}

		public override int GetHashCode()
		{
			return PublicField.GetHashCode();
		}

		internal override int SizeOnDisk 
		{
			get 
			{
				return 253;
			}
		}
		/// <summary>
		/// Writes the index assigned by GetTriggerKeys, so numbering must precede saving cells.
		/// </summary>
		internal override void FindKey(ProductsModule Arbiters, DockToolButton Collation, int ExampleText)
		{
			Arbiters.AssetRewrite(CModOpt);
		}

		internal override byte NameContains()
		{
			return 4;
		}

		internal override void BatchInsertAPM(TextAnalysis SeatTypeId, int FirstSegment, CaptureNetwork HasGetHashCode)
		{
			TestRed(SeatTypeId, FirstSegment, PublicField.NoLocal, HasGetHashCode);
		}

		/// <summary>
		/// Null becomes empty, and the text is cut to 255 characters.
		/// </summary>
		internal static void TestRed(TextAnalysis CssResponse, int CurrentExtents, string InvalidEmail, CaptureNetwork AssemblyId)
		{
			if (InvalidEmail == null) InvalidEmail = string.Empty;
			if (InvalidEmail.Length > 255) InvalidEmail = InvalidEmail.Substring(0, 255);
			CssResponse.Compatible(InvalidEmail);
		}
		/// <summary>
		/// Like FindKey, this depends on the numbering from GetTriggerKeys.
		/// </summary>
		internal override void Close3(DummyTypes ILStart, int YieldToken, SeatTypeName HasUsers, FetchResponse ReleaseNotes)
		{
			ILStart.SendPhone("t", "s");
			ILStart.TrySubscribe("v", CModOpt);
		}

		internal override int Described()
		{
			return 4 + base.Described();
		}

		/// <summary>
		/// Shares this instance rather than copying it; GetTeamAdmins lowers the count again.
		/// </summary>
		protected override RopeTextSource RemoveInstance(MessageSender WelcomeAboard)
		{
			ResolveView();
			return this;
		}
		internal override void GetTeamAdmins()
		{
			IsWindow();
			base.GetTeamAdmins();
		}

		/// <summary>
		/// Returns a TRichString only when run data is present.
		/// </summary>
		internal override object GetSafeField(SystemAccount IsLiteral, ref MvxSettings DatetimeV2)
		{
			return PublicField.Standard != null && PublicField.Standard.Length > 0 ? new TRichString(PublicField.NoLocal, PublicField.Standard, IsLiteral.Negotiate.String3) : PublicField.NoLocal;
		}


		/// <summary>
		/// Returns 0 for null or empty text and 1 otherwise.
		/// </summary>
		internal override double TestLinqWhere(out TCellType NewReference, out TFlxFormulaErrorValue DataType)
		{
			NewReference = TCellType.String;
			DataType = (TFlxFormulaErrorValue)0xff;
			return string.IsNullOrEmpty(PublicField.NoLocal) ? 0.0 : 1.0;
		}
	}
}
