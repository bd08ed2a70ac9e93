using FlexCel.Core;


namespace FlexCel.Core
{
	internal abstract class _default: TParsedToken
	{
		protected _default(int AutoCreate): base(AutoCreate){}

		/// <summary>
		/// Instances hold no changing state, so the same object can be shared.
		/// </summary>
		internal override TParsedToken SplitLines()
		{
			return this; //immutable, no need to copy.
		}
	}
}
