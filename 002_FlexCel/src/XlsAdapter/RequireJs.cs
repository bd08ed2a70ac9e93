/*
 * Writes and reads a byte stream that may open with a 22-byte DotChildA header. ForceAbort writes
 * that header, with a checksum from NarrowTo, unless compress is set. It then passes the rest of
 * the source block through RouteBuilder or copies it raw. BuildHelpCard spots the same header by
 * its leading key and skips it before handing the remaining bytes to RouteBuilder.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Text;
using System.IO;

namespace FlexCel.XlsAdapter
{
	internal static class RequireJs
	{
		internal static void BuildHelpCard(byte[] buff, Stream res, bool ignoreHeader)
		{
            int shift = 0;
			// The header is skipped only when ignoreHeader is false, the buffer has more than four
			// bytes and its first four match HeaderKey; otherwise reading starts at byte 0.
			if (!ignoreHeader && buff.Length > 4 
				&& checked((uint) FlexCel.Core.ByteArrayConverter.GetUInt32(buff, 0)) == DotChildA.HeaderKey) shift = checked(shift + DotChildA.StructSize);

            using (RouteBuilder bs = new RouteBuilder())
            {
			    bs.EvaluateAs(buff, shift, res);
            }
		}

        /// <summary>
        /// XORs two-byte words from offset 0 in steps of 2 and stops before the last two bytes. For
        /// the 22-byte header that is ten words over bytes 0 to 19, which leaves out M_Crc at
        /// offset 20.
        /// </summary>
        internal static ushort NarrowTo(byte[] buff)
		{
			ushort crc = 0;
			for (int z = 0; z < checked(buff.Length - 2); z = checked(z + 2))
			{
				crc = checked((ushort)(crc ^ BitConverter.ToUInt16(buff, z)));
			}
			return crc;
		}

        internal static void ForceAbort(byte[] ms, int pkgThreeWay, Stream filename, bool compress)
        {
			if (!compress)
			{
                DotChildA tmp = new DotChildA();
                tmp.Ibill = DotChildA.HeaderKey;
				// The four fields come from pkgThreeWay + 4, + 8, + 12 and + 16 of the source
				// block; an OverflowException gives 0 for the first two and 4095 for the last two.
				try{tmp.Processor=BitConverter.ToInt16(ms, checked(pkgThreeWay + 4));}catch(OverflowException){tmp.Processor = 0;}
                try { tmp.CommonupperbufferheightQueue = BitConverter.ToInt16(ms, checked(pkgThreeWay + 4 + 4)); } catch (OverflowException) { tmp.CommonupperbufferheightQueue = 0; }
                try { tmp.MaxqsentPriority = BitConverter.ToInt16(ms, checked(pkgThreeWay + 4 + 8)); }
                catch (OverflowException) { tmp.MaxqsentPriority = 4095; }
                try { tmp.BufferwidthCommon = BitConverter.ToInt16(ms, checked(pkgThreeWay + 4 + 12)); }
                catch (OverflowException) { tmp.BufferwidthCommon = 4095; }
				tmp.Irqddone0=96;
				// Set last, because NarrowTo reads every byte before offset 20 and the checksum
				// must cover the final values.
				tmp.M_Crc = NarrowTo(tmp.Buff);
				filename.Write(tmp.Buff, 0, tmp.Buff.Length);
			}
			// A zero byte at pkgThreeWay + 32 sends the data from pkgThreeWay + 34 on through
			// RouteBuilder; any other value copies that data to the stream unchanged.
			if (ms[checked(pkgThreeWay + 32)] == 0)
			{
                using (RouteBuilder wr = new RouteBuilder())
                {
					wr.GetShadedAreas(ms, checked(pkgThreeWay + 34), filename);
                }
			}
			else
			{
				filename.Write(ms, checked(pkgThreeWay + 34), checked(ms.Length - pkgThreeWay - 34));
			}
		}
	}

    /// <summary>
    /// Each property reads or writes its own fixed slice of the one 22-byte buffer that Buff
    /// exposes; fields that are never set stay zero.
    /// </summary>
    internal class DotChildA
    {
        internal const int StructSize = 22;
        internal const uint HeaderKey = 0x9AC6CDD7;

        readonly byte[] m_Buff;

        internal DotChildA()
        {
            m_Buff = new byte[StructSize];
        }

        internal uint Ibill
        {
            get { return checked((uint)FlexCel.Core.ByteArrayConverter.GetUInt32(m_Buff, 0)); }
            set { BitConverter.GetBytes(value).CopyTo(m_Buff, 0); }
        }

        internal short BufferheightCommon
        {
            get { return BitConverter.ToInt16(m_Buff, 4); }
            set { BitConverter.GetBytes(value).CopyTo(m_Buff, 4); }
        }

        internal short Processor
        {
            get { return BitConverter.ToInt16(m_Buff, 6); }
            set { BitConverter.GetBytes(value).CopyTo(m_Buff, 6); }
        }

        internal short CommonupperbufferheightQueue
        {
            get { return BitConverter.ToInt16(m_Buff, 8); }
            set { BitConverter.GetBytes(value).CopyTo(m_Buff, 8); }
        }

        internal short MaxqsentPriority
        {
            get { return BitConverter.ToInt16(m_Buff, 10); }
            set { BitConverter.GetBytes(value).CopyTo(m_Buff, 10); }
        }

        internal short BufferwidthCommon
        {
            get { return BitConverter.ToInt16(m_Buff, 12); }
            set { BitConverter.GetBytes(value).CopyTo(m_Buff, 12); }
        }

        internal ushort Irqddone0
        {
            get { return BitConverter.ToUInt16(m_Buff, 14); }
            set { BitConverter.GetBytes(value).CopyTo(m_Buff, 14); }
        }

        internal int Biff8supportingobjects
        {
            get { return BitConverter.ToInt32(m_Buff, 16); }
            set { BitConverter.GetBytes(value).CopyTo(m_Buff, 16); }
        }

        internal ushort M_Crc
        {
            get { return BitConverter.ToUInt16(m_Buff, 20); }
            set { BitConverter.GetBytes(value).CopyTo(m_Buff, 20); }
        }

        internal byte[] Buff
        {
            get { return m_Buff; }
        }
    }    
}
