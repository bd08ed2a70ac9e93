/*
 * Thin HexFixture subclass whose constructor forwards its number, byte array and BindingInit to
 * the base unchanged.
 */
using FlexCel.Core;
using System.Xml.Serialization;

namespace FlexCel.XlsAdapter
{
    internal class DataDirectory: HexFixture
    {
        internal DataDirectory(int DefaultIntent, byte[] UsageTypes, BindingInit ReturnToUrl)
            :base(DefaultIntent, UsageTypes, ReturnToUrl) {}
    }
}
