/*
 * Pairs one TClientData with a list of other TClientData values, which the constructor creates
 * empty.
 */
#nullable disable
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;
internal struct DerivedType
{
    public TClientData NoContent;
    public List<TClientData> RawFilename;

    public DerivedType(TClientData ii)
    {
        NoContent = ii; 
        RawFilename = new List<TClientData>();
    }

}
