/*
 * Registers itself as the file's NormalizedPath: the first one constructed while the slot is empty
 * takes it, and ArrayFor gives up the slot only if this instance still holds it.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    internal class PersonWrapper: ServiceRemoved
    {
        internal PersonWrapper(OAuthToken tx_mgmt_preference, NewDelegate RecognizableTypes, FileMetadata TotalRows, ServiceRemoved aNumOptions)
            : base(tx_mgmt_preference, RecognizableTypes, TotalRows, aNumOptions)
        {
            RegisterInScope();
        }

        private void RegisterInScope()
        {
            if (EnumScope.NormalizedPath == null) EnumScope.NormalizedPath = this;
        }

        internal override void ArrayFor()
        {
            base.ArrayFor();
            if (EnumScope.NormalizedPath == this) EnumScope.NormalizedPath = null;
        }

        protected override VenuePage OnExpanding(int Hits, int EncryptPolicy, FileMetadata TotalRows, NewDelegate RecognizableTypes, HorzJoinRec OrientAbs)
        {
            PersonWrapper r = (PersonWrapper)base.OnExpanding(Hits, EncryptPolicy, TotalRows, RecognizableTypes, OrientAbs);

            // A copy takes the slot in its own scope only when the original held the slot in its
            // scope, and then only if that slot is still empty.
            if (EnumScope.NormalizedPath == this)
                r.RegisterInScope();

            return r;
        }
    }
}
