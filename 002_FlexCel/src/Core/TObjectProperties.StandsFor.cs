namespace FlexCel.Core
{
	public partial class TObjectProperties
	{
		#region What the object stands for
		/// <summary>
		/// What the object stands for besides its shape (a chart, a slicer or a timeline), or null for a
		/// plain shape or control. The sheet's drawing takes it once, when it adds the object.
		/// </summary>
		internal FlexCel.XlsAdapter.TDrawingObjectData Signers { get; set; }
		#endregion
	}
}
