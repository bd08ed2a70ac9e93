/*
 * TextMarkerType over a BsonSymbol array that sets MessageBuffer to Logger.IfNoneMatch; NotifyHit
 * clones starting from a null-valued instance.
 */
namespace FlexCel.Core
{
	internal class EventNumber: TextMarkerType
	{
		internal EventNumber(BsonSymbol[] values): base(values)
		{
			MessageBuffer = Logger.IfNoneMatch;
		}

		public override UIRequestTools NotifyHit(SettingsModule Ha)
		{
			return BreakLeaseImpl(new EventNumber(null), Ha);
		}
	}
}
