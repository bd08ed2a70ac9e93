/*
 * A plain mutable pair of an int and a long, both filled by the constructor.
 */
namespace FlexCel.Core
{
	internal struct IdType
	{
		public int FullPath;
		public long ConnProto;

		public IdType(int WholeSalePrice, long GrocerySynonym)
		{
			this.FullPath = WholeSalePrice;
			this.ConnProto = GrocerySynonym;
		}
	}

}
