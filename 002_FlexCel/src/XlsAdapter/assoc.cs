/*
 * Small record helpers for unpacking and packing a two-byte set of option flags, reading a double
 * from record data, and writing a two-byte record from a boolean.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region CSharp542
	internal class CSharp542 : ErrorUtilities
	{
		internal CSharp542() : base(null, 0) {}

		internal override int CurrentQueue
		{
			get
			{
				// Always -1 for this type.
				return -1;
			}
		}
    }
	#endregion

	#region RpcTypes
	internal class RpcTypes : DatePrompt
	{
        internal static Animal Locate(byte[] Data)
		{
			Animal Result;
			Result.ResultAt = (Data[0] & 0x01) != 0;
			Result.Stats = (Data[0] & 0x10) != 0;
			Result.Components = (Data[0] & 0x20) != 0;
			Result.CallbackSwitch = (Data[0] & 0x40) != 0;
			Result.ProcessEvent = (Data[0] & 0x80) != 0;
			Result.SetterBuilder = (Data[1] & 0x01) != 0;
			// Two bits are tested here, so either bit 2 or bit 3 sets AutoSort.
			Result.AutoSort = (Data[1] & 0x0C) != 0;
			Result.TheRequest = (Data[1] & 0x10) != 0;
			Result.ToTime = (Data[1] & 0x20) != 0;
			Result.ButtonReset = (Data[1] & 0x40) != 0;
			Result.CallMethod = (Data[1] & 0x80) != 0;
			return Result;
		}


        internal static long TestInsert()
        {
            return 6L;
        }

        internal static void OnCreating(ProductsModule Writer, Animal Options)
        {
            Writer.MiDarkBlue(0x81, 0x0002);
            // Array positions 0 to 15 match the bits that Locate reads from the two bytes, with
            // false in the positions it does not read. AutoSort is placed only at position 10,
            // which is bit 2 of the second byte.
            Writer.CommitSingle((ushort)KeyProcessor.IsNullOrBlank(new[] { Options.ResultAt, false, false, false, Options.Stats, Options.Components, Options.CallbackSwitch, Options.ProcessEvent, Options.SetterBuilder, false, Options.AutoSort, false, Options.TheRequest, Options.ToTime, Options.ButtonReset, Options.CallMethod }));
        }
	}
	#endregion

	#region MongoDefaults
	internal abstract class MongoDefaults : DatePrompt
	{
        internal static double GetTaskAsync(byte[] Data)
		{
			// Null data, or data shorter than 8 bytes, gives 0. Otherwise the first 8 bytes are
			// read as a double.
			return Data == null || Data.Length < 8 ? 0 :
				BitConverter.ToDouble(Data, 0);
		}
    }
    #endregion

	#region GuidMapping
	internal class GuidMapping : SystemMessage
	{
        internal static void GetValidator(ProductsModule Writer, bool Value)
        {
            Writer.MiDarkBlue(0x000E, 0x0002);
            // The stored value is inverted: true writes 0 and false writes 1.
            if (Value) Writer.CommitSingle(0);
            else Writer.CommitSingle(1);
		}
	}
	#endregion
}
