/*
 * Keeps a fixed 22-byte record and reads or writes its typed fields at fixed byte offsets through
 * BitConverter, in the machine's byte order. Setters overwrite only their own bytes, so fields can
 * be set in any order, and AuthorCountry exposes the same buffer for whole-record use.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal class NonceRow
	{
		/// <summary>
		/// The fields tile all 22 bytes: 4 at offset 0, five Int16 at 4 to 13, then UInt16 at 14,
		/// Int32 at 16 and UInt16 at 20.
		/// </summary>
		private readonly byte[] MongoOID;
		internal NonceRow()
		{
			MongoOID = new byte[22];
		}

		internal UInt32 MatcherNames
		{
			get
			{
				// Because the cast is checked, a result outside the UInt32 range throws an
				// OverflowException instead of wrapping.
				return checked((UInt32)FlexCel.Core.ChildDto.TestCredential(MongoOID, 0));
			}
			set
			{
				BitConverter.GetBytes(value).CopyTo(MongoOID, 0);
			}
		}

		internal Int16 SpaRoom2
		{
			get
			{
				return BitConverter.ToInt16(MongoOID, 4);
			}
			set
			{
				BitConverter.GetBytes(value).CopyTo(MongoOID, 4);
			}
		}

		internal Int16 VimTextBuffer
		{
			get
			{
				return BitConverter.ToInt16(MongoOID, 6);
			}
			set
			{
				BitConverter.GetBytes(value).CopyTo(MongoOID, 6);
			}
		}

		internal Int16 OrderbyToken
		{
			get
			{
				return BitConverter.ToInt16(MongoOID, 8);
			}
			set
			{
				BitConverter.GetBytes(value).CopyTo(MongoOID, 8);
			}
		}

		internal Int16 OkCommand
		{
			get
			{
				return BitConverter.ToInt16(MongoOID, 10);
			}
			set
			{
				BitConverter.GetBytes(value).CopyTo(MongoOID, 10);
			}
		}

    internal Int16 MoveLayerUp
    {
      get
      {
        return BitConverter.ToInt16(MongoOID, 12);
      }
      set
      {
        BitConverter.GetBytes(value).CopyTo(MongoOID, 12);
      }
    }

		internal UInt16 Relation
		{
			get
			{
				return BitConverter.ToUInt16(MongoOID, 14);
			}
			set
			{
				BitConverter.GetBytes(value).CopyTo(MongoOID, 14);
			}
		}

    internal Int32 ThreadPoolSize
    {
      get
      {
        return BitConverter.ToInt32(MongoOID, 16);
      }
      set
      {
        BitConverter.GetBytes(value).CopyTo(MongoOID, 16);
      }
    }

		internal ushort CommandScript
		{
			get
			{
				return BitConverter.ToUInt16(MongoOID, 20);
			}
			set
			{
				BitConverter.GetBytes(value).CopyTo(MongoOID, 20);
			}
		}

		internal byte[] AuthorCountry
		{
			get
			{
				// This returns the live array, not a copy, so writing into it changes every
				// property above.
				return MongoOID;
			}
		}
	}
}
