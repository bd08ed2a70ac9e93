namespace FlexCel.Pdf
{
	// The part of TStructTagWriter that Output1 reads its token resource through.
	internal partial class TStructTagWriter
	{
		/// <summary>
		/// The assembly that holds the embedded resources of the PDF writer.
		/// </summary>
		internal static System.Reflection.Assembly ResourceAssembly()
		{
			return typeof(TStructTagWriter).Assembly;
		}
	}
}
