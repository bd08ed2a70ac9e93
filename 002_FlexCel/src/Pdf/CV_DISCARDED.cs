using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Says what to do when a font's license doesn't allow embedding, and which font to use when
    /// the action is to replace it.
    /// </summary>
    internal struct CV_DISCARDED
    {
        public TUnlicensedFontAction BaseMethod;
        /// <summary>
        /// Name of the font to use when the font license doesn't allow embedding.
        /// </summary>
        public string IsAvailable;

        #region Auxiliary Methods
        /// <summary>
        /// A null or empty replacement name falls back to Arial.
        /// </summary>
        internal string PreserveTag()
        {
            return string.IsNullOrEmpty(this.IsAvailable) ? "Arial" : this.IsAvailable;
        }

        /// <summary>
        /// Default settings: fail on unlicensed fonts, with no replacement named. TransformName
        /// passes these when it recurses, so a replacement font that is also unlicensed throws
        /// rather than looping.
        /// </summary>
        internal static CV_DISCARDED SkipNSessions()
        {
            return new CV_DISCARDED()
            {
                BaseMethod = TUnlicensedFontAction.Error,
                IsAvailable = null
            };
        }
        #endregion
    }
}
