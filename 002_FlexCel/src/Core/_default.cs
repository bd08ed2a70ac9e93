using FlexCel.Core;


namespace FlexCel.Core
{
	internal abstract class _default: IsTypeFunction
	{
		protected _default(int AutoCreate): base(AutoCreate){}

		/// <summary>
		/// Instances hold no changing state, so the same object can be shared.
		/// </summary>
		internal override IsTypeFunction SplitLines()
		{
			return this; //immutable, no need to copy.
		}
	}
}
