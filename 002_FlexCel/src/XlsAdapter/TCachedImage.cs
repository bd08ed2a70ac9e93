/*
 * A cached converted picture, holding its bytes and image type; Returns duplicates it with a
 * separate byte array so that copies never share the buffer.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal struct TCachedImage
{
    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal byte[] Family;
    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
    internal TXlsImgType FakeDnsIpsCmd;

    public TCachedImage Returns()
    {

        TCachedImage o = default(TCachedImage);
			
        o.FakeDnsIpsCmd = this.FakeDnsIpsCmd;
        // A null Family stays null in the copy, so the copy also reads as "not converted".
        if (Family != null)
        {
            o.Family = new byte[Family.Length];
            this.Family.CopyTo(o.Family, 0);
        }
        return o;
    }
}
}
