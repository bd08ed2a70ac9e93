/*
 * Four string fields; a default instance holds null in each one.
 */
namespace FlexCel.Pdf
{
	internal struct IsMasterResult
	{
		public string Schemas;
		public string Assignment;
		public string AttributeCount;
		public string MethodImpl;
	}
}
