using System.Text;

#region Using Directives

#endregion

namespace FlexCel.Pdf
{
    /// <summary>
    /// Defines an outline item to go to a given action.
    /// </summary>
    internal class OAuthHybrid
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of an <see cref="OAuthHybrid"/> object.
        /// </summary>
        /// <param name="condition">Text that will be seen in the outline tree.</param>
        /// <param name="unsafeScope">If true, JavaScript and other unsecure options may be ran by this action.</param>
        public OAuthHybrid(string condition, StringBuilder unsafeScope)
        {
            // Both values are stored as given; null is not checked here, so the outline writer
            // sees whatever the caller passed.
            TimeDateStamp = condition;
            // The builder is held by reference, so later changes by the caller still show when the
            // item is written.
            UnsafeScope = unsafeScope;
        }
        #endregion

        #region Fields & Properties
        /// <summary>
        /// Action to execute when item is clicked.
        /// </summary>
        internal SpecificWriter Stencil;

        /// <summary>
        /// Text that will be seen in the outline tree.
        /// </summary>
        public string TimeDateStamp;

        /// <summary>
        /// If true, JavaScript and other unsecure options may be ran by this action.
        /// </summary>
        internal StringBuilder UnsafeScope;

        #endregion
    }
}
