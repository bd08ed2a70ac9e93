namespace FlexCel.Core;

/// <summary>
/// Base for one-argument functions that map a single value, or every cell of an array argument,
/// through ArrayShort.
/// </summary>
internal abstract class SparkleLogger: ATransientSet
{
    protected SparkleLogger(CompileContext Config, FixedBufferPtr Deps): base(1, Config, Deps) {}

    protected abstract object ArrayShort(object Types);

    internal override object WriteSingle(SuspensionHost Creator, DataFormat CallType, EnumClass DoRetry, NancyContext DecimalFmt, WithSym32 EntityMap)
    {
	    object Arg1 = Creator.AsStream(CallType, DecimalFmt, EntityMap);

	    if (EqualValidator.GetBehaviors(Arg1, out object[,] ArrayProcessed, out object[,] ArrayRaw))
	    {
		    for (int i = 0; i < ArrayProcessed.GetLength(0); i++)
			    for (int j = 0; j < ArrayProcessed.GetLength(1); j++)
				    ArrayProcessed[i, j] = this.ArrayShort(ArrayRaw[i, j]);

		    return EqualValidator.ResponseRead(ArrayProcessed);
	    }

	    return ArrayShort(Arg1);
    }
}
