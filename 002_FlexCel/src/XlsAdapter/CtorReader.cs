/*
 * Record type whose GetReference claims a ModuleMetadata target by setting that target's
 * BeforeStop to itself and skipping the base handling; any other target gets the base behaviour.
 */
using FlexCel.XlsAdapter;
namespace FlexCel.XlsAdapter
{
	internal class CtorReader: CustomMod
	{
		internal CtorReader(int OnceOnly, byte[] SortDirection):base(OnceOnly, SortDirection)
		{
		}

		internal override void GetReference(BinderKiller WrittenEvents, RootNamespace AsBsonDateTime, SparkleBackend Truncated, ref NonceRow OhlohProject)
		{
            ModuleMetadata SomeMethod = WrittenEvents as ModuleMetadata;
			if (SomeMethod != null)
			{
				SomeMethod.BeforeStop = this;
				return;
			}
			base.GetReference(WrittenEvents, AsBsonDateTime, Truncated, ref OhlohProject);
		}
	}
}
