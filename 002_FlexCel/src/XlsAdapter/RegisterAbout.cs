using System.Collections.Generic;
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region ContentFormat
    /// <summary>
    /// Keeps track of the content-type of a part of a file.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class RegisterAbout
    {
        #region Fields
        /// <summary>
        /// The Part name
        /// </summary>
        public string PartName;
        #endregion

        #region Methods
        /// <summary>
        /// Creates a new instance of RegisterAbout
        /// </summary>
        public RegisterAbout(string partName)
        {
            PartName = partName;
        }
        #endregion
    }
    #endregion

    #region ContentTypes
    /// <summary>
    /// Keeps track of the content-types of a part of an asset.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class ContentFormat : System.Collections.Generic.List<RegisterAbout>
    { }
    #endregion
}
