/*
 * Reads a Guid from the 16 bytes at offset 8 of the payload. The array must hold at least 24
 * bytes, or Array.Copy throws.
 */
using System;

using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    internal class MethodProps: HexFixture
    {
        internal MethodProps(int Co2emission, byte[] CanShutdown, BindingInit ServiceUris)
            :base(Co2emission, CanShutdown, ServiceUris)
        {
        }


        internal Guid SkillIds
        {
            get
            {
                byte[] b = new byte[16];

                Array.Copy(GrfStateBits, 8 , b, 0, b.Length);

                return new Guid(b);
            }
        }



    }
}
