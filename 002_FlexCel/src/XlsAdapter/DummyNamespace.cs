/*
 * Keeps a 22-byte record in one buffer and exposes each field as a typed property at a fixed byte
 * offset. The setters write with BitConverter, so values use the machine's byte order. Every
 * property reads and writes the same array, and VersionFile hands out that array itself, so bytes
 * changed through it show up in the properties and the other way round.
 */
using System;
namespace FlexCel.XlsAdapter
{
    internal class DummyNamespace
    {
        /// <summary>
        /// Fields lie end to end: a 4-byte value at 0, five 2-byte values at 4 to 12, a 2-byte
        /// value at 14, a 4-byte value at 16 and a 2-byte value at 20, ending at byte 21.
        /// </summary>
        private byte[] LastChild;
        internal DummyNamespace()
        {
            LastChild = new byte[22];
        }

        internal uint MaxVersion
        {
            // The getter reads offset 0 through Driver.GetUnmanaged, not BitConverter, while the
            // setter writes the four bytes of the uint.
            get { return (uint)Driver.GetUnmanaged(LastChild, 0); }
            set { BitConverter.GetBytes(value).CopyTo(LastChild, 0); }
        }

        internal short SelectionBrush
        {
            get { return BitConverter.ToInt16(LastChild, 4); }
            set { BitConverter.GetBytes(value).CopyTo(LastChild, 4); }
        }

        internal short BookPrice
        {
            get { return BitConverter.ToInt16(LastChild, 6); }
            set { BitConverter.GetBytes(value).CopyTo(LastChild, 6); }
        }

        internal short ConcreteType
        {
            get { return BitConverter.ToInt16(LastChild, 8); }
            set { BitConverter.GetBytes(value).CopyTo(LastChild, 8); }
        }

        internal short Version2
        {
            get { return BitConverter.ToInt16(LastChild, 10); }
            set { BitConverter.GetBytes(value).CopyTo(LastChild, 10); }
        }

        internal short Forwarders
        {
            get { return BitConverter.ToInt16(LastChild, 12); }
            set { BitConverter.GetBytes(value).CopyTo(LastChild, 12); }
        }

        internal ushort OtherValue
        {
            get { return BitConverter.ToUInt16(LastChild, 14); }
            set { BitConverter.GetBytes(value).CopyTo(LastChild, 14); }
        }

        /// <summary>
        /// Covers bytes 16 to 19, so the last property starts at 20.
        /// </summary>
        internal int HandlePadding
        {
            get { return BitConverter.ToInt32(LastChild, 16); }
            set { BitConverter.GetBytes(value).CopyTo(LastChild, 16); }
        }

        internal ushort DummyProp
        {
            get { return BitConverter.ToUInt16(LastChild, 20); }
            set { BitConverter.GetBytes(value).CopyTo(LastChild, 20); }
        }

        /// <summary>
        /// Returns the live buffer, not a copy, so callers can write the whole record at once.
        /// </summary>
        internal byte[] VersionFile
        {
            get { return LastChild; }
        }
    }

}
