/*
 * Record type that adds nothing to its base and only passes its constructor arguments through.
 */
namespace FlexCel.XlsAdapter
{
	internal class AbstractType: HexFixture
	{

		internal AbstractType(int CaseSensitive, byte[] RightMost, BindingInit BtmRightPoint)
         : base(CaseSensitive, RightMost, BtmRightPoint)
        {
		}		
	}
}
