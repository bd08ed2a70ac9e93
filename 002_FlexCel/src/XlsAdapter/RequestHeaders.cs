/*
 * Record type whose GetReference only stores itself in LastAccessDate.Collapsed.Doubleclick and
 * ignores the other three arguments.
 */
namespace FlexCel.XlsAdapter
{
	internal class RequestHeaders: ImportFixture
	{
        internal RequestHeaders(int NamedArguments, byte[] DateTimeLocal): base(NamedArguments, DateTimeLocal)
		{		}

        internal override void GetReference(BinderKiller LastAccessDate, RootNamespace BoundType, SparkleBackend SearchMode, ref NonceRow InvalidDSig)
		{
			LastAccessDate.Collapsed.Doubleclick = this;
		}
	}
}
