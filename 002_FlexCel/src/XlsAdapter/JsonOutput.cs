/*
 * Record type with a static test that tells whether a record id is one of twelve listed
 * TBiffRecordId values.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class JsonOutput : TXlsRecord
	{
		/// <summary>
		/// The int is cast to the enum without a range check; any id not listed, including one that
		/// matches no enum member, falls to default and gives false.
		/// </summary>
		internal static bool LoadSession(int recordId)
		{
			switch ((TBiffRecordId)recordId)
			{
			case TBiffRecordId.KeyColumns:
				return true;
			case TBiffRecordId.ReadQuery:
				return true;
			case TBiffRecordId.Overridable:
				return true;
			case TBiffRecordId.InKeywordRole:
				return true;
			case TBiffRecordId.XmlIdentifier:
				return true;
			case TBiffRecordId.TheDictionary:
				return true;
			case TBiffRecordId.CurrentStream:
				return true;
			case TBiffRecordId.FirstCheckIn:
				return true;
			case TBiffRecordId.MemberList:
				return true;
			case TBiffRecordId.SatFactor:
				return true;
			case TBiffRecordId.Unchanged:
				return true;
			case TBiffRecordId.CustomPath:
				return true;
			default:
				return false;
			}
		}

		internal JsonOutput(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}
	}
}
