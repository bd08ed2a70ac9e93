/*
 * Model9 is an abstract Bundles of kind SubstituteGuid. DockToolButton is its sealed singleton,
 * exposed as TheEncoders, and its CanBeField returns itself.
 */
namespace FlexCel.Core
{
	internal abstract class Model9: Bundles
	{
        /// <summary>
        /// VirtualMember is ignored, and the base always receives 0.
        /// </summary>
        internal Model9(int VirtualMember) : base(0) { }
        internal override MyController WindowIsOpen { get { return MyController.SubstituteGuid; } }
	}

	internal sealed class DockToolButton: Model9
	{
        private DockToolButton() : base(0) {}
        internal override ResourceLoader CanBeField()
        {
            return this;
        }

		internal new static readonly DockToolButton TheEncoders = new DockToolButton();
	}
}
