/*
 * Three read-write int properties over SomeController: HotelTypes, IsUnreadOnly and IsDefaultPort
 * use arguments 0, 2 and 4. Each getter calls the inherited RenderZoomIn and each setter calls
 * VerifyFormat with that property's argument, so moving a property means changing both accessors.
 */
#pragma warning disable CS1591

namespace FlexCel.XlsAdapter
{
    internal class TcpService : SomeController
    {
		internal TcpService(int LogPath, byte[] ReadOutEvents, OptionValue SettingName)
            : base(LogPath, ReadOutEvents, SettingName)
        {
        }

        internal int HotelTypes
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

        internal int IsUnreadOnly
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

        internal int IsDefaultPort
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
