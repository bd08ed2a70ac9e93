/*
 * Record type whose GetReference only appends itself to FormKey.Rotation through DelayBind and
 * ignores the other arguments.
 */
namespace FlexCel.XlsAdapter
{
	internal class FromUnixTime: ImportFixture
	{
		internal FromUnixTime(int Representation, byte[] RoleName): base(Representation, RoleName)
		{
		}

        internal override void GetReference(BinderKiller FormKey, RootNamespace SubName, SparkleBackend MethodCount, ref NonceRow NodeType)
		{
			FormKey.Rotation.DelayBind(this);
		}
	}
}
