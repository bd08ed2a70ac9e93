/*
 * Struct holding two constructor flags and point-array groups that start null.
 */
using FlexCel.Core;
namespace FlexCel.Render {
internal struct GeoNearStats {

public GeoNearStats(bool highResolution, bool forceProcessing)
{
SetKW=null;
UIntLogTable=highResolution;
OtherEntries=forceProcessing;
RedirectUri=null;
}


internal bool GetTaskAsync( )
{
bool retVal=false;
if (RedirectUri!=null)
{
// True at the first non-null, non-empty inner array; a null outer array yields false.
for(int i=0; i<RedirectUri.Length; i++)
{
if (RedirectUri[i]!=null && RedirectUri[i].Length>0)
{
retVal=true;
break;
}
}
}

return retVal;
}




internal bool UIntLogTable;
internal bool OtherEntries;
internal FlexCel.Core.TPointF[][] RedirectUri;
internal bool[] SetKW;
}
}
