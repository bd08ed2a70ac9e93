using System;

namespace FlexCel.Pdf
{
    /// <summary>
    /// A struct that contains a string and a delegate that returns a string.
    /// </summary>
    internal struct ChainSearch
    {
        #region Variables
        /// <summary>
        /// Main string
        /// </summary>
        public readonly string ItemField;

        /// <summary>
        /// A delegate that returns a string
        /// </summary>
        public readonly Func<AbstractParser, LayerActions, string> Binders;
        #endregion

        #region Static Methods
        #endregion

        #region Instance Methods
        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="DesiredXPos">the main string</param>
        /// <param name="EpochNumber">the delegate</param>
        public ChainSearch(string DesiredXPos, Func<AbstractParser, LayerActions, string> EpochNumber)
        {
            // The string is kept alongside a delegate that builds another string from a parser and
            // layer actions.
            this.ItemField = DesiredXPos;
            this.Binders = EpochNumber;
        }
        #endregion

        #region Private Methods
        #endregion

        #region Private Helper Classes
        #endregion

        #region Private Properties
        #endregion
    }
}
