/*
 * A plain bundle of four flags and two integers. SetupAsset returns the starting values:
 * ExternalHttp and ResultNode true, everything else false or zero.
 */
namespace FlexCel.Core
{
    internal struct SettingsModel
    {
        internal bool ExternalHttp;
        internal bool GetProperty;
        internal bool Parents;
        internal bool ResultNode;
        internal int Sizeof;
        internal int BlobType;

        internal static SettingsModel SetupAsset()
        {
            return new SettingsModel() { ExternalHttp = true, GetProperty = false, Parents = false, ResultNode = true, Sizeof = 0, BlobType = 0, };
        }
    }
}
