/*
 * Three read-write int properties over SomeController: BindableWidth, MinCount and InsertSQL use
 * arguments 0, 2 and 4. Each getter calls the inherited RenderZoomIn and each setter calls
 * VerifyFormat with that property's argument, so moving a property means changing both accessors.
 */
#pragma warning disable CS1591

namespace FlexCel.XlsAdapter
{
    internal class RangeSlider : SomeController
    {
		internal RangeSlider(int HasLoadError, byte[] IsBsonNull, OptionValue IsConstructor)
            : base(HasLoadError, IsBsonNull, IsConstructor)
        {
        }

        internal int BindableWidth
        {
            get
            {
                return RenderZoomIn(0);
            }
            set
            {
                VerifyFormat(0, value);
            }
        }

        internal int MinCount
        {
            get
            {
                return RenderZoomIn(2);
            }
            set
            {
                VerifyFormat(2, value);
            }
        }

        internal int InsertSQL
        {
            get
            {
                return RenderZoomIn(4);
            }
            set
            {
                VerifyFormat(4, value);
            }
        }
    }
}
