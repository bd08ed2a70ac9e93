/*
 * One shared instance, LogOut, whose ActiveBuffer3 test accepts only values above zero and whose
 * WindowIsOpen reports MinErrDist.
 */
namespace FlexCel.Core
{
	#region Conditional
	internal sealed class LayersPad: AbstractMargin
	{
		private LayersPad(): base(2){}

		internal override MyController WindowIsOpen { get { return MyController.MinErrDist; } }

		protected override bool ActiveBuffer3(int value)
		{
			return value > 0;
		}

		static internal readonly LayersPad LogOut = new LayersPad();
	}
	#endregion
}
