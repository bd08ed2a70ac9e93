/*
 * Stores a calculation engine number in an 8-byte record body: the value 449 at offset 0 and the
 * number at offset 4. Instances read and write it through CalcId, while WriteCommit emits a
 * complete record for a TRecalcVersion without building an instance, taking the number from
 * GetCalcId.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TRecalcIdRecord: TXlsRecord
	{
		public const int DevStore = 8;

		internal TRecalcIdRecord(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}

		/// <summary>
		/// Fills offset 0 of the new 8-byte body with 449, then writes alignment at offset 4.
		/// </summary>
		public TRecalcIdRecord(long alignment):base(449, new byte[DevStore], null)
		{
			OnItemAdded();
			CalcId = alignment;
		}

		public  long CalcId
		{
			get 
			{
				// Missing or short data reads as 0 rather than throwing.
				if (RecordData == null || RecordData.Length < DevStore) return 0;
				return TryPeekAnyOf(4); 
			}

			set 
			{
				// A missing or short body is replaced by a fresh 8-byte one, stamped again with
				// 449, before the value is written.
				if (RecordData == null || RecordData.Length < DevStore)
				{
					RecordData = new byte[DevStore];
					OnItemAdded();
				}

				NameEndsWith(4, value);
			}
		}

		/// <summary>The calculation engine version (<see cref="CalcId"/>), as the xlsx writer writes it (calcPr calcId).</summary>
		internal long ra4226802431f4b708d9b9c5cf19ff54f { get { return CalcId; } }

		private void OnItemAdded()
		{
			IsTable(0, 449);
		}

		internal static void WriteCommit(IXlsStreamWriter h1, TSaveData addr, TRecalcVersion oldRecalc)
		{
			// 12 bytes: a 4-byte header of 449 and length 8, then the same 8-byte body an instance
			// holds; bytes 6 and 7 stay zero.
			byte[] buffer = new byte[12];
			FlexCel.Core.ByteArrayConverter.SetUInt16(buffer, 0, 449);
			FlexCel.Core.ByteArrayConverter.SetUInt16(buffer, 2, TRecalcIdRecord.DevStore);
			FlexCel.Core.ByteArrayConverter.SetUInt16(buffer, 4, 449);
			// Written as 32 bits although CalcId is a long; every value GetCalcId returns fits.
			FlexCel.Core.ByteArrayConverter.SetUInt32(buffer, 8, GetCalcId(oldRecalc));
			h1.CreatePush(buffer, buffer.Length);
		}

		/// <summary>
		/// AlwaysRecalc, SameAsInputFile and unlisted versions raise ErrInternal, and the final
		/// return 0 is reached only if that call returns. LatestKnownExcelVersion maps to the same
		/// 191029 as Excel2021 and Excel2023.
		/// </summary>
		public static long GetCalcId(TRecalcVersion version)
		{
			switch (version)
			{
				case TRecalcVersion.AlwaysRecalc:
				case TRecalcVersion.SameAsInputFile:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
				case TRecalcVersion.Excel2003:
					return 114210;
				case TRecalcVersion.Excel2007:
					return 125725;
				case TRecalcVersion.Excel2010:
					return 145621;
				case TRecalcVersion.Excel2013:
					return 152511;
				case TRecalcVersion.Excel2016:
					return 171027;
				case TRecalcVersion.Excel2019:
					return 179021;
				case TRecalcVersion.LatestKnownExcelVersion:
				case TRecalcVersion.Excel2021:
				case TRecalcVersion.Excel2023:
					return 191029;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
			return 0;
		}
	}
}
