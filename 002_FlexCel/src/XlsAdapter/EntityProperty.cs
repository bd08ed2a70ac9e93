/*
 * Writes records to the stream writer given at construction, always passing the same save data and
 * a zero final argument. GetLogoutUrl saves a non-null record, and for null it writes a fixed
 * four-byte record with id 0x8C in its place. MakeCamelCase writes nothing for null.
 */
namespace FlexCel.XlsAdapter;

using System.IO.Compression;
using System.Security.Cryptography;

class EntityProperty
{
    readonly IXlsStreamWriter FixedPoint;
    readonly TSaveData ApplicableParent;

    static readonly byte[] PermissionDenied = [0x01, 0x00, 0x01, 0x00];

    internal EntityProperty(IXlsStreamWriter identity, TSaveData parent)
    {
        this.FixedPoint = identity;
        this.ApplicableParent = parent;
    }

    internal void GetLogoutUrl(TBaseRecord other)
    {
        if (other != null)
        {
            other.SaveToStream(this.FixedPoint, this.ApplicableParent, 0);
        }
        else
        {

            // The header takes the record id and the payload length of 4. The checked cast would
            // throw only if the array grew past ushort range.
            this.FixedPoint.MakeVariable(0x8C, checked((ushort)(PermissionDenied.Length)));
            this.FixedPoint.CreatePush(PermissionDenied, PermissionDenied.Length);
        }
    }

    internal void MakeCamelCase(TBaseRecord other)
    {
        if (other != null)
        {
            other.SaveToStream(this.FixedPoint, this.ApplicableParent, 0);
        }
    }
}
