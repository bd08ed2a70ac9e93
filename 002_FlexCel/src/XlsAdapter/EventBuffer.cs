/*
 * Holds one value of several kinds, tagged by ValueKind: empty, a special marker, an int, an
 * EventReaderEof, or a flag plus a byte array. Each constructor fixes the kind, and the typed
 * getters go through CheckKind, which raises an error through FlxMessages when the kind differs.
 * The kind-test properties let callers check before reading. The copy constructor, used by
 * ListFiles, gives the copy its own byte array.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class EventBuffer
	{
		/// <summary>
		/// Decides which of the other fields carry meaning; fields unused by the kind keep their
		/// defaults.
		/// </summary>
		private readonly TErrorBarRecord ValueKind;
		private readonly int IntValue;
		private readonly byte[] ByteValue;
		private readonly EventReaderEof ReaderValue;
		/// <summary>
		/// true gives the special-marker kind (the one IsSslRequired returns), false the empty
		/// kind; neither carries a value.
		/// </summary>
		public EventBuffer(bool IsSpecial)
		{
			if (IsSpecial) 
				ValueKind = TErrorBarRecord.NgProperty;
			else				
				ValueKind = TErrorBarRecord.ShowHelpEnv;
		}

		public EventBuffer(int aValue)
		{
			ValueKind = TErrorBarRecord.OriginalDest;
			IntValue = aValue;
		}

		public EventBuffer(EventReaderEof aReader)
		{
			ValueKind = TErrorBarRecord.TheFactory;
			ReaderValue = aReader;
		}

		/// <summary>
		/// The flag is stored in IntValue as 1 or 0, so Equals and KeyString read it from the int
		/// field; the array is kept by reference.
		/// </summary>
		public EventBuffer(bool aFlag, byte[] aData)
		{
			ValueKind = TErrorBarRecord.Evaluated;
			ByteValue = aData;
			if (aFlag) 
				IntValue = 1;
			else 
				IntValue = 0;
		}

		public EventBuffer(EventBuffer Source)
		{
			ValueKind = Source.ValueKind;
			IntValue = Source.IntValue;
			ReaderValue = Source.ReaderValue;
			// The byte array is duplicated rather than shared, so changes to the copy's bytes do
			// not reach the source; the reader is still shared.
			if (Source.ByteValue != null)
			{
				ByteValue = new byte[Source.ByteValue.Length];
				Source.ByteValue.CopyTo(ByteValue, 0);
			}
		}

		/// <summary>
		/// Builds a new special-marker instance on every access.
		/// </summary>
		public static EventBuffer IsSslRequired
		{
			get
			{
				return new EventBuffer(true);
			}
		}

		public int NavigatePage
		{
			get
			{
				CheckKind(TErrorBarRecord.OriginalDest);
				return IntValue;
			}
		}

		public EventReaderEof CanDragDrop
		{
			get
			{
				CheckKind(TErrorBarRecord.TheFactory);
				return ReaderValue;
			}
		}


		public byte[] SummaryEvents
		{
			get
			{
				CheckKind(TErrorBarRecord.Evaluated);
				return ByteValue;
			}
		}

		/// <summary>
		/// Recovers the flag given to the (bool, byte[]) constructor from IntValue.
		/// </summary>
		public bool KeyString
		{
			get 
			{
				CheckKind(TErrorBarRecord.Evaluated);
				return IntValue != 0; 
			}
		}

		public bool EmptyGuid
		{
			get
			{
				return ValueKind == TErrorBarRecord.OriginalDest; 
			}
		}

		public bool Wanted
		{
			get
			{
				return ValueKind == TErrorBarRecord.TheFactory; 
			}
		}

		public bool MainBundlePath
		{
			get
			{
				return ValueKind == TErrorBarRecord.Evaluated; 
			}
		}

		public bool Values1
		{
			get
			{
				return ValueKind == TErrorBarRecord.NgProperty; 
			}
		}


		public EventBuffer ListFiles()
		{
			return new EventBuffer(this);
		}

		/// <summary>
		/// The kinds are compared, and for the int, reader and byte-array kinds the values too.
		/// </summary>
		public override bool Equals(object obj)
		{
			EventBuffer Other = obj as EventBuffer;
			if (Other == null) return false;
			if (ValueKind != Other.ValueKind) return false;
			switch (ValueKind)
			{
				case TErrorBarRecord.ShowHelpEnv:
					return Other.ValueKind == TErrorBarRecord.ShowHelpEnv;

				case TErrorBarRecord.OriginalDest:
					return Other.EmptyGuid && IntValue == Other.IntValue;

				case TErrorBarRecord.TheFactory:
					return Other.Wanted && object.Equals(ReaderValue, Other.ReaderValue);

				case TErrorBarRecord.Evaluated:
					return Other.MainBundlePath && IntValue == Other.IntValue && ByteValue == Other.ByteValue;

				case TErrorBarRecord.NgProperty:
					return Other.Values1;

				default:
					return false;
			}
		}

		public override int GetHashCode()
		{
			// Kinds without a value hash to the constants 0 and 1. Value kinds hash their value
			// through the typed getters, which pass CheckKind because the kind already matches.
			switch (ValueKind)
			{
				case TErrorBarRecord.ShowHelpEnv:
					return 0;

				case TErrorBarRecord.OriginalDest:
					return RgbFixture.Uncache(IntValue);

				case TErrorBarRecord.TheFactory:
					return CanDragDrop.GetHashCode();

				case TErrorBarRecord.Evaluated:
					return SummaryEvents.GetHashCode();

				case TErrorBarRecord.NgProperty:
					return 1;

				default:
					return RgbFixture.Uncache((int)ValueKind); 
			}
		}


		/// <summary>
		/// Both kinds are turned into text through QSimReset.InsertMessage for the error message.
		/// </summary>
		private void CheckKind(TErrorBarRecord Expected)
		{
			if(ValueKind != Expected) 
			{
				FlxMessages.ThrowException(FlxErr.ErrValueIsNotOfType, QSimReset.InsertMessage(typeof(TErrorBarRecord), Expected), QSimReset.InsertMessage(typeof(TErrorBarRecord), ValueKind));
			}
		}
	}

}
