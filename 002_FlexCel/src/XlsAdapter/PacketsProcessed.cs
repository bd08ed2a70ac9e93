/*
 * Carries small data records and writes binary output. Renderer and NamedModule are plain value
 * holders filled by their constructors: the first pairs an XML reader with a PersonalInfo and a
 * string, and the second holds two strings and a byte array. OidGenerator appends bytes,
 * little-endian 16-bit numbers and length-prefixed UTF-16 strings to the stream it is given, in
 * the order its methods are called.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region Renderer
    internal struct Renderer
    {
        internal Renderer(System.Xml.XmlReader Data, PersonalInfo PropertyType, string Value)
        {
            this.Array0 = Data;
            this.StackLocations = PropertyType;
            this.PreMaster = Value;
		}

		internal System.Xml.XmlReader Array0;
        internal PersonalInfo StackLocations;
        internal string PreMaster;
    }
    #endregion

    #region NamedModule
    internal struct NamedModule
    {
        public NamedModule(string Uri, string TextMark, byte[] Data)
        {
            this.Setupv2 = Uri;
            this.DOUBLE = TextMark;
            this.Todoist = Data;
        }

		public string Setupv2;
        public string DOUBLE;
        public byte[] Todoist;
    }
    #endregion

    #region OidGenerator
    internal class OidGenerator
    {
        [Borrower]
        internal Stream RefCount;

        internal OidGenerator(Stream Stream)
        {
            RefCount = Stream;
        }

        internal void ScheduleExpire(byte b)
        {
            RefCount.WriteByte(b);
        }

        internal void CountSnapshot(byte[] buff, int index, int Count)
        {
            RefCount.Write(buff, index, Count);
        }

        /// <summary>
        /// Writes the low byte first, so 0x1234 is written as 0x34 and then 0x12.
        /// </summary>
        internal void NoSemiColon2(ushort n)
        {
            RefCount.WriteByte((byte)(n & 0xff));
            RefCount.WriteByte((byte)((n >> 8) & 0xff));
        }

        internal void UpdateChooser(string s)
        {
            byte[] buff = Encoding.Unicode.GetBytes(s);
            // Encoding.Unicode yields two bytes per UTF-16 code unit, so the one-byte prefix is
            // the unit count: "ab" gives 4 bytes and a prefix of 2.
            RefCount.WriteByte((byte)(buff.Length / 2));
            RefCount.Write(buff, 0, buff.Length);
        }

        internal void HashAttribute(string s)
        {
            byte[] buff = Encoding.Unicode.GetBytes(s);
            // Same layout as UpdateChooser, but the count is a two-byte little-endian prefix.
            NoSemiColon2((ushort)(buff.Length / 2));
            RefCount.Write(buff, 0, buff.Length);
        }
    }
    #endregion
}
