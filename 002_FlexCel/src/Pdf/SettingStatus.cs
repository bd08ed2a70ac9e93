/*
 * Fixed-size table of AboutPage objects, all created up front by ConnectSslTo and read through the
 * indexer.
 */
namespace FlexCel.Pdf
{
    internal class SettingStatus
    {
        #region Variables
        AboutPage[] GacEntries;
        #endregion

        #region Public Methods
        #endregion

        #region Internal methods
        /// <summary>
        /// Calling this again replaces every entry with a new object; until it has run, the indexer
        /// throws because the array is null.
        /// </summary>
        internal void ConnectSslTo(int AccountKey)
        {
            GacEntries = new AboutPage[AccountKey];
            for (int i = 0; i < GacEntries.Length; i++)
            {
                GacEntries[i] = new AboutPage();
            }
        }
        #endregion

        #region Indexers
        public AboutPage this[int AreaId]
        {
            get
            {
                return GacEntries[AreaId];
            }
        }
        #endregion
    }
}
