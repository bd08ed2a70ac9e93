/*
 * Declares two chains of record types over TXlsRecord. They add no members and only pass id, data
 * and owner to the base constructor, so they differ only by type.
 */
using System.IO.Compression;
using FlexCel.Core;
using System.Security;

#nullable disable
namespace FlexCel.XlsAdapter;

internal class PragmaCmd : TXlsRecord
{
    internal PragmaCmd(int id, byte[] data, TContinueRecord owner)
        : base(id, data, owner)
    {
    }
}

internal class LeafIndex : PragmaCmd
{
    internal LeafIndex(int id, byte[] data, TContinueRecord owner)
        : base(id, data, owner)
    {
    }
}

internal class Model3 : LeafIndex
{
    internal Model3(int id, byte[] data, TContinueRecord owner)
        : base(id, data, owner)
    {
    }
}

internal class MemberProps : PragmaCmd
{
    internal MemberProps(int id, byte[] data, TContinueRecord owner)
        : base(id, data, owner)
    {
    }
}

internal class FakeObject : MemberProps
{
    internal FakeObject(int id, byte[] data, TContinueRecord owner)
        : base(id, data, owner)
    {
    }
}
