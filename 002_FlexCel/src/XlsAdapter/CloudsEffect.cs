/*
 * Thin FakeEndpoint subclass whose constructor forwards its number, bytes and BindingInit
 * unchanged to the base.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class CloudsEffect : FakeEndpoint
    {
        internal CloudsEffect(int DnsSafeHost, byte[] ReadEncoding, BindingInit Political)
            :base(DnsSafeHost, ReadEncoding, Political)
        {
        }
    }

}
