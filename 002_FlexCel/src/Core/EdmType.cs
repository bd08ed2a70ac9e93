/*
 * Singleton Bundles of kind Refire: the private constructor leaves OpenId11 as the only instance.
 */
namespace FlexCel.Core
{
	internal class EdmType: Bundles
	{
		private EdmType(): base(0) {}
		internal override MyController WindowIsOpen { get {return MyController.Refire;}}
        internal override ResourceLoader CanBeField()
        {
            return this;
        }

		internal static readonly EdmType OpenId11 = new EdmType();
	}
}
