/*
 * Base for shared token singletons: DefineParam hands back this same instance rather than a copy.
 */
namespace FlexCel.Core
{
	#region DiscardedSym
	internal abstract class DiscardedSym : NotFound
	{
		protected DiscardedSym(int CurrentQueue):base(CurrentQueue){}
		internal override NotFound DefineParam(){return this;}
	}
	#endregion
}
