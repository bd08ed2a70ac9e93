namespace FlexCel.Core
{
	public struct TDrawingCoordinate
	{
	}
}
