namespace FlexCel.Core
{
	/// <summary>
	/// How a picture fills a shape: stretched (<see cref="TBlipFillStretch"/>) or tiled (<see cref="TBlipFillTile"/>).
	/// </summary>
	public abstract class TBlipFillMode
	{
	}
}
