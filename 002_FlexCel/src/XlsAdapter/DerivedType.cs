#nullable disable
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;
/// <summary>
/// Pairs one item with a list of related items; the list starts empty.
/// </summary>
internal struct DerivedType
{
    public UdtSym NoContent;
    public List<UdtSym> RawFilename;

    public DerivedType(UdtSym ii)
    {
        NoContent = ii; 
        RawFilename = new List<UdtSym>();
    }

}
