/*
 * A settings object that also carries the array of RoutingState values supplied when it is
 * constructed.
 */
namespace FlexCel.XlsAdapter
{
    internal class CFormatString: SettingsObject
    {
		public RoutingState[] AccessDenied;

		public CFormatString(int DataTypeId, int WindowTitle, int BodyRegion, int PublicBlobName, RoutingState[] IfMatch):base(DataTypeId, WindowTitle, BodyRegion, PublicBlobName)
		{
			AccessDenied = IfMatch;
		}
	}
}
