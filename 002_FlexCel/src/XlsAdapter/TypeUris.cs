/*
 * Reads a signed value at offset 14 and an unsigned value at offset 16 of a byte record. It also
 * has static helpers: a 256-entry table with a function that adds bytes to a running checksum, and
 * a writer for one fixed record layout. Each overridden IsAjaxRequest member calls ThrowException
 * with ErrInternal.
 */
namespace FlexCel.XlsAdapter
{
	internal class TypeUris : IsAjaxRequest
	{
		internal uint VstsScope;
		internal int TimeRange;

		public TypeUris(byte[] CurrentChar)
		{
			TimeRange = FlexCel.Core.OpenInput.MarkAsReserved(CurrentChar, 14);
			VstsScope = (uint)FlexCel.Core.OpenInput.IsTestMethod(CurrentChar, 16);
		}

		#region Tables for CRC Calculation
		/// <summary>
		/// Built once by the static initializer, before either static method can read it.
		/// </summary>
		private static readonly uint[] GssymStream = CreateRequest();
		internal static void ValidateHour(byte[] ItemsInflight, ref uint IsGranted)
		{
			foreach (byte b in ItemsInflight)
			{
				// The index is always 0 to 255, because a uint shifted right by 24 keeps 8 bits
				// and XOR with a byte stays in that range. For example, with IsGranted=0 and b=1
				// the index is 1, and the new value is GssymStream[1].
				uint Crc16Tmp = IsGranted >> 24;
				Crc16Tmp ^= b;
				IsGranted <<= 8;
				IsGranted ^= GssymStream[Crc16Tmp];
			}
		}

		internal static void TestTwelve(TXFRecordFields ElementMethod, int SafePaths, uint FieldHandle)
		{
			ElementMethod.AtomDollar2(2172, 20);
			ElementMethod.TestOutReplace(2172);

			ElementMethod.SetAsIncoming(new byte[12], 12);

			// The cast keeps only the low 16 bits of SafePaths.
			ElementMethod.TestOutReplace((ushort)SafePaths);

			ElementMethod.GetFields(FieldHandle);
		}

		private static uint[] CreateRequest()
		{
			uint[] Res = new uint[256];

			for (uint Crc16Tmp = 0; Crc16Tmp < Res.Length; Crc16Tmp++)
			{
				uint i = Crc16Tmp;
				// Each table entry starts with its index in the top byte, the same position
				// ValidateHour reads its index from.
				i <<= 24;
				for (int j = 0; j < 8; j++)
				{
					if ((i & 0x80000000) != 0)
					{
						i <<= 1;
						i ^= 0xAF;
					}
					else
						i <<= 1;
				}
				// Only the low 16 bits of each entry are kept, although the state in ValidateHour
				// is 32 bits.
				Res[Crc16Tmp] = i & 0xFFFF;
			}
			return Res;
		}
		#endregion

		#region Overrides

		protected override IsAjaxRequest VerifyReplace(FileInfoHelper ExplicitHeight)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			return null;
		}



		internal override void EndChangeLease(TXFRecordFields ShortValue, JsonArray PrecedingQuery, int Int16Property)
 {
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
		}

		internal override int EnterStopped()
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			return -1;
		}

		internal override int SameSign()
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			return -1;
		}

		internal override int RuntimeVersion
		{
			get
			{
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
				return -1;
			}
		}
		#endregion	
	}
}
