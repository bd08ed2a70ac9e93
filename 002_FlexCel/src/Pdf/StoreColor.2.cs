namespace FlexCel.Pdf
{
	// The part of StoreColor that Output1 reads its token resource through.
	internal partial class StoreColor
	{
		/// <summary>
		/// The assembly that holds the embedded resources of the PDF writer.
		/// </summary>
		internal static System.Reflection.Assembly CollectNodes()
		{
			return typeof(StoreColor).Assembly;
		}
	}
}
