namespace FlexCel.Core
{
	/// <summary>
	/// The settings of a combo box or list box, under the names the sheet's drawing and the xlsx and VML readers
	/// and writers give them.
	/// </summary>
	internal partial class LeafPad
	{
		#region Names the drawing uses
		/// <summary>The number of lines the drop-down of a combo box shows (<see cref="AndExpression"/>, 8 by default).</summary>
		internal int zae2c32864ec34f40844f0c1e90b6a15a { get { return AndExpression; } set { AndExpression = value; } }

		/// <summary>The range that fills the list, as a formula (<see cref="AbnormalChild"/>), or null.</summary>
		internal string ic0e0cf40b81a458aba5a50e08d52bebd { get { return AbnormalChild; } set { AbnormalChild = value; } }

		/// <summary>The selected item (<see cref="AffectedRows"/>).</summary>
		internal int kc876cf7374c34e07b6b85cb5cd3e04ae { get { return AffectedRows; } set { AffectedRows = value; } }

		/// <summary>Which items of a multi-select list box are selected (<see cref="UnloadInstruction"/>), or null.</summary>
		internal bool[] w08f2ce0423b24151bd6db031a2ca152c { get { return UnloadInstruction; } set { UnloadInstruction = value; } }

		/// <summary>How items of the list are selected (<see cref="RepresentationMismatch"/>).</summary>
		internal TListBoxSelectionType b493932bc42f8420b995e94fed225291b { get { return RepresentationMismatch; } set { RepresentationMismatch = value; } }
		#endregion
	}
}
