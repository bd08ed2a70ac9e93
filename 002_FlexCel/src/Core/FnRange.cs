/*
 * Caches FnMode entries in two 7 x 256 tables indexed by code and form. internalFunction picks the
 * table, and a null entry reports that nothing is cached.
 */
namespace FlexCel.Core
{
	internal class FnRange
	{
		private readonly FnMode[,] compiledLFuncs = new FnMode[7, 256];

		private FnMode[,] compiledUFuncs = new FnMode[7, 256];


		internal bool TryGetFunction(LeaseStatus code, byte form, bool internalFunction, out FnMode result)
		{
			if (internalFunction)
			{
				if (compiledUFuncs == null) compiledUFuncs = new FnMode[7, 256];
				// The checked cast throws OverflowException for codes above 255. Codes of 7 or
				// more fail the array bounds.
				result = compiledUFuncs[checked((byte)code), form];
			}
			else
			{
				result = compiledLFuncs[checked((byte)code), form];
			}

			if (result == null) return false;
			return true;
		}

		internal void SetFunction(LeaseStatus code, byte form, bool internalFunction, FnMode func)
		{
			if (internalFunction)
			{
				if (compiledUFuncs == null) compiledUFuncs = new FnMode[7, 256];
				compiledUFuncs[checked((byte)code), form] = func;
			}
			else
			{
				compiledLFuncs[checked((byte)code), form] = func;
			}
		}
	}
}
