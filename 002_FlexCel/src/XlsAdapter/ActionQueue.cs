/*
 * Subclass of IsPartial adding no members; its constructor forwards all three arguments unchanged.
 */
namespace FlexCel.XlsAdapter

{
    internal class ActionQueue : IsPartial

    {
        internal ActionQueue(int LockOwners, byte[] SystemFlags, Candidate SecurePassword) : base(LockOwners, SystemFlags, SecurePassword)
        { }		
	}
}
