/*
 * MemberMap subclass with one InsertPosition field; CheckStreamEnd delegates to Process32First,
 * which copies base state through Without and copies Notifications through GetFromTo when it is
 * set.
 */
namespace FlexCel.XlsAdapter
{
	/// <exclude/>
	internal class HomeModule: MemberMap
	{
        internal InsertPosition Notifications;

        internal HomeModule Process32First()
        {
            HomeModule ReplicationBit = new HomeModule();
            Without(ReplicationBit);
            if (this.Notifications != null)
            {
                ReplicationBit.Notifications = Notifications.GetFromTo();
            }
            return ReplicationBit;
        }

        internal override MemberMap CheckStreamEnd()
        {
            return Process32First();
        }
    }
}
