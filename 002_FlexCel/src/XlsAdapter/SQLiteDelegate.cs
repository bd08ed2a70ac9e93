/*
 * Groups optional worksheet records and a range list, and sizes and writes them in matching pairs.
 * SQLiteDelegate holds the records: TranslateCount with SaveModule, CalendarExists with
 * IdentitySingle, and CollectText with ForceSync each apply the same presence tests. This lets
 * each size equal the bytes later written. The record classes wrap a byte buffer read and written
 * at fixed offsets through GenericEnum and IsTable. TYPTYPE.CreateResult picks the record class
 * from a byte in the raw data.
 */
#pragma warning disable 1591

using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Defines an instance of the SQLite delegate
	/// </summary>
	internal class SQLiteDelegate
	{
		/// <summary>
		/// Written only when non-null and IsEnabled, a test repeated in both size methods and both
		/// writers that handle it.
		/// </summary>
		internal EmbossEffect LowerBounds = null;
		internal CurvesData JsonMetadata2 = null;
		internal DataBuilder VimBufferImpl = null;
		internal LookupTable AlreadyUsed = null;
		internal ValueConverter FlagSealed = null;
		/// <summary>
		/// The constructor always creates this list, and CollectText and ForceSync index it without
		/// a null check.
		/// </summary>
		internal TProtectedRangeList MaxFileAge;

		internal SQLiteDelegate()
		{
			MaxFileAge = new TProtectedRangeList();
		}

		/// <summary>
		/// The five record fields are dropped, but the list instance is kept and only has
		/// GetSerializer called on it.
		/// </summary>
		internal void SubscribeCore()
		{
			LowerBounds = null;
			JsonMetadata2 = null;
			VimBufferImpl = null;
			AlreadyUsed = null;
			FlagSealed = null;
			MaxFileAge.GetSerializer();
		}

		/// <summary>
		/// A null source yields a fresh instance with a new list; otherwise each record goes
		/// through CopyOrNull with the shared context, so null fields stay null.
		/// </summary>
		internal static SQLiteDelegate PushToken(SQLiteDelegate source, TCopyContext context)
		{
			SQLiteDelegate result = new SQLiteDelegate();

			if (source != null)
			{
				result.LowerBounds = (EmbossEffect)TBaseRecord.CopyOrNull(source.LowerBounds, context);
				result.JsonMetadata2 = (CurvesData)TBaseRecord.CopyOrNull(source.JsonMetadata2, context);
				result.VimBufferImpl = (DataBuilder)TBaseRecord.CopyOrNull(source.VimBufferImpl, context);
				result.AlreadyUsed = (LookupTable)TBaseRecord.CopyOrNull(source.AlreadyUsed, context);
				result.FlagSealed = (ValueConverter)TBaseRecord.CopyOrNull(source.FlagSealed, context);
				result.MaxFileAge = source.MaxFileAge.SerializeList();
			}

			return result;
		}


		/// <summary>
		/// Sums exactly what SaveModule writes under the same conditions; for example, LowerBounds
		/// enabled (6) plus JsonMetadata2 present (6), with VimBufferImpl disabled and AlreadyUsed
		/// zero, gives 12. checked arithmetic throws OverflowException instead of wrapping.
		/// </summary>
		internal int TranslateCount()
		{
			int result = 0;

			if ((LowerBounds != null && LowerBounds.IsEnabled))
			{
				result = checked(result + LowerBounds.TotalStreamSize());
			}

			// Unlike LowerBounds and VimBufferImpl, this record counts whenever it is non-null,
			// with no enabled test.
			if ((JsonMetadata2 != null))
			{
				result = checked(result + JsonMetadata2.TotalStreamSize());
			}

			if ((VimBufferImpl != null && VimBufferImpl.IsEnabled))
			{
				result = checked(result + VimBufferImpl.TotalStreamSize());
			}

			if ((AlreadyUsed != null && AlreadyUsed.HasValue))
			{
				result = checked(result + AlreadyUsed.TotalStreamSize());
			}

			return result;
		}

		/// <summary>
		/// Subset of TranslateCount that must stay in step with IdentitySingle.
		/// </summary>
		internal int CalendarExists()
		{
			int result = 0;

			if ((LowerBounds != null && LowerBounds.IsEnabled))
			{
				result = checked(result + LowerBounds.TotalStreamSize());
			}

			if ((AlreadyUsed != null && AlreadyUsed.HasValue))
			{
				result = checked(result + AlreadyUsed.TotalStreamSize());
			}

			return result;
		}

		/// <summary>
		/// Sizes what ForceSync writes: FlagSealed if present, plus each range as measured by
		/// TProtectedRangeRecord.WithOptions.
		/// </summary>
		internal int CollectText()
		{
			int result = 0;

			if ((FlagSealed != null))
			{
				result = checked(result + FlagSealed.TotalStreamSize());
			}

			for (int i = 0; i < MaxFileAge.ae5403e1b681f40cfad89c4849d6c1188; i = checked(i + 1))
			{
				result = checked(result + TProtectedRangeRecord.WithOptions(MaxFileAge[i]));
			}

			return result;
		}

		/// <summary>
		/// Writes in a fixed order; any change to a condition here must be mirrored in
		/// TranslateCount or the computed size will not match the stream.
		/// </summary>
		internal void SaveModule(IXlsStreamWriter writer, TSaveData options)
		{
			if ((LowerBounds != null && LowerBounds.IsEnabled))
			{
				LowerBounds.SaveToStream(writer, options, 0);
			}

			if ((JsonMetadata2 != null))
			{
				JsonMetadata2.SaveToStream(writer, options, 0);
			}

			if ((VimBufferImpl != null && VimBufferImpl.IsEnabled))
			{
				VimBufferImpl.SaveToStream(writer, options, 0);
			}

			if ((AlreadyUsed != null && AlreadyUsed.HasValue))
			{
				AlreadyUsed.SaveToStream(writer, options, 0);
			}

		}

		internal void IdentitySingle(IXlsStreamWriter writer, TSaveData options)
		{
			if ((LowerBounds != null && LowerBounds.IsEnabled))
			{
				LowerBounds.SaveToStream(writer, options, 0);
			}

			if ((AlreadyUsed != null && AlreadyUsed.HasValue))
			{
				AlreadyUsed.SaveToStream(writer, options, 0);
			}

		}

		/// <summary>
		/// Counterpart of CollectText; each list entry is written through
		/// TProtectedRangeRecord.OnStartAsync.
		/// </summary>
		internal void ForceSync(IXlsStreamWriter writer, TSaveData options)
		{
			if ((FlagSealed != null))
			{
				FlagSealed.SaveToStream(writer, options, 0);
			}

			for (int i = 0; i < MaxFileAge.ae5403e1b681f40cfad89c4849d6c1188; i = checked(i + 1))
			{
				TProtectedRangeRecord.OnStartAsync(writer, MaxFileAge[i]);
			}
		}
	}

	/// <summary>
	/// A record whose text string starts at offset 0 of RecordData.
	/// </summary>
	internal class SeqReadResult : TXlsRecord
	{

		internal SeqReadResult(int id, byte[] data, TContinueRecord source) : base(id, data, source)
		{
		}

		internal string Text
		{
			get
			{
				string result;
				long preciseValue;
				TRecordStrings.GetSession(true, RecordData, 0, false, 0L, out result, out preciseValue);
				return result;
			}
			set
			{
				// A null value is stored as empty, and a longer one is cut to its first 31
				// characters, so a 40-character value keeps 31.
				string newText = value == null ? string.Empty : value;
				if (newText.Length > 31)
				{
					newText = newText.Substring(0,31);
				}
				TXlsString secureTempFileName = new TXlsString(TStringLengthType.TwoBytes, newText, (TRTFRun[])null, false);
				// The string is encoded into the existing buffer at offset 0; the buffer is not
				// resized.
				secureTempFileName.BuildKey(RecordData, 0);
				// Every byte after the encoded string, up to the buffer end, is set to 32 (a
				// space), replacing stale text.
				for (int i = secureTempFileName.OpenReadAsync(); i < RecordData.Length; i = checked(i + 1))
				{
					RecordData[i] = 32;
				}
			}
		}

		internal override void SaveToStream(IXlsStreamWriter writer, TSaveData next, int cumulative_deviation)
		{
			// Writes nothing when the TooBusy flags include WriteAccess.
			if ((next.TooBusy & TExcludedRecords.WriteAccess) != 0)
			{
				return;
			}

			base.SaveToStream(writer, next, cumulative_deviation);

		}
	}

	internal class Interface : TXlsRecord
	{
		internal Interface(int id, byte[] data, TContinueRecord source) : base(id, data, source)
		{
		}

		/// <summary>
		/// Builds record id 91 from scratch: a flag at offset 0, a code at offset 2, and the text
		/// from offset 4.
		/// </summary>
		internal Interface(bool enabled, string code, string text, bool isNumericCode) : base(91, ValidateResult.GetStringIndex<byte>(), null)
		{
			if (text == null)
				text = string.Empty;

			TXlsString shell = new TXlsString(TStringLengthType.TwoBytes, text, (TRTFRun[])null, false);
			// The buffer is sized as 4 header bytes plus the encoded length of the text.
			RecordData = new byte[checked(4 + shell.OpenReadAsync())];

			IsEnabled = enabled;

			// For a numeric code, empty gives 0 and up to 4 characters go through
			// BaseType.FindOrders; a longer code leaves offset 2 at the zero of the new array.
			if (isNumericCode)
			{
				if (code == null || code.Length == 0)
				{
					IsTable(2,0);
				}
				else if (code.Length <= 4)
				{
					IsTable(2,BaseType.FindOrders(code));
				}
			}
			else
			{
				GetClientRule(code);
			}

			shell.BuildKey(RecordData, 4);
		}

		internal bool IsEnabled
		{
			// Only a stored value of exactly 1 reads as true.
			get {return GenericEnum(0) == 1;}
			set
			{
				if (value)
					IsTable(0,1);
				else
					IsTable(0,0);
			}
		}

		internal void GetClientRule(string code)
		{
			if (code == null || code.Length == 0)
			{
				IsTable(2,0);
			}
			else
			{
				IsTable(2,EFunction.TestPopFirst(code));
			}
		}

		internal int Code {get {return GenericEnum(2);}}

		/// <summary>Read-only recommended (<see cref="IsEnabled"/>), under the name the xlsx writer reads it by (fileSharing).</summary>
		internal bool c01352fc3462a445492387f70c25666b8 { get { return IsEnabled; } }

		/// <summary>The hash of the reservation password (<see cref="Code"/>), as the xlsx writer reads it.</summary>
		internal int ca1c886a97d09451eb840884ebd1d0d39 { get { return Code; } }

		/// <summary>The user name (<see cref="Text"/>), as the xlsx writer reads it.</summary>
		internal string e38c929955a434ac59b588705a0b33e1d { get { return Text; } }

		internal string Text
		{
			get
			{
				string result;
				long preciseValue;
				// The text here starts at offset 4, after the flag and code fields.
				TRecordStrings.GetSession(true, RecordData, 4, false, 0L, out result, out preciseValue);
				return result;
			}
		}
	}

	/// <summary>
	/// Base for records whose only field is an on/off value at offset 0.
	/// </summary>
	internal class SparkleLogger : TXlsRecord
	{
		internal SparkleLogger(int id, byte[] data, TContinueRecord source) : base(id, data, source)
		{
		}

		internal bool IsEnabled
		{
			get
			{
				return GenericEnum(0) == 1;
			}
			set
			{
				if (value)
				{
					IsTable(0, 1);
				}
				else
				{
					IsTable(0, 0);
				}
			}
		}
	}

	/// <summary>
	/// Defines an instance of the emboss effect
	/// </summary>
	internal class EmbossEffect : SparkleLogger
	{
		internal EmbossEffect(int id, byte[] data, TContinueRecord source) : base(id, data, source)
		{
		}

		/// <summary>
		/// Default record id 18 with a zeroed 2-byte buffer, so it starts disabled.
		/// </summary>
		internal EmbossEffect() : base(18, new byte[2], null)
		{
		}

		internal EmbossEffect(bool enabled) : this()
		{
			IsEnabled = enabled;
		}
	}

	/// <summary>
	/// Defines an instance of the data builder
	/// </summary>
	internal class DataBuilder : SparkleLogger
	{
		internal DataBuilder(int id, byte[] data, TContinueRecord source) : base(id, data, source)
		{
		}

		/// <summary>
		/// Default record id 99, zeroed and so disabled.
		/// </summary>
		internal DataBuilder() : base(99, new byte[2], null)
		{
		}
	}

	/// <summary>
	/// Defines an instance of the curves data
	/// </summary>
	internal class CurvesData : SparkleLogger
	{
		internal CurvesData(int id, byte[] data, TContinueRecord source) : base(id, data, source)
		{
		}

		/// <summary>
		/// Default record id 221, zeroed and so disabled.
		/// </summary>
		internal CurvesData() : base(221, new byte[2], null)
		{
		}
	}

	/// <summary>
	/// Stores a value at offset 0 of RecordData, while the four fields below live only in memory
	/// and are carried across copies by DoCopy.
	/// </summary>
	internal class LookupTable : TXlsRecord
	{
		internal string Signaler = null;
		internal string InsertUtilRaw = null;
		internal string IndexDir = null;
		internal int ReparsePoint = 0;

		internal LookupTable(int id, byte[] data, TContinueRecord source) : base(id, data, source)
		{
		}

		internal LookupTable() : base(19, new byte[2], null)
		{
		}

		internal LookupTable(int value) : this()
		{
			IsTable(0, value);
		}

		internal LookupTable(string signaler, string insertUtilRaw, string indexDir, int reparsePoint) : this()
		{
			Signaler = signaler;
			InsertUtilRaw = insertUtilRaw;
			IndexDir = indexDir;
			ReparsePoint = reparsePoint;
		}

        /// <summary>
        /// Clears the four in-memory fields, then stores the code converted by
        /// EFunction.TestPopFirst, or 0 for an empty code, which makes HasValue false.
        /// </summary>
        internal void GetIdMemberMap(string code)
		{
			Signaler = null;
			InsertUtilRaw = null;
			IndexDir = null;
			ReparsePoint = 0;

            if (code == null || code.Length == 0)
			{
				IsTable(0, 0);
			}
			else
			{
                IsTable(0, EFunction.TestPopFirst(code));
			}
		}

		internal int GetIndentLevel()
		{
			return GenericEnum(0);
		}

		/// <summary>
		/// SQLiteDelegate writes this record only when this is true, so one with only InsertUtilRaw
		/// set is not written by SaveModule.
		/// </summary>
		internal bool HasValue
		{
			get { return GenericEnum(0) != 0;}
		}

		internal bool HasInsertUtilRaw
		{
			get { return !string.IsNullOrEmpty(InsertUtilRaw);}
		}

		/// <summary>A legacy password hash is set (<see cref="HasValue"/>), under the name the xlsx writer reads it by.</summary>
		internal bool r91cab4ee4e1f4e8eaab8f0aaa493a74d { get { return HasValue; } }

		/// <summary>A hashed password (algorithm, hash, salt, spin count) is set (<see cref="HasInsertUtilRaw"/>), as the xlsx writer reads it.</summary>
		internal bool uaaf6cf1e219448c184219e7b89a601f4 { get { return HasInsertUtilRaw; } }

		internal bool HasAnyValue
		{
			get { return HasValue || HasInsertUtilRaw;}
		}

		/// <summary>
		/// The base copy duplicates the record data, but the in-memory fields must be copied here
		/// or the copy would lose them.
		/// </summary>
		protected override TBaseRecord DoCopy(TCopyContext context)
		{
			LookupTable result = (LookupTable)(base.DoCopy(context));

			result.Signaler = Signaler;
			result.InsertUtilRaw = InsertUtilRaw;
			result.IndexDir = IndexDir;
			result.ReparsePoint = ReparsePoint;

			return result;
		}
	}

	internal class TYPTYPE : TXlsRecord
	{
		protected TYPTYPE(int id, byte[] data, TContinueRecord source) : base(id, data, source)
		{
		}

		/// <summary>
		/// Data shorter than 14 bytes cannot hold the type byte at offset 12 and yields a plain
		/// TYPTYPE; of the listed types, only MyImmortal produces a ValueConverter.
		/// </summary>
		internal static TBaseRecord CreateResult(int id, byte[] data, TContinueRecord source)
		{
			if ((data.Length < 14))
			{
				return new TYPTYPE(id, data, source);
			}

			switch ((TSharedFeatureType)data[12])
			{
			case TSharedFeatureType.MyImmortal:
				return new ValueConverter(id, data, source);
			case TSharedFeatureType.ComErrorMask:
				return new TYPTYPE(id, data, source);
			case TSharedFeatureType.DocA2:
				return new TYPTYPE(id, data, source);
			case TSharedFeatureType.HttpFactory:
				return new TYPTYPE(id, data, source);
			}

			return new TYPTYPE(id, data, source);
		}
	}

	/// <summary>
	/// Defines an instance of a ValueConverter
	/// </summary>
	internal class ValueConverter : TYPTYPE
	{
		/// <summary>
		/// Short data is padded to 23 bytes. Byte 19 is set to 68 before the original bytes are
		/// copied over it, so input of 20 bytes or more keeps its own byte 19. SetEndLocation then
		/// rewrites offsets 0, 11 and 15.
		/// </summary>
		internal ValueConverter(int id, byte[] data, TContinueRecord source) : base(id, data, source)
		{
			if (RecordData.Length < 23)
			{
				RecordData = new byte[23];

				RecordData[19] = 68;
				Array.Copy(data, RecordData, data.Length);

				SetEndLocation();
			}
		}

		/// <summary>
		/// Writes fixed values at offsets 0, 11 and 15, overwriting whatever was there.
		/// </summary>
		internal void SetEndLocation()
		{
			IsTable(0, 2151);
			NameEndsWith(11, 16777728L);
			NameEndsWith(15, 4294967295L);
		}

		internal ValueConverter() : base(2151, new byte[23], null)
		{
			SetEndLocation();
			RecordData[19] = 68;
		}

		/// <summary>
		/// Tests one bit of the value at offset 19; the default 68 (binary 1000100) has bits 2 and
		/// 6 set.
		/// </summary>
		internal bool PopMode(int bit)
		{
			return ((GenericEnum(19) & (1 << bit)) != 0);
		}

		/// <summary>
		/// Sets or clears a single bit and leaves the others alone; setting bit 0 on 68 gives 69.
		/// </summary>
		internal void TestMapMember(int bit, bool value)
		{
			if (value)
				IsTable(19, GenericEnum(19) | (1 << bit));
			else
				IsTable(19, GenericEnum(19) & ~(1 << bit));
		}
	}

}
