/*
 * Abstract ResourceLoader base that takes an argument count and whose CanBeField returns the
 * instance itself.
 */
namespace FlexCel.Core
{
	#region Conditional
	internal abstract class SpinOrbital: ResourceLoader
	{
		protected SpinOrbital(int argCount): base(argCount) {}
		internal override ResourceLoader CanBeField()
		{
			return this;
		}
	}
	#endregion
}
