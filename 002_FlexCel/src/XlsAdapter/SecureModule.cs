/*
 * One helper returns 12; the other writes 16 and 8, then the double's eight BitConverter bytes.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SecureModule: BusRun
	{

		#region Static methods
		internal static int GetValueAsLong()
		{
			return 12;
		}
		#endregion

        internal static void CreateTwo(GetResult MyString, double WrittenEvents)
        {
            MyString.AddEntryMethod(16, 8);
            MyString.GetPrimaryKeys(BitConverter.GetBytes(WrittenEvents), 8);
        }

	}
}
