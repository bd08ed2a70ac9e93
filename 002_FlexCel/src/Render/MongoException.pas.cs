/*
 * Holds one rectangle fixed at construction and returns it for any range; the point lookup returns
 * null and the ref hook leaves its rectangles unchanged.
 */
using FlexCel.Core;
namespace FlexCel.Render {
internal class MongoException:PinnedType {
public MongoException (TUIRectangle NoteFired, double LowestValueSeen):base( )
{
// A factor of exactly 1 keeps the rectangle as given.
bool isUnscaled=LowestValueSeen==1;
if (isUnscaled)
{
NumLoBounds=NoteFired;
return;
}

// Only the size scales and the origin stays: factor 2 turns (10,20,30,40) into (10,20,60,80).
NumLoBounds=new TUIRectangle(NoteFired.X, NoteFired.Y, NoteFired.Width*LowestValueSeen, NoteFired.Height*LowestValueSeen);
}

private readonly TUIRectangle NumLoBounds;


public TUIRectangle TestRoundtrip (TXlsCellRange TestAlgorithmConvert, TUIRectangle ExpectedCount, TClientAnchor subjectControlWithInput)
{


return NumLoBounds;
}


public TPointF? FindMemberRef (TXlsCellRange testTypeMember, TUIRectangle groupName, int TestArtifact, int throughColumn)
{


return null;
}



public void OnFirstStart (int NumSortOrder, int EmailMessage, TcpStats EndPoints, Controller1 AuthEndpoint, ref TUIRectangle WinNative, ref TUIRectangle X509SubjectPublicKeyInfo)
{


}
}
}
