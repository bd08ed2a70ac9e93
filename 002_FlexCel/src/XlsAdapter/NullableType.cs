/*
 * Groups two counters with a NoWritersMatch created on construction; Awaiters starts at -1.
 */
namespace FlexCel.XlsAdapter
{
	#region NullableType
	internal class NullableType
	{
		internal int Awaiters;
		internal uint LifetimeScope;
		internal NoWritersMatch AllAccess;
		
		internal NullableType()
		{
			Awaiters = -1;
			LifetimeScope = 0;
			AllAccess = new NoWritersMatch();
		}
	}
	#endregion
}
