/*
 * Gathers entries into a QueueStats map and six sorted, duplicate-free lists. ParseThenBy then
 * writes the contents through MemberAccess as one dictionary introduced by the resources name
 * token. Entries may be added in any order, since every list keeps itself sorted.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    class XmlContentType
    {
        private readonly QueueStats ResponseBytes = new QueueStats();
        private readonly List<ClientMessage> FMisfireCount = new List<ClientMessage>();
        private readonly List<BufferPage> LinkRegex = new List<BufferPage>();
        private readonly List<ServiceBuilder> PostButton = new List<ServiceBuilder>();
        private readonly List<OwinResponse> Network = new List<OwinResponse>();
        private readonly List<MvxCoordinates> GroupHasItems = new List<MvxCoordinates>();
        private readonly List<AzureAD> EventStream = new List<AzureAD>();


        public void IsBaseMethod(string Profile, IdMap4 GivenName)
        {
            ResponseBytes[Profile] = GivenName;
        }


        #region Serialization

        /// <summary>
        /// A null comparer makes BinarySearch use Comparer&lt;T&gt;.Default, so items must be
        /// comparable. A miss returns the complement of the insertion point: searching 4 in [2, 5]
        /// gives ~1, so 4 goes in at index 1. A hit inserts nothing, so items that compare equal
        /// appear once. The add methods below work the same way.
        /// </summary>
        internal void GetInt64(ClientMessage AddressFamily)
        {
            int i = FMisfireCount.BinarySearch(0, FMisfireCount.Count, AddressFamily, null);

            if (i < 0) FMisfireCount.Insert(~i, AddressFamily);
        }

        internal void DeleteTag(BufferPage OutputCount)
        {
            int i = LinkRegex.BinarySearch(0, LinkRegex.Count, OutputCount, null);

            if (i < 0) LinkRegex.Insert(~i, OutputCount);
        }

        internal void AcceptHostKey(ServiceBuilder IsAssembly)
        {
            int i = PostButton.BinarySearch(0, PostButton.Count, IsAssembly, null);

            if (i < 0) PostButton.Insert(~i, IsAssembly);
        }

        internal void FakeUsers(OwinResponse Notifications)
        {
            int i = Network.BinarySearch(0, Network.Count, Notifications, null);

            if (i < 0) Network.Insert(~i, Notifications);
        }

        internal void GetLength(AzureAD Modify)
        {
            int i = EventStream.BinarySearch(0, EventStream.Count, Modify, null);

            if (i < 0) EventStream.Insert(~i, Modify);
        }

        internal void CastAs(MvxCoordinates IsXrds)
        {
            int i = GroupHasItems.BinarySearch(0, GroupHasItems.Count, IsXrds, null);

            if (i < 0) GroupHasItems.Insert(~i, IsXrds);
        }

        /// <summary>
        /// The order is fixed: the name token first, then the dictionary open, then each group,
        /// then the close. TimeType is passed by ref into AddRules.
        /// </summary>
        internal void ParseThenBy(Widget1 StateUrl, DifferentItem2 Detail, ref int TimeType)
        {
            LeafEnumerate.VisitChoice(StateUrl, TPdfTokens.GetString(TPdfToken.ResourcesName));
            OAuthChannel.UpdatePosition(StateUrl);

            MemberAccess.GetIntDefault(StateUrl, Detail, ResponseBytes);
            MemberAccess.IntOptional(StateUrl, Detail, FMisfireCount);
            MemberAccess.AddRules(StateUrl, Detail, LinkRegex, PostButton, Network, ref TimeType);
            MemberAccess.SetBreakpoints(StateUrl, Detail, EventStream);
            OAuthChannel.ShiftByte(StateUrl);
        }

        #endregion
    }
}
