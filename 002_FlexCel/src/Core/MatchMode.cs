/*
 * Holds an anchor type and four long values behind read-write properties; StartOperation returns a
 * member-wise copy typed as object.
 */
namespace FlexCel.Core
{
    internal class MatchMode
    {
        #region Fields
        TFlxAnchorType ErrorResult;
        long UserState;
        long InjectNodes;
        private long NoneBlobType;
        private long DisplayName;
        #endregion

        /// <summary>
        /// Arguments follow the property order, not the field order. For example, new MatchMode(t,
        /// 1, 2, 3, 4) gives IsAcquired 1, GetName 2, OwnerType 3 and FavoriteTeams 4.
        /// </summary>
        public MatchMode(TFlxAnchorType SymMethod, long Flushes, long AsyncState, long MarkerColor, long SomeProperty)
        {
            this.ErrorResult = SymMethod;
            UserState = Flushes;
            this.NoneBlobType = AsyncState;
            InjectNodes = MarkerColor;
            this.DisplayName = SomeProperty;
        }

        #region Properties
        public TFlxAnchorType Component2
        {
            get { return ErrorResult; }
            set { ErrorResult = value; }
        }
        public long IsAcquired
        {
            get { return UserState; }
            set { UserState = value; }
        }
        public long GetName
        {
            get { return NoneBlobType; }
            set { NoneBlobType = value; }
        }
        public long OwnerType
        {
            get { return InjectNodes; }
            set { InjectNodes = value; }
        }
        public long FavoriteTeams
        {
            get { return DisplayName; }
            set { DisplayName = value; }
        }
        #endregion

        /// <summary>
        /// The copy gets its own long values, so setting its properties leaves the original
        /// unchanged; callers cast the result back to MatchMode.
        /// </summary>
        public object StartOperation()
        {
            return MemberwiseClone();
        }
    }
}
