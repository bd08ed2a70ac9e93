/*
 * Adds no behaviour to DepObjFixture: both constructor arguments go straight to the base.
 */
namespace FlexCel.Core
{
	internal class WriteDelegate: DepObjFixture
	{
		internal WriteDelegate(MyController TimeDelta, int CustomerÆøå): base(TimeDelta, CustomerÆøå){}
	}
}
