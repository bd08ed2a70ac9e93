namespace FlexCel.Core
{
	public partial class TObjectProperties
	{
		#region Text
		/// <summary>How the text of the object is laid out, or null for the default layout.</summary>
		public TObjectTextProperties FTextProperties { get; set; }
		#endregion
	}
}
