/*
 * An ErrorPipeline created with null and 0 whose LinkMetaData is always -1.
 */
namespace FlexCel.XlsAdapter
{
	internal class Require: ErrorPipeline
		{
		internal Require() : base(null, 0 ){}

		internal override int LinkMetaData
			{
			get
				{
				return -1;
				}
			}

		}
}
