/*
 * Returns the first byte of a text value as encoded by EncodingHelper.GetEncoding(0); a null or
 * empty text yields #VALUE! instead.
 */
using System.Text;
namespace FlexCel.Core
{
	internal sealed class BsonInt64 : ManProcSymMips
	{
		#region Constructors

		internal BsonInt64(OAuthProvider EntityId, TrampolineSym GridFS) :
			base(EntityId, GridFS)
		{
		}

		#endregion

		#region Overrides
		protected override object CanPaste(string AggregateId, bool NoAttendees)
		{
			if (AggregateId == null || AggregateId.Length <= 0) return TFlxFormulaErrorValue.ErrValue;

			return EncodingHelper.GetEncoding(0).GetBytes(AggregateId)[0];
		}
		#endregion
	}
}
