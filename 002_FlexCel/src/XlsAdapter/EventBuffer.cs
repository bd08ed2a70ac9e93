using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds one value of a kind given by ValueKind; each typed getter throws when read under a
	/// different kind, so test the kind flags first.
	/// </summary>
	internal class EventBuffer
	{
		private readonly VectorExpr ValueKind;
		private readonly int IntValue;
		private readonly byte[] ByteValue;
		private readonly EventReaderEof ReaderValue;
		/// <summary>
		/// True gives the NgProperty kind and false the ShowHelpEnv kind; neither kind carries a
		/// payload.
		/// </summary>
		public EventBuffer(bool IsSpecial)
		{
			if (IsSpecial) 
				ValueKind = VectorExpr.NgProperty;
			else				
				ValueKind = VectorExpr.ShowHelpEnv;
		}

		public EventBuffer(int aValue)
		{
			ValueKind = VectorExpr.OriginalDest;
			IntValue = aValue;
		}

		public EventBuffer(EventReaderEof aReader)
		{
			ValueKind = VectorExpr.TheFactory;
			ReaderValue = aReader;
		}

		/// <summary>
		/// The flag is stored as 1 or 0 in IntValue, which KeyString reads back.
		/// </summary>
		public EventBuffer(bool aFlag, byte[] aData)
		{
			ValueKind = VectorExpr.Evaluated;
			ByteValue = aData;
			if (aFlag) 
				IntValue = 1;
			else 
				IntValue = 0;
		}

		/// <summary>
		/// The byte array is copied so the two buffers never share it; the reader is shared by
		/// reference.
		/// </summary>
		public EventBuffer(EventBuffer Source)
		{
			ValueKind = Source.ValueKind;
			IntValue = Source.IntValue;
			ReaderValue = Source.ReaderValue;
			if (Source.ByteValue != null)
			{
				ByteValue = new byte[Source.ByteValue.Length];
				Source.ByteValue.CopyTo(ByteValue, 0);
			}
		}

		/// <summary>
		/// Each read returns a new instance, so callers never share or change one common value.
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
				CheckKind(VectorExpr.OriginalDest);
				return IntValue;
			}
		}

		public EventReaderEof CanDragDrop
		{
			get
			{
				CheckKind(VectorExpr.TheFactory);
				return ReaderValue;
			}
		}


		public byte[] SummaryEvents
		{
			get
			{
				CheckKind(VectorExpr.Evaluated);
				return ByteValue;
			}
		}

		public bool KeyString
		{
			get 
			{
				CheckKind(VectorExpr.Evaluated);
				return IntValue != 0; 
			}
		}

		public bool EmptyGuid
		{
			get
			{
				return ValueKind == VectorExpr.OriginalDest; 
			}
		}

		public bool Wanted
		{
			get
			{
				return ValueKind == VectorExpr.TheFactory; 
			}
		}

		public bool MainBundlePath
		{
			get
			{
				return ValueKind == VectorExpr.Evaluated; 
			}
		}

		public bool Values1
		{
			get
			{
				return ValueKind == VectorExpr.NgProperty; 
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
				case VectorExpr.ShowHelpEnv:
					return Other.ValueKind == VectorExpr.ShowHelpEnv;

				case VectorExpr.OriginalDest:
					return Other.EmptyGuid && IntValue == Other.IntValue;

				case VectorExpr.TheFactory:
					return Other.Wanted && object.Equals(ReaderValue, Other.ReaderValue);

				case VectorExpr.Evaluated:
					return Other.MainBundlePath && IntValue == Other.IntValue && ByteValue == Other.ByteValue;

				case VectorExpr.NgProperty:
					return Other.Values1;

				default:
					return false;
			}
		}

		/// <summary>
		/// Kinds with a payload hash that payload; the byte array hashes by reference, not by
		/// content.
		/// </summary>
		public override int GetHashCode()
		{
			switch (ValueKind)
			{
				case VectorExpr.ShowHelpEnv:
					return 0;

				case VectorExpr.OriginalDest:
					return RgbFixture.Uncache(IntValue);

				case VectorExpr.TheFactory:
					return CanDragDrop.GetHashCode();

				case VectorExpr.Evaluated:
					return SummaryEvents.GetHashCode();

				case VectorExpr.NgProperty:
					return 1;

				default:
					return RgbFixture.Uncache((int)ValueKind); 
			}
		}


		private void CheckKind(VectorExpr Expected)
		{
			if(ValueKind != Expected) 
			{
				FlxMessages.ThrowException(FlxErr.ErrValueIsNotOfType, QSimReset.InsertMessage(typeof(VectorExpr), Expected), QSimReset.InsertMessage(typeof(VectorExpr), ValueKind));
			}
		}
	}

}
