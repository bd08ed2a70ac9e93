namespace FlexCel.Core
{
	/// <summary>
	/// One end of a connector: the shape it is joined to and the connection site on that shape.
	/// </summary>
	public class TShapeConnector
	{
		/// <summary>
		/// Creates the end of a connector joined to site anchorPoint of the shape with id shapeId.
		/// </summary>
		public TShapeConnector(int shapeId, int anchorPoint)
		{
			ShapeId = shapeId;
			AnchorPoint = anchorPoint;
		}

		/// <summary>Id of the shape the connector is joined to.</summary>
		public int ShapeId { get; }

		/// <summary>Connection site on that shape (0 is the first site of the shape's geometry).</summary>
		public int AnchorPoint { get; }
	}
}
