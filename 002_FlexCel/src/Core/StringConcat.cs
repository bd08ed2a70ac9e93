namespace FlexCel.Core
{
	internal sealed class StringConcat : MsSqlDialect
	{
		internal StringConcat(int lastIdx, MouseLLHook typeIndices, ThreadScope s)
			: base(lastIdx, typeIndices, s, 1, true)
		{
		}
	}
}
