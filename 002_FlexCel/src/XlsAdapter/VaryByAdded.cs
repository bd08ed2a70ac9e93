/*
 * ProxyMode record used as HostBuilder.NameProperty. Its Coefficient, set by the bool constructor,
 * decides whether HostBuilder includes it, and the default form passes 18.
 */
namespace FlexCel.XlsAdapter
{
    internal class VaryByAdded : ProxyMode
    {
        internal VaryByAdded(int found, byte[] request, MongoGridFS messageTime)
            :
            base(found, request, messageTime)
        {
        }

        internal VaryByAdded()
            : this(18, new byte[2], null)
        {
        }

        internal VaryByAdded(bool ChildHandler)
            : this()
        {
            Coefficient = ChildHandler;
        }
    }
}
