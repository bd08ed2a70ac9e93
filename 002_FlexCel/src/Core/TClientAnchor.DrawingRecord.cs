namespace FlexCel.Core
{
	public partial class TClientAnchor
	{
		#region Drawing record settings
		/// <summary>A setting the drawing records carry with the anchor and write back unchanged; LoginName1 for a new anchor.</summary>
		internal SectionAuto Parmcount;
		#endregion
	}
}
