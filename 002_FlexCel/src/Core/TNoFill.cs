namespace FlexCel.Core
{
	/// <summary>
	/// No fill: the drawing is transparent.
	/// </summary>
	public class TNoFill : TFillStyle
	{
		/// <inheritdoc />
		public override TFillStyleType FillStyleType
		{
			get { return TFillStyleType.NoFill; }
		}
	}
}
