/*
 * Thin HexFixture subclass whose constructor forwards its number, byte array and BindingInit to
 * the base unchanged.
 */
using System.Security.Cryptography;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    internal class Murmur3AUnsafe: HexFixture
    {
        internal Murmur3AUnsafe(int AutoFlush, byte[] InputDateTime, BindingInit SuperProp)
            :base(AutoFlush, InputDateTime, SuperProp)
        {
        }
    }
}
