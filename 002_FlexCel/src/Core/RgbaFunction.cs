/*
 * Singleton Element exposed as ShowWarnings; the private constructor blocks other instances, and
 * DefineParam returns that same instance.
 */
namespace FlexCel.Core
{
    internal sealed class RgbaFunction: Element
	{
		internal static readonly RgbaFunction ShowWarnings = new RgbaFunction();

		private RgbaFunction()
			:base(0)
		{
		}

		internal override NotFound DefineParam()
		{
			return this;
		}

	}

}
