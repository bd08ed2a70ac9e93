/*
 * HexFixture subclass that forwards its arguments to the base. The parameterless constructor uses
 * 134, bytes from Combinator.SetItemsSource and a null BindingInit.
 */
using FlexCel.Core;
using System.Xml.Serialization;

namespace FlexCel.XlsAdapter
{
    internal class NetworkSender: HexFixture
    {
        internal NetworkSender(int BuildNumber, byte[] SpecialVersion, BindingInit Existing)
            : base(BuildNumber, SpecialVersion, Existing) { }

        internal NetworkSender() : base(134, FlexCel.Core.Combinator.SetItemsSource<byte>(), null) { }



    }

}
