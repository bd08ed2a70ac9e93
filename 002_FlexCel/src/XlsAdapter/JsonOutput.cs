using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class JsonOutput : TXlsRecord
	{
		/// <summary>
		/// True only for the record ids listed. Any other id returns false.
		/// </summary>
		internal static bool LoadSession(int recordId)
		{
			switch ((TableAttribute)recordId)
			{
			case TableAttribute.KeyColumns:
				return true;
			case TableAttribute.ReadQuery:
				return true;
			case TableAttribute.Overridable:
				return true;
			case TableAttribute.InKeywordRole:
				return true;
			case TableAttribute.XmlIdentifier:
				return true;
			case TableAttribute.TheDictionary:
				return true;
			case TableAttribute.CurrentStream:
				return true;
			case TableAttribute.FirstCheckIn:
				return true;
			case TableAttribute.MemberList:
				return true;
			case TableAttribute.SatFactor:
				return true;
			case TableAttribute.Unchanged:
				return true;
			case TableAttribute.CustomPath:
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
