/*
 * Gives the UWP backend an image-attributes type that adds no state or behavior to its base.
 */
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using FlexCel.Core;

namespace FlexCel.Draw
{
    public class TPortableUIImageAttributes : TUIImageAttributes
    {
        #region Constructors
        internal TPortableUIImageAttributes()
        {

        }
        #endregion
    }
}
